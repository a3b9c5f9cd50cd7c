/*
 * Panel for entering a URL and a comma-separated list of app ids, opened by message 15078 and
 * closed by 15079. Start restores both fields from PlayerPrefs, keeping the scene's text as the
 * fallback. Submit saves both fields back and sends the parsed list as message 18083.
 */
using System.Collections.Generic;
using ObdaZa;
using UnityEngine;
using UnityEngine.UI;

public class CustomSubAppPanelUI : PanelUIBehaviour {
    private InputField bucketinput;
    private InputField appidinput;
    private Button submitBT;

    void Awake() {
        msgids = new ushort[] {
            15078,
            15079
        };
        RegisterSelf(this, msgids);
    }

    // Use this for initialization
    void Start() {
        bucketinput = GetUI("list/UriInputField").GetComponent<InputField>();
        appidinput = GetUI("list/SubAppidInputField").GetComponent<InputField>();
        bucketinput.text = PlayerPrefs.GetString("CustomSubAppInfoUrl", bucketinput.text);
        appidinput.text = PlayerPrefs.GetString("CustomSubAppInfoAppid", appidinput.text);
        submitBT = GetUI("SubmitButton").GetComponent<Button>();
        submitBT.onClick.AddListener(Submit);
    }

    void Submit() {
        // Each comma-separated piece becomes one AppInfoBean sharing the same URL; e.g. "a,b"
        // yields two beans with Cid "a" and "b". Pieces are not trimmed, so "a, b" gives the
        // second Cid as " b".
        string[] strtmp = appidinput.text.Split(',');
        List<AppInfoBean> appInfoBeans = new List<AppInfoBean>();
        for (int i = 0; i < strtmp.Length; i++) {
            AppInfoBean appInfoBean = new AppInfoBean();
            appInfoBean.Cid = strtmp[i];
            appInfoBean.Url = bucketinput.text;
            appInfoBeans.Add(appInfoBean);
        }

        // Both inputs are saved before sending, so the next Start restores what was last
        // submitted.
        PlayerPrefs.SetString("CustomSubAppInfoUrl", bucketinput.text);
        PlayerPrefs.SetString("CustomSubAppInfoAppid", appidinput.text);
        SendMsg(new ObjectMessage(18083, appInfoBeans));
    }

    /// <summary>
    /// Returns true for every id.
    /// </summary>
    public override bool HandleMessage(MessageBase msg) {
        switch (msg.msgID) {
            case 15077:
                break;
            case 15078:
                open();
                break;
            case 15079:
                close();
                break;
            case 15080:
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
