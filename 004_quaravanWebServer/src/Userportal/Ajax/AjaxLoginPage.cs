/*
 * Handles two login-page Ajax requests, and each answers with a JObject. The first registers a new
 * internal user and emails them a confirmation link. The user is created inactive before the mail
 * goes out, and is deleted again if building or sending that mail throws. The second turns an
 * email address into a Microsoft login URL for Azure AD self-enrollment. It picks the Azure AD
 * domain and prompt from any existing account, and returns a state of the form
 * "domainOid.randomKey". In both methods an unexpected exception is logged and yields an empty
 * JObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using Newtonsoft.Json.Linq;

namespace quaravan.WebServer.Userportal.Ajax
{
	/// <summary>
	/// Holds no state; each method works only from its arguments, the config and the factories.
	/// </summary>
	internal class AjaxLoginPage
	{
		/// <summary>
		/// Reads the name, fullname, pass, confirm and email arguments, and returns error JSON at
		/// the first check that rejects them.
		/// </summary>
		internal JObject DoUserportalCreateUser(WebSessionBase session, WebRequestArguments args)
		{
			try
			{
				var name = args.GetStringValue("name");
				var fullname = args.GetStringValue("fullname");
				var pass = args.GetStringValue("pass");
				var confirm = args.GetStringValue("confirm");
				var email = args.GetStringValue("email");
				
				try
				{
					// Used only as a validator: the constructor throws on a malformed or null
					// address, and the catch turns that into a format error.
					new MailAddress(email);
				}
				catch (Exception)
				{
					Logger.Management().Error("Wrong email format");
					return WebTools.CreateErrorJson(Text.GetText("index.error.email.format"));
				}

				// The name is checked before the mail address, so when both are taken the caller
				// sees the name error.
				if (UserFactory.FindByName(name, false) == null)
				{
					var userWithMail = UserFactory.FindByMailAddress(email);
					if(userWithMail == null)
					{
						if (!string.IsNullOrEmpty(pass))
						{
							// Password and confirmation arrive Base64-encoded and are compared
							// only after decoding.
							var pw = WebTools.DecodeBase64(pass);
							var co = WebTools.DecodeBase64(confirm);

							if (pw != co)
							{
								return WebTools.CreateErrorJson(Text.GetText("userportal.login.account.user.pass.match"));
							}

							// The user exists from this point on, which is why the catch below
							// must delete it again if the mail cannot be sent.
							var newUser = UserFactory.Create(name, UserCreatorType.UNKNOWN);

							newUser.Fullname = fullname;
							newUser.Login.Type = LoginType.Internal;
							newUser.Login.Password = pw;
							newUser.AccountingType = Config.UserportalAccountingType;
							// The account stays inactive until the emailed code is used.
							newUser.IsActivated = false;
							// The code is a random GUID, valid for seven days from the server's
							// local time, so a code issued now expires at the same clock time a
							// week later.
							var code = Guid.NewGuid().ToString();
							var now = DateTime.Now;
							var validTo = now.AddDays(7);
							if (!newUser.AddEmailForAuthentification(email, code, validTo))
							{
								Logger.Management().Error("Cold not create code for registration.");
								return WebTools.CreateErrorJson(Text.GetText("userportal.login.add.user.code.failed"));
							}
							newUser.ReadyToRemove = true;
							newUser.PrimaryEmail = email;

							try
							{

                                var protocol = Config.UserportalUseSSL ? "https://" : "http://";

                                var mailCode = "/?page=authentication&email=" + Uri.EscapeDataString(email) + "&code=" + Uri.EscapeDataString(code);
                                var suffix = Config.HttpPortUserPortal + mailCode;
                                // Both links share the port and the path, and differ only in the
                                // host: the internal IP or the external address.
                                var mailIntern = protocol + Config.IpAddress + ":" + suffix;
                                var mailExtern = protocol + Config.IpAddressExternal + ":" + suffix;


                                if (Config.AzureMode)
								{
                                    // In Azure mode both links become the same portal URL, and the
                                    // IP and port are dropped.
                                    mailIntern = mailExtern = ApplicationInfo.Azure.UserPortalUrl + mailCode;
                                }


                                // The links are HTML-encoded before they go into the href and the
                                // text. WebUtility.HtmlEncode also encodes single quotes, so the
                                // quoted attribute stays intact.
                                var htmlIntern = System.Net.WebUtility.HtmlEncode(mailIntern);
                                var htmlExtern = System.Net.WebUtility.HtmlEncode(mailExtern);
                                var urlIntern = "<a href='" + htmlIntern + "'>" + htmlIntern + "</a>";
                                var urlExtern = "<a href='" + htmlExtern + "'>" + htmlExtern + "</a>";
                                var htmlFullname = System.Net.WebUtility.HtmlEncode(fullname);
                                var msg = "";

								// A non-empty external address picks the text with both links. Its
								// format items are {0} name, {1} internal link and {2} external
								// link.
								if (Config.IpAddressExternal != "")
								{
									msg = string.Format(Text.GetText("userportal.login.email.message_external"),
										htmlFullname,
										urlIntern,
										urlExtern
										);
								}
								else
								{
									msg = string.Format(Text.GetText("userportal.login.email.message_internal"),
										htmlFullname,
										urlIntern
										);
								}

								var smtp = new Smtp();

								// An enabled registration template takes precedence; the text
								// built above is sent only when no such template exists or it is
								// disabled.
								var template = DataBase.MailTemplateFactory.FindByContext(MailTemplateHelper.EMailTemplateContext.template_userportal_complete_registration);

								if (template != null && template.IsEnabled)
								{
									var mailHtml = template.HtmlData;

									// Default placeholders are filled first, then the
									// user-specific ones. Each value is HTML-encoded, except the
									// links (already encoded) and the formatted balance.
									mailHtml = PlaceholderReplacer.ReplaceDefaultPlaceholder(mailHtml);
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.FullnameDefault,System.Net.WebUtility.HtmlEncode(newUser.Fullname));
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.InternalLink,urlIntern);
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.ExternalLink,urlExtern);
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.UsernameDefault,System.Net.WebUtility.HtmlEncode(newUser.Name));
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.Aliases,System.Net.WebUtility.HtmlEncode(string.Join(", ",newUser.Aliases)));
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.Department,System.Net.WebUtility.HtmlEncode(newUser.DepartmentName));
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.MailTo,System.Net.WebUtility.HtmlEncode(newUser.PrimaryEmail));
									mailHtml = PlaceholderReplacer.Replace(mailHtml,PlaceholderReplacer.EPlaceholder.Balance,new CurrencyBuilder().Create(newUser.Balance.Value,Config.CurrencyFormatUsage, true));


									smtp.SendEmail(Config.EmailFrom, template.Subject, mailHtml, new []{email});
								}
								else
								{
									// The fallback mail uses the configured subject and appends
									// three line breaks and the configured footer to the text.
									smtp.SendEmail(Config.EmailFrom, Config.EmailSubject, msg + "<br/><br/><br/>" + Config.EmailFooter, new []{email});
								}


								// On success the response holds only a hint message in the
								// configured language.
								return new JObject { { "message", Text.GetText("userportal.login.registration.hint", Config.Language) } };
							}
							catch (Exception ex)
							{
								// Any failure while building or sending the mail removes the new
								// user, so the same name and address can register again.
								var oids = new List<OID> {newUser.Oid};
								UserFactory.Delete(oids, "UserFactory");

								Logger.Management().Error(ex);
								Logger.Management().Error($"Email to '{email}' could not be transmitted.");
								return WebTools.CreateErrorJson(Text.GetText("userportal.login.registration.hint.error"));
							}
						}
					}
					else
					{
						Logger.Management().Error($"[Userportal] email '{email}' is already in use by {userWithMail.Name}");
						return WebTools.CreateErrorJson(string.Format(Text.GetText("user.box.add.email.in.use"),email));
					}

					
				}
				else
				{
					Logger.Management().Error($"[Userportal] user name '{name}' is already in use");
					return WebTools.CreateErrorJson(Text.GetText("userportal.login.add.user.exists"));
				}

			}
			catch (Exception e)
			{
				// Falls through to the empty JObject below.
				Logger.Management().Error(e);
			}

			return new JObject();
		}

		/// <summary>
		/// "Team-ID" im Fenster einfügen. Button "Registrieren".
		/// Parameter "email" von der Oberfläche wird im Domain-Katalog auf einen passenden
		/// Eintrag geprüft. Gibt es einen passenden Eintrag dann wird von der Domain-Info
		/// die ClientID und den TenantID ermittelt und daraus die LoginUrl zusammen genauert.
		/// Diese wird an die Oberfläche zurück gegeben.
		/// </summary>
		internal JObject DoUserportalSelfEnrollment(WebSessionBase session, WebRequestArguments args)
		{
			// On success the response carries ok, loginUrl and state, so the caller can redirect
			// the browser.
			try
			{
				var email = args.GetStringValue("email");

				try
				{
					new MailAddress(email);
				}
				catch (Exception)
				{
					Logger.Management().Error("Wrong email format");
					return WebTools.CreateErrorJson(Text.GetText("index.error.email.format"));
				}

				// The doubled braces survive interpolation as the format items {0} tenant, {1}
				// client id, {2} state and {3} prompt. The redirect URI is inserted here once.
				string loginUrlTemplate =
					$"https://login.microsoftonline.com/{{0}}/oauth2/v2.0/authorize?client_id={{1}}&response_type=code&redirect_uri={UserPortalHtmlRouter.SelfEnrollmentRedirectUri}&response_mode=query&scope=openid profile offline_access User.Read&state={{2}}&prompt={{3}}";

				string prompt ;
				IDomain domain = null;

				// The address is looked up as a name, alias or UPN first, and only then as a mail
				// address.
				var user = UserFactory.FindByNameOrAliasOrUpn(email, true) ?? UserFactory.FindByMailAddress(email);
				if (user != null)
				{
					prompt = "select_account";
					if (user.Login.Type == LoginType.AzureAd)
					{
						// An Azure AD user's domain comes from their login, and that domain must
						// allow self-enrollment.
						domain = DomainFactory.FindByOID(user.Login.DomainId);

						if (!domain.AzureAd.SelfEnrollment)
							return WebTools.CreateErrorJson(Text.GetText("userportal.login.self_enrollment.not_enabled" ,Config.Language));
					}
					else if (user.Login.Type == LoginType.Internal)
					{
						var mailAddress = new MailAddress(email);
						domain = DomainFactory.GetAzureAdWithAddition()
							.OrderBy(d => d.Order)
							.Where(d => d.AzureAd.SelfEnrollment &&
										d.AzureAd.Addition == "@" + mailAddress.Host)
							.FirstOrDefault();
						// An internal user may only enroll through a domain that allows
						// overwriting internal users.
						if (domain == null || !domain.Import.OverwriteInternalUser)
						{
							return WebTools.CreateErrorJson(Text.GetText("userportal.login.self_enrollment.domain.not_aad" ,Config.Language));
						}
						prompt = "consent";

						// The state carries the domain's OID and a random part, which the router
						// also puts in this browser's cookie for the callback to compare.
						string domainId = domain.Oid.ToString() + "." + Tools.GetUniqueKey(16);
						string loginUrl = string.Format(loginUrlTemplate, domain.AzureAd.TenantId, domain.AzureAd.ClientId, domainId, prompt);
						return new JObject
						{
							{ "ok", true },
							{ "loginUrl", loginUrl },
							{ "state", domainId }
						};
					}
					else
					{
						return WebTools.CreateErrorJson(Text.GetText("userportal.login.self_enrollment.domain.not_aad" ,Config.Language));
					}
				}
				else
				{
					// Unknown addresses use the same domain search as internal users, with the
					// consent prompt.
					prompt = "consent";
					var mailAddress = new MailAddress(email);
					domain = DomainFactory.GetAzureAdWithAddition()
						.OrderBy(d => d.Order)
						.Where(d => d.AzureAd.SelfEnrollment &&
									d.AzureAd.Addition == "@" + mailAddress.Host)
						.FirstOrDefault();
				}
				// Reached only by Azure AD users and by unknown addresses; internal users and
				// other login types have already returned.
				if (domain == null)
				{
					return WebTools.CreateErrorJson(Text.GetText("userportal.login.self_enrollment.domain.no_domain" ,Config.Language));
				}

				// The state joins the domain OID and a 16-character random key with a dot.
				var state = domain.Oid.ToString() + "." + Tools.GetUniqueKey(16);
				var enrollmentUrl = string.Format(loginUrlTemplate, domain.AzureAd.TenantId, domain.AzureAd.ClientId, state, prompt);
				return new JObject
				{
					{ "ok", true },
					{ "loginUrl", enrollmentUrl },
					{ "state", state }
				};
			}
			catch (Exception e)
			{
				// Falls through to the empty JObject below.
				Logger.Management().Error(e);
			}

			return new JObject();
		}
	}
}
