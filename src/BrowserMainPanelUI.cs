/*
 * Drives the browser main screen: on non-iPhone-X configurations it resizes the title, bottom and
 * scroll-view areas, wires the bottom tab toggles and title buttons to outgoing messages, and
 * swaps the title text and button visibility when messages 15038, 15039 and 15013 arrive. Awake
 * registers those ids. Start resolves the panels and toggles and then calls init, which needs
 * settingbutton already assigned. The shop tab is activated only for users whose stored type is
 * not 1.
 */
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Browser主界面的控制类
/// </summary>
public class BrowserMainPanelUI : UIControllerBase {
    private Toggle cloudbutton;
    private Toggle shopbutton;
    /// <summary>
    /// Assigned in Start just before init runs; init attaches its listener, so init must not run
    /// earlier.
    /// </summary>
    private Toggle settingbutton;

    // Use this for initialization
    private void Awake() {
        msgids = new ushort[] {
            15038,
            15039,
            15013,
        };
        RegisterSelf(this, msgids);
    }

    void Start() {
        MsgUIBehaviour bottomPanel = GetUI("bottomPanel");
        MsgUIBehaviour titlePanel = GetUI("titlePanel");
        Debug.LogError(Screen.currentResolution.width + "x" + Screen.currentResolution.height);
        // Except on iPhone X, the title becomes 230 units tall, the bottom panel moves to y -100
        // and the scroll view gains 200 units of height; e.g. a 1080x1500 scroll view becomes
        // 1080x1700.
        if (!Config.ISIPHONEX) {
            RectTransform titlerect = titlePanel.GetComponent<RectTransform>();
            titlerect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 230);
            RectTransform bottomrect = bottomPanel.GetComponent<RectTransform>();
            bottomrect.anchoredPosition = new Vector2(0, -100);

            // The current size is read first so that only the height grows and the width is kept.
            Vector2 scrollrectsize = base.transform.Find("Scroll View").GetComponent<RectTransform>().sizeDelta;
            base.transform.Find("Scroll View").GetComponent<RectTransform>().sizeDelta =
                new Vector2(scrollrectsize.x, scrollrectsize.y + 200);
        }


        cloudbutton = bottomPanel.transform.Find("CloudButton").GetComponent<Toggle>();
        settingbutton = bottomPanel.transform.Find("SettingButton").GetComponent<Toggle>();
        init();
    }

    /// <summary>
    /// 初始化方法
    /// </summary>
    void init() {
        // In test configuration, sends 15078, the id CustomSubAppPanelUI opens its panel on.
        if (ExtConfig.ISTEST == 1) {
            SendMsg(new MessageBase(15078));
        }

        //发送商店开启消息
        System.Action OnShopToggleOn = () => {
            SendMsg(new StringMessage(15009, ExtConfig.WEBVIEWURL));
        };

        DataBase db = new DataBase("userbean");
        UserInfoBean ub = db.Value as UserInfoBean;

        // Only when the type is not 1 is the shop button activated and given a listener; otherwise
        // shopbutton stays unassigned.
        if (ub.type != 1) {
            MsgUIBehaviour bottomui = GetUI("bottomPanel");

            bottomui.transform.Find("ShopButton").gameObject.SetActive(true);
            shopbutton = bottomui.transform.Find("ShopButton").GetComponent<Toggle>();

            // Turning the shop tab on loads the URL and sends 15039, whose handler here sets the
            // title to "我的书架". The title is then set to "发现", so the order matters if 15039 is
            // handled immediately.
            shopbutton.onValueChanged.AddListener((bool ison) => {
                if (ison) {
                    OnShopToggleOn();
                    SendMsg(new MessageBase(15039));
                    GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "发现";
                }
                else {
                    // Turning the shop tab off sends 15011.
                    SendMsg(new MessageBase(15011));
                }
            });
        }


        // The settings tab follows the same order, with 15039 first and then "我的账号". Turning it
        // off sends nothing.
        settingbutton.onValueChanged.AddListener((bool ison) => {
            if (ison) {
                SendMsg(new MessageBase(15039));
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "我的账号";
            }
        });


        // The cancel button sends 15039, which this class handles by hiding that same button and
        // restoring the bookshelf title.
        GetUI("titlePanel").transform.Find("cancle").GetComponent<Button>().onClick.AddListener(() => {
            SendMsg(new MessageBase(15039));
        });
        // The Back button sends 15012.
        GetUI("titlePanel/Back").GetComponent<Button>().onClick.AddListener(() => { SendMsg(new MessageBase(15012)); });
    }


    /// <summary>
    /// Handles the three registered ids and returns true in every case.
    /// </summary>
    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            //打开titlePanel的cancle按钮，将text变成
            case 15038:
                GetUI("titlePanel").transform.Find("cancle").GetComponent<CustomUIBehaviour>().show();
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "删除";
                break;
            // Reverses 15038: hides cancel and restores the "我的书架" title.
            case 15039:
                GetUI("titlePanel").transform.Find("cancle").GetComponent<CustomUIBehaviour>().hide();
                GetUI("titlePanel").transform.Find("text").GetComponent<Text>().text = "我的书架";
                break;
            case 15013:
                // 15013 must carry an IntegerMessage. Value 1 shows Back and hides the title text,
                // 0 does the reverse, and any other value changes nothing.
                var msgb = (msg as IntegerMessage);
                if (msgb.value == 1) {
                    GetUI("titlePanel/Back").show();
                    GetUI("titlePanel/text").hide();
                    Debug.Log("Back 显示++++++++++++");
                }
                else if (msgb.value == 0) {
                    GetUI("titlePanel/Back").hide();
                    GetUI("titlePanel/text").show();
                    Debug.Log("Back 消失++++++++++++");
                }

                break;
            default:
                break;
        }

        return true;
    }

    // Update is called once per frame
    void Update() {
    }
}
