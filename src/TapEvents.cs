/*
 * Raises onTap for each LeanTouch finger tap made outside GUI while the component is enabled, and
 * drops taps over GUI. The nested TapEvent type takes a Vector3, but onTap is a plain UnityEvent
 * that carries no data.
 */
using Lean;
using UnityEngine;
using UnityEngine.Events;

public class TapEvents : MonoBehaviour
{
    public UnityEvent onTap = new UnityEvent();

    protected virtual void OnEnable()
    {
        LeanTouch.OnFingerTap += OnFingerTap;
    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnFingerTap -= OnFingerTap;
    }

    public void OnFingerTap(LeanFinger finger)
    {

        if (finger.IsOverGui)
        {
            // Ignore if over GUI
        }
        else
        {
            onTap.Invoke();
        }
    }

    // Extended UnityEvent that additionally passes a Vector3
    public class TapEvent : UnityEvent<Vector3>
    {
    }
}
