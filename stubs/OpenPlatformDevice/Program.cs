// Stand-in for an MFP's Open Platform OutputManagementService (see OpenPlatformDevice.cs): the console
// program. It serves the device on a loopback address, prints what it answers, and reads from standard
// input, one a line, the events the device sends to its subscribers and the jobs it logs.
namespace OpenPlatformDevice
{
    using System;
    using System.Xml.Linq;

    public static class Program
    {
        static readonly XNamespace Common = "http://www.solvimextec.co.jp/e-STUDIO/Common";

        const string Usage =
@"OpenPlatformDevice.exe [--ip 127.0.0.1] [--port N] [--serial CNCK000001] [--admin admin] [--password 123456]
commands: status | workflow <Running|Complete|...> <workflowId> <user> [Print|Copy|Scan]
          | user <LogIn|LogOut> <user> [domain] | power <Normal|...>
          | printlog <workflowId> <user> <document> <pages> [Color|Monochrome]
          | copylog <workflowId> <user> <pages> [Color|Monochrome] | scanlog <workflowId> <user> <pages> | quit";

        public static int Main(string[] args)
        {
            string ip = "127.0.0.1";
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--ip") ip = args[i + 1];
                else if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] != "--serial" && args[i] != "--admin" && args[i] != "--password") { Console.Error.WriteLine(Usage); return 2; }
            }
            using (OpenPlatformDevice device = new OpenPlatformDevice(ip, port) { Answers = Console.Out })
            {
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    if (args[i] == "--serial") device.SerialNumber = args[i + 1];
                    else if (args[i] == "--admin") device.AdminName = args[i + 1];
                    else if (args[i] == "--password") device.AdminPassword = args[i + 1];
                }
                Console.WriteLine("Open Platform device " + device.SerialNumber + " on http://" + ip + ":" + device.Port + "/OutputManagementService/ (admin " + device.AdminName + ")");
                Console.WriteLine(Usage);
                for (string line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
                {
                    string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        Console.WriteLine(w.Length == 0 ? "" : Command(device, w));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + e.Message + Environment.NewLine + Usage);
                    }
                }
            }
            return 0;
        }

        static string Command(OpenPlatformDevice device, string[] w)
        {
            string color = w.Length > 5 ? w[5] : "Monochrome";
            switch (w[0])
            {
                case "status":
                    return "subscribers: device " + string.Join(", ", device.Subscribers("Device")) + "; user " + string.Join(", ", device.Subscribers("User"))
                        + "; workflow " + string.Join(", ", device.Subscribers("Workflow")) + Environment.NewLine + "roles: " + string.Join(", ", device.Roles);
                case "workflow":
                    if (w[1] == "Running") device.AddWorkflow(w[2]);
                    return Sent(device.Notify("Workflow", Event("WorkflowEvent", device, "Name", w[1], "UserName", w[3], "WorkflowID", w[2], "WorkflowName", w.Length > 4 ? w[4] : "Print", "WorkflowStatusReason", "0")));
                case "user":
                    return Sent(device.Notify("User", Event("UserEvent", device, "Name", w[1], "UserName", w[2], "Domain", w.Length > 3 ? w[3] : null)));
                case "power":
                    return Sent(device.Notify("Device", Event("DeviceEvent", device, "PowerStatus", w[1])));
                case "printlog":
                    return "log entry " + device.AddPrintLog(w[1], w[2], w[3], int.Parse(w[4]), color, "A4", false);
                case "copylog":
                    return "log entry " + device.AddCopyLog(w[1], w[2], int.Parse(w[3]), w.Length > 4 ? w[4] : "Monochrome", "A4");
                case "scanlog":
                    return "log entry " + device.AddScanLog(w[1], w[2], int.Parse(w[3]), "Monochrome");
                default:
                    return Usage;
            }
        }

        /// <summary>The event element of a notification: the device's serial number, then the given names and values.</summary>
        static XElement Event(string name, OpenPlatformDevice device, params string[] values)
        {
            XElement e = new XElement(OpenPlatformDevice.EventService + name, new XElement(Common + "DeviceID", device.SerialNumber));
            for (int i = 0; i < values.Length; i += 2)
            {
                if (values[i + 1] != null) e.Add(new XElement(Common + values[i], values[i + 1]));
            }
            return e;
        }

        static string Sent(int subscribers)
        {
            return "sent to " + subscribers + " subscriber(s)";
        }
    }
}
