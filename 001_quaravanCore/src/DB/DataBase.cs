/*
 * Holds the program's data-access factories as static properties, so any code can reach them
 * through this one class without passing them around. Startup code fills them with
 * RegisterFactories and, separately, RegisterConfigFactory. Each property stays null until the
 * call that sets it has run. The class also carries a global boolean flag, set through LockDB and
 * read through GetLock. Nothing in this class reads that flag or checks for null values; any
 * locking behaviour or null handling lies with the callers.
 */
using quaravan.Core.DB.Client;
using quaravan.Core.DB.Gateway;
using quaravan.Core.DB.Rules;
using quaravan.Core.DB.UserDeviceStat;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.SnmpTable;
using quaravan.Core.DB.Stat;
using quaravan.Core.DB.PriceTable;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.DB.InstantPrint;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.DB.HpJob;
using quaravan.Core.DB.WixInstaller;

namespace quaravan.Core.DB
{
    public static class DataBase
    {
        /// <summary>
        /// Global flag shared by every caller, with false as its default. LockDB and GetLock only
        /// write and read it, and because the field is public it can also be changed directly.
        /// </summary>
        public static bool dbLock;

        /// <summary>
        /// Overwrites the flag with the given value, so passing false clears an earlier true.
        /// </summary>
        public static void LockDB(bool lockDB)
        {
            dbLock = lockDB;
        }

        public static bool GetLock()
        {
            return dbLock;
        }

        /// <summary>
        /// Unlike the other properties, this one has a concrete class type rather than an
        /// interface, so registration must supply exactly an OIDFactory or a subclass of it.
        /// </summary>
        public static OIDFactory Oid { get; private set; }
        public static IActivityFactory ActivityFactory { get; private set; }
        public static ICardProfileFactory CardProfileFactory { get; private set; }
        public static IClientFactory ClientFactory { get; private set; }
        public static IClientSettingFactory ClientSettingFactory { get; private set; }
        public static IGatewayFactory GatewayFactory { get; private set; }
        public static IGatewaySettingFactory GatewaySettingFactory { get; private set; }
        public static IConfigFactory ConfigFactory { get; private set; }
        public static IDepartmentFactory DepartmentFactory { get; private set; }
        public static IDeviceFactory DeviceFactory { get; private set; }
        public static IDomainFactory DomainFactory { get; private set; }
        public static IEbxSessionFactory EbxSessionFactory { get; private set; }
        public static IEbxWorkflowFactory EbxWorkflowFactory { get; private set; }
        public static IEventLogFactory EventLogFactory { get; private set; }
        public static IJobFactory JobFactory { get; private set; }
        public static IMobileReleaseFactory MobileReleaseFactory { get; private set; }
        public static IMonitorFactory MonitorFactory { get; private set; }
        public static INetcardFactory NetcardFactory { get; private set; }
        public static IPermissionFactory PermissionFactory { get; private set; }
        public static IProjectFactory ProjectFactory { get; private set; }
        public static IQueueFactory QueueFactory { get; private set; }
        public static IRecordFactory RecordFactory { get; private set; }
        public static IReportFactory ReportFactory { get; private set; }
        public static IRuleFactory RuleFactory { get; private set; }
        public static ITaskFactory TaskFactory { get; private set; }
        public static IUserDeviceStatFactory UserDeviceStatFactory { get; private set; }
        public static IUserFactory UserFactory { get; private set; }
        public static IMailPrintFactory MailPrintFactory { get; private set; }
        public static INotificationFactory NotificationFactory { get; private set; }
        /// <summary>
        /// From here on the setters are internal rather than private. Code elsewhere in this
        /// assembly can therefore replace these factories after RegisterFactories has run, while
        /// the properties above can only be set inside this class.
        /// </summary>
        public static IDalvoViaFactory DalvoViaFactory { get; internal set; }
        public static ILoadUpFactory LoadUpFactory { get; internal set; }
        public static ISmartOneFactory SmartOneFactory { get; internal set; }
        public static ISnmpTableFactory SnmpTableFactory { get; internal set; }
        public static IStatFactory StatFactory { get; internal set; }
        public static IPriceTableFactory PriceTableFactory { get; internal set; }
        public static ITerminalSessionFactory TerminalSessionFactory { get; internal set; }
        public static IInstantPrintFactory InstantPrintFactory { get; internal set; }
        public static IInstantPrintConfigFactory InstantPrintConfigFactory { get; internal set; }
        public static IMailTemplateFactory MailTemplateFactory { get; internal set; }
        public static IIcLicenseHelper IcLicenseHelper { get; internal set; }
        public static IHpJobFactory HpJobFactory { get; internal set; }
        public static IWixInstallerFactory WixInstallerFactory { get; internal set; }

        /// <summary>
        /// ConfigFactory has its own registration path and RegisterFactories never assigns it. This
        /// means the two calls can run in either order without one undoing the other.
        /// </summary>
        public static void RegisterConfigFactory(IConfigFactory configFactory)
        {
            ConfigFactory = configFactory;
        }

        /// <summary>
        /// Assigns every registered property except ConfigFactory in one call, with no null checks.
        /// A null argument leaves its property null, so the failure only shows up later when a
        /// caller uses that property. Calling this method a second time replaces every factory it
        /// covers, including the ones with internal setters.
        /// </summary>
        public static void RegisterFactories(
            OIDFactory oidFactory,
            IActivityFactory activityFactory,
            ICardProfileFactory cardProfileFactory,
            IClientFactory clientFactory,
            IClientSettingFactory clientSettingFactory,
            IGatewayFactory gatewayFactory,
            IDepartmentFactory departmentFactory,
            IDeviceFactory deviceFactory,
            IDomainFactory domainFactory,
            IEbxSessionFactory ebxSessionFactory,
            IEbxWorkflowFactory ebxWorkflowFactory,
            IEventLogFactory eventLogFactory,
            IJobFactory jobFactory,
            IMobileReleaseFactory mobileReleaseFactory,
            IMonitorFactory monitorFactory,
            INetcardFactory netcardFactory,
            IPermissionFactory permissionFactory,
            IProjectFactory projectFactory,
            IQueueFactory queueFactory,
            IRecordFactory recordFactory,
            IReportFactory reportFactory,
            IRuleFactory ruleFactory,
            ITaskFactory taskFactory,
            IUserDeviceStatFactory userDeviceStatFactory,
            IUserFactory userFactory,
            IMailPrintFactory mailPrintFactory,
            INotificationFactory notificationFactory,
            IDalvoViaFactory dalvoViaFactory,
            ILoadUpFactory loadUpFactory,
            ISmartOneFactory smartOneFactory,
            ISnmpTableFactory snmpTableFactory,
            IStatFactory statFactory,
            IPriceTableFactory priceTableFactory,
            ITerminalSessionFactory terminalSessionFactory,
            IInstantPrintFactory instantPrintFactory,
            IInstantPrintConfigFactory instantPrintConfigFactory,
            IMailTemplateFactory mailTemplateFactory,
            IIcLicenseHelper icLicenseHelper,
            IHpJobFactory hpJobFactory,
            IWixInstallerFactory wixInstallerFactory,
            IGatewaySettingFactory gatewaySettingFactory = null
            )
        {
            // Each assignment is independent of the others, so their order here has no effect.
            Oid = oidFactory;
            ActivityFactory = activityFactory;
            CardProfileFactory = cardProfileFactory;
            ClientFactory = clientFactory;
            GatewayFactory = gatewayFactory;
            // gatewaySettingFactory is the only optional parameter and defaults to null. A call
            // that leaves it out therefore sets GatewaySettingFactory to null, even if an earlier
            // call had set it. For example, calling RegisterFactories with the setting factory and
            // then again without it leaves the property null.
            GatewaySettingFactory = gatewaySettingFactory;
            ClientSettingFactory = clientSettingFactory;
            DepartmentFactory = departmentFactory;
            DeviceFactory = deviceFactory;
            DomainFactory = domainFactory;
            EbxSessionFactory = ebxSessionFactory;
            EbxWorkflowFactory = ebxWorkflowFactory;
            EventLogFactory = eventLogFactory;
            JobFactory = jobFactory;
            MobileReleaseFactory = mobileReleaseFactory;
            MonitorFactory = monitorFactory;
            NetcardFactory = netcardFactory;
            PermissionFactory = permissionFactory;
            ProjectFactory = projectFactory;
            QueueFactory = queueFactory;
            RecordFactory = recordFactory;
            ReportFactory = reportFactory;
            RuleFactory = ruleFactory;
            TaskFactory = taskFactory;
            UserDeviceStatFactory = userDeviceStatFactory;
            UserFactory = userFactory;
            MailPrintFactory = mailPrintFactory;
            NotificationFactory = notificationFactory;
            // The remaining factories are stored through their internal setters. Their values hold
            // only until assembly-internal code assigns them again.
            DalvoViaFactory = dalvoViaFactory;
            LoadUpFactory = loadUpFactory;
            SmartOneFactory = smartOneFactory;
            SnmpTableFactory = snmpTableFactory;
            StatFactory = statFactory;
            PriceTableFactory = priceTableFactory;
            TerminalSessionFactory = terminalSessionFactory;
            InstantPrintFactory = instantPrintFactory;
            InstantPrintConfigFactory = instantPrintConfigFactory;
            MailTemplateFactory = mailTemplateFactory;
            // IcLicenseHelper is registered together with the factories and follows the same rule:
            // it is null until this line runs, and it is replaced on every later call.
            IcLicenseHelper = icLicenseHelper;
            HpJobFactory = hpJobFactory;
            // This is the last assignment. Once the method returns, every property except
            // ConfigFactory holds exactly the argument passed in this call.
            WixInstallerFactory = wixInstallerFactory;
        }
    }
}
