/*
 * Defines a request message holding an optional CostCenter pattern, a bool and an int, and moves
 * it to and from the proto3 binary wire format through Google.Protobuf. The shared static parser
 * creates an empty instance, and MergeFrom(CodedInputStream) fills it tag by tag. WriteTo and
 * CalculateSize visit the same fields in field-number order and skip any field still at its
 * default. Tags the type has no case for are kept in _unknownFields on read and written back after
 * the known fields, so they survive a round trip. Clone, Equals and GetHashCode cover the three
 * fields plus those unknown fields.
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
/// Search for cost centers
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed partial class SearchCostCenterRequest : pb::IMessage<SearchCostCenterRequest>
{
    /// <summary>
    /// One parser is shared by all callers; its factory makes a fresh empty message for every
    /// parse.
    /// </summary>
    private static readonly pb::MessageParser<SearchCostCenterRequest> _parser = new pb::MessageParser<SearchCostCenterRequest>(() => new SearchCostCenterRequest());
    /// <summary>
    /// Stays null until an unrecognised tag is read; null means there is nothing extra to hash,
    /// size or write.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "searchPattern" field.</summary>
    public const int SearchPatternFieldNumber = 1;
    /// <summary>
    /// Null means the pattern is absent: field 1 is then not written, and equality treats two nulls
    /// as equal.
    /// </summary>
    private global::DraroRa.CostCenter searchPattern_;

    /// <summary>Field number for the "transferAll" field.</summary>
    public const int TransferAllFieldNumber = 2;
    /// <summary>
    /// At false nothing is written, so a reader cannot tell an explicit false from an unset value.
    /// </summary>
    private bool transferAll_;

    /// <summary>Field number for the "transferCount" field.</summary>
    public const int TransferCountFieldNumber = 3;
    /// <summary>
    /// Zero is never sent; a negative value is still written and takes ten bytes as a varint.
    /// </summary>
    private int transferCount_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<SearchCostCenterRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // This message is taken as the first message type, index 0, of its file descriptor.
      get { return global::DraroRa.SearchCostCenterRequestReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SearchCostCenterRequest() {
      // Partial hook: when no other part of the class implements OnConstruction, C# drops the call
      // and nothing runs.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SearchCostCenterRequest(SearchCostCenterRequest other) : this() {
      // The nested CostCenter is cloned so that the copy and the source never share a mutable
      // sub-message; the two scalars are plain value copies.
      searchPattern_ = other.searchPattern_ != null ? other.searchPattern_.Clone() : null;
      transferAll_ = other.transferAll_;
      transferCount_ = other.transferCount_;
      // Unknown fields are copied too, so the clone writes the same bytes as its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public SearchCostCenterRequest Clone() {
      return new SearchCostCenterRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DraroRa.CostCenter SearchPattern {
      get { return searchPattern_; }
      set {
        // There is no null check: assigning null removes the pattern from the message.
        searchPattern_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool TransferAll {
      get { return transferAll_; }
      set {
        transferAll_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int TransferCount {
      get { return transferCount_; }
      set {
        transferCount_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // The as cast turns any other type, or null, into null, which the typed overload reports as
      // unequal.
      return Equals(other as SearchCostCenterRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(SearchCostCenterRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals handles a null on either side and otherwise uses CostCenter's own Equals.
      if (!object.Equals(SearchPattern, other.SearchPattern)) return false;
      if (TransferAll != other.TransferAll) return false;
      if (TransferCount != other.TransferCount) return false;
      // Unknown fields take part: two requests with equal known fields but different extra data
      // are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field. For example, only TransferCount = 5 gives
      // 1 ^ 5 = 4, and only TransferAll = true gives 1 ^ 1 = 0. Skipping defaults keeps equal
      // messages on equal hashes.
      int hash = 1;
      if (searchPattern_ != null) hash ^= SearchPattern.GetHashCode();
      if (TransferAll != false) hash ^= TransferAll.GetHashCode();
      if (TransferCount != 0) hash ^= TransferCount.GetHashCode();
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
      // Returns JSON-like text meant for logs and debugging, not for parsing back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (searchPattern_ != null) {
        // Tag 10 is field 1 << 3 | wire type 2 (length-delimited); WriteMessage then puts the
        // sub-message's length before its bytes.
        output.WriteRawTag(10);
        output.WriteMessage(SearchPattern);
      }
      if (TransferAll != false) {
        // Tag 16 is field 2 << 3 | wire type 0 (varint).
        output.WriteRawTag(16);
        output.WriteBool(TransferAll);
      }
      if (TransferCount != 0) {
        // Tag 24 is field 3 << 3 | 0; the int goes out as a varint.
        output.WriteRawTag(24);
        output.WriteInt32(TransferCount);
      }
      if (_unknownFields != null) {
        // Unknown fields go last, after all known fields.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Must equal what WriteTo emits: each present field adds its one-byte tag plus the encoded
      // value. For example, TransferCount = 300 adds 1 + 2 = 3.
      int size = 0;
      if (searchPattern_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SearchPattern);
      }
      if (TransferAll != false) {
        // A bool is one tag byte and one value byte, so its size is fixed.
        size += 1 + 1;
      }
      if (TransferCount != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(TransferCount);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(SearchCostCenterRequest other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      if (other.searchPattern_ != null) {
        // An absent target is created first, so the incoming pattern is merged field by field into
        // it rather than replacing an existing one.
        if (searchPattern_ == null) {
          SearchPattern = new global::DraroRa.CostCenter();
        }
        SearchPattern.MergeFrom(other.SearchPattern);
      }
      // Scalars are copied only when other holds a non-default value, so a false or 0 there never
      // clears a value here.
      if (other.TransferAll != false) {
        TransferAll = other.TransferAll;
      }
      if (other.TransferCount != 0) {
        TransferCount = other.TransferCount;
      }
      // Unknown fields of both messages are combined.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 once the input is used up, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag without a case, including a known field number sent with another wire type,
            // is stored in _unknownFields instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A repeated field 1 merges into the sub-message already read instead of replacing it.
            if (searchPattern_ == null) {
              searchPattern_ = new global::DraroRa.CostCenter();
            }
            input.ReadMessage(searchPattern_);
            break;
          }
          case 16: {
            // For scalars, the last occurrence in the input wins.
            TransferAll = input.ReadBool();
            break;
          }
          case 24: {
            TransferCount = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

#endregion

}

#endregion Designer generated code
