namespace quaravan.Solvimex.Connector.OpenPlatform {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType {
        
        public OutputManagementServicePortTypeClient() {
        }
        
        public OutputManagementServicePortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OutputManagementServicePortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OutputManagementServicePortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OutputManagementServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllWorkflowResponse1 OutputManagementServicePortType.getAllWorkflow(getAllWorkflowRequest request) {
            return base.Channel.getAllWorkflow(request);
        }
        
        public getAllWorkflowResponse getAllWorkflow(sessionTokenType sessionHeader, getAllWorkflow getAllWorkflow1) {
            getAllWorkflowRequest inValue = new getAllWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllWorkflow = getAllWorkflow1;
            getAllWorkflowResponse1 retVal = ((OutputManagementServicePortType)(this)).getAllWorkflow(inValue);
            return retVal.getAllWorkflowResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllWorkflowResponse1> OutputManagementServicePortType.getAllWorkflowAsync(getAllWorkflowRequest request) {
            return base.Channel.getAllWorkflowAsync(request);
        }
        
        public System.Threading.Tasks.Task<getAllWorkflowResponse1> getAllWorkflowAsync(sessionTokenType sessionHeader, getAllWorkflow getAllWorkflow) {
            getAllWorkflowRequest inValue = new getAllWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllWorkflow = getAllWorkflow;
            return ((OutputManagementServicePortType)(this)).getAllWorkflowAsync(inValue);
        }
        
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getWorkflowResponse1 OutputManagementServicePortType.getWorkflow(getWorkflowRequest request) {
            return base.Channel.getWorkflow(request);
        }
        
        public getWorkflowResponse getWorkflow(sessionTokenType sessionHeader, getWorkflow getWorkflow1) {
            getWorkflowRequest inValue = new getWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getWorkflow = getWorkflow1;
            getWorkflowResponse1 retVal = ((OutputManagementServicePortType)(this)).getWorkflow(inValue);
            return retVal.getWorkflowResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getWorkflowResponse1> OutputManagementServicePortType.getWorkflowAsync(getWorkflowRequest request) {
            return base.Channel.getWorkflowAsync(request);
        }
        
        public System.Threading.Tasks.Task<getWorkflowResponse1> getWorkflowAsync(sessionTokenType sessionHeader, getWorkflow getWorkflow) {
            getWorkflowRequest inValue = new getWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getWorkflow = getWorkflow;
            return ((OutputManagementServicePortType)(this)).getWorkflowAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        endWorkflowResponse1 OutputManagementServicePortType.endWorkflow(endWorkflowRequest request) {
            return base.Channel.endWorkflow(request);
        }
        
        public endWorkflowResponse endWorkflow(sessionTokenType sessionHeader, endWorkflow endWorkflow1) {
            endWorkflowRequest inValue = new endWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.endWorkflow = endWorkflow1;
            endWorkflowResponse1 retVal = ((OutputManagementServicePortType)(this)).endWorkflow(inValue);
            return retVal.endWorkflowResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<endWorkflowResponse1> OutputManagementServicePortType.endWorkflowAsync(endWorkflowRequest request) {
            return base.Channel.endWorkflowAsync(request);
        }
        
        public System.Threading.Tasks.Task<endWorkflowResponse1> endWorkflowAsync(sessionTokenType sessionHeader, endWorkflow endWorkflow) {
            endWorkflowRequest inValue = new endWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.endWorkflow = endWorkflow;
            return ((OutputManagementServicePortType)(this)).endWorkflowAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        suspendWorkflowResponse1 OutputManagementServicePortType.suspendWorkflow(suspendWorkflowRequest request) {
            return base.Channel.suspendWorkflow(request);
        }
        
        public suspendWorkflowResponse suspendWorkflow(sessionTokenType sessionHeader, suspendWorkflow suspendWorkflow1) {
            suspendWorkflowRequest inValue = new suspendWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.suspendWorkflow = suspendWorkflow1;
            suspendWorkflowResponse1 retVal = ((OutputManagementServicePortType)(this)).suspendWorkflow(inValue);
            return retVal.suspendWorkflowResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<suspendWorkflowResponse1> OutputManagementServicePortType.suspendWorkflowAsync(suspendWorkflowRequest request) {
            return base.Channel.suspendWorkflowAsync(request);
        }
        
        public System.Threading.Tasks.Task<suspendWorkflowResponse1> suspendWorkflowAsync(sessionTokenType sessionHeader, suspendWorkflow suspendWorkflow) {
            suspendWorkflowRequest inValue = new suspendWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.suspendWorkflow = suspendWorkflow;
            return ((OutputManagementServicePortType)(this)).suspendWorkflowAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resumeWorkflowResponse1 OutputManagementServicePortType.resumeWorkflow(resumeWorkflowRequest request) {
            return base.Channel.resumeWorkflow(request);
        }
        
        public resumeWorkflowResponse resumeWorkflow(sessionTokenType sessionHeader, resumeWorkflow resumeWorkflow1) {
            resumeWorkflowRequest inValue = new resumeWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.resumeWorkflow = resumeWorkflow1;
            resumeWorkflowResponse1 retVal = ((OutputManagementServicePortType)(this)).resumeWorkflow(inValue);
            return retVal.resumeWorkflowResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<resumeWorkflowResponse1> OutputManagementServicePortType.resumeWorkflowAsync(resumeWorkflowRequest request) {
            return base.Channel.resumeWorkflowAsync(request);
        }
        
        public System.Threading.Tasks.Task<resumeWorkflowResponse1> resumeWorkflowAsync(sessionTokenType sessionHeader, resumeWorkflow resumeWorkflow) {
            resumeWorkflowRequest inValue = new resumeWorkflowRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.resumeWorkflow = resumeWorkflow;
            return ((OutputManagementServicePortType)(this)).resumeWorkflowAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        subscribeDeviceEventResponse1 OutputManagementServicePortType.subscribeDeviceEvent(subscribeDeviceEventRequest request) {
            return base.Channel.subscribeDeviceEvent(request);
        }
        
        public subscribeDeviceEventResponse subscribeDeviceEvent(sessionTokenType sessionHeader, subscribeDeviceEvent subscribeDeviceEvent1) {
            subscribeDeviceEventRequest inValue = new subscribeDeviceEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeDeviceEvent = subscribeDeviceEvent1;
            subscribeDeviceEventResponse1 retVal = ((OutputManagementServicePortType)(this)).subscribeDeviceEvent(inValue);
            return retVal.subscribeDeviceEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<subscribeDeviceEventResponse1> OutputManagementServicePortType.subscribeDeviceEventAsync(subscribeDeviceEventRequest request) {
            return base.Channel.subscribeDeviceEventAsync(request);
        }
        
        public System.Threading.Tasks.Task<subscribeDeviceEventResponse1> subscribeDeviceEventAsync(sessionTokenType sessionHeader, subscribeDeviceEvent subscribeDeviceEvent) {
            subscribeDeviceEventRequest inValue = new subscribeDeviceEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeDeviceEvent = subscribeDeviceEvent;
            return ((OutputManagementServicePortType)(this)).subscribeDeviceEventAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renewDeviceEventSubscriptionResponse1 OutputManagementServicePortType.renewDeviceEventSubscription(renewDeviceEventSubscriptionRequest request) {
            return base.Channel.renewDeviceEventSubscription(request);
        }
        
        public renewDeviceEventSubscriptionResponse renewDeviceEventSubscription(sessionTokenType sessionHeader, renewDeviceEventSubscription renewDeviceEventSubscription1) {
            renewDeviceEventSubscriptionRequest inValue = new renewDeviceEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewDeviceEventSubscription = renewDeviceEventSubscription1;
            renewDeviceEventSubscriptionResponse1 retVal = ((OutputManagementServicePortType)(this)).renewDeviceEventSubscription(inValue);
            return retVal.renewDeviceEventSubscriptionResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<renewDeviceEventSubscriptionResponse1> OutputManagementServicePortType.renewDeviceEventSubscriptionAsync(renewDeviceEventSubscriptionRequest request) {
            return base.Channel.renewDeviceEventSubscriptionAsync(request);
        }
        
        public System.Threading.Tasks.Task<renewDeviceEventSubscriptionResponse1> renewDeviceEventSubscriptionAsync(sessionTokenType sessionHeader, renewDeviceEventSubscription renewDeviceEventSubscription) {
            renewDeviceEventSubscriptionRequest inValue = new renewDeviceEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewDeviceEventSubscription = renewDeviceEventSubscription;
            return ((OutputManagementServicePortType)(this)).renewDeviceEventSubscriptionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unsubscribeDeviceEventResponse1 OutputManagementServicePortType.unsubscribeDeviceEvent(unsubscribeDeviceEventRequest request) {
            return base.Channel.unsubscribeDeviceEvent(request);
        }
        
        public unsubscribeDeviceEventResponse unsubscribeDeviceEvent(sessionTokenType sessionHeader, unsubscribeDeviceEvent unsubscribeDeviceEvent1) {
            unsubscribeDeviceEventRequest inValue = new unsubscribeDeviceEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeDeviceEvent = unsubscribeDeviceEvent1;
            unsubscribeDeviceEventResponse1 retVal = ((OutputManagementServicePortType)(this)).unsubscribeDeviceEvent(inValue);
            return retVal.unsubscribeDeviceEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<unsubscribeDeviceEventResponse1> OutputManagementServicePortType.unsubscribeDeviceEventAsync(unsubscribeDeviceEventRequest request) {
            return base.Channel.unsubscribeDeviceEventAsync(request);
        }
        
        public System.Threading.Tasks.Task<unsubscribeDeviceEventResponse1> unsubscribeDeviceEventAsync(sessionTokenType sessionHeader, unsubscribeDeviceEvent unsubscribeDeviceEvent) {
            unsubscribeDeviceEventRequest inValue = new unsubscribeDeviceEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeDeviceEvent = unsubscribeDeviceEvent;
            return ((OutputManagementServicePortType)(this)).unsubscribeDeviceEventAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllDeviceEventSubscriptionInfoResponse OutputManagementServicePortType.getAllDeviceEventSubscriptionInfo(getAllDeviceEventSubscriptionInfoRequest request) {
            return base.Channel.getAllDeviceEventSubscriptionInfo(request);
        }
        
        public deviceEventListSubscriptionInfoType[] getAllDeviceEventSubscriptionInfo(sessionTokenType sessionHeader, getAllDeviceEventSubscriptionInfo getAllDeviceEventSubscriptionInfo1) {
            getAllDeviceEventSubscriptionInfoRequest inValue = new getAllDeviceEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllDeviceEventSubscriptionInfo = getAllDeviceEventSubscriptionInfo1;
            getAllDeviceEventSubscriptionInfoResponse retVal = ((OutputManagementServicePortType)(this)).getAllDeviceEventSubscriptionInfo(inValue);
            return retVal.getAllDeviceEventSubscriptionInfoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllDeviceEventSubscriptionInfoResponse> OutputManagementServicePortType.getAllDeviceEventSubscriptionInfoAsync(getAllDeviceEventSubscriptionInfoRequest request) {
            return base.Channel.getAllDeviceEventSubscriptionInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<getAllDeviceEventSubscriptionInfoResponse> getAllDeviceEventSubscriptionInfoAsync(sessionTokenType sessionHeader, getAllDeviceEventSubscriptionInfo getAllDeviceEventSubscriptionInfo) {
            getAllDeviceEventSubscriptionInfoRequest inValue = new getAllDeviceEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllDeviceEventSubscriptionInfo = getAllDeviceEventSubscriptionInfo;
            return ((OutputManagementServicePortType)(this)).getAllDeviceEventSubscriptionInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        subscribeUserEventResponse1 OutputManagementServicePortType.subscribeUserEvent(subscribeUserEventRequest request) {
            return base.Channel.subscribeUserEvent(request);
        }
        
        public subscribeUserEventResponse subscribeUserEvent(sessionTokenType sessionHeader, subscribeUserEvent subscribeUserEvent1) {
            subscribeUserEventRequest inValue = new subscribeUserEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeUserEvent = subscribeUserEvent1;
            subscribeUserEventResponse1 retVal = ((OutputManagementServicePortType)(this)).subscribeUserEvent(inValue);
            return retVal.subscribeUserEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<subscribeUserEventResponse1> OutputManagementServicePortType.subscribeUserEventAsync(subscribeUserEventRequest request) {
            return base.Channel.subscribeUserEventAsync(request);
        }
        
        public System.Threading.Tasks.Task<subscribeUserEventResponse1> subscribeUserEventAsync(sessionTokenType sessionHeader, subscribeUserEvent subscribeUserEvent) {
            subscribeUserEventRequest inValue = new subscribeUserEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeUserEvent = subscribeUserEvent;
            return ((OutputManagementServicePortType)(this)).subscribeUserEventAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renewUserEventSubscriptionResponse1 OutputManagementServicePortType.renewUserEventSubscription(renewUserEventSubscriptionRequest request) {
            return base.Channel.renewUserEventSubscription(request);
        }
        
        public renewUserEventSubscriptionResponse renewUserEventSubscription(sessionTokenType sessionHeader, renewUserEventSubscription renewUserEventSubscription1) {
            renewUserEventSubscriptionRequest inValue = new renewUserEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewUserEventSubscription = renewUserEventSubscription1;
            renewUserEventSubscriptionResponse1 retVal = ((OutputManagementServicePortType)(this)).renewUserEventSubscription(inValue);
            return retVal.renewUserEventSubscriptionResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<renewUserEventSubscriptionResponse1> OutputManagementServicePortType.renewUserEventSubscriptionAsync(renewUserEventSubscriptionRequest request) {
            return base.Channel.renewUserEventSubscriptionAsync(request);
        }
        
        public System.Threading.Tasks.Task<renewUserEventSubscriptionResponse1> renewUserEventSubscriptionAsync(sessionTokenType sessionHeader, renewUserEventSubscription renewUserEventSubscription) {
            renewUserEventSubscriptionRequest inValue = new renewUserEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewUserEventSubscription = renewUserEventSubscription;
            return ((OutputManagementServicePortType)(this)).renewUserEventSubscriptionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unsubscribeUserEventResponse1 OutputManagementServicePortType.unsubscribeUserEvent(unsubscribeUserEventRequest request) {
            return base.Channel.unsubscribeUserEvent(request);
        }
        
        public unsubscribeUserEventResponse unsubscribeUserEvent(sessionTokenType sessionHeader, unsubscribeUserEvent unsubscribeUserEvent1) {
            unsubscribeUserEventRequest inValue = new unsubscribeUserEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeUserEvent = unsubscribeUserEvent1;
            unsubscribeUserEventResponse1 retVal = ((OutputManagementServicePortType)(this)).unsubscribeUserEvent(inValue);
            return retVal.unsubscribeUserEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<unsubscribeUserEventResponse1> OutputManagementServicePortType.unsubscribeUserEventAsync(unsubscribeUserEventRequest request) {
            return base.Channel.unsubscribeUserEventAsync(request);
        }
        
        public System.Threading.Tasks.Task<unsubscribeUserEventResponse1> unsubscribeUserEventAsync(sessionTokenType sessionHeader, unsubscribeUserEvent unsubscribeUserEvent) {
            unsubscribeUserEventRequest inValue = new unsubscribeUserEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeUserEvent = unsubscribeUserEvent;
            return ((OutputManagementServicePortType)(this)).unsubscribeUserEventAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllUserEventSubscriptionInfoResponse OutputManagementServicePortType.getAllUserEventSubscriptionInfo(getAllUserEventSubscriptionInfoRequest request) {
            return base.Channel.getAllUserEventSubscriptionInfo(request);
        }
        
        public userEventListSubscriptionInfoType[] getAllUserEventSubscriptionInfo(sessionTokenType sessionHeader, getAllUserEventSubscriptionInfo getAllUserEventSubscriptionInfo1) {
            getAllUserEventSubscriptionInfoRequest inValue = new getAllUserEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllUserEventSubscriptionInfo = getAllUserEventSubscriptionInfo1;
            getAllUserEventSubscriptionInfoResponse retVal = ((OutputManagementServicePortType)(this)).getAllUserEventSubscriptionInfo(inValue);
            return retVal.getAllUserEventSubscriptionInfoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllUserEventSubscriptionInfoResponse> OutputManagementServicePortType.getAllUserEventSubscriptionInfoAsync(getAllUserEventSubscriptionInfoRequest request) {
            return base.Channel.getAllUserEventSubscriptionInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<getAllUserEventSubscriptionInfoResponse> getAllUserEventSubscriptionInfoAsync(sessionTokenType sessionHeader, getAllUserEventSubscriptionInfo getAllUserEventSubscriptionInfo) {
            getAllUserEventSubscriptionInfoRequest inValue = new getAllUserEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllUserEventSubscriptionInfo = getAllUserEventSubscriptionInfo;
            return ((OutputManagementServicePortType)(this)).getAllUserEventSubscriptionInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        subscribeWorkflowEventResponse1 OutputManagementServicePortType.subscribeWorkflowEvent(subscribeWorkflowEventRequest request) {
            return base.Channel.subscribeWorkflowEvent(request);
        }
        
        public subscribeWorkflowEventResponse subscribeWorkflowEvent(sessionTokenType sessionHeader, subscribeWorkflowEvent subscribeWorkflowEvent1) {
            subscribeWorkflowEventRequest inValue = new subscribeWorkflowEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeWorkflowEvent = subscribeWorkflowEvent1;
            subscribeWorkflowEventResponse1 retVal = ((OutputManagementServicePortType)(this)).subscribeWorkflowEvent(inValue);
            return retVal.subscribeWorkflowEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<subscribeWorkflowEventResponse1> OutputManagementServicePortType.subscribeWorkflowEventAsync(subscribeWorkflowEventRequest request) {
            return base.Channel.subscribeWorkflowEventAsync(request);
        }
        
        public System.Threading.Tasks.Task<subscribeWorkflowEventResponse1> subscribeWorkflowEventAsync(sessionTokenType sessionHeader, subscribeWorkflowEvent subscribeWorkflowEvent) {
            subscribeWorkflowEventRequest inValue = new subscribeWorkflowEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeWorkflowEvent = subscribeWorkflowEvent;
            return ((OutputManagementServicePortType)(this)).subscribeWorkflowEventAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renewWorkflowEventSubscriptionResponse1 OutputManagementServicePortType.renewWorkflowEventSubscription(renewWorkflowEventSubscriptionRequest request) {
            return base.Channel.renewWorkflowEventSubscription(request);
        }
        
        public renewWorkflowEventSubscriptionResponse renewWorkflowEventSubscription(sessionTokenType sessionHeader, renewWorkflowEventSubscription renewWorkflowEventSubscription1) {
            renewWorkflowEventSubscriptionRequest inValue = new renewWorkflowEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewWorkflowEventSubscription = renewWorkflowEventSubscription1;
            renewWorkflowEventSubscriptionResponse1 retVal = ((OutputManagementServicePortType)(this)).renewWorkflowEventSubscription(inValue);
            return retVal.renewWorkflowEventSubscriptionResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<renewWorkflowEventSubscriptionResponse1> OutputManagementServicePortType.renewWorkflowEventSubscriptionAsync(renewWorkflowEventSubscriptionRequest request) {
            return base.Channel.renewWorkflowEventSubscriptionAsync(request);
        }
        
        public System.Threading.Tasks.Task<renewWorkflowEventSubscriptionResponse1> renewWorkflowEventSubscriptionAsync(sessionTokenType sessionHeader, renewWorkflowEventSubscription renewWorkflowEventSubscription) {
            renewWorkflowEventSubscriptionRequest inValue = new renewWorkflowEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewWorkflowEventSubscription = renewWorkflowEventSubscription;
            return ((OutputManagementServicePortType)(this)).renewWorkflowEventSubscriptionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unsubscribeWorkflowEventResponse1 OutputManagementServicePortType.unsubscribeWorkflowEvent(unsubscribeWorkflowEventRequest request) {
            return base.Channel.unsubscribeWorkflowEvent(request);
        }
        
        public unsubscribeWorkflowEventResponse unsubscribeWorkflowEvent(sessionTokenType sessionHeader, unsubscribeWorkflowEvent unsubscribeWorkflowEvent1) {
            unsubscribeWorkflowEventRequest inValue = new unsubscribeWorkflowEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeWorkflowEvent = unsubscribeWorkflowEvent1;
            unsubscribeWorkflowEventResponse1 retVal = ((OutputManagementServicePortType)(this)).unsubscribeWorkflowEvent(inValue);
            return retVal.unsubscribeWorkflowEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<unsubscribeWorkflowEventResponse1> OutputManagementServicePortType.unsubscribeWorkflowEventAsync(unsubscribeWorkflowEventRequest request) {
            return base.Channel.unsubscribeWorkflowEventAsync(request);
        }
        
        public System.Threading.Tasks.Task<unsubscribeWorkflowEventResponse1> unsubscribeWorkflowEventAsync(sessionTokenType sessionHeader, unsubscribeWorkflowEvent unsubscribeWorkflowEvent) {
            unsubscribeWorkflowEventRequest inValue = new unsubscribeWorkflowEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeWorkflowEvent = unsubscribeWorkflowEvent;
            return ((OutputManagementServicePortType)(this)).unsubscribeWorkflowEventAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllWorkflowEventSubscriptionInfoResponse OutputManagementServicePortType.getAllWorkflowEventSubscriptionInfo(getAllWorkflowEventSubscriptionInfoRequest request) {
            return base.Channel.getAllWorkflowEventSubscriptionInfo(request);
        }
        
        public workflowEventListSubscriptionInfoType[] getAllWorkflowEventSubscriptionInfo(sessionTokenType sessionHeader, getAllWorkflowEventSubscriptionInfo getAllWorkflowEventSubscriptionInfo1) {
            getAllWorkflowEventSubscriptionInfoRequest inValue = new getAllWorkflowEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllWorkflowEventSubscriptionInfo = getAllWorkflowEventSubscriptionInfo1;
            getAllWorkflowEventSubscriptionInfoResponse retVal = ((OutputManagementServicePortType)(this)).getAllWorkflowEventSubscriptionInfo(inValue);
            return retVal.getAllWorkflowEventSubscriptionInfoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllWorkflowEventSubscriptionInfoResponse> OutputManagementServicePortType.getAllWorkflowEventSubscriptionInfoAsync(getAllWorkflowEventSubscriptionInfoRequest request) {
            return base.Channel.getAllWorkflowEventSubscriptionInfoAsync(request);
        }
        
        public System.Threading.Tasks.Task<getAllWorkflowEventSubscriptionInfoResponse> getAllWorkflowEventSubscriptionInfoAsync(sessionTokenType sessionHeader, getAllWorkflowEventSubscriptionInfo getAllWorkflowEventSubscriptionInfo) {
            getAllWorkflowEventSubscriptionInfoRequest inValue = new getAllWorkflowEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllWorkflowEventSubscriptionInfo = getAllWorkflowEventSubscriptionInfo;
            return ((OutputManagementServicePortType)(this)).getAllWorkflowEventSubscriptionInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getUserListResponse1 OutputManagementServicePortType.getUserList(getUserListRequest request) {
            return base.Channel.getUserList(request);
        }
        
        public getUserListResponse getUserList(sessionTokenType sessionHeader, getUserList getUserList1) {
            getUserListRequest inValue = new getUserListRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getUserList = getUserList1;
            getUserListResponse1 retVal = ((OutputManagementServicePortType)(this)).getUserList(inValue);
            return retVal.getUserListResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getUserListResponse1> OutputManagementServicePortType.getUserListAsync(getUserListRequest request) {
            return base.Channel.getUserListAsync(request);
        }
        
        public System.Threading.Tasks.Task<getUserListResponse1> getUserListAsync(sessionTokenType sessionHeader, getUserList getUserList) {
            getUserListRequest inValue = new getUserListRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getUserList = getUserList;
            return ((OutputManagementServicePortType)(this)).getUserListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getDepartmentListResponse1 OutputManagementServicePortType.getDepartmentList(getDepartmentListRequest request) {
            return base.Channel.getDepartmentList(request);
        }
        
        public getDepartmentListResponse getDepartmentList(sessionTokenType sessionHeader, getDepartmentList getDepartmentList1) {
            getDepartmentListRequest inValue = new getDepartmentListRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getDepartmentList = getDepartmentList1;
            getDepartmentListResponse1 retVal = ((OutputManagementServicePortType)(this)).getDepartmentList(inValue);
            return retVal.getDepartmentListResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getDepartmentListResponse1> OutputManagementServicePortType.getDepartmentListAsync(getDepartmentListRequest request) {
            return base.Channel.getDepartmentListAsync(request);
        }
        
        public System.Threading.Tasks.Task<getDepartmentListResponse1> getDepartmentListAsync(sessionTokenType sessionHeader, getDepartmentList getDepartmentList) {
            getDepartmentListRequest inValue = new getDepartmentListRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getDepartmentList = getDepartmentList;
            return ((OutputManagementServicePortType)(this)).getDepartmentListAsync(inValue);
        }
    }
}
