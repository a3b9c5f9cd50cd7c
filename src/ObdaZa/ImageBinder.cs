/*
 * Drives a Unity Image from bound view-model properties. Init runs from Awake and stores the Image
 * and its starting sprite. It then wires three bindings, each limited to properties of the
 * matching type: sprite (Texture2D or Sprite), color, and fill amount. Each update method is set
 * as its binding's action and does nothing once the Image component is gone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("ObdaZa/UI/ImageBinder")]
    public class ImageBinder : BindingBase
    {
        protected bool isInit = false;

        /// <summary>
        /// The sprite set in the editor, restored when the sprite binding delivers a value that is
        /// neither a Texture2D nor a Sprite.
        /// </summary>
        protected Sprite original;

        protected Image target;

        [HideInInspector]
        public BindingInfo colorBinding = new BindingInfo { BindingName = "Color" };

        [HideInInspector]
        public BindingInfo spriteBinding = new BindingInfo { BindingName = "Sprite" };

        [HideInInspector]
        public BindingInfo fillValueBinding = new BindingInfo { BindingName = "FillValue" };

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

            target = GetComponent<Image>();
            original = target.sprite;

            spriteBinding.Action = UpdateSprite;
            spriteBinding.Filters = BindingFilter.Properties;
            spriteBinding.FilterTypes = new Type[]
            {
                typeof(Texture2D),
                typeof(Sprite)
            };

            colorBinding.Action = UpdateColor;
            colorBinding.Filters = BindingFilter.Properties;
            colorBinding.FilterTypes = new Type[] {typeof(Color)};

            fillValueBinding.Action = UpdateFill;
            fillValueBinding.Filters = BindingFilter.Properties;
            fillValueBinding.FilterTypes = new Type[] { typeof(float) };
        }

        private void UpdateSprite(object arg)
        {
            // A null value keeps the current sprite rather than restoring the original.
            if (arg == null) return;

            if (target)
            {
                if (arg is Texture2D)
                {
                    Texture2D temp = (Texture2D)arg;
                    // Builds a new Sprite on every update, covering the whole texture with its
                    // pivot at the bottom-left corner; a 256x128 texture gives the rect
                    // (0,0,256,128).
                    target.sprite = Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), Vector2.zero);
                }
                else if (arg is Sprite)
                {
                    target.sprite = (Sprite)arg;
                }
                else
                {
                    target.sprite = original;
                }
            }
        }

        private void UpdateColor(object arg)
        {
            if (target)
            {
                // The value must be a boxed Color; null or any other type throws on the unboxing
                // cast.
                target.color = (Color)arg;
            }
        }

        private void UpdateFill(object arg)
        {
            if (target)
            {
                // Unboxing needs exactly a float, so a boxed double or int throws; Image clamps
                // fillAmount to 0..1.
                target.fillAmount = (float)arg;
            }
        }
    }
}
