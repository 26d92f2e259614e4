/*
 * Writes saved min, preferred and flexible sizes and the layout priority to a LayoutElement for
 * portrait or landscape, once the chosen set is marked saved.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Orientation
{
    [Serializable]
    public class LayoutElementSetterData : BaseComponentSetterData
    {
        public bool IgnoreLayout;
        /// <summary>
        /// A negative value such as -1 tells LayoutElement to leave that size unset, while 0 is a
        /// real size.
        /// </summary>
        public float MinWidth;
        public float MinHeight;
        public float PreferredWidth;
        public float PreferredHeight;
        public float FlexibleWidth;
        public float FlexibleHeight;
        public int LayoutPriority;
    }

    public class LayoutElementSetter : BaseComponentSetter
    {
        [SerializeField] private LayoutElement _layoutElement = null;
        [Space, SerializeField] private LayoutElementSetterData _portraitData = null;
        [Space, SerializeField] private LayoutElementSetterData _landscapeData = null;


        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_layoutElement == null)
            {
                DebugLog.LogWarning("_layoutElement not assigned. Data not saved.");
                return;
            }

            // Portrait and PortraitUpsideDown use the portrait data; anything else uses the
            // landscape data.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }

        private void LoadData(LayoutElementSetterData data)
        {
            // An unsaved set leaves the element's sizes untouched.
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            _layoutElement.minWidth = data.MinWidth;
            _layoutElement.minHeight = data.MinHeight;
            _layoutElement.preferredWidth = data.PreferredWidth;
            _layoutElement.preferredHeight = data.PreferredHeight;
            _layoutElement.flexibleWidth = data.FlexibleWidth;
            _layoutElement.flexibleHeight = data.FlexibleHeight;
            _layoutElement.layoutPriority = data.LayoutPriority;
        }
    }
}
