using System;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.Client;
using quaravan.Core.DB;
using quaravan.Core.FilePrint;
using quaravan.Core.Gateway;
using quaravan.Core.Hp;
using quaravan.Core.Log;
using quaravan.Core.PrinterManager;
using quaravan.Core.Schedules;
using quaravan.DataBase.Mongo.DB;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer;

namespace EF.DataManager.Service
{
	partial class DataManagerApplication
	{
		/// <summary>
		/// Starts everything the DataManager hosts: the wiring and background work once per process
		/// (ForSystem), the data set-up once per tenant (ForTenant), then the servers, each in its
		/// own try/catch as Stop() does.
		/// </summary>
		public void Start()
		{
			Logger.System().Info("Starting " + ApplicationInfo.Product.Name + " DataManager " + Application.PackageVersion + " (built " + RetrieveLinkerTimestamp() + ")");

			if (ForSystem)
			{
				RegisterFactories();
				ServerController.Register(this);
				try { PrinterManagerConnector.InitPrinterManagerConnector(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { quaravan.Core.Sync.SyncProcess.InitSyncProcess(); } catch (Exception ex) { Logger.System().Error(ex); }
				// 012 cannot reference the SmartOne service (002): the host hands it in.
				SmartOneFactory.StartSmartOneThreadHandler = smartOne => SmartOneService.GetInstance().StartSmartOneThread(smartOne);
				SmartOneFactory.EndSessionHandler = (session, reason, isError) => SmartOneService.GetInstance().EndSession(session, reason, isError);
			}

			if (ForTenant)
			{
				try { Installation.GetInstance().InitAndCheck(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.TaskFactory.CreateDefaults(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.ReportFactory.CreateDefaults(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.PriceTableFactory.CreateDefault(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.RuleFactory.InitScript(); } catch (Exception ex) { Logger.System().Error(ex); }
				if (Config.CloudMode) try { DataBase.DeviceFactory.InitializeNameForReportForCloud(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.UserFactory.InitSortFields(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { if (!Config.NameShortGenerated) DataBase.UserFactory.GenerateNameShortForAllUsers(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.StatFactory.MigrateActiveSerialNumbers(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.StatFactory.MigrateDateToYearMonth(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.QueueFactory.RemoveUnassignedEbxQueues(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.WixInstallerFactory.DeleteWrongUpgradeCodes(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { DataBase.TerminalSessionFactory.ClearSessionsWithBudgetZero(); } catch (Exception ex) { Logger.System().Error(ex); }
				// Mail print per tenant (its threads carry the tenant in their names).
				try { if (Config.CloudMode) CloudAsposeWorker.StartMailPrint(); else AsposeWorker.StartMailPrint(); } catch (Exception ex) { Logger.System().Error(ex); }
			}

			if (!ForSystem) return;

			try { Scheduler.Start(); } catch (Exception ex) { Logger.System().Error(ex); }
			try { Watchdog.StartWatchdogThread(); } catch (Exception ex) { Logger.System().Error(ex); }
			try { HpSessionCleaner.Start(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.CloudMode)
			{
				try { CloudManager.CheckThreadStart(); } catch (Exception ex) { Logger.System().Error(ex); }
			}
			if (Config.ServerAnalyserIsActive)
			{
				try
				{
					ServerAnalyser serverAnalyser = ServerAnalyser.GetInstance();
					serverAnalyser.WithMongoDb = Config.StartMongoDB;
					serverAnalyser.MongoDbExe = Application.MongodExe;
					serverAnalyser.Name = "DM";
					serverAnalyser.StartWriteToLog();
				}
				catch (Exception ex) { Logger.System().Error(ex); }
			}

			try { PrinterManagerRequestHandler.GetInstance().Start(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.CloudMode)
			{
				// Its restart loop blocks, so it runs on its own thread.
				new Thread(() =>
				{
					try { PrinterManagerStarter.Instance.Start(); } catch (Exception ex) { Logger.System().Error(ex); }
				}) { IsBackground = true, Name = "PrinterManagerStarter" }.Start();
			}
			try { WebServers.GetInstance().Start(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartLdapNoSslServer) try { StartLdapNoSslServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartLdapServer) try { StartLdapSslServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartPopupServer) try { StartPopupServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartMobileServer) try { StartMobileService(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartLexmarkService) try { StartLexmarkService(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartTrapReceiver) try { StartTrapServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartCardServer) try { StartCardServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (Config.StartClientServer && ClientTools.IsClientServiceEnabled()) try { StartClientServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			if (GatewayTools.IsGatewayEnabled()) try { StartGatewayServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			try { StartHpService(); } catch (Exception ex) { Logger.System().Error(ex); }
			// The terminal servers belonging to the running product, as Stop() stops them.
			if (ApplicationInfo.Product.Name == "talleZo")
			{
				try { StartGrpcTerminalServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			}
			else if (ApplicationInfo.Product.Name == "bririTo")
			{
				try { StartSolvimexNotificationService(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { StartSolvimexWorkflowHandler(); } catch (Exception ex) { Logger.System().Error(ex); }
				try { StartLoadUpTerminalServer(); } catch (Exception ex) { Logger.System().Error(ex); }
			}
			try { StartSmartOneService(); } catch (Exception ex) { Logger.System().Error(ex); }
			try { StartDeviceHealthCollector(); } catch (Exception ex) { Logger.System().Error(ex); }
		}
	}
}
