/*
 * Checks a user name and password against one or two RADIUS servers and maps an accepted request
 * to a local IUser. Server names, port and edition flag are read in the constructor. The shared
 * secret and NAS identifier are read on every request. SendAuthRequest validates input and picks
 * the primary server alone or the primary then the secondary, while SendAndReceiveAuthPacket
 * builds and sends one packet. Authenticate turns any non-accept reply into CredentialsWrong and
 * creates an internal user for unknown names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using FP.Radius;

namespace quaravan.Core.Auth
{
    internal sealed class RadiusAuthentication
    {
        #region Private Fields

        private string primaryServer;
        private string secondaryServer;
        /// <summary>
        /// A single port is used for both servers.
        /// </summary>
        private uint port;
        /// <summary>
        /// When false, both entry points refuse to contact a server.
        /// </summary>
        private bool isPro;

        #endregion

        #region Public Methods

        internal RadiusAuthentication()
        {
            primaryServer = Config.RadiusHostname;
            secondaryServer = Config.RadiusHostname2;
            port = Config.RadiusAuthPort;
            isPro = Installation.ProVersion;
        }

        /// <summary>
        /// Returns whether the server accepted the credentials, without touching the user database.
        /// Exceptions from the input checks or from unreachable servers reach the caller.
        /// </summary>
        internal bool TestAuthenticate(string username, string password)
        {
            if (!isPro)
            {
                return false;
            }

            RadiusPacket authRequestPacket = SendAuthRequest(username, password);
            return authRequestPacket.PacketType == RadiusCode.ACCESS_ACCEPT;
        }

        /// <summary>
        /// Errors leave as AuthException. Existing AuthExceptions are logged and rethrown
        /// unchanged, and anything else is logged and replaced by InternalError. That includes the
        /// edition check below, which throws a plain Exception and so surfaces as InternalError.
        /// </summary>
        internal IUser Authenticate(string username, string password)
        {
            try
            {
                if (!isPro)
                {
                    string message = "Radius authentication only available for Professional Version";
                    Logger.System().Error(message);
                    throw new Exception(message);
                }

                RadiusPacket authRequestPacket = SendAuthRequest(username, password);

                if (authRequestPacket.PacketType != RadiusCode.ACCESS_ACCEPT)
                {
                    Logger.System().Error($"Radius server denied access for user '{username}' [{authRequestPacket.PacketType.ToString()}]");
                    throw AuthException.CredentialsWrong;
                }


                // Every reply attribute is logged as "Type = Value" in one batch.
                List<string> attributes = new List<string>();

                attributes.Add($"Authentication for internal user '{username}' succeed");

                foreach (RadiusAttribute attribute in authRequestPacket.Attributes)
                {
                    attributes.Add($"{attribute.Type.ToString()} = {attribute.Value}");
                }

                Logger
                    .System()
                    .Info(attributes);

                IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);

                // A name accepted by RADIUS but absent from the database becomes a new internal
                // user, so RADIUS acceptance alone creates an account.
                if (user == null)
                {
                    user = DataBase.UserFactory.Create(username, UserCreatorType.INTERNAL);
                    user.Login.Type = LoginType.Internal;
                    Logger
                        .System()
                        .Info($"New internal user '{user.Name}' created");
                }

                // Deactivation is checked after acceptance, so a deactivated user is refused even
                // with valid RADIUS credentials.
                if (!user.IsActivated)
                {
                    throw AuthException.UserNotAllowed;
                }

                return user;
            }
            catch (AuthException ex)
            {
                Logger
                    .System()
                    .Error(ex);
                throw;
            }
            catch (Exception ex)
            {
                Logger
                    .System()
                    .Error(ex);
                throw AuthException.InternalError;
            }
        }

        #endregion

        #region Private Methods

        private RadiusPacket SendAuthRequest(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
            {
                throw AuthException.UserNotFound;
            }

            if (string.IsNullOrEmpty(password))
            {
                throw AuthException.CredentialsWrong;
            }

            // An empty secondary server name means single-server mode.
            return string.IsNullOrEmpty(secondaryServer) ?
                SendAuthToPrimaryServer(username, password) :
                SendAuthToBothServers(username, password);
        }

        private RadiusPacket SendAuthToPrimaryServer(string username, string password)
        {
            RadiusPacket authPacket = SendAndReceiveAuthPacket(username, password, primaryServer);
            if (authPacket == null)
            {
                Logger
                    .System()
                    .Error($"Can't contact radius server '{primaryServer}:{port}'");
                throw AuthException.AuthServerUnreachable;
            }

            return authPacket;
        }

        /// <summary>
        /// The secondary server is tried only when the primary returns no packet. A reject from the
        /// primary is returned as is and not retried.
        /// </summary>
        private RadiusPacket SendAuthToBothServers(string username, string password)
        {
            RadiusPacket authPacket = SendAndReceiveAuthPacket(username, password, primaryServer);
            if (authPacket == null)
            {
                authPacket = SendAndReceiveAuthPacket(username, password, secondaryServer);
            }

            if (authPacket == null)
            {
                Logger
                    .System()
                    .Error($"Can't contact one of the radius servers '{primaryServer}:{port}', '{secondaryServer}:{port}'");
                throw AuthException.AuthServerUnreachable;
            }

            return authPacket;
        }

        private RadiusPacket SendAndReceiveAuthPacket(string username, string password, string serverAddress)
        {
            string sharedSecret = Config.RadiusSharedSecret;
            const uint sourcePort = 1813;
            RadiusClient client = new RadiusClient(serverAddress, sharedSecret, 3000, port, sourcePort);

            RadiusPacket authPacket = client.Authenticate(username, password);
            // The NAS identifier attribute is added only when one is configured.
            if (!string.IsNullOrEmpty(Config.RadiusNasIdentifier))
            {
                authPacket.SetAttribute(new RadiusAttribute(RadiusAttributeType.NAS_IDENTIFIER, Encoding.UTF8.GetBytes(Config.RadiusNasIdentifier)));
            }
            // Blocks on the asynchronous send until it completes.
            return client.SendAndReceivePacket(authPacket, 3).Result;
        }

        #endregion
    }
}
