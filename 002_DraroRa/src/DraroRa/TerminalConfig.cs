/*
 * Defines a protobuf message holding a single default language, plus the static reflection class
 * that builds its descriptor. The descriptor depends on the one for the Language enum, so building
 * it first triggers LanguageEnmReflection. The message writes, sizes, hashes and merges
 * DefaultLang only when it differs from Language.De. Fields that are not recognized on input are
 * kept in _unknownFields and re-emitted by WriteTo.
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
  public static class TerminalConfigReflection {

    #region Descriptor
    /// <summary>File descriptor for Terminal/draroRa/protos/TerminalConfig.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static TerminalConfigReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CjBUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvVGVybWluYWxDb25maWcu",
            "cHJvdG8SC3RvdWNob25HUlBDGi1UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90",
            "b3MvTGFuZ3VhZ2VFbm0ucHJvdG8iPAoOVGVybWluYWxDb25maWcSKgoLZGVm",
            "YXVsdExhbmcYASABKA4yFS50b3VjaG9uR1JQQy5MYW5ndWFnZWIGcHJvdG8z"));
      // Reading LanguageEnmReflection.Descriptor here runs that class's static initialization
      // first, so the enum type is available when DefaultLang's field is resolved. The single
      // property name DefaultLang matches field number 1.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DraroRa.LanguageEnmReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.TerminalConfig), global::DraroRa.TerminalConfig.Parser, new[]{ "DefaultLang" }, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed class TerminalConfig : pb::IMessage<TerminalConfig>
  {
    private static readonly pb::MessageParser<TerminalConfig> _parser = new pb::MessageParser<TerminalConfig>(() => new TerminalConfig());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<TerminalConfig> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DraroRa.TerminalConfigReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TerminalConfig() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TerminalConfig(TerminalConfig other) : this() {
      // The enum is copied by value; only the set of unknown fields goes through Clone.
      defaultLang_ = other.defaultLang_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TerminalConfig Clone() {
      return new TerminalConfig(this);
    }

    /// <summary>Field number for the "defaultLang" field.</summary>
    public const int DefaultLangFieldNumber = 1;
    /// <summary>
    /// Starts at Language.De, the enum's zero value, so a freshly built or empty message
    /// reports the default language.
    /// </summary>
    private global::DraroRa.Language defaultLang_ = global::DraroRa.Language.De;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DraroRa.Language DefaultLang {
      get { return defaultLang_; }
      set {
        defaultLang_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as TerminalConfig);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(TerminalConfig other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (DefaultLang != other.DefaultLang) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Language.De is treated as unset, like zero for the ints, and is left out of the hash,
      // the wire form and merges.
      if (DefaultLang != global::DraroRa.Language.De) hash ^= DefaultLang.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (DefaultLang != global::DraroRa.Language.De) {
        output.WriteRawTag(8);
        // Writes tag 8 and then the enum's numeric value as a varint. Example: a Language whose
        // value is 2 writes the bytes 8, 2.
        output.WriteEnum((int) DefaultLang);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (DefaultLang != global::DraroRa.Language.De) {
        // One byte for the tag plus the varint size of the enum's number. For the value 2 that
        // totals 2, matching what WriteTo writes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) DefaultLang);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(TerminalConfig other) {
      if (other == null) {
        return;
      }
      // Merging in a config that holds Language.De leaves this one's language unchanged; a
      // merge cannot reset it to the default.
      if (other.DefaultLang != global::DraroRa.Language.De) {
        DefaultLang = other.DefaultLang;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Ends when ReadTag returns 0. Each pass consumes one field, and a repeated tag 8 overwrites
      // the earlier value.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags other than 8, including field 1 with another wire type, are stored rather than
            // dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // Any number read is cast to Language as it is, with no check. A value outside the
            // enum's declared members is held and written back unchanged.
            defaultLang_ = (global::DraroRa.Language) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
