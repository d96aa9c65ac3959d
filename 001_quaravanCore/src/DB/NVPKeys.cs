namespace quaravan.Core.DB
{
    /// <summary>
    /// Key names shared by the stored name-value documents: IdKey is the key of a document's object
    /// id, the one OID values are stored and queried under.
    /// </summary>
    public static class NVPKeys
    {
        public const string IdKey = "_id";
    }
}
