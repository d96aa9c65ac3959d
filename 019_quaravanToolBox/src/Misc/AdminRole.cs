/*
 * Administrative role areas numbered 0 to 30. INVALID is 0, which is also the value of an
 * AdminRole that has not been assigned. The other members cover users, queues, devices, reports,
 * accounting and settings.
 */
namespace quaravan.ToolBox.Misc
{
    public enum AdminRole
    {
        INVALID = 0,
        USER = 1,
        DEPARTMENT = 2,
        PERMISSIONS = 3,
        PROJECT = 4,
        DOMAIN = 5,
        QUEUE = 6,
        QUEUE_PRINT = 7,
        QUEUE_CHANGE_USER = 8,
        SOLVIMEX = 9,
        SOLVIMEX_ESF = 10,
        HP = 11,
        PRINTERS = 12,
        NETCARD_READER = 13,
        MOBILE_PRINT = 14,
        TOUCH_ON = 15,
        SMART_ONE = 16,
        LOAD_UP = 17,
        REPORTS = 18,
        ACCOUNTING = 19,
        GENERAL = 20,
        SETTING_USER = 21,
        DASHBOARD = 22,
        SCHEDULES = 23,
        RULES = 24,
        READER_PROFILES = 25,
        CASHIER = 26,
        ENCRYPT_RECORD = 27,
        PRICE_LINES = 28,
        SNMP_TABLE = 29,
        ADMIN_ROLE_MANAGER = 30
    }
}
