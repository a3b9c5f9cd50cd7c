/*
 * Pans and zooms a view from multi-finger gestures. While enabled, each multi-finger drag moves
 * this object against the camera's up and right axes, scaled by speed, and then clamps its
 * position to a fixed box. After every frame's updates, the pinch scale divides the camera's field
 * of view, which is then held between MinFov and MaxFov. Drags are skipped when any finger is over
 * GUI. ResetCamera can also be run from the Inspector context menu, and it restores the position,
 * the field of view and both pivot rotations.
 */
using Lean;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DragZoomVR : MonoBehaviour
{
    public Camera camera;
    public float MaxFov = 60;
    public float MinFov;
    public float speed = 0.01f;

    public Transform X;
    public Transform Y;
    bool isDrag;
    bool isZoom;

    protected virtual void OnEnable()
    {
        LeanTouch.OnMultiDrag += OnMultiDrag;
    }

    protected virtual void OnDisable()
    {
        LeanTouch.OnMultiDrag -= OnMultiDrag;
    }

    public void OnMultiDrag(Vector2 drag)
    {
        bool anyone = false;

        foreach (var finger in LeanTouch.Fingers)
        {
            if (finger.IsOverGui)
            {
                anyone = true;
                break;
            }
        }

        if (anyone)
        {
            return;
        }
        // Example: with speed 0.01 and a drag of (100, 50), the position moves 0.5 along the
        // camera's negative up axis and 1 along its negative right axis.
        Vector3 dir;
        dir = -camera.transform.up.normalized;
        dir *= (drag.y * speed);
        transform.position += dir;
        dir = -camera.transform.right.normalized;
        dir *= (drag.x * speed);
        transform.position += dir;

        // Each axis is clamped on its own, so x and z stay within [-11, 11] and y within [-6, 30].
        // Going out of range on one axis leaves the other two as they were.
        if (transform.position.x > 11f)
        {
            transform.position = new Vector3(11, transform.position.y, transform.position.z);
        }
        if (transform.position.x < -11f)
        {
            transform.position = new Vector3(-11, transform.position.y, transform.position.z);
        }

        if (transform.position.y > 30f)
        {
            transform.position = new Vector3(transform.position.x, 30, transform.position.z);
        }
        if (transform.position.y < -6f)
        {
            transform.position = new Vector3(transform.position.x, -6f, transform.position.z);
        }
        if (transform.position.z > 11f)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, 11);
        }
        if (transform.position.z < -11f)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, -11);
        }
    }

    protected virtual void LateUpdate()
    {
        // The > 0 check avoids dividing by zero. A scale above 1 narrows the view and a scale
        // below 1 widens it. Example: 60 / 1.2 = 50, while 60 / 0.8 = 75 is clamped down to
        // MaxFov.
        if (camera != null && LeanTouch.PinchScale > 0)
        {
            camera.fieldOfView /= LeanTouch.PinchScale;

            camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, MinFov, MaxFov);
        }
    }

    [ContextMenu("reset")]
    public void ResetCamera()
    {
        transform.position = new Vector3(0, 0, 0);
        camera.fieldOfView = 60;
        X.localRotation = Quaternion.Euler(0, 0, 0);
        Y.localRotation = Quaternion.Euler(0, 270, 270);
    }
}
