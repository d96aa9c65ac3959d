using quaravan.Core.App.SecurityGroups;
using quaravan.Core.DB;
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
    }
}
