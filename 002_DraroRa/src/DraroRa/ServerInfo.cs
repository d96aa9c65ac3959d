/*
 * Defines a message of a string, a 64-bit integer and two bools, plus ServerInfoReflection. Its
 * static constructor decodes embedded base64 descriptor bytes that import no other descriptors.
 * ServerInfo.Descriptor reads message index 0 from that descriptor. WriteTo and CalculateSize
 * visit the four fields in field-number order and skip any field still at its default (empty
 * string, 0, false). MergeFrom(CodedInputStream) dispatches on wire tags, and unrecognised tags
 * are kept in _unknownFields and written back after the known ones. Clone, Equals and GetHashCode
 * cover the same fields plus the unknown ones.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

  public static partial class ServerInfoReflection {

    #region Descriptor
    /// <summary>
    /// Assigned once in the static constructor, so every read after type initialisation sees the
    /// same descriptor.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static ServerInfoReflection() {
      // Base64 descriptor text in pieces, joined and decoded once; its field numbers must match
      // the constants in ServerInfo.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CixUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU2VydmVySW5mby5wcm90",
            "bxILdG91Y2hvbkdSUEMieAoKU2VydmVySW5mbxIXCg9zb2Z0d2FyZVZlcnNp",
            "b24YASABKAkSEgoKc2VydmVyVGltZRgCIAEoAxIaChJjb25maWd1cmF0aW9u",
            "VmFsaWQYAyABKAgSIQoZYmFja2dyb3VuZEJhbGFuY2VzRW5hYmxlZBgEIAEo",
            "CGIGcHJvdG8z"));
      // The empty array means this descriptor imports no other descriptors; the property names
      // listed are in field-number order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.ServerInfo), global::DraroRa.ServerInfo.Parser, new[]{ "SoftwareVersion", "ServerTime", "ConfigurationValid", "BackgroundBalancesEnabled" }, null, null, null)
          }));
    }
    #endregion

  }

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class ServerInfo : pb::IMessage<ServerInfo>
{
    /// <summary>
    /// Shared parser; each parse begins with a new empty ServerInfo.
    /// </summary>
    private static readonly pb::MessageParser<ServerInfo> _parser = new pb::MessageParser<ServerInfo>(() => new ServerInfo());
    /// <summary>
    /// Null until an unrecognised tag is read; null adds nothing to hash, size or output.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "softwareVersion" field.</summary>
    public const int SoftwareVersionFieldNumber = 1;
    /// <summary>
    /// Starts as the empty string, so SoftwareVersion is never null and the .Length checks work.
    /// </summary>
    private string softwareVersion_ = "";

    /// <summary>Field number for the "serverTime" field.</summary>
    public const int ServerTimeFieldNumber = 2;
    /// <summary>
    /// Zero is the default and is never written; a negative value takes ten bytes on the wire.
    /// </summary>
    private long serverTime_;

    /// <summary>Field number for the "configurationValid" field.</summary>
    public const int ConfigurationValidFieldNumber = 3;
    /// <summary>
    /// False is the default for both bools and is never written, so an explicit false and an unset
    /// value look the same to a reader.
    /// </summary>
    private bool configurationValid_;

    /// <summary>Field number for the "backgroundBalancesEnabled" field.</summary>
    public const int BackgroundBalancesEnabledFieldNumber = 4;
    private bool backgroundBalancesEnabled_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ServerInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 of the message types in ServerInfoReflection.Descriptor.
      get { return global::DraroRa.ServerInfoReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ServerInfo() {
      // Partial hook that runs only if another part of the class implements it.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ServerInfo(ServerInfo other) : this() {
      // Every field is a string or a value type, so copying the fields is already a full copy;
      // strings are immutable and can be shared.
      softwareVersion_ = other.softwareVersion_;
      serverTime_ = other.serverTime_;
      configurationValid_ = other.configurationValid_;
      backgroundBalancesEnabled_ = other.backgroundBalancesEnabled_;
      // Unknown fields are copied as well, so the clone serializes to the same bytes.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ServerInfo Clone() {
      return new ServerInfo(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string SoftwareVersion {
      get { return softwareVersion_; }
      set {
        // CheckNotNull throws on null, so assign an empty string to clear the version.
        softwareVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long ServerTime {
      get { return serverTime_; }
      set {
        serverTime_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool ConfigurationValid {
      get { return configurationValid_; }
      set {
        configurationValid_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool BackgroundBalancesEnabled {
      get { return backgroundBalancesEnabled_; }
      set {
        backgroundBalancesEnabled_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // The as cast makes null or any other type compare unequal.
      return Equals(other as ServerInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ServerInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String comparison here is ordinal and case-sensitive.
      if (SoftwareVersion != other.SoftwareVersion) return false;
      if (ServerTime != other.ServerTime) return false;
      if (ConfigurationValid != other.ConfigurationValid) return false;
      if (BackgroundBalancesEnabled != other.BackgroundBalancesEnabled) return false;
      // Unknown fields take part in equality too.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field. For example, with both bools true the
      // result is 1 ^ 1 ^ 1 = 1, the same as an empty message; this is allowed, since equal hashes
      // need not mean equal messages.
      int hash = 1;
      if (SoftwareVersion.Length != 0) hash ^= SoftwareVersion.GetHashCode();
      if (ServerTime != 0L) hash ^= ServerTime.GetHashCode();
      if (ConfigurationValid != false) hash ^= ConfigurationValid.GetHashCode();
      if (BackgroundBalancesEnabled != false) hash ^= BackgroundBalancesEnabled.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Get message in sort of a JSON notation
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      // JSON-like text for logs and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (SoftwareVersion.Length != 0) {
        // Tag 10 is field 1 << 3 | 2: a length prefix, then the UTF-8 bytes.
        output.WriteRawTag(10);
        output.WriteString(SoftwareVersion);
      }
      if (ServerTime != 0L) {
        // Tag 16 is field 2 << 3 | 0; WriteInt64 writes a varint.
        output.WriteRawTag(16);
        output.WriteInt64(ServerTime);
      }
      if (ConfigurationValid != false) {
        // Tag 24 is field 3 << 3 | 0.
        output.WriteRawTag(24);
        output.WriteBool(ConfigurationValid);
      }
      if (BackgroundBalancesEnabled != false) {
        // Tag 32 is field 4 << 3 | 0.
        output.WriteRawTag(32);
        output.WriteBool(BackgroundBalancesEnabled);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Must equal the bytes WriteTo produces: one tag byte per present field plus its encoded
      // value.
      int size = 0;
      if (SoftwareVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SoftwareVersion);
      }
      if (ServerTime != 0L) {
        // ComputeInt64Size gives the varint length. For example, 300 needs 2 bytes, so the field
        // adds 3.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ServerTime);
      }
      if (ConfigurationValid != false) {
        // A bool is one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (BackgroundBalancesEnabled != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ServerInfo other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // Only non-default values in other are copied, so merging never resets a field here to "", 0
      // or false.
      if (other.SoftwareVersion.Length != 0) {
        SoftwareVersion = other.SoftwareVersion;
      }
      if (other.ServerTime != 0L) {
        ServerTime = other.ServerTime;
      }
      if (other.ConfigurationValid != false) {
        ConfigurationValid = other.ConfigurationValid;
      }
      if (other.BackgroundBalancesEnabled != false) {
        BackgroundBalancesEnabled = other.BackgroundBalancesEnabled;
      }
      // Unknown fields from both sides are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Tags without a case, including a known number sent with another wire type, are kept
            // in _unknownFields.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A field that occurs more than once keeps its last value.
            SoftwareVersion = input.ReadString();
            break;
          }
          case 16: {
            ServerTime = input.ReadInt64();
            break;
          }
          case 24: {
            ConfigurationValid = input.ReadBool();
            break;
          }
          case 32: {
            // ReadBool treats any non-zero varint as true.
            BackgroundBalancesEnabled = input.ReadBool();
            break;
          }
        }
      }
    }

  }

#endregion

}

#endregion Designer generated code
