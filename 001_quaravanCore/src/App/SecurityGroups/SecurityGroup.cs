/*
 * Holds a security group's domain, name and GUID, with DomainGuid and LongName built once in the
 * constructor.
 */
using quaravan.Core.DB;
using System;

namespace quaravan.Core.App.SecurityGroups
{
    public sealed class SecurityGroup
    {
        public DomainGuid DomainGuid {  get; set; }

        public IDomain Domain { get; set; }

        public string LongName { get; set; }

        public string Name { get; set; }

        public Guid Guid { get; set; }

        internal SecurityGroup(IDomain domain, string name, Guid guid)
        {
            DomainGuid = new DomainGuid(domain, guid);
            Domain = domain;
            // For domain "corp" and group "Admins" this gives "corp:Admins". Setting Name or
            // Domain later does not rebuild it.
            LongName = domain.Name + ":" + name;
            Name = name;
            Guid = guid;
        }
    }
}
