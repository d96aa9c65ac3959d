/*
 * Test calls for a proxy: echo round trips, browser and screen control, and reading or writing
 * test configuration as XML element containers.
 */
namespace OXPd.Helpers
{
	using System.ServiceModel;
	
	
	public interface ITestProxy : IProxy
	{
		string SyncEchoString(string message, uint millisecondsDelay);		
		
		/// <summary>
		/// Returns nothing and takes a WebResourceWithTimeout callback, while its sync twin returns
		/// the echoed string directly. Because millisecondsDelay is unsigned, it cannot be
		/// negative.
		/// </summary>
		void AsyncEchoString(
					string message, 
					uint millisecondsDelay, 
					OXPd.Common.WebResourceWithTimeout callback);		
		
		byte[] SyncEchoBinary(byte[] data, uint millisecondsDelay);		
		
		void AsyncEchoBinary(
					byte[] data, 
					uint millisecondsDelay, 
					OXPd.Common.WebResourceWithTimeout callback);		
		
		string ExecuteJavaScript(string uiContextId, string script);		
		OXPd.Service.Test.BrowserState GetBrowserState();		
		byte[] GetScreenCapture();		
		void PressKey(OXPd.Service.Test.KeyCode keyCode, bool isAltPressed, bool isControlPressed, bool isShiftPressed);		
		
		/// <summary>
		/// Each coordinate is a ushort, so it ranges from 0 to 65535.
		/// </summary>
		void PressScreen(ushort xCoordinate, ushort yCoordinate);		
		
		void SetCaret(bool visible);		
		
		bool IsServiceEnabled();		
		
		void EnableService();		
		
		void DisableService();		
		OXPd.Common.XMLElementContainer GetTestStatistics(OXPd.Common.XMLElementContainer payload);		
		OXPd.Common.XMLElementContainer GetTestConfiguration();		
		
		void LaunchAppAccessPoint(string appAccessPointId);		
		void SetTestConfiguration(OXPd.Common.XMLElementContainer payload);		
		OXPd.Common.Binding[] GetSupportedCallbackBindings();
	}
}
