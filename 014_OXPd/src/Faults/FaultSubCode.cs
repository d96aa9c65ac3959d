namespace OXPd.Faults
{
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/faults/2010/04/14")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/faults/2010/04/14")]
	public enum FaultSubCode
	{
		
		InternalError = 0,
		
		IllegalOperation = 1,
		
		Concurrency = 2,
		
		RequiredElementMissing = 3,
		
		InvalidParameter = 4,
		
		InvalidUIContextId = 5,
		
		UserAuthorizationFailed = 6,
		
		UserAuthenticationFailed = 7,
		
		UnsupportedFeature = 8,
	}
}
