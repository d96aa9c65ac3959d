// Stand-in for the Braintree payment SDK (a billing service that cannot be reached here). It holds
// the members quaravan.Core's BraintreeAction calls. Every sale is declined: no money moves and no
// balance is topped up. Only a test's own call may set AcceptSales, and then a sale succeeds as a
// credit-card payment of the requested amount.
using System;

namespace Braintree
{
    public sealed class Environment
    {
        public static readonly Environment SANDBOX = new Environment("sandbox");
        public static readonly Environment PRODUCTION = new Environment("production");

        private Environment(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class BraintreeGateway
    {
        public BraintreeGateway()
        {
            ClientToken = new ClientTokenGateway(this);
            Transaction = new TransactionGateway();
        }

        /// <summary>
        /// False: every sale is declined. Set only by a test.
        /// </summary>
        public static bool AcceptSales { get; set; }

        public Environment Environment { get; set; }
        public string MerchantId { get; set; }
        public string PublicKey { get; set; }
        public string PrivateKey { get; set; }

        public ClientTokenGateway ClientToken { get; private set; }
        public TransactionGateway Transaction { get; private set; }
    }

    public class ClientTokenGateway
    {
        private readonly BraintreeGateway gateway;

        internal ClientTokenGateway(BraintreeGateway gateway)
        {
            this.gateway = gateway;
        }

        public string generate()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + ":" + gateway.MerchantId;
        }
    }

    public class TransactionRequest
    {
        public decimal Amount { get; set; }
        public string PaymentMethodNonce { get; set; }
    }

    public class TransactionGateway
    {
        public Result<Transaction> Sale(TransactionRequest request)
        {
            if (!BraintreeGateway.AcceptSales)
            {
                return new Result<Transaction>(null, "Payment declined: the payment service is not available.");
            }
            Transaction transaction = new Transaction
            {
                Amount = request.Amount,
                PaymentInstrumentType = PaymentInstrumentType.CREDIT_CARD,
                CreatedAt = DateTime.Now,
                CreditCard = new CreditCard { CardType = CreditCardCardType.UNRECOGNIZED, ExpirationDate = "", MaskedNumber = "************" },
                PayPalDetails = new PayPalDetails()
            };
            return new Result<Transaction>(transaction, null);
        }
    }

    public class Result<T> where T : class
    {
        internal Result(T target, string message)
        {
            Target = target;
            Message = message;
        }

        public T Target { get; private set; }
        public string Message { get; private set; }

        public bool IsSuccess()
        {
            return Target != null;
        }
    }

    public sealed class PaymentInstrumentType
    {
        public static readonly PaymentInstrumentType PAYPAL_ACCOUNT = new PaymentInstrumentType("paypal_account");
        public static readonly PaymentInstrumentType CREDIT_CARD = new PaymentInstrumentType("credit_card");

        private readonly string name;

        private PaymentInstrumentType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CreditCardCardType
    {
        UNRECOGNIZED,
        VISA,
        MASTER_CARD,
        AMEX
    }

    public class CreditCard
    {
        public CreditCardCardType CardType { get; set; }
        public string ExpirationDate { get; set; }
        public string MaskedNumber { get; set; }
    }

    public class PayPalDetails
    {
        public string PayerEmail { get; set; }
        public string PayerFirstName { get; set; }
        public string PayerLastName { get; set; }
    }

    public class Transaction
    {
        public decimal Amount { get; set; }
        public PaymentInstrumentType PaymentInstrumentType { get; set; }
        public DateTime? CreatedAt { get; set; }
        public CreditCard CreditCard { get; set; }
        public PayPalDetails PayPalDetails { get; set; }
    }
}
