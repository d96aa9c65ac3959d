/*
 * Charges a Braintree payment method nonce and credits the charged amount to a user's balance. The
 * constructor checks that merchant id, public key and private key are configured, then builds a
 * gateway and a client token. Both are held in static fields, so every instance shares them until
 * a later instance passes initNew. BraintreeResult runs a sale through Transaction, converts the
 * charged amount to minor currency units, adds it to the user and records a PayPal or credit card
 * activity.
 */
using System;
using Braintree;
using quaravan.Core.DB;
using quaravan.Core.App;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.Misc
{
    internal sealed class BraintreeAction
    {
        /// <summary>
        /// Shared by all instances. It is created by the first constructor call and replaced only
        /// when initNew is true; Transaction relies on it being set.
        /// </summary>
        private static BraintreeGateway gateway = null;
        private static String token;

        public string Token { get => token; private set { } }

        public BraintreeAction(Boolean initNew)
        {
            if (string.IsNullOrEmpty(Config.BraintreeMerchantId))
            {
                throw new Exception(Text.GetText("setting.userportal.braintree.missing.merchant_id"));
            }
            if (string.IsNullOrEmpty(Config.BraintreePublicKey))
            {
                throw new Exception(Text.GetText("setting.userportal.braintree.missing.public_key"));
            }
            if (string.IsNullOrEmpty(Config.BraintreePrivateKey))
            {
                throw new Exception(Text.GetText("setting.userportal.braintree.missing.private_key"));
            }

            // Reuses the existing gateway and token unless none exists yet or the caller asks for
            // a fresh one. The token is regenerated only together with the gateway.
            if (gateway == null || initNew)
            {
                gateway = new BraintreeGateway
                {

                    Environment = Config.BraintreeSandbox ? Braintree.Environment.SANDBOX : Braintree.Environment.PRODUCTION,
                    MerchantId = Config.BraintreeMerchantId,
                    PublicKey = Config.BraintreePublicKey,
                    PrivateKey = Config.BraintreePrivateKey
                };
                token = gateway.ClientToken.generate();
            }
        }
        public bool BraintreeResult(ref quaravan.Core.DB.IUser user, String PaymentMethodNonce, decimal amount, ref String message)
        {
            var result = Transaction(PaymentMethodNonce, amount);
            if (result.IsSuccess())
            {
				// Scales the charged amount to the smallest currency unit: with 2 digits after the
				// decimal, factor is 100, so 12.34 becomes 1234.
				double factor = Math.Pow(10, Config.CurrencyDigitsAfterDecimal);

                int rechargeAmount = Convert.ToInt32(result.Target.Amount * (int)factor);
                user.AddBalance(rechargeAmount);
                // The activity record depends on the payment instrument type. For types other than
                // a PayPal account or a credit card, the method returns false without setting
                // message.
                if (result.Target.PaymentInstrumentType.ToString() == "paypal_account")
                {

                    DateTime date = result.Target.CreatedAt.Value;
                    string email = result.Target.PayPalDetails.PayerEmail;
                    string name = result.Target.PayPalDetails.PayerFirstName + result.Target.PayPalDetails.PayerLastName;
                    quaravan.Core.DB.DataBase.ActivityFactory.CreateBraintreePayPal(user, rechargeAmount, user.Balance.Value, date, email, name);

                }
                else if (result.Target.PaymentInstrumentType.ToString() == "credit_card")
                {
                    DateTime date = result.Target.CreatedAt.Value;
                    string CardType = result.Target.CreditCard.CardType.ToString();
                    string codedDate = result.Target.CreditCard.ExpirationDate;
                    string codedNumber = result.Target.CreditCard.MaskedNumber;
                    quaravan.Core.DB.DataBase.ActivityFactory.CreateBraintreeCreditCard(user, rechargeAmount, user.Balance.Value, date, CardType, codedDate, codedNumber);
                }
                else
                {
                    return false;
                }
                return true;

            }
            else
            {
                // On a failed sale the gateway's message is handed back and no balance is added.
                message = result.Message;
            }
            return false;
        }
        public Result<Transaction> Transaction(String PaymentMethodNonce, decimal amount)
        {

            var request = new TransactionRequest
            {
                Amount = amount,
                PaymentMethodNonce = PaymentMethodNonce
            };

            return gateway.Transaction.Sale(request);


        }
    }

}
