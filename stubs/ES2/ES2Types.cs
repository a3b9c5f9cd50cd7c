// Stand-in for Easy Save 2's built-in serializers: primitives, enums, Unity value types, Transform, colliders, textures, meshes, materials.
using System;
using System.Collections.Generic;
using UnityEngine;

/// A serializer built from delegates (plain read, optional self-assigning read).
public class ES2_Func<T> : ES2Type
{
    readonly Action<T, ES2Writer> write;
    readonly Func<ES2Reader, T> read;
    readonly Action<ES2Reader, T> readInto;

    public ES2_Func(Action<T, ES2Writer> write, Func<ES2Reader, T> read, Action<ES2Reader, T> readInto = null) : base(typeof(T))
    {
        this.write = write; this.read = read; this.readInto = readInto;
    }

    public override void Write(object data, ES2Writer writer) { write((T)data, writer); }
    public override object Read(ES2Reader reader) { return read(reader); }
    public override void Read(ES2Reader reader, object obj)
    {
        if (readInto == null) base.Read(reader, obj);
        readInto(reader, (T)obj);
    }
}

/// Any enum, as its int32 value.
public class ES2_Enum : ES2Type
{
    public ES2_Enum(Type type) : base(type) { }
    public override void Write(object data, ES2Writer writer) { writer.writer.Write(Convert.ToInt32(data)); }
    public override object Read(ES2Reader reader) { return Enum.ToObject(type, reader.reader.ReadInt32()); }
}

public class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int)) { }
    public override void Write(object data, ES2Writer writer) { writer.writer.Write((int)data); }
    public override object Read(ES2Reader reader) { return reader.reader.ReadInt32(); }
}

public class ES2_Vector2 : ES2Type
{
    public ES2_Vector2() : base(typeof(Vector2)) { }
    public override void Write(object data, ES2Writer writer) { var v = (Vector2)data; writer.writer.Write(v.x); writer.writer.Write(v.y); }
    public override object Read(ES2Reader reader) { var r = reader.reader; return new Vector2(r.ReadSingle(), r.ReadSingle()); }
}

public class ES2_Vector3 : ES2Type
{
    public ES2_Vector3() : base(typeof(Vector3)) { }
    public override void Write(object data, ES2Writer writer) { var v = (Vector3)data; var w = writer.writer; w.Write(v.x); w.Write(v.y); w.Write(v.z); }
    public override object Read(ES2Reader reader) { var r = reader.reader; return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
}

public class ES2_Vector4 : ES2Type
{
    public ES2_Vector4() : base(typeof(Vector4)) { }
    public override void Write(object data, ES2Writer writer) { var v = (Vector4)data; var w = writer.writer; w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); }
    public override object Read(ES2Reader reader) { var r = reader.reader; return new Vector4(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }
}

public class ES2_Color32 : ES2Type
{
    public ES2_Color32() : base(typeof(Color32)) { }
    public override void Write(object data, ES2Writer writer) { var c = (Color32)data; var w = writer.writer; w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); }
    public override object Read(ES2Reader reader) { var r = reader.reader; return new Color32(r.ReadByte(), r.ReadByte(), r.ReadByte(), r.ReadByte()); }
}

/// Mesh: settings bytes, vertices, triangles, then the sections the settings select.
public class ES2_Mesh : ES2Type
{
    public ES2_Mesh() : base(typeof(Mesh)) { key = 15; }

    public override void Write(object data, ES2Writer writer)
    {
        var mesh = (Mesh)data; var s = writer.settings;
        writer.writer.Write(s.MeshSettingsToByteArray());
        writer.Write(mesh.vertices); writer.Write(mesh.triangles);
        if (s.saveSubmeshes) { writer.Write(mesh.subMeshCount); for (int i = 0; i < mesh.subMeshCount; i++) writer.Write(mesh.GetTriangles(i)); }
        if (s.saveSkinning) { writer.Write(mesh.bindposes); writer.Write(mesh.boneWeights); }
        if (s.saveNormals) writer.Write(mesh.normals);
        if (s.saveUV) writer.Write(mesh.uv);
        if (s.saveUV2) writer.Write(mesh.uv2);
        if (s.saveTangents) writer.Write(mesh.tangents);
        if (s.saveColors) writer.Write(mesh.colors32);
    }

    public override object Read(ES2Reader reader) { var m = new Mesh(); Read(reader, m); return m; }

    public override void Read(ES2Reader reader, object obj)
    {
        var mesh = (Mesh)obj; var s = reader.settings;
        s.MeshSettingsFromByteArray(reader.ReadMeshSettings());
        mesh.vertices = reader.ReadArray<Vector3>(); mesh.triangles = reader.ReadArray<int>();
        if (s.saveSubmeshes) { mesh.subMeshCount = reader.Read<int>(); for (int i = 0; i < mesh.subMeshCount; i++) mesh.SetTriangles(reader.ReadArray<int>(), i); }
        if (s.saveSkinning) { mesh.bindposes = reader.ReadArray<Matrix4x4>(); mesh.boneWeights = reader.ReadArray<BoneWeight>(); }
        if (s.saveNormals) mesh.normals = reader.ReadArray<Vector3>(); else mesh.RecalculateNormals();
        if (s.saveUV) mesh.uv = reader.ReadArray<Vector2>();
        if (s.saveUV2) mesh.uv2 = reader.ReadArray<Vector2>();
        if (s.saveTangents) mesh.tangents = reader.ReadArray<Vector4>();
        if (s.saveColors) mesh.colors32 = reader.ReadArray<Color32>();
    }
}

static class ES2Builtins
{
    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    // Texture2D as its PNG bytes (int length + bytes).
    static void WriteTex(Texture2D t, ES2Writer w) { var b = t.EncodeToPNG(); w.writer.Write(b.Length); w.writer.Write(b); }
    static Texture2D ReadTex(ES2Reader r) { var t = new Texture2D(2, 2); t.LoadImage(r.reader.ReadBytes(r.reader.ReadInt32())); return t; }

    static void ReadTransform(ES2Reader r, Transform t)
    {
        t.localPosition = r.Read<Vector3>(); t.localRotation = r.Read<Quaternion>(); t.localScale = r.Read<Vector3>(); t.tag = r.Read<string>();
    }

    static void ReadSphere(ES2Reader r, SphereCollider c) { c.center = r.Read<Vector3>(); c.radius = r.Read<float>(); c.isTrigger = r.Read<bool>(); }
    static void ReadBox(ES2Reader r, BoxCollider c) { c.center = r.Read<Vector3>(); c.size = r.Read<Vector3>(); c.isTrigger = r.Read<bool>(); }
    static void ReadCapsule(ES2Reader r, CapsuleCollider c) { c.center = r.Read<Vector3>(); c.radius = r.Read<float>(); c.height = r.Read<float>(); c.direction = r.Read<int>(); c.isTrigger = r.Read<bool>(); }

    internal static IEnumerable<ES2Type> All()
    {
        yield return new ES2_Func<bool>((v, w) => w.writer.Write(v), r => r.reader.ReadBoolean());
        yield return new ES2_Func<byte>((v, w) => w.writer.Write(v), r => r.reader.ReadByte());
        yield return new ES2_int();
        yield return new ES2_Func<float>((v, w) => w.writer.Write(v), r => r.reader.ReadSingle());
        yield return new ES2_Func<string>((v, w) => w.writer.Write(v ?? ""), r => r.reader.ReadString());
        yield return new ES2_Vector2();
        yield return new ES2_Vector3();
        yield return new ES2_Vector4();
        yield return new ES2_Color32();
        yield return new ES2_Func<Quaternion>((v, w) => { w.writer.Write(v.x); w.writer.Write(v.y); w.writer.Write(v.z); w.writer.Write(v.w); },
            r => new Quaternion(r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle()));
        yield return new ES2_Func<Color>((v, w) => { w.writer.Write(v.r); w.writer.Write(v.g); w.writer.Write(v.b); w.writer.Write(v.a); },
            r => new Color(r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle()));
        yield return new ES2_Func<Matrix4x4>((v, w) => { for (int i = 0; i < 16; i++) w.writer.Write(v[i]); },
            r => { var m = new Matrix4x4(); for (int i = 0; i < 16; i++) m[i] = r.reader.ReadSingle(); return m; });
        yield return new ES2_Func<BoneWeight>((v, w) =>
            {
                w.writer.Write(v.boneIndex0); w.writer.Write(v.boneIndex1); w.writer.Write(v.boneIndex2); w.writer.Write(v.boneIndex3);
                w.writer.Write(v.weight0); w.writer.Write(v.weight1); w.writer.Write(v.weight2); w.writer.Write(v.weight3);
            },
            r => new BoneWeight
            {
                boneIndex0 = r.reader.ReadInt32(), boneIndex1 = r.reader.ReadInt32(), boneIndex2 = r.reader.ReadInt32(), boneIndex3 = r.reader.ReadInt32(),
                weight0 = r.reader.ReadSingle(), weight1 = r.reader.ReadSingle(), weight2 = r.reader.ReadSingle(), weight3 = r.reader.ReadSingle()
            });
        yield return new ES2_Func<Transform>((t, w) => { w.Write(t.localPosition); w.Write(t.localRotation); w.Write(t.localScale); w.Write(t.tag); },
            r => { var t = new GameObject().transform; ReadTransform(r, t); return t; }, ReadTransform);
        yield return new ES2_Func<SphereCollider>((c, w) => { w.Write(c.center); w.Write(c.radius); w.Write(c.isTrigger); },
            r => { var c = Add<SphereCollider>(new GameObject()); ReadSphere(r, c); return c; }, ReadSphere);
        yield return new ES2_Func<BoxCollider>((c, w) => { w.Write(c.center); w.Write(c.size); w.Write(c.isTrigger); },
            r => { var c = Add<BoxCollider>(new GameObject()); ReadBox(r, c); return c; }, ReadBox);
        yield return new ES2_Func<CapsuleCollider>((c, w) => { w.Write(c.center); w.Write(c.radius); w.Write(c.height); w.Write(c.direction); w.Write(c.isTrigger); },
            r => { var c = Add<CapsuleCollider>(new GameObject()); ReadCapsule(r, c); return c; }, ReadCapsule);
        yield return new ES2_Func<Texture2D>(WriteTex, ReadTex);
        // A Texture is stored the same way as a Texture2D, so Write<Texture> and Read<Texture> stay in step.
        yield return new ES2_Func<Texture>((t, w) => WriteTex((Texture2D)t, w), r => ReadTex(r));
        yield return new ES2_Mesh();
        // Only the material's name and shader name are stored here, so its colour, textures and
        // other property values are lost on reading, unlike Easy Save 2, whose material type saves
        // such property values as well.
        yield return new ES2_Func<Material>((m, w) => { w.Write(m.name); w.Write(m.shader != null ? m.shader.name : ""); },
            r => { var name = r.Read<string>(); return new Material(Shader.Find(r.Read<string>())) { name = name }; });
    }
}
