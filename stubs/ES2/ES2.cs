// Stand-in for Easy Save 2: an untagged, sequential little-endian binary stream with a type registry.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public sealed class ES2Settings
{
    public bool saveNormals = true, saveUV = true, saveUV2 = true, saveTangents = true, saveSubmeshes = true, saveSkinning = true, saveColors = true;

    public ES2Settings() { }
    /// <summary>
    /// The identifier is ignored in this stub, unlike Easy Save 2, which reads the file path and
    /// any tag out of it into the settings.
    /// </summary>
    public ES2Settings(string identifier) { }

    // A count byte, then one byte per mesh flag.
    public byte[] MeshSettingsToByteArray()
    {
        return new byte[] { 7, B(saveNormals), B(saveUV), B(saveUV2), B(saveTangents), B(saveSubmeshes), B(saveSkinning), B(saveColors) };
    }

    public void MeshSettingsFromByteArray(byte[] b)
    {
        saveNormals = b[0] != 0; saveUV = b[1] != 0; saveUV2 = b[2] != 0; saveTangents = b[3] != 0;
        saveSubmeshes = b[4] != 0; saveSkinning = b[5] != 0; saveColors = b[6] != 0;
    }

    static byte B(bool v) { return v ? (byte)1 : (byte)0; }
}

/// A serializer for one type; user types register themselves through ES2TypeManager.Register.
public abstract class ES2Type
{
    public Type type;
    public byte key;

    public ES2Type(Type type) { this.type = type; }

    public abstract void Write(object data, ES2Writer writer);
    public virtual object Read(ES2Reader reader) { throw new NotSupportedException("ES2: no plain Read for " + type); }
    public virtual void Read(ES2Reader reader, object obj) { throw new NotSupportedException("ES2: no self-assigning Read for " + type); }
}

/// The type table: built-in Unity/primitive types plus the project's registered types (a later registration replaces a type's entry).
public static class ES2TypeManager
{
    static readonly Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>();

    static ES2TypeManager()
    {
        foreach (var t in ES2Builtins.All()) types[t.type] = t;
    }

    public static void Register(ES2Type es2Type) { types[es2Type.type] = es2Type; }

    public static ES2Type GetES2Type(Type type)
    {
        ES2Type t;
        if (types.TryGetValue(type, out t)) return t;
        if (type.IsEnum) return new ES2_Enum(type);
        return null;
    }

    internal static ES2Type Require(Type type)
    {
        var t = GetES2Type(type);
        if (t == null) throw new NotSupportedException("ES2: type not supported: " + type);
        return t;
    }
}

public class ES2Writer : IDisposable
{
    public BinaryWriter writer;
    public ES2Settings settings = new ES2Settings();
    readonly string path;
    readonly MemoryStream stream = new MemoryStream();

    ES2Writer(string path) { this.path = path; writer = new BinaryWriter(stream); }

    public static ES2Writer Create(string path) { return new ES2Writer(path); }

    // The declared type picks the serializer; an unknown declared type (e.g. object) falls back to the runtime type.
    public void Write<T>(T param)
    {
        var t = ES2TypeManager.GetES2Type(typeof(T));
        if (t == null)
        {
            if (param == null) throw new ArgumentNullException("param", "ES2: cannot write a null " + typeof(T));
            t = ES2TypeManager.Require(param.GetType());
        }
        t.Write(param, this);
    }

    public void Write<T>(T param, ES2Type type) { type.Write(param, this); }

    public void Write<T>(T[] param)
    {
        writer.Write(param.Length);
        foreach (var p in param) Write(p);
    }

    public void Write<T>(List<T> param) { Write(param.ToArray()); }

    public void WriteRaw(byte[] bytes) { writer.Write(bytes); }

    public void Save() { Save(true); }

    // Overwrites the file with everything written so far.
    public void Save(bool checkForOverwrite)
    {
        writer.Flush();
        var dir = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
        // checkForOverwrite is ignored here and the file is always replaced whole, while Easy Save
        // 2 keeps the entries already stored under other tags in the same file.
        File.WriteAllBytes(path, stream.ToArray());
    }

    public void Dispose() { writer.Dispose(); }
}

public class ES2Reader : IDisposable
{
    public BinaryReader reader;
    public ES2Settings settings;

    ES2Reader(byte[] bytes, ES2Settings settings)
    {
        if (bytes == null) throw new ArgumentNullException("bytes", "ES2: no data to read");
        reader = new BinaryReader(new MemoryStream(bytes));
        this.settings = settings ?? new ES2Settings();
    }

    public static ES2Reader Create(string path) { return new ES2Reader(File.ReadAllBytes(path), new ES2Settings()); }
    public static ES2Reader Create(byte[] bytes, ES2Settings settings) { return new ES2Reader(bytes, settings); }

    public T Read<T>() { return (T)ES2TypeManager.Require(typeof(T)).Read(this); }

    public void Read<T>(T obj) where T : class { ES2TypeManager.Require(typeof(T)).Read(this, obj); }

    public T[] ReadArray<T>() { return ReadArray<T>(ES2TypeManager.Require(typeof(T))); }

    public T[] ReadArray<T>(ES2Type type)
    {
        var a = new T[reader.ReadInt32()];
        for (int i = 0; i < a.Length; i++) a[i] = (T)type.Read(this);
        return a;
    }

    // Fills already-created objects in place, in stream order.
    public void ReadArray<T>(T[] objs) where T : class
    {
        var type = ES2TypeManager.Require(typeof(T));
        int n = reader.ReadInt32();
        for (int i = 0; i < n; i++) type.Read(this, objs[i]);
    }

    public List<T> ReadList<T>() { return new List<T>(ReadArray<T>()); }

    public byte[] ReadMeshSettings() { return reader.ReadBytes(reader.ReadByte()); }

    public void Dispose() { reader.Dispose(); }
}
