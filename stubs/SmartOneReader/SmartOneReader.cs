// Stand-in for a SmartOne card reader beside an HP device: its REST API (JSON over HTTP POST,
// /IC/v1/loginTerminal, checkCard, keepAlive, endSession, logoutTerminal) on a loopback port. The
// reader knows its scanner id and password, hands out an access token at login, reports the
// inserted card with a fresh session token, shows the balance it is sent, and records the
// sessions the server ends. A card is inserted, and the end button pressed, by the caller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SmartOneReader
{
    public sealed class SmartOneReader : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly string scannerId;
        private readonly string password;
        private string accessToken;
        private string sessionToken;
        private string card;
        private int cardBalance;
        private bool endPressed;

        public int Port { get; private set; }
        /// <summary>The balance the server last asked the reader to show.</summary>
        public int ShownBalance { get; private set; }
        /// <summary>The endSession requests received, as sent.</summary>
        public List<JObject> EndedSessions { get; } = new List<JObject>();
        public bool LoggedIn { get { lock (sync) return accessToken != null; } }

        /// <summary>What the reader answers, one line per request (the program sets its console).</summary>
        public TextWriter Answers = TextWriter.Null;

        /// <summary>The reader on a loopback address (the server tells readers apart by address), on the given port or a free one.</summary>
        public SmartOneReader(string scannerId, string password, string ip = "127.0.0.1", int port = 0)
        {
            this.scannerId = scannerId;
            this.password = password;
            for (int attempt = 0; ; attempt++)
            {
                Port = port;
                if (port == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Parse(ip), 0);
                    probe.Start();
                    Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                try
                {
                    listener.Prefixes.Add("http://" + ip + ":" + Port + "/");
                    listener.Start();
                    break;
                }
                catch (HttpListenerException) when (attempt < 5 && port == 0)
                {
                    listener.Prefixes.Clear();
                }
            }
            new Thread(Serve) { IsBackground = true, Name = "SmartOneReader" }.Start();
        }

        public void InsertCard(string cardId, int balance)
        {
            lock (sync)
            {
                card = cardId;
                cardBalance = balance;
                sessionToken = Guid.NewGuid().ToString("N");
                endPressed = false;
            }
        }

        /// <summary>The card is taken out: the reader ends its session at the next keep-alive.</summary>
        public void RemoveCard()
        {
            lock (sync) card = null;
        }

        public void PressEnd()
        {
            lock (sync) endPressed = true;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                JObject answer;
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JObject request = body.Length == 0 ? new JObject() : JObject.Parse(body);
                    answer = Handle(context.Request.Url.AbsolutePath, request, ref status);
                }
                catch (Exception e)
                {
                    status = 400;
                    answer = new JObject { { "error", e.Message } };
                }
                Answers.WriteLine(context.Request.Url.AbsolutePath + " -> " + status + " " + answer.ToString(Newtonsoft.Json.Formatting.None));
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private JObject Handle(string path, JObject request, ref int status)
        {
            lock (sync)
            {
                if (path == "/IC/v1/loginTerminal")
                {
                    if ((string)request["scanner_id"] != scannerId || (string)request["password"] != password)
                    {
                        status = 401;
                        return new JObject { { "error", "wrong credentials" } };
                    }
                    accessToken = Guid.NewGuid().ToString("N");
                    return new JObject { { "access_token", accessToken }, { "expires_in", 3600 }, { "num_digits", 10 } };
                }
                if (accessToken == null || (string)request["access_token"] != accessToken)
                {
                    status = 401;
                    return new JObject { { "error", "invalid access token" } };
                }
                switch (path)
                {
                    case "/IC/v1/checkCard":
                        if (card == null)
                        {
                            return new JObject { { "card_available", false } };
                        }
                        return new JObject { { "card_available", true }, { "session_token", sessionToken }, { "card_id", card }, { "balance", cardBalance } };
                    case "/IC/v1/keepAlive":
                        ShownBalance = (int)request["balance"];
                        return new JObject { { "terminal_end_session", card == null || endPressed || (string)request["session_token"] != sessionToken } };
                    case "/IC/v1/endSession":
                        if ((string)request["session_token"] != sessionToken)
                        {
                            status = 404;
                            return new JObject { { "error", "unknown session" } };
                        }
                        EndedSessions.Add(request);
                        card = null;
                        sessionToken = null;
                        return new JObject { { "result", "ok" } };
                    case "/IC/v1/logoutTerminal":
                        accessToken = null;
                        return new JObject { { "result", "ok" } };
                    default:
                        status = 404;
                        return new JObject { { "error", "unknown call " + path } };
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
