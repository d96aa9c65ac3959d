/*
 * Registers the service at install time. The constructor builds a process installer that runs
 * under LocalSystem and a service installer with a fixed name, description and automatic start
 * type, and adds both to Installers.
 */
using System.Configuration.Install;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.ComponentModel;
using quaravan.ToolBox.Misc;

namespace EF.DataManager.Service
{
    /// <summary>
    /// Picked up by installutil. It registers the process as the bririTo.DataManager service.
    /// </summary>
    [RunInstaller(true)]
    public class DataManagerInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;
        private IContainer components;

        public DataManagerInstaller()
        {
            InitializeComponent();

            serviceProcessInstaller = new ServiceProcessInstaller();
            // LocalSystem needs no account name or password at install time.
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

            serviceInstaller = new ServiceInstaller();
            serviceInstaller.ServiceName = "bririTo.DataManager";
            serviceInstaller.DisplayName = "bririTo.DataManager";
            serviceInstaller.Description = "bririTo accounting and database server";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            Installers.Add(serviceProcessInstaller);
            Installers.Add(serviceInstaller);
        }

        /// <summary>
        /// Disposes the container made in InitializeComponent, when one exists, before deferring to
        /// the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
