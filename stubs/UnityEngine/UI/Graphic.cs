// Stand-in for Unity's UnityEngine.UI graphics: Graphic, MaskableGraphic, Image, Text (state only, nothing is drawn).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public RectTransform rectTransform
        {
            get
            {
                RectTransform rt = transform as RectTransform;
                if (rt == null)
                {
                    // Unity's Graphic requires a RectTransform.
                    gameObject.UseRectTransform();
                    rt = transform as RectTransform;
                }
                return rt;
            }
        }

        public virtual void SetVerticesDirty()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Max(0f, Math.Min(1f, value)); }
        }
    }

    public class Text : MaskableGraphic
    {
        private const int FontSize = 14;

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private int m_FontSize = FontSize;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] private int m_MinSize = 10;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { m_HorizontalOverflow = value; }
        }

        public int resizeTextMinSize
        {
            get { return m_MinSize; }
            set { m_MinSize = value; }
        }

        // No font: every character is taken as half the font size wide, a line as 1.15 font sizes high.
        private static float LineWidth(string line)
        {
            // Uses the fixed size 14 and ignores fontSize, so preferred sizes here never change
            // with it; in Unity they grow with the set fontSize.
            return line.Length * FontSize * 0.5f;
        }

        public virtual float preferredWidth
        {
            get
            {
                float width = 0f;
                foreach (string line in m_Text.Split('\n'))
                    width = Math.Max(width, LineWidth(line));
                return width;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                    return 0f;
                float wrapWidth = 0f;
                if (m_HorizontalOverflow == HorizontalWrapMode.Wrap)
                {
                    RectTransform rt = transform as RectTransform;
                    if (rt != null)
                        wrapWidth = rt.rect.width;
                }
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = LineWidth(line);
                    lines += wrapWidth > 0f && w > wrapWidth ? (int)Math.Ceiling(w / wrapWidth) : 1;
                }
                return lines * FontSize * 1.15f;
            }
        }
    }
}
