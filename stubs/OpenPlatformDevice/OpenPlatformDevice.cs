// Stand-in for an MFP's Open Platform OutputManagementService (the SOAP service the connector
// quaravan.Solvimex.Connector talks to). A plain device on loopback: an HttpListener answering the
// operations the product calls, chosen by the body element's name, with the device's state kept from
// the requests it gets. Requests may come as text/xml or MTOM (multipart/related); the answer comes
// in the same form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace OpenPlatformDevice
{
    public sealed class OpenPlatformDevice : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly XNamespace Xop = "http://www.w3.org/2004/08/xop/include";
        public static readonly XNamespace Dc = "http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration";
        public static readonly XNamespace Log = "http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log";
        public static readonly XNamespace EventService = "http://www.solvimextec.co.jp/e-STUDIO/EventService";

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly object sync = new object();

        // Device state.
        readonly HashSet<string> sessions = new HashSet<string>();
        readonly List<User> users = new List<User>();
        readonly List<string> roles = new List<string>();
        readonly List<XElement> networkSettings = new List<XElement>();
        readonly List<XElement> homeButtons = new List<XElement>();
        readonly List<ImageFile> imageFiles = new List<ImageFile>();
        readonly Dictionary<string, string> workflows = new Dictionary<string, string>();
        readonly List<LogEntry> logs = new List<LogEntry>();
        readonly Dictionary<string, List<string>> subscriptions = new Dictionary<string, List<string>>();

        public int Port { get; private set; }
        public string AdminName = "admin";
        public string AdminPassword = "123456";
        public string CopierModel = "e-STUDIO5516AC";
        public string SerialNumber = "CNCK000001";
        /// <summary>Status details reported by getDeviceStatus: (code name, status code, message).</summary>
        public readonly List<Tuple<string, string, string>> StatusDetails = new List<Tuple<string, string, string>>();
        /// <summary>Operations that answer OperationFailed instead of success.</summary>
        public readonly HashSet<string> FailingOperations = new HashSet<string>();
        /// <summary>Settings the device was given, by operation (setSecuritySetting, setMDSSetting, setPanelManagementSetting, setQuotaManagementSetting, setApplicationEnvironmentSetting, setEnergySaveSetting, importRoleInfoFile).</summary>
        public readonly Dictionary<string, XElement> Settings = new Dictionary<string, XElement>();
        /// <summary>Names of the operations received, in order.</summary>
        public readonly List<string> Received = new List<string>();

        /// <summary>What the device answers, one line per request (the program sets its console).</summary>
        public TextWriter Answers = TextWriter.Null;

        /// <summary>The device on a loopback address (the console tells devices apart by address), on the given port or a free one.</summary>
        public OpenPlatformDevice(string ip = "127.0.0.1", int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Parse(ip), 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add("http://" + ip + ":" + Port + "/OutputManagementService/");
            listener.Start();
            // The device starts with one directory service entry, as a device out of the box has.
            networkSettings.Add(new XElement(Dc + "NetworkSetting", new XAttribute(XNamespace.Xmlns + "dc", Dc.NamespaceName), new XAttribute(Xsi + "type", "dc:directoryServiceListType"),
                new XElement(Dc + "DirectoryService", new XElement(Dc + "ID", 1), new XElement(Dc + "Name", "LDAP1"), new XElement(Dc + "IPAddress", "127.0.0.1"))));
            thread = new Thread(Serve) { IsBackground = true, Name = "OpenPlatformDevice" };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        #region what a test or a caller sets up on the device

        public void AddWorkflow(string workflowId)
        {
            lock (sync) { workflows[workflowId] = "Running"; }
        }

        public string WorkflowStatus(string workflowId)
        {
            lock (sync) { return workflows.TryGetValue(workflowId, out string s) ? s : null; }
        }

        /// <summary>Records a finished print job in the device's job log and returns the entry's Id.</summary>
        public int AddPrintLog(string workflowId, string userName, string documentName, int pages, string colorMode, string paperSize, bool duplex)
        {
            XElement entry = new XElement(Log + "PrintLogEntry",
                new XElement(Log + "DocumentName", documentName),
                new XElement(Log + "IPAddress", "127.0.0.1"),
                PrintCountList(pages, paperSize, colorMode, duplex));
            return AddLog("Print", workflowId, userName, pages, colorMode, entry);
        }

        /// <summary>Records a finished copy job in the device's job log and returns the entry's Id.</summary>
        public int AddCopyLog(string workflowId, string userName, int pages, string colorMode, string paperSize)
        {
            XElement entry = new XElement(Log + "CopyLogEntry", PrintCountList(pages, paperSize, colorMode, false));
            return AddLog("Copy", workflowId, userName, pages, colorMode, entry);
        }

        static XElement PrintCountList(int pages, string paperSize, string colorMode, bool duplex)
        {
            return new XElement(Log + "PrintCountList", new XElement(Log + "PrintCount",
                new XElement(Log + "Pages", pages),
                new XElement(Log + "PrintInfo", new XElement(Log + "PaperSize", paperSize), new XElement(Log + "ColorMode", colorMode), new XElement(Log + "Duplex", duplex ? "Duplex" : "Simplex"))));
        }

        /// <summary>Records a finished scan job in the device's job log and returns the entry's Id.</summary>
        public int AddScanLog(string workflowId, string userName, int pages, string colorMode)
        {
            return AddLog("Scan", workflowId, userName, pages, colorMode, new XElement(Log + "ScanLogEntry"));
        }

        int AddLog(string kind, string workflowId, string userName, int pages, string colorMode, XElement entry)
        {
            lock (sync)
            {
                int id = logs.Count + 1;
                DateTime now = DateTime.UtcNow;
                // Elements in the order of the log entry types: workflow info, job info, then the kind's own.
                entry.AddFirst(new XElement(Log + "Id", id), new XElement(Log + "WorkflowId", workflowId),
                    new XElement(Log + "BasicInfo", new XElement(Log + "UserName", userName), new XElement(Log + "SubmissionTime", now), new XElement(Log + "FinishTime", now), new XElement(Log + "StatusCode", "0")),
                    new XElement(Log + "OriginalPages", pages),
                    new XElement(Log + "ColorMode", new XElement(XNamespace.Get("http://www.solvimextec.co.jp/e-STUDIO/Common") + "Item", colorMode)));
                logs.Add(new LogEntry { Kind = kind, Id = id, WorkflowId = workflowId, Registered = now, Entry = entry });
                return id;
            }
        }

        /// <summary>The addresses subscribed to "Device", "User" or "Workflow" events.</summary>
        public string[] Subscribers(string kind)
        {
            lock (sync) { return subscriptions.TryGetValue(kind, out List<string> a) ? a.ToArray() : new string[0]; }
        }

        /// <summary>
        /// Sends an event notification as the device does, to each address subscribed to the kind ("Device",
        /// "User", "Workflow"): a one-way SOAP message whose body is &lt;deviceEventNotification&gt; (and so on)
        /// in the EventService namespace, holding the given content. Returns how many addresses took it.
        /// </summary>
        public int Notify(string kind, params object[] content)
        {
            string operation = char.ToLowerInvariant(kind[0]) + kind.Substring(1) + "EventNotification";
            byte[] message = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XElement(Soap + "Body", new XElement(EventService + operation, content))).ToString(SaveOptions.DisableFormatting));
            int sent = 0;
            foreach (string address in Subscribers(kind))
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                    request.Method = "POST";
                    request.ContentType = "text/xml; charset=utf-8";
                    request.Headers["SOAPAction"] = "\"" + EventService.NamespaceName + "/" + operation + "\"";
                    request.Timeout = 10000;
                    using (Stream stream = request.GetRequestStream()) { stream.Write(message, 0, message.Length); }
                    using (request.GetResponse()) { }
                    sent++;
                }
                catch (WebException) { }
            }
            return sent;
        }

        /// <summary>The balance the device holds for a user, as the device was given it.</summary>
        public string UserBalance(string name)
        {
            lock (sync) { return users.Where(u => u.Name == name).Select(u => u.Balance).FirstOrDefault(); }
        }

        public string[] Roles
        {
            get { lock (sync) { return roles.ToArray(); } }
        }

        #endregion

        #region HTTP and SOAP

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception) { try { context.Response.Abort(); } catch (Exception) { } }
            }
        }

        void Handle(HttpListenerContext context)
        {
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string contentType = context.Request.ContentType ?? "";
            bool mtom = contentType.StartsWith("multipart/related", StringComparison.OrdinalIgnoreCase);
            XDocument request = mtom ? ReadMtom(body, contentType) : XDocument.Parse(Encoding.UTF8.GetString(body));

            XElement header = request.Root.Element(Soap + "Header");
            XElement operation = request.Root.Element(Soap + "Body").Elements().First();
            string name = operation.Name.LocalName;
            int status = 200;
            XElement answer;
            lock (sync)
            {
                Received.Add(name);
                try
                {
                    if (name != "login" && !sessions.Any(t => header != null && header.Value.Contains(t)))
                    {
                        throw new DeviceFault("Invalid session token");
                    }
                    answer = Answer(name, operation, header == null ? "" : header.Value);
                }
                catch (DeviceFault fault)
                {
                    status = 500;
                    answer = new XElement(Soap + "Fault", new XElement("faultcode", "SOAP-ENV:Client"), new XElement("faultstring", fault.Message));
                }
            }

            Answers.WriteLine(name + " -> " + answer.ToString(SaveOptions.DisableFormatting));
            XDocument envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", Soap.NamespaceName), new XElement(Soap + "Body", answer)));
            byte[] xml = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            if (mtom)
            {
                // The multipart headers stand both in the HTTP header and, as Mono's MTOM writer and
                // reader have them, at the top of the body (a preamble to other readers).
                string boundary = "uuid:" + Guid.NewGuid();
                string multipart = "multipart/related; type=\"application/xop+xml\"; start=\"<root.message@device>\"; start-info=\"text/xml\"; boundary=\"" + boundary + "\"";
                context.Response.ContentType = multipart;
                byte[] head = Encoding.ASCII.GetBytes("MIME-Version: 1.0\r\nContent-Type: " + multipart + "\r\n\r\n--" + boundary + "\r\nContent-ID: <root.message@device>\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml; charset=utf-8; type=\"text/xml\"\r\n\r\n");
                byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                xml = head.Concat(xml).Concat(tail).ToArray();
            }
            else
            {
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            context.Response.ContentLength64 = xml.Length;
            context.Response.OutputStream.Write(xml, 0, xml.Length);
            context.Response.Close();
        }

        /// <summary>Takes the root part of an MTOM message and puts the attachments it refers to back in as base64.</summary>
        static XDocument ReadMtom(byte[] body, string contentType)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            string text = latin1.GetString(body);
            // Mono's MTOM writer names the boundary at the top of the body, not in the HTTP header.
            string boundary = Regex.Match(contentType + ";" + text.Substring(0, text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 1), "boundary=\"?([^\";\r\n]+)\"?").Groups[1].Value;
            Dictionary<string, string> parts = new Dictionary<string, string>();
            string root = null;
            // What stands before the first boundary is a preamble.
            foreach (string part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) { continue; }
                string headers = part.Substring(0, split);
                string content = part.Substring(split + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal)) { content = content.Substring(0, content.Length - 2); }
                string id = Regex.Match(headers, "Content-ID:\\s*<?([^>\\r\\n]+)>?", RegexOptions.IgnoreCase).Groups[1].Value;
                if (root == null) { root = content; }
                else { parts[id] = content; }
            }
            XDocument doc = XDocument.Parse(Encoding.UTF8.GetString(latin1.GetBytes(root)));
            foreach (XElement include in doc.Descendants(Xop + "Include").ToList())
            {
                string id = Uri.UnescapeDataString(((string)include.Attribute("href")).Substring("cid:".Length));
                include.Parent.Value = Convert.ToBase64String(latin1.GetBytes(parts[id]));
            }
            return doc;
        }

        #endregion

        #region the operations

        XElement Answer(string name, XElement request, string sessionHeader)
        {
            switch (name)
            {
                case "login":
                    XElement authentication = Child(request, "Authentication");
                    if (Text(authentication, "LoginName") != AdminName || Text(authentication, "Password") != AdminPassword)
                    {
                        throw new DeviceFault("Authentication failed");
                    }
                    string token = Guid.NewGuid().ToString("N");
                    sessions.Add(token);
                    return Response(name, new XElement(Dc + "Token", token));
                case "logout":
                    sessions.RemoveWhere(t => sessionHeader.Contains(t));
                    return Response(name);
                case "keepSessionAlive":
                    return Response(name);
                case "getBasicDeviceInfo":
                    return Response(name, new XElement(Dc + "BasicInfo", new XElement(Dc + "CopierModel", CopierModel), new XElement(Dc + "MFPSerialNumber", SerialNumber)));
                case "getDeviceStatus":
                    return Response(name, new XElement(Dc + "Status", StatusDetails.Select(d =>
                        new XElement(Dc + "Detail", new XElement(Dc + "CodeName", d.Item1), new XElement(Dc + "StatusCode", d.Item2), new XElement(Dc + "StatusMessage", d.Item3)))));
                case "createUser":
                    XElement info = Child(request, "UserInfo");
                    if (users.Any(u => u.Name == Text(info, "Name") && u.Domain == Text(info, "Domain")))
                    {
                        return Result(name, false);
                    }
                    users.Add(new User { Id = (users.Count + 1).ToString(), Name = Text(info, "Name"), Domain = Text(info, "Domain") });
                    return Result(name, true);
                case "getUserList":
                    return Response(name, new XElement(Dc + "UserList", users.Select(u =>
                        new XElement(Dc + "User", new XElement(Dc + "UserID", u.Id), new XElement(Dc + "Name", u.Name), new XElement(Dc + "Domain", u.Domain)))));
                case "getAllQuota":
                    User owner = FindUser(request);
                    return Response(name, new XElement(Dc + "Quota", new XElement(Dc + "Total",
                        new XElement(Dc + "Enable", owner.Enable ? "true" : "false"), new XElement(Dc + "Quota", owner.Quota), new XElement(Dc + "Balance", owner.Balance))));
                case "setAllQuota":
                    User user = FindUser(request);
                    XElement total = Child(Child(request, "Quota"), "Total");
                    user.Enable = Text(total, "Enable") == "true";
                    user.Quota = Text(total, "Quota");
                    user.Balance = Text(total, "Balance");
                    return Result(name, true);
                case "getRoleNames":
                    return Response(name, new XElement(Dc + "NameList", roles.Select(r => new XElement(Dc + "Name", r))));
                case "createRole":
                    string role = Text(Child(request, "RoleSetting"), "Name");
                    if (roles.Contains(role)) { return Result(name, false); }
                    roles.Add(role);
                    return Result(name, true);
                case "deleteRole":
                    if (!roles.Remove(Text(request, "RoleName"))) { throw new DeviceFault("Role does not exist"); }
                    return Response(name);
                case "getNetworkSetting":
                    return Response(name, networkSettings.Select(s => new XElement(s)));
                case "setNetworkSetting":
                    networkSettings.Clear();
                    networkSettings.AddRange(request.Elements().Select(e => Typed(e, Dc + "NetworkSetting")));
                    return Result(name, true);
                case "getApplicationEnvironmentSetting":
                    Settings.TryGetValue("setApplicationEnvironmentSetting", out XElement ewb);
                    return Response(name, ewb == null ? null : Renamed(Child(ewb, "ApplicationEnvironmentSetting")));
                case "getEnergySaveSetting":
                    Settings.TryGetValue("setEnergySaveSetting", out XElement energy);
                    return Response(name, new XElement(Dc + "EnergySaveSetting", new XElement(Dc + "AutoClear", energy == null ? "45" : Text(Child(energy, "EnergySaveSetting"), "AutoClear"))));
                case "setApplicationEnvironmentSetting":
                case "setEnergySaveSetting":
                case "setSecuritySetting":
                case "setMDSSetting":
                case "setPanelManagementSetting":
                case "setQuotaManagementSetting":
                case "importRoleInfoFile":
                    Settings[name] = new XElement(request);
                    return Result(name, true);
                case "getHomeScreenFileList":
                    return Response(name, new XElement(Dc + "FileList", imageFiles.Where(f => f.Type == Text(request, "ImageType")).Select(f =>
                        new XElement(Dc + "ImageFile", new XElement(Dc + "FileName", f.Name), new XElement(Dc + "ImageID", f.Id), new XElement(Dc + "Imported", "true")))));
                case "importHomeScreenFile":
                    imageFiles.Add(new ImageFile { Id = imageFiles.Count + 1, Type = Text(request, "ImageType"), Name = Path.GetFileNameWithoutExtension(Text(request, "FileName")), Data = Convert.FromBase64String(Text(request, "Data")) });
                    return Result(name, true);
                case "getHomeButton":
                    return Response(name, new XElement(Dc + "HomeButtonList", homeButtons.Select(b => new XElement(b))));
                case "setHomeButton":
                    foreach (XElement button in Child(request, "HomeButtonList").Elements())
                    {
                        homeButtons.RemoveAll(b => Text(b, "ButtonID") == Text(button, "ButtonID"));
                        homeButtons.Add(Typed(button, Dc + "HomeButton"));
                    }
                    return Result(name, true);
                case "getAllWorkflow":
                case "getWorkflow":
                    string wanted = Text(request, "WorkflowId");
                    return Response(name, new XElement(Dc + "WorkflowList", workflows.Where(w => wanted == null || w.Key == wanted).Select(w =>
                        new XElement(Dc + "Workflow", new XElement(Dc + "WorkflowId", w.Key), new XElement(Dc + "Status", w.Value)))));
                case "endWorkflow":
                case "suspendWorkflow":
                    string workflowId = Text(request, "WorkflowId");
                    if (!workflows.ContainsKey(workflowId)) { throw new DeviceFault("Workflow does not exist"); }
                    if (name == "endWorkflow") { workflows.Remove(workflowId); }
                    else { workflows[workflowId] = "Suspend"; }
                    return Result(name, true);
                case "getLog":
                    return Response(name, new XElement(Dc + "Log", new XElement(Dc + "OperationLog", JobLog(request))));
                case "subscribeDeviceEvent":
                case "subscribeUserEvent":
                case "subscribeWorkflowEvent":
                case "renewDeviceEventSubscription":
                case "renewUserEventSubscription":
                case "renewWorkflowEventSubscription":
                    List<string> addresses = Subscriptions(name);
                    foreach (string address in Child(Child(request, "SubscriptionInfo"), "AddressList").Elements().Select(a => a.Value))
                    {
                        if (!addresses.Contains(address)) { addresses.Add(address); }
                    }
                    return Result(name, true);
                case "unsubscribeDeviceEvent":
                case "unsubscribeUserEvent":
                case "unsubscribeWorkflowEvent":
                    List<string> subscribed = Subscriptions(name);
                    foreach (XElement address in Child(request, "AddressList").Elements())
                    {
                        subscribed.Remove(address.Value);
                    }
                    return Result(name, true);
                case "getAllDeviceEventSubscriptionInfo":
                case "getAllUserEventSubscriptionInfo":
                case "getAllWorkflowEventSubscriptionInfo":
                    List<string> list = Subscriptions(name);
                    return Response(name, list.Count == 0 ? null : new XElement(Dc + "SubscriptionInfo", new XElement(Dc + "SubscriptionInfo",
                        new XElement(Dc + "AddressList", list.Select(a => new XElement(Dc + "Address", a))))));
                default:
                    throw new DeviceFault("Method '" + name + "' not implemented: method name or namespace not recognized");
            }
        }

        /// <summary>The job log entries the request's LogType and RetrievalFilter select.</summary>
        XElement JobLog(XElement request)
        {
            IEnumerable<LogEntry> selected = logs;
            XElement logTypes = Child(request, "LogType");
            if (logTypes != null && logTypes.HasElements)
            {
                List<string> kinds = logTypes.Elements().Select(e => e.Value).ToList();
                selected = selected.Where(l => kinds.Contains(l.Kind));
            }
            foreach (XElement filter in request.Elements().Where(e => e.Name.LocalName == "RetrievalFilter"))
            {
                List<string> values = filter.Elements().Where(e => e.Name.LocalName == "Value").Select(e => e.Value).ToList();
                switch (Text(filter, "Key"))
                {
                    case "WorkflowId":
                        selected = selected.Where(l => values.Contains(l.WorkflowId));
                        break;
                    case "Id":
                        string[] range = values[0].Split('-');
                        int first = int.Parse(range[0]);
                        int last = range.Length > 1 ? int.Parse(range[1]) : first;
                        selected = selected.Where(l => l.Id >= first && l.Id <= last);
                        break;
                    case "RegisteredTime":
                        DateTime after = DateTime.Parse(values[0], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                        selected = selected.Where(l => l.Registered > after);
                        break;
                }
            }
            List<LogEntry> entries = selected.ToList();
            // A kind's element only when it has entries, in the order of the job log's type.
            return new XElement(Log + "JobLog", new[] { "Print", "Scan", "Copy" }.Where(kind => entries.Any(l => l.Kind == kind))
                .Select(kind => new XElement(Log + (kind + "Log"), entries.Where(l => l.Kind == kind).Select(l => new XElement(l.Entry)))));
        }

        List<string> Subscriptions(string operation)
        {
            string kind = new[] { "Device", "User", "Workflow" }.First(k => operation.Contains(k + "Event"));
            if (!subscriptions.TryGetValue(kind, out List<string> list)) { subscriptions[kind] = list = new List<string>(); }
            return list;
        }

        User FindUser(XElement request)
        {
            string id = Text(Child(request, "Owner"), "ID");
            User user = users.FirstOrDefault(u => u.Id == id);
            if (user == null) { throw new DeviceFault("User does not exist"); }
            return user;
        }

        XElement Result(string name, bool success)
        {
            return Response(name, new XElement(Dc + "Result", success && !FailingOperations.Contains(name) ? "success" : "OperationFailed"));
        }

        static XElement Response(string name, params object[] content)
        {
            return new XElement(Dc + (name + "Response"), content);
        }

        /// <summary>A copy of an element received with xsi:type, under the given name and with its type's prefix declared on it.</summary>
        static XElement Typed(XElement received, XName name)
        {
            XAttribute type = received.Attribute(Xsi + "type");
            string localType = type == null ? null : type.Value.Substring(type.Value.IndexOf(':') + 1);
            return new XElement(name, new XAttribute(XNamespace.Xmlns + "dc", Dc.NamespaceName), localType == null ? null : new XAttribute(Xsi + "type", "dc:" + localType), Renamed(received).Elements());
        }

        /// <summary>A copy of an element received from the client, with its elements in the device's namespace.</summary>
        static XElement Renamed(XElement received)
        {
            return new XElement(Dc + received.Name.LocalName, received.Elements().Select(e => e.HasElements ? Renamed(e) : new XElement(Dc + e.Name.LocalName, e.Value)));
        }

        static XElement Child(XElement parent, string localName)
        {
            return parent == null ? null : parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        static string Text(XElement parent, string localName)
        {
            XElement child = Child(parent, localName);
            return child == null ? null : child.Value;
        }

        #endregion

        class User
        {
            public string Id, Name, Domain, Quota = "0", Balance = "0";
            public bool Enable;
        }

        class ImageFile
        {
            public int Id;
            public string Type, Name;
            public byte[] Data;
        }

        class LogEntry
        {
            public string Kind, WorkflowId;
            public int Id;
            public DateTime Registered;
            public XElement Entry;
        }

        class DeviceFault : Exception
        {
            public DeviceFault(string message) : base(message) { }
        }
    }
}
