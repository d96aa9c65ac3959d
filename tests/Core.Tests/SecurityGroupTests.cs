using System;
using System.Collections.Generic;
using System.Reflection;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class SecurityGroupTests
    {
        [Fact]
        public void APermissionQueryWithoutGroupPermissionsLoadsNoDirectoryGroups()
        {
            TestConfigFactory.Register();
            SchedulerTests.Register(("permissionFactory", new Fake<IPermissionFactory>().On("HasGroup", a => false).Object));
            IUser user = new Fake<IUser>().Set("Name", "anna").Object;

            // The method also reaches the directory through the domain controller client, which
            // must load on Mono for any permission query to run.
            Assert.Empty(new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, true));
        }

        [Fact]
        public void AGroupPermissionStoredByNameIsConvertedToTheGroupsGuid()
        {
            TestConfigFactory.Register();
            IDomain domain = new Fake<IDomain>().Set("Oid", new Fake<OID>().Object).Set("Name", "corp").Set("Host", "dc1").Set("Type", DomainType.ActiveDirectory).Object;
            var staff = new SecurityGroup(domain, "Staff", Guid.NewGuid());
            IPermission permission = new Fake<IPermission>().Set("Oid", new Fake<OID>().Object).Set("ContentType", PermContentType.Group).Set("Group", "Staff").Object;
            var converted = new List<object[]>();
            var deleted = new List<object>();
            SchedulerTests.Register(
                ("domainFactory", new Fake<IDomainFactory>().On("GetAll", a => new List<IDomain> { domain }).Object),
                ("permissionFactory", new Fake<IPermissionFactory>().On("GetAll", a => new List<IPermission> { permission })
                    .On("UpdateToNewGroupFormat", a => { converted.Add(a); return null; }).On("Delete", a => { deleted.Add(a[1]); return 1L; }).Object));
            var cache = (Dictionary<string, List<SecurityGroup>>)typeof(ActiveDirectoryGroups).GetField("groupCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            cache["dc1/\\corp"] = new List<SecurityGroup> { staff };
            try
            {
                // Runs after its ten seconds' wait for the start.
                typeof(ActiveDirectoryGroups).GetMethod("DoConvertPermissionGroups", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ActiveDirectoryGroups(), null);
            }
            finally
            {
                cache.Remove("dc1/\\corp");
            }

            var update = Assert.Single(converted);
            Assert.Same(permission.Oid, update[0]);
            Assert.Same(staff, update[1]);
            Assert.Empty(deleted);
        }
    }
}
