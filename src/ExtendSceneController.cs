/*
 * Runs the extend scene through a state machine built like the other scene controllers. Start
 * first gives curScene a built-in SceneBean named ExtendScene, then initializes the machine and
 * registers five states. HandleMessage maps the enter, show, disable, enable, change and exit
 * messages to the init, active, pause, active, change and exit transitions. A showScene message
 * replaces curScene with its payload before the switch.
 */
using UnityEngine;
using ObdaZa;

/// <summary>
/// Scene controller for the extend scene; exitExtendScene leaves the change state for the exit state.
/// </summary>
public class ExtendSceneController : SceneControllerBase
{
    public ResloadInfo sceneinfo;
    // Use this for initialization
    void Awake()
    {
        msgids = new ushort[]{
         SceneMsgID.enterExtendScene,
        SceneMsgID.showScene,
        SceneMsgID.disableScene,
        SceneMsgID.enableScene,
        SceneMsgID.changeExtendScene,
        SceneMsgID.exitExtendScene,
         
        };
        preload();

        RegisterSelf(this, msgids);
    }

    private void Start()
    {
        // Gives curScene a default before any showScene message arrives; a later showScene
        // overwrites it.
        curScene = new SceneBean("ExtendScene", SceneType.inbulid);
        initFSM();

        
        // Of the five states, only the exit state has no transition added here.
        ExtendSceneInitState initstate = new ExtendSceneInitState(this);
        initstate.AddTransition(206, 206);

        ExtendSceneActiveState activestate = new ExtendSceneActiveState(this);
        activestate.AddTransition(204, 204);
        activestate.AddTransition(202, 202);

        ExtendScenePauseState pausestate = new ExtendScenePauseState(this);
        pausestate.AddTransition(206, 206);

        ExtendSceneChangeState changestate = new ExtendSceneChangeState(this);
        changestate.AddTransition(204, 204);
        changestate.AddTransition(203, 203);

        RegisterState(initstate, activestate, pausestate, changestate, new ExtendSceneExitState(this));
    }

	public override bool HandleMessage (MessageBase msg)
    {
        switch (msg.msgID)
        {
            case SceneMsgID.enterExtendScene:
				ChangeState(SceneTranID.init);
                break;
            case SceneMsgID.showScene:
                // The message must be an ObjectMessage, or reading value throws; a payload that is
                // not a SceneBean leaves curScene null.
                curScene = (msg as ObjectMessage).value as SceneBean;
                ChangeState(SceneTranID.active);
                break;
            case SceneMsgID.disableScene:
                ChangeState(SceneTranID.pause);
                break;
            case SceneMsgID.enableScene:
                // enableScene and showScene both lead to the active transition, but only showScene
                // changes curScene.
                ChangeState(SceneTranID.active);
                break;
            case SceneMsgID.changeExtendScene:

                ChangeState(SceneTranID.change);
                break;

            case SceneMsgID.exitExtendScene:
                ChangeState(SceneTranID.exit);
                break;




        }

        // True is returned whether or not the ID matched a case.
        return true;
    }

    public override int MessagePriority()
    {
        return 999;
    }

}
