/*
 * Removes card IDs from users on a schedule, in the pro edition only. It removes either every card
 * of every user or a comma-separated list of card numbers taken from the task arguments. Execute
 * chooses the mode from the target argument. RemoveCardIds looks up each listed number and removes
 * it from the user who holds it. In list mode each removal is logged, and a summary event gives
 * the number of names collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class CardIdsRemoveTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                if (Installation.ProVersion)
                {
                    // Any target other than allCards selects list mode.
                    if (args.GetStringValue("target").Equals("allCards"))
                    {
                        Logger.System().Info("'{0}': remove card Ids for all users", TaskName);

                        RemoveCardIds(true, new List<string>());
                    }
                    else
                    {
                        // The input "12, 34,,56" splits into "12", " 34" and "56": empty parts are
                        // dropped, but surrounding spaces are kept.
                        var cardIds = !(string.IsNullOrEmpty(args.GetStringValue("ids"))) ? args.GetStringValue("ids").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();

                        // An empty list does nothing and writes no log line.
                        if (cardIds.Count > 0)
                        {
                            Logger.System().Info("'{0}': remove {1} card ids for all users", TaskName, cardIds.Count);

                            RemoveCardIds(false, cardIds);
                        }
                    }
                }
                else
                {
                    Logger.System().Error("'{0}': CardId Remove scheduler is a PRO feature", TaskName);
                }
            }
            catch (Exception exc)
            {
                Logger.System().Error(exc);
            }
        }


        private void RemoveCardIds(bool removeAllCardIds, List<string> cardIds)
        {
            var language = Config.Language;
            var ouidList = DataBase.UserFactory.GetAllOids();

            if (removeAllCardIds)
            {
                IUser user = null;
                foreach (OID ouid in ouidList)
                {
                    // OIDs that no longer resolve to a user are skipped.
                    user = DataBase.UserFactory.FindByOID(ouid) as IUser;
                    if (user != null)
                    {
                        user.RemoveAllCard();
                    }
                }
            }
            else
            {
                List<string> userNames = new List<string>();
                // Card numbers with no owner are skipped without a log entry. A user owning
                // several listed cards is added once per card, so the count reflects removed cards
                // rather than distinct users.
                foreach (string cardNumber in cardIds)
                {
                    var user = DataBase.UserFactory.FindByCardNumber(cardNumber);
                    if (user != null)
                    {
                        user.RemoveCardNumber(cardNumber);
                        userNames.Add(user.Fullname);

                        Logger.System().Info("'{0}': found card {1} by user {2}. Will remove this Card ID.", TaskName, cardNumber, user.Fullname);
                    }
                }

                if(userNames.Count > 0)
                {
                    // The event text is read in the configured language and filled with the task
                    // name and the number of collected names.
                    EventLogger.Info(quaravan.Core.Misc.Text.GetText("schedules.task.cards.eventlogger", language), TaskName, userNames.Count.ToString());
                }
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
