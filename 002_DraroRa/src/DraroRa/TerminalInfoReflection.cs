/*
 * Builds the protobuf file descriptor for the TerminalInfo message once, in a static constructor,
 * and exposes it through Descriptor. It registers the TerminalInfo type and its Parser with nine
 * property names, which must follow the descriptor's field order.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

  /// <summary>
  /// HOLDER FOR REFLECTION GENERATED CODE
  /// </summary>
  public static class TerminalInfoReflection {

    #region Descriptor
    /// <summary>File descriptor for Terminal/draroRa/protos/TerminalInfo.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static TerminalInfoReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci5UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvVGVybWluYWxJbmZvLnBy",
            "b3RvEgt0b3VjaG9uR1JQQyLRAQoMVGVybWluYWxJbmZvEhcKD3NvZnR3YXJl",
            "VmVyc2lvbhgBIAEoCRIXCg9oYXJkd2FyZVZlcnNpb24YAiABKAkSEQoJb3NW",
            "ZXJzaW9uGAMgASgJEhQKDGNvcHJvVmVyc2lvbhgEIAEoCRIUCgxzZXJpYWxO",
            "dW1iZXIYBSABKAkSEgoKbWFjQWRkcmVzcxgGIAEoCRISCgp0ZXJtaW5hbElw",
            "GAcgASgJEhQKDHRlcm1pbmFsTmFtZRgIIAEoCRISCgp0ZXJtaW5hbElkGAkg",
            "ASgJYgZwcm90bzM="));
      // Takes no dependency files. The nine names, from SoftwareVersion to TerminalId, link each
      // property to the descriptor field at the same position.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.TerminalInfo), global::DraroRa.TerminalInfo.Parser, new[]{ "SoftwareVersion", "HardwareVersion", "OsVersion", "CoproVersion", "SerialNumber", "MacAddress", "TerminalIp", "TerminalName", "TerminalId" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
