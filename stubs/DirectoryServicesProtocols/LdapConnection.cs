// Stand-in for System.DirectoryServices.Protocols (the framework's LDAP client), whose Mono 6.8 build throws
// NotImplementedException: the connection, its identifier, credential, bind and errors, as 001 calls them. The work
// is handed to Mono's own LDAP client Novell.Directory.Ldap.
using System.Net;
using System.Threading;
using N = Novell.Directory.Ldap;

namespace System.DirectoryServices.Protocols
{
    public enum AuthType
    {
        Anonymous = 0,
        Basic = 1,
    }

    public class LdapDirectoryIdentifier
    {
        /// <summary>A server as "host" or "host:port"; without a port the LDAP (389) or LDAPS (636) port.</summary>
        public LdapDirectoryIdentifier(string server)
        {
            Servers = new[] { server };
            int colon = server.LastIndexOf(':');
            int port;
            if (colon > 0 && int.TryParse(server.Substring(colon + 1), out port))
            {
                Host = server.Substring(0, colon);
                Port = port;
            }
            else
            {
                Host = server;
            }
        }

        public string[] Servers { get; }

        internal string Host { get; }

        internal int Port { get; }
    }

    public sealed class LdapSessionOptions
    {
        public bool SecureSocketLayer { get; set; }

        public int ProtocolVersion { get; set; } = 3;
    }

    public class LdapConnection : IDisposable
    {
        private readonly LdapDirectoryIdentifier identifier;
        private NetworkCredential credential;
        private N.LdapConnection connection;
        private bool bound;

        public LdapConnection(LdapDirectoryIdentifier identifier)
        {
            this.identifier = identifier;
        }

        public NetworkCredential Credential
        {
            set { credential = value; }
        }

        public AuthType AuthType { get; set; }

        public LdapSessionOptions SessionOptions { get; } = new LdapSessionOptions();

        /// <summary>Kept, not applied: Novell's per-request time limit runs a timer thread that Mono 6.8 aborts with a
        /// runtime crash now and then; requests wait for the server's answer.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        public void Bind()
        {
            Bind(credential);
        }

        /// <summary>Connects when not yet connected, then a simple bind with the name and password (Basic), else anonymous.</summary>
        public void Bind(NetworkCredential newCredential)
        {
            try
            {
                if (connection == null)
                {
                    N.LdapConnection opened = new N.LdapConnection { SecureSocketLayer = SessionOptions.SecureSocketLayer };
                    opened.Connect(identifier.Host, identifier.Port != 0 ? identifier.Port : SessionOptions.SecureSocketLayer ? 636 : 389);
                    connection = opened;
                }
                bool basic = AuthType == AuthType.Basic && newCredential != null;
                connection.Bind(SessionOptions.ProtocolVersion, basic ? newCredential.UserName : null, basic ? newCredential.Password : null);
                bound = true;
            }
            catch (N.LdapException e)
            {
                throw Translate(e, true);
            }
        }

        /// <summary>Binds first if no bind was made (as the framework's AutoBind); a failed operation throws.</summary>
        public DirectoryResponse SendRequest(DirectoryRequest request)
        {
            if (!bound)
            {
                Bind();
            }
            try
            {
                return request.Send(connection);
            }
            catch (N.LdapException e)
            {
                throw Translate(e, false);
            }
        }

        /// <summary>
        /// Unbinds and waits for the server to close the connection, so that Novell's reader thread ends by itself:
        /// Novell's Disconnect aborts a running reader thread, which now and then crashes Mono 6.8's runtime.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (connection != null && connection.Connected)
                {
                    connection.SendRequest(new N.LdapUnbindRequest(null), null);
                    for (int i = 0; i < 200 && connection.Connected; i++)
                    {
                        Thread.Sleep(5);
                    }
                }
                connection?.Disconnect();
            }
            catch (Exception)
            {
                // Novell's shutdown now and then trips over its own reader thread (NullReferenceException); the socket is closed.
            }
            connection = null;
        }

        /// <summary>
        /// The framework's exceptions: bind errors and those of the connection itself (codes from 80 on) are
        /// LdapException, with the framework's texts for the codes its callers compare; a request the server refused
        /// is a DirectoryOperationException.
        /// </summary>
        private static Exception Translate(N.LdapException e, bool bind)
        {
            switch (e.ResultCode)
            {
                case N.LdapException.INVALID_CREDENTIALS:
                    return new LdapException(49, "The supplied credential is invalid.", e.LdapErrorMessage);
                case N.LdapException.SERVER_DOWN:
                case N.LdapException.CONNECT_ERROR:
                    return new LdapException(81, "The LDAP server is unavailable.", e.LdapErrorMessage);
                case N.LdapException.FILTER_ERROR:
                    return new LdapException(87, "The search filter is invalid.", e.LdapErrorMessage);
                case N.LdapException.Ldap_TIMEOUT:
                    return new LdapException(85, "The operation was aborted because the client side timeout limit was exceeded.", e.LdapErrorMessage);
            }
            return bind || e.ResultCode >= 80
                ? new LdapException(e.ResultCode, e.Message, e.LdapErrorMessage)
                : (Exception)new DirectoryOperationException(e.Message);
        }
    }

    public class DirectoryException : Exception
    {
        public DirectoryException(string message) : base(message)
        {
        }
    }

    public class LdapException : DirectoryException
    {
        public LdapException(int errorCode, string message, string serverErrorMessage) : base(message)
        {
            ErrorCode = errorCode;
            ServerErrorMessage = serverErrorMessage;
        }

        public int ErrorCode { get; }

        public string ServerErrorMessage { get; }
    }

    public class DirectoryOperationException : DirectoryException
    {
        public DirectoryOperationException(string message) : base(message)
        {
        }
    }
}
