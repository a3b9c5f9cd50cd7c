/*
 * Main menu layer. A ScrollSnap pager advances every 3 seconds and wraps back to the first page.
 * The login buttons are shown and wired according to the configured user types or an incoming menu
 * type. A refresh message requests a value through 24009 and calls show when it comes back as
 * -999. 15052 hides and unhooks both login buttons, and OnDestroy cancels the repeating page
 * change.
 */
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// 本应用的主菜单界面
/// </summary>
public class MainLayerUI : UIControllerBase {
    private ScrollSnap snap;

    void Awake() {
        msgids = new ushort[] {
            MsgID.mainscene_refresh,
            15051,
            15052,
            15053,
        };

        RegisterSelf(this, msgids);
    }

    // Use this for initialization
    void Start() {
        snap = GetUI("Panel/ScrollSnap").GetComponent<ScrollSnap>();
        // First fires 3 s after Start and then every 3 s; it is looked up by method name, so
        // renaming changeImage stops it without a compile error.
        InvokeRepeating("changeImage", 3f, 3f);
    }

    void changeImage() {
        // Page 3 is treated as the last page: from it the pager jumps to 0, otherwise it moves
        // forward one, giving 0, 1, 2, 3, 0.
        if (snap.CurrentPage() == 3) {
            snap.ChangePage(0);
        }
        else {
            snap.NextScreen();
        }
    }

    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            case MsgID.mainscene_refresh:
                // The callback's first object must be an int; only -999 triggers show.
                SendMsg(new EventMessage(24009, (objs) => {
                    int value = (int)objs[0];
                    if (value == -999) {
                        show();
                    }
                }));

                break;
            case 15051:
                var msgi = msg as IntegerMessage;
                // Shows one login button for the menu type; the BRAVALIX type shows none.
                switch (msgi.value) {
                    case (int)MainmenuType.MainmenuTypeBRAVALIX:
                        break;
                    case (int)MainmenuType.MainmenuTypeCoreApp:
                        GetUI("Panel/GuestLoginButton").show();
                        break;
                    case (int)MainmenuType.MainmenuTypeZentedex:
                        GetUI("Panel/WXLoginButton").show();
                        break;
                    default:
                        break;
                }

                break;
            case 15052:
                Debug.Log("mainmenuLoggedin");
                GetUI("Panel/WXLoginButton").hide();
                GetUI("Panel/GuestLoginButton").hide();
                // Removing the listeners added in show means a later show does not attach the same
                // handler a second time.
                GetUI("Panel/WXLoginButton").GetComponent<Button>().onClick
                    .RemoveListener(WXLogin);
                GetUI("Panel/GuestLoginButton").GetComponent<Button>().onClick
                    .RemoveListener(GuestLogin);
                break;
            case 15053:
                show();
                break;
        }

        return true;
    }

    //不同配置对应不同的登录方式
    public void show() {
        GetUI("Panel/WXLoginButton").GetComponent<Button>().onClick.AddListener(WXLogin);
        GetUI("Panel/GuestLoginButton").GetComponent<Button>().onClick
            .AddListener(GuestLogin);
        // Reads the stored UserType array. Guest and third-party entries each reveal their button,
        // and other types reveal none.
        DataBase usertypelistb = new DataBase("usertypelist");
        UserType[] usertypes = usertypelistb.Value as UserType[];
        foreach (var usertype in usertypes) {
            switch (usertype) {
                case UserType.AccountUser:
                    break;
                case UserType.AdminUser:
                    break;
                case UserType.GuestUser:
                    GetUI("Panel/GuestLoginButton").show();
                    break;
                case UserType.ThirdPartyUser:
                    GetUI("Panel/WXLoginButton").show();
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// Each login method sends 24004 with its MainmenuType value, the same values case 15051 maps
    /// to buttons.
    /// </summary>
    public void WXLogin() {
        SendMsg(new IntegerMessage(24004, (int)MainmenuType.MainmenuTypeZentedex));
    }

    public void GuestLogin() {
        SendMsg(new IntegerMessage(24004, (int)MainmenuType.MainmenuTypeCoreApp));
    }

    public void AdminLogin() {
        SendMsg(new IntegerMessage(24004, (int)MainmenuType.MainmenuTypeBRAVALIX));
    }

    /// <summary>
    /// Stops the InvokeRepeating timer before base cleanup so changeImage is no longer called on
    /// this object.
    /// </summary>
    protected override void OnDestroy() {
        CancelInvoke();
        base.OnDestroy();
    }
}
