/*
 * Handles the instant-print page's ajax requests for one user. GetInstantPrintQueuesAndPrinters
 * collects the instant-print devices and queues, the configured durations and the user's
 * queue-to-device relations into one JSON "result" object. SetDevicesQueuesForUser parses a posted
 * relation, validates it through the factory, and either stores it for the user or returns an
 * error with the user's stored relation for that queue. Both methods use the user passed to the
 * constructor.
 */
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.DB.InstantPrint;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;

namespace quaravan.WebServer.Userportal.Ajax {
	/// <summary>
	/// ajax commands zur instant print seite
	/// </summary>
	class AjaxInstantPrintPage {

		/// <summary>
		/// User whose Oid scopes the relations that are read and written.
		/// </summary>
		private IUser user;
		/// <summary>
		/// konstruktor
		/// </summary>
		/// <param name="user">user</param>
		/// <param name="language">sprache</param>
		public AjaxInstantPrintPage( IUser user, Lang language ) {
			this.user = user;
		}

		/// <summary>
		/// Gibt alle Queues und alle Printers zurück in einem Json Array
		/// </summary>
		public JObject GetInstantPrintQueuesAndPrinters( WebRequestArguments args ) {
			JObject json = new JObject();
			JObject result = new JObject();

			List<IDevice> devicesFromDb = DataBase.DeviceFactory.GetAllInstantPrintAllowed();

			List<IQueue> queuesFromDb = DataBase.QueueFactory.GetAllInstantPrintAllowed();

			JArray devices = new JArray();
			JArray queues = new JArray();
			JArray queueDeviceRelationsJArray = new JArray();
			// Decides whether the "ip" field is exposed for each device.
			bool showIp = Core.App.Config.UserportalInstantPrintShowIp;
			devicesFromDb.ForEach( device => {
				JObject deviceObj = new JObject();
				deviceObj.Add( "id", device.Oid.ToString() );
				// The IP is added when the config flag is set or the description is null or empty,
				// so a device without a description still has an identifying value.
				if(showIp || string.IsNullOrEmpty(device.Description)) {
					deviceObj.Add("ip", device.IpAddress);
				}
				deviceObj.Add("description", device.Description);
				devices.Add(deviceObj);
			} );

			// Queues use the same id/description shape as devices, with the queue name as the
			// description.
			queuesFromDb.ForEach( queue => {
				JObject deviceObj = new JObject();
				deviceObj.Add( "id", queue.Oid.ToString() );
				deviceObj.Add( "description", queue.Name );
				queues.Add( deviceObj );
			} );


			var availableDurations = DataBase.InstantPrintConfigFactory.GetDurations();
			JArray durations = new JArray();
			// Each duration is sent as its raw value and as a unit string from
			// InstantPrintDurationHelper.
			availableDurations.ForEach( duration => {
				JObject json1= new JObject();
				json1.Add( "duration_value", duration );
				json1.Add( "duration_string", InstantPrintDurationHelper.AsUnitString( duration,true ) );
				durations.Add( json1 );
			} );

			var queueDeviceRelations = DataBase.InstantPrintFactory.GetQueueDeviceRelationsForUser( user.Oid, false );
			queueDeviceRelations.ForEach(relation => {
				JObject json1 = new JObject();
				json1.Add( "queue_id", relation.QueueId.ToString() );
				json1.Add( "device_id", relation.DeviceId.ToString() );
				json1.Add( "duration", relation.Duration );
				json1.Add( "end_time", relation.EndTime );
				queueDeviceRelationsJArray.Add(json1);
			} );

			result.Add( "queues", queues );
			result.Add( "devices", devices );
			result.Add( "durations", durations );
			result.Add("preset_queue_device_relations", queueDeviceRelationsJArray);
			// Server time uses the server's local clock.
			result.Add("server_time", DateTime.Now);
			json.Add( "result", result );
			return json;
		}

		/// <summary>
		/// ordnet eine queue einen device für ein benutzer zu und aktualisiert die duration und end_time
		/// </summary>
		public JObject SetDevicesQueuesForUser( WebRequestArguments args ) {
			// The "response" argument holds the relation as a JSON string, which is parsed before
			// the relation is built.
			string json = args.GetStringValue( "response" );
			Core.InstanPrint.IQueueDeviceRelation relation = new Core.InstanPrint.InstantPrintQueueToDevice( WebRequestArguments.ParseJson( json ) );

			if(!DataBase.InstantPrintFactory.IsValidQueueDeviceRelation(relation)) {
				JObject json1 = WebTools.CreateErrorJson("Fehler bei der Eingabe");

				// On invalid input, the user's stored relation for the same queue is loaded. Its
				// values are attached to the error so the caller receives them.
				var queueDeviceRelation = DataBase.InstantPrintFactory.GetQueueDeviceRelationsForUserAndQueue(user.Oid, relation.QueueId, true);

				json1.Add( "queue_id", queueDeviceRelation.QueueId.ToString() );
				json1.Add( "device_id", queueDeviceRelation.DeviceId.ToString() );
				json1.Add( "duration", queueDeviceRelation.Duration );
				json1.Add( "end_time", queueDeviceRelation.EndTime );
				return json1;
			} else {
				JObject json1 = new JObject();
				DataBase.InstantPrintFactory.AddOrUpdateQueueDeviceRelationForUser(user.Oid, relation);
				// The null reference check runs before IsNull so a missing DeviceId is not
				// dereferenced. Without a device, an empty object is returned after the save.
				if(!ReferenceEquals(relation.DeviceId, null) && !relation.DeviceId.IsNull) {
					json1.Add( "new_end_time", relation.EndTime );
				}
				return json1;
			}
		}
	}
}
