// Stand-in for UnityEngine.Screen: a phone's screen whose width and height follow its orientation. A
// fixed orientation that the app sets is taken at once; under AutoRotation the screen follows the
// device (Input.SetDeviceOrientation, the player's `rotate`) where the autorotate flags allow it.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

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
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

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

        /// <summary>Sets the panel's size in pixels as seen in the current orientation.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _long = Mathf.Max(width, height);
            _short = Mathf.Min(width, height);
            fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, FullScreenMode mode) { SetResolution(width, height, mode != FullScreenMode.Windowed); }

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
