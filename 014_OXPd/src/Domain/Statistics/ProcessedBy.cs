namespace OXPd.Domain.Statistics
{
	/// <summary>
	/// <para>XML Schema Documentation: Processed By</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
	public enum ProcessedBy
	{
		
		Device = 0,
		
		DSS = 1,
		
		Other = 2,
	}
}
