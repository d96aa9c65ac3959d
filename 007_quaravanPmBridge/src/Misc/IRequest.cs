namespace quaravan.PmBridge.Misc
{
    /// <summary>
    /// Marker of every request sent over the bridge. The receiver only accepts a class named in a
    /// message if it implements this interface.
    /// </summary>
    public interface IRequest
    {
    }
}
