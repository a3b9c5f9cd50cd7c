/*
 * Binds a Text component's string and color. The label binding takes a property of any type and
 * shows it with ToString or an optional format string. The color binding takes only Color. Init
 * runs once and finds the Text component before wiring both bindings.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("ObdaZa/UI/TextBinder")]
    public class TextBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo colorBinding = new BindingInfo() { BindingName = "Color" };

        public string FormatString = string.Empty;

        [HideInInspector]
        public BindingInfo labelBinding = new BindingInfo() { BindingName = "Label" };

        protected bool isInit;

        protected Text label;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (isInit)
                return;
            isInit = true;
            // GetComponentInChildren also checks this object, so the fallback below runs only when
            // nothing is found; a missing Text is logged, and both update methods then skip it.
            label = GetComponentInChildren<Text>();

            if (label == null)
                label = GetComponent<Text>();
            // Ensure the text was found
            if (label == null)
                Debug.LogError("Text Not Found", gameObject);

            labelBinding.Action = new Action<object>(UpdateLabel);
            // No FilterTypes are set, so properties of any type can feed the label.
            labelBinding.Filters = BindingFilter.Properties;

            colorBinding.Action = new Action<object>(UpdateColor);
            colorBinding.Filters = BindingFilter.Properties;
            colorBinding.FilterTypes = new Type[] { typeof(Color) };
        }

        private void UpdateLabel(object arg)
        {
            // A null value shows as an empty string when no format string is set.
            string str = arg == null ? string.Empty : arg.ToString();
            if (label)
            {
                if (string.IsNullOrEmpty(FormatString))
                {
                    label.text = str;
                }
                else
                {
                    // The raw value goes to the format, so "Score: {0:N0}" with 1234 gives "Score:
                    // 1,234" under an English culture.
                    label.text = String.Format(FormatString, arg);
                }
            }
        }

        private void UpdateColor(object arg)
        {
            if (label)
                label.color = (Color)arg;
        }
    }
}
