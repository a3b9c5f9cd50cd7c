/*
 * Turns drags into rotation of two transforms. While enabled it listens to LeanTouch's finger-drag
 * event, and on each drag it rotates x by the horizontal drag delta and y by the vertical delta,
 * each scaled by speed and paired with its own camera. Drags are skipped when any finger is over
 * GUI or more than one finger is down.
 */
using Lean;
using UnityEngine;

public class DragRotate : MonoBehaviour
{
    public Transform x;
    public Transform y;
    public Camera cx;
    public Camera cy;

    public float speed=0.1f;

    protected virtual void OnEnable()
    {
        // Hook into the OnFingerDrag event
        LeanTouch.OnFingerDrag += OnFingerTap;
    }

    protected virtual void OnDisable()
    {
        // Unhook from the OnFingerDrag event
        LeanTouch.OnFingerDrag -= OnFingerTap;
    }

    public void OnFingerTap(LeanFinger finger)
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

        // Only one-finger drags rotate. Example: with speed 0.1 and a drag delta of (20, -10), x
        // is rotated by 2 and y by -1.
        if (LeanTouch.Fingers.Count>1)
        {
            return;
        }
        // The RotateObject method rotates objects
        LeanTouch.RotateObject(x, LeanTouch.DragDelta.x * speed, cx);
        LeanTouch.RotateObject(y, LeanTouch.DragDelta.y * speed, cy);
	}
}
