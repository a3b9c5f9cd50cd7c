/*
 * Toggle switch backed by PlayerPrefs. On Start it reads the saved 0/1 value under key and places
 * the slider knob at the matching end. Each button click tweens the knob to the other end. When a
 * tween finishes, the end it reached decides whether the on or off UnityEvent fires, and message
 * 18075 is sent with the key and 1 or 0. maxOn chooses which end means on.
 */
using DG.Tweening;
using ObdaZa;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SwitchMsgUI : UIControllerBase
{
    public RectTransform slider;
    public float spacing;
    public string key;
    [Range(0, 1)]
    public int defaultValue;
    public bool maxOn;
    Button clickrect;
    /// <summary>
    /// Tracks which end the knob is at. It is updated only when a tween completes, so a click
    /// during a running tween still sees the old side.
    /// </summary>
    bool ismax;
    float maxvalue;
    float minvalue;

    public UnityEvent on;
    public UnityEvent off;

    private void Awake()
    {
        msgids = new ushort[]
       {
            15022,15023,15025,15024
       };
        RegisterSelf(this, msgids);
    }
    void Start()
    {
        defaultValue=PlayerPrefs.GetInt(key,defaultValue);
        // For example, maxOn true with stored 1 gives ismax true, and maxOn false with stored 0
        // also gives ismax true. The knob's starting end therefore always matches the stored
        // value.
        if(maxOn)
        {
            ismax = defaultValue == 1;
        }
        else
        {
            ismax = defaultValue == 0;
        }
        clickrect = GetComponent<Button>();
        clickrect.onClick.AddListener(switchState);
       
        float sliderWidth = slider.rect.width;
        float width = GetComponent<RectTransform>().rect.width;
        // For example, a 200-wide switch with an 80-wide knob and spacing 10 gives minvalue 10 and
        // maxvalue 110 as local X targets.
        maxvalue = width - sliderWidth - spacing;
        minvalue = spacing;
        if (ismax)
        {
            // The initial move also runs the completion callback. So on Start the matching event
            // fires and 18075 is resent with the stored value.
            MoveToMax();
        }
        else
        {
            MoveToMin();
        }
    }

    private void switchState()
    {
        if (!ismax)
        {
            MoveToMax();
        }
        else
        {
            MoveToMin();
        }
    }
    private void MoveToMax()
    {
        slider
           .DOLocalMoveX(maxvalue, 0.3f).OnComplete(() =>
           {
               ismax = true;
               if (maxOn)
               {
                   open();
               }
               else
               {
                   close();
               }
           });
    }
    private void MoveToMin()
    {
        slider
            .DOLocalMoveX(minvalue, 0.3f).OnComplete(() =>
            {
                ismax = false;
                if (!maxOn)
                {
                    open();
                }
                else
                {
                    close();
                }
            });
    }

    void open()
    {
        on.Invoke();
        SendMsg(new ObjectMessage(18075,new PlayerPrefsBean(key, 1, true)));
    }

    void close()
    {
        off.Invoke();
        SendMsg(new ObjectMessage(18075, new PlayerPrefsBean(key, 0, true)));
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case 15022:
                break;
            case 15024:
                break;
        }
        return true;
    }
}
