// Stand-in for Unity's Input and Screen: state the host injects (keys, acceleration), kept for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>(), s_release = new HashSet<KeyCode>();
        /// <summary>
        /// The host sets acceleration here, and it starts at (0, -1, 0); Unity's property is
        /// read-only and comes from the device.
        /// </summary>
        public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);

        /// <summary>
        /// SetKey and PressKey exist only in this stub for injecting key state; Unity's Input has
        /// no setter for keys.
        /// </summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (s_held.Add(key)) s_down.Add(key); }
            else if (s_held.Remove(key)) s_up.Add(key);
        }
        public static void PressKey(KeyCode key) { SetKey(key, true); s_release.Add(key); }

        internal static void EndFrame()
        {
            s_down.Clear(); s_up.Clear();
            foreach (var k in s_release) SetKey(k, false);
            s_release.Clear();
        }
        internal static void Reset() { s_held.Clear(); s_down.Clear(); s_up.Clear(); s_release.Clear(); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static int s_w = 1080, s_h = 1920;
        static ScreenOrientation s_orientation = ScreenOrientation.Portrait;
        public static int width => s_w;
        public static int height => s_h;
        public static Resolution currentResolution => new Resolution { width = s_w, height = s_h, refreshRate = 60 };
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation
        {
            get => s_orientation;
            set
            {
                s_orientation = value;
                bool land = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                bool port = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if ((land && s_w < s_h) || (port && s_w > s_h)) (s_w, s_h) = (s_h, s_w);
            }
        }
        internal static void Reset() { s_w = 1080; s_h = 1920; s_orientation = ScreenOrientation.Portrait; }
    }
}
