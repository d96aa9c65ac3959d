/*
 * Serves the netcard management page's JSON calls: loading one netcard together with the lookup
 * lists its editor needs, listing all netcards, creating, deleting and changing one setting at a
 * time. Each handler reads its inputs from WebRequestArguments, reads or changes objects through
 * the DataBase factories, and returns a JObject. Failures are logged and answered with
 * WebTools.CreateErrorJson. The only state shared between handlers is the log prefix built in the
 * constructor.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Misc;
using quaravan.WebServer.Web.Request;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace quaravan.WebServer.Management.Ajax
{
	/// <summary>
	/// interface for JavaScript requests from netcard ajax page
	/// </summary>
	sealed class AjaxNetcardPage
	{
		//--------------------------------------------------------------------------------
		private string execUser = string.Empty;
		//--------------------------------------------------------------------------------

		public AjaxNetcardPage(ManagementSession session)
		{
			// Log prefix in the form "user - remote address", put at the start of every error and
			// change message so each entry can be traced to a session.
			execUser = session.ExecUser + " - " + session.RemoteAddress;
		}

		#region Management NetcardDetails
		//--------------------------------------------------------------------------------
		public JObject NetcardGetNetcard(WebRequestArguments args)
		{
			OID netcardId = args.GetOID("oid");

			INetcard netcard = DataBase.NetcardFactory.FindByOID(netcardId);
			if (netcard != null)
			{
				JObject answer = new JObject();
				answer.Add("oid", netcard.Oid.ToString());
				answer.Add("ip", netcard.IpAddress);
				answer.Add("description", netcard.Description);
				// A netcard without a card profile sends null, not an empty string.
				answer.Add("cardprofileid", netcard.CardProfileID?.ToString());

				// Every queue returned for the stored virtual queue ids becomes an oid/name pair.
				IEnumerable<JObject> virtualQueueColl = from queue in DataBase.QueueFactory.GetAllForOIDs(netcard.Virtualqueues)
				                                        let queueOid = queue.Oid.ToString()
				                                        let queueName = queue.Name
				                                        select new JObject { { "oid", queueOid }, { "name", queueName } };
				answer.Add("virtualqueues", new JArray(virtualQueueColl));

				answer.Add("targetqueue", netcard.Targetqueue?.ToString());

				// This query is deferred, so the card profiles are only read when the JArray is
				// built further down.
				IEnumerable<JObject> cardProfileColl = from cardprofile in DataBase.CardProfileFactory.GetAll()
				                                       let profileOid = cardprofile.Oid.ToString()
				                                       let profileName = cardprofile.Name
				                                       select new JObject { { "oid", profileOid }, { "name", profileName } };

				JArray directQueues = new JArray();

				// Monitors are loaded once here and matched in memory for every direct queue,
				// rather than looked up per queue.
				List<IMonitor> monitors = DataBase.MonitorFactory.GetAll();
				// Direct and IppDirect queues come first and EbxDirect queues are appended after
				// them, so the list stays grouped by kind.
				List<IQueue> queues = DataBase.QueueFactory.GetAllForTypes(new QueueType[] { QueueType.Direct, QueueType.IppDirect });
                queues.AddRange(DataBase.QueueFactory.GetAllForType(QueueType.EbxDirect));

				foreach (IQueue queue in queues)
				{
					JObject directQueue = new JObject();
					directQueue.Add("oid", queue.Oid.ToString());
					directQueue.Add("name", queue.Name);
					directQueue.Add("type", queue.Type.ToString());
					// Linear search on MonitorID. If no monitor matches, the queue entry has no
					// "monitor" key at all. The break stops after the first match, because adding
					// the same property to a JObject twice would throw.
					foreach (IMonitor monitor in monitors)
					{
						if (monitor.Oid.Equals(queue.MonitorID))
						{
							directQueue.Add("monitor", monitor.HostName);
							break;
						}
					}

					directQueues.Add(directQueue);
				}

				answer.Add("cardprofiles", new JArray(cardProfileColl));
                answer.Add("directQueues", directQueues);
				return answer;
			}

			// Reached only when the id does not resolve to a netcard.
			Logger.Management().Error("[{0}] unknown netcard BsonId '{1}'", execUser, netcardId);
			return WebTools.CreateErrorJson("unknown netcard");
		}
		//--------------------------------------------------------------------------------
		public JObject NetcardGetAll()
		{
			// The flags let the list show incomplete cards: noTargetqueue is true when no target
			// queue is set, and noVirtualQueues is true when the list has 0 entries.
			IEnumerable<JObject> netcardColl = from netcard in DataBase.NetcardFactory.GetAll()
			                                   let netcardOid = netcard.Oid.ToString()
			                                   let ip = netcard.IpAddress
			                                   let noTargetqueue = (netcard.Targetqueue is null)
			                                   let noVirtualQueues = netcard.Virtualqueues.Count < 1
			                                   select new JObject { { "oid", netcardOid }, { "ip", ip }, { "noTargetqueue", noTargetqueue }, { "noVirtualQueues", noVirtualQueues } };
			return new JObject { { "netcards", new JArray(netcardColl) } };
		}
		//--------------------------------------------------------------------------------
		public JObject NetcardCreateNetcard(WebRequestArguments args)
		{
			string netcardIp = args.GetString("ip");
			string netcardDescription = args.GetString("description");

			// IP addresses must be unique, so a netcard is only created when FindByIp finds no
			// match.
			if (null == DataBase.NetcardFactory.FindByIp(netcardIp))
			{
				INetcard newNetcard = DataBase.NetcardFactory.Create(netcardIp, netcardDescription);
				return new JObject()
				{
					{"oid", newNetcard.Oid.ToString()},
				};
			}

			Logger.Management().Error("[{0}] netcard with ip address '{1}' already exists", execUser, netcardIp);
			// The localized message gets the rejected IP filled into its format placeholder.
			return WebTools.CreateErrorJson(string.Format(Core.Misc.Text.GetText("netcard.box.create.netcard.exists"), netcardIp));
		}
		//--------------------------------------------------------------------------------
		public JObject NetcardRemoveNetcard(WebRequestArguments args)
		{
			// A missing id or an unknown netcard is not an error: the reply is always ok, so
			// repeating a delete is harmless.
			string netcardOid = args.GetStringValue("oid");

			if (!string.IsNullOrEmpty(netcardOid))
			{
				INetcard netcard = DataBase.NetcardFactory.FindByOID(DataBase.Oid.Parse(netcardOid));
				if (netcard != null)
				{
					DataBase.NetcardFactory.Delete(new List<OID>() { netcard.Oid });
				}
			}
			return new JObject { { "ok", true } };
		}
		//--------------------------------------------------------------------------------
		public JObject NetcardChangeSetting(WebRequestArguments args)
		{
			OID netcardId = args.GetOID("oid");
			string attrName = args.GetString("name");
			string setstr = args.GetString("value");

			INetcard netcard = DataBase.NetcardFactory.FindByOID(netcardId);
			if (netcard == null)
			{
				Logger.Management().Error("[{0}] unknown netcard BsonId '{1}'", execUser, netcardId);
				return WebTools.CreateErrorJson("unknown netcard");
			}

			// Logged before the attribute name is checked, so an unknown attribute produces both
			// this info entry and the error below.
			Logger.Management().Info("[{0}] netcard '{1}': {2} > '{3}'", execUser, netcard.IpAddress, attrName, setstr);
			switch (attrName)
			{
				case "description":
					netcard.Description = setstr;
					return new JObject() { { "value", netcard.Description } };

				case "cardprofileid":
					// An empty value clears the profile. Any other value is parsed as an object
					// id.
					netcard.CardProfileID = string.IsNullOrEmpty(setstr) ? null : DataBase.Oid.Parse(setstr);
					return new JObject() { { "value", netcard.CardProfileID?.ToString() } };

				case "targetqueue":
					// An empty value or an id with no matching queue both clear the target queue.
					// The reply reads back the stored value, so the client sees null when, for
					// example, a stale queue id was sent.
					if (!string.IsNullOrEmpty(setstr))
					{
						IQueue newTargetQueue = DataBase.QueueFactory.FindByOID(DataBase.Oid.Parse(setstr));
						if (newTargetQueue != null)
						{
							netcard.SetTargetQueue(newTargetQueue);
						}
						else
						{
							netcard.SetTargetQueue(null);
						}
					}
					else
					{
						netcard.SetTargetQueue(null);
					}
					return new JObject() { { "value", netcard.Targetqueue?.ToString() } };

				case "virtualqueues":
					// The value holds a list of queue ids. The reply is rebuilt from the netcard's
					// stored list rather than echoing the input.
					netcard.UpdateVirtualQueues(WebRequestArguments.ParseOidList(setstr));
					IEnumerable<JObject> virtualQueueColl = from queue in DataBase.QueueFactory.GetAllForOIDs(netcard.Virtualqueues)
					                                        let queueOid = queue.Oid.ToString()
					                                        let name = queue.Name
					                                        select new JObject { { "oid", queueOid }, { "name", name } };
					return new JObject { { "value", new JArray(virtualQueueColl) } };

				default:
					// Unknown names change nothing and return an error object.
					Logger.Management().Error("unknown attribute '{0}'", attrName);
					return WebTools.CreateErrorJson("unknown attribute");
			}
		}
		//--------------------------------------------------------------------------------
		#endregion
	}
}
