// Stand-in for the Unity engine: UI (selectables: Button, Toggle, ToggleGroup, InputField).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;

        public static ColorBlock defaultColorBlock
        {
            // Only three of Unity's colour block fields are kept here; the disabled colour, colour
            // multiplier and fade duration are missing.
            get { return new ColorBlock { normalColor = new Color(1f, 1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f) }; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        // As the editor does when the component is added, the target defaults to the object's own graphic.
        public Image image
        {
            get { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }
        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allows(this, g => g.interactable); }

        // A touch reaches the control only when it is shown, interactable and not under a group that lets touches through.
        internal bool Usable()
        {
            if (IsActive() && IsInteractable() && CanvasGroup.Allows(this, g => g.blocksRaycasts)) return true;
            Engine.Out.WriteLine("? " + name + " is disabled");
            return false;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }
        internal void Press() { if (Usable()) m_OnClick.Invoke(); }
        internal override string Describe() { return IsInteractable() ? "[Button]" : "[Button] (disabled)"; }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (value != null && m_IsOn && IsActive()) value.NotifyToggleOn(this); }
        }
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }
        internal void Press() { if (Usable()) isOn = !isOn; }
        internal override string Describe() { return m_IsOn ? "[x]" : "[ ]"; }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
        // The members are the shown, enabled toggles that name this group, as the engine registers them on enable.
        IEnumerable<Toggle> Members { get { return FindObjectsOfType<Toggle>().Where(t => t.group == this); } }
        /// <summary>
        /// A toggle that is not a member is not refused here, unlike Unity, which throws an
        /// ArgumentException.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in Members) if (t != toggle) t.isOn = false; }
        internal bool AnyTogglesOn() { return Members.Any(t => t.isOn); }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = "";
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                // Text set from code is not cut to the character limit here, unlike Unity, which
                // cuts it; only Enter applies the limit.
                m_Text = value;
                if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = System.Math.Max(0, value); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }

        // Typing: the keyboard stops at the character limit; leaving the field ends the edit.
        internal void Enter(string typed)
        {
            if (!Usable()) return;
            typed = typed ?? "";
            text = m_CharacterLimit > 0 && typed.Length > m_CharacterLimit ? typed.Substring(0, m_CharacterLimit) : typed;
            m_OnEndEdit.Invoke(m_Text);
        }
        internal override string Describe()
        {
            var hint = m_Placeholder as Text;
            return "InputField " + (m_Text.Length == 0 && hint != null && hint.text.Length > 0 ? "(" + hint.text + ")" : Graphic.Quote(m_Text));
        }
    }
}
