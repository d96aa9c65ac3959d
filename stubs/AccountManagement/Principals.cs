// Stand-in for System.DirectoryServices.AccountManagement (Active Directory users and groups through a domain
// controller), which Mono does not ship. No domain controller can be had here: opening a context fails as the
// framework's does when no controller answers (PrincipalServerDownException), so the callers take their
// "domain unreachable" paths. Only the members 001 calls are declared.
using System.Collections;
using System.Collections.Generic;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine = 0,
        Domain = 1,
        ApplicationDirectory = 2,
    }

    public enum IdentityType
    {
        SamAccountName = 0,
        Name = 1,
        UserPrincipalName = 2,
        DistinguishedName = 3,
        Sid = 4,
        Guid = 5,
    }

    public class PrincipalException : SystemException
    {
        public PrincipalException(string message) : base(message) { }
    }

    public class PrincipalServerDownException : PrincipalException
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class NoMatchingPrincipalException : PrincipalException
    {
        public NoMatchingPrincipalException(string message) : base(message) { }
    }

    /// <summary>
    /// The connection to a domain's directory. Every constructor fails: no domain controller is
    /// reachable from this installation.
    /// </summary>
    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType) : this(contextType, null, null, null) { }

        public PrincipalContext(ContextType contextType, string name) : this(contextType, name, null, null) { }

        public PrincipalContext(ContextType contextType, string name, string container) : this(contextType, name, container, null, null) { }

        public PrincipalContext(ContextType contextType, string name, string userName, string password) : this(contextType, name, null, userName, password) { }

        public PrincipalContext(ContextType contextType, string name, string container, string userName, string password)
        {
            throw new PrincipalServerDownException("The server could not be contacted: no domain controller" + (string.IsNullOrEmpty(name) ? string.Empty : " at '" + name + "'") + " is reachable.");
        }

        public void Dispose() { }
    }
}

namespace System.DirectoryServices.AccountManagement
{
    /// <summary>
    /// A directory object. Instances come only from a context, which cannot be opened here.
    /// </summary>
    public abstract class Principal : IDisposable
    {
        protected Principal(PrincipalContext context)
        {
            Context = context ?? throw new ArgumentException("A principal needs a context.", nameof(context));
        }

        public PrincipalContext Context { get; }
        public string SamAccountName { get; set; }
        public string UserPrincipalName { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DistinguishedName { get; set; }
        public Guid? Guid { get; set; }

        public object GetUnderlyingObject()
        {
            return null;
        }

        public PrincipalSearchResult<Principal> GetGroups()
        {
            return new PrincipalSearchResult<Principal>(new List<Principal>());
        }

        public void Dispose() { }

        internal static PrincipalContext Require(PrincipalContext context)
        {
            if (context == null)
            {
                throw new ArgumentException("A principal needs a context.", nameof(context));
            }
            return context;
        }
    }

    public class UserPrincipal : Principal
    {
        public UserPrincipal(PrincipalContext context) : base(context) { }

        public string EmailAddress { get; set; }
        public string HomeDirectory { get; set; }
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string EmployeeId { get; set; }
        public bool? Enabled { get; set; }
        public DateTime? AccountExpirationDate { get; set; }

        public bool IsAccountLockedOut()
        {
            return false;
        }

        public PrincipalSearchResult<Principal> GetAuthorizationGroups()
        {
            return GetGroups();
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            Require(context);
            return null;
        }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            Require(context);
            return null;
        }
    }

    public class GroupPrincipal : Principal
    {
        public GroupPrincipal(PrincipalContext context) : base(context) { }

        public PrincipalSearchResult<Principal> GetMembers(bool recursive)
        {
            return new PrincipalSearchResult<Principal>(new List<Principal>());
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            Require(context);
            return null;
        }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            Require(context);
            return null;
        }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private readonly List<T> items;

        internal PrincipalSearchResult(List<T> items)
        {
            this.items = items;
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        public void Dispose() { }
    }

    /// <summary>
    /// Query by example: finds the principals of the example's context that match its set
    /// properties.
    /// </summary>
    public class PrincipalSearcher : IDisposable
    {
        public PrincipalSearcher() { }

        public PrincipalSearcher(Principal queryFilter)
        {
            QueryFilter = queryFilter;
        }

        public Principal QueryFilter { get; set; }

        public PrincipalSearchResult<Principal> FindAll()
        {
            Principal.Require(QueryFilter?.Context);
            return new PrincipalSearchResult<Principal>(new List<Principal>());
        }

        public Principal FindOne()
        {
            Principal.Require(QueryFilter?.Context);
            return null;
        }

        public void Dispose() { }
    }
}
