// Stand-in for the Unity engine's events and UI (UnityEngine.Events, UnityEngine.UI); not the real engine. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    /// <summary>Listeners added at run time; an equal delegate removes one.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            listeners.ToList().ForEach(x => x());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            listeners.ToList().ForEach(x => x(arg0));
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class Toggle : Behaviour
    {
        [SerializeField] private bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] private float _value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Clamped to the range and rounded when wholeNumbers; a change is reported to onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                // Math.Clamp throws when minValue is above maxValue, unlike Unity's slider, which
                // clamps with Mathf.Clamp and does not throw.
                float v = Math.Clamp(value, minValue, maxValue);
                if (wholeNumbers)
                {
                    v = (float)Math.Round(v);
                }
                if (v != _value)
                {
                    _value = v;
                    onValueChanged.Invoke(v);
                }
            }
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }
    }

    /// <summary>Places the active children in rows of constraintCount, left to right and then downwards, one pitch (cellSize + spacing) apart.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(1, 1);
        public Vector2 spacing;
        public int constraintCount = 1;

        internal void Layout()
        {
            int i = 0;
            foreach (Transform child in transform.children.Where(x => x.gameObject.activeSelf))
            {
                child.localPosition = new Vector3((i % constraintCount) * (cellSize.x + spacing.x), -(i / constraintCount) * (cellSize.y + spacing.y), 0);
                i++;
            }
        }
    }
}
