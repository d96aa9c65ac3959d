/*
 * A static constructor builds the protobuf file descriptor for SessionNotification from embedded
 * base64-encoded descriptor bytes. Building it requires four other descriptors, and the message's
 * CLR type, parser and property names are tied into the result.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

public static class SessionNotificationReflection {

  #region Descriptor
  private static pbr::FileDescriptor descriptor;

  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// Reading each dependency's Descriptor property triggers that class's own static constructor
  /// first. This ensures the referenced types are already described when this file is built.
  /// </summary>
  static SessionNotificationReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CjVUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU2Vzc2lvbk5vdGlmaWNh",
          "dGlvbi5wcm90bxILdG91Y2hvbkdSUEMaPFRlcm1pbmFsL3RvdWNob25HcnBj",
          "L3Byb3Rvcy9TZXNzaW9uTm90aWZpY2F0aW9uVHlwZUVubS5wcm90bxo6VGVy",
          "bWluYWwvdG91Y2hvbkdycGMvcHJvdG9zL1Nlc3Npb25Ob3RpZmljYXRpb25f",
          "U25tcC5wcm90bxpEVGVybWluYWwvdG91Y2hvbkdycGMvcHJvdG9zL1Nlc3Np",
          "b25Ob3RpZmljYXRpb25fTG9nb3V0QnlTZXJ2ZXIucHJvdG8aPVRlcm1pbmFs",
          "L3RvdWNob25HcnBjL3Byb3Rvcy9TZXNzaW9uTm90aWZpY2F0aW9uX1BheVNj",
          "YW4ucHJvdG8ihgIKE1Nlc3Npb25Ob3RpZmljYXRpb24SPgoQbm90aWZpY2F0",
          "aW9uVHlwZRgBIAEoDjIkLnRvdWNob25HUlBDLlNlc3Npb25Ob3RpZmljYXRp",
          "b25UeXBlEjMKBHNubXAYAiABKAsyJS50b3VjaG9uR1JQQy5TZXNzaW9uTm90",
          "aWZpY2F0aW9uX1NubXASPwoGbG9nb3V0GAMgASgLMi8udG91Y2hvbkdSUEMu",
          "U2Vzc2lvbk5vdGlmaWNhdGlvbl9Mb2dvdXRCeVNlcnZlchI5CgdwYXlTY2Fu",
          "GAQgASgLMigudG91Y2hvbkdSUEMuU2Vzc2lvbk5vdGlmaWNhdGlvbl9QYXlT",
          "Y2FuYgZwcm90bzM="));
    // The property-name array must follow the message's field order in the descriptor bytes,
    // because the library maps each field to a property by position. The nulls mean the message
    // has no oneofs and no nested types.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::DraroRa.SessionNotificationTypeEnmReflection.Descriptor, global::DraroRa.SessionNotificationSnmpReflection.Descriptor, global::DraroRa.SessionNotificationLogoutByServerReflection.Descriptor, global::DraroRa.SessionNotificationPayScanReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.SessionNotification), global::DraroRa.SessionNotification.Parser, new[]{ "NotificationType", "Snmp", "Logout", "PayScan" }, null, null, null)
        }));
  }
  #endregion

}

}
#endregion Designer generated code
