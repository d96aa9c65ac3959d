/*
 * Rewrites the VERSIONINFO resource of a binary by running the external tool at
 * Application.ResourceHackerExe three times: extract the resource to a .rc text file, compile the
 * edited text to .res, and modify the input, saving the result under the output name.
 * UpdateVersionInfo drives that sequence and edits the .rc text between runs by replacing the
 * VALUE line for each non-empty VersionInfo field. GetVersionInfo reads a file's current values to
 * fill a VersionInfo. Each tool run is polled until it exits, and it is killed with an exception
 * on timeout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.Util
{
    public class ResourceHacker
    {
        /// <summary>
        /// Shared across calls and appended to the temporary .rc name, so successive calls get
        /// distinct files such as app.dll_0.rc, then app.dll_1.rc.
        /// </summary>
        static int UNIQUE_COUNTER = 0;
        /// <summary>
        /// Replaces the rest of the first line that contains search: the text after the key, up to
        /// the next \r\n, is swapped for replace. If the key is absent the text is returned
        /// unchanged. replace must be a two-character prefix, then the value, then a closing quote,
        /// which is how every caller builds it.
        /// </summary>
        private static string ReplaceInResourceFile(string resourceFileString, string search, string replace)
        {
            int i = resourceFileString.IndexOf(search);
            if (i < 0)
            {
                return resourceFileString;
            }

            // Apostrophes inside the value are held as '\u0001' until the quote swap is undone.
            replace = replace.Substring(0, 2) + replace.Substring(2, replace.Length - 3).Replace('\'', '\u0001') + replace.Substring(replace.Length - 1);
            int j = resourceFileString.IndexOf("\r\n", i);
            resourceFileString = resourceFileString.Substring(0, i + search.Length) + replace + resourceFileString.Substring(j, resourceFileString.Length - j);

            return resourceFileString;
        }
        /// <summary>
        /// Writes a copy of inputFileName whose version strings are replaced by the non-empty
        /// fields of versionInfo, and returns outputFileName. Null or empty fields keep the value
        /// already in the file. The passed object is changed: ResourceFile and ResourceFileCompiled
        /// are set to temporary paths, which are deleted again before a normal return.
        /// </summary>
        public static string UpdateVersionInfo(string inputFileName, string outputFileName, ResourceHacker.VersionInfo versionInfo)
        {
            string logId = Path.GetFileName(inputFileName);

            // VersionInfo is a class, so this variable and xv below refer to the same object as
            // versionInfo. The paths stored through them are read back through versionInfo.
            VersionInfo versionInfoToWrite = versionInfo;

            // For example, tool.dll gives tool.dll_3.rc beside it when the counter stands at 3.
            versionInfoToWrite.ResourceFile = ExtractVersionInfoToFile(inputFileName, inputFileName + "_" + (UNIQUE_COUNTER++).ToString() + ".rc");
            

            // The extracted text is kept in memory and the file is removed. The edited text is
            // written back to the same path before compiling.
            string resourceFileString = File.ReadAllText(versionInfo.ResourceFile);
            File.Delete(versionInfo.ResourceFile);
            // Double quotes become single quotes so the search keys below need no escaping. The
            // swap is undone before writing. Apostrophes already present are held as '\u0001' meanwhile.
            resourceFileString = resourceFileString.Replace('\'', '\u0001').Replace('"', '\'');

            // Each key below matches the quote-swapped form of a VALUE line, and only the first
            // matching line changes. The key for the assembly version contains a space.
            if (!String.IsNullOrEmpty(versionInfo.Comments))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'Comments',", " '" + versionInfo.Comments + "'");
            }

            if (!String.IsNullOrEmpty(versionInfo.CompanyName))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'CompanyName',", " '" + versionInfo.CompanyName + "'");
            }

            if (!String.IsNullOrEmpty(versionInfo.FileDescription))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'FileDescription',", " '" + versionInfo.FileDescription + "'");
            }

            if (!String.IsNullOrEmpty(versionInfo.FileVersion))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'FileVersion',", " '" + versionInfo.FileVersion + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.InternalName))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'InternalName',", " '" + versionInfo.InternalName + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.LegalCopyright))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'LegalCopyright',", " '" + versionInfo.LegalCopyright + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.LegalTrademarks))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'LegalTrademarks',", " '" + versionInfo.LegalTrademarks + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.OriginalFilename))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'OriginalFilename',", " '" + versionInfo.OriginalFilename + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.ProductName))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'ProductName',", " '" + versionInfo.ProductName + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.ProductVersion))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'ProductVersion',", " '" + versionInfo.ProductVersion + "'");
            }
            if (!String.IsNullOrEmpty(versionInfo.AssemblyVersion))
            {
                resourceFileString = ReplaceInResourceFile(resourceFileString, "VALUE 'Assembly Version',", " '" + versionInfo.AssemblyVersion + "'");
            }
            // Undoes the swap in this order: single quotes back to double quotes first, then the
            // held apostrophes back to apostrophes. In the reverse order the restored apostrophes
            // would turn into double quotes too.
            resourceFileString = resourceFileString.Replace('\'', '"').Replace('\u0001', '\'');
            File.WriteAllText(versionInfo.ResourceFile, resourceFileString);

            VersionInfo xv = versionInfo;
            // The .res path is the .rc path with its extension changed, for example tool.dll_3.rc
            // to tool.dll_3.res.
            xv.ResourceFileCompiled = CompileVersionInfo(versionInfo.ResourceFile, Path.ChangeExtension(versionInfo.ResourceFile, ".res"));


            // 3) update version info
            if (File.Exists(outputFileName))
            {
                File.Delete(outputFileName);
            }

            // Modify action: open the input, save it as the output, and replace only the
            // VERSIONINFO resource with the compiled .res.
            string arguments = String.Empty;
            arguments += "-open \"" + inputFileName + "\" ";
            arguments += "-save \"" + outputFileName + "\" ";
            arguments += "-action modify ";
            arguments += "-res \"" + versionInfo.ResourceFileCompiled + "\" ";
            arguments += "-mask VERSIONINFO";

            // Redirecting output needs UseShellExecute set to false. The same settings recur in
            // the extract and compile runs.
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = Application.ResourceHackerExe;
            startInfo.Arguments = arguments;
            startInfo.WorkingDirectory = Application.ResourceHackerDirectory;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            Process process = new Process();
            process.StartInfo = startInfo;
            // On small-business hosts, the UID read here on the calling thread is set again inside
            // the output handler, which runs on another thread, before each line is logged.
            string smallBusinessUid = null;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                smallBusinessUid = SmallBusiness.StaticUid;
            process.OutputDataReceived += (sender, args) =>
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    SmallBusiness.StaticUid = smallBusinessUid;

                Logger.General().Info("", "received output: " + args.Data);
            };
            Logger.General().Info("", "Running command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);
            process.Start();
            // Both pipes are read asynchronously, which keeps the child from stalling on a full
            // pipe. No handler is attached for error lines, so they are discarded.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            DateTime beginTime = DateTime.Now;
            // Polls every 100 ms. After 5 minutes the tool is killed and an exception is thrown,
            // and the temporary .rc and .res files stay on disk.
            while (!process.HasExited)
            {
                Thread.Sleep(100);
                if (DateTime.Now - beginTime > TimeSpan.FromMinutes(5))
                {
                    process.Kill();
                    throw new Exception(" Timeout of 5 minutes reached.");
                }

            }
            Logger.General().Info("", "Finsished command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);

            File.Delete(versionInfo.ResourceFile);
            File.Delete(versionInfo.ResourceFileCompiled);

            DirectoryInfo dirInfo1 = new DirectoryInfo(outputFileName);
            dirInfo1.MoveTo(outputFileName + "_temp");
            DirectoryInfo dirInfo2 = new DirectoryInfo(outputFileName + "_temp");
            dirInfo2.MoveTo(outputFileName);

            return outputFileName;
        }

        private void processDataReceived(object sender, DataReceivedEventArgs args)
        {
        }

        /// <summary>
        /// Never throws: a failure is logged, and the object comes back with whatever fields were
        /// set before it. AssemblyVersion is read last, through Assembly.LoadFile, so for a file
        /// that is not a .NET assembly the ten FileVersionInfo strings are still filled and only
        /// AssemblyVersion stays null.
        /// </summary>
        public static VersionInfo GetVersionInfo(string inputFileName)
        {
            VersionInfo versionInfo = new VersionInfo();

            try
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(inputFileName);
                versionInfo.Comments = fvi.Comments;
                versionInfo.CompanyName = fvi.CompanyName;
                versionInfo.FileDescription = fvi.FileDescription;
                versionInfo.FileVersion = fvi.FileVersion;
                versionInfo.InternalName = fvi.InternalName;
                versionInfo.LegalCopyright = fvi.LegalCopyright;
                versionInfo.LegalTrademarks = fvi.LegalTrademarks;
                versionInfo.OriginalFilename = fvi.OriginalFilename;
                versionInfo.ProductName = fvi.ProductName;
                versionInfo.ProductVersion = fvi.ProductVersion;
                versionInfo.AssemblyVersion = Assembly.LoadFile(inputFileName).GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Logger.System().Error("Error while reading fileVersionInfo from " + inputFileName + " " + ex);
            }
            return versionInfo;
        }


        /// <summary>
        /// Extracts the VERSIONINFO resource of inputFileName to versionInfoFileName as resource
        /// script text and returns that path. Any existing target is deleted first, so the check
        /// after the run shows whether this run produced the file. A missing result or a run longer
        /// than one minute throws.
        /// </summary>
        static string ExtractVersionInfoToFile(string inputFileName, string versionInfoFileName)
        {
            string logId = Path.GetFileName(inputFileName);

            if (File.Exists(versionInfoFileName))
            {
                File.Delete(versionInfoFileName);
            }

            string arguments = String.Empty;
            arguments += "-open \"" + inputFileName + "\" ";
            arguments += "-save \"" + versionInfoFileName + "\" ";
            arguments += "-action extract ";
            arguments += "-mask VERSIONINFO,, ";
            arguments += "-log CONSOLE ";

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = Application.ResourceHackerExe;
            startInfo.Arguments = arguments;
            startInfo.WorkingDirectory = Application.ResourceHackerDirectory;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            Process process = new Process();
            process.StartInfo = startInfo;
            string smallBusinessUid = null;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                smallBusinessUid = SmallBusiness.StaticUid;
            process.OutputDataReceived += (sender, args) =>
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    SmallBusiness.StaticUid = smallBusinessUid;

                Logger.General().Info(logId, "received output: " + args.Data);
            };
            Logger.General().Info(logId, "Running command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            DateTime beginTime = DateTime.Now;
            while (!process.HasExited)
            {
                Thread.Sleep(100);
                if (DateTime.Now - beginTime > TimeSpan.FromMinutes(1))
                {
                    process.Kill();
                    throw new Exception("ExtractVersionInfoToFile from " + inputFileName + " timeout of 1 minutes reached.");
                }

            }
            Logger.General().Info(logId, "Finsished command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);

            if (!File.Exists(versionInfoFileName))
            {
                throw new Exception("Can't extract VersionInfo from file " + inputFileName + ". Expected result " + versionInfoFileName + " does not exist.");
            }
            return versionInfoFileName;
        }

        /// <summary>
        /// Compiles a .rc resource script into a binary .res file with the same steps as the
        /// extraction: delete, run, poll and check. It also has a one-minute limit.
        /// </summary>
        static string CompileVersionInfo(string inputVersionInfoFileName, string outputVersionInfoFileName)
        {
            string logId = Path.GetFileName(inputVersionInfoFileName);

            if (File.Exists(outputVersionInfoFileName))
            {
                File.Delete(outputVersionInfoFileName);
            }

            string arguments = String.Empty;
            arguments += "-open \"" + inputVersionInfoFileName + "\" ";
            arguments += "-save \"" + outputVersionInfoFileName + "\" ";
            arguments += "-action compile ";
            arguments += "-log CONSOLE ";

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = Application.ResourceHackerExe;
            startInfo.Arguments = arguments;
            startInfo.WorkingDirectory = Application.ResourceHackerDirectory;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            Process process = new Process();
            process.StartInfo = startInfo;
            string smallBusinessUid = null;
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
                smallBusinessUid = SmallBusiness.StaticUid;
            process.OutputDataReceived += (sender, args) =>
            {
                if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    SmallBusiness.StaticUid = smallBusinessUid;

                Logger.General().Info(logId, "received output: " + args.Data);
            };
            Logger.General().Info(logId, "Running command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            DateTime beginTime = DateTime.Now;
            while (!process.HasExited)
            {
                Thread.Sleep(100);
                if (DateTime.Now - beginTime > TimeSpan.FromMinutes(1))
                {
                    process.Kill();
                    throw new Exception("CompileVersionInfo of " + inputVersionInfoFileName + " timeout of 1 minutes reached.");
                }

            }
            Logger.General().Info(logId, "Finsished command " + startInfo.FileName + " " + startInfo.Arguments + " in directory " + startInfo.WorkingDirectory);

            if (!File.Exists(outputVersionInfoFileName))
            {
                throw new Exception("Can't compile VersionInfo " + inputVersionInfoFileName + ". Expected result " + outputVersionInfoFileName + " does not exists.");
            }
            return outputVersionInfoFileName;
        }

        /// <summary>
        /// Version strings that mirror the FileVersionInfo fields, plus the assembly version. In
        /// UpdateVersionInfo a null or empty value leaves that entry unchanged.
        /// </summary>
        public class VersionInfo
        {
            public string Comments { get; set; }
            public string CompanyName { get; set; }
            public string FileDescription { get; set; }
            public string FileVersion { get; set; }
            public string InternalName { get; set; }
            public string LegalCopyright { get; set; }
            public string LegalTrademarks { get; set; }
            public string OriginalFilename { get; set; }
            public string ProductName { get; set; }
            public string ProductVersion { get; set; }
            public string AssemblyVersion { get; set; }

            /// <summary>
            /// Temporary working paths that UpdateVersionInfo sets; callers need not fill them.
            /// </summary>
            public string ResourceFile { get; set; }
            public string ResourceFileCompiled { get; set; }
        }
    }
}
