/*
 * Abstract contract for a widget tied to one user type, covering token, user info, the login
 * variants, logout, logup, user data and settings; subclasses send messages through
 * UserInfoManager, which stores them by type.
 */
using System;

namespace ObdaZa
{
    public abstract class UserWidgetBase
    {
        public int logged;
        public bool initialized;
        public UserType type;

        public abstract void init();

        public abstract void getToken();

        public abstract void reqUserInfo();

        public abstract void login();

        public abstract void loginlast(string refreshtoken);

        public abstract void logout();

        public abstract void logup();

        public abstract void getUserData(Action<object[]> onfinish, object data);

        public abstract void UpdateUserSetting(string setting);

        protected void SendMsg(MessageBase msg)
        {
            Singleton<UserInfoManager>.Instance.SendMsg(msg);
        }
    }
}
