/*
 * A static constructor builds the protobuf file descriptor that defines the SessionInfoResult
 * enum. It decodes embedded serialized descriptor bytes from base64 and lists no dependency
 * descriptors. The result is exposed through Descriptor.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

public static class SessionInfoResultEnmReflection {

  #region Descriptor
  private static pbr::FileDescriptor descriptor;

  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// This runs once, before the first access to Descriptor, so Descriptor is populated by the time
  /// any caller reads it.
  /// </summary>
  static SessionInfoResultEnmReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CjZUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU2Vzc2lvbkluZm9SZXN1",
          "bHRFbm0ucHJvdG8SC3RvdWNob25HUlBDKrYCChFTZXNzaW9uSW5mb1Jlc3Vs",
          "dBIYChRTZXNzaW9uSW5mb1Jlc3VsdF9PSxAAEiIKHlNlc3Npb25JbmZvUmVz",
          "dWx0X0NBUkRfQkxPQ0tFRBABEiYKIlNlc3Npb25JbmZvUmVzdWx0X0NBUkRf",
          "Tk9UX0FMTE9XRUQQAhIhCh1TZXNzaW9uSW5mb1Jlc3VsdF9DQVJEX0xPQ0tF",
          "RBADEiwKKFNlc3Npb25JbmZvUmVzdWx0X0NBUkRfQUxSRUFEWV9MT0dHRURf",
          "SU4QBBIhCh1TZXNzaW9uSW5mb1Jlc3VsdF9QSU5fVU5LTk9XThAFEiQKIFNl",
          "c3Npb25JbmZvUmVzdWx0X0lEX1BXRF9VTktOT1dOEAYSIQodU2Vzc2lvbklu",
          "Zm9SZXN1bHRfT1RIRVJfRVJST1IQB2IGcHJvdG8z"));
    // It registers SessionInfoResult as the file's single enum type and passes null for messages,
    // because this file declares no message types.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DraroRa.SessionInfoResult), }, null));
  }
  #endregion

}

}
#endregion Designer generated code
