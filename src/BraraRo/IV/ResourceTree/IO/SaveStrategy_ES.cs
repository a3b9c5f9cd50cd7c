/*
 * Base for Easy Save (ES2) save strategies. It writes a text header and serializes custom-data
 * values by numeric type id, where the ids are the keys of CustomDataTypeHelper.TypeDic. Resource
 * and object references are written as guids, with null written as Guid.Empty.
 */
using BraraRo.IV.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace BraraRo.IV.ResourceTree.IO
{
    public abstract class SaveStrategy_ES<T> : SaveStrategy<T> where T : IResourceNode
    {
        public SaveStrategy_ES(Uri uri) : base(uri) { }
        /// <summary>
        /// Builds "SENSE." + tag + "." + ver, where tag is the first three letters of fileType in
        /// upper case and ver is the version padded to two digits. For example, "scene" with
        /// version 4 gives "SENSE.SCE.04". WriteRaw writes the bytes with no length prefix. A
        /// fileType shorter than three characters makes Substring throw.
        /// </summary>
        protected void WriteHeader(ES2Writer writer, string fileType, int version)
        {
            var tag = fileType.Substring(0, 3).ToUpper();
            var ver = version.ToString("00");
            writer.WriteRaw(System.Text.Encoding.Default.GetBytes ("SENSE." + tag + "." + ver));
        }
        /// <summary>
        /// 通过类别名称来保存任何已知对象
        /// </summary>
        /// <param name="writer">处理写入的写入器</param>
        /// <param name="typename">类别名称</param>
        /// <param name="value">要保存的对象</param>
        protected void SaveUntypedValue(ES2Writer writer, String typename, Object value)
        {
            // FirstOrDefault returns the default pair (key 0, null value) when no name matches,
            // and the Equals test below detects exactly that case.
            var type = CustomDataTypeHelper.TypeDic.FirstOrDefault(x => x.Value.name == typename);
            if (type.Equals(default(KeyValuePair<int, IDataTypeDescription>)))
            {
                UnityEngine.Debug.LogWarning("save unsupported type");
                return;
            }
            this.WriteById(writer, type.Key, value);
        }
        /// <summary>
        /// 通过数据类型编号来保存任何已知对象
        /// </summary>
        /// <param name="writer">处理写入的写入器</param>
        /// <param name="typeId">数据类型编号</param>
        /// <param name="value">要保存的对象</param>
        protected void SaveUntypedValue(ES2Writer writer, int typeId, Object value)
        {
            // An unknown id logs a warning and writes nothing for the value.
            if (!CustomDataTypeHelper.TypeDic.ContainsKey(typeId))
            {
                UnityEngine.Debug.LogWarning("save unsupported type");
                return;
            }
            this.WriteById(writer, typeId, value);
        }

        /// <summary>
        /// Ids 1–8 pass value to writer.Write unchanged, and ids 9–12 and 20 write a single guid.
        /// Ids 13–19 and 21 write a count followed by each element. Each list case casts with "as",
        /// so value must be the list type for its id; otherwise "as" yields null and reading Count
        /// throws. Ids outside 1–21 write nothing.
        /// </summary>
        public void WriteById(ES2Writer writer, int id, Object value)
        {
            switch (id)
            {
                //int, float, boolean, string, vector2, vector3, vector4, color 八种类型
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    writer.Write(value);
                    break;
                //场景资源Scene,纹理资源Texture,材质资源Material,文件资源Source 四个资源引用
                case 9:
                case 10:
                case 11:
                case 12:
                    // A null reference is written as Guid.Empty, which also applies to an object
                    // that is not a ResourceNode, since "as" yields null for it only after this
                    // null check.
                    if (value == null)
                        writer.Write(Guid.Empty);
                    else
                        writer.Write((value as ResourceNode).Guid);
                    break;
                //字符串列表类型
                case 13:
                    var strCount = (value as ObservableList<string>).Count;
                    // The count comes first so a reader knows how many elements follow; for
                    // example, ["a", "b"] is written as 2, "a", "b".
                    writer.Write(strCount);
                    for (int i = 0; i < strCount; i++)
                    {
                        writer.Write((value as ObservableList<string>)[i]);
                    }
                    break;
                //浮点列表类型
                case 14:
                    var floatCount = (value as ObservableList<float>).Count;
                    writer.Write(floatCount);
                    for (int i = 0; i < floatCount; i++)
                    {
                        writer.Write((value as ObservableList<float>)[i]);
                    }
                    break;
                //颜色列表类型
                case 15:
                    var colorCount = (value as ObservableList<UnityEngine.Color>).Count;
                    writer.Write(colorCount);
                    for (int i = 0; i < colorCount; i++)
                    {
                        writer.Write((value as ObservableList<UnityEngine.Color>)[i]);
                    }
                    break;
                case 16:
                    // In cases 16–19, as in case 21, a null element is written as
                    // Guid.Empty.
                    var ssCount = (value as ObservableList<SceneResource>).Count;
                    writer.Write(ssCount);
                    for (int i = 0; i < ssCount; i++)
                    {
                        writer.Write((value as ObservableList<SceneResource>)[i] != null ? (value as ObservableList<SceneResource>)[i].Guid : Guid.Empty);
                    }
                    break;
                case 17:
                    var stCount = (value as ObservableList<TextureResource>).Count;
                    writer.Write(stCount);
                    for (int i = 0; i < stCount; i++)
                    {
                        writer.Write((value as ObservableList<TextureResource>)[i] != null ? (value as ObservableList<TextureResource>)[i].Guid : Guid.Empty);
                    }
                    break;
                case 18:
                    var smCount = (value as ObservableList<MaterialResource>).Count;
                    writer.Write(smCount);
                    for (int i = 0; i < smCount; i++)
                    {
                        writer.Write((value as ObservableList<MaterialResource>)[i] != null ? (value as ObservableList<MaterialResource>)[i].Guid : Guid.Empty);
                    }
                    break;
                case 19:
                    var ssouCount = (value as ObservableList<FileResource>).Count;
                    writer.Write(ssouCount);
                    for (int i = 0; i < ssouCount; i++)
                    {
                        writer.Write((value as ObservableList<FileResource>)[i] != null ? (value as ObservableList<FileResource>)[i].Guid : Guid.Empty);
                    }
                    break;
                //仿真物体
                case 20:
                    // A null object is written as Guid.Empty; otherwise the guid stored on its
                    // ObjectData is written.
                    if (value == null)
                        writer.Write(Guid.Empty);
                    else
                        writer.Write((value as RuntimeData.ObjectData).Guid);
                    break;
                //仿真物体列表
                case 21:
                    var cdoCount = (value as ObservableList<RuntimeData.ObjectData>).Count;
                    writer.Write(cdoCount);
                    for (int i = 0; i < cdoCount; i++)
                    {
                        if ((value as ObservableList<RuntimeData.ObjectData>)[i] != null)
                            writer.Write((value as ObservableList<RuntimeData.ObjectData>)[i].Guid);
                        else
                            writer.Write(Guid.Empty);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
