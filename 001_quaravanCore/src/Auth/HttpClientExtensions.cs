/*
 * Adds a blocking PATCH helper to `HttpClient` that builds the request from a method name string
 * and waits on `SendAsync`. A cancelled or timed-out request is logged and reported as a
 * `RequestTimeout` response instead of an exception. Any other failure still propagates to the
 * caller.
 */
using quaravan.Core.Log;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace quaravan.Core.Auth
{
    public static class HttpClientExtensions
    {
        public static HttpResponseMessage Patch(this HttpClient client, Uri requestUri, HttpContent iContent)
        {
            var method = new HttpMethod("PATCH");

            var request = new HttpRequestMessage(method, requestUri)
            {
                Content = iContent
            };

            // This 408 response is returned unchanged when the send is cancelled, so callers see a
            // timeout status instead of an exception.
            var response = new HttpResponseMessage(HttpStatusCode.RequestTimeout);
            try
            {
                try
                {
                    response = client.SendAsync(request).Result;
                }
                catch(AggregateException ae)
                {
                    // Rethrows the first `TaskCanceledException` so the outer catch turns it into
                    // the 408 result, and logs any other inner exceptions. If no cancellation is
                    // found, the original `AggregateException` is rethrown to the caller.
                    Exception ex = null;
                    foreach(var item in ae.InnerExceptions)
                    {
                        if(item is TaskCanceledException)
                        {
                            ex = ex ?? item;
                        }
                        else
                        {
                            Logger.System().Error("Unknown exception in AggregateException: {0}", item);
                        }
                    } // foreach

                    if (ex != null)
                        throw ex;

                    throw;
                }
            }
            catch(TaskCanceledException tce)
            {
                Logger.System().Error("requestUri=" + requestUri + " TaskCanceledException=" + tce);
            }

            return response;
        }
    }
}
