using System.Threading.Tasks;
using PayPalCheckoutSdk.Core;
using PayPalCheckoutSdk.Orders;

namespace quaravan.Core.Misc.PayPal
{
    /// <summary>
    /// Captures the payment of an order the buyer approved in the user portal's PayPal button.
    /// </summary>
    public class PayPalClient
    {
        private readonly PayPalHttpClient client;

        public PayPalClient(string clientId, string clientSecret, bool sandbox)
        {
            client = new PayPalHttpClient(clientId, clientSecret, sandbox);
        }

        public Task<Order> CaptureOrder(string orderId)
        {
            return client.Execute(new OrdersCaptureRequest(orderId));
        }
    }
}
