/*
 * Answers queries sent by gateway clients and always wraps the answer in a JSON object. Query
 * names that begin with "Gateway" are dispatched: GatewayStart runs the handshake in Start,
 * GatewayLongPoll parks the request until its wait times out or its registered token is canceled
 * and then hands out the next operation from GatewayServer, and GatewayOperationState records a
 * state the gateway reports. GatewayTools decides from the cloud startup data whether the gateway
 * feature is on.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.DB.Gateway;
using quaravan.Core.Log;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace quaravan.Core.Gateway
{
    internal sealed class GatewayAjaxRouter
    {
        /// <summary>
        /// Each request is timed and logged at start and end under one tick timestamp so both
        /// entries can be matched; exceptions in the dispatch become an error object instead of
        /// propagating.
        /// </summary>
        internal async Task<JObject> GetResponseForQueryAsync(IGateway gateway, string query, string body)
        {
            bool doLogging = true;
            // nonLoggedQueries is empty, so every query is logged whatever GatewayExtraLogging
            // says.
            if (!App.Config.GatewayExtraLogging && nonLoggedQueries.Contains(query))
            {
                doLogging = false;
            }

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            long timestamp = DateTime.Now.Ticks;
            JObject result;
            if (query.StartsWith("Gateway"))
            {
                try
                {
                    if (doLogging)
                    {
                        Logger.General(nameof(GetResponseForQueryAsync)).Info(gateway.HostName, $"gateway.Id={gateway.Id}; query={query} START @" + timestamp);
                    }

                    switch (query)
                    {
                        case "GatewayStart":
                            // Returns straight away, so this query never gets the DONE log line.
                            return Start.Check(gateway, body);

                        case "GatewayLongPoll":
                            // The token source is registered under the gateway id; canceling it
                            // ends the delay early with TaskCanceledException, which is treated as
                            // a normal wake-up.
                            CancellationTokenSource tokenSource = GatewayServer.AddGatewayLongPolling(gateway.Id);
                            try
                            {
                                await Task.Delay(TimeSpan.FromMilliseconds(App.Config.GatewayLongPollSleep), tokenSource.Token);
                            }
                            catch (TaskCanceledException)
                            {
                                // long poll has been canceled
                            }
                            finally
                            {
                                // Unregistered in finally so a timeout, a cancellation or any
                                // other exception all leave no stale entry for this gateway.
                                GatewayServer.RemoveGatewayLongPolling(gateway.Id);
                            }

                            // The next operation is fetched whether the wait timed out or was
                            // canceled; when there is none, the reply is an empty object.
                            GatewayOperation op = GatewayServer.GetNextGatewayOperation(gateway);
                            if (op != null)
                            {
                                if (doLogging)
                                {
                                    Logger.General(nameof(GetResponseForQueryAsync)).Info(gateway.HostName, $"gateway.Id={gateway.Id}; LongPoll op={op.GetType().Name} START @" + timestamp);
                                }

                                // data holds the operation serialized to a JSON string, so the
                                // client has to parse that value a second time.
                                result = new JObject
                                {
                                    { "gatewayOperationId", op.OperationId },
                                    { "op", op.GetType().Name },
                                    { "data", JsonConvert.SerializeObject(op) }
                                };
                            }
                            else
                            {
                                result = new JObject();
                            }

                            break;

                        case "GatewayOperationState":
                            GatewayServer.GatewayOperationState opState = JsonConvert.DeserializeObject<GatewayServer.GatewayOperationState>(body);
                            GatewayServer.CreateGatewayOperationState(gateway, opState);
                            result = new JObject();
                            break;

                        default:
                            // An unknown name with the prefix gets ok false and an error; a name
                            // without the prefix gets only the error set further down.
                            result = new JObject
                            {
                                { "ok", false },
                                { "error", "Unknown request" }
                            };
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.General(nameof(GetResponseForQueryAsync)).Error(gateway.HostName, $"gateway.Id={gateway.Id}; " + e);
                    // The reply carries the query name and the full exception text, including its
                    // stack trace.
                    result = new JObject
                    {
                        { "error", $"Error at {query}.<br>Exception= {e}" }
                    };
                }


            }
            else
            {
                result = new JObject
                {
                    { "error", "Unknown request" }
                };
            }

            if (doLogging)
            {
                stopwatch.Stop();
                Logger.General(nameof(GetResponseForQueryAsync)).Info(gateway.HostName, $"gateway.Id={gateway.Id}; query={query} DONE in " + stopwatch.Elapsed.TotalMilliseconds + " ms @" + timestamp);
            }
            return result;
        }

        private static readonly string[] nonLoggedQueries = {};
    }

    internal class GatewayTools
    {
        /// <summary>
        /// On a small business host the flag comes from the entry whose Uid equals
        /// SmallBusiness.StaticUid, and a missing entry logs a warning and returns false; otherwise
        /// the host-wide flag is used.
        /// </summary>
        public static bool IsGatewayEnabled()
        {
            if (ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                var startupInfoData = ToolBox.Cloud.CloudManager.StartupInfo.SmallBusinessDatas.FirstOrDefault(sb => sb.Uid == ToolBox.Cloud.SmallBusiness.StaticUid);
                if (startupInfoData != null)
                {
                    return startupInfoData.GatewayEnabled;
                }
                Logger.System(nameof(IsGatewayEnabled)).Warning("No startupInfoData for uid = " + ToolBox.Cloud.SmallBusiness.StaticUid + " Can't set GatewayEnabled.");
                return false;
            }
            return ToolBox.Cloud.CloudManager.StartupInfo.GatewayEnabled;
        }
    }
}
