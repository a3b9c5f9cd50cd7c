/*
 * Holds a packet's resource settings: name, id, scene template, icon path, version range, AR
 * support value and url. It also holds a TagBase describing the object's types. The tag string
 * property reads and rebuilds that TagBase, and each Type assignment appends a TypeBase for the
 * new value. The constructor sets the tag and adds a fixed TypeBase, so Tags exists from
 * construction on.
 */
using System;
using UnityEngine;


namespace ObdaZa
{
   public class  PacketResConfig
    {
        private ushort _type;
        /// <summary>
        /// Unset string settings read as "Unkown" rather than null.
        /// </summary>
        private string _packetname = "Unkown";

        private string _scenetemplate = "Scene";

        private string _packetid = "Unkown";

        private string _packeticonpath = "Unkown"; 

        private int _minver = 2;

        private int _maxver = 2;

        private int _isSupportAR = 1;

        private string _url = "Unkown";
        /// <summary>
        /// 用于客户端数据传输标识的,服务器不做相关逻辑处理
        /// </summary>
        public string tag
        {
            get
            {
                // Text form of Tags; Tags must already exist, which the constructor guarantees.
                return Tags.ToString();
            }
            set
            {
                // Replaces Tags entirely, so types added earlier through Type are lost unless the
                // new string carries them.
                Tags = new TagBase(value);
            }
        }
        public string packetname
        {
            get
            {
                return _packetname;
            }
            set
            {
               
                _packetname=value;
            }
        }

        public string scenetemplate
        {
            get
            {
                return _scenetemplate;
            }
            set
            {
                _scenetemplate = value;
            }
        }
        public string packetid
        {
            get
            {
                return _packetid;
            }
            set
            {
               
                _packetid=value;
            }
        }
        public string packeticonpath {
            get
            {
                return _packeticonpath;
            }
            set
            {
                _packeticonpath = value;
            } }

        public int minver
        {
            get
            {
                return _minver;
            }
            set
            {
               
                _minver=value;
            }
        }
        public int maxver
        {
            get
            {
                return _maxver;
            }
            set
            {
                _maxver=value;
            }
        }
        public int issupportar
        {
            get { return _isSupportAR; }
            set
            {
                _isSupportAR = value;
            }
        }
        public string url {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public TagBase Tags { get; private set; }
        public ushort Type
        {
            get { return _type; }
            set
            {
                _type = value;
                // Each assignment appends another type, so setting Type twice leaves both in Tags.
                Tags.AddType(new TypeBase(_type));     
            }
        }
        public PacketResConfig()
        {

            // The tag text built below is the type id cast to ushort, a bar, then the typeID
            // field.
            TypeBase typeBase = new TypeBase(304);
            //此TYpe主要用于约束传输对象的格式，让对象可以自己识别tag
            tag = ((ushort)typeBase.getTypeID()).ToString()+ "|" + typeBase.typeID.ToString();
            // Must follow the tag assignment, whose setter is what creates Tags; the same type is
            // then added to the new TagBase.
            Tags.AddType(typeBase);
           

        }
    }
}
