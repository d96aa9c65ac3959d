/*
 * Declares a subproject as a read-write name and description pair.
 */
namespace quaravan.Core.DB
{
    public interface ISubproject
    {
        string Name { get; set; }
        string Description { get; set; }
    }
}
