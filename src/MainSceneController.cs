/*
 * Runs the main scene through a state machine that Start builds from init, active, pause, change
 * and exit states. HandleMessage switches it as scene messages arrive: enter goes to init, show
 * and enable go to active, disable goes to pause, and change and exit go to their own states.
 */
using UnityEngine;
using ObdaZa;

public class MainSceneController : SceneControllerBase
{

    // Use this for initialization
    void Awake()
    {
        msgids = new ushort[]{
             SceneMsgID.enterMainScene,
        SceneMsgID.showScene,
        SceneMsgID.disableScene,
        SceneMsgID.enableScene,
        SceneMsgID.changeMainScene,
        SceneMsgID.exitMainScene,
        
        };
        preload();

        RegisterSelf(this, msgids);
    }




    private void Start()
    {
        initFSM();

        
        MainSceneInitState initstate = new MainSceneInitState(this);
        initstate.AddTransition(206, 206);


        MainSceneActiveState activestate = new MainSceneActiveState(this);
        activestate.AddTransition(204, 204);
        activestate.AddTransition(202, 202);

        MainScenePauseState pausestate = new MainScenePauseState(this);
        pausestate.AddTransition(206, 206);

        MainSceneChangeState changestate = new MainSceneChangeState(this);
        changestate.AddTransition(204, 204);
        changestate.AddTransition(203, 203);

        // Unlike the other four states, the exit state is constructed without the controller.
        MainSceneExitState exitstate = new MainSceneExitState();


        RegisterState(initstate, activestate, pausestate, changestate, exitstate);
    }

	public override bool HandleMessage (MessageBase msg)
    {
        switch (msg.msgID)
        {
            case SceneMsgID.enterMainScene:
				ChangeState(SceneTranID.init);
                break;
            case SceneMsgID.showScene:
                // Only showScene replaces curScene; the payload must be an ObjectMessage, and a
                // non-SceneBean value sets curScene to null.
                curScene = (msg as ObjectMessage).value as SceneBean;
                ChangeState(SceneTranID.active);
                break;
            case SceneMsgID.disableScene:
                ChangeState(SceneTranID.pause);
                break;
            case SceneMsgID.enableScene:
				ChangeState(SceneTranID.active);
                break;
            case SceneMsgID.changeMainScene:
				ChangeState(SceneTranID.change);
                break;

            case SceneMsgID.exitMainScene:
                ChangeState(SceneTranID.exit);
                break;




        }

        // Every message, matched or not, returns true.
        return true;
    }


    public override int MessagePriority()
    {
        return 999;
    }

}
