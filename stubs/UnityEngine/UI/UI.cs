// Stand-in for UnityEngine.UI and UnityEngine.Events: the controls hold their values; a click is
// Button.onClick.Invoke().
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }

        public void Invoke()
        {
            foreach (var listener in mListeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }

        internal override Component CloneComponent()
        {
            return new Button { interactable = interactable };
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
        /// <summary>
        /// The limit is stored only: longer text is kept whole, while Unity's InputField cuts
        /// assigned text to the limit.
        /// </summary>
        public int characterLimit { get; set; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// The value is not clamped here, unlike Unity's Slider, which keeps it within its minimum
        /// and maximum.
        /// </summary>
        public float value { get; set; }
    }
}
