/*
 * Polls a remote update-info text file on a timer and offers an app update when its build number
 * is higher than the locally stored one. Start reads the poll interval and local build from
 * PlayerPrefs and schedules CheckUpdate. CheckUpdate sends a stream-data order for the file, and
 * the result comes back to HandleMessage as Hotfix_ConfigGetEnd carrying the filled AppConfigInfo.
 * The checkUpdate flag gates every poll, while autoCheckUpdate decides whether a repeating timer
 * exists at all; other controllers can pause, resume or force a check by message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ObdaZa;
using Newtonsoft.Json;
using System.IO;


public class AppHotfixCtrl : HotfixControllerBase
{
    List<AppDataBean> updatelist;
    AppConfigInfo info;
    /// <summary>
    /// Seconds between automatic checks; Start replaces it with the PlayerPrefs value
    /// APP_CHECK_UPDATE_SPAN when one is saved.
    /// </summary>
    float update_span = 10;
    public bool checkUpdate = true;
    public bool autoCheckUpdate = true;
    public AppHotfixCtrl() { }
    void Awake()
    {
        msgids = new ushort[] {
            (ushort)C2C.Base_Config_DisableHotfix,
            (ushort)C2C.Hotfix_StartGetConfig,
            (ushort)C2C.Hotfix_ConfigGetEnd,
            (ushort)C2C.Request_App_Hotfix_UpdateApp,
            (ushort)C2C.Base_Config_DisableCheckUpdate,
            (ushort)C2C.Base_Config_AbletoCheckUpdate,
            (ushort)O2S.Task_StopTask,
            (ushort)O2S.Task_StartTask,
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    void Start()
    {
        update_span = PlayerPrefs.GetFloat("APP_CHECK_UPDATE_SPAN", update_span);
        info = new AppConfigInfo();
        // Local build number the downloaded Build is compared against; a missing key counts as
        // build 1, so any remote Build of 2 or more triggers the prompt.
        info.Build = PlayerPrefs.GetInt("buildVersionCode", 1);
        info.platform = Config.DEVICE;
        // The first check runs one interval after Start and then every interval, e.g. a span of 10
        // fires at 10 s, 20 s, 30 s.
        if (autoCheckUpdate)
            InvokeRepeating("CheckUpdate",
                update_span, update_span);
    }

    public override bool HandleMessage(MessageBase msg)
    {
        ushort msgid = msg.msgID;
        switch (msgid)
        {
            case (int)C2C.Hotfix_StartGetConfig:
                CheckUpdate();
                break;
            case (int)C2C.Base_Config_DisableHotfix:
                // Stops the timer only; checkUpdate stays true, so Hotfix_StartGetConfig can still
                // trigger a manual check.
                CancelInvoke("CheckUpdate");
                break;
            case (int)C2C.Hotfix_ConfigGetEnd:
                {
                    ObjectMessage om = msg as ObjectMessage;
                    AppConfigInfo updateinfo = om.value as AppConfigInfo;
                    updateinfo.handleText();
                    Debug.Log("updateinfo.Build" + updateinfo.Build);
                    Debug.Log("info.Build" + info.Build);
                    // Strictly greater: a remote build equal to the local one, e.g. 5 against 5,
                    // shows nothing.
                    if (updateinfo.Build > info.Build)
                    {
                        SendMsg(new ObjectMessage((int)C2C.Base_UpdateAppConfigInfo, updateinfo));
                        // The update dialog is raised from the transaction's onCheck handler,
                        // which also sets allow to false, after App_State_AppBeforeUpdate has been
                        // added to the transaction.
                        MsgTransction trans = new MsgTransction();
                        trans.AddMessage(new MessageBase[] { new MessageBase((int)C2C.App_State_AppBeforeUpdate) });
                        trans.onCheck += () =>
                        {
                            trans.allow = false;
                            TipsBean tipbean = new TipsBean();
                            tipbean.buttonNames = new string[] { "现在更新", "以后再说" };
                            tipbean.title = "版本更新";
                            tipbean.message = updateinfo.instruction;
                            // Only the first button carries a message; choosing it comes back to
                            // this controller as Request_App_Hotfix_UpdateApp and opens the
                            // download page in the browser.
                            tipbean.yesmsgs = new MessageBase[] { new MessageBase((int)C2C.Request_App_Hotfix_UpdateApp) };
                            SendMsg(new ObjectMessage((int)C2C.Dialog_ShowDialogTip, tipbean));
                        };
                        trans.Start();
                    }
                }
                break;
            case (int)C2C.Request_App_Hotfix_UpdateApp:
                Application.OpenURL("http://downloads.example/pup6/d2.html");
                break;
            case (int)C2C.Base_Config_DisableCheckUpdate:
                disableCheckUpdate();
                break;
            case (int)C2C.Base_Config_AbletoCheckUpdate:
                enableCheckUpdate();
                break;
            default:
                break;

        }

        return true;
    }
    private void enableCheckUpdate()
    {
        checkUpdate = true;
        if (autoCheckUpdate)
        {
            // Cancelling first keeps a single repeating timer; each InvokeRepeating call adds
            // another schedule, so enabling twice would otherwise double the polling rate.
            CancelInvoke("CheckUpdate");
            InvokeRepeating("CheckUpdate",
               update_span, update_span);
        }

    }

    private void disableCheckUpdate()
    {
        checkUpdate = false;
        CancelInvoke("CheckUpdate");
    }

    private void CheckUpdate()
    {
        // The poll is skipped when the network state reads 0 or checks are disabled; the timer
        // keeps firing and tries again next interval.
        if (Config.getNetState() == 0)
            return;
        if (!checkUpdate)
            return;
        CreateUpdateAppDownOrder();
        Debug.Log("app CheckUpdate");
    }


    private StreamDataOrder CreateUpdateAppDownOrder()
    {
        AppConfigInfo configres = new AppConfigInfo();
        string resname = "config/updateinfo.txt";
        // Uri resolution follows relative-URL rules: a root URL ending in a slash keeps its last
        // path segment, one without it has that segment replaced by "config".
        configres.url = new Uri(new Uri(ExtConfig.BUCKETROOTURL), resname).AbsoluteUri;
        configres.resname = resname;
        configres.dataid = this.name;
        configres.Tag += "&appconfig";
        configres.savepath = Path.Combine(Config.CACHE_ROOTPATH, resname);
        configres.taskType = TaskType.StreamDataTask;
        configres.type = InfoType.TextInfo;

        StreamDataOrder configorder = new StreamDataOrder();
        configorder.autoStartTask = true;
        configorder.autoAssignTask = true;
        configorder.needhandleRes.Add(configres);
        configorder.CreatorID = this.name + "@appconfig";
        // When the file is fetched, each id in this list is posted with the resource info, which
        // is how the result reaches the Hotfix_ConfigGetEnd case above.
        configorder.updateOrderTargetMsgID.Add((ushort)C2C.Hotfix_ConfigGetEnd);
        ObjectMessage getscenereloadconfigOrderMessage = new ObjectMessage((int)C2O.Order_HandleOrder, configorder);
        SendMsg(getscenereloadconfigOrderMessage);
        return configorder;
    }


}
