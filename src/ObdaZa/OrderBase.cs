/*
 * Base of all orders. It carries a generated id, the creator it belongs to, message IDs for update
 * and finish, and the resource infos it handles. The next field chains orders of the same creator
 * into a list that OrderController appends to and unlinks from. Subclasses set type and may
 * override deleteself to clear their own data.
 */
using System.Collections.Generic;

namespace ObdaZa
{
    public class OrderBase
    {
        public long id;
        public string CreatorID;//创建者标识
        /// <summary>
        /// Next order of the same creator; null on the last one.
        /// </summary>
        public OrderBase next;
        public bool autoStartTask = false;
        public bool autoAssignTask = true;
        public bool needsave = false;
        public OrderType type { get; protected set; }
        public string tag { get; set; }
        #region 指令完成时想发送的消息ID
        public List<ushort> OrderFinishTargetMsgID = new List<ushort>();
        public List<ushort> updateOrderTargetMsgID = new List<ushort>();
        #endregion
        #region 参与映射的文件
        public List<InfoBase> needhandleRes = new List<InfoBase>();
        #endregion
        public OrderBase()
        {
            // 用算法生成一个唯一主键,也可以用 long.Parse(DateTime.Now.ToString("yyyyMMddhhmmss  ")) 获取一个时间的主键
            id = new IdWorker().nextId();
            autoAssignTask = true;
        }
        #region 文件管理
        public virtual void deleteHandleRes(InfoBase info)
        {
            needhandleRes.Remove(info);
        }
        /// <summary>
        /// Linear search that returns the first info with a matching id, or null when none matches.
        /// </summary>
        public virtual InfoBase getInfo(long fid)
        {
            for (ushort i = 0; i < needhandleRes.Count; i++)
            {
                var info = needhandleRes[i];
                if (info.id == fid)
                {
                    return info;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 清楚自身内容
        /// 用于隔离final类的继承，避免换行判断资源内容报错
        /// 强制所有子类自身实现清理方式
        /// </summary>
        public virtual void deleteself()
        {
            // After this both message-ID lists are null, so any later access to them throws.
            OrderFinishTargetMsgID.Clear();
            updateOrderTargetMsgID.Clear();
            OrderFinishTargetMsgID = null;
            updateOrderTargetMsgID = null;
        }
    }
}
