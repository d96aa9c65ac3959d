/*
 * Request for OnResumeDirectJob, carrying a WinSpoolerID and a QueueName.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
    public sealed class ResumeDirectJobRequest : Misc.IRequest
    {
		public int WinSpoolerID { get; set; }
		public string QueueName { get; set; }
	}
}
