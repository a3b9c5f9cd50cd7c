/*
 * Application state for when the app is active. It hides the Android splash view. If nothing is
 * stored under "userbean" and no next scene is queued, it queues the main UGUI scene. It calls
 * ThreadsHelper.Update on every Reason tick.
 */
using ObdaZa;
using Ubiquity;
using UnityEngine;
using UnityEngine.UI;

public class BrowserApplicationActiveState : FSMStateBase
{
    public BrowserApplicationCtrl target;

    public BrowserApplicationActiveState(BrowserApplicationCtrl ctrl)
    {
        this.target = ctrl;
        this.stateID = StateID.app_active;
    }

    public override void DoEnter()
    {
        // On other platforms the splash step is skipped.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidHelper.HideSplashView();
        }
        DataBase db = new DataBase("userbean");
        // Both conditions must hold, so a nextScene that is already queued is never replaced here.
        if (db.Value == null && target.nextScene == null)
        {
            target.nextScene = new SceneBean();
            target.nextScene.name = "mainSceneugui";
            target.LoadSceneAsync();
        }
    }

    public override void DoBeforeLeaving()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void Reason()
    {
        ThreadsHelper.Update();
    }

    public override void Act()
    {
    }
}
