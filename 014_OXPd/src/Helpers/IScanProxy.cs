/*
 * Scan calls for a proxy, in two separate generations. ScanTicket goes to StartScanJob and
 * ValidateScanTicket, while ScanTicket2 goes to StartScanJob2, ValidateScanTicket2 and
 * StartRemoteScanJob2. Basic options and profiles are queried per TransmissionMode, and file
 * options per FileType and ColorMode.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IScanProxy : IProxy
	{
		void CancelScanJob(string uiContextId, string scanJobId);		
		OXPd.Service.Scan.BasicOptionsProfile GetBasicOptionsProfile(OXPd.Service.Scan.TransmissionMode transmissionMode);		
		OXPd.Service.Scan.BasicOptions GetDefaultBasicOptions(OXPd.Service.Scan.TransmissionMode transmissionMode);		
		OXPd.Service.Scan.FileOptions GetDefaultFileOptions(OXPd.Service.Scan.FileType fileType, OXPd.Service.Scan.ColorMode colorMode);		
		OXPd.Service.Scan.FileOptionsProfile GetFileOptionsProfile(OXPd.Service.Scan.FileType fileType, OXPd.Service.Scan.ColorMode colorMode);		
		OXPd.Service.Scan.ScanJobStatus GetScanJobStatus(string scanJobId);		
		OXPd.Service.Scan.ScannerStatus GetScannerStatus();		
		OXPd.Service.Scan.TransmissionModeProfile GetTransmissionModeProfile();		
		/// <summary>
		/// Returns a string. GetScanJobStatus and CancelScanJob take a scanJobId string, and
		/// CancelScanJob also takes the uiContextId.
		/// </summary>
		string StartScanJob(string uiContextId, string serverContextId, OXPd.Service.Scan.ScanTicket scanTicket);		
		OXPd.Service.Scan.ScanTicketValidation ValidateScanTicket(OXPd.Service.Scan.ScanTicket scanTicket);		
		OXPd.Service.Scan.BasicOptionsProfile2 GetBasicOptionsProfile2(OXPd.Service.Scan.TransmissionMode transmissionMode);		
		OXPd.Service.Scan.BasicOptions2 GetDefaultBasicOptions2(OXPd.Service.Scan.TransmissionMode transmissionMode);		
		string StartScanJob2(string uiContextId, string serverContextId, OXPd.Service.Scan.ScanTicket2 scanTicket);		
		OXPd.Service.Scan.ScanTicketValidation ValidateScanTicket2(OXPd.Service.Scan.ScanTicket2 scanTicket);		
		/// <summary>
		/// Has the same parameters and return type as StartScanJob2; only the method name differs.
		/// </summary>
		string StartRemoteScanJob2(string uiContextId, string serverContextId, OXPd.Service.Scan.ScanTicket2 scanTicket);		
		OXPd.Common.Binding[] GetSupportedCallbackBindings();
	}
}
