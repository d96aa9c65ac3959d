/*
 * Starts and stops the server's component services, registers the database factories and drives
 * start-up for small-business hosting. StartSmallBusiness sets SmallBusiness.StaticUid and the
 * _forSystem/_forTenant flags, runs the per-component InitSmallBusiness calls and then calls Start
 * once per scope. The ForSystem and ForTenant properties read those flags back, but only when
 * CloudManager reports small-business hosting. Stop shuts everything down in a fixed order and
 * ignores the failure of any one step. RetrieveLinkerTimestamp reads a build time from the calling
 * assembly's PE header.
 */
using quaravan.Core.DB;
using quaravan.Core.DB.HpJob;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.Sync;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using quaravan.Core.App;
using quaravan.Core.App.DeviceStates;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Client;
using quaravan.Core.DB.Rules;
using quaravan.Core.DB.UserDeviceStat;
using quaravan.Core.Gateway;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.NetCard;
using quaravan.Core.PrinterManager;
using quaravan.Core.Popup;
using quaravan.Core.Schedules;
using quaravan.Core.Trap;
using quaravan.DataBase.Mongo;
using quaravan.DataBase.Mongo.DB;
using quaravan.Hp.EventHandler;
using quaravan.LdapProxy;
using quaravan.Lexmark.Service;
using quaravan.Mobile.Service;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;
using quaravan.Solvimex.EventHandler.OpenPlatform;
using quaravan.WebServer;
using quaravan.WebServer.Http;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;

namespace EF.DataManager.Service
{
	/// <summary>
	/// Contains an application
	/// </summary>
	partial class DataManagerApplication : IServerController
	{
		/// <summary>
		/// Starts as an empty string.
		/// </summary>
		public static string ServerHardwareData = string.Empty;

		/// <summary>
		/// Defaults to false and is set true only in StartSmallBusiness, before tenant starts.
		/// </summary>
		private bool _forTenant;

		/// <summary>
		/// Defaults to true; StartSmallBusiness keeps it true for the system Start and clears it
		/// before any tenant Start.
		/// </summary>
		private bool _forSystem = true;

		/// <summary>
		/// Outside small-business hosting this is always true, whatever _forSystem holds.
		/// </summary>
		private bool ForSystem
		{
			get
			{
				if (!CloudManager.StartupInfo.IsSmallBusinessHost) return true;
				return _forSystem;
			}
		}

		/// <summary>
		/// Outside small-business hosting this is always true, whatever _forTenant holds.
		/// </summary>
		private bool ForTenant
		{
			get
			{
				if (!CloudManager.StartupInfo.IsSmallBusinessHost) return true;
				return _forTenant;
			}
		}

		/// <summary>
		/// Only meaningful when hosting several small-business tenants; the ForSystem and
		/// ForTenant flags it sets are ignored otherwise.
		/// </summary>
		public void StartSmallBusiness(string uid = null)
		{
			// Set before either branch so the system-scope work runs under the system uid; the uid
			// branch overwrites it straight away.
			SmallBusiness.StaticUid = "bririTo.system";
			// A null uid starts the system scope and then every tenant listed in StartupInfo; a
			// non-null uid starts only that one tenant.
			if (uid == null)
			{
				// These three are prepared with the system uid before Start runs, so the system
				// Start sees them already set up.
				Text.InitSmallBusiness("bririTo.system");
				WebSessions.InitSmallBusiness("bririTo.system");
				SyncProcess.InitSmallBusiness();

				//SYSTEM
				_forSystem = true;
				// On a first call _forTenant is still false, so in small-business hosting this
				// Start runs with ForSystem true and ForTenant false.
				Start();

				//Installation
				Installation.InitSmallBusiness();
				ConfigFactory.InitSmallBusiness();

				DeviceFactory.InitSmallBusiness();
				ActiveDirectoryGroups.InitSmallBusiness();
				CardAssignAfterLogin.InitSmallBusiness();
				JobFactory.InitSmallBusiness();
				RecordFactory.InitSmallBusiness();
				quaravan.LdapProxy.Ldap.LdapSession.InitSmallBusiness();
				Text.InitSmallBusiness();
				quaravan.Core.Misc.DateTimeTools.CustomDateTimeFormatInfo.InitSmallBusiness();
				quaravan.Core.Schedules.RecordsSync.TSqlConnection.InitSmallBusiness();
				FormDataParser.InitSmallBusiness();
				WebSessions.InitSmallBusiness();
				BackupAndRestore.InitSmallBusiness();

				ClientServer.InitSmallBusiness();
				// Flipping both flags here makes every Start in the loop below take the tenant
				// path.
				_forSystem = false;
				_forTenant = true;
				foreach (StartupInfoData smallBusinessData in CloudManager.StartupInfo.SmallBusinessDatas)
				{
					// Each tenant's Start runs with that tenant's uid in StaticUid, which stays at
					// the last tenant's uid after the loop.
					SmallBusiness.StaticUid = smallBusinessData.Uid;
					// Outside Azure mode the external address becomes the tenant uid followed by a
					// fixed local suffix, and it is overwritten for each tenant in turn.
					if (!Config.AzureMode) Config.IpAddressExternal = smallBusinessData.Uid + ".dalravik.local";
					// Copies whatever Config.Language holds at this moment into the tenant record.
					smallBusinessData.Lang = Config.Language;
					Start();
				}
			}
			else
			{
				// Only this tenant is set up, and the system-scope initialisation above is not
				// repeated.
				SmallBusiness.StaticUid = uid;
				_forSystem = false;
				_forTenant = true;
				// Each uid overload runs before Start, including Text, WebSessions and
				// SyncProcess, which the null-uid branch prepares only with the system uid.
				Installation.InitSmallBusiness(uid);
				ConfigFactory.InitSmallBusiness(uid);
				DeviceFactory.InitSmallBusiness(uid);
				ActiveDirectoryGroups.InitSmallBusiness(uid);
				CardAssignAfterLogin.InitSmallBusiness(uid);
				JobFactory.InitSmallBusiness(uid);
				RecordFactory.InitSmallBusiness(uid);
				quaravan.LdapProxy.Ldap.LdapSession.InitSmallBusiness(uid);
				Text.InitSmallBusiness(uid);
				quaravan.Core.Misc.DateTimeTools.CustomDateTimeFormatInfo.InitSmallBusiness(uid);
				quaravan.Core.Schedules.RecordsSync.TSqlConnection.InitSmallBusiness(uid);
				FormDataParser.InitSmallBusiness(uid);
				WebSessions.InitSmallBusiness(uid);
				SyncProcess.InitSmallBusiness(uid);
				BackupAndRestore.InitSmallBusiness(uid);
				ClientServer.InitSmallBusiness(uid);

				// An unknown uid leaves the address and language unchanged, but Start still runs
				// for it.
				var smallBusinessData = CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(d => d.Uid == uid);
				if (smallBusinessData != null)
				{
					if (!Config.AzureMode) Config.IpAddressExternal = smallBusinessData.Uid + ".dalravik.local";
					smallBusinessData.Lang = Config.Language;
				}
				Start();
			}
		}

		/// <summary>
		/// Each stop sits in its own empty catch, so a failing or never-started component does not
		/// keep the rest from stopping, and no error reaches the caller.
		/// </summary>
		public void Stop()
		{
			// Objects
			try { WebServers.GetInstance().Stop(); } catch { }
			// The product name selects which terminal servers to stop; any other name stops
			// neither group.
			if (ApplicationInfo.Product.Name == "talleZo")
			{
				try { StopGrpcTerminalServer(); } catch { }
			}
			else if (ApplicationInfo.Product.Name == "bririTo")
			{
				try { StopSolvimexNotificationService(); } catch { }
				try { StopLoadUpTerminalServer(); } catch { }
			}
			try { PrinterManagerRequestHandler.GetInstance().Stop(); } catch { }
			try { StopLdapNoSslServer(); } catch { }
			try { StopLdapSslServer(); } catch { }
			try { StopPopupServer(); } catch { }
			try { StopMobileService(); } catch { }
			try { StopLexmarkService(); } catch { }
			try { StopTrapServer(); } catch { }
			try { StopCardServer(); } catch { }

			// Applications
			try { MongoDbServer.GetInstance().Stop(); } catch { }

			try { PrinterManagerStarter.Instance.Stop(); } catch { }
		}

		public void RegisterFactories()
		{
			// Passes one new instance of each factory to DataBase.RegisterFactories in a single
			// call.
			DataBase.RegisterFactories(
				new BOIDFactory(),
				new ActivityFactory(),
				new CardProfileFactory(),
				new ClientFactory(),
				new ClientSettingsFactory(),
				new GatewayFactory(),
				new DepartmentFactory(),
				new DeviceFactory(),
				new DomainFactory(),
				new EbxSessionFactory(),
				new EbxWorkflowFactory(),
				new EventLogFactory(),
				new JobFactory(),
				new MobileReleaseFactory(),
				new MonitorFactory(),
				new NetcardFactory(),
				new PermissionFactory(),
				new ProjectFactory(),
				new QueueFactory(),
				new RecordFactory(),
				new ReportFactory(),
				new RuleFactory(),
				new TaskFactory(),
				new UserDeviceStatFactory(),
				new UserFactory(),
				new MailPrintFactory(),
				new NotificationFactory(),
				new DalvoViaFactory(),
				new LoadUpFactory(),
				new SmartOneFactory(),
				new SnmpTableFactory(),
				new StatFactory(),
				new PriceTableFactory(),
				new TerminalSessionFactory(),
				new InstantPrintFactory(),
				new InstantPrintConfigFactory(),
				new MailTemplateFactory(),
				new IcLicenseHelper(),
				new HpJobFactory(),
				new WixInstallerFactory(),
				new GatewaySettingsFactory()
				);
		}

		#region UserportalWebServer

		public void StartUserportalServer()
		{
			// Each Start/Stop pair in these regions calls the matching method on the one
			// WebServers instance.
			WebServers.GetInstance().UserportalStart();
		}

		public void StopUserportalServer()
		{
			WebServers.GetInstance().UserportalStop();
		}

		#endregion

		#region HpPanelWebServer

		public void StartHpPanelWebServer()
		{
			WebServers.GetInstance().HpPanelStart();
		}

		public void StopHpPanelWebServer()
		{
			WebServers.GetInstance().HpPanelStop();
		}

		#endregion

		#region Ewb2WebServer

		public void StartEwb2WebServer()
		{
			WebServers.GetInstance().Ewb2Start();
		}

		public void StopEwb2WebServer()
		{
			WebServers.GetInstance().Ewb2Stop();
		}

		#endregion

		#region MobileService

		/// <summary>
		/// Azure mode picks the plain service and any other mode picks the secured one.
		/// StopMobileService uses the same test, so Config.AzureMode must not change between start
		/// and stop, or a different instance is stopped.
		/// </summary>
		public void StartMobileService()
		{
			(Config.AzureMode ? MobileService.GetInstance() : (IMobileService)MobileServiceSecured.GetInstance()).Start();
		}

		public void StopMobileService()
		{
			(Config.AzureMode ? MobileService.GetInstance() : (IMobileService)MobileServiceSecured.GetInstance()).Stop();
		}

		#endregion

		#region LexmarkService

		/// <summary>
		/// Uses the same Azure-mode choice as the mobile service, with the same need for
		/// Config.AzureMode to stay unchanged until StopLexmarkService.
		/// </summary>
		public void StartLexmarkService()
		{
			(Config.AzureMode ? LexmarkService.GetInstance() : (ILexmarkService)LexmarkServiceSecured.GetInstance()).Start();
		}

		public void StopLexmarkService()
		{
			(Config.AzureMode ? LexmarkService.GetInstance() : (ILexmarkService)LexmarkServiceSecured.GetInstance()).Stop();
		}

		#endregion

		#region TerminalGrpc		BootMonitorGrpc		(talleZo terminal)

		public void StartGrpcTerminalServer()
		{
			BootMonitorGrpc.GetInstance().Start();
		}

		public void StopGrpcTerminalServer()
		{
			BootMonitorGrpc.GetInstance().Stop();
		}

		#endregion

		#region DeviceHealthCollector

		public void StartDeviceHealthCollector()
		{
			DeviceHealthCollector.GetInstance().Start();
		}

		#endregion

		#region Solvimex Notification Service

		public void StartSolvimexNotificationService()
		{
			NotificationService.GetInstance().Start();
		}

		public void StopSolvimexNotificationService()
		{
			NotificationService.GetInstance().Stop();
		}

		#endregion

		#region Solvimex Workflow Handler (Singleton)

		public void StartSolvimexWorkflowHandler()
		{
			// No Start is called; getting the singleton instance is the whole action, and the
			// result is discarded.
			WorkflowHandler.GetInstance();
		}

		#endregion

		#region TerminalService:	BootMonitorLoadUp
		public void StartLoadUpTerminalServer()
		{
			BootMonitorLoadUp.GetInstance().Start();
		}

		public void StopLoadUpTerminalServer()
		{
			BootMonitorLoadUp.GetInstance().Stop();
		}
		#endregion

		#region SmartOneService
		public void StartSmartOneService()
		{
			SmartOneService.GetInstance().Start();
		}

		public void StopSmartOneService()
		{
			SmartOneService.GetInstance().Stop();
		}
		#endregion

		#region CardServer
		public void StartCardServer()
		{
			CardServer.GetInstance().Start();
		}

		public void StopCardServer()
		{
			CardServer.GetInstance().Stop();
		}
		#endregion

		#region PopupServer
		public void StartPopupServer()
		{
			(!Config.AzureMode ? (IPopupServer)PopupServerTcp.GetInstance() : PopupServerHttp.GetInstance()).Start();
		}

		public void StopPopupServer()
		{
			(!Config.AzureMode ? (IPopupServer)PopupServerTcp.GetInstance() : PopupServerHttp.GetInstance()).Stop();
		}
		#endregion

		#region ClientServer
		public void StartClientServer()
		{
			ClientServer.GetInstance().Start();
		}

		public void StopClientServer()
		{
			ClientServer.GetInstance().Stop();
		}
		#endregion

		#region GatewayServer
		public void StartGatewayServer()
		{
			GatewayServer.GetInstance().Start();
		}

		public void StopGatewayServer()
		{
			GatewayServer.GetInstance().Stop();
		}
		#endregion

		#region TrapReceiver
		public void StartTrapServer()
		{
			TrapReceiver.GetInstance().Start();
		}

		public void StopTrapServer()
		{
			TrapReceiver.GetInstance().Stop();
		}
		#endregion

		#region LdapService

		public void StartLdapNoSslServer()
		{
			// The flag selects separate non-SSL and SSL instances, so the two can be started and
			// stopped independently.
			LdapService.GetInstance(false).Start();
		}

		public void StopLdapNoSslServer()
		{
			LdapService.GetInstance(false).Stop();
		}

		public void StartLdapSslServer()
		{
			LdapService.GetInstance(true).Start();
		}

		public void StopLdapSslServer()
		{
			LdapService.GetInstance(true).Stop();
		}

		#endregion LdapService

		public void StartHpService()
		{
			HpService.GetInstance().Start();
		}

		public void StopHpService()
		{
			HpService.GetInstance().Stop();
		}

		/// <summary>
		/// Returns the linker timestamp of the calling assembly's file in local time, or
		/// DateTime.MinValue if reading or parsing fails for any reason.
		/// </summary>
		private static DateTime RetrieveLinkerTimestamp()
		{
			DateTime returnValue = DateTime.MinValue;
			try
			{

				// GetCallingAssembly gives the assembly of the method that called this one, not
				// necessarily this assembly.
				string filePath = Assembly.GetCallingAssembly().Location;

				// Offset 60 holds the 32-bit position of the PE signature. The timestamp follows 8
				// bytes later: 4 bytes of signature, then 2 bytes of machine type and 2 bytes of
				// section count.
				const int c_PeHeaderOffset = 60;
				const int c_LinkerTimestampOffset = 8;
				byte[] b = new byte[2048];
				Stream s = null;
				try
				{
					s = new FileStream(filePath, FileMode.Open, FileAccess.Read);
					// A single Read may fill fewer than 2048 bytes, and any unread bytes stay
					// zero.
					s.Read(b, 0, 2048);
				}
				finally
				{
					if (s != null)
					{
						s.Close();
					}
				}
				// For example, if the value at offset 60 is 128, the timestamp is read from bytes
				// 136 to 139. An offset that runs past the buffer throws, and the catch turns that
				// into MinValue.
				int peSignatureOffset = BitConverter.ToInt32(b, c_PeHeaderOffset);
				// The 32-bit value counts seconds since the Unix epoch and is added to a UTC epoch
				// below.
				int secondsSince1970 = BitConverter.ToInt32(b, peSignatureOffset + c_LinkerTimestampOffset);
				DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				dt = dt.AddSeconds(secondsSince1970);
				// Converted from UTC to the server's local time zone before it is returned.
				returnValue = dt.ToLocalTime();
			}
			catch (Exception)
			{
			}
			return returnValue;
		}
	}
}
