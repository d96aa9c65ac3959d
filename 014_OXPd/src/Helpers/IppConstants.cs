/*
 * Holds the fixed attribute names, color-mode keywords and numeric codes that IppProxy uses to
 * build IPP requests. The enums cover operation ids, status codes, value and group tags, job and
 * document states, and finishings. Nothing here has behavior. IppProxy passes enum members to
 * IppRequest.SetOperationId, the IppAttributeGroup constructor and AddAttribute, and sends the
 * string fields as attribute names. Each enum's underlying type matches the width of its field in
 * the IPP binary encoding, so casting a member gives the number written on the wire.
 */
using System.Collections.Generic;

namespace OXPd.Helpers
{
    /// <summary>
    /// Defines some IPP enumerator constants. The values of the enumerations
    /// are explicitly assigned on the basis of IPP 2.0 Specification, Second Edition.
    /// </summary>
    public class IppConstants
    {
        /// <summary>
        /// These are static readonly fields rather than const, so other assemblies read the value
        /// at run time instead of copying it in at build time; each one is sent as an attribute
        /// name in the operation attributes group.
        /// </summary>
        public static readonly string AttributeNameCharSet="attributes-charset";
        public static readonly string AttributeNameNaturalLanguage="attributes-natural-language";
        public static readonly string AttributeNamePrinterUri="printer-uri";
        /// <summary>
        /// IppProxy sends the caller's uiContextId under this name in both priority-print
        /// operations, and in both print operations when uiContextId is not null.
        /// </summary>
        public static readonly string AttributeNamePriorityPrintAuthCookie="priority-print-auth-cookie";
        public static readonly string AttributeNameDocumentUri="document-uri";
        public static readonly string AttributeNameJobId="job-id";
        /// <summary>
        /// These three names are used only by PrintURIWithFinishing, which adds each one only when
        /// its argument is non-null; a long cookie is split across several values.
        /// </summary>
        public static readonly string AttributeNamePrintUriUserName="print-uri-user-name";
        public static readonly string AttributeNamePrintUriPassword="print-uri-password";
        public static readonly string AttributeNamePrintUriCookie="print-uri-cookie";
        /// <summary>
        /// GetPrinterAttributes(string) sends this name with a MIME-type tag when it is given a
        /// non-empty format.
        /// </summary>
        public static readonly string AttributeNameDocumentFormat="document-format";

        public static class ColorMode
        {
            /// <summary>
            /// These keywords are matched exactly, case included, against the colorMode argument;
            /// for example "color" is sent but "Color" matches nothing, so no print-color-mode is
            /// sent.
            /// </summary>
            public const string auto="auto";
            public const string color="color";
            public const string monochrome="monochrome";

            /// <summary>
            /// Both print methods check colorMode with List.Contains against this list before
            /// adding print-color-mode; it is a public mutable list, so any entry added at run time
            /// is accepted as well.
            /// </summary>
            public static List<string> ColorModes=new List<string> {auto, color, monochrome};
        }

        /* These values are specified in IPP 2.0 Specification 4.3.13
         * and in IPP 2.0 Specification Second Edition 4.3.13 
         */

        public enum IppOperation : short
        {
            /// <summary>
            /// Each value is the two-octet operation-id written in the request header, which is why
            /// the enum is backed by short.
            /// </summary>
            IPP_PRINT_JOB = 0x0002,
            IPP_PRINT_URI = 0x0003,
            IPP_VALIDATE_JOB = 0x0004,
            IPP_CREATE_JOB = 0x0005,
            IPP_SEND_DOCUMENT = 0x0006,
            IPP_SEND_URI = 0x0007,
            IPP_CANCEL_JOB = 0x0008,
            IPP_GET_JOB_ATTRIBUTES = 0x0009,
            IPP_GET_JOBS = 0x000A,
            IPP_GET_PRINTER_ATTRIBUTES = 0x000B,
            IPP_HOLD_JOB = 0x000C,
            IPP_RELEASE_JOB = 0x000D,
            IPP_RESTART_JOB = 0x000E,
            IPP_PAUSE_PRINTER = 0x0010,
            IPP_RESUME_PRINTER = 0x0011,
            IPP_PURGE_JOBS = 0x0012,
            IPP_SET_PRINTER_ATTRIBUTES = 0x0013,
            IPP_SET_JOB_ATTRIBUTES = 0x0014,
            IPP_GET_PRINTER_SUPPORTED_VALUES = 0x0015,
            IPP_CREATE_PRINTER_SUBSCRIPTION = 0x0016,
            IPP_CREATE_JOB_SUBSCRIPTION = 0x0017,
            IPP_GET_SUBSCRIPTION_ATTRIBUTES = 0x0018,
            IPP_GET_SUBSCRIPTIONS = 0x0019,
            IPP_RENEW_SUBSCRIPTION = 0x001A,
            IPP_CANCEL_SUBSCRIPTION = 0x001B,
            IPP_GET_NOTIFICATIONS = 0x001C,
            IPP_SEND_NOTIFICATIONS = 0x001D,
            IPP_GET_RESOURCE_ATTRIBUTES = 0x001E,
            IPP_GET_RESOURCE_DATA = 0x001F,
            IPP_GET_RESOURCES = 0x0020,
            IPP_GET_PRINT_SUPPORT_FILES = 0x0021,
            IPP_ENABLE_PRINTER = 0x0022,
            IPP_DISABLE_PRINTER = 0x0023,
            IPP_PAUSE_PRINTER_AFTER_CURRENT_JOB = 0x0024,
            IPP_HOLD_NEW_JOBS = 0x0025,
            IPP_RELEASE_HELD_NEW_JOBS = 0x0026,
            IPP_DEACTIVATE_PRINTER = 0x0027,
            IPP_ACTIVATE_PRINTER = 0x0028,
            IPP_RESTART_PRINTER = 0x0029,
            IPP_SHUTDOWN_PRINTER = 0x002A,
            IPP_STARTUP_PRINTER = 0x002B,
            IPP_REPROCESS_JOB = 0x002C,
            IPP_CANCEL_CURRENT_JOB = 0x002D,
            IPP_SUSPEND_CURRENT_JOB = 0x002E,
            IPP_RESUME_JOB = 0x002F,
            IPP_PROMOTE_JOB = 0x0030,
            IPP_SCHEDULE_JOB_AFTER = 0x0031,
            IPP_CANCEL_DOCUMENT = 0x0033,
            IPP_GET_DOCUMENT_ATTRIBUTES = 0x0034,
            IPP_GET_DOCUMENTS = 0x0035,
            IPP_DELETE_DOCUMENT = 0x0036,
            IPP_SET_DOCUMENT_ATTRIBUTES = 0x0037,
            IPP_CANCEL_JOBS = 0x0038,
            IPP_CANCEL_MY_JOBS = 0x0039,
            IPP_RESUBMIT_JOB = 0x003A,
            IPP_CLOSE_JOB = 0x003B,
            IPP_IDENTIFY_PRINTER = 0x003C,
            IPP_VALIDATE_DOCUMENT = 0x003D,
            /// <summary>
            /// 0x4000 starts the range IPP sets aside for vendor operations; priorityPrint sends
            /// one of the two ids below, and both lie in that range.
            /// </summary>
            IPP_PRIVATE = 0x4000,
            IPP_PRIORITY_PRINT_ENTER = 0x4029,
            IPP_PRIORITY_PRINT_EXIT = 0x402A
        }

        /// <summary>
        /// Status codes come from a response header, and the high byte gives the class: 0x00xx
        /// success, 0x02xx redirection, 0x04xx client error, 0x05xx server error.
        /// </summary>
        public enum IppStatus : short
        {
            IPP_OK = 0x0000,
            IPP_OK_SUBST = 0x0001,
            IPP_OK_CONFLICT = 0x0002,
            IPP_OK_IGNORED_SUBSCRIPTIONS = 0x0003,
            IPP_OK_IGNORED_NOTIFICATIONS = 0x0004,
            IPP_OK_TOO_MANY_EVENTS = 0x0005,
            IPP_OK_BUT_CANCEL_SUBSCRIPTION = 0x0006,
            IPP_OK_EVENTS_COMPLETE = 0x0007,
            IPP_REDIRECTION_OTHER_SITE = 0x0200,
            IPP_BAD_REQUEST = 0x0400,
            IPP_FORBIDDEN = 0x0401,
            IPP_NOT_AUTHENTICATED = 0x0402,
            IPP_NOT_AUTHORIZED = 0x0403,
            IPP_NOT_POSSIBLE = 0x0404,
            IPP_TIMEOUT = 0x0405,
            IPP_NOT_FOUND = 0x0406,
            IPP_GONE = 0x0407,
            IPP_REQUEST_ENTITY = 0x0408,
            IPP_REQUEST_VALUE = 0x0409,
            IPP_DOCUMENT_FORMAT = 0x040A,
            IPP_ATTRIBUTES = 0x040B,
            IPP_URI_SCHEME = 0x040C,
            IPP_CHARSET = 0x040D,
            IPP_CONFLICT = 0x040E,
            IPP_COMPRESSION_NOT_SUPPORTED = 0x040F,
            IPP_COMPRESSION_ERROR = 0x0410,
            IPP_DOCUMENT_FORMAT_ERROR = 0x0411,
            IPP_DOCUMENT_ACCESS_ERROR = 0x0412,
            IPP_ATTRIBUTES_NOT_SETTABLE = 0x0413,
            IPP_IGNORED_ALL_SUBSCRIPTIONS = 0x0414,
            IPP_TOO_MANY_SUBSCRIPTIONS = 0x0415,
            IPP_IGNORED_ALL_NOTIFICATIONS = 0x0416,
            IPP_PRINT_SUPPORT_FILE_NOT_FOUND = 0x0417,
            IPP_DOCUMENT_PASSWORD_ERROR = 0x0418,
            IPP_DOCUMENT_PERMISSION_ERROR = 0x0419,
            IPP_DOCUMENT_SECURITY_ERROR = 0x041A,
            IPP_DOCUMENT_UNPRINTABLE_ERROR = 0x041B,
            IPP_INTERNAL_ERROR = 0x0500,
            IPP_OPERATION_NOT_SUPPORTED = 0x0501,
            IPP_SERVICE_UNAVAILABLE =  0x0502,
            IPP_VERSION_NOT_SUPPORTED = 0x0503,
            IPP_DEVICE_ERROR = 0x0504,
            IPP_TEMPORARY_ERROR = 0x0505,
            IPP_NOT_ACCEPTING = 0x0506,
            IPP_PRINTER_BUSY = 0x0507,
            IPP_ERROR_JOB_CANCELED = 0x0508,
            IPP_MULTIPLE_JOBS_NOT_SUPPORTED = 0x0509,
            IPP_PRINTER_IS_DEACTIVATED = 0x050A,
            IPP_TOO_MANY_JOBS = 0x050B,
            IPP_TOO_MANY_DOCUMENTS = 0x050C,
            IPP_AUTHENTICATION_CANCELED = 0x1000,
            IPP_PKI_ERROR = 0x1001,
            IPP_UPGRADE_REQUIRED = 0x1002
        }

        /// <summary>
        /// Each tag is one octet. 0x01 to 0x0F delimit attribute groups, with IPP_TAG_END closing
        /// the last one. 0x10 to 0x1F are out-of-band values that carry no value bytes. 0x20 to
        /// 0x2F are integer types, 0x30 to 0x3F octet-string types, and 0x40 to 0x5F
        /// character-string types. 0x7F announces an extended tag.
        /// </summary>
        public enum IppTag : byte
        {
            IPP_TAG_ZERO = 0x00,
            IPP_TAG_OPERATION = 0x01,
            IPP_TAG_JOB = 0x02,
            IPP_TAG_END = 0x03,
            IPP_TAG_PRINTER = 0x04,
            IPP_TAG_UNSUPPORTED_GROUP = 0x05,
            IPP_TAG_SUBSCRIPTION = 0x06,
            IPP_TAG_EVENT_NOTIFICATION = 0x07,
            IPP_TAG_RESOURCE = 0x08,
            IPP_TAG_DOCUMENT = 0x09,
            IPP_TAG_UNSUPPORTED_VALUE = 0x10,
            IPP_TAG_DEFAULT = 0x11,
            IPP_TAG_UNKNOWN = 0x12,
            IPP_TAG_NOVALUE = 0x13,
            IPP_TAG_NOTSETTABLE = 0x15,
            IPP_TAG_DELETEATTR = 0x16,
            IPP_TAG_ADMINDEFINE = 0x17,
            /// <summary>
            /// IppProxy writes copies and job-id with this tag; it writes finishings with
            /// IPP_TAG_ENUM, which has the same four-byte integer encoding but a defined set of
            /// values.
            /// </summary>
            IPP_TAG_INTEGER = 0x21,
            IPP_TAG_BOOLEAN = 0x22,
            IPP_TAG_ENUM = 0x23,
            IPP_TAG_STRING = 0x30,
            IPP_TAG_DATE = 0x31,
            IPP_TAG_RESOLUTION = 0x32,
            IPP_TAG_RANGE = 0x33,
            /// <summary>
            /// A collection value opens with BEGIN_COLLECTION and closes with END_COLLECTION; each
            /// member between them is introduced by a MEMBERNAME value.
            /// </summary>
            IPP_TAG_BEGIN_COLLECTION = 0x34,
            IPP_TAG_TEXTLANG = 0x35,
            IPP_TAG_NAMELANG = 0x36,
            IPP_TAG_END_COLLECTION = 0x37,
            IPP_TAG_TEXT = 0x41,
            IPP_TAG_NAME = 0x42,
            IPP_TAG_RESERVED_STRING = 0x43,
            IPP_TAG_KEYWORD = 0x44,
            IPP_TAG_URI = 0x45,
            IPP_TAG_URISCHEME = 0x46,
            IPP_TAG_CHARSET = 0x47,
            IPP_TAG_LANGUAGE = 0x48,
            IPP_TAG_MIMETYPE = 0x49,
            IPP_TAG_MEMBERNAME = 0x4A,
            IPP_TAG_EXTENSION = 0x7F
        }

        /// <summary>
        /// Values run from 3 to 9 with no 0, so default(IppJobState) is not a named member; 7, 8
        /// and 9 are the terminal states.
        /// </summary>
        public enum IppJobState : int
        {
            IPP_JOB_PENDING = 3,
            IPP_JOB_HELD = 4,
            IPP_JOB_PROCESSING = 5,
            IPP_JOB_STOPPED = 6,
            IPP_JOB_CANCELED = 7,
            IPP_JOB_ABORTED = 8,
            IPP_JOB_COMPLETED = 9
        }

        /// <summary>
        /// Uses the job-state numbers but has no 4 (held) or 6 (stopped), so casting those
        /// IppJobState values to this enum gives unnamed values.
        /// </summary>
        public enum IppDocumentState : int
        {
            IPP_DOCUMENT_PENDING = 3,
            IPP_DOCUMENT_PROCESSING = 5,
            IPP_DOCUMENT_CANCELED = 7,
            IPP_DOCUMENT_ABORTED = 8,
            IPP_DOCUMENT_COMPLETED = 9
        }

        // IPP 2.0 Spec, section 4.3.3
        public enum IppFinishings : int
        {
            /// <summary>
            /// These are the ints a caller can cast from this enum and pass in finishingOptions;
            /// IppProxy sends them as IPP enum values without checking them against this list.
            /// </summary>
            IPP_FINISHINGS_NONE = 3,
            IPP_FINISHINGS_STAPLE = 4,
            IPP_FINISHINGS_PUNCH = 5,
            IPP_FINISHINGS_COVER = 6,
            IPP_FINISHINGS_BIND = 7,
            IPP_FINISHINGS_SADDLE_STITCH = 8,
            IPP_FINISHINGS_EDGE_STITCH = 9,
            IPP_FINISHINGS_FOLD = 10,
            IPP_FINISHINGS_TRIM = 11,
            IPP_FINISHINGS_BALE = 12,
            IPP_FINISHINGS_BOOKLET_MAKER = 13,
            IPP_FINISHINGS_JOG_OFFSET = 14,
            IPP_FINISHINGS_COAT = 15,
            IPP_FINISHINGS_LAMINATE = 16,
            /// <summary>
            /// From 20 upward, each value adds a position or count to a base operation; the gaps,
            /// such as 17 to 19 and 36 to 49, have no member here.
            /// </summary>
            IPP_FINISHINGS_STAPLE_TOP_LEFT = 20,
            IPP_FINISHINGS_STAPLE_BOTTOM_LEFT = 21,
            IPP_FINISHINGS_STAPLE_TOP_RIGHT = 22,
            IPP_FINISHINGS_STAPLE_BOTTOM_RIGHT = 23,
            IPP_FINISHINGS_EDGE_STITCH_LEFT = 24,
            IPP_FINISHINGS_EDGE_STITCH_TOP = 25,
            IPP_FINISHINGS_EDGE_STITCH_RIGHT = 26,
            IPP_FINISHINGS_EDGE_STITCH_BOTTOM = 27,
            IPP_FINISHINGS_STAPLE_DUAL_LEFT = 28,
            IPP_FINISHINGS_STAPLE_DUAL_TOP = 29,
            IPP_FINISHINGS_STAPLE_DUAL_RIGHT = 30,
            IPP_FINISHINGS_STAPLE_DUAL_BOTTOM = 31,
            IPP_FINISHINGS_STAPLE_TRIPLE_LEFT = 32,
            IPP_FINISHINGS_STAPLE_TRIPLE_TOP = 33,
            IPP_FINISHINGS_STAPLE_TRIPLE_RIGHT = 34,
            IPP_FINISHINGS_STAPLE_TRIPLE_BOTTOM = 35,
            IPP_FINISHINGS_BIND_LEFT = 50,
            IPP_FINISHINGS_BIND_TOP = 51,
            IPP_FINISHINGS_BIND_RIGHT = 52,
            IPP_FINISHINGS_BIND_BOTTOM = 53,
            IPP_FINISHINGS_TRIM_AFTER_PAGES = 60,
            IPP_FINISHINGS_TRIM_AFTER_DOCUMENTS = 61,
            IPP_FINISHINGS_TRIM_AFTER_COPIES = 62,
            IPP_FINISHINGS_TRIM_AFTER_JOB = 63,
            IPP_FINISHINGS_PUNCH_TOP_LEFT = 70,
            IPP_FINISHINGS_PUNCH_BOTTOM_LEFT = 71,
            IPP_FINISHINGS_PUNCH_TOP_RIGHT = 72,
            IPP_FINISHINGS_PUNCH_BOTTOM_RIGHT = 73,
            IPP_FINISHINGS_PUNCH_DUAL_LEFT = 74,
            IPP_FINISHINGS_PUNCH_DUAL_TOP = 75,
            IPP_FINISHINGS_PUNCH_DUAL_RIGHT = 76,
            IPP_FINISHINGS_PUNCH_DUAL_BOTTOM = 77,
            IPP_FINISHINGS_PUNCH_TRIPLE_LEFT = 78,
            IPP_FINISHINGS_PUNCH_TRIPLE_TOP = 79,
            IPP_FINISHINGS_PUNCH_TRIPLE_RIGHT = 80,
            IPP_FINISHINGS_PUNCH_TRIPLE_BOTTOM = 81,
            IPP_FINISHINGS_PUNCH_QUAD_LEFT = 82,
            IPP_FINISHINGS_PUNCH_QUAD_TOP = 83,
            IPP_FINISHINGS_PUNCH_QUAD_RIGHT = 84,
            IPP_FINISHINGS_PUNCH_QUAD_BOTTOM = 85,
            IPP_FINISHINGS_PUNCH_MULTIPLE_LEFT = 86,
            IPP_FINISHINGS_PUNCH_MULTIPLE_TOP = 87,
            IPP_FINISHINGS_PUNCH_MULTIPLE_RIGHT = 88,
            IPP_FINISHINGS_PUNCH_MULTIPLE_BOTTOM = 89,
            IPP_FINISHINGS_FOLD_ACCORDION = 90,
            IPP_FINISHINGS_FOLD_DOUBLE_GATE = 91,
            IPP_FINISHINGS_FOLD_GATE = 92,
            IPP_FINISHINGS_FOLD_HALF = 93,
            IPP_FINISHINGS_FOLD_HALF_Z = 94,
            IPP_FINISHINGS_FOLD_LEFT_GATE = 95,
            IPP_FINISHINGS_FOLD_LETTER = 96,
            IPP_FINISHINGS_FOLD_PARALLEL = 97,
            IPP_FINISHINGS_FOLD_POSTER = 98,
            IPP_FINISHINGS_FOLD_RIGHT_GATE = 99,
            IPP_FINISHINGS_FOLD_Z = 100,
            IPP_FINISHINGS_FOLD_ENGINEERING_Z = 101
        }
    }
}
