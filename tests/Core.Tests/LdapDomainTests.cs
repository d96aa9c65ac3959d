using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Sync;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class LdapDomainTests
    {
        private const string Admin = "cn=admin,dc=example,dc=org";

        /// <summary>
        /// An LDAP domain on Debian's slapd (own loopback port and temporary configuration): the server check of
        /// adding it takes the admin password only, the import brings its users with their e-mail, and an imported
        /// user signs in with the directory password only.
        /// </summary>
        [Fact]
        public void AnLdapDomainIsAddedItsUsersImportedAndAnImportedUserSignsInWithTheDirectoryPassword()
        {
            string dir = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
            int port = PrinterManagerRequestTests.FreePort();
            Process slapd = StartSlapd(dir, port);
            try
            {
                TestConfigFactory.Register();
                LdapAuthentication.TryServerIsValid("127.0.0.1", port, false, Admin, "adminpw");
                Assert.Same(AuthException.WrongPassword, Assert.Throws<AuthException>(() => LdapAuthentication.TryServerIsValid("127.0.0.1", port, false, Admin, "wrong")));

                // Without a Pro licence only the local domain is synchronized: the domain bears its name.
                IDomain domain = new Fake<IDomain>().Set("Name", Helper.GetLocalDomainName()).Set("Host", "127.0.0.1").Set("Type", DomainType.Ldap)
                    .Set("OuFilter", new List<string>()).Set("Credential", new Fake<quaravan.Core.DB.ICredentials>().Set("Username", Admin).Set("Password", "adminpw").Object)
                    .Set("Ldap", new Fake<ILdap>().Set("Port", port).Set("BaseDn", "dc=example,dc=org").Set("UserFilter", "(objectClass=person)").Set("Uid", "uid").Object)
                    .Set("Fields", Fields(new Fake<IFields>().Set("Fullname", "cn").Set("Email", "mail").Set("Alias", "cn")))
                    .Set("Import", new Fake<IImport>().Object).Set("DefaultUser", new Fake<IDefaultUser>().Set("IsActivated", true).Object)
                    .Set("Ewb", new Fake<IUserEwbSettings>().Object).Set("ProjectSettings", new Fake<IProjectSettings>().Object).Object;
                var imported = new List<SyncUser>();
                IUser aliasTarget = new Fake<IUser>().Object;
                SchedulerTests.Register(
                    ("userFactory", new Fake<IUserFactory>().On("GetAllOidsForDomain", a => new List<OID>())
                        .On("CreateWhileImport", a => { imported.AddRange((List<SyncUser>)a[0]); return null; })
                        .On("FindByName", a => a[0] == domain && imported.Count > 0 ? aliasTarget : null)
                        .On("FindByNameOrAliasOrUpn", a => imported.Find(u => u.Name == (string)a[0])).Object),
                    ("domainFactory", new Fake<IDomainFactory>().On("FindByName", a => (string)a[0] == domain.Name ? domain : null).Object),
                    ("eventLogFactory", new Fake<IEventLogFactory>().Object), ("oidFactory", new Fake<OIDFactory>().On("Parse", a => null).Object));

                SyncProcess sync = SyncProcess.Create("ldap import " + port);
                sync.Synchronize(domain);
                typeof(SyncProcess).GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sync, null);
                Assert.Equal(new[] { "alice", "bob" }, imported.ConvertAll(u => u.Name).ToArray());
                SyncUser alice = imported[0];
                Assert.Equal(("Alice Able", "alice@example.org", "uid=alice,ou=people,dc=example,dc=org"), (alice.Fullname, alice.PrimaryEmail, alice.DistinguishedName));

                Assert.Same(alice, new Authentication().AuthenticateByNameAndPass("alice", "alicepw"));
                Assert.Same(AuthException.WrongPassword, Assert.Throws<AuthException>(() => new Authentication().AuthenticateByNameAndPass("alice", "bobpw")));
            }
            finally
            {
                slapd.Kill();
                slapd.WaitForExit(10000);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>An alias field naming an attribute no other field names (sn): the user read alone and the users read
        /// all together come with their alias.</summary>
        [Fact]
        public void AnLdapUserComesWithTheAliasOfItsOwnAttribute()
        {
            string dir = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
            int port = PrinterManagerRequestTests.FreePort();
            Process slapd = StartSlapd(dir, port);
            try
            {
                TestConfigFactory.Register();
                IDomain domain = new Fake<IDomain>().Set("Name", "ldap-alias").Set("Host", "127.0.0.1").Set("Type", DomainType.Ldap)
                    .Set("Credential", new Fake<quaravan.Core.DB.ICredentials>().Set("Username", Admin).Set("Password", "adminpw").Object)
                    .Set("Ldap", new Fake<ILdap>().Set("Port", port).Set("BaseDn", "dc=example,dc=org").Set("UserFilter", "(objectClass=person)").Set("Uid", "uid").Object)
                    .Set("Fields", Fields(new Fake<IFields>().Set("Fullname", "cn").Set("Email", "mail").Set("Alias", "sn"))).Object;
                Assert.Equal("Able", LdapAuthentication.GetUser(domain, "alice").Alias);
                Assert.Equal(new[] { "Able", "Baker" }, LdapAuthentication.GetAllUsers(domain).ConvertAll(u => u.Alias).ToArray());
            }
            finally
            {
                slapd.Kill();
                slapd.WaitForExit(10000);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The other fields unset, as the database gives them (empty).</summary>
        private static IFields Fields(Fake<IFields> fields)
        {
            foreach (string unset in new[] { "HomeDirectory", "CustomHomeDirectory", "Department", "CardNumber", "Pin", "Company" })
                fields.Set(unset, string.Empty);
            return fields.Object;
        }

        /// <summary>A directory of two users under dc=example,dc=org, its admin cn=admin with password adminpw.</summary>
        private static Process StartSlapd(string dir, int port)
        {
            Directory.CreateDirectory(Path.Combine(dir, "db"));
            string conf = Path.Combine(dir, "slapd.conf");
            File.WriteAllText(conf, string.Join("\n",
                "include /etc/ldap/schema/core.schema", "include /etc/ldap/schema/cosine.schema", "include /etc/ldap/schema/inetorgperson.schema",
                "pidfile " + Path.Combine(dir, "slapd.pid"), "modulepath /usr/lib/ldap", "moduleload back_mdb", "database mdb",
                "suffix dc=example,dc=org", "rootdn " + Admin, "rootpw adminpw", "directory " + Path.Combine(dir, "db")) + "\n");
            string ldif = Path.Combine(dir, "data.ldif");
            var entries = new List<string> { "dn: dc=example,dc=org\nobjectClass: dcObject\nobjectClass: organization\no: Example\ndc: example",
                "dn: ou=people,dc=example,dc=org\nobjectClass: organizationalUnit\nou: people" };
            foreach (var (uid, cn) in new[] { ("alice", "Alice Able"), ("bob", "Bob Baker") })
                entries.Add($"dn: uid={uid},ou=people,dc=example,dc=org\nobjectClass: inetOrgPerson\nuid: {uid}\ncn: {cn}\nsn: {cn.Split(' ')[1]}\nmail: {uid}@example.org\nuserPassword: {uid}pw");
            File.WriteAllText(ldif, string.Join("\n\n", entries) + "\n");
            using (Process add = Process.Start(new ProcessStartInfo("/usr/sbin/slapadd", $"-f {conf} -l {ldif}") { UseShellExecute = false }))
            {
                add.WaitForExit();
                Assert.Equal(0, add.ExitCode);
            }
            // -d 0: in the foreground, so the test ends it.
            Process slapd = Process.Start(new ProcessStartInfo("/usr/sbin/slapd", $"-d 0 -f {conf} -h ldap://127.0.0.1:{port}/") { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return slapd; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            slapd.Kill();
            throw new TimeoutException("slapd not listening");
        }
    }
}
