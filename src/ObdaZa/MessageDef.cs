/*
 * Holds a shared message constant, MsgSpan, set to 3000.
 */
namespace ObdaZa
{
    public class MessageDef
    {
        public const ushort MsgSpan = 3000;
    }
}
