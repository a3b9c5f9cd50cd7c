// Stand-in for Unity's Input and Screen: state the host injects (keys, mouse, touches, acceleration), kept for one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>(), s_release = new HashSet<KeyCode>();
        static readonly bool[] s_mHeld = new bool[3], s_mDown = new bool[3], s_mUp = new bool[3];
        static Touch[] s_touches = new Touch[0];
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);

        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButton(int button) => s_mHeld[button];
        public static bool GetMouseButtonDown(int button) => s_mDown[button];
        public static bool GetMouseButtonUp(int button) => s_mUp[button];
        public static int touchCount => s_touches.Length;
        public static Touch GetTouch(int index) => s_touches[index];

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (s_held.Add(key)) s_down.Add(key); }
            else if (s_held.Remove(key)) s_up.Add(key);
        }
        public static void PressKey(KeyCode key) { SetKey(key, true); s_release.Add(key); }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed == s_mHeld[button]) return;
            s_mHeld[button] = pressed;
            if (pressed) s_mDown[button] = true; else s_mUp[button] = true;
        }
        public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }

        internal static void EndFrame()
        {
            s_down.Clear(); s_up.Clear();
            foreach (var k in s_release) SetKey(k, false);
            s_release.Clear();
            Array.Clear(s_mDown, 0, 3); Array.Clear(s_mUp, 0, 3);
        }
        internal static void Reset()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_release.Clear();
            Array.Clear(s_mHeld, 0, 3); Array.Clear(s_mDown, 0, 3); Array.Clear(s_mUp, 0, 3);
            s_touches = new Touch[0]; mousePosition = Vector3.zero;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        static int s_w = 1080, s_h = 1920;
        static ScreenOrientation s_orientation = ScreenOrientation.Portrait;
        public static int width => s_w;
        public static int height => s_h;
        public static Resolution currentResolution => new Resolution { width = s_w, height = s_h, refreshRate = 60 };
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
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
        public static void SetResolution(int width, int height, bool fullscreen) { s_w = width; s_h = height; fullScreen = fullscreen; }
    }
}
