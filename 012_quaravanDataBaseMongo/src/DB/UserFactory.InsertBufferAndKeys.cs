/*
 * Part of UserFactory: a buffer that gathers user BSON documents and inserts them into a
 * collection in batches of at most 1000, plus the field names used in a stored user document.
 * InsertBuffer.Put flushes a full buffer before adding, so a caller must call Write once more at
 * the end to insert whatever remains. Write returns false when any insert result in a batch is not
 * ok and logs each such error. It clears the buffer either way. Keys groups the stored field names
 * for identity, account, print settings, roles, self-registration, instant print and multi-user
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using quaravan.Core.DB;
using quaravan.Core.Misc.Currency;
using quaravan.DataBase.Mongo.Misc.PaginatedList;
using quaravan.DataBase.Mongo.Misc.ComplexList;
using quaravan.DataBase.Mongo.Misc.SelectionBox;
using quaravan.ToolBox.Misc;
using quaravan.DataBase.Mongo.Log;
using quaravan.DataBase.Mongo.Misc;

namespace quaravan.DataBase.Mongo.DB
{

    using static DBBson;


    public sealed partial class UserFactory : IUserFactory, PaginatedListStrategy, IComplexListStrategy, SelectionBoxStrategy
    {

        #region Users
        #region Sync
        /// <summary>
        /// The buffer is itself the list handed to InsertBatch. Put is the path that applies the
        /// size limit, while the inherited Add does not flush.
        /// </summary>
        class InsertBuffer : List<BsonDocument>
        {
            /// <summary>
            /// Number of documents held before the next Put triggers a flush.
            /// </summary>
            static readonly int BufferSize = 1000;
            MongoCollection collection;

            public InsertBuffer(MongoCollection collection)
            {
                this.collection = collection;
            }
            public void Put(BsonDocument bson)
            {
                // Flushes before adding, so the buffer never holds more than 1000 documents and
                // the 1001st starts a new batch. Example: 2500 Puts write two batches of 1000
                // during Put, and 500 remain until Write is called.
                if (Count >= BufferSize)
                {
                    Write();
                }
                base.Add(bson);
            }


            /// <summary>
            /// Returns true when the buffer is empty or every insert result is Ok, otherwise false.
            /// Put ignores this return value, so only a direct call reports a failure to the
            /// caller.
            /// </summary>
            internal bool Write()
            {
                bool ret = true;
                if (0 < Count)
                {
                    // Each result of the batch is checked. A failure sets ret to false and logs
                    // its message, but the remaining results are still processed.
                    collection.InsertBatch(this, WriteConcern.Acknowledged).ToList().ForEach(result =>
                    {
                        if (!result.Ok)
                        {
                            ret = false;
                            Logger.System().Error("Error: {0}", result.ErrorMessage);
                        }
                    });
                    // Count is read before Clear, so the log shows how many documents were sent,
                    // even when some failed.
                    Logger.System().Info("Inserted {0} users", Count);
                    // Runs whether or not the batch had failures, so failed documents are not kept
                    // for another attempt.
                    this.Clear();
                }
                return ret;
            }

        }
        #endregion

        #region Classes
        sealed partial class User : DBBson, IUser, IPrintSettings
        {
            /// <summary>
            /// Field names of the stored user document. Changing a constant's string changes which
            /// field is read and written, so existing documents stored under the old name would no
            /// longer be found by it.
            /// </summary>
            internal struct Keys
            {
                internal const string NAME = "name";
                internal const string NAME_SHORT = "name_short";
                internal const string ALIASES = "aliases";
                internal const string UPN = "upn";
                internal const string DISTINGUISHED_NAME = "distinguishedName";
                internal const string AZURE_AD_OBJECT_ID = "azure_ad_object_id";
                internal const string REFRESH_TOKEN = "refresh_token";
                internal const string FULLNAME = "fullname";
                internal const string EMAIL = "email";
                internal const string EMAIL_ALIASES = "email_aliases";
                internal const string HOME_DIRECTORY = "home_directory";
                internal const string DEPARTMENT_ID = "department_id";
                internal const string DEPARTMENT_NAME = "department_name";
                internal const string ACC_TYPE = "acc_type";
                internal const string BALANCE = "balance";
                internal const string QUOTA = "quota";
                internal const string NOT_ALLOWED = "not_allowed";
                internal const string LOGIN = "login";
                internal const string CARDS = "cards";
                internal const string PIN = "pin";
                internal const string LANG = "lang";
                internal const string ASSIGN_JOBS_FROM_OTHERS = "assign_jobs_from_others";

                // PrintSettings
                internal const string FORCEDUPLEX = "force_duplex";
                internal const string DEFAULT_DUPLEX = "default_duplex";
                internal const string DEFAULT_SIMPLEX = "default_simplex";
                internal const string FORCEMONO = "force_mono";
                internal const string DEFAULT_MONO = "default_mono";
                internal const string FORCE_ERASABLE_BLUE = "force_erasable_blue";
                internal const string DO_NOT_PRINT_IF_LOW_PAPER = "do_not_print_if_low_paper";

                internal const string PROJECT = "project";
                internal const string CREATED = "created";
                internal const string TYPE = "type";
                internal const string PASSWORD = "password";
                internal const string SMB_SCAN_PASSWORD = "smb_scan_password";
                internal const string SMB_SCAN_PASSWORD_REMEMBER = "smb_scan_password_remember";
                internal const string DOMAIN_ID = "domain_id";
                internal const string DOMAIN_NAME = "domain_name";
                internal const string GUID = "guid";
                internal const string LAST_TIME_RESET_PASSWORD_REQUEST = "last_time_reset_password_request";
                internal const string CURRENT_RESET_PASSWORD_REQUEST_TOKEN = "current_reset_password_request_token";
                internal const string CARD = "card";
                internal const string EWB = "ewb";
                internal const string EWB_NO_SELECT = "ewb_no_select";
                internal const string TEAMPRINT = "teamprint";
                internal const string TEAMPRINT_PRIVATE = "teamprint_private";
                internal const string POPUP_TYPE = "popup_type";
                internal const string POPUP_MANDATORY = "popup_mandatory";
                internal const string WEB_POPUP_SETTINGS = "web_popup_settings";
                internal const string REDUCING_BALANCE_TYPE = "reducing_balance_type";

                internal const string HAS_ADMIN_ROLE = "has_admin_role";
                internal const string ROLES = "roles";
                internal const string ROLE_NAME = "role_name"; // old obsolete single role

                // Self-registration - NestedBson
                internal const string AUTHENTIFICATION = "authentification";
                /// <summary>
                /// These share the strings "email" and "guid" with EMAIL and GUID above. They stay
                /// distinct only when they are used in a different document from those keys.
                /// </summary>
                internal const string EMAIL_FOR_AUTHENTICATION = "email";
                internal const string GUID_FOR_AUTHENTICATION = "guid";
                internal const string CODE_EXPIRE = "code_expire";
                internal const string READY_TO_REMOVE = "ready_to_remove";

                internal const string CREATOR_TYPE = "creator_type";
                internal const string REMOVE_ON = "remove_on";

                // Instant Print
                internal const string INSTANT_PRINT_DEVICES = "instant_print_devices";
                internal const string INSTANT_PRINT_QUEUE_ID = "instant_print_queue_id";
                internal const string INSTANT_PRINT_DEVICE_ID = "instant_print_device_id";
                internal const string INSTANT_PRINT_DURATION = "instant_print_duration";
                internal const string INSTANT_PRINT_END_TIME = "instant_print_end_time";
                internal const string POPUP_UNKNOWN_USER_JOB_ID = "popup_unknown_user_job_id";

                // mobile
                internal const string ALLOW_MOBILE_PIN_LOGIN = "allow_mobile_pin_login";
                internal const string IS_MULTI_USER = "is_multi_user";
                internal const string MULTI_USER_COPIES = "multi_user_copies";
                internal const string IS_MULTI_USER_COPY = "is_multi_user_copy";
                internal const string MULTI_USER_TEMPLATE = "multi_user_template";
            }
        }
        #endregion
        #endregion
    }
}
