/*
 * Binds a Slider in both directions. Four BindingInfo entries push float max, min and value, plus
 * a bool enable flag, into the slider. Unless readOnly is set, user changes are written back
 * through SetValue to the member named by ValueBinding. When a Text label is assigned, it mirrors
 * the value with optional rounding and a format string. Init runs once and does all of this
 * wiring, which is why Awake calls it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(Slider))]
    [AddComponentMenu("ObdaZa/UI/SliderBinder")]
    public class SliderBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo MaxValueBinding = new BindingInfo() { BindingName = "MaxValue" };

        [HideInInspector]
        public BindingInfo MinValueBinding = new BindingInfo() { BindingName = "MinValue" };

        [HideInInspector]
        public BindingInfo ValueBinding = new BindingInfo() { BindingName = "Value" };

        [HideInInspector]
        public BindingInfo enableBinding = new BindingInfo() { BindingName = "Enable" };

        protected bool isInit;

        public bool readOnly;

        protected float nextSwipe;

        public AudioClip swipeSound;

        protected Slider target;

        public float soundLag = 0.5f;

        public Text label;

        public string formatString;

        public bool roundToInt;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (isInit)
                return;

            this.isInit = true;
            // Starts the sound throttle one soundLag after initialization.
            this.nextSwipe = UnityEngine.Time.time + this.soundLag;
            this.target = this.GetComponent<Slider>();
            // A readOnly slider still receives bound values, but it neither writes changes back
            // nor refreshes the label.
            if (!readOnly)
                this.target.onValueChanged.AddListener(this.HandleChange);
            this.MaxValueBinding.Action = new System.Action<System.Object>(this.UpdateMax);
            this.MaxValueBinding.Filters = BindingBase.BindingFilter.Properties;
            this.MaxValueBinding.FilterTypes = new System.Type[] { typeof(System.Single) };

            this.MinValueBinding.Action = new System.Action<System.Object>(this.UpdateMin);
            this.MinValueBinding.Filters = BindingBase.BindingFilter.Properties;
            this.MinValueBinding.FilterTypes = new System.Type[] { typeof(System.Single) };

            this.ValueBinding.Action = new System.Action<System.Object>(this.UpdateSlider);
            this.ValueBinding.Filters = BindingBase.BindingFilter.Properties;
            this.ValueBinding.FilterTypes = new System.Type[] { typeof(System.Single) };

            this.enableBinding.Action = new System.Action<System.Object>(this.UpdateEnable);
            this.enableBinding.Filters = BindingBase.BindingFilter.Properties;
            this.enableBinding.FilterTypes = new System.Type[] { typeof(System.Boolean) };
        }

        private void HandleChange(Single arg)
        {
            // Ignores callbacks outside play mode, such as value edits in the editor.
            if (!Application.isPlaying)
                return;

            // Moves nextSwipe only when a clip is set and the previous lag has passed; with
            // soundLag 0.5 at time 10.2, nextSwipe becomes 10.7.
            if (this.swipeSound != null && nextSwipe < Time.time)
            {
                this.nextSwipe = Time.time + this.soundLag;
            }
            this.SetPercent(arg);
            // Writes the new value back to the bound source member.
            SetValue(ValueBinding.MemberName, arg);
        }

        public void SetPercent(float value)
        {
            if (this.label)
            {
                if (string.IsNullOrEmpty(this.formatString))
                {
                    // With no format string and a value of 3.6, the label shows "4" when
                    // roundToInt is set and "3.6" otherwise.
                    this.label.text = this.roundToInt ? Mathf.RoundToInt(value).ToString() : (value).ToString();
                }
                else
                {
                    // The format string receives either the rounded int or the raw float as
                    // argument 0; "{0}%" with 3.6 and rounding on gives "4%".
                    this.label.text = string.Format(this.formatString, this.roundToInt ? Mathf.RoundToInt(value) : value);
                }
            }
        }

        private void UpdateEnable(object arg)
        {
            // The value is unboxed directly, so the binding must deliver a bool.
            this.target.interactable = (bool)arg;
        }

        private void UpdateSlider(object arg)
        {
            // Slider clamps the assigned value to its current range, so min and max arriving after
            // value can move it again. Assigning a changed value raises onValueChanged, so a
            // slider that is not readOnly also writes the value back and refreshes the label.
            if (this.target)
                this.target.value = (float)arg;
        }

        private void UpdateMin(object arg)
        {
            if (this.target)
                this.target.minValue = (float)arg;
        }

        private void UpdateMax(object arg)
        {
            if (this.target)
                this.target.maxValue = (float)arg;
        }
    }
}
