/*
 * Opens the help panel on message 15074 and closes it on 15075 through the base panel's open and
 * close; other ids are ignored, and true is always returned.
 */
using ObdaZa;
using UnityEngine;

public class HelpPanelUI : PanelUIBehaviour {
    void Awake() {
        msgids = new ushort[] {
            15074,
            15075
        };
        RegisterSelf(this, msgids);
    }

    // Use this for initialization
    void Start() {}

    // Update is called once per frame
    void Update() {}

    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            case 15074:
                open();
                break;
            case 15075:
                close();
                break;
            default:
                break;
        }

        return true;
    }
}
