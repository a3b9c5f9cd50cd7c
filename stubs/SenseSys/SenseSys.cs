// Placeholder for the SenseSys namespace: AppInfoBean, CountBean and PacketDataBean import it but use none of its types.
namespace SenseSys
{
    internal static class SenseSysNamespace
    {
    }
}
