// Placeholder for the ZBase namespace: ZIPManager.cs imports it but uses none of its types (ZipType lives in ObdaZa).
namespace ZBase
{
    internal static class ZBaseNamespace
    {
    }
}
