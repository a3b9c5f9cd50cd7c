/*
 * A resource-modify order that starts its task automatically; its type stays ResModifyOrder, the
 * same as its base.
 */
using UnityEngine;

namespace ObdaZa
{
    public class DecompressOrder : ResModifyOrder
    {
        public DecompressOrder() : base()
        {
            type = OrderType.ResModifyOrder;
            autoStartTask = true;
        }
    }
}
