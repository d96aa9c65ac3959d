/*
 * Session type for Ewb2 that adds nothing to the base class except a plain, freely settable
 * Timeout. Login by name and password is refused by throwing NotSupportedException.
 */
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;

namespace quaravan.WebServer.Ewb2
{
    class Ewb2Session : WebSessionBase
    {
        public Ewb2Session(string id, string address) : base(id, address)
        {
        }

        public Ewb2Session(string id, string address, Web.Request.WebRequest request) : base(id, address, request)
        {
        }

        /// <summary>
        /// An auto-property with no default, so it holds whatever a caller last assigned.
        /// </summary>
        public override TimeSpan Timeout 
        {
            get;
            set;
        }

        public override bool AuthenticateUser(string name, string pass, bool remember, out int failCount, out string failReason)
        {
            throw new NotSupportedException();
        }
    }
}
