// Stand-in for Lean Touch: static gesture events and values, fed by Simulate* calls from the host and raised in the next frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    public class LeanFinger
    {
        public int Index;
        public Vector2 ScreenPosition, ScreenDelta;
        // No UI ray cast here: the host says whether the simulated touch lies over the UI.
        public bool IsOverGui;
    }

    public class LeanTouch : MonoBehaviour
    {
        public static event Action<LeanFinger> OnFingerTap, OnFingerDrag;
        public static event Action<Vector2> OnMultiDrag;
        public static event Action<float> OnTwistDegrees;

        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        public static Vector2 DragDelta;
        public static float PinchScale = 1f, TwistDegrees;

        static LeanTouch instance;
        static Action pending;

        void Awake() { instance = this; }

        // A gesture lasts one frame: its values are cleared before the next one is applied.
        void Update()
        {
            Fingers.Clear(); DragDelta = Vector2.zero; PinchScale = 1f; TwistDegrees = 0f;
            var p = pending; pending = null;
            p?.Invoke();
        }

        static void Queue(int fingers, Vector2 position, Vector2 delta, bool overGui, Action raise)
        {
            if (!instance) { var go = new GameObject("LeanTouch"); DontDestroyOnLoad(go); go.AddComponent<LeanTouch>(); }
            pending += () =>
            {
                // Gestures queued for one frame share their fingers (a pinch with a twist is two fingers).
                for (int i = Fingers.Count; i < fingers; i++) Fingers.Add(new LeanFinger { Index = i, ScreenPosition = position, ScreenDelta = delta, IsOverGui = overGui });
                raise();
            };
        }

        public static void SimulateTap(Vector2 position, bool overGui = false)
            => Queue(1, position, Vector2.zero, overGui, () => Raise(OnFingerTap, Fingers[0]));
        public static void SimulateDrag(Vector2 delta, int fingers = 1, bool overGui = false)
            => Queue(fingers, Vector2.zero, delta, overGui, () =>
            {
                DragDelta = delta;
                foreach (var f in Fingers.ToArray()) Raise(OnFingerDrag, f);
                Raise(OnMultiDrag, delta);
            });
        public static void SimulatePinch(float scale, bool overGui = false)
            => Queue(2, Vector2.zero, Vector2.zero, overGui, () => PinchScale = scale);
        public static void SimulateTwist(float degrees, bool overGui = false)
            => Queue(2, Vector2.zero, Vector2.zero, overGui, () => { TwistDegrees = degrees; Raise(OnTwistDegrees, degrees); });

        // Handlers of destroyed objects are skipped (a test's EngineLoop.Reset destroys them without OnDisable).
        static void Raise<T>(Action<T> e, T arg)
        {
            if (e != null) foreach (Action<T> h in e.GetInvocationList()) if (!(h.Target is UnityEngine.Object o) || o) h(arg);
        }

        // Turns the object about the camera's view axis (world z without a camera).
        public static void RotateObject(Transform transform, float deltaRotation, Camera camera = null)
        {
            if (transform == null) return;
            Vector3 axis = camera != null ? camera.transform.forward : Vector3.forward;
            transform.rotation = Quaternion.AngleAxis(deltaRotation, axis) * transform.rotation;
        }

        public static void ScaleObject(Transform transform, float scale)
        {
            if (transform != null) transform.localScale *= scale;
        }
    }
}
