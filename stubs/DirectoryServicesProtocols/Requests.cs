// Stand-in for System.DirectoryServices.Protocols (the framework's LDAP client), whose Mono 6.8 build throws
// NotImplementedException: search and modify requests, their responses, entries and attributes, and the paged-result
// and search-options controls, as 001 calls them. Sent with Mono's own LDAP client Novell.Directory.Ldap.
using System.Collections;
using System.Linq;
using System.Text;
using N = Novell.Directory.Ldap;
using Asn1 = Novell.Directory.Ldap.Asn1;

namespace System.DirectoryServices.Protocols
{
    public enum SearchScope
    {
        Base = 0,
        Subtree = 2,
    }

    public enum SearchOption
    {
        DomainScope = 1,
    }

    public enum DirectoryAttributeOperation
    {
        Replace = 2,
    }

    public enum ResultCode
    {
        Success = 0,
    }

    public class DirectoryControl
    {
        private readonly byte[] value;

        public DirectoryControl(string type, byte[] value, bool isCritical, bool serverSide)
        {
            Type = type;
            this.value = value;
            IsCritical = isCritical;
            ServerSide = serverSide;
        }

        public string Type { get; }

        public bool IsCritical { get; set; }

        public bool ServerSide { get; set; }

        public virtual byte[] GetValue()
        {
            return value;
        }

        internal static sbyte[] Signed(byte[] bytes)
        {
            return bytes == null ? null : (sbyte[])(Array)bytes;
        }

        internal static byte[] Unsigned(sbyte[] bytes)
        {
            return bytes == null ? null : (byte[])(Array)bytes;
        }

        internal static byte[] Ber(params Asn1.Asn1Object[] sequence)
        {
            return Unsigned(new Asn1.Asn1Sequence(sequence, sequence.Length).getEncoding(new Asn1.LBEREncoder()));
        }
    }

    public class DirectoryControlCollection : CollectionBase
    {
        public int Add(DirectoryControl control)
        {
            return List.Add(control);
        }

        internal N.LdapControl[] ToNovell()
        {
            return InnerList.Cast<DirectoryControl>().Select(c => new N.LdapControl(c.Type, c.IsCritical, DirectoryControl.Signed(c.GetValue()))).ToArray();
        }
    }

    public class PageResultRequestControl : DirectoryControl
    {
        internal const string Oid = "1.2.840.113556.1.4.319";

        public PageResultRequestControl(int pageSize) : base(Oid, null, true, true)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; set; }

        public byte[] Cookie { get; set; } = new byte[0];

        /// <summary>RFC 2696: SEQUENCE { size INTEGER, cookie OCTET STRING }.</summary>
        public override byte[] GetValue()
        {
            return Ber(new Asn1.Asn1Integer(PageSize), new Asn1.Asn1OctetString(Signed(Cookie ?? new byte[0])));
        }
    }

    public class PageResultResponseControl : DirectoryControl
    {
        internal PageResultResponseControl(byte[] value, bool isCritical) : base(PageResultRequestControl.Oid, value, isCritical, true)
        {
            Asn1.Asn1Sequence sequence = (Asn1.Asn1Sequence)new Asn1.LBERDecoder().decode(Signed(value));
            TotalCount = ((Asn1.Asn1Integer)sequence.get_Renamed(0)).intValue();
            Cookie = Unsigned(((Asn1.Asn1OctetString)sequence.get_Renamed(1)).byteValue());
        }

        public byte[] Cookie { get; }

        public int TotalCount { get; }
    }

    public class SearchOptionsControl : DirectoryControl
    {
        public SearchOptionsControl(SearchOption flags) : base("1.2.840.113556.1.4.1340", null, true, true)
        {
            SearchOption = flags;
        }

        public SearchOption SearchOption { get; set; }

        public override byte[] GetValue()
        {
            return Ber(new Asn1.Asn1Integer((int)SearchOption));
        }
    }

    public abstract class DirectoryRequest
    {
        public DirectoryControlCollection Controls { get; } = new DirectoryControlCollection();

        internal abstract DirectoryResponse Send(N.LdapConnection connection);

        internal T Constraints<T>(T constraints) where T : N.LdapConstraints
        {
            constraints.setControls(Controls.ToNovell());
            return constraints;
        }
    }

    public class SearchRequest : DirectoryRequest
    {
        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
        {
            DistinguishedName = distinguishedName;
            Filter = ldapFilter;
            Scope = searchScope;
            Attributes = attributeList;
        }

        public string DistinguishedName { get; set; }

        public string Filter { get; set; }

        public SearchScope Scope { get; set; }

        public string[] Attributes { get; }

        /// <summary>No size limit, as the framework's SizeLimit 0 (Novell's default of 1000 made the server ignore a page of that size).</summary>
        internal override DirectoryResponse Send(N.LdapConnection connection)
        {
            N.LdapSearchResults results = connection.Search(DistinguishedName ?? string.Empty, (int)Scope, Filter ?? "(objectClass=*)",
                Attributes != null && Attributes.Length > 0 ? Attributes : null, false, Constraints(new N.LdapSearchConstraints { MaxResults = 0 }));
            SearchResultEntryCollection entries = new SearchResultEntryCollection();
            while (results.hasMore())
            {
                try
                {
                    entries.Add(new SearchResultEntry(results.next()));
                }
                catch (N.LdapReferralException)
                {
                    // A continuation reference; the framework lists these apart from the entries.
                }
            }
            DirectoryControl[] controls = (results.ResponseControls ?? new N.LdapControl[0]).Select(c => c.ID == PageResultRequestControl.Oid
                ? new PageResultResponseControl(DirectoryControl.Unsigned(c.getValue()), c.Critical)
                : new DirectoryControl(c.ID, DirectoryControl.Unsigned(c.getValue()), c.Critical, true)).ToArray();
            return new SearchResponse(entries, controls);
        }
    }

    public class ModifyRequest : DirectoryRequest
    {
        private readonly DirectoryAttributeOperation operation;
        private readonly string attributeName;
        private readonly object[] values;

        public ModifyRequest(string distinguishedName, DirectoryAttributeOperation operation, string attributeName, params object[] values)
        {
            DistinguishedName = distinguishedName;
            this.operation = operation;
            this.attributeName = attributeName;
            this.values = values ?? new object[0];
        }

        public string DistinguishedName { get; set; }

        internal override DirectoryResponse Send(N.LdapConnection connection)
        {
            N.LdapAttribute attribute = new N.LdapAttribute(attributeName);
            foreach (object value in values)
            {
                attribute.addValue((string)value);
            }
            connection.Modify(DistinguishedName, new N.LdapModification((int)operation, attribute), Constraints(new N.LdapConstraints()));
            return new ModifyResponse(new DirectoryControl[0]);
        }
    }

    /// <summary>A response the server gave with success; the framework's SendRequest throws for any other result.</summary>
    public abstract class DirectoryResponse
    {
        internal DirectoryResponse(DirectoryControl[] controls)
        {
            Controls = controls;
        }

        public virtual DirectoryControl[] Controls { get; }

        public virtual ResultCode ResultCode => ResultCode.Success;

        public virtual string ErrorMessage => string.Empty;
    }

    public class SearchResponse : DirectoryResponse
    {
        internal SearchResponse(SearchResultEntryCollection entries, DirectoryControl[] controls) : base(controls)
        {
            Entries = entries;
        }

        public SearchResultEntryCollection Entries { get; }
    }

    public class ModifyResponse : DirectoryResponse
    {
        internal ModifyResponse(DirectoryControl[] controls) : base(controls)
        {
        }
    }

    public class SearchResultEntryCollection : ReadOnlyCollectionBase
    {
        public SearchResultEntry this[int index] => (SearchResultEntry)InnerList[index];

        internal void Add(SearchResultEntry entry)
        {
            InnerList.Add(entry);
        }
    }

    public class SearchResultEntry
    {
        internal SearchResultEntry(N.LdapEntry entry)
        {
            DistinguishedName = entry.DN;
            foreach (N.LdapAttribute attribute in entry.getAttributeSet())
            {
                Attributes.Add(new DirectoryAttribute(attribute.Name, attribute.ByteValueArray));
            }
        }

        public string DistinguishedName { get; }

        public SearchResultAttributeCollection Attributes { get; } = new SearchResultAttributeCollection();
    }

    /// <summary>The attributes of an entry by name, ignoring case.</summary>
    public class SearchResultAttributeCollection : DictionaryBase
    {
        public DirectoryAttribute this[string attributeName] => (DirectoryAttribute)Dictionary[attributeName.ToLowerInvariant()];

        public bool Contains(string attributeName)
        {
            return Dictionary.Contains(attributeName.ToLowerInvariant());
        }

        internal void Add(DirectoryAttribute attribute)
        {
            Dictionary.Add(attribute.Name.ToLowerInvariant(), attribute);
        }
    }

    public class DirectoryAttribute : CollectionBase
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false, true);

        internal DirectoryAttribute(string name, sbyte[][] values)
        {
            Name = name;
            foreach (sbyte[] value in values)
            {
                InnerList.Add(DirectoryControl.Unsigned(value));
            }
        }

        public string Name { get; }

        /// <summary>A value as text when it is UTF-8, else its bytes.</summary>
        public object this[int index]
        {
            get
            {
                byte[] value = (byte[])InnerList[index];
                try
                {
                    return Utf8.GetString(value);
                }
                catch (ArgumentException)
                {
                    return value;
                }
            }
        }
    }
}
