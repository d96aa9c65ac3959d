/*
 * Supplies the descriptor for the PrintJobType enum. The static constructor decodes an embedded
 * base64 descriptor with no dependencies and registers PrintJobType as its only type.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace DraroRa {

/// <summary>Holder for reflection information generated from the print job type proto file</summary>
public static class PrintJobTypeEnmReflection
{
  #region Descriptor
  /// <summary>File descriptor for the print job type proto file</summary>
  public static pbr::FileDescriptor Descriptor
  {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  static PrintJobTypeEnmReflection()
  {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CjFUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvUHJpbnRKb2JUeXBlRW5t",
          "LnByb3RvEgt0b3VjaG9uR1JQQyo9CgxQcmludEpvYlR5cGUSFgoSUHJpbnRK",
          "b2JUeXBlX1BSSU5UEAASFQoRUHJpbnRKb2JUeXBlX1BMT1QQAWIGcHJvdG8z"));
    // Passes null for message types because this descriptor holds just the one enum.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] { typeof(global::DraroRa.PrintJobType), }, null));
  }
  #endregion
}

#region Enums

#endregion

}

#endregion Designer generated code
