/*
 * Applies a batch of print results that a client posts as a JSON array. Each entry's job is looked
 * up by JobId, and its print status and any error are stored. Printed jobs on devices whose
 * privacy setting is NotToStore are deleted, and failed single prints have their single-print
 * state reset for that device and user. Entries whose job or print data cannot be found are only
 * logged.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace quaravan.Core.Client
{
	public class PrintResponse
	{
		public PrintJobStatus Status { get; set; }
		public String JobId { get; set; }
		public String Error { get; set; }

		public static void PrintResponseEvent( String body )
		{
			// Each array element becomes one PrintResponse, and entries are handled independently
			// in array order.
			List<PrintResponse> responses = JsonConvert.DeserializeObject<List<PrintResponse>>( body );
			foreach ( PrintResponse r in responses )
			{
				Logger.General().Info( r.JobId, "Status=" + r.Status.ToString() + " Error=" + r.Error );

				IJob job = DataBase.JobFactory.FindByJobId( r.JobId );
				if ( job != null && job.PrintOrNull != null )
				{
					job.PrintOrNull.Status = r.Status;
					// An empty or missing error leaves the earlier LastError in place rather than
					// clearing it.
					if ( !String.IsNullOrEmpty( r.Error ) )
					{
						job.PrintOrNull.LastError = r.Error;
					}

					// The device is looked up once before the status checks because both the
					// privacy deletion and the single-print reset need it. It may be null, and
					// each branch checks for that.
					IDevice device = DataBase.DeviceFactory.FindByOID( job.PrintOrNull.DeviceID );

					if ( r.Status == PrintJobStatus.Printed )
					{
						Logger.General().Info( r.JobId, "Job successfully printed." );

						// Setting exists for feature: a locked/unlocked a kiosk client during a popup
						// for selected queues. After popup, this print job will not be stored for contigent accounting
						if ( device != null && device.EbxOrNull != null && device.EbxOrNull.LogDataPrivacySetting == LogDataPrivacy.NotToStore )
						{
							DataBase.JobFactory.Delete( job );
							Logger.General().Info( r.JobId, "LogDataPrivacy.NotToStore enabled for " + device.UniqueIdentifier + " Job deleted" );
						}
					}

					// Kiosk device and Single print
					if ( r.Status == PrintJobStatus.Error && job.PrintOrNull.EwbSinglePrint )
					{
						IUser jobDataUser = DataBase.UserFactory.FindByOID( job.UserOid );

						if ( jobDataUser != null && device != null )
						{
							DataBase.JobFactory.ResetEwbSinglePrint( device, jobDataUser, "ClientService printResponse. Error at job (" + job.JobId + ") " + r.Error );
						}
					}
				}
				else if ( job != null && job.PrintOrNull == null )
				{
					Logger.General().Warning( r.JobId, "Can't set printResponse. job.PrintOrNull = null" );
				}
				else
				{
					Logger.General().Warning( r.JobId, "Can't set printResponse. job = null" );
				}
			}
		}
	}
}
