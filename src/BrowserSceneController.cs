/*
 * Drives the browser scene through a state machine. Awake lists the scene message IDs and
 * registers them, and Start builds the init, active, pause, change and exit states with their
 * transitions. HandleMessage then maps each incoming message onto a ChangeState call. A
 * launchSubApp message also stores its SceneBean payload in curScene before switching to the
 * active state, so the active state can find the sub-app to show.
 */
using UnityEngine;
using ObdaZa;
public class BrowserSceneController : SceneControllerBase
{
    /// <summary>
    /// Local message ID handled alongside the SceneMsgID values; receiving it sends the machine to
    /// the exit state.
    /// </summary>
    private const ushort exitBrowserScene = 21004;

    // Use this for initialization
    void Awake()
    {
        msgids = new ushort[]{
               SceneMsgID.enterBrowserScene,
        SceneMsgID.launchSubApp,
        SceneMsgID.SubAppToFront,
        SceneMsgID.SubAppToBack,
        SceneMsgID.SubAppReLaunch,
        exitBrowserScene,
           
        };
        preload();
        RegisterSelf(this, msgids);
    }



    private void Start()
    {
        initFSM();

        
        BrowserSceneInitState initstate = new BrowserSceneInitState(this);
        initstate.AddTransition(206, 206);
        initstate.AddTransition(202, 202);


        BrowserSceneActiveState activestate = new BrowserSceneActiveState(this);
        activestate.AddTransition(204, 204);
        activestate.AddTransition(202, 202);



        BrowserScenePauseState pausestate = new BrowserScenePauseState(this);
        pausestate.AddTransition(206, 206);

        BrowserSceneChangeState changestate = new BrowserSceneChangeState(this);
        changestate.AddTransition(204, 204);
        changestate.AddTransition(203, 203);

        RegisterState(initstate, activestate, pausestate, changestate, new BrowserSceneExitState(this));
    }

	public override bool HandleMessage (MessageBase msg)
    {
        switch (msg.msgID)
        {
            case SceneMsgID.enterBrowserScene:
				ChangeState(SceneTranID.init);
                break;
            case SceneMsgID.launchSubApp:
                // If the payload is not a SceneBean, curScene becomes null; the message must be an
                // ObjectMessage, or reading value throws.
                curScene = (msg as ObjectMessage).value as SceneBean;
                ChangeState(SceneTranID.active);
                break;
            case SceneMsgID.SubAppToFront:
                ChangeState(SceneTranID.pause);
                break;
            case SceneMsgID.SubAppToBack:
                ChangeState(SceneTranID.active);
				break;
            case SceneMsgID.SubAppReLaunch:
				ChangeState(SceneTranID.change);
                break;
            case exitBrowserScene:
                ChangeState(SceneTranID.exit);
                break;

        }

        // Returns true for every message, including IDs that match no case.
        return true;
    }


    public override int MessagePriority()
    {
        // The same priority of 999 is returned by the other scene controllers in this code.
        return 999;
    }

}
