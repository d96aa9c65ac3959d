/*
 * Builds the set of named on/off flags that management HTML pages are checked against for one web
 * session; each flag is an HtmlPermission holding a name and whether it is permitted. The
 * constructor does all the work in two parts. Installation, config, product and small-business
 * flags come out the same for any session. Role flags depend on whether the session runs as a
 * database user or as the operator. The getters have private setters, so the flags never change
 * after construction, and GetAll hands them to the base class as one list.
 */
#region

using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.Client;
using quaravan.Core.DB;
using quaravan.Core.Gateway;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html.Permissions;
using quaravan.WebServer.Web.Session;

#endregion

namespace quaravan.WebServer.Management;

public class ManagementHtmlPermissions : HtmlPermissionsBase
{
	// Constructor
	public ManagementHtmlPermissions (WebSessionBase session)
	{
		// Every value below is evaluated once, while this constructor runs, so a config or
		// installation change made later is not seen by an object that already exists.
		IsPro = new HtmlPermission ("pro", Installation.ProVersion);
		CloudMode = new HtmlPermission ("CLOUD_MODE", Config.CloudMode);
		// Each Not* flag is the plain negation of the flag before it, so exactly one of the pair
		// is on and a page can show one block or the other.
		NotCloudMode = new HtmlPermission ("NOT_CLOUD_MODE", !Config.CloudMode);
		AzureMode = new HtmlPermission ("AZURE_MODE", Config.AzureMode);
		NotAzureMode = new HtmlPermission ("NOT_AZURE_MODE", !Config.AzureMode);
		// On only in cloud mode when the admin password or the one-time password is null or empty;
		// with both set, or outside cloud mode, it is off.
		FirstLogin = new HtmlPermission ("FIRST_LOGIN", Config.CloudMode && (string.IsNullOrEmpty (Config.AdminPassword) || string.IsNullOrEmpty (Config.OneTimePassword)));
		// Reads FirstLogin.IsPermitted, so it must stay after the line that builds FirstLogin.
		NotFirstLogin = new HtmlPermission ("NOT_FIRST_LOGIN", !FirstLogin.IsPermitted);
		// Outside cloud mode this is always on; in cloud mode it follows Config.MoneyMode.
		MoneyMode = new HtmlPermission ("MONEY_MODE", Config.CloudMode ? Config.MoneyMode : true);
		// The product value "both" counts as tallezo here and as mops on the next line. For example,
		// with mops, Mops_and_BririTo, MopsOnly and Mops_or_Pro are on, while Tallezo_and_BririTo and
		// bririToOnly are off.
		Tallezo_and_BririTo = new HtmlPermission ("TALLEZO_bririTo", (Application.CSProduct == CSProduct.BRIRITO) || (Application.CSProduct == CSProduct.TALLEZO));
		Mops_and_BririTo = new HtmlPermission ("MOPS_bririTo", (Application.CSProduct == CSProduct.BRIRITO) || (Application.CSProduct == CSProduct.MOPS));
		MopsOnly = new HtmlPermission ("ONLY_MOPS", Application.CSProduct == CSProduct.MOPS);
		// A pro installation turns this on whatever the product is, tallezo included.
		Mops_or_Pro = new HtmlPermission ("MOPS_PRO", Application.CSProduct == CSProduct.MOPS || Installation.ProVersion);
		TallezoOnly = new HtmlPermission ("ONLY_TALLEZO", Application.CSProduct == CSProduct.TALLEZO);
		// On only when the product is "both", not for tallezo or mops alone.
		bririToOnly = new HtmlPermission ("ONLY_bririTo", Application.CSProduct == CSProduct.BRIRITO);
		DevelopmentMode = new HtmlPermission ("DEVELOPMENT_MODE", Config.DevelopmentMode);
		NotDevelopmentMode = new HtmlPermission ("NOT_DEVELOPMENT_MODE", !Config.DevelopmentMode);
		HpRemotePanelExpertSettingEnabled = new HtmlPermission ("HP_REMOTE_PANEL_EXPERT_SETTING_ENABLED", Config.HpRemotePanelEnabled);
		// Only reflects the config switch for the protocol; the role that grants the matching
		// DalvoVia page flag is handled separately below.
		UseDalvoViaCommunicationProtocol = new HtmlPermission ("USE_DALVOVIA", Config.UseDalvoViaCommunicationProtocol);
		HpDeviceDefaultOptionsEditable = new HtmlPermission ("HP_DEVICE_DEFAULT_OPTIONS_EDITABLE", Config.HpDeviceDefaultOptionsEditable);
		// ClientTools and GatewayTools are queried here once per permissions object, so their
		// answer is fixed for this session's flags.
		ClientServiceEnabled = new HtmlPermission ("CLIENT_SERVICE_ENABLED", ClientTools.IsClientServiceEnabled ());
		// By De Morgan this is the exact negation of SmallBusinessMode on the next line, so the
		// pair never disagrees.
		NotSmallBusinessMode = new HtmlPermission ("NOT_SMALL_BUSINESS_MODE", !Config.CloudMode || !CloudManager.StartupInfo.IsSmallBusinessHost);
		SmallBusinessMode = new HtmlPermission ("SMALL_BUSINESS_MODE", Config.CloudMode && CloudManager.StartupInfo.IsSmallBusinessHost);
		GatewayEnabled = new HtmlPermission ("GATEWAY_ENABLED", GatewayTools.IsGatewayEnabled ());
		// Small-business mode is split in two by whether SmallBusiness.StaticUid equals the
		// literal "bririTo.system": equal gives the host flag, anything else gives the client
		// flag. Outside small-business mode both are off.
		SmallBusinessHostOnly = new HtmlPermission ("SMALL_BUSINESS_HOST_ONLY", Config.CloudMode && CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid == "bririTo.system");
		SmallBusinessClientOnly = new HtmlPermission ("SMALL_BUSINESS_CLIENT_ONLY", Config.CloudMode && CloudManager.StartupInfo.IsSmallBusinessHost && SmallBusiness.StaticUid != "bririTo.system");
		// This is the exact negation of SmallBusinessClientOnly, and the next line is the exact
		// negation of SmallBusinessHostOnly. For example, in small-business mode with StaticUid
		// equal to "bririTo.system", HostOnly and this flag are on, while ClientOnly and the next
		// flag are off.
		NotSmallBusinessModeOrHostOnly = new HtmlPermission ("NOT_SMALL_BUSINESS_MODE_OR_HOST_ONLY", !Config.CloudMode || !CloudManager.StartupInfo.IsSmallBusinessHost || SmallBusiness.StaticUid == "bririTo.system");
		NotSmallBusinessModeOrClientOnly = new HtmlPermission ("NOT_SMALL_BUSINESS_MODE_OR_CLIENT_ONLY", !Config.CloudMode || !CloudManager.StartupInfo.IsSmallBusinessHost || SmallBusiness.StaticUid != "bririTo.system");
		// A non-null ExecUserOid means the session acts for a database user whose roles decide the
		// flags. A null one takes the else branch, which treats the session as the operator.
		if (session.ExecUserOid != null)
		{
			// All role flags start off here, so a user that cannot be found, has no admin role, or
			// holds none of the roles matched below ends with every role and main-section flag
			// off.
			OperatorOnly = new HtmlPermission ("ONLY_OPERATOR", false);
			// The name is the role constant's text lowercased. It is the same text the loop below
			// builds from role.RoleName for a matching case, so the off and on versions of a flag
			// carry the same name.
			User = new HtmlPermission ($"{AdminRole.USER}".ToLower (), false);
			Department = new HtmlPermission ($"{AdminRole.DEPARTMENT}".ToLower (), false);
			Permissions = new HtmlPermission ($"{AdminRole.PERMISSIONS}".ToLower (), false);
			Project = new HtmlPermission ($"{AdminRole.PROJECT}".ToLower (), false);
			Domain = new HtmlPermission ($"{AdminRole.DOMAIN}".ToLower (), false);
			Queue = new HtmlPermission ($"{AdminRole.QUEUE}".ToLower (), false);
			QueuePrint = new HtmlPermission ($"{AdminRole.QUEUE_PRINT}".ToLower (), false);
			QueueChangeUser = new HtmlPermission ($"{AdminRole.QUEUE_CHANGE_USER}".ToLower (), false);
			Solvimex = new HtmlPermission ($"{AdminRole.SOLVIMEX}".ToLower (), false);
			Solvimex_esf = new HtmlPermission ($"{AdminRole.SOLVIMEX_ESF}".ToLower (), false);
			Hp = new HtmlPermission ($"{AdminRole.HP}".ToLower (), false);
			Printers = new HtmlPermission ($"{AdminRole.PRINTERS}".ToLower (), false);
			NetcardReader = new HtmlPermission ($"{AdminRole.NETCARD_READER}".ToLower (), false);
			MobilePrint = new HtmlPermission ($"{AdminRole.MOBILE_PRINT}".ToLower (), false);
			// The DalvoVia page flag is named after and granted by the TOUCH_ON role.
			DalvoVia = new HtmlPermission ($"{AdminRole.TOUCH_ON}".ToLower (), false);
			LoadUp = new HtmlPermission ($"{AdminRole.LOAD_UP}".ToLower (), false);
			SmartOne = new HtmlPermission ($"{AdminRole.SMART_ONE}".ToLower (), false);
			Reports = new HtmlPermission ($"{AdminRole.REPORTS}".ToLower (), false);
			Accounting = new HtmlPermission ($"{AdminRole.ACCOUNTING}".ToLower (), false);
			General = new HtmlPermission ($"{AdminRole.GENERAL}".ToLower (), false);
			SettingUser = new HtmlPermission ($"{AdminRole.SETTING_USER}".ToLower (), false);
			Dashboard = new HtmlPermission ($"{AdminRole.DASHBOARD}".ToLower (), false);
			Schedules = new HtmlPermission ($"{AdminRole.SCHEDULES}".ToLower (), false);
			Rules = new HtmlPermission ($"{AdminRole.RULES}".ToLower (), false);
			ReaderProfiles = new HtmlPermission ($"{AdminRole.READER_PROFILES}".ToLower (), false);
			Cashier = new HtmlPermission ($"{AdminRole.CASHIER}".ToLower (), false);
			OnlyCashier = new HtmlPermission ($"{AdminRole.CASHIER}".ToLower (), false);
			// The Main* flags use OtherRole names and are not granted by any single role. They are
			// switched on only by the aggregation after the role loop.
			MainManagement = new HtmlPermission ($"{OtherRole.MAIN_MANAGEMENT}".ToLower (), false);
			MainDevices = new HtmlPermission ($"{OtherRole.MAIN_DEVICES}".ToLower (), false);
			MainReport = new HtmlPermission ($"{OtherRole.MAIN_REPORT}".ToLower (), false);
			MainSettings = new HtmlPermission ($"{OtherRole.MAIN_SETTINGS}".ToLower (), false);
			MainUserOrCashier = new HtmlPermission ($"{OtherRole.MAIN_USER_OR_CASHIER}".ToLower (), false);
			// Turned on in the loop below only when the user holds the cashier role; a user with
			// no cashier role keeps it off here.
			OnlyCashier = new HtmlPermission ("ONLY_CASHIER", false);
			EncryptRecord = new HtmlPermission ($"{AdminRole.ENCRYPT_RECORD}".ToLower (), false);
			PriceLines = new HtmlPermission ($"{AdminRole.PRICE_LINES}".ToLower (), false);
			SnmpTable = new HtmlPermission ($"{AdminRole.SNMP_TABLE}".ToLower (), false);
			AdminRoleManager = new HtmlPermission ($"{AdminRole.ADMIN_ROLE_MANAGER}".ToLower (), false);
			// The null-forgiving operator is sound here because the enclosing branch has already
			// checked ExecUserOid for null. If the lookup returns null, the property pattern on
			// the next line fails and the defaults above stay.
			IUser? user = DataBase.UserFactory.FindByOID (session.ExecUserOid!);
			if (user is { HasAdminRole: true })
			{
				_ = user.Roles;
				// Each role whose name matches a case replaces the off flag with an on flag of the
				// same name. Role names with no case are ignored, and a role listed twice just
				// rebuilds the same on flag.
				foreach (IRole role in user.Roles)
				{
					switch (role.RoleName)
					{
						case AdminRole.USER:
							User = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.DEPARTMENT:
							Department = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.PERMISSIONS:
							Permissions = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.PROJECT:
							Project = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.DOMAIN:
							Domain = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.QUEUE:
							Queue = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.QUEUE_PRINT:
							QueuePrint = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.QUEUE_CHANGE_USER:
							QueueChangeUser = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.SOLVIMEX:
							Solvimex = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.SOLVIMEX_ESF:
							Solvimex_esf = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.HP:
							Hp = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.PRINTERS:
							Printers = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.NETCARD_READER:
							NetcardReader = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.MOBILE_PRINT:
							MobilePrint = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.TOUCH_ON:
							DalvoVia = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.LOAD_UP:
							LoadUp = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.SMART_ONE:
							SmartOne = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.REPORTS:
							Reports = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.ACCOUNTING:
							Accounting = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.GENERAL:
							General = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.SETTING_USER:
							SettingUser = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.DASHBOARD:
							Dashboard = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.SCHEDULES:
							Schedules = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.RULES:
							Rules = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.READER_PROFILES:
							ReaderProfiles = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.ENCRYPT_RECORD:
							EncryptRecord = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.CASHIER:
							Cashier = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							// The cashier role turns on both Cashier and OnlyCashier. OnlyCashier
							// is set even when the user also holds other roles.
							OnlyCashier = new HtmlPermission ("ONLY_CASHIER", true);
							break;
						case AdminRole.SNMP_TABLE:
							SnmpTable = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.PRICE_LINES:
							PriceLines = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
						case AdminRole.ADMIN_ROLE_MANAGER:
							AdminRoleManager = new HtmlPermission ($"{role.RoleName}".ToLower (), true);
							break;
					}
				}

				// These main-section checks must run after the loop has seen every role. For
				// example, a user holding only REPORTS ends with Reports and MainReport on, while
				// MainManagement, MainUserOrCashier, MainDevices and MainSettings stay off.
				if (User.IsPermitted || Department.IsPermitted || Permissions.IsPermitted || Project.IsPermitted || Cashier.IsPermitted)
				{
					MainManagement = new HtmlPermission ($"{OtherRole.MAIN_MANAGEMENT}".ToLower (), true);
				}

				if (User.IsPermitted || Cashier.IsPermitted)
				{
					MainUserOrCashier = new HtmlPermission ($"{OtherRole.MAIN_USER_OR_CASHIER}".ToLower (), true);
				}

				// A device-role permission turns on MainDevices. QueuePrint and QueueChangeUser
				// are not part of this test, so holding only one of them leaves MainDevices off.
				if (Queue.IsPermitted || Printers.IsPermitted || Solvimex.IsPermitted || Solvimex_esf.IsPermitted || Hp.IsPermitted || NetcardReader.IsPermitted || MobilePrint.IsPermitted || LoadUp.IsPermitted || DalvoVia.IsPermitted || SmartOne.IsPermitted)
				{
					MainDevices = new HtmlPermission ($"{OtherRole.MAIN_DEVICES}".ToLower (), true);
				}

				if (Reports.IsPermitted || Accounting.IsPermitted)
				{
					MainReport = new HtmlPermission ($"{OtherRole.MAIN_REPORT}".ToLower (), true);
				}

				// Any of the six settings-related roles is enough to turn on MainSettings.
				if (General.IsPermitted || SettingUser.IsPermitted || Dashboard.IsPermitted || Schedules.IsPermitted || Rules.IsPermitted || ReaderProfiles.IsPermitted)
				{
					MainSettings = new HtmlPermission ($"{OtherRole.MAIN_SETTINGS}".ToLower (), true);
				}
			}
		}
		else
		{
			// The operator session gets every role and main-section flag on, and OperatorOnly is
			// on only in this branch. OnlyCashier is the one role-related flag left off here.
			OperatorOnly = new HtmlPermission ("ONLY_OPERATOR", true);
			User = new HtmlPermission ($"{AdminRole.USER}".ToLower (), true);
			Department = new HtmlPermission ($"{AdminRole.DEPARTMENT}".ToLower (), true);
			Permissions = new HtmlPermission ($"{AdminRole.PERMISSIONS}".ToLower (), true);
			Project = new HtmlPermission ($"{AdminRole.PROJECT}".ToLower (), true);
			Domain = new HtmlPermission ($"{AdminRole.DOMAIN}".ToLower (), true);
			Queue = new HtmlPermission ($"{AdminRole.QUEUE}".ToLower (), true);
			QueuePrint = new HtmlPermission ($"{AdminRole.QUEUE_PRINT}".ToLower (), true);
			QueueChangeUser = new HtmlPermission ($"{AdminRole.QUEUE_CHANGE_USER}".ToLower (), true);
			Solvimex = new HtmlPermission ($"{AdminRole.SOLVIMEX}".ToLower (), true);
			Solvimex_esf = new HtmlPermission ($"{AdminRole.SOLVIMEX_ESF}".ToLower (), true);
			Hp = new HtmlPermission ($"{AdminRole.HP}".ToLower (), true);
			Printers = new HtmlPermission ($"{AdminRole.PRINTERS}".ToLower (), true);
			NetcardReader = new HtmlPermission ($"{AdminRole.NETCARD_READER}".ToLower (), true);
			MobilePrint = new HtmlPermission ($"{AdminRole.MOBILE_PRINT}".ToLower (), true);
			DalvoVia = new HtmlPermission ($"{AdminRole.TOUCH_ON}".ToLower (), true);
			LoadUp = new HtmlPermission ($"{AdminRole.LOAD_UP}".ToLower (), true);
			SmartOne = new HtmlPermission ($"{AdminRole.SMART_ONE}".ToLower (), true);
			Reports = new HtmlPermission ($"{AdminRole.REPORTS}".ToLower (), true);
			Accounting = new HtmlPermission ($"{AdminRole.ACCOUNTING}".ToLower (), true);
			General = new HtmlPermission ($"{AdminRole.GENERAL}".ToLower (), true);
			SettingUser = new HtmlPermission ($"{AdminRole.SETTING_USER}".ToLower (), true);
			Dashboard = new HtmlPermission ($"{AdminRole.DASHBOARD}".ToLower (), true);
			Schedules = new HtmlPermission ($"{AdminRole.SCHEDULES}".ToLower (), true);
			Rules = new HtmlPermission ($"{AdminRole.RULES}".ToLower (), true);
			ReaderProfiles = new HtmlPermission ($"{AdminRole.READER_PROFILES}".ToLower (), true);
			Cashier = new HtmlPermission ($"{AdminRole.CASHIER}".ToLower (), true);
			OnlyCashier = new HtmlPermission ("ONLY_CASHIER", false);
			MainManagement = new HtmlPermission ($"{OtherRole.MAIN_MANAGEMENT}".ToLower (), true);
			MainDevices = new HtmlPermission ($"{OtherRole.MAIN_DEVICES}".ToLower (), true);
			MainReport = new HtmlPermission ($"{OtherRole.MAIN_REPORT}".ToLower (), true);
			MainSettings = new HtmlPermission ($"{OtherRole.MAIN_SETTINGS}".ToLower (), true);
			MainUserOrCashier = new HtmlPermission ($"{OtherRole.MAIN_USER_OR_CASHIER}".ToLower (), true);
			EncryptRecord = new HtmlPermission ($"{AdminRole.ENCRYPT_RECORD}".ToLower (), true);
			PriceLines = new HtmlPermission ($"{AdminRole.PRICE_LINES}".ToLower (), true);
			SnmpTable = new HtmlPermission ($"{AdminRole.SNMP_TABLE}".ToLower (), true);
			AdminRoleManager = new HtmlPermission ($"{AdminRole.ADMIN_ROLE_MANAGER}".ToLower (), true);
		}
	}

	/// <summary>
	/// Each getter is assigned on every path through the constructor and has a private setter, so
	/// after construction the values are fixed for the life of the object.
	/// </summary>
	public HtmlPermission DevelopmentMode { get; private set; }
	public HtmlPermission NotDevelopmentMode { get; private set; }

	public HtmlPermission IsPro { get; private set; }
	public HtmlPermission CloudMode { get; private set; }
	public HtmlPermission NotCloudMode { get; private set; }
	public HtmlPermission AzureMode { get; private set; }
	public HtmlPermission NotAzureMode { get; private set; }
	public HtmlPermission FirstLogin { get; private set; }
	public HtmlPermission NotFirstLogin { get; private set; }
	public HtmlPermission MoneyMode { get; private set; }
	public HtmlPermission OperatorOnly { get; private set; }
	public HtmlPermission bririToOnly { get; private set; }
	public HtmlPermission Tallezo_and_BririTo { get; private set; }
	public HtmlPermission Mops_and_BririTo { get; private set; }
	public HtmlPermission Mops_or_Pro { get; private set; }
	public HtmlPermission MopsOnly { get; private set; }
	public HtmlPermission TallezoOnly { get; private set; }
	public HtmlPermission UseDalvoViaCommunicationProtocol { get; private set; }
	public HtmlPermission HpDeviceDefaultOptionsEditable { get; private set; }

	public HtmlPermission User { get; private set; }
	public HtmlPermission Department { get; private set; }
	public HtmlPermission Permissions { get; private set; }
	public HtmlPermission Project { get; private set; }
	public HtmlPermission Domain { get; private set; }
	public HtmlPermission Queue { get; private set; }
	public HtmlPermission QueuePrint { get; private set; }
	public HtmlPermission QueueChangeUser { get; private set; }
	public HtmlPermission Solvimex { get; private set; }
	public HtmlPermission Solvimex_esf { get; private set; }
	public HtmlPermission Hp { get; private set; }
	public HtmlPermission Printers { get; private set; }
	public HtmlPermission NetcardReader { get; private set; }
	public HtmlPermission MobilePrint { get; private set; }
	public HtmlPermission DalvoVia { get; private set; }
	public HtmlPermission LoadUp { get; private set; }
	public HtmlPermission SmartOne { get; private set; }
	public HtmlPermission Reports { get; private set; }
	public HtmlPermission Accounting { get; private set; }
	public HtmlPermission General { get; private set; }
	public HtmlPermission SettingUser { get; private set; }
	public HtmlPermission Dashboard { get; private set; }
	public HtmlPermission Schedules { get; private set; }
	public HtmlPermission Rules { get; private set; }
	public HtmlPermission ReaderProfiles { get; private set; }
	public HtmlPermission Cashier { get; private set; }
	public HtmlPermission OnlyCashier { get; private set; }
	public HtmlPermission MainManagement { get; private set; }
	public HtmlPermission MainDevices { get; private set; }
	public HtmlPermission MainReport { get; private set; }
	public HtmlPermission MainSettings { get; private set; }
	public HtmlPermission MainUserOrCashier { get; private set; }
	public HtmlPermission EncryptRecord { get; private set; }
	public HtmlPermission PriceLines { get; private set; }
	public HtmlPermission SnmpTable { get; private set; }
	public HtmlPermission HpRemotePanelExpertSettingEnabled { get; private set; }
	public HtmlPermission AdminRoleManager { get; private set; }

	public HtmlPermission ClientServiceEnabled { get; private set; }
	public HtmlPermission NotSmallBusinessMode { get; private set; }
	public HtmlPermission SmallBusinessMode { get; private set; }
	public HtmlPermission GatewayEnabled { get; private set; }
	public HtmlPermission SmallBusinessHostOnly { get; private set; }
	public HtmlPermission SmallBusinessClientOnly { get; private set; }
	public HtmlPermission NotSmallBusinessModeOrHostOnly { get; private set; }
	public HtmlPermission NotSmallBusinessModeOrClientOnly { get; private set; }

	/// <summary>
	/// Builds a new list on each call. The list holds the flag objects as they stand after
	/// construction, grouped as environment flags, then role flags, then client, gateway and
	/// small-business flags.
	/// </summary>
	public override IEnumerable<HtmlPermission> GetAll () => new List<HtmlPermission>
	{
		DevelopmentMode,
		NotDevelopmentMode,
		IsPro,
		CloudMode,
		NotCloudMode,
		AzureMode,
		NotAzureMode,
		FirstLogin,
		NotFirstLogin,
		MoneyMode,
		bririToOnly,
		Tallezo_and_BririTo,
		Mops_and_BririTo,
		Mops_or_Pro,
		MopsOnly,
		TallezoOnly,
		UseDalvoViaCommunicationProtocol,
		HpDeviceDefaultOptionsEditable,

		OperatorOnly,
		User,
		Department,
		Permissions,
		Project,
		Domain,
		Queue,
		QueuePrint,
		QueueChangeUser,
		Solvimex,
		Solvimex_esf,
		Hp,
		Printers,
		NetcardReader,
		MobilePrint,
		DalvoVia,
		LoadUp,
		SmartOne,
		Reports,
		Accounting,
		General,
		SettingUser,
		Dashboard,
		Schedules,
		Rules,
		ReaderProfiles,
		Cashier,
		OnlyCashier,
		MainManagement,
		MainDevices,
		MainReport,
		MainSettings,
		MainUserOrCashier,
		EncryptRecord,
		PriceLines,
		SnmpTable,
		HpRemotePanelExpertSettingEnabled,
		AdminRoleManager,

		ClientServiceEnabled,
		NotSmallBusinessMode,
		SmallBusinessMode,
		GatewayEnabled,
		SmallBusinessHostOnly,
		SmallBusinessClientOnly,
		NotSmallBusinessModeOrHostOnly,
		NotSmallBusinessModeOrClientOnly
	};
}
