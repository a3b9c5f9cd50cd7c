/*
 * Loading indicator: message 15088 opens the panel and spins its Image child, and 15089 closes the
 * panel and kills the spin.
 */
using ObdaZa;
using DG.Tweening;
using UnityEngine;

public class LoadingPanel : PanelUIBehaviour {
    /// <summary>
    /// Holds the spin tween started by 15088 so that 15089 can kill it.
    /// </summary>
    private Tweener _loading;

    // Use this for initialization
    void Awake() {
        msgids = new ushort[] {
            15088,
            15089,
            15087
        };
        RegisterSelf(this, msgids);
    }


    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            case 15087:
                ObjectMessage cmsg = msg as ObjectMessage;
                break;
            case 15088:
                open();
                // Turns the image -180 degrees about z each second and loops without limit (-1),
                // so it keeps spinning until killed.
                _loading = transform.Find("Image").DOBlendableRotateBy(new Vector3(0, 0, -180), 1, RotateMode.Fast)
                    .SetLoops(-1).Play();
                break;
            case 15089:
                close();
                _loading.Kill();
                break;
            default:
                break;
        }

        return true;
    }
}
