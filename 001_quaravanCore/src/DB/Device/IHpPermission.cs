/*
 * Pairs a permission Guid string with its Name for a device's permission list.
 */
namespace quaravan.Core.DB.Device
{
    public interface IHpPermission
    {
        string Guid { get; set; }
        string Name { get; set; }
    }
}
