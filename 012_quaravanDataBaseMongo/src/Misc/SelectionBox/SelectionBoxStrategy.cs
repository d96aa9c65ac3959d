using quaravan.DataBase.Mongo.Misc.ComplexList;

namespace quaravan.DataBase.Mongo.Misc.SelectionBox
{
    /// <summary>
    /// An IComplexListStrategy used by the SelectionBoxHandler: the handler only needs the
    /// members of the complex list (query, sort and name fields) to build a selection box page.
    /// </summary>
    internal interface SelectionBoxStrategy : IComplexListStrategy
    {
    }
}
