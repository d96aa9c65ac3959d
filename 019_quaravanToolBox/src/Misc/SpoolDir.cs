using Microsoft.Win32;
using System;
using System.IO;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// The print spooler's job folder and its "virtual" subfolder, where encrypted IPP jobs and the
    /// copies of virtual-queue jobs are kept. Every program that writes or reads spool files asks here.
    /// The environment variable QUARAVAN_SPOOL_DIR overrides the folder; otherwise Windows' spooler
    /// setting is read, and on other systems the folder "spool" beside the program folder is used.
    /// </summary>
    public static class SpoolDir
    {
        public const string VirtualDir = "virtual";

        public const string SpoolDirVariable = "QUARAVAN_SPOOL_DIR";

        public static string GetSpoolDirectory()
        {
            var dir = Environment.GetEnvironmentVariable(SpoolDirVariable);
            if (string.IsNullOrEmpty(dir))
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    dir = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Print\Printers", "DefaultSpoolDirectory", null) as string;
                    if (string.IsNullOrEmpty(dir))
                    {
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"spool\PRINTERS");
                    }
                }
                else
                {
                    dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "spool"));
                }
            }
            dir = dir.TrimEnd('\\', '/');
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        public static string GetVirtualSpoolDirectory()
        {
            var dir = GetSpoolDirectory() + "\\" + VirtualDir;
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }
    }
}
