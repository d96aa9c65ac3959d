namespace OXPd.Domain.Options
{
	/// <summary>
	/// <para>XML Schema Documentation: Plex Mode</para>
	/// </summary>
	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("svcutil", "4.6.1055.0")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/domain/options/2017/04/04")]
	public enum PlexMode
	{
		
		Simplex = 0,
		
		Duplex = 1,
		
		Other = 2,
	}
}
