/*
 * Opens this panel when an AuthMsg arrives, and wires its settings button to open the Android
 * authorization settings and then ask for the panel to be closed.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using ObdaZa;

public class AuthPanelUI :PanelUIBehaviour
{

    // Use this for initialization
    void Awake()
    {
        msgids = new ushort[]{
          UIMsgID.AuthMsg
        };
        RegisterSelf(this, msgids);
    }
    private void Start()
    {

        this.GetUI("buttom/SettingButton").GetComponent<Button>().onClick.AddListener(
            () => {
			 
                 AndroidHelper.OpenAuthSetting();
                // CloseAuthPanel is sent after the settings call, so closing is requested by
                // message rather than done directly.
                SendMsg(new MessageBase(UIMsgID.CloseAuthPanel));
                
            }
        );




    }

   

    public override bool HandleMessage(MessageBase msg)
    {

        switch (msg.msgID)
        {
            case UIMsgID.AuthMsg:
                open(true);
                break;
         

        }
        return true;
    }



}
