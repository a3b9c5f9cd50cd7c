namespace ObdaZa
{
    public class FrameTask : ResLoadTask
    {
        public FrameTask()
        {

            
        }

        public virtual FrameState Update()
        {
            return FrameState.Finish;
        }

    }
}// end of namespace
