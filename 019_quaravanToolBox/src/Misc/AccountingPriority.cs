/*
 * Accounting priorities: BudgetInternal 0, BudgetExternal 1, Normal 2.
 */
namespace quaravan.ToolBox.Misc
{
    public enum AccountingPriority
    {
        BudgetInternal = 0,
        BudgetExternal = 1,
        Normal = 2
    }
}
