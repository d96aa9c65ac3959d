/*
 * Copy job calls for a proxy. StartCopyJob and ReleaseCopyJob each return a string, and
 * GetCopyJobStatus takes a copyJobId string. CancelCopyJob and DeleteStoredCopyJob also need the
 * uiContextId.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface ICopyProxy : IProxy
	{
		void CancelCopyJob(string uiContextId, string copyJobId);		
		OXPd.Service.Copy.CopyOptionsProfile GetCopyOptionsProfile();		
		OXPd.Service.Copy.CopyOptions GetDefaultCopyOptions();		
		OXPd.Service.Copy.CopyJobStatus GetCopyJobStatus(string copyJobId);		
		OXPd.Service.Copy.DeviceStatus GetDeviceStatus();		
		/// <summary>
		/// The validate flag travels with the ticket. ValidateCopyTicket is the separate call that
		/// takes a ticket alone and returns a CopyTicketValidation.
		/// </summary>
		string StartCopyJob(string uiContextId, string serverContextId, OXPd.Service.Copy.CopyTicket copyTicket, bool validate);		
		OXPd.Service.Copy.CopyTicketValidation ValidateCopyTicket(OXPd.Service.Copy.CopyTicket copyTicket);		
		string ReleaseCopyJob(string uiContextId, string serverContextId, OXPd.Service.Copy.ReleaseCopyTicket releaseCopyTicket);		
		void DeleteStoredCopyJob(string uiContextId, string copyJobId, string storeJobPassword);		
		OXPd.Service.Copy.StoredCopyJob[] EnumerateStoredCopyJobs(string uiContextId);		
		OXPd.Common.Binding[] GetSupportedCallbackBindings();
	}
}
