/*
 * Builds the protobuf file descriptor for the SnmpValues message, which SnmpValueInfo uses as
 * field 2, once, in the static constructor. The constructor decodes the embedded base64 descriptor
 * bytes and builds the FileDescriptor with no dependencies. It then registers SnmpValues with its
 * Parser and fourteen property names, from CopySmallBW to PlotterSquare. Descriptor returns the
 * cached result.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {
#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public static class SnmpValuesReflection {

  #region Descriptor
  /// <summary>File descriptor for Terminal/draroRa/protos/SnmpValues.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  static SnmpValuesReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
            "CixUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU25tcFZhbHVlcy5wcm90",
            "bxILdG91Y2hvbkdSUEMiwQIKClNubXBWYWx1ZXMSEwoLY29weVNtYWxsQlcY",
            "ASABKAUSEwoLY29weUxhcmdlQlcYAiABKAUSFAoMcHJpbnRTbWFsbEJXGAMg",
            "ASgFEhQKDHByaW50TGFyZ2VCVxgEIAEoBRIWCg5jb3B5U21hbGxDb2xvchgF",
            "IAEoBRIWCg5jb3B5TGFyZ2VDb2xvchgGIAEoBRIXCg9wcmludFNtYWxsQ29s",
            "b3IYByABKAUSFwoPcHJpbnRMYXJnZUNvbG9yGAggASgFEhEKCXNjYW40bWFp",
            "bBgJIAEoBRIUCgxzY2FuNG5ldHdvcmsYCiABKAUSDwoHc2VuZGZheBgLIAEo",
            "BRISCgpyZWNlaXZlZmF4GAwgASgFEhYKDnBsb3R0ZXJSdW5uaW5nGA0gASgF",
            "EhUKDXBsb3R0ZXJTcXVhcmUYDiABKAViBnByb3RvMw==",
            ""));
    // Reflection pairs property names with descriptor fields by position, so the array order must
    // match the field order in the bytes. SnmpValueInfoReflection depends on this Descriptor, so
    // this constructor runs before that one completes.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.SnmpValues), global::DraroRa.SnmpValues.Parser, new[]{ "CopySmallBW", "CopyLargeBW", "PrintSmallBW", "PrintLargeBW", "CopySmallColor", "CopyLargeColor", "PrintSmallColor", "PrintLargeColor", "Scan4Mail", "Scan4Network", "Sendfax", "Receivefax", "PlotterRunning", "PlotterSquare" }, null, null, null)
        }));
  }
  #endregion

}
#endregion
}
#endregion Designer generated code
