/*
 * Sets an Image's enabled state, sprite and colour from portrait or landscape data.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Orientation
{
    [Serializable]
    public class ImageSetterData : BaseComponentSetterData
    {
        public bool Enabled;
        public Sprite SourceImage;
        public Color ImageColor;
    }

    public class ImageSetter : BaseComponentSetter
    {
        [SerializeField] private Image _image = null;
        [Space, SerializeField] private ImageSetterData _portraitData = null;
        [Space, SerializeField] private ImageSetterData _landscapeData = null;


        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_image == null)
            {
                DebugLog.LogWarning("_image not assigned. Data not saved.");
                return;
            }

            // Only the two portrait values select the portrait data.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }

        private void LoadData(ImageSetterData data)
        {
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            _image.enabled = data.Enabled;
            // A null sprite keeps the current one, so a set can change colour or visibility
            // without supplying a sprite.
            if (data.SourceImage != null)
            {
                _image.sprite = data.SourceImage;
            }
            // Colour is always written, unlike the sprite.
            _image.color = data.ImageColor;
        }
    }
}
