// Stand-in for the Vuforia AR device: initialises and starts at once, never tracks; trackables change status only through SetStatus.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum InitError
        {
            INIT_ERROR, INIT_DEVICE_NOT_SUPPORTED, INIT_NO_CAMERA_ACCESS,
            INIT_LICENSE_ERROR_MISSING_KEY, INIT_LICENSE_ERROR_INVALID_KEY,
            INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT, INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT,
            INIT_LICENSE_ERROR_CANCELED_KEY, INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH,
            INIT_EXTERNAL_DEVICE_NOT_DETECTED
        }
    }

    public class VuforiaRuntime
    {
        public static readonly VuforiaRuntime Instance = new VuforiaRuntime();
        event Action<VuforiaUnity.InitError> initError;   // the stand-in device never fails to initialise
        public bool HasInitialized { get; private set; }
        public void InitVuforia() { HasInitialized = true; }
        public void RegisterVuforiaInitErrorCallback(Action<VuforiaUnity.InitError> callback) { initError += callback; }
    }

    public class VuforiaARController
    {
        public static readonly VuforiaARController Instance = new VuforiaARController();
        readonly List<Action> started = new List<Action>();
        public void RegisterVuforiaStartedCallback(Action callback) { started.Add(callback); }
        public void UnregisterVuforiaStartedCallback(Action callback) { started.Remove(callback); }
        internal void OnStarted() { foreach (var a in started.ToArray()) a(); }
    }

    // The AR camera behaviour; a scene may hold one, else one is made on first use.
    public class VuforiaBehaviour : MonoBehaviour
    {
        static VuforiaBehaviour instance;
        internal bool started;
        public event Action StartEvent;
        public event Action UpdateEvent;

        public static VuforiaBehaviour Instance
        {
            get
            {
                if (!instance) instance = new GameObject("ARCamera").AddComponent<VuforiaBehaviour>();
                return instance;
            }
        }

        void Awake() { if (!instance) instance = this; }
        void OnDisable() { started = false; }
        void Update() { if (started) UpdateEvent?.Invoke(); }

        internal void StartVuforia()
        {
            if (started || !enabled) return;
            started = true;
            VuforiaARController.Instance.OnStarted();
            StartEvent?.Invoke();
        }
    }

    public class VuforiaManager
    {
        public static readonly VuforiaManager Instance = new VuforiaManager();
        public Transform ARCameraTransform { get { return VuforiaBehaviour.Instance.transform; } }
    }

    public class VideoBackgroundManager
    {
        public static readonly VideoBackgroundManager Instance = new VideoBackgroundManager();
        public bool VideoBackgroundEnabled { get; private set; }
        public void SetVideoBackgroundEnabled(bool enabled) { VideoBackgroundEnabled = enabled; }
    }

    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO }
        public static readonly CameraDevice Instance = new CameraDevice();
        public FocusMode CurrentFocusMode { get; private set; }

        // Starts the camera once Vuforia is initialised; the started callbacks fire on the first start.
        public bool Start()
        {
            // Starting needs only InitVuforia to have run, and, unlike Vuforia, no camera is
            // opened: the started callbacks and StartEvent run inside this call, once until the
            // behaviour is disabled.
            if (!VuforiaRuntime.Instance.HasInitialized) return false;
            VuforiaBehaviour.Instance.StartVuforia();
            return true;
        }

        /// <summary>
        /// Any mode is accepted and reported as set here; Vuforia returns false for a mode the
        /// device cannot use.
        /// </summary>
        public bool SetFocusMode(FocusMode mode) { CurrentFocusMode = mode; return true; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        // Set in the inspector (here: by the scene builder or a test).
        public string TrackableName { get; set; } = string.Empty;
        public Status CurrentStatus { get; private set; } = Status.NO_POSE;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { if (!handlers.Contains(handler)) handlers.Add(handler); }
        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) { return handlers.Remove(handler); }

        // Test/host hook standing in for the camera: changes the status and notifies every handler.
        public void SetStatus(Status newStatus)
        {
            var previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (var h in handlers.ToArray()) h.OnTrackableStateChanged(previous, newStatus);
        }
    }

    public class StateManager
    {
        // The active trackables of the loaded scenes.
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() { return UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>(); }
    }

    public class TrackerManager
    {
        public static readonly TrackerManager Instance = new TrackerManager();
        readonly StateManager stateManager = new StateManager();
        public StateManager GetStateManager() { return stateManager; }
    }
}
