/*
 * Sets the CanvasScaler width/height match on message 15027 according to screen orientation:
 * matchWidth in any landscape orientation, matchHeight otherwise. The required CanvasScaler on the
 * same object is fetched on each message.
 */
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;

//用于将在噢普系统中的UI界面的大小变更，统一大小。

/// <summary>
/// CanvasUIbehaviours.
/// </summary>
[RequireComponent(typeof(CanvasScaler))]
public class CanvasUIBehaviour : UIControllerBase {

    /// <summary>
    /// Used for every non-landscape orientation; with the default 0 the scaler matches width only.
    /// </summary>
    public float matchHeight = 0.0f;

    /// <summary>
    /// Used in landscape; the default 1 makes the scaler match height only.
    /// </summary>
    public float matchWidth = 1;


    // Use this for initialization
    private void Awake() {
        msgids = new ushort[] {
            15027
        };
        RegisterSelf(this, msgids);
    }


    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            case 15027:
                if (Screen.orientation == ScreenOrientation.LandscapeLeft ||
                    Screen.orientation == ScreenOrientation.LandscapeRight ||
                    Screen.orientation == ScreenOrientation.Landscape) {
                    GetComponent<CanvasScaler>().matchWidthOrHeight = matchWidth;
                }
                else {
                    GetComponent<CanvasScaler>().matchWidthOrHeight = matchHeight;
                }

                break;
            default:
                break;
        }

        return true;
    }
}
