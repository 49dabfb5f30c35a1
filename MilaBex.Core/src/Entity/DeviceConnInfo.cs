/*
 * Carries only a connection status, in a public field.
 */
namespace MilaBex.Core.Entity
{
    public class DeviceConnInfo
    {
        public Enums.ConnectionStatus connStatus;
    }
}
