// Message bodies and data types of the Open Platform OutputManagementService that the connector and its
// callers (quaravan.Core OutputManager/EbxChecker, quaravan.WebServer Ewb2Account, quaravan.Solvimex.EventHandler)
// use, with the members they use; the XML namespaces are those of the generated types beside this file.
namespace quaravan.Solvimex.Connector.OpenPlatform {
    using System.Xml.Serialization;

    #region bodies of the operations the connector calls

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class login {
        [XmlElementAttribute(Order=0)] public userAuthenticationType Authentication { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class loginResponse {
        [XmlElementAttribute(Order=0)] public sessionTokenType Token { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class createUser {
        [XmlElementAttribute(Order=0)] public userInfoType UserInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getUserListResponse {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("User", IsNullable=false)]
        public basicUserInfoType[] UserList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getAllQuota {
        [XmlElementAttribute(Order=0)] public ownerUserType Owner { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getAllQuotaResponse {
        [XmlElementAttribute(Order=0)] public quotaCategoryType Quota { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setAllQuota {
        [XmlElementAttribute(Order=0)] public ownerUserType Owner { get; set; }
        [XmlElementAttribute(Order=1)] public quotaCategoryType Quota { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setQuotaManagementSetting {
        [XmlElementAttribute(Order=0)] public quotaManagementSettingType QuotaManagementSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getNetworkSetting {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Name", IsNullable=false)]
        public string[] NameList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getApplicationEnvironmentSetting {
        [XmlElementAttribute(Order=0)] public string ApplicationName { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getApplicationEnvironmentSettingResponse {
        [XmlElementAttribute(Order=0)] public eWBEnvironmentSettingType ApplicationEnvironmentSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setApplicationEnvironmentSetting {
        [XmlElementAttribute(Order=0)] public eWBEnvironmentSettingType ApplicationEnvironmentSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getRoleNamesResponse {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Name", IsNullable=false)]
        public string[] NameList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class createRole {
        [XmlElementAttribute(Order=0)] public roleSettingType RoleSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class deleteRole {
        [XmlElementAttribute(Order=0)] public string RoleName { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class importRoleInfoFile {
        [XmlElementAttribute(Order=0)] public string FileName { get; set; }
        [XmlElementAttribute(Order=1)] public importMethodNameType MethodType { get; set; }
        [XmlElementAttribute(DataType="base64Binary", Order=2)] public byte[] RoleInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setSecuritySetting {
        [XmlElementAttribute(Order=0)] public authenticationSettingType SecuritySetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getLog {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Name", IsNullable=false)]
        public logNameType[] LogType { get; set; }
        [XmlElementAttribute("RetrievalFilter", Order=1)] public searchKeyType[] RetrievalFilter { get; set; }
    }

    // Also read on its own (quaravan.WebServer's Ewb2Account parses the answer the device's browser posts).
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [XmlRootAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration", IsNullable=false)]
    public partial class getLogResponse {
        [XmlElementAttribute(Order=0)] public getLogResponseLog Log { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getLogResponseLog {
        [XmlElementAttribute(Order=0)] public operationLogType OperationLog { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getBasicDeviceInfoResponse {
        [XmlElementAttribute(Order=0)] public getBasicDeviceInfoResponseBasicInfo BasicInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getBasicDeviceInfoResponseBasicInfo {
        [XmlElementAttribute(Order=0)] public string CopierModel { get; set; }
        [XmlElementAttribute(Order=1)] public string MFPSerialNumber { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getDeviceStatusResponse {
        [XmlElementAttribute(Order=0)] public getDeviceStatusResponseStatus Status { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getDeviceStatusResponseStatus {
        [XmlElementAttribute("Detail", Order=0)] public statusDetailType[] Detail { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setMDSSetting {
        [XmlElementAttribute(Order=0)] public mDSSettingType MDSSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getEnergySaveSettingResponse {
        [XmlElementAttribute(Order=0)] public energySaveSettingType EnergySaveSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setEnergySaveSetting {
        [XmlElementAttribute(Order=0)] public energySaveSettingType EnergySaveSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setPanelManagementSetting {
        [XmlElementAttribute(Order=0)] public panelManagementSettingType PanelManagementSetting { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getHomeButton {
        [XmlElementAttribute(Order=0)] public string Target { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getHomeButtonResponse {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("HomeButton", IsNullable=false)]
        public abstractHomeButtonType[] HomeButtonList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setHomeButton {
        [XmlElementAttribute(Order=0)] public string Target { get; set; }
        [XmlArrayAttribute(Order=1)]
        [XmlArrayItemAttribute("HomeButton", IsNullable=false)]
        public abstractHomeButtonType[] HomeButtonList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getAllWorkflowResponse {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Workflow", IsNullable=false)]
        public workflowType[] WorkflowList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getWorkflow {
        [XmlElementAttribute(Order=0)] public string WorkflowId { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class getWorkflowResponse {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Workflow", IsNullable=false)]
        public workflowType[] WorkflowList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class endWorkflow {
        [XmlElementAttribute(Order=0)] public string WorkflowId { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class suspendWorkflow {
        [XmlElementAttribute(Order=0)] public string WorkflowId { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscribeDeviceEvent {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("EventName", IsNullable=false)]
        public deviceEventNameType[] EventNameList { get; set; }
        [XmlElementAttribute(Order=1)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class renewDeviceEventSubscription {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("EventName", IsNullable=false)]
        public deviceEventNameType[] EventNameList { get; set; }
        [XmlElementAttribute(Order=1)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscribeUserEvent {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("EventName", IsNullable=false)]
        public userEventNameType[] EventNameList { get; set; }
        [XmlElementAttribute(Order=1)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class renewUserEventSubscription {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("EventName", IsNullable=false)]
        public userEventNameType[] EventNameList { get; set; }
        [XmlElementAttribute(Order=1)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscribeWorkflowEvent {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("EventName", IsNullable=false)]
        public workflowEventNameType[] EventNameList { get; set; }
        [XmlElementAttribute(Order=1)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class renewWorkflowEventSubscription {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("EventName", IsNullable=false)]
        public workflowEventNameType[] EventNameList { get; set; }
        [XmlElementAttribute(Order=1)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class unsubscribeDeviceEvent {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Address", IsNullable=false)]
        public string[] AddressList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class unsubscribeUserEvent {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Address", IsNullable=false)]
        public string[] AddressList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class unsubscribeWorkflowEvent {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Address", IsNullable=false)]
        public string[] AddressList { get; set; }
    }

    // The answers that carry only the result of the operation.
    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class createUserResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setAllQuotaResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setNetworkSettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setQuotaManagementSettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setApplicationEnvironmentSettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class createRoleResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class importRoleInfoFileResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setSecuritySettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setMDSSettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setEnergySaveSettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setPanelManagementSettingResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class importHomeScreenFileResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class setHomeButtonResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class endWorkflowResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class suspendWorkflowResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscribeDeviceEventResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class renewDeviceEventSubscriptionResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class unsubscribeDeviceEventResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscribeUserEventResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class renewUserEventSubscriptionResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class unsubscribeUserEventResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscribeWorkflowEventResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class renewWorkflowEventSubscriptionResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class unsubscribeWorkflowEventResponse { [XmlElementAttribute(Order=0)] public operationResultType Result { get; set; } }

    #endregion

    #region data types

    // The session token the device hands out at login and expects back in the sessionHeader of each call.
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class sessionTokenType {
        [XmlTextAttribute()] public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class userAuthenticationType {
        [XmlElementAttribute(Order=0)] public string LoginName { get; set; }
        [XmlElementAttribute(Order=1)] public string Password { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class userInfoType {
        [XmlElementAttribute(Order=0)] public string Name { get; set; }
        [XmlElementAttribute(Order=1)] public string Domain { get; set; }
        [XmlElementAttribute(Order=2)] public serverTypeNameType ServerType { get; set; }
        [XmlIgnoreAttribute()] public bool ServerTypeSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class basicUserInfoType {
        [XmlElementAttribute(Order=0)] public string UserID { get; set; }
        [XmlElementAttribute(Order=1)] public string Name { get; set; }
        [XmlElementAttribute(Order=2)] public string Domain { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class ownerUserType {
        [XmlElementAttribute(Order=0)] public string ID { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class quotaCategoryType {
        [XmlElementAttribute(Order=0)] public quotaType Total { get; set; }
    }

    // Quota and Balance are decimal numbers in the device's currency, written as text.
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class quotaType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
        [XmlElementAttribute(Order=1)] public string Quota { get; set; }
        [XmlElementAttribute(Order=2)] public string Balance { get; set; }
    }

    // In the namespace of ItemChoiceType, whose values name its elements.
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class quotaManagementSettingType {
        [XmlElementAttribute("LocalQuota", typeof(jobQuotaType), Order=0)]
        [XmlElementAttribute("NetworkQuota", typeof(jobQuotaType), Order=0)]
        [XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item { get; set; }
        [XmlIgnoreAttribute()] public ItemChoiceType ItemElementName { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class jobQuotaType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
        [XmlElementAttribute(Order=1)] public quotaTypeNameType Type { get; set; }
        [XmlIgnoreAttribute()] public bool TypeSpecified { get; set; }
        [XmlElementAttribute(Order=2)] public printQuotaType Print { get; set; }
        [XmlElementAttribute(Order=3)] public scanQuotaType Scan { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class printQuotaType {
        [XmlElementAttribute(Order=0)] public sizeQuotaType FullColor { get; set; }
        [XmlElementAttribute(Order=1)] public sizeQuotaType TwinColor { get; set; }
        [XmlElementAttribute(Order=2)] public sizeQuotaType MonoColor { get; set; }
        [XmlElementAttribute(Order=3)] public sizeQuotaType Black { get; set; }
        [XmlElementAttribute(Order=4)] public sizeQuotaType ErasableBlue { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class sizeQuotaType {
        [XmlElementAttribute(Order=0)] public string Large { get; set; }
        [XmlElementAttribute(Order=1)] public string Small { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class scanQuotaType {
        [XmlElementAttribute(Order=0)] public string ColorScan { get; set; }
        [XmlElementAttribute(Order=1)] public string BlackScan { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class roleSettingType {
        [XmlElementAttribute(Order=0)] public string Name { get; set; }
        [XmlElementAttribute("Privilege", Order=1)] public privilegeType[] Privilege { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class privilegeType {
        [XmlElementAttribute("Permission", Order=0)] public nameEnableType[] Permission { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class nameEnableType {
        [XmlElementAttribute(Order=0)] public string Name { get; set; }
        [XmlElementAttribute(Order=1)] public bool Enable { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public partial class searchKeyType {
        [XmlElementAttribute(Order=0)] public string Key { get; set; }
        [XmlElementAttribute("Value", Order=1)] public string[] Value { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class subscriptionInfoType {
        [XmlArrayAttribute(Order=0)]
        [XmlArrayItemAttribute("Address", IsNullable=false)]
        public string[] AddressList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class deviceEventListSubscriptionInfoType {
        [XmlElementAttribute(Order=0)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class userEventListSubscriptionInfoType {
        [XmlElementAttribute(Order=0)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class workflowEventListSubscriptionInfoType {
        [XmlElementAttribute(Order=0)] public subscriptionInfoType SubscriptionInfo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class logEventListSubscriptionInfoType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class credentialEventListSubscriptionInfoType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public abstract partial class abstractComponentType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [XmlIncludeAttribute(typeof(abstractNetworkProtocolType))]
    [XmlIncludeAttribute(typeof(directoryServiceListType))]
    public abstract partial class abstractNetworkSettingType : System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class sMTPClientType : abstractNetworkProtocolType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class directoryServiceListType : abstractNetworkSettingType {
        [XmlElementAttribute("DirectoryService", Order=0)] public directoryServiceType[] DirectoryService { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class directoryServiceType {
        [XmlElementAttribute(Order=0)] public int ID { get; set; }
        [XmlElementAttribute(Order=1)] public string Name { get; set; }
        [XmlElementAttribute(Order=2)] public string IPAddress { get; set; }
        [XmlElementAttribute(Order=3)] public int PortNumber { get; set; }
        [XmlElementAttribute(Order=4)] public int SSLPortNumber { get; set; }
        [XmlElementAttribute(Order=5)] public sSLCertType EnableSSL { get; set; }
        [XmlElementAttribute(Order=6)] public string SearchBase { get; set; }
        [XmlElementAttribute(Order=7)] public string UserName { get; set; }
        [XmlElementAttribute(Order=8)] public string Password { get; set; }
        [XmlElementAttribute(Order=9)] public int SearchTimeout { get; set; }
        [XmlElementAttribute(Order=10)] public directoryServiceAuthenticationMethodNameType Authentication { get; set; }
        [XmlElementAttribute(Order=11)] public bool WindowsServer { get; set; }
        [XmlIgnoreAttribute()] public bool WindowsServerSpecified { get; set; }
        [XmlElementAttribute(Order=12)] public bool Default { get; set; }
        [XmlElementAttribute(Order=13)] public authenticationAttributeType AuthAttribute { get; set; }
        [XmlElementAttribute(Order=14)] public searchAttributeType SearchAttribute { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class authenticationAttributeType {
        [XmlElementAttribute(Order=0)] public string UserName { get; set; }
        [XmlElementAttribute(Order=1)] public string EmailAddress { get; set; }
        [XmlElementAttribute(Order=2)] public string CardInformation { get; set; }
        [XmlElementAttribute(Order=3)] public string PINcode { get; set; }
        [XmlElementAttribute(Order=4)] public string FromName { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class searchAttributeType {
        [XmlElementAttribute(Order=0)] public string EMailAddress { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public abstract partial class abstractSecuritySettingType : System.ComponentModel.INotifyPropertyChanged {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class authenticationSettingType {
        [XmlElementAttribute(Order=0)] public userAuthenticationModeNameType UserAuthenticationMode { get; set; }
        [XmlElementAttribute(Order=1)] public userAuthenticationSettingType UserAuthentication { get; set; }
        [XmlElementAttribute(Order=2)] public bool EnableSingleSignOn { get; set; }
        [XmlElementAttribute(Order=3)] public bool EnableDepartmentAuthentication { get; set; }
        [XmlElementAttribute(Order=4)] public cardAuthenticationSettingType CardAuthentication { get; set; }
        [XmlElementAttribute(Order=5)] public pINAuthenticationModeNameType PINAuthenticationMode { get; set; }
        [XmlIgnoreAttribute()] public bool PINAuthenticationModeSpecified { get; set; }
        [XmlElementAttribute(Order=6)] public pINAuthenticationSettingType PINAuthentication { get; set; }
        [XmlElementAttribute(Order=7)] public bool EnableHomeDirectory { get; set; }
        [XmlIgnoreAttribute()] public bool EnableHomeDirectorySpecified { get; set; }
        [XmlElementAttribute(Order=8)] public homeDirectorySettingType HomeDirectory { get; set; }
        [XmlElementAttribute(Order=9)] public emailAddressAuthenticationSettingType EmailAddressAuthenticationSetting { get; set; }
        [XmlElementAttribute(Order=10)] public extendedPermissionSettingType ExtendedPermissions { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class userAuthenticationSettingType {
        [XmlElementAttribute(Order=0)] public bool AutoReleaseOnLogin { get; set; }
        [XmlIgnoreAttribute()] public bool AutoReleaseOnLoginSpecified { get; set; }
        [XmlElementAttribute(Order=1)] public cacheSettingType Cache { get; set; }
        [XmlElementAttribute(Order=2)] public oneTimeUserSettingType OneTimeUser { get; set; }
        [XmlElementAttribute(Order=3)] public bool EnableFunctionalUserAuthentication { get; set; }
        [XmlIgnoreAttribute()] public bool EnableFunctionalUserAuthenticationSpecified { get; set; }
        [XmlElementAttribute(Order=4)] public printJobProcessingForUserType PrintJob { get; set; }
        [XmlElementAttribute(Order=5)] public bool EnableGuestUser { get; set; }
        [XmlIgnoreAttribute()] public bool EnableGuestUserSpecified { get; set; }
        [XmlElementAttribute(Order=6)] public roleAuthenticationSettingType RoleBasedAccess { get; set; }
        [XmlElementAttribute(Order=7)] public lDAPAuthenticationSettingType LDAPAuthentication { get; set; }
        [XmlElementAttribute(Order=8)] public bool EnableUserInfoCreation { get; set; }
        [XmlIgnoreAttribute()] public bool EnableUserInfoCreationSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class cacheSettingType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class oneTimeUserSettingType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class roleAuthenticationSettingType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
        [XmlElementAttribute(Order=1)] public int LDAPServer { get; set; }
        [XmlIgnoreAttribute()] public bool LDAPServerSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class lDAPAuthenticationSettingType {
        [XmlElementAttribute(Order=0)] public int PrimaryLDAPServerID { get; set; }
        [XmlIgnoreAttribute()] public bool PrimaryLDAPServerIDSpecified { get; set; }
        [XmlElementAttribute("LDAP", Order=1)] public lDAPSettingType[] LDAP { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class lDAPSettingType {
        [XmlElementAttribute(Order=0)] public int ID { get; set; }
        [XmlElementAttribute(Order=1)] public string AttributeType { get; set; }
        [XmlElementAttribute(Order=2)] public lDAPServerTypeNameType ServerType { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class pINSettingType {
        [XmlElementAttribute(Order=0)] public int ID { get; set; }
        [XmlElementAttribute(Order=1)] public string AttributeType { get; set; }
        [XmlElementAttribute(Order=2)] public string PINAttributeType { get; set; }
        [XmlElementAttribute(Order=3)] public lDAPServerTypeNameType ServerType { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class mDSSettingType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
        [XmlElementAttribute(Order=1)] public bool EnableDisplayVisualization { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class energySaveSettingType {
        [XmlElementAttribute(Order=0)] public int AutoClear { get; set; }
        [XmlIgnoreAttribute()] public bool AutoClearSpecified { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class eWBEnvironmentSettingType {
        [XmlElementAttribute(Order=0)] public string HomePage { get; set; }
        [XmlArrayAttribute(Order=1)]
        [XmlArrayItemAttribute("URL", IsNullable=false)]
        public uRLSettingType[] URLList { get; set; }
        [XmlArrayAttribute(Order=2)]
        [XmlArrayItemAttribute("Server", IsNullable=false)]
        public string[] TrustedServerList { get; set; }
        [XmlElementAttribute(Order=3)] public bool WarningScreenAutoChange { get; set; }
        [XmlIgnoreAttribute()] public bool WarningScreenAutoChangeSpecified { get; set; }
        [XmlElementAttribute(Order=4)] public ProxyPacSettingType ProxyPac { get; set; }
        [XmlElementAttribute(Order=5)] public eWBMDSSettingType MDS { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class uRLSettingType {
        [XmlElementAttribute(Order=0)] public int ID { get; set; }
        [XmlElementAttribute(Order=1)] public string Name { get; set; }
        [XmlElementAttribute(Order=2)] public string Address { get; set; }
        [XmlElementAttribute(Order=3)] public string HardKey { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class ProxyPacSettingType {
        [XmlElementAttribute(Order=0)] public bool Enable { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class eWBMDSSettingType {
        [XmlElementAttribute(Order=0)] public string BootUpURL { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class panelManagementSettingType {
        [XmlElementAttribute(Order=0)] public string DefaultScreen { get; set; }
        [XmlElementAttribute(Order=1)] public programmableKeySettingType ProgrammableKey { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class programmableKeySettingType {
        [XmlElementAttribute(Order=0)] public programmableKeyType ProgrammableKey1 { get; set; }
        [XmlElementAttribute(Order=1)] public programmableKeyType ProgrammableKey2 { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class programmableKeyType {
        [XmlElementAttribute(Order=0)] public string Function { get; set; }
        [XmlElementAttribute(Order=1)] public string Details { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    [XmlIncludeAttribute(typeof(uRLHomeButtonType))]
    public abstract partial class abstractHomeButtonType {
        [XmlElementAttribute(Order=0)] public int ButtonID { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class uRLHomeButtonType : abstractHomeButtonType {
        [XmlElementAttribute(Order=0)] public string Name1 { get; set; }
        [XmlElementAttribute(Order=1)] public string Name2 { get; set; }
        [XmlElementAttribute(Order=2)] public int IconID { get; set; }
        [XmlIgnoreAttribute()] public bool IconIDSpecified { get; set; }
        [XmlElementAttribute(Order=3)] public string URL { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class workflowType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class statusDetailType {
        [XmlElementAttribute(Order=0)] public string CodeName { get; set; }
        [XmlElementAttribute(Order=1)] public string StatusCode { get; set; }
        [XmlElementAttribute(Order=2)] public string StatusMessage { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class ClientAppAuthenticationSettingType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class TopAccessAuthenticationSettingType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class colorSelectSettingType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class paperTypeSelectType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class resolutionSelectType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public partial class scan2SideSelectType {
    }

    #endregion

    #region log types

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [XmlIncludeAttribute(typeof(jobLogEntryType))]
    [XmlIncludeAttribute(typeof(connectorLogEntryType))]
    public abstract partial class workflowInfoLogEntryType : System.ComponentModel.INotifyPropertyChanged {
        [XmlElementAttribute(Order=0)] public int Id { get; set; }
        [XmlElementAttribute(Order=1)] public string WorkflowId { get; set; }
        [XmlElementAttribute(Order=2)] public workflowInfoLogEntryTypeBasicInfo BasicInfo { get; set; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class workflowInfoLogEntryTypeBasicInfo {
        [XmlElementAttribute(Order=0)] public string UserName { get; set; }
        [XmlElementAttribute(Order=1)] public System.DateTime SubmissionTime { get; set; }
        [XmlElementAttribute(Order=2)] public System.DateTime FinishTime { get; set; }
        [XmlElementAttribute(Order=3)] public string StatusCode { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    [XmlIncludeAttribute(typeof(mailConnectorLogEntryType))]
    [XmlIncludeAttribute(typeof(eFilingConnectorLogEntryType))]
    [XmlIncludeAttribute(typeof(saveAsFileConnectorLogEntryType))]
    [XmlIncludeAttribute(typeof(generalConnectorLogEntryType))]
    public abstract partial class connectorLogEntryType : workflowInfoLogEntryType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class generalConnectorLogEntryType : connectorLogEntryType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class printLogEntryType : jobLogEntryType {
        [XmlElementAttribute(Order=0)] public string DocumentName { get; set; }
        [XmlElementAttribute(Order=1)] public string IPAddress { get; set; }
        [XmlElementAttribute(Order=2)] public printCountListType PrintCountList { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class scanLogEntryType : jobLogEntryType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class printInfoType {
        [XmlElementAttribute(Order=0)] public string PaperSize { get; set; }
        [XmlElementAttribute(Order=1)] public string ColorMode { get; set; }
        [XmlElementAttribute(Order=2)] public string Duplex { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class sheetCountType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class finishingOptionType {
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogType {
        [XmlElementAttribute(Order=0)] public operationLogTypeJobLog JobLog { get; set; }
        [XmlElementAttribute(Order=1)] public operationLogTypeConnectorLog ConnectorLog { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLog {
        [XmlElementAttribute(Order=0)] public operationLogTypeJobLogPrintLog PrintLog { get; set; }
        [XmlElementAttribute(Order=1)] public operationLogTypeJobLogScanLog ScanLog { get; set; }
        [XmlElementAttribute(Order=2)] public operationLogTypeJobLogCopyLog CopyLog { get; set; }
        [XmlElementAttribute(Order=3)] public operationLogTypeJobLogFaxLog FaxLog { get; set; }
        [XmlElementAttribute(Order=4)] public operationLogTypeJobLogEraseLog EraseLog { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogPrintLog {
        [XmlElementAttribute("PrintLogEntry", Order=0)] public printLogEntryType[] PrintLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogScanLog {
        [XmlElementAttribute("ScanLogEntry", Order=0)] public scanLogEntryType[] ScanLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogCopyLog {
        [XmlElementAttribute("CopyLogEntry", Order=0)] public copyLogEntryType[] CopyLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogFaxLog {
        [XmlElementAttribute(Order=0)] public operationLogTypeJobLogFaxLogFaxSentLog FaxSentLog { get; set; }
        [XmlElementAttribute(Order=1)] public operationLogTypeJobLogFaxLogFaxReceptionLog FaxReceptionLog { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogFaxLogFaxSentLog {
        [XmlElementAttribute("FaxSentLogEntry", Order=0)] public faxSentLogEntryType[] FaxSentLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogFaxLogFaxReceptionLog {
        [XmlElementAttribute("FaxReceptionLogEntry", Order=0)] public faxReceptionLogEntryType[] FaxReceptionLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeJobLogEraseLog {
        [XmlElementAttribute("EraseLogEntry", Order=0)] public eraseLogEntryType[] EraseLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeConnectorLog {
        [XmlElementAttribute(Order=0)] public operationLogTypeConnectorLogMail Mail { get; set; }
        [XmlElementAttribute(Order=1)] public operationLogTypeConnectorLogEfiling Efiling { get; set; }
        [XmlElementAttribute(Order=2)] public operationLogTypeConnectorLogSaveAsFile SaveAsFile { get; set; }
        [XmlElementAttribute(Order=3)] public operationLogTypeConnectorLogOtherConnectors OtherConnectors { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeConnectorLogMail {
        [XmlElementAttribute("mailConnectorLogEntry", Order=0)] public mailConnectorLogEntryType[] mailConnectorLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeConnectorLogEfiling {
        [XmlElementAttribute("eFilingConnectorLogEntry", Order=0)] public eFilingConnectorLogEntryType[] eFilingConnectorLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeConnectorLogSaveAsFile {
        [XmlElementAttribute("SaveAsFileConnectorLogEntry", Order=0)] public saveAsFileConnectorLogEntryType[] SaveAsFileConnectorLogEntry { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public partial class operationLogTypeConnectorLogOtherConnectors {
        [XmlElementAttribute("GeneralConnectorLogEntry", Order=0)] public generalConnectorLogEntryType[] GeneralConnectorLogEntry { get; set; }
    }

    #endregion

    #region enums

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public enum operationResultType {
        success,
        OperationFailed,
        unexpectedError,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum deviceEventNameType {
        ErrorStatus, FatalRebootStatus, FatalStatus, InformationStatus, MaintenanceStatus, PowerStatus, WarningStatus,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum userEventNameType {
        LogIn, LogOut, AccountLocked, AuthenticationError, DepartmentDeletion, DepartmentInfoUpdate, GroupDeletion, GroupInfoUpdate,
        NewDepartmentCreation, NewGroupCreation, NewUserCreation, UserDeletion, UserInfoUpdate,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum workflowEventNameType {
        Complete, Pause, Processing, Ready, Reserved, Running, Suspend,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceRecord/Log")]
    public enum logNameType {
        Print, Scan, FaxSent, Erase,
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum sSLCertType { Disable, Client, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum printJobProcessingForUserType { Print, Delete, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum pINAuthenticationModeNameType { None, PIN, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum userAuthenticationModeNameType { LDAPAuthentication, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum lDAPServerTypeNameType { OtherServer, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum homeDirectoryServerTypeNameType { AuthenticationServer, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum directoryServiceAuthenticationMethodNameType { SimpleBind, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/Common")]
    public enum importMethodNameType { Overwrite, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum quotaTypeNameType { JobQuota, }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.solvimextec.co.jp/e-STUDIO/DeviceService/DeviceConfiguration")]
    public enum serverTypeNameType { LDAP, }

    #endregion
}
