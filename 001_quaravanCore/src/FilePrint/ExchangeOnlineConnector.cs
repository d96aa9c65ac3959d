/*
 * Connects to an Exchange Online mailbox over Exchange Web Services using an OAuth access token
 * instead of a password. Tokens come from the identity library's username/password flow. They are
 * cached in a static dictionary keyed by tenant, client and user, so all instances with the same
 * settings share them. GetToken reuses a cached token until it expires. RemoveToken drops the
 * entry so that the next call acquires a fresh token. GetNewResult unwraps acquisition failures,
 * logs them, and maps known sign-in errors to AuthException values.
 */
using quaravan.Core.Auth;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Clients;

namespace quaravan.Core.FilePrint {
  internal class ExchangeOnlineConnector : BaseExchangeConnector {
    /// <summary>
    /// Holds the whole AuthenticationResult rather than just the token string, so that ExpiresOn
    /// can be checked on reuse.
    /// </summary>
    private static readonly Dictionary<string, AuthenticationResult> _tokenDict = new Dictionary<string, AuthenticationResult>();
    /// <summary>
    /// Guards every read and write of _tokenDict.
    /// </summary>
    private static readonly object _lockObject = new object();


    /// <summary>
    /// The token is fetched, from the cache or newly, before the client is built, so authentication
    /// failures surface from this constructor.
    /// </summary>
    public ExchangeOnlineConnector(IMailPrint mailPrint) : this(GetToken(mailPrint), mailPrint) { }


    public ExchangeOnlineConnector(string token, IMailPrint mailPrint) {
      OAuthNetworkCredential credentials = new OAuthNetworkCredential(token);
      client = EWSClient.GetEWSClient(mailPrint.ExchangeOnline.MailboxUri, credentials);
      ((Aspose.Email.Clients.Exchange.IExchangeClientBase)client).Timeout = App.Config.MailPrintExchangeTimeout;
    }


    /// <summary>
    /// The lock is held even while a new token is being acquired over the network. Concurrent
    /// callers, for any key, therefore wait instead of requesting duplicate tokens.
    /// </summary>
    public static string GetToken(IMailPrint mailPrint) {
      string key = GetKey(mailPrint);
      string result;
      lock(_lockObject) {
        // A cached token counts as valid up to and including its ExpiresOn instant.
        if(_tokenDict.ContainsKey(key) && _tokenDict[key].ExpiresOn >= DateTimeOffset.Now) {
          result = _tokenDict[key].AccessToken;
        } else {
          AuthenticationResult tmpToken = GetNewResult(mailPrint);
          _tokenDict[key] = tmpToken;
          result = tmpToken.AccessToken;
        }
      }
      return result;
    }


    /// <summary>
    /// After this, the next GetToken for the same tenant, client and user acquires a new token; an
    /// absent key is a no-op.
    /// </summary>
    public static void RemoveToken(IMailPrint mailPrint) {
      string key = GetKey(mailPrint);
      lock(_lockObject) {
        if(_tokenDict.ContainsKey(key)) {
          _tokenDict.Remove(key);
        }
      }
    }


    /// <summary>
    /// Example: tenant "t1", client "c1" and user "user1" give the key "t1,c1,user1".
    /// </summary>
    static string GetKey(IMailPrint mailPrint) {
      return $"{mailPrint.ExchangeOnline.TenantId},{mailPrint.ExchangeOnline.ClientId},{mailPrint.ExchangeOnline.Username}";
    }


    static AuthenticationResult GetNewResult(IMailPrint mailPrint) {
      AuthenticationResult result = null;


#pragma warning disable CS0618
      PublicClientApplicationOptions publicClientApplicationOptions = new PublicClientApplicationOptions() {
        ClientCapabilities = null,
        ClientId = mailPrint.ExchangeOnline.ClientId,
        ClientName = null,
        ClientVersion = null,
        EnablePiiLogging = false,
        Instance = null,
        IsDefaultPlatformLoggingEnabled = false,
        KerberosServicePrincipalName = string.Empty,
        LegacyCacheCompatibilityEnabled = true,
        LogLevel = LogLevel.Error,
        RedirectUri = null,
        TenantId = mailPrint.ExchangeOnline.TenantId,
        TicketContainer = Microsoft.Identity.Client.Kerberos.KerberosTicketContainer.IdToken
      };
      IPublicClientApplication publicClientApplication = PublicClientApplicationBuilder.CreateWithApplicationOptions(publicClientApplicationOptions).Build();


      // The password is copied character by character into a read-only SecureString, the form the
      // username/password token call accepts.
      SecureString securePassword = new SecureString();
      Array.ForEach(mailPrint.ExchangeOnline.Password.ToArray(), securePassword.AppendChar);
      securePassword.MakeReadOnly();


      try {
        try {
          // Blocking on Result wraps any failure in an AggregateException, which the inner catch
          // unwraps.
          result = publicClientApplication
            .AcquireTokenByUsernamePassword(new[] { "https://outlook.office365.com/EWS.AccessAsUser.All" }, mailPrint.ExchangeOnline.Username, securePassword)
            .ExecuteAsync().Result;

        } catch(AggregateException e) {
          Exception exc = null;


          // Only the first inner exception of the three MSAL types is kept for rethrowing; any
          // other inner exception is only logged.
          foreach(Exception innerException in e.InnerExceptions) {
            if(innerException is MsalUiRequiredException ||
               innerException is MsalServiceException ||
               innerException is MsalClientException) {
              exc = exc ?? innerException;
            } else {
              Logger.System("GetNewResult").Error("Unknown exception in AggregateException: {0}", innerException);
            }
          }


          // Rethrowing the MSAL exception lets the typed catches below handle it. With none
          // present, the AggregateException itself propagates, because no outer catch matches it.
          if(exc != null) {
            throw exc;
          }
          throw;
        }
      } catch(MsalUiRequiredException ex) {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException= " + ex?.ToString());
        if(ex.Message.StartsWith("AADSTS50126")) { // Invalid username or password
          throw AuthException.WrongPassword;
        }
        if(ex.Message.StartsWith("AADSTS70002")) { // CredentialsWrong
          throw AuthException.CredentialsWrong;
        }
        if(ex.Message.StartsWith("AADSTS50055")) { // Password expired or does not satisify policy
          throw AuthException.PasswordExpired;
        }
        if(ex.Message.StartsWith("AADSTS50034")) { // UserNotFound
          throw AuthException.UserNotFound;
        }
        if(ex.Message.StartsWith("AADSTS65001")) {
          throw new Exception("Client (app) has not enough permissions. The administrator has not granted the consent. (Permission name: 'Microsoft Graph.EWS.AccessAsUser.All')");
        }
        throw ex;
      } catch(MsalServiceException ex) when(ex.ErrorCode == "invalid_request") {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (invalid_request)= " + ex?.ToString());
        throw ex;
      } catch(MsalServiceException ex) when(ex.ErrorCode == "unauthorized_client") {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (unauthorized_client)= " + ex?.ToString());
        throw ex;
      } catch(MsalServiceException ex) when(ex.ErrorCode == "invalid_client") {
        Logger.General("GetNewResult").Info(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (invalid_client)= " + ex?.ToString());
        throw ex;
      } catch(MsalClientException ex) when(ex.ErrorCode == "unknown_user_type") {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (unknown_user_type)= " + ex?.ToString());
        throw ex;
      } catch(MsalClientException ex) when(ex.ErrorCode == "user_realm_discovery_failed") {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (user_realm_discovery_failed)= " + ex?.ToString());
        throw ex;
      } catch(MsalClientException ex) when(ex.ErrorCode == "unknown_user") {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (unknown_user)= " + ex?.ToString());
        throw ex;
      } catch(MsalClientException ex) when(ex.ErrorCode == "parsing_wstrust_response_failed") {
        Logger.General("GetNewResult").Error(mailPrint.Name, "Login for user " + mailPrint.ExchangeOnline.Username + " MsalUiRequiredException (parsing_wstrust_response_failed)= " + ex?.ToString());
        throw ex;
      }


      // Reached only when acquisition succeeded, because every failure path above throws.
      return result;
    }
  }
}
