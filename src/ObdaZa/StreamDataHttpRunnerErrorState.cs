/*
 * Error state of a stream-data runner. While retries remain, it clears the request, moves back to
 * download and spends one retry. Without retries, a cookie task whose cookies load is marked
 * successful and finished. Every other case moves to stop.
 */
namespace ObdaZa
{
    public class StreamDataHttpRunnerErrorState : FSMStateBase
    {
        public StreamDataHttpRunner target;

        public StreamDataHttpRunnerErrorState()
        {
            // The id is cast through byte, which keeps DownloaderTranID.error's value only when it
            // is below 256.
            stateID = (byte)DownloaderTranID.error;
        }

        public override void Act()
        {
        }

        public override void Reason()
        {
        }

        public override void CopyStateData(FSMStateBase state)
        {
            ushort id = state.ID;
            switch (id)
            {
                case (ushort)DownloaderTranID.active:
                    // Coming from the active state, the target is taken over from that state, so
                    // this state works on the same runner.
                    target = (state as StreamDataHttpRunnerActiveState).target;
                    break;
                default:
                    break;
            }
        }

        public override void DoEnter()
        {
            if (target.task.autoresettime > 0)
            {
                target.request = null;
                target.ChangeState(DownloaderTranID.download);
                target.task.autoresettime--;
                return;
            }


            if (target.task.IsCookiesEnabled)
            {
                target.loadCookies((bool loaded) =>
                {
                    if (loaded)
                    {
                        target.task.successful = true;
                        target.ChangeState(DownloaderTranID.downfinish);
                    }
                    else
                    {
                        target.ChangeState(DownloaderTranID.stop);
                    }
                });
            }
            else
            {
                target.ChangeState(DownloaderTranID.stop);
            }



        }
    }
}
