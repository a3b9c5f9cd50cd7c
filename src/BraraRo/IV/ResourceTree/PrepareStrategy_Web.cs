/*
 * Prepares http resources on platforms other than WebGL. It downloads the bytes through the
 * WWWBytesReader singleton, writes them to a copy under Unity's temporary cache folder, and points
 * the ResourceInfo's local URI at that copy. It then parses the same SENSE header as the other
 * strategies to fill in the type name, version and state, and calls Finish with Success, or with
 * Fail if parsing throws.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 网络资源节点准备策略
    /// </summary>
    public class PrepareStrategy_Web : PrepareStrategy
    {
        public static Predicate<IResourceNode> Match = (resource) =>
        {
            // The platform test splits http handling between this class and the WebGL strategy;
            // only the exact scheme text http is compared.
            return Application.platform != RuntimePlatform.WebGLPlayer && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "http";
        };

        public override void Prepare(ResourceNode resource, Action<Result> callback)
        {
            //准备资源信息并赋值
            ResourceInfo resourceinfo = new ResourceInfo();

            //设置回调
            Prepared += callback;

            //文件路径判断
            string filepath = Uri.UnescapeDataString(resource.Uri.AbsoluteUri);
            Singleton<WWWBytesReader>.Instance.Load(resource.Uri, new Action<byte[]>(
                (bytes) =>
                {
                    // The cache path mirrors the URL path; for example, a URL whose path is
                    // /data/a.bin maps to temporaryCachePath followed by /data/a.bin.
                    string cachepath = Application.temporaryCachePath + resource.Uri.LocalPath;
                    FileInfo fileInfo = new FileInfo(cachepath);
                    Debug.Log(fileInfo.DirectoryName);
                    if (Directory.Exists(fileInfo.DirectoryName) == false)
                    {
                        // Nested folders taken from the URL path are created in a single call.
                        Directory.CreateDirectory(fileInfo.DirectoryName);
                    }
                    // FileMode.Create replaces any earlier cached copy at the same path.
                    using (FileStream fs = new FileStream(cachepath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        fs.Write(bytes, 0, bytes.Length);
                    }

                    // The local URI now names the cached copy rather than the remote address.
                    resourceinfo.localUri = new Uri(cachepath);
                    using (MemoryStream memorystream = new MemoryStream(bytes))
                    {
                        BinaryReader binaryreader = new BinaryReader(memorystream);
                        try
                        {
                            string head = Encoding.Default.GetString(binaryreader.ReadBytes(5));
                            if (head != "SENSE")
                            {
                                resourceinfo.state = ResourceState.Unknown;
                                resource.Info = resourceinfo;
                            }
                            else
                            {
                                binaryreader.BaseStream.Position++;
                                resourceinfo.typeName = Encoding.Default.GetString(binaryreader.ReadBytes(3));
                                binaryreader.BaseStream.Position++;
                                resourceinfo.version = Int16.Parse(Encoding.Default.GetString(binaryreader.ReadBytes(2)));
                                resourceinfo.state = ResourceState.Available;
                            }

                            resource.Info = resourceinfo;
                            Finish(Result.Success());
                        }
                        catch
                        {
                            resourceinfo.state = ResourceState.Unknown;
                            resource.Info = resourceinfo;
                            Finish(Result.Fail());
                        }
                    }
                }));
        }
    }
}
