namespace quaravan.Solvimex.Connector.OpenPlatform
{
    #pragma warning disable 1591
    #pragma warning disable 419

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.Xml.Serialization.XmlTypeAttribute (Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common", IncludeInSchema=false)]
    public enum ItemChoiceType
    {

        LocalQuota,

        NetworkQuota,
    }

    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration", IncludeInSchema=false)]
    public enum ItemChoiceType1
    {

        EncodeType,

        Password,
    }


    #pragma warning restore 1591
    #pragma warning restore 419
}
