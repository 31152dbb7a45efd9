// Stand-in for the engine's UI module (UnityEngine.UI) and its events: only what the game's
// scripts and the start call. Nothing is drawn; the start prints the Texts and Buttons.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    /// <summary>
    /// A click is onClick.Invoke(), which calls the listeners.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Image : MonoBehaviour
    {
    }

    /// <summary>
    /// Fits the height of its RectTransform to its Text: a full-width character takes the font size
    /// in width and any other half of it, and the text wraps at the rect's width, one font size a line.
    /// </summary>
    public class ContentSizeFitter : MonoBehaviour
    {
        public void SetLayoutVertical()
        {
            Text text = GetComponent<Text>();
            RectTransform rect = (RectTransform)transform;
            float width = text.text.Sum(c => c < 0x80 ? text.fontSize / 2f : text.fontSize);
            int lines = rect.sizeDelta.x > 0 ? System.Math.Max(1, (int)System.Math.Ceiling(width / rect.sizeDelta.x)) : 1;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lines * text.fontSize);
        }
    }
}
