/*
 * Builds the protobuf file descriptor for the SnmpResult enum once, in the static constructor, so
 * that reflection and JSON formatting can find its values by name. The constructor decodes
 * embedded base64 descriptor bytes and passes them to FromGeneratedCode with no dependencies,
 * registering SnmpResult as the only enum and no messages. Descriptor then returns the cached
 * result.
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
public static class SnmpResultEnmReflection {

  #region Descriptor
  /// <summary>File descriptor for Terminal/draroRa/protos/SnmpResultEnm.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  static SnmpResultEnmReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
            "Ci9UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU25tcFJlc3VsdEVubS5w",
            "cm90bxILdG91Y2hvbkdSUEMqkwEKClNubXBSZXN1bHQSFgoSU25tcFJlc3Vs",
            "dF9TVEFSVEVEEAASFQoRU25tcFJlc3VsdF9VUERBVEUQARIWChJTbm1wUmVz",
            "dWx0X1NUT1BQRUQQAhIiCh5Tbm1wUmVzdWx0X1BSSU5URVJfVU5SRUFDSEFC",
            "TEUQAxIaChZTbm1wUmVzdWx0X09USEVSX0VSUk9SEARiBnByb3RvMw=="));
    // SnmpValueInfoReflection lists this Descriptor as a dependency, so this constructor always
    // runs before that file's descriptor is built.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DraroRa.SnmpResult), }, null));
  }
  #endregion

}
#endregion
}

#endregion Designer generated code
