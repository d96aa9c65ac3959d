/*
 * Builds Windows Installer packages with the WiX toolset. Each build stages files in a work
 * directory named after the installer file name, fills a .wxs template and a PowerShell build
 * template, runs that script, and moves the resulting .msi into the final directory.
 * GetClientServiceInstaller stages the client service files together with a JSON queue
 * configuration. GetIppInstaller stages an installer exe, a config.cfg and optional driver,
 * certificate and properties files, and keeps its upgrade code in the database. Both pass a
 * WixConfig to the nested Generate class, which rebuilds the same work directory path from
 * WixWorkDirectory and the installer file name.
 */
using quaravan.Core.DB.WixInstaller;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Logger;
using quaravan.Core.DB.Client;
using quaravan.Core.App;
using static quaravan.Core.DB.DataBase;
using System;
using System.IO;
using System.Collections.Generic;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using System.Diagnostics;
using System.Security;
using System.IO.Compression;
using System.Linq;
using quaravan.Core.Client;
using Newtonsoft.Json;

namespace quaravan.Core.Util.WixInstaller
{
    public static class WixInstaller
    {
        /// <summary>
        /// Returns the FileInfo for the final path computed up front. Generate.Run either moves the
        /// new MSI to that path or throws, so a normal return means a fresh installer was written
        /// there. Any failed copy or build throws out of this method.
        /// </summary>
        public static FileInfo GetClientServiceInstaller(string uid, IClientSetting clientConfiguration, string installerFileName, Lang language, bool installModeSilent = true)
        {
            //Check for installer installerFileName
            var installerFileLocation = new FileInfo(Path.Combine(Core.App.Application.WixFinalDirectory, installerFileName));
            // Removing the old installer first means a failed build leaves no stale package behind
            // at this path.
            if (installerFileLocation.Exists)
            {
                File.Delete(installerFileLocation.FullName);
            }

            //Kill work dir if existing
            var workDir = Path.Combine(Core.App.Application.WixWorkDirectory, installerFileName);
            // The recursive delete gives a clean directory for each build. Every File.Copy below
            // is called without overwrite and would throw if a file from an earlier build were
            // still present.
            if (Directory.Exists(workDir))
            {
                Directory.Delete(workDir, true);
            }

            //Create work dir
            Directory.CreateDirectory(workDir);

            //Copy icon
            File.Copy(Path.Combine(Core.App.Application.WixBaseDirectory, "bririTo.ico"), Path.Combine(workDir, "bririTo.ico"));

            //Files to install
            var filesToInstall = new List<string>();

            //Copy clientService
            string clientServiceFileName = null;
            // Only the file named exactly bririTo_ClientService.exe becomes the service exe.
            // Every other file is listed as an additional file, and all of them are copied. If no
            // file has that name, ServiceExeFileName stays null.
            foreach (var path in Directory.GetFiles(Core.App.Application.ClientServiceDirectory))
            {
                // The file name match is exact and case-sensitive.
                if (Path.GetFileName(path) == "bririTo_ClientService.exe")
                {
                    clientServiceFileName = Path.GetFileName(path);
                }
                else
                {
                    filesToInstall.Add(Path.GetFileName(path));
                }
                // Both the service exe and the additional files are copied into the work
                // directory, where the build script looks for the file sources.
                File.Copy(path, Path.Combine(workDir, Path.GetFileName(path)));
            }

            //Copy files for ippInstaller
            var configFile = new ConfigFile() { CloudUid = uid };
            // queues is the list serialized into config.json. printerNames is used only to build
            // the service description.
            var queues = new List<ConfigQueue>();
            var printerNames = new List<string>();
            // Each queue becomes one ConfigQueue. A driver name gets ".zip" appended, so "Foo"
            // becomes "Foo.zip", and an empty driver name becomes null. PrinterProperties is the
            // file name of IppInstallerImportFilePath, which is the same for every queue that
            // includes it.
            foreach (var queue in clientConfiguration.Queues)
            {
                var queueConfig = new ConfigQueue()
                {
                    Name = queue.Name,
                    LocalPrinterName = queue.LocalPrinterName,
                    Port = queue.LocalPrintPort,
                    PrinterDriver = string.IsNullOrEmpty(queue.PrinterDriver) ? null : queue.PrinterDriver + ".zip",
                    PrinterProperties = queue.IncludePropertiesFile ? Path.GetFileName(Core.App.Application.IppInstallerImportFilePath) : null,
                };
                printerNames.Add(queueConfig.Name);
                // The Contains check copies each driver zip only once. If two queues both use
                // driver "Foo", the second finds "Foo.zip" already listed and skips the copy that
                // would otherwise throw because the file exists. A missing source zip in
                // PrinterDriverDirectory makes File.Copy throw and aborts the build.
                if (!string.IsNullOrEmpty(queueConfig.PrinterDriver) && !filesToInstall.Contains(queueConfig.PrinterDriver))
                {
                    filesToInstall.Add(queueConfig.PrinterDriver);
                    var driverZip = new FileInfo(Path.Combine(Core.App.Application.PrinterDriverDirectory, queueConfig.PrinterDriver));
                    var driverZipWix = new FileInfo(Path.Combine(workDir, queueConfig.PrinterDriver));
                    File.Copy(driverZip.FullName, driverZipWix.FullName);
                }
                // The properties file is deduplicated the same way. It is copied once under its
                // own file name, however many queues set IncludePropertiesFile.
                if (!string.IsNullOrEmpty(queueConfig.PrinterProperties) && !filesToInstall.Contains(queueConfig.PrinterProperties))
                {
                    filesToInstall.Add(queueConfig.PrinterProperties);

                    var propertiesFilePath = new FileInfo(Path.Combine(workDir, queueConfig.PrinterProperties));
                    File.Copy(Core.App.Application.IppInstallerImportFilePath, propertiesFilePath.FullName);
                }
                queues.Add(queueConfig);
            }
            configFile.Queues = queues;
            // config.json is written into the work directory and added to the package like any
            // other staged file.
            var jsonString = JsonConvert.SerializeObject(configFile, Formatting.Indented);
            File.WriteAllText(Path.Combine(workDir, "config.json"), jsonString);
            filesToInstall.Add("config.json");

            //Copy ippclient
            File.Copy(Core.App.Application.IppClientExe, Path.Combine(workDir, "ippclient.exe"));
            filesToInstall.Add("ippclient.exe");

            //Wix config
            string serviceName = Misc.Text.GetText("client_service.name");
            // The single format argument joins the queue names with the upgrade code and version.
            // Queues "A" and "B" with version "1.2" give "A, B GUID: <upgrade code> v1.2".
            string description = string.Format(Misc.Text.GetText("client_service.description"), string.Join(", ", printerNames) + " GUID: " + clientConfiguration.UpgradeCode.ToString() + " v" + clientConfiguration.Version);
            // When ClientServiceEnabled is set, the "_old" text keys replace both the display name
            // and the description. The same argument string is passed to the format.
            if (Core.App.Config.ClientServiceEnabled)
            {
                serviceName = Misc.Text.GetText("client_service.name_old");
                description = string.Format(Misc.Text.GetText("client_service.description_old"), string.Join(", ", printerNames) + " GUID: " + clientConfiguration.UpgradeCode.ToString() + " v" + clientConfiguration.Version);
            }

            // The description fills Description, Comments, ServiceDisplayName and
            // ServiceDescription alike. The Windows service name is always the product name plus
            // "_client".
            var wixConfig = new WixConfig()
            {
                InstallerFileName = installerFileName,
                UpgradeCode = clientConfiguration.UpgradeCode,
                Version = clientConfiguration.Version,
                Name = serviceName,
                Manufactor = "Example Vendor Ltd",
                Description = description,
                Comments = description,
                InstallService = true,
                ServiceExeFileName = clientServiceFileName,
                ServiceName = ApplicationInfo.Product.Name + "_client",
                ServiceDisplayName = description,
                ServiceDescription = description,
                LaunchExe = false,
                LaunchExeFileName = null,
                LaunchExeUninstall = false,
                LaunchExeUninstallParam = null,
                ShowGui = !installModeSilent,
                AddToStartMenu = false,
                AdditionalFilesToInstall = filesToInstall,
                Language = language
            };

            //Generate
            var generate = new Generate(wixConfig);
            // Run throws if no MSI was produced, and that exception reaches the caller here.
            generate.Run();

            return installerFileLocation;
        }

        /// <summary>
        /// If a record with the same installer file name exists, its upgrade code is reused.
        /// Otherwise a new one is created and stored only after a successful build.
        /// </summary>
        public static FileInfo GetIppInstaller(
            string ippServerUrl,
            string printerName,
            bool installModeSilent,
            string installerFileName,
            FileInfo driverZipFile,
            FileInfo certificateFile,
            FileInfo importPropertiesFile,
            Lang language
        )
        {
            //Check for installer installerFileName
            var installerFileLocation = new FileInfo(Path.Combine(Core.App.Application.WixFinalDirectory, installerFileName));

            //default upgradecode for uniqu installer per printer, if installer does not exist
            Guid upgradeCode = Guid.NewGuid();

            //if installer is already in database, use upgradeCode from database
            var installerFromDB = WixInstallerFactory.FindByInstallerFileName(installerFileName);
            if (installerFromDB != null)
            {
                upgradeCode = installerFromDB.UpgradeCode;
                Logger.General().Info(installerFileName, "Using upgradeCode from DB: " + upgradeCode);
            }

            //Kill work dir if existing
            var workDir = Path.Combine(Core.App.Application.WixWorkDirectory, installerFileName);
            // The earlier final installer is not deleted here. Run replaces it only once a new MSI
            // exists.
            if (Directory.Exists(workDir))
            {
                Directory.Delete(workDir, true);
            }

            //Create work dir
            Directory.CreateDirectory(workDir);

            //Copy icon
            File.Copy(Path.Combine(Core.App.Application.WixBaseDirectory, "bririTo.ico"), Path.Combine(workDir, "bririTo.ico"));

            //Copy exe;
            string exeFile = (new FileInfo(Core.App.Application.IppInstallerExeTemplate)).Name;
            // The exe is copied but not added to filesToInstall. The template is expected to
            // reference it through LaunchExeFileName.
            File.Copy(Core.App.Application.IppInstallerExeTemplate, Path.Combine(workDir, exeFile));

            //Files to install
            var filesToInstall = new List<string>();

            //Generate config.cfg and write to disk
            var config = "server=" + ippServerUrl + Environment.NewLine;
            config += "name=" + printerName + Environment.NewLine;
            if (installModeSilent)
            {
                config += "silent" + Environment.NewLine;
            }
            //install certificate
            config += "forcecertificate" + Environment.NewLine;
            //Set printer queue to readonly
            config += "readonlyserver" + Environment.NewLine;
            //Installation within SBS Env for local server 2016
            config += "forceinstalldriver" + Environment.NewLine;
            // The configured debug string is appended verbatim as one extra line.
            if (!String.IsNullOrEmpty(Core.App.Config.IppInstallerAddDebugString))
            {
                config += Core.App.Config.IppInstallerAddDebugString + Environment.NewLine;
            }
            File.WriteAllText(Path.Combine(workDir, "config.cfg"), config);
            filesToInstall.Add("config.cfg");

            //copy additional driver zip
            if (driverZipFile != null)
            {
                // Optional files are staged under fixed names (driver.zip, cert.cer,
                // printer_properties.txt), whatever the source files are called. A null argument
                // simply leaves that file out of the package.
                File.Copy(driverZipFile.FullName, Path.Combine(workDir, "driver.zip"));
                filesToInstall.Add("driver.zip");
            }

            //copy additional certificate
            if (certificateFile != null)
            {
                File.Copy(certificateFile.FullName, Path.Combine(workDir, "cert.cer"));
                filesToInstall.Add("cert.cer");
            }

            //copy additional importPropertiesFile
            if (importPropertiesFile != null)
            {
                File.Copy(importPropertiesFile.FullName, Path.Combine(workDir, "printer_properties.txt"));
                filesToInstall.Add("printer_properties.txt");
            }

            //Wix config
            var wixConfig = new WixConfig()
            {
                InstallerFileName = installerFileName,
                UpgradeCode = upgradeCode,
                Version = "2.0.2",
                Name = ApplicationInfo.Product.Name + " IPP Printer installer (" + printerName + ")",
                Manufactor = "Example Vendor Ltd",
                Description = "Install ipp printer " + printerName + " for " + ApplicationInfo.Product.Name + " 5.7.3",
                Comments = "IppInstaller 2.0.2",
                LaunchExe = true,
                LaunchExeFileName = exeFile,
                LaunchExeUninstall = true,
                LaunchExeUninstallParam = "uninstallall",
                ShowGui = !installModeSilent,
                AddToStartMenu = false,
                AdditionalFilesToInstall = filesToInstall,
                Language = language
            };
            //Generate
            var generate = new Generate(wixConfig);
            // The version "2.0.2" is hard-coded and used in the WixConfig, its Comments and the
            // database record.
            generate.Run();

            // This runs only after Run has returned, so a failed build never records a newly
            // generated upgrade code. For an existing record only its Version property is set
            // here.
            if (installerFromDB == null)
            {
                WixInstallerFactory.Create(WixInstallerType.IppInstallerSilentVQueue, installerFileName, ippServerUrl, printerName, wixConfig.UpgradeCode, "2.0.2", language);
            }
            else
            {
                installerFromDB.Version = "2.0.2";
            }

            return installerFileLocation;
        }

        /// <summary>
        /// Turns one WixConfig into an MSI. The constructor prepares directories, and Run performs
        /// the ordered build steps.
        /// </summary>
        private class Generate{
            private WixConfig wixConfig;
            private string binDirectory = string.Empty;
            private string workDirectory = string.Empty;
            /// <summary>
            /// If the bin directory is missing it is extracted from wixbin.zip. If that zip is
            /// missing too, nothing is extracted here. The work directory and the final directory
            /// are created when absent.
            /// </summary>
            internal Generate(WixConfig wixConfig)
            {
                binDirectory = Path.Combine(Core.App.Application.WixBaseDirectory,"bin");
                if (!Directory.Exists(binDirectory))
                {
                    //Check for wix zip
                    var wixZip = Path.Combine(Core.App.Application.WixBaseDirectory,"wixbin.zip");
                    if (File.Exists(wixZip))
                    {
                        ZipFile.ExtractToDirectory(wixZip, binDirectory);
                    }
                }

                workDirectory = Path.Combine(Core.App.Application.WixWorkDirectory,wixConfig.InstallerFileName);
                this.wixConfig = wixConfig;
                if (!Directory.Exists(workDirectory))
                {
                    Directory.CreateDirectory(workDirectory);
                }
                if (!Directory.Exists(Core.App.Application.WixFinalDirectory))
                {
                    Directory.CreateDirectory(Core.App.Application.WixFinalDirectory);
                }
            }

            private Generate()
            {
            }

            /// <summary>
            /// The order matters: the .wxs and build.ps1 must both be in the work directory before
            /// PowerShell runs. Success is judged only by whether "&lt;InstallerFileName&gt;.msi"
            /// exists afterwards. The script's exit code is not checked.
            /// </summary>
            public void Run()
            {
                GenerateWixSetup();
                GeneratePsScript();
                RunPsScript();

                // The final name drops the ".msi" that the build adds. For installer name
                // "Printer1", "Printer1.msi" in the work directory is moved to "Printer1" in the
                // final directory.
                var installMsi = Path.Combine(workDirectory, wixConfig.InstallerFileName + ".msi");
                var installFinal = Path.Combine(Core.App.Application.WixFinalDirectory, wixConfig.InstallerFileName);
                if (File.Exists(installMsi))
                {
                    Core.Log.Logger.General().Info(wixConfig.InstallerFileName, "Installer created " + installMsi + " with size of " + new FileInfo(installMsi).Length + " bytes");
                    //Move file to completed destination directory
                    if (File.Exists(installFinal))
                    {
                        // File.Move(string, string) throws if the destination exists, so an
                        // earlier installer is deleted first.
                        File.Delete(installFinal);
                    }
                    File.Move(installMsi, installFinal);
                    Core.Log.Logger.General().Info(wixConfig.InstallerFileName, "Installer moved to " + installFinal);

                    //Clean up workingDirectory
                    if (!Core.App.Config.WixInstallerKeepWorkDirectory)
                    {
                        // The work directory is removed only after a successful build. After a
                        // failure, or when WixInstallerKeepWorkDirectory is set, it stays in
                        // place.
                        Directory.Delete(workDirectory, true);
                    }
                }
                else
                {
                    Core.Log.Logger.General().Error(wixConfig.InstallerFileName, "Installer not created at " + installMsi);
                    // The thrown message points to the log, because the build output was written
                    // there by RunPsScript.
                    throw new Exception("Installer not created at " + installMsi + ". Please check logfile for errors");
                }
            }

            /// <summary>
            /// Placeholders are replaced by plain string substitution. Free-text values go through
            /// SecurityElement.Escape so that characters such as &amp; and &lt; stay valid XML. A
            /// null value, including null returned by Escape for null input, removes the
            /// placeholder, because String.Replace treats a null replacement as empty. Booleans are
            /// written as "true" or "false".
            /// </summary>
            private void GenerateWixSetup()
            {
                //Load build template
                var templatefile = Path.Combine(Core.App.Application.WixBaseDirectory,"setup_template.wxs");
                if (!File.Exists(templatefile))
                {
                    throw new Exception("Error! Can't access " + templatefile);
                }
                var setupWxs = File.ReadAllText(templatefile);

                //Fill Template with data
                setupWxs = setupWxs.Replace("$(var.Name)", SecurityElement.Escape(wixConfig.Name));
                setupWxs = setupWxs.Replace("$(var.Version)", wixConfig.Version);
                setupWxs = setupWxs.Replace("$(var.Manufacturer)", SecurityElement.Escape(wixConfig.Manufactor));
                setupWxs = setupWxs.Replace("$(var.UpgradeCode)", SecurityElement.Escape(wixConfig.UpgradeCode.ToString()));
                setupWxs = setupWxs.Replace("$(var.Description)", SecurityElement.Escape(wixConfig.Description));
                setupWxs = setupWxs.Replace("$(var.Comments)", SecurityElement.Escape(wixConfig.Comments));
                // The downgrade message is looked up in the installer's language, with the product
                // name as its {0} argument.
                setupWxs = setupWxs.Replace("$(var.DownGradeErrorMessage)", SecurityElement.Escape(string.Format(Core.Misc.Text.GetText("installer.downgrade_error_message", wixConfig.Language), new object[] { wixConfig.Name })));
                setupWxs = setupWxs.Replace("$(var.WinVerErrorMessage)", SecurityElement.Escape(Core.Misc.Text.GetText("installer.win_ver_error_message", wixConfig.Language)));
                setupWxs = setupWxs.Replace("$(var.InstallService)", wixConfig.InstallService.ToString().ToLower());
                setupWxs = setupWxs.Replace("$(var.ServiceExeFileName)", wixConfig.ServiceExeFileName);
                setupWxs = setupWxs.Replace("$(var.ServiceName)", wixConfig.ServiceName);
                setupWxs = setupWxs.Replace("$(var.ServiceDisplayName)", SecurityElement.Escape(wixConfig.ServiceDisplayName));
                setupWxs = setupWxs.Replace("$(var.ServiceDescription)", SecurityElement.Escape(wixConfig.ServiceDescription));
                setupWxs = setupWxs.Replace("$(var.LaunchExe)", wixConfig.LaunchExe.ToString().ToLower());
                setupWxs = setupWxs.Replace("$(var.LaunchExeFileName)", wixConfig.LaunchExeFileName);
                setupWxs = setupWxs.Replace("$(var.LaunchExeUninstall)", wixConfig.LaunchExeUninstall.ToString().ToLower());
                setupWxs = setupWxs.Replace("$(var.LaunchExeUninstallParam)", SecurityElement.Escape(wixConfig.LaunchExeUninstallParam));

                //Files to install
                var localFiles = string.Empty;
                // Each staged file becomes one File element whose Source is a bare file name,
                // resolved against the work directory where the build runs. An empty or null list
                // replaces the placeholder with nothing.
                if (wixConfig.AdditionalFilesToInstall != null && wixConfig.AdditionalFilesToInstall.Count > 0)
                {
                    foreach (var file in wixConfig.AdditionalFilesToInstall)
                    {
                        localFiles += "<File Source=\"" + file + "\" KeyPath=\"no\"/>" + Environment.NewLine;
                    }
                }
                setupWxs = setupWxs.Replace("$(var.FilesToInstall)", localFiles);
                setupWxs = setupWxs.Replace("$(var.ShowGui)", wixConfig.ShowGui.ToString().ToLower());
                setupWxs = setupWxs.Replace("$(var.AddToStartMenu)", wixConfig.AddToStartMenu.ToString().ToLower());

                //Save new buildfile to disk
                File.WriteAllText(Path.Combine(workDirectory, wixConfig.InstallerFileName + ".wxs"), setupWxs);
            }

            /// <summary>
            /// Small-business hosts get a separate build template. Either template must contain the
            /// literal tokens "$Lanuage" and "$UniqueName", which are replaced exactly as spelled.
            /// </summary>
            private void GeneratePsScript()
            {
                //Load build template
                var templatefile = Path.Combine(Core.App.Application.WixBaseDirectory , "build_template.ps1");
                if (CloudManager.StartupInfo.IsSmallBusinessHost){
                    templatefile = Path.Combine(Core.App.Application.WixBaseDirectory, "build_template_smallbusiness.ps1");
                }
                
                if (!File.Exists(templatefile))
                {
                    throw new Exception("Error! Can't access " + templatefile);
                }
                var skriptcontent = File.ReadAllText(templatefile);
                skriptcontent = skriptcontent.Replace("$Lanuage", ConvertLanguage(wixConfig));
                // The prefix ".\" makes the name relative to the work directory, which is the
                // script's working directory.
                skriptcontent = skriptcontent.Replace("$UniqueName", @".\" + wixConfig.InstallerFileName);

                //Save new buildfile to disk
                File.WriteAllText(Path.Combine(workDirectory, "build.ps1"), skriptcontent);

            }

            /// <summary>
            /// Runs build.ps1 through the PowerShell call operator inside the work directory.
            /// Stream redirection requires UseShellExecute to be false.
            /// </summary>
            private void RunPsScript()
            {
                var startInfo = new ProcessStartInfo();
                startInfo.FileName = "powershell.exe";
                startInfo.Arguments = "& '.\\build.ps1'";
                startInfo.WorkingDirectory = workDirectory;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                var process = new Process();
                process.StartInfo = startInfo;
                // The output handler also logs the null line that marks end of stream. The error
                // handler skips it.
                process.OutputDataReceived += (sender, args) => Core.Log.Logger.General().Info(wixConfig.InstallerFileName, "received output: " + args.Data);
                process.ErrorDataReceived += (sender, args) => { if (args.Data != null) Core.Log.Logger.General().Error(wixConfig.InstallerFileName, "received error: " + args.Data); };

                Core.Log.Logger.General().Info(wixConfig.InstallerFileName, "Running command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);

                process.Start();
                // Both streams are read asynchronously right after Start. Without a reader, the
                // child process could block once a pipe buffer fills.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                var lastTimeCheck = DateTime.Now;
                while (!process.HasExited)
                {
                    System.Threading.Thread.Sleep(100);
                    // lastTimeCheck is never reset, so this is a total limit of five minutes from
                    // start. The 100 ms polling delay adds at most that much to it.
                    if (DateTime.Now - lastTimeCheck > TimeSpan.FromMinutes(5))
                    {
                        process.Kill();
                        throw new Exception("Can't create Installer " + wixConfig.InstallerFileName + ". Timeout of 5 minutes reached.");
                    }
                }
                Core.Log.Logger.General().Info(wixConfig.InstallerFileName, "Finsished command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);
            }

            /// <summary>
            /// Maps the installer's Lang value to a culture name accepted by the build template,
            /// with en-US as fallback.
            /// </summary>
            private string ConvertLanguage(WixConfig wixConfig)
            {
                // Only these culture names pass the check below. Any other result falls back to
                // en-US.
                string[] available = {"ar-SA",
"bg-BG",
"ca-ES",
"hr-HR", "cs-CZ",
"da-DK",
"nl-NL",
"en-US",
"et-EE",
"fi-FI",
"fr-FR",
"de-DE",
"el-GR",
"he-IL",
"hi-IN",
"hu-HU",
"it-IT",
"ja-JP",
"kk-KZ",
"ko-KR",
"lv-LV",
"lt-LT",
"nb-NO",
"pl-PL",
"pt-BR",
"pt-PT",
"ro-RO",
"ru-RU",
"sr-Latn-CS",
"zh-CN",
"sk-SK",
"sl-SI",
"es-ES",
"sv-SE",
"th-TH",
"zh-HK",
"zh-TW",
"tr-TR",
"uk-UA"
};

                var result = "en-US";

                if (wixConfig.Language == Languages.Auto)
                {
                    // Auto takes the culture of the calling thread. "de-AT" or "en-GB" are not in
                    // the list, so they end up as en-US with a warning.
                    result = System.Globalization.CultureInfo.CurrentCulture.Name;
                }
                else if (wixConfig.Language == Languages.English)
                {
                    result = "en-US";
                }
                else if (wixConfig.Language == Languages.Danish)
                {
                    result = "da-DK";
                }
                else if (wixConfig.Language == Languages.Estonian)
                {
                    result = "et-EE";
                }
                else if (wixConfig.Language == Languages.Greek)
                {
                    result = "el-GR";
                }
                else if (wixConfig.Language == Languages.Serbian)
                {
                    result = "sr-Latn-CS";
                }
                else if (wixConfig.Language == Languages.Ukrainian)
                {
                    result = "uk-UA";
                }
                else if (wixConfig.Language == Languages.Swedish)
                {
                    result = "sv-SE";
                }
                else if (wixConfig.Language == Languages.Norwegian)
                {
                    result = "nb-NO";
                }
                else
                {
                    // The default doubles the enum text. A value printing as "de" yields "de-DE",
                    // while one printing as a full word yields a name that fails the list check.
                    result = wixConfig.Language.ToString().ToLower() + "-" + wixConfig.Language.ToString().ToUpper();
                }

                // Contains here is LINQ's ordinal, case-sensitive comparison, so the casing must
                // match the list exactly.
                if (!available.Contains(result))
                {
                    Logger.General().Warning(wixConfig.InstallerFileName, "Language " + (string)wixConfig.Language + " converted to " + result + " is not supported. Using english");
                    result = "en-US";
                }

                return result;
            }
        }
    }
}
