using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using quaravan.Solvimex.Connector.Misc;
using quaravan.Solvimex.Connector.OpenPlatform;
using Xunit;

namespace Connector.Tests
{
    /// <summary>
    /// The Open Platform connector against the stand-in device (stubs/OpenPlatformDevice): requests go
    /// out through the product's WCF client (MTOM, streamed) and the answers come back as the product's types.
    /// </summary>
    public class OutputManagementClientTests : IDisposable
    {
        class Client : OutputManagementClient
        {
            public Client(int port) : base("127.0.0.1", port, false) { }
            public override int CurrencyDigitsAfterDecimal() { return 2; }
        }

        // What the device holds, read back through the product's generated client.
        static OutputManagementServicePortTypeClient Reader(int port)
        {
            return new OutputManagementServicePortTypeClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + port + "/OutputManagementService/"));
        }

        readonly OpenPlatformDevice.OpenPlatformDevice device = new OpenPlatformDevice.OpenPlatformDevice();
        readonly Client client;

        public OutputManagementClientTests()
        {
            client = new Client(device.Port);
        }

        public void Dispose()
        {
            client.Close();
            device.Dispose();
        }

        // The value of the first element of that name in what the device was given by operation.
        string Setting(string operation, string element)
        {
            return device.Settings[operation].Descendants().First(e => e.Name.LocalName == element).Value;
        }

        [Fact]
        public void LoginAndBasicDeviceInfoComeBackAsTheProductsTypes()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            getBasicDeviceInfoResponse info = client.GetBasicDeviceInfo(token);

            Assert.Equal(device.CopierModel, info.BasicInfo.CopierModel);
            Assert.Equal(device.SerialNumber, info.BasicInfo.MFPSerialNumber);
        }

        [Fact]
        public void AdminSessionIsKeptAliveAndEnded_WrongAdminPasswordIsRefused()
        {
            Assert.Equal("Authentication failed", Assert.Throws<FaultException>(() => client.GetToken(device.AdminName, "wrong")).Message);
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.KeepSessionAlive(token);
            client.Logout(token);

            Assert.Equal(new[] { "login", "login", "keepSessionAlive", "logout" }, device.Received);
        }

        [Fact]
        public void BalanceOfTheUserFoundOnTheDeviceIsSentInTheDevicesCurrency()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            client.CreateUser(token, "alice", "example");
            int id = client.GetUserIdOnDevice(token, "Alice", "EXAMPLE");

            client.SetUserBalance(token, id, 1234);

            Assert.Equal("12.34", device.UserBalance("alice"));
            Assert.Equal(1234, client.GetUserBalance(token, id)); // read back in the smallest unit

            // At logout the balance on the device is switched off and emptied.
            client.DisableUserBalance(token, id);
            Assert.Equal("0.00", device.UserBalance("alice"));
        }

        [Fact]
        public void SoapFaultComesBackAsFaultExceptionWithTheDevicesMessage()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            FaultException fault = Assert.Throws<FaultException>(() => client.endWorkflow(token, "42"));

            Assert.Equal("Workflow does not exist", fault.Message);
        }

        [Fact]
        public void JobLogsOfTheWorkflowsArriveAsPrintAndScanEntries()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            device.AddPrintLog("7", "alice", "report.pdf", 3, "FullColor", "A4", true);
            device.AddScanLog("8", "alice", 2, "Black");
            device.AddPrintLog("9", "bob", "other.pdf", 1, "Black", "A3", false);

            operationLogType log = client.GetLogsForWorkflows(token, new List<string> { "7", "8" });

            printLogEntryType print = Assert.Single(log.JobLog.PrintLog.PrintLogEntry);
            Assert.Equal("7", print.WorkflowId);
            Assert.Equal("report.pdf", print.DocumentName);
            Assert.Equal("alice", print.BasicInfo.UserName);
            Assert.Equal(3, print.OriginalPages);
            printCountType count = Assert.Single(print.PrintCountList.PrintCount);
            Assert.Equal("FullColor", count.PrintInfo.ColorMode);
            Assert.Equal("Duplex", count.PrintInfo.Duplex);
            Assert.Equal("8", Assert.Single(log.JobLog.ScanLog.ScanLogEntry).WorkflowId);
        }

        [Fact]
        public void DirectoryServiceOfTheSameNameIsOverwrittenInPlace()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.SetDirectoryService(token, "bririTo", 1, "127.0.0.1", 389, 636, false, "dc=example", "reader", "secret", false);
            client.SetDirectoryService(token, "bririTo", 5, "127.0.0.2", 389, 636, true, "dc=example", "reader", "secret", false);

            directoryServiceType[] services = ((directoryServiceListType)Reader(device.Port).getNetworkSetting(token, new getNetworkSetting { NameList = new[] { "DirectoryServiceList" } })[0]).DirectoryService;
            Assert.Equal(new[] { "LDAP1", "bririTo" }, services.Select(d => d.Name));
            Assert.Equal("127.0.0.2", services[1].IPAddress);
            Assert.Equal(sSLCertType.Client, services[1].EnableSSL);
        }

        [Fact]
        public void HomeScreenIconIsUploadedOnceAndTheButtonPointsToTheEwbServer()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.SetHomeScreen(token, "127.0.0.1", 8080, "/tmp", "bririTo", "Print", false, false, false);
            client.SetHomeScreen(token, "127.0.0.1", 8080, "/tmp", "bririTo", "Print", false, false, false);

            Assert.Equal(1, device.Received.Count(o => o == "importHomeScreenFile"));
            uRLHomeButtonType button = Assert.IsType<uRLHomeButtonType>(Assert.Single(Reader(device.Port).getHomeButton(token, new getHomeButton { Target = "Public" }).HomeButtonList));
            Assert.Equal("http://127.0.0.1:8080/ewb", button.URL);
            Assert.Equal(1, button.IconID);
        }

        [Fact]
        public void RolesAreCreatedPerPermissionWithoutColorOnBlackAndWhiteDevices()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            Assert.True(client.UpdateRoles(token, new[] { "CopyJob", "ColorPrint", "PrintJob" }, true));

            Assert.Equal(new[] { "eF_CopyJob", "eF_PrintJob" }, device.Roles);
            Assert.True(device.Settings.ContainsKey("importRoleInfoFile"));
        }

        [Fact]
        public void DeviceStatusDetailsComeBackForTheDashboard()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            device.StatusDetails.Add(Tuple.Create("PaperEmpty", "13", "Drawer 2 is empty"));

            statusDetailType detail = Assert.Single(client.GetDeviceStatus(token).Status.Detail);

            Assert.Equal("PaperEmpty", detail.CodeName);
            Assert.Equal("Drawer 2 is empty", detail.StatusMessage);
        }

        [Fact]
        public void PricesAreSetAsTheDevicesJobQuotaInItsCurrency()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.SetPrices(token, new EbxPrices { BlackSmall = 5, FullColorLarge = 125, ColorScan = 2 }, true);

            Func<string, string, string> price = (kind, size) => device.Settings["setQuotaManagementSetting"].Descendants()
                .First(e => e.Name.LocalName == kind).Elements().First(e => e.Name.LocalName == size).Value;
            Assert.Equal("1.25", price("FullColor", "Large"));
            Assert.Equal("0.05", price("Black", "Small"));
            Assert.Equal("0.02", Setting("setQuotaManagementSetting", "ColorScan"));
            Assert.Equal("JobQuota", Setting("setQuotaManagementSetting", "Type"));
        }

        [Fact]
        public void SecurityUsesTheProductsDirectoryServiceForUserCardAndPinLogin_MdsIsSwitchedOff()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            client.SetDirectoryService(token, "bririTo", 4, "127.0.0.1", 389, 636, false, "dc=example", "reader", "secret", false);

            client.SetSecurity(token, false, false, false, true, false, true, true, false, "bririTo", "bririTo-ssl");
            client.DisabledMDS(token);

            Assert.Equal("LDAPAuthentication", Setting("setSecuritySetting", "UserAuthenticationMode"));
            Assert.Equal("4", Setting("setSecuritySetting", "PrimaryLDAPServerID"));
            Assert.Equal("4", Setting("setSecuritySetting", "PrimaryPINServerID"));
            Assert.Equal("4", Setting("setSecuritySetting", "LDAPServerID"));
            Assert.Equal("false", Setting("setMDSSetting", "Enable"));
        }

        [Fact]
        public void EwbHomePageIsTheEwbServerListedAndTrustedOnce()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.SetEwb(token, "127.0.0.1", 8080, false, false);
            client.SetEwb(token, "127.0.0.1", 8080, false, false);

            var ewb = (eWBEnvironmentSettingType)Reader(device.Port).getApplicationEnvironmentSetting(token, new getApplicationEnvironmentSetting { ApplicationName = "EWB" }).ApplicationEnvironmentSetting;
            Assert.Equal("http://127.0.0.1:8080/ewb", ewb.HomePage);
            Assert.Equal(new[] { "http://127.0.0.1:8080/ewb" }, ewb.TrustedServerList);
            Assert.Equal("bririTo", Assert.Single(ewb.URLList).Name);
        }

        [Fact]
        public void PanelKeyNamedAfterTheProductOpensTheEwbServer_NothingGivenSendsNothing()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.SetPanel(token, null, "127.0.0.1", 8443, true, null, null, false);
            Assert.DoesNotContain("setPanelManagementSetting", device.Received);

            client.SetPanel(token, "Copy", "127.0.0.1", 8443, true, "BririTo", "Scan", false);
            Assert.Equal("Copy", Setting("setPanelManagementSetting", "DefaultScreen"));
            XElement[] keys = device.Settings["setPanelManagementSetting"].Descendants().Where(e => e.Name.LocalName.StartsWith("ProgrammableKey") && e.Name.LocalName.Length > 15).ToArray();
            Assert.Equal(new[] { "URL", "Scan" }, keys.Select(k => k.Elements().First(e => e.Name.LocalName == "Function").Value));
            Assert.Equal("https://127.0.0.1:8443/ewb", keys[0].Elements().First(e => e.Name.LocalName == "Details").Value);
        }

        [Fact]
        public void EnergySaveAutoClearIsSetAndReadBack_NegativeLeavesItAlone()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            client.SetEnergySaveSetting(token, 90);
            client.SetEnergySaveSetting(token, -1);

            Assert.Equal(90, client.getEnergySaveSetting(token));
            Assert.Equal(1, device.Received.Count(o => o == "setEnergySaveSetting"));
        }

        [Fact]
        public void WorkflowsAreListedSuspendedAndEnded()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            device.AddWorkflow("11");
            device.AddWorkflow("12");

            Assert.Equal(2, client.GetAllWorkflows(token).Length);
            Assert.Equal(operationResultType.success, client.suspendWorkflow(token, "12"));
            Assert.Equal("Suspend", device.WorkflowStatus("12"));
            Assert.Equal(operationResultType.success, client.endWorkflow(token, "11"));
            Assert.Single(client.GetAllWorkflows(token));
            Assert.Single(client.GetWorkflow(token, "12"));
        }

        [Fact]
        public void EventSubscriptionsAreListedUntilUnsubscribed()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            string[] address = { "http://127.0.0.1:1/EventService" };

            client.SubscribeWorkflowEvents(token, address);
            client.RenewWorkflowEventsSubscription(token, address);
            Assert.Equal(address, client.GetWorkflowEventsSubscription(token));
            Assert.Contains("renewWorkflowEventSubscription", device.Received);

            client.UnsubscribeWorkflowEvents(token, address);
            Assert.Empty(client.GetWorkflowEventsSubscription(token));
        }
    }
}
