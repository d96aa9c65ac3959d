/*
 * Backs the balance page of the user portal. It reports the balance and deposit choices for
 * Braintree and PayPal, and it credits a user's balance after a payment succeeds. The charge
 * methods accept only balance-accounting users and credit the payment through BraintreeAction or
 * PayPalAction. They then build the reply with the newly formatted balance. After a successful
 * credit, SendEmailConfirmation mails the user; if that fails, it adds a message to the same reply
 * object.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Misc.PayPal;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;

namespace quaravan.WebServer.Userportal.Ajax
{
    class AjaxBalancePage
    {
        private IUser user;
        /// <summary>
        /// Only the user is kept; the language argument is not stored, and each public method acts
        /// on the IUser passed to it.
        /// </summary>
        public AjaxBalancePage(IUser user, Lang language)
        {
            this.user = user;
        }

        /// <summary>
        /// Braintree page data: the current balance with the symbol placed per CurrencyFormatUsage,
        /// the configured deposit amounts the page may offer, and the localized button label.
        /// </summary>
        public JObject BalanceGetValues(IUser user)
        {
            JObject json = new JObject();

            bool currencyInFront = Core.App.Config.CurrencyFormatUsage;
            CurrencyBuilder currency = new CurrencyBuilder();

            json.Add("balance", currency.Create(user.Balance.Value, currencyInFront, false));
            json.Add("charge_values", new JArray(Config.BraintreeDepositValues));
            json.Add("currency", Core.App.Config.CurrencySymbol);
            json.Add("button_name", Text.GetText("userportal.balance.load"));

            return json;
        }

        /// <summary>
        /// PayPal counterpart; it adds the client id, a PayPal locale mapped from the user's
        /// language and the transaction currency for the PayPal checkout.
        /// </summary>
        public JObject BalanceGetPayPalValues(IUser user)
        {
            JObject json = new JObject();

            bool currencyInFront = Core.App.Config.CurrencyFormatUsage;
            CurrencyBuilder currency = new CurrencyBuilder();
          
            json.Add("balance", currency.Create(user.Balance.Value, currencyInFront, false));
            json.Add("charge_values", new JArray(Config.PayPalDepositValues));
            json.Add("currency", Core.App.Config.CurrencySymbol);
            json.Add("cliend_id", Core.App.Config.PayPalClientId);
            json.Add("locale", PayPalLocales.GetLocale(user.Language));
            json.Add("transaction_currency", Core.App.Config.PayPalCurrency.ToString());

            return json;
        }

        public JObject BalanceCapturePayPalOrder(IUser user, WebRequestArguments args)
        {
            JObject json = new JObject();

            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.Balance)
            {
                string orderId = args.GetString("orderId");

                // CaptureOrder is awaited through Result, so the request thread blocks until
                // PayPal answers for the order the page approved.
                PayPalCheckoutSdk.Orders.Order response = new PayPalClient(Core.App.Config.PayPalClientId, Core.App.Config.PayPalClientSecret, Core.App.Config.PayPalSandbox).CaptureOrder(orderId).Result;

                if (response != null)
                {
                    // Only a status exactly equal to COMPLETED is credited; any other status is
                    // named in the wrong_status message.
                    if (String.Equals(response.Status, "COMPLETED"))
                    {
                        string paymentSource = args.GetString("paymentSource");

                        // PayPalResult credits the payment to the user. Only when it succeeds is
                        // the amount of the first purchase unit read for the confirmation mail.
                        if (new PayPalAction().PayPalResult(user, response, paymentSource))
                        {
                            decimal amount = Tools.ParseDecimal(response.PurchaseUnits[0].AmountWithBreakdown.Value);

                            json.Add("success", true);
                            json.Add("balance", new CurrencyBuilder().Create(user.Balance.Value, Core.App.Config.CurrencyFormatUsage, false));
                            json.Add("currency", Core.App.Config.CurrencySymbol);
                           
                            SendEmailConfirmation(user, json, amount);

                        }
                        else
                        {
                            json.Add("success", false);
                            json.Add("message", Text.GetText("userportal.balance.transaction.error"));
                        }
                    }
                    else
                    {
                        json = WebTools.CreateErrorJson(String.Format(Text.GetText("userportal.balance.transaction.wrong_status"), response.Status));
                    }
                }
                else
                {
                    json = WebTools.CreateErrorJson(Text.GetText("userportal.balance.transaction.error"));
                }
            }
            else
            {
                json = WebTools.CreateErrorJson(Text.GetText("userportal.balance.not.balance"));
            }

            return json;
        }

        /// <summary>
        /// Mails the user a localized notice of the loaded amount. Errors are logged and surfaced
        /// through the reply object instead of being thrown.
        /// </summary>
        private static void SendEmailConfirmation(IUser user, JObject json, decimal amount)
        {
            string mail = string.Empty;

            try
            {
                // move decimal marks right depending on currency digits
                double power = Math.Pow(10, Config.CurrencyDigitsAfterDecimal);
                // The amount is scaled to minor units: 12.50 with 2 digits becomes 1250.00. The
                // string round trip and Math.Floor then give the whole number 1250 for
                // CurrencyBuilder.Create.
                decimal convertAmount = amount * (decimal)power;

                string value = convertAmount.ToString();    // convert decimal to string

                CurrencyBuilder currency = new CurrencyBuilder();

                // Only the first address is used. A user without any address is reported to the
                // management and event logs instead of being mailed.
                if (user.EmailAddresses != null && user.EmailAddresses.Count > 0)
                {
                    mail = user.EmailAddresses[0];
                }

                if (!String.IsNullOrEmpty(mail))
                {
                    Notification.SendEmailNotification(mail,
                                                        Core.App.Config.EmailSubject,
                                                        String.Format(Text.GetText("userportal.balance.load.email.notification"),
                                                        user.Fullname,
                                                        currency.Create(Convert.ToInt64(Math.Floor(Convert.ToDouble(value))), true)),
                                                        "<br/><br/>" + Core.App.Config.EmailFooter);
                }
                else
                {
                    string emailNotificationFailed = Text.GetText("userportal.balance.laod.email.failed");
                    emailNotificationFailed += " " + Text.GetText(String.Format(Text.GetText("userportal.balance.load.email.no.email"), user.Fullname));

                    Logger.Management("SendEmailConfirmation").Error(emailNotificationFailed);
                    EventLogger.Error(emailNotificationFailed);
                }

            }
            catch
            {
                // json is the caller's reply object, so the failure message reaches the page while
                // success stays true.
                Logger.Management("SendEmailConfirmation").Error("[Userportal] Notification email to " + mail + " could not be transmitted.");

                json.Add("message", Text.GetText("userportal.balance.laod.email.failed"));
            }
        }

        public JObject BalanceGetToken()
        {
            JObject json = new JObject();
            // Supplies the client token the Braintree page script needs before it can create a
            // payment nonce.
            BraintreeAction braintree = new BraintreeAction(true);

            json.Add("token", braintree.Token);

            return json;
        }

        public JObject BalanceCharge(IUser user, WebRequestArguments args)
        {
            JObject json = new JObject();

            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.Balance)
            {
                BraintreeAction braintree = new BraintreeAction(true);

                // The posted amount must equal one of the configured Braintree deposit values; any
                // other amount is refused before a payment is attempted.
                decimal amount = Tools.ParseDecimal(args.GetString("amount"));
                string errorMessage = "";
                if (isAmountAllowed(amount, Config.BraintreeDepositValues))
                {
                    // BraintreeResult takes user and errorMessage by ref; on failure errorMessage
                    // holds the text returned to the page.
                    if (braintree.BraintreeResult(ref user, args.GetString("nonce"), amount, ref errorMessage))
                    {
                        bool currencyInFront = Core.App.Config.CurrencyFormatUsage;
                        CurrencyBuilder currency = new CurrencyBuilder();

                        json.Add("success", true);
                        json.Add("balance", currency.Create(user.Balance.Value, currencyInFront, false));
                        json.Add("currency", Core.App.Config.CurrencySymbol);

                        SendEmailConfirmation(user, json, amount);
                    }
                    else
                    {
                        json.Add("success", false);
                        json.Add("message", errorMessage);
                    }
                }
                else
                {
                    json = WebTools.CreateErrorJson(Text.GetText("userportal.balance.load.not.allowed"));
                }
            }
            else
            {
                json = WebTools.CreateErrorJson(Text.GetText("userportal.balance.not.balance"));
            }

            return json;
        }

        /// <summary>
        /// Each configured value is parsed and compared numerically, so "10" matches 10.00. A parse
        /// failure or a null list is caught and counts as not allowed.
        /// </summary>
        public bool isAmountAllowed(decimal amount, string[] depositValues)
        {
            try
            {
                for (int i = 0; i < depositValues.Length; i++)
                {

                    if (Tools.ParseDecimal(depositValues[i]) == amount)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
    }
}
