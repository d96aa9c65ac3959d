// Stand-in for a SmartOne card reader (see SmartOneReader.cs): the console program. It serves the
// reader's REST API on a loopback address, prints what it answers, and reads the card actions from
// standard input, one a line.
namespace SmartOneReader
{
    using System;

    public static class Program
    {
        const string Usage =
@"SmartOneReader.exe [--ip 127.0.0.1] [--port N] [--scanner-id scanner-1] [--password secret]
commands: insert <card> [balance] | remove | end | status | quit";

        public static int Main(string[] args)
        {
            string ip = "127.0.0.1", scannerId = "scanner-1", password = "secret";
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--ip": ip = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--scanner-id": scannerId = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            using (SmartOneReader reader = new SmartOneReader(scannerId, password, ip, port) { Answers = Console.Out })
            {
                Console.WriteLine("SmartOne reader " + scannerId + " on http://" + ip + ":" + reader.Port + "/IC/v1/");
                Console.WriteLine(Usage);
                for (string line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
                {
                    string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        switch (w.Length == 0 ? "" : w[0])
                        {
                            case "": continue;
                            case "insert": reader.InsertCard(w[1], w.Length > 2 ? int.Parse(w[2]) : 0); break;
                            case "remove": reader.RemoveCard(); break;
                            case "end": reader.PressEnd(); break;
                            case "status":
                                Console.WriteLine("logged in: " + reader.LoggedIn + ", shown balance: " + reader.ShownBalance + ", ended sessions: " + reader.EndedSessions.Count);
                                continue;
                            default: Console.WriteLine(Usage); continue;
                        }
                        Console.WriteLine("done");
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
