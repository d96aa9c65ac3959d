namespace OXPd.Domain.Statistics
{
	/// <summary>
	/// <para>XML Schema Documentation: Fax Result</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/statistics/2014/06/26")]
	public enum FaxResult
	{
		
		Failed = 0,
		
		Busy = 1,
		
		Partial = 2,
		
		Successful = 3,
		
		Canceled = 4,
	}
}
