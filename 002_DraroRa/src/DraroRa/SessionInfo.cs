/*
 * Defines a message with sixteen fields, plus SessionInfoReflection, which builds its descriptor.
 * The fields are an enum result, four strings, four ints, a bool, a repeated list of CostCenter,
 * four optional sub-messages (one CostCenter, two Pricetable, one MfpSettings) and a Language
 * enum. The reflection class decodes embedded base64 descriptor bytes and links them to five
 * dependency descriptors, which are read first. WriteTo and CalculateSize visit fields in
 * field-number order, skip defaults and absent sub-messages, and must agree byte for byte.
 * MergeFrom(CodedInputStream) dispatches on each wire tag, merging sub-messages in place and
 * appending list entries. Unrecognised tags are kept in _unknownFields and written back, and Clone
 * deep-copies every sub-message.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

  public static partial class SessionInfoReflection {

    #region Descriptor
    /// <summary>
    /// Set once by the static constructor and never changed afterwards.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static SessionInfoReflection() {
      // Base64 descriptor text in pieces, joined and decoded once; its field numbers and types
      // must match the tags used in SessionInfo's WriteTo and MergeFrom.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci1UZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU2Vzc2lvbkluZm8ucHJv",
            "dG8SC3RvdWNob25HUlBDGjZUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3Mv",
            "U2Vzc2lvbkluZm9SZXN1bHRFbm0ucHJvdG8aLFRlcm1pbmFsL3RvdWNob25H",
            "cnBjL3Byb3Rvcy9QcmljZXRhYmxlLnByb3RvGixUZXJtaW5hbC90b3VjaG9u",
            "R3JwYy9wcm90b3MvQ29zdENlbnRlci5wcm90bxotVGVybWluYWwvdG91Y2hv",
            "bkdycGMvcHJvdG9zL01mcFNldHRpbmdzLnByb3RvGi1UZXJtaW5hbC90b3Vj",
            "aG9uR3JwYy9wcm90b3MvTGFuZ3VhZ2VFbm0ucHJvdG8iqQQKC1Nlc3Npb25J",
            "bmZvEi4KBnJlc3VsdBgBIAEoDjIeLnRvdWNob25HUlBDLlNlc3Npb25JbmZv",
            "UmVzdWx0EhEKCXNlc3Npb25JZBgCIAEoCRIVCg11c2VyRGlzcGxheUlkGAMg",
            "ASgJEhkKEXVucHJpbnRlZEpvYkNvdW50GAQgASgFEhcKD3ByaW50ZWRKb2JD",
            "b3VudBgFIAEoBRIvCg5jb3N0Q2VudGVyTGlzdBgGIAMoCzIXLnRvdWNob25H",
            "UlBDLkNvc3RDZW50ZXISMwoSY29zdENlbnRlckxhc3RVc2VkGAcgASgLMhcu",
            "dG91Y2hvbkdSUEMuQ29zdENlbnRlchIaChJhbGxvd0FkZENvc3RDZW50ZXIY",
            "CCABKAgSMAoPcHVyc2VQcmljZXRhYmxlGAkgASgLMhcudG91Y2hvbkdSUEMu",
            "UHJpY2V0YWJsZRI1ChRjb250aW5nZW50UHJpY2V0YWJsZRgKIAEoCzIXLnRv",
            "dWNob25HUlBDLlByaWNldGFibGUSDwoHZGl2aXNvchgLIAEoBRIPCgd1c2Vy",
            "TXNnGAwgASgJEi0KC21mcFNldHRpbmdzGA0gASgLMhgudG91Y2hvbkdSUEMu",
            "TWZwU2V0dGluZ3MSKwoMdXNlckxhbmd1YWdlGA4gASgOMhUudG91Y2hvbkdS",
            "UEMuTGFuZ3VhZ2USEQoJZXJyb3JDb2RlGA8gASgFEhAKCGVycm9yTXNnGBAg",
            "ASgJYgZwcm90bzM="));
      // Reading each dependency's Descriptor runs that reflection class's static constructor
      // first, so the imported descriptors exist before this one is built. The names array lists
      // the sixteen properties in field-number order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DraroRa.SessionInfoResultEnmReflection.Descriptor, global::DraroRa.PricetableReflection.Descriptor, global::DraroRa.CostCenterReflection.Descriptor, global::DraroRa.MfpSettingsReflection.Descriptor, global::DraroRa.LanguageEnmReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.SessionInfo), global::DraroRa.SessionInfo.Parser, new[]{ "Result", "SessionId", "UserDisplayId", "UnprintedJobCount", "PrintedJobCount", "CostCenterList", "CostCenterLastUsed", "AllowAddCostCenter", "PursePricetable", "ContingentPricetable", "Divisor", "UserMsg", "MfpSettings", "UserLanguage", "ErrorCode", "ErrorMsg" }, null, null, null)
          }));
    }
    #endregion

  }

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class SessionInfo : pb::IMessage<SessionInfo>
{
    /// <summary>
    /// Shared parser; each parse starts from a new empty SessionInfo holding the defaults below.
    /// </summary>
    private static readonly pb::MessageParser<SessionInfo> _parser = new pb::MessageParser<SessionInfo>(() => new SessionInfo());
    /// <summary>
    /// Null until an unrecognised tag is read; null adds nothing to hash, size or output.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "result" field.</summary>
    public const int ResultFieldNumber = 1;
    /// <summary>
    /// The code treats Ok as this field's default: an Ok result is not written, hashed or merged,
    /// so a reader of a message without field 1 sees Ok.
    /// </summary>
    private global::DraroRa.SessionInfoResult result_ = global::DraroRa.SessionInfoResult.Ok;

    /// <summary>Field number for the "sessionId" field.</summary>
    public const int SessionIdFieldNumber = 2;
    /// <summary>
    /// Empty-string defaults keep SessionId, UserDisplayId, UserMsg and ErrorMsg non-null, which
    /// the .Length checks below rely on.
    /// </summary>
    private string sessionId_ = "";

    /// <summary>Field number for the "userDisplayId" field.</summary>
    public const int UserDisplayIdFieldNumber = 3;
    private string userDisplayId_ = "";

    /// <summary>Field number for the "unprintedJobCount" field.</summary>
    public const int UnprintedJobCountFieldNumber = 4;
    /// <summary>
    /// Zero counts are not written; a negative count takes ten bytes on the wire.
    /// </summary>
    private int unprintedJobCount_;

    /// <summary>Field number for the "printedJobCount" field.</summary>
    public const int PrintedJobCountFieldNumber = 5;
    private int printedJobCount_;

    /// <summary>Field number for the "costCenterList" field.</summary>
    public const int CostCenterListFieldNumber = 6;
    /// <summary>
    /// Codec for field 6 under tag 50 (6 &lt;&lt; 3 | 2): every list element is its own
    /// length-delimited record under that tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::DraroRa.CostCenter> _repeated_costCenterList_codec
        = pb::FieldCodec.ForMessage(50, global::DraroRa.CostCenter.Parser);
    /// <summary>
    /// Readonly and created up front, so CostCenterList is never null; an empty list writes
    /// nothing.
    /// </summary>
    private readonly pbc::RepeatedField<global::DraroRa.CostCenter> costCenterList_ = new pbc::RepeatedField<global::DraroRa.CostCenter>();

    /// <summary>Field number for the "costCenterLastUsed" field.</summary>
    public const int CostCenterLastUsedFieldNumber = 7;
    /// <summary>
    /// The message-typed fields (this one, the two price tables and MfpSettings) start null,
    /// meaning absent; nothing is written for them until they are set.
    /// </summary>
    private global::DraroRa.CostCenter costCenterLastUsed_;

    /// <summary>Field number for the "allowAddCostCenter" field.</summary>
    public const int AllowAddCostCenterFieldNumber = 8;
    private bool allowAddCostCenter_;

    /// <summary>Field number for the "pursePricetable" field.</summary>
    public const int PursePricetableFieldNumber = 9;
    private global::DraroRa.Pricetable pursePricetable_;

    /// <summary>Field number for the "contingentPricetable" field.</summary>
    public const int ContingentPricetableFieldNumber = 10;
    private global::DraroRa.Pricetable contingentPricetable_;

    /// <summary>Field number for the "divisor" field.</summary>
    public const int DivisorFieldNumber = 11;
    /// <summary>
    /// Any int is stored and sent as is; zero is the default and is not written.
    /// </summary>
    private int divisor_;

    /// <summary>Field number for the "userMsg" field.</summary>
    public const int UserMsgFieldNumber = 12;
    private string userMsg_ = "";

    /// <summary>Field number for the "mfpSettings" field.</summary>
    public const int MfpSettingsFieldNumber = 13;
    private global::DraroRa.MfpSettings mfpSettings_;

    /// <summary>Field number for the "userLanguage" field.</summary>
    public const int UserLanguageFieldNumber = 14;
    /// <summary>
    /// De is the zero value, so German is never sent and is what any reader sees by default.
    /// </summary>
    private global::DraroRa.Language userLanguage_ = global::DraroRa.Language.De;

    /// <summary>Field number for the "errorCode" field.</summary>
    public const int ErrorCodeFieldNumber = 15;
    /// <summary>
    /// A zero ErrorCode is not written, so a reader cannot tell it from an unset one.
    /// </summary>
    private int errorCode_;

    /// <summary>Field number for the "errorMsg" field.</summary>
    public const int ErrorMsgFieldNumber = 16;
    private string errorMsg_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<SessionInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 among the message types of SessionInfoReflection.Descriptor.
      get { return global::DraroRa.SessionInfoReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SessionInfo() {
      // Partial hook that runs only if another part of the class implements it.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SessionInfo(SessionInfo other) : this() {
      // Enums, strings and numbers are copied directly; strings are immutable, so sharing them is
      // enough.
      result_ = other.result_;
      sessionId_ = other.sessionId_;
      userDisplayId_ = other.userDisplayId_;
      unprintedJobCount_ = other.unprintedJobCount_;
      printedJobCount_ = other.printedJobCount_;
      // Cloning the list, elements included, gives the copy its own entries; the readonly field
      // may be reassigned because this is a constructor.
      costCenterList_ = other.costCenterList_.Clone();
      // Each nested message is cloned when present and left null when absent, so edits to the copy
      // never reach the source.
      costCenterLastUsed_ = other.costCenterLastUsed_ != null ? other.costCenterLastUsed_.Clone() : null;
      allowAddCostCenter_ = other.allowAddCostCenter_;
      pursePricetable_ = other.pursePricetable_ != null ? other.pursePricetable_.Clone() : null;
      contingentPricetable_ = other.contingentPricetable_ != null ? other.contingentPricetable_.Clone() : null;
      divisor_ = other.divisor_;
      userMsg_ = other.userMsg_;
      mfpSettings_ = other.mfpSettings_ != null ? other.mfpSettings_.Clone() : null;
      userLanguage_ = other.userLanguage_;
      errorCode_ = other.errorCode_;
      errorMsg_ = other.errorMsg_;
      // Unknown fields are copied too, so the clone serializes to the same bytes.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SessionInfo Clone() {
      return new SessionInfo(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.SessionInfoResult Result {
      get { return result_; }
      set {
        // Any value is stored, including one with no named member; an Ok value is simply not
        // written.
        result_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string SessionId {
      get { return sessionId_; }
      set {
        // CheckNotNull throws on null, as do the other string setters; assign the empty string to
        // clear.
        sessionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string UserDisplayId {
      get { return userDisplayId_; }
      set {
        userDisplayId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int UnprintedJobCount {
      get { return unprintedJobCount_; }
      set {
        unprintedJobCount_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int PrintedJobCount {
      get { return printedJobCount_; }
      set {
        printedJobCount_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pbc::RepeatedField<global::DraroRa.CostCenter> CostCenterList {
      // Get-only: the list is changed in place, never swapped for another.
      get { return costCenterList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.CostCenter CostCenterLastUsed {
      get { return costCenterLastUsed_; }
      set {
        // Assigning null removes the sub-message; the same holds for the price tables and
        // MfpSettings.
        costCenterLastUsed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool AllowAddCostCenter {
      get { return allowAddCostCenter_; }
      set {
        allowAddCostCenter_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.Pricetable PursePricetable {
      get { return pursePricetable_; }
      set {
        pursePricetable_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.Pricetable ContingentPricetable {
      get { return contingentPricetable_; }
      set {
        contingentPricetable_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Divisor {
      get { return divisor_; }
      set {
        divisor_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string UserMsg {
      get { return userMsg_; }
      set {
        userMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.MfpSettings MfpSettings {
      get { return mfpSettings_; }
      set {
        mfpSettings_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.Language UserLanguage {
      get { return userLanguage_; }
      set {
        // Setting De returns the field to its default: it is then neither written nor hashed.
        userLanguage_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int ErrorCode {
      get { return errorCode_; }
      set {
        errorCode_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string ErrorMsg {
      get { return errorMsg_; }
      set {
        errorMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // The as cast makes null or any other type compare unequal.
      return Equals(other as SessionInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(SessionInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Enums compare by numeric value; strings compare ordinally.
      if (Result != other.Result) return false;
      if (SessionId != other.SessionId) return false;
      if (UserDisplayId != other.UserDisplayId) return false;
      if (UnprintedJobCount != other.UnprintedJobCount) return false;
      if (PrintedJobCount != other.PrintedJobCount) return false;
      // The lists must hold equal entries in the same order.
      if(!costCenterList_.Equals(other.costCenterList_)) return false;
      // object.Equals treats two nulls as equal and a null against a present sub-message as
      // unequal; otherwise it uses the sub-message's own Equals.
      if (!object.Equals(CostCenterLastUsed, other.CostCenterLastUsed)) return false;
      if (AllowAddCostCenter != other.AllowAddCostCenter) return false;
      if (!object.Equals(PursePricetable, other.PursePricetable)) return false;
      if (!object.Equals(ContingentPricetable, other.ContingentPricetable)) return false;
      if (Divisor != other.Divisor) return false;
      if (UserMsg != other.UserMsg) return false;
      if (!object.Equals(MfpSettings, other.MfpSettings)) return false;
      if (UserLanguage != other.UserLanguage) return false;
      if (ErrorCode != other.ErrorCode) return false;
      if (ErrorMsg != other.ErrorMsg) return false;
      // Unknown fields take part in equality as well.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field. For example, with UnprintedJobCount = 3
      // and PrintedJobCount = 3 the two XORs cancel each other out.
      int hash = 1;
      if (Result != global::DraroRa.SessionInfoResult.Ok) hash ^= Result.GetHashCode();
      if (SessionId.Length != 0) hash ^= SessionId.GetHashCode();
      if (UserDisplayId.Length != 0) hash ^= UserDisplayId.GetHashCode();
      if (UnprintedJobCount != 0) hash ^= UnprintedJobCount.GetHashCode();
      if (PrintedJobCount != 0) hash ^= PrintedJobCount.GetHashCode();
      // The list is always hashed, even when empty.
      hash ^= costCenterList_.GetHashCode();
      if (costCenterLastUsed_ != null) hash ^= CostCenterLastUsed.GetHashCode();
      if (AllowAddCostCenter != false) hash ^= AllowAddCostCenter.GetHashCode();
      if (pursePricetable_ != null) hash ^= PursePricetable.GetHashCode();
      if (contingentPricetable_ != null) hash ^= ContingentPricetable.GetHashCode();
      if (Divisor != 0) hash ^= Divisor.GetHashCode();
      if (UserMsg.Length != 0) hash ^= UserMsg.GetHashCode();
      if (mfpSettings_ != null) hash ^= MfpSettings.GetHashCode();
      if (UserLanguage != global::DraroRa.Language.De) hash ^= UserLanguage.GetHashCode();
      if (ErrorCode != 0) hash ^= ErrorCode.GetHashCode();
      if (ErrorMsg.Length != 0) hash ^= ErrorMsg.GetHashCode();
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
      // JSON-like text meant for logs and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Result != global::DraroRa.SessionInfoResult.Ok) {
        // Tag 8 is field 1 << 3 | 0; WriteEnum sends the numeric value as a varint.
        output.WriteRawTag(8);
        output.WriteEnum((int) Result);
      }
      if (SessionId.Length != 0) {
        // Tag 18 is field 2 << 3 | 2 (a length-delimited string).
        output.WriteRawTag(18);
        output.WriteString(SessionId);
      }
      if (UserDisplayId.Length != 0) {
        // Tag 26 is field 3 << 3 | 2.
        output.WriteRawTag(26);
        output.WriteString(UserDisplayId);
      }
      if (UnprintedJobCount != 0) {
        // Tag 32 is field 4 << 3 | 0.
        output.WriteRawTag(32);
        output.WriteInt32(UnprintedJobCount);
      }
      if (PrintedJobCount != 0) {
        // Tag 40 is field 5 << 3 | 0.
        output.WriteRawTag(40);
        output.WriteInt32(PrintedJobCount);
      }
      // One tag-50 record per entry, in list order, placed between fields 5 and 7 to keep
      // field-number order.
      costCenterList_.WriteTo(output, _repeated_costCenterList_codec);
      if (costCenterLastUsed_ != null) {
        // Tag 58 is field 7 << 3 | 2; the sub-message goes out as its length, then its bytes.
        output.WriteRawTag(58);
        output.WriteMessage(CostCenterLastUsed);
      }
      if (AllowAddCostCenter != false) {
        // Tag 64 is field 8 << 3 | 0.
        output.WriteRawTag(64);
        output.WriteBool(AllowAddCostCenter);
      }
      if (pursePricetable_ != null) {
        // Tag 74 is field 9 << 3 | 2.
        output.WriteRawTag(74);
        output.WriteMessage(PursePricetable);
      }
      if (contingentPricetable_ != null) {
        // Tag 82 is field 10 << 3 | 2.
        output.WriteRawTag(82);
        output.WriteMessage(ContingentPricetable);
      }
      if (Divisor != 0) {
        // Tag 88 is field 11 << 3 | 0.
        output.WriteRawTag(88);
        output.WriteInt32(Divisor);
      }
      if (UserMsg.Length != 0) {
        // Tag 98 is field 12 << 3 | 2.
        output.WriteRawTag(98);
        output.WriteString(UserMsg);
      }
      if (mfpSettings_ != null) {
        // Tag 106 is field 13 << 3 | 2.
        output.WriteRawTag(106);
        output.WriteMessage(MfpSettings);
      }
      if (UserLanguage != global::DraroRa.Language.De) {
        // Tag 112 is field 14 << 3 | 0.
        output.WriteRawTag(112);
        output.WriteEnum((int) UserLanguage);
      }
      if (ErrorCode != 0) {
        // Tag 120 is field 15 << 3 | 0; tags up to 127 fit in a single byte.
        output.WriteRawTag(120);
        output.WriteInt32(ErrorCode);
      }
      if (ErrorMsg.Length != 0) {
        // Field 16 gives tag 16 << 3 | 2 = 130, above 127, so it takes two varint bytes: first the
        // low seven bits (2) with the continuation bit set, which is 130, then 1.
        output.WriteRawTag(130, 1);
        output.WriteString(ErrorMsg);
      }
      if (_unknownFields != null) {
        // Unknown fields follow all known fields.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Must equal the bytes WriteTo emits; every field up to 15 adds a one-byte tag plus its
      // encoded value.
      int size = 0;
      if (Result != global::DraroRa.SessionInfoResult.Ok) {
        // ComputeEnumSize is the varint length of the numeric value; a negative value takes ten
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Result);
      }
      if (SessionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SessionId);
      }
      if (UserDisplayId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UserDisplayId);
      }
      if (UnprintedJobCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UnprintedJobCount);
      }
      if (PrintedJobCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PrintedJobCount);
      }
      // The codec counts a tag byte, a length prefix and the body for each entry.
      size += costCenterList_.CalculateSize(_repeated_costCenterList_codec);
      if (costCenterLastUsed_ != null) {
        // ComputeMessageSize includes the sub-message's length prefix. For example, a 200-byte
        // body needs a 2-byte prefix, so with the tag the field adds 1 + 2 + 200 = 203.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CostCenterLastUsed);
      }
      if (AllowAddCostCenter != false) {
        // A bool is one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (pursePricetable_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PursePricetable);
      }
      if (contingentPricetable_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ContingentPricetable);
      }
      if (Divisor != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Divisor);
      }
      if (UserMsg.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UserMsg);
      }
      if (mfpSettings_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MfpSettings);
      }
      if (UserLanguage != global::DraroRa.Language.De) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) UserLanguage);
      }
      if (ErrorCode != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ErrorCode);
      }
      if (ErrorMsg.Length != 0) {
        // 2 for the two-byte tag of field 16, matching WriteRawTag(130, 1) in WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(ErrorMsg);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(SessionInfo other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // Scalars, enums and strings are copied only when other holds a non-default value, so
      // merging never resets a field here to Ok, "", 0, false or De.
      if (other.Result != global::DraroRa.SessionInfoResult.Ok) {
        Result = other.Result;
      }
      if (other.SessionId.Length != 0) {
        SessionId = other.SessionId;
      }
      if (other.UserDisplayId.Length != 0) {
        UserDisplayId = other.UserDisplayId;
      }
      if (other.UnprintedJobCount != 0) {
        UnprintedJobCount = other.UnprintedJobCount;
      }
      if (other.PrintedJobCount != 0) {
        PrintedJobCount = other.PrintedJobCount;
      }
      // List entries from other are appended after the existing ones.
      costCenterList_.Add(other.costCenterList_);
      if (other.costCenterLastUsed_ != null) {
        // A missing sub-message is created first so that other's one is merged into it field by
        // field; an existing one keeps the fields that other leaves at default.
        if (costCenterLastUsed_ == null) {
          CostCenterLastUsed = new global::DraroRa.CostCenter();
        }
        CostCenterLastUsed.MergeFrom(other.CostCenterLastUsed);
      }
      if (other.AllowAddCostCenter != false) {
        AllowAddCostCenter = other.AllowAddCostCenter;
      }
      if (other.pursePricetable_ != null) {
        if (pursePricetable_ == null) {
          PursePricetable = new global::DraroRa.Pricetable();
        }
        PursePricetable.MergeFrom(other.PursePricetable);
      }
      if (other.contingentPricetable_ != null) {
        if (contingentPricetable_ == null) {
          ContingentPricetable = new global::DraroRa.Pricetable();
        }
        ContingentPricetable.MergeFrom(other.ContingentPricetable);
      }
      if (other.Divisor != 0) {
        Divisor = other.Divisor;
      }
      if (other.UserMsg.Length != 0) {
        UserMsg = other.UserMsg;
      }
      if (other.mfpSettings_ != null) {
        if (mfpSettings_ == null) {
          MfpSettings = new global::DraroRa.MfpSettings();
        }
        MfpSettings.MergeFrom(other.MfpSettings);
      }
      // A De in other leaves UserLanguage as it is, so merging cannot switch a message back to De.
      if (other.UserLanguage != global::DraroRa.Language.De) {
        UserLanguage = other.UserLanguage;
      }
      if (other.ErrorCode != 0) {
        ErrorCode = other.ErrorCode;
      }
      if (other.ErrorMsg.Length != 0) {
        ErrorMsg = other.ErrorMsg;
      }
      // Unknown fields of both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag with no case, including a known field number sent with another wire type, is
            // kept in _unknownFields rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // The raw number is cast without a check, so a value with no named member is kept and
            // written back unchanged.
            result_ = (global::DraroRa.SessionInfoResult) input.ReadEnum();
            break;
          }
          case 18: {
            SessionId = input.ReadString();
            break;
          }
          case 26: {
            UserDisplayId = input.ReadString();
            break;
          }
          case 32: {
            UnprintedJobCount = input.ReadInt32();
            break;
          }
          case 40: {
            PrintedJobCount = input.ReadInt32();
            break;
          }
          case 50: {
            // Each tag-50 record carries one entry; a list of n entries hits this case n times and
            // appends each one.
            costCenterList_.AddEntriesFrom(input, _repeated_costCenterList_codec);
            break;
          }
          case 58: {
            // A repeated field 7 merges into the sub-message already read instead of replacing it;
            // the price tables and MfpSettings below behave the same way.
            if (costCenterLastUsed_ == null) {
              costCenterLastUsed_ = new global::DraroRa.CostCenter();
            }
            input.ReadMessage(costCenterLastUsed_);
            break;
          }
          case 64: {
            AllowAddCostCenter = input.ReadBool();
            break;
          }
          case 74: {
            if (pursePricetable_ == null) {
              pursePricetable_ = new global::DraroRa.Pricetable();
            }
            input.ReadMessage(pursePricetable_);
            break;
          }
          case 82: {
            if (contingentPricetable_ == null) {
              contingentPricetable_ = new global::DraroRa.Pricetable();
            }
            input.ReadMessage(contingentPricetable_);
            break;
          }
          case 88: {
            // A scalar that occurs more than once keeps its last value.
            Divisor = input.ReadInt32();
            break;
          }
          case 98: {
            UserMsg = input.ReadString();
            break;
          }
          case 106: {
            if (mfpSettings_ == null) {
              mfpSettings_ = new global::DraroRa.MfpSettings();
            }
            input.ReadMessage(mfpSettings_);
            break;
          }
          case 112: {
            // As with Result, the cast keeps a numeric value that has no named member.
            UserLanguage = (global::DraroRa.Language) input.ReadEnum();
            break;
          }
          case 120: {
            ErrorCode = input.ReadInt32();
            break;
          }
          // ReadTag returns the whole varint tag, so the two-byte tag of field 16 arrives here as
          // 130.
          case 130: {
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
