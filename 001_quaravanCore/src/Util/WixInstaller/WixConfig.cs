using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
namespace quaravan.Core.Util.WixInstaller
{
    /// <summary>
    /// Settings for building an MSI installer. This class only holds values and checks none of
    /// them, so Version is not verified to have four parts here. Anything left unset keeps its
    /// default: UpgradeCode is Guid.Empty, AdditionalFilesToInstall is null rather than an empty
    /// list, and every flag is false. That means no service is installed, nothing is launched after
    /// install or uninstall, dialogs are hidden and no start menu entry is created unless the
    /// caller turns them on.
    /// </summary>
    public class WixConfig
    {
        /// <summary>
        /// Filename of the msi-installer
        /// </summary>
        public string InstallerFileName { get; set; }

        /// <summary>
        /// Guid for upgrading older versions
        /// </summary>
        public Guid UpgradeCode { get; set; }

        /// <summary>
        /// 4-points version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Long name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Who is publishing this software
        /// </summary>
        public string Manufactor { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Flag, if installing as a service
        /// </summary>
        public bool InstallService { get; set; }

        /// <summary>
        /// Filename of the exe-file which should be run as a service
        /// </summary>
        public string ServiceExeFileName { get; set; }

        /// <summary>
        /// Service name
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Service display name
        /// </summary>
        public string ServiceDisplayName { get; set; }

        /// <summary>
        /// Service description
        /// </summary>
        public string ServiceDescription { get; set; }

        /// <summary>
        /// Flag, if a foreign exe should be run after the installer finished
        /// </summary>
        public bool LaunchExe { get; set; }

        /// <summary>
        /// Filename of the exe-file which should start after the installation finished
        /// </summary>
        public string LaunchExeFileName { get; set; }


        /// <summary>
        /// Flag, if a foreign exe should be run after the un-installer finished
        /// </summary>
        public bool LaunchExeUninstall { get; set; }

        /// <summary>
        /// Parameter for the exe-file which should start after the un-installation finished
        /// </summary>
        public string LaunchExeUninstallParam { get; set; }

        /// <summary>
        /// Flag, if installer should show all dialogs
        /// </summary>
        public bool ShowGui { get; set; }

        /// <summary>
        /// Flag, if installer should create startmenu entry
        /// </summary>
        public bool AddToStartMenu { get; set; }

        /// <summary>
        /// All files that should be added to the installation
        /// </summary>
        public List<string> AdditionalFilesToInstall { get; set; }

        /// <summary>
        /// Installer language
        /// </summary>
        public Lang Language { get; set; }
    }
}
