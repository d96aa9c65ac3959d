#if !COMMAND_LINE_TOOL
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;


namespace quaravan.Core.Client
{
	// This class is needed because other programs need to know the format of the data which is messaged in different processes
	public class NewJob
	{
		public static JObject NewJobEvent(JObject data)
		{
         string jobSendingHost = string.Empty;
         string log = string.Empty;

         try
			{
				quaravan.ToolBox.Misc.PrintJobInfo printJobData = data.ToObject<quaravan.ToolBox.Misc.PrintJobInfo>();
            jobSendingHost = printJobData.SendingHost;
            string username = printJobData.Pjl.UserName;

            // important for e-mail accounting with locked queue
            if ( Config.ClientNewJobUseLoggedInUserName && !String.IsNullOrEmpty( printJobData.JobOwner ) )
            {
					// Sometimes the username is in PJL with different cases, so we should prefer the username which is used for the login
					username = printJobData.JobOwner;
					Logger.General().Info( jobSendingHost, "Using owner as username" );
            }

            if ( printJobData.DocumentName.StartsWith( "\"" ) )
					printJobData.DocumentName = printJobData.DocumentName.Substring( 1 );
            if ( printJobData.DocumentName.EndsWith( "\"" ) )
					printJobData.DocumentName = printJobData.DocumentName.Substring( 0, printJobData.DocumentName.Length - 1 );

				// Only for client log
				log = "id=" + printJobData.ClientId + " user=" + username + " documentName=" + printJobData.DocumentName;

            Logger.General().Info( jobSendingHost, "NewJob " + log );

            // Find Queue
            IQueue queue = DataBase.QueueFactory.FindByName( printJobData.QueueName, true );
				if ( queue == null )
				{
					EventLogger.Error( "event.client.new_job.error.queue", printJobData.QueueName, log );
					return new JObject() { { "delete", true } };
				}

				if ( Config.RadiusUsage )
				{
					try
					{
						string domainName = Util.Radius.ConvertDomainNameToRadiusName( printJobData.Pjl.DomainName );

						if ( username != null )
						{
							username = username + "@" + domainName;
						}
						else
						{
							username = printJobData.Pjl.UserName + "@" + domainName;
						}

						Logger.General().Info( jobSendingHost, "Radius. Using pjlUserName@domainName as username (" + username + ")" );
					}
					catch ( Util.Radius.RadiusDomainConvertException ex )
					{
						string msg = String.Format( "Radius. DomainName == '{0}'. Job will be deleted. Owner='{1}' PjlUsername='{2}' DocumentName='{3}'", ex.WrongDomainName, printJobData.Pjl.UserName, printJobData.JobOwner, printJobData.DocumentName );
						Logger.General().Error( jobSendingHost, msg );
						EventLogger.Error( "event.new_print_job", msg );
						return new JObject() { { "delete", true } };
					}
				}

            // Authenticate User
            IUser user = null;
            IJob popupUnknownUserJob = null;
            try
            {
               quaravan.Core.Auth.Authentication auth = new quaravan.Core.Auth.Authentication();
               user = auth.AuthenticateByName( username, false );
            }
            catch(AuthException e)
            {
               // Some error at user authentification, so maybe display error, delete job
               if ( Config.StartPopupServer && Config.PopupAssignUnknownJobs && ( Config.UnknownUserPopupType == PopupType.Username || Config.UnknownUserPopupType == PopupType.UsernamePassword || Config.UnknownUserPopupType == PopupType.UsernamePasswordProject ) )
                  {
                     // Creates a user named after the job for popups like "WithCode" and "No user known"
                     string tempJobHolder = CreatorType.CLIENT_SERVICE.ToString() + "_" + Guid.NewGuid().ToString();
                     IUser tempUserWhichHoldsTheJobSoThatThePopupCanBeConfigured = DataBase.UserFactory.Create( tempJobHolder, UserCreatorType.POPUP );

						// in order to create the popup, a job must be created but not be associated with the job, because no user is known yet
						// this job then gets associated with the temporary user, which will be reassigned to a real user when the popup is handled
						popupUnknownUserJob = DataBase.JobFactory.Create( tempUserWhichHoldsTheJobSoThatThePopupCanBeConfigured, queue, printJobData, CreatorType.CLIENT_SERVICE, false );

						// BEGIN create user for popup job depending on string JobId
						user = DataBase.UserFactory.Create( CreatorType.CLIENT_SERVICE.ToString() + "_" + printJobData.SendingHost + "_" + popupUnknownUserJob.JobId, UserCreatorType.POPUP );
						user.PopupUnknownUserJobId = popupUnknownUserJob.JobId;
						user.PopupType = Config.UnknownUserPopupType;
						user.Login.Type = LoginType.Internal;
						user.Login.Password = Tools.GetUniqueKey( 16 ); // this password will never be used
						user.AccountingType = UserAccType.None;
						user.IsActivated = false;
						// END create user for popup job
						popupUnknownUserJob.ChangeUser( user );
						popupUnknownUserJob.PopupType = Config.UnknownUserPopupType;

						Logger.General().Info( jobSendingHost, CreatorType.CLIENT_SERVICE.ToString() + " Created job for " + popupUnknownUserJob.UserName );

                     // delete temporary holder user at DB
                     List<OID> tempUserOids = new List<OID>();
                     tempUserOids.Add( tempUserWhichHoldsTheJobSoThatThePopupCanBeConfigured.Oid );
                     DataBase.UserFactory.Delete( tempUserOids, "UserFactory" );
                  }
                  else
                  {
                     Logger.General().Info( jobSendingHost, "Can't authenticate username '{0}'. ex: {1}", username, e );
                     EventLogger.Error( "event.new_print_job", String.Format( "Username '{0}'. Exception {1}", username, e.Message ) );
                  }
                  
            }
            catch(Exception e)
            {
               Logger.General().Info( jobSendingHost, "Can't authenticate username '{0}'. ex: {1}", username, e );
               EventLogger.Error( "event.new_print_job", String.Format( "Username '{0}'. Exception {1}", username, e.Message ) );
            }

            if ( user == null )
				{
					return new JObject() { { "delete", true } };
				}

				// Create job now, virtual job if login by external server is supported
				CreatorType creator = CreatorType.CLIENT_SERVICE;

				IJob job = popupUnknownUserJob != null ? popupUnknownUserJob : DataBase.JobFactory.Create( user, queue, printJobData, creator, false );
				if ( Installation.ProVersion && Config.RulesActivated && job != null && queue != null )
				{
					if ( queue.Type == QueueType.Virtual || queue.Type == QueueType.IppVirtual )
					{
						if ( job.RuleCounter == 0 )
						{
							Rules.PythonScript.InvokeFor( DataBase.JobFactory.FindByOID( job.Oid ) );
						}
					}
				}

            Logger.General().Info( jobSendingHost, "New Virtual Job (" + job.JobId + ") created" );

            return new JObject() { { "newJobId", job.JobId } };
			}
			catch ( Exception ex )
			{
				Logger.System().Error( ex );
				EventLogger.Error( "event.client.new_job.error", "SendingHost=" + jobSendingHost + " Job=" + log + " Error=" + ex.Message );
			}

			return new JObject() { { "delete", true } };
		}
	}
}
#endif
