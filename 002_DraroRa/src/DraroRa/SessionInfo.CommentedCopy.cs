/*
 * SessionInfo is a protobuf message that carries a session reply: a result status, two strings,
 * job counts, a list and a last-used entry of CostCenter, two Pricetable messages, a divisor, a
 * user message, MfpSettings, a language and error details. WriteTo and CalculateSize turn it into
 * bytes, and MergeFrom(CodedInputStream) reads it back by switching on each tag. Both serializers
 * skip any field that holds its default value (0, "", false, the first enum member or a null
 * submessage). Tags the parser does not recognise are kept in _unknownFields, so they are written
 * back out and also count toward size, equality and hash. CalculateSize has to agree byte for byte
 * with WriteTo, because the library uses it to write the length prefix when this message is nested
 * inside another.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

#region Messages
/// <summary>
/// Equality is structural: it covers all sixteen fields plus the unknown fields, and Clone produces
/// a deep copy.
/// </summary>
public sealed class SessionInfo : pb::IMessage<SessionInfo>
    , global::System.IEquatable<SessionInfo>
    , pb::IDeepCloneable<SessionInfo>
{
  /// <summary>
  /// The shared parser builds an empty instance through this factory and then merges the input into
  /// it, so parsing starts from the default state of every field.
  /// </summary>
  private static readonly pb::MessageParser<SessionInfo> _parser = new pb::MessageParser<SessionInfo>(() => new SessionInfo());
  /// <summary>
  /// This stays null until the parser meets a tag that has no case in the switch; every member that
  /// reads it checks for null first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<SessionInfo> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 means this message must be the first message type in the SessionInfoReflection file
    // descriptor; reordering the types there would break this lookup.
    get { return global::DraroRa.SessionInfoReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SessionInfo() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SessionInfo(SessionInfo other) : this() {
    result_ = other.result_;
    sessionId_ = other.sessionId_;
    userDisplayId_ = other.userDisplayId_;
    unprintedJobCount_ = other.unprintedJobCount_;
    printedJobCount_ = other.printedJobCount_;
    costCenterList_ = other.costCenterList_.Clone();
    // The null check keeps an absent submessage absent. An empty instance would be serialized as a
    // tag followed by length 0, so it would differ from null on the wire and in Equals.
    CostCenterLastUsed = other.costCenterLastUsed_ != null ? other.CostCenterLastUsed.Clone() : null;
    allowAddCostCenter_ = other.allowAddCostCenter_;
    PursePricetable = other.pursePricetable_ != null ? other.PursePricetable.Clone() : null;
    ContingentPricetable = other.contingentPricetable_ != null ? other.ContingentPricetable.Clone() : null;
    divisor_ = other.divisor_;
    userMsg_ = other.userMsg_;
    MfpSettings = other.mfpSettings_ != null ? other.MfpSettings.Clone() : null;
    userLanguage_ = other.userLanguage_;
    errorCode_ = other.errorCode_;
    errorMsg_ = other.errorMsg_;
    // Unknown fields are cloned as well, so a copy re-serializes the same extra data as its
    // source.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SessionInfo Clone() {
    return new SessionInfo(this);
  }

  /// <summary>Field number for the "result" field.</summary>
  public const int ResultFieldNumber = 1;
  /// <summary>
  /// SessionInfoResultOk is the default, so an OK result is never written, merged or hashed, and it
  /// looks exactly like "not set".
  /// </summary>
  private global::DraroRa.SessionInfoResult result_ = global::DraroRa.SessionInfoResult.SessionInfoResultOk;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.SessionInfoResult Result {
    get { return result_; }
    set {
      result_ = value;
    }
  }

  /// <summary>Field number for the "sessionId" field.</summary>
  public const int SessionIdFieldNumber = 2;
  private string sessionId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string SessionId {
    get { return sessionId_; }
    set {
      // Assigning null throws ArgumentNullException through CheckNotNull; the empty string is the
      // "unset" state instead.
      sessionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "userDisplayId" field.</summary>
  public const int UserDisplayIdFieldNumber = 3;
  private string userDisplayId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string UserDisplayId {
    get { return userDisplayId_; }
    set {
      userDisplayId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "unprintedJobCount" field.</summary>
  public const int UnprintedJobCountFieldNumber = 4;
  private int unprintedJobCount_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int UnprintedJobCount {
    get { return unprintedJobCount_; }
    set {
      unprintedJobCount_ = value;
    }
  }

  /// <summary>Field number for the "printedJobCount" field.</summary>
  public const int PrintedJobCountFieldNumber = 5;
  private int printedJobCount_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int PrintedJobCount {
    get { return printedJobCount_; }
    set {
      printedJobCount_ = value;
    }
  }

  /// <summary>Field number for the "costCenterList" field.</summary>
  public const int CostCenterListFieldNumber = 6;
  /// <summary>
  /// Tag 50 comes from field 6 shifted left by 3, with wire type 2 (length-delimited) OR-ed in: 6
  /// &lt;&lt; 3 | 2 = 50.
  /// </summary>
  private static readonly pb::FieldCodec<global::DraroRa.CostCenter> _repeated_costCenterList_codec
      = pb::FieldCodec.ForMessage(50, global::DraroRa.CostCenter.Parser);
  /// <summary>
  /// The field is readonly and has no setter, so callers change the list in place; MergeFrom and
  /// the parser append to it rather than replacing it.
  /// </summary>
  private readonly pbc::RepeatedField<global::DraroRa.CostCenter> costCenterList_ = new pbc::RepeatedField<global::DraroRa.CostCenter>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::DraroRa.CostCenter> CostCenterList {
    get { return costCenterList_; }
  }

  /// <summary>Field number for the "costCenterLastUsed" field.</summary>
  public const int CostCenterLastUsedFieldNumber = 7;
  /// <summary>
  /// Null means absent. A non-null instance is serialized even when all of its own fields are
  /// default.
  /// </summary>
  private global::DraroRa.CostCenter costCenterLastUsed_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.CostCenter CostCenterLastUsed {
    get { return costCenterLastUsed_; }
    set {
      costCenterLastUsed_ = value;
    }
  }

  /// <summary>Field number for the "allowAddCostCenter" field.</summary>
  public const int AllowAddCostCenterFieldNumber = 8;
  private bool allowAddCostCenter_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool AllowAddCostCenter {
    get { return allowAddCostCenter_; }
    set {
      allowAddCostCenter_ = value;
    }
  }

  /// <summary>Field number for the "pursePricetable" field.</summary>
  public const int PursePricetableFieldNumber = 9;
  private global::DraroRa.Pricetable pursePricetable_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.Pricetable PursePricetable {
    get { return pursePricetable_; }
    set {
      pursePricetable_ = value;
    }
  }

  /// <summary>Field number for the "contingentPricetable" field.</summary>
  public const int ContingentPricetableFieldNumber = 10;
  private global::DraroRa.Pricetable contingentPricetable_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.Pricetable ContingentPricetable {
    get { return contingentPricetable_; }
    set {
      contingentPricetable_ = value;
    }
  }

  /// <summary>Field number for the "divisor" field.</summary>
  public const int DivisorFieldNumber = 11;
  private int divisor_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int Divisor {
    get { return divisor_; }
    set {
      divisor_ = value;
    }
  }

  /// <summary>Field number for the "userMsg" field.</summary>
  public const int UserMsgFieldNumber = 12;
  private string userMsg_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string UserMsg {
    get { return userMsg_; }
    set {
      userMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "mfpSettings" field.</summary>
  public const int MfpSettingsFieldNumber = 13;
  private global::DraroRa.MfpSettings mfpSettings_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.MfpSettings MfpSettings {
    get { return mfpSettings_; }
    set {
      mfpSettings_ = value;
    }
  }

  /// <summary>Field number for the "userLanguage" field.</summary>
  public const int UserLanguageFieldNumber = 14;
  /// <summary>
  /// LanguageEn is the default, so a message explicitly set to English serializes the same as one
  /// that never set a language.
  /// </summary>
  private global::DraroRa.Language userLanguage_ = global::DraroRa.Language.LanguageEn;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::DraroRa.Language UserLanguage {
    get { return userLanguage_; }
    set {
      userLanguage_ = value;
    }
  }

  /// <summary>Field number for the "errorCode" field.</summary>
  public const int ErrorCodeFieldNumber = 15;
  private int errorCode_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int ErrorCode {
    get { return errorCode_; }
    set {
      errorCode_ = value;
    }
  }

  /// <summary>Field number for the "errorMsg" field.</summary>
  public const int ErrorMsgFieldNumber = 16;
  private string errorMsg_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string ErrorMsg {
    get { return errorMsg_; }
    set {
      errorMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // An argument that is not a SessionInfo becomes null through the as cast, and the typed
    // overload then returns false.
    return Equals(other as SessionInfo);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(SessionInfo other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Result != other.Result) return false;
    if (SessionId != other.SessionId) return false;
    if (UserDisplayId != other.UserDisplayId) return false;
    if (UnprintedJobCount != other.UnprintedJobCount) return false;
    if (PrintedJobCount != other.PrintedJobCount) return false;
    // RepeatedField equality compares the entries element by element and in order, so the same
    // entries in a different order count as unequal.
    if(!costCenterList_.Equals(other.costCenterList_)) return false;
    // The static object.Equals treats two nulls as equal, and it calls the submessage's own Equals
    // when the left side is non-null.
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
    // Unknown fields take part in equality too, so two messages that differ only in unrecognised
    // data are not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // The hash starts at 1 and XORs in only the non-default fields. Because default fields add
    // nothing, it matches Equals, where a default field compares equal to another default.
    int hash = 1;
    if (Result != global::DraroRa.SessionInfoResult.SessionInfoResultOk) hash ^= Result.GetHashCode();
    if (SessionId.Length != 0) hash ^= SessionId.GetHashCode();
    if (UserDisplayId.Length != 0) hash ^= UserDisplayId.GetHashCode();
    if (UnprintedJobCount != 0) hash ^= UnprintedJobCount.GetHashCode();
    if (PrintedJobCount != 0) hash ^= PrintedJobCount.GetHashCode();
    hash ^= costCenterList_.GetHashCode();
    if (costCenterLastUsed_ != null) hash ^= CostCenterLastUsed.GetHashCode();
    if (AllowAddCostCenter != false) hash ^= AllowAddCostCenter.GetHashCode();
    if (pursePricetable_ != null) hash ^= PursePricetable.GetHashCode();
    if (contingentPricetable_ != null) hash ^= ContingentPricetable.GetHashCode();
    if (Divisor != 0) hash ^= Divisor.GetHashCode();
    if (UserMsg.Length != 0) hash ^= UserMsg.GetHashCode();
    if (mfpSettings_ != null) hash ^= MfpSettings.GetHashCode();
    if (UserLanguage != global::DraroRa.Language.LanguageEn) hash ^= UserLanguage.GetHashCode();
    if (ErrorCode != 0) hash ^= ErrorCode.GetHashCode();
    if (ErrorMsg.Length != 0) hash ^= ErrorMsg.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // This produces JSON meant for diagnostics only, not a format that can be parsed back.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields are written in field-number order, and each tag is field << 3 | wire type. For
    // example, Result is field 1 varint: 1 << 3 | 0 = 8, and SessionId is field 2
    // length-delimited: 2 << 3 | 2 = 18.
    if (Result != global::DraroRa.SessionInfoResult.SessionInfoResultOk) {
      output.WriteRawTag(8);
      output.WriteEnum((int) Result);
    }
    if (SessionId.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(SessionId);
    }
    if (UserDisplayId.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(UserDisplayId);
    }
    if (UnprintedJobCount != 0) {
      output.WriteRawTag(32);
      output.WriteInt32(UnprintedJobCount);
    }
    if (PrintedJobCount != 0) {
      output.WriteRawTag(40);
      output.WriteInt32(PrintedJobCount);
    }
    // Each list entry is written as tag 50, a length and the entry's bytes; an empty list writes
    // nothing.
    costCenterList_.WriteTo(output, _repeated_costCenterList_codec);
    // A submessage is written as tag 58 (7 << 3 | 2), followed by its length and its body.
    if (costCenterLastUsed_ != null) {
      output.WriteRawTag(58);
      output.WriteMessage(CostCenterLastUsed);
    }
    if (AllowAddCostCenter != false) {
      output.WriteRawTag(64);
      output.WriteBool(AllowAddCostCenter);
    }
    if (pursePricetable_ != null) {
      output.WriteRawTag(74);
      output.WriteMessage(PursePricetable);
    }
    if (contingentPricetable_ != null) {
      output.WriteRawTag(82);
      output.WriteMessage(ContingentPricetable);
    }
    if (Divisor != 0) {
      output.WriteRawTag(88);
      output.WriteInt32(Divisor);
    }
    if (UserMsg.Length != 0) {
      output.WriteRawTag(98);
      output.WriteString(UserMsg);
    }
    if (mfpSettings_ != null) {
      output.WriteRawTag(106);
      output.WriteMessage(MfpSettings);
    }
    if (UserLanguage != global::DraroRa.Language.LanguageEn) {
      output.WriteRawTag(112);
      output.WriteEnum((int) UserLanguage);
    }
    if (ErrorCode != 0) {
      output.WriteRawTag(120);
      output.WriteInt32(ErrorCode);
    }
    if (ErrorMsg.Length != 0) {
      // Field 16 gives tag 16 << 3 | 2 = 130. Since that is above 127, its varint takes two bytes,
      // 0x82 and 0x01, which is why two raw bytes are written here.
      output.WriteRawTag(130, 1);
      output.WriteString(ErrorMsg);
    }
    if (_unknownFields != null) {
      // Unknown fields are appended after all known fields, in the form they were read.
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Result != global::DraroRa.SessionInfoResult.SessionInfoResultOk) {
      // The 1 is the one-byte tag, because every field from 1 to 15 encodes its tag in a single
      // byte.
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
    size += costCenterList_.CalculateSize(_repeated_costCenterList_codec);
    if (costCenterLastUsed_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(CostCenterLastUsed);
    }
    if (AllowAddCostCenter != false) {
      // A bool costs one tag byte plus one value byte.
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
    if (UserLanguage != global::DraroRa.Language.LanguageEn) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) UserLanguage);
    }
    if (ErrorCode != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ErrorCode);
    }
    if (ErrorMsg.Length != 0) {
      // The 2 accounts for the two-byte tag of field 16 (130, 1), unlike the single-byte tags
      // above.
      size += 2 + pb::CodedOutputStream.ComputeStringSize(ErrorMsg);
    }
    if (_unknownFields != null) {
      // The size of the unknown fields is added so the total still matches what WriteTo emits.
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(SessionInfo other) {
    // Merging null changes nothing.
    if (other == null) {
      return;
    }
    // Only non-default source values overwrite the target. For example, if other.Divisor is 0 and
    // this Divisor is 5, the result stays 5, so a merge cannot reset a field back to its default.
    if (other.Result != global::DraroRa.SessionInfoResult.SessionInfoResultOk) {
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
    // The source's entries are appended after the existing ones, so merging two lists of 2 entries
    // each leaves 4.
    costCenterList_.Add(other.costCenterList_);
    if (other.costCenterLastUsed_ != null) {
      // A missing target submessage is created empty first and then merged field by field, so
      // values already set in an existing target survive unless the source overrides them.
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
    if (other.UserLanguage != global::DraroRa.Language.LanguageEn) {
      UserLanguage = other.UserLanguage;
    }
    if (other.ErrorCode != 0) {
      ErrorCode = other.ErrorCode;
    }
    if (other.ErrorMsg.Length != 0) {
      ErrorMsg = other.ErrorMsg;
    }
    // Unknown fields from both messages are combined, and the helper handles a null on either
    // side.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop; each loop iteration handles
    // one field occurrence.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // An unrecognised tag is stored rather than skipped. This includes a known field number
          // that arrives with an unexpected wire type, since the cases match the full tag value
          // and not just the field number.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 8: {
          // A number with no matching enum member is still stored through the cast, so it survives
          // a round trip.
          Result = (global::DraroRa.SessionInfoResult) input.ReadEnum();
          break;
        }
        case 18: {
          // If a scalar or string field appears twice in the input, the later occurrence
          // overwrites the earlier one.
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
          // Each occurrence of tag 50 appends the entries it carries to the list that already
          // exists.
          costCenterList_.AddEntriesFrom(input, _repeated_costCenterList_codec);
          break;
        }
        case 58: {
          // A repeated occurrence of a submessage field is merged into the instance already read,
          // not swapped for a new one.
          if (costCenterLastUsed_ == null) {
            CostCenterLastUsed = new global::DraroRa.CostCenter();
          }
          input.ReadMessage(CostCenterLastUsed);
          break;
        }
        case 64: {
          AllowAddCostCenter = input.ReadBool();
          break;
        }
        case 74: {
          if (pursePricetable_ == null) {
            PursePricetable = new global::DraroRa.Pricetable();
          }
          input.ReadMessage(PursePricetable);
          break;
        }
        case 82: {
          if (contingentPricetable_ == null) {
            ContingentPricetable = new global::DraroRa.Pricetable();
          }
          input.ReadMessage(ContingentPricetable);
          break;
        }
        case 88: {
          Divisor = input.ReadInt32();
          break;
        }
        case 98: {
          UserMsg = input.ReadString();
          break;
        }
        case 106: {
          if (mfpSettings_ == null) {
            MfpSettings = new global::DraroRa.MfpSettings();
          }
          input.ReadMessage(MfpSettings);
          break;
        }
        case 112: {
          UserLanguage = (global::DraroRa.Language) input.ReadEnum();
          break;
        }
        case 120: {
          ErrorCode = input.ReadInt32();
          break;
        }
        // The switch compares the decoded tag value, 130, not the two raw bytes that carry it.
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
