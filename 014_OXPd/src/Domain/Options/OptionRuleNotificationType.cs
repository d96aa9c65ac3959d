namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Option Rule Notification Type</para>
	/// </summary>
	public enum OptionRuleNotificationType
	{
		
		/// <summary>
		/// Zero is the default of an unset field, so a notification of a kind this enum lacks reads
		/// as UnknownNotification.
		/// </summary>
		UnknownNotification = 0,
		
		/// <summary>
		/// Values 1 to 4 name what a rule did to an option: flagged a conflict, disabled it, forced
		/// it, or narrowed its possible values.
		/// </summary>
		OptionConflict = 1,
		
		OptionDisabled = 2,
		
		OptionForceSet = 3,
		
		OptionPossibleValues = 4,
	}
}
