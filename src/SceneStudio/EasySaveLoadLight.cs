/*
 * Serializes a Unity Light's settings to and from an ES2 stream as one flat, ordered run of
 * values, and can also build a new Light on load. Write and the two-argument Read must walk
 * exactly the same fields in exactly the same order, because nothing in the stream marks where one
 * field ends and the next begins. Enums are stored as ints.
 */
using SimpleSQL;
using UnityEngine;
using UnityEngine.UI;

namespace SceneStudio
{
    public class EasySaveLoadLight : ES2Type
    {
        public EasySaveLoadLight() : base(typeof(Light))
        {
        }

        public override object Read(ES2Reader reader)
        {
            // Loading without a target builds a fresh GameObject, adds a Light, fills it and
            // returns the Light.
            GameObject go = new GameObject();
            Light light = go.AddComponent<Light>();
            Read(reader, light);
            return light;
        }
        /// <summary>
        /// Fills an existing Light by reading the values in the order Write emitted them, so
        /// adding, removing or reordering a field on one side requires the same change on the
        /// other.
        /// </summary>
        public override void Read(ES2Reader reader, object obj)
        {
            Light light = (Light)obj;
            // Consumes the leading bool that Write always emits as false, which keeps every later
            // read aligned with its field.
            bool enable = reader.Read<bool>();
            light.bounceIntensity = reader.Read<float>();
            light.color = reader.Read<Color>();
            light.colorTemperature = reader.Read<float>();
            // The cookie is written only when present, so this flag decides whether a Texture
            // value follows before the cookie size.
            bool notNull = reader.Read<bool>();
            if (notNull)
            {
                light.cookie = reader.Read<Texture>();
            }
            light.cookieSize = reader.Read<float>();
            light.cullingMask = reader.Read<int>();
            light.intensity = reader.Read<float>();
            light.range = reader.Read<float>();
            // Enum properties come back as raw ints and are cast to their enum type, mirroring the
            // int casts in Write.
            light.renderMode = (LightRenderMode)reader.Read<int>();
            light.shadowBias = reader.Read<float>();
            light.shadowCustomResolution = reader.Read<int>();
            light.shadowNearPlane = reader.Read<float>();
            light.shadowNormalBias = reader.Read<float>();
            light.shadowResolution = (UnityEngine.Rendering.LightShadowResolution)reader.Read<int>();
            light.shadows = (LightShadows)reader.Read<int>();
            light.shadowStrength = reader.Read<float>();
            light.spotAngle = reader.Read<float>();
            light.type = (LightType)reader.Read<int>();
        }

        public override void Write(object data, ES2Writer writer)
        {
            Light light = (Light)data;
            // Placeholder first value that Read consumes and discards.
            writer.Write<bool>(false);
            writer.Write<float>(light.bounceIntensity);           
            writer.Write<Color>(light.color);
            writer.Write<float>(light.colorTemperature);
            // For example, a light with no cookie writes false and skips straight to cookieSize,
            // which is the case Read handles when notNull is false.
            bool notNull = light.cookie != null ? true : false;
            writer.Write<bool>(notNull);
            if (notNull)
            {
                writer.Write<Texture>(light.cookie);
            }
            writer.Write<float>(light.cookieSize);
            writer.Write<int>(light.cullingMask);
            writer.Write<float>(light.intensity);
            writer.Write<float>(light.range);
            writer.Write<int>((int)light.renderMode);
            writer.Write<float>(light.shadowBias);
            writer.Write<int>(light.shadowCustomResolution);
            writer.Write<float>(light.shadowNearPlane);
            writer.Write<float>(light.shadowNormalBias);
            writer.Write<int>((int)light.shadowResolution);
            writer.Write<int>((int)light.shadows);
            writer.Write<float>(light.shadowStrength);
            writer.Write<float>(light.spotAngle);
            writer.Write<int>((int)light.type);
        }
    }
}
