// Stand-in for the Android status/navigation bar plug-in: no device bars; it logs and keeps the requested states.
using UnityEngine;

public enum AndroidBarStates { Visible, TranslucentOverContent, Hidden }

public static class AndroidStatusBar
{
    static AndroidBarStates statusState = AndroidBarStates.Visible, navigationState = AndroidBarStates.Visible;

    // The activity window the next state change applies to.
    public static AndroidJavaObject CurControlWindow;

    public static AndroidBarStates statusBarState
    {
        get => statusState;
        set { statusState = value; Debug.Log("AndroidStatusBar: status bar " + value); }
    }

    public static AndroidBarStates navigationBarState
    {
        get => navigationState;
        set { navigationState = value; Debug.Log("AndroidStatusBar: navigation bar " + value); }
    }
}
