using System;
using PayPalCheckoutSdk.Orders;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc.PayPal
{
    /// <summary>
    /// Books a captured PayPal payment: the user's balance grows by the paid amount (in minor units, as
    /// BraintreeAction does) and the top-up is recorded as an activity of the payment source.
    /// </summary>
    public class PayPalAction
    {
        public bool PayPalResult(IUser user, Order order, string paymentSource)
        {
            if (order == null || order.Status != "COMPLETED" || order.PurchaseUnits == null || order.PurchaseUnits.Count == 0)
            {
                return false;
            }

            decimal amount = Tools.ParseDecimal(order.PurchaseUnits[0].AmountWithBreakdown.Value);
            int rechargeAmount = Convert.ToInt32(amount * (decimal)Math.Pow(10, Config.CurrencyDigitsAfterDecimal));
            user.AddBalance(rechargeAmount);

            ActivityType activityType = paymentSource == "paypal" ? ActivityType.PayPal
                : paymentSource == "card" ? ActivityType.PayPalCreditCard
                : ActivityType.PayPalOtherPayment;
            // The captured order carries no payer details here, so the activity names none.
            DataBase.ActivityFactory.CreatePayPal(user, rechargeAmount, user.Balance.Value, DateTime.Now, null, null, activityType);
            return true;
        }
    }
}
