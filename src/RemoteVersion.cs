/*
 * Works out which files of a packet need downloading by comparing a remote file list with the
 * locally recorded one. RemotePacketInfo.Read parses the list text. InitInstallInfo handles a
 * first install: it replaces the local record with one built from the remote list and marks each
 * kept file UseRemote. BeginCheckUpdate continues only when the remote version number is higher,
 * then hands over to MergeVersion, which marks existing and new entries NeedUpdate. Both paths
 * store the parsed remote info in packetiInfos, persist through LocalVersion.SaveGroup and report
 * the files through onfinish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObdaZa;

public class RemoteVersion
{
    public int ver { get; private set; }

    public string remoteurl { get; private set; }

    public bool isworking { get; set; }

    /// <summary>
    /// Parsed remote lists keyed by packet id; MergeVersion looks up the entry that
    /// BeginCheckUpdate stores here under the same key.
    /// </summary>
    public Dictionary<string, RemoteVersion.RemotePacketInfo> packetiInfos = new Dictionary<string, RemoteVersion.RemotePacketInfo>();

    public void InitInstallInfo(PacketVerInfo info, LocalVersion verLocal, Action<List<PacketResInfo>> onfinish)
    {
        string packetID = info.packetid;
        RemoteVersion.RemotePacketInfo remotInfo = new RemoteVersion.RemotePacketInfo(packetID);
        remotInfo.urlbase = info.resUriBase;
        remotInfo.savepath = info.resSavePathBase;
        remotInfo.Read(info.LoadAsString(null));
        remotInfo.tag = info.Tag;
        this.packetiInfos[packetID] = remotInfo;
        // Replaces any existing local record for the packet, so files recorded earlier are dropped
        // and the list is rebuilt from the remote list alone.
        verLocal.packetVerInfos[packetID] = new PacketVerInfo(packetID);
        List<PacketResInfo> ret = new List<PacketResInfo>();
        PacketVerInfo localInfo = verLocal.packetVerInfos[packetID];
        localInfo.groupfilecount = remotInfo.filecount;
        localInfo.listverid = remotInfo.ver;
        localInfo.Tag = remotInfo.tag;
        foreach (KeyValuePair<string, RemoteVersion.RemotePacketInfo.FileInfo> kvinfo in remotInfo.files)
        {
            string path = kvinfo.Key;
            PacketResInfo file = new PacketResInfo(packetID, path, kvinfo.Value.length);
            file.state = ResState.ResState_UseRemote;
            file.url = new Uri(new Uri(remotInfo.urlbase + "/"), path).AbsoluteUri;
            string baseDir;
            if (file.compressType != ZipType.None)
            {
                baseDir = ObdaZa.Config.packetidToTempPath(remotInfo.packetid);
            }
            else
            {
                baseDir = remotInfo.savepath;
            }
            string savepath = System.IO.Path.Combine(baseDir, file.path);
            // Entries whose path resolves outside the chosen folder, such as "../x" or a rooted
            // path, are left out of both the local record and the result.
            if (!IsInsideFolder(baseDir, savepath))
            {
                Debug.Log("(ver)skip file outside save folder:" + path);
                continue;
            }
            file.savepath = savepath;
            localInfo.listfiles.Add(path, file);
            ret.Add(file);
        }
        // The record is saved before reporting, even when every entry was skipped.
        verLocal.SaveGroup(packetID);
        onfinish(ret);
    }

    /// <summary>
    /// Normalises both paths with GetFullPath and compares an ordinal, case-sensitive prefix. The
    /// root is forced to end in exactly one separator, so "/data/pack2/x" does not match the root
    /// "/data/pack". An empty folder stands for the current directory.
    /// </summary>
    private static bool IsInsideFolder(string folder, string filePath)
    {
        string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        root = root.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
        string target = System.IO.Path.GetFullPath(filePath);
        return target.StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Parses info.verText and continues only if the local listverid is lower. An equal or higher
    /// local version calls onfinish(null), so callers must treat null as nothing to download. With
    /// no local record for the packet, the method logs and returns without calling onfinish.
    /// </summary>
    public void BeginCheckUpdate(PacketVerInfo info, LocalVersion verLocal, Action<List<PacketResInfo>> onfinish)
    {
        isworking = true;
        string packetID = info.packetid;
        RemotePacketInfo remotinfo = new RemotePacketInfo(packetID);
        remotinfo.urlbase = info.resUriBase;
        remotinfo.Read(info.verText);
        if (!verLocal.packetVerInfos.ContainsKey(packetID))
        {
            Debug.Log("(ver)packet 本地不存在 检查更新错误");
            return;
        }
        if (verLocal.packetVerInfos[packetID].listverid < remotinfo.ver)
        {
            this.packetiInfos[packetID] = remotinfo;
            Debug.Log("(ver)packet有新版本改变:" + packetID + " 下载同步");
        }
        else
        {
            onfinish(null);
            Debug.Log("(ver)packet版本已经是最新" + packetID);
            return;
        }
        this.MergeVersion(packetID, verLocal, onfinish);
    }

    /// <summary>
    /// Every file in the remote list is returned for download, whether or not it changed; sizes and
    /// hashes are not compared. Existing entries keep their save path and get the new size and URL.
    /// Local entries missing from the remote list stay in the record. listverid is updated first,
    /// but the record is saved only if at least one file was counted.
    /// </summary>
    private void MergeVersion(string packetid, LocalVersion verLocal, Action<List<PacketResInfo>> onfinish)
    {
        Debug.Log("开始服务器文件与本地文件信息混合");
        int addcount = 0;
        int updatecount = 0;
        List<PacketResInfo> ret = new List<PacketResInfo>();
        RemotePacketInfo remoteInfo = this.packetiInfos[packetid];
        PacketVerInfo localInfo = verLocal.packetVerInfos[packetid];
        Debug.Log("check packet=====================>" + packetid);
        localInfo.listverid = remoteInfo.ver;
        foreach (KeyValuePair<string, RemoteVersion.RemotePacketInfo.FileInfo> kvinfo in remoteInfo.files)
        {
            Debug.Log("check files=====>" + kvinfo.Key);
            if (localInfo.listfiles.ContainsKey(kvinfo.Key))
            {
                PacketResInfo file = localInfo.listfiles[kvinfo.Key];
                file.size = kvinfo.Value.length;
                file.state = ResState.ResState_NeedUpdate;
                file.url = new Uri(new Uri(remoteInfo.urlbase + "/"), kvinfo.Value.name).AbsoluteUri;
                ret.Add(file);
                updatecount++;
                Debug.Log("(ver)update:" + kvinfo.Key);
            }
            else
            {
                Debug.Log("(ver)add:" + kvinfo.Key);
                PacketResInfo file = new PacketResInfo(packetid, kvinfo.Key, kvinfo.Value.length);
                file.state = ResState.ResState_NeedUpdate;
                file.url = new Uri(new Uri(remoteInfo.urlbase + "/"), kvinfo.Value.name).AbsoluteUri;
                file.savepath = System.IO.Path.Combine(file.compressType != ZipType.None ? ObdaZa.Config.packetidToTempPath(packetid) : localInfo.resSavePathBase, file.path);
                // The key is FileInfo.name, which Read sets equal to the dictionary key, so it
                // matches the ContainsKey lookup above.
                localInfo.listfiles[kvinfo.Value.name] = file;
                ret.Add(file);
                addcount++;
            }
        }
        Debug.Log("(ver)addcount:" + addcount + ",updatecount:" + updatecount);
        if (addcount > 0 || updatecount > 0)
        {
            verLocal.SaveGroup(packetid);
        }
        onfinish(ret);
    }
    
    public class RemotePacketInfo
    {
        public string urlbase;
        public string tag;
        
        public Dictionary<string, RemoteVersion.RemotePacketInfo.FileInfo> files = new Dictionary<string, FileInfo>();

        public string savepath;

        public string packetid;

        public string hash;

        public int filecount;
        
        public int ver;
        
        public RemotePacketInfo(string packetid)
        {
            this.packetid = packetid;
        }
        
        /// <summary>
        /// Parses one entry per non-empty line, which handles both '\n' and '\r' line endings.
        /// "Ver:12|FileCount:3" sets ver 12 and filecount 3. Any other line is "path|length" or
        /// "path|x@length", where the second '@' field is used, so "a.png|abc@2048" gives 2048. A
        /// non-numeric value makes int.Parse throw. A repeated path overwrites the earlier entry.
        /// </summary>
        public void Read(string txt)
        {
            Debug.Log(txt);
            string[] content = txt.Split(new string[]{"\n","\r"},StringSplitOptions.RemoveEmptyEntries);
            foreach (string item in content)
            {
                if (item.IndexOf("Ver:") == 0)
                {
                    string[] verTxt = item.Split(new string[]{"Ver:","|FileCount:"},StringSplitOptions.RemoveEmptyEntries);
                    string txtver = verTxt[0];
                    int txtfilecount = int.Parse(verTxt[1]);
                    this.filecount = txtfilecount;
                    this.ver = int.Parse(txtver);
                }
                else
                {
                    string[] file = item.Split('|');
                    string[] lenght = file[1].Split('@');
                    int len = 0;
                    if (lenght.Length > 1)
                    {
                        len = int.Parse(lenght[1]);
                    }
                    else
                    {
                        len = int.Parse(file[1]);
                    }
                    this.files[file[0]] = new RemoteVersion.RemotePacketInfo.FileInfo(file[0], len);
                }
            }
        }
        
        public class FileInfo
        {
            public string name;
    
            public int length;
    
            public FileInfo(string name, int len)
            {
                this.name = name;
                this.length = len;
            }
        }
    }
}
