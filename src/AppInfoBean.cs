/*
 * Carries one app's record as plain get/set properties over private fields: ids, activation and
 * use times, progress, a URL, a name, a build version and a flag. Nothing is computed or checked,
 * and each setter stores the value exactly as given.
 */
using ObdaZa;
using SenseSys;
using System;

public class AppInfoBean : DataBase
{
	string uid = String.Empty;
	/// <summary>
	/// Unlike the other string fields, mid has no initializer, so Mid returns null until it is set.
	/// </summary>
	string mid;
	string cid = String.Empty;
	string openid = String.Empty;

	string activateTime = String.Empty;
	string lastUseTime = String.Empty;
	string usedTime = String.Empty;
	string useProgress = String.Empty;
	string other = String.Empty;
	string url = String.Empty;
	string cname = String.Empty;
    /// <summary>
    /// Defaults to a fixed non-empty text rather than an empty string, so an unset build version
    /// still reads as text.
    /// </summary>
    string buildversion = "未知";
    bool has;

    public AppInfoBean()
	{

	}

	public string Uid {
		get {
			return uid;
		}
		set {
			uid = value;
		}
	}

	public string Mid {
		get {
			return mid;
		}
		set {
			mid = value;
		}
	}

	public string Cid {
		get {
			return cid;
		}
		set {
			cid = value;
		}
	}

	public string Openid {
		get {
			return openid;
		}
		set {
			openid = value;
		}
	}

	public string ActivateTime {
		get {
			return activateTime;
		}
		set {
			activateTime = value;
		}
	}

	public string LastUseTime {
		get {
			return lastUseTime;
		}
		set {
			lastUseTime = value;
		}
	}

	public string UsedTime {
		get {
			return usedTime;
		}
		set {
			usedTime = value;
		}
	}

	public string UseProgress {
		get {
			return useProgress;
		}
		set {
			useProgress = value;
		}
	}

	public string Other {
		get {
			return other;
		}
		set {
			other = value;
		}
	}

	public string Url {
		get {
			return url;
		}
		set {
			url = value;
		}
	}

	public string Cname {
		get {
			return cname;
		}
		set {
			cname = value;
		}
	}

	public string Buildversion {
		get {
			return buildversion;
		}
		set {
			buildversion = value;
		}
	}

	public bool Has {
		get {
			return has;
		}
		set {
			has = value;
		}
	}
}
