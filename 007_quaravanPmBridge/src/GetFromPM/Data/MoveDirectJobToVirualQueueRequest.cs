/*
 * Request for OnMoveDirectJobToVirualQueue with a WinSpoolerID, a target QueueName and a JobID.
 */
namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class MoveDirectJobToVirualQueueRequest : Misc.IRequest
	{
		public int WinSpoolerID { get; set; }
		public string QueueName { get; set; }
		public string JobID { get; set; }
	}
}
