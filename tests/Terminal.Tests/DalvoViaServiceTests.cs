using System;
using System.Collections.Generic;
using System.Linq;
using DraroRa;
using Grpc.Core;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Terminal.Communication;
using quaravan.Terminal.Misc;
using quaravan.ToolBox.Misc;
using Xunit;
using LoginType = quaravan.ToolBox.Misc.LoginType;
using TerminalClient = DalvoViaTerminal.DalvoViaTerminal;

namespace Terminal.Tests
{
    /// <summary>
    /// The terminal server on a free loopback port, bound as BootMonitorGrpc binds it, with the
    /// database's terminal, session, user, project and price table records held in memory.
    /// </summary>
    public sealed class TerminalServerFixture : IDisposable
    {
        public readonly Server Server;
        public int Port { get { return Server.Ports.First().BoundPort; } }

        public readonly Dictionary<string, IDalvoVia> Terminals = new Dictionary<string, IDalvoVia>();
        public readonly Dictionary<string, IUser> Cards = new Dictionary<string, IUser>();
        public readonly List<IJob> Jobs = new List<IJob>();
        public readonly List<IProject> Projects = new List<IProject>();
        public ITerminalSession Session;
        public bool Licensed = true;

        public TerminalServerFixture()
        {
            Server = new Server
            {
                Services = { dalvoviaService.BindService(DalvoviaServiceImpl.GetInstance()) },
                Ports = { new ServerPort("127.0.0.1", ServerPort.PickUnused, ServerCredentials.Insecure) },
            };
            Server.Start();
        }

        /// <summary>
        /// Registers this fixture's records as the database (other test classes register theirs).
        /// </summary>
        public void Register()
        {
            Terminals.Clear();
            Jobs.Clear();
            Projects.Clear();
            Session = null;
            Licensed = true;
            TestConfigFactory.Register();
            Set("DalvoViaFactory", new Fake<IDalvoViaFactory>()
                .On("FindByIp", a => Terminals.TryGetValue((string)a[0], out var t) ? t : null)
                .On("FindOneByTargetqueue", a => Terminals.Values.FirstOrDefault(t => t.TargetQueue.Equals(a[0])))
                .On("Create", a => Terminals[(string)a[0]] = NewTerminal((string)a[0], (string)a[5])).Object);
            Set("TerminalSessionFactory", new Fake<ITerminalSessionFactory>()
                .On("FindSession", a => Session)
                .On("GetAll", a => Session == null ? new List<ITerminalSession>() : new List<ITerminalSession> { Session })
                .On("Create", a => Session = NewSession((IUser)a[1]))
                .On("Delete", a => { Session = null; return 1L; }).Object);
            Set("UserFactory", new Fake<IUserFactory>()
                .On("FindByCardNumber", a => Cards.TryGetValue((string)a[0], out var u) ? u : null)
                .On("FindByOID", a => Cards.Values.FirstOrDefault(u => u.Oid == a[0])).Object);
            Set("EbxSessionFactory", new Fake<IEbxSessionFactory>().Object);
            // GetUserAndGlobal(projectIds, search, skip, limit, ref count): global and the user's projects.
            Set("ProjectFactory", new Fake<IProjectFactory>()
                .On("GetUserAndGlobal", a =>
                {
                    List<IProject> found = Projects.FindAll(p => (p.Global || ((List<OID>)a[0]).Contains(p.Oid)) && (a[1] == null || p.Name.Contains((string)a[1])));
                    a[4] = (long)found.Count;
                    return (int)a[3] > 0 ? found.Take((int)a[3]).ToList() : found;
                })
                .On("FindByName", a => Projects.Find(p => string.Equals(p.Name, (string)a[0], StringComparison.OrdinalIgnoreCase)))
                .On("Create", a => AddProject((string)a[0], (bool)a[2])).Object);
            Set("PriceTableFactory", new Fake<IPriceTableFactory>()
                .On("GetForQueueOrDefault", a => new Fake<IPriceTable>().Set("Name", "default").Set("CopyA4", 10).Set("CopyA4Color", 50).Object).Object);
            Set("ActivityFactory", new Fake<IActivityFactory>().Object);
            Set("QueueFactory", new Fake<IQueueFactory>().Object);
            // The held jobs of a user in the terminal's virtual queues.
            Set("JobFactory", new Fake<IJobFactory>().On("GetAllForUserAndQueues", a => Jobs.FindAll(j => j.UserOid == a[0])).Object);
        }

        internal static void Set(string factory, object value)
        {
            typeof(DataBase).GetProperty(factory).GetSetMethod(true).Invoke(null, new[] { value });
        }

        private IDalvoVia NewTerminal(string ip, string serial)
        {
            OID queue = new Fake<OID>().Set("IsNull", false).On("Equals", a => ReferenceEquals(a[0], Terminals[ip].TargetQueue)).Object;
            return new Fake<IDalvoVia>().Set("TerminalIp", ip).Set("SerialNumber", serial).Set("TargetQueue", queue)
                .Set("Virtualqueues", new List<OID>()).On("IsLicensedOrTrial", a => Licensed).Object;
        }

        private static ITerminalSession NewSession(IUser user)
        {
            return new Fake<ITerminalSession>().Set("UserId", user.Oid)
                .Set("Oid", new Fake<OID>().On("ToString", a => "session-" + user.Name).Object).Object;
        }

        public IProject AddProject(string name, bool global)
        {
            List<ISubproject> subprojects = new List<ISubproject>();
            Fake<OID> oid = new Fake<OID>().On("ToString", a => "oid-" + name);
            oid.On("Equals", a => ReferenceEquals(a[0], oid.Object));
            IProject project = new Fake<IProject>().Set("Oid", oid.Object).Set("Name", name).Set("Global", global)
                .Set("Subprojects", subprojects)
                .On("AddSubproject", a => { subprojects.Add(new Fake<ISubproject>().Set("Name", a[0]).Object); return true; }).Object;
            Projects.Add(project);
            return project;
        }

        public void AddJob(IUser user, string jobId, PaperFormat format, int bw, int color)
        {
            Jobs.Add(new Fake<IJob>().Set("UserOid", user.Oid).Set("JobId", jobId).Set("DocumentName", jobId + ".pdf").Set("Format", format)
                .Set("PagesBw", bw).Set("PagesColor", color).Set("Pages", bw + color).Set("Copies", 1).Set("Created", DateTime.Now).Object);
        }

        public IUser AddUser(string name, string card, int balance)
        {
            OID oid = new Fake<OID>().Object;
            IUser user = new Fake<IUser>().Set("Oid", oid).Set("Name", name).Set("Fullname", name.ToUpper()).Set("IsActivated", true)
                .Set("AccountingType", UserAccType.Balance)
                .Set("Balance", new Fake<IBalance>().Set("Value", balance).Object)
                .Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Object)
                .Set("ProjectSettings", new Fake<IProjectSettings>().Set("ProjectIds", new List<OID>()).Object)
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            Cards[card] = user;
            return user;
        }

        public void Dispose()
        {
            Server.ShutdownAsync().Wait(TimeSpan.FromSeconds(10));
        }
    }

    [Collection("Config")]
    public class DalvoViaServiceTests : IClassFixture<TerminalServerFixture>
    {
        private readonly TerminalServerFixture server;

        public DalvoViaServiceTests(TerminalServerFixture server)
        {
            this.server = server;
            server.Register();
        }

        private TerminalClient Connect()
        {
            return new TerminalClient("127.0.0.1", server.Port);
        }

        [Fact]
        public void TerminalRegistersThenUserLogsInByCardAndGetsSessionInfo()
        {
            IUser anna = server.AddUser("anna", "1001", 500);
            server.AddJob(anna, "j1", PaperFormat.A4, 3, 0);
            server.AddJob(anna, "j2", PaperFormat.A3, 1, 2);
            using (TerminalClient terminal = Connect())
            {
                LoginResponse login = terminal.LoginTerminal("SN-1");
                Assert.Equal(LoginResult.Success, login.Result);
                // A new terminal is stored under the address it called from, disabled until an
                // administrator enables it.
                IDalvoVia stored = server.Terminals["127.0.0.1"];
                Assert.Equal("SN-1", stored.SerialNumber);
                Assert.Equal(TerminalStatus.Disabled, login.TerminalStatus);
                Assert.Equal(SessionInfoResult.OtherError, terminal.LoginCard("1001").Result);

                stored.IsActivated = true;
                Assert.Equal(TerminalStatus.Enabled, terminal.LoginTerminal("SN-1").TerminalStatus);
                SessionInfo session = terminal.LoginCard("1001");

                Assert.Equal(SessionInfoResult.Ok, session.Result);
                Assert.Equal("session-anna", session.SessionId);
                Assert.Equal("ANNA", session.UserDisplayId);
                Assert.Equal("default", session.PursePricetable.Name);
                Assert.Equal(10, session.PursePricetable.CopySmallBW);
                Assert.Equal(50, session.PursePricetable.CopySmallColor);
                Assert.NotNull(server.Session);
                Assert.Equal(2, session.UnprintedJobCount);

                // The held jobs as the terminal lists them, pages split by small and large format.
                PrintJobList jobs = terminal.Jobs();
                Assert.Equal(new[] { "j1", "j2" }, jobs.PrintJobs.Select(j => j.JobId));
                Assert.Equal(3, jobs.PrintJobs[0].PagesSmallBW);
                Assert.Equal(1, jobs.PrintJobs[1].PagesLargeBW);
                Assert.Equal(2, jobs.PrintJobs[1].PagesLargeColor);
            }
        }

        [Fact]
        public void KeepAliveKeepsTheSession_ATerminalThatStopsSendingItIsDisabledByTheChecker()
        {
            server.AddUser("ines", "8008", 200);
            using (TerminalClient terminal = Connect())
            {
                terminal.LoginTerminal("SN-9");
                IDalvoVia stored = server.Terminals["127.0.0.1"];
                stored.IsActivated = true;
                terminal.LoginCard("8008");
                server.Session.TerminalIp = "127.0.0.1";
                server.Session.LastAlive = DateTime.Now.AddMinutes(-5);

                ServerInfo info = terminal.Client.keepAlive(new TerminalInfo());
                Assert.True(info.ConfigurationValid);
                new quaravan.Core.Schedules.TerminalSessionCheckerTask().Execute(null, false);
                Assert.True(stored.IsActivated);

                server.Session.LastAlive = DateTime.Now.AddMinutes(-5);
                new quaravan.Core.Schedules.TerminalSessionCheckerTask().Execute(null, false);
                Assert.False(stored.IsActivated);
            }
        }

        [Fact]
        public void TerminalWithoutLicenceIsRefused()
        {
            server.Licensed = false;
            using (TerminalClient terminal = Connect())
            {
                Assert.Equal(LoginResult.Failed, terminal.LoginTerminal("SN-2").Result);
            }
        }

        [Fact]
        public void UserWithoutBalanceOrWithUnknownCardIsRefused()
        {
            server.AddUser("bert", "2002", 0);
            using (TerminalClient terminal = Connect())
            {
                terminal.LoginTerminal("SN-3");
                server.Terminals["127.0.0.1"].IsActivated = true;

                SessionInfo broke = terminal.LoginCard("2002");
                Assert.Equal(SessionInfoResult.OtherError, broke.Result);
                Assert.Equal("", broke.SessionId);
                Assert.Null(server.Session);

                // An unknown card is then looked for in the domains (which Mono cannot reach: no
                // System.DirectoryServices.AccountManagement), so only the refusal is certain.
                Assert.NotEqual(SessionInfoResult.Ok, terminal.LoginCard("9999").Result);
                Assert.Null(server.Session);
            }
        }

        [Fact]
        public void AdminAndSessionNotificationsReachTheSubscribedTerminal()
        {
            server.AddUser("carl", "3003", 300);
            using (TerminalClient terminal = Connect())
            {
                terminal.LoginTerminal("SN-4");
                IDalvoVia stored = server.Terminals["127.0.0.1"];
                stored.IsActivated = true;
                terminal.Subscribe();

                // What the management page sends when an administrator reboots the terminal.
                DalvoviaServiceImpl.GetInstance().sendAdminNotifications("127.0.0.1", "reboot");
                Assert.True(terminal.AdminNotifications.TryTake(out AdminNotification admin, TimeSpan.FromSeconds(10)));
                Assert.Equal(AdminNotificationType.RebootTerminal, admin.Type);

                // What SNMP accounting sends for the terminal's target queue during a session.
                terminal.LoginCard("3003");
                IQueue queue = new Fake<IQueue>().Set("Oid", stored.TargetQueue).Set("Name", "copier").Object;
                DalvoviaServiceImpl.GetInstance().sendSessionNotification(queue, "update", new SnmpCounter() { COPY_A4 = 3, PRINT_A3_COLOR = 2 });
                Assert.True(terminal.SessionNotifications.TryTake(out SessionNotification update, TimeSpan.FromSeconds(10)));
                Assert.Equal(SessionNotificationType.UpdateSnmp, update.NotificationType);
                Assert.Equal(3, update.Snmp.SnmpValues.CopySmallBW);
                Assert.Equal(2, update.Snmp.SnmpValues.PrintLargeColor);
                Assert.Equal(300, update.Snmp.Balance);
            }
        }

        [Fact]
        public void LogoutWaitsForSnmpAccountingAndCopiesAreBookedOnTheBalance()
        {
            IUser user = server.AddUser("dora", "4004", 1000);
            using (TerminalClient terminal = Connect())
            {
                terminal.LoginTerminal("SN-5");
                server.Terminals["127.0.0.1"].IsActivated = true;
                terminal.LoginCard("4004");

                TransactionResponse paid = terminal.Pay(120);
                Assert.Equal(TransactionResult.Ok, paid.Result);
                Assert.Equal(880, paid.NewBalance);
                Assert.Equal(880, user.Balance.Value);

                server.Session.ActiveSnmpAccounting = true;
                Assert.Equal(LogoutResult.SnmpPollingActive, terminal.Logout().Result);
                terminal.Client.stopSNMPMonitoring(new StopSnmpRequest());
                Assert.Equal(LogoutResult.Complete, terminal.Logout().Result);
                Assert.Null(server.Session);
                Assert.Equal(LogoutResult.AccountinfoMissing, terminal.Logout().Result);
            }
        }

        [Fact]
        public void CostCentresAreSearchedAndAddedForTheSessionUser()
        {
            IUser user = server.AddUser("fred", "5005", 100);
            server.AddProject("P-Alpha", true).AddSubproject("north", "");
            server.AddProject("P-Beta", false);
            using (TerminalClient terminal = Connect())
            {
                terminal.LoginTerminal("SN-6");
                server.Terminals["127.0.0.1"].IsActivated = true;
                terminal.LoginCard("5005");

                SearchCostCenterResponse found = terminal.Client.searchCostCenter(new SearchCostCenterRequest() { SearchPattern = new CostCenter() { Project = "P-" }, TransferAll = true });
                Assert.Equal(new[] { "P-Alpha/", "P-Alpha/north" }, found.CostCenterList.Select(c => c.Project + "/" + c.Subproject));
                Assert.Equal(1, found.NumAllCostCenters);

                AddCostCenterResponse added = terminal.Client.addCostCenter(new CostCenter() { Project = "P-Gamma", Subproject = "east" });
                Assert.Equal(AddCostCenterResult.Ok, added.Result);
                Assert.Equal("oid-P-Gamma", added.CostCenter.Id);
                Assert.Equal(AddCostCenterResult.AlreadyExist, terminal.Client.addCostCenter(new CostCenter() { Project = "p-alpha", Subproject = "north" }).Result);

                found = terminal.Client.searchCostCenter(new SearchCostCenterRequest() { SearchPattern = new CostCenter() { Project = "P-" }, TransferAll = true });
                Assert.Equal(new[] { "P-Alpha/", "P-Alpha/north", "P-Gamma/", "P-Gamma/east" }, found.CostCenterList.Select(c => c.Project + "/" + c.Subproject));
            }
        }
    }
}
