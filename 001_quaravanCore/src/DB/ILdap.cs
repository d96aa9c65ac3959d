/*
 * Declares LDAP connection settings: SSL switch, port, base DN, user filter and Uid.
 */
namespace quaravan.Core.DB
{
    public interface ILdap
    {
        bool Ssl { get; set; }
        int Port { get; set; }
        string BaseDn { get; set; }
        string UserFilter { get; set; }
        string Uid { get; set; }
    }
}
