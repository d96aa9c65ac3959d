namespace OXPd.Service.Accessories
{
	
	
	/// <summary>
	/// <para>XML Schema Documentation: Accessory Class</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14")]
	public enum AccessoryClass
	{
		
		Unsupported = 0,
		
		Hid = 1,
		
		Ccid = 2,
		
		MassStorage = 3,
	}
	
	/// <summary>
	/// <para>XML Schema Documentation: HID Report Type</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/accessories/2010/04/14")]
	public enum HidReportType
	{
		
		Input = 0,
		
		Output = 1,
		
		Feature = 2,
	}
}
