// Stand-in for the PayPal Checkout SDK (a payment service that cannot be reached here). It holds the
// members quaravan.Core's PayPalClient and 004's balance page call. No order is ever paid: a capture
// answers the order as still waiting for the buyer (PAYER_ACTION_REQUIRED), so no balance is topped
// up. Only a test's own call (PayPalHttpClient.ApproveOrder) may mark an order as paid; its capture
// then completes with that amount.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using PayPalCheckoutSdk.Orders;

namespace PayPalCheckoutSdk.Orders
{
    public class Order
    {
        public string Id { get; set; }

        public string Status { get; set; }

        public string CreateTime { get; set; }

        public Payer Payer { get; set; }

        public List<PurchaseUnit> PurchaseUnits { get; set; }
    }

    public class PurchaseUnit
    {
        public AmountWithBreakdown AmountWithBreakdown { get; set; }
    }

    public class AmountWithBreakdown
    {
        public string CurrencyCode { get; set; }

        public string Value { get; set; }
    }

    public class Payer
    {
        public string Email { get; set; }

        public Name Name { get; set; }
    }

    public class Name
    {
        public string GivenName { get; set; }

        public string Surname { get; set; }
    }

    public class OrdersCaptureRequest
    {
        public OrdersCaptureRequest(string orderId)
        {
            OrderId = orderId;
        }

        public string OrderId { get; private set; }
    }
}

namespace PayPalCheckoutSdk.Core
{
    public class PayPalHttpClient
    {
        private static readonly ConcurrentDictionary<string, Order> approved = new ConcurrentDictionary<string, Order>();

        public PayPalHttpClient(string clientId, string clientSecret, bool sandbox)
        {
            ClientId = clientId;
            Sandbox = sandbox;
        }

        public string ClientId { get; private set; }

        public bool Sandbox { get; private set; }

        /// <summary>
        /// For tests only: the buyer approved and paid this order (amount as PayPal writes it, e.g. "12.50").
        /// </summary>
        public static void ApproveOrder(string orderId, string amount, string currencyCode, string payerEmail)
        {
            approved[orderId] = new Order
            {
                Id = orderId,
                Status = "COMPLETED",
                CreateTime = System.DateTime.UtcNow.ToString("o"),
                Payer = new Payer { Email = payerEmail, Name = new Name() },
                PurchaseUnits = new List<PurchaseUnit> { new PurchaseUnit { AmountWithBreakdown = new AmountWithBreakdown { CurrencyCode = currencyCode, Value = amount } } }
            };
        }

        /// <summary>
        /// Captures the payment of an order once; a second capture of the same order is refused as unpaid.
        /// </summary>
        public Task<Order> Execute(OrdersCaptureRequest request)
        {
            Order order;
            if (approved.TryRemove(request.OrderId, out order))
            {
                return Task.FromResult(order);
            }
            return Task.FromResult(new Order { Id = request.OrderId, Status = "PAYER_ACTION_REQUIRED", PurchaseUnits = new List<PurchaseUnit>() });
        }
    }
}
