/*
 * Routes user messages and keeps one UserWidgetBase per user type. Messages tagged UserMsg are
 * handled here and all others go to MessageCenter. Errors are reported as message 12008, and
 * widgets are stored by their type cast to int.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ObdaZa
{
    public class UserInfoManager : MsgManagerBase<UserInfoManager>
    {
        private Dictionary<int, UserWidgetBase> userwidgets = new Dictionary<int, UserWidgetBase>();

        public void SendMsg(MessageBase msg)
        {
            if (msg.getMessageID() == MessageID.UserMsg)
            {
                HandleMessage(msg);
            }
            else
            {
                MessageCenter.Instance.SendMsg(msg);
            }
        }

        public override bool HandleError(MessageException me)
        {
            SendMsg(new ObjectMessage(12008, me));
            return base.HandleError(me);
        }

        public void RegisterUserWidget(UserWidgetBase uwb)
        {
            // One widget per type: a second registration only logs a warning, and the first widget
            // stays.
            if (!userwidgets.ContainsKey((int)uwb.type))
            {
                userwidgets.Add((int)uwb.type, uwb);
            }
            else
            {
                UnityEngine.Debug.LogWarning("The UserWidget already register! " + uwb.type);
            }
        }

        public void UnRegisterUserWidget(UserWidgetBase uwb)
        {
            if (userwidgets.ContainsKey((int)uwb.type))
            {
                userwidgets.Remove((int)uwb.type);
            }
            else
            {
                // Unregistering a type that is not registered only logs an error.
                UnityEngine.Debug.LogError("The UserWidget already unregister!" + uwb.type);
            }
        }

        public UserWidgetBase GetUserWidget(int type)
        {
            if (userwidgets.ContainsKey(type))
            {
                return userwidgets[type];
            }
            // Returns null for a type that is not registered.
            return null;
        }
    }
}
