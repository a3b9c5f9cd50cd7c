/*
 * Common task fields: the next link chains tasks for one runner, runnerid points back to that
 * runner, and successful is set by runner states and read by finish states.
 */
using System;
namespace ObdaZa{
	/// <summary>
	/// 通用对象任务
	/// </summary>
    public class TaskBase
    {
        public TaskBase next;
        public string tag;
        public long id;
        public long runnerid;
        public string CreatorID;   //该任务的归属对象
        public bool successful;

        public TaskBase() { }

        public TaskType type
        {
            get;
            protected set;
        }
        public UInt16 Priority { get; set; }
    }
}// end of namespace
