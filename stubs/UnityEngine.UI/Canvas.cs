// Stand-in for the Unity engine: UI (canvas group).
using System;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Math.Max(0, Math.Min(1, value)); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        // True when every enabled group on the object and its parents passes the test.
        internal static bool Allows(Component c, Func<CanvasGroup, bool> test)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !test(g)) return false;
            return true;
        }
    }
}
