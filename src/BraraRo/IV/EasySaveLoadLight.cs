/*
 * Easy Save handler for Unity Light components. Write stores a fixed sequence of fields, and Read
 * must take them back in exactly the same order, so the two change together. Enum properties
 * travel as ints, and a flag written before the cookie texture says whether the texture follows.
 * Read(reader) builds a host GameObject and fills its new Light through Read(reader, obj), which
 * can also restore values into an existing Light.
 */
using UnityEngine;

namespace BraraRo.IV
{
    public class EasySaveLoadLight : ES2Type
    {
        public EasySaveLoadLight() : base (typeof (UnityEngine.Light))
        {
        }

        /// <summary>
        /// The Light is hosted on a new GameObject, and the Light component is returned.
        /// </summary>
        public override object Read(ES2Reader reader)
        {
            // The caller gets back only the Light; its new host GameObject stays in the scene.
            GameObject instance = new GameObject ();
            Light light = instance.AddComponent<Light> ();
            Read (reader, light);
            return light;
        }

        public override void Read(ES2Reader reader, object obj)
        {
            Light light = (Light)obj;
            bool enabled = reader.Read<bool>(); // This is stored within the GameObject
            light.bounceIntensity = reader.Read<float>();
            light.color = reader.Read<Color>();
            light.colorTemperature = reader.Read<float>();
            bool useCookieBool = reader.Read<bool>();
            // The cookie is read only when the writer stored one, as its flag shows.
            if (useCookieBool) {
                light.cookie = reader.Read<Texture>();
            }
            light.cookieSize = reader.Read<float>();
            light.cullingMask = reader.Read<int>();
            light.intensity = reader.Read<float>();
            light.range = reader.Read<float>();
            // The int is cast straight to the enum, so its value must come from the matching int
            // cast in Write.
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
            // Writes a fixed false to fill the slot that Read takes and discards.
            writer.Write (false); //enabled
            writer.Write (light.bounceIntensity);
            writer.Write (light.color);
            writer.Write (light.colorTemperature);
            // The flag tells Read whether a texture follows, because a missing cookie writes
            // nothing.
            bool useCookieBool = false;
            if (light.cookie != null) {
                useCookieBool = true;
            }
            writer.Write (useCookieBool);
            if (useCookieBool) {
                writer.Write<Texture> (light.cookie);
            }
            writer.Write (light.cookieSize);
            writer.Write (light.cullingMask);
            writer.Write (light.intensity);
            writer.Write (light.range);
            writer.Write ((int)light.renderMode);
            writer.Write (light.shadowBias);
            writer.Write (light.shadowCustomResolution);
            writer.Write (light.shadowNearPlane);
            writer.Write (light.shadowNormalBias);
            writer.Write ((int)light.shadowResolution);
            writer.Write ((int)light.shadows);
            writer.Write (light.shadowStrength);
            writer.Write (light.spotAngle);
            writer.Write ((int)light.type);
        }
    }
}
