/*
 * Switches a ContentSizeFitter's horizontal and vertical fit modes between saved portrait and
 * landscape values.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Orientation
{
    [Serializable]
    public class ContentSizeFitterSetterData : BaseComponentSetterData
    {
        public ContentSizeFitter.FitMode HorizontalFit;
        public ContentSizeFitter.FitMode VerticalFit;
    }

    public class ContentSizeFitterSetter : BaseComponentSetter
    {
        [SerializeField] private ContentSizeFitter _contentSizeFitter = null;
        [Space, SerializeField] private ContentSizeFitterSetterData _portraitData = null;
        [Space, SerializeField] private ContentSizeFitterSetterData _landscapeData = null;

        
        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_contentSizeFitter == null)
            {
                DebugLog.LogWarning("_contentSizeFitter not assigned. Data not saved.");
                return;
            }

            // Portrait and PortraitUpsideDown use the portrait data; every other orientation uses
            // the landscape data.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }
        
        private void LoadData(ContentSizeFitterSetterData data)
        {
            // An unsaved set leaves the fitter's current modes unchanged.
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            // Both axes are written together, so applying a set always resets both modes.
            _contentSizeFitter.horizontalFit = data.HorizontalFit;
            _contentSizeFitter.verticalFit = data.VerticalFit;
        }
    }
}
