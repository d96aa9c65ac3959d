namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Number Up Direction</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	public enum NumberUpDirection
	{
		
		ToBottomToLeft = 0,
		
		ToBottomToRight = 1,
		
		ToLeftToBottom = 2,
		
		ToLeftToTop = 3,
		
		ToRightToBottom = 4,
		
		ToRightToTop = 5,
		
		ToTopToLeft = 6,
		
		ToTopToRight = 7,
		
		Other = 8,
	}
}
