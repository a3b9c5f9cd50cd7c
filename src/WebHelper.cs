/*
 * Sends HTTP requests with `UnityWebRequest`, building parameters by reflection from the public
 * fields of a parameter object. A coroutine on `SenseBehaviourHandler.Instance` then turns the
 * JSON reply into a `List<T2>` passed to a callback. The endpoint wrappers differ only in which
 * nested `WebConfig` entry supplies the URL and request type. The callback receives an empty list
 * when the request fails with an HTTP or network error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using ObdaZa;  
using Application = UnityEngine.Application;

public class WebHelper
{
    /// <summary>
    /// `get` appends fields to the URL, `post` sends them as a form, and `rawpost` sends the object
    /// serialized as a JSON body.
    /// </summary>
    public enum RequestType
    {
        get,
        post,
        rawpost,
    }

    //微信获取access_token
    public static void wxreqAccessToken<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string urlstring = WebConfig.wxreqAccessToken.rooturl;
        RequestType rqtype = WebConfig.wxreqAccessToken.reqType;

        // A `RequestBean` carrying the caller's reqid and exception priority is passed as the tag;
        // the other wrappers below build it the same way.
        RequestBean tag = new RequestBean() {errorPriority = ErrorPriority.exception, reqid = reqid};
        quickRequest(param, rqtype, tag, urlstring, onreponse);
    }

    //微信刷新access_token
    public static void wxrefreshToken<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        var urlstring = WebConfig.wxrefreshToken.rooturl;
        RequestType rqtype = WebConfig.wxrefreshToken.reqType;

        RequestBean tag = new RequestBean() {errorPriority = ErrorPriority.exception, reqid = reqid};
        quickRequest(param, rqtype, tag, urlstring, onreponse);
    }

    //微信获取用户信息
    public static void wxreqUserInfo<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        var urlstring = WebConfig.wxreqUserInfo.rooturl;
        RequestType rqtype = WebConfig.wxreqUserInfo.reqType;

        RequestBean tag = new RequestBean() {errorPriority = ErrorPriority.exception, reqid = reqid};
        quickRequest(param, rqtype, tag, urlstring, onreponse);
    }

    //获取线上，线下所有应用
    public static void getAllUserApp<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string urlstring = WebConfig.getAllUserApp.rooturl;
        RequestType rqtype = WebConfig.getAllUserApp.reqType;

        RequestBean tag = new RequestBean() {errorPriority = ErrorPriority.exception, reqid = reqid};
        quickRequest(param, rqtype, tag, urlstring, onreponse);
    }
    
    //获取线上免费应用图片
    public static void getFreeUserApp<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string urlstring = WebConfig.getFreeUserApp.rooturl;
        RequestType rqtype = WebConfig.getFreeUserApp.reqType;

        RequestBean tag = new RequestBean() {errorPriority = ErrorPriority.exception, reqid = reqid};
        quickRequest(param, rqtype, tag, urlstring, onreponse);
    }


    //请求数据并返回数据对象
    public static UnityWebRequest quickRequest<T, T2>(T param, RequestType rqtype, object tag, string urlstring,
        Action<List<T2>> onreponse)
    {
        UnityWebRequest req = null;

        Debug.Log(param.GetType());
        // `GetFields` returns only public fields, so properties of `param` are never sent.
        FieldInfo[] fields = param.GetType().GetFields();
        Debug.Log(fields.Length);

        //添加参数
        switch (rqtype)
        {
            case RequestType.get:
                for (int i = 0; i < fields.Length; i++)
                {
                    // For fields a="1" and b="2" this appends "a=1&b=2&". The configured rooturl
                    // must already end with its query separator, and the trailing "&" is kept.
                    urlstring += fields[i].Name + "=" + fields[i].GetValue(param) + "&";
                }

                Debug.Log(urlstring);
                req = UnityWebRequest.Get(urlstring);
                break;
            case RequestType.post:
                WWWForm form = new WWWForm();
                for (int i = 0; i < fields.Length; i++)
                {
                    // Field values are sent as their string form.
                    form.AddField(fields[i].Name, Convert.ToString(fields[i].GetValue(param)));
                }

                req = UnityWebRequest.Post(urlstring, form);

                break;
            case RequestType.rawpost:
                var str = JsonMapper.ToJson(param);
                byte[] datas = System.Text.Encoding.GetEncoding("utf-8").GetBytes(str);
                // `UnityWebRequest.Put` sends the UTF-8 JSON bytes with the PUT verb.
                req = UnityWebRequest.Put(urlstring, datas);
                break;
        }
        
        Debug.Log("urlstring = " + urlstring);

        var async = req.SendWebRequest();

        // The request is returned at once, before any reply arrives. The callback runs later on
        // the coroutine host, which must exist.
        SenseBehaviourHandler.Instance.StartCoroutine(_reponse(async, onreponse));

        return req;
    }

    private static IEnumerator _reponse<T>(UnityWebRequestAsyncOperation async, Action<List<T>> onfinish)
    {
        // Suspends until the request completes, then parses on the main thread.
        yield return async;
        quickResponse(async, onfinish);
    }

    public static void quickResponse<T>(UnityWebRequestAsyncOperation resp, Action<List<T>> onfinish)
    {
        T t = default(T);
        List<T> emptylist = new List<T>();
        if (!resp.webRequest.isHttpError && !resp.webRequest.isNetworkError)
        {
            Debug.Log("resp data" + resp.webRequest.downloadHandler.text);
            var str = Encoding.GetEncoding("utf-8").GetString(resp.webRequest.downloadHandler.data);
            JsonData json = JsonMapper.ToObject(str);

            JsonData subVal = null;
            // The payload is the "data" member if present, otherwise "datas", otherwise the whole
            // body. For example, {"data":[{...},{...}]} gives two items, and a bare object gives
            // one.
            if (json.IsObject && ((IDictionary) json).Contains("data"))
            {
                subVal = json["data"];
            }
            else if (json.IsObject && ((IDictionary) json).Contains("datas"))
            {
                subVal = json["datas"];
            }
            else
            {
                subVal = json;
            }

            if (subVal.IsArray)
            {
                subVal.SetJsonType(JsonType.Array);


                foreach (JsonData jd in subVal)
                {
                    // Each array element is re-serialized and mapped to T separately, one list
                    // entry per element.
                    t = JsonMapper.ToObject<T>(jd.ToJson());
                    emptylist.Add(t);
                }
            }
            else
            {
                t = JsonMapper.ToObject<T>(subVal.ToJson());
                emptylist.Add(t);
            }
        }
        else
        {
            // On failure only the body and status code are logged, and the list stays empty.
            Debug.Log(resp.webRequest.downloadHandler.text);
            Debug.Log(resp.webRequest.responseCode);
        }

        Debug.Log("request finish");

        // The callback runs for both outcomes, so callers tell failure apart by an empty list.
        onfinish.Invoke(emptylist);
    }
}
