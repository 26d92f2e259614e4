/*
 * Applies one of two saved Animator configurations, chosen by screen orientation: it turns the
 * Animator on or off and, when on, sets one named parameter.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
    [Serializable]
    public class AnimatorSetterData : BaseComponentSetterData
    {
        public bool Enabled;
        public string NameValue;
        public bool SetTrigger;
        public bool SetBool;
        public bool BoolValue;
        public bool SetFloat;
        public float FloatValue;
        public bool SetInt;
        public int IntValue;
    }

    public class AnimatorSetter : BaseComponentSetter
    {
        [SerializeField] private Animator _animator = null;
        [Space, SerializeField] private AnimatorSetterData _portraitData = null;
        [Space, SerializeField] private AnimatorSetterData _landscapeData = null;


        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_animator == null)
            {
                DebugLog.LogWarning("_image not assigned. Data not saved.");
                return;
            }

            // Portrait and PortraitUpsideDown select the portrait data; every other orientation
            // value selects the landscape data.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }

        private void LoadData(AnimatorSetterData data)
        {
            // A set never captured for this orientation leaves the Animator untouched.
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            _animator.enabled = data.Enabled;
            // Parameters are written only to an enabled Animator and only with a non-empty name.
            if (!string.IsNullOrEmpty(data.NameValue) && data.Enabled)
            {
                // Only the first flag found true takes effect, checked in the order trigger, bool,
                // float, int; if SetBool and SetInt are both true, only the bool is written.
                if (data.SetTrigger)
                {
                    _animator.SetTrigger(data.NameValue);
                }
                else if (data.SetBool)
                {
                    _animator.SetBool(data.NameValue, data.BoolValue);
                }
                else if (data.SetFloat)
                {
                    _animator.SetFloat(data.NameValue, data.FloatValue);
                }
                else if (data.SetInt)
                {
                    _animator.SetInteger(data.NameValue, data.IntValue);
                }
            }
        }
    }
}
