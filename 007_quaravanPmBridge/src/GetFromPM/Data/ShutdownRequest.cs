/*
 * Request that carries a free-text reason and the integer exit code for the shutdown.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
    /// <summary>
    /// instruct PRINTmanager to gracefully shut down and exit the program. 
    /// this should be a precondition for updating the PRINTmanager software.
    /// </summary>
    public sealed class ShutdownRequest : IRequest
    {
        public string Reason { get; set; }
        public int ExitCode { get; set; }
    }
}
