/*
 * Holds one print or plot job as a protobuf message: its id, type and status, document name, a
 * timestamp, two flags, page counts by paper size and colour, copies, duplex, and plot unit and
 * size. Values arrive either through the property setters or through MergeFrom(CodedInputStream),
 * which decodes wire tags into fields. WriteTo encodes the fields back in field-number order, and
 * CalculateSize predicts exactly how many bytes WriteTo will produce, so the two must be changed
 * together. A field that holds its default (0, empty or false) is skipped on the wire, in hashing
 * and when merging from another PrintJob. Tags with no matching case are kept in _unknownFields
 * and written out again, so they survive a decode-encode round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

#region Messages
/// <summary>
///回傳給客戶端的列印清單
/// </summary>
public sealed class PrintJob : pb::IMessage<PrintJob>
{
  /// <summary>
  /// Shared parser whose factory creates an empty PrintJob for each parse, so Parser.ParseFrom
  /// fills a fresh instance through MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<PrintJob> _parser = new pb::MessageParser<PrintJob>(() => new PrintJob());
  /// <summary>
  /// Collects fields read from the wire whose tags match no case in MergeFrom. It stays null until
  /// the first such field appears, which is why every use either null-checks it or passes it
  /// through UnknownFieldSet helpers.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<PrintJob> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor
  {
    // Resolved on each call from the file descriptor held by PrintJobReflection, taking its first
    // message type.
    get { return global::DraroRa.PrintJobReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor
  {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PrintJob()
  {
  }

  /// <summary>
  /// Copies every field value. Strings are immutable, so sharing them is harmless, while the
  /// unknown-field set is cloned so that later merges into the copy cannot alter the source.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PrintJob(PrintJob other) : this()
  {
    jobId_ = other.jobId_;
    jobType_ = other.jobType_;
    jobStatus_ = other.jobStatus_;
    docName_ = other.docName_;
    printTimestamp_ = other.printTimestamp_;
    teamPrint_ = other.teamPrint_;
    deleteEnabled_ = other.deleteEnabled_;
    pagesSmallBW_ = other.pagesSmallBW_;
    pagesSmallColor_ = other.pagesSmallColor_;
    pagesLargeBW_ = other.pagesLargeBW_;
    pagesLargeColor_ = other.pagesLargeColor_;
    amountCopies_ = other.amountCopies_;
    duplex_ = other.duplex_;
    plotUnit_ = other.plotUnit_;
    plotSizeX_ = other.plotSizeX_;
    plotsizeY_ = other.plotsizeY_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Returns an independent copy through the copy constructor; every field is a scalar, enum or
  /// string, so nothing else needs deep copying.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PrintJob Clone()
  {
    return new PrintJob(this);
  }

  /// <summary>Field number for the "jobId" field.</summary>
  public const int JobIdFieldNumber = 1;
  private string jobId_ = "";
  /// <summary>
  ///此台機器自己生成的編號 Unique
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string JobId
  {
    get { return jobId_; }
    set
    {
      // Null is rejected with ArgumentNullException. An absent id is the empty string instead,
      // which is also the value left when the input does not carry field 1.
      jobId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "jobType" field.</summary>
  public const int JobTypeFieldNumber = 2;
  /// <summary>
  /// Starts at enum value 0, which WriteTo omits and MergeFrom(PrintJob) treats as unset.
  /// </summary>
  private global::DraroRa.PrintJobType jobType_ = 0;
  /// <summary>
  ///0:PRINT、1:PLOT
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.PrintJobType JobType
  {
    get { return jobType_; }
    set
    {
      jobType_ = value;
    }
  }

  /// <summary>Field number for the "jobStatus" field.</summary>
  public const int JobStatusFieldNumber = 3;
  private global::DraroRa.PrintJobStatus jobStatus_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.PrintJobStatus JobStatus
  {
    get { return jobStatus_; }
    set
    {
      jobStatus_ = value;
    }
  }

  /// <summary>Field number for the "docName" field.</summary>
  public const int DocNameFieldNumber = 4;
  private string docName_ = "";
  /// <summary>
  ///文件名稱
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string DocName
  {
    get { return docName_; }
    set
    {
      docName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "printTimestamp" field.</summary>
  public const int PrintTimestampFieldNumber = 5;
  /// <summary>
  /// Encoded as an int64 varint; zero counts as unset and is not written.
  /// </summary>
  private long printTimestamp_;
  /// <summary>
  ///檔案傳送到CPP時間戳
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long PrintTimestamp
  {
    get { return printTimestamp_; }
    set
    {
      printTimestamp_ = value;
    }
  }

  /// <summary>Field number for the "teamPrint" field.</summary>
  public const int TeamPrintFieldNumber = 6;
  private bool teamPrint_;
  /// <summary>
  ///團進不拆單 True 拆單 False
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool TeamPrint
  {
    get { return teamPrint_; }
    set
    {
      teamPrint_ = value;
    }
  }

  /// <summary>Field number for the "deleteEnabled" field.</summary>
  public const int DeleteEnabledFieldNumber = 7;
  private bool deleteEnabled_;
  /// <summary>
  ///允許刪除 True 允許刪除 False
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool DeleteEnabled
  {
    get { return deleteEnabled_; }
    set
    {
      deleteEnabled_ = value;
    }
  }

  /// <summary>Field number for the "pagesSmallBW" field.</summary>
  public const int PagesSmallBWFieldNumber = 8;
  private int pagesSmallBW_;
  /// <summary>
  ///A4 黑白
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PagesSmallBW
  {
    get { return pagesSmallBW_; }
    set
    {
      pagesSmallBW_ = value;
    }
  }

  /// <summary>Field number for the "pagesSmallColor" field.</summary>
  public const int PagesSmallColorFieldNumber = 9;
  private int pagesSmallColor_;
  /// <summary>
  ///A4 彩色
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PagesSmallColor
  {
    get { return pagesSmallColor_; }
    set
    {
      pagesSmallColor_ = value;
    }
  }

  /// <summary>Field number for the "pagesLargeBW" field.</summary>
  public const int PagesLargeBWFieldNumber = 10;
  private int pagesLargeBW_;
  /// <summary>
  ///A3 黑白
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PagesLargeBW
  {
    get { return pagesLargeBW_; }
    set
    {
      pagesLargeBW_ = value;
    }
  }

  /// <summary>Field number for the "pagesLargeColor" field.</summary>
  public const int PagesLargeColorFieldNumber = 11;
  private int pagesLargeColor_;
  /// <summary>
  ///A3 彩色
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PagesLargeColor
  {
    get { return pagesLargeColor_; }
    set
    {
      pagesLargeColor_ = value;
    }
  }

  /// <summary>Field number for the "amountCopies" field.</summary>
  public const int AmountCopiesFieldNumber = 12;
  private int amountCopies_;
  /// <summary>
  ///份數
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int AmountCopies
  {
    get { return amountCopies_; }
    set
    {
      amountCopies_ = value;
    }
  }

  /// <summary>Field number for the "duplex" field.</summary>
  public const int DuplexFieldNumber = 13;
  private bool duplex_;
  /// <summary>
  ///雙面列印
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Duplex
  {
    get { return duplex_; }
    set
    {
      duplex_ = value;
    }
  }

  /// <summary>Field number for the "plotUnit" field.</summary>
  public const int PlotUnitFieldNumber = 14;
  private global::DraroRa.PlotUnit plotUnit_ = 0;
  /// <summary>
  ///單位 MM公厘 or INCH英吋
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.PlotUnit PlotUnit
  {
    get { return plotUnit_; }
    set
    {
      plotUnit_ = value;
    }
  }

  /// <summary>Field number for the "plotSizeX" field.</summary>
  public const int PlotSizeXFieldNumber = 15;
  private int plotSizeX_;
  /// <summary>
  ///規格 X
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PlotSizeX
  {
    get { return plotSizeX_; }
    set
    {
      plotSizeX_ = value;
    }
  }

  /// <summary>Field number for the "plotsizeY" field.</summary>
  public const int PlotsizeYFieldNumber = 16;
  private int plotsizeY_;
  /// <summary>
  ///規格 Y
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PlotsizeY
  {
    get { return plotsizeY_; }
    set
    {
      plotsizeY_ = value;
    }
  }

  /// <summary>
  /// Delegates to the typed overload; an argument that is not a PrintJob becomes null there and
  /// compares unequal.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other)
  {
    return Equals(other as PrintJob);
  }

  /// <summary>
  /// Compares all sixteen fields by value in field-number order and stops at the first difference,
  /// then compares the unknown-field sets.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(PrintJob other)
  {
    if (ReferenceEquals(other, null))
    {
      return false;
    }
    if (ReferenceEquals(other, this))
    {
      return true;
    }
    if (JobId != other.JobId) return false;
    if (JobType != other.JobType) return false;
    if (JobStatus != other.JobStatus) return false;
    if (DocName != other.DocName) return false;
    if (PrintTimestamp != other.PrintTimestamp) return false;
    if (TeamPrint != other.TeamPrint) return false;
    if (DeleteEnabled != other.DeleteEnabled) return false;
    if (PagesSmallBW != other.PagesSmallBW) return false;
    if (PagesSmallColor != other.PagesSmallColor) return false;
    if (PagesLargeBW != other.PagesLargeBW) return false;
    if (PagesLargeColor != other.PagesLargeColor) return false;
    if (AmountCopies != other.AmountCopies) return false;
    if (Duplex != other.Duplex) return false;
    if (PlotUnit != other.PlotUnit) return false;
    if (PlotSizeX != other.PlotSizeX) return false;
    if (PlotsizeY != other.PlotsizeY) return false;
    // object.Equals treats two null sets as equal, but a null set and a non-null one as different.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode()
  {
    // Starts at 1 and XORs in the hash of each non-default field, so defaults contribute nothing.
    // With only JobId "A" set, the result is 1 ^ "A".GetHashCode().
    int hash = 1;
    if (JobId.Length != 0) hash ^= JobId.GetHashCode();
    if (JobType != 0) hash ^= JobType.GetHashCode();
    if (JobStatus != 0) hash ^= JobStatus.GetHashCode();
    if (DocName.Length != 0) hash ^= DocName.GetHashCode();
    if (PrintTimestamp != 0L) hash ^= PrintTimestamp.GetHashCode();
    if (TeamPrint != false) hash ^= TeamPrint.GetHashCode();
    if (DeleteEnabled != false) hash ^= DeleteEnabled.GetHashCode();
    if (PagesSmallBW != 0) hash ^= PagesSmallBW.GetHashCode();
    if (PagesSmallColor != 0) hash ^= PagesSmallColor.GetHashCode();
    if (PagesLargeBW != 0) hash ^= PagesLargeBW.GetHashCode();
    if (PagesLargeColor != 0) hash ^= PagesLargeColor.GetHashCode();
    if (AmountCopies != 0) hash ^= AmountCopies.GetHashCode();
    if (Duplex != false) hash ^= Duplex.GetHashCode();
    if (PlotUnit != 0) hash ^= PlotUnit.GetHashCode();
    if (PlotSizeX != 0) hash ^= PlotSizeX.GetHashCode();
    if (PlotsizeY != 0) hash ^= PlotsizeY.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Produces JSON text meant for logs and debugging, not for parsing back.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString()
  {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Each raw tag is the field number shifted left three bits, ORed with the wire type. JobId
  /// (field 1, length-delimited) gives (1&lt;&lt;3)|2 = 10, and JobType (field 2, varint) gives
  /// (2&lt;&lt;3)|0 = 16.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output)
  {
    if (JobId.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(JobId);
    }
    if (JobType != 0) {
      output.WriteRawTag(16);
      output.WriteEnum((int) JobType);
    }
    if (JobStatus != 0) {
      output.WriteRawTag(24);
      output.WriteEnum((int) JobStatus);
    }
    if (DocName.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(DocName);
    }
    if (PrintTimestamp != 0L) {
      output.WriteRawTag(40);
      output.WriteInt64(PrintTimestamp);
    }
    if (TeamPrint != false) {
      output.WriteRawTag(48);
      output.WriteBool(TeamPrint);
    }
    if (DeleteEnabled != false) {
      output.WriteRawTag(56);
      output.WriteBool(DeleteEnabled);
    }
    if (PagesSmallBW != 0) {
      output.WriteRawTag(64);
      output.WriteInt32(PagesSmallBW);
    }
    if (PagesSmallColor != 0) {
      output.WriteRawTag(72);
      output.WriteInt32(PagesSmallColor);
    }
    if (PagesLargeBW != 0) {
      output.WriteRawTag(80);
      output.WriteInt32(PagesLargeBW);
    }
    if (PagesLargeColor != 0) {
      output.WriteRawTag(88);
      output.WriteInt32(PagesLargeColor);
    }
    if (AmountCopies != 0) {
      output.WriteRawTag(96);
      output.WriteInt32(AmountCopies);
    }
    if (Duplex != false) {
      output.WriteRawTag(104);
      output.WriteBool(Duplex);
    }
    if (PlotUnit != 0) {
      output.WriteRawTag(112);
      output.WriteEnum((int) PlotUnit);
    }
    if (PlotSizeX != 0) {
      output.WriteRawTag(120);
      output.WriteInt32(PlotSizeX);
    }
    if (PlotsizeY != 0) {
      // Field 16 gives tag (16<<3)|0 = 128, which no longer fits in one varint byte, so it is
      // written as the two bytes 128 and 1.
      output.WriteRawTag(128, 1);
      output.WriteInt32(PlotsizeY);
    }
    // Unknown fields are emitted last, after all known fields.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// Must add up to exactly what WriteTo emits for the same state: one tag byte (two for field 16)
  /// plus the encoded value size, skipping the same default fields.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize()
  {
    int size = 0;
    if (JobId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(JobId);
    }
    if (JobType != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) JobType);
    }
    if (JobStatus != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) JobStatus);
    }
    if (DocName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(DocName);
    }
    if (PrintTimestamp != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(PrintTimestamp);
    }
    if (TeamPrint != false) {
      // A bool costs one tag byte plus one value byte.
      size += 1 + 1;
    }
    if (DeleteEnabled != false) {
      size += 1 + 1;
    }
    if (PagesSmallBW != 0) {
      // A negative int32 is sign-extended to a ten-byte varint, so PagesSmallBW = -1 costs 1 + 10
      // = 11 bytes.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PagesSmallBW);
    }
    if (PagesSmallColor != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PagesSmallColor);
    }
    if (PagesLargeBW != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PagesLargeBW);
    }
    if (PagesLargeColor != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PagesLargeColor);
    }
    if (AmountCopies != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(AmountCopies);
    }
    if (Duplex != false) {
      size += 1 + 1;
    }
    if (PlotUnit != 0) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) PlotUnit);
    }
    if (PlotSizeX != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlotSizeX);
    }
    if (PlotsizeY != 0) {
      // Two tag bytes here, matching the 128, 1 tag that WriteTo writes for field 16.
      size += 2 + pb::CodedOutputStream.ComputeInt32Size(PlotsizeY);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Copies only the values that are non-default in other, so zero, empty or false there never
  /// clears a value already set. With AmountCopies 3 here and 0 in other, the result keeps 3. A
  /// null argument is ignored.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(PrintJob other)
  {
    if (other == null) {
      return;
    }
    if (other.JobId.Length != 0) {
      JobId = other.JobId;
    }
    if (other.JobType != 0) {
      JobType = other.JobType;
    }
    if (other.JobStatus != 0) {
      JobStatus = other.JobStatus;
    }
    if (other.DocName.Length != 0) {
      DocName = other.DocName;
    }
    if (other.PrintTimestamp != 0L) {
      PrintTimestamp = other.PrintTimestamp;
    }
    if (other.TeamPrint != false) {
      TeamPrint = other.TeamPrint;
    }
    if (other.DeleteEnabled != false) {
      DeleteEnabled = other.DeleteEnabled;
    }
    if (other.PagesSmallBW != 0) {
      PagesSmallBW = other.PagesSmallBW;
    }
    if (other.PagesSmallColor != 0) {
      PagesSmallColor = other.PagesSmallColor;
    }
    if (other.PagesLargeBW != 0) {
      PagesLargeBW = other.PagesLargeBW;
    }
    if (other.PagesLargeColor != 0) {
      PagesLargeColor = other.PagesLargeColor;
    }
    if (other.AmountCopies != 0) {
      AmountCopies = other.AmountCopies;
    }
    if (other.Duplex != false) {
      Duplex = other.Duplex;
    }
    if (other.PlotUnit != 0) {
      PlotUnit = other.PlotUnit;
    }
    if (other.PlotSizeX != 0) {
      PlotSizeX = other.PlotSizeX;
    }
    if (other.PlotsizeY != 0) {
      PlotsizeY = other.PlotsizeY;
    }
    // Combines both unknown-field sets; the helper accepts null on either side.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Reads tags until ReadTag returns 0 at the end of input and assigns each field as it arrives,
  /// so a field that appears twice in the stream keeps its last value.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input)
  {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag without a case, including a known field number sent with a different wire
          // type, is stored in _unknownFields rather than dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          JobId = input.ReadString();
          break;
        }
        case 16: {
          // Assigns the backing field with a plain cast, so a number outside the declared
          // PrintJobType members is kept as a raw value rather than rejected.
          jobType_ = (global::DraroRa.PrintJobType) input.ReadEnum();
          break;
        }
        case 24: {
          jobStatus_ = (global::DraroRa.PrintJobStatus) input.ReadEnum();
          break;
        }
        case 34: {
          DocName = input.ReadString();
          break;
        }
        case 40: {
          PrintTimestamp = input.ReadInt64();
          break;
        }
        case 48: {
          TeamPrint = input.ReadBool();
          break;
        }
        case 56: {
          DeleteEnabled = input.ReadBool();
          break;
        }
        case 64: {
          PagesSmallBW = input.ReadInt32();
          break;
        }
        case 72: {
          PagesSmallColor = input.ReadInt32();
          break;
        }
        case 80: {
          PagesLargeBW = input.ReadInt32();
          break;
        }
        case 88: {
          PagesLargeColor = input.ReadInt32();
          break;
        }
        case 96: {
          AmountCopies = input.ReadInt32();
          break;
        }
        case 104: {
          Duplex = input.ReadBool();
          break;
        }
        case 112: {
          // Cast directly like the other enums, so unrecognised PlotUnit numbers are stored
          // unchanged.
          plotUnit_ = (global::DraroRa.PlotUnit) input.ReadEnum();
          break;
        }
        case 120: {
          PlotSizeX = input.ReadInt32();
          break;
        }
        // ReadTag returns the decoded tag value, so field 16 matches 128 here even though it took
        // two bytes on the wire.
        case 128: {
          PlotsizeY = input.ReadInt32();
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
