/*
 * Holds a username and password pair, as exposed by IDomain.Credential.
 */
namespace quaravan.Core.DB
{
    public interface ICredentials
    {
        string Username { get; set; }

        string Password { get; set; }
    }
}
