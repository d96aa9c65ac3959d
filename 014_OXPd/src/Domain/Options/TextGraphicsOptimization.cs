namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Image Type</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	public enum TextGraphicsOptimization
	{
		
		Text = 0,
		
		Mixed = 1,
		
		Graphic = 2,
		
		Photograph = 3,
		
		AutoDetect = 4,
		
		Other = 5,
	}
}
