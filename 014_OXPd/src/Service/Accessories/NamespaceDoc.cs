/*
 * Declares an empty internal class with no fields, methods or behavior.
 */
namespace OXPd.Service.Accessories {
    using System.Xml.Serialization;
    
    
    internal class NamespaceDoc {
    }
}
