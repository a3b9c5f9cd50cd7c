/*
 * Rotates and scales this object from two-finger gestures. While enabled it listens to LeanTouch's
 * twist event. Unless a finger is over GUI, it applies the current twist degrees as a rotation
 * relative to camera and the current pinch scale as a scale factor.
 */
using Lean;
using UnityEngine;

public class ProjectionRotatieScale : MonoBehaviour
{
    public Camera camera;
    protected virtual void OnEnable()
    {
        // Hook into the OnTwistDegrees event
        LeanTouch.OnTwistDegrees += OnTwistDegrees;
    }

    protected virtual void OnDisable()
    {
        // Unhook from the OnTwistDegrees event
        LeanTouch.OnTwistDegrees -= OnTwistDegrees;
    }

    public void OnTwistDegrees(float degrees)
    {
        bool anyone=false;

        foreach (var item in LeanTouch.Fingers)
        {
            if (item.IsOverGui)
            {
                anyone = true;
                break;
            }
        }

        if (anyone)
        {
            return;
        }
        // The RotateObject method rotates objects
        LeanTouch.RotateObject(this.transform, LeanTouch.TwistDegrees,camera);
        LeanTouch.ScaleObject(this.transform, LeanTouch.PinchScale);
    }
}
