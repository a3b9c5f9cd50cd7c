/*
 * Shows a title/message tip that slides and fades in on message 15005 and out on 15006. It reacts
 * only when the message's TipsBean carries this component's id. Opening runs as a coroutine that
 * waits for a visible tip to finish closing, so a 15005 while open first closes the tip and then
 * reopens it with the new text. isopen, coroutine and closeSequence together keep open and close
 * animations from overlapping.
 */
using ObdaZa;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

//使用这个制作的UI，使用脚本调用的时候传回的Message的value值附带一个Tipsbean对象即可。
public class CustomTipsUI : PanelUIBehaviour {
    private Sequence closeSequence;
    /// <summary>
    /// Set in the inspector; messages whose TipsBean id differs are ignored, so several tips can
    /// share the same message ids.
    /// </summary>
    public int id;

    public Text title;
    public Text message;
    /// <summary>
    /// The object that is moved and faded; it must have a CanvasGroup.
    /// </summary>
    public GameObject animctrl;

    private Vector3 initlocalposition;
    /// <summary>
    /// True only from the end of the open tween until the close sequence completes.
    /// </summary>
    private bool isopen;

    /// <summary>
    /// Non-null while an open is waiting or animating; a second open call during that time is
    /// dropped.
    /// </summary>
    private Coroutine coroutine;

    void Awake() {
        msgids = new ushort[] {
            15005,
            15006
        };
        RegisterSelf(this, msgids);
    }

    // Use this for initialization
    void Start() {}

    public override bool HandleMessage(MessageBase msg) {
        // Both ids must carry an ObjectMessage holding a TipsBean.
        var msgb = (msg as ObjectMessage);
        TipsBean tb = msgb.value as TipsBean;
        if (tb.id != id) {
            return true;
        }

        switch (msg.msgID) {
            case 15006:
                close();
                break;
            case 15005:
                // Closes the current tip and replaces the text at once; open then waits in _open
                // until isopen is cleared.
                close();

                if (message) {
                    message.text = tb.message;
                }

                if (title) {
                    title.text = tb.title;
                }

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
        // Waits for the close sequence's completion callback to clear isopen.
        yield return new WaitWhile(() => { return isopen; });
        base.open(true);
        // Moves from 60 units below the current position up to it over 0.3 s, e.g. y -60 to y 0,
        // while alpha rises from 0 to 1.
        var tween = DOTween.To(
            () => (Vector3)animctrl.transform.localPosition -
                  (Vector3)new Vector3(0, 60, 0),
            x => animctrl.transform.localPosition = x,
            animctrl.transform.localPosition,
            0.3f
        );
        DOTween.To(
            () => 0f,
            x => animctrl.GetComponent<CanvasGroup>().alpha = x,
            1,
            0.3f
        );
        yield return new WaitUntil(() => !tween.IsPlaying());
        isopen = true;
        StopCoroutine(_open());
        coroutine = null;
    }

    public override void close(bool turnblockedRaycast = true) {
        // Ignored unless fully open and not already closing, so repeated 15006 messages do not
        // stack tweens.
        if (!isopen) {
            return;
        }

        if (closeSequence != null && closeSequence.IsPlaying()) {
            return;
        }

        closeSequence = DOTween.Sequence();
        closeSequence.Append(
                DOTween.To(() => (Vector3)animctrl.transform.localPosition,
                    x => animctrl.transform.localPosition = x,
                    animctrl.transform.localPosition +
                    (Vector3)new Vector3(0, 60, 0),
                    0.5f)
            ).Insert(0,
                DOTween.To(() => 1f,
                    x => animctrl.GetComponent<CanvasGroup>().alpha = x,
                    0,
                    0.5f))
            .OnComplete(() => {
                base.close(true);
                // The sequence moved the object up 60, so moving it back down restores the rest
                // position that the next open starts 60 below.
                animctrl.transform.localPosition -= (Vector3)new Vector3(0, 60, 0);
                isopen = false;
            });
    }
}
