/*
 * Provides the field-list reader shared by the animation and object template load strategies.
 * LoadCustomFields reads a count and then one record per field, and appends Common and Enum fields
 * to resource.CustomDataTemplate.Defines. Callers must therefore assign CustomDataTemplate before
 * calling it.
 */
using System;
using UnityEngine;
using BraraRo.IV.RuntimeData;
using BraraRo.IV.Common;
namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 自定义数据模板加载策略抽象类-ES2数据格式(4.0)
    /// </summary>
    /// <typeparam name="T">自定义数据模板类型</typeparam>
    public abstract class LoadStrategy_CustomDataTemplate_ES_4_0<T> : LoadStrategy_ES<T> where T : IResourceNode
    {
        /// <summary>
        /// 构造自定义数据模板加载策略
        /// </summary>
        /// <param name="uri">路径</param>
        public LoadStrategy_CustomDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// 加载自定义数据模板字段
        /// </summary>
        /// <param name="resource">自定义数据模板资源</param>
        /// <param name="reader">ES2Reader索引</param>
        /// <param name="root">资源树根节点</param>
        public virtual void LoadCustomFields(CustomDataTemplateResource resource, ES2Reader reader, ContainerNode root)
        {
            // Each record holds the field kind, type name, description, name and default value,
            // and Enum records then add an option count and name/value pairs. With a count of 2,
            // the loop reads two such records back to back.
            var defineCount = reader.Read<int>();
            for (var i = 0; i < defineCount; i++)
            {
                var customFieldType = reader.Read<CustomFieldType>();
                var defineType = reader.Read<string>();
                var defineDescription = reader.Read<string>();
                var defineName = reader.Read<string>();
                var defineValue = ReadUntypedValue(reader, defineType, root);

                // Field kinds other than Common and Enum are read but not added. Their bytes are
                // still consumed, as long as they carry no extra payload.
                if (customFieldType == CustomFieldType.Common)
                {
                    var newDefine = CustomDataTypeHelper.GetCustomFieldTemplate(defineType);
                    newDefine.Description = defineDescription;
                    newDefine.Define.Name = defineName;
                    newDefine.Define.Value = defineValue;
                    resource.CustomDataTemplate.Defines.Add(newDefine);
                }
                else if (customFieldType == CustomFieldType.Enum)
                {
                    // The enum template is built by reflection as EnumFieldTemplate closed over
                    // the type that CustomDataTypeHelper maps defineType to. Its constructor
                    // receives two empty strings and that helper field's value, and Description,
                    // Name and Value are then set from the record.
                    var newDefine = (ICustomFieldTemplate)Activator.CreateInstance(typeof(EnumFieldTemplate<>).MakeGenericType(CustomDataTypeHelper.GetCustomField(defineType).Type), string.Empty, string.Empty, CustomDataTypeHelper.GetCustomField(defineType).Value);
                    newDefine.Description = defineDescription;
                    newDefine.Define.Name = defineName;
                    newDefine.Define.Value = defineValue;

                    // Options follow the default value in the stream. Each option value is read
                    // with the field's own type name, and each option gets a separate field
                    // instance from GetCustomField.
                    var OptionsCount = reader.Read<int>();
                    var Options = new ICustomField[OptionsCount];

                    for (var j = 0; j < OptionsCount; j++)
                    {
                        var optionName = reader.Read<string>();
                        var optionValue = ReadUntypedValue(reader, defineType, root);

                        var newField = CustomDataTypeHelper.GetCustomField(defineType);
                        newField.Value = optionValue;
                        newField.Name = optionName;
                        Options[j] = newField;
                    }
                    //赋值
                    (newDefine as IEnumCustomFieldTemplate).SetOptions(Options);
                    //添加
                    resource.CustomDataTemplate.Defines.Add(newDefine);
                }
            }
        }
    }
}
