/*
 * Prepares resources with a file scheme. It first checks that the unescaped path exists, and if it
 * does, reads the bytes through the WWWBytesReader singleton and parses the same header as the
 * other strategies into a ResourceInfo on the node. A missing file gets state Unexist and finishes
 * at once, still as a success, without reading anything. For an existing file, the result comes
 * back through the reader's callback: Unknown state when the SENSE tag is missing, and Fail when
 * parsing throws.
 */
using System;
using System.IO;
using System.Text;
using BraraRo.IV.Common;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// 本地资源节点准备策略
    /// </summary>
    public class PrepareStrategy_Local : PrepareStrategy
    {
        public static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "file";
        };

        public override void Prepare(ResourceNode resource, Action<Result> callback)
        {
            //准备资源信息并赋值
            ResourceInfo resourceinfo = new ResourceInfo();

            //设置回调
            Prepared += callback;

            //文件路径判断
            string filepath = Uri.UnescapeDataString(resource.Uri.AbsolutePath);
            // AbsolutePath keeps percent escapes, so they are undone before the existence check;
            // for example, My%20Dir becomes My Dir.
            if (File.Exists(filepath) == true)
            {
                // The file URI itself serves as the local URI; nothing is copied.
                resourceinfo.localUri = resource.Uri;
                Singleton<WWWBytesReader>.Instance.Load(resource.Uri, new Action<byte[]>(
                (bytes) =>
                {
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
                                // Header offsets: bytes 0 to 4 hold the tag, 5 is skipped, 6 to 8
                                // hold the type name, 9 is skipped, and 10 to 11 hold the version
                                // text.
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
            else
            {
                // Success combined with Unexist lets the caller tell a missing file apart from a
                // read or parse failure, which reports Fail.
                resourceinfo.state = ResourceState.Unexist;
                resource.Info = resourceinfo;
                Finish(Result.Success());
            }
        }
    }
}
