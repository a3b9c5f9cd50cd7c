// Placeholder for the SevenZip namespace: ZIPManager.cs imports it but uses none of its types.
namespace SevenZip
{
    internal static class SevenZipNamespace
    {
    }
}
