/*
 * Saves and restores a Material's shader and a fixed set of named properties through ES2, using a
 * small wrapper type as the registered ES2 type. Write emits the shader name, a category count of
 * 3, then three sections in a fixed order (textures, colors, floats). Each section is an int count
 * followed by name/value entries, and only properties the material actually has are included. Read
 * walks the categories by position, so the section order is part of the format. The parameterless
 * Read creates a new material and hands the wrapper to the two-argument Read.
 */
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace SceneStudio
{
    /// <summary>
    /// Wrapper that carries a Material so ES2 can dispatch on this type rather than on Material.
    /// </summary>
    public class SceneStudioMaterial
    {
        public Material material;

        public SceneStudioMaterial()
        {
        }

        public SceneStudioMaterial(Material _material)
        {
            material = _material;
        }
    }

    public class EasySaveLoadMaterial : ES2Type
    {
        public EasySaveLoadMaterial() : base(typeof(SceneStudioMaterial))
        {
        }

        public override object Read(ES2Reader reader)
        {
            // The starting shader is only temporary, because the two-argument Read replaces it
            // with the shader name stored in the stream.
            Material material = new Material(Shader.Find("Diffuse"));

            SceneStudioMaterial ms = new SceneStudioMaterial(material);
            // The wrapper, not the Material itself, is what the two-argument Read expects.
            Read(reader, ms);
            return ms;
        }

        public override void Read(ES2Reader reader, object obj)
        {
            Material material = ((SceneStudioMaterial)obj).material;
            material.shader = Shader.Find(reader.reader.ReadString());
            // Category count written by Write, which is 3 for the texture, color and float
            // sections.
            int numCategories = reader.reader.ReadByte();
            for (int i = 0; i < numCategories; i++)
            {
                // A category is identified only by its position, so the data must arrive in the
                // order textures, colors, floats. Any index above 2 returns right away and leaves
                // the rest of the stream unread.
                switch (i)
                {
                    case 0: // Texture data.
                        int numTextures = reader.reader.ReadInt32();
                        for (int j = 0; j < numTextures; ++j)
                        {
                            string name = reader.reader.ReadString();
                            // Each texture entry is its name, the texture, its offset and then its
                            // scale, matching the order in Write.
                            material.SetTexture(name, (Texture)reader.Read<Texture2D>());
                            material.SetTextureOffset(name, reader.Read<Vector2>());
                            material.SetTextureScale(name, reader.Read<Vector2>());
                        }
                        break;

                    case 1: // Color data.
                        int numColors = reader.reader.ReadInt32();
                        for (int j = 0; j < numColors; ++j)
                        {
                            string name = reader.reader.ReadString();
                            material.SetColor(name, reader.Read<Color>());
                        }
                        break;

                    case 2: // Float data.
                        int numFloats = reader.reader.ReadInt32();
                        for (int j = 0; j < numFloats; ++j)
                        {
                            string name = reader.reader.ReadString();
                            material.SetFloat(name, reader.Read<float>());
                        }
                        break;

                    default:
                        return;
                }
            }
        }
        public override void Write(object data, ES2Writer writer)
        {
            SceneStudioMaterial ms = (SceneStudioMaterial)data;
            Material material = ms.material;
            // The shader goes first so that Read can restore it before it applies any properties.
            writer.Write(material.shader.name);
            // Number of texture slots to write data for.
            writer.Write((byte)3);

            // Write texture data.
            string[] textures = { "_BumpMap", "_DetailAlbedoMap", "_DetailMask", "_DetailNormalMap",
                                  "_EmissionMap", "_MainTex", "_MetallicGlossMap", "_OcclusionMap",
                                  "_ParallaxMap" };
            // These two lists are kept in parallel, so index i in texNames names the texture at
            // index i in textureList.
            List<string> texNames = new List<string>();
            List<Texture2D> textureList = new List<Texture2D>();
            for (int i = 0; i < textures.Length; ++i)
            {
                if (material.HasProperty(textures[i]))
                {
                    Texture2D tex = material.GetTexture(textures[i]) as Texture2D;
                    if (tex != null) // Cannot write to material file unless texture is a Texture2D
                    {
                        texNames.Add(textures[i]);
                        textureList.Add(tex);
                    }
                }
            }
            // The count is taken after filtering, so it matches the entries that follow. For
            // example, a material whose only Texture2D is _MainTex writes 1 and then a single
            // entry.
            writer.Write(textureList.Count);
            for (int i = 0; i < textureList.Count; ++i)
            {
                writer.Write(texNames[i]);
                writer.Write(textureList[i]);
                writer.Write(material.GetTextureOffset(texNames[i]));
                writer.Write(material.GetTextureScale(texNames[i]));
            }

            // Write color data.
            string[] colors = { "_Color", "_EmissionColor" };
            // Colors are gathered only when the material has the property, so the count can be 0,
            // 1 or 2, and Read still consumes a zero count.
            List<string> colorNames = new List<string>();
            List<Color> colorList = new List<Color>();
            for (int i = 0; i < colors.Length; ++i)
            {
                if (material.HasProperty(colors[i]))
                {
                    colorNames.Add(colors[i]);
                    colorList.Add(material.GetColor(colors[i]));
                }
            }
            // This count tells Read how many name/color pairs to read in category 1.
            writer.Write(colorList.Count);
            for (int i = 0; i < colorList.Count; ++i)
            {
                writer.Write(colorNames[i]);
                writer.Write(colorList[i]);
            }

            // Write float data.
            string[] floats = { "_BumpScale", "_Cutoff", "_DetailNormalMapScale", "_DstBlend",
                                "_GlossMapScale", "_Glossiness", "_GlossyReflections", "_Metallic",
                                "_Mode", "_OcclusionStrength",  "_Parallax", "_SmoothnessTextureChannel",
                                "_SpecularHighlights", "_SrcBlend", "_UVSec", "_ZWrite" };
            // The float properties use the same parallel-list pattern, keeping only the names the
            // material's shader defines.
            List<string> floatNames = new List<string>();
            List<float> floatList = new List<float>();
            for (int i = 0; i < floats.Length; ++i)
            {
                if (material.HasProperty(floats[i]))
                {
                    floatNames.Add(floats[i]);
                    floatList.Add(material.GetFloat(floats[i]));
                }
            }
            // This count is written last, and the float entries end the material record.
            writer.Write(floatList.Count);
            for (int i = 0; i < floatList.Count; ++i)
            {
                writer.Write(floatNames[i]);
                writer.Write(floatList[i]);
            }
        }
    }
}
