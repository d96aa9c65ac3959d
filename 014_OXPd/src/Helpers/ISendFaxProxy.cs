/*
 * Fax send calls for a proxy. StartSendFaxJob takes a UI context, a server context and a
 * SendFaxTicket, and returns a string. The status and cancel calls take a faxJobId string, and
 * ValidateSendFaxTicket checks a ticket on its own.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface ISendFaxProxy : IProxy
	{
		void CancelSendFaxJob(string uiContextId, string faxJobId);		
		OXPd.Service.SendFax.SendFaxOptionsProfile GetSendFaxOptionsProfile();		
		OXPd.Service.SendFax.SendFaxOptions GetDefaultSendFaxOptions();		
		OXPd.Service.SendFax.SendFaxJobStatus GetSendFaxJobStatus(string faxJobId);		
		OXPd.Service.SendFax.DeviceStatus GetDeviceStatus();		
		string StartSendFaxJob(string uiContextId, string serverContextId, OXPd.Service.SendFax.SendFaxTicket sendFaxTicket);		
		OXPd.Service.SendFax.SendFaxTicketValidation ValidateSendFaxTicket(OXPd.Service.SendFax.SendFaxTicket sendFaxTicket);		
		OXPd.Common.Binding[] GetSupportedCallbackBindings();
	}
}
