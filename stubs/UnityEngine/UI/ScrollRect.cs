// Stand-in for Unity's ScrollRect: content offset inside the viewport, vertical normalized position, drag with inertia.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float decelerationRate = 0.135f;
        public Vector2 velocity { get; set; }
        RectTransform ViewRect { get { return viewport != null ? viewport : transform as RectTransform; } }
        public void StopMovement() { velocity = Vector2.zero; }

        // 1 = content top at the viewport top, 0 = content bottom at the viewport bottom.
        public float verticalNormalizedPosition
        {
            get
            {
                if (content == null || ViewRect == null) return 0;
                Rect c = content.rect, v = ViewRect.rect;
                float cMin = c.yMin + content.localPosition.y;
                if (c.height <= v.height) return v.yMin > cMin ? 1 : 0;
                return (v.yMin - cMin) / (c.height - v.height);
            }
            set
            {
                if (content == null || ViewRect == null) return;
                Rect c = content.rect, v = ViewRect.rect; var p = content.localPosition;
                p.y = v.yMin - value * Math.Max(0f, c.height - v.height) - c.yMin;
                content.localPosition = p;
            }
        }

        /// <summary>
        /// Any pointer button starts a drag here; Unity's ScrollRect ignores every button but the
        /// left one.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnDrag(PointerEventData eventData) { Move(eventData.delta); velocity = eventData.delta / Math.Max(Time.unscaledDeltaTime, 1e-3f); }
        public virtual void OnEndDrag(PointerEventData eventData) { if (!inertia) velocity = Vector2.zero; }
        void Move(Vector2 d)
        {
            if (content == null) return;
            var p = content.localPosition;
            if (horizontal) p.x += d.x;
            if (vertical) p.y += d.y;
            content.localPosition = p;
            // Elastic behaves like Clamped here: the content is clamped at once, where Unity lets
            // it overshoot and then springs it back.
            if (movementType != MovementType.Unrestricted && vertical) verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition);
        }
        protected virtual void LateUpdate()
        {
            var v = velocity;
            if (v == Vector2.zero || content == null) return;
            float dt = Time.unscaledDeltaTime;
            Move(v * dt);
            v *= Mathf.Pow(decelerationRate, dt);
            velocity = v.sqrMagnitude < 1f ? Vector2.zero : v;
        }
    }
}
