// Stand-in for the PayPal Checkout SDK's client (PayPalCheckoutSdk.Core; a payment service that cannot be
// reached here): the capture 001's PayPalClient sends. No order is ever paid: a capture answers the order
// as still waiting for the buyer (PAYER_ACTION_REQUIRED), so no balance is topped up. Only a test's own
// call (PayPalHttpClient.ApproveOrder) may mark an order paid; its one capture then completes.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using PayPalCheckoutSdk.Orders;

namespace PayPalCheckoutSdk.Orders
{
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
        public static void ApproveOrder(string orderId, string amount, string currencyCode)
        {
            approved[orderId] = new Order
            {
                Id = orderId,
                Status = "COMPLETED",
                PurchaseUnits = new List<PurchaseUnit> { new PurchaseUnit { AmountWithBreakdown = new AmountWithBreakdown { CurrencyCode = currencyCode, Value = amount } } }
            };
        }

        /// <summary>
        /// Captures the payment of an order once; a second capture of the same order answers it unpaid.
        /// </summary>
        public Task<Order> Execute(OrdersCaptureRequest request)
        {
            Order order;
            if (approved.TryRemove(request.OrderId, out order))
            {
                return Task.FromResult(order);
            }
            return Task.FromResult(new Order { Id = request.OrderId, Status = "PAYER_ACTION_REQUIRED" });
        }
    }
}
