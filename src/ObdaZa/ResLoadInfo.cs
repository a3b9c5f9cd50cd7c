/*
 * Resource entry for direct loads that turns downloaded bytes into a usable object in data, chosen
 * by the info type. Its constructor marks the task as a WWW load and appends a marker to Tag.
 */
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace ObdaZa
{
    /// <summary>
    /// 资源读取信息
    /// </summary>
    public class ResloadInfo : ResInfo, IHandleInfoData
    {
        public object data;

        public ResloadInfo() : base()
        {
            taskType = TaskType.WWWLoadTask;
            Tag += "@resloadinfo";
        }

        public virtual void handleData(byte[] datas)
        {
            switch (type)
            {
                case InfoType.TextureInfo:
                    {
                        // LoadImage resizes the 0x0 texture to the image's size; when decoding
                        // fails, data keeps its previous value.
                        Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA4444, false);
                        if (texture.LoadImage(datas))
                        {
                            data = texture;
                        }
                        datas = null;
                        break;
                    }
                case InfoType.ZipInfo:
                    {

                    }
                    break;
                case InfoType.ABInfo:
                    // data holds the bundle loaded from memory, or null if Unity cannot load the
                    // bytes.
                    data = AssetBundle.LoadFromMemory(datas);
                    //大厅类资源管理需要单独去定制
                    DataBase db = new DataBase(dataid, data);
                    break;
                case InfoType.TextInfo:
                    {
                        // Missing bytes give an empty string, so ConfigInfo.handleText sees empty
                        // text and returns.
                        if (datas == null)
                        {
                            data = string.Empty;
                            break;
                        }
                        else
                        {
                            data = System.Text.Encoding.UTF8.GetString(datas);
                        }
                    }
                    break;
                case InfoType.StreamInfo:
                    {
                        // Missing stream bytes leave data as it was; otherwise the array reference
                        // itself is stored, not a copy.
                        if (datas == null)
                        {
                            break;
                        }
                        data = datas;
                        Debug.Log(datas);
                    }
                    break;

                default:
                    break;
            }

        }
    }
}
