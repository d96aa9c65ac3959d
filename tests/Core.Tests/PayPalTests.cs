using System.Collections.Generic;
using PayPalCheckoutSdk.Core;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Misc.PayPal;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class PayPalTests
    {
        [Fact]
        public void OnlyAPaidOrderTopsUpTheBalanceOnceAndIsRecorded()
        {
            TestConfigFactory.Register().Values["CurrencyDigitsAfterDecimal"] = 2;
            var activities = new List<object[]>();
            DataBase.RegisterFactories(null, new Fake<IActivityFactory>().On("CreatePayPal", a => { activities.Add(a); return null; }).Object,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var balance = new Fake<IBalance>().Set("Value", 100).Object;
            var user = new Fake<IUser>().Set("Balance", balance).On("AddBalance", a => { balance.Value += (int)a[0]; return null; }).Object;
            var client = new PayPalClient("id", "secret", true);

            // An order the buyer has not paid completes nothing.
            var unpaid = client.CaptureOrder("O-1").Result;
            Assert.NotEqual("COMPLETED", unpaid.Status);
            Assert.False(new PayPalAction().PayPalResult(user, unpaid, "paypal"));

            PayPalHttpClient.ApproveOrder("O-2", "12.50", "EUR");
            var paid = client.CaptureOrder("O-2").Result;
            Assert.True(new PayPalAction().PayPalResult(user, paid, "card"));
            Assert.Equal(1350, balance.Value);
            var activity = Assert.Single(activities);
            Assert.Equal(1250, activity[1]);
            Assert.Equal(1350, activity[2]);
            Assert.Equal(ActivityType.PayPalCreditCard, activity[6]);
            // The same order cannot be captured a second time.
            Assert.NotEqual("COMPLETED", client.CaptureOrder("O-2").Result.Status);
        }
    }
}
