/*
 * Version record read from downloaded or saved text and kept as a one-line local file. handleData
 * decodes incoming bytes into verText, and LoadAsString falls back to reading the file at
 * savepath. SaveLocal and ReadLocal write and parse the version id and the group file count.
 */
using Newtonsoft.Json;
using System.IO;
using System.Text;

using UnityEngine;

namespace ObdaZa
{
    /// <summary>
    /// 版本资源对象 get set
    /// </summary>
    public class VerInfo : ResInfo, IHandleInfoData
    {
        public int listverid { get; set; }
        public int groupfilecount { get; set; }
        public string resSavePathBase { get; set; }
        public string verText { get; private set; }



        public VerInfo() : base()
        {

        }


        public void handleData(byte[] data)
        {
            // Null data is ignored here, which keeps LoadAsString from falling back to the file at
            // savepath.
            if (data == null)
            {
                return;
            }
            //text 
            LoadAsString(data);
        }

        /// <summary>
        /// 根据二进制数据加载
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public string LoadAsString(byte[] data = null)
        {
            try
            {
                if (data == null)
                {
                    // With no data passed, the file at savepath is read. If that fails, data stays
                    // null, the decode throws into the catch, and null is returned.
                    data = LoadAsBytes();
                }
                string str = Encoding.UTF8.GetString(data, 0, data.Length);
                // 65279 is the byte order mark U+FEFF, and dropping it keeps it out of verText.
                // Empty data makes str[0] throw, which the catch turns into null.
                if (str[0] == 65279)
                {
                    str = str.Substring(1);
                }
                Debug.Log("LoadAsString" + str);
                verText = str;
                return str;
            }
            catch (System.Exception e)
            {
                Debug.Log("LoadAsString" + e.Message);
                return null;
            }
        }

        public byte[] LoadAsBytes()
        {
            try
            {
                // Any open or read error gives null instead of an exception.
                using (var s = File.OpenRead(savepath))
                {
                    byte[] data = new byte[s.Length];
                    s.Read(data, 0, (int)s.Length);
                    return data;
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public virtual void SaveLocal(string filename)
        {
            // listverid 7 and groupfilecount 12 write "Ver:7|FileCount:12" with a trailing
            // newline; File.Create overwrites an existing file.
            string str = "Ver:" + listverid + "|FileCount:" + groupfilecount + "\n";
            using (var s = File.Create(filename))
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
                s.Write(data, 0, data.Length);
                s.Close();
                s.Dispose();
            }
        }

        public virtual bool ReadLocal(string filename)
        {
            try
            {
                string str = null;
                using (var s = File.OpenRead(filename))
                {
                    byte[] data = new byte[s.Length];
                    s.Read(data, 0, data.Length);
                    str = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
                    s.Close();
                    s.Dispose();
                }
                string[] groups = str.Split(new string[] { "\n" ,"\r"}, System.StringSplitOptions.RemoveEmptyEntries);
                if (groups.Length == 0)
                {
                    return false;
                }
                foreach (var group in groups)
                {
                    // Splitting "Ver:7|FileCount:12" on both tokens gives 7 and 12; with several
                    // lines, the last one wins.
                    string[] gvar = group.Split(new string[] { "Ver:", "|FileCount:" }, System.StringSplitOptions.RemoveEmptyEntries);
                    int listverid = int.Parse(gvar[0]);
                    int groupcount = int.Parse(gvar[1]);
                    this.groupfilecount = groupcount;
                    this.listverid = listverid;
                }
            }
            catch (System.Exception e)
            {
                Debug.Log("error - = " + e.Message);
                // Any read or parse failure returns false, but values already taken from earlier
                // lines are kept.
                return false;
            }
            return true;
        }
    }
}
