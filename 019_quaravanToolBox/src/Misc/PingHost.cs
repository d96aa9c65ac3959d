/*
 * Sends one ICMP echo to a host name or address and returns true only when the reply status is
 * Success within the timeout in milliseconds; a PingException counts as unreachable, and the Ping
 * object is disposed either way.
 */
using System.Net.NetworkInformation;

namespace quaravan.ToolBox.Misc
{
    public class PingHost
    {
        public static bool Ping(string nameOrAddress, int timeout)
        {
            bool pingable = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress, timeout);
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                if (pinger != null)
                {
                    pinger.Dispose();
                }
            }
            return pingable;
        }
    }
}
