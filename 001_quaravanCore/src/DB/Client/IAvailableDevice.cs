/*
 * Holds a device serial number, the only member of an available-device entry.
 */
namespace quaravan.Core.DB.Client
{
    public interface IAvailableDevice
    {
        string SerialNumber { get; set; }
    }
}
