namespace OXPd.Service.UIConfiguration {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    /// <summary>
    /// <para>The UI Configuration service provides applications with the ability to control various aspects of the printer’s user interface.</para>
    /// <para>The Service listens for TCP/IP connections using the hpWcf.net.tcp binding.</para>
    /// <para>Each operation has an XML Schema defined; a WSDL operation may wrap this set of XSDs for operations varying with content, but all data structures for the service are defined here to permit simpler integration and evaluation.</para>
    /// <para>The target namespace for the WSDL is made up of the service's unique identifier (URI) plus a version number to define its schema extensibility evolution.</para>
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14", ConfigurationName="OXPd.Service.UIConfiguration.IUIConfigurationService")]
    public interface IUIConfigurationService {
        
        /// <summary>
        /// GetBrowserConfiguration retrieves the Browser Configuration associated with the browser control in the device’s user interface.
        /// </summary>
        /// <returns>Returns the Browser Configuration associated with the browser control in the device’s user interface.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetBrowserConfiguration", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetBrowserConfiguration")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        BrowserConfiguration GetBrowserConfiguration();
        
        /// <summary>
        /// SetBrowserConfiguration allows an application to configure the browser control in the device’s user interface.
        /// </summary>
        /// <param name="browserConfiguration">Specifies the browser configuration. </param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetBrowserConfiguration", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetBrowserConfiguration")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetBrowserConfiguration(BrowserConfiguration browserConfiguration);
        
        /// <summary>
        /// Get the configured UI profile information for the device. 
        /// </summary>
        /// <returns>The device’s configured UI Profile.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetUIProfile", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetUIProfile")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        UIProfile GetUIProfile();
        
        /// <summary>
        /// Use this web method to add a top level button to the device’s user interface. 
        /// </summary>
        /// <param name="topLevelButtonRecord">Specifies the UI configuration record specific to the top level button that is being registered.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/RegisterTopLevelButton", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/RegisterTopLevelButton")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void RegisterTopLevelButton(TopLevelButtonRecord topLevelButtonRecord);
        
        /// <summary>
        /// Removes a top level button that was added with RegisterTopLevelButton.
        /// </summary>
        /// <param name="buttonId">Specifies the buttonId given while invoking the RegisterTopLevelButton method.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/UnregisterTopLevelButton", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/UnregisterTopLevelButton")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void UnregisterTopLevelButton(string buttonId);
        
        /// <summary>
        /// Retrieve the set of registered top level buttons. 
        /// </summary>
        /// <param name="request">A request containing the desired offset and size of results to retrieve. 
        /// 
        /// Specifies the desired offset from the start of the result set to return. Specifies the desired count of results to return.
        ///  In the response the ResultCount parameter must contain the total result count, not the count of the results returned in this method call.
        /// </param>
        /// <returns>A response containing the total result count.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetTopLevelButtonRecords", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetTopLevelButtonRecords")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        GetTopLevelButtonRecordsResponse GetTopLevelButtonRecords(GetTopLevelButtonRecordsRequest request);
        
        /// <summary>
        /// Get the details of a specific top level button.
        /// </summary>
        /// <param name="buttonId">Specifies buttonId given while invoking the RegisterTopLevelButton method.</param>
        /// <returns> Specifies an UI configuration record for the top level button that is being retrieved if registered.
        /// Returns the TopLevelButtonRecord Object of the button for which the buttonId is given.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetTopLevelButtonRecord", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetTopLevelButtonRecord")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        TopLevelButtonRecord GetTopLevelButtonRecord(string buttonId);
        
        /// <summary>
        /// method retrieves the information needed to begin a session with the device for all subsequent operations.
        /// </summary>
        /// <param name="browserTarget">specifies information pertaining to the caller application.</param>
        /// <returns>An identifier string which is needed for all subsequent operations of the controlling application.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ReserveUIContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ReserveUIContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string ReserveUIContext(BrowserTarget browserTarget);
        
        /// <summary>
        /// Release the device’s user interface reserved by the controlling application. 
        /// </summary>
        /// <param name="uiContextId">uiContextId –Specifies the UI Context ID.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ReleaseUIContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ReleaseUIContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void ReleaseUIContext(string uiContextId);
        
        /// <summary>
        ///  Ends the user’s session, returns to the home screen.
        /// </summary>
        /// <param name="uiContextId">Specifies the identifier string.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/EndUserSession", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/EndUserSession")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void EndUserSession(string uiContextId);
        
        /// <summary>
        /// GetCurrentLanguage retrieves the Language that is currently set on the device.
        /// </summary>
        /// <returns>Returns the Language that is currently displayed on the device.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetCurrentLanguage", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetCurrentLanguage")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string GetCurrentLanguage();
        
        /// <summary>
        /// SetCustomMessage allows an application to send a Custom Message to be displayed on the device Control Panel. 
        /// </summary>
        /// <param name="request"> Parameter containing the unique identifier,the message string to be displayed, the boolean whether to save the message.
        /// 
        /// Specifies the UniqueID of the application which wants to write a Custom Message on the device’s control panel The string containing the Custom Message to be displayed on the device’s control panel
        /// Boolean, which specifies whether to  save the current message. If set to TRUE the current message is saved , If set to FALSE the current message is not saved .
        /// </param>
        /// <returns>ResultCode specifies the result. If the service is successful in displaying the CustomMessage, no value will be returned by this method. 
        /// If there is a problem instead if unmanaged fault is detected then a SOAP fault is returned with a reference to a counter in the UI.ErrorCodes namespace.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetCustomMessage", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetCustomMessage")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        SetCustomMessageResponse SetCustomMessage(SetCustomMessageRequest request);
        
        /// <summary>
        /// GetCustomMessage is used to retrieve the current Custom Message as well as the set of applications that have submitted a Custom Message for the device’s control panel.
        /// </summary>
        /// <param name="request">In the request, the uiContextId should be  set to NULL. 
        /// 
        /// Specifies the UI context ID.
        /// </param>
        /// <returns>PreviousCustomMessage This specifies the Custom Message that was last written to the device’s control panel. If the CustomMessage does not exist then Nil/null would be returned
        /// ApplicationUIText Set of display-able Application names and any associated custom  messages..
        /// The Service must return a fault ofUnsupportedOperationwith an unmanagedreasonto this web method if it is not supported.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetCustomMessage", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetCustomMessage")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        GetCustomMessageResponse GetCustomMessage(GetCustomMessageRequest request);
        
        /// <summary>
        /// SetHomescreenMessage method configures the HomeScreen or Wallpaper message..
        /// </summary>
        /// <param name="homescreenMessage">The Host Control Panel application’s HomeScreenMessage containing the message to be displayed.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetHomescreenMessage", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetHomescreenMessage")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetHomescreenMessage(HomescreenMessage homescreenMessage);
        
        /// <summary>
        /// GetHomescreenMessage retrieves the HomeScreen Message or Wallpaper Message.
        /// If the HomeScreenMessage has not been set or if you pass NULL/WallPaperID in the HomeScreenMessage , the method returns NULL to indicate that the back plane is unchanged.
        /// </summary>
        /// <returns>Returns the HomeScreenMessage. This specifies the most recently set HomeScreenMessage. If the HomeScreenMessage is not set then Nil/Null will be returned.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetHomescreenMessage", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetHomescreenMessage")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        HomescreenMessage GetHomescreenMessage();
        
        /// <summary>
        /// GetApplicationAccessPoints  retrieves the set of application access points according to the result set as defined in the request.
        /// </summary>
        /// <param name="request">In the request, the uiContextId should be set to NULL.
        /// 
        /// Specifies the UI context ID.
        ///  </param>
        /// <returns>ResultCode Parameter returns the count of the available applications to GetApplicationAccessPoints method .
        /// AccessPoints Parameter returns the set of available access points</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetApplicationAccessPoints", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetApplicationAccessPoints")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        GetApplicationAccessPointsResponse GetApplicationAccessPoints(GetApplicationAccessPointsRequest request);
        
        /// <summary>
        /// GetUIAttributes retrieves device UIAttributes for a given Attribute Context.
        /// </summary>
        /// <param name="request"> Parameter contains the URI identifying the Attribute Context and a boolean to return the complete equivalent Icon or Logo work item content, or a simple string name of the media, for each single family Work Item.
        /// Each Attribute Context describes a particular Service of the Spool API, such as a Web Application Attribute Context for the Web Application Service. The URI which identifies this sets of Attributes is mandatory.
        /// Optional parameter  specifies the Boolean value has two values such as TRUE or FALSE .
        /// 
        /// If equal to TRUE, will return the complete equivalent Icon or Logo work item content for each single family Work Item, 
        /// If equal to FALSE, will return a simple string name of the media (e.g. driver:///Icons/ICO48x48/products/oxpdtest/Blue.ico) for each single family Work Item.</param>
        /// <returns>UIAttributes Object containing a set of Attributes for the Attribute Context.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetUIAttributes", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetUIAttributes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        GetUIAttributesResponse GetUIAttributes(GetUIAttributesRequest request);
        
        /// <summary>
        /// The application developer itself will create a WorkItem of its own,which can be consumed by the TrustManager.
        /// The application can obtain the TransformAssuranceNonce using the RequestSecureTransformation() method.
        /// Get UIAttributes only for supported custom WorkItem Types specified in the WorkItem
        /// There should be at least one entry for the WorkItemID field in UIAttributes element. Generally it is supposed to be a url that points to a icon . The View WorkItem Icon will be used in non Magneto environment
        /// </summary>
        /// <param name="request">Parameter contains the URI identifying the Attribute Context and a list of work item IDs associated with the attribute context and boolean value.
        /// Each Attribute Context describes a particular Service of the Spool API, such as a Web Application Attribute Context for the Web Application Service. The URI which identifies this sets of Attributes is mandatory.
        /// This parameter contains the list of workitem URIs for which the  attributes need to be published. </param>
        /// <returns>TransformResult Parameter returns the success of the  GetConfigurableUIAttributes method.
        /// UIAttributes Parameter returns the UIAttributes element for the supplied WorkItem </returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetConfigurableUIAttributes", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetConfigurableUIAttributes")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        GetConfigurableUIAttributesResponse GetConfigurableUIAttributes(GetConfigurableUIAttributesRequest request);
        
        /// <summary>
        /// ReserveRemoteUIContext is used by the Touch Panel Browser or other (approved) entities to reserve exclusive control of the user interface
        /// </summary>
        /// <param name="signedMessage">Control Token.UI Context ID in the ControlToken is the string which serve as a return value for the ReserveUIContext method to identify an application to the UIConfig Service. 
        /// This should be base64 encoded.</param>
        /// <returns>ReserveContextURI specifies target URI for web driver client access to the UiContext.</returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ReserveRemoteUIContext", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ReserveRemoteUIContext")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        RemoteReserveResponse ReserveRemoteUIContext(SignedMessage signedMessage);
        
        /// <summary>
        /// ResetUIInactivityTimer resets the UIInactivityTimer.
        /// </summary>
        /// <param name="uiContextId">Specifies the unique identifier for the application supplied by the UIConfig Service.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ResetUIInactivityTimer", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/ResetUIInactivityTimer")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void ResetUIInactivityTimer(string uiContextId);
        
        /// <summary>
        /// SetDefaultApplication sets the default application.
        /// </summary>
        /// <param name="applicationId">Specifies the application identifier of the application which is selected as the default application.</param>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetDefaultApplication", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/SetDefaultApplication")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        void SetDefaultApplication(string applicationId);
        
        /// <summary>
        /// GetDefaultApplication retrieves the default application.       
        /// </summary>
        /// <returns>specifies the application identifier of the application which is selected as the default application..
        /// If the service fails to return an application, the application receives a fault of “ServiceOperationFailed” with an unmanaged reason </returns>
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetDefaultApplication", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/uiconfiguration/2010/04/14/IUIConfigurat" +
            "ionService/GetDefaultApplication")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string GetDefaultApplication();
    }
}
