/*
 * Base class for controllers that listen through UserInfoManager instead of UIManager. It tracks
 * msgids as a set in the same way as UIControllerBase and unregisters them on destroy. It also has
 * helpers to create or fetch user widgets, and it reports a message priority of 500.
 */
using System.Linq;

namespace ObdaZa
{
    public class UserControllerBase : MonobehaviorListener
    {
        public ushort[] msgids;

        public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            // Union keeps msgids free of duplicates; only the ids passed in go to UserInfoManager.
            this.msgids = ((System.Collections.Generic.IEnumerable<ushort>)this.msgids).Union((System.Collections.Generic.IEnumerable<ushort>)msgids).ToArray<ushort>();
            Singleton<UserInfoManager>.Instance.RegisterMessage(listener, msgids);
        }

        public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
        {
            this.msgids = ((System.Collections.Generic.IEnumerable<ushort>)this.msgids).Except((System.Collections.Generic.IEnumerable<ushort>)msgids).ToArray<ushort>();
            Singleton<UserInfoManager>.Instance.UnRegisterMessage(listener, msgids);
        }

        public UserWidgetBase CreateUserWidget(UserType type)
        {
            UserWidgetBase widget = UserWidgetFactory.Create(type);
            // The widget is registered before init runs, so it can be retrieved by type during
            // init; a widget of a duplicate type is logged and not stored, but it is still
            // initialised and returned.
            Singleton<UserInfoManager>.Instance.RegisterUserWidget(widget);
            widget.init();
            return widget;
        }

        public UserWidgetBase GetUserWidget(int type)
        {
            return Singleton<UserInfoManager>.Instance.GetUserWidget(type);
        }

        private void OnDestroy()
        {
            if (msgids != null)
                UnRegisterSelf(this, msgids);
        }

        public void SendMsg(MessageBase msg)
        {
            Singleton<UserInfoManager>.Instance.SendMsg(msg);
        }

        public override int MessagePriority()
        {
            return 500;
        }
    }
}
