// Stand-in for the PayPal Checkout SDK (PayPalCheckoutSdk.Orders): only the order data the product reads after a
// capture (status, and the amount and currency of the first purchase unit). No PayPal service is reached here;
// nothing in this stand-in captures or pays an order.
using System.Collections.Generic;

namespace PayPalCheckoutSdk.Orders
{
    public class Order
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public List<PurchaseUnit> PurchaseUnits { get; set; } = new List<PurchaseUnit>();
    }

    public class PurchaseUnit
    {
        public AmountWithBreakdown AmountWithBreakdown { get; set; }
    }

    public class AmountWithBreakdown
    {
        public string Value { get; set; }
        public string CurrencyCode { get; set; }
    }
}
