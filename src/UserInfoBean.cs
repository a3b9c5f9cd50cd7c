/*
 * Holds a user's profile together with one local download setting, exposed through properties over
 * private fields. The defaults give a user with no profile the bucket's config/appicon.png as
 * avatar and the app name as username.
 */
using System;
using System.Collections;
using ObdaZa;

[Serializable]
public class UserInfoBean : DataBase
{
    private int sex;
    private string openid;
    private string province;
    private string city;
    private string country;
    private string _headimgurl = ObdaZa.ExtConfig.BUCKETROOTURL + "config/appicon.png";
    private ArrayList privilege = new ArrayList();
    private string _unionid;
    private string _username = ObdaZa.ExtConfig.APPNAME;
    private int _type;
    private string _refreshtoken = string.Empty;
    private string _lasttime;
    //是否在wifi下下载
    public int isonlywifi;

    public UserInfoBean()
    {

    }

    /// <summary>
    /// Multi-line dump for logging; unassigned strings print as empty text, because concatenation
    /// treats null as empty.
    /// </summary>
    public override string ToString()
    {
        return "UserBean:\nOpenid=" + openid + "\nsex = " + sex + "\nprovince = " + province + "\ncity = " + city + "\ncountry = " + country + "\nheadimage = " + headimgurl + "\nunionid = " + _unionid + "\nnickname = " + _username + "\ntype = " + type + "\nlastuser = " + lastuser + "\nlasttime = " + lasttime;
    }
    public int Sex
    {
        get { return sex; }
        set { sex = value; }
    }
    public string Openid
    {
        get { return openid; }
        set { openid = value; }
    }
    public string Province
    {
        get { return province; }
        set { province = value; }
    }
    public string City
    {
        get { return city; }
        set { city = value; }
    }
    public string Country
    {
        get { return country; }
        set { country = value; }
    }
    public string headimgurl
    {
        get { return _headimgurl; }
        set { _headimgurl = value; }
    }
    public object headImgTexture
    {
        get; set;
    }
    public ArrayList Privilege
    {
        get { return privilege; }
        set { privilege = value; }
    }
    public string unionid
    {
        get { return _unionid; }
        set { _unionid = value; }
    }
    public string username
    {
        get { return _username; }
        set { _username = value; }
    }
    public int type
    {
        get { return _type; }
        set{_type = value;}
    }
    public int lastuser
    {
        get;
        set;
    }
    public string lasttime
    {
        get { return _lasttime; }
        set { _lasttime = value; }
    }

    public int tokenexpired
    {
        get;
        set;
    }

    public string refreshtoken
    {
        get{ return _refreshtoken; }
        set{ _refreshtoken = value; }
    }
    
    /// <summary>
    /// Encodes the settings as a string holding only isonlywifi, so 1 gives "1". The private setter
    /// ignores its value.
    /// </summary>
    public string setting {
        get{
            string ret = string.Empty;
            ret += isonlywifi;
            return ret;
        }
       private set {   
       }
    }
}
