/*
 * Connects a Unity InputField to a view model in both directions. Init runs from Awake. It hooks
 * typing (onValueChanged) to write the text to the bound Text member, and end of edit to send the
 * Submit command. The Text binding's action writes model values back into the field, and the
 * Enable binding toggles interactable. A sound timer starts soundLag seconds after Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(InputField))]
    [AddComponentMenu("ObdaZa/UI/InputFieldBinder")]
    public class InputFieldBinder : BindingBase
    {
        protected bool isInit = false;

        /// <summary>
        /// Set in Init to Time.time plus soundLag, which is 0.5 s after Init by default.
        /// </summary>
        protected float nextSound = 0;

        protected InputField target;

        public AudioClip typeSound;

        [HideInInspector]
        public BindingInfo enabledBinding = new BindingInfo { BindingName = "Enable", Filters = BindingFilter.Properties, FilterTypes = new Type[] {typeof(bool)}};

        [HideInInspector]
        public BindingInfo submitBinding = new BindingInfo { BindingName = "Submit", Filters = BindingFilter.Commands};

        [HideInInspector]
        public BindingInfo textBinding = new BindingInfo { BindingName = "Text" };

        public float soundLag = 0.5f;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (isInit)
            {
                return;
            }

            isInit = true;

            nextSound = Time.time + soundLag;

            target = GetComponent<InputField>();
            target.onEndEdit.AddListener(SubmitText);
            target.onValueChanged.AddListener(UpdateText);

            textBinding.Filters = BindingFilter.Properties;
            textBinding.FilterTypes = new Type[]{typeof(string)};
            // Of the two UpdateText overloads only the object one fits the binding action, so this
            // one handles model-to-field updates.
            textBinding.Action = UpdateText;

            enabledBinding.Action = UpdateState;
        }

        private void SubmitText(string text)
        {
            // Null or empty text, such as ending an edit on a blank field, sends no Submit
            // command.
            if (string.IsNullOrEmpty(text)) return;

            SetValue(submitBinding.MemberName, text);
        }

        private void UpdateState(object arg)
        {
            // The value must be a boxed bool.
            target.interactable = (bool)arg;
        }

        private void UpdateText(string text)
        {
            SetValue(textBinding.MemberName, text);
        }

        private void UpdateText(object arg)
        {
            if (target)
            {
                // A null model value clears the field; any other value shows its ToString text, so
                // 42 shows "42".
                if (arg != null)
                {
                    target.text = arg.ToString();
                }
                else
                {
                    target.text = string.Empty;
                }
            }
        }
    }
}
