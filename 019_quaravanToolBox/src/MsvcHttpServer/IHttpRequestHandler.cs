/*
 * Handlers receive an HttpListenerContext, which holds both the request and the response.
 */
using System.Net;

namespace quaravan.ToolBox.MsvcHttpServer
{
    public interface IHttpRequestHandler
    {
        void Handle(HttpListenerContext context);
        string GetRawUrl();
    }
}
