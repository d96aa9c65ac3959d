/*
 * Answers one client query with a JSON object, after sending it to its handler by name. Queries
 * that do not start with "Client" get an error object and run no handler. The long-poll query
 * registers with ClientServer, waits up to a configured delay that can end early, unregisters, and
 * then returns the client's next pending ClientOperation in serialized form. Handler exceptions
 * are logged and sent back as an error object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB.Client;
using quaravan.Core.Log;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace quaravan.Core.Client
{
  internal sealed class ClientAjaxRouter
  {
    // should never be null, cause we always log clients requests anyway
    private static readonly string[] nonLoggedQueries = { 
    };

    internal async Task<JObject> GetResponseForQueryAsync(IClient client, string query, string body)
    {
      // Logging stays on unless extra logging is disabled and the query is in the list above.
      var doLogging = true;

      if (!App.Config.ClientExtraLogging)
      {
        if (nonLoggedQueries.Contains(query))
        {
          doLogging = false;
        }
      }

      var stopWatch = new Stopwatch();
      stopWatch.Start();
      // Captured once so the START and DONE log lines for one request carry the same stamp and can
      // be paired.
      var ticks = DateTime.Now.Ticks;

      JObject response;

      if (query.StartsWith("Client"))
      {
        try
        {
          if (doLogging)
          {
            Logger.General().Info(client.HostName, $"client.Id={client.Id}; query={query} START @{ticks}");
          }

          switch (query)
          {
            case "ClientStart":
              {
                // Returns at once, so no DONE line or elapsed time is logged for this query or for
                // ClientNewJob.
                return Start.Check(client, body);
              }

            case "ClientNewJob":
              {
                return NewJob.NewJobEvent(JObject.Parse(body));
              }

            case "ClientLongPoll":
              {
                // Cancelling the returned source ends the delay early; the resulting cancellation
                // is swallowed, so an early wake-up is handled like a timeout.
                var cts = ClientServer.AddClientLongPolling(client.Id);

                try
                {
                  await Task.Delay(TimeSpan.FromMilliseconds(App.Config.ClientLongPollSleep), cts.Token);
                }
                catch (TaskCanceledException) // for some reason empty catch clause is not allowed by stylecops
                {
                }
                finally
                {
                  // In finally so the client is unregistered even if the wait throws something
                  // other than a cancellation.
                  ClientServer.RemoveClientLongPolling(client.Id);
                }

                // Null means nothing is pending, which yields an empty object.
                ClientOperation operation = ClientServer.GetNextClientOperation(client);

                if (operation != null)
                {
                  if (doLogging)
                  {
                    Logger.General().Info(client.HostName, $"client.Id={client.Id}; LongPoll op={operation.GetType().Name} START @{ticks}");
                  }

                  // "op" is the runtime class name, such as DeleteJobClientOperation, and "data"
                  // is that object serialized to a JSON string rather than nested JSON.
                  response = new JObject
                  {
                    { "clientOperationId",  operation.OperationId  },
                    { "op",                 operation.GetType().Name },
                    { "data",               JsonConvert.SerializeObject(operation) }
                  };
                }
                else
                {
                  response = new JObject();
                }

                break;
              }

            case "ClientPrintResponse":
              {
                PrintResponse.PrintResponseEvent(body);
                response = new JObject();
                break;
              }

            case "ClientOperationState":
              {
                var cos = JsonConvert.DeserializeObject<ClientServer.ClientOperationState>(body);
                ClientServer.CreateClientOperationState(client, cos);
                response = new JObject();
                break;
              }

            default:
              {
                // Unlike the non-Client branch below, this error also carries "ok": false.
                response = new JObject { { "ok", false }, { "error", "Unknown request" } };
                break;
              }
          }
        }
        catch (Exception e)
        {
          Logger.General().Error(client.HostName, $"client.Id={client.Id}; {e}");
          // The full exception text, stack trace included, goes back to the client.
          response = new JObject { { "error", $"Error at {query}.<br>Exception= {e}" } };
        }
      }
      else
      {
        response = new JObject { { "error", "Unknown request" } };
      }

      if (doLogging)
      {
        // The elapsed time includes any long-poll wait.
        stopWatch.Stop();
        Logger.General().Info(client.HostName, $"client.Id={client.Id}; query={query} DONE in {stopWatch.Elapsed.TotalMilliseconds} ms @{ticks}");
      }

      return response;
    }
  }
}
