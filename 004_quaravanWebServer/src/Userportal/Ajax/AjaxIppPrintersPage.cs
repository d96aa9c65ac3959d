/*
 * Serves the user portal's Ajax calls for personalized IPP printers. It lists the IPP queues a
 * user may personalize, with URLs that end in an encrypted form of the user's name, and builds a
 * downloadable installer for one of those queues. GetIppPrinters reads configuration and the queue
 * and monitor tables and chooses internal, external or both URL sets for each monitor.
 * IppPrintersDownloadIppInstaller checks the requested queue, picks the printer driver and hands
 * off to GenerateIppInstaller. That method derives the server, driver, certificate and import-file
 * URLs, produces an MSI, an EXE or a ZIP, moves it into the download directory and returns only
 * its file name.
 */
using quaravan.Core.DB;
using DataBase = quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.WebServer.Log;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.Core.Util.WixInstaller;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using App = quaravan.Core.App;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.IO;
using System.Linq;
using System.IO.Compression;

namespace quaravan.WebServer.Userportal.Ajax
{
    /// <summary>
    /// Holds the portal user for one request; the user's name feeds the personalized IPP token and
    /// the log entries.
    /// </summary>
    internal class AjaxIppPrintersPage
    {
        /// <summary>
        /// Its NameShort, or Name when NameShort is empty, is encrypted into the last path segment
        /// of every IPP URL this class builds.
        /// </summary>
        private IUser user;

        public AjaxIppPrintersPage(IUser user, Lang language)
        {
            this.user = user;
        }

        /// <summary>
        /// Returns {entries, showDetails, showZip, showMsi, showExe}, with one entry per
        /// personalizable IPP queue. An entry has queue_name and, depending on the mode, url,
        /// certificate_url and the external variants of both, plus type and data_hint. A failed DNS
        /// lookup for any one queue returns only an error object, not a partial list.
        /// </summary>
        public JObject GetIppPrinters(WebRequestArguments args)
        {
            // Type hints are localized in the server's configured language, not in the session
            // language that the installer errors use.
            var serverLanguage = Core.App.Config.Language;

            var allQueues = DataBase.QueueFactory.GetAllPersonalizableIppQueues();
            var response = new JObject();
            var entries = new JArray();

            // The token is the same for every queue, so it is computed once. It picks a name by
            // the same rule as GenerateIppInstaller, so listed URLs and installer URLs end in the
            // same token.
            string protectedUserName;
            if (!string.IsNullOrEmpty(user.NameShort))
                protectedUserName = new Crypter().EncryptUserNameForIppQueue(user.NameShort);
            else //Fallback if user has no nameshort (e.g. guest user)
                protectedUserName = new Crypter().EncryptUserNameForIppQueue(user.Name);

            foreach (var queue in allQueues)
            {
                // The monitor supplies the IPPS port, the host names and the address used in the
                // certificate links.
                var monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
                var entry = new JObject();
                entry.Add("queue_name", queue.Name);
                // In Azure mode the entry gets only one url, built from the Azure IPP base
                // address, with no certificate_url and no address lookup.
                if (App.Config.AzureMode)
                {
                    entry.Add("url", ApplicationInfo.Azure.IppUrl + "/" + queue.Name + "/" + protectedUserName);
                }
                else
                {
                    // This address is used only in certificate_url. The internal url comes
                    // unchanged from queue.IppQueue.
                    var ip = monitor.IpAddress;

                    //Instead of sending localhost, send the 1. IP-Address of the given host in the quaravan instance
                    if (IsLocalIpAddress(monitor.IpAddress))
                    {
                        // A monitor registered under a loopback or local address would give
                        // clients a link they cannot reach, so its host name is resolved and the
                        // first IPv4 address in the result is used.
                        try
                        {
                            var hostEntry = System.Net.Dns.GetHostEntry(monitor.HostName);
                            ip = hostEntry.AddressList.FirstOrDefault(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString();
                        }
                        catch (Exception ex)
                        {
                            // Any resolution failure ends the whole call, and the exception text
                            // is appended to the error message.
                            return WebTools.CreateErrorJson("Can not resolve IP-Address from monitor's hostname" + ex);
                        }
                    }

                    // An url type not listed here adds no url or certificate link to the entry.
                    switch(App.Config.UserportalIppUrlType)
                    {
                        case UserportalIppUrlType.Internal:
                            entry.Add("url", queue.IppQueue + "/" + protectedUserName);
                            entry.Add("certificate_url", "https://" + ip + ":" + monitor.IppsPort + "/certificate");
                            break;
                        case UserportalIppUrlType.External:
                            // When the monitor has no external host name, the entry is still
                            // listed but has no url and no certificate_url.
                            if (string.IsNullOrEmpty(monitor.ExternalHostName))
                                break;
                            entry.Add("url", "https://" + monitor.ExternalHostName + ":" + monitor.IppsPort + "/" + queue.Name + "/" + protectedUserName);
                            entry.Add("certificate_url", "https://" + monitor.ExternalHostName + ":" + monitor.IppsPort + "/certificate_external");
                            break;
                        // Both always adds the internal pair. It adds the *_external pair only
                        // when an external host name is set, so clients should check that those
                        // keys exist.
                        case UserportalIppUrlType.Both:
                            entry.Add("url", queue.IppQueue + "/" + protectedUserName);
                            entry.Add("certificate_url", "https://" + ip + ":" + monitor.IppsPort + "/certificate");
                            if (!string.IsNullOrEmpty(monitor.ExternalHostName)) {
                                entry.Add("url_external", "https://" + monitor.ExternalHostName + ":" + monitor.IppsPort + "/" + queue.Name + "/" + protectedUserName);
                                entry.Add("certificate_url_external", "https://" + monitor.ExternalHostName + ":" + monitor.IppsPort + "/certificate_external");
                            }
                            break;
                    }
                }

                //Indicates what type the queue is (will result in different icons)
                switch (queue.Type)
                {
                    // These values select the icon shown on the client. Any other queue type gets
                    // neither type nor data_hint.
                    case QueueType.Direct:
                        entry.Add("type", "printer");
                        entry.Add("data_hint", Text.GetText("userportal.printers.column.type.hint.direct", serverLanguage));
                        break;

                    case QueueType.Virtual:
                        entry.Add("type", "virtual");
                        entry.Add("data_hint", Text.GetText("userportal.printers.column.type.hint.virtual", serverLanguage));
                        break;

                    case QueueType.EbxDirect:
                        entry.Add("type", "ebx");
                        entry.Add("data_hint", Text.GetText("userportal.printers.column.type.hint.ebx", serverLanguage));
                        break;
                }

                entries.Add(entry);
            }

            // These configuration flags tell the client whether to show the detail view and which
            // installer download buttons to offer.
            response.Add("entries", entries);
            response.Add("showDetails", App.Config.UserportalShowPersonalizedIppDetails);
            response.Add("showZip", App.Config.UserportalIppInstallerShowZip);
            response.Add("showMsi", App.Config.UserportalIppInstallerShowMsi);
            response.Add("showExe", App.Config.UserportalIppInstallerShowExe);
            return response;
        }

        private bool IsLocalIpAddress(string ip)
        {
            try
            {
                //Get Array of local IP-Adresses
                System.Net.IPAddress[] localIPs = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());

                //If any of the IP-Addresses in hostIPs is a local one, return true
                return System.Net.Dns.GetHostAddresses(ip).Where(hostIP =>
                                            System.Net.IPAddress.IsLoopback(hostIP)
                                            || localIPs.Contains(hostIP)).Count() > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the request options, applies configuration, checks the queue and chooses its
        /// driver, then delegates to GenerateIppInstaller. It returns either that method's result
        /// or a localized error object.
        /// </summary>
        public JObject IppPrintersDownloadIppInstaller(WebRequestArguments args, UserPortalSession session)
        {
            var queueName = args.GetString("queueName");
            var queueInstallName = args.GetString("queueInstallName");
            // The import file is included only if configuration asks for it and the file exists on
            // disk. A missing file drops it without an error.
            var includeImportFile = App.Config.UserportalIppInstallerIncludeImportFile && File.Exists(Core.App.Application.IppInstallerImportFilePath);
            var includeCertificate = App.Config.UserportalIppInstallerIncludeCertificate;
            var includePersonalizedToken = App.Config.UserportalIppInstallerIncludePersonalizedToken;
            // Because && binds tighter than ||, External is always true and Internal is always
            // false. Both follows the request's isExternal flag, which defaults to false.
            var isExternal = (App.Config.UserportalIppUrlType == UserportalIppUrlType.External) || App.Config.UserportalIppUrlType == UserportalIppUrlType.Both && args.GetBool("isExternal", false);
            var buttonType = EnumUtil.Parse<IppInstalllerDownloadButtonType>(args.GetString("buttonType"));

            Logger.General().Info(user.Name, "Generating IppInstaller package. Args: queueName - '" + queueName + "', queueInstallName - '" + queueInstallName + "', " +
                                                "includeImportFile - " + includeImportFile + ", " +
                                                "includeCertificate - '" + includeCertificate + "', " +
                                                "isExternal - '" + isExternal + "', " +
                                                "buttonType - '" + buttonType + "', " +
                                                "AzureMode - '" + App.Config.AzureMode + "', " +
                                                "UserportalIppUrlType - '" + App.Config.UserportalIppUrlType + "', "+
                                                "includePersonalizedToken - " + includePersonalizedToken);

            // An empty install name falls back to the queue name; this value becomes the printer's
            // name and part of the output file name.
            if (string.IsNullOrEmpty(queueInstallName))
                queueInstallName = queueName;

            // Only queues from the same personalizable list that GetIppPrinters shows are
            // accepted. If names repeat, the first match is used.
            var queues = DataBase.QueueFactory.GetAllPersonalizableIppQueues().Where(q => q.Name == queueName);
            if (!queues.Any())
            {
                Logger.General().Error(user.Name, "unknown queue: " + queueName);
                return WebTools.CreateErrorJson(Text.GetText("userportal.printers.ipp_installer.error.unknown_queue", session.Language));
            }
            var queue = queues.First();

            //Grab default driver from mapping of queue oid to printer driver
            var queueOid = queue.Oid.ToString();
            // The mapping is keyed by the queue OID as a string. When there is no key or its value
            // is empty, the configured default driver is used instead.
            string defaultPrinterDriver = string.Empty;
            var queueDriverMapping = Core.App.Config.UserportalIppInstallerQueuePrinterDriverMap;
            if (queueDriverMapping.ContainsKey(queueOid))
            {
                defaultPrinterDriver = queueDriverMapping[queueOid];
            }

            //Check if default driver is empty. If so, then use value form config.
            if(String.IsNullOrEmpty(defaultPrinterDriver))
            {
                defaultPrinterDriver = App.Config.UserportalIppInstallerDefaultPrinterDriver;
            }

            // Silent installation is always taken from configuration and never from the request.
            return GenerateIppInstaller(session.Language, user.Name, user.NameShort, queueInstallName, includeImportFile, includeCertificate, includePersonalizedToken, isExternal, Core.App.Config.UserportalIppInstallerSilent, buttonType, queue, defaultPrinterDriver);
        }

        /// <summary>
        /// Checks the driver and the install name, builds the URLs, packages the installer of the
        /// requested kind and moves it into the download directory. It returns {url: file name} on
        /// success or an error object on a validation failure. It is static and takes every input
        /// as a parameter, so it does not depend on a portal session.
        /// </summary>
        public static JObject GenerateIppInstaller(Lang lang, string userName, string userNameShort, string queueInstallName, bool includeImportFile, bool includeCertificate, bool includePersonalizedToken, bool isExternal, bool installModeSilent, IppInstalllerDownloadButtonType buttonType, IQueue queue, string printerDriver)
        {
            // An empty driver means neither the queue mapping nor the configured default supplied
            // one.
            if(String.IsNullOrEmpty(printerDriver))
            {
                Logger.General().Error(userName, "no default driver: " + printerDriver);
                return WebTools.CreateErrorJson(Text.GetText("userportal.printers.ipp_installer.error.no_default_driver", lang));
            }

            // check that driver file exists
            var driverList = App.Config.PrinterDriverList.Where(d => d == printerDriver);
            // The driver must match an entry of PrinterDriverList exactly, and its package must
            // exist as "<driver>.zip" in the printer driver directory. For example, driver "Foo"
            // needs Foo.zip.
            if (!driverList.Any())
            {
                Logger.General().Error(userName, "unknown driver: " + printerDriver);
                return WebTools.CreateErrorJson(Text.GetText("userportal.printers.ipp_installer.error.unknown_driver", lang));
            }
            var driverZipFileName = driverList.First() + ".zip";
            var driverZipFile = new FileInfo(Path.Combine(Core.App.Application.PrinterDriverDirectory, driverZipFileName));
            if (!driverZipFile.Exists)
            {
                Logger.General().Error(userName, "no driver file for: " + printerDriver);
                return WebTools.CreateErrorJson(Text.GetText("userportal.printers.ipp_installer.error.printer_driver_is_deleted", lang));
            }

            // test queue name
            try
            {
                // The install name goes into temporary and output file names. It is therefore
                // tested first for invalid file-name characters, and then by creating and deleting
                // an empty file that contains it, so anything the file system rejects, such as an
                // over-long name, shows up here as bad_queue_name.
                if (!string.IsNullOrEmpty(queueInstallName) && queueInstallName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    throw new ArgumentException("Queue name contains characters that are not allowed in a file name: " + queueInstallName);

                FileInfo tmp;
                do
                {
                    // The GUID prefix makes clashes unlikely, and the loop retries until the name
                    // is unused.
                    tmp = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, Guid.NewGuid().ToString() + "_" + queueInstallName + ".tmp"));
                }
                while (tmp.Exists);
                using (FileStream writer = File.Create(tmp.FullName))
                {
                }
                File.Delete(tmp.FullName);
            }
            catch (Exception e)
            {
                Logger.General().Error(userName, "bad queue name: " + e.ToString());
                return WebTools.CreateErrorJson(Text.GetText("userportal.printers.ipp_installer.error.bad_queue_name", lang));
            }

            var monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);

            // With personalization off the token is empty, so every URL below ends in a bare "/".
            var encryptedUserName = !includePersonalizedToken ? "" : new Crypter().EncryptUserNameForIppQueue(string.IsNullOrEmpty(userNameShort) ? userName : userNameShort);
            string url = string.Empty;
            string urlDriver = string.Empty;
            string urlCertificate = string.Empty;
            string urlImportFile = string.Empty;

            FileInfo certificateFile = null;
            var importPropertiesFile = includeImportFile ? new FileInfo(Core.App.Application.IppInstallerImportFilePath) : null;
            // In Azure mode no certificate is fetched even when includeCertificate is set, and all
            // URLs come from the Azure IPP and management base addresses.
            if (App.Config.AzureMode)
            {
                url = ApplicationInfo.Azure.IppUrl + "/" + queue.Name + "/" + encryptedUserName;
                urlDriver = ApplicationInfo.Azure.ManagementUrl + "/printer_driver/" + driverZipFileName;
                if (importPropertiesFile != null)
                {
                    urlImportFile = ApplicationInfo.Azure.ManagementUrl + "/printer_properties.txt";
                }
            }
            else
            {
                if (isExternal)
                {
                    // This exception is not converted to an error object; it propagates to the
                    // caller.
                    if (string.IsNullOrEmpty(monitor.ExternalHostName))
                        throw new Exception("Monitor (" + monitor.IpAddress + ") has no ExternalHostName");
                    url = "https://" + monitor.ExternalHostName + ":" + monitor.IppsPort + "/" + queue.Name +"/" + encryptedUserName;
                    // Driver, certificate and import-file downloads are served by this web server,
                    // on its external or internal address and configured HTTP port, using https
                    // only when UseSSL is on.
                    urlDriver = (App.Config.UseSSL ? "https://" : "http://") + App.Config.IpAddressExternal + ":" + App.Config.HttpPort + "/printer_driver/" + driverZipFileName;
                }
                else
                {
                    url = queue.IppQueue + "/" + encryptedUserName;
                    urlDriver = (App.Config.UseSSL ? "https://" : "http://") + App.Config.IpAddress + ":" + App.Config.HttpPort + "/printer_driver/" + driverZipFileName;
                }

                if (includeCertificate)
                {
                    // The certificate is fetched from the monitor's printer manager into a
                    // temporary file. Each packaging branch below deletes that file in its finally
                    // block, whether or not packaging succeeds.
                    certificateFile = GetIppCertificate(monitor.IpAddress, monitor.Port, isExternal);
                    // The query carries the monitor address, port and external flag, so the
                    // endpoint can fetch the same certificate that is bundled here.
                    urlCertificate = (App.Config.UseSSL ? "https://" : "http://") + (isExternal ? App.Config.IpAddressExternal : App.Config.IpAddress) + ":" + App.Config.HttpPort + "/ipp_server_certificate?monitor_ip=" + monitor.IpAddress + "&monitor_port=" + monitor.Port + "&is_external=" + isExternal.ToString();
                }

                if (importPropertiesFile != null)
                {
                    urlImportFile = (App.Config.UseSSL ? "https://" : "http://") + (isExternal ? App.Config.IpAddressExternal : App.Config.IpAddress) + ":" + App.Config.HttpPort + "/printer_properties.txt";
                }
            }

            FileInfo archive = null;

            // The MSI name removes two fixed driver prefixes and turns spaces into underscores.
            // For example, user1, Q1 and "Printer Driver Foo Bar" give
            // IppInstaller_user1_Q1_Foo_Bar.msi.
            if (buttonType == IppInstalllerDownloadButtonType.msi)
            {
                //  a name which contains printer driver doesnt work correctly ->> replacing Printer Driver string with nothing
                var fileName = string.Format("IppInstaller_{0}_{1}_{2}.msi", userName, queueInstallName, printerDriver.Replace("SOLVIMEX ","").Replace("Printer Driver ", "").Replace(" ", "_"));

                try
                {
                    // The MSI builder receives the local driver, certificate and import files
                    // rather than their download URLs.
                    archive = WixInstaller.GetIppInstaller(url, queueInstallName, installModeSilent, fileName, driverZipFile, certificateFile, importPropertiesFile, lang);
                }
                finally
                {
                    if (certificateFile != null)
                        certificateFile.Delete();
                }
            }
            else if (buttonType == IppInstalllerDownloadButtonType.exe)
            {
                // Unlike the MSI name, the EXE name keeps the driver name unchanged, spaces
                // included.
                var fileName = string.Format("IppInstaller_{0}_{1}_{2}.exe", userName, queueInstallName, printerDriver);
                try
                {
                    // The EXE gets its settings as a command line, with each download URL wrapped
                    // in parentheses. The import and certificate options are added according to
                    // the include flags passed in.
                    string args = "-server=" + url + " -name=" + queueInstallName + " -download_driver=(" + urlDriver + ") -forceInstallDriver -readOnlyServer";
                    if (includeImportFile)
                        args += " -download_printer_properties=(" + urlImportFile + ")";
                    if (includeCertificate)
                        args += " -download_cert=(" + urlCertificate + ") -forcecertificate";
                    if (installModeSilent)
                        args += " -silent";
                    args += " -lang=" + lang.ToString();
                    if (!string.IsNullOrEmpty(App.Config.IppInstallerAddDebugString))
                        args += " " + App.Config.IppInstallerAddDebugString;
                    // A copy of the EXE template is written to the web temp directory with the
                    // argument string stored in its LegalTrademarks version field, and the
                    // returned path becomes the archive.
                    archive = new FileInfo(ResourceHacker.UpdateVersionInfo(Core.App.Application.IppInstallerExeTemplate, Path.Combine(Core.App.Application.WebTempDirectory, fileName), new ResourceHacker.VersionInfo { LegalTrademarks = args }));
                }
                finally
                {
                    if (certificateFile != null)
                        certificateFile.Delete();
                }
            }
            else
            {
                // Any button type other than msi or exe produces the ZIP package.
                var fileName = string.Format("IppInstaller_{0}_{1}_{2}.zip", userName, queueInstallName, printerDriver);
                try
                {
                    archive = PrepareIppInstallerZip(lang, url, queueInstallName, installModeSilent, fileName, driverZipFile, certificateFile, importPropertiesFile);
                }
                finally
                {
                    if (certificateFile != null)
                    {
                        certificateFile.Delete();
                    }
                }
            }

            // The result is moved into the download directory under its own name, or under a
            // GUID-prefixed name if that one is taken. If the move fails, the temporary archive is
            // deleted.
            bool success = false;
            FileInfo file = null;

            try
            {
                file = new FileInfo(Path.Combine(Core.App.Application.DownloadDirectory, archive.Name));
                while (file.Exists)
                {
                    file = new FileInfo(Path.Combine(Core.App.Application.DownloadDirectory, Guid.NewGuid().ToString() + "_" + archive.Name));
                }
                archive.MoveTo(file.FullName);
                success = true;

            }
            finally
            {
                if (archive != null)
                {
                    // Refresh makes the FileInfo re-read the disk, because it caches whether the
                    // file exists.
                    archive.Refresh();
                    if (!success && archive.Exists)
                        archive.Delete();
                }
            }

            Logger.General().Info(userName, "IppInstaller was successfully generated");
            // Only the file name is returned; the client builds the download link from it.
            return new JObject() { ["url"] = file.Name };
        }

        public static FileInfo GetIppCertificate(string monitorIp, int port, bool isExternal)
        {
            var connector = new Core.PrinterManager.PrinterManagerConnector(monitorIp, port);
            var certBin = connector.GetIppCertificate(isExternal);

            var certFileName = string.Format("cert_{0}_{1}.cer", monitorIp, isExternal ? "external" : "local");
            var certFile = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, certFileName));
            while (certFile.Exists)
            {
                certFile = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, Guid.NewGuid().ToString() + "_" + certFileName));
            }
            using (var writer = certFile.OpenWrite())
            {
                writer.Write(certBin, 0, certBin.Length);
            }

            return certFile;
        }

        /// <summary>
        /// Builds a ZIP in the web temp directory with the EXE template at its root, a config.cfg,
        /// the driver files under driver\, an optional certificate\cert.cer and the optional import
        /// file under its own name. The ZIP is named expectedArchiveName, or
        /// IppInstaller_&lt;name&gt;.zip when that is null. Returns the archive, and deletes it if
        /// building fails.
        /// </summary>
        public static FileInfo PrepareIppInstallerZip(Lang userLanguage, string url, string name, bool installModeSilent, string expectedArchiveName = null, FileInfo driverZipFile = null, FileInfo certificateFile = null, FileInfo importPropertiesFile = null)
        {
            var archiveName = expectedArchiveName ?? ("IppInstaller_" + name + ".zip");
            var archive = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, archiveName));
            while (archive.Exists)
            {
                archive = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, Guid.NewGuid().ToString() + "_" + archiveName));
            }
            bool success = false;
            try
            {
                // Create mode needs a path that does not exist yet, which the loop above ensures.
                using (var arch = ZipFile.Open(archive.FullName, ZipArchiveMode.Create))
                {
                    // append exe template
                    arch.CreateEntryFromFile(Core.App.Application.IppInstallerExeTemplate, new FileInfo(Core.App.Application.IppInstallerExeTemplate).Name, CompressionLevel.Fastest);

                    FileInfo configFile = null;
                    try
                    {
                        // The config file is written to a uniquely named temporary file and copied
                        // in as config.cfg. It holds the server URL, the name, an optional silent
                        // line, the language and any configured debug string. The
                        // forcecertificate, forceinstalldriver and readonlyserver lines are
                        // written every time.
                        do
                        {
                            configFile = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, Guid.NewGuid().ToString() + ".tmp"));
                        }
                        while (configFile.Exists);
                        using (var stream = configFile.OpenWrite())
                        {
                            using (var writer = new StreamWriter(stream))
                            {
                                writer.WriteLine("server=" + url);
                                writer.WriteLine("name=" + name);
                                if (installModeSilent) {
                                    writer.WriteLine("silent");
                                }
                                writer.WriteLine("forcecertificate");
                                writer.WriteLine("forceinstalldriver");
                                writer.WriteLine("readonlyserver");
                                writer.WriteLine("lang=" + userLanguage.ToString());
                                if (!string.IsNullOrEmpty(App.Config.IppInstallerAddDebugString))
                                    writer.WriteLine(App.Config.IppInstallerAddDebugString);
                            }
                        }

                        // The file is short, so it is stored uncompressed.
                        arch.CreateEntryFromFile(configFile.FullName, "config.cfg", CompressionLevel.NoCompression);
                    }
                    finally
                    {
                        // The temporary config file is removed whether or not adding it succeeded.
                        if (configFile != null)
                        {
                            configFile.Refresh();
                            if (configFile.Exists)
                                configFile.Delete();
                        }
                    }

                    if (driverZipFile != null)
                    {
                        // Each entry of the driver package is extracted to a temporary file and
                        // added again under driver\, keeping its relative path. The temporary file
                        // is deleted after each entry.
                        using (var driverArchive = ZipFile.OpenRead(driverZipFile.FullName))
                            foreach (var driverFile in driverArchive.Entries)
                            {
                                FileInfo df = null;
                                try
                                {
                                    do
                                    {
                                        df = new FileInfo(Path.Combine(Core.App.Application.WebTempDirectory, Guid.NewGuid().ToString() + ".tmp"));
                                    }
                                    while (df.Exists);
                                    driverFile.ExtractToFile(df.FullName);
                                    arch.CreateEntryFromFile(df.FullName, "driver\\" + driverFile.FullName, CompressionLevel.Fastest);
                                }
                                finally
                                {
                                    if (df != null)
                                    {
                                        df.Refresh();
                                        if (df.Exists)
                                            df.Delete();
                                    }
                                }
                            }
                    }

                    if (certificateFile != null)
                        arch.CreateEntryFromFile(certificateFile.FullName, "certificate\\cert.cer", CompressionLevel.Fastest);

                    if (importPropertiesFile != null)
                        arch.CreateEntryFromFile(importPropertiesFile.FullName, Path.GetFileName(importPropertiesFile.FullName), CompressionLevel.Fastest);
                }
                // Success is set only after the using block has closed the archive, so a failure
                // while writing or finishing the ZIP deletes the partial file in the finally
                // block.
                success = true;
            }
            finally
            {
                if (archive != null)
                {
                    archive.Refresh();
                    if (!success && archive.Exists)
                        archive.Delete();
                }
            }
            return archive;
        }
    }
}
