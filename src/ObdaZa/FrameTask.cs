/*
 * Load task whose Update returns Finish at once; subclasses can override it, and its type is set
 * to a file load.
 */
namespace ObdaZa
{
    public class FrameTask : ResLoadTask
    {
        public FrameTask()
        {
            type = TaskType.FileLoadTask;
            
        }

        public virtual FrameState Update()
        {
            return FrameState.Finish;
        }

    }
}// end of namespace
