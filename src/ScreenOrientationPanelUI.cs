/*
 * Prompts the user to rotate the device when a scene needs an orientation other than the current
 * one. Message 15085 carries the wanted orientation; the panel opens, a looping fade, rotate and
 * fade animation plays on the phone image, and the tip text gets a suffix. Update then polls
 * Screen.orientation every frame and calls close once it matches, which resets the animation, text
 * and image.
 */
using DG.Tweening;
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ScreenOrientationPanelUI : PanelUIBehaviour
{
    private RawImage rawimage;
    private ScreenOrientation curOrientation;

    private Image image;
    private Text text;
    private bool isopen=false;

    /// <summary>
    /// Holds the tip text without any orientation suffix; Awake takes it from the Text component.
    /// </summary>
    private string tipstr=string.Empty;

    private Sequence anim;

    void Awake()
    {
        msgids = new ushort[1] { 15085
        };
        RegisterSelf(this, msgids);
        image = GetComponent<Image>();
        rawimage = transform.Find("RawImage").GetComponent<RawImage>();
        text = transform.Find("Text").GetComponent<Text>();
        tipstr = text.text;
    }

  

    public override bool HandleMessage(MessageBase msg)
    {
        if (msg.msgID == 15085)
        {//更新横竖屏状态
            // Resetting first drops any suffix left by an earlier 15085 that arrived while the
            // panel was open.
            text.text = tipstr;
            ObjectMessage om = msg as ObjectMessage;
            curOrientation = (om.value as SceneBean).screenOrientation;
            // When the screen already has the wanted orientation nothing opens and the text stays
            // plain.
            if (curOrientation == Screen.orientation)
            {
                return true;
            }
            open();
      
            Vector3 from=Vector3.zero;
            string tippingStr = string.Empty;
            switch (curOrientation)
            {
                case ScreenOrientation.LandscapeLeft: //横屏 左
                
                    from=new Vector3(0,0,90);
                    tippingStr = " 切换横屏";
                    break;
                case ScreenOrientation.LandscapeRight: //横屏 右
                  rawimage.transform.localEulerAngles = new Vector3(0, 0, 40);
                    from=new Vector3(0,0,-90);
                    // A y-scale of -1 mirrors the image for right landscape; close sets the scale
                    // back to one.
                    rawimage.transform.localScale=new Vector3(1,-1,1);
                    tippingStr = " 切换横屏";
                    break;
                case ScreenOrientation.Portrait://竖屏
                    rawimage.transform.localEulerAngles = new Vector3(0, 0, 40);
                    from=new Vector3(0,0,90);
                    tippingStr = " 切换竖屏";
           
                    break;
                // Any other orientation leaves from at zero, so the rotate step turns nothing and
                // the suffix stays empty.
                default: break;
            }

            // One loop lasts 2.5 s: a 0.5 s fade in, a 1.5 s rotation by from and a 0.5 s fade
            // out; -1 repeats the loop until close kills it.
            anim = DOTween.Sequence()
                .Append(rawimage.DOFade(1,0.5f))
                .Append(rawimage.transform.DOBlendableLocalRotateBy(from,1.5f).SetEase(Ease.InOutExpo)) 
                .Append(rawimage.DOFade( 0,0.5f))
                .SetLoops(-1,LoopType.Restart);
           
           
            isopen = true;

            // text.text still equals the reset tipstr here, so only the suffix is added; for
            // Portrait the plain tip becomes the plain tip plus " 切换竖屏".
            tipstr = text.text;
            text.text += tippingStr;







        }

        return true;
    }
    
    void Update()
    {
        if (!isopen)return;
        if (Screen.orientation  == curOrientation)
        {
            close();
        }
           
    }

    public override void close(bool turnblockedRaycast = true)
    {
        isopen = false;
        anim.Kill();
        text.text = tipstr;
        rawimage.transform.localScale = Vector3.one;
        // Resets the image angle to 130; only LandscapeRight and Portrait set their own start
        // angle of 40, so LandscapeLeft starts from this one.
        rawimage.transform.localEulerAngles = new Vector3(0, 0, 130);
        base.close(turnblockedRaycast);
    }
}
