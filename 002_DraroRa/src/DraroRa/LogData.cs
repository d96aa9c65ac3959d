/*
 * Defines a protobuf message for one log entry, holding a session id, a terminal id, a 64-bit
 * timestamp and a message text, along with the reflection holder whose static constructor builds
 * its descriptor. LogData.Descriptor reads LogDataReflection.Descriptor, which in turn registers
 * LogData's Parser and property names. The two classes therefore depend on each other only through
 * static initialization. Reading, writing, sizing, equality, hashing and merging all treat an
 * empty string or a zero timestamp as unset.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

/// <summary>Holder for reflection information generated from Terminal/draroRa/protos/LogData.proto</summary>
public static class LogDataReflection {

  #region Descriptor
  /// <summary>File descriptor for Terminal/draroRa/protos/LogData.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// Runs on first access. The property-name list follows field order 1 to 4, so reflection can map
  /// each descriptor field to the matching property.
  /// </summary>
  static LogDataReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CilUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvTG9nRGF0YS5wcm90bxIL",
          "dG91Y2hvbkdSUEMiUwoHTG9nRGF0YRIRCglzZXNzaW9uSWQYASABKAkSEgoK",
          "dGVybWluYWxJZBgCIAEoCRIRCgl0aW1lc3RhbXAYAyABKAMSDgoGbG9nTXNn",
          "GAQgASgJYgZwcm90bzM="));
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.LogData), global::DraroRa.LogData.Parser, new[]{ "SessionId", "TerminalId", "Timestamp", "LogMsg" }, null, null, null)
        }));
  }
  #endregion

}
#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class LogData : pb::IMessage<LogData>
{
  /// <summary>
  /// The factory used for each parse creates a LogData whose strings start as empty, never null.
  /// </summary>
  private static readonly pb::MessageParser<LogData> _parser = new pb::MessageParser<LogData>(() => new LogData());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<LogData> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::DraroRa.LogDataReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public LogData() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public LogData(LogData other) : this() {
    // Strings are immutable, so sharing the references still gives an independent copy; only the
    // unknown-field set is cloned.
    sessionId_ = other.sessionId_;
    terminalId_ = other.terminalId_;
    timestamp_ = other.timestamp_;
    logMsg_ = other.logMsg_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public LogData Clone() {
    return new LogData(this);
  }

  /// <summary>Field number for the "sessionId" field.</summary>
  public const int SessionIdFieldNumber = 1;
  /// <summary>
  /// String fields start out empty, and their setters reject null by throwing. As a result, other
  /// members can read Length without checking for null.
  /// </summary>
  private string sessionId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string SessionId {
    get { return sessionId_; }
    set {
      sessionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "terminalId" field.</summary>
  public const int TerminalIdFieldNumber = 2;
  private string terminalId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string TerminalId {
    get { return terminalId_; }
    set {
      terminalId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "timestamp" field.</summary>
  public const int TimestampFieldNumber = 3;
  /// <summary>
  /// Has no range check, so any long value is stored, including negatives; 0 is the unset value.
  /// </summary>
  private long timestamp_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public long Timestamp {
    get { return timestamp_; }
    set {
      timestamp_ = value;
    }
  }

  /// <summary>Field number for the "logMsg" field.</summary>
  public const int LogMsgFieldNumber = 4;
  private string logMsg_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string LogMsg {
    get { return logMsg_; }
    set {
      logMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as LogData);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(LogData other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // String != compares values ordinally, not references.
    if (SessionId != other.SessionId) return false;
    if (TerminalId != other.TerminalId) return false;
    if (Timestamp != other.Timestamp) return false;
    if (LogMsg != other.LogMsg) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    int hash = 1;
    // Empty strings and a zero timestamp are skipped here, matching their omission from the wire.
    if (SessionId.Length != 0) hash ^= SessionId.GetHashCode();
    if (TerminalId.Length != 0) hash ^= TerminalId.GetHashCode();
    if (Timestamp != 0L) hash ^= Timestamp.GetHashCode();
    if (LogMsg.Length != 0) hash ^= LogMsg.GetHashCode();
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
    if (SessionId.Length != 0) {
      // Tag 10 is field 1 with wire type 2 (length-delimited), computed as (1 << 3) | 2. Fields 2
      // and 4 give 18 and 34 the same way, while 24 is field 3 with the varint wire type.
      output.WriteRawTag(10);
      output.WriteString(SessionId);
    }
    if (TerminalId.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(TerminalId);
    }
    if (Timestamp != 0L) {
      output.WriteRawTag(24);
      output.WriteInt64(Timestamp);
    }
    if (LogMsg.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(LogMsg);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    if (SessionId.Length != 0) {
      // ComputeStringSize counts the length prefix plus the UTF-8 bytes. For example, SessionId
      // "ab" costs 1 tag byte + 1 length byte + 2 data bytes = 4.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SessionId);
    }
    if (TerminalId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(TerminalId);
    }
    if (Timestamp != 0L) {
      // A negative timestamp always takes 10 varint bytes, so 11 bytes in total with the tag.
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(Timestamp);
    }
    if (LogMsg.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(LogMsg);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(LogData other) {
    if (other == null) {
      return;
    }
    // An empty string in other does not clear the value here; only non-empty strings and a
    // non-zero timestamp are copied.
    if (other.SessionId.Length != 0) {
      SessionId = other.SessionId;
    }
    if (other.TerminalId.Length != 0) {
      TerminalId = other.TerminalId;
    }
    if (other.Timestamp != 0L) {
      Timestamp = other.Timestamp;
    }
    if (other.LogMsg.Length != 0) {
      LogMsg = other.LogMsg;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // Loops until ReadTag returns 0 at the end of input, and a repeated tag overwrites the value
    // read earlier.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Unrecognized tags are kept so that WriteTo can emit them again.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // ReadString reads the length prefix and then decodes that many bytes as UTF-8.
          SessionId = input.ReadString();
          break;
        }
        case 18: {
          TerminalId = input.ReadString();
          break;
        }
        case 24: {
          Timestamp = input.ReadInt64();
          break;
        }
        case 34: {
          LogMsg = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
