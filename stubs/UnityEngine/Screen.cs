// Stand-in for UnityEngine.Screen: a phone's screen whose width and height follow its orientation. A
// fixed orientation that the app sets is taken at once; under AutoRotation the screen follows the
// device (Input.SetDeviceOrientation, the player's `rotate`) where the autorotate flags allow it.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public static class Screen
    {
        // The panel's long and short sides in pixels.
        private static int _long = 1920, _short = 1080;
        private static ScreenOrientation _requested = ScreenOrientation.AutoRotation;
        private static ScreenOrientation _current = ScreenOrientation.LandscapeLeft;

        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        private static bool IsPortrait(ScreenOrientation o) { return o == ScreenOrientation.Portrait || o == ScreenOrientation.PortraitUpsideDown; }

        public static int width { get { return IsPortrait(_current) ? _short : _long; } }
        public static int height { get { return IsPortrait(_current) ? _long : _short; } }
        public static float dpi { get; set; } = 420f;

        /// <summary>The screen's orientation now; setting a fixed one turns the screen to it, AutoRotation lets it follow the device.</summary>
        public static ScreenOrientation orientation
        {
            get { return _current; }
            set
            {
                _requested = value;
                if (value == ScreenOrientation.AutoRotation) FollowDevice();
                else if (value != ScreenOrientation.Unknown) _current = value;
            }
        }

        internal static void FollowDevice()
        {
            if (_requested != ScreenOrientation.AutoRotation) return;
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.Portrait: if (autorotateToPortrait) _current = ScreenOrientation.Portrait; break;
                case DeviceOrientation.PortraitUpsideDown: if (autorotateToPortraitUpsideDown) _current = ScreenOrientation.PortraitUpsideDown; break;
                case DeviceOrientation.LandscapeLeft: if (autorotateToLandscapeLeft) _current = ScreenOrientation.LandscapeLeft; break;
                case DeviceOrientation.LandscapeRight: if (autorotateToLandscapeRight) _current = ScreenOrientation.LandscapeRight; break;
            }
        }

        internal static void Reset()
        {
            _long = 1920;
            _short = 1080;
            _requested = ScreenOrientation.AutoRotation;
            _current = ScreenOrientation.LandscapeLeft;
            autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
        }
    }
}
