/*
 * Extends IRequest with the monitor id and server that every monitor request must carry.
 */
namespace quaravan.PmBridge.Misc
{
    public interface IMonitorRequest : IRequest
    {
        string MonitorOid { get; set; }
        string Server { get; set; }
    }
}
