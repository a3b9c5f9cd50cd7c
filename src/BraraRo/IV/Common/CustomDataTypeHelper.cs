/*
 * Keeps a lazily built table that maps integer ids 1 to 21 to type descriptions: plain values,
 * Unity vector and colour types, resource types, object data, and observable lists of some of
 * these. Every lookup goes through TypeDic, which fills the table on first access. Lookups by id
 * use the dictionary key. Lookups by name scan the values and compare against each entry's
 * Type.ToString() string. Each successful lookup returns a newly created field or template, and a
 * failed lookup logs a warning and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRo.IV.RuntimeData;
using UnityEngine;

namespace BraraRo.IV.Common
{
    public class CustomDataTypeHelper
    {
        /// <summary>
        /// Public, and set true only at the end of Init; if outside code resets it to false, the
        /// next TypeDic access rebuilds the table.
        /// </summary>
        public static bool init = false;
        private static Dictionary<int, IDataTypeDescription> typeDic = new Dictionary<int, IDataTypeDescription>();

        public static Dictionary<int, IDataTypeDescription> TypeDic
        {
            get
            {
                if (!init)
                {
                    Init();
                }
                return typeDic;
            }
        }

        private static void Init()
        {
            // Clearing first lets Init run again without Add throwing on keys that are already
            // present.
            typeDic.Clear();
            // The key is the id that the int overloads look up, and the name is the full type
            // name, for example "System.String".
            typeDic.Add(1, new DataType<string>(typeof(string).ToString()));
            typeDic.Add(2, new DataType<float>(typeof(float).ToString()));
            typeDic.Add(3, new DataType<bool>(typeof(bool).ToString()));
            typeDic.Add(4, new DataType<Vector2>(typeof(Vector2).ToString()));
            typeDic.Add(5, new DataType<Vector3>(typeof(Vector3).ToString()));
            typeDic.Add(6, new DataType<Vector4>(typeof(Vector4).ToString()));
            typeDic.Add(7, new DataType<Quaternion>(typeof(Quaternion).ToString()));
            typeDic.Add(8, new DataType<Color>(typeof(Color).ToString()));
            typeDic.Add(9, new DataType<ResourceTree.SceneResource>(typeof(ResourceTree.SceneResource).ToString()));
            typeDic.Add(10, new DataType<ResourceTree.TextureResource>(typeof(ResourceTree.TextureResource).ToString()));
            typeDic.Add(11, new DataType<ResourceTree.MaterialResource>(typeof(ResourceTree.MaterialResource).ToString()));
            typeDic.Add(12, new DataType<ResourceTree.FileResource>(typeof(ResourceTree.FileResource).ToString()));
            // The true flag marks list types, which IsSubTypeSupported leaves out.
            typeDic.Add(13, new DataType<ObservableList<string>>(typeof(ObservableList<string>).ToString(), true));
            typeDic.Add(14, new DataType<ObservableList<float>>(typeof(ObservableList<float>).ToString(), true));
            typeDic.Add(15, new DataType<ObservableList<Color>>(typeof(ObservableList<Color>).ToString(), true));
            typeDic.Add(16, new DataType<ObservableList<ResourceTree.SceneResource>>(typeof(ObservableList<ResourceTree.SceneResource>).ToString(), true));
            typeDic.Add(17, new DataType<ObservableList<ResourceTree.TextureResource>>(typeof(ObservableList<ResourceTree.TextureResource>).ToString(), true));
            typeDic.Add(18, new DataType<ObservableList<ResourceTree.MaterialResource>>(typeof(ObservableList<ResourceTree.MaterialResource>).ToString(), true));
            typeDic.Add(19, new DataType<ObservableList<ResourceTree.FileResource>>(typeof(ObservableList<ResourceTree.FileResource>).ToString(), true));
            typeDic.Add(20, new DataType<RuntimeData.ObjectData>(typeof(RuntimeData.ObjectData).ToString()));
            typeDic.Add(21, new DataType<ObservableList<RuntimeData.ObjectData>>(typeof(ObservableList<RuntimeData.ObjectData>).ToString(), true));
            init = true;
        }

        public static bool IsTypeSupported(Type type)
        {
            // Compares full type names, so typeof(float) gives "System.Single" and matches id 2,
            // while typeof(double) matches nothing and returns false.
            IDataTypeDescription dataType = TypeDic.Values.FirstOrDefault(x => x.name == type.ToString());
            return dataType != null;
        }

        public static bool IsSubTypeSupported(Type type)
        {
            // ObservableList<string> is supported here only by IsTypeSupported, because its entry
            // has isList set and is skipped.
            IDataTypeDescription dataType = TypeDic.Values.FirstOrDefault(x => x.name == type.ToString() && !x.isList);
            return dataType != null;
        }

        public static ICustomField GetCustomField(string name)
        {
            // Takes the first value whose name matches, in the dictionary's enumeration order.
            IDataTypeDescription dataType = TypeDic.Values.FirstOrDefault(x => x.name == name);
            if (dataType != null)
            {
                return dataType.GetCustomField();
            }
            Debug.LogWarning("Not exist type name");
            return null;
        }

        public static ICustomField GetCustomField(int id)
        {
            IDataTypeDescription dataType;
            if (TypeDic.TryGetValue(id, out dataType))
            {
                return dataType.GetCustomField();
            }
            Debug.LogWarning("Not exist type name");
            return null;
        }

        public static ICustomFieldTemplate GetCustomFieldTemplate(string name)
        {
            IDataTypeDescription dataType = TypeDic.Values.FirstOrDefault(x => x.name == name);
            if (dataType != null)
            {
                return dataType.GetCustomFieldTemplate();
            }
            Debug.LogWarning("Not exist type name");
            return null;
        }

        public static ICustomFieldTemplate GetCustomFieldTemplate(int id)
        {
            IDataTypeDescription dataType;
            if (TypeDic.TryGetValue(id, out dataType))
            {
                return dataType.GetCustomFieldTemplate();
            }
            Debug.LogWarning("Not exist type name");
            return null;
        }
    }

    /// <summary>
    /// Ties a name and a list flag to T and builds a new field or template for T on every request.
    /// </summary>
    public class DataType<T> : IDataTypeDescription
    {
        public DataType(string name, bool isList = false)
        {
            this.name = name;
            this.isList = isList;
        }

        public bool isList { get; }
        public string name { get; private set; }
        public Type Type => typeof(T);

        public ICustomField GetCustomField()
        {
            return CreateCustomField();
        }

        /// <summary>
        /// Virtual, so a subclass can return a different field while GetCustomField stays the
        /// public entry point.
        /// </summary>
        protected virtual ICustomField CreateCustomField()
        {
            return new CustomField<T>();
        }

        public ICustomFieldTemplate GetCustomFieldTemplate()
        {
            return CreateCustomFieldTemplate();
        }

        protected virtual ICustomFieldTemplate CreateCustomFieldTemplate()
        {
            // The template starts with two empty strings and default(T), for example 0 for float,
            // false for bool and null for string.
            return new CustomFieldTemplate<T>(string.Empty, string.Empty, default(T));
        }
    }
}
