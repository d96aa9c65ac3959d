/*
 * Carries an HTTP response status and a detail text out of request parsing; the message is the
 * status text, and the description is kept in a separate field.
 */
using System;

namespace quaravan.WebServer.Web.Request
{
    internal class WebRequestException : Exception
    {
        internal readonly ResponseStatus ErrorStatus = ResponseStatus.OK;
        internal readonly string ErrorDescription = string.Empty;

        internal WebRequestException(ResponseStatus status, string errDescription) : base(status.Text)
        {
            ErrorStatus = status;
            ErrorDescription = errDescription;
        }
    }
}
