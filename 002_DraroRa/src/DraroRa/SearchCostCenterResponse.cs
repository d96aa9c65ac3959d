/*
 * Holds a response message made of a repeated list of CostCenter entries, two ints and a string,
 * together with the reflection class that builds its file descriptor.
 * SearchCostCenterResponseReflection's static constructor decodes embedded base64 descriptor bytes
 * and links them with CostCenterReflection.Descriptor, which is therefore built first; the
 * message's Descriptor property reads the result. WriteTo and CalculateSize walk the fields in
 * field-number order and skip defaults. MergeFrom(CodedInputStream) dispatches on wire tags, and
 * unrecognised tags are kept in _unknownFields and written back. The list is read-only from
 * outside, so callers fill it in place.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

  public static partial class SearchCostCenterResponseReflection {

    #region Descriptor
    /// <summary>
    /// Set once by the static constructor, which runs before this getter can return, so callers
    /// never see it null.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static SearchCostCenterResponseReflection() {
      // The descriptor bytes are stored as base64 text in pieces, then joined and decoded here;
      // they must agree with the field numbers and names used by the message class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CjpUZXJtaW5hbC90b3VjaG9uR3JwYy9wcm90b3MvU2VhcmQuaraVan29zdENlbnRl",
            "clJlc3BvbnNlLnByb3RvEgt0b3VjaG9uR1JQQxosVGVybWluYWwvdG91Y2hv",
            "bkdycGMvcHJvdG9zL0Nvc3RDZW50ZXIucHJvdG8iiwEKGFNlYXJjaENvc3RD",
            "ZW50ZXJSZXNwb25zZRIvCg5jb3N0Q2VudGVyTGlzdBgBIAMoCzIXLnRvdWNo",
            "b25HUlBDLkNvc3RDZW50ZXISGQoRbnVtQWxsQ29zdENlbnRlcnMYAiABKAUS",
            "EQoJZXJyb3JDb2RlGAMgASgFEhAKCGVycm9yTXNnGAQgASgJYgZwcm90bzM="));
      // FromGeneratedCode joins the bytes, the dependency descriptors and the CLR type info that
      // reflection and the JSON formatter use; that info holds the type, its parser and the
      // property names in field order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DraroRa.CostCenterReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DraroRa.SearchCostCenterResponse), global::DraroRa.SearchCostCenterResponse.Parser, new[]{ "CostCenterList", "NumAllCostCenters", "ErrorCode", "ErrorMsg" }, null, null, null)
          }));
    }
    #endregion

  }

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class SearchCostCenterResponse : pb::IMessage<SearchCostCenterResponse>
{
    /// <summary>
    /// Shared parser; each parse starts from a new empty response.
    /// </summary>
    private static readonly pb::MessageParser<SearchCostCenterResponse> _parser = new pb::MessageParser<SearchCostCenterResponse>(() => new SearchCostCenterResponse());
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "costCenterList" field.</summary>
    public const int CostCenterListFieldNumber = 1;
    /// <summary>
    /// Codec for field 1 under tag 10 (1 &lt;&lt; 3 | 2): each list element is written as its own
    /// length-delimited record under that tag, and the same codec reads them back.
    /// </summary>
    private static readonly pb::FieldCodec<global::DraroRa.CostCenter> _repeated_costCenterList_codec
        = pb::FieldCodec.ForMessage(10, global::DraroRa.CostCenter.Parser);
    /// <summary>
    /// Created up front and readonly, so CostCenterList is never null; an empty list writes
    /// nothing.
    /// </summary>
    private readonly pbc::RepeatedField<global::DraroRa.CostCenter> costCenterList_ = new pbc::RepeatedField<global::DraroRa.CostCenter>();

    /// <summary>Field number for the "numAllCostCenters" field.</summary>
    public const int NumAllCostCentersFieldNumber = 2;
    private int numAllCostCenters_;

    /// <summary>Field number for the "errorCode" field.</summary>
    public const int ErrorCodeFieldNumber = 3;
    private int errorCode_;

    /// <summary>Field number for the "errorMsg" field.</summary>
    public const int ErrorMsgFieldNumber = 4;
    /// <summary>
    /// Starts as the empty string rather than null, which lets the .Length checks below run without
    /// a null check.
    /// </summary>
    private string errorMsg_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<SearchCostCenterResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // This message is index 0 among the message types of the descriptor built above.
      get { return global::DraroRa.SearchCostCenterResponseReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SearchCostCenterResponse() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SearchCostCenterResponse(SearchCostCenterResponse other) : this() {
      // A readonly field may be reassigned here because this is a constructor. The list is cloned,
      // elements included, so the two messages share no list.
      costCenterList_ = other.costCenterList_.Clone();
      numAllCostCenters_ = other.numAllCostCenters_;
      errorCode_ = other.errorCode_;
      // Strings are immutable, so sharing the reference is enough.
      errorMsg_ = other.errorMsg_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SearchCostCenterResponse Clone() {
      return new SearchCostCenterResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pbc::RepeatedField<global::DraroRa.CostCenter> CostCenterList {
      // Get-only: callers change the list in place (Add, Clear, indexer) rather than assigning a
      // new one.
      get { return costCenterList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int NumAllCostCenters {
      get { return numAllCostCenters_; }
      set {
        numAllCostCenters_ = value;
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
        // CheckNotNull throws on null, keeping errorMsg_ non-null; assign the empty string to
        // clear it.
        errorMsg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // The as cast makes any other type or null compare unequal.
      return Equals(other as SearchCostCenterResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(SearchCostCenterResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField.Equals compares element by element in order, so the same entries in another
      // order are unequal.
      if(!costCenterList_.Equals(other.costCenterList_)) return false;
      if (NumAllCostCenters != other.NumAllCostCenters) return false;
      if (ErrorCode != other.ErrorCode) return false;
      if (ErrorMsg != other.ErrorMsg) return false;
      // Unknown fields also take part in equality.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // The list is always hashed, even when empty, unlike the scalar fields that follow.
      hash ^= costCenterList_.GetHashCode();
      if (NumAllCostCenters != 0) hash ^= NumAllCostCenters.GetHashCode();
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
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes one tag-10 record per element, in list order; an empty list writes nothing.
      costCenterList_.WriteTo(output, _repeated_costCenterList_codec);
      if (NumAllCostCenters != 0) {
        // Tag 16 is field 2 << 3 | 0 (varint).
        output.WriteRawTag(16);
        output.WriteInt32(NumAllCostCenters);
      }
      if (ErrorCode != 0) {
        // Tag 24 is field 3 << 3 | 0.
        output.WriteRawTag(24);
        output.WriteInt32(ErrorCode);
      }
      if (ErrorMsg.Length != 0) {
        // Tag 34 is field 4 << 3 | 2; the text goes out as a length prefix followed by its UTF-8
        // bytes.
        output.WriteRawTag(34);
        output.WriteString(ErrorMsg);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      // The codec counts a tag byte, a length prefix and the body for every element, matching
      // WriteTo.
      size += costCenterList_.CalculateSize(_repeated_costCenterList_codec);
      if (NumAllCostCenters != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumAllCostCenters);
      }
      if (ErrorCode != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ErrorCode);
      }
      if (ErrorMsg.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes. For example, "abc"
        // gives 1 + 3 = 4, and with the tag the field takes 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ErrorMsg);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(SearchCostCenterResponse other) {
      if (other == null) {
        // Merging null changes nothing.
        return;
      }
      // Entries are appended, never replaced: merging a 2-entry response into another 2-entry one
      // leaves 4.
      costCenterList_.Add(other.costCenterList_);
      // Scalars are overwritten only by non-default values in other; a 0 there leaves the current
      // value.
      if (other.NumAllCostCenters != 0) {
        NumAllCostCenters = other.NumAllCostCenters;
      }
      if (other.ErrorCode != 0) {
        ErrorCode = other.ErrorCode;
      }
      // An empty ErrorMsg in other keeps the current text.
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
            // Unrecognised tags, including a known field number with another wire type, are kept
            // rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag-10 record carries one entry and lands here, so a list of n entries hits
            // this case n times and appends each one.
            costCenterList_.AddEntriesFrom(input, _repeated_costCenterList_codec);
            break;
          }
          case 16: {
            NumAllCostCenters = input.ReadInt32();
            break;
          }
          case 24: {
            ErrorCode = input.ReadInt32();
            break;
          }
          case 34: {
            // ReadString decodes UTF-8; a later occurrence of field 4 replaces an earlier one.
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
