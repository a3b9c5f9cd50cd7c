/*
 * A resource order for stream data that starts its task automatically; deleteself clears only its
 * resource list, as in ResOrderBase.
 */
using UnityEngine;

namespace ObdaZa
{
    public class StreamDataOrder : ResOrderBase
    {
        public StreamDataOrder() : base()
        {
            type = OrderType.StreamDataOrder;
            autoStartTask = true;
        }

        public override void deleteself()
        {
            needhandleRes.Clear();
        }
    }
}
