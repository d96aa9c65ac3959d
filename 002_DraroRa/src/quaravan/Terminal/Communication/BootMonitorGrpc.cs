/*
 * Hosts a gRPC server on localhost port 50051 that exposes the dalvoviaService implementation,
 * kept as one shared instance. GetInstance creates that instance on first call, and its
 * constructor configures the server without starting it. Start then runs Listen on a new thread,
 * which starts the server and logs any failure, and Stop shuts the server down and waits for it to
 * finish.
 */
namespace quaravan.Terminal.Communication
{
    using System;
    using Grpc.Core;
    using quaravan.Terminal.Misc;
    using System.Threading;
    using quaravan.ToolBox.Cloud;


    class BootMonitorGrpc
    {
        private const string Host = "localhost";
        private const int Port = 50051;
        /// <summary>
        /// Created lazily by GetInstance and returned to every caller afterwards.
        /// </summary>
        private static BootMonitorGrpc bootMonitor = null;
        private global::Grpc.Core.Server server;


        public void Start()
        {
            // Start returns before the port is bound, so startup errors reach only the logs.
            new Thread(new ThreadStart(this.Listen)) { Name = SmallBusiness.GetNameForThread() }.Start();
        }


        public static BootMonitorGrpc GetInstance()
        {
            if (BootMonitorGrpc.bootMonitor == null)
            {
                BootMonitorGrpc.bootMonitor = new BootMonitorGrpc();
            }

            return BootMonitorGrpc.bootMonitor;
        }


        private BootMonitorGrpc()
        {
            // Keepalive pings go out after 10000 ms idle, even with no active call, and a
            // connection is dropped if a ping gets no ack within 1000 ms.
            this.server = new global::Grpc.Core.Server(new ChannelOption[]
                {
                    new ChannelOption("grpc.keepalive_time_ms", 10000),
                    new ChannelOption("grpc.keepalive_timeout_ms", 1000),
                    new ChannelOption("grpc.http2.bdp_probe", 1),
                    new ChannelOption("grpc.keepalive_permit_without_calls", 1),
                    new ChannelOption("grpc.http2.min_ping_interval_without_data_ms", 5000),
                    new ChannelOption("grpc.http2.min_time_between_pings_ms", 10000),
                })
            {
                // Binds to localhost only, without TLS.
                Services = { DraroRa.dalvoviaService.BindService(DalvoviaServiceImpl.GetInstance()) },
                Ports = { new ServerPort(BootMonitorGrpc.Host, BootMonitorGrpc.Port, ServerCredentials.Insecure)},
            };
        }


        public void Stop()
        {
            try
            {
                // Blocks the caller until shutdown completes.
                this.server.ShutdownAsync().Wait();
                Logger.General().Info("BootMonitor", "Stop Terminal Server ");
            }
            catch (RpcException e)
            {
                Logger.General().Error("BootMonitor", e);
            }
        }


        private void Listen()
        {
            try
            {
                this.server.Start();
                Logger.General().Info("BootMonitor", "DalvoViaServer listening on port " + BootMonitorGrpc.Port);
            }
            catch (RpcException e)
            {
                Logger.General().Error("BootMonitor", e);
            }
            catch (Exception e)
            {
                Logger.General().Error("BootMonitor", "Port {0} is already in use {1}", BootMonitorGrpc.Port, e.Message);
                Core.Misc.EventLogger.Error("event.dm.startup.error", "Terminal.BootMonitor Port " + BootMonitorGrpc.Port + " is already in use " + e.Message);
            }
        }
    }
}
