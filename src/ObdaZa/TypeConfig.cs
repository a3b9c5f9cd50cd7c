/*
 * Exposes `TypeSpan`, a ushort constant of 100 compiled into its callers.
 */
namespace ObdaZa
{
    public class TypeConfig
    {
        public const ushort TypeSpan = 100;
    }
}
