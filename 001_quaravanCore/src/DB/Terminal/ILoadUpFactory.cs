/*
 * Finds LoadUp terminals by OID or IP and lists all of them or those using a given card profile. A
 * terminal is created from an IP and description, and OID batches are deleted or moved to another
 * card profile along with an execUser string.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;
using quaravan.Core.DB;

namespace quaravan.Core.DB.Terminal {
	public interface ILoadUpFactory {
		ILoadUp		FindByOID(OID oid);
		ILoadUp		FindByIp(string ip);
		
		List<ILoadUp> GetAllLoadUps();

		List<ILoadUp> GetAllUsingCardProfile(ICardProfile profile);			
		
		long MultipleChangeCardProfile(string execUser, List<OID> oids, OID profile);
		
		ILoadUp Create(string ip, string description);
		
		long Delete(List<OID> oids);
	}
}
