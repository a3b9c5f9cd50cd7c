/*
 * Prepares http resources when running as a WebGL player. It fetches the bytes through the
 * WWWBytesReader singleton and parses the shared SENSE header into a ResourceInfo on the node. No
 * file is written, so the remote URI is kept as the local one. A missing tag sets state Unknown
 * but still finishes with Success; an exception during parsing sets Unknown and finishes with
 * Fail.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// WebGL平台资源节点准备策略
    /// </summary>
    public class PrepareStrategy_Webgl : PrepareStrategy
    {
        public static Predicate<IResourceNode> Match = (resource) =>
        {
            // Mirrors the Web strategy's predicate with the platform test reversed, so for an http
            // URI exactly one of the two matches.
            return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WebGLPlayer && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "http";
        };

        public override void Prepare(ResourceNode resource, Action<Result> callback)
        {
            //准备资源信息并赋值
            ResourceInfo resourceinfo = new ResourceInfo();

            //设置回调
            Prepared += callback;

            //文件路径判断
            string filepath = Uri.UnescapeDataString(resource.Uri.AbsoluteUri);
            // Callbacks added to Prepared accumulate across calls on one instance, so each Finish
            // runs all of them.
            Singleton<WWWBytesReader>.Instance.Load(resource.Uri, new Action<byte[]>(
                (bytes) =>
                {
                    // Set inside the download callback, so it is filled only once the bytes
                    // arrive.
                    resourceinfo.localUri = resource.Uri;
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
                                // The version is two decimal characters; for example, 0 and 7 give
                                // 7. Anything Int16.Parse rejects falls into the catch.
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
