namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Sharpness Adjustment</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	public enum SharpnessAdjustment
	{
		
		Value0 = 0,
		
		Value1 = 1,
		
		Value2 = 2,
		
		Value3 = 3,
		
		Value4 = 4,
		
		Other = 5,
	}
}
