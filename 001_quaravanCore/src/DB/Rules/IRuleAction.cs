/*
 * A rule action is a RuleActionType paired with a string value, and both can be set.
 */
using quaravan.ToolBox.Misc;
using System;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace quaravan.Core.DB.Rules
{
	public interface IRuleAction
	{
		RuleActionType Type { get; set; }
		string		Value { get; set; }
	}
}
