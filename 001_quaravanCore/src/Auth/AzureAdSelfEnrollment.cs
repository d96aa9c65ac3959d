/*
 * Enrolls and syncs users from Azure AD through the Microsoft identity platform OAuth2 token
 * endpoint and Microsoft Graph. At first sign-in, `RedeemCodeForToken` exchanges an authorization
 * code for tokens, the profile or Graph lookup reads the user's identity, and `CreateUser` builds
 * a domain user that inherits the domain's default settings. On later syncs, `SyncUser` uses the
 * user's stored refresh token to get fresh tokens, refreshes the user's data through
 * `UpdateUserInfo` and saves the new refresh token. When Azure reports certain errors, it instead
 * flags the user for deletion or throws a configuration error. Every HTTP call goes through one
 * shared static client and blocks on `.Result`.
 */
using Newtonsoft.Json;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace quaravan.Core.Auth
{
    class AzureAdSelfEnrollment
    {
        /// <summary>
        /// Maps the token endpoint's JSON reply. On success the token fields are filled; on failure
        /// only `Error` and `ErrorDescription` are, and callers tell the two apart by checking
        /// which fields are present.
        /// </summary>
        public class TokenData
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }

            [JsonProperty("error")]
            public string Error { get; set; }

            [JsonProperty("error_description")]
            public string ErrorDescription { get; set; }
        }

        /// <summary>
        /// Maps the "name" and "email" claims of the OpenID Connect userinfo endpoint.
        /// </summary>
        public class UserProfile
        {
            [JsonProperty("name")]
            public string DisplayName { get; set; }

            [JsonProperty("email")]
            public string Email { get; set; }
        }

        /// <summary>
        /// Maps the display name, mail and UPN fields returned by the Graph `/v1.0/me` endpoint.
        /// `UpdateUserInfo` copies these onto the local user.
        /// </summary>
        public class GraphUser
        {
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }

            [JsonProperty("mail")]
            public string Email { get; set; }

            [JsonProperty("userPrincipalName")]
            public string Upn { get; set; }
        }

        /// <summary>
        /// One `HttpClient` is shared by every request in this class, so its headers and settings
        /// apply to all of them. Per-request headers are set on each `HttpRequestMessage` instead.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Posts a form-encoded authorization_code grant to the tenant's v2.0 token endpoint using
        /// the domain's client id and secret. OAuth requires `redirectUri` to match the one sent in
        /// the authorize request. A non-success status does not throw: the error body is logged,
        /// raised as an event, and returned as a `TokenData` whose token fields are null.
        /// </summary>
        public static TokenData RedeemCodeForToken(IDomain domain, string code, string redirectUri)
        {
            var request = new HttpRequestMessage(HttpMethod.Post,
                $"https://login.microsoftonline.com/{domain.AzureAd.TenantId}/oauth2/v2.0/token");
            var urlEncodedData = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("client_id", domain.AzureAd.ClientId),
                new KeyValuePair<string, string>("code", code),
                new KeyValuePair<string, string>("redirect_uri", redirectUri),
                new KeyValuePair<string, string>("client_secret", domain.AzureAd.ClientSecret),
                new KeyValuePair<string, string>("grant_type", "authorization_code")
            });
            request.Content = urlEncodedData;

            // Blocks the calling thread until the response arrives. A network failure surfaces as
            // an exception from `.Result` rather than as a failed status.
            var result = client.SendAsync(request).Result;
            if (!result.IsSuccessStatusCode)
            {
                var failedResult = JsonConvert.DeserializeObject<TokenData>(result.Content.ReadAsStringAsync().Result);

                Logger.System().Error("RedeemCodeForToken request failed with status code: " + result.StatusCode + " \n" +
                    "Error: " + failedResult.Error + " \n" +
                    "Error description: " + failedResult.ErrorDescription);
                EventLogger.Error("event.self_enrollment.redeem_code_for_token.failed", new string[] { failedResult.Error, failedResult.ErrorDescription });

                // The caller gets an object, not null, so it must check `AccessToken` or `Error`
                // to detect the failure.
                return failedResult;
            }
            else
                return JsonConvert.DeserializeObject<TokenData>(result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Sends a refresh_token grant with the refresh token stored on the user. It does not check
        /// the HTTP status: on failure the body still deserializes, into a `TokenData` holding only
        /// the error fields, and `SyncUser` relies on that shape.
        /// </summary>
        private static TokenData RefreshToken(IDomain domain, IUser user)
        {
            var request = new HttpRequestMessage(HttpMethod.Post,
                $"https://login.microsoftonline.com/{domain.AzureAd.TenantId}/oauth2/v2.0/token");
            var urlEncodedData = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("client_id", domain.AzureAd.ClientId),
                new KeyValuePair<string, string>("client_secret", domain.AzureAd.ClientSecret),
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("refresh_token", user.RefreshToken),
            });
            request.Content = urlEncodedData;

            var response = client.SendAsync(request).Result;

            return JsonConvert.DeserializeObject<TokenData>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Calls the OpenID Connect userinfo endpoint with the access token as a Bearer header. On
        /// a failed status it logs, raises an event and returns null, so callers must null-check.
        /// </summary>
        public static UserProfile GetUserProfile(string accessToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"https://graph.microsoft.com/oidc/userinfo");
            request.Headers.Add("Authorization", $"Bearer {accessToken}");
            var response = client.SendAsync(request).Result;

            if (!response.IsSuccessStatusCode)
            {
                // The response body is read separately for the log line and for the event.
                Logger.System().Error("GetUserProfile request failed with status code: " + response.StatusCode + " \nResponse content: " + response.Content.ReadAsStringAsync().Result);
                EventLogger.Error("event.self_enrollment.get_user_profile.failed", new string[] { response.Content.ReadAsStringAsync().Result });
                return null;
            }

            return JsonConvert.DeserializeObject<UserProfile>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Same pattern as `GetUserProfile`, but against Graph `/v1.0/me`. Failures log and return
        /// null, and the event reuses the profile-failure event key.
        /// </summary>
        public static GraphUser GetGraphUser(string accessToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, $"https://graph.microsoft.com/v1.0/me");
            request.Headers.Add("Authorization", $"Bearer {accessToken}");
            var response = client.SendAsync(request).Result;

            if (!response.IsSuccessStatusCode)
            {
                Logger.System().Error("GetGraphUser request failed with status code: " + response.StatusCode + " \nResponse content: " + response.Content.ReadAsStringAsync().Result);
                EventLogger.Error("event.self_enrollment.get_user_profile.failed", new string[] { response.Content.ReadAsStringAsync().Result });
                return null;
            }

            return JsonConvert.DeserializeObject<GraphUser>(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Returns true only when Azure reports the account disabled, the grant revoked, or the
        /// user deleted from the directory; the caller should treat that user as one to remove.
        /// Throws on tenant or app configuration errors: tenant not found, invalid grant,
        /// unsupported scope, or an invalid or expired client secret. Returns false on success and
        /// on any other error.
        /// </summary>
        public static Boolean SyncUser(IDomain domain, IUser user)
        {
            bool designatedDelete = false;

            var tokenData = RefreshToken(domain, user);

            // Success is judged by whether a new refresh token came back, because `RefreshToken`
            // returns error replies without checking the status code.
            if (tokenData != null && tokenData.RefreshToken != null) //refreshing token ok
            {
                var graphUser = GetGraphUser(tokenData.AccessToken);
                if (graphUser == null)
                {
                    Logger.System().Error("graphUser is null");
                }
                else
                {
                    UpdateUserInfo(user, graphUser, domain);
                }

                // Stored even when the Graph lookup failed, so the next sync uses the token just
                // issued rather than the one sent in this request.
                user.RefreshToken = tokenData.RefreshToken;
            }
            else // Could not refresh token of the user
            {
                // Each failure is recognized by its AADSTS code appearing as a substring of the
                // error description.
                if (tokenData.ErrorDescription.Contains("AADSTS90002"))
                {
                    Logger.System().Error("Tenant not found. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    // The thrown message joins the localized text and Azure's raw description with
                    // an HTML line break, so it is meant for display in a web page.
                    throw new Exception(quaravan.Core.Misc.Text.GetText("domain.azure_ad.self_enrollment.tenant_error") + "<br><br>" + tokenData.ErrorDescription);
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS70000"))
                {
                    Logger.System().Error("Provided grant is invalid or malformed. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    throw new Exception(quaravan.Core.Misc.Text.GetText("domain.box.azure_ad.self_enrollment.client_error") + "<br><br>" + tokenData.ErrorDescription);
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS70011"))
                {
                    Logger.System().Error("Scope provided is not supported. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    throw new Exception(quaravan.Core.Misc.Text.GetText("domain.box.azure_ad.self_enrollment.scope_error") + "<br><br>" + tokenData.ErrorDescription);
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS7000215"))
                {
                    Logger.System().Error("Invalid client secret provided. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    throw new Exception(quaravan.Core.Misc.Text.GetText("domain.box.azure_ad.self_enrollment.secret_error") + "<br><br>" + tokenData.ErrorDescription);
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS7000222"))
                {
                    Logger.System().Error("The provided client secret keys are expired. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    throw new Exception(quaravan.Core.Misc.Text.GetText("domain.box.azure_ad.self_enrollment.secret_expired_error") + "<br><br>" + tokenData.ErrorDescription);
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS50057"))
                {
                    Logger.General().Error(user.Name, "The user account is disabled. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    // Only sets the return flag; nothing is removed here, and the user's stored
                    // refresh token is left unchanged.
                    designatedDelete = true;
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS50173"))
                {
                    Logger.General().Error(user.Name, "The provided grant has expired due to it being revoked. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    designatedDelete = true;
                }
                else if (tokenData.ErrorDescription.Contains("AADSTS500341"))
                {
                    Logger.General().Error(user.Name, "The user account has been deleted from the directory. Error: " + tokenData.Error + " .Error description: " + tokenData.ErrorDescription);
                    designatedDelete = true;
                }
                else
                {
                    // Unrecognized errors are logged at Info level only; the method returns false
                    // and the user is kept.
                    Logger.General().Info(user.Name, "Error: " + tokenData.Error + ".Error description: " + tokenData.ErrorDescription);
                }
            }

            return designatedDelete;
        }

        /// <summary>
        /// Builds a new user with creator type `USER_PORTAL`, sets its login to the domain, and
        /// sets name, UPN and aliases. It then copies the domain's default user, Ewb, quota,
        /// balance and project settings onto it. The user is registered through
        /// `Config.DomainOfLoginNamesAdd` and returned.
        /// </summary>
        public static IUser CreateUser(IDomain domain, string name, string upn, string fullname, string email = null)
        {
            IUser user = UserFactory.Create(name, UserCreatorType.USER_PORTAL);
            /*
             *  Pin is generated and set if generate random is on.
             *  Otherwise the pin will be set when user manualy deside to set pin using the userportal.
             *  Default pin has to be NULL to work with this feature.
             */
            if (domain.Import.GenerateRandomPin)
            {
                user.Pin = UserFactory.GenerateRandomPinAndWriteToDirectory(user, domain.Import.RandomPinLength);
            }

            // Login
            user.Login.Type = LoginType.Domain;
            user.Login.DomainName = domain.Name;
            user.Login.DomainId = domain.Oid;

            // personal
            user.Fullname = fullname;
            user.UserPrincipalName = upn;
            // The alias is the full name with all whitespace removed, so "Display Name" becomes
            // "DisplayName". It is added only if no user already has that string as name, alias or
            // UPN.
            var trimmedFullname = Regex.Replace(user.Fullname, @"\s+", "");
            if (UserFactory.FindByNameOrAliasOrUpn(trimmedFullname, true) == null)
            {
                user.AddAlias(trimmedFullname);
            }

            if (!String.IsNullOrEmpty(email))
            {
                user.PrimaryEmail = email;

                // The email becomes an alias only when the config switch is on and the address is
                // unclaimed or already belongs to this same user.
                if (Config.SelfEnrollmentAddEmailAsAlias)
                {
                    IUser existingUser = UserFactory.FindByNameOrAliasOrUpn(email, true);
                    if (existingUser == null || existingUser == user)
                    {
                        user.AddAlias(email);
                    }
                }
            }

            // User management
            user.IsActivated = domain.DefaultUser.IsActivated;
            user.AccountingType = domain.DefaultUser.AccountingType;
            user.PopupType = domain.DefaultUser.PopupType;

            // Prefs user stuff
            user.Ewb.JoblistSort = domain.Ewb.JoblistSort;
            user.ForceDuplex = domain.DefaultUser.ForceDuplex;
            user.DefaultDuplex = domain.DefaultUser.DefaultDuplex;
            user.DefaultSimplex = domain.DefaultUser.DefaultSimplex;
            user.ForceMono = domain.DefaultUser.ForceMono;
            user.DefaultMono = domain.DefaultUser.DefaultMono;
            user.ForceErasableBlue = domain.DefaultUser.ForceErasableBlue;
            user.DoNotPrintIfLowPaper = domain.DefaultUser.DoNotPrintIfLowPaper;

            // Ewb
            user.Ewb.DirectlyToJoblist = domain.Ewb.DirectlyToJoblist;
            user.Ewb.QuickPrint = domain.Ewb.QuickPrint;
            user.Ewb.QuickPrintNotify = domain.Ewb.QuickPrintNotify;
            user.Ewb.KeepJobsAfterPrintingDefault = domain.Ewb.KeepJobsAfterPrintingDefault;
            user.Ewb.KeepJobsAfterPrintingUserEditable = domain.Ewb.KeepJobsAfterPrintingUserEditable;
            user.Ewb.ShowPrintAndKeepButton = domain.Ewb.ShowPrintAndKeepButton;
            user.Ewb.WorkflowDeleteOnLogout = domain.Ewb.WorkflowDeleteOnLogout;
            user.Ewb.WorkflowCancelRunning = domain.Ewb.WorkflowCancelRunning;
            user.Ewb.WorkflowDeleteOnError = domain.Ewb.WorkflowDeleteOnError;
            user.Ewb.WorkflowErrorTimeout = domain.Ewb.WorkflowErrorTimeout;

            // Quota
            if (user.AccountingType == UserAccType.Quota || user.AccountingType == UserAccType.QuotaAndBalance)
            {

                user.Quota.Total = domain.Quota.Total;
                user.Quota.Color = domain.Quota.Color;
                user.Quota.Print = domain.Quota.Print;
                user.Quota.Copy = domain.Quota.Copy;
                user.Quota.Scan = domain.Quota.Scan;
                user.Quota.Fax = domain.Quota.Fax;
            }

            // Balance
            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                user.Balance.Value = domain.Balance.Value;
                user.Balance.Limit = domain.Balance.Limit;
                user.Balance.Warning = domain.Balance.Warning;
                user.Balance.WarnLimit = domain.Balance.WarnLimit;
                user.Balance.UseEbxPrices = domain.Balance.UseEbxPrices;
                user.Balance.Prices.BlackSmall = domain.Balance.Prices.BlackSmall;
                user.Balance.Prices.BlackLarge = domain.Balance.Prices.BlackLarge;
                user.Balance.Prices.FullColorSmall = domain.Balance.Prices.FullColorSmall;
                user.Balance.Prices.FullColorLarge = domain.Balance.Prices.FullColorLarge;
                user.Balance.Prices.TwinColorSmall = domain.Balance.Prices.TwinColorSmall;
                user.Balance.Prices.TwinColorLarge = domain.Balance.Prices.TwinColorLarge;
                user.Balance.Prices.ErasableBlueLarge = domain.Balance.Prices.ErasableBlueLarge;
                user.Balance.Prices.ErasableBlueSmall = domain.Balance.Prices.ErasableBlueSmall;
                user.Balance.Prices.ScanColor = domain.Balance.Prices.ScanColor;
                user.Balance.Prices.ScanBlack = domain.Balance.Prices.ScanBlack;
            }

            // Project Settings
            user.ProjectSettings.Use = domain.ProjectSettings.Use;
            user.ProjectSettings.Required = domain.ProjectSettings.Required;
            user.ProjectSettings.SkipIfNone = domain.ProjectSettings.SkipIfNone;
            user.ProjectSettings.Manual = domain.ProjectSettings.Manual;
            user.ProjectSettings.ManualSubproject = domain.ProjectSettings.ManualSubproject;
            user.ProjectSettings.AddManual = domain.ProjectSettings.AddManual;

            Config.DomainOfLoginNamesAdd(user.Name);

            return user;
        }

        /// <summary>
        /// An internal-login user is left completely untouched unless the domain allows overwriting
        /// internal users. If it does, the user is switched to a domain login and, when configured,
        /// gets a new random pin. Name, UPN and primary email are then replaced with the Graph
        /// values whenever they differ, which can set a field to null when Graph returns none.
        /// Finally, aliases are added and the user is activated.
        /// </summary>
        public static void UpdateUserInfo(IUser user, GraphUser graphUser, IDomain domain)
        {
            if (user.Login.Type == LoginType.Internal)
            {
                if (!domain.Import.OverwriteInternalUser)
                {
                    return;
                }

                if (domain.Import.GenerateRandomPin)
                {
                    user.Pin = UserFactory.GenerateRandomPinAndWriteToDirectory(user, domain.Import.RandomPinLength);
                }

                // Login
                user.Login.Type = LoginType.Domain;
                user.Login.DomainName = domain.Name;
                user.Login.DomainId = domain.Oid;
            }

            // Personal
            if (user.Fullname != graphUser.DisplayName)
            {
                user.Fullname = graphUser.DisplayName;
            }
            if (user.UserPrincipalName != graphUser.Upn)
            {
                user.UserPrincipalName = graphUser.Upn;
            }
            if (user.PrimaryEmail != graphUser.Email)
            {
                user.PrimaryEmail = graphUser.Email;
            }
            if (!String.IsNullOrEmpty(graphUser.DisplayName))
            {
                // `user.Fullname` already equals the Graph display name here. The alias is skipped
                // if the user already has it or another user owns it.
                var trimmedFullname = Regex.Replace(user.Fullname, @"\s+", "");
                if (!user.Aliases.Contains(trimmedFullname) && UserFactory.FindByNameOrAliasOrUpn(trimmedFullname, true) == null)
                {
                    user.AddAlias(trimmedFullname);
                }
            }
            // The email alias is added only when the config allows it, the user lacks it, and no
            // other user owns the address.
            if (Config.SelfEnrollmentAddEmailAsAlias && !String.IsNullOrEmpty(graphUser.Email))
            {
                if (!user.Aliases.Contains(graphUser.Email))
                {
                    IUser existingUser = UserFactory.FindByNameOrAliasOrUpn(graphUser.Email, true);
                    if (existingUser == null || existingUser == user)
                    {
                        user.AddAlias(graphUser.Email);
                    }
                }
            }

            // Every sync that reaches this method reactivates a deactivated user.
            if (!user.IsActivated)
            {
                user.IsActivated = true;
            }
        }
    }
}
