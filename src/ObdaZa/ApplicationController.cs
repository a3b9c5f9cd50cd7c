/*
 * Runs an application-level state machine and connects a Unity component to the application
 * message manager. Each frame, the current FSM state first evaluates its transitions and then
 * acts. Callers change state by transition id, after initFSM has created the machine and states
 * have been registered. Ids registered through RegisterSelf are remembered so OnDestroy can
 * unregister them. Scene loading and orientation switches read the curScene and nextScene
 * descriptors, and begin and end callbacks wrap an orientation switch.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObdaZa
{
    /// <summary>
    /// use fsm to change state
    /// </summary>
    public class ApplicationController : MonobehaviorListener
    {
        public ushort[] msgids;
        private FSMSystem fsm;

        public SceneBean nextScene;
        public SceneBean curScene;

        public Action onScreenOrientationChangeBegin;
        public Action onScreenOrientationChangeEnd;

        private void Update()
        {
            // Reason runs before Act, so a transition chosen this frame takes effect before the
            // state's per-frame work. fsm must already exist, so initFSM has to run before the
            // first Update.
            fsm.CurrentState.Reason();

            fsm.CurrentState.Act();
        }

        protected void initFSM()
        {
            fsm = new FSMSystem();
        }

        public void ChangeState(ApplicationTranID tranID)
        {
            fsm.PerformTransition((ushort)tranID);
        }

        public ushort getCurState()
        {
            return fsm.CurrentStateID;
        }

 
        public void RegisterState(params FSMStateBase[] states)
        {
            fsm.AddState(states);
        }

        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union keeps the remembered ids free of duplicates, but the manager still receives
            // every id passed in. Registering {1,2} and then {2,3} leaves the field as {1,2,3},
            // while id 2 gets two listener nodes. Union throws if the field is null.
            this.msgids = this.msgids.Union(msgids).ToArray();
            Singleton<ApplicationManager>.Instance.RegisterMessage(listener, msgids);
        }

        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = this.msgids.Except(msgids).ToArray();
            Singleton<ApplicationManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        public void SendMsg(MessageBase msg)
        {
            Singleton<ApplicationManager>.Instance.SendMsg(msg);
        }
     
        public virtual void LoadSceneAsync()
        {
            StartCoroutine(_LoadSceneAsync());
        }

        private IEnumerator _LoadSceneAsync()
        {
            // Loads curScene additively, so scenes already loaded stay in place; the coroutine
            // ends once the load operation completes.
            AsyncOperation ao = SceneManager.LoadSceneAsync(curScene.name, LoadSceneMode.Additive);
            yield return ao;
        }

        /// <summary>
        /// check screenorientation is change
        /// </summary>
        public void ChangeScreenOrientation()
        {
            if (onScreenOrientationChangeBegin != null)
            {
                onScreenOrientationChangeBegin();
            }
            // When both scenes share an orientation, the end callback fires at once, in the same
            // call as the begin callback.
            if (curScene.screenOrientation == nextScene.screenOrientation)
            {
                if (onScreenOrientationChangeEnd != null)
                {
                    onScreenOrientationChangeEnd();
                }
                return;
            }
            StartCoroutine(_checkScreenOrientation());
        }

        /// <summary>
        /// 点击屏幕，屏幕旋转非常不稳定，通过协程进行检查完成
        /// </summary>
        /// <returns></returns>
        private IEnumerator _checkScreenOrientation()
        {
            // Assigns the target every frame until the reported orientation matches, so the end
            // callback fires only after the screen has actually rotated.
            while (Screen.orientation != nextScene.screenOrientation)
            {
                Screen.orientation = nextScene.screenOrientation;
                yield return null;
            }
            if (onScreenOrientationChangeEnd != null)
            {
                Debug.LogWarning("onScreenOrientationChangeEnd");
                onScreenOrientationChangeEnd();
            }
           
            StopCoroutine(_checkScreenOrientation());
        }

        /// <summary>
        /// 根据加速度修改单方向横盘
        /// </summary>
        protected void AutoRotateScreenOrientationLandscape()
        {
            // Each call with y above 0.5 swaps LandscapeLeft and LandscapeRight; portrait
            // orientations and smaller y values leave the screen as it is.
            if (Input.acceleration.y > 0.5)
            {
                if (Screen.orientation == ScreenOrientation.LandscapeRight)
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
                {
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                }
            }
        }

        private void OnDestroy()
        {
            if(msgids!=null)
            {
                // Unregisters this component for every id recorded by RegisterSelf, and Except
                // then empties the field.
                UnRegisterSelf(this,msgids);
            }
        }
    }
}
