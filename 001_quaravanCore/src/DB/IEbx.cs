/*
 * Settings of a device's Ebx part, reached through IDevice.EbxOrNull: plain and SSL ports, SSL
 * flags, admin login, log privacy and the last accounted workflow ID.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEbx
    {
        int Port { get; set; }

        int PortSsl { get; set; }

        bool Ssl { get; set; }

        bool SslEwb { get; set; }

        bool SslEwbSpecified { get; set; }

        string AdminName { get; set; }

        string AdminPass { get; set; }

        LogDataPrivacy LogDataPrivacySetting { get; set; }

        int LastAccountedWorkflowId { get; set; }
    }
}
