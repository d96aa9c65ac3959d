/*
 * A rule condition is a RuleConditionType and a string value, and both can be set.
 */
using quaravan.ToolBox.Misc;
using System;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
namespace quaravan.Core.DB.Rules
{
	public interface IRuleCondition
	{
		RuleConditionType	Type { get; set; }
		string						  Value { get; set; }
	}
}
