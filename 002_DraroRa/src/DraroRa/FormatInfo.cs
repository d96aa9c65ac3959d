/*
 * Stores sixteen 32-bit integer counters and measurements in a Google.Protobuf message and
 * converts them to and from the protobuf binary wire format. Bytes come in through
 * MergeFrom(CodedInputStream), usually via the static Parser, which dispatches on each tag.
 * WriteTo emits only the fields that are not zero, and CalculateSize has to predict exactly how
 * many bytes WriteTo will produce. Tags the parser has no case for are kept in _unknownFields, so
 * a parse followed by a write does not drop them. Equality, hashing, cloning and object merging
 * all treat zero as the unset value.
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
/// A mutable message whose members take no locks, so a single instance should not be changed from
/// several threads at once.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class FormatInfo : pb::IMessage<FormatInfo>
{
  /// <summary>
  /// One shared parser for the type; its factory creates an empty FormatInfo for each parse, and
  /// MergeFrom(CodedInputStream) then fills it from the input.
  /// </summary>
  private static readonly pb::MessageParser<FormatInfo> _parser = new pb::MessageParser<FormatInfo>(() => new FormatInfo());
  /// <summary>
  /// Holds fields read from the wire whose tags match no case in MergeFrom. It stays null until the
  /// first such field arrives, and every member below either checks for null or passes the value to
  /// UnknownFieldSet helpers.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  /// <summary>
  /// Parser.ParseFrom builds a new instance from bytes by starting with an empty message and
  /// merging the input into it.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<FormatInfo> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Takes the first message type from the file descriptor held by FormatInfoReflection, so this
    // index must match where FormatInfo sits in that descriptor.
    get { return global::DraroRa.FormatInfoReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    // Lets code that holds only an IMessage reach the same static descriptor.
    get { return Descriptor; }
  }

  /// <summary>
  /// All sixteen fields start at 0 and _unknownFields starts as null, which is the same state as a
  /// message parsed from empty input.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public FormatInfo() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public FormatInfo(FormatInfo other) : this() {
    // Every known field is a plain int, so copying the values gives a fully independent copy; only
    // the unknown-field set needs its own step.
    copySmallBW_ = other.copySmallBW_;
    copyLargeBW_ = other.copyLargeBW_;
    printSmallBW_ = other.printSmallBW_;
    printLargeBW_ = other.printLargeBW_;
    copySmallColor_ = other.copySmallColor_;
    copyLargeColor_ = other.copyLargeColor_;
    printSmallColor_ = other.printSmallColor_;
    printLargeColor_ = other.printLargeColor_;
    scan4Mail_ = other.scan4Mail_;
    scan4Network_ = other.scan4Network_;
    sendfax_ = other.sendfax_;
    receivefax_ = other.receivefax_;
    sizeYMillimeters_ = other.sizeYMillimeters_;
    squareCentimeters_ = other.squareCentimeters_;
    plotterRunning_ = other.plotterRunning_;
    plotterSquare_ = other.plotterSquare_;
    // The set is cloned rather than shared, so a later merge into either object leaves the other
    // one unchanged.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public FormatInfo Clone() {
    // Goes through the copy constructor, so a clone compares equal to its source until one of them
    // is changed.
    return new FormatInfo(this);
  }

  /// <summary>Field number for the "copySmallBW" field.</summary>
  public const int CopySmallBWFieldNumber = 1;
  /// <summary>
  /// Like every field in this message, 0 is both the default and the value left off the wire, so a
  /// parsed message cannot tell an explicit 0 from an absent field.
  /// </summary>
  private int copySmallBW_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CopySmallBW {
    get { return copySmallBW_; }
    set {
      // Setters accept any int, including negative values, and do no range checking.
      copySmallBW_ = value;
    }
  }

  /// <summary>Field number for the "copyLargeBW" field.</summary>
  public const int CopyLargeBWFieldNumber = 2;
  private int copyLargeBW_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CopyLargeBW {
    get { return copyLargeBW_; }
    set {
      copyLargeBW_ = value;
    }
  }

  /// <summary>Field number for the "printSmallBW" field.</summary>
  public const int PrintSmallBWFieldNumber = 3;
  private int printSmallBW_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int PrintSmallBW {
    get { return printSmallBW_; }
    set {
      printSmallBW_ = value;
    }
  }

  /// <summary>Field number for the "printLargeBW" field.</summary>
  public const int PrintLargeBWFieldNumber = 4;
  private int printLargeBW_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int PrintLargeBW {
    get { return printLargeBW_; }
    set {
      printLargeBW_ = value;
    }
  }

  /// <summary>Field number for the "copySmallColor" field.</summary>
  public const int CopySmallColorFieldNumber = 5;
  private int copySmallColor_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CopySmallColor {
    get { return copySmallColor_; }
    set {
      copySmallColor_ = value;
    }
  }

  /// <summary>Field number for the "copyLargeColor" field.</summary>
  public const int CopyLargeColorFieldNumber = 6;
  private int copyLargeColor_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CopyLargeColor {
    get { return copyLargeColor_; }
    set {
      copyLargeColor_ = value;
    }
  }

  /// <summary>Field number for the "printSmallColor" field.</summary>
  public const int PrintSmallColorFieldNumber = 7;
  private int printSmallColor_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int PrintSmallColor {
    get { return printSmallColor_; }
    set {
      printSmallColor_ = value;
    }
  }

  /// <summary>Field number for the "printLargeColor" field.</summary>
  public const int PrintLargeColorFieldNumber = 8;
  private int printLargeColor_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int PrintLargeColor {
    get { return printLargeColor_; }
    set {
      printLargeColor_ = value;
    }
  }

  /// <summary>Field number for the "scan4Mail" field.</summary>
  public const int Scan4MailFieldNumber = 9;
  private int scan4Mail_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int Scan4Mail {
    get { return scan4Mail_; }
    set {
      scan4Mail_ = value;
    }
  }

  /// <summary>Field number for the "scan4Network" field.</summary>
  public const int Scan4NetworkFieldNumber = 10;
  private int scan4Network_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int Scan4Network {
    get { return scan4Network_; }
    set {
      scan4Network_ = value;
    }
  }

  /// <summary>Field number for the "sendfax" field.</summary>
  public const int SendfaxFieldNumber = 11;
  private int sendfax_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int Sendfax {
    get { return sendfax_; }
    set {
      sendfax_ = value;
    }
  }

  /// <summary>Field number for the "receivefax" field.</summary>
  public const int ReceivefaxFieldNumber = 12;
  private int receivefax_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int Receivefax {
    get { return receivefax_; }
    set {
      receivefax_ = value;
    }
  }

  /// <summary>Field number for the "sizeYMillimeters" field.</summary>
  public const int SizeYMillimetersFieldNumber = 13;
  private int sizeYMillimeters_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int SizeYMillimeters {
    get { return sizeYMillimeters_; }
    set {
      sizeYMillimeters_ = value;
    }
  }

  /// <summary>Field number for the "squareCentimeters" field.</summary>
  public const int SquareCentimetersFieldNumber = 14;
  private int squareCentimeters_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int SquareCentimeters {
    get { return squareCentimeters_; }
    set {
      squareCentimeters_ = value;
    }
  }

  /// <summary>Field number for the "plotterRunning" field.</summary>
  public const int PlotterRunningFieldNumber = 15;
  private int plotterRunning_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int PlotterRunning {
    get { return plotterRunning_; }
    set {
      plotterRunning_ = value;
    }
  }

  /// <summary>Field number for the "plotterSquare" field.</summary>
  public const int PlotterSquareFieldNumber = 16;
  /// <summary>
  /// Field 16 is the first field number whose tag does not fit in one byte: (16 &lt;&lt; 3) | 0 =
  /// 128, which is encoded as the two varint bytes 128 and 1.
  /// </summary>
  private int plotterSquare_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int PlotterSquare {
    get { return plotterSquare_; }
    set {
      plotterSquare_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    // The as-cast turns an object of any other type into null, and the typed overload reports null
    // as not equal.
    return Equals(other as FormatInfo);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(FormatInfo other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // When both sides are the same reference, this returns before the sixteen field comparisons.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Fields are compared in field-number order, and the first difference returns false.
    if (CopySmallBW != other.CopySmallBW) return false;
    if (CopyLargeBW != other.CopyLargeBW) return false;
    if (PrintSmallBW != other.PrintSmallBW) return false;
    if (PrintLargeBW != other.PrintLargeBW) return false;
    if (CopySmallColor != other.CopySmallColor) return false;
    if (CopyLargeColor != other.CopyLargeColor) return false;
    if (PrintSmallColor != other.PrintSmallColor) return false;
    if (PrintLargeColor != other.PrintLargeColor) return false;
    if (Scan4Mail != other.Scan4Mail) return false;
    if (Scan4Network != other.Scan4Network) return false;
    if (Sendfax != other.Sendfax) return false;
    if (Receivefax != other.Receivefax) return false;
    if (SizeYMillimeters != other.SizeYMillimeters) return false;
    if (SquareCentimeters != other.SquareCentimeters) return false;
    if (PlotterRunning != other.PlotterRunning) return false;
    if (PlotterSquare != other.PlotterSquare) return false;
    // Static object.Equals returns true when both unknown sets are null; otherwise it defers to
    // the set's own Equals.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each non-zero field, so a field left at 0 adds nothing.
    // For example, with CopySmallBW = 3 and every other field at 0, the result is 1 ^
    // 3.GetHashCode() = 1 ^ 3 = 2.
    int hash = 1;
    if (CopySmallBW != 0) hash ^= CopySmallBW.GetHashCode();
    if (CopyLargeBW != 0) hash ^= CopyLargeBW.GetHashCode();
    if (PrintSmallBW != 0) hash ^= PrintSmallBW.GetHashCode();
    if (PrintLargeBW != 0) hash ^= PrintLargeBW.GetHashCode();
    if (CopySmallColor != 0) hash ^= CopySmallColor.GetHashCode();
    if (CopyLargeColor != 0) hash ^= CopyLargeColor.GetHashCode();
    if (PrintSmallColor != 0) hash ^= PrintSmallColor.GetHashCode();
    if (PrintLargeColor != 0) hash ^= PrintLargeColor.GetHashCode();
    if (Scan4Mail != 0) hash ^= Scan4Mail.GetHashCode();
    if (Scan4Network != 0) hash ^= Scan4Network.GetHashCode();
    if (Sendfax != 0) hash ^= Sendfax.GetHashCode();
    if (Receivefax != 0) hash ^= Receivefax.GetHashCode();
    if (SizeYMillimeters != 0) hash ^= SizeYMillimeters.GetHashCode();
    if (SquareCentimeters != 0) hash ^= SquareCentimeters.GetHashCode();
    if (PlotterRunning != 0) hash ^= PlotterRunning.GetHashCode();
    if (PlotterSquare != 0) hash ^= PlotterSquare.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override string ToString() {
    // Renders the message as JSON text through the library's diagnostic formatter, for use in logs
    // and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void WriteTo(pb::CodedOutputStream output) {
    // Each tag is (field number << 3) | 0, where 0 is the varint wire type. Field 1 gives 8, field
    // 2 gives 16, and the value rises by 8 per field up to 120 for field 15.
    if (CopySmallBW != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(CopySmallBW);
    }
    if (CopyLargeBW != 0) {
      output.WriteRawTag(16);
      output.WriteInt32(CopyLargeBW);
    }
    if (PrintSmallBW != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(PrintSmallBW);
    }
    if (PrintLargeBW != 0) {
      output.WriteRawTag(32);
      output.WriteInt32(PrintLargeBW);
    }
    if (CopySmallColor != 0) {
      output.WriteRawTag(40);
      output.WriteInt32(CopySmallColor);
    }
    if (CopyLargeColor != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(CopyLargeColor);
    }
    if (PrintSmallColor != 0) {
      output.WriteRawTag(56);
      output.WriteInt32(PrintSmallColor);
    }
    if (PrintLargeColor != 0) {
      output.WriteRawTag(64);
      output.WriteInt32(PrintLargeColor);
    }
    // Fields 9 through 15 follow the same pattern: 72 = 9 << 3 up to 120 = 15 << 3.
    if (Scan4Mail != 0) {
      output.WriteRawTag(72);
      output.WriteInt32(Scan4Mail);
    }
    if (Scan4Network != 0) {
      output.WriteRawTag(80);
      output.WriteInt32(Scan4Network);
    }
    if (Sendfax != 0) {
      output.WriteRawTag(88);
      output.WriteInt32(Sendfax);
    }
    if (Receivefax != 0) {
      output.WriteRawTag(96);
      output.WriteInt32(Receivefax);
    }
    if (SizeYMillimeters != 0) {
      output.WriteRawTag(104);
      output.WriteInt32(SizeYMillimeters);
    }
    if (SquareCentimeters != 0) {
      output.WriteRawTag(112);
      output.WriteInt32(SquareCentimeters);
    }
    if (PlotterRunning != 0) {
      output.WriteRawTag(120);
      output.WriteInt32(PlotterRunning);
    }
    if (PlotterSquare != 0) {
      // Tag 128 is larger than 127, so it is written as the two varint bytes 128 and 1.
      output.WriteRawTag(128, 1);
      output.WriteInt32(PlotterSquare);
    }
    // Unknown fields go out after all known fields, so a round trip keeps their data but not their
    // position in the original byte stream.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    // Tests the same conditions as WriteTo, in the same order. Any field added to one method has
    // to be added to the other, or the computed size will disagree with the bytes actually
    // written.
    int size = 0;
    if (CopySmallBW != 0) {
      // The 1 is the one-byte tag, and ComputeInt32Size gives the varint length of the value. For
      // example, 300 needs 2 bytes, so the field costs 3 in total. A negative value is
      // sign-extended to 10 bytes and costs 11.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(CopySmallBW);
    }
    if (CopyLargeBW != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(CopyLargeBW);
    }
    if (PrintSmallBW != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PrintSmallBW);
    }
    if (PrintLargeBW != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PrintLargeBW);
    }
    if (CopySmallColor != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(CopySmallColor);
    }
    if (CopyLargeColor != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(CopyLargeColor);
    }
    if (PrintSmallColor != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PrintSmallColor);
    }
    if (PrintLargeColor != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PrintLargeColor);
    }
    if (Scan4Mail != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Scan4Mail);
    }
    if (Scan4Network != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Scan4Network);
    }
    if (Sendfax != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Sendfax);
    }
    if (Receivefax != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Receivefax);
    }
    if (SizeYMillimeters != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(SizeYMillimeters);
    }
    if (SquareCentimeters != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(SquareCentimeters);
    }
    if (PlotterRunning != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlotterRunning);
    }
    if (PlotterSquare != 0) {
      // Uses 2 instead of 1 because tag 128 takes two varint bytes.
      size += 2 + pb::CodedOutputStream.ComputeInt32Size(PlotterSquare);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(FormatInfo other) {
    // A null source is ignored and does not raise an error.
    if (other == null) {
      return;
    }
    // Only non-zero source fields overwrite values here, so a 0 in other can never clear a field.
    // For example, with this.Sendfax = 5, other.Sendfax = 0 leaves 5, while other.Sendfax = 7 sets
    // it to 7.
    if (other.CopySmallBW != 0) {
      CopySmallBW = other.CopySmallBW;
    }
    if (other.CopyLargeBW != 0) {
      CopyLargeBW = other.CopyLargeBW;
    }
    if (other.PrintSmallBW != 0) {
      PrintSmallBW = other.PrintSmallBW;
    }
    if (other.PrintLargeBW != 0) {
      PrintLargeBW = other.PrintLargeBW;
    }
    if (other.CopySmallColor != 0) {
      CopySmallColor = other.CopySmallColor;
    }
    if (other.CopyLargeColor != 0) {
      CopyLargeColor = other.CopyLargeColor;
    }
    if (other.PrintSmallColor != 0) {
      PrintSmallColor = other.PrintSmallColor;
    }
    if (other.PrintLargeColor != 0) {
      PrintLargeColor = other.PrintLargeColor;
    }
    if (other.Scan4Mail != 0) {
      Scan4Mail = other.Scan4Mail;
    }
    if (other.Scan4Network != 0) {
      Scan4Network = other.Scan4Network;
    }
    if (other.Sendfax != 0) {
      Sendfax = other.Sendfax;
    }
    if (other.Receivefax != 0) {
      Receivefax = other.Receivefax;
    }
    if (other.SizeYMillimeters != 0) {
      SizeYMillimeters = other.SizeYMillimeters;
    }
    if (other.SquareCentimeters != 0) {
      SquareCentimeters = other.SquareCentimeters;
    }
    if (other.PlotterRunning != 0) {
      PlotterRunning = other.PlotterRunning;
    }
    if (other.PlotterSquare != 0) {
      PlotterSquare = other.PlotterSquare;
    }
    // Unknown fields from other are combined into this object's set rather than replacing it.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop. A field that appears more than
    // once keeps the value from its last occurrence.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        // Any tag without a case, including a known field number sent with a different wire type,
        // is stored as unknown and does not cause an exception.
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        // Case labels are the same tag values that WriteTo emits, so each field reads back into
        // the property it was written from.
        case 8: {
          CopySmallBW = input.ReadInt32();
          break;
        }
        case 16: {
          CopyLargeBW = input.ReadInt32();
          break;
        }
        case 24: {
          PrintSmallBW = input.ReadInt32();
          break;
        }
        case 32: {
          PrintLargeBW = input.ReadInt32();
          break;
        }
        case 40: {
          CopySmallColor = input.ReadInt32();
          break;
        }
        case 48: {
          CopyLargeColor = input.ReadInt32();
          break;
        }
        case 56: {
          PrintSmallColor = input.ReadInt32();
          break;
        }
        case 64: {
          PrintLargeColor = input.ReadInt32();
          break;
        }
        case 72: {
          Scan4Mail = input.ReadInt32();
          break;
        }
        case 80: {
          Scan4Network = input.ReadInt32();
          break;
        }
        case 88: {
          Sendfax = input.ReadInt32();
          break;
        }
        case 96: {
          Receivefax = input.ReadInt32();
          break;
        }
        case 104: {
          SizeYMillimeters = input.ReadInt32();
          break;
        }
        case 112: {
          SquareCentimeters = input.ReadInt32();
          break;
        }
        case 120: {
          PlotterRunning = input.ReadInt32();
          break;
        }
        // ReadTag decodes the two bytes 128 and 1 back into the single value 128, so one case is
        // enough for field 16.
        case 128: {
          PlotterSquare = input.ReadInt32();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
