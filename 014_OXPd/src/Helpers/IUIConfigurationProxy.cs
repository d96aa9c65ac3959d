/*
 * UI configuration calls for a proxy. UI contexts are reserved and released, and top-level buttons
 * are registered and removed by buttonId. Messages, the browser configuration and the default
 * application each have a matching set and get call.
 */
namespace OXPd.Helpers
{
	using System.Collections.Generic;
	using System.ServiceModel;
	
	
	public interface IUIConfigurationProxy : IProxy
	{
		void EndUserSession(string uiContextId);		
		OXPd.Service.UIConfiguration.ApplicationAccessPoint[] GetApplicationAccessPoints(string languageCode);		
		OXPd.Service.UIConfiguration.BrowserConfiguration GetBrowserConfiguration();		
		string GetCurrentLanguage();		
		OXPd.Common.LocalizedString[] GetCustomMessage();		
		OXPd.Service.UIConfiguration.HomescreenMessage GetHomescreenMessage();		
		OXPd.Service.UIConfiguration.TopLevelButtonRecord GetTopLevelButtonRecord(string buttonId);		
		OXPd.Service.UIConfiguration.TopLevelButtonRecord[] GetTopLevelButtonRecords();		
		OXPd.Common.KeyValuePair[] GetUIAttributes();		
		OXPd.Service.UIConfiguration.UIProfile GetUIProfile();		
		void RegisterTopLevelButton(OXPd.Service.UIConfiguration.TopLevelButtonRecord topLevelButtonRecord);		
		void ReleaseUIContext(string uiContextId);		
		/// <summary>
		/// The two overloads reserve a context from either a BrowserTarget or a webApplicationUri
		/// string. Both return the string that ReleaseUIContext, EndUserSession and
		/// ResetUIInactivityTimer take.
		/// </summary>
		string ReserveUIContext(OXPd.Service.UIConfiguration.BrowserTarget browserTarget);		
		string ReserveUIContext(string webApplicationUri);		
		void SetBrowserConfiguration(OXPd.Service.UIConfiguration.BrowserConfiguration browserConfiguration);		
		void SetCustomMessage(OXPd.Common.LocalizedString[] message);		
		void SetHomescreenMessage(OXPd.Service.UIConfiguration.HomescreenMessage homescreenMessage);		
		void UnregisterTopLevelButton(string buttonId);		
		OXPd.Common.KeyValuePair[] GetConfigurableUIAttributes();		
		/// <summary>
		/// The remote variant takes a SignedMessage and returns a RemoteReserveResponse instead of
		/// a plain string.
		/// </summary>
		OXPd.Service.UIConfiguration.RemoteReserveResponse ReserveRemoteUIContext(OXPd.Service.UIConfiguration.SignedMessage signedMessage);		
		void ResetUIInactivityTimer(string uiContextId);		
		void SetDefaultApplication(string applicationId);		
		string GetDefaultApplication();
	}
}
