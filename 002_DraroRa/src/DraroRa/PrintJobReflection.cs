/*
 * Builds and caches the reflection descriptor for the file that defines the PrintJob message. The
 * static constructor runs once, decodes embedded Base64 bytes into a FileDescriptor and links it
 * to the three enum descriptor files it depends on. It also binds the PrintJob type with its
 * parser and property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace DraroRa {

  /// <summary>Holder for reflection information generated from Terminal/draroRa/protos/PrintJob.proto</summary>
  public static class PrintJobReflection {

    #region Descriptor
    /// <summary>File descriptor for Terminal/draroRa/protos/PrintJob.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// This field is set only by the static constructor, which the runtime runs before any use of
    /// Descriptor, so readers always get the built value.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static PrintJobReflection() {
      // The concatenated Base64 text decodes into the serialized descriptor bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CipUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvUHJpbnRKb2IucHJvdG8S",
            "C3RvdWNob25HUlBDGjFUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvUHJp",
            "bnRKb2JUeXBlRW5tLnByb3RvGjNUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90",
            "b3MvUHJpbnRKb2JTdGF0dXNFbm0ucHJvdG8aLVRlcm1pbmFsL3RvdWNob25H",
            "cnBjL3Byb3Rvcy9QbG90VW5pdEVubS5wcm90byKbAwoIUHJpbnRKb2ISDQoF",
            "am9iSWQYASABKAkSKgoHam9iVHlwZRgCIAEoDjIZLnRvdWNob25HUlBDLlBy",
            "aW50Sm9iVHlwZRIuCglqb2JTdGF0dXMYAyABKA4yGy50b3VjaG9uR1JQQy5Q",
            "cmludEpvYlN0YXR1cxIPCgdkb2NOYW1lGAQgASgJEhYKDnByaW50VGltZXN0",
            "YW1wGAUgASgDEhEKCXRlYW1QcmludBgGIAEoCBIVCg1kZWxldGVFbmFibGVk",
            "GAcgASgIEhQKDHBhZ2VzU21hbGxCVxgIIAEoBRIXCg9wYWdlc1NtYWxsQ29s",
            "b3IYCSABKAUSFAoMcGFnZXNMYXJnZUJXGAogASgFEhcKD3BhZ2VzTGFyZ2VD",
            "b2xvchgLIAEoBRIUCgxhbW91bnRDb3BpZXMYDCABKAUSDgoGZHVwbGV4GA0g",
            "ASgIEicKCHBsb3RVbml0GA4gASgOMhUudG91Y2hvbkdSUEMuUGxvdFVuaXQS",
            "EQoJcGxvdFNpemVYGA8gASgFEhEKCXBsb3RzaXplWRgQIAEoBWIGcHJvdG8z"));
      // Reading the dependency descriptors first forces their own static setup to run. The
      // property-name array must list PrintJob's properties in the same order as the message's
      // fields in the decoded descriptor.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DraroRa.PrintJobTypeEnmReflection.Descriptor, global::DraroRa.PrintJobStatusEnmReflection.Descriptor, global::DraroRa.PlotUnitEnmReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.PrintJob), global::DraroRa.PrintJob.Parser, new[]{ "JobId", "JobType", "JobStatus", "DocName", "PrintTimestamp", "TeamPrint", "DeleteEnabled", "PagesSmallBW", "PagesSmallColor", "PagesLargeBW", "PagesLargeColor", "AmountCopies", "Duplex", "PlotUnit", "PlotSizeX", "PlotsizeY" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
