/*
 * Page states with explicit values 0 to 17, so each page keeps its number even if members are
 * reordered; UNKNOWN = 0 is the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpPage
    {
        UNKNOWN = 0,
        SERVICE_MODE = 1,
        SERVICE_MODE_STARTED = 2,
        WELCOME = 3,
        CARD_SELF_ASSIGNMENT = 4,
        LOGIN_STARTED = 5,
        LOGIN = 6,
        CREDENTIALS = 7,
        PRINT = 8,
        COPY = 9,
        SCAN = 10,
        MFP = 11,
        MESSAGE = 12,
        MESSAGE_STARTED = 13,
        PROJECT_SELECTION = 14,
        NO_LICENSE = 15,
        NO_SMARTONE_ASSIGNED = 16,
        PasswordWriteDenied = 17,
    }
}
