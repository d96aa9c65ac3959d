/*
 * Kinds of balance activity: setting, adding and reducing balance, card and payment-provider
 * purchases, and user deletion.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ActivityType
    {
        SetBalance = 0,
        AddBalance = 1,
        ReduceBalance = 2,
        BuyCard = 3,
        BraintreeCreditCard = 4,
        BraintreePayPal = 5,
        PayPal = 6,
        PayPalCreditCard = 7,
        PayPalOtherPayment = 8,
        UserDeleted = 9
    }
}
