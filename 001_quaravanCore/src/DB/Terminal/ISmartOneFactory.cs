/*
 * Finds SmartOne terminals by OID, IP or target device, and lists them whole, as a paginated
 * JObject, or by card profile. A terminal is created from connection details and REST credentials.
 * Batch card-profile and settings changes take an execUser string and an OID list, which
 * GetOidsForBatchQuery can produce. Other members log out against a device and session with an end
 * balance, and start a thread per terminal.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Web;
using quaravan.ToolBox;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.DB.Terminal {
	public interface ISmartOneFactory {
		ISmartOne		FindByOID(OID oid);
		ISmartOne		FindByIp(string ip);
		List<ISmartOne>  GetAllSmartOnes();
		ISmartOne		FindOneByTargetDevice(OID targetOid);
		JObject GetAllSmartOnes(IPaginatedListParameters args);
		List<ISmartOne> GetAllUsingCardProfile(ICardProfile profile);			
		long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile);
		ISmartOne Create(string ip, string description, int port ,int portSsl, bool enableSsl, string name, string pass);
		long Delete(List<OID> oids);
		List<OID> GetOidsForBatchQuery(IPaginatedListParameters args);
		long MultipleChangeSettings(string execUser, List<OID> oids, Map<string, string> map);
		bool isAssignedToTargetDevice(OID oid);
		void SmartoneLogout(IDevice device, TerminalSession.ITerminalSession terminalSession, int endBalance);
		void StartSmartOneThread(ISmartOne smartOne);
	}
}
