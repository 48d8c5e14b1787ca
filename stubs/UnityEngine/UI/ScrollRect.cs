// Stand-in for Unity's UnityEngine.UI.ScrollRect (state only: no dragging or inertia headless).
namespace UnityEngine.UI
{
    public class ScrollRect : EventSystems.UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;

        [System.NonSerialized] private Vector2 m_Velocity;
        [System.NonSerialized] private float m_VerticalNormalizedPosition = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public float scrollSensitivity
        {
            get { return m_ScrollSensitivity; }
            set { m_ScrollSensitivity = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>
        /// Only stored here; Unity computes it from the content's position and moves the content
        /// when it is set.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = System.Math.Max(0f, System.Math.Min(1f, value)); }
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }
    }
}
