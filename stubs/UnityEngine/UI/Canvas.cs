// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer and CanvasScaler: they hold their settings.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Empty here, whereas Unity's Canvas carries render mode, sorting and scale settings.
    /// </summary>
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public float GetAlpha() { return m_Color.a; }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        float m_Match;
        public float matchWidthOrHeight { get { return m_Match; } set { m_Match = Mathf.Clamp01(value); } }
    }
}
