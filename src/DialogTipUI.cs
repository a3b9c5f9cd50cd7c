/*
 * Modal yes/no dialog driven by message 15004 carrying a TipsBean. It sets the title, the message
 * and both button captions, rebinds the buttons to send the bean's yes or no message lists, then
 * slides and fades in. As in CustomTipsUI, opening runs in a coroutine that waits until isopen is
 * false, and close is ignored unless the dialog is open and not already closing. The buttons send
 * messages but do not close the dialog themselves.
 */
using ObdaZa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//使用这个制作的UI，使用的时候传回的Message的value值附带一个Tipsbean对象即可。
public class DialogTipUI : PanelUIBehaviour {

    /// <summary>
    /// Looked up in Start; HandleMessage uses them for 15004, so that message must not arrive
    /// before Start.
    /// </summary>
    private Button yesbutton, nobutton;

    private Vector3 initlocalpostion;

    private bool isopen;

    private Coroutine coroutine;

    void Awake() {
        msgids = new ushort[] {
            15004,
            15001
        };
        RegisterSelf(this, msgids);
    }

    // Use this for initialization
    void Start() {
        yesbutton = GetUI("div/YesButton").GetComponent<Button>();
        nobutton = GetUI("div/NoButton").GetComponent<Button>();

        initlocalpostion = transform.Find("div").localPosition;
    }

    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            case 15001:
                var msgb = msg as ObjectMessage;
                break;
            case 15004:
                // An open dialog is closed first; the new open then waits in _open until that
                // close completes.
                if (isopen) {
                    close();
                }

                ObjectMessage msgi = msg as ObjectMessage;
                TipsBean msgibean = msgi.value as TipsBean;
                // Earlier listeners are removed so each click sends only the current bean's
                // messages.
                yesbutton.onClick.RemoveAllListeners();
                nobutton.onClick.RemoveAllListeners();
                // buttonNames needs at least two entries: index 0 labels yes and index 1 labels
                // no.
                yesbutton.GetComponentInChildren<Text>().text = msgibean.buttonNames[0];
                nobutton.GetComponentInChildren<Text>().text = msgibean.buttonNames[1];
                yesbutton.onClick.AddListener(() => {
                    // A null list makes the button send nothing; otherwise the messages are sent
                    // in array order.
                    if (msgibean.yesmsgs != null) {
                        for (int i = 0; i < msgibean.yesmsgs.Length; i++) {
                            SendMsg(msgibean.yesmsgs[i]);
                        }
                    }
                });
                nobutton.onClick.AddListener(() => {
                    if (msgibean.nomsgs != null) {
                        for (int i = 0; i < msgibean.nomsgs.Length; i++) {
                            SendMsg(msgibean.nomsgs[i]);
                        }
                    }
                });
                GetUI("div/errortitle").GetComponent<Text>().text = msgibean.title;
                GetUI("div/errormsg").GetComponent<Text>().text = msgibean.message;
                open();
                break;
            default:
                break;
        }

        return true;
    }

    public override void open(bool turnblockedRaycast = true) {
        if (coroutine == null) {
            coroutine = StartCoroutine(_open());
        }
    }

    private System.Collections.IEnumerator _open() {
        // The panel is opened after a previous close has finished, so that close does not hide it again.
        yield return new WaitWhile(() => { return isopen; });
        base.open(true);
        // Alpha on this object's CanvasGroup rises from 0 to 1 in 0.2 s while the div rises 840
        // units in 0.4 s; isopen is set only after the move ends.
        DOTween.To(
            () => 0f,
            x => GetComponent<CanvasGroup>().alpha = x,
            1,
            0.2f
        );
        var tween = transform.Find("div").DOBlendableLocalMoveBy(
            new Vector3(0,
                840,
                0
            ),
            0.4f
        ).SetEase(Ease.OutExpo);
        yield return new WaitUntil(() => !tween.IsPlaying());
        isopen = true;
        StopCoroutine(_open());
        coroutine = null;
    }

    private Tween closeTween;

    /// <summary>
    /// Mirrors the opening: fades out in 0.2 s and moves the div down 840 units, back to where the
    /// next open raises it from.
    /// </summary>
    public override void close(bool turnblockedRaycast = true) {
        if (!isopen) {
            return;
        }

        if (closeTween != null && closeTween.IsPlaying()) {
            return;
        }

        DOTween.To(
            () => 1f,
            x => GetComponent<CanvasGroup>().alpha = x,
            0,
            0.2f
        );
        closeTween = transform.Find("div").DOBlendableLocalMoveBy(
            new Vector3(0,
                -840,
                0
            ),
            0.2f
        ).OnComplete(() => {
                // Clearing isopen in the completion callback releases any _open waiting on it.
                isopen = false;
                base.close(true);
            }
        );
    }
}
