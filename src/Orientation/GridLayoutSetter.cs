/*
 * Applies saved GridLayoutGroup settings for portrait or landscape, covering padding, cell size,
 * spacing, start corner and axis, child alignment, and the row or column constraint.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Orientation
{
    [Serializable]
    public class GridLayoutSetterData : BaseComponentSetterData
    {
        public RectOffset LayoutPadding;
        public Vector2 LayoutCellSize;
        public Vector2 LayoutSpacing;
        public GridLayoutGroup.Corner LayoutStartCorner;
        public GridLayoutGroup.Axis LayoutStartAxis;
        public TextAnchor LayoutChildAlignment;
        /// <summary>
        /// LayoutConstraintCount only matters when LayoutConstraint fixes a column or row count;
        /// with Flexible, the group ignores it.
        /// </summary>
        public GridLayoutGroup.Constraint LayoutConstraint;
        public int LayoutConstraintCount;
    }

    public class GridLayoutSetter : BaseComponentSetter
    {
        [SerializeField] private GridLayoutGroup _gridLayoutGroup = null;
        [Space, SerializeField] private GridLayoutSetterData _portraitData = null;
        [Space, SerializeField] private GridLayoutSetterData _landscapeData = null;

        
        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_gridLayoutGroup == null)
            {
                DebugLog.LogWarning("_gridLayoutGroup not assigned. Data not saved.");
                return;
            }

            // Portrait and PortraitUpsideDown pick the portrait set; every other orientation picks
            // the landscape set.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }
        
        private void LoadData(GridLayoutSetterData data)
        {
            // An unsaved set leaves the grid's current settings in place.
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            _gridLayoutGroup.padding = data.LayoutPadding;
            _gridLayoutGroup.cellSize = data.LayoutCellSize;
            _gridLayoutGroup.spacing = data.LayoutSpacing;
            _gridLayoutGroup.startCorner = data.LayoutStartCorner;
            _gridLayoutGroup.startAxis = data.LayoutStartAxis;
            _gridLayoutGroup.childAlignment = data.LayoutChildAlignment;
            // The constraint and its count are written in the same call, so the group ends up with
            // a matching pair.
            _gridLayoutGroup.constraint = data.LayoutConstraint;
            _gridLayoutGroup.constraintCount = data.LayoutConstraintCount;
        }
    }
}
