/*
 * Reads a device's model and serial number through its output-management web service, and reads
 * its staple support over SNMP. The constructor builds one client for the device's IP, and the two
 * instance methods share it. Each of those methods gets an admin token with the device's
 * credentials, queries basic device info, logs out, and closes the client in a finally block
 * whether or not the call succeeded. The static staple check does not touch the client and opens
 * its own SNMP session instead.
 */
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.ToolBox.Misc;
using System;
using quaravan.Core.Util.Snmp;
using quaravan.Core.Log;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.App;
using quaravan.Core.Misc;

namespace quaravan.Core.Solvimex
{
    public sealed class EbxChecker
    {
        class InnerOutputManagementClient : OutputManagementClient
        {
            public InnerOutputManagementClient(string ip, int port, bool ssl) : base(ip, port, ssl)
            {
            }

            /// <summary>
            /// Gives the base client the application's configured currency precision instead of its
            /// own value.
            /// </summary>
            public override int CurrencyDigitsAfterDecimal()
            {
                return Config.CurrencyDigitsAfterDecimal;
            }
        }

        InnerOutputManagementClient client;
        string ip;

        public EbxChecker(IDevice device)
        {
            ip = device.IpAddress;
            // The port depends on the Ssl flag, for example Ssl true with PortSsl 443 connects to
            // 443, while Ssl false uses Port.
            client = new InnerOutputManagementClient(device.IpAddress, device.EbxOrNull.Ssl ? device.EbxOrNull.PortSsl : device.EbxOrNull.Port, device.EbxOrNull.Ssl);
        }

        /// <summary>
        /// Unlike RefreshSerialNumberAndModel, exceptions reach the caller here. The client is
        /// still closed, but logout is skipped when a step before it throws.
        /// </summary>
        public Tuple<string, string> CheckDeviceAndGetModelAndSerialNumber(IDevice device, bool updateRoles = false)
        {
            try
            {
                sessionTokenType adminToken = client.GetToken(device.EbxOrNull.AdminName, device.EbxOrNull.AdminPass);

                getBasicDeviceInfoResponse response = client.GetBasicDeviceInfo(adminToken);

                string model = response.BasicInfo.CopierModel;
                string serialNumber = response.BasicInfo.MFPSerialNumber;

                if (updateRoles)
                {
                    // The flag stays false when the SNMP query throws, so roles are still updated,
                    // just without the no-color role.
                    bool useNoColorRole = false;
                    // IPs listed in the config are given the no-color role without asking the
                    // device over SNMP.
                    if (Config.ForceDeviceNoColorRole.Contains(ip))
                    {
                        useNoColorRole = true;
                    }
                    else
                    {
                        try
                        {
                            useNoColorRole = new Snmp(device, 0, true).HasNoColorToner();
                        }
                        catch (Exception e)
                        {
                            Logger.General().Error(ip, e);
                            EventLogger.Error("event.cant.detect.color_role", ip, e.Message);
                        }
                    }

                    // Every name defined in EbxPermission is passed, so adding an enum member
                    // changes the roles sent to the device.
                    client.UpdateRoles(adminToken, Enum.GetNames(typeof(EbxPermission)), useNoColorRole);
                }

                if (adminToken != null)
                {
                    client.Logout(adminToken);
                }

                return Tuple.Create(model, serialNumber);
            }
            finally
            {
                client.Close();
            }
        }

        public void RefreshSerialNumberAndModel()
        {
            try
            {
                // The device is looked up again from the IP stored at construction rather than
                // passed in, so the stored record is the one updated.
                IDevice device = DeviceFactory.FindByIpOrResolvedIp(ip);

                sessionTokenType adminToken = client.GetToken(device.EbxOrNull.AdminName, device.EbxOrNull.AdminPass);

                getBasicDeviceInfoResponse response = client.GetBasicDeviceInfo(adminToken);

                string model = response.BasicInfo.CopierModel;
                string serialNumber = response.BasicInfo.MFPSerialNumber;

                // A changed serial number is reported as an event error, but the new value is
                // still written below.
                if (device.SerialNumber != serialNumber)
                {
                    EventLogger.Error("event.serialnumber", ip, device.SerialNumber, serialNumber);
                }

                device.Model = model;
                device.SerialNumber = serialNumber;

                Logger.General().Info(device.IpAddress, "Model=" + device.Model + " SerialNumber=" + device.SerialNumber);

                if (adminToken != null)
                {
                    client.Logout(adminToken);
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
            finally
            {
                client.Close();
            }
        }

        public static void UpdateStaple(IDevice device)
        {
            try
            {
                Snmp snmp = new Snmp(device, 0, false);
                bool StapleSupported = snmp.GetStaple();
                // The device is written and logged only when the reported value differs from the
                // stored one.
                if(device.SupportStaple != StapleSupported)
                {
                    device.SupportStaple = StapleSupported;
                    Logger.General().Info(device.IpAddress, "Updated SupportStaple to " + StapleSupported);
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }

    }
}
