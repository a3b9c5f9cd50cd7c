/*
 * A flat record of an order's fields, holding ids as strings and the type and auto-start setting
 * as ints. CreatedTime is stamped at construction from the local clock in 24-hour yyyyMMddHHmmss
 * form.
 */
using System;
using System.Collections.Generic;

namespace ObdaZa
{
  public  class OrderBean
    {
        public  string id;
        public  string CreatedTime = DateTime.Now.ToString("yyyyMMddHHmmss");
        public  string tag;
        public  int type;
        public  float progress;
        public int autoStartTask;
        public  string CreatorID;//创建者标识
        public List<ushort> orderFinishMsgID;
        public  List<ushort> orderTaskFinishMsgID;
        public OrderBean()
        {

        }
        /// <summary>
        /// The lists are stored by reference, so later changes to the caller's lists show here too.
        /// </summary>
        public OrderBean(string id,
            string tag,
            int type, 
             float progress,
             int autoStartTask,
            string CreatorID,
            List<ushort> orderFinishMsgID, 
            List<ushort> orderTaskFinishMsgID)
        {

            this.id = id;
            this.tag = tag;
            this.type = type;
            this.progress = progress;
            this.autoStartTask = autoStartTask;
            this.CreatorID = CreatorID;
            this.orderFinishMsgID = orderFinishMsgID;
            this.orderTaskFinishMsgID = orderTaskFinishMsgID;
        }
    }
}
