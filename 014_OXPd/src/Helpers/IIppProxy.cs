/*
 * IPP calls for a proxy, each returning an IppResponse. The print calls come in pairs, where the
 * WithFinishing form adds an int array of finishing options to the same arguments.
 * GetJobAttributes and CancelJob take an int jobId.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface IIppProxy : IProxy
	{
		IppResponse GetJobAttributes(int jobId);		
		/// <summary>
		/// This overload takes a format string, while the overload below takes no arguments.
		/// </summary>
		IppResponse GetPrinterAttributes(string format);		
		IppResponse GetPrinterAttributes();		
		IppResponse PrintJob(string uiContextId, byte[] printJobData, int copies, bool duplex, string colorMode);		
		IppResponse PrintJobWithFinishing(string uiContextId, byte[] printJobData, int copies, bool duplex, string colorMode, int[] finishingOptions);		
		IppResponse PrintURI(string documentUri, string userName, string password, string cookie, string uiContextId, int copies, bool duplex, string colorMode);		
		IppResponse PrintURIWithFinishing(string documentUri, string userName, string password, string cookie, string uiContextId, int copies, bool duplex, string colorMode, int[] finishingOptions);		
		IppResponse PriorityPrintEnter(string uiContextId);		
		IppResponse PriorityPrintExit(string uiContextId);		
		IppResponse CancelJob(int jobId);		
		/// <summary>
		/// Accepts a whole IppRequest instead of separate arguments, and returns the same
		/// IppResponse type as the typed calls above.
		/// </summary>
		IppResponse SendRequest(IppRequest request);
	}
}
