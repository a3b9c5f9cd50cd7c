/*
 * Writes the field list of a CustomDataTemplate for the project, scene, timeline and object
 * template save strategies. A count comes first, then one record per define. Enum defines get a
 * longer record that carries their options; other defines get a common five-part record. Any
 * reader must consume these values in exactly this order.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    public abstract class SaveStrategy_CustomDataTemplate_ES_4_0<T> : SaveStrategy_ES<T> where T : IResourceNode
    {
        public SaveStrategy_CustomDataTemplate_ES_4_0(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// Save existing user-defined data template
        /// </summary>
        /// <param name="customdatatemplate">User-defined data template</param>
        /// <param name="writer">Write file stream</param>
        public virtual void SaveCustomFields(CustomDataTemplate customdatatemplate, ES2Writer writer)
        {

            // The define count leads so a reader knows how many records follow.
            writer.Write(customdatatemplate.Defines.Count);
            //Cycle stores custom fields
            for (var i = 0; i < customdatatemplate.Defines.Count; i++)
            {

                // Type.Name drops the namespace and type arguments, so EnumFieldTemplate<int>
                // yields "EnumFieldTemplate`1", the same as the open generic, and every closed
                // enum template takes this branch.
                if (customdatatemplate.Defines[i].GetType().Name == typeof(EnumFieldTemplate<>).Name)
                {
                    var template = customdatatemplate.Defines[i] as IEnumCustomFieldTemplate;

                    //如果是枚举类型则保存所有枚举数据
                    writer.Write(CustomFieldType.Enum);
                    writer.Write(template.Define.Type.ToString());
                    writer.Write(template.Description);
                    writer.Write(template.Define.Name);
                    // The enum's own value is written by its declared type name, the same way a
                    // common field's value is.
                    SaveUntypedValue(writer, template.Define.Type.ToString(), template.Define.Value);

                    var fields = (template as IEnumCustomFieldTemplate).GetOptions();
                    // Options are counted in a first pass because the count must precede the
                    // pairs; with three options and one unsupported, 2 is written, followed by two
                    // name/value pairs.
                    var supportedCount = 0;
                    for (var k = 0; k < fields.Length; k++)
                    {
                        if (CustomDataTypeHelper.IsSubTypeSupported(fields[k].Type))
                        {
                            supportedCount++;
                        }
                    }
                    writer.Write(supportedCount);

                    for (var j = 0; j < fields.Length; j++)
                    {
                        // An unsupported option type is skipped whole and left out of the count,
                        // so the reader stays in step with the stream.
                        if (CustomDataTypeHelper.IsSubTypeSupported(fields[j].Type))
                        {
                            writer.Write(fields[j].Name);
                            SaveUntypedValue(writer, fields[j].Type.ToString(), fields[j].Value);
                        }
                        else
                        {
                            Debug.LogWarning("Unsupported type in custom field options");
                        }
                    }
                }
                else
                {
                    // Common record: marker, type name, description, field name, then the value
                    // written according to its type name.
                    writer.Write(CustomFieldType.Common);
                    writer.Write(customdatatemplate.Defines[i].Define.Type.ToString());
                    writer.Write(customdatatemplate.Defines[i].Description);
                    writer.Write(customdatatemplate.Defines[i].Define.Name);
                    SaveUntypedValue(writer, customdatatemplate.Defines[i].Define.Type.ToString(), customdatatemplate.Defines[i].Define.Value);
                }
            }
        }
    }
}
