// Stand-in for UnityEngine.UI.ScrollRect: normalized positions move the content's anchoredPosition over the viewport,
// drags and scroll wheels move it, inertia runs over simulated time, content is kept inside the view, onValueChanged fires.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        bool m_Horizontal = true, m_Vertical = true;
        bool m_Dragging;
        Vector2 m_Velocity;
        // Kept for when the content does not overhang the view, where the geometry gives no position.
        Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        // Where the content lies along an axis, measured from the view's lower edge, the way Unity places a content
        // rect inside its viewport: the pivot sits at the anchor point plus anchoredPosition.
        bool Bounds(int axis, out float viewSize, out float contentMin, out float contentSize)
        {
            var view = viewRect.rect;
            viewSize = axis == 0 ? view.width : view.height;
            contentMin = contentSize = 0f;
            if (m_Content == null) return false;
            var rect = m_Content.rect;
            contentSize = axis == 0 ? rect.width : rect.height;
            float pivot = m_Content.pivot[axis];
            float anchor = Mathf.Lerp(m_Content.anchorMin[axis], m_Content.anchorMax[axis], pivot);
            contentMin = anchor * viewSize + m_Content.anchoredPosition[axis] - pivot * contentSize;
            return true;
        }

        float GetNormalizedPosition(int axis)
        {
            if (!Bounds(axis, out var viewSize, out var contentMin, out var contentSize) || contentSize <= viewSize + 0.001f)
                return m_NormalizedPosition[axis];
            return -contentMin / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            var before = normalizedPosition;
            var n = m_NormalizedPosition;
            n[axis] = value;
            m_NormalizedPosition = n;
            if (Bounds(axis, out var viewSize, out var contentMin, out var contentSize) && contentSize > viewSize + 0.001f)
            {
                var p = m_Content.anchoredPosition;
                p[axis] += -value * (contentSize - viewSize) - contentMin;
                m_Content.anchoredPosition = p;
            }
            if (normalizedPosition != before) m_OnValueChanged.Invoke(normalizedPosition);
        }

        // How far the content must move so it covers the view (or, when smaller, sits at its pivot's side of it).
        Vector2 ClampOffset()
        {
            var offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted) return offset;
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !m_Horizontal : !m_Vertical) continue;
                if (!Bounds(axis, out var viewSize, out var contentMin, out var contentSize)) continue;
                float target = contentSize <= viewSize ? (viewSize - contentSize) * m_Content.pivot[axis] : Mathf.Clamp(contentMin, viewSize - contentSize, 0f);
                offset[axis] = target - contentMin;
            }
            return offset;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (m_Content == null) return;
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position == m_Content.anchoredPosition) return;
            m_Content.anchoredPosition = position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        void Scroll(Vector2 delta)
        {
            if (m_Content == null || delta == Vector2.zero) return;
            SetContentAnchoredPosition(m_Content.anchoredPosition + delta);
            if (movementType == MovementType.Clamped) Clamp();
        }
        void Clamp()
        {
            var offset = ClampOffset();
            if (offset.x != 0f) m_Velocity.x = 0f;
            if (offset.y != 0f) m_Velocity.y = 0f;
            if (offset != Vector2.zero) SetContentAnchoredPosition(m_Content.anchoredPosition + offset);
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Dragging = true;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            var delta = eventData.delta;
            if (!m_Horizontal) delta.x = 0f;
            if (!m_Vertical) delta.y = 0f;
            // In this stub the content follows the pointer one-to-one. Unity, in Elastic mode,
            // damps a drag that goes past the edges.
            Scroll(delta);
            float dt = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : Runtime.FrameTime;
            // Here the velocity is the last drag step divided by the frame time. Unity blends it
            // from the content's movement in LateUpdate.
            m_Velocity = delta / dt;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive()) return;
            var delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
            if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
            if (!m_Horizontal) delta.x = 0f;
            if (!m_Vertical) delta.y = 0f;
            Scroll(delta * scrollSensitivity);
        }

        // After a drag the content glides on and slows down (Unity's inertia), then is pulled back inside the view
        // unless movement is unrestricted (at once: the elastic spring is not simulated).
        protected virtual void LateUpdate()
        {
            if (m_Dragging || m_Content == null) return;
            if (!inertia) m_Velocity = Vector2.zero;
            if (m_Velocity != Vector2.zero)
            {
                float dt = Time.unscaledDeltaTime;
                m_Velocity *= Mathf.Pow(decelerationRate, dt);
                if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                Scroll(m_Velocity * dt);
            }
            Clamp();
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
