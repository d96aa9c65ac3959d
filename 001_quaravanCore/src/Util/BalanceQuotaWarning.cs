/*
 * Sends a low-balance notification to a user whose warning is enabled and whose balance is at or
 * below the warning limit, either for one user or for each user looked up from a list of object
 * ids.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc.Currency;
using System.Collections.Generic;

namespace quaravan.Core.Util
{
    internal sealed class BalanceQuotaWarning
    {
        #region Methods

        public static void BalanceWarning(IUser user)
        {
            if (user.Balance.Warning && user.Balance.Value <= user.Balance.WarnLimit)
            {
                // The flag is set on every call while the balance stays at or below the limit, so
                // only the first such call sends a message.
                if (!user.Balance.HasAlreadyWarned)
                {
                    string message = string.Format(Misc.Text.GetText("notification.low_balance.warning", Config.Language), user.Name,
                        new CurrencyBuilder().Create((long)user.Balance.Value, useCurrencySymbol:true), new CurrencyBuilder().Create((long)user.Balance.WarnLimit, useCurrencySymbol: true));
                    Misc.Notification.SendOrCreateNotification(user, message, DB.MailTemplate.MailTemplateHelper.EMailTemplateContext.template_warning_balance);
                }
                user.Balance.HasAlreadyWarned = true;
            }
        }

        public static void BalanceWarning(List<OID> oids)
        {
            foreach (OID oid in oids)
            {
                BalanceWarning(UserFactory.FindByOID(oid));
            }
        }

        #endregion
    }
}
