/*
 * Two parameterless read calls that return the customer info and manufacturer info objects.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IDeviceInfoProxy : IProxy
	{
		OXPd.Service.DeviceInfo.CustomerInfo GetCustomerInfo();		
		OXPd.Service.DeviceInfo.ManufacturerInfo GetManufacturerInfo();
	}
}
