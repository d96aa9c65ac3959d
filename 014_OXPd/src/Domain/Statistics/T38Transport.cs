namespace OXPd.Domain.Statistics
{
	/// <summary>
	/// <para>XML Schema Documentation: T38Transport</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
	public enum T38Transport
	{
		
		TCP = 0,
		
		UDP = 1,
	}
}
