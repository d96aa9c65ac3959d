/*
 * Defines a protobuf message holding fourteen int32 counts for copy, print, scan, fax and plotter,
 * plus a static class that builds the message's file descriptor. The static constructor of
 * SnmpValuesReflection decodes the descriptor once, and SnmpValues.Descriptor reads the message
 * type from it. SnmpValues keeps one private field per count and a set of unrecognized wire
 * fields. WriteTo, CalculateSize, both MergeFrom overloads and GetHashCode go through the counts
 * in field-number order 1 to 14 and treat zero as unset. Parser makes an empty instance and fills
 * it through MergeFrom(CodedInputStream).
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
  public static class SnmpValuesReflection {

    #region Descriptor
    /// <summary>File descriptor for Terminal/draroRa/protos/SnmpValues.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, which the runtime runs before any member of this
    /// class is used, so Descriptor never returns it unassigned.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static SnmpValuesReflection() {
      // The embedded bytes are a serialized descriptor of the message; they are decoded here and
      // passed on as they are, not read field by field.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci1UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU25tcFZhbHVlcy5wcm90",
            "bxILdG91Y2hvbkdSUEMilQMKC1NubXBWYWx1ZXMSEwoLY29weVNtYWxsQlcY",
            "ASABKAUSEwoLY29weUxhcmdlQlcYAiABKAUSFAoMcHJpbnRTbWFsbEJXGAMg",
            "ASgFEhQKDHByaW50TGFyZ2VCVxgEIAEoBRIZChFjb3B5U21hbGxDb2xvchgF",
            "IAEoBRIZChFjb3B5TGFyZ2VDb2xvchgGIAEoBRIaChJwcmludFNtYWxsQ29s",
            "b3IYByABKAUSGgoScHJpbnRMYXJnZUNvbG9yGAggASgFEhAKCHNjYW40TWFp",
            "bBgJIAEoBRISCgpzY2FuNE5ldHdvcmsYCiABKAUSDwoHc2VuZGZheBgLIAEo",
            "BRITCgtyZWNlaXZlZmF4GAwgASgFEhYKDnBsb3R0ZXJSdW5uaW5nGA0gASgF",
            "EhQKDHBsb3R0ZXJTcXVhcmUYDiABKAViBnByb3RvMw=="));
      // Lists no dependency files and registers SnmpValues with its Parser and fourteen property
      // names. The names must stay in the same order as field numbers 1 to 14 so that reflection
      // links each property to the matching descriptor field.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.SnmpValues), global::DraroRa.SnmpValues.Parser, new[]{ "CopySmallBW", "CopyLargeBW", "PrintSmallBW", "PrintLargeBW", "CopySmallColor", "CopyLargeColor", "PrintSmallColor", "PrintLargeColor", "Scan4Mail", "Scan4Network", "Sendfax", "Receivefax", "PlotterRunning", "PlotterSquare" }, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed class SnmpValues : pb::IMessage<SnmpValues>
  {
    /// <summary>
    /// Each parse gets a new empty SnmpValues from this factory and then fills it, so parsed
    /// messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<SnmpValues> _parser = new pb::MessageParser<SnmpValues>(() => new SnmpValues());
    /// <summary>
    /// Holds fields read from input whose tag matches none of the fourteen known ones. WriteTo
    /// writes them back, so a round trip keeps data this class does not understand. It stays null
    /// until such a field is read or merged in.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<SnmpValues> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 works because the descriptor built above declares this one message type only.
      get { return global::DraroRa.SnmpValuesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SnmpValues() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SnmpValues(SnmpValues other) : this() {
      // The counts are plain ints, so assigning them gives the copy its own values. Later changes
      // to either message do not affect the other.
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
      plotterRunning_ = other.plotterRunning_;
      plotterSquare_ = other.plotterSquare_;
      // Only the set of unknown fields goes through Clone. A Clone() result therefore holds its
      // own set rather than sharing the source's set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SnmpValues Clone() {
      return new SnmpValues(this);
    }

    /// <summary>Field number for the "copySmallBW" field.</summary>
    public const int CopySmallBWFieldNumber = 1;
    /// <summary>
    /// Zero is the default and means unset. The value is written under field number 1, whose varint
    /// tag is 1 &lt;&lt; 3 = 8.
    /// </summary>
    private int copySmallBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopySmallBW {
      get { return copySmallBW_; }
      set {
        copySmallBW_ = value;
      }
    }

    /// <summary>Field number for the "copyLargeBW" field.</summary>
    public const int CopyLargeBWFieldNumber = 2;
    private int copyLargeBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopyLargeBW {
      get { return copyLargeBW_; }
      set {
        copyLargeBW_ = value;
      }
    }

    /// <summary>Field number for the "printSmallBW" field.</summary>
    public const int PrintSmallBWFieldNumber = 3;
    private int printSmallBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintSmallBW {
      get { return printSmallBW_; }
      set {
        printSmallBW_ = value;
      }
    }

    /// <summary>Field number for the "printLargeBW" field.</summary>
    public const int PrintLargeBWFieldNumber = 4;
    private int printLargeBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintLargeBW {
      get { return printLargeBW_; }
      set {
        printLargeBW_ = value;
      }
    }

    /// <summary>Field number for the "copySmallColor" field.</summary>
    public const int CopySmallColorFieldNumber = 5;
    private int copySmallColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopySmallColor {
      get { return copySmallColor_; }
      set {
        copySmallColor_ = value;
      }
    }

    /// <summary>Field number for the "copyLargeColor" field.</summary>
    public const int CopyLargeColorFieldNumber = 6;
    private int copyLargeColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopyLargeColor {
      get { return copyLargeColor_; }
      set {
        copyLargeColor_ = value;
      }
    }

    /// <summary>Field number for the "printSmallColor" field.</summary>
    public const int PrintSmallColorFieldNumber = 7;
    private int printSmallColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintSmallColor {
      get { return printSmallColor_; }
      set {
        printSmallColor_ = value;
      }
    }

    /// <summary>Field number for the "printLargeColor" field.</summary>
    public const int PrintLargeColorFieldNumber = 8;
    private int printLargeColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintLargeColor {
      get { return printLargeColor_; }
      set {
        printLargeColor_ = value;
      }
    }

    /// <summary>Field number for the "scan4Mail" field.</summary>
    public const int Scan4MailFieldNumber = 9;
    private int scan4Mail_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Scan4Mail {
      get { return scan4Mail_; }
      set {
        scan4Mail_ = value;
      }
    }

    /// <summary>Field number for the "scan4Network" field.</summary>
    public const int Scan4NetworkFieldNumber = 10;
    private int scan4Network_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Scan4Network {
      get { return scan4Network_; }
      set {
        scan4Network_ = value;
      }
    }

    /// <summary>Field number for the "sendfax" field.</summary>
    public const int SendfaxFieldNumber = 11;
    private int sendfax_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Sendfax {
      get { return sendfax_; }
      set {
        sendfax_ = value;
      }
    }

    /// <summary>Field number for the "receivefax" field.</summary>
    public const int ReceivefaxFieldNumber = 12;
    private int receivefax_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Receivefax {
      get { return receivefax_; }
      set {
        receivefax_ = value;
      }
    }

    /// <summary>Field number for the "plotterRunning" field.</summary>
    public const int PlotterRunningFieldNumber = 13;
    private int plotterRunning_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlotterRunning {
      get { return plotterRunning_; }
      set {
        plotterRunning_ = value;
      }
    }

    /// <summary>Field number for the "plotterSquare" field.</summary>
    public const int PlotterSquareFieldNumber = 14;
    /// <summary>
    /// Field 14, tag 14 &lt;&lt; 3 = 112, is the highest in use. Each number up to 15 fits in a
    /// one-byte tag, which is why CalculateSize adds a constant 1 per field.
    /// </summary>
    private int plotterSquare_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlotterSquare {
      get { return plotterSquare_; }
      set {
        plotterSquare_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as SnmpValues);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(SnmpValues other) {
      // A null argument, including a non-SnmpValues object cast by the overload above, is never
      // equal.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every count in field order and returns at the first difference. Messages that
      // differ only in their unknown fields still count as unequal.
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
      if (PlotterRunning != other.PlotterRunning) return false;
      if (PlotterSquare != other.PlotterSquare) return false;
      // The static object.Equals treats two null sets as equal, so two messages that never saw an
      // unknown field compare on their counts alone.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only nonzero counts. A default message with no unknown fields
      // hashes to 1, which matches Equals treating zero as unset.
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
      if (PlotterRunning != 0) hash ^= PlotterRunning.GetHashCode();
      if (PlotterSquare != 0) hash ^= PlotterSquare.GetHashCode();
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
      // Each present count is written as a tag byte followed by a varint. Example: CopySmallBW =
      // 300 writes 8, then 0xAC 0x02. Zero counts produce no bytes at all.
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
      if (PlotterRunning != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(PlotterRunning);
      }
      if (PlotterSquare != 0) {
        output.WriteRawTag(112);
        output.WriteInt32(PlotterSquare);
      }
      // Unknown fields go after all known ones, so re-parsing the output places them back in
      // _unknownFields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must agree byte for byte with WriteTo, because callers size a buffer from it. Example:
      // CopySmallBW = 300 and Sendfax = 1 give (1 + 2) + (1 + 1) = 5.
      int size = 0;
      if (CopySmallBW != 0) {
        // The 1 is the tag byte. ComputeInt32Size gives 1 to 5 bytes for non-negative values, and
        // 10 for negative ones because they are sign-extended to 64 bits.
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
      if (PlotterRunning != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlotterRunning);
      }
      if (PlotterSquare != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlotterSquare);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(SnmpValues other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only nonzero counts overwrite. Example: this.Sendfax = 5 merged with other.Sendfax = 0
      // stays 5, so a merge can never reset a count back to zero.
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
      if (other.PlotterRunning != 0) {
        PlotterRunning = other.PlotterRunning;
      }
      if (other.PlotterSquare != 0) {
        PlotterSquare = other.PlotterSquare;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop. Each pass consumes exactly one field.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Takes any tag not listed below. That includes a known field number sent with another
            // wire type: tag 10 (field 1, length-delimited) is kept here and CopySmallBW is left
            // untouched.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // If a tag appears more than once, the last value read wins, because each case assigns
            // rather than adds.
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
            PlotterRunning = input.ReadInt32();
            break;
          }
          case 112: {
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
