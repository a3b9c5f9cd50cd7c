/*
 * Initial state of the sub-app panel, where the buttons get their actions. Back closes the panel,
 * and the download, update and start buttons start a download, ask to update the current app, or
 * open the sub-app scene. The pause, resume and replay buttons in the download panel call the
 * matching controller methods.
 */
using ObdaZa;
using UnityEngine.UI;

public class SubAppPanelInitState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelInitState(SubAppPanelCtrl ctrl)
    {
        this.target = ctrl;
        stateID = StateID.subapp_init;
    }

    public override void DoEnter()
    {
        target.GetUI("title/backButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.close(true);
        });
        target.GetUI("bottom/DownButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.StartDown();
        });
        target.GetUI("bottom/UpdateButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The lambda reads target.curAppbean when the button is clicked, not when it is bound,
            // so the update request always carries the app that is current at that moment.
            target.SendMsg(new ObjectMessage(MsgID.update_application, target.curAppbean));
        });
        target.GetUI("bottom/StartButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            target.OpenSubAppScene();
        });
        MsgUIBehaviour pausebt = target.GetUI("bottom/downmodel/pausedownButton");
        MsgUIBehaviour resumebt = target.GetUI("bottom/downmodel/resumedownButton");
        MsgUIBehaviour replaybt = target.GetUI("bottom/downmodel/replayButton");
        pausebt.GetComponent<Button>().onClick.AddListener(() =>
        {
            target.PauseDown();
        });
        resumebt.GetComponent<Button>().onClick.AddListener(() =>
        {
            target.ResumeDown();
        });
        replaybt.GetComponent<Button>().onClick.AddListener(() =>
        {
            target.RestartDown();
        });
    }

    public override void DoBeforeLeaving()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void Reason()
    {
    }

    public override void Act()
    {
    }
}
