namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Option Conflict Type</para>
	/// </summary>
	public enum OptionRuleConflictType
	{
		
		/// <summary>
		/// Zero is the value a field takes when it was never set, so a conflict of an unmapped kind
		/// reads as UnknownConflict.
		/// </summary>
		UnknownConflict = 0,
		
		/// <summary>
		/// Range, StringLength, RegularExpression and ValidValue name the kind of limit an option
		/// value broke.
		/// </summary>
		Range = 1,
		
		StringLength = 2,
		
		RegularExpression = 3,
		
		ValidValue = 4,
	}
}
