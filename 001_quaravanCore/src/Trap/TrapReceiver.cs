/*
 * Listens for SNMP traps on the configured port and passes each one, with its sender IP, to trap
 * accounting. The port, trap logging and filter settings come from Config through the overrides
 * the base receiver calls.
 */
using quaravan.Core.App;
using quaravan.Core.Misc;
using quaravan.Core.Util;
using quaravan.TrapServer.Server;

namespace quaravan.Core.Trap
{
    sealed class TrapReceiver : TrapReceiverBase
    {
        static TrapReceiver server;
        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards. The private
        /// constructor makes this the only way to get a receiver.
        /// </summary>
        public static TrapReceiver GetInstance()
        {
            if (server == null)
            {
                server = new TrapReceiver();
            }
            return server;
        }

        private TrapReceiver() : base()
        {
        }

        public void Start()
        {
            base.Start();
        }

        public void Stop()
        {
            base.Stop();
        }

        protected override int GetPort()
        {
            return Config.SnmpTrapPort;
        }

        protected override bool LogTrap()
        {
            return Config.LogTrap;
        }

        protected override string TrapFilter()
        {
            return Config.TrapFilter;
        }

        protected override void EventLogError(string i18nKey, params string[] values)
        {
            EventLogger.Error(i18nKey, values);
        }

        protected override void ProcessTrap(string ip, global::quaravan.TrapServer.Server.Trap trap)
        {
            // A fresh TrapAccounting is built for every trap, so no accounting state carries over
            // between traps through this object.
            new TrapAccounting(ip).ProcessTrap(trap);
        }
    }
}
