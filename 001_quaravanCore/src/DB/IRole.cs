using quaravan.ToolBox.Misc;
namespace quaravan.Core.DB
{
    /// <summary>
    /// Admin roles can be user roles or admin roles. Users can thus possess both roles determined by this interface.
    /// </summary>
    /// <see cref="IRoleFactory"/>
    public interface IRole
    {
        /// <summary>
        /// A single settable AdminRole value; the user-or-admin distinction lives in the enum.
        /// </summary>
        AdminRole RoleName { get; set; }
    }
}
