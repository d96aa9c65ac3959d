/*
 * Holds one Protocol Buffers message of eighteen numbered fields and converts it to and from the
 * binary wire format. The fields are a name string, fifteen int values and two enums, Currency and
 * PlotterAccountingType. WriteTo emits each non-default field in field-number order, CalculateSize
 * counts exactly those bytes, and MergeFrom(CodedInputStream) reads them back by tag, so the tag
 * values in all three places must stay in step. Values equal to their default (0, empty string,
 * Euro, NoPlotter) are skipped by writing, sizing, hashing and object merging, so an unset field
 * and a default-valued field cannot be told apart. Unrecognised tags are kept in _unknownFields
 * and written back out, so fields this class does not know survive a read–write round trip.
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
  /// Implements IMessage&lt;Pricetable&gt; so the Protobuf runtime can parse, write, merge, clone
  /// and compare it, following proto3 rules where a default value means the field is absent.
  /// </summary>
  public sealed class Pricetable : pb::IMessage<Pricetable>
  {
    /// <summary>
    /// One shared parser for all callers; its factory hands each parse a fresh empty Pricetable,
    /// which MergeFrom(CodedInputStream) then fills field by field.
    /// </summary>
    private static readonly pb::MessageParser<Pricetable> _parser = new pb::MessageParser<Pricetable>(() => new Pricetable());
    /// <summary>
    /// Stays null until a tag outside the read switch is met or merged in; Equals, GetHashCode,
    /// WriteTo and CalculateSize all handle the null case.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// DebuggerNonUserCodeAttribute makes the debugger step over these members by default instead
    /// of stopping inside them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Pricetable> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the first message type of the file descriptor held by PricetableReflection, so the
      // index must match this message's position in that descriptor file.
      get { return global::DraroRa.PricetableReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Pricetable() {
    }

    /// <summary>
    /// Copies field by field: every member is an int, an enum or an immutable string, so plain
    /// assignment gives an independent copy, and only the unknown field set needs its own Clone so
    /// the two messages do not share it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Pricetable(Pricetable other) : this() {
      name_ = other.name_;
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
      minimumLoginBalance_ = other.minimumLoginBalance_;
      decimalPlaces_ = other.decimalPlaces_;
      currency_ = other.currency_;
      plotterAccountingType_ = other.plotterAccountingType_;
      plotterUnitPrice_ = other.plotterUnitPrice_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Pricetable Clone() {
      // Goes through the copy constructor, so the clone equals this message, unknown fields
      // included, and later changes to either one do not touch the other.
      return new Pricetable(this);
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 1;
    /// <summary>
    /// Starts as empty rather than null, so the Name.Length checks in WriteTo, CalculateSize,
    /// GetHashCode and MergeFrom never see null.
    /// </summary>
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Name {
      get { return name_; }
      set {
        // Null is rejected with ArgumentNullException. An empty string is allowed and counts as
        // unset, so it is neither written nor hashed.
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "copySmallBW" field.</summary>
    public const int CopySmallBWFieldNumber = 2;
    /// <summary>
    /// As with every int field below, 0 is the unset value: WriteTo, CalculateSize and GetHashCode
    /// skip it, and a 0 in a merged-in message leaves the current value unchanged.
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
    public const int CopyLargeBWFieldNumber = 3;
    private int copyLargeBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopyLargeBW {
      get { return copyLargeBW_; }
      set {
        copyLargeBW_ = value;
      }
    }

    /// <summary>Field number for the "printSmallBW" field.</summary>
    public const int PrintSmallBWFieldNumber = 4;
    private int printSmallBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintSmallBW {
      get { return printSmallBW_; }
      set {
        printSmallBW_ = value;
      }
    }

    /// <summary>Field number for the "printLargeBW" field.</summary>
    public const int PrintLargeBWFieldNumber = 5;
    private int printLargeBW_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintLargeBW {
      get { return printLargeBW_; }
      set {
        printLargeBW_ = value;
      }
    }

    /// <summary>Field number for the "copySmallColor" field.</summary>
    public const int CopySmallColorFieldNumber = 6;
    private int copySmallColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopySmallColor {
      get { return copySmallColor_; }
      set {
        copySmallColor_ = value;
      }
    }

    /// <summary>Field number for the "copyLargeColor" field.</summary>
    public const int CopyLargeColorFieldNumber = 7;
    private int copyLargeColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CopyLargeColor {
      get { return copyLargeColor_; }
      set {
        copyLargeColor_ = value;
      }
    }

    /// <summary>Field number for the "printSmallColor" field.</summary>
    public const int PrintSmallColorFieldNumber = 8;
    private int printSmallColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintSmallColor {
      get { return printSmallColor_; }
      set {
        printSmallColor_ = value;
      }
    }

    /// <summary>Field number for the "printLargeColor" field.</summary>
    public const int PrintLargeColorFieldNumber = 9;
    private int printLargeColor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PrintLargeColor {
      get { return printLargeColor_; }
      set {
        printLargeColor_ = value;
      }
    }

    /// <summary>Field number for the "scan4Mail" field.</summary>
    public const int Scan4MailFieldNumber = 10;
    private int scan4Mail_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Scan4Mail {
      get { return scan4Mail_; }
      set {
        scan4Mail_ = value;
      }
    }

    /// <summary>Field number for the "scan4Network" field.</summary>
    public const int Scan4NetworkFieldNumber = 11;
    private int scan4Network_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Scan4Network {
      get { return scan4Network_; }
      set {
        scan4Network_ = value;
      }
    }

    /// <summary>Field number for the "sendfax" field.</summary>
    public const int SendfaxFieldNumber = 12;
    private int sendfax_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Sendfax {
      get { return sendfax_; }
      set {
        sendfax_ = value;
      }
    }

    /// <summary>Field number for the "receivefax" field.</summary>
    public const int ReceivefaxFieldNumber = 13;
    private int receivefax_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Receivefax {
      get { return receivefax_; }
      set {
        receivefax_ = value;
      }
    }

    /// <summary>Field number for the "minimumLoginBalance" field.</summary>
    public const int MinimumLoginBalanceFieldNumber = 14;
    private int minimumLoginBalance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MinimumLoginBalance {
      get { return minimumLoginBalance_; }
      set {
        minimumLoginBalance_ = value;
      }
    }

    /// <summary>Field number for the "decimalPlaces" field.</summary>
    public const int DecimalPlacesFieldNumber = 15;
    private int decimalPlaces_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int DecimalPlaces {
      get { return decimalPlaces_; }
      set {
        decimalPlaces_ = value;
      }
    }

    /// <summary>Field number for the "currency" field.</summary>
    public const int CurrencyFieldNumber = 16;
    /// <summary>
    /// Euro is the unset value of this enum field: a message with Currency Euro writes nothing for
    /// field 16, and parsing input that lacks field 16 leaves Euro in place.
    /// </summary>
    private global::DraroRa.Currency currency_ = global::DraroRa.Currency.Euro;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DraroRa.Currency Currency {
      get { return currency_; }
      set {
        currency_ = value;
      }
    }

    /// <summary>Field number for the "plotterAccountingType" field.</summary>
    public const int PlotterAccountingTypeFieldNumber = 17;
    /// <summary>
    /// NoPlotter plays the same unset role for field 17 that Euro plays for Currency.
    /// </summary>
    private global::DraroRa.PlotterAccoutingType plotterAccountingType_ = global::DraroRa.PlotterAccoutingType.NoPlotter;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DraroRa.PlotterAccoutingType PlotterAccountingType {
      get { return plotterAccountingType_; }
      set {
        plotterAccountingType_ = value;
      }
    }

    /// <summary>Field number for the "plotterUnitPrice" field.</summary>
    public const int PlotterUnitPriceFieldNumber = 18;
    /// <summary>
    /// Field 18 is the last known field, and it is the only int field whose tag needs two bytes on
    /// the wire.
    /// </summary>
    private int plotterUnitPrice_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PlotterUnitPrice {
      get { return plotterUnitPrice_; }
      set {
        plotterUnitPrice_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as-cast turns any non-Pricetable, null included, into null, which the typed overload
      // answers with false.
      return Equals(other as Pricetable);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Pricetable other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same instance is equal to itself, so the field-by-field comparison is skipped.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in field-number order, strings by ordinal value, and the first
      // difference ends the check.
      if (Name != other.Name) return false;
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
      if (MinimumLoginBalance != other.MinimumLoginBalance) return false;
      if (DecimalPlaces != other.DecimalPlaces) return false;
      if (Currency != other.Currency) return false;
      if (PlotterAccountingType != other.PlotterAccountingType) return false;
      if (PlotterUnitPrice != other.PlotterUnitPrice) return false;
      // Static object.Equals treats two null sets as equal, so two messages that never met an
      // unknown tag still compare equal; otherwise the unknown sets must match too.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, so default fields add nothing.
      // This keeps equal messages hashing alike. Example: with only CopySmallBW = 7 set,
      // int.GetHashCode returns 7 and the hash is 1 ^ 7 = 6.
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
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
      if (MinimumLoginBalance != 0) hash ^= MinimumLoginBalance.GetHashCode();
      if (DecimalPlaces != 0) hash ^= DecimalPlaces.GetHashCode();
      // Enum fields count only when they differ from their unset value (Euro, NoPlotter), the same
      // test WriteTo uses.
      if (Currency != global::DraroRa.Currency.Euro) hash ^= Currency.GetHashCode();
      if (PlotterAccountingType != global::DraroRa.PlotterAccoutingType.NoPlotter) hash ^= PlotterAccountingType.GetHashCode();
      if (PlotterUnitPrice != 0) hash ^= PlotterUnitPrice.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Returns JSON from the library's diagnostic formatter, meant for logs and debugging; it is
      // not the binary wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each tag is (field number << 3) | wire type. Name is field 1 with length-delimited type 2,
      // so 1<<3 | 2 = 10. The int fields use varint type 0, so CopySmallBW is 2<<3 = 16,
      // CopyLargeBW 24, and so on up to DecimalPlaces at 120.
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
      if (CopySmallBW != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(CopySmallBW);
      }
      if (CopyLargeBW != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(CopyLargeBW);
      }
      if (PrintSmallBW != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(PrintSmallBW);
      }
      if (PrintLargeBW != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(PrintLargeBW);
      }
      if (CopySmallColor != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(CopySmallColor);
      }
      if (CopyLargeColor != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(CopyLargeColor);
      }
      if (PrintSmallColor != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(PrintSmallColor);
      }
      if (PrintLargeColor != 0) {
        output.WriteRawTag(72);
        output.WriteInt32(PrintLargeColor);
      }
      if (Scan4Mail != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(Scan4Mail);
      }
      if (Scan4Network != 0) {
        output.WriteRawTag(88);
        output.WriteInt32(Scan4Network);
      }
      if (Sendfax != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(Sendfax);
      }
      if (Receivefax != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(Receivefax);
      }
      if (MinimumLoginBalance != 0) {
        output.WriteRawTag(112);
        output.WriteInt32(MinimumLoginBalance);
      }
      if (DecimalPlaces != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(DecimalPlaces);
      }
      if (Currency != global::DraroRa.Currency.Euro) {
        // Field 16 with varint type gives tag 16<<3 = 128. That no longer fits in seven bits, so
        // its varint takes two bytes, 0x80 then 0x01, written as 128, 1. Fields 17 and 18 follow
        // the same pattern with 136, 1 and 144, 1.
        output.WriteRawTag(128, 1);
        output.WriteEnum((int) Currency);
      }
      if (PlotterAccountingType != global::DraroRa.PlotterAccoutingType.NoPlotter) {
        output.WriteRawTag(136, 1);
        output.WriteEnum((int) PlotterAccountingType);
      }
      if (PlotterUnitPrice != 0) {
        output.WriteRawTag(144, 1);
        output.WriteInt32(PlotterUnitPrice);
      }
      // Unknown fields go after all known fields, so data read from tags this class does not
      // handle is written back out.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // The total must equal the bytes WriteTo emits: a 1-byte tag for fields 1–15 plus the
      // encoded value, and nothing for default fields.
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (CopySmallBW != 0) {
        // Example: CopySmallBW = 300 encodes as the two-byte varint 0xAC 0x02, so it adds 1 + 2 =
        // 3. A negative int32 is sign-extended to a ten-byte varint and adds 11.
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
      if (MinimumLoginBalance != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MinimumLoginBalance);
      }
      if (DecimalPlaces != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(DecimalPlaces);
      }
      if (Currency != global::DraroRa.Currency.Euro) {
        // The 2 counts the two-byte tags of fields 16–18 that WriteTo writes as 128, 1, then 136,
        // 1 and 144, 1.
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) Currency);
      }
      if (PlotterAccountingType != global::DraroRa.PlotterAccoutingType.NoPlotter) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) PlotterAccountingType);
      }
      if (PlotterUnitPrice != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(PlotterUnitPrice);
      }
      if (_unknownFields != null) {
        // The unknown fields add their own stored tags and values, matching what WriteTo copies
        // out.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Pricetable other) {
      // A null source is ignored instead of raising an error.
      if (other == null) {
        return;
      }
      // Only non-default source values overwrite, so merging can set fields but never clear them.
      // Merging a source with CopySmallBW = 0 into a target holding 5 leaves 5, and a source Name
      // of "" keeps the target's name.
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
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
      if (other.MinimumLoginBalance != 0) {
        MinimumLoginBalance = other.MinimumLoginBalance;
      }
      if (other.DecimalPlaces != 0) {
        DecimalPlaces = other.DecimalPlaces;
      }
      if (other.Currency != global::DraroRa.Currency.Euro) {
        Currency = other.Currency;
      }
      if (other.PlotterAccountingType != global::DraroRa.PlotterAccoutingType.NoPlotter) {
        PlotterAccountingType = other.PlotterAccountingType;
      }
      if (other.PlotterUnitPrice != 0) {
        PlotterUnitPrice = other.PlotterUnitPrice;
      }
      // Unknown fields from the source are merged into this message's own set instead of being
      // dropped.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. A tag that appears twice
      // overwrites the earlier value, so the last occurrence wins, the same as merging two
      // messages.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed is stored rather than rejected. This includes a known field
            // number arriving with another wire type, for example 18, which is field 2 as
            // length-delimited.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Unlike WriteTo, reading assigns an explicitly sent empty string too; the result is
            // the same as leaving the field unset.
            Name = input.ReadString();
            break;
          }
          case 16: {
            CopySmallBW = input.ReadInt32();
            break;
          }
          case 24: {
            CopyLargeBW = input.ReadInt32();
            break;
          }
          case 32: {
            PrintSmallBW = input.ReadInt32();
            break;
          }
          case 40: {
            PrintLargeBW = input.ReadInt32();
            break;
          }
          case 48: {
            CopySmallColor = input.ReadInt32();
            break;
          }
          case 56: {
            CopyLargeColor = input.ReadInt32();
            break;
          }
          case 64: {
            PrintSmallColor = input.ReadInt32();
            break;
          }
          case 72: {
            PrintLargeColor = input.ReadInt32();
            break;
          }
          case 80: {
            Scan4Mail = input.ReadInt32();
            break;
          }
          case 88: {
            Scan4Network = input.ReadInt32();
            break;
          }
          case 96: {
            Sendfax = input.ReadInt32();
            break;
          }
          case 104: {
            Receivefax = input.ReadInt32();
            break;
          }
          case 112: {
            MinimumLoginBalance = input.ReadInt32();
            break;
          }
          case 120: {
            DecimalPlaces = input.ReadInt32();
            break;
          }
          // ReadTag returns the decoded varint, so the two raw bytes 128, 1 written by WriteTo
          // arrive here as the single value 128; the same holds for 136 and 144.
          case 128: {
            // Enum values are assigned straight to the backing field. ReadEnum yields the raw int,
            // and the cast keeps integers that match no declared member instead of rejecting them.
            currency_ = (global::DraroRa.Currency) input.ReadEnum();
            break;
          }
          case 136: {
            plotterAccountingType_ = (global::DraroRa.PlotterAccoutingType) input.ReadEnum();
            break;
          }
          case 144: {
            PlotterUnitPrice = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
