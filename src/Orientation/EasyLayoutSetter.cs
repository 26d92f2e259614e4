/*
 * Copies one of two saved EasyLayout configurations onto an EasyLayout group when the orientation
 * changes. The data class mirrors the group's settings field for field. LoadData writes each field
 * straight across once the set is marked saved, with no conversion or range checks.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
    [Serializable]
    public class EasyLayoutSetterData : BaseComponentSetterData
    {
        public EasyLayout.EasyLayout.Anchors GroupPosition;
        public EasyLayout.EasyLayout.Stackings Stacking;

        public EasyLayout.EasyLayout.LayoutTypes LayoutType;

        public EasyLayout.EasyLayout.HorizontalAligns RowAlign;

        public EasyLayout.EasyLayout.InnerAligns InnerAlign;

        public EasyLayout.EasyLayout.CompactConstraints CompactConstraint;

        /// <summary>
        /// Paired with CompactConstraint and copied as it is; a zero or negative count is passed
        /// through unchecked.
        /// </summary>
        public int CompactConstraintCount;

        public EasyLayout.EasyLayout.Anchors CellAlign;

        public EasyLayout.EasyLayout.GridConstraints GridConstraint;

        /// <summary>
        /// Paired with GridConstraint and, like the compact count, copied without any range check.
        /// </summary>
        public int GridConstraintCount;

        public Vector2 Spacing;

        public bool Symmetric;

        /// <summary>
        /// The combined Margin and the four per-side margins are all stored, and LoadData writes
        /// the per-side ones after Margin.
        /// </summary>
        public Vector2 Margin;

        public float MarginTop;

        public float MarginBottom;

        public float MarginLeft;

        public float MarginRight;

        public bool SkipInactive;

        public bool RightToLeft;

        public bool TopToBottom;

        public EasyLayout.EasyLayout.ChildrenSize ChildrenWidth;

        public EasyLayout.EasyLayout.ChildrenSize ChildrenHeight;
    }

    public class EasyLayoutSetter : BaseComponentSetter
    {
        [SerializeField] private EasyLayout.EasyLayout _easyLayoutGroup = null;
        [Space, SerializeField] private EasyLayoutSetterData _portraitData = null;
        [Space, SerializeField] private EasyLayoutSetterData _landscapeData = null;

        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_easyLayoutGroup == null)
            {
                DebugLog.LogWarning("_easyLayoutGroup not assigned. Data not saved.");
                return;
            }

            // Only Portrait and PortraitUpsideDown select the portrait set; landscape and any
            // other value select the landscape set.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }

        private void LoadData(EasyLayoutSetterData data)
        {
            // Skipping an unsaved set keeps the group's current layout instead of writing default
            // zero values over it.
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            // Every setting is written in one pass, so a saved set fully replaces the group's
            // previous values for these properties.
            _easyLayoutGroup.GroupPosition = data.GroupPosition;
            _easyLayoutGroup.Stacking = data.Stacking;
            _easyLayoutGroup.LayoutType = data.LayoutType;
            _easyLayoutGroup.RowAlign = data.RowAlign;
            _easyLayoutGroup.InnerAlign = data.InnerAlign;
            _easyLayoutGroup.CompactConstraint = data.CompactConstraint;
            _easyLayoutGroup.CompactConstraintCount = data.CompactConstraintCount;
            _easyLayoutGroup.CellAlign = data.CellAlign;
            _easyLayoutGroup.GridConstraint = data.GridConstraint;
            _easyLayoutGroup.GridConstraintCount = data.GridConstraintCount;
            
            _easyLayoutGroup.Spacing = data.Spacing;
            _easyLayoutGroup.Symmetric = data.Symmetric;
            _easyLayoutGroup.Margin = data.Margin;
            _easyLayoutGroup.MarginTop = data.MarginTop;
            _easyLayoutGroup.MarginBottom = data.MarginBottom;
            _easyLayoutGroup.MarginLeft = data.MarginLeft;
            _easyLayoutGroup.MarginRight = data.MarginRight;
            _easyLayoutGroup.SkipInactive = data.SkipInactive;
            _easyLayoutGroup.RightToLeft = data.RightToLeft;
            _easyLayoutGroup.TopToBottom = data.TopToBottom;
            _easyLayoutGroup.ChildrenWidth = data.ChildrenWidth;
            _easyLayoutGroup.ChildrenHeight = data.ChildrenHeight;
        }
    }
}
