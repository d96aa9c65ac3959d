/*
 * Supplies the descriptor for the PrintJobStatus enum. A static constructor decodes an embedded
 * base64 serialized descriptor that has no dependencies, and registers PrintJobStatus as its
 * single enum type. Descriptor returns the result.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace DraroRa {

/// <summary>Holder for reflection information generated from the print job status proto file</summary>
public static class PrintJobStatusEnmReflection
{
  #region Descriptor
  /// <summary>File descriptor for the print job status proto file</summary>
  public static pbr::FileDescriptor Descriptor
  {
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned once by the static constructor before Descriptor is first read.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  static PrintJobStatusEnmReflection()
  {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CjNUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvUHJpbnRKb2JTdGF0dXNF",
          "bm0ucHJvdG8SC3RvdWNob25HUlBDKsUBCg5QcmludEpvYlN0YXR1cxIiCh5Q",
          "cmludEpvYlN0YXR1c19BTkFMWVpFX1BFTkRJTkcQABIcChhQcmludEpvYlN0",
          "YXR1c19QUklOVEFCTEUQARIeChpQcmludEpvYlN0YXR1c19TRU5UX1RPX01G",
          "UBACEhsKF1ByaW50Sm9iU3RhdHVzX1BSSU5USU5HEAMSGgoWUHJpbnRKb2JT",
          "dGF0dXNfUFJJTlRFRBAEEhgKFFByaW50Sm9iU3RhdHVzX0VSUk9SEAViBnBy",
          "b3RvMw=="));
    // Passes an empty dependency array and null for message types, since this descriptor declares
    // only the enum.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] { typeof(global::DraroRa.PrintJobStatus), }, null));
  }
  #endregion
}

#region Enums

#endregion

}

#endregion Designer generated code
