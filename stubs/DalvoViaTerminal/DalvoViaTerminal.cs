// Stand-in for a DalvoVia touch terminal: the client side of the terminal protocol, built on the
// generated dalvoviaServiceClient of 002. It registers with the server, keeps the admin and session
// streams open (what arrives is queued for the caller) and runs a user session. Loopback use only.
// As a program: DalvoViaTerminal <host> <port> [serial number] registers, prints what the streams
// bring, and runs the user session from standard input (card, pin, jobs, pay, logout).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using DraroRa;
using Grpc.Core;

namespace DalvoViaTerminal
{
    public sealed class DalvoViaTerminal : IDisposable
    {
        private readonly Channel channel;
        private readonly CancellationTokenSource streams = new CancellationTokenSource();
        private readonly TimeSpan timeout = TimeSpan.FromSeconds(20);

        public dalvoviaService.dalvoviaServiceClient Client { get; private set; }
        public BlockingCollection<AdminNotification> AdminNotifications { get; } = new BlockingCollection<AdminNotification>();
        public BlockingCollection<SessionNotification> SessionNotifications { get; } = new BlockingCollection<SessionNotification>();

        public DalvoViaTerminal(string host, int port)
        {
            channel = new Channel(host, port, ChannelCredentials.Insecure);
            Client = new dalvoviaService.dalvoviaServiceClient(channel);
        }

        private CallOptions Options { get { return new CallOptions(deadline: DateTime.UtcNow.Add(timeout)); } }

        public LoginResponse LoginTerminal(string serialNumber)
        {
            return Client.loginTerminal(new TerminalInfo()
            {
                SoftwareVersion = "1.0", HardwareVersion = "1", OsVersion = "stand-in", CoproVersion = "1",
                SerialNumber = serialNumber, MacAddress = "00:00:00:00:00:01", TerminalName = "stand-in " + serialNumber, TerminalId = serialNumber,
            }, Options);
        }

        /// <summary>
        /// Opens both notification streams; returns once the server holds them.
        /// </summary>
        public void Subscribe()
        {
            Read(Client.subscribeAdminRequests(new Empty(), cancellationToken: streams.Token), AdminNotifications);
            Read(Client.subscribeSessionRequests(new Empty(), cancellationToken: streams.Token), SessionNotifications);
            // The server registers a stream when the call reaches it; a keep-alive round trip after
            // both calls started gives it the time to.
            Client.keepAlive(new TerminalInfo(), Options);
            Thread.Sleep(300);
        }

        private static void Read<T>(AsyncServerStreamingCall<T> call, BlockingCollection<T> into)
        {
            Task.Run(async () =>
            {
                try
                {
                    while (await call.ResponseStream.MoveNext(CancellationToken.None))
                    {
                        into.Add(call.ResponseStream.Current);
                    }
                }
                catch (RpcException)
                {
                    // cancelled on Dispose or server shut down
                }
            });
        }

        public SessionInfo LoginCard(string cardNumber)
        {
            return Client.loginUser(new UserInfo() { LoginType = LoginType.Card, CardNumber = cardNumber }, Options);
        }

        public SessionInfo LoginPin(string pin)
        {
            return Client.loginUser(new UserInfo() { LoginType = LoginType.Pin, Pin = pin }, Options);
        }

        public PrintJobList Jobs()
        {
            return Client.getPrintJobList(new Empty(), Options);
        }

        public TransactionResponse Pay(int amount)
        {
            return Client.sendTransactionData(new TransactionInfo() { PurseType = PurseType.Background, Amount = amount }, Options);
        }

        public LogoutResponse Logout()
        {
            return Client.logoutUser(new Empty(), Options);
        }

        public void Dispose()
        {
            streams.Cancel();
            channel.ShutdownAsync().Wait(timeout);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("DalvoViaTerminal <host> <port> [serial number]" + Environment.NewLine + "commands: card <number> | pin <pin> | jobs | pay <amount> | logout | quit");
                return 2;
            }
            using (DalvoViaTerminal terminal = new DalvoViaTerminal(args[0], int.Parse(args[1])))
            {
                LoginResponse login = terminal.LoginTerminal(args.Length > 2 ? args[2] : "standin-1");
                Console.WriteLine("terminal: " + login);
                if (login.Result != LoginResult.Success)
                {
                    return 1;
                }
                terminal.Subscribe();
                Task.Run(() => { foreach (AdminNotification n in terminal.AdminNotifications.GetConsumingEnumerable()) Console.WriteLine("<- admin " + n); });
                Task.Run(() => { foreach (SessionNotification n in terminal.SessionNotifications.GetConsumingEnumerable()) Console.WriteLine("<- session " + n); });
                for (string line = Console.ReadLine(); line != null && line != "quit"; line = Console.ReadLine())
                {
                    string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        object answer = w.Length == 0 ? "" : w[0] == "card" ? terminal.LoginCard(w[1]) : w[0] == "pin" ? terminal.LoginPin(w[1])
                            : w[0] == "jobs" ? terminal.Jobs() : w[0] == "pay" ? terminal.Pay(int.Parse(w[1])) : w[0] == "logout" ? (object)terminal.Logout() : "unknown command";
                        Console.WriteLine(answer);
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
