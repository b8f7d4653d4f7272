// Stand-in for the Unity engine: UI (graphics: Text, Image).
using System;
using System.Globalization;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        internal bool Visible { get { return m_Color.a > 0 && CanvasGroup.Allows(this, g => g.alpha > 0); } }
        internal static string Quote(string s) { return "\"" + s.Replace("\n", "\\n") + "\""; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        internal override string Describe() { return Visible && m_Text.Length > 0 ? Quote(m_Text) : null; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Max(0, Math.Min(1, value)); } }
        internal override string Describe()
        {
            if (m_Sprite == null || !Visible) return null;
            return "Image sprite=" + m_Sprite.name + (m_FillAmount < 1 ? " fill=" + m_FillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "");
        }
    }
}
