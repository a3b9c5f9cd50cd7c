/*
 * Maps a user type to a new widget: AdminUserWidget, GuestUserWidget, or WXUserWidget for
 * third-party users. AccountUser and any other value return null.
 */
using Newtonsoft.Json;
using ObdaZa;
using UnityEngine;

public class UserWidgetFactory
{
    public static UserWidgetBase Create(UserType type)
    {
        UserWidgetBase userWidgetBase =null;
        switch (type)
        {
            case UserType.AccountUser:

                break;
            case UserType.AdminUser:
                userWidgetBase = new AdminUserWidget();
                break;
            case UserType.GuestUser:
               userWidgetBase = new GuestUserWidget();
                break;
            case UserType.ThirdPartyUser:
               userWidgetBase = new WXUserWidget();
                break;

        }
        return userWidgetBase;
    }
}
