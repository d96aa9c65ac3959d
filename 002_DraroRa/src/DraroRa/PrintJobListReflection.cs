/*
 * Builds the descriptor for the print-job list message and defines that message: a repeated list
 * of PrintJob entries plus an integer error code and an error text. The static constructor decodes
 * an embedded base64 descriptor, links it to PrintJobReflection's descriptor for the element type,
 * and registers PrintJobList with its parser and property names. PrintJobList.Descriptor then
 * reads back the first message type from it. Encoding, sizing and decoding follow the same
 * tag-driven pattern as PrintJob, except that merging appends to the job list rather than
 * replacing it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

/// <summary>Holder for reflection information generated from the print job list proto file</summary>
public static class PrintJobListReflection
{
  #region Descriptor
  /// <summary>File descriptor for the print job list proto file</summary>
  public static pbr::FileDescriptor Descriptor
  {
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned once by the static constructor, which runs before Descriptor is first read.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  static PrintJobListReflection()
  {
    // The serialized file descriptor, held as base64 text split across several literals.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "Ci5UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvUHJpbnRKb2JMaXN0LnBy",
          "b3RvEgt0b3VjaG9uR1JQQxoqVGVybWluYWwvdG91Y2hvbkdycGMvcHJvdG9z",
          "L1ByaW50Sm9iLnByb3RvIl0KDFByaW50Sm9iTGlzdBIoCglwcmludEpvYnMY",
          "ASADKAsyFS50b3VjaG9uR1JQQy5QcmludEpvYhIRCgllcnJvckNvZGUYAiAB",
          "KAUSEAoIZXJyb3JNc2cYAyABKAliBnByb3RvMw=="));
    // Takes PrintJobReflection's descriptor as a dependency because the list elements are PrintJob
    // messages. The property names are given in field-number order: list, code, message.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::DraroRa.PrintJobReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.PrintJobList), global::DraroRa.PrintJobList.Parser, new[]{ "PrintJobs", "ErrorCode", "ErrorMsg" }, null, null, null)
        }));
  }
  #endregion
}

#region Messages
/// <summary>
///提供給客戶端傳送接收的列印清單
/// </summary>
public sealed class PrintJobList : pb::IMessage<PrintJobList>
{
  private static readonly pb::MessageParser<PrintJobList> _parser = new pb::MessageParser<PrintJobList>(() => new PrintJobList());
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<PrintJobList> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor
  {
    get { return global::DraroRa.PrintJobListReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor
  {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PrintJobList()
  {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PrintJobList(PrintJobList other) : this()
  {
    // Copies the list into a new RepeatedField, so adding or removing jobs on the copy leaves the
    // source list unchanged.
    printJobs_ = other.printJobs_.Clone();
    errorCode_ = other.errorCode_;
    errorMsg_ = other.errorMsg_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PrintJobList Clone()
  {
    return new PrintJobList(this);
  }

  /// <summary>Field number for the "printJobs" field.</summary>
  public const int PrintJobsFieldNumber = 1;
  /// <summary>
  /// Codec for list entries: each job is written as its own length-delimited record under tag 10,
  /// that is, field 1 with wire type 2.
  /// </summary>
  private static readonly pb::FieldCodec<global::DraroRa.PrintJob> _repeated_printJobs_codec
      = pb::FieldCodec.ForMessage(10, global::DraroRa.PrintJob.Parser);
  /// <summary>
  /// Readonly and never null; callers change its contents through PrintJobs instead of replacing
  /// the list.
  /// </summary>
  private readonly pbc::RepeatedField<global::DraroRa.PrintJob> printJobs_ = new pbc::RepeatedField<global::DraroRa.PrintJob>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::DraroRa.PrintJob> PrintJobs
  {
    get { return printJobs_; }
  }

  /// <summary>Field number for the "errorCode" field.</summary>
  public const int ErrorCodeFieldNumber = 2;
  private int errorCode_;
  /// <summary>
  ///-1 程序異常、0 正常、1 沒有這個職員代號、2 登入無權限、3 密碼未啟用、4 密碼有效期限過了、5 密碼錯誤
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int ErrorCode
  {
    get { return errorCode_; }
    set
    {
      errorCode_ = value;
    }
  }

  /// <summary>Field number for the "errorMsg" field.</summary>
  public const int ErrorMsgFieldNumber = 3;
  private string errorMsg_ = "";
  /// <summary>
  ///異常訊息
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string ErrorMsg
  {
    get { return errorMsg_; }
    set
    {
      errorMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other)
  {
    return Equals(other as PrintJobList);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(PrintJobList other)
  {
    if (ReferenceEquals(other, null))
    {
      return false;
    }
    if (ReferenceEquals(other, this))
    {
      return true;
    }
    // The lists are compared element by element in order, so the same jobs in a different order
    // make the messages unequal.
    if(!printJobs_.Equals(other.printJobs_)) return false;
    if (ErrorCode != other.ErrorCode) return false;
    if (ErrorMsg != other.ErrorMsg) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode()
  {
    int hash = 1;
    // The list's hash is always mixed in, even when the list is empty.
    hash ^= printJobs_.GetHashCode();
    if (ErrorCode != 0) hash ^= ErrorCode.GetHashCode();
    if (ErrorMsg.Length != 0) hash ^= ErrorMsg.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString()
  {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output)
  {
    // Writes one tagged record per job before the scalar fields, and nothing when the list is
    // empty.
    printJobs_.WriteTo(output, _repeated_printJobs_codec);
    if (ErrorCode != 0) {
      // ErrorCode is an int32 varint, so a value of -1 takes ten bytes after tag 16.
      output.WriteRawTag(16);
      output.WriteInt32(ErrorCode);
    }
    if (ErrorMsg.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(ErrorMsg);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize()
  {
    int size = 0;
    // Adds the tag, length prefix and body size of each job, using the same codec as WriteTo.
    size += printJobs_.CalculateSize(_repeated_printJobs_codec);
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

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(PrintJobList other)
  {
    if (other == null) {
      return;
    }
    // Appends other's jobs after the existing ones instead of replacing them: merging a list of 3
    // into a list of 2 yields 5.
    printJobs_.Add(other.printJobs_);
    if (other.ErrorCode != 0) {
      ErrorCode = other.ErrorCode;
    }
    if (other.ErrorMsg.Length != 0) {
      ErrorMsg = other.ErrorMsg;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input)
  {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // Each tag-10 record decodes one PrintJob and appends it, so jobs accumulate in stream
          // order.
          printJobs_.AddEntriesFrom(input, _repeated_printJobs_codec);
          break;
        }
        case 16: {
          ErrorCode = input.ReadInt32();
          break;
        }
        case 26: {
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
