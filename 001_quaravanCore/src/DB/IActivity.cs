/*
 * Describes one recorded balance change, with its user, department and domain, the delta with the
 * new and old balance, and the executing user. It also carries fields for Braintree card,
 * Braintree PayPal and PayPal payment details. The factory below creates these records and lists
 * or exports them.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.Web;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IActivity
    {
        OID Oid { get; }

        ActivityType Type { get; }

        OID UserId { get; }

        String UserName { get; }

        string DepartmentName { get; }

        string Domain { get; }

        int Delta { get; }

        int NewBalance { get; }

        /// <summary>
        /// Nullable here, although the generic Create takes a plain int oldBalance and the
        /// payment-specific Create methods take none.
        /// </summary>
        int? OldBalance { get; }

        DateTime BraintreeCreated { get; }

        string BraintreeCardType { get; }

        string BraintreeCardExpire { get; }

        string BraintreeCardNumber { get; }

        string BraintreePayPalEmail { get; }

        string BraintreePayPalName { get; }

        DateTime PayPalCreated { get; }

        string PayPalPayerEmail { get; }

        string PayPalPayerName { get; }

        string ExecUser { get; }

        DateTime Created { get; }
    }

    public interface IActivityFactory
    {

        long ClearUserIds(List<OID> userOids);

        IActivity Create(ActivityType type, IUser user, int delta, int newBalance, int oldBalance, String execUser);

        IActivity CreateBraintreeCreditCard(IUser user, int delta, int newBalance, DateTime braintreeCreated, string cardType, string cardExpire, string cardNumber);

        IActivity CreateBraintreePayPal(IUser user, int delta, int newBalance, DateTime braintreeCreated, string paypalEmail, string paypalName);

        IActivity CreatePayPal(IUser user, int delta, int newBalance, DateTime paypalCreated, string paypalEmail, string paypalName, ActivityType activityType);

        /// <summary>
        /// The management listing is paged by start and amount and returned as JSON, while the
        /// export returns every matching record as a list.
        /// </summary>
        JObject GetActivitiesForManagement(int start, int amount, string sort, string sortBy, IReportFilter filter);

        List<IActivity> GetActivitiesForExport(string sort, string sortBy, IReportFilter filter);

        List<String> GetUsersFromAllActivityRecords();

        List<String> GetDepartmentsFromAllActivityRecords();
    }
}
