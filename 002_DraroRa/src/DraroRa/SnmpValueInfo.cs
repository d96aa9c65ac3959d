/*
 * Defines SnmpValueInfo, a protobuf message that carries a result status, an optional SnmpValues
 * submessage, a busy flag, an error code and an error text. SnmpValueInfoReflection builds the
 * file descriptor on top of the SnmpResult and SnmpValues descriptors and pairs it with the
 * class's Parser. The class encodes with WriteTo and CalculateSize, and decodes with
 * MergeFrom(CodedInputStream), which Parser calls on a fresh instance. Fields equal to their
 * defaults (Started, null, false, 0, "") are never written, hashed or merged over. Unknown tags
 * are kept in _unknownFields so that they survive a read-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public static class SnmpValueInfoReflection {

  #region Descriptor
  /// <summary>File descriptor for Terminal/draroRa/protos/SnmpValueInfo.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  static SnmpValueInfoReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
            "Ci9UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU25tcFZhbHVlSW5mby5w",
            "cm90bxILdG91Y2hvbkdSUEMaL1Rlcm1pbmFsL3RvdWNob25HcnBjL3Byb3Rv",
            "cy9Tbm1wUmVzdWx0RW5tLnByb3RvGixUZXJtaW5hbC90b3VjaG9uR3JwYy9w",
            "cm90b3MvU25tcFZhbHVlcy5wcm90byKeAQoNU25tcFZhbHVlSW5mbxInCgZy",
            "ZXN1bHQYASABKA4yFy50b3VjaG9uR1JQQy5Tbm1wUmVzdWx0EisKCnNubXBW",
            "YWx1ZXMYAiABKAsyFy50b3VjaG9uR1JQQy5Tbm1wVmFsdWVzEhIKCmRldmlj",
            "ZUJ1c3kYAyABKAgSEQoJZXJyb3JDb2RlGAQgASgFEhAKCGVycm9yTXNnGAUg",
            "ASgJYgZwcm90bzM=",
            ""));
    // Both dependency descriptors must exist first, and reading them triggers their static
    // constructors. The property names map by position to the fields of the message, so their
    // order must match fields 1 to 5.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::DraroRa.SnmpResultEnmReflection.Descriptor, global::DraroRa.SnmpValuesReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.SnmpValueInfo), global::DraroRa.SnmpValueInfo.Parser, new[]{ "Result", "SnmpValues", "DeviceBusy", "ErrorCode", "ErrorMsg" }, null, null, null)
        }));
  }
  #endregion

}
#region Messages
public sealed class SnmpValueInfo : pb::IMessage<SnmpValueInfo>
    
    {
  /// <summary>
  /// Each parse calls this factory for a new empty instance and then merges the input into it.
  /// </summary>
  private static readonly pb::MessageParser<SnmpValueInfo> _parser = new pb::MessageParser<SnmpValueInfo>(() => new SnmpValueInfo());
  /// <summary>
  /// Holds fields whose tags this class does not recognise; it stays null until such a field is
  /// read or merged.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<SnmpValueInfo> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 is the only message type registered for this file.
    get { return global::DraroRa.SnmpValueInfoReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public SnmpValueInfo() {
  }

  /// <summary>
  /// Deep copy: SnmpValues is cloned rather than shared, so later edits to the copy's submessage
  /// leave the source unchanged. Strings are immutable and can be shared.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public SnmpValueInfo(SnmpValueInfo other) : this() {
    result_ = other.result_;
    snmpValues_ = other.snmpValues_ != null ? other.SnmpValues.Clone() : null;
    deviceBusy_ = other.deviceBusy_;
    errorCode_ = other.errorCode_;
    errorMsg_ = other.errorMsg_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public SnmpValueInfo Clone() {
    return new SnmpValueInfo(this);
  }

  /// <summary>Field number for the "result" field.</summary>
  public const int ResultFieldNumber = 1;
  /// <summary>
  /// Started counts as the unset value: a message holding Started writes no bytes for field 1.
  /// </summary>
  private global::DraroRa.SnmpResult result_ = global::DraroRa.SnmpResult.Started;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::DraroRa.SnmpResult Result {
    get { return result_; }
    set {
      result_ = value;
    }
  }

  /// <summary>Field number for the "snmpValues" field.</summary>
  public const int SnmpValuesFieldNumber = 2;
  private global::DraroRa.SnmpValues snmpValues_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::DraroRa.SnmpValues SnmpValues {
    get { return snmpValues_; }
    set {
      // Null is accepted and means the submessage is absent; WriteTo, CalculateSize and
      // GetHashCode then skip field 2.
      snmpValues_ = value;
    }
  }

  /// <summary>Field number for the "deviceBusy" field.</summary>
  public const int DeviceBusyFieldNumber = 3;
  private bool deviceBusy_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool DeviceBusy {
    get { return deviceBusy_; }
    set {
      deviceBusy_ = value;
    }
  }

  /// <summary>Field number for the "errorCode" field.</summary>
  public const int ErrorCodeFieldNumber = 4;
  private int errorCode_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int ErrorCode {
    get { return errorCode_; }
    set {
      errorCode_ = value;
    }
  }

  /// <summary>Field number for the "errorMsg" field.</summary>
  public const int ErrorMsgFieldNumber = 5;
  private string errorMsg_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string ErrorMsg {
    get { return errorMsg_; }
    set {
      // Null throws here, so errorMsg_ is never null and the ErrorMsg.Length checks below cannot
      // fail.
      errorMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as SnmpValueInfo);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(SnmpValueInfo other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Result != other.Result) return false;
    // object.Equals treats two nulls as equal and one null as unequal; otherwise it compares the
    // submessages by value.
    if (!object.Equals(SnmpValues, other.SnmpValues)) return false;
    if (DeviceBusy != other.DeviceBusy) return false;
    if (ErrorCode != other.ErrorCode) return false;
    if (ErrorMsg != other.ErrorMsg) return false;
    // Two messages with the same known fields but different unknown fields are unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    // Starts at 1 and XORs in only non-default fields, so messages that are equal under Equals
    // produce the same hash.
    int hash = 1;
    if (Result != global::DraroRa.SnmpResult.Started) hash ^= Result.GetHashCode();
    if (snmpValues_ != null) hash ^= SnmpValues.GetHashCode();
    if (DeviceBusy != false) hash ^= DeviceBusy.GetHashCode();
    if (ErrorCode != 0) hash ^= ErrorCode.GetHashCode();
    if (ErrorMsg.Length != 0) hash ^= ErrorMsg.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void WriteTo(pb::CodedOutputStream output) {
    if (Result != global::DraroRa.SnmpResult.Started) {
      // A tag is (field number << 3) | wire type. For field 1 as a varint that is 1<<3|0 = 8; for
      // field 2, length-delimited, it is 2<<3|2 = 18. Likewise, 24, 32 and 42 are fields 3, 4 and
      // 5.
      output.WriteRawTag(8);
      output.WriteEnum((int) Result);
    }
    if (snmpValues_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(SnmpValues);
    }
    if (DeviceBusy != false) {
      output.WriteRawTag(24);
      output.WriteBool(DeviceBusy);
    }
    if (ErrorCode != 0) {
      output.WriteRawTag(32);
      output.WriteInt32(ErrorCode);
    }
    if (ErrorMsg.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(ErrorMsg);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    // Must match WriteTo field for field. Each tag takes one byte because every field number is
    // below 16, and a bool value is always one byte, which gives the 1 + 1.
    int size = 0;
    if (Result != global::DraroRa.SnmpResult.Started) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Result);
    }
    if (snmpValues_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(SnmpValues);
    }
    if (DeviceBusy != false) {
      size += 1 + 1;
    }
    if (ErrorCode != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ErrorCode);
    }
    if (ErrorMsg.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ErrorMsg);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Only non-default fields of other overwrite this one, so a merge can never reset a field to its
  /// default. For example, other.ErrorCode 0 leaves ErrorCode unchanged. SnmpValues is merged
  /// recursively instead of being replaced.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(SnmpValueInfo other) {
    if (other == null) {
      return;
    }
    if (other.Result != global::DraroRa.SnmpResult.Started) {
      Result = other.Result;
    }
    if (other.snmpValues_ != null) {
      if (snmpValues_ == null) {
        snmpValues_ = new global::DraroRa.SnmpValues();
      }
      SnmpValues.MergeFrom(other.SnmpValues);
    }
    if (other.DeviceBusy != false) {
      DeviceBusy = other.DeviceBusy;
    }
    if (other.ErrorCode != 0) {
      ErrorCode = other.ErrorCode;
    }
    if (other.ErrorMsg.Length != 0) {
      ErrorMsg = other.ErrorMsg;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed below, including a known field sent with an unexpected wire type,
          // is stored rather than dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 8: {
          // The cast does no range check, so a number with no named SnmpResult member is kept as
          // that raw value.
          result_ = (global::DraroRa.SnmpResult) input.ReadEnum();
          break;
        }
        case 18: {
          // A repeated field 2 merges into the existing submessage rather than replacing it.
          if (snmpValues_ == null) {
            snmpValues_ = new global::DraroRa.SnmpValues();
          }
          input.ReadMessage(snmpValues_);
          break;
        }
        case 24: {
          // For scalar fields, a later occurrence overwrites an earlier one.
          DeviceBusy = input.ReadBool();
          break;
        }
        case 32: {
          ErrorCode = input.ReadInt32();
          break;
        }
        case 42: {
          ErrorMsg = input.ReadString();
          break;
        }
      }
    }
  }

}
#endregion
}

#endregion Designer generated code
