// Stand-in for a LoadUp cash/card terminal (see LoadUpTerminal.cs): the console program. It takes the
// server's connections on its loopback address, prints the packets the server sends, and reads the
// terminal's input from standard input, one a line.
namespace LoadUpTerminal
{
    using System;
    using System.Net;
    using System.Text;
    using System.Threading;

    public static class Program
    {
        const string Usage =
@"LoadUpTerminal.exe [--ip 127.x.y.z] [--server 127.0.0.1] [--server-port 2613] [--mac 001122334455]
commands: announce | card <number> | pin <pin> | key <DC1 text, e.g. C31 or A0270000> | cancel | timeout | quit";

        public static int Main(string[] args)
        {
            IPAddress ip = null;
            IPEndPoint server = new IPEndPoint(IPAddress.Loopback, 2613);
            string mac = "001122334455";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--ip": ip = IPAddress.Parse(args[i + 1]); break;
                    case "--server": server.Address = IPAddress.Parse(args[i + 1]); break;
                    case "--server-port": server.Port = int.Parse(args[i + 1]); break;
                    case "--mac": mac = args[i + 1]; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            using (LoadUpTerminal terminal = new LoadUpTerminal(ip))
            {
                Console.WriteLine("LoadUp terminal " + mac + " on " + terminal.Address + " (TCP 1234, 1235), server " + server);
                Console.WriteLine(Usage);
                new Thread(() =>
                {
                    foreach (var packet in terminal.Received.GetConsumingEnumerable())
                    {
                        Console.WriteLine("<- " + packet.Key + " " + Encoding.Default.GetString(packet.Value));
                    }
                }) { IsBackground = true }.Start();
                for (string line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
                {
                    string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        switch (w.Length == 0 ? "" : w[0])
                        {
                            case "": continue;
                            case "announce": terminal.Announce(server, mac); break;
                            case "card": terminal.Send(0x11, "B42" + w[1]); break; // DC1 B4 from the card reader ("2")
                            case "pin": terminal.Send(0x11, "C02" + w[1]); break; // DC1 C0 login by PIN ("2")
                            case "key": terminal.Send(0x11, w[1]); break;
                            case "timeout": terminal.Send(0x12, ""); break; // DC2
                            case "cancel": terminal.Send(0x13, ""); break; // DC3
                            default: Console.WriteLine(Usage); continue;
                        }
                        Console.WriteLine("sent");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + e.Message);
                    }
                }
            }
            return 0;
        }
    }
}
