namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Number Up Count</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	public enum NumberUpCount
	{
		
		OneUp = 0,
		
		TwoUp = 1,
		
		FourUp = 2,
		
		EightUp = 3,
		
		SixteenUp = 4,
		
		ThirtyTwoUp = 5,
		
		Other = 6,
	}
}
