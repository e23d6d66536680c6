// Stand-in for the Unity UI components (UnityEngine.UI) that the game's scripts use: plain state,
// nothing is drawn and clicks come from host/'s typed lines.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
    }

    public class Image : Component
    {
        float fill = 1;
        public bool raycastTarget = true;
        public Sprite sprite;

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0f, 1f);
        }
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Slider : Component
    {
        float current;

        public event Action<float> onValueChanged;

        /// <summary>Raises onValueChanged when the value changes.</summary>
        public float value
        {
            get => current;
            set
            {
                if (current != value)
                {
                    current = value;
                    onValueChanged?.Invoke(value);
                }
            }
        }
    }
}
