/*
 * A resource order tagged as ResModifyOrder, which DecompressOrder builds on.
 */
using UnityEngine;

namespace ObdaZa
{
    public class ResModifyOrder : ResOrderBase
    {
        public ResModifyOrder() : base()
        {
            type = OrderType.ResModifyOrder;
        }
    }
}
