/*
 * Holds one shared byte constant, FSMSpan, for other code to read.
 */
namespace ObdaZa
{
    public class FSMDef
    {
        public const byte FSMSpan = 50;
    }
}
