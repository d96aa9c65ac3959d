/*
 * Runs a Windows service that hands its work to a DataManagerApplication. OnStart starts it, and
 * OnStop logs a warning, stops it, disposes the service's components and ends the process from a
 * separate thread.
 */
using System;
using System.ServiceProcess;
using System.ComponentModel;
using quaravan.Core.Log;
using quaravan.ToolBox.Cloud;
using System.Threading;

namespace EF.DataManager.Service
{
    class DataManagerService : ServiceBase
    {
        private IContainer components = null;

        private DataManagerApplication manager = new DataManagerApplication();

        public DataManagerService()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so this name replaces the one assigned there.
            this.ServiceName = "bririTo.DataManager";
        }

        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            manager.Start();
        }

        protected override void OnStop()
        {
            Logger.System().Warning("Datamanager service stopped manually.");

            manager.Stop();

            // The exit thread waits 100 ms, which lets OnStop return before Environment.Exit(0)
            // ends the whole process.
            new Thread(() =>
            {
                Thread.Sleep(100);
                Environment.Exit(0);
            })
            { Name = SmallBusiness.GetNameForThread() }.Start();

            // This calls the Dispose(bool) override below with true, which releases the components
            // container.
            base.Dispose();
        }

        /// <param name="disposing"></param>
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
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "DataManagerService";
        }
    }
}
