/*
 * Defines three exceptions for the web layer. The unsupported-action one carries the caller's
 * message. ProOnlyException looks up a localized text each time its message is read.
 * UnknownOidException stores user, oid and item name separately, so the message stays short while
 * ToString gives the full detail.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System;

namespace quaravan.WebServer.Web
{

    public class UnsupportedActionWebException : Exception
    {

        public UnsupportedActionWebException(string webMessage) : base(webMessage)
        {
        }

    } // UnsupportedActionWebException


    public class ProOnlyException : Exception
    {

        public ProOnlyException()
        {
        }


        public override string Message
        {
            get { return Text.GetText("index.error.only.pro.version", Config.Language); } 
        }

        public override string ToString()
        {
            // Overriding ToString replaces the default text, so no stack trace or type name
            // appears in this output.
            return "Pro feature called from essential version";
        }

    } // ProOnlyException


    public class UnknownOidException : Exception
    {
        private string execUser = string.Empty;
        private string oid = string.Empty;
        private string itemName = string.Empty;


        public UnknownOidException(string execUser, string oid, string itemName)
        {
            this.execUser = execUser;
            this.oid = oid;
            this.itemName = itemName;
        }

 
        /// <summary>
        /// Only the item name reaches the message; the user and the oid stay out of it. A null or
        /// empty name gives "Unknown item".
        /// </summary>
        public override string Message
        {
            get {
                if (string.IsNullOrEmpty(itemName))
                {
                    return "Unknown item";
                }
                else
                {
                    return string.Format("Unknown {0}", itemName);
                }
            }
        }


        public override string ToString()
        {
            // Example: execUser "admin", itemName "user" and oid "42" give "[admin] unknown user
            // oid '42'".
            return string.Format("[{0}] unknown {1} oid '{2}'", execUser, itemName, oid);
        }

    } // UnknownOidException

}
