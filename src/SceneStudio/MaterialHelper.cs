using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// Standard-shader blend setup: mode 0 Opaque, 1 Cutout, 2 Fade, 3 Transparent.
    /// </summary>
    public static class MaterialHelper
    {
        /// <summary>Applies the blend mode stored in the material's _Mode property.</summary>
        public static void UpdataMaterialBlend(Material material)
        {
            if (material != null && material.HasProperty("_Mode"))
                SetupMaterialWithBlendMode(material, (int)material.GetFloat("_Mode"));
        }

        public static void SetupMaterialWithBlendMode(Material material, int blendMode)
        {
            if (material == null)
                return;
            // Blend factors as in UnityEngine.Rendering.BlendMode: Zero 0, One 1, SrcAlpha 5, OneMinusSrcAlpha 10.
            bool opaque = blendMode <= 1;
            material.SetInt("_SrcBlend", blendMode == 2 ? 5 : 1);
            material.SetInt("_DstBlend", opaque ? 0 : 10);
            material.SetInt("_ZWrite", opaque ? 1 : 0);
            SetKeyword(material, "_ALPHATEST_ON", blendMode == 1);
            SetKeyword(material, "_ALPHABLEND_ON", blendMode == 2);
            SetKeyword(material, "_ALPHAPREMULTIPLY_ON", blendMode == 3);
            material.renderQueue = blendMode == 0 ? -1 : blendMode == 1 ? 2450 : 3000;
        }

        private static void SetKeyword(Material material, string keyword, bool on)
        {
            if (on)
                material.EnableKeyword(keyword);
            else
                material.DisableKeyword(keyword);
        }
    }
}
