/*
 * Shows a sliding notification tip for message 15003. The tip text is set, the panel slides down
 * to y -240, and then it either waits for a click that sends the tip's yes-messages or closes
 * itself after two seconds. open and close are guarded: a new slide-in waits until the previous
 * tip has fully closed, and a close is ignored while the panel is not fully open or is already
 * sliding back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


public class NotifyTipsUI : PanelUIBehaviour
{
    /// <summary>
    /// isopen is true only from the end of the slide-in until the end of the slide-out.
    /// </summary>
    private bool isopen;
    /// <summary>
    /// coroutine is the pending or running slide-in and is reset to null when it finishes;
    /// autoclose is the pending two-second close.
    /// </summary>
    private Coroutine coroutine, autoclose;
    private Tween closeTween;
    void Awake()
    {
        msgids = new ushort[] {15003, 15001};
        RegisterSelf(this, msgids);
    }

    // Use this for initialization
    void Start()
    {
    }


    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15001:
                ObjectMessage om1 = msg as ObjectMessage;
                break;
            case 15003:
                ObjectMessage om2 = msg as ObjectMessage;
                var bean = om2.value as TipsBean;
                var yesbutton = transform.Find("Button");
                // The text is replaced at once, even when an earlier tip is still showing and this
                // one's slide-in has to wait for it to close.
                transform.Find("Button/errormsg").GetComponent<Text>().text = bean.message;
                open();
                // An earlier tip's listener is removed, so a click sends only this tip's messages.
                yesbutton.GetComponent<Button>().onClick.RemoveAllListeners();
                if(bean.yesmsgs!=null && bean.yesmsgs.Length>0)
                    yesbutton.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The handler clears its own listener before sending, so one tip's
                        // messages are sent by at most one click.
                        yesbutton.GetComponent<Button>().onClick.RemoveAllListeners();
                        for (int i = 0; i < bean.yesmsgs.Length; i++)
                        {
                            SendMsg(bean.yesmsgs[i]);
                        }
                    });
                else
                {
                    // A tip without yes-messages has no click action and closes after two seconds.
                    autoclose = StartCoroutine(_autoclose());
                }
                break;
        }
        return true;
    }

    IEnumerator _autoclose()
    {
        yield return new WaitForSeconds(2f);
        close();
    }
    public override void open(bool turnblockedRaycast = true)
    {
        // Stops the auto-close still running for an earlier tip.
        if (autoclose != null) StopCoroutine(autoclose);
        // A second open while a slide-in is pending does not start another one.
        if (coroutine == null)
        {
            coroutine = StartCoroutine(_open());
        }
    }

    IEnumerator _open()
    {
        yield return new WaitWhile(() =>
        {
            //当锁定操作锁之后，需要等到其他操作关闭，才进行当前的操作
            return isopen;
        });
        base.open(true);
        var tween = transform.DOLocalMove(new Vector3(0, -240, 0), 0.5f);
        yield return new WaitUntil(() => { return !tween.IsPlaying(); });
        isopen = true;
        StopCoroutine(_open());
        // Resetting coroutine lets the next open start a new slide-in.
        coroutine = null;
    }

    public override void close(bool turnblockedRaycast = true)
    {
        if (!isopen)
        {
            return;
        }

        // A close that arrives while the slide-out tween is playing is dropped, so base.close runs
        // once per slide-out.
        if (closeTween != null && closeTween.IsPlaying())
        {
            return;
        }

        closeTween = transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f).OnComplete((() =>
        {
            isopen = false;
            base.close();
         
        }));
    }
    
    
}
