/*
 * Relays a Unity Button's clicks and presses to bound view-model members. Init runs from Awake. It
 * looks up the Button and an optional ButtonParameter, then routes onClick into Call. Call sends
 * the OnClick command with the parameter's value, or with null when there is no ButtonParameter.
 * Pointer down and pointer up write true and false to the IsPressed member. With doubleClick set,
 * a click fires only when the previous click came less than 0.2 seconds earlier.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ObdaZa
{
    [RequireComponent(typeof(Button))]
    [AddComponentMenu("ObdaZa/UI/ButtonBinder")]
    public class ButtonBinder : BindingBase, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Init is public and can also be called before Awake. This flag makes every later call
        /// return at once, so Call is added to onClick only once.
        /// </summary>
        protected bool isInit = false;

        protected Button target;

        protected ButtonParameter parameter;

        public bool doubleClick = false;
        private float lasthit = 0;

        [HideInInspector]
        public BindingInfo enableBinding = new BindingInfo { BindingName = "Enable", Filters = BindingFilter.Properties, FilterTypes = new Type[] { typeof(bool)}};

        [HideInInspector]
        public BindingInfo OnClickBinding = new BindingInfo { BindingName = "OnClick", Filters = BindingFilter.Commands};

        [HideInInspector]
        public BindingInfo isPressedBinding = new BindingInfo { BindingName = "IsPressed", Filters = BindingFilter.Properties,FilterTypes = new Type[] { typeof(bool) } };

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

            target = GetComponent<Button>();
            parameter = GetComponent<ButtonParameter>();

            target.onClick.AddListener(Call);
        }

        public void Call()
        {
            // IsInteractable also honours parent CanvasGroups, while the press handlers below test
            // only the button's own interactable flag.
            if (target.IsInteractable()) {
                if (doubleClick)
                {
                    // Example: clicks at 3.00 and 3.15 s give 3.20 > 3.15, so the second click
                    // fires. A click at 3.30 after one at 3.00 does not fire and only records
                    // 3.30.
                    if (lasthit + 0.2f > Time.time)
                    {
                        lasthit = 0;
                        SetValue(OnClickBinding.MemberName, parameter == null ? null : parameter.GetValue());
                    }
                    lasthit = Time.time;
                }
                else
                {
                    SetValue(OnClickBinding.MemberName, parameter == null ? null : parameter.GetValue());
                }
            }
            
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (target.interactable)
            {
                SetValue(isPressedBinding.MemberName,true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing while the button is not interactable leaves IsPressed at true.
            if (target.interactable)
            {
                SetValue(isPressedBinding.MemberName, false);
            }
        }

        private void UpdateState(object arg)
        {
            target.interactable = (bool)arg;
        }
    }
}
