using System.Collections.Generic;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class LoginAndEventTests
    {
        private static void Register(IUserFactory users, IEventLogFactory events)
        {
            DataBase.RegisterFactories(null, null, null, null, null, null, null, null, null, null, null,
                events, null, null, null, null, null, null, null, null, null, null, null, null,
                users, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        [Fact]
        public void InternalUsersLogInWithTheirDatabasePasswordOnly()
        {
            TestConfigFactory.Register();
            var login = new Fake<ILogin>().Set("Type", LoginType.Internal).Set("Password", "secret").Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true).Set("Login", login).Object;
            var users = new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null).Object;
            Register(users, null);

            Assert.Same(anna, new Authentication().AuthenticateByNameAndPass("anna", "secret", false));
            var wrong = Assert.Throws<AuthException>(() => new Authentication().AuthenticateByNameAndPass("anna", "Secret", false));
            Assert.Same(AuthException.WrongPassword, wrong);

            // A user who is not activated is refused before the password is looked at.
            var bob = new Fake<IUser>().Set("Name", "bob").Set("IsActivated", false).Set("Login", login).Object;
            Register(new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => bob).Object, null);
            Assert.Same(AuthException.UserNotAllowed, Assert.Throws<AuthException>(() => new Authentication().AuthenticateByNameAndPass("bob", "secret", false)));
        }

        [Fact]
        public void AMailedCodeConfirmsARegistrationOrAnAddedAddressOnlyWhenItMatches()
        {
            TestConfigFactory.Register();
            var data = new List<IAuthentificationData> { new Fake<IAuthentificationData>().Set("Email", "anna@example.org").Set("Guid", "c0de").Object };
            var added = new List<string>();
            IUser pending = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", false).Set("ReadyToRemove", true).Set("AuthenticationData", data).Object;
            IUser active = new Fake<IUser>().Set("Name", "bob").Set("IsActivated", true).Set("AuthenticationData", data)
                .On("AddEmails", a => { added.AddRange((List<string>)a[0]); return true; }).Object;
            IUser found = pending;
            Register(new Fake<IUserFactory>().On("FindByAuthenticationData", a => found).Object, null);
            string html = null;

            EmailUserAuthentication.EmailAuthnnticateRequest("anna@example.org", "wrong", "portal.example.org", ref html);
            Assert.Equal("The registration failed.", html);
            Assert.False(pending.IsActivated);

            EmailUserAuthentication.EmailAuthnnticateRequest("anna@example.org", "c0de", "portal.example.org", ref html);
            Assert.Equal("The registration for \"http://portal.example.org\" succeeded.", html);
            Assert.True(pending.IsActivated);
            Assert.False(pending.ReadyToRemove);

            found = active;
            EmailUserAuthentication.EmailAuthnnticateRequest("anna@example.org", "c0de", "portal.example.org", ref html);
            Assert.Equal("The email address was added.", html);
            Assert.Equal(new List<string> { "anna@example.org" }, added);

            found = null;
            EmailUserAuthentication.EmailAuthnnticateRequest("anna@example.org", "c0de", "portal.example.org", ref html);
            Assert.Equal("The user was not found.", html);
        }

        [Fact]
        public void EventsAreStoredForTheDashboard()
        {
            TestConfigFactory.Register();
            var stored = new List<object[]>();
            var events = new Fake<IEventLogFactory>().On("Create", a => { stored.Add(a); return null; }).Object;
            Register(null, events);

            EventLogger.Warning("event.notification.error.details", "anna", "mail", "refused");
            EventLogger.Error("event.mailprint.exception", new List<string> { "box" });

            Assert.Equal(2, stored.Count);
            Assert.Equal(EventType.Warning, stored[0][0]);
            Assert.Equal("event.notification.error.details", stored[0][1]);
            Assert.Equal(new List<string> { "anna", "mail", "refused" }, stored[0][2]);
            Assert.Equal(EventType.Error, stored[1][0]);
            // The dashboard formats the English text with the values.
            Assert.Equal("The notification to anna could not be sent (mail): refused",
                string.Format(Text.GetText("event.notification.error.details", Languages.English), "anna", "mail", "refused"));
        }
    }
}
