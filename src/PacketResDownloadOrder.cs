/*
 * A download order for packet resources whose pending list can be cleared whole or by path.
 */
using ObdaZa;
using UnityEngine;


public class PacketResDownloadOrder : DownloadOrderBase
{
    public PacketResDownloadOrder()
    {
        this.type = OrderType.downloadResOrder;
    }

    /// <summary>
    /// 清除资源自身，并清除下载任务
    /// </summary>
    public override void deleteself()
    {
        this.needhandleRes.Clear();
    }

    public override void deleteNeedHandleRes(string name)
    {
        // Walks backwards so that RemoveAt does not shift entries not yet visited. Every entry
        // with a matching path is marked to use the remote copy and removed.
        for (int i = this.needhandleRes.Count - 1; i >= 0;i-- )
        {
            PacketResInfo resinfo = this.needhandleRes[i] as PacketResInfo;
            
            if (resinfo.path == name)
            {
                resinfo.state = ResState.ResState_UseRemote;
                this.needhandleRes.RemoveAt(i);
            }
        }
    }
    
}
