/*
 * Computes a user's spendable balance and decides whether it covers a login, a job or a given
 * price. Only users with Balance or QuotaAndBalance accounting are ever refused; the four yes/no
 * checks pass other accounting types without looking at money. Balances start from the stored
 * Balance.Value and subtract Limit and the budget that EbxSessionFactory reserves for the user's
 * sessions. The device-aware GetBalance then adds the budget total of the session for this device
 * and user.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.Util.Checker
{
    public class BalanceChecker
    {
        /// <summary>
        /// Other accounting types short-circuit, so GetBalance, with its logging and session
        /// lookup, runs only for Balance or QuotaAndBalance users. Those users need a balance above
        /// zero, so exactly zero is refused.
        /// </summary>
        public bool HasUserEnoughBalanceToLogin(IUser user, IDevice device)
        {
            return ((user.AccountingType != UserAccType.Balance && user.AccountingType != UserAccType.QuotaAndBalance) || GetBalance(user, device) > 0);
        }

        /// <summary>
        /// A balance equal to the price passes; only a strictly smaller balance fails. Example:
        /// balance 300 and price 300 return true.
        /// </summary>
        public bool HasUserEnoughBalanceForMobileEbxJob(IUser user, IDevice device, int price)
        {
            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                if ( GetBalance(user, device) < price)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The price comes from PriceCalculator.CalcPrice and is compared with GetBalance, so the
        /// session budget for this device counts. On refusal the message gets, in order, the price,
        /// the user name, the computed balance, Value, Limit and the reserved budget, which is
        /// fetched again for the text. The message is logged under the device identifier.
        /// </summary>
        public bool HasUserEnoughBalanceForJob(IUser user, IDevice device, IJob dbJob, out string message)
        {
            message = string.Empty;

            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                int price = new PriceCalculator().CalcPrice(user, device, dbJob);
                int userBalance = GetBalance(user, device);

                if ((userBalance) < price)
                {
                    message = string.Format(Text.GetText("balance_checker.no_balance_detail", Config.Language), new CurrencyBuilder().Create(price), user.Name, new CurrencyBuilder().Create(userBalance), new CurrencyBuilder().Create(user.Balance.Value), new CurrencyBuilder().Create(user.Balance.Limit), new CurrencyBuilder().Create(DataBase.EbxSessionFactory.GetReservedBudgetInternal(user)));
                    quaravan.Core.Log.Logger.General(nameof(HasUserEnoughBalanceForJob)).Info(device.UniqueIdentifier, message);
                    return false;
                }
            }
            return true;
        }

        public bool HasUserEnoughBalance(IUser user, int price)
        {
            return HasUserEnoughBalance(user, price, out _);
        }

        /// <summary>
        /// There is no device here, so no session budget is added: the spendable amount is Value
        /// minus Limit minus the reserved budget. Example: Value 500, Limit 100 and reserved 50
        /// give 350, so a price of 400 is refused and 350 passes.
        /// </summary>
        public bool HasUserEnoughBalance(IUser user, int price, out string message)
        {
            message = string.Empty;

            if (user.AccountingType == UserAccType.Balance || user.AccountingType == UserAccType.QuotaAndBalance)
            {
                int reservedBudget = DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
                int usedBalance = user.Balance.Value - user.Balance.Limit - reservedBudget;

                if (usedBalance < price)
                {
                    message = string.Format(Text.GetText("balance_checker.no_balance_detail", Config.Language), new CurrencyBuilder().Create(price), user.Name, new CurrencyBuilder().Create(usedBalance), new CurrencyBuilder().Create(user.Balance.Value), new CurrencyBuilder().Create(user.Balance.Limit), new CurrencyBuilder().Create(reservedBudget));
                    quaravan.Core.Log.Logger.General(nameof(HasUserEnoughBalance)).Info(null, message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Jobs are filtered against one GetBalance result without checking the accounting type. An
        /// empty list gives an empty list, and a negative starting balance rejects every job, even
        /// one priced zero.
        /// </summary>
        public List<IJob> GetJobsForBalance(IUser user, IDevice device, List<IJob> jobs)
        {
            int balanceToUse = GetBalance(user, device);
            List<IJob> jobsOk = new List<IJob>();
            foreach (var job in jobs)
            {
                int price = new PriceCalculator().CalcPrice(user, device, job);
                // The greedy pass keeps list order. A job that would drop the remainder below
                // zero is skipped and its price is given back, so a later, cheaper job can still
                // fit. Example: remainder 10, Limit 0, prices 8, 5, 2 keeps the 8 and the 2.
                balanceToUse = balanceToUse - price;
                if (balanceToUse >= 0)
                {
                    jobsOk.Add(job);
                }
                else
                {
                    balanceToUse = balanceToUse + price;
                }
            }
            return jobsOk;
        }

        public int GetBalance(IUser user, IDevice device)
        {
            return GetBalance(user, device, true);
        }

        public int GetBalanceEwb(IUser user, IDevice device)
        {
            // Adding Limit back to the unlogged balance leaves Value minus reserved budget plus
            // session budget. GetBalanceEsf computes the same.
            return GetBalance(user, device, false) + user.Balance.Limit;
        }

        public int GetBalanceEsf(IUser user, IDevice device)
        {
            return GetBalance(user, device, false) + user.Balance.Limit;
        }

        /// <summary>
        /// Example: Value 1000, Limit 200, reserved 300 and session budget 150 give
        /// 1000-200-300+150=650. The result can be negative. doLogging false skips only the log
        /// line; the session is still requested through GetOrCreateSession.
        /// </summary>
        public int GetBalance(IUser user, IDevice device, bool doLogging)
        {
            int reservedBudget = DataBase.EbxSessionFactory.GetReservedBudgetInternal(user);
            int totalBudget = DataBase.EbxSessionFactory.GetOrCreateSession(device, user).BudgetTotal;
            int result = user.Balance.Value - user.Balance.Limit - reservedBudget + totalBudget;
            if (doLogging)
                quaravan.Core.Log.Logger.General(nameof(GetBalance)).Info(device.UniqueIdentifier,"'{0}': balance-limit-reserved(for user sessions)+budget(for user and device)=>balance >>> {1}-{2}-{3}+{4}=>{5}", user.Name, user.Balance.Value, user.Balance.Limit, reservedBudget, totalBudget, result);

            return result;
        }
    }
}
