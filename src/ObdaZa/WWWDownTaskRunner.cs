/*
 * Download runner for WWW download tasks. The constructor creates the FSM, takes a new id and
 * writes it onto the task, and builds seven states, including a save state, each pointing at this
 * runner. It then wires the transitions and registers the runner with DownloadManager under that
 * id.
 */
using UnityEngine;

namespace ObdaZa
{
    public class WWWDownTaskRunner : DownTaskRunner
    {

        public UnityEngine.WWW www;
        public WWWDownTask task;

        public WWWDownTaskRunner(WWWDownTask task)
        {
            // initFSM comes first because RegisterState below adds the states to the FSM it
            // creates.
            this.initFSM();

            this.task = task;
            this.id = new IdWorker().nextId();
            this.task.runnerid = this.id;

            WWWDownRunnerActiveState wwwActiveState = new WWWDownRunnerActiveState();
            WWWDownRunnerErrorState wwwErrorState = new WWWDownRunnerErrorState();
            WWWDownRunnerFinishState wwwFinishState = new WWWDownRunnerFinishState();
            WWWDownRunnerPauseState wwwPauseState = new WWWDownRunnerPauseState();
            WWWDownRunnerStopState wwwStopState = new WWWDownRunnerStopState();

            WWWDownRunnerSaveState wwwsaveState = new WWWDownRunnerSaveState();

            WWWDownRunnerInitState wwwInitState = new WWWDownRunnerInitState();

            wwwInitState.target = this;
            wwwErrorState.target = this;
            wwwFinishState.target = this;
            wwwPauseState.target = this;
            wwwStopState.target = this;
            wwwsaveState.target = this;
            wwwActiveState.target = this;

            // Init can start or stop; active can go to error, pause, stop or finish, or move to
            // save; error can stop or restart.
            wwwInitState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);
            wwwInitState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);

            wwwActiveState.AddTransition((ushort)DownloadHandlerTranID.error, (ushort)DownloadHandlerStateID.ErrorState);
            wwwActiveState.AddTransition((ushort)DownloadHandlerTranID.pause, (ushort)DownloadHandlerStateID.PauseState);
            wwwActiveState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);
            wwwActiveState.AddTransition((ushort)DownloadHandlerTranID.finish, (ushort)DownloadHandlerStateID.FinishState);
            // Only the active state leads into save, so saving can follow only a running download.
            wwwActiveState.AddTransition((ushort)DownloadHandlerTranID.save, (ushort)DownloadHandlerStateID.SaveState);

            wwwErrorState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);
            wwwErrorState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);

            wwwStopState.AddTransition((ushort)DownloadHandlerTranID.finish, (ushort)DownloadHandlerStateID.FinishState);

            // Pause can resume or stop, whereas the stream-data runner's pause can only restart.
            wwwPauseState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);
            wwwPauseState.AddTransition((ushort)DownloadHandlerTranID.stop, (ushort)DownloadHandlerStateID.StopState);

            // From save the runner can restart, fail into error or finish; stop leads only to
            // finish, and finish leads only back to start.
            wwwsaveState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);
            wwwsaveState.AddTransition((ushort)DownloadHandlerTranID.error, (ushort)DownloadHandlerStateID.ErrorState);
            wwwsaveState.AddTransition((ushort)DownloadHandlerTranID.finish, (ushort)DownloadHandlerStateID.FinishState);

            wwwFinishState.AddTransition((ushort)DownloadHandlerTranID.start, (ushort)DownloadHandlerStateID.ActiveState);

            this.RegisterState(wwwInitState, wwwActiveState, wwwErrorState, wwwFinishState, wwwPauseState, wwwStopState, wwwsaveState);


            // Registration uses the id already written onto the task, so the manager key and
            // task.runnerid match.
            Singleton<DownloadManager>.Instance.RegisterDownloader(this.id, this);

        }

    }
}
