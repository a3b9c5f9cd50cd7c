// Stand-in for Unity's UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage): they hold their data; colour cross-fades run as coroutines.
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;
        UnityAction m_OnDirtyLayout;
        Coroutine m_Fade;
        Material m_Material;
        static Material s_DefaultGraphicMaterial;
        /// <summary>
        /// Setting the colour only stores it here; Unity's Graphic also marks its vertices dirty
        /// when the value changes.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        // Without a material of its own a graphic reports the one default material all graphics share.
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        /// <summary>
        /// The shared default here is a material built with no shader, where Unity returns the
        /// canvas's default UI material.
        /// </summary>
        public virtual Material defaultMaterial { get { return s_DefaultGraphicMaterial ?? (s_DefaultGraphicMaterial = new Material((Shader)null)); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public CanvasRenderer canvasRenderer { get { var c = GetComponent<CanvasRenderer>(); return c != null ? c : gameObject.AddComponent<CanvasRenderer>(); } }
        public void RegisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayout += action; }
        public void UnregisterDirtyLayoutCallback(UnityAction action) { m_OnDirtyLayout -= action; }
        public virtual void SetLayoutDirty() { if (m_OnDirtyLayout != null) m_OnDirtyLayout(); }
        public virtual void SetNativeSize() { }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            var cr = canvasRenderer; Color from = cr.GetColor(), to = from;
            if (useRGB) { to.r = targetColor.r; to.g = targetColor.g; to.b = targetColor.b; }
            if (useAlpha) to.a = targetColor.a;
            if (m_Fade != null) { StopCoroutine(m_Fade); m_Fade = null; }
            if (duration <= 0 || !isActiveAndEnabled) { cr.SetColor(to); return; }
            m_Fade = StartCoroutine(Fade(cr, from, to, duration, ignoreTimeScale));
        }
        IEnumerator Fade(CanvasRenderer cr, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0; t < duration; t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) { cr.SetColor(Color.Lerp(from, to, t / duration)); yield return null; }
            cr.SetColor(to); m_Fade = null;
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        public int fontSize = 14;
        public virtual string text { get { return m_Text; } set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetLayoutDirty(); } }
        // Estimate: lines wrapped at the rect width, glyphs ~0.6 em wide, lines 1.15 em high.
        public float preferredHeight
        {
            get
            {
                var rt = rectTransform; float w = rt != null ? rt.rect.width : 0f; int lines = 0;
                foreach (var l in m_Text.Split('\n')) lines += w > 0 ? Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.6f / w)) : 1;
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        float m_Fill = 1;
        public Sprite sprite;
        public float fillAmount { get { return m_Fill; } set { m_Fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        /// <summary>
        /// This stub sets only sizeDelta, to the whole texture size; Unity's RawImage scales the
        /// size by uvRect and also sets anchorMax to anchorMin.
        /// </summary>
        public override void SetNativeSize() { var rt = rectTransform; if (texture != null && rt != null) rt.sizeDelta = new Vector2(texture.width, texture.height); }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
