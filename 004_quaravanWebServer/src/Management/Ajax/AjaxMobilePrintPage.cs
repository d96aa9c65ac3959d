/*
 * Builds JSON replies for management Ajax requests that read and edit two kinds of stored
 * settings: mobile release configurations with their queues and QR codes, and mail-print
 * mailboxes. The outer class is built per ManagementSession and creates one handler object for
 * each kind. Both handlers get the same "user - remote address" string, which prefixes their log
 * lines. Handler methods read request values from WebRequestArguments, look up or change records
 * through the DataBase factories, and return either a result JObject or an error object built by
 * WebTools. Mail-print edits pass through one dispatcher, which validates before enabling and
 * masks secrets in logs and in returned values.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.FilePrint;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.QrCode;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.WebServer.Management.Ajax
{
    /// <summary>
    /// Groups the two handler objects for one management session; callers reach the handlers
    /// through the MobileRelease and MailPrint properties.
    /// </summary>
    sealed class AjaxMobilePrintPage
    {
        /// <summary>
        /// Set once in the constructor and read-only from outside, so both handlers share the
        /// session's caller string for their whole lifetime.
        /// </summary>
        internal MobileReleaseConfig MobileRelease { get; private set; }
        internal MailPrintConfig MailPrint { get; private set; }
        
        /// <summary>
        /// Starts empty and is replaced in the constructor before either handler is built, so the
        /// handlers never receive the empty value.
        /// </summary>
        private string execUser = string.Empty;

        public AjaxMobilePrintPage(ManagementSession session)
        {
            // Combines the session user and remote address as "user - address"; every log line
            // written by the handlers starts with this text in square brackets.
            execUser = session.ExecUser + " - " + session.RemoteAddress;

            MobileRelease = new MobileReleaseConfig(execUser);
            MailPrint = new MailPrintConfig(execUser);
        }

        /// <summary>
        /// Handlers for mobile release configurations: list, read, create, rename, retarget, change
        /// virtual queues, remove, and produce a printable QR code page. Each public method catches
        /// any exception, logs it, and returns its message as error JSON.
        /// </summary>
        internal class MobileReleaseConfig
        {
            /// <summary>
            /// Copied from the outer class and used only as the first argument of log messages.
            /// </summary>
            private string execUser;

            public MobileReleaseConfig(string execUser)
            {
                this.execUser = execUser;
            }
            
            /// <summary>
            /// Returns one release with its name, its virtual queue oids and its target queue,
            /// together with a list of every queue in the database for the editor to choose from.
            /// </summary>
            public JObject GetMobileRelease(WebRequestArguments args)
            {
                Lang lang = Config.Language;
                try {
                    string oidString = args.GetStringValue("oid");
                    IMobileRelease mobileRelease = null;
                    // The assignment inside the condition runs only when the oid text is
                    // non-empty; a malformed oid makes DataBase.Oid.Parse throw, and the catch
                    // block below turns that into error JSON.
                    if( !string.IsNullOrEmpty(oidString) && (mobileRelease = DataBase.MobileReleaseFactory.FindByOID(DataBase.Oid.Parse(oidString))) != null) {
                        JObject MobileRelease = new JObject();
                        MobileRelease.Add("oid", mobileRelease.Oid.ToString());
                        MobileRelease.Add("name", mobileRelease.Name);
                        // The Select is lazy; the JArray constructor on the next line enumerates
                        // it into oid strings.
                        IEnumerable<string> virtualQueues = mobileRelease.Virtualqueues.Select(delegate(OID queue) { return queue.ToString(); });
                        MobileRelease.Add("virtualqueues", new JArray(virtualQueues));
                        // An unset target queue is sent as an empty string rather than as a null
                        // oid's text.
                        MobileRelease.Add("targetqueue", mobileRelease.Targetqueue.IsNull ? "" : mobileRelease.Targetqueue.ToString());
                        
                        // Unlike GetAllVirtualQueues, this list holds queues of every type
                        // returned by QueueFactory.GetAll.
                        JArray jArray = new JArray();
                        // Monitors are loaded once before the loop, so each queue's host name
                        // lookup scans this in-memory list instead of querying the database per
                        // queue.
                        List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();
                        IEnumerable<IQueue> availableVirtualQueues = DataBase.QueueFactory.GetAll();
                        foreach (IQueue queue in availableVirtualQueues)
                        {
                            JObject jAvailableVQueue = new JObject();
                            jAvailableVQueue.Add("oid", queue.Oid.ToString());
                            jAvailableVQueue.Add("name", queue.Name);

                            jAvailableVQueue.Add("type", queue.Type.ToString());
                            // The "is_ipp" key exists only for Direct queues and is true when
                            // IppQueue is non-empty; other queue types carry no such key.
                            if (queue.Type == QueueType.Direct)
                            {
                                jAvailableVQueue.Add("is_ipp", !string.IsNullOrEmpty(queue.IppQueue));
                            }

                            foreach (IMonitor monitor in monitors)
                            {
                                // The first monitor whose Oid matches the queue's MonitorID
                                // supplies "monitor"; when none matches, the queue object has no
                                // "monitor" key at all.
                                if (monitor.Oid.Equals(queue.MonitorID))
                                {
                                    jAvailableVQueue.Add("monitor", monitor.HostName);
                                    break;
                                }
                            }
                            jArray.Add(jAvailableVQueue);
                        }

                        // The reply has two top-level keys: "mobile_release" for the selected
                        // record and "allQueues" for the choices.
                        return new JObject() {
                            { "mobile_release", MobileRelease },
                            { "allQueues", jArray }
                        };
                    } else {
                        // Reached both when "oid" is missing or empty and when no record has that
                        // oid; the two cases give the same error.
                        Log.Logger.Management().Error("[{0}] unknown mobile release configuration BsonId '{1}'", execUser, oidString);
                        return WebTools.CreateErrorJson("unknown mobile release configuration");
                    }
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }

            /// <summary>
            /// Lists every release with two flags that mark an incomplete setup, so a list can show
            /// which releases still lack queues.
            /// </summary>
            public JObject GetAll()
            {
                try {
                    IEnumerable<JObject> jMobileReleases = DataBase.MobileReleaseFactory.GetAll().Select(delegate(IMobileRelease mobileRelease) {
                        // "noTargetqueue" comes from DataBase.Oid.IsNull on the target, and
                        // "noVirtualQueues" is true when the virtual queue list has zero entries.
                        return new JObject() {
                            { "oid", mobileRelease.Oid.ToString() },
                            { "name", mobileRelease.Name },
                            { "noTargetqueue", DataBase.Oid.IsNull(mobileRelease.Targetqueue) },
                            { "noVirtualQueues", mobileRelease.Virtualqueues.Count < 1 }
                        };
                    });
                    return new JObject() {
                        { "mobile_releases", new JArray(jMobileReleases)}
                    };
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }
            
            /// <summary>
            /// Returns the queues that may be attached to a release as virtual queues, each with
            /// its oid, name, type and, when a matching monitor exists, that monitor's host name.
            /// </summary>
            public JObject GetAllVirtualQueues()
            {
                try {
                    JArray jVirtualQueues = new JArray();
                    List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();
                    // Only Virtual and IppVirtual queues are offered as virtual queues. Device queues
                    // are never in this list.
                    IEnumerable<IQueue> virtualQueues = DataBase.QueueFactory.GetAllForTypes(new QueueType[] { QueueType.Virtual,  QueueType.IppVirtual});
                    foreach (IQueue queue in virtualQueues)
                    {
                        JObject jVirtualQueue = new JObject();
                        jVirtualQueue.Add("oid", queue.Oid.ToString());
                        jVirtualQueue.Add("name", queue.Name);
                        jVirtualQueue.Add("type", queue.Type.ToString());
                        // Same monitor lookup as in GetMobileRelease: the first match wins and no
                        // match means no "monitor" key.
                        foreach (IMonitor monitor in monitors)
                        {
                            if (monitor.Oid.Equals(queue.MonitorID))
                            {
                                jVirtualQueue.Add("monitor", monitor.HostName);
                                break;
                            }
                        }
                        jVirtualQueues.Add(jVirtualQueue);
                    }

                    return new JObject() {
                        { "allVirtualQueues", jVirtualQueues }
                    };
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }

            /// <summary>
            /// Creates a release with a unique, non-empty name and renders its QR image; the reply
            /// holds only the new oid.
            /// </summary>
            public JObject CreateMobileRelease(WebRequestArguments args)
            {
                Lang lang = Config.Language;
                try {
                    string name = args.GetStringValue("name");
                    // A null or empty name is rejected before any database access, with a
                    // localized message.
                    if (string.IsNullOrEmpty(name)) {
                        Log.Logger.Management().Error("[{0}] mobile release configuration had empty name '{1}'", execUser, name);
                        return WebTools.CreateErrorJson(Text.GetText("mobile_print.mobile_release.box.create.mobile_release.name.empty", lang));
                    }
                    
                    // Uniqueness is checked by FindByName before Create; the check and the create
                    // are two separate calls.
                    if(DataBase.MobileReleaseFactory.FindByName(name) == null) {
                        IMobileRelease mobileRelease = DataBase.MobileReleaseFactory.Create(name);
                        // The QR image is keyed by the new record's Oid; RemoveMobileRelease
                        // deletes it through QrUtility.DeleteImage with the same Oid.
                        QrUtility.RenderImage(mobileRelease.Oid, 300);

                        Log.Logger.Management().Info("[{0}] mobile release configuration with name '{1}' created", execUser, name);
                        return new JObject() {
                            { "oid", mobileRelease.Oid.ToString() }
                       };
                    } else {
                        Log.Logger.Management().Error("[{0}] mobile release configuration with name '{1}' already exists", execUser, name);
                        // The localized message is used as a format string with the rejected name
                        // as its {0} argument.
                        return WebTools.CreateErrorJson(string.Format(Text.GetText("mobile_print.mobile_release.box.create.mobile_release.exists", lang), name));
                    }
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }

            /// <summary>
            /// Deletes the QR image and then the record. The reply is {"ok": true} whether or not a
            /// record matched the given oid.
            /// </summary>
            public JObject RemoveMobileRelease(WebRequestArguments args)
            {
                Lang lang = Config.Language;
                try {
                    string oidString = args.GetStringValue("oid");
                    IMobileRelease mobileRelease = null;
                    // An empty or unknown oid skips both deletions without logging; a malformed
                    // oid still throws in Parse and is caught below.
                    if( !string.IsNullOrEmpty(oidString) && (mobileRelease = DataBase.MobileReleaseFactory.FindByOID(DataBase.Oid.Parse(oidString))) != null) {
                        QrUtility.DeleteImage(mobileRelease.Oid);
                        DataBase.MobileReleaseFactory.Delete(new List<OID> { mobileRelease.Oid });
                    }
                    return new JObject() {
                        { "ok", true }
                    };
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }

            /// <summary>
            /// Applies one change to a release, picked by "type" ("name", "targetqueue" or
            /// "virtualqueues"), and returns the resulting value under "value".
            /// </summary>
            public JObject ChangeSetting(WebRequestArguments args)
            {
                try {
                    string oidString = args.GetStringValue("oid");
                    string type = args.GetStringValue("type");
                    string newValueStr = args.GetStringValue("value");

                    IMobileRelease mobileRelease = null;
                    if( !string.IsNullOrEmpty(oidString) && (mobileRelease = DataBase.MobileReleaseFactory.FindByOID(DataBase.Oid.Parse(oidString))) != null) {
                        // Logged before the switch, so rejected renames and unknown types are
                        // logged as attempts too.
                        Log.Logger.Management().Info("[{0}] mobile release configuration '{1}': {2} > '{3}'", execUser, mobileRelease.Name, type, newValueStr);

                        switch (type) {
                            case "name":
                                // Any existing record with the new name, this one included, gives
                                // the duplicate error. An empty name skips the check and is stored
                                // as given.
                                if(!string.IsNullOrEmpty(newValueStr) && DataBase.MobileReleaseFactory.FindByName(newValueStr) != null) {
                                    Log.Logger.Management().Error("[{0}] tried to use duplicate name '{1}' of mobile release configuration BsonId '{2}'", execUser, newValueStr, oidString);
                                    return WebTools.CreateErrorJson("This name already exists for another mobile release configuration");
                                } else {
                                    mobileRelease.Name = newValueStr;
                                    return new JObject() {
                                        { "value", mobileRelease.Name }
                                    };
                                }
                            case "targetqueue":
                                // The pattern match fails when the oid text is empty or FindByOID
                                // returns null; either case goes to the else branch and clears the
                                // target queue.
                                if (!string.IsNullOrEmpty(newValueStr) && DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(newValueStr)) is IQueue queue)
                                {
                                    mobileRelease.SetTargetQueue(queue);
                                } 
                                else 
                                {
                                    mobileRelease.SetTargetQueue(null);
                                }

                                // Returns the target oid text as it is after the change, which is
                                // a null oid's text when the target was cleared.
                                return new JObject()
                                {
                                    { "value",  mobileRelease.Targetqueue.ToString() }
                                };
                            case "virtualqueues":
                                // The whole "value" text is parsed as a list of oids and passed to
                                // UpdateVirtualQueues in one call.
                                mobileRelease.UpdateVirtualQueues(WebRequestArguments.ParseOidList(newValueStr));
                                return new JObject() {
                                    { "value", mobileRelease.Virtualqueues.ToString() }
                                };
                            // An unrecognised type changes nothing and returns an empty object
                            // with no error key.
                            default:
                                return new JObject();
                        }
                    } else {
                        Log.Logger.Management().Error("[{0}] unknown mobile release configuration BsonId '{1}'", execUser, oidString);
                        return WebTools.CreateErrorJson("Unknown mobile release configuration");                    
                    }
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }

            /// <summary>
            /// Builds a page of QR codes as a PDF or HTML file and returns its path relative to the
            /// web directory, so the browser can fetch it.
            /// </summary>
            public JObject PrintGenerate(WebRequestArguments args)
            {
                try {
                    string type = args.GetStringValue("type");
                    if (!string.IsNullOrEmpty(type)) {
                        QrCodesPrintCreator creator = null;
                        // The type is lower-cased before matching, so "PDF" and "pdf" both pick
                        // the PDF creator; any other value leaves creator null.
                        switch(type.ToLower()) {
                            case "pdf":
                                creator = new QrCodesPdfCreator();
                                break;
                            case "html":
                                creator = new QrCodesHtmlCreator();
                            break;
                        }

                        if( creator != null) {
                            System.IO.FileInfo toPrint = creator.GeneratePage();
                            Log.Logger.Management().Info("[{0}] report file >> {1}", execUser, toPrint.Name);
                            // Backslashes become slashes in both paths before the web directory
                            // prefix is removed. For example, FullName C:\srv\web\qr\codes.pdf
                            // with WebDirectory C:\srv\web gives "/qr/codes.pdf".
                            return new JObject()
                            {
                                { "file", toPrint.FullName.Replace("\\", "/").Replace(Application.WebDirectory.Replace("\\", "/"), "") }
                            };
                        }
                    }
                    // Reached both for an empty type and for one that no creator handles.
                    Log.Logger.Management().Error("[{0}] unsupported file type '{1}'", execUser, type);
                    return WebTools.CreateErrorJson("Unsupported file type");
                } catch(Exception ex) {
                    Log.Logger.Management().Error(ex);
                    return WebTools.CreateErrorJson(ex.Message);
                }
            }

        } // End Class 'MobileReleaseConfig'

        /// <summary>
        /// Handlers for mailboxes that receive e-mail to print. Most of them refuse to run for a
        /// non-pro installation of the QuaraVan product.
        /// </summary>
        internal class MailPrintConfig
        {
            private string execUser;

            public MailPrintConfig(string execUser)
            {
                this.execUser = execUser;
            }

            /// <summary>
            /// Lists every mail-print configuration by oid and name, plus the protocol names the
            /// client may choose from. There is no try/catch here, so database exceptions go to the
            /// caller.
            /// </summary>
            internal JObject GetAll()
            {
                // Only the QuaraVan product is gated. Any other product passes whatever ProVersion
                // says.
                if (!Installation.ProVersion && Application.CSProduct == ToolBox.Misc.CSProduct.BRIRITO)
                {
                    return WebTools.CreateProOnlyError();
                }
                var jMailPrintConfigs = DataBase.MailPrintFactory.GetAll().Select(delegate (IMailPrint mailConfig)
                {
                    return new JObject()
                    {
                        { "oid", mailConfig.Oid.ToString() },
                        { "name", mailConfig.Name }
                    };
                });

                // Protocol names are the ToString of each value EnumUtil.GetValues yields for
                // MailPrintProtocol, in that order.
                IEnumerable<string> protocols = EnumUtil.GetValues<MailPrintProtocol>().Select(x => x.ToString());

                return new JObject {
                    { "mailPrintConfigs", new JArray(jMailPrintConfigs) },
                    { "protocols", new JArray(protocols) }
                };
            }

            /// <summary>
            /// Returns the full settings of one configuration through createJsonFrom, after the
            /// same pro gate as GetAll.
            /// </summary>
            internal JObject GetOne(WebRequestArguments args)
            {
                if (!Installation.ProVersion && Application.CSProduct == ToolBox.Misc.CSProduct.BRIRITO)
                {
                    return WebTools.CreateProOnlyError();
                }
                OID oid = args.GetOID("oid");
                IMailPrint mailprint = DataBase.MailPrintFactory.FindByOID(oid);
            
                // An unknown oid is logged with the caller string and gives an error instead of a
                // settings object.
                if (mailprint == null)
                {
                    Logger.Management().Error("[{0}] unknown email printing configuration, oid '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown email printing configuration");
                }

                return createJsonFrom(mailprint);
            }

            /// <summary>
            /// Flattens a configuration into the JSON used by the editor. Sizes are converted from
            /// stored bytes to display units, passwords are masked, and related queue and user
            /// records are resolved to names.
            /// </summary>
            private static JObject createJsonFrom(IMailPrint mailPrint)
            {
                JObject result = new JObject();
                result.Add("oid", mailPrint.Oid.ToString());
                result.Add("name", mailPrint.Name);
                result.Add("enabled", mailPrint.Enabled);
                // The protocol name is lower-cased here and in ChangeParameter, so the client sees
                // one spelling in both replies.
                result.Add("protocol", mailPrint.Protocol.ToString().ToLowerInvariant());
                // The queue is looked up by QueueId; when it is not found, both queue keys hold
                // empty strings.
                IQueue queue = DataBase.QueueFactory.FindByOID(mailPrint.QueueId);
                result.Add("queueName", queue != null ? queue.Name : string.Empty);
                result.Add("queueOid", queue != null ? queue.Oid.ToString() : string.Empty) ;
                // Integer division truncates. A stored MinImageSize of 1536 bytes is shown as 1
                // (KiB), and a MaxMailSize of 10485760 bytes is shown as 10 (MiB).
                result.Add("image-size-min", mailPrint.MinImageSize / 1024);
                result.Add("mail-size-max", mailPrint.MaxMailSize / 1024 / 1024);
                result.Add("security-token", mailPrint.SecurityToken) ;
                result.Add("print-body", mailPrint.PrintBody);
                result.Add("notification", mailPrint.Notification);
                result.Add("send_pin", mailPrint.SendPin);
                result.Add("use_existing_user", mailPrint.UseExistingUser);
                result.Add("create_new_user", mailPrint.CreateNewUser);
                result.Add("pin_length", mailPrint.PinLength);
                // The account used for printing is resolved the same way as the queue: a missing
                // user gives empty name and oid.
                IUser user = DataBase.UserFactory.FindByOID(mailPrint.UserID);
                result.Add("userName", user != null ? user.Name : string.Empty);
                result.Add("userOid", user != null ? user.Oid.ToString() : string.Empty);
                result.Add("accounting_type", mailPrint.AnonymUserAccType);
                // AnonymUserAccType is stored as an enum name string, so it is compared with
                // UserAccType names. Only Balance adds "balance", formatted by CurrencyBuilder;
                // only Quota adds "quota"; any other type adds neither key.
                if (mailPrint.AnonymUserAccType == UserAccType.Balance.ToString())
                {
                    result.Add("balance", new CurrencyBuilder().Create(mailPrint.StartBalance, Config.CurrencyFormatUsage, false));
                }
                else if (mailPrint.AnonymUserAccType == UserAccType.Quota.ToString())
                {
                    result.Add("quota", mailPrint.QuotaPages);
                }
                result.Add("auto_delete_user", mailPrint.AutoDeleteUser);
                result.Add("auto_delete_days", mailPrint.AutoDeleteDays);
                result.Add("auto_delete_hours", mailPrint.AutoDeleteHours);
                result.Add("allow_mobile_pin_login", mailPrint.AllowMobilePinLogin);
                result.Add("last_error_message", mailPrint.LastErrorMessage);
                
                // Each protocol section is added only when its settings object is non-null, so one
                // or more of "exchange", "exchange_online", "imap" and "pop3" may appear, or none
                // of them.
                if (mailPrint.Exchange != null)
                {
                    JObject exchange = new JObject();
                    exchange.Add("username", mailPrint.Exchange.Username);
                    // Passwords go out through WebTools.ReplacePassword in every section; the same
                    // masking is applied to values returned after a password change.
                    exchange.Add("password", WebTools.ReplacePassword(mailPrint.Exchange.Password));
                    exchange.Add("url", mailPrint.Exchange.EwsUrl);
                    exchange.Add("domain", mailPrint.Exchange.Domain);
                    result.Add("exchange", exchange);                    
                }

                if (mailPrint.ExchangeOnline != null)
                {
                    JObject exchangeOnline = new JObject();
                    exchangeOnline.Add("client_id", mailPrint.ExchangeOnline.ClientId);
                    exchangeOnline.Add("tenant_id", mailPrint.ExchangeOnline.TenantId);
                    exchangeOnline.Add("username", mailPrint.ExchangeOnline.Username);
                    exchangeOnline.Add("password", WebTools.ReplacePassword(mailPrint.ExchangeOnline.Password));
                    exchangeOnline.Add("mailbox_uri", mailPrint.ExchangeOnline.MailboxUri);
                    result.Add("exchange_online", exchangeOnline);
                }

                if (mailPrint.Imap != null)
                {
                    JObject imap = new JObject();
                    imap.Add("username", mailPrint.Imap.Username);
                    imap.Add("password", WebTools.ReplacePassword(mailPrint.Imap.Password));
                    imap.Add("hostname", mailPrint.Imap.Hostname);
                    imap.Add("port", mailPrint.Imap.Port);
                    imap.Add("ssl", mailPrint.Imap.Ssl);
                    result.Add("imap", imap);
                }

                if (mailPrint.Pop3 != null)
                {
                    JObject pop3 = new JObject();
                    pop3.Add("username", mailPrint.Pop3.Username);
                    pop3.Add("password", WebTools.ReplacePassword(mailPrint.Pop3.Password));
                    pop3.Add("hostname", mailPrint.Pop3.Hostname);
                    pop3.Add("port", mailPrint.Pop3.Port);
                    pop3.Add("ssl", mailPrint.Pop3.Ssl);
                    result.Add("pop3", pop3);
                }

                return result;
            }

            /// <summary>
            /// Creates a configuration after four checks in order: pro gate, non-empty name, known
            /// protocol, unused name. The reply holds only the new oid.
            /// </summary>
            internal JObject CreateOne(WebRequestArguments args)
            {
                if (!Installation.ProVersion && Application.CSProduct == ToolBox.Misc.CSProduct.BRIRITO)
                {
                    return WebTools.CreateProOnlyError();
                }
                string name = args.GetStringValue("name");
                // EnumUtil.Parse is given UNKNOWN as its fallback argument, and UNKNOWN is what
                // the check below rejects.
                MailPrintProtocol protocol = EnumUtil.Parse(args.GetStringValue("protocol"), MailPrintProtocol.UNKNOWN);
                if (string.IsNullOrEmpty(name))
                {
                    Logger.Management().Error("[{0}] empty name for new mailprint server configuration", execUser);
                    return WebTools.CreateErrorJson("Name must not be empty");
                }

                if (protocol == MailPrintProtocol.UNKNOWN)
                {
                    Logger.Management().Error("[{0}] unknown protocol for new mailprint server configuration", execUser);
                    return WebTools.CreateErrorJson("Protocol must be specified");
                }

                // The duplicate message comes from localized text, while the other two validation
                // errors are fixed English strings.
                if (DataBase.MailPrintFactory.FindByName(name) != null)
                {
                    Logger.Management().Error("[{0}] duplicate name for new mailprint server configuration", execUser);
                    return WebTools.CreateErrorJson(Text.GetText("mobile_print.mail.box.create.error.duplicate"));
                }

                // The first queue returned by GetAllVirtualQueues becomes the initial target; with
                // no virtual queues the factory receives null.
                List<IQueue> virtualQueues = DataBase.QueueFactory.GetAllVirtualQueues();
                IQueue defaultTargetQueue = virtualQueues.Count > 0 ? virtualQueues[0] : null;
                IMailPrint mailPrint = DataBase.MailPrintFactory.Create(name, protocol, defaultTargetQueue);
                mailPrint.Enabled = false;
                if (mailPrint == null)
                {
                    Logger.Management().Error("[{0}] mailprint server configuration is null after create", execUser);
                    return WebTools.CreateErrorJson("Mail server could not be created");
                }

                return new JObject()
                {
                    {"oid", mailPrint.Oid.ToString() }
                };
            }

            /// <summary>
            /// Deletes by oid and uses the count returned by Delete: below 1 gives a warning reply,
            /// otherwise a localized success reply.
            /// </summary>
            internal JObject RemoveOne(WebRequestArguments args)
            {
                OID oid = args.GetOID("oid");
                if (DataBase.MailPrintFactory.Delete(new List<OID> { oid }) < 1)
                {
                    return WebTools.CreateWarningJson("No mailprint server configuration was deleted");
                }
                else
                {
                    return WebTools.CreateSuccessJson(Text.GetText("mobile_print.mail.box.remove.success"));
                }
            }

            /// <summary>
            /// Changes one setting of a configuration by parameter name. Enabling first passes the
            /// checks in CheckMailPrintSettings, the change is logged with secrets masked, and
            /// ChangeParameter applies it and returns the value to echo.
            /// </summary>
            internal JObject DoChange(WebRequestArguments args)
            {
                JObject result = new JObject();
                OID oid = args.GetOID("oid");
                IMailPrint mailPrint = DataBase.MailPrintFactory.FindByOID(oid);
                if (mailPrint == null)
                {
                    Logger.Management().Error("[{0}] unknown email printing configuration, oid '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown email printing configuration");
                }

                string strParameterName = args.GetStringValue("name");
                string strValue = args.GetStringValue("value");

                // Only setting "enabled" to the exact text "true" triggers the checks; disabling
                // or changing any other parameter skips them.
                if (strParameterName.Equals("enabled") && strValue.Equals("true"))
                {
                    JObject msg = CheckMailPrintSettings(mailPrint);
                    if (msg != null)
                    {
                        return msg;
                    }
                }

                // Parameter names containing "password" or "token", in any letter case, are logged
                // masked. For example, "imap.password" and "security-token" both match.
                var logValue = strValue;
                if (strParameterName.ToLowerInvariant().Contains("password") || strParameterName.ToLowerInvariant().Contains("token"))
                {
                    logValue = WebTools.ReplacePassword(strValue);
                }

                Logger.Management().Info("[{0}] mail print configuration '{1}': {2} > '{3}'", execUser, mailPrint.Name, strParameterName, logValue);

                // The pro gate runs inside ChangeParameter. When it or an unknown parameter name
                // produces an error object, that object is returned nested under "value".
                var value = ChangeParameter(mailPrint, strParameterName, strValue);

                return new JObject
                {
                    {"value", value }
                };
            }

            /// <summary>
            /// Returns null when the configuration may be enabled; otherwise returns the first
            /// error found. Relation settings are checked first, so a missing queue or account
            /// stops the check before any network connection is tried.
            /// </summary>
            private JObject CheckMailPrintSettings(IMailPrint mailPrint)
            {
                var message = CheckMailPrintRelationSettings(mailPrint);
                if (message != null)
                {
                    return message;
                }

                try
                {
                    // Only MissingParameter and Failed block enabling; Succeeded and any other
                    // result fall through to the null return.
                    var result = MailConnector.TestConnection(mailPrint);
                    switch (result)
                    {
                        case MailConnector.TestResult.MissingParameter:
                            return WebTools.CreateErrorJson(Text.GetText("mobile_print.mail.connection.test.failed") + " - " + Text.GetText("mobile_print.mail.connection.test.failed.missing_parameters"));
                        case MailConnector.TestResult.Failed:
                            return WebTools.CreateErrorJson(Text.GetText("mobile_print.mail.connection.test.failed"));
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // An exception from the connection test is reported as a failure with the
                    // exception text appended.
                    return WebTools.CreateErrorJson(Text.GetText("mobile_print.mail.connection.test.failed") + " - " + ex.Message);
                }

                return null;
            }

            /// <summary>
            /// Checks only stored references, without contacting the mail server. A print queue is
            /// always required, and an account is required only when UseExistingUser is set.
            /// </summary>
            private JObject CheckMailPrintRelationSettings(IMailPrint mailPrint)
            {
                if (mailPrint.QueueId.IsNull)
                {
                    return WebTools.CreateErrorJson("Cannot enable '" + mailPrint.Name + "'. Select print queue. If queue does not exist, create one. Field 'Print to queue' is mandatory.");
                }

                if (mailPrint.UseExistingUser && mailPrint.UserID.IsNull)
                {
                    return WebTools.CreateErrorJson("Select 'Account for printing'.");
                }

                return null;
            }

            /// <summary>
            /// Maps each parameter name to one property, parses the text into that property's type,
            /// and returns the value as stored so the client can show the normalized result.
            /// </summary>
            private static JToken ChangeParameter(IMailPrint mailPrint, string parameterName, string strValue)
            {
                // Returning the pro-only error object as a JToken lets it travel back through
                // DoChange as the echoed value.
                if (!Installation.ProVersion && Application.CSProduct == ToolBox.Misc.CSProduct.BRIRITO)
                {
                    return WebTools.CreateProOnlyError();
                }
                switch (parameterName)
                {
                    case "name":
                        mailPrint.Name = strValue;
                        return mailPrint.Name;
                    case "enabled":
                        // ParseBool is given false as its fallback, and every boolean case below
                        // uses the same fallback.
                        mailPrint.Enabled = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.Enabled;
                    case "protocol":
                        mailPrint.Protocol = EnumUtil.Parse(strValue, MailPrintProtocol.UNKNOWN);
                        return mailPrint.Protocol.ToString().ToLowerInvariant();
                    case "exchange.username":
                        mailPrint.Exchange.Username = strValue;
                        return mailPrint.Exchange.Username;
                    case "exchange.password":
                        // Passwords arrive base64-encoded and are decoded before storing; the
                        // reply masks the stored value instead of echoing it.
                        mailPrint.Exchange.Password = WebTools.DecodeBase64(strValue);
                        return WebTools.ReplacePassword(mailPrint.Exchange.Password);
                    case "exchange.url":
                        mailPrint.Exchange.EwsUrl = strValue;
                        return mailPrint.Exchange.EwsUrl;
                    case "exchange.domain":
                        mailPrint.Exchange.Domain = strValue;
                        return mailPrint.Exchange.Domain;
                    case "exchange_online.client_id":
                        mailPrint.ExchangeOnline.ClientId = strValue;
                        // A change to the client id, tenant id, username or password calls
                        // ExchangeOnlineConnector.RemoveToken. Changing the mailbox URI does not.
                        ExchangeOnlineConnector.RemoveToken(mailPrint);
                        return mailPrint.ExchangeOnline.ClientId;
                    case "exchange_online.tenant_id":
                        mailPrint.ExchangeOnline.TenantId = strValue;
                        ExchangeOnlineConnector.RemoveToken(mailPrint);
                        return mailPrint.ExchangeOnline.TenantId;
                    case "exchange_online.username":
                        mailPrint.ExchangeOnline.Username = strValue;
                        ExchangeOnlineConnector.RemoveToken(mailPrint);
                        return mailPrint.ExchangeOnline.Username;
                    case "exchange_online.password":
                        mailPrint.ExchangeOnline.Password = WebTools.DecodeBase64(strValue);
                        ExchangeOnlineConnector.RemoveToken(mailPrint);
                        return WebTools.ReplacePassword(mailPrint.ExchangeOnline.Password);
                    case "exchange_online.mailbox_uri":
                        mailPrint.ExchangeOnline.MailboxUri = strValue;
                        return mailPrint.ExchangeOnline.MailboxUri;
                    case "imap.username":
                        mailPrint.Imap.Username = strValue;
                        return mailPrint.Imap.Username;
                    case "imap.password":
                        mailPrint.Imap.Password = WebTools.DecodeBase64(strValue);
                        return WebTools.ReplacePassword(mailPrint.Imap.Password);
                    case "imap.hostname":
                        mailPrint.Imap.Hostname = strValue;
                        return mailPrint.Imap.Hostname;
                    case "imap.port":
                        // Port.Parse converts the text for both IMAP and POP3 ports.
                        mailPrint.Imap.Port = Port.Parse(strValue);
                        return mailPrint.Imap.Port;
                    case "imap.ssl":
                        mailPrint.Imap.Ssl = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.Imap.Ssl;
                    case "pop3.username":
                        mailPrint.Pop3.Username = strValue;
                        return mailPrint.Pop3.Username;
                    case "pop3.password":
                        mailPrint.Pop3.Password = WebTools.DecodeBase64(strValue);
                        return WebTools.ReplacePassword(mailPrint.Pop3.Password);
                    case "pop3.hostname":
                        mailPrint.Pop3.Hostname = strValue;
                        return mailPrint.Pop3.Hostname;
                    case "pop3.port":
                        mailPrint.Pop3.Port = Port.Parse(strValue);
                        return mailPrint.Pop3.Port;
                    case "pop3.ssl":
                        mailPrint.Pop3.Ssl = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.Pop3.Ssl;
                    case "queue":
                        // The queue changes only when the oid resolves to an existing queue.
                        // Otherwise the old QueueId stays, and the reply shows the old oid with an
                        // empty name.
                        OID queueOid = WebRequestArguments.ParseOid(strValue);
                        IQueue queue = DataBase.QueueFactory.FindByOID(queueOid);
                        if (queue != null)
                        {
                            mailPrint.QueueId = queue.Oid;
                        }
                        return new JObject()
                        {
                            {"oid", mailPrint.QueueId.ToString() },
                            {"name", queue != null ? queue.Name : string.Empty }
                        };
                    case "image-size-min":
                        // The value arrives in KiB and is stored in bytes: "50" becomes 51200 and
                        // is echoed back as 50. Unparsable text becomes 0.
                        mailPrint.MinImageSize = WebRequestArguments.ParseInt(strValue, 0) * 1024;
                        return mailPrint.MinImageSize / 1024;
                    case "mail-size-max":
                        // The value arrives in MiB and is stored in bytes: "10" becomes 10485760
                        // and is echoed back as 10.
                        mailPrint.MaxMailSize = WebRequestArguments.ParseInt(strValue, 0) * 1024 * 1024;
                        return mailPrint.MaxMailSize / 1024 / 1024;
                    case "security-token":
                        mailPrint.SecurityToken = strValue;
                        return mailPrint.SecurityToken;
                    case "print-body":
                        mailPrint.PrintBody = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.PrintBody;
                    case "notification":
                        mailPrint.Notification = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.Notification;
                    case "send_pin":
                        mailPrint.SendPin = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.SendPin;
                    case "use_existing_user":
                        // Turning this on also clears CreateNewUser and AutoDeleteUser; turning it
                        // off leaves both flags as they were.
                        mailPrint.UseExistingUser = WebRequestArguments.ParseBool(strValue, false);
                        if (mailPrint.UseExistingUser)
                        {
                            mailPrint.CreateNewUser = false;
                            mailPrint.AutoDeleteUser = false;
                        }
                        return mailPrint.UseExistingUser;
                    case "create_new_user":
                        // Turning this on clears UseExistingUser, so the two flags are never both
                        // set by these handlers.
                        mailPrint.CreateNewUser = WebRequestArguments.ParseBool(strValue, false);
                        if (mailPrint.CreateNewUser)
                        {
                            mailPrint.UseExistingUser = false;
                        }
                        return mailPrint.CreateNewUser;
                    case "user":
                        // An account can be assigned only while UseExistingUser is set; otherwise
                        // UserID is untouched and the reply holds empty oid and name.
                        if (mailPrint.UseExistingUser)
                        {
                            OID userOid = WebRequestArguments.ParseOid(strValue);
                            IUser user = DataBase.UserFactory.FindByOID(userOid);
                            if (user != null)
                            {
                                mailPrint.UserID = user.Oid;
                            }
                            return new JObject()
                            {
                                {"oid", mailPrint.UserID.ToString() },
                                {"name", user != null ? user.Name : string.Empty }
                            };
                        }
                        return new JObject()
                        {
                            {"oid", string.Empty },
                            {"name", string.Empty }
                        };
                    case "pin_length":
                        int length = 4;
                        int.TryParse(strValue, out length);
                        mailPrint.PinLength = length;
                        return mailPrint.PinLength;
                    case "accounting_type":
                        // Stored as the enum name string, which createJsonFrom compares against
                        // UserAccType.Balance and UserAccType.Quota.
                        mailPrint.AnonymUserAccType = EnumUtil.Parse<UserAccType>(strValue).ToString();
                        return mailPrint.AnonymUserAccType;
                    case "quota":
                        int quota;
                        int.TryParse(strValue, out quota);
                        mailPrint.QuotaPages = quota;
                        return mailPrint.QuotaPages;
                    case "balance":
                        // Int32.Parse throws on non-numeric text. That exception is not caught in
                        // this class and leaves DoChange. The same holds for the two auto-delete
                        // cases below.
                        int balance = Int32.Parse(strValue);
                        mailPrint.StartBalance = balance;
                        // The echo is the balance formatted as currency, matching the "balance"
                        // value built in createJsonFrom.
                        return new CurrencyBuilder().Create(mailPrint.StartBalance, Config.CurrencyFormatUsage, false);
                    case "auto_delete_user":
                        mailPrint.AutoDeleteUser = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.AutoDeleteUser;
                    case "auto_delete_days":
                        mailPrint.AutoDeleteDays = Int32.Parse(strValue);
                        return mailPrint.AutoDeleteDays;
                    case "auto_delete_hours":
                        mailPrint.AutoDeleteHours = Int32.Parse(strValue);
                        return mailPrint.AutoDeleteHours;
                    case "allow_mobile_pin_login":
                        mailPrint.AllowMobilePinLogin = WebRequestArguments.ParseBool(strValue, false);
                        return mailPrint.AllowMobilePinLogin;
                    // An unknown name changes nothing and is logged without the caller string.
                    default:
                        Logger.Management().Error("unknown attribute '" + parameterName + "'");
                        return WebTools.CreateErrorJson("unknown attribute");
                }
            }

            /// <summary>
            /// Runs a connection test for a stored configuration and turns the result into a
            /// success or error reply; unlike CheckMailPrintSettings, it does not check queue or
            /// account settings first.
            /// </summary>
            internal JObject TestConnection(WebRequestArguments args)
            {
                OID oid = args.GetOID("oid");
                // An empty oid is rejected before any database lookup, with the same message as an
                // unknown oid.
                if (oid.IsNull)
                {
                    Logger.Management().Error("[{0}] unknown email printing configuration, oid ''", execUser);
                    return WebTools.CreateErrorJson("unknown email printing configuration");
                }
                IMailPrint mailPrint = DataBase.MailPrintFactory.FindByOID(oid);
                if (mailPrint == null)
                {
                    Logger.Management().Error("[{0}] unknown email printing configuration, oid '{1}'", execUser, oid);
                    return WebTools.CreateErrorJson("unknown email printing configuration");
                }

                // Starts as Failed with the failure text, so an exception from the test leaves the
                // result as Failed, and the message gains the exception text.
                var testResult = MailConnector.TestResult.Failed;
                string message = Text.GetText("mobile_print.mail.connection.test.failed");
                try
                {
                    testResult = MailConnector.TestConnection(mailPrint);
                }
                catch (Exception ex)
                {
                    message += " - " + ex.Message;
                }

                // Succeeded adds ImapConnector.ImapBadError in parentheses after a line break. Any
                // result outside the three named cases is reported as a message count by casting
                // it to int; a result of 5 gives "Count of messages: 5".
                switch(testResult)
                {
                    case MailConnector.TestResult.Succeeded:
                        return WebTools.CreateSuccessJson(Text.GetText("mobile_print.mail.connection.test.success") + " <br>(" + ImapConnector.ImapBadError + ")");
                    case MailConnector.TestResult.MissingParameter:
                        return WebTools.CreateSuccessJson(message + " - " + Text.GetText("mobile_print.mail.connection.test.failed.missing_parameters"));
                    case MailConnector.TestResult.Failed:
                        return WebTools.CreateErrorJson(message);
                    default:
                        return WebTools.CreateSuccessJson(Text.GetText("mobile_print.mail.connection.test.success") + ". Count of messages: " + (int)testResult);
                }
            }
        }
    }
}
