/*
 * Builds the protobuf file descriptor that describes the Language enum on first use, so the
 * library can map Language values to their names and numbers for reflection and JSON.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

/// <summary>Holder for reflection information generated from Terminal/draroRa/protos/LanguageEnm.proto</summary>
public static class LanguageEnmReflection {

  #region Descriptor
  /// <summary>File descriptor for Terminal/draroRa/protos/LanguageEnm.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// The static constructor runs before Descriptor is first read, so callers never see the field as
  /// null.
  /// </summary>
  static LanguageEnmReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "Ci1UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvTGFuZ3VhZ2VFbm0ucHJv",
          "dG8SC3RvdWNob25HUlBDKl8KCExhbmd1YWdlEg8KC0xhbmd1YWdlX0RFEAAS",
          "DwoLTGFuZ3VhZ2VfRU4QARIPCgtMYW5ndWFnZV9FUxACEg8KC0xhbmd1YWdl",
          "X0ZSEAMSDwoLTGFuZ3VhZ2VfSVQQBGIGcHJvdG8z"));
    // No dependency descriptors are passed, and the only CLR type registered is the Language enum;
    // this file describes no message types.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DraroRa.Language), }, null));
  }
  #endregion

}
#region Enums

#endregion

#region Messages
#endregion

}

#endregion Designer generated code
