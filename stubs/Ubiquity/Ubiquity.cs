// Placeholder for the Ubiquity namespace: 13 scene-state files import it but use none of its types.
namespace Ubiquity
{
    internal static class UbiquityNamespace
    {
    }
}
