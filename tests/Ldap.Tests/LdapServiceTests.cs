using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Util.Checker;
using quaravan.LdapProxy;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Ldap.Tests
{
    /// <summary>
    /// The plain LDAP service as the DataManager starts it, on a free loopback port, with Debian's
    /// OpenLDAP clients in the device's place. The device (127.0.0.1) and the user "anna" (card
    /// 4711) are answered by the factories the DataManager registers, here in memory.
    /// </summary>
    public class LdapServiceTests
    {
        private static readonly int port = StartService(false);
        private static readonly int sslPort = StartService(true);
        private readonly IDevice device;
        private readonly IUser anna;
        private readonly QuotaChecker.Quota quota = new QuotaChecker.Quota();
        private readonly List<string> logins = new List<string>();
        private readonly List<string> lockedSessions = new List<string>();
        private readonly List<IDevice> cloudDevices = new List<IDevice>();
        private readonly List<IQueue> addedQueues = new List<IQueue>();
        private readonly List<IQueue> virtualQueues = new List<IQueue> { new Fake<IQueue>().Set("Name", "secure").Object };
        // The service answers a repeated bind within a second from its buffer: each test its own password.
        private readonly string password = "secret-" + Guid.NewGuid().ToString("N");

        private static int StartService(bool ssl)
        {
            TestConfigFactory.Register();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Config.LdapPortNoSsl = free;
            Config.LdapPortSsl = free;
            LdapService.GetInstance(ssl).Start();
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", free)) return free; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("LDAP service not listening");
        }

        public LdapServiceTests()
        {
            TestConfigFactory.Register();
            Config.CloudMode = false;
            Config.LdapPortNoSsl = port;
            Config.LdapAdminPass = "adminpw";
            Config.WrongAuthMaxTries = 2;
            Config.WrongAuthMaxTime = 5;

            // A device the administrator gave a licence: the tests begin behind the licence check.
            var deviceFake = new Fake<IDevice>().Set("UniqueIdentifier", "127.0.0.1").Set("LastLoginAttemptAt", DateTime.MinValue).Set("License", true);
            deviceFake.On("IsLicensedOrTrial", a => Installation.LicenseMode == Installation.Mode.Trial || device.License);
            device = deviceFake.Object;

            var login = new Fake<ILogin>().Set("Type", LoginType.Internal).Set("Password", password).Object;
            var projects = new Fake<IProjectSettings>().Set("LastProject", string.Empty).Object;
            anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true).Set("Login", login)
                .Set("ProjectSettings", projects).Set("Ewb", new Fake<IUserEwbSettings>().Object).Set("AccountingType", UserAccType.Quota).Set("Quota", quota)
                .Set("Pin", "2468").Set("HomeDirectory", @"\\files\anna").Set("EmailAddresses", new List<string> { "anna@example.org" }).Object;
            IUser nobody = new Fake<IUser>().Set("Name", "nobody").Object;
            // Ben pays from his balance and has a job running on this device.
            IUser ben = new Fake<IUser>().Set("Name", "ben").Set("IsActivated", true).Set("Login", login).Set("ProjectSettings", projects)
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Set("AccountingType", UserAccType.Balance).Set("Balance", new Fake<IBalance>().Set("Value", 100).Object).Set("Quota", new QuotaChecker.Quota()).Object;
            var workflows = new Fake<IEbxWorkflowFactory>().On("HasUserActiveJobs", a => a[0] == ben);

            var users = new Fake<IUserFactory>()
                .On("FindByNameOrAliasOrUpn", a => "anna".Equals((string)a[0], StringComparison.OrdinalIgnoreCase) ? anna : "ben".Equals(a[0]) ? ben : null)
                .On("FindByCardNumber", a => (string)a[0] == "4711" ? anna : null)
                .On("FindByPin", a => (string)a[0] == "2468" ? anna : null)
                .On("GetNoUser", a => nobody)
                .On("GetUnknownCard", a => nobody);
            // In cloud mode a device is known by its serial number and made on first contact.
            var devices = new Fake<IDeviceFactory>().On("FindByIpOrResolvedIp", a => (string)a[0] == "127.0.0.1" ? device : null)
                .On("FindBySerialNumber", a => cloudDevices.Find(d => d.UniqueIdentifier == (string)a[0]))
                .On("Create", a =>
                {
                    var made = new Fake<IDevice>().Set("UniqueIdentifier", a[0]).Set("Type", a[1]).Set("LastLoginAttemptAt", DateTime.MinValue);
                    made.On("IsLicensedOrTrial", b => made.Object.License).On("AddQueues", b => { addedQueues.AddRange((List<IQueue>)b[0]); return null; });
                    cloudDevices.Add(made.Object);
                    return made.Object;
                });
            var sessions = new Fake<IEbxSessionFactory>()
                .On("GetOrCreateSession", a => new Fake<IEbxSession>().On("Login", b => { logins.Add(((IUser)a[1]).Name); return null; }).Object)
                .On("CreateDeviceLockedSession", a => { lockedSessions.Add(((IDevice)a[0]).UniqueIdentifier); return null; });
            var cards = new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => a[1]);
            // Anna may copy on this device but not scan.
            var permissions = new Fake<IPermissionFactory>().On("CheckUserEbxPermission",
                a => (EbxPermission)a[3] == EbxPermission.RemoteScan ? PermissionCheckerResult.NoUserPerm : PermissionCheckerResult.OK);

            DataBase.RegisterFactories(null, null, cards.Object, null, null, null,
                new Fake<IDepartmentFactory>().Object, devices.Object, null, sessions.Object, workflows.Object,
                null, null, null, null, null, permissions.Object, null, new Fake<IQueueFactory>().On("GetAllVirtualQueues", a => virtualQueues).Object, null, null, null, null, null,
                users.Object, null, null, null, null, null, null, new Fake<quaravan.Core.DB.Stat.IStatFactory>().Object,
                null, null, null, null, null, null, null, null);
        }

        private static int Client(string tool, out string output, params string[] args)
        {
            return Client(tool, "ldap://127.0.0.1:" + port, out output, args);
        }

        private static int Client(string tool, string url, out string output, params string[] args)
        {
            var all = new List<string> { "-x", "-H", url, "-o", "nettimeout=10" };
            all.AddRange(args);
            var info = new ProcessStartInfo(tool, string.Join(" ", all.ConvertAll(s => "'" + s + "'")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["LDAPTLS_REQCERT"] = "never"; // the service's own self-signed certificate
            using (var process = Process.Start(info))
            {
                var stdout = process.StandardOutput.ReadToEndAsync();
                var stderr = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(20000))
                {
                    process.Kill();
                    throw new TimeoutException(tool + " did not end");
                }
                output = stdout.Result + stderr.Result;
                return process.ExitCode;
            }
        }

        private static int Bind(string dn, string password, out string output)
        {
            return Client("ldapwhoami", out output, "-D", dn, "-w", password);
        }

        private static string Search(string filter, params string[] attributes)
        {
            var args = new List<string> { "-LLL", "-D", "cn=admin", "-w", "adminpw", "-b", "dc=print", filter };
            args.AddRange(attributes);
            string output;
            int code = Client("ldapsearch", out output, args.ToArray());
            Assert.True(code == 0, "ldapsearch: " + code + " " + output);
            return output;
        }

        [Fact]
        public void Bind_RightPasswordLogsTheUserIn_WrongPasswordIsRefused()
        {
            string output;
            // ldapwhoami's own follow-up request is not served; the bind itself is what counts.
            Bind("uid=anna,dc=print", password, out output);
            Assert.DoesNotContain("Invalid credentials", output);
            Assert.Equal(new[] { "anna" }, logins);

            Assert.Equal(49, Bind("uid=anna,dc=print", "wrong", out output));
            Assert.Equal(new[] { "anna" }, logins);
        }

        [Fact]
        public void SslPort_ServesTheSameBindOverTls()
        {
            string output;
            Assert.Equal(0, Client("ldapsearch", "ldaps://127.0.0.1:" + sslPort, out output,
                "-LLL", "-D", "uid=anna,dc=print", "-w", password, "-b", "dc=print", "(uid=anna)", "uid"));
            Assert.Contains("uid: anna", output);
            Assert.Equal(new[] { "anna" }, logins);
        }

        [Fact]
        public void CardSearch_FindsTheCardsUser_UnknownCardFindsNobody()
        {
            string found = Search("(ebmusercard=4711)", "uid", "displayName");
            Assert.Contains("uid: anna", found);
            Assert.Contains("displayName: anna", found);
            Assert.Equal(new[] { "anna" }, logins);

            Assert.DoesNotContain("uid:", Search("(ebmusercard=9999)", "uid"));
        }

        [Fact]
        public void AdminBind_NeedsTheConfiguredPassword_HealthProbeIsAnsweredAccessible()
        {
            string output;
            Bind("cn=admin,dc=print", "adminpw", out output);
            Assert.DoesNotContain("Invalid credentials", output);
            // ldapwhoami's follow-up (an extended operation) is one the service does not support.
            Assert.Contains("Not supported", output);
            Assert.Equal(49, Bind("cn=admin,dc=print", "wrong", out output));

            // LDAP result "other" (80) with the message: a monitoring probe's "reachable".
            Assert.Equal(80, Bind("dc=LdapHealthStatus", "x", out output));
            Assert.Contains("Is accessible", output);
            Assert.Empty(logins);
        }

        [Fact]
        public void PinSearch_FindsThePinsUser_UnknownPinFindsNobody()
        {
            Assert.Contains("uid: anna", Search("(ebmuserpin=2468)", "uid"));
            Assert.Equal(new[] { "anna" }, logins);

            Assert.DoesNotContain("uid:", Search("(ebmuserpin=1357)", "uid"));
            Assert.Equal(new[] { "anna" }, logins);
        }

        [Fact]
        public void UserLookup_AnswersHomeDirectoryAndMail_FromTheUserOrTheSettings()
        {
            string found = Search("(uid=anna)", "homedirectory", "mail", "useraccountcontrol", "ebmuserpin");
            Assert.Contains(@"homedirectory: \\files\anna", found);
            Assert.Contains("mail: anna@example.org", found);
            Assert.Contains("useraccountcontrol: 512", found);
            Assert.Contains("ebmuserpin: 2468", found);

            // A home directory pattern of the settings and the device's own sender address win.
            Config.CustomHomeDir = @"\\nas\scans\::username";
            device.SenderEmail = "scanner@example.org";
            found = Search("(uid=anna)", "homedirectory", "mail");
            Assert.Contains(@"homedirectory: \\nas\scans\anna", found);
            Assert.Contains("mail: scanner@example.org", found);
        }

        [Fact]
        public void LdapsSearchIsTheUsersPanelLogin_RefusedWhileHisJobRunsHere_PlainSearchIsAPrintJobs()
        {
            // A print job's lookup (plain LDAP) is stopped only by the user's jobs on other devices.
            Assert.Contains("user_rights: 11011", Search("(uid=ben)", "user_rights"));

            string output;
            Assert.Equal(0, Client("ldapsearch", "ldaps://127.0.0.1:" + sslPort, out output,
                "-LLL", "-D", "cn=admin", "-w", "adminpw", "-b", "dc=print", "(uid=ben)", "user_rights"));
            Assert.Contains("user_rights: 00000", output);
        }

        [Fact]
        public void CloudDeviceIsKnownBySerial_MadeOnFirstContactWithAllVirtualQueues()
        {
            Config.CloudMode = true;
            string output;
            Bind("uid=anna,serial=CN0042,dc=print", password, out output);
            Bind("uid=anna,serial=CN0042,dc=print", "wrong", out output);

            IDevice made = Assert.Single(cloudDevices);
            Assert.Equal("CN0042", made.UniqueIdentifier);
            Assert.Equal(DeviceType.Ebx, made.Type);
            Assert.True(made.License);
            Assert.Equal(virtualQueues, addedQueues);
            Assert.Equal(new[] { "anna" }, logins);
        }

        [Fact]
        public void PermissionQuery_AnswersByLicencePermissionAndQuota()
        {
            device.License = false;
            Assert.DoesNotContain("uid:", Search("(&(uid=anna)(permission=CopyJob))", "uid"));
            device.License = true;
            Assert.Contains("uid: anna", Search("(&(uid=anna)(permission=CopyJob))", "uid"));
            Assert.DoesNotContain("uid:", Search("(&(uid=anna)(permission=RemoteScan))", "uid"));
            Assert.Contains("user_rights: 11011", Search("(uid=anna)", "user_rights"));

            // Used up total quota refuses copying too.
            quota.Total = 0;
            Assert.DoesNotContain("uid:", Search("(&(uid=anna)(permission=CopyJob))", "uid"));
            Assert.Contains("user_rights: 00000", Search("(uid=anna)", "user_rights"));
        }

        [Fact]
        public void TooManyFailedBinds_LockTheDeviceEvenForTheRightPassword()
        {
            string output;
            Assert.Equal(49, Bind("uid=anna,dc=print", "wrong1", out output));
            Thread.Sleep(1100); // failures within a second count once
            Bind("uid=anna,dc=print", "wrong2", out output);
            Assert.Equal(new[] { "127.0.0.1" }, lockedSessions);

            Bind("uid=anna,dc=print", password, out output);
            Assert.Empty(logins);
            Assert.Equal(2, lockedSessions.Count);
        }

        [Fact]
        public void SaslBind_IsRefusedAsUnsupported()
        {
            // BindRequest (id 1, LDAPv3, empty name) with SASL credentials, mechanism PLAIN.
            byte[] request = { 0x30, 0x11, 0x02, 0x01, 0x01, 0x60, 0x0C, 0x02, 0x01, 0x03, 0x04, 0x00,
                               0xA3, 0x07, 0x04, 0x05, (byte)'P', (byte)'L', (byte)'A', (byte)'I', (byte)'N' };
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 10000;
                stream.Write(request, 0, request.Length);
                var response = new byte[256];
                int read = stream.Read(response, 0, response.Length);
                // ... BindResponse [APPLICATION 1], resultCode ENUMERATED authMethodNotSupported (7)
                int bindResponse = Array.IndexOf(response, (byte)0x61, 0, read);
                Assert.True(bindResponse > 0);
                Assert.Equal(new byte[] { 0x0A, 0x01, 0x07 }, new ArraySegment<byte>(response, bindResponse + 2, 3));
            }
            Assert.Empty(logins);
        }
    }
}
