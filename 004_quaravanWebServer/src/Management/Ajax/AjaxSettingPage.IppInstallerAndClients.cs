/*
 * Serves management AJAX requests for three related areas: a single IPP installer import file,
 * building IPP installer downloads for a queue, and client configurations. The client
 * configuration requests list, add, delete and edit queue settings, assign versions, and build MSI
 * installers. Each public method reads its inputs from WebRequestArguments and looks up records
 * through the DataBase factories. It returns either a payload JObject or an error JSON from
 * WebTools. The import file lives at the fixed path Application.IppInstallerImportFilePath, which
 * upload, download, delete, installer downloads and the configuration listing all read.
 * Downloadable files are placed in Application.DownloadDirectory, and only their bare file name
 * goes back to the browser. The listing, add and queue-edit requests all serialize their answer
 * through CreateClientConfigurationJson, so they return one response shape.
 */
using quaravan.Core.App;
using quaravan.Core.Client;
using quaravan.Core.DB;
using quaravan.Core.DB.Client;
using quaravan.Core.DB.Device;
using quaravan.Core.Misc;
using quaravan.Core.Util.WixInstaller;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Userportal.Ajax;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace quaravan.WebServer.Management.Ajax
{
    internal sealed partial class AjaxSettingPage
    {
        /// <summary>
        /// Replaces the stored import file with the uploaded temporary file named by
        /// "unique_file_path". The response "value" is true when the import file exists after the
        /// move.
        /// </summary>
        public JObject IppInstallerImportFileUpload(WebRequestArguments args)
        {
            var tempFilePath = args.GetStringValue("unique_file_path");

            // Rejects a missing argument or a temporary file that is not on disk. The log line
            // appends the path only when one was given.
            if (string.IsNullOrEmpty(tempFilePath) || !File.Exists(tempFilePath))
            {
                Logger.Management().Error("While uploading IppInstaller import file an error has occured." + (!string.IsNullOrEmpty(tempFilePath) ? " " + tempFilePath : ""));
                return WebTools.CreateErrorJson(Text.GetText("setting.box.ipp_installer.import_file.change.upload.error.file_upload_error"));
            }

            try
            {
                // File.Move without an overwrite flag throws when the destination exists, so any
                // previous import file is removed first.
                if (File.Exists(Application.IppInstallerImportFilePath))
                {
                    File.Delete(Application.IppInstallerImportFilePath);
                }

                File.Move(tempFilePath, Application.IppInstallerImportFilePath);

                return new JObject
                {
                    { "value", File.Exists(Application.IppInstallerImportFilePath) }
                };
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
            finally
            {
                // Runs on success and on error. After a successful move the temporary path no
                // longer exists, so this only cleans up a temporary file left behind by a failed
                // move.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Copies the import file into the download directory and returns the copy's file name as
        /// "url". The stored import file itself stays in place.
        /// </summary>
        public JObject IppInstallerImportFileDownload(WebRequestArguments args)
        {
            if (!File.Exists(Application.IppInstallerImportFilePath))
            {
                Logger.Management().Error("Couldn't download IppInstaller import file - it doesn't exist");
                return WebTools.CreateErrorJson(Text.GetText("setting.box.ipp_installer.import_file.change.download.error.no_file"));
            }

            string fileName = Path.GetFileName(Application.IppInstallerImportFilePath);

            FileInfo temporaryFile = new FileInfo(Path.Combine(Application.DownloadDirectory, fileName));

            // While the name is taken, tries "<new guid>_<original name>" instead, so the copy
            // below never targets an existing file.
            while (temporaryFile.Exists)
            {
                temporaryFile = new FileInfo(Path.Combine(Application.DownloadDirectory, Guid.NewGuid().ToString() + "_" + fileName));
            }

            // File.Copy does not overwrite, which is why the loop above must find a free name
            // first.
            System.IO.File.Copy(Application.IppInstallerImportFilePath, temporaryFile.FullName);

            return new JObject
            {
                { "url", temporaryFile.Name }
            };
        }

        /// <summary>
        /// Removes the import file if it is present. The response "value" is whether the file still
        /// exists, so false means the delete succeeded.
        /// </summary>
        public JObject IppInstallerImportFileDelete(WebRequestArguments args)
        {
            if (File.Exists(Application.IppInstallerImportFilePath))
            {
                File.Delete(Application.IppInstallerImportFilePath);
            }

            return new JObject
            {
                { "value", File.Exists(Application.IppInstallerImportFilePath) }
            };
        }

        /// <summary>
        /// Collects the installer options from the request, resolves the optional user and the
        /// required queue, and hands everything to AjaxIppPrintersPage.GenerateIppInstaller.
        /// </summary>
        public JObject SettingDownloadIppInstaller(WebRequestArguments args)
        {
            OID queueOid = args.GetOID("queueOid");
            string queueName = args.GetString("queueName");
            string queueInstallName = args.GetString("queueInstallName");
            IppInstalllerDownloadButtonType type = EnumUtil.Parse<IppInstalllerDownloadButtonType>(args.GetString("installerType"));
            // These flags need exact string matches. Any other value, including a missing one,
            // gives false.
            bool isExternal = args.GetString("isExternal") == "external";
            bool isSilent = args.GetString("installMode") == "silent";
            string printerDriver = args.GetString("printerDriver");
            // The import file is only included when it exists on disk and the request asked for it
            // with "yes".
            bool includeImportFile = File.Exists(Application.IppInstallerImportFilePath) && args.GetString("includeImportFile") == "yes";
            string userOid = args.GetString("userOid");
            bool includeCertificate = args.GetString("includeCertificate") == "yes";

            // An empty install name falls back to the queue name.
            if (string.IsNullOrEmpty(queueInstallName))
            {
                queueInstallName = queueName;
            }

            string printerUserName;
            string printerUserShortName = string.Empty;
            bool userExists;
            // With no user oid the installer is built for the printer user "admin", with an empty
            // short name and userExists false.
            if (string.IsNullOrEmpty(userOid))
            {
                userExists = false;
                printerUserName = "admin";
            }
            else
            {
                OID oid = args.GetOID("userOid");
                IUser user = DataBase.UserFactory.FindByOID(oid);

                if (user is not null)
                {
                    userExists = true;
                    printerUserName = user.Name;
                    printerUserShortName = user.NameShort;
                }
                else
                {
                    // An oid that matches no user stops the request with an error, and no
                    // installer is built.
                    Logger.System().Error("unknown user: " + oid);
                    return WebTools.CreateErrorJson(Text.GetText("setting.application.ipp_installer.download.error.unknown_user", Config.Language));
                }
            }

            IQueue queue = DataBase.QueueFactory.FindByOID(queueOid);
            if (queue is null)
            {
                // The lookup uses the oid, but the log shows the queue name sent with the request.
                Logger.System().Error("unknown queue: " + queueName);
                return WebTools.CreateErrorJson(Text.GetText("setting.application.ipp_installer.download.error.unknown_queue", Config.Language));
            }

            return AjaxIppPrintersPage.GenerateIppInstaller(Config.Language, printerUserName, printerUserShortName, queueInstallName, includeImportFile, includeCertificate, userExists, isExternal, isSilent, type, queue, printerDriver);
        }

        private static readonly int CurrencyExampleValue = 123456;

        /// <summary>
        /// Returns every stored client configuration. When none exist, a default built here is
        /// listed instead, using Config.ClientMinIdentifier and a fresh upgrade code.
        /// </summary>
        public JObject SettingGetClientConfiguration(WebRequestArguments args)
        {
            List<IClientSetting> clientConfigurations = DataBase.ClientSettingFactory.GetAll();
            if (clientConfigurations.Count == 0)
            {
                IClientSetting defaultConfiguration = DataBase.ClientSettingFactory.CreateDefault();

                defaultConfiguration.Identifier = Config.ClientMinIdentifier;
                defaultConfiguration.UpgradeCode = Guid.NewGuid();

                clientConfigurations.Add(defaultConfiguration);
            }

            return CreateClientConfigurationJson(clientConfigurations);
        }

        /// <summary>
        /// Appends a new default configuration to the stored list and returns the whole list. This
        /// needs at least one existing configuration.
        /// </summary>
        public JObject SettingAddNewClientConfiguration(WebRequestArguments args)
        {
            List<IClientSetting> clientConfigurations = DataBase.ClientSettingFactory.GetAll();
            IClientSetting newConfiguration = DataBase.ClientSettingFactory.CreateDefault();

            if (clientConfigurations.Count == 0)
            {
                return WebTools.CreateErrorJson("At least one default client configuration should exist");
            }

            // The identifier is the lowest free number, and the upgrade code is copied from the
            // first configuration in the list.
            newConfiguration.Identifier = GetNextIdentifier(clientConfigurations);
            newConfiguration.UpgradeCode = clientConfigurations.First().UpgradeCode;
            clientConfigurations.Add(newConfiguration);

            return CreateClientConfigurationJson(clientConfigurations);
        }

        /// <summary>
        /// Parses each identifier as an integer, sorts them, and counts up from 1 until a number is
        /// missing. For example "001", "002", "004" gives sorted 1, 2, 4; the gap counter matches 1
        /// and 2 and stops at 3, giving "003". Identifiers must be numeric, or int.Parse throws.
        /// </summary>
        private static string GetNextIdentifier(List<IClientSetting> clientConfigurations)
        {
            List<int> sortedIdentifierList = clientConfigurations.Select(obj => int.Parse(obj.Identifier)).OrderBy(identifier => identifier).ToList();

            int firstGap = 1;
            foreach (int identifier in sortedIdentifierList)
            {
                if (identifier != firstGap)
                {
                    break;
                }

                firstGap += 1;
            }

            // The "000" format pads to three digits, so 3 becomes "003" and 12 becomes "012",
            // while 1000 stays "1000".
            return firstGap.ToString("000");
        }

        /// <summary>
        /// Builds one "entries" item per configuration with its queues, then adds settings shared
        /// by all entries: import file presence, the default printer driver and the serialized
        /// driver list.
        /// </summary>
        private static JObject CreateClientConfigurationJson(List<IClientSetting> clientConfigurations)
        {
            JArray clientConfigArray = new JArray();
            JObject responseObject = new JObject();

            foreach (IClientSetting configuration in clientConfigurations)
            {
                // "include_properties_file" is written as "yes"/"no", the same strings
                // SettingChangeQueuesConfiguration turns back into a bool.
                clientConfigArray.Add(new JObject()
                {
                    { "oid", configuration.Oid.ToString() },
                    { "identifier", configuration.Identifier },
                    { "client_queues", new JArray(configuration.Queues.Select(queue => new JObject()
                        {
                            { "oid", queue.Oid.ToString() },
                            { "name", queue.Name },
                            { "local_printer_name", queue.LocalPrinterName },
                            { "printer_driver", queue.PrinterDriver },
                            { "include_properties_file", (queue.IncludePropertiesFile ? "yes" : "no") },
                            { "port", queue.LocalPrintPort }
                        }
                    ))
                }
                });
            }

            responseObject.Add("entries", clientConfigArray);
            responseObject.Add("client_import_file_exists", System.IO.File.Exists(Application.IppInstallerImportFilePath));
            responseObject.Add("client_default_printer_driver", Config.UserportalIppInstallerDefaultPrinterDriver);
            responseObject.Add("client_printer_driver_list", PrinterDriversSerialize(Config.PrinterDriverList));

            return responseObject;
        }

        /// <summary>
        /// Looks up the configuration, requires at least one queue, assigns the version for this
        /// build, then generates the installer.
        /// </summary>
        public JObject SettingDownloadClient(WebRequestArguments args)
        {
            OID clientConfigurationOid = args.GetOID("clientConfigurationOid");

            IClientSetting clientConfiguration = DataBase.ClientSettingFactory.FindByOID(clientConfigurationOid);
            if (clientConfiguration is null)
            {
                return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.application.client.configuration.not_found", Config.Language), clientConfigurationOid.ToString()));
            }

            if (clientConfiguration.Queues.Count == 0)
            {
                return WebTools.CreateErrorJson(Text.GetText("setting.application.client.queue.not_selected"));
            }

            List<IClientSetting> allConfigurations = DataBase.ClientSettingFactory.GetAll();

            // The stored version needs at least two dot-separated parts, because indexes 0 and 1
            // are compared below.
            string[] storedVersionElements = clientConfiguration.Version.Split('.');
            string[] defaultVersionElements = "1.3.0".Split('.');

            // Takes the first two parts of "1.3.0", giving the prefix "1.3".
            string versionPrefix = string.Join(".", defaultVersionElements.Take(2));

            // Resets to "1.3.0" only when no configuration has a version starting with "1.3" and
            // this one's major or minor part differs. Otherwise the version becomes the next build
            // after the highest version across all configurations. For example, a lone "1.2.5"
            // becomes "1.3.0", but if another configuration has "1.3.4" it becomes "1.3.5".
            if (!allConfigurations.Any(v => v.Version.StartsWith(versionPrefix))
                && (storedVersionElements[0] != defaultVersionElements[0] || storedVersionElements[1] != defaultVersionElements[1]))
            {
                clientConfiguration.Version = "1.3.0";
            }
            else
            {
                clientConfiguration.Version = GetIncrementedVersion(allConfigurations);
            }

            return GenerateClientInstaller(Config.Language, clientConfiguration);
        }

        /// <summary>
        /// Skips empty versions, splits each remaining version into integers, and orders them by
        /// major, then minor, then build, all descending. It then adds one to the build part of the
        /// top entry. With "1.3.9", "1.3.10" and "1.2.40", the numeric ordering picks 1.3.10 and
        /// returns "1.3.11".
        /// </summary>
        private static string GetIncrementedVersion(List<IClientSetting> clientConfigurations)
        {
            string highestVersion = clientConfigurations
                .Where(obj => !String.IsNullOrEmpty(obj.Version))
                .Select(obj => obj.Version)
                .Select(v => v.Split('.').Select(int.Parse).ToArray())
                .OrderByDescending(components => components[0])
                .ThenByDescending(components => components[1])
                .ThenByDescending(components => components[2])
                .Select(components => string.Join(".", components))
                .FirstOrDefault();

            // Every non-empty version needs three numeric parts, or the parsing and indexing above
            // throw. When all versions are empty the result falls back to "1.3.0".
            if (highestVersion != null)
            {
                string[] components = highestVersion.Split('.');
                int incrementedBuild = int.Parse(components[2]) + 1;
                components[2] = incrementedBuild.ToString();

                return string.Join(".", components);
            }

            return "1.3.0";
        }

        /// <summary>
        /// Checks each queue's driver in order: it must be non-empty, listed in
        /// Config.PrinterDriverList, and backed by "&lt;driver&gt;.zip" in the driver directory.
        /// The first failing queue returns an error before any installer is built.
        /// </summary>
        private static JObject GenerateClientInstaller(Lang lang, IClientSetting clientConfiguration)
        {
            foreach (string clientPrinterDriver in clientConfiguration.Queues.Select(q => q.PrinterDriver).ToList())
            {
                if (string.IsNullOrEmpty(clientPrinterDriver))
                {
                    Logger.System().Error("no default driver: " + clientPrinterDriver);
                    return WebTools.CreateErrorJson(Text.GetText("setting.application.client.error.no_default_driver", lang));
                }

                IEnumerable<string> driverList = Config.PrinterDriverList.Where(d => d == clientPrinterDriver);
                if (!driverList.Any())
                {
                    Logger.System().Error("unknown driver: " + clientPrinterDriver);
                    return WebTools.CreateErrorJson(Text.GetText("setting.application.client.error.unknown_driver", lang));
                }

                // Where filters on equality, so First() is the same string as clientPrinterDriver.
                string printerZipFile = driverList.First() + ".zip";
                if (!new FileInfo(Path.Combine(Application.PrinterDriverDirectory, printerZipFile)).Exists)
                {
                    Logger.System().Error("no driver file for: " + clientPrinterDriver);
                    return WebTools.CreateErrorJson(Text.GetText("setting.application.client.error.printer_driver_is_deleted", lang));
                }
            }

            // The id in the file name is the startup uid, or the shared SmallBusiness uid on a
            // small-business host.
            string id = CloudManager.StartupInfo.Uid;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                id = SmallBusiness.StaticUid;
            }

            // Queue names are joined with underscores, followed by the identifier, the version and
            // the id in parentheses.
            string fileName = string.Format(
                "bririTo_Local_Print_Module_{0}_{1}_{2}_({3}).msi",
                string.Join("_", clientConfiguration.Queues.Select(q => q.Name)),
                clientConfiguration.Identifier,
                clientConfiguration.Version,
                id
            );

            // When the client service is enabled, a different name pattern is used, and it leaves
            // out the id.
            if (Config.ClientServiceEnabled)
            {
                fileName = string.Format(
                    "bririTo_Client_{0}_{1}_{2}.msi",
                    string.Join("_", clientConfiguration.Queues.Select(q => q.Name)),
                    clientConfiguration.Identifier,
                    clientConfiguration.Version
                );
            }

            FileInfo clientModuleInstaller = WixInstaller.GetClientServiceInstaller(ApplicationInfo.Azure.ClientUrl, clientConfiguration, fileName, lang, true);

            // Becomes true only after the generated file has been moved into the download
            // directory.
            bool couldMoveClientLogs = false;
            FileInfo movedClientModuleInstaller = null;
            try
            {
                movedClientModuleInstaller = new FileInfo(Path.Combine(Application.DownloadDirectory, clientModuleInstaller.Name));

                // If a file with this name is already in the download directory, nothing is moved.
                // The generated file is deleted below, and the response names the file that was
                // already there.
                if (!movedClientModuleInstaller.Exists)
                {
                    clientModuleInstaller.MoveTo(movedClientModuleInstaller.FullName);
                    couldMoveClientLogs = true;
                }
            }

            finally
            {
                // Refresh reloads the cached file state, so the Exists check below sees the disk
                // as it is now.
                clientModuleInstaller?.Refresh();

                // When no move happened, either because the target existed or because MoveTo
                // threw, the generated file is deleted. A thrown exception still propagates after
                // this block.
                if (!couldMoveClientLogs)
                {
                    if (clientModuleInstaller.Exists)
                    {
                        clientModuleInstaller.Delete();
                    }
                }
            }

            Logger.System().Info("ClientService was successfully generated");
            // As with the import file download, "url" is only the file name inside the download
            // directory.
            return new JObject()
            {
              { "url", movedClientModuleInstaller.Name }
            };
        }

        /// <summary>
        /// When the major and minor parts equal 1.3, adds increaseAmount to the build part; any
        /// other version gives "1.3.0". For example, "1.3.4" with 2 gives "1.3.6", and "1.2.4"
        /// gives "1.3.0".
        /// </summary>
        private static string UpdateClientVersion(IClientSetting clientConfiguration, int increaseAmount)
        {
            string[] storedVersionElements = clientConfiguration.Version.Split(new char[] { '.' });
            string[] defaultVersionElements = "1.3.0".Split(new char[] { '.' });

            if (storedVersionElements[0] == defaultVersionElements[0] && storedVersionElements[1] == defaultVersionElements[1])
            {
                storedVersionElements[2] = (int.Parse(storedVersionElements[2]) + increaseAmount).ToString();

                return storedVersionElements[0] + "." + storedVersionElements[1] + "." + storedVersionElements[2];
            }

            return "1.3.0";
        }

        /// <summary>
        /// Deletes the configuration only if its oid resolves. Otherwise it returns the not-found
        /// message, and any exception is logged and returned as an error.
        /// </summary>
        public JObject SettingDeleteClientConfiguration(WebRequestArguments args)
        {
            try
            {
                OID oid = args.GetOID("oid");

                if (DataBase.ClientSettingFactory.FindByOID(oid) is not null)
                {
                    DataBase.ClientSettingFactory.Delete(new List<OID> { oid });

                    return new JObject { { "ok", true } };
                }
                else
                {
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.application.client.configuration.not_found", Config.Language), oid.ToString()));
                }
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        public JObject SettingClientServerStats(WebRequestArguments args)
        {
            try
            {
                // The three counters map in order to the token, operation and operation-state
                // counts in the response.
                Tuple<int, int, int> dictCount = ClientServer.GetCurrentDictionaryCounters();
                return new JObject
                {
                    { "ClientCancellationTokens.Count", dictCount.Item1 },
                    { "ClientOperations.Count", dictCount.Item2 },
                    { "ClientOperationStates.Count", dictCount.Item3 },
                    { "Details", ClientServer.GetCurrentDictionayDetails() }
                };
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);

                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Applies the posted queue edits to the matching queues of one configuration. A port
        /// change is rejected when any queue in any configuration already uses that port. Rejected
        /// changes come back as a warning merged into the normal response.
        /// </summary>
        public JObject SettingChangeQueuesConfiguration(WebRequestArguments args)
        {
            try
            {
                OID clientConfigurationOid = args.GetOID("clientConfigurationOid");

                // Json.NET matches JSON keys to the lower-case property names of
                // UpdatedClientQueueInformation case-insensitively.
                List<UpdatedClientQueueInformation> updatedQueues = JsonConvert.DeserializeObject<List<UpdatedClientQueueInformation>>(args.GetString("queues"));
                IClientSetting CC = DataBase.ClientSettingFactory.FindByOID(clientConfigurationOid);

                if (CC is null)
                {
                    return WebTools.CreateErrorJson(string.Format(Text.GetText("setting.application.client.configuration.not_found", Config.Language), clientConfigurationOid.ToString()));
                }

                List<UpdatedClientQueueInformation> portsAlreadyInUse = new List<UpdatedClientQueueInformation>();

                // Holds the ports of all configurations, including this one. The same port can
                // appear more than once.
                List<int> allPortsInUse = DataBase.ClientSettingFactory.GetAll()
                    .SelectMany(c => c.Queues.Select(q => q.LocalPrintPort))
                    .ToList();

                List<string> updateQueueOids = updatedQueues.Select(q => q.queueOid).ToList();
                // Pairs each queue of this configuration with the first update carrying its oid.
                // Updates whose oid is not in this configuration are ignored.
                List<Tuple<IClientQueue, UpdatedClientQueueInformation>> updateTuples = CC.Queues
                    .Where(q => updateQueueOids.Contains(q.Oid.ToString()))
                    .Select(q => Tuple.Create(q, updatedQueues.FirstOrDefault(uq => uq.queueOid == q.Oid.ToString())))
                    .ToList();

                // First frees the old port of every queue whose port is changing, so two queues
                // can swap ports in one request. For example, A moving 9100→9101 and B moving
                // 9101→9100 both succeed. List.Remove drops only one occurrence.
                foreach (Tuple<IClientQueue, UpdatedClientQueueInformation> update in updateTuples)
                {
                    if (update.Item1.LocalPrintPort != update.Item2.localPrintPort)
                    {
                        allPortsInUse.Remove(update.Item1.LocalPrintPort);
                    }
                }

                foreach (Tuple<IClientQueue, UpdatedClientQueueInformation> update in updateTuples)
                {
                    IClientQueue queue = update.Item1;
                    UpdatedClientQueueInformation updated = update.Item2;

                    // Name is filled from the stored queue so the warning below can show it. Any
                    // name sent by the client is overwritten.
                    updated.Name = queue.Name;
                    queue.LocalPrinterName = updated.localPrinterName;
                    queue.PrinterDriver = updated.printerDriver;
                    queue.IncludePropertiesFile = updated.includePropertiesFile == "yes";

                    if (queue.LocalPrintPort != updated.localPrintPort)
                    {
                        // On a clash the queue keeps its old port, which is added back because the
                        // first pass removed it.
                        if (allPortsInUse.Contains(updated.localPrintPort))
                        {
                            portsAlreadyInUse.Add(updated);
                            allPortsInUse.Add(queue.LocalPrintPort);
                        }
                        else
                        {
                            queue.LocalPrintPort = updated.localPrintPort;
                            allPortsInUse.Add(updated.localPrintPort);
                        }
                    }
                }

                // The response lists only this configuration.
                JObject responseObject = CreateClientConfigurationJson(new List<IClientSetting>() { CC });

                if (portsAlreadyInUse.Any())
                {
                    // The warning lists each rejected change as "port(name)", for example
                    // "9100(Office)", separated by commas.
                    responseObject.Merge(WebTools.CreateWarningJson(
                        string.Format(Text.GetText("setting.application.client.error.ports_in_use", Config.Language),
                        string.Join(", ", portsAlreadyInUse.Select(q => string.Format("{0}({1})", q.localPrintPort, q.Name))))
                    ));
                }

                return responseObject;
            }
            catch (Exception e)
            {
                Logger.Management().Error(e);
                return WebTools.CreateErrorJson(e.Message);
            }
        }

        /// <summary>
        /// Receives one queue edit from the "queues" JSON. includePropertiesFile is expected as
        /// "yes"/"no", and Name is filled on the server.
        /// </summary>
        private class UpdatedClientQueueInformation
        {
            public string Name { get; set; }
            public string queueOid { get; set; }
            public string localPrinterName { get; set; }
            public string printerDriver { get; set; }
            public string includePropertiesFile { get; set; }
            public int localPrintPort { get; set; }
        }

        private static bool logFileAlreadyReading = false;
    }
}
