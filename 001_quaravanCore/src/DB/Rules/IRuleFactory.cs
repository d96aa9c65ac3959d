/*
 * Creates rules from a name, a condition type and value, and an action type and value, and finds,
 * lists and deletes them. Users and queues each have separate Applier and Action delete methods,
 * while departments have only an Applier one, and all of them take OID lists. A rule script is
 * kept as one string, with InitScript, WriteScript and ReadScript acting on it.
 */
using quaravan.Core.DB.NestedBson;
using quaravan.ToolBox.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using quaravan.Core.Web;
namespace quaravan.Core.DB.Rules
{
	public interface IRuleFactory
	{
		IRule Create(string name, RuleConditionType condition, string conditionValue, RuleActionType action, string ruleActionValue);
		IRule FindByOID(OID oid); 
		IRule FindByName(string name); 
		long Delete(List<OID> oids);
		long DeleteUserIdsApplier(List<OID> usersIds);
		long DeleteUserIdsAction(List<OID> userOids);
		long DeleteQueueIdsAction(List<OID> queueIds);
		long DeleteQueueIdsApplier(List<OID> queueIds);
		long DeleteDepartmentIdsApplier(List<OID> departmentIds);
		List<IRule> GetAll();
		void InitScript();
		void WriteScript(string script);
		string ReadScript();
		JObject GetRulesForManagement(IPaginatedListParameters args);
	}
}
