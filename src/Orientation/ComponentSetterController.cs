/*
 * Listens for UI orientation changes, works out which orientation to use, and asks every
 * configured setter to apply its data for that orientation. A second group of setters runs only on
 * notched devices.
 */
using UnityEngine;

namespace Orientation
{
    public class ComponentSetterController : MonoBehaviour
    {
        [SerializeField] private BaseComponentSetter[] _ComponentSetters = null;
        [SerializeField] private BaseComponentSetter[] _NotchedComponentSetters = null;

        private bool _notch;

        private void Awake()
        {
            Events.Instance.AddListener<UIOrientationChangedEvent>(OnOrientationChanged);

            // Applies the current orientation once at start in play mode. The handler ignores its
            // argument, so null is passed.
            if (Application.isPlaying)
            {
                OnOrientationChanged(null);
            }
        }

        private void OnDestroy()
        {
            Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnOrientationChanged);
        }

        private void OnOrientationChanged(UIOrientationChangedEvent ev)
        {
            ScreenOrientation orientation = Screen.orientation;
            ScreenOrientation gameCanvasOrientation = SingletonGameObject<GameCanvas>.Instance.CurrentOrientation;
            // When the screen and the game canvas disagree on portrait versus landscape, the
            // canvas wins: a portrait screen with a LandscapeLeft canvas is treated as
            // LandscapeLeft. Only the LandscapeLeft and Portrait canvas values trigger this
            // override.
            if(gameCanvasOrientation == ScreenOrientation.LandscapeLeft && (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
               || gameCanvasOrientation == ScreenOrientation.Portrait && (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight))
            {
                orientation = gameCanvasOrientation;
            }
            
            if (SingletonGameObject<GameCanvas>.Instance.IsNotchedDevice)
            {
                _notch = true;
            }
            else
            {
                _notch = false;
            }
            
            LoadAllComponentData(orientation, _notch);
        }

        public void LoadAllComponentData(ScreenOrientation orientation, bool notch = false)
        {
            foreach (BaseComponentSetter setter in _ComponentSetters)
            {
                setter.LoadComponentData(orientation);
            }

            // Notched setters run after the general ones, so where both touch the same component,
            // the notched values are the ones that stay.
            if (notch)
            {
                foreach (BaseComponentSetter setter in _NotchedComponentSetters)
                {
                    setter.LoadComponentData(orientation);
                }
            }            
        }
    }
}
