using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.WebServer.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.WebServer.Ewb2
{
    public class Ewb2EventHandling
    {
        public static JObject Login(string jsonString, IDevice device)
        {
            return new JObject();
        }

        /// <summary>
        /// requests from Jetstream before physical logout.
        /// JObject may contain information regarding :
        ///				"isAnyJobRunning" : bool
        ///             "username" :  string
        /// </summary>
        public static JObject Logout(string jsonString, IDevice device)
        {
            // Malformed JSON makes Parse throw; nothing here catches it, so the exception goes to
            // the caller.
            JObject jObject = JObject.Parse(jsonString);
            JObject output = new JObject();
            // Defaults to false, so a missing username or an unknown user still gets a reply of
            // {"stopJobs": false}.
            output.Add("stopJobs", false);

            if (jObject.ContainsKey("username"))
            {
                string username = (string)jObject.GetValue("username");
                Logger.General().Info(device.UniqueIdentifier, "User logout - '{0}'", username);

                IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(username, true);
                if (user != null)
                {
                    // If session doesn't not exist create new session.
                    // If at least one bririTo workflow is running, (isAnyJobRunning=true), we don't want to reset the session budget.
                    // So we actually never clear budget on logout. Making the user responsible to clear his account
                    // at the end of the session by clicking on the finish button.
                    IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);
   
                    // The budget is zeroed only for EbxAccount users. That happens either here or
                    // when the device reports no running job.
                    if (user.Ewb.WorkflowDeleteOnLogout)
                    {
                        DataBase.JobFactory.ResetEwbSinglePrint(device, user, "WorkflowDeleteOnLogout");

                        if(user.AccountingType == UserAccType.Protocol)
                            session.BudgetInternal = 0;

                        // This setting is only reached when WorkflowDeleteOnLogout is on.
                        // Otherwise stopJobs stays false.
                        if (user.Ewb.WorkflowCancelRunning)
                        {
                            // The remote app will be closed. Set the session as waiting for close to app cookie control 
                            // 'KeepPrintsAfterLogout' doesn't work with eWB for the moment.
                            session.Status = EbxSessionStatus.DeleteWorkflows;
                            Logger.General().Info(device.UniqueIdentifier, "set EbxSessionStatus=" + session.Status + " for " + user.Name);
                            Logger.General().Info(device.UniqueIdentifier, "WorkflowCancelRunning. If there are running workflows, they will be stopped. User=" + username);
                            output["stopJobs"] = true;
                        }
                    }
                    else if(jObject.ContainsKey("isAnyJobRunning") && (bool)jObject["isAnyJobRunning"]==false)
                    {
                        // The user can Quit the eWB app. In cookie control there is a switch that can be enabled if the user
                        // want to keep requests on the device after he gets logout.
                        if(user.AccountingType == UserAccType.Protocol)
                            session.BudgetInternal = 0;
                    }
                }
            }

            return output;
        }
    }
}
