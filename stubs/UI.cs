// Stand-in for the engine's UnityEngine.UI widgets (Image, Toggle, Slider, Button) and
// UnityEngine.Events (UnityEvent). Nothing is drawn; the host presses a Button by invoking onClick
// and moves a Slider by setting value.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }

    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// isOn is a plain property in this stub: setting it fires nothing and there is no
        /// onValueChanged, unlike Unity's Toggle, which invokes onValueChanged when isOn changes.
        /// </summary>
        public bool isOn { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Slider : MonoBehaviour
    {
        private float min, max = 1, current;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue
        {
            get { return min; }
            set { min = value; Set(current, true); }
        }

        public float maxValue
        {
            get { return max; }
            set { max = value; Set(current, true); }
        }

        /// <summary>
        /// Clamped to minValue..maxValue; a change fires onValueChanged with the new value.
        /// </summary>
        public float value
        {
            get { return current; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, min, max);
            if (clamped == current)
            {
                return;
            }
            current = clamped;
            if (notify)
            {
                onValueChanged.Invoke(current);
            }
        }
    }
}
