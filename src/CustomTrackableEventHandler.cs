/*
 * Shows or hides everything under this object as the Vuforia trackable on the same GameObject is
 * found or lost, and raises onFound or onLost to match. Start looks up the TrackableBehaviour and
 * registers this handler with it. Vuforia then reports each status change to
 * OnTrackableStateChanged, which sends it to OnTrackingFound or OnTrackingLost. Any status other
 * than DETECTED, TRACKED or EXTENDED_TRACKED counts as lost. Subclasses can override Start and
 * both handlers.
 */
using UnityEngine;
using Vuforia;

public class CustomTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    /// <summary>
    /// Set in Start and null when the GameObject has no TrackableBehaviour, in which case no status
    /// changes ever arrive.
    /// </summary>
    protected TrackableBehaviour mTrackableBehaviour;
    public EzComponents.UnityEvent onFound = new EzComponents.UnityEvent();
    public EzComponents.UnityEvent onLost = new EzComponents.UnityEvent();

    protected virtual void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // The Unity object check is false when the component is missing, so registration is
        // skipped rather than throwing.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        // Extended tracking counts as found, so content stays visible while the target is
        // estimated rather than seen.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
            OnTrackingFound();
        }
        else if (previousStatus == TrackableBehaviour.Status.TRACKED &&
                 newStatus == TrackableBehaviour.Status.NO_POSE)
        {
            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
            OnTrackingLost();
        }
        else
        {
            OnTrackingLost();
        }
    }

    protected virtual void OnTrackingFound()
    {
        // Passing true includes components on inactive children, so they are already switched the
        // right way when those children become active.
        var rendererComponents = GetComponentsInChildren<Renderer>(true);
        var colliderComponents = GetComponentsInChildren<Collider>(true);
        var canvasComponents = GetComponentsInChildren<Canvas>(true);

        foreach (var component in rendererComponents)
            component.enabled = true;
        foreach (var component in colliderComponents)
            component.enabled = true;
        foreach (var component in canvasComponents)
            component.enabled = true;

        // Listeners run after the components are enabled, so they see the content already visible.
        onFound.Invoke();
    }

    protected virtual void OnTrackingLost()
    {
        var rendererComponents = GetComponentsInChildren<Renderer>(true);
        var colliderComponents = GetComponentsInChildren<Collider>(true);
        var canvasComponents = GetComponentsInChildren<Canvas>(true);

        foreach (var component in rendererComponents)
            component.enabled = false;
        foreach (var component in colliderComponents)
            component.enabled = false;
        foreach (var component in canvasComponents)
            component.enabled = false;

        // Listeners run after the components are disabled, so they see the content already hidden.
        onLost.Invoke();
    }
}
