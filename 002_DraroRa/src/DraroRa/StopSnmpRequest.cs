/*
 * Defines a protobuf message whose only content is the boolean ForceStop, plus a static reflection
 * class that builds its descriptor once on first use. False counts as unset and is skipped when
 * writing, sizing, hashing and merging. Tags that are not recognized on input are kept in
 * _unknownFields and written back after ForceStop. Parser makes an empty request and fills it
 * through MergeFrom(CodedInputStream).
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
  public static class StopSnmpRequestReflection {

    #region Descriptor
    /// <summary>File descriptor for Terminal/draroRa/protos/StopSnmpRequest.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static StopSnmpRequestReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CjFUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU3RvcFNubXBSZXF1ZXN0",
            "LnByb3RvEgt0b3VjaG9uR1JQQyIkCg9TdG9wU25tcFJlcXVlc3QSEQoJZm9y",
            "Y2VTdG9wGAEgASgIYgZwcm90bzM="));
      // Takes no dependency files and registers StopSnmpRequest with its Parser and the single
      // property name ForceStop, which matches field number 1.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.StopSnmpRequest), global::DraroRa.StopSnmpRequest.Parser, new[]{ "ForceStop" }, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed class StopSnmpRequest : pb::IMessage<StopSnmpRequest>
  {
    private static readonly pb::MessageParser<StopSnmpRequest> _parser = new pb::MessageParser<StopSnmpRequest>(() => new StopSnmpRequest());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<StopSnmpRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DraroRa.StopSnmpRequestReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StopSnmpRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StopSnmpRequest(StopSnmpRequest other) : this() {
      forceStop_ = other.forceStop_;
      // Only the set of unknown fields goes through Clone; the bool is copied by value.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public StopSnmpRequest Clone() {
      return new StopSnmpRequest(this);
    }

    /// <summary>Field number for the "forceStop" field.</summary>
    public const int ForceStopFieldNumber = 1;
    /// <summary>
    /// False is the default and means unset. The value is written as field 1 with varint tag 1
    /// &lt;&lt; 3 = 8.
    /// </summary>
    private bool forceStop_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ForceStop {
      get { return forceStop_; }
      set {
        forceStop_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as StopSnmpRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(StopSnmpRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ForceStop != other.ForceStop) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // bool.GetHashCode gives 1 for true. A request with ForceStop true and no unknown fields
      // hashes to 1 ^ 1 = 0, and a default request hashes to 1.
      if (ForceStop != false) hash ^= ForceStop.GetHashCode();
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
      if (ForceStop != false) {
        // A true value becomes the two bytes 8, 1. A false request writes nothing, not even the
        // tag.
        output.WriteRawTag(8);
        output.WriteBool(ForceStop);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ForceStop != false) {
        // The sum is one tag byte plus the single varint byte that a bool always takes, so no size
        // computation is needed.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(StopSnmpRequest other) {
      if (other == null) {
        return;
      }
      // Merging in a request whose ForceStop is false leaves a true value here as it is, so a
      // merge can only switch the flag on.
      if (other.ForceStop != false) {
        ForceStop = other.ForceStop;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Stops when ReadTag returns 0 at the end of the input or limit.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag other than 8 is kept, including field 1 with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // A repeated tag 8 overwrites, so the last value in the input decides.
            ForceStop = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
