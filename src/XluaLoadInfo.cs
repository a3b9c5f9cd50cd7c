/*
 * Loads every TextAsset from the AssetBundle in data, then calls Unload(false), which keeps the
 * loaded assets usable.
 */
using ObdaZa;
using UnityEngine;

public class XluaLoadInfo : ResloadInfo
{
    public TextAsset[] xluas;
    public TextAsset[] load()
    {
        var bundle = this.data as AssetBundle;
        xluas = bundle.LoadAllAssets<TextAsset>();
        bundle.Unload(false);//卸载
        return xluas;
    }
}
