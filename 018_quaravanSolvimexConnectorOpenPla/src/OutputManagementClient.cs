/*
 * Wraps a WCF SOAP proxy for a device's OutputManagementService and exposes session, user, quota,
 * role, log, event-subscription and device-configuration calls on it. The constructor builds the
 * binding and the endpoint from ip, port and ssl, then opens the channel. A caller first gets a
 * token from GetToken, passes it to every later call, may keep it alive with KeepSessionAlive, and
 * ends with Logout and Close. Most methods build one request object, send it through the shared
 * proxy, and throw a plain Exception when the device answers OperationFailed; any other result
 * counts as success. Money is handled as integers in the smallest unit and converted with the
 * digit count from the abstract CurrencyDigitsAfterDecimal. The larger configuration methods read
 * the current device setting, merge their own entry into it and write it back, and some retry once
 * with fewer fields after an exception.
 */
using quaravan.Solvimex.Connector.Log;
using quaravan.Solvimex.Connector.Misc;
using quaravan.Solvimex.Connector.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;

namespace quaravan.Solvimex.Connector.OpenPlatform
{
    /// <summary>
    /// Derived classes only have to supply CurrencyDigitsAfterDecimal; everything else, including
    /// the connection, is handled here.
    /// </summary>
    public abstract class OutputManagementClient
    {
        #region ClientBase

        /// <summary>
        /// The single proxy created and opened by the constructor and used by every call; no method
        /// replaces or reopens it after Close.
        /// </summary>
        private OutputManagementServicePortTypeClient client;
        /// <summary>
        /// Holds the device address given to the constructor; it goes into the endpoint URL and is
        /// the first argument of every Logger call, so log lines can be told apart per device.
        /// </summary>
        private string ip = string.Empty;

        public OutputManagementClient(string ip, int port, bool ssl)
        {
            this.ip = ip;

            BasicHttpBinding binding = new BasicHttpBinding();
            // Transport mode makes the binding use HTTPS; None sends plain HTTP, and the URL
            // scheme built below follows the same flag.
            binding.Security.Mode = ssl ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;
            // Both size limits are 4,194,304 bytes (4 MiB); WCF rejects a received message larger
            // than MaxReceivedMessageSize with an exception instead of returning a partial answer.
            binding.MaxReceivedMessageSize = 4194304;
            binding.MaxBufferSize = 4194304;
            // Streamed transfer and MTOM encoding have to match what the device endpoint speaks;
            // MTOM carries binary payloads such as the home-screen icon as attachments rather than
            // inline base64 text.
            binding.TransferMode = TransferMode.Streamed;
            binding.MessageEncoding = WSMessageEncoding.Mtom;
            // A fresh quota object replaces the binding's defaults; only MaxNameTableCharCount is
            // raised to 32768 and the other reader limits keep the values of a new
            // XmlDictionaryReaderQuotas.
            binding.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();
            binding.ReaderQuotas.MaxNameTableCharCount = 32768;
            // Open and close may each take up to ten minutes; send and receive timeouts stay at
            // the binding defaults.
            binding.CloseTimeout = new TimeSpan(0, 10, 0);
            binding.OpenTimeout = new TimeSpan(0, 10, 0);
            if (ssl)
            {
                // Devices answer with their own self-signed certificate, which is accepted as the
                // other device links accept it.
                ServicePointManager.ServerCertificateValidationCallback -= AcceptDeviceCertificate;
                // The callback lives on the process-wide ServicePointManager, so removing it
                // before adding it keeps it registered only once however many SSL clients are
                // constructed.
                ServicePointManager.ServerCertificateValidationCallback += AcceptDeviceCertificate;
            }
            // The address is the scheme chosen by ssl, then ip, then port, then the fixed path
            // /OutputManagementService/ with its trailing slash.
            client = new OutputManagementServicePortTypeClient(binding, new EndpointAddress(string.Format("{0}://{1}:{2}/OutputManagementService/", ssl ? "https" : "http", this.ip, port)));
            // Opening here means an unreachable device or a bad binding already fails in the
            // constructor, with the WCF exception passed to the caller.
            client.Open();
        }

        private static bool AcceptDeviceCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

        /// <summary>
        /// Closes the connection
        /// </summary>
        public void Close()
        {
            // The guard lets Close be called on a client that is already closed without raising an
            // error.
            if (client != null && client.State != System.ServiceModel.CommunicationState.Closed)
            {
                client.Close();
            }
        }

        /// <summary>
        /// Gets a new sessiontoken
        /// </summary>
        /// <param name="adminName">The admin name</param>
        /// <param name="adminPass">The admin password</param>
        /// <returns></returns>
        public sessionTokenType GetToken(string adminName, string adminPass)
        {
            // Sends the admin name and password as user authentication and returns only the Token
            // from the answer; that token is the first argument of every other call in this class,
            // and any fault from the login propagates to the caller.
            return client.login(new login() { Authentication = new userAuthenticationType() { LoginName = adminName, Password = adminPass } }).Token;
        }

        /// <summary>
        /// Keeps the session alive
        /// </summary>
        /// <param name="token">The SessionToken</param>
        public void KeepSessionAlive(sessionTokenType token)
        {
            // Does nothing at all when there is no proxy, no token or the channel is not in the
            // Opened state, so it can be called from a timer without first checking the
            // connection.
            if (client != null && token != null && client.State == System.ServiceModel.CommunicationState.Opened)
            {
                keepSessionAlive request = new keepSessionAlive();
                client.keepSessionAlive(token, request);
            }
        }

        /// <summary>
        /// Logout this specified session
        /// </summary>
        /// <param name="token">The SessionToken</param>
        public void Logout(sessionTokenType token)
        {
            // Unlike KeepSessionAlive there is no guard here; the call is sent even when the
            // channel state is not Opened.
            client.logout(token, new logout());
        }

        #endregion

        #region Ux Management

        /// <summary>
        /// Creates a user on the device
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="name">The name (uid) of our user on the external LDAP directory service</param>
        /// <param name="domain">The domain (cn) of our user on the external LDAP directory service</param>
        public void CreateUser(sessionTokenType token, string name, string domain)
        {
            // The user is registered with server type LDAP; ServerTypeSpecified must be true or
            // XmlSerializer leaves the ServerType element out of the request.
            createUser request = new createUser() { UserInfo = new userInfoType() { Name = name, Domain = domain, ServerTypeSpecified = true, ServerType = serverTypeNameType.LDAP } };
            createUserResponse result = client.createUser(token, request);
            // Only OperationFailed raises an error, so any other result value is treated as a
            // successful creation.
            if (result.Result == operationResultType.OperationFailed)
            {
                throw new Exception("CreateUser: " + result.Result.ToString());
            }
        }

        /// <summary>
        /// Gets userId on a device
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="userName">The username</param>
        /// <param name="domain">The domain name</param>
        public int GetUserIdOnDevice(sessionTokenType token, string userName, string domain)
        {
            // Each call fetches the full user list from the device and searches it locally;
            // nothing is cached between calls.
            getUserListResponse response = client.getUserList(token, new getUserList());
            if (response == null) { Logger.General().Error(ip, "response == null userName=" + userName); }
            if (response.UserList == null) { Logger.General().Error(ip, "response.UserList == null userName=" + userName); }
            // Starts at 0 and stays 0 when no user matches; int.TryParse also leaves 0 when the
            // matched UserID is not a whole number, so 0 means both "not found" and "unparseable".
            int userId = 0;
            foreach (basicUserInfoType userInfo in response.UserList)
            {
                // Name and domain are both compared after ToLower, so "Anna"/"CORP" matches
                // "anna"/"corp"; the first match ends the search.
                if (userInfo.Name.ToLower() == userName.ToLower() && userInfo.Domain.ToLower() == domain.ToLower())
                {
                    int.TryParse(userInfo.UserID, out userId);
                    break;
                }
            }
            return userId;
        }

        /// <summary>
        /// Returns the list of users on device
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <returns></returns>
        public List<basicUserInfoType> GetUsersOnDevice(sessionTokenType token)
        {
            List<basicUserInfoType> users = new List<basicUserInfoType>();
            // Copies the device's UserList array into a new list so the caller can add or remove
            // entries without touching the response object.
            foreach (basicUserInfoType userInfo in client.getUserList(token, new getUserList()).UserList)
            {
                users.Add(userInfo);
            }
            return users;
        }

        #endregion

        #region Account Management

        /// <summary>
        /// Returns the users balance
        /// </summary>
        /// <param name="token"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetUserBalance(sessionTokenType token, int id)
        {
            // The quota is looked up by the numeric user ID, sent as its decimal string.
            getAllQuota request = new getAllQuota()
            {
                Owner = new ownerUserType()
                {
                    ID = id.ToString()
                }
            };
            // The balance string from the device is in major units and is converted back to the
            // smallest unit, matching what SetUserBalance sends.
            decimal balance = decimal.Parse(client.getAllQuota(token, request).Quota.Total.Balance, NumberStyles.Number, CultureInfo.InvariantCulture);
            // Scales the major-unit balance by 10 to the digit count, never less than 0 digits,
            // and rounds; with 2 digits "12.34" gives 1234, and "12.345" gives 1234.5, which
            // decimal Math.Round turns into 1234 because it rounds halves to the even neighbour.
            return (int)Math.Round(balance * (decimal)Math.Pow(10, Math.Max(0, CurrencyDigitsAfterDecimal())));
        }

        /// <summary>
        /// Sets the user balance
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="id">The UserId</param>
        /// <param name="balance">The balance you want to set (in cents)</param>
        public void SetUserBalance(sessionTokenType token, int id, int balance)
        {
            // The quota block is enabled, the balance is formatted from smallest units (1234 with
            // 2 digits becomes "12.34"), and the quota field is always set to the formatted zero.
            setAllQuota request = new setAllQuota()
            {
                Owner = new ownerUserType() { ID = id.ToString() },
                Quota = new quotaCategoryType() { Total = new quotaType() { Enable = true, Balance = FormatCurrency(balance), Quota = FormatCurrency(0) } }
            };
            setAllQuotaResponse response = client.setAllQuota(token, request);
            // Only OperationFailed raises an error; any other result leaves the new balance as
            // accepted.
            if (response.Result == operationResultType.OperationFailed)
            {
                throw new Exception("SetUserBalance: " + response.Result.ToString());
            }
        }

        /// <summary>
        /// Disables the user balance
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="id">The UserId</param>
        public void DisableUserBalance(sessionTokenType token, int id)
        {
            // Switches the total quota off and writes formatted zeros for both balance and quota,
            // so a later SetUserBalance re-enables it with a fresh balance.
            setAllQuota request = new setAllQuota()
            {
                Owner = new ownerUserType() { ID = id.ToString() },
                Quota = new quotaCategoryType() { Total = new quotaType() { Enable = false, Balance = FormatCurrency(0), Quota = FormatCurrency(0) } }
            };
            setAllQuotaResponse response = client.setAllQuota(token, request);
            if (response.Result == operationResultType.OperationFailed)
            {
                throw new Exception("DiasbleUserBalance: " + response.Result.ToString());
            }
        }

        /// <summary>
        /// Sets the prices on the device
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="ebxPrices">The prices</param>
        public void SetPrices(sessionTokenType token, EbxPrices ebxPrices, bool isAutoConfig)
        {
            // Start and end of price setting are logged only in auto-configuration runs; manual
            // calls stay silent unless the call fails.
            if (isAutoConfig)
            {
                Logger.General().Info(ip, "Setting prices");
            }

            // ItemElementName tells XmlSerializer which choice element Item is written as, here
            // LocalQuota; TypeSpecified follows isAutoConfig, so the JobQuota type element is only
            // sent in auto-configuration runs.
            setQuotaManagementSetting request = new setQuotaManagementSetting()
            {
                QuotaManagementSetting = new quotaManagementSettingType()
                {
                    ItemElementName = ItemChoiceType.LocalQuota,
                    Item = new jobQuotaType()
                    {
                        Enable = true,
                        Type = quotaTypeNameType.JobQuota,
                        TypeSpecified = isAutoConfig,
                        Print = new printQuotaType()
                        {
                            Black = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.BlackSmall),
                                Large = FormatCurrency(ebxPrices.BlackLarge)
                            },
                            FullColor = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.FullColorSmall),
                                Large = FormatCurrency(ebxPrices.FullColorLarge)
                            },
                            TwinColor = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.TwinColorSmall),
                                Large = FormatCurrency(ebxPrices.TwinColorLarge)
                            },
                            MonoColor = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.MonoColorSmall),
                                Large = FormatCurrency(ebxPrices.MonoColorLarge)
                            }
                        },
                        Scan = new scanQuotaType()
                        {
                            BlackScan = FormatCurrency(ebxPrices.BlackScan),
                            ColorScan = FormatCurrency(ebxPrices.ColorScan)
                        }
                    }
                }
            };

            // A fault from the service propagates unchanged; only an OperationFailed result is
            // turned into the "SetPrices failed." exception.
            setQuotaManagementSettingResponse response = client.setQuotaManagementSetting(token, request);
            if (response.Result == operationResultType.OperationFailed)
            {
                throw new Exception("SetPrices failed. " + response.Result.ToString());
            }

            if (isAutoConfig)
            {
                Logger.General().Info(ip, "Setting prices done");
            }
        }

        /// <summary>
        /// Sets the prices on the device for eco mode
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="ebxPrices">The prices</param>
        public void SetPricesForEco(sessionTokenType token, EbxPrices ebxPrices, bool isAutoConfig)
        {
            // Unlike SetPrices this method logs start and end on every call, regardless of
            // isAutoConfig.
            Logger.General().Info(ip, "Setting prices (eco)");

            // Builds the same local job quota as SetPrices and adds ErasableBlue small and large
            // prices; TypeSpecified again follows isAutoConfig.
            setQuotaManagementSetting request = new setQuotaManagementSetting()
            {
                QuotaManagementSetting = new quotaManagementSettingType()
                {
                    ItemElementName = ItemChoiceType.LocalQuota,
                    Item = new jobQuotaType()
                    {
                        Enable = true,
                        Type = quotaTypeNameType.JobQuota,
                        TypeSpecified = isAutoConfig,
                        Print = new printQuotaType()
                        {
                            Black = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.BlackSmall),
                                Large = FormatCurrency(ebxPrices.BlackLarge)
                            },
                            FullColor = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.FullColorSmall),
                                Large = FormatCurrency(ebxPrices.FullColorLarge)
                            },
                            TwinColor = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.TwinColorSmall),
                                Large = FormatCurrency(ebxPrices.TwinColorLarge)
                            },
                            MonoColor = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.MonoColorSmall),
                                Large = FormatCurrency(ebxPrices.MonoColorLarge)
                            },
                            ErasableBlue = new sizeQuotaType()
                            {
                                Small = FormatCurrency(ebxPrices.ErasableBlueSmall),
                                Large = FormatCurrency(ebxPrices.ErasableBlueLarge)
                            }
                        },
                        Scan = new scanQuotaType()
                        {
                            BlackScan = FormatCurrency(ebxPrices.BlackScan),
                            ColorScan = FormatCurrency(ebxPrices.ColorScan)
                        }
                    }
                }
            };

            setQuotaManagementSettingResponse response = client.setQuotaManagementSetting(token, request);
            if (response.Result == operationResultType.OperationFailed)
            {
                // The message text carries "(eco)" so the caller can tell this failure from one in
                // SetPrices.
                throw new Exception("SetPrices (eco) failed. " + response.Result.ToString());
            }
            Logger.General().Info(ip, "Setting prices (eco) done");
        }

        #endregion

        #region Device Management

        /// <summary>
        /// Gets the BasicDeviceInfo
        /// </summary>
        /// <param name="token">The SessionToken</param>
        public getBasicDeviceInfoResponse GetBasicDeviceInfo(sessionTokenType token)
        {
            // Passes the response object through unchanged; the caller reads the fields it needs.
            return client.getBasicDeviceInfo(token, new getBasicDeviceInfo());
        }

        /// <summary>
        /// Gets the DeviceStatus
        /// </summary>
        /// <param name="token">The SessionToken</param>
        public getDeviceStatusResponse GetDeviceStatus(sessionTokenType token)
        {
            // Passes the status response through unchanged, with no check of its Result.
            return client.getDeviceStatus(token, new getDeviceStatus());
        }

        #endregion

        #region Role Management

        /// <summary>
        /// Removes all roles
        /// </summary>
        /// <param name="token">The SessionToken</param>
        public int RemoveAllRoles(sessionTokenType token)
        {
            // Counts every role name the device listed, including names whose deletion threw,
            // because the empty catch swallows the error and the increment runs after the try.
            int count = 0;
            // Role names come from one getRoleNames call made before any deletion, so deleting
            // does not change the list being walked.
            foreach (string roleName in client.getRoleNames(token, new getRoleNames()).NameList)
            {
                try
                {
                    Logger.General().Info(ip, "Removing now " + roleName);
                    client.deleteRole(token, new deleteRole() { RoleName = roleName });
                }
                catch
                {
                }
                count++;
            }
            Logger.General().Info(ip, "all old roles deleted");
            return count;
        }

        /// <summary>
        /// Updates the roles
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="allPermissions">The permission names to create</param>
        public bool UpdateRoles(sessionTokenType token, IEnumerable<string> allPermissions, bool noColorRole)
        {
            // Every existing role is deleted first, with errors ignored per role, so the device
            // holds only the roles created below once this finishes.
            foreach (string roleName in client.getRoleNames(token, new getRoleNames()).NameList)
            {
                try
                {
                    client.deleteRole(token, new deleteRole() { RoleName = roleName });
                }
                catch
                {
                }
            }
            Logger.General().Info(ip, "all old roles deleted");

            // One role is created per permission name; a failure for one permission is logged and
            // the loop carries on with the next.
            foreach (string permission in allPermissions)
            {
                try
                {
                    if (noColorRole)
                    {
                        // The comparison is exact and case-sensitive, so only the permission named
                        // "ColorPrint" is skipped when noColorRole is set.
                        if (permission != "ColorPrint")
                        {
                            CreateRole(token, permission);
                        }
                        else
                        {
                            Logger.General().Info(ip, "BW device. Don't create color role");
                        }
                    }
                    else
                    {
                        CreateRole(token, permission);
                    }
                }
                catch (Exception ex)
                {
                    Logger.General().Error(ip, "can not create role '{0}' > {1}", permission, ex.Message);
                }
            }

            Logger.General().Info(ip, "new roles created");

            // after roles are known set the ldap role mapping file
            return SetLdapRoleMapping(token);
        }

        private void CreateRole(sessionTokenType token, string permission)
        {
            // The privilege holds the permission under its plain name and enabled; ToString on a
            // string returns the same text.
            nameEnableType permissionObj = new nameEnableType() { Name = permission.ToString(), Enable = true };

            // The role name is the permission with the prefix "eF_", so "ColorPrint" becomes role
            // "eF_ColorPrint"; each role carries one privilege with this one permission.
            createRole request = new createRole()
            {
                RoleSetting = new roleSettingType()
                {
                    Name = "eF_" + permission.ToString(),
                    Privilege = new privilegeType[] { new privilegeType { Permission = new nameEnableType[] { permissionObj } } }
                }
            };

            // An OperationFailed answer is thrown with only the result name as message;
            // UpdateRoles catches it and logs it per permission.
            createRoleResponse result = client.createRole(token, request);
            if (result.Result == operationResultType.OperationFailed)
            {
                throw new Exception(result.Result.ToString());
            }
        }

        private bool SetLdapRoleMapping(sessionTokenType token)
        {
            // The mapping text comes from the embedded Storage.LDAP_Role_Mapping resource, is
            // turned into bytes with Encoding.Default and replaces the device file named
            // "LDAP_Role.xml" through the Overwrite method.
            importRoleInfoFile request = new importRoleInfoFile()
            {
                FileName = "LDAP_Role.xml",
                MethodType = importMethodNameType.Overwrite,
                RoleInfo = Encoding.Default.GetBytes(Storage.LDAP_Role_Mapping)
            };

            importRoleInfoFileResponse result = client.importRoleInfoFile(token, request);
            // The method either returns true or throws, so UpdateRoles reports success with true
            // and failure only by exception.
            if (result.Result == operationResultType.OperationFailed)
            {
                Logger.General().Error(ip, "import of role mapping file is failed");
                throw new Exception("SetLdapRoleMapping: " + result.Result.ToString());
            }
            else
            {
                Logger.General().Info(ip, "role mapping file successfully imported");
                return true;
            }
        }

        #endregion

        #region Log Management

        /// <summary>
        /// Gets logs for a specified workflow id
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="workflowID">The workflow id</param>
        /// <returns></returns>
        public operationLogType GetLogForWorkflowId(sessionTokenType token, string workflowID)
        {
            // Filters the log by the single key "WorkflowId" with one value and returns the
            // OperationLog part of the answer.
            return this.client.getLog(token, new getLog() { RetrievalFilter = new searchKeyType[] { new searchKeyType() { Key = "WorkflowId", Value = new string[] { workflowID } } } }).Log.OperationLog;
        }

        /// <summary>
        /// Gets logs for the specified workflow ids
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="workflowIDs">The workflow ids</param>
        /// <returns></returns>
        public operationLogType GetLogsForWorkflows(sessionTokenType token, List<string> workflowIDs)
        {
            // All given IDs go as several values of one "WorkflowId" filter key, so a single
            // request returns the logs of every listed workflow.
            return client.getLog(token, new getLog() { RetrievalFilter = new searchKeyType[] { new searchKeyType() { Key = "WorkflowId", Value = workflowIDs.ToArray() } } }).Log.OperationLog;
        }

        public workflowType[] GetAllWorkflows(sessionTokenType token)
        {
            // Returns the device's workflow array as sent, without a Result check.
            return client.getAllWorkflow(token, new getAllWorkflow()).WorkflowList;
        }

        public workflowType[] GetWorkflow(sessionTokenType token, string workflowID)
        {
            getWorkflow request = new getWorkflow();
            request.WorkflowId = workflowID;
            // The workflow ID goes on the request object and the WorkflowList of the answer is
            // returned as is.
            return client.getWorkflow(token, request).WorkflowList;
        }

        public operationResultType endWorkflow(sessionTokenType token, string workflowID)
        {
            endWorkflow request = new endWorkflow();
            request.WorkflowId = workflowID;
            // Returns the device's result value instead of throwing, so the caller decides how to
            // treat OperationFailed.
            return client.endWorkflow(token, request).Result;
        }

        public operationResultType suspendWorkflow(sessionTokenType token, string workflowID)
        {
            suspendWorkflow request = new suspendWorkflow();
            request.WorkflowId = workflowID;
            // Like endWorkflow, the result is handed back rather than checked.
            return client.suspendWorkflow(token, request).Result;
        }

        public operationLogType GetLogsForId(sessionTokenType token, int idStart, int? idEnd)
        {
            // The filter value is the start ID alone, or "start-end" when an end is given and
            // positive; 100 with 150 gives "100-150", while 100 with null or 0 gives "100".
            string idString = idStart.ToString() ?? "";
            if (idEnd != null && idEnd > 0)
            {
                idString = idStart.ToString() + "-" + idEnd.ToString();
            }
            // Besides the ID range, the request restricts log types to Print, Scan, FaxSent and
            // Erase.
            return this.client.getLog(token, new getLog() { LogType = new logNameType[] { logNameType.Print, logNameType.Scan, logNameType.FaxSent, logNameType.Erase }, RetrievalFilter = new searchKeyType[] { new searchKeyType() { Key = "Id", Value = new string[] { idString } } } }).Log.OperationLog;
        }

        public operationLogType GetLogsAfterDate(sessionTokenType token, DateTime registeredTime)
        {
            // The time is converted to UTC and written with quoted literal separators as
            // year-month-day, a literal T, 24-hour time and a literal Z, which is then sent as the
            // RegisteredTime filter value.
            string registeredTimeString = registeredTime.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
            return this.client.getLog(token, new getLog() { RetrievalFilter = new searchKeyType[] { new searchKeyType() { Key = "RegisteredTime", Value = new string[] { registeredTimeString } } } }).Log.OperationLog;
        }

        #endregion

        #region Subscription

        public List<string> GetDeviceEventsSubscription(sessionTokenType token)
        {
            List<string> result = new List<string>();

            // Collects the addresses of all device-event subscriptions into one list; entries
            // without subscription info or address list are skipped, and empty or repeated
            // addresses are added only once.
            foreach (deviceEventListSubscriptionInfoType subscription in client.getAllDeviceEventSubscriptionInfo(token, new getAllDeviceEventSubscriptionInfo()))
            {
                if (subscription.SubscriptionInfo != null && subscription.SubscriptionInfo.AddressList != null)
                {
                    foreach (string currentAddress in subscription.SubscriptionInfo.AddressList)
                    {
                        if (!string.IsNullOrEmpty(currentAddress) && !result.Contains(currentAddress))
                        {
                            result.Add(currentAddress);
                        }
                    }
                }
            }

            return result;
        }


        public List<string> GetUserEventsSubscription(sessionTokenType token)
        {
            List<string> result = new List<string>();

            // Same collection as the device-event version, here over user-event subscriptions,
            // giving unique non-empty addresses in the order first seen.
            foreach (userEventListSubscriptionInfoType subscription in client.getAllUserEventSubscriptionInfo(token, new getAllUserEventSubscriptionInfo()))
            {
                if (subscription.SubscriptionInfo != null && subscription.SubscriptionInfo.AddressList != null)
                {
                    foreach (string currentAddress in subscription.SubscriptionInfo.AddressList)
                    {
                        if (!string.IsNullOrEmpty(currentAddress) && !result.Contains(currentAddress))
                        {
                            result.Add(currentAddress);
                        }
                    }
                }
            }

            return result;
        }


        public List<string> GetWorkflowEventsSubscription(sessionTokenType token)
        {
            List<string> result = new List<string>();

            // Same collection again for workflow-event subscriptions.
            foreach (workflowEventListSubscriptionInfoType subscription in client.getAllWorkflowEventSubscriptionInfo(token, new getAllWorkflowEventSubscriptionInfo()))
            {
                if (subscription.SubscriptionInfo != null && subscription.SubscriptionInfo.AddressList != null)
                {
                    foreach (string currentAddress in subscription.SubscriptionInfo.AddressList)
                    {
                        if (!string.IsNullOrEmpty(currentAddress) && !result.Contains(currentAddress))
                        {
                            result.Add(currentAddress);
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Seven device event names; this same array is sent by both SubscribeDeviceEvents and
        /// RenewDeviceEventsSubscription, so a renewal covers exactly the events of the original
        /// subscription.
        /// </summary>
        deviceEventNameType[] deviceEvents = new deviceEventNameType[] { deviceEventNameType.ErrorStatus, deviceEventNameType.FatalRebootStatus, deviceEventNameType.FatalStatus, deviceEventNameType.InformationStatus, deviceEventNameType.MaintenanceStatus, deviceEventNameType.PowerStatus, deviceEventNameType.WarningStatus };
        /// <summary>
        /// Thirteen user event names, shared by the user subscribe and renew requests.
        /// </summary>
        userEventNameType[] userEvents = new userEventNameType[] { userEventNameType.LogIn, userEventNameType.LogOut, userEventNameType.AccountLocked, userEventNameType.AuthenticationError, userEventNameType.DepartmentDeletion, userEventNameType.DepartmentInfoUpdate, userEventNameType.GroupDeletion, userEventNameType.GroupInfoUpdate, userEventNameType.NewDepartmentCreation, userEventNameType.NewGroupCreation, userEventNameType.NewUserCreation, userEventNameType.UserDeletion, userEventNameType.UserInfoUpdate };
        /// <summary>
        /// Seven workflow event names, shared by the workflow subscribe and renew requests.
        /// </summary>
        workflowEventNameType[] workflowEvents = new workflowEventNameType[] { workflowEventNameType.Complete, workflowEventNameType.Pause, workflowEventNameType.Processing, workflowEventNameType.Ready, workflowEventNameType.Reserved, workflowEventNameType.Running, workflowEventNameType.Suspend };

        public void SubscribeDeviceEvents(sessionTokenType token, string[] addressList)
        {
            // Subscribes every address in addressList to all seven device events in one request.
            subscribeDeviceEvent request = new subscribeDeviceEvent() { EventNameList = deviceEvents, SubscriptionInfo = new subscriptionInfoType() { AddressList = addressList } };
            if (client.subscribeDeviceEvent(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to subscribe device events");
            }
        }

        public void SubscribeUserEvents(sessionTokenType token, string[] addressList)
        {
            // Subscribes the addresses to all thirteen user events.
            subscribeUserEvent request = new subscribeUserEvent() { EventNameList = userEvents, SubscriptionInfo = new subscriptionInfoType() { AddressList = addressList } };
            if (client.subscribeUserEvent(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to subscribe user events");
            }
        }

        public void SubscribeWorkflowEvents(sessionTokenType token, string[] addressList)
        {
            // Subscribes the addresses to all seven workflow events.
            subscribeWorkflowEvent request = new subscribeWorkflowEvent() { EventNameList = workflowEvents, SubscriptionInfo = new subscriptionInfoType() { AddressList = addressList } };
            if (client.subscribeWorkflowEvent(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to subscribe workflow events");
            }
        }

        public void RenewDeviceEventsSubscription(sessionTokenType token, string[] addressList)
        {
            // Renewal sends the same event list and addresses as the subscribe call; only
            // OperationFailed raises an error.
            renewDeviceEventSubscription request = new renewDeviceEventSubscription() { EventNameList = deviceEvents, SubscriptionInfo = new subscriptionInfoType() { AddressList = addressList } };
            if (client.renewDeviceEventSubscription(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to renew subscription of device events");
            }
        }

        public void RenewUserEventsSubscription(sessionTokenType token, string[] addressList)
        {
            // Renews the user-event subscription with the same thirteen events.
            renewUserEventSubscription request = new renewUserEventSubscription() { EventNameList = userEvents, SubscriptionInfo = new subscriptionInfoType() { AddressList = addressList } };
            if (client.renewUserEventSubscription(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to renew subscription of user events");
            }
        }

        public void RenewWorkflowEventsSubscription(sessionTokenType token, string[] addressList)
        {
            // Renews the workflow-event subscription with the same seven events.
            renewWorkflowEventSubscription request = new renewWorkflowEventSubscription() { EventNameList = workflowEvents, SubscriptionInfo = new subscriptionInfoType() { AddressList = addressList } };
            if (client.renewWorkflowEventSubscription(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to renew subscription of workflow events");
            }
        }

        public void UnsubscribeDeviceEvents(sessionTokenType token, string[] addressList)
        {
            // Unsubscribing sends only the addresses; no event names are listed.
            unsubscribeDeviceEvent request = new unsubscribeDeviceEvent() { AddressList = addressList };
            if (client.unsubscribeDeviceEvent(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to unsubscribe device events");
            }
        }

        public void UnsubscribeUserEvents(sessionTokenType token, string[] addressList)
        {
            // Removes the user-event subscription for the given addresses.
            unsubscribeUserEvent request = new unsubscribeUserEvent() { AddressList = addressList };
            if (client.unsubscribeUserEvent(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to unsubscribe user events");
            }
        }

        public void UnsubscribeWorkflowEvents(sessionTokenType token, string[] addressList)
        {
            // Removes the workflow-event subscription for the given addresses.
            unsubscribeWorkflowEvent request = new unsubscribeWorkflowEvent() { AddressList = addressList };
            if (client.unsubscribeWorkflowEvent(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to unsubscribe workflow events");
            }
        }
        #endregion

        /// <summary>
        /// Sets the directory service
        /// </summary>
        /// <param name="token">The SessionToken</param>
        /// <param name="name">The name of the directory service</param>
        /// <param name="id">The id of the directory service</param>
        /// <param name="serverIp">The directory service ip</param>
        /// <param name="serverLdapPort">The directory service port</param>
        /// <param name="sslPort">The directory service ssl port</param>
        /// <param name="enableSsl">Is ssl enabled?</param>
        /// <param name="searchBase">The search base of this directory service</param>
        /// <param name="userName">The username for logging in onto this directory service</param>
        /// <param name="password">The password for logging in onto this directory service</param>
        /// <param name="extraLogging">Extra Logging</param>
        public void SetDirectoryService(sessionTokenType token, string name, int id, string serverIp, int serverLdapPort, int sslPort, bool enableSsl, string searchBase, string userName, string password, bool extraLogging)
        {
            Logger.General().Info(ip, "Setting directoryService");
            // Reads the current directory service list so that the new entry is merged into it and
            // the other entries are written back unchanged.
            getNetworkSetting networkSettingRequest = new getNetworkSetting();
            networkSettingRequest.NameList = new string[] { "DirectoryServiceList" };
            // Every returned setting is cast to directoryServiceListType, and only the first list
            // is used from here on.
            directoryServiceListType[] directoryServiceLists = Array.ConvertAll<abstractNetworkSettingType, directoryServiceListType>(client.getNetworkSetting(token, networkSettingRequest), item => (directoryServiceListType)item);
            directoryServiceType[] directoryServices = directoryServiceLists[0].DirectoryService;
            Logger.General().Info(ip, "Found " + directoryServices.Length + " existing directory service(s).");

            #region get correct id from existing directory services by name if exists 
            // currentId is the ID value written into the entry, while id is reused as the array
            // position; when an entry with the same name exists, currentId takes its ID and id its
            // position, so that entry is replaced in place, and with several equal names the last
            // one wins.
            int currentId = id;
            int position = 0;
            // Example: entries "A" with ID 1 at position 0 and "B" with ID 2 at position 1, name
            // "B" and id 5 give currentId 2 and position 1, so entry B is overwritten.
            foreach (directoryServiceType directoryService in directoryServices)
            {
                if (directoryService.Name == name)
                {
                    Logger.General().Info(ip, "Found " + name + " at ID " + directoryService.ID + ". Will use now this ID");
                    currentId = directoryService.ID;
                    id = position;
                }
                position++;
            }
            #endregion

            #region resize of directoryServiceType when not found
            // Grows the array only when position id lies past its end; with length 2 and id 4 it
            // becomes length 5, slots 2 and 3 stay null and slot 4 receives the entry.
            if (directoryServices.Length < (id + 1))
            {
                Array.Resize(ref directoryServices, id + 1);
            }
            #endregion

            #region prepare directoryserventry
            directoryServiceType dstentry = new directoryServiceType();
            dstentry.Name = name;
            dstentry.IPAddress = serverIp;
            dstentry.PortNumber = serverLdapPort;
            dstentry.SSLPortNumber = sslPort;
            dstentry.SearchBase = searchBase;
            dstentry.UserName = userName;
            dstentry.Password = password;
            // Search timeout is fixed at 5, and SSL, when enabled, uses the Client certificate
            // type rather than being simply switched on.
            dstentry.SearchTimeout = 5;
            dstentry.EnableSSL = enableSsl ? sSLCertType.Client : sSLCertType.Disable;
            dstentry.Authentication = directoryServiceAuthenticationMethodNameType.SimpleBind;
            // WindowsServerSpecified must be true or XmlSerializer would leave the false value out
            // of the request.
            dstentry.WindowsServer = false;
            dstentry.WindowsServerSpecified = true;
            dstentry.ID = currentId;
            // The entry is sent as the default directory service.
            dstentry.Default = true;
            dstentry.AuthAttribute = new authenticationAttributeType();
            // The attribute names set here, such as "eBMUserCard" and "eBMUserPIN", are the same
            // ones SetSecurity later names for card and PIN lookup.
            dstentry.AuthAttribute.UserName = "uid";
            dstentry.AuthAttribute.EmailAddress = "mail";
            dstentry.AuthAttribute.CardInformation = "eBMUserCard";
            dstentry.AuthAttribute.PINcode = "eBMUserPIN";
            dstentry.AuthAttribute.FromName = "uid";

            dstentry.SearchAttribute = new searchAttributeType();
            dstentry.SearchAttribute.EMailAddress = "mail";
            #endregion

            // Putting the entry and the array back into the list means the request carries all
            // existing services plus the new or replaced one.
            directoryServices[id] = dstentry;
            directoryServiceLists[0].DirectoryService = directoryServices;

            #region debug logging
            if (extraLogging)
            {
                // The password is masked only for the log text and restored before the request is
                // sent, so this order must stay as it is.
                dstentry.Password = "*****";
                Logger.General().Info(ip, ObjectToXml(directoryServiceLists));
                dstentry.Password = password;
            }
            #endregion

            #region Execute set method
            // Stays null until one of the two send attempts returns; an exception in the retry
            // propagates to the caller.
            setNetworkSettingResponse response = null;
            try
            {
                // Any exception from the first attempt, not only a fault, leads to the single
                // retry below.
                response = client.setNetworkSetting(token, directoryServiceLists);

            }
            catch (Exception ex)
            {
                Logger.General().Error(ip, "Error at setting directory service " + ex);
                Logger.General().Error(ip, "Trying again without WindowsServerSpecified and AuthAttribute");
                // retryEntry, retryServices and retryLists are the same objects as dstentry,
                // directoryServices and directoryServiceLists, so this retry changes the original
                // request rather than a copy.
                directoryServiceType retryEntry = dstentry;
                // Clearing the Specified flag drops the WindowsServer element, and a null
                // AuthAttribute drops the whole attribute-mapping block from the request.
                retryEntry.WindowsServerSpecified = false;
                retryEntry.AuthAttribute = null;
                directoryServiceType[] retryServices = directoryServices;
                retryServices[id] = retryEntry;
                directoryServiceListType[] retryLists = directoryServiceLists;
                retryLists[0].DirectoryService = retryServices;

                if (extraLogging)
                {
                    retryEntry.Password = "*****";
                    Logger.General().Info(ip, "d1WorkArround=" + ObjectToXml(retryLists));
                    retryEntry.Password = password;
                }

                response = client.setNetworkSetting(token, retryLists);
            }

            // Only OperationFailed from whichever attempt answered turns into an exception.
            if (response.Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to set directory service");
            }
            Logger.General().Info(ip, "Setting directoryService done");
            #endregion
        }

        /// <summary>
        /// Disabled the MDS mode
        /// </summary>
        /// <param name="token">The SessionToken</param>
        public void DisabledMDS(sessionTokenType token)
        {
            Logger.General().Info(ip, "Disable MDS mode");
            // Turns off both MDS mode and its display visualization in one request.
            setMDSSetting request = new setMDSSetting();
            request.MDSSetting = new mDSSettingType();
            request.MDSSetting.Enable = false;
            request.MDSSetting.EnableDisplayVisualization = false;
            if (client.setMDSSetting(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("Disable MDS mode failed");
            }
            Logger.General().Info(ip, "Disable MDS mode done");
        }

        public void SetSecurity(
            sessionTokenType token,
            bool extraLogging,
            bool debug,
            bool debug2,
            bool cardAutoChangeLoginUser,
            bool cardEnableGuidanceScreen,
            bool enablePinAuth,
            bool rbacSsl,
            bool authDeletePrintjob,
            string ldapName,
            string ldapNameRbac
            )
        {
            Logger.General().Info(ip, "Setting security");

            #region get correct ldap id by name
            // These defaults apply when the named directory services are not found on the device:
            // 1 for the main LDAP server and 2 for role-based access.
            int ldapId = 1;
            int ldapIdRbac = 2;
            getNetworkSetting networkSettingRequest = new getNetworkSetting();
            networkSettingRequest.NameList = new string[] { "DirectoryServiceList" };
            directoryServiceListType[] directoryServiceLists = Array.ConvertAll<abstractNetworkSettingType, directoryServiceListType>(client.getNetworkSetting(token, networkSettingRequest), item => (directoryServiceListType)item);
            // Each entry is tested against both names, so one entry may supply both IDs; with
            // repeated names the last match wins.
            foreach (directoryServiceType directoryService in directoryServiceLists[0].DirectoryService)
            {
                if (directoryService.Name == ldapName)
                {
                    Logger.General().Info(ip, "Found " + ldapName + " at ID " + directoryService.ID + ". Will use now this ID.");
                    ldapId = directoryService.ID;
                }

                if (directoryService.Name == ldapNameRbac)
                {
                    Logger.General().Info(ip, "Found " + ldapNameRbac + " at ID " + directoryService.ID + ". Will use now this ID for RBAC.");
                    ldapIdRbac = directoryService.ID;
                }
            }
            #endregion

            #region prepare security settings (main configuration)
            // The array has a single element and only that element is sent, as the request's
            // SecuritySetting.
            authenticationSettingType[] auths = new authenticationSettingType[1];
            auths[0] = new authenticationSettingType();
            // Users log in against LDAP.
            auths[0].UserAuthenticationMode = userAuthenticationModeNameType.LDAPAuthentication;

            auths[0].UserAuthentication = new userAuthenticationSettingType();
            // Automatic release on login, credential caching and one-time users are all switched
            // off.
            auths[0].UserAuthentication.AutoReleaseOnLogin = false;
            auths[0].UserAuthentication.AutoReleaseOnLoginSpecified = true;
            auths[0].UserAuthentication.Cache = new cacheSettingType();
            auths[0].UserAuthentication.Cache.Enable = false;

            auths[0].UserAuthentication.OneTimeUser = new oneTimeUserSettingType();
            auths[0].UserAuthentication.OneTimeUser.Enable = false;

            // The debug flag adds functional user authentication; without it the element is left
            // out.
            if (debug)
            {
                auths[0].UserAuthentication.EnableFunctionalUserAuthentication = true;
                auths[0].UserAuthentication.EnableFunctionalUserAuthenticationSpecified = true;
            }
            // Chooses whether a user's print jobs are deleted or printed; the choice is passed
            // straight through as the PrintJob value.
            if (authDeletePrintjob)
            {
                auths[0].UserAuthentication.PrintJob = printJobProcessingForUserType.Delete;
            }
            else
            {
                auths[0].UserAuthentication.PrintJob = printJobProcessingForUserType.Print;
            }

            // Guest login is disabled, with the Specified flag set so the false value is actually
            // sent.
            auths[0].UserAuthentication.EnableGuestUser = false;
            auths[0].UserAuthentication.EnableGuestUserSpecified = true;

            // RBAC
            auths[0].UserAuthentication.RoleBasedAccess = new roleAuthenticationSettingType();
            auths[0].UserAuthentication.RoleBasedAccess.Enable = true;
            // When rbacSsl is true, role-based access uses the primary directory ID (ldapId);
            // otherwise it uses the ID found for ldapNameRbac (ldapIdRbac).
            if (rbacSsl)
            {
                auths[0].UserAuthentication.RoleBasedAccess.LDAPServer = ldapId;
            }
            else
            {
                auths[0].UserAuthentication.RoleBasedAccess.LDAPServer = ldapIdRbac;
            }
            auths[0].UserAuthentication.RoleBasedAccess.LDAPServerSpecified = true;

            // LDAP
            auths[0].UserAuthentication.LDAPAuthentication = new lDAPAuthenticationSettingType();
            // The primary LDAP server and the single LDAP entry both use ldapId, with "uid" as
            // attribute and OtherServer as server type.
            auths[0].UserAuthentication.LDAPAuthentication.PrimaryLDAPServerID = ldapId;
            auths[0].UserAuthentication.LDAPAuthentication.PrimaryLDAPServerIDSpecified = true;
            auths[0].UserAuthentication.LDAPAuthentication.LDAP = new lDAPSettingType[1];
            auths[0].UserAuthentication.LDAPAuthentication.LDAP[0] = new lDAPSettingType();
            auths[0].UserAuthentication.LDAPAuthentication.LDAP[0].ID = ldapId;
            auths[0].UserAuthentication.LDAPAuthentication.LDAP[0].AttributeType = "uid"; // For 3600C the attribute has to be set
            auths[0].UserAuthentication.LDAPAuthentication.LDAP[0].ServerType = lDAPServerTypeNameType.OtherServer;

            // Lets the device create its own user records on login.
            auths[0].UserAuthentication.EnableUserInfoCreation = true;
            auths[0].UserAuthentication.EnableUserInfoCreationSpecified = true;

            // Single sign-on and department authentication are both off.
            auths[0].EnableSingleSignOn = false;

            auths[0].EnableDepartmentAuthentication = false;

            // CardAuthentication
            auths[0].CardAuthentication = new cardAuthenticationSettingType();
            // The two card flags come from the parameters, while card ID is always disabled; each
            // value has its Specified flag set so it is sent.
            auths[0].CardAuthentication.AutoChangeLoginUser = cardAutoChangeLoginUser;
            auths[0].CardAuthentication.AutoChangeLoginUserSpecified = true;
            auths[0].CardAuthentication.EnableCardID = false;
            auths[0].CardAuthentication.EnableCardIDSpecified = true;
            auths[0].CardAuthentication.EnableGuidanceScreen = cardEnableGuidanceScreen;
            auths[0].CardAuthentication.EnableGuidanceScreenSpecified = true;

            // The primary card server ID is always 1, while the LDAP entry below carries ldapId.
            auths[0].CardAuthentication.PrimaryCardServerID = 1;
            auths[0].CardAuthentication.PrimaryCardServerIDSpecified = true;
            auths[0].CardAuthentication.LDAP = new lDAPServerType[1];
            auths[0].CardAuthentication.LDAP[0] = new lDAPServerType();

            auths[0].CardAuthentication.LDAP[0].LDAPServerID = ldapId;
            auths[0].CardAuthentication.LDAP[0].AttributeType = "uid"; // For 3600C the attribute has to be set
            // Card numbers are looked up in the "eBMUserCard" attribute, the same name
            // SetDirectoryService writes as CardInformation.
            auths[0].CardAuthentication.LDAP[0].CardIDAttributeType = "eBMUserCard";
            auths[0].CardAuthentication.LDAP[0].ServerType = lDAPServerTypeNameType.OtherServer;

            // PinAuthentication
            auths[0].PINAuthenticationMode = pINAuthenticationModeNameType.None;
            auths[0].PINAuthenticationModeSpecified = true;
            if (enablePinAuth)
            {
                auths[0].PINAuthenticationMode = pINAuthenticationModeNameType.PIN;
                auths[0].PINAuthenticationModeSpecified = true;
                auths[0].PINAuthentication = new pINAuthenticationSettingType();

                auths[0].PINAuthentication.PrimaryPINServerID = ldapId;
                auths[0].PINAuthentication.PrimaryPINServerIDSpecified = true;
                auths[0].PINAuthentication.LDAP = new pINSettingType[1];
                auths[0].PINAuthentication.LDAP[0] = new pINSettingType();

                auths[0].PINAuthentication.LDAP[0].ID = ldapId;
                auths[0].PINAuthentication.LDAP[0].AttributeType = "uid"; // For 3600C the attribute has to be set
                // PIN values are read from "eBMUserPIN", the attribute SetDirectoryService maps as
                // PINcode.
                auths[0].PINAuthentication.LDAP[0].PINAttributeType = "eBMUserPIN";
                auths[0].PINAuthentication.LDAP[0].ServerType = lDAPServerTypeNameType.OtherServer;
            }

            // HomeDirectory
            auths[0].EnableHomeDirectory = true;
            auths[0].EnableHomeDirectorySpecified = true;

            if (debug2)
            {
                auths[0].HomeDirectory = new homeDirectorySettingType();
                auths[0].HomeDirectory.ServerTypeForUserAuth = homeDirectoryServerTypeNameType.AuthenticationServer;

                auths[0].HomeDirectory.PrimaryHomeDirectoryServerID = 0;
                auths[0].HomeDirectory.PrimaryHomeDirectoryServerIDSpecified = true;
            }

            // EmailAddressAuthenticationSetting
            auths[0].EmailAddressAuthenticationSetting = new emailAddressAuthenticationSettingType();
            // The sender address comes from the LDAP user name and cannot be edited, the sender
            // name comes from an LDAP search, and the destination restriction is "To".
            auths[0].EmailAddressAuthenticationSetting.FromAddressGetMethod = "LDAPUserName";
            auths[0].EmailAddressAuthenticationSetting.FromAddressEditable = false;
            auths[0].EmailAddressAuthenticationSetting.FromAddressEditableSpecified = true;
            auths[0].EmailAddressAuthenticationSetting.FromNameGetMethod = "SearchLDAP";
            auths[0].EmailAddressAuthenticationSetting.EmailDestinationRestriction = "To";
            // The string "bririTo" is sent as the e-mail domain name.
            auths[0].EmailAddressAuthenticationSetting.DomainName = "bririTo";
            auths[0].EmailAddressAuthenticationSetting.LDAPServer = new lDAPSettingType[1];
            auths[0].EmailAddressAuthenticationSetting.LDAPServer[0] = new lDAPSettingType();
            // The e-mail lookup uses the same ldapId server with the "uid" attribute.
            auths[0].EmailAddressAuthenticationSetting.LDAPServer[0].ID = ldapId;
            auths[0].EmailAddressAuthenticationSetting.LDAPServer[0].AttributeType = "uid"; // For 3600C the attribute has to be set
            auths[0].EmailAddressAuthenticationSetting.LDAPServer[0].ServerType = lDAPServerTypeNameType.OtherServer;

            // ExtendedPermissionSetting
            auths[0].ExtendedPermissions = new extendedPermissionSettingType();
            // Browser access and USB direct print are enabled, each with its Specified flag.
            auths[0].ExtendedPermissions.EwbAccess = true;
            auths[0].ExtendedPermissions.EwbAccessSpecified = true;
            auths[0].ExtendedPermissions.UsbDirectPrint = true;
            auths[0].ExtendedPermissions.UsbDirectPrintSpecified = true;

            setSecuritySetting request = new setSecuritySetting();
            request.SecuritySetting = auths[0];
            #endregion

            #region debug logging
            if (extraLogging)
            {
                // The full request is logged; unlike SetDirectoryService it holds no password, so
                // nothing is masked.
                Logger.General().Info(ip, ObjectToXml(request));
            }
            #endregion

            #region Execute set method
            setSecuritySettingResponse response = null;
            try
            {
                // As in SetDirectoryService, any exception here leads to one retry with a reduced
                // request.
                response = client.setSecuritySetting(token, request);
            }
            catch (Exception ex)
            {
                Logger.General().Error(ip, "Error at setting securtiy " + ex);
                Logger.General().Error(ip, "Trying again without AutoChangeLoginUser, EnableCardID, EnableGuidanceScreen, EmailAddressAuthenticationSetting, EwbAccess, UsbDirectPrint");
                setSecuritySetting retryRequest = new setSecuritySetting();
                // retrySetting is the same object as auths[0], so the retry sends the first request
                // with these fields removed rather than a separate copy.
                authenticationSettingType retrySetting = auths[0];
                // Setting the Specified flags to false drops those card and permission elements
                // from the request, and nulling the e-mail block drops it completely.
                retrySetting.CardAuthentication.AutoChangeLoginUserSpecified = false;
                retrySetting.CardAuthentication.EnableCardIDSpecified = false;
                retrySetting.CardAuthentication.EnableGuidanceScreenSpecified = false;
                retrySetting.ExtendedPermissions.EwbAccessSpecified = false;
                retrySetting.ExtendedPermissions.UsbDirectPrintSpecified = false;
                retrySetting.EmailAddressAuthenticationSetting = null;
                retryRequest.SecuritySetting = retrySetting;

                if (extraLogging)
                {
                    Logger.General().Info(ip, "secWorkarround=" + ObjectToXml(retryRequest));
                }

                response = client.setSecuritySetting(token, retryRequest);
            }

            // response is set by whichever attempt returned; only OperationFailed turns into an
            // exception.
            if (response.Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to set security");
            }
            Logger.General().Info(ip, "Setting security done");
            #endregion
        }

        public void SetEwb(sessionTokenType token, string serverIp, int serverPort, bool extraLogging, bool useSsl)
        {
            // The browser URL is scheme, server, port and the fixed path "/ewb"; SetPanel and
            // SetHomeScreen build the same string, so panel keys and the home button point at the
            // browser's home page.
            string ewbUrl = (useSsl ? "https://" : "http://") + serverIp + ":" + serverPort.ToString() + "/ewb";
            Logger.General().Info(ip, "Setting ewb (ewbUrl=" + ewbUrl + ")");

            #region prepare bririTo ewburl as first entry
            // The bririTo entry always has ID 1, is bound to the Print hard key and is placed
            // first in the URL list.
            uRLSettingType bririToUrl = new uRLSettingType()
            {
                Address = ewbUrl,
                Name = "bririTo",
                HardKey = "Print",
                ID = 1
            };
            #endregion

            #region extend current list of entries with this ewbUrl 
            uRLSettingType[] urlList = null;
            string[] trustedServerList = null;
            // Any error while reading the current EWB setting is swallowed, leaving both lists
            // null, so the method then writes a list holding only the bririTo entry and its
            // trusted server.
            try
            {
                var result = client.getApplicationEnvironmentSetting(token, new getApplicationEnvironmentSetting() { ApplicationName = "EWB" });
                urlList = ((eWBEnvironmentSettingType)result.ApplicationEnvironmentSetting).URLList;
                trustedServerList = ((eWBEnvironmentSettingType)result.ApplicationEnvironmentSetting).TrustedServerList;
            }
            catch (Exception)
            {
            }

            if (urlList == null)
            {
                // When the device list could not be read, a one-slot array is created and filled
                // with the bririTo entry below.
                urlList = new uRLSettingType[1];
            }
            else if (urlList[0].Name != "bririTo")
            {
                uRLSettingType[] existingUrlList = urlList;
                urlList = new uRLSettingType[existingUrlList.Length + 1];
                for (int i = 0; i < existingUrlList.Length; i++)
                {
                    urlList[i + 1] = existingUrlList[i];
                }
            }
            urlList[0] = bririToUrl;

            // The URL is added to the trusted servers only when no entry equals it exactly, so
            // repeated calls do not grow the list.
            if (trustedServerList == null)
            {
                trustedServerList = new string[] { ewbUrl };
            }
            else
            {
                bool containsUrl = false;
                foreach (string trustedServer in trustedServerList)
                {
                    if (trustedServer == ewbUrl)
                    {
                        containsUrl = true;
                        break;
                    }
                }
                if (!containsUrl)
                {
                    Array.Resize<string>(ref trustedServerList, trustedServerList.Length + 1);
                    trustedServerList[trustedServerList.Length - 1] = ewbUrl;
                }
            }
            #endregion

            #region prepare update object
            eWBEnvironmentSettingType ewbSetting = new eWBEnvironmentSettingType();
            // The home page is the same URL, the proxy PAC is disabled and the MDS boot-up URL is
            // set to an empty string.
            ewbSetting.HomePage = ewbUrl;
            ewbSetting.TrustedServerList = trustedServerList;
            ewbSetting.URLList = urlList;
            ewbSetting.WarningScreenAutoChange = true;
            ewbSetting.WarningScreenAutoChangeSpecified = true;
            ewbSetting.ProxyPac = new ProxyPacSettingType();
            ewbSetting.ProxyPac.Enable = false;
            ewbSetting.WarningScreenAutoChange = true;
            ewbSetting.WarningScreenAutoChangeSpecified = true;
            ewbSetting.MDS = new eWBMDSSettingType();
            ewbSetting.MDS.BootUpURL = string.Empty;

            setApplicationEnvironmentSetting request = new setApplicationEnvironmentSetting();
            request.ApplicationEnvironmentSetting = ewbSetting;
            #endregion

            #region debug logging
            if (extraLogging)
            {
                Logger.General().Info(ip, ObjectToXml(request));
            }
            #endregion

            #region execute update
            // Only OperationFailed raises "failed to set ewb"; faults from the service propagate
            // unchanged.
            if (client.setApplicationEnvironmentSetting(token, request).Result == operationResultType.OperationFailed)
            {
                throw new Exception("failed to set ewb");
            }
            Logger.General().Info(ip, "Setting ewb done");
            #endregion
        }

        /// <summary>
        /// Sets the panel function keys
        /// </summary>
        public void SetPanel(sessionTokenType token, string defaultScreen, string serverIp, int serverPort, bool useSsl, string functionKey1, string functionKey2, bool extraLogging)
        {
            // Nothing is sent when the default screen and both keys are empty, so the device panel
            // stays as it is.
            if (string.IsNullOrEmpty(defaultScreen) && string.IsNullOrEmpty(functionKey1) && string.IsNullOrEmpty(functionKey2))
            {
                return;
            }

            string ewbUrl = (useSsl ? "https://" : "http://") + serverIp + ":" + serverPort.ToString() + "/ewb";
            Logger.General().Info(ip, "Setting panel (ewbUrl=" + ewbUrl + ")");

            setPanelManagementSetting request = new setPanelManagementSetting();
            request.PanelManagementSetting = new panelManagementSettingType();

            // Only non-empty values are written; a null DefaultScreen or key element is left out
            // of the request.
            if (!string.IsNullOrEmpty(defaultScreen))
            {
                request.PanelManagementSetting.DefaultScreen = defaultScreen;
            }

            // The key container is created only when at least one key is given, which the two
            // blocks below need before they set their key.
            if (!string.IsNullOrEmpty(functionKey1) || !string.IsNullOrEmpty(functionKey2))
            {
                request.PanelManagementSetting.ProgrammableKey = new programmableKeySettingType();
            }

            if (!string.IsNullOrEmpty(functionKey1))
            {
                request.PanelManagementSetting.ProgrammableKey.ProgrammableKey1 = new programmableKeyType();
                // The value "bririto" is matched without regard to case and is mapped to a URL key
                // that points at the bririTo browser address. Any other value is passed through
                // as the function name.
                if (functionKey1.ToLower() == "bririto")
                {
                    request.PanelManagementSetting.ProgrammableKey.ProgrammableKey1.Function = "URL";
                    request.PanelManagementSetting.ProgrammableKey.ProgrammableKey1.Details = ewbUrl;
                }
                else
                {
                    request.PanelManagementSetting.ProgrammableKey.ProgrammableKey1.Function = functionKey1;
                }
            }

            if (!string.IsNullOrEmpty(functionKey2))
            {
                request.PanelManagementSetting.ProgrammableKey.ProgrammableKey2 = new programmableKeyType();
                // Key 2 follows the same rule as key 1: "bririto" in any case becomes a URL key to
                // the browser address, anything else is sent as the function name.
                if (functionKey2.ToLower() == "bririto")
                {
                    request.PanelManagementSetting.ProgrammableKey.ProgrammableKey2.Function = "URL";
                    request.PanelManagementSetting.ProgrammableKey.ProgrammableKey2.Details = ewbUrl;
                }
                else
                {
                    request.PanelManagementSetting.ProgrammableKey.ProgrammableKey2.Function = functionKey2;
                }
            }

            #region debug logging
            if (extraLogging)
            {
                Logger.General().Info(ip, ObjectToXml(request));
            }
            #endregion

            #region execute update
            // The "failed to set panel" exception thrown here is also caught below and, since its
            // message matches neither text, thrown again.
            try
            {
                if (client.setPanelManagementSetting(token, request).Result == operationResultType.OperationFailed)
                {
                    throw new Exception("failed to set panel");
                }
                Logger.General().Info(ip, "Setting panel done");
            }
            catch (Exception ex)
            {
                // A device that does not know this method or rejects the element names only gets
                // an Info log line and the method returns normally; any other error is thrown
                // again.
                if (ex.Message.Contains("Method 'setPanelManagementSetting' not implemented: method name or namespace not recognized") || ex.Message.StartsWith("Validation constraint violation: tag name or namespace mismatch in element"))
                {
                    Logger.General().Info(ip, ex.Message);
                }
                else
                {
                    throw ex;
                }
            }
            #endregion
        }

        /// <summary>
        /// Lists the device's Icon images and returns the ID of the first imported one whose name
        /// equals the file name without extension, or -1 when there is none.
        /// </summary>
        private int GetImageId(sessionTokenType token, string ip, string imagePng)
        {
            getHomeScreenFileList request = new getHomeScreenFileList();
            request.ImageType = "Icon";
            getHomeScreenFileListResponse response = client.getHomeScreenFileList(token, request);
            int imageId = -1;
            foreach (imageFileType file in response.FileList)
            {
                // Matches the name without extension, so "bririTo_512x512.png" is found as
                // "bririTo_512x512". Only images marked as imported count.
                if (file.Imported && file.FileName == Path.GetFileNameWithoutExtension(imagePng))
                {
                    imageId = file.ImageID;
                    break;
                }
            }
            return imageId;
        }

        /// <summary>
        /// Sets the Home screen Button
        /// </summary>
        public void SetHomeScreen(sessionTokenType token, string serverIp, int serverPort, string logoDir, string homeScreenText1, string homeScreenText2, bool extraLogging, bool debug3, bool useSsl)
        {
            Logger.General().Info(ip, "Setting HomeScreen");

            // find a free button id
            int buttonId = 0;
            bool foundBririto = false;
            // Existing buttons are read from the Public target; with debug3 this read is skipped
            // altogether.
            getHomeButton getRequest = new getHomeButton();
            getRequest.Target = "Public";
            if (!debug3)
            {
                try
                {
                    if (extraLogging)
                    {
                        Logger.General().Info(ip, ObjectToXml(getRequest));
                    }

                    // Only a FaultException from this read is logged and ignored, leaving buttonId
                    // at the value reached so far; other exceptions propagate.
                    var response = client.getHomeButton(token, getRequest);

                    if (extraLogging)
                    {
                        Logger.General().Info(ip, ObjectToXml(response.HomeButtonList));
                    }
                    // The loop leaves buttonId at the ID of the last button read, or at the first
                    // URL button. If no URL button is found, the ID is increased by one further
                    // down, which gives the next slot after the last button.
                    foreach (abstractHomeButtonType homeButton in response.HomeButtonList)
                    {
                        buttonId = homeButton.ButtonID;
                        if (homeButton is uRLHomeButtonType)
                        {
                            foundBririto = true;
                            break;
                        }
                    }
                }
                catch (FaultException fex)
                {
                    Logger.General().Info(ip, fex.Message);
                }
            }

            // Example: public buttons with IDs 1 to 3 and no URL button give buttonId 4. A URL
            // button with ID 2 is reused as 2.
            if (!foundBririto) { buttonId++; }
            // debug3 forces button ID 16 and, further down, the "User" target instead of "Public".
            if (debug3) { buttonId = 16; }
            Logger.General().Info(ip, "bririTo ButtonID=" + buttonId.ToString());

            try
            {
                string imagePng = "bririTo_512x512.png";
                // The icon bytes come from the embedded Storage.e_FOLLOW_512x512 image, converted
                // by ImageConverter, and are uploaded under the fixed name "bririTo_512x512.png".
                byte[] png = (byte[])new ImageConverter().ConvertTo(Storage.e_FOLLOW_512x512, typeof(byte[]));
                int imageId = GetImageId(token, ip, imagePng);

                // only import if we don't have found a image id
                if (imageId == -1)
                {
                    Logger.General().Info(ip, "Found no image. Uploading " + imagePng);
                    // The upload sends the resource bytes; logoPath only appears in the failure
                    // log text.
                    string logoPath = Path.Combine(logoDir, "etc", imagePng);

                    importHomeScreenFile importRequest = new importHomeScreenFile();
                    importRequest.FileName = imagePng;
                    importRequest.ImageType = "Icon";
                    importRequest.Data = png;

                    // A failed upload is logged as Info and not thrown; the lookup is repeated,
                    // and if the image is still missing imageId stays -1 and is sent as the icon
                    // ID.
                    if (client.importHomeScreenFile(token, importRequest).Result == operationResultType.OperationFailed)
                    {
                        Logger.General().Info(ip, "Upload of " + logoPath + " failed");
                    }

                    // find image id again after upload
                    imageId = GetImageId(token, ip, imagePng);
                }

                string ewbUrl = (useSsl ? "https://" : "http://") + serverIp + ":" + serverPort.ToString() + "/ewb";
                setHomeButton setRequest = new setHomeButton();
                setRequest.Target = (debug3) ? "User" : "Public";
                // Sends one URL button with the chosen ID, the icon, the browser URL and the two
                // label texts.
                setRequest.HomeButtonList = new uRLHomeButtonType[1];
                uRLHomeButtonType urlHomeButton = new uRLHomeButtonType();
                urlHomeButton.ButtonID = buttonId;
                urlHomeButton.IconID = imageId;
                urlHomeButton.IconIDSpecified = true;
                urlHomeButton.URL = ewbUrl;
                urlHomeButton.Name1 = homeScreenText1;
                urlHomeButton.Name2 = homeScreenText2;
                setRequest.HomeButtonList[0] = urlHomeButton;

                setRequest.HomeButtonList[0].ButtonID = buttonId;
                if (extraLogging)
                {
                    Logger.General().Info(ip, ObjectToXml(setRequest));
                }
                // This plain Exception is not a FaultException, so the catch below does not handle
                // it and it reaches the caller.
                if (client.setHomeButton(token, setRequest).Result == operationResultType.OperationFailed)
                {
                    throw new Exception("failed to home screen");
                }
                Logger.General().Info(ip, "Setting home screen done");
            }
            catch (FaultException fex)
            {
                // Only a fault with exactly this text, from a device without the file list method,
                // is logged and ignored; every other fault is thrown again.
                if (fex.Message == "Method 'getHomeScreenFileList' not implemented: method name or namespace not recognized")
                {
                    Logger.General().Info(ip, fex.Message);
                }
                else
                {
                    throw fex;
                }
            }
        }

        /// <summary>
        /// Sets the Energy Settings
        /// </summary>
        public void SetEnergySaveSetting(sessionTokenType token, int value)
        {
            // A negative value means "leave unchanged" and sends nothing; zero and above are
            // written as the AutoClear time.
            if (value >= 0)
            {
                Logger.General().Info(ip, "Setting Energy Settings");

                setEnergySaveSetting request = new setEnergySaveSetting();
                request.EnergySaveSetting = new energySaveSettingType();
                request.EnergySaveSetting.AutoClear = value;
                request.EnergySaveSetting.AutoClearSpecified = true;
                if (client.setEnergySaveSetting(token, request).Result == operationResultType.OperationFailed)
                {
                    throw new Exception("failed to energy settings");
                }
                Logger.General().Info(ip, "Setting energy settings done");
            }
        }

        public int getEnergySaveSetting(sessionTokenType token)
        {
            getEnergySaveSetting request = new getEnergySaveSetting();
            // Returns the current AutoClear value from the device, the same field
            // SetEnergySaveSetting writes.
            return this.client.getEnergySaveSetting(token, request).EnergySaveSetting.AutoClear;
        }

        #region Private Helpers

        /// <summary>
        /// Formats the currency to the local definition
        /// </summary>
        /// <param name="value">Currency in the smallest unit</param>
        /// <returns></returns>
        private string FormatCurrency(int value)
        {
            // Correct negative values
            int digitsAfterDecimal = this.CurrencyDigitsAfterDecimal();
            digitsAfterDecimal = digitsAfterDecimal < 0 ? 0 : digitsAfterDecimal;

            // Builds a format with as many zeros after the dot as digits; with 2 digits it is
            // "{0:0.00}", so 1234 is divided by 100.0 and becomes "12.34".
            double decadeConverter = Math.Pow(10, digitsAfterDecimal);
            string roundingFormat = "{0:0." + new StringBuilder().Append('0', digitsAfterDecimal) + "}";

            // InvariantCulture always writes a dot as separator, which matches the invariant parse
            // in GetUserBalance.
            return String.Format(CultureInfo.InvariantCulture, roundingFormat, value / decadeConverter);
        }

        /// <summary>
        /// Supplies the number of decimal places of the currency for FormatCurrency and
        /// GetUserBalance; a negative result is treated as 0 in both.
        /// </summary>
        public abstract int CurrencyDigitsAfterDecimal();

        /// <summary>
        /// Converts a object to xml for debugging purposes
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        private string ObjectToXml(object output)
        {
            // The serializer is built for the object's runtime type, so any request or response
            // type can be logged.
            XmlSerializer xmlSerializer = new XmlSerializer(output.GetType());
            using (StringWriter textWriter = new StringWriter())
            {
                try
                {
                    xmlSerializer.Serialize(textWriter, output);
                    return textWriter.ToString();
                }
                catch (Exception e)
                {
                    // A serialization error is returned as text instead of thrown, so extra
                    // logging does not stop the configuration call that asked for it.
                    return e.ToString();
                }
            }
        }
        #endregion
    }
}
