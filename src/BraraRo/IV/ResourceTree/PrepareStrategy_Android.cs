/*
 * Prepares resources whose URI scheme is jar by reading their bytes through the WWWBytesReader
 * singleton and parsing a short header into a ResourceInfo, which is assigned to the node. The
 * header starts with the text SENSE. After one skipped byte comes a three-character type name, and
 * after another skipped byte a two-character decimal version. The local URI is the original one.
 * Finish reports success even when the tag is missing (state Unknown) and reports failure when
 * reading the header throws.
 */
using System;
using System.IO;
using System.Text;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 安卓包内资源节点准备策略
    /// </summary>
    public class PrepareStrategy_Android : PrepareStrategy
    {
        public static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "jar";
        };

        public override void Prepare(ResourceNode resource, Action<Result> callback)
        {
            //准备资源信息并赋值
            ResourceInfo resourceinfo = new ResourceInfo();

            //设置回调
            Prepared += callback;

            //设置本地链接
            resourceinfo.localUri = resource.Uri;
            // Prepared was just extended with this call's callback; if one instance is prepared
            // more than once, every earlier callback runs again on each Finish.
            Singleton<WWWBytesReader>.Instance.Load(resource.Uri, new Action<byte[]>(
                (bytes) =>
                {
                    using (MemoryStream memorystream = new MemoryStream(bytes))
                    {
                        BinaryReader binaryreader = new BinaryReader(memorystream);
                        try
                        {
                            // Encoding.Default turns the first five bytes into text; a stream
                            // shorter than five bytes yields a shorter string, which fails the
                            // comparison.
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
                                // Example: if bytes 10 and 11 hold the characters 1 and 2, the
                                // version is 12. Non-digit characters make Int16.Parse throw, and
                                // the catch then reports Fail.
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
