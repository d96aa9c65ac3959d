/*
 * Six roles with explicit values 0 to 5, with OPERATOR = 0 first.
 */
namespace quaravan.ToolBox.Misc
{
    public enum OtherRole
    {
        OPERATOR = 0,
        MAIN_MANAGEMENT = 1,
        MAIN_DEVICES = 2,
        MAIN_REPORT = 3,
        MAIN_SETTINGS = 4,
        MAIN_USER_OR_CASHIER = 5,
    }
}
