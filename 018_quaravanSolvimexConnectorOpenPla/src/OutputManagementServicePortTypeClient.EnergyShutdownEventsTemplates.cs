#pragma warning disable 1591

namespace quaravan.Solvimex.Connector.OpenPlatform {
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType {
        
        /// <summary>
        /// Explicit interface member, reachable only through an OutputManagementServicePortType
        /// reference; the attribute marks it Advanced so editors may hide it from member lists. It
        /// passes the already filled request straight to the channel proxy and returns its task,
        /// with no error handling, so any exception from the channel reaches the caller.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getMDSSettingResponse1> OutputManagementServicePortType.getMDSSettingAsync(getMDSSettingRequest request) {
            return base.Channel.getMDSSettingAsync(request);
        }
        
        /// <summary>
        /// Convenience overload for callers holding the token and body separately. The second
        /// parameter shares its type's name; inside the body that simple name binds to the
        /// parameter, so the assignment below copies the caller's argument.
        /// </summary>
        public System.Threading.Tasks.Task<getMDSSettingResponse1> getMDSSettingAsync(sessionTokenType sessionHeader, getMDSSetting getMDSSetting) {
            // A new request wrapper is built on every call, so no request object is reused between
            // calls through this method.
            getMDSSettingRequest inValue = new getMDSSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getMDSSetting = getMDSSetting;
            // The cast is required because an explicit member cannot be reached through this
            // directly. A call to getMDSSettingAsync(inValue) without it would not compile, since
            // the public overload takes two arguments. The task yields the getMDSSettingResponse1
            // wrapper, not the inner reply body.
            return ((OutputManagementServicePortType)(this)).getMDSSettingAsync(inValue);
        }
        
        /// <summary>
        /// Synchronous counterpart: it waits on the channel until the reply wrapper arrives or the
        /// channel throws.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setMDSSettingResponse1 OutputManagementServicePortType.setMDSSetting(setMDSSettingRequest request) {
            return base.Channel.setMDSSetting(request);
        }
        
        /// <summary>
        /// Returns the inner setMDSSettingResponse body rather than the setMDSSettingResponse1
        /// wrapper that the channel produces. The 1 suffix belongs only to the parameter name; its
        /// value still lands in the request's setMDSSetting property.
        /// </summary>
        public setMDSSettingResponse setMDSSetting(sessionTokenType sessionHeader, setMDSSetting setMDSSetting1) {
            setMDSSettingRequest inValue = new setMDSSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setMDSSetting = setMDSSetting1;
            // Both request members are set before the call, and the inner property is read off the
            // wrapper the call returns. For a caller passing token t and body b, the channel
            // receives one request whose sessionHeader is t and whose setMDSSetting is b, and the
            // caller gets back only the setMDSSettingResponse member of the reply.
            return ((OutputManagementServicePortType)(this)).setMDSSetting(inValue).setMDSSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setMDSSettingResponse1> OutputManagementServicePortType.setMDSSettingAsync(setMDSSettingRequest request) {
            return base.Channel.setMDSSettingAsync(request);
        }
        
        /// <summary>
        /// Packs the request the same way as the synchronous overload but leaves unwrapping to the
        /// caller: after awaiting, read setMDSSettingResponse from the result to get what
        /// setMDSSetting would have returned.
        /// </summary>
        public System.Threading.Tasks.Task<setMDSSettingResponse1> setMDSSettingAsync(sessionTokenType sessionHeader, setMDSSetting setMDSSetting) {
            setMDSSettingRequest inValue = new setMDSSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setMDSSetting = setMDSSetting;
            return ((OutputManagementServicePortType)(this)).setMDSSettingAsync(inValue);
        }
        
        /// <summary>
        /// Forwards the energy-save read request to the channel and adds nothing to the message,
        /// like the other explicit members here.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getEnergySaveSettingResponse1 OutputManagementServicePortType.getEnergySaveSetting(getEnergySaveSettingRequest request) {
            return base.Channel.getEnergySaveSetting(request);
        }
        
        /// <summary>
        /// Example of the unwrap: the channel returns a getEnergySaveSettingResponse1, and this
        /// method hands back only its getEnergySaveSettingResponse property. A caller that needs
        /// the whole wrapper must use the interface member or the async overload instead.
        /// </summary>
        public getEnergySaveSettingResponse getEnergySaveSetting(sessionTokenType sessionHeader, getEnergySaveSetting getEnergySaveSetting1) {
            getEnergySaveSettingRequest inValue = new getEnergySaveSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getEnergySaveSetting = getEnergySaveSetting1;
            return ((OutputManagementServicePortType)(this)).getEnergySaveSetting(inValue).getEnergySaveSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getEnergySaveSettingResponse1> OutputManagementServicePortType.getEnergySaveSettingAsync(getEnergySaveSettingRequest request) {
            return base.Channel.getEnergySaveSettingAsync(request);
        }
        
        /// <summary>
        /// The returned task completes with the getEnergySaveSettingResponse1 wrapper; the
        /// getEnergySaveSettingResponse member inside it holds the same value the synchronous
        /// overload returns.
        /// </summary>
        public System.Threading.Tasks.Task<getEnergySaveSettingResponse1> getEnergySaveSettingAsync(sessionTokenType sessionHeader, getEnergySaveSetting getEnergySaveSetting) {
            getEnergySaveSettingRequest inValue = new getEnergySaveSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getEnergySaveSetting = getEnergySaveSetting;
            return ((OutputManagementServicePortType)(this)).getEnergySaveSettingAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for writing the energy-save setting; the request reaches the service
        /// exactly as the caller's wrapper built it.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setEnergySaveSettingResponse1 OutputManagementServicePortType.setEnergySaveSetting(setEnergySaveSettingRequest request) {
            return base.Channel.setEnergySaveSetting(request);
        }
        
        /// <summary>
        /// The token is stored in the request as given. This class does no check on it, so whether
        /// it is present and still valid rests with the caller.
        /// </summary>
        public setEnergySaveSettingResponse setEnergySaveSetting(sessionTokenType sessionHeader, setEnergySaveSetting setEnergySaveSetting1) {
            setEnergySaveSettingRequest inValue = new setEnergySaveSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setEnergySaveSetting = setEnergySaveSetting1;
            // The unwrap happens only after the channel call returns. If the channel throws, no
            // partial result is returned and the exception propagates from here.
            return ((OutputManagementServicePortType)(this)).setEnergySaveSetting(inValue).setEnergySaveSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setEnergySaveSettingResponse1> OutputManagementServicePortType.setEnergySaveSettingAsync(setEnergySaveSettingRequest request) {
            return base.Channel.setEnergySaveSettingAsync(request);
        }
        
        /// <summary>
        /// Async form of the write; await it and read setEnergySaveSettingResponse from the wrapper
        /// to reach the body.
        /// </summary>
        public System.Threading.Tasks.Task<setEnergySaveSettingResponse1> setEnergySaveSettingAsync(sessionTokenType sessionHeader, setEnergySaveSetting setEnergySaveSetting) {
            setEnergySaveSettingRequest inValue = new setEnergySaveSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setEnergySaveSetting = setEnergySaveSetting;
            return ((OutputManagementServicePortType)(this)).setEnergySaveSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member for changeEWBURL, forwarding the request unchanged to the channel proxy.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        changeEWBURLResponse1 OutputManagementServicePortType.changeEWBURL(changeEWBURLRequest request) {
            return base.Channel.changeEWBURL(request);
        }
        
        /// <summary>
        /// Same pattern as the other synchronous wrappers: one token and one body go in, and the
        /// inner changeEWBURLResponse comes out. The body object is placed in the request without
        /// being copied or checked here.
        /// </summary>
        public changeEWBURLResponse changeEWBURL(sessionTokenType sessionHeader, changeEWBURL changeEWBURL1) {
            changeEWBURLRequest inValue = new changeEWBURLRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.changeEWBURL = changeEWBURL1;
            // Reads changeEWBURLResponse off the changeEWBURLResponse1 wrapper; any other content
            // of the wrapper is dropped by this overload.
            return ((OutputManagementServicePortType)(this)).changeEWBURL(inValue).changeEWBURLResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<changeEWBURLResponse1> OutputManagementServicePortType.changeEWBURLAsync(changeEWBURLRequest request) {
            return base.Channel.changeEWBURLAsync(request);
        }
        
        /// <summary>
        /// The task result is the changeEWBURLResponse1 wrapper; unwrap it after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<changeEWBURLResponse1> changeEWBURLAsync(sessionTokenType sessionHeader, changeEWBURL changeEWBURL) {
            changeEWBURLRequest inValue = new changeEWBURLRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.changeEWBURL = changeEWBURL;
            return ((OutputManagementServicePortType)(this)).changeEWBURLAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for selectScreen, reached through the interface cast in the two overloads
        /// below.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        selectScreenResponse1 OutputManagementServicePortType.selectScreen(selectScreenRequest request) {
            return base.Channel.selectScreen(request);
        }
        
        /// <summary>
        /// The selectScreen1 parameter fills the request's selectScreen member; the suffix only
        /// separates the parameter name from the method name.
        /// </summary>
        public selectScreenResponse selectScreen(sessionTokenType sessionHeader, selectScreen selectScreen1) {
            selectScreenRequest inValue = new selectScreenRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.selectScreen = selectScreen1;
            // Routing through the cast means the request passes through the explicit member above
            // before it reaches base.Channel, so behaviour added to that member would apply to
            // both the synchronous and async paths.
            return ((OutputManagementServicePortType)(this)).selectScreen(inValue).selectScreenResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<selectScreenResponse1> OutputManagementServicePortType.selectScreenAsync(selectScreenRequest request) {
            return base.Channel.selectScreenAsync(request);
        }
        
        /// <summary>
        /// Async selectScreen; the caller receives the selectScreenResponse1 wrapper and must read
        /// selectScreenResponse from it.
        /// </summary>
        public System.Threading.Tasks.Task<selectScreenResponse1> selectScreenAsync(sessionTokenType sessionHeader, selectScreen selectScreen) {
            selectScreenRequest inValue = new selectScreenRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.selectScreen = selectScreen;
            return ((OutputManagementServicePortType)(this)).selectScreenAsync(inValue);
        }
        
        /// <summary>
        /// Explicit member forwarding chargeQuota requests to the channel with no change.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        chargeQuotaResponse1 OutputManagementServicePortType.chargeQuota(chargeQuotaRequest request) {
            return base.Channel.chargeQuota(request);
        }
        
        /// <summary>
        /// Sends one chargeQuota request per call. This class does not retry, so a call that fails
        /// on the channel is not repeated here, and a repeated call sends a second, separate
        /// request.
        /// </summary>
        public chargeQuotaResponse chargeQuota(sessionTokenType sessionHeader, chargeQuota chargeQuota1) {
            chargeQuotaRequest inValue = new chargeQuotaRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.chargeQuota = chargeQuota1;
            // Returns the chargeQuotaResponse member of the reply wrapper.
            return ((OutputManagementServicePortType)(this)).chargeQuota(inValue).chargeQuotaResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<chargeQuotaResponse1> OutputManagementServicePortType.chargeQuotaAsync(chargeQuotaRequest request) {
            return base.Channel.chargeQuotaAsync(request);
        }
        
        /// <summary>
        /// Async chargeQuota; the wrapper task is returned as the channel produced it.
        /// </summary>
        public System.Threading.Tasks.Task<chargeQuotaResponse1> chargeQuotaAsync(sessionTokenType sessionHeader, chargeQuota chargeQuota) {
            chargeQuotaRequest inValue = new chargeQuotaRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.chargeQuota = chargeQuota;
            return ((OutputManagementServicePortType)(this)).chargeQuotaAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for reading the shutdown setting.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getShutdownSettingResponse1 OutputManagementServicePortType.getShutdownSetting(getShutdownSettingRequest request) {
            return base.Channel.getShutdownSetting(request);
        }
        
        /// <summary>
        /// Packs the token and getShutdownSetting1 into a getShutdownSettingRequest and returns
        /// only the getShutdownSettingResponse body of the reply.
        /// </summary>
        public getShutdownSettingResponse getShutdownSetting(sessionTokenType sessionHeader, getShutdownSetting getShutdownSetting1) {
            getShutdownSettingRequest inValue = new getShutdownSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getShutdownSetting = getShutdownSetting1;
            // The interface cast followed by the property read is the step that turns the wrapper
            // type into the body type the signature declares.
            return ((OutputManagementServicePortType)(this)).getShutdownSetting(inValue).getShutdownSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getShutdownSettingResponse1> OutputManagementServicePortType.getShutdownSettingAsync(getShutdownSettingRequest request) {
            return base.Channel.getShutdownSettingAsync(request);
        }
        
        /// <summary>
        /// Async read; await it, then read getShutdownSettingResponse from the wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<getShutdownSettingResponse1> getShutdownSettingAsync(sessionTokenType sessionHeader, getShutdownSetting getShutdownSetting) {
            getShutdownSettingRequest inValue = new getShutdownSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getShutdownSetting = getShutdownSetting;
            return ((OutputManagementServicePortType)(this)).getShutdownSettingAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for writing the shutdown setting.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setShutdownSettingResponse1 OutputManagementServicePortType.setShutdownSetting(setShutdownSettingRequest request) {
            return base.Channel.setShutdownSetting(request);
        }
        
        /// <summary>
        /// Works the same way as getShutdownSetting: a new request, the token and body assigned,
        /// then the channel call through the interface.
        /// </summary>
        public setShutdownSettingResponse setShutdownSetting(sessionTokenType sessionHeader, setShutdownSetting setShutdownSetting1) {
            setShutdownSettingRequest inValue = new setShutdownSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setShutdownSetting = setShutdownSetting1;
            // Yields setShutdownSettingResponse taken from the setShutdownSettingResponse1
            // wrapper.
            return ((OutputManagementServicePortType)(this)).setShutdownSetting(inValue).setShutdownSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setShutdownSettingResponse1> OutputManagementServicePortType.setShutdownSettingAsync(setShutdownSettingRequest request) {
            return base.Channel.setShutdownSettingAsync(request);
        }
        
        /// <summary>
        /// Async write of the shutdown setting; the caller unwraps the result.
        /// </summary>
        public System.Threading.Tasks.Task<setShutdownSettingResponse1> setShutdownSettingAsync(sessionTokenType sessionHeader, setShutdownSetting setShutdownSetting) {
            setShutdownSettingRequest inValue = new setShutdownSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setShutdownSetting = setShutdownSetting;
            return ((OutputManagementServicePortType)(this)).setShutdownSettingAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for subscribeLogEvent.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        subscribeLogEventResponse1 OutputManagementServicePortType.subscribeLogEvent(subscribeLogEventRequest request) {
            return base.Channel.subscribeLogEvent(request);
        }
        
        /// <summary>
        /// This class keeps no record of subscriptions between calls. Any link between a
        /// subscription and its later renewal or removal has to travel in the bodies the caller
        /// builds for renewLogEventSubscription and unsubscribeLogEvent.
        /// </summary>
        public subscribeLogEventResponse subscribeLogEvent(sessionTokenType sessionHeader, subscribeLogEvent subscribeLogEvent1) {
            subscribeLogEventRequest inValue = new subscribeLogEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeLogEvent = subscribeLogEvent1;
            // Returns the subscribeLogEventResponse body from the reply wrapper.
            return ((OutputManagementServicePortType)(this)).subscribeLogEvent(inValue).subscribeLogEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<subscribeLogEventResponse1> OutputManagementServicePortType.subscribeLogEventAsync(subscribeLogEventRequest request) {
            return base.Channel.subscribeLogEventAsync(request);
        }
        
        /// <summary>
        /// Async subscribe; the task yields the subscribeLogEventResponse1 wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<subscribeLogEventResponse1> subscribeLogEventAsync(sessionTokenType sessionHeader, subscribeLogEvent subscribeLogEvent) {
            subscribeLogEventRequest inValue = new subscribeLogEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeLogEvent = subscribeLogEvent;
            return ((OutputManagementServicePortType)(this)).subscribeLogEventAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for renewLogEventSubscription.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renewLogEventSubscriptionResponse1 OutputManagementServicePortType.renewLogEventSubscription(renewLogEventSubscriptionRequest request) {
            return base.Channel.renewLogEventSubscription(request);
        }
        
        /// <summary>
        /// Builds a renewLogEventSubscriptionRequest from the token and body. Nothing here enforces
        /// that a subscribe call came first; that order is left to the caller and the service.
        /// </summary>
        public renewLogEventSubscriptionResponse renewLogEventSubscription(sessionTokenType sessionHeader, renewLogEventSubscription renewLogEventSubscription1) {
            renewLogEventSubscriptionRequest inValue = new renewLogEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewLogEventSubscription = renewLogEventSubscription1;
            // Unwraps renewLogEventSubscriptionResponse from the reply.
            return ((OutputManagementServicePortType)(this)).renewLogEventSubscription(inValue).renewLogEventSubscriptionResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<renewLogEventSubscriptionResponse1> OutputManagementServicePortType.renewLogEventSubscriptionAsync(renewLogEventSubscriptionRequest request) {
            return base.Channel.renewLogEventSubscriptionAsync(request);
        }
        
        /// <summary>
        /// Async renew; await it and read renewLogEventSubscriptionResponse from the wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<renewLogEventSubscriptionResponse1> renewLogEventSubscriptionAsync(sessionTokenType sessionHeader, renewLogEventSubscription renewLogEventSubscription) {
            renewLogEventSubscriptionRequest inValue = new renewLogEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewLogEventSubscription = renewLogEventSubscription;
            return ((OutputManagementServicePortType)(this)).renewLogEventSubscriptionAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for unsubscribeLogEvent.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unsubscribeLogEventResponse1 OutputManagementServicePortType.unsubscribeLogEvent(unsubscribeLogEventRequest request) {
            return base.Channel.unsubscribeLogEvent(request);
        }
        
        /// <summary>
        /// Same packing as the subscribe and renew wrappers: the token goes into sessionHeader and
        /// the body into unsubscribeLogEvent.
        /// </summary>
        public unsubscribeLogEventResponse unsubscribeLogEvent(sessionTokenType sessionHeader, unsubscribeLogEvent unsubscribeLogEvent1) {
            unsubscribeLogEventRequest inValue = new unsubscribeLogEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeLogEvent = unsubscribeLogEvent1;
            // Returns the unsubscribeLogEventResponse body.
            return ((OutputManagementServicePortType)(this)).unsubscribeLogEvent(inValue).unsubscribeLogEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<unsubscribeLogEventResponse1> OutputManagementServicePortType.unsubscribeLogEventAsync(unsubscribeLogEventRequest request) {
            return base.Channel.unsubscribeLogEventAsync(request);
        }
        
        /// <summary>
        /// Async unsubscribe; the result still needs unwrapping.
        /// </summary>
        public System.Threading.Tasks.Task<unsubscribeLogEventResponse1> unsubscribeLogEventAsync(sessionTokenType sessionHeader, unsubscribeLogEvent unsubscribeLogEvent) {
            unsubscribeLogEventRequest inValue = new unsubscribeLogEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeLogEvent = unsubscribeLogEvent;
            return ((OutputManagementServicePortType)(this)).unsubscribeLogEventAsync(inValue);
        }
        
        /// <summary>
        /// Here the naming flips: the reply wrapper is getAllLogEventSubscriptionInfoResponse with
        /// no suffix, and it is the wrapper the channel returns.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllLogEventSubscriptionInfoResponse OutputManagementServicePortType.getAllLogEventSubscriptionInfo(getAllLogEventSubscriptionInfoRequest request) {
            return base.Channel.getAllLogEventSubscriptionInfo(request);
        }
        
        /// <summary>
        /// Unlike the other synchronous wrappers, this one returns an array rather than a single
        /// response object: the logEventListSubscriptionInfoType[] held in the wrapper.
        /// </summary>
        public logEventListSubscriptionInfoType[] getAllLogEventSubscriptionInfo(sessionTokenType sessionHeader, getAllLogEventSubscriptionInfo getAllLogEventSubscriptionInfo1) {
            getAllLogEventSubscriptionInfoRequest inValue = new getAllLogEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllLogEventSubscriptionInfo = getAllLogEventSubscriptionInfo1;
            // The array comes from the wrapper's getAllLogEventSubscriptionInfoResponse1 member.
            // The method does no null or length check, so callers should handle both a null and an
            // empty array before iterating.
            return ((OutputManagementServicePortType)(this)).getAllLogEventSubscriptionInfo(inValue).getAllLogEventSubscriptionInfoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllLogEventSubscriptionInfoResponse> OutputManagementServicePortType.getAllLogEventSubscriptionInfoAsync(getAllLogEventSubscriptionInfoRequest request) {
            return base.Channel.getAllLogEventSubscriptionInfoAsync(request);
        }
        
        /// <summary>
        /// Async listing; the awaited getAllLogEventSubscriptionInfoResponse holds the array in
        /// getAllLogEventSubscriptionInfoResponse1, the same value the synchronous overload
        /// returns.
        /// </summary>
        public System.Threading.Tasks.Task<getAllLogEventSubscriptionInfoResponse> getAllLogEventSubscriptionInfoAsync(sessionTokenType sessionHeader, getAllLogEventSubscriptionInfo getAllLogEventSubscriptionInfo) {
            getAllLogEventSubscriptionInfoRequest inValue = new getAllLogEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllLogEventSubscriptionInfo = getAllLogEventSubscriptionInfo;
            return ((OutputManagementServicePortType)(this)).getAllLogEventSubscriptionInfoAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for subscribeCredentialEvent.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        subscribeCredentialEventResponse1 OutputManagementServicePortType.subscribeCredentialEvent(subscribeCredentialEventRequest request) {
            return base.Channel.subscribeCredentialEvent(request);
        }
        
        /// <summary>
        /// Works like subscribeLogEvent but with credential event types. The class keeps no
        /// subscription state, so later renew and unsubscribe calls depend on what the caller puts
        /// in their bodies.
        /// </summary>
        public subscribeCredentialEventResponse subscribeCredentialEvent(sessionTokenType sessionHeader, subscribeCredentialEvent subscribeCredentialEvent1) {
            subscribeCredentialEventRequest inValue = new subscribeCredentialEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeCredentialEvent = subscribeCredentialEvent1;
            // Returns subscribeCredentialEventResponse from the wrapper.
            return ((OutputManagementServicePortType)(this)).subscribeCredentialEvent(inValue).subscribeCredentialEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<subscribeCredentialEventResponse1> OutputManagementServicePortType.subscribeCredentialEventAsync(subscribeCredentialEventRequest request) {
            return base.Channel.subscribeCredentialEventAsync(request);
        }
        
        /// <summary>
        /// Async credential subscribe; the caller unwraps subscribeCredentialEventResponse.
        /// </summary>
        public System.Threading.Tasks.Task<subscribeCredentialEventResponse1> subscribeCredentialEventAsync(sessionTokenType sessionHeader, subscribeCredentialEvent subscribeCredentialEvent) {
            subscribeCredentialEventRequest inValue = new subscribeCredentialEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.subscribeCredentialEvent = subscribeCredentialEvent;
            return ((OutputManagementServicePortType)(this)).subscribeCredentialEventAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for renewCredentialEventSubscription.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renewCredentialEventSubscriptionResponse1 OutputManagementServicePortType.renewCredentialEventSubscription(renewCredentialEventSubscriptionRequest request) {
            return base.Channel.renewCredentialEventSubscription(request);
        }
        
        /// <summary>
        /// Packs the token and body into a renewCredentialEventSubscriptionRequest; no check is
        /// made that the subscription exists.
        /// </summary>
        public renewCredentialEventSubscriptionResponse renewCredentialEventSubscription(sessionTokenType sessionHeader, renewCredentialEventSubscription renewCredentialEventSubscription1) {
            renewCredentialEventSubscriptionRequest inValue = new renewCredentialEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewCredentialEventSubscription = renewCredentialEventSubscription1;
            // Unwraps renewCredentialEventSubscriptionResponse.
            return ((OutputManagementServicePortType)(this)).renewCredentialEventSubscription(inValue).renewCredentialEventSubscriptionResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<renewCredentialEventSubscriptionResponse1> OutputManagementServicePortType.renewCredentialEventSubscriptionAsync(renewCredentialEventSubscriptionRequest request) {
            return base.Channel.renewCredentialEventSubscriptionAsync(request);
        }
        
        /// <summary>
        /// Async renew for credential events; the wrapper task is returned unchanged.
        /// </summary>
        public System.Threading.Tasks.Task<renewCredentialEventSubscriptionResponse1> renewCredentialEventSubscriptionAsync(sessionTokenType sessionHeader, renewCredentialEventSubscription renewCredentialEventSubscription) {
            renewCredentialEventSubscriptionRequest inValue = new renewCredentialEventSubscriptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.renewCredentialEventSubscription = renewCredentialEventSubscription;
            return ((OutputManagementServicePortType)(this)).renewCredentialEventSubscriptionAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for unsubscribeCredentialEvent.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        unsubscribeCredentialEventResponse1 OutputManagementServicePortType.unsubscribeCredentialEvent(unsubscribeCredentialEventRequest request) {
            return base.Channel.unsubscribeCredentialEvent(request);
        }
        
        /// <summary>
        /// Builds the unsubscribe request from the token and unsubscribeCredentialEvent1.
        /// </summary>
        public unsubscribeCredentialEventResponse unsubscribeCredentialEvent(sessionTokenType sessionHeader, unsubscribeCredentialEvent unsubscribeCredentialEvent1) {
            unsubscribeCredentialEventRequest inValue = new unsubscribeCredentialEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeCredentialEvent = unsubscribeCredentialEvent1;
            // Returns the unsubscribeCredentialEventResponse body.
            return ((OutputManagementServicePortType)(this)).unsubscribeCredentialEvent(inValue).unsubscribeCredentialEventResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<unsubscribeCredentialEventResponse1> OutputManagementServicePortType.unsubscribeCredentialEventAsync(unsubscribeCredentialEventRequest request) {
            return base.Channel.unsubscribeCredentialEventAsync(request);
        }
        
        /// <summary>
        /// Async credential unsubscribe; read unsubscribeCredentialEventResponse from the awaited
        /// wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<unsubscribeCredentialEventResponse1> unsubscribeCredentialEventAsync(sessionTokenType sessionHeader, unsubscribeCredentialEvent unsubscribeCredentialEvent) {
            unsubscribeCredentialEventRequest inValue = new unsubscribeCredentialEventRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.unsubscribeCredentialEvent = unsubscribeCredentialEvent;
            return ((OutputManagementServicePortType)(this)).unsubscribeCredentialEventAsync(inValue);
        }
        
        /// <summary>
        /// As with the log-event listing, the wrapper type has no suffix and the payload sits in a
        /// member ending in 1.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllCredentialEventSubscriptionInfoResponse OutputManagementServicePortType.getAllCredentialEventSubscriptionInfo(getAllCredentialEventSubscriptionInfoRequest request) {
            return base.Channel.getAllCredentialEventSubscriptionInfo(request);
        }
        
        /// <summary>
        /// Returns the credentialEventListSubscriptionInfoType[] from the reply rather than a
        /// response object.
        /// </summary>
        public credentialEventListSubscriptionInfoType[] getAllCredentialEventSubscriptionInfo(sessionTokenType sessionHeader, getAllCredentialEventSubscriptionInfo getAllCredentialEventSubscriptionInfo1) {
            getAllCredentialEventSubscriptionInfoRequest inValue = new getAllCredentialEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllCredentialEventSubscriptionInfo = getAllCredentialEventSubscriptionInfo1;
            // The array is passed on as the wrapper holds it, with no null or empty check.
            return ((OutputManagementServicePortType)(this)).getAllCredentialEventSubscriptionInfo(inValue).getAllCredentialEventSubscriptionInfoResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllCredentialEventSubscriptionInfoResponse> OutputManagementServicePortType.getAllCredentialEventSubscriptionInfoAsync(getAllCredentialEventSubscriptionInfoRequest request) {
            return base.Channel.getAllCredentialEventSubscriptionInfoAsync(request);
        }
        
        /// <summary>
        /// Async credential listing; after awaiting, read
        /// getAllCredentialEventSubscriptionInfoResponse1 for the array.
        /// </summary>
        public System.Threading.Tasks.Task<getAllCredentialEventSubscriptionInfoResponse> getAllCredentialEventSubscriptionInfoAsync(sessionTokenType sessionHeader, getAllCredentialEventSubscriptionInfo getAllCredentialEventSubscriptionInfo) {
            getAllCredentialEventSubscriptionInfoRequest inValue = new getAllCredentialEventSubscriptionInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllCredentialEventSubscriptionInfo = getAllCredentialEventSubscriptionInfo;
            return ((OutputManagementServicePortType)(this)).getAllCredentialEventSubscriptionInfoAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for remoteMDSSessionStart.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        remoteMDSSessionStartResponse1 OutputManagementServicePortType.remoteMDSSessionStart(remoteMDSSessionStartRequest request) {
            return base.Channel.remoteMDSSessionStart(request);
        }
        
        /// <summary>
        /// The token passed here is a separate argument from the remoteMDSSessionStart body. This
        /// method does not read the reply to replace or store any token, so later calls still use
        /// whatever token the caller supplies.
        /// </summary>
        public remoteMDSSessionStartResponse remoteMDSSessionStart(sessionTokenType sessionHeader, remoteMDSSessionStart remoteMDSSessionStart1) {
            remoteMDSSessionStartRequest inValue = new remoteMDSSessionStartRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.remoteMDSSessionStart = remoteMDSSessionStart1;
            // Returns the remoteMDSSessionStartResponse body.
            return ((OutputManagementServicePortType)(this)).remoteMDSSessionStart(inValue).remoteMDSSessionStartResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<remoteMDSSessionStartResponse1> OutputManagementServicePortType.remoteMDSSessionStartAsync(remoteMDSSessionStartRequest request) {
            return base.Channel.remoteMDSSessionStartAsync(request);
        }
        
        /// <summary>
        /// Async session start; the caller unwraps remoteMDSSessionStartResponse.
        /// </summary>
        public System.Threading.Tasks.Task<remoteMDSSessionStartResponse1> remoteMDSSessionStartAsync(sessionTokenType sessionHeader, remoteMDSSessionStart remoteMDSSessionStart) {
            remoteMDSSessionStartRequest inValue = new remoteMDSSessionStartRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.remoteMDSSessionStart = remoteMDSSessionStart;
            return ((OutputManagementServicePortType)(this)).remoteMDSSessionStartAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for importEwbErrorPage.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        importEwbErrorPageResponse1 OutputManagementServicePortType.importEwbErrorPage(importEwbErrorPageRequest request) {
            return base.Channel.importEwbErrorPage(request);
        }
        
        /// <summary>
        /// The whole importEwbErrorPage1 body is placed in one request, so its size is limited only
        /// by the channel and binding settings, not by this class.
        /// </summary>
        public importEwbErrorPageResponse importEwbErrorPage(sessionTokenType sessionHeader, importEwbErrorPage importEwbErrorPage1) {
            importEwbErrorPageRequest inValue = new importEwbErrorPageRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importEwbErrorPage = importEwbErrorPage1;
            // Returns importEwbErrorPageResponse from the wrapper.
            return ((OutputManagementServicePortType)(this)).importEwbErrorPage(inValue).importEwbErrorPageResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<importEwbErrorPageResponse1> OutputManagementServicePortType.importEwbErrorPageAsync(importEwbErrorPageRequest request) {
            return base.Channel.importEwbErrorPageAsync(request);
        }
        
        /// <summary>
        /// Async import; the wrapper task is returned as is.
        /// </summary>
        public System.Threading.Tasks.Task<importEwbErrorPageResponse1> importEwbErrorPageAsync(sessionTokenType sessionHeader, importEwbErrorPage importEwbErrorPage) {
            importEwbErrorPageRequest inValue = new importEwbErrorPageRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importEwbErrorPage = importEwbErrorPage;
            return ((OutputManagementServicePortType)(this)).importEwbErrorPageAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for importTemplate.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        importTemplateResponse1 OutputManagementServicePortType.importTemplate(importTemplateRequest request) {
            return base.Channel.importTemplate(request);
        }
        
        /// <summary>
        /// Packs the template import body with the token; the body is neither copied nor checked
        /// before sending.
        /// </summary>
        public importTemplateResponse importTemplate(sessionTokenType sessionHeader, importTemplate importTemplate1) {
            importTemplateRequest inValue = new importTemplateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importTemplate = importTemplate1;
            // Unwraps importTemplateResponse.
            return ((OutputManagementServicePortType)(this)).importTemplate(inValue).importTemplateResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<importTemplateResponse1> OutputManagementServicePortType.importTemplateAsync(importTemplateRequest request) {
            return base.Channel.importTemplateAsync(request);
        }
        
        /// <summary>
        /// Async template import; read importTemplateResponse after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<importTemplateResponse1> importTemplateAsync(sessionTokenType sessionHeader, importTemplate importTemplate) {
            importTemplateRequest inValue = new importTemplateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importTemplate = importTemplate;
            return ((OutputManagementServicePortType)(this)).importTemplateAsync(inValue);
        }
        
        /// <summary>
        /// Channel call for exportTemplate.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        exportTemplateResponse1 OutputManagementServicePortType.exportTemplate(exportTemplateRequest request) {
            return base.Channel.exportTemplate(request);
        }
        
        /// <summary>
        /// Synchronous export: the caller receives the exportTemplateResponse body, taken from the
        /// exportTemplateResponse1 wrapper.
        /// </summary>
        public exportTemplateResponse exportTemplate(sessionTokenType sessionHeader, exportTemplate exportTemplate1) {
            exportTemplateRequest inValue = new exportTemplateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportTemplate = exportTemplate1;
            return ((OutputManagementServicePortType)(this)).exportTemplate(inValue).exportTemplateResponse;
        }
        
        /// <summary>
        /// Async export, reachable only through an OutputManagementServicePortType reference
        /// because it is an explicit member. The task yields the exportTemplateResponse1 wrapper,
        /// so callers read exportTemplateResponse from it themselves.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<exportTemplateResponse1> OutputManagementServicePortType.exportTemplateAsync(exportTemplateRequest request) {
            return base.Channel.exportTemplateAsync(request);
        }
    }
}

#pragma warning restore 1591
