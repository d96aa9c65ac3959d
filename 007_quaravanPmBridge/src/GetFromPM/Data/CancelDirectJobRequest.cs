/*
 * Request routed to OnCancelDirectJob, carrying a WinSpoolerID and a QueueName.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class CancelDirectJobRequest : Misc.IRequest
    {
		public int WinSpoolerID { get; set; }
		public string QueueName { get; set; }
	}
}
