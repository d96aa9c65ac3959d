using System;
using System.ServiceModel;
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

        [Fact]
        public void LoginAndBasicDeviceInfoComeBackAsTheProductsTypes()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            getBasicDeviceInfoResponse info = client.GetBasicDeviceInfo(token);

            Assert.Equal(device.CopierModel, info.BasicInfo.CopierModel);
            Assert.Equal(device.SerialNumber, info.BasicInfo.MFPSerialNumber);
        }

        [Fact]
        public void BalanceOfTheUserFoundOnTheDeviceIsSentInTheDevicesCurrency()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);
            client.CreateUser(token, "alice", "example");
            int id = client.GetUserIdOnDevice(token, "Alice", "EXAMPLE");

            client.SetUserBalance(token, id, 1234);

            Assert.Equal("12.34", device.UserBalance("alice"));
        }

        [Fact]
        public void SoapFaultComesBackAsFaultExceptionWithTheDevicesMessage()
        {
            sessionTokenType token = client.GetToken(device.AdminName, device.AdminPassword);

            FaultException fault = Assert.Throws<FaultException>(() => client.endWorkflow(token, "42"));

            Assert.Equal("Workflow does not exist", fault.Message);
        }
    }
}
