// Stand-in for Unity's UI (UnityEngine.UI): not Unity, only the members the scripts and the player
// call. Nothing is drawn; the player's show prints what these hold.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public Sprite sprite;
        public Sprite overrideSprite;

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get { return fill; }
            set { fill = Math.Clamp(value, 0, 1); }
        }

        /// <summary>
        /// This does nothing, unlike Unity, which resizes the image to its sprite's size.
        /// </summary>
        public void SetNativeSize()
        {
        }
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override Component CopyTo(GameObject copy)
        {
            Button button = (Button)base.CopyTo(copy);
            button.onClick = new ButtonClickedEvent();
            button.onClick.listeners.AddRange(onClick.listeners);
            return button;
        }

        public class ButtonClickedEvent
        {
            internal readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (Action call in listeners.ToArray())
                {
                    call();
                }
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public bool vertical;
    }
}
