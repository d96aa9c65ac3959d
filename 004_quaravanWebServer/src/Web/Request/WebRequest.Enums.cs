/*
 * Enums for the HTTP methods a restful request can use and for the sources a request can come
 * from.
 */
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System.Web;

namespace quaravan.WebServer.Web.Request
{
    enum RestfulHttpMethod { Get, Post, Put, Delete, Options }
    enum WebRequestSource { Management, Ewb, Userportal, HpPanel, Ewb2, Chrome }
}
