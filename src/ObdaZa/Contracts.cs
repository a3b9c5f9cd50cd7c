// ObdaZa's small contracts: data handlers, serializers, repositories, object factories, JSON callback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ObdaZa
{
    /// <summary>A resource description that turns loaded bytes into its data.</summary>
    public interface IHandleInfoData
    {
        void handleData(byte[] data);
    }

    public delegate void readJsonFinish(Dictionary<string, string> result);

    public interface ISerializer
    {
        string Serialize<T>(T obj, bool readableOutput = false) where T : class, new();
        T Deserialize<T>(string json) where T : class, new();
    }

    public class SerializerXml : ISerializer
    {
        public static readonly SerializerXml instance = new SerializerXml();

        /// <summary>
        /// readableOutput is not read; the output is the same whatever it is.
        /// </summary>
        public string Serialize<T>(T obj, bool readableOutput = false) where T : class, new()
        {
            using (var sw = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(sw, obj);
                // StringWriter reports UTF-16, so the XML declaration in the result names utf-16
                // as its encoding.
                return sw.ToString();
            }
        }

        public T Deserialize<T>(string xml) where T : class, new()
        {
            using (var sr = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
        }
    }

    public interface IRepository<T> where T : class, new()
    {
        void Insert(T instance);
    }

    public interface IObjectFactory
    {
        object AcquireObject(string className);
        object AcquireObject(Type type);
        object AcquireObject<TInstance>() where TInstance : class, new();
        void ReleaseObject(object obj);
    }

    public static class TypeFinder
    {
        /// <summary>Finds a type by full or simple name in the loaded assemblies.</summary>
        public static Type ResolveType(string className)
        {
            // Type.GetType with a name lacking an assembly qualifier looks only in the calling
            // assembly and the core library, hence the loop over loaded assemblies.
            Type t = Type.GetType(className);
            if (t != null) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = asm.GetType(className);
                if (t != null) return t;
                Type[] types;
                // GetTypes can throw, for instance ReflectionTypeLoadException when a dependency
                // fails to load; such an assembly is skipped for the simple-name search only.
                try { types = asm.GetTypes(); } catch { continue; }
                // Assemblies are searched one at a time, so a simple-name match in an earlier
                // assembly wins over a full-name match in a later one, and same-named types in
                // different namespaces resolve to the first found.
                t = types.FirstOrDefault(x => x.Name == className);
                if (t != null) return t;
            }
            return null;
        }
    }
}

namespace ObdaZa.JsonTool
{
}
