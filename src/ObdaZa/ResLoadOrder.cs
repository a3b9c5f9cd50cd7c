/*
 * A resource order tagged as ResLoadOrder, with no behaviour beyond ResOrderBase.
 */
using UnityEngine;

namespace ObdaZa
{
    public class ResLoadOrder : ResOrderBase
    {

        public ResLoadOrder() : base()
        {
            type = OrderType.ResLoadOrder;
        }
    }
}
