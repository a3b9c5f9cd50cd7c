/*
 * Supplies the value a ButtonBinder sends with its click command. GetValue picks its result by
 * parameterType: the bound member's value, the binding context's data instance, or the
 * staticParameter string. Init runs from Awake. It limits the Parameter binding to properties and
 * gives it a ShouldShow check that is true only in Binding mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObdaZa
{
    [RequireComponent(typeof(ButtonBinder))]
    [AddComponentMenu("ObdaZa/UI/ButtonParameter")]
    public class ButtonParameter : BindingBase
    {
        protected bool isInit = false;

        protected Button target;

        /// <summary>
        /// Starts at Context, so unless it is changed the button passes the context's data
        /// instance.
        /// </summary>
        protected ParameterTypeEnum parameterType = ParameterTypeEnum.Context;

        public string staticParameter;

        [HideInInspector]
        public BindingInfo parameterBinding = new BindingInfo { BindingName = "Parameter" };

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

            parameterBinding.Filters = BindingFilter.Properties;
            parameterBinding.ShouldShow = HasParamaterBinding;
        }

        public object GetValue()
        {
            switch (parameterType)
            {
                case ParameterTypeEnum.Binding:
                    // This class has only a parameterless GetValue, so this call goes to the
                    // inherited lookup by member name.
                    return GetValue(parameterBinding.MemberName);

                case ParameterTypeEnum.Context:
                    return Context.DataInstance;

                case ParameterTypeEnum.Static:
                    return staticParameter;

                default:
                    // The enum has only three members, so this branch is reached only by a value
                    // cast from an int outside them.
                    return null;
            }
        }

        private bool HasParamaterBinding()
        {
            return parameterType == ParameterTypeEnum.Binding;
        }

        public enum ParameterTypeEnum
        {
            Context,
            Static,
            Binding
        }
    }
}
