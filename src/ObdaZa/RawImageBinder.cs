/*
 * Binds a RawImage's texture and color to data members through two BindingInfo entries, which
 * accept only Texture2D and Color properties respectively. Init wires each binding to its update
 * method and runs only once even if called again, so other code may call it before Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(RawImage))]
    [AddComponentMenu("ObdaZa/UI/RawImageBinder")]
    public class RawImageBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo colorBinding = new BindingInfo() { BindingName = "Color" };

        [HideInInspector]
        public BindingInfo spriteBinding = new BindingInfo() { BindingName = "Sprite" };

        protected bool isInit;

        public bool SetNativeSize;

        protected RawImage target;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (isInit)
                return;
            this.isInit = true;
            this.target = this.GetComponent<UnityEngine.UI.RawImage>();
            // The binding is named Sprite but delivers Texture2D values to the texture slot.
            this.spriteBinding.Action = new Action<object>(this.UpdateSprite);
            this.spriteBinding.Filters = BindingBase.BindingFilter.Properties;
            this.spriteBinding.FilterTypes = new Type[] { typeof(Texture2D) };

            this.colorBinding.Action = new Action<object>(this.UpdateColor);
            this.colorBinding.Filters = BindingBase.BindingFilter.Properties;
            this.colorBinding.FilterTypes = new Type[] { typeof(Color) };
        }

        private void UpdateSprite(object arg)
        {
            // A null value keeps the current texture instead of clearing it.
            if (arg == null)
                return;
            if (this.target)
            {
                this.target.texture = (Texture2D)arg;
                // With SetNativeSize on, the RawImage resizes to the pixel size of the new
                // texture.
                if (SetNativeSize)
                    this.target.SetNativeSize();
            }
        }

        private void UpdateColor(object arg)
        {
            // The value is unboxed straight to Color, so the binding must deliver a Color.
            if (this.target)
                this.target.color = (Color)arg;
        }
    }
}
