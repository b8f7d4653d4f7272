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

        // The graphic's quad (bottom-left, top-left, top-right, bottom-right) as its vertex effects leave it;
        // on the screen an effect shows as the colours of the bottom and top edges.
        internal string Effects()
        {
            BaseVertexEffect[] effects = GetComponents<BaseVertexEffect>();
            if (effects.Length == 0) return "";
            Rect r = rectTransform.rect;
            Color32 c = color;
            var quad = new System.Collections.Generic.List<UIVertex>();
            // Each graphic, text included, hands its effects one quad here; Unity hands a text's
            // effects a quad for each character.
            foreach (Vector2 p in new[] { new Vector2(r.x, r.y), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y + r.height), new Vector2(r.x + r.width, r.y) })
                quad.Add(new UIVertex { position = p, color = c });
            foreach (BaseVertexEffect e in effects) e.ModifyVertices(quad);
            Func<Color32, string> hex = k => string.Format("#{0:X2}{1:X2}{2:X2}", k.r, k.g, k.b);
            return " colours bottom " + hex(quad[0].color) + " top " + hex(quad[1].color);
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        internal override string Describe() { return Visible && m_Text.Length > 0 ? Quote(m_Text) + Effects() : null; }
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
