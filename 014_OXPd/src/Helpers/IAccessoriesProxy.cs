/*
 * Declares the accessory calls a proxy adds to IProxy. Accessories are addressed either by a
 * vendorId, productId and serialNumber triple or by an accessoryContextId string.
 * ReserveSharedAccessoryContext returns a string and ReleaseSharedAccessoryContext takes one, and
 * every Hid method takes the context string as its first argument.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IAccessoriesProxy : IProxy
	{
		OXPd.Service.Accessories.Accessory[] EnumerateAccessories();
		OXPd.Service.Accessories.OwnedAccessoryRecord[] GetOwnedAccessoryRecords();		
		OXPd.Service.Accessories.SharedAccessoryRecord[] GetSharedAccessoryRecords();		
		OXPd.Service.Accessories.AccessoryClass[] GetSupportedAccessoryClasses();		
		void HidClose(string accessoryContextId);		
		OXPd.Service.Accessories.HidInfo HidGetInfo(string accessoryContextId);		
		void HidOpen(string accessoryContextId);		
		OXPd.Service.Accessories.HidReport HidReadReport(string accessoryContextId, OXPd.Service.Accessories.HidReportType reportType);		
		/// <summary>
		/// Unlike HidReadReport, which returns a single HidReport, this returns nothing and also
		/// takes a serverContextId and a WebResourceWithTimeout callback. HidStartRemoteReading
		/// below has the same parameter list.
		/// </summary>
		void HidStartReading(string accessoryContextId, string serverContextId, OXPd.Common.WebResourceWithTimeout callback);		
		void HidStopReading(string accessoryContextId);		
		void HidWriteReport(string accessoryContextId, OXPd.Service.Accessories.HidReport hidReport);		
		void RegisterOwnedAccessory(OXPd.Service.Accessories.OwnedAccessoryRecord ownedAccessoryRecord);		
		void RegisterSharedAccessory(OXPd.Service.Accessories.SharedAccessoryRecord sharedAccessoryRecord);		
		void ReleaseSharedAccessoryContext(string accessoryContextId);		
		void ResendOwnedAccessoryEvent(ushort vendorId, ushort productId, string serialNumber);		
		string ReserveSharedAccessoryContext(string uiContextId, ushort vendorId, ushort productId, string serialNumber);		
		void UnregisterAccessory(ushort vendorId, ushort productId, string serialNumber);		
		OXPd.Common.Binding[] GetSupportedCallbackBindings();
		void HidStartRemoteReading(string accessoryContextId, string serverContextId, OXPd.Common.WebResourceWithTimeout callback);
	}
}
