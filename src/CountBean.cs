/*
 * Stores one request's details as plain properties: a URL, a parameter string, a numeric request
 * type, a tag and an error message. Each setter stores its value unchanged.
 */
using ObdaZa;
using SenseSys;

public class CountBean : DataBase
{

    /// <summary>
    /// All fields start as null or zero, because the constructor sets nothing.
    /// </summary>
    string _url;
    string _paramsStr;
    int _requestType;

    string _tag;
    string _errormsg;

    public CountBean()
    {

    }

    public string url
    {
        get { return _url; }
        set { _url = value; }
    }

    public string paramsstr
    {
        get { return _paramsStr; }
        set { _paramsStr = value; }
    }

    public int requesttype
    {
        get { return _requestType; }
        set { _requestType = value; }
    }

    public string tag
    {
        get { return _tag; }
        set { _tag = value; }
    }

    public string errormsg
    {
        get
        {
            return _errormsg;
        }

        set
        {
            _errormsg = value;
        }
    }

}
