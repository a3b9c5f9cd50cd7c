/*
 * Tracks which resource files each packet has and what state each file is in, and saves that list
 * as a text file. PacketVerInfo parses a "Ver:n|FileCount:m" header and then "path|size|state"
 * lines into PacketResInfo entries. For each entry it works out the download URL and the save
 * path. SaveLocal writes the same format back, with the state as an integer. LocalVersion caches
 * one PacketVerInfo per packet id, loads it from disk on first request, merges in newly listed
 * files, and saves or deletes it. Callers then query the cached entries by state or by path
 * prefix.
 */
using ObdaZa;
using SenseSys;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;



/// <summary>
/// Describes one file of a packet, where path is the name relative to the packet.
/// </summary>
public class PacketResInfo : ResInfo
{
	public string tmppath;
	public PacketResInfo(string packetid, string name,int size)
	{
		type = InfoType.PacketInfo;
		this.path = name;
		this.size = size;
		dataid = packetid;
		// The temp path is built by plain string concatenation onto the packet's temp folder, not
		// by Path.Combine.
		tmppath = Config.packetidToTempPath (packetid)+name;
		this.PathList = ResInfo.GetPathList(name);
		this.FileName = PathList[this.PathList.Length - 1];
		// resname keeps the text before the first dot of the file name, so "a.b.png" gives "a".
		this.resname = this.FileName.Split('.')[0];
		this.Tag += "@packet";
	}

	public override string ToString()
	{

		// Writes the line format that PacketVerInfo.Read parses back, for example
		// "img/a.png|1024|11" for path img/a.png, size 1024 and state 11.
		return path + "|" + size + "|" + (int)state;
	}

}

public class PacketVerInfo : VerInfo
{
	public string packetid = string.Empty;
	string rooturl = string.Empty;
	/// <summary>
	/// Keyed by the packet-relative path. Read overwrites an existing key, so when a path appears
	/// twice the last line wins.
	/// </summary>
	public Dictionary<string, PacketResInfo> listfiles = new Dictionary<string, PacketResInfo>();
	/// <summary>
	/// Derives the version file path, the resource base folder and the remote file name from the
	/// packet id. The two-argument constructor below sets none of these.
	/// </summary>
	public PacketVerInfo(string packetid)
	{
		this.packetid = packetid;
		this.savepath = Config.packetidToVerInfoPath (packetid);
		this.resSavePathBase = Config.packetidToCachePath (packetid);
		this.resname = Config.PlatformPacketid(packetid) + ".ver.txt";
		this.Tag += "@verinfo@packet";
	}

	public PacketVerInfo(string packetid, int groupfilecount)
	{
		this.packetid = packetid;
		this.groupfilecount = groupfilecount;
		this.Tag += "@verinfo@packet";
	}

	public string Rooturl
	{
		get { return rooturl; }
		set
		{
			rooturl = value;
			url = new Uri(new Uri(rooturl + "/"), resname).AbsoluteUri;
		}
	}

	public string resUriBase
	{
		// Rebuilt from rooturl on every read, so Rooturl must be set before Read resolves entry
		// URLs, as ReadLocalVer does.
		get { return new Uri(new Uri(rooturl + "/"), Config.PlatformPacketid(packetid)).AbsoluteUri; }
		private set { }
	}

	public List<PacketResInfo> getNeedHandleResinfos()
	{

		var ret = new List<PacketResInfo>();
		foreach (var packetres in listfiles.Values)
		{
			// Keeps entries whose state code has a non-zero last digit: 11 and 21 pass, while 10
			// and 20 do not.
			if ((int)packetres.state % 10 >= 1)
			{
				ret.Add(packetres);
			}
		}
		return ret;
	}

	public List<PacketResInfo> getNeedUpdateResinfos()
	{
		var ret = new List<PacketResInfo>();
		foreach (var packetres in listfiles.Values)
		{
			// Only entries in InUpdate or NeedUpdate are collected.
			if (packetres.state != ResState.ResState_InUpdate && packetres.state != ResState.ResState_NeedUpdate)
			{

			}
			else
				ret.Add(packetres);
		}
		return ret;

	}

	public List<PacketResInfo> getNeedDownResinfos()
	{
		var ret = new List<PacketResInfo>();

		foreach (var packetres in listfiles.Values)
		{
			if (packetres.state == ResState.ResState_InDown || packetres.state == ResState.ResState_UseRemote)
				ret.Add(packetres);

		}

		return ret;

	}

	public List<PacketResInfo> getPendingDecompressResinfos()
	{
		var ret = new List<PacketResInfo>();

		foreach (var packetres in listfiles.Values)
		{
			if (packetres.state == ResState.ResState_NeedDecompress)
				ret.Add(packetres);

		}

		return ret;

	}

	public void SaveLocal()
	{
		// Writes the header first, then one line per entry in dictionary order. File.Create
		// truncates any earlier file, so the new list replaces it entirely.
		string txt = "Ver:" + listverid + "|FileCount:" + groupfilecount+"\n";
		foreach (var item in listfiles)
		{
			txt += item.Value.ToString() + "\n";
		}

		using (FileStream fs = File.Create(savepath))
		{
			Byte[] info = new UTF8Encoding(true).GetBytes(txt);
			fs.Write(info, 0, info.Length);
			fs.Close();
			fs.Dispose();
		}
	}

	public bool Read(string txt)
	{

		// Splits on both line-ending characters and drops empty pieces, so "\r\n" files and blank
		// lines parse the same as "\n" files.
		string[] list = txt.Split(new string[] { "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);

		if (list.Length==0)
		{
			return false;
		}

		foreach (var item in list)
		{
			if (item.IndexOf("Ver:") >= 0)
			{
				Debug.Log("sssff"+ txt);
				// Splitting "Ver:3|FileCount:5" on both markers with empty pieces removed leaves
				// ["3", "5"]. A header missing either number makes the indexing or Parse throw.
				string[] ver = item.Split(new string[] { "Ver:", "|FileCount:" }, System.StringSplitOptions.RemoveEmptyEntries);
				Debug.Log("sssff"+ ver[0]);
				int verNum = Int32.Parse(ver[0]);
				int fileCount = Int32.Parse(ver[1]);

				groupfilecount = fileCount;
				listverid = verNum;
			}
			else
			{
				string[] strs = item.Split('|');
				// Each path must resolve inside both the resource folder and the temp folder.
				// Rooted paths and ".." escapes are logged and skipped.
				if (!IsUnderFolder(resSavePathBase, strs[0]) || !IsUnderFolder(Config.packetidToTempPath(packetid), strs[0]))
				{
					Debug.Log("packet path err:" + strs[0]);
					continue;
				}
				// The size must parse as an integer, or the whole read throws.
				listfiles[strs[0]] = new PacketResInfo(packetid, strs[0], Int32.Parse(strs[1]));

				var res = listfiles[strs[0]];
				// A line with only a path and a size gets state 11.
				int sta = 11;
				if (strs.Length > 2)
					sta = Int32.Parse(strs[2]);
				res.state = (ResState)sta;
				res.url = new Uri(new Uri(resUriBase + "/"), res.path).AbsoluteUri;
				// Compressed entries save into the temp folder, and all others save directly into
				// the resource folder.
				if (res.compressType != 0)//0=>none
				{
					res.savepath = Path.Combine(Config.packetidToTempPath(packetid), res.path);
				}
				else
				{
					res.savepath = Path.Combine(resSavePathBase, res.path);
				}

				// States 11 and 21 become InDown or InUpdate when a file already exists at either
				// the temp path or the save path.
				if (sta == 11)
				{
					if (File.Exists(res.tmppath) || File.Exists(res.savepath))
					{
						res.state = ResState.ResState_InDown;
					}
				}
				if (sta == 21)
				{
					if (File.Exists(res.tmppath) || File.Exists(res.savepath))
					{
						res.state = ResState.ResState_InUpdate;
					}
					// Every state-21 entry gets its URL rewritten through
					// Config.baseURLToUpdateURL, whether or not a file exists.
					res.url = Config.baseURLToUpdateURL(res.url);
				}
				 
				
			}

		}

		// A header with no valid file lines still counts as a failed read.
		if (listfiles.Count==0)
		{
			return false;
		}

		return true;

	}

	private static bool IsUnderFolder(string baseDir, string relPath)
	{
		if (string.IsNullOrEmpty(relPath) || Path.IsPathRooted(relPath))
			return false;
		// An empty base folder resolves against the current directory.
		string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
		// The trailing separator stops a sibling with a longer name from matching. Root "/d/pk/"
		// is not a prefix of "/d/pk2/a", but "/d/pk" would be.
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			root += Path.DirectorySeparatorChar;
		// GetFullPath collapses "..", so "../x" under "/d/pk/" becomes "/d/x" and fails the prefix
		// test. The ordinal comparison is case-sensitive.
		string full = Path.GetFullPath(Path.Combine(root, relPath));
		return full.StartsWith(root, StringComparison.Ordinal);
	}

	public override bool ReadLocal(string filename)
	{
		string txt = null;
		// A missing or unreadable file throws out of here. ReadLocalVer catches that exception,
		// but updateGroupVerCache does not.
		using (FileStream fs = File.OpenRead(filename))
		{
			byte[] bytes = new byte[fs.Length];
			fs.Read(bytes, 0, bytes.Length);
			txt = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			fs.Close();
			fs.Dispose();
		}

		return Read(txt);
	}

}

public class LocalVersion
{
	/// <summary>
	/// Holds one cached PacketVerInfo per packet id. BeginInitVerCache fills it, and SaveGroup and
	/// removeGroupVerCache act on it.
	/// </summary>
	public Dictionary<string, PacketVerInfo> packetVerInfos = new Dictionary<string, PacketVerInfo>();
	public LocalVersion()
	{

	}

	public int ver { get; set; }

	/// <summary>
	/// Cached entries are reused; otherwise the record is read from disk. If that read fails no
	/// entry is stored and onInit is not called.
	/// </summary>
	public void BeginInitVerCache(Action<PacketVerInfo> onInit, string packetid, string urlbase)
	{
		if (packetVerInfos.ContainsKey(packetid))
		{
			onInit(packetVerInfos[packetid]);
			return;
		}
		string cachePath = Config.CACHE_PATH;
		if (!Directory.Exists(cachePath))
		{
			Directory.CreateDirectory(cachePath);
		}

		ReadLocalVer(packetid, urlbase);
		if (packetVerInfos.ContainsKey(packetid))
			onInit(packetVerInfos[packetid]);



	}

	public void Save(IEnumerable<string> groups)
    {
		foreach (var group in groups)
		{
			SaveGroup(group);
		}
    }

	public void SaveGroup(string packetid)
	{
		string cachePath = Config.CACHE_PATH;
		if (!Directory.Exists(cachePath))
		{
			Directory.CreateDirectory(cachePath);
		}

		if (!packetVerInfos.ContainsKey(packetid))
		{
			Debug.Log("no have key = "+ packetid);
			return;
		}

		packetVerInfos[packetid].SaveLocal();//store all ver
	}

	/// <summary>
	/// Deletes the version file and drops the cached entry. A packet that was never cached is left
	/// untouched, including its file on disk.
	/// </summary>
	public void removeGroupVerCache(string packetid)
	{
		if (packetVerInfos.ContainsKey(packetid))
		{
			if(File.Exists(packetVerInfos[packetid].savepath))
                File.Delete(packetVerInfos[packetid].savepath);
			packetVerInfos.Remove(packetid);
		}
	}

	void ReadLocalVer(string packetid, string urlbase)
	{
		var info = new PacketVerInfo(packetid);
		// Rooturl is set before reading because Read builds each entry's URL from it.
		info.Rooturl = urlbase;
		bool ret = false;
		try
		{
			// A missing file or a malformed number lands in the catch, so that packet is logged
			// and stays uncached.
			ret = info.ReadLocal(info.savepath);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
		
		if (ret)
		{
			packetVerInfos[packetid] = info;
			Debug.Log("(ver)覆盖packet:" + packetid);
		}
        else
            Debug.Log("packet读取失败:" + packetid);
    }

	public void updateGroupVerCache(string packetid)
	{
		// Reads the packet's list file into a fresh PacketVerInfo. On success, the cached entry
		// for this id is indexed directly, so it must already exist.
		string path = Config.packetidToListInfoPath(packetid);
		var info = new PacketVerInfo(packetid);
		bool ret = info.ReadLocal(path);
		if (ret)
		{
			// Files of the new list that the stored list lacks are added before the save.
			foreach (var kv in info.listfiles)
				if (!packetVerInfos[packetid].listfiles.ContainsKey(kv.Key))
					packetVerInfos[packetid].listfiles.Add(kv.Key, kv.Value);
			SaveGroup(packetid);
			Debug.Log("(ver)更新packetid:" + packetid);
		}
	}

	/// <summary>
	/// The first path segment picks the packet, and each further segment must equal the entry's
	/// path segment one position earlier. For "pk/img/a", entries whose PathList starts with
	/// "img","a" match, while "pk" alone returns every entry.
	/// </summary>
	public List<PacketResInfo> GetResInfoList(string path)
	{
		var paths = ResInfo.GetPathList(path);
		if (!packetVerInfos.ContainsKey(paths[0]))
		{
			Debug.Log("path err" + path);
		}
		var dic = packetVerInfos[paths[0]].listfiles;
		var list = new List<PacketResInfo>();
		foreach (var item in dic.Values)
		{
			bool add = true;
			if (paths.Length>1)
			{
				for (int i=1;i<paths.Length;i++)
				{
					if (item.PathList[i - 1] != paths[i])
					{
						add = false;
						break;
					}
				}
			}
			if (add)
				list.Add(item);
		}
		return list;
	}


}
