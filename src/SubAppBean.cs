/*
 * Holds a sub app's display and download details, with its type tags kept in a TagBase. The string
 * tag property is only a view of tags: reading it serialises tags, and writing it rebuilds tags
 * from the string. Setting type adds a matching TypeBase and keeps the types added earlier.
 */
using System;
using ObdaZa;
using UnityEngine;

public class SubAppBean : DataBase
{
    /// <summary>
    /// The tag assignment must come first: tags has no initializer, and the tag setter is what
    /// creates it before AddType runs.
    /// </summary>
    public SubAppBean()
    {
        TypeBase typelesson = new TypeBase(1);
        TypeBase hadbuy = new TypeBase(304);
        tag = (UInt16)(int)typelesson.getTypeID() + "|" + typelesson.typeID;
        tags.AddType(hadbuy);
    }

    private string _name = string.Empty;
    
    public string name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    private UInt16 _type;

    public UInt16 type 
    { 
        get {return _type;}
        set {
                _type = value;
                tags.AddType(new TypeBase(_type));
        }
    }

    private int _money = 60;

    public int money
    {
        get {return _money;}
        set {_money = value;}
    }

    private string _dlurl = string.Empty;

    public string dlurl
    {
        get {return _dlurl;}
        set {_dlurl = value;}
    }
    string _intruduction = "内容简介";

    public string intruduction
    {
        get {return _intruduction;}
        set {_intruduction = value;}
    }

    private string _appid = string.Empty;
    public string appid{
        get {return _appid;}
        set {_appid = value;}
    }

    private string _updateTag = string.Empty;
    /// <summary>
    /// When empty, the getter builds and caches dlurl + "$" + appid, so "d" and "heph" give
    /// "d$heph". Later changes to dlurl or appid don't update the cached value.
    /// </summary>
    public string updateTag
    {
        get{
            if(_updateTag.Equals(string.Empty) || _updateTag == string.Empty)
            {
                _updateTag = _dlurl + "$" + _appid;
            }
            return _updateTag;
        }
        set {
            _updateTag = value;
        }
    }
    
    private int _isBuy = 1;
    public int isBuy
    {
        get { return _isBuy; }
        set { _isBuy = value; }
    }

    private int _iscollected = 1;
    public int isCollected
    {
        get{ return _iscollected;}
        set{_iscollected = value;}
    }

    public string releaseid = string.Empty;

    private int _listid;
    public int listid
    {
        get {
            return _listid;
        }
        set {
            _listid = value;
        }
    }

    public Texture2D iconTexture;
    
    public string sizeinfo;
    
    public string[] previewImageUrls;

    public string version;

    public string authorname;

    public string releasedate;

    public string tag
    {
        get
        {
            return tags.ToString();
        }
        set
        {
            this.tags = new TagBase(value);
        }
    }

    public TagBase tags{get; private set;}
    public string releasenote;
    public ErrorTipsBean errorbean;
}
