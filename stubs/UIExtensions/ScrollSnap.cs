// Stand-in for UI Extensions' ScrollSnap: pages are the children of the ScrollRect's content, one view width apart.
namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        ScrollRect scroll;

        RectTransform Content => (scroll != null ? scroll : (scroll = GetComponent<ScrollRect>()))?.content;
        int Pages => Content != null ? Content.childCount : 0;
        float PageWidth => Mathf.Max(1f, ((RectTransform)transform).rect.width);

        public int CurrentPage() => Pages == 0 ? 0 : Mathf.Clamp(Mathf.RoundToInt(-Content.anchoredPosition.x / PageWidth), 0, Pages - 1);

        public void ChangePage(int page)
        {
            if (Pages == 0) return;
            Content.anchoredPosition = new Vector2(-Mathf.Clamp(page, 0, Pages - 1) * PageWidth, Content.anchoredPosition.y);
        }

        public void NextScreen() => ChangePage(CurrentPage() + 1);
    }
}
