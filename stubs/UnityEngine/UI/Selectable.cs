// Stand-in for Unity's UnityEngine.UI.Selectable with ColorBlock and Navigation.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }

        internal static ColorBlock Default()
        {
            ColorBlock block = new ColorBlock();
            block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
            block.m_HighlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
            block.m_PressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f);
            return block;
        }
    }

    // Explicit neighbours; where one is not set, Find... looks for the nearest selectable in that direction.
    [Serializable]
    public struct Navigation
    {
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnRight;

        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.Default();
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public Navigation navigation
        {
            get { return m_Navigation; }
            set { m_Navigation = value; }
        }

        public ColorBlock colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                EventSystem es = EventSystem.current;
                if (!value && es != null && ReferenceEquals(es.currentSelectedGameObject, gameObject))
                    es.SetSelectedGameObject(null);
            }
        }

        public Graphic targetGraphic
        {
            get
            {
                // A selectable made by Unity's UI menu has an Image as its target graphic.
                if (m_TargetGraphic == null)
                {
                    m_TargetGraphic = GetComponent<Graphic>();
                    if (m_TargetGraphic == null)
                        m_TargetGraphic = gameObject.AddComponent<Image>();
                }
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_TargetGraphic == null)
                m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_Selectables.Contains(this))
                s_Selectables.Add(this);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            base.OnDisable();
        }

        // Interactable and not inside a CanvasGroup that blocks interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            Transform t = transform;
            while (t != null)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        break;
                }
                t = t.parent;
            }
            return true;
        }

        private Selectable FindSelectable(float dirX, float dirY)
        {
            Vector3 pos = transform.position;
            Selectable best = null;
            float bestScore = float.NegativeInfinity;
            s_Selectables.RemoveAll(s => s == null);
            foreach (Selectable sel in s_Selectables)
            {
                if (ReferenceEquals(sel, this) || !sel.IsInteractable() || !sel.IsActive())
                    continue;
                Vector3 p = sel.transform.position;
                float dx = p.x - pos.x, dy = p.y - pos.y;
                float dot = dx * dirX + dy * dirY;
                if (dot <= 0f)
                    continue;
                float score = dot / (dx * dx + dy * dy);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = sel;
                }
            }
            return best;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.selectOnUp != null)
                return m_Navigation.selectOnUp;
            return FindSelectable(0f, 1f);
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.selectOnDown != null)
                return m_Navigation.selectOnDown;
            return FindSelectable(0f, -1f);
        }

        public virtual void Select()
        {
            EventSystem es = EventSystem.current;
            if (es == null || es.alreadySelecting)
                return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
