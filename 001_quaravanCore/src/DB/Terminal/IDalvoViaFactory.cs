/*
 * Finds terminals by OID, IP or target queue, and lists them either whole or as a paginated
 * JObject. A terminal is created either from full device details or from just an IP and
 * description. Batch methods take OID lists to change the card profile, apply a string settings
 * map, or delete, and each returns a long. GetOidsForBatchQuery yields such an OID list from
 * paginated parameters.
 */
using quaravan.Core.DB;
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.Core.Web;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB.Terminal;
namespace quaravan.Core.DB.Terminal {
	public interface IDalvoViaFactory {
		IDalvoVia		FindByOID(OID oid);
		IDalvoVia		FindByIp(string ip);
		IDalvoVia		FindOneByTargetqueue(OID targetOid);
		List<IDalvoVia>  GetAllDalvoVias();
		JObject GetAllDalvoVias(IPaginatedListParameters args);
		List<IDalvoVia> GetAllUsingCardProfile(ICardProfile profile);			
		long MultipleChangeCardProfile(List<OID> oids, OID profile);
		IDalvoVia Create(string ip, string softwareVersion, string hardwareVersion, string osVersion, string coproVersion, string serialNumber, string macAddress, string terminalName, string terminalId);
		IDalvoVia Create(string ip, string description);
		long Delete(List<OID> oids);
		List<OID> GetOidsForBatchQuery(IPaginatedListParameters args);
		long MultipleChangeSettings(List<OID> oids, Map<string, string> args);
		void	RemoveTargetQueueFrom(List<OID> queueOids);
	}
}
