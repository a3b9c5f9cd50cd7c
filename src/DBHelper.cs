/*
 * Stores and reads app, packet, user, unzip and statistics rows in a local SQLite database through
 * the static SimpleSQLManager `dbManager`, which must be assigned before any method here runs.
 * Writes bind their values to `?` placeholders. Most inserts use "insert or replace". Most
 * mutators report success as "at least one row affected". `mergeDB` is the only member that reads
 * `olddbManager`: it copies its bookinfo rows into `dbManager` through `CreateApp`. `getConstr`
 * builds a connection string on its own; no other member uses it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using SimpleSQL;
using ObdaZa;

public class DBHelper
{
    /// <summary>
    /// Holds the last string built by `getConstr`; each call rebuilds and overwrites it.
    /// </summary>
    private static string constr = string.Empty;

    public static SimpleSQLManager dbManager;

    public static string getConstr()
    {
        // The result is "URI=file:" followed by Unity's persistent data path and "/ARBook.db", so
        // it changes per device and per install.
        string path = Application.persistentDataPath + "/ARBook.db";
        constr = "URI=file:" + path;
        return constr;
    }

    /// <summary>
    /// The source database that `mergeDB` reads. No other member here uses it.
    /// </summary>
    public static SimpleSQLManager olddbManager;

    /// <summary>
    /// Each old bookinfo row goes through `CreateApp`, so only the eight columns `CreateApp` writes
    /// are carried across, and any other column of the old row is dropped.
    /// </summary>
    public static void mergeDB()
    {
        string sql = "select * from bookinfo";
        List<SubAppBean> list = olddbManager.Query<SubAppBean>(sql);
        for (int i = 0; i < list.Count; i++)
        {
            CreateApp(list[i]);
        }
    }

    //按appid更新子应用的多个字段
    public static bool UpdateApps(string appid, Dictionary<string, object> datas)
    {
        // Builds one statement from the dictionary. For example, {name:"A", isBuy:1} gives "update
        // bookinfo set name=?,isBuy=? where appid = ?" with args ["A","1",appid]. Keys go into the
        // SQL text as column names, while values are bound in the same order the keys were
        // enumerated.
        string sql = "update  bookinfo set ";
        List<object> args = new List<object>();
        int count = 0;
        foreach (KeyValuePair<string, object> kvp in datas)
        {
            sql += kvp.Key + "=?";
            // Every value is bound as its string form; `Convert.ToString` turns a null value into
            // an empty string.
            args.Add(Convert.ToString(kvp.Value));
            count++;

            // Keys before the last get a comma. After the last key the where clause is appended,
            // so `appid` is always the final bound argument.
            if (count < datas.Count)
            {
                sql += ",";
            }
            else
            {
                sql += " where appid = ?";
                args.Add(appid);
            }
        }

        Debug.Log(sql);

        int m = dbManager.Execute(sql, args.ToArray());
        Debug.Log(sql + "\n m==" + m);

        // True when at least one row matched `appid`.
        return m > 0;
    }

    public static bool DelApp(string appid)
    {
        int m = dbManager.Execute("Delete from bookinfo where appid=?", appid);
        return m > 0;
    }

    public static bool DelPacketConfig(string packetid)
    {
        int m = dbManager.Execute("Delete from packetconfig where packetid=?", packetid);
        return m > 0;
    }

    public static bool DellocalApp(string appid)
    {
        int m = dbManager.Execute("Delete from localappinfo where appid=?", appid);
        return m > 0;
    }

    /// <summary>
    /// Empties the four tables inside one transaction. The counts are summed, so the result is true
    /// if any of the tables had rows.
    /// </summary>
    public static bool clearData()
    {
        dbManager.BeginTransaction();
        int m = dbManager.Execute("Delete from bookinfo");
        m += dbManager.Execute("Delete from userinfos");
        m += dbManager.Execute("Delete from countcache");
        m += dbManager.Execute("Delete from orderlist");
        dbManager.Commit();
        return m > 0;
    }

    public static SubAppBean GetSingleAppByAppID(string appid)
    {
        // An empty id is queried as "0", so `GetSingleAppByAppID("")` looks up appid 0 rather than
        // every row.
        if (appid == string.Empty)
        {
            appid = "0";
        }

        Debug.Log("GetSingleBook select * from bookinfo where appid=" + appid);
        List<SubAppBean> list = dbManager.Query<SubAppBean>("select * from bookinfo where appid=?", appid);
        if (list.Count > 0)
        {
            Debug.Log("applist[0] appid= " + list[0].appid);
            // Only the first matching row is returned; null means no row matched.
            return list[0];
        }

        return null;
    }

    public static List<ZIPManager.ZIPParam> GetZIPInfos()
    {
        string sql = string.Empty;
        sql = "select * from zipinfo";

        List<ZIPManager.ZIPParam> list = dbManager.Query<ZIPManager.ZIPParam>(sql);
        return list;
    }

    public static List<SubAppBean> GetApps(int isbuy)
    {
        string sql = string.Empty;
        // `isbuy` is an int, so only its digits and sign are placed into the SQL text.
        sql = "select * from bookinfo where isBuy = " + isbuy;

        List<SubAppBean> list = dbManager.Query<SubAppBean>(sql);
        return list;
    }

    public static Dictionary<string, SubAppBean> GetAppsDic()
    {
        string sql = string.Empty;
        sql = "select * from bookinfo";

        List<SubAppBean> list = dbManager.Query<SubAppBean>(sql);
        Dictionary<string, SubAppBean> dic = new Dictionary<string, SubAppBean>();
        // Keyed by appid. If two rows share an appid, the later row in query order overwrites the
        // earlier one.
        for (ushort i = 0; i < list.Count; i++)
        {
            dic[list[i].appid] = list[i];
        }

        return dic;
    }

    public static Dictionary<string, PacketResConfig> GetPacketsDic()
    {
        string sql = string.Empty;
        sql = "select * from packetconfig";

        List<PacketResConfig> list = dbManager.Query<PacketResConfig>(sql);
        Dictionary<string, PacketResConfig> dic = new Dictionary<string, PacketResConfig>();
        for (ushort i = 0; i < list.Count; i++)
        {
            // Same keying scheme as `GetAppsDic`, but on packetid.
            dic[list[i].packetid] = list[i];
        }

        return dic;
    }

    public static bool SaveDecompress(ZIPManager.ZIPParam param)
    {
        // `isDecompress` is always written as 1, whatever the state of `param`.
        int m = dbManager.Execute(
            "insert or replace into zipinfo (id,inpath,outpath,type,isAsync,isDecompress) values (?,?,?,?,?,?)",
            param.id, param.inpath, param.outpath, param.type, param.isAsync, 1);

        return m > 0;
    }

    public static bool DeleteInfoByID(string table, string id)
    {
        Debug.Log("Delete from " + table + " where id = '" + id + "'");

        // The table name is placed into the SQL text, and the id is bound as a parameter. The
        // logged text shows the id quoted only for reading.
        int m = dbManager.Execute("Delete from " + table + " where id = ?", id);
        return m > 0;
    }

    //子应用信息插入到应用表中
    public static bool CreateApp(SubAppBean book)
    {
        // Returns true regardless of how many rows `Execute` reports.
        int m = dbManager.Execute(
            "insert or replace into bookinfo (name,type,tag,money,intruduction,isBuy,appid,dlurl) values (?,?,?,?,?,?,?,?)",
            book.name, book.type, book.tag, book.money, book.intruduction, book.isBuy,
            book.appid, book.dlurl);
        return true;
    }

    public static bool InsertOrReplacePacketConfigInfo(PacketResConfig config)
    {
        // Writes the eight fields that `JsonHelper.ReadPacketResConfig` fills, plus `tag` and
        // `url`, which that reader leaves untouched.
        int m = dbManager.Execute(
            "insert or replace into packetconfig (packetid,packetname,tag,url,scenetemplate,packeticonpath,maxver,minver) values (?,?,?,?,?,?,?,?)",
            config.packetid, config.packetname, config.tag, config.url, config.scenetemplate,
            config.packeticonpath, config.maxver, config.minver);

        return m > 0;
    }

    public static bool CreateOrder(OrderBean ob)
    {
        Debug.Log(ob.id);
        return true;
    }

    public static bool DelOrder(OrderBean ob)
    {
        return true;
    }

    public static bool DelOrder(string id)
    {
        return true;
    }

    public static bool CleanupOrder(string id)
    {
        return true;
    }

    public static bool UpdateOrderProgress(string id, float progress)
    {
        return true;
    }

    public static List<OrderBean> GetOrderList(string creatorID)
    {
        return null;
    }

    public static List<OrderBean> GetOrderList()
    {
        return null;
    }

    //创建用户
    public static bool CreateUserinfo(UserInfoBean user)
    {
        Debug.Log("save " + user.ToString());

        // `lastuser` is always stored as 1 for the saved user.
        int m = dbManager.Execute(
            "insert or replace into userinfos (unionid,username,headimgurl,refreshtoken,lasttime,type,lastuser) values (?,?,?,?,?,?,?)",
            user.unionid, user.username, user.headimgurl, user.refreshtoken, user.lasttime, user.type, 1);

        return m > 0;
    }

    public static UserInfoBean GetLastUser(int type)
    {
        // Reads only the row with the highest id. If that row's type differs from `type`, the
        // result is null even when an older row of the requested type exists.
        List<UserInfoBean> list = dbManager.Query<UserInfoBean>("select * from userinfos order by id desc limit 1");

        if (list.Count > 0)
        {
            if (list[0].type == type)
            {
                return list[0];
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    public static bool DelUserinfo(string unionid)
    {
        int m = dbManager.Execute("Delete from userinfos where unionid=?", unionid);
        return m > 0;
    }

    public static bool DelAllUserinfo()
    {
        int m = dbManager.Execute("Delete from userinfos ");
        return m > 0;
    }

    //创建一条统计缓存
    public static bool saveCountCache(CountBean cb)
    {
        // A plain insert, so each call adds a new row, even for a repeated tag.
        int m = dbManager.Execute("insert into countcache (tag,url,paramsstr,requesttype,errormsg) values (?,?,?,?,?)",
            cb.tag, cb.url, cb.paramsstr, cb.requesttype, cb.errormsg);

        return m > 0;
    }

    //删除一条统计缓存
    public static bool DelCountCache(CountBean cb)
    {
        // Matches on tag only, so every cached row sharing `cb.tag` is removed.
        int m = dbManager.Execute("Delete from countcache where tag=?", cb.tag);
        return m > 0;
    }

    //获取全部统计缓存
    public static List<CountBean> getAllCountCache()
    {
        string sql = string.Empty;
        sql = "select * from countcache";
        List<CountBean> list = dbManager.Query<CountBean>(sql);

        return list;
    }
}
