/*
 * Sends heartbeats through the data manager connector on a background thread, one per
 * Config.HeartbeatInterval milliseconds, until Stop sets the flag the loop checks; the static
 * started flag turns true after the first send that does not throw.
 */
using System;
using System.Threading;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;

namespace quaravan.PrinterManager.Misc {
	internal sealed class Heartbeat {
		private static Heartbeat heartbeat;
		public static bool started = false;

		private bool StopBool;

		public static Heartbeat GetInstance() {
			if (heartbeat == null) {
				heartbeat = new Heartbeat();
			}
			return heartbeat;
		}

		private Heartbeat() {}

		public void Start() {
			StopBool = false;
			new Thread(SendHeartBeat) { Name = SmallBusiness.GetNameForThread() }.Start();
		}

		public void Stop() {
			StopBool = true;
		}

		private void SendHeartBeat() {
			try {
				while (StopBool == false) {
					try {
						new Net.DataManagerConnector().SendHeartbeat();
						started = true;
					} catch (Exception) {
						Logger.General().Error("Couldn't send HeartBeat. Will try again later.");
					} finally {
						// Sleeping in finally makes failed sends wait the same interval before
						// retrying, and Stop only takes effect after the current sleep ends.
						Thread.Sleep(Config.HeartbeatInterval);
					}
				}
				Logger.General().Info("Heartbeat stopped");
			} catch (Exception e) {
				Logger.General().Error(e);
			}
		}
	}
}
