/*
 * Exposes the operations of a remote output-management service as ordinary C# methods, sending
 * each call over the WCF channel that ClientBase<OutputManagementServicePortType> holds for this
 * client. Most operations come in up to four shapes. Two are interface members that pass a
 * ready-made request wrapper straight to base.Channel. The other two are public sync and async
 * overloads that take a session token plus a body object, pack them into a new request wrapper,
 * and call back through the interface. The sync overloads return the body inside the reply
 * wrapper, while the async ones return a task of the whole wrapper. Apart from the channel held by
 * the base class, no state survives between calls, and no exception from the channel is caught
 * here.
 */
namespace quaravan.Solvimex.Connector.OpenPlatform {
    
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType {
        
        /// <summary>
        /// Packs the session token and the body into a fresh exportTemplateRequest and hands it to
        /// the interface's request-taking overload. The returned task yields the whole
        /// exportTemplateResponse1 wrapper, so code that awaits it must read the body out of that
        /// wrapper itself.
        /// </summary>
        public System.Threading.Tasks.Task<exportTemplateResponse1> exportTemplateAsync(sessionTokenType sessionHeader, exportTemplate exportTemplate) {
            // Each call builds its own request object, so two calls made at the same time on one
            // client never write into a shared wrapper.
            exportTemplateRequest inValue = new exportTemplateRequest();
            // The token is passed on exactly as given. Nothing here checks it for null or
            // staleness, so any problem with it only shows up from the service call.
            inValue.sessionHeader = sessionHeader;
            inValue.exportTemplate = exportTemplate;
            // Casting to the interface makes the call bind to the interface member that takes the
            // request wrapper, not to this two-argument method, so the method doesn't call itself.
            // An explicitly implemented interface member can only be reached through an
            // interface-typed reference.
            return ((OutputManagementServicePortType)(this)).exportTemplateAsync(inValue);
        }
        
        /// <summary>
        /// EditorBrowsableState.Advanced hides the wrapper-taking members from default completion
        /// lists in editors that honor the attribute, which steers callers toward the two-argument
        /// overloads. It changes nothing at run time.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPowerConsumptionResponse1 OutputManagementServicePortType.getPowerConsumption(getPowerConsumptionRequest request) {
            // Channel is the proxy that ClientBase keeps for this client. This call blocks until
            // the reply arrives or the binding's send timeout runs out. Communication errors,
            // timeouts and service faults propagate from here unchanged. After a fault the client
            // can be left Faulted and unusable for further calls.
            return base.Channel.getPowerConsumption(request);
        }
        
        /// <summary>
        /// Synchronous path in three steps: wrap the token and body, forward through the interface
        /// member above, then unwrap. Callers get getPowerConsumptionResponse directly instead of
        /// the getPowerConsumptionResponse1 envelope. The calling thread is blocked for the whole
        /// round trip.
        /// </summary>
        public getPowerConsumptionResponse getPowerConsumption(sessionTokenType sessionHeader, getPowerConsumption getPowerConsumption1) {
            getPowerConsumptionRequest inValue = new getPowerConsumptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPowerConsumption = getPowerConsumption1;
            // Control goes interface member, then base.Channel, then the service, and the envelope
            // comes back the same way. No retry or fallback happens here, so one failure ends the
            // call with an exception.
            getPowerConsumptionResponse1 retVal = ((OutputManagementServicePortType)(this)).getPowerConsumption(inValue);
            // If the channel returns a null envelope, this member access throws
            // NullReferenceException. A non-null envelope with a null body gives the caller null.
            return retVal.getPowerConsumptionResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPowerConsumptionResponse1> OutputManagementServicePortType.getPowerConsumptionAsync(getPowerConsumptionRequest request) {
            // The channel's task is returned as is, with no continuation attached. The reply is
            // not unwrapped and no code in this class runs when it completes.
            return base.Channel.getPowerConsumptionAsync(request);
        }
        
        /// <summary>
        /// Async counterpart of the sync overload above. It builds the same request but returns the
        /// channel's task of getPowerConsumptionResponse1, so after awaiting, callers read
        /// .getPowerConsumptionResponse on the result themselves.
        /// </summary>
        public System.Threading.Tasks.Task<getPowerConsumptionResponse1> getPowerConsumptionAsync(sessionTokenType sessionHeader, getPowerConsumption getPowerConsumption) {
            getPowerConsumptionRequest inValue = new getPowerConsumptionRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPowerConsumption = getPowerConsumption;
            // Nothing is awaited here. The request is fully built before this method returns, and
            // everything after the hand-off belongs to the returned task.
            return ((OutputManagementServicePortType)(this)).getPowerConsumptionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPanelManagementSettingResponse1 OutputManagementServicePortType.getPanelManagementSetting(getPanelManagementSettingRequest request) {
            // Same forwarding rule as every interface member here: the request wrapper goes to the
            // channel untouched, and the reply wrapper comes back untouched.
            return base.Channel.getPanelManagementSetting(request);
        }
        
        /// <summary>
        /// Same wrap, forward and unwrap steps as getPowerConsumption, with
        /// getPanelManagementSetting1 as the request body. The body object is not inspected, so
        /// whatever it holds goes to the channel as is.
        /// </summary>
        public getPanelManagementSettingResponse getPanelManagementSetting(sessionTokenType sessionHeader, getPanelManagementSetting getPanelManagementSetting1) {
            getPanelManagementSettingRequest inValue = new getPanelManagementSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPanelManagementSetting = getPanelManagementSetting1;
            getPanelManagementSettingResponse1 retVal = ((OutputManagementServicePortType)(this)).getPanelManagementSetting(inValue);
            // Only the body is handed back, and any other members of the envelope are dropped.
            // Code that needs the full envelope can use the async overload, which returns it
            // whole.
            return retVal.getPanelManagementSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPanelManagementSettingResponse1> OutputManagementServicePortType.getPanelManagementSettingAsync(getPanelManagementSettingRequest request) {
            return base.Channel.getPanelManagementSettingAsync(request);
        }
        
        /// <summary>
        /// The task's result is the getPanelManagementSettingResponse1 envelope, not the body the
        /// sync overload returns. Switching a caller between the two overloads means adding or
        /// removing the .getPanelManagementSettingResponse access.
        /// </summary>
        public System.Threading.Tasks.Task<getPanelManagementSettingResponse1> getPanelManagementSettingAsync(sessionTokenType sessionHeader, getPanelManagementSetting getPanelManagementSetting) {
            getPanelManagementSettingRequest inValue = new getPanelManagementSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPanelManagementSetting = getPanelManagementSetting;
            return ((OutputManagementServicePortType)(this)).getPanelManagementSettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setPanelManagementSettingResponse1 OutputManagementServicePortType.setPanelManagementSetting(setPanelManagementSettingRequest request) {
            // Gets and sets of the same setting go out as separate requests, and this class keeps
            // nothing linking them. Any check for a change made between a read and this write is
            // left to the caller or the service.
            return base.Channel.setPanelManagementSetting(request);
        }
        
        /// <summary>
        /// The caller's setPanelManagementSetting1 becomes the request body unvalidated. Null or
        /// unset members reach the serializer exactly as they are, and nothing here fills in
        /// defaults.
        /// </summary>
        public setPanelManagementSettingResponse setPanelManagementSetting(sessionTokenType sessionHeader, setPanelManagementSetting setPanelManagementSetting1) {
            setPanelManagementSettingRequest inValue = new setPanelManagementSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPanelManagementSetting = setPanelManagementSetting1;
            setPanelManagementSettingResponse1 retVal = ((OutputManagementServicePortType)(this)).setPanelManagementSetting(inValue);
            // The reply body is returned unexamined. Any status or result the service puts in it
            // has to be checked by the caller, because only transport errors and faults surface as
            // exceptions on this path.
            return retVal.setPanelManagementSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setPanelManagementSettingResponse1> OutputManagementServicePortType.setPanelManagementSettingAsync(setPanelManagementSettingRequest request) {
            return base.Channel.setPanelManagementSettingAsync(request);
        }
        
        /// <summary>
        /// Returns as soon as the request is handed to the channel. A caller should treat the
        /// setting as applied only once the task completes without an exception, not when this
        /// method returns.
        /// </summary>
        public System.Threading.Tasks.Task<setPanelManagementSettingResponse1> setPanelManagementSettingAsync(sessionTokenType sessionHeader, setPanelManagementSetting setPanelManagementSetting) {
            setPanelManagementSettingRequest inValue = new setPanelManagementSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPanelManagementSetting = setPanelManagementSetting;
            // The request object stays referenced by the pending call until the task ends.
            // Building a new one on every call keeps later calls from touching it.
            return ((OutputManagementServicePortType)(this)).setPanelManagementSettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllEmbeddedApplicationInfoResponse1 OutputManagementServicePortType.getAllEmbeddedApplicationInfo(getAllEmbeddedApplicationInfoRequest request) {
            // Pure pass-through. Any change to how requests are sent belongs in the binding or the
            // channel, because this member adds no behavior of its own.
            return base.Channel.getAllEmbeddedApplicationInfo(request);
        }
        
        /// <summary>
        /// Passing null for the body just puts null into the request. Nothing here substitutes an
        /// empty object, so the outcome then depends on serialization and the service.
        /// </summary>
        public getAllEmbeddedApplicationInfoResponse getAllEmbeddedApplicationInfo(sessionTokenType sessionHeader, getAllEmbeddedApplicationInfo getAllEmbeddedApplicationInfo1) {
            getAllEmbeddedApplicationInfoRequest inValue = new getAllEmbeddedApplicationInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllEmbeddedApplicationInfo = getAllEmbeddedApplicationInfo1;
            getAllEmbeddedApplicationInfoResponse1 retVal = ((OutputManagementServicePortType)(this)).getAllEmbeddedApplicationInfo(inValue);
            // Callers of this overload never see the getAllEmbeddedApplicationInfoResponse1
            // envelope, only the body it carries.
            return retVal.getAllEmbeddedApplicationInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllEmbeddedApplicationInfoResponse1> OutputManagementServicePortType.getAllEmbeddedApplicationInfoAsync(getAllEmbeddedApplicationInfoRequest request) {
            return base.Channel.getAllEmbeddedApplicationInfoAsync(request);
        }
        
        /// <summary>
        /// Hands back the envelope task. Awaiting it and then reading
        /// .getAllEmbeddedApplicationInfoResponse gives the same value the sync overload would
        /// return.
        /// </summary>
        public System.Threading.Tasks.Task<getAllEmbeddedApplicationInfoResponse1> getAllEmbeddedApplicationInfoAsync(sessionTokenType sessionHeader, getAllEmbeddedApplicationInfo getAllEmbeddedApplicationInfo) {
            getAllEmbeddedApplicationInfoRequest inValue = new getAllEmbeddedApplicationInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllEmbeddedApplicationInfo = getAllEmbeddedApplicationInfo;
            return ((OutputManagementServicePortType)(this)).getAllEmbeddedApplicationInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getEnableFunctionsResponse1 OutputManagementServicePortType.getEnableFunctions(getEnableFunctionsRequest request) {
            // Blocks until the channel returns the getEnableFunctionsResponse1 envelope. Any
            // exception from the channel reaches the sync overload below unchanged.
            return base.Channel.getEnableFunctions(request);
        }
        
        /// <summary>
        /// Same three steps as the other sync overloads, applied to getEnableFunctions. Token and
        /// body are forwarded together in one request, so both must be ready before the call.
        /// </summary>
        public getEnableFunctionsResponse getEnableFunctions(sessionTokenType sessionHeader, getEnableFunctions getEnableFunctions1) {
            getEnableFunctionsRequest inValue = new getEnableFunctionsRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getEnableFunctions = getEnableFunctions1;
            getEnableFunctionsResponse1 retVal = ((OutputManagementServicePortType)(this)).getEnableFunctions(inValue);
            // A null envelope makes this line throw. A null body is passed through as a null
            // result.
            return retVal.getEnableFunctionsResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getEnableFunctionsResponse1> OutputManagementServicePortType.getEnableFunctionsAsync(getEnableFunctionsRequest request) {
            return base.Channel.getEnableFunctionsAsync(request);
        }
        
        /// <summary>
        /// Unlike the sync overload, this one returns the task of the envelope. Nothing runs
        /// between the channel's completion and the caller's continuation.
        /// </summary>
        public System.Threading.Tasks.Task<getEnableFunctionsResponse1> getEnableFunctionsAsync(sessionTokenType sessionHeader, getEnableFunctions getEnableFunctions) {
            getEnableFunctionsRequest inValue = new getEnableFunctionsRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getEnableFunctions = getEnableFunctions;
            return ((OutputManagementServicePortType)(this)).getEnableFunctionsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setEnableFunctionsResponse1 OutputManagementServicePortType.setEnableFunctions(setEnableFunctionsRequest request) {
            // The set request for the enabled functions goes to the channel untouched, like every
            // other interface member.
            return base.Channel.setEnableFunctions(request);
        }
        
        /// <summary>
        /// Wraps setEnableFunctions1 as the body. Nothing here compares it with an earlier
        /// getEnableFunctions result, so a read-modify-write from the caller's side has no conflict
        /// check in this class.
        /// </summary>
        public setEnableFunctionsResponse setEnableFunctions(sessionTokenType sessionHeader, setEnableFunctions setEnableFunctions1) {
            setEnableFunctionsRequest inValue = new setEnableFunctionsRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setEnableFunctions = setEnableFunctions1;
            setEnableFunctionsResponse1 retVal = ((OutputManagementServicePortType)(this)).setEnableFunctions(inValue);
            // Returns only the reply body. Success or failure reported inside that body is not
            // turned into an exception here.
            return retVal.setEnableFunctionsResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setEnableFunctionsResponse1> OutputManagementServicePortType.setEnableFunctionsAsync(setEnableFunctionsRequest request) {
            return base.Channel.setEnableFunctionsAsync(request);
        }
        
        /// <summary>
        /// The change should be treated as applied only after the returned task completes without
        /// error. An exception from the channel may surface through the task.
        /// </summary>
        public System.Threading.Tasks.Task<setEnableFunctionsResponse1> setEnableFunctionsAsync(sessionTokenType sessionHeader, setEnableFunctions setEnableFunctions) {
            setEnableFunctionsRequest inValue = new setEnableFunctionsRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setEnableFunctions = setEnableFunctions;
            return ((OutputManagementServicePortType)(this)).setEnableFunctionsAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getHomeScreenFileListResponse1 OutputManagementServicePortType.getHomeScreenFileList(getHomeScreenFileListRequest request) {
            // Pass-through for the home screen file list request. The reply wrapper is returned
            // without filtering or paging.
            return base.Channel.getHomeScreenFileList(request);
        }
        
        /// <summary>
        /// Returns whatever getHomeScreenFileListResponse the service sends back. An empty list and
        /// a null body are both passed on as received.
        /// </summary>
        public getHomeScreenFileListResponse getHomeScreenFileList(sessionTokenType sessionHeader, getHomeScreenFileList getHomeScreenFileList1) {
            getHomeScreenFileListRequest inValue = new getHomeScreenFileListRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHomeScreenFileList = getHomeScreenFileList1;
            getHomeScreenFileListResponse1 retVal = ((OutputManagementServicePortType)(this)).getHomeScreenFileList(inValue);
            return retVal.getHomeScreenFileListResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getHomeScreenFileListResponse1> OutputManagementServicePortType.getHomeScreenFileListAsync(getHomeScreenFileListRequest request) {
            return base.Channel.getHomeScreenFileListAsync(request);
        }
        
        /// <summary>
        /// Async form of the list request. The result is the getHomeScreenFileListResponse1
        /// envelope, which the caller unwraps.
        /// </summary>
        public System.Threading.Tasks.Task<getHomeScreenFileListResponse1> getHomeScreenFileListAsync(sessionTokenType sessionHeader, getHomeScreenFileList getHomeScreenFileList) {
            getHomeScreenFileListRequest inValue = new getHomeScreenFileListRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHomeScreenFileList = getHomeScreenFileList;
            return ((OutputManagementServicePortType)(this)).getHomeScreenFileListAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        importHomeScreenFileResponse1 OutputManagementServicePortType.importHomeScreenFile(importHomeScreenFileRequest request) {
            // The import request, with whatever content its body holds, is forwarded in a single
            // call. There is no chunking or progress reporting in this class.
            return base.Channel.importHomeScreenFile(request);
        }
        
        /// <summary>
        /// Wraps importHomeScreenFile1 unvalidated. Names, content and sizes are not checked before
        /// sending, so any rejection comes back from the service or the binding as an exception or
        /// inside the reply.
        /// </summary>
        public importHomeScreenFileResponse importHomeScreenFile(sessionTokenType sessionHeader, importHomeScreenFile importHomeScreenFile1) {
            importHomeScreenFileRequest inValue = new importHomeScreenFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importHomeScreenFile = importHomeScreenFile1;
            importHomeScreenFileResponse1 retVal = ((OutputManagementServicePortType)(this)).importHomeScreenFile(inValue);
            return retVal.importHomeScreenFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<importHomeScreenFileResponse1> OutputManagementServicePortType.importHomeScreenFileAsync(importHomeScreenFileRequest request) {
            return base.Channel.importHomeScreenFileAsync(request);
        }
        
        /// <summary>
        /// Builds the import request and returns the channel's task. The request object must not be
        /// reused by the caller while the task is pending.
        /// </summary>
        public System.Threading.Tasks.Task<importHomeScreenFileResponse1> importHomeScreenFileAsync(sessionTokenType sessionHeader, importHomeScreenFile importHomeScreenFile) {
            importHomeScreenFileRequest inValue = new importHomeScreenFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importHomeScreenFile = importHomeScreenFile;
            return ((OutputManagementServicePortType)(this)).importHomeScreenFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        exportHomeScreenFileResponse1 OutputManagementServicePortType.exportHomeScreenFile(exportHomeScreenFileRequest request) {
            return base.Channel.exportHomeScreenFile(request);
        }
        
        /// <summary>
        /// Blocks for the whole round trip, including however long the service takes to produce the
        /// export. A reply arriving after the binding's timeout makes this throw TimeoutException
        /// instead of returning.
        /// </summary>
        public exportHomeScreenFileResponse exportHomeScreenFile(sessionTokenType sessionHeader, exportHomeScreenFile exportHomeScreenFile1) {
            exportHomeScreenFileRequest inValue = new exportHomeScreenFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportHomeScreenFile = exportHomeScreenFile1;
            exportHomeScreenFileResponse1 retVal = ((OutputManagementServicePortType)(this)).exportHomeScreenFile(inValue);
            // The exported data is returned inside the body object. This method doesn't read,
            // store or write it anywhere.
            return retVal.exportHomeScreenFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<exportHomeScreenFileResponse1> OutputManagementServicePortType.exportHomeScreenFileAsync(exportHomeScreenFileRequest request) {
            return base.Channel.exportHomeScreenFileAsync(request);
        }
        
        /// <summary>
        /// Async export. Awaiting the task and reading .exportHomeScreenFileResponse gives the same
        /// body as the sync overload.
        /// </summary>
        public System.Threading.Tasks.Task<exportHomeScreenFileResponse1> exportHomeScreenFileAsync(sessionTokenType sessionHeader, exportHomeScreenFile exportHomeScreenFile) {
            exportHomeScreenFileRequest inValue = new exportHomeScreenFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportHomeScreenFile = exportHomeScreenFile;
            return ((OutputManagementServicePortType)(this)).exportHomeScreenFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteHomeScreenFileResponse1 OutputManagementServicePortType.deleteHomeScreenFile(deleteHomeScreenFileRequest request) {
            return base.Channel.deleteHomeScreenFile(request);
        }
        
        /// <summary>
        /// Each call sends exactly one delete request. Retrying after a timeout sends it again, and
        /// whether a repeated delete is harmless is up to the service.
        /// </summary>
        public deleteHomeScreenFileResponse deleteHomeScreenFile(sessionTokenType sessionHeader, deleteHomeScreenFile deleteHomeScreenFile1) {
            deleteHomeScreenFileRequest inValue = new deleteHomeScreenFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteHomeScreenFile = deleteHomeScreenFile1;
            deleteHomeScreenFileResponse1 retVal = ((OutputManagementServicePortType)(this)).deleteHomeScreenFile(inValue);
            // The body of the delete reply is returned unexamined. A reported failure inside it
            // does not raise an exception here.
            return retVal.deleteHomeScreenFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<deleteHomeScreenFileResponse1> OutputManagementServicePortType.deleteHomeScreenFileAsync(deleteHomeScreenFileRequest request) {
            return base.Channel.deleteHomeScreenFileAsync(request);
        }
        
        /// <summary>
        /// The delete is in flight once this returns. Only the task's completion tells the caller
        /// the service has answered.
        /// </summary>
        public System.Threading.Tasks.Task<deleteHomeScreenFileResponse1> deleteHomeScreenFileAsync(sessionTokenType sessionHeader, deleteHomeScreenFile deleteHomeScreenFile) {
            deleteHomeScreenFileRequest inValue = new deleteHomeScreenFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteHomeScreenFile = deleteHomeScreenFile;
            return ((OutputManagementServicePortType)(this)).deleteHomeScreenFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getSharedHomeSettingResponse1 OutputManagementServicePortType.getSharedHomeSetting(getSharedHomeSettingRequest request) {
            return base.Channel.getSharedHomeSetting(request);
        }
        
        /// <summary>
        /// Same pattern as the other getters: wrap the token and getSharedHomeSetting1, call the
        /// interface member, and return the body of the reply.
        /// </summary>
        public getSharedHomeSettingResponse getSharedHomeSetting(sessionTokenType sessionHeader, getSharedHomeSetting getSharedHomeSetting1) {
            getSharedHomeSettingRequest inValue = new getSharedHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getSharedHomeSetting = getSharedHomeSetting1;
            getSharedHomeSettingResponse1 retVal = ((OutputManagementServicePortType)(this)).getSharedHomeSetting(inValue);
            return retVal.getSharedHomeSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getSharedHomeSettingResponse1> OutputManagementServicePortType.getSharedHomeSettingAsync(getSharedHomeSettingRequest request) {
            return base.Channel.getSharedHomeSettingAsync(request);
        }
        
        /// <summary>
        /// Returns the getSharedHomeSettingResponse1 envelope task without unwrapping it.
        /// </summary>
        public System.Threading.Tasks.Task<getSharedHomeSettingResponse1> getSharedHomeSettingAsync(sessionTokenType sessionHeader, getSharedHomeSetting getSharedHomeSetting) {
            getSharedHomeSettingRequest inValue = new getSharedHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getSharedHomeSetting = getSharedHomeSetting;
            return ((OutputManagementServicePortType)(this)).getSharedHomeSettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setSharedHomeSettingResponse1 OutputManagementServicePortType.setSharedHomeSetting(setSharedHomeSettingRequest request) {
            return base.Channel.setSharedHomeSetting(request);
        }
        
        /// <summary>
        /// Forwards setSharedHomeSetting1 as is. This class holds no cached copy of the shared home
        /// setting, so nothing local needs updating after a successful set.
        /// </summary>
        public setSharedHomeSettingResponse setSharedHomeSetting(sessionTokenType sessionHeader, setSharedHomeSetting setSharedHomeSetting1) {
            setSharedHomeSettingRequest inValue = new setSharedHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setSharedHomeSetting = setSharedHomeSetting1;
            setSharedHomeSettingResponse1 retVal = ((OutputManagementServicePortType)(this)).setSharedHomeSetting(inValue);
            return retVal.setSharedHomeSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setSharedHomeSettingResponse1> OutputManagementServicePortType.setSharedHomeSettingAsync(setSharedHomeSettingRequest request) {
            return base.Channel.setSharedHomeSettingAsync(request);
        }
        
        /// <summary>
        /// Async set. Callers should await the task before relying on the new shared setting, since
        /// this method returns before the service replies.
        /// </summary>
        public System.Threading.Tasks.Task<setSharedHomeSettingResponse1> setSharedHomeSettingAsync(sessionTokenType sessionHeader, setSharedHomeSetting setSharedHomeSetting) {
            setSharedHomeSettingRequest inValue = new setSharedHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setSharedHomeSetting = setSharedHomeSetting;
            return ((OutputManagementServicePortType)(this)).setSharedHomeSettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        importProjectCodeInfoFileResponse1 OutputManagementServicePortType.importProjectCodeInfoFile(importProjectCodeInfoFileRequest request) {
            return base.Channel.importProjectCodeInfoFile(request);
        }
        
        /// <summary>
        /// Sends the project code import in one request and blocks until the reply or a timeout. No
        /// part of the body is checked before it goes out.
        /// </summary>
        public importProjectCodeInfoFileResponse importProjectCodeInfoFile(sessionTokenType sessionHeader, importProjectCodeInfoFile importProjectCodeInfoFile1) {
            importProjectCodeInfoFileRequest inValue = new importProjectCodeInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importProjectCodeInfoFile = importProjectCodeInfoFile1;
            importProjectCodeInfoFileResponse1 retVal = ((OutputManagementServicePortType)(this)).importProjectCodeInfoFile(inValue);
            return retVal.importProjectCodeInfoFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<importProjectCodeInfoFileResponse1> OutputManagementServicePortType.importProjectCodeInfoFileAsync(importProjectCodeInfoFileRequest request) {
            return base.Channel.importProjectCodeInfoFileAsync(request);
        }
        
        /// <summary>
        /// The async import follows the same build-then-forward order. The task's result is the
        /// envelope, not the body.
        /// </summary>
        public System.Threading.Tasks.Task<importProjectCodeInfoFileResponse1> importProjectCodeInfoFileAsync(sessionTokenType sessionHeader, importProjectCodeInfoFile importProjectCodeInfoFile) {
            importProjectCodeInfoFileRequest inValue = new importProjectCodeInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importProjectCodeInfoFile = importProjectCodeInfoFile;
            return ((OutputManagementServicePortType)(this)).importProjectCodeInfoFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        exportProjectCodeInfoFileResponse1 OutputManagementServicePortType.exportProjectCodeInfoFile(exportProjectCodeInfoFileRequest request) {
            return base.Channel.exportProjectCodeInfoFile(request);
        }
        
        /// <summary>
        /// Returns the export reply's body. Nothing is written locally, so saving the exported data
        /// is the caller's job.
        /// </summary>
        public exportProjectCodeInfoFileResponse exportProjectCodeInfoFile(sessionTokenType sessionHeader, exportProjectCodeInfoFile exportProjectCodeInfoFile1) {
            exportProjectCodeInfoFileRequest inValue = new exportProjectCodeInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportProjectCodeInfoFile = exportProjectCodeInfoFile1;
            exportProjectCodeInfoFileResponse1 retVal = ((OutputManagementServicePortType)(this)).exportProjectCodeInfoFile(inValue);
            return retVal.exportProjectCodeInfoFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<exportProjectCodeInfoFileResponse1> OutputManagementServicePortType.exportProjectCodeInfoFileAsync(exportProjectCodeInfoFileRequest request) {
            return base.Channel.exportProjectCodeInfoFileAsync(request);
        }
        
        /// <summary>
        /// Async export of project code info. The caller unwraps .exportProjectCodeInfoResponse
        /// after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<exportProjectCodeInfoFileResponse1> exportProjectCodeInfoFileAsync(sessionTokenType sessionHeader, exportProjectCodeInfoFile exportProjectCodeInfoFile) {
            exportProjectCodeInfoFileRequest inValue = new exportProjectCodeInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportProjectCodeInfoFile = exportProjectCodeInfoFile;
            return ((OutputManagementServicePortType)(this)).exportProjectCodeInfoFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createProjectCodeInfoResponse1 OutputManagementServicePortType.createProjectCodeInfo(createProjectCodeInfoRequest request) {
            return base.Channel.createProjectCodeInfo(request);
        }
        
        /// <summary>
        /// createProjectCodeInfo1 is sent once per call. Calling again with the same body sends a
        /// second create request, and duplicates are not detected here.
        /// </summary>
        public createProjectCodeInfoResponse createProjectCodeInfo(sessionTokenType sessionHeader, createProjectCodeInfo createProjectCodeInfo1) {
            createProjectCodeInfoRequest inValue = new createProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createProjectCodeInfo = createProjectCodeInfo1;
            createProjectCodeInfoResponse1 retVal = ((OutputManagementServicePortType)(this)).createProjectCodeInfo(inValue);
            // The body of the create reply is returned as received. Any identifier or status it
            // carries must be read by the caller.
            return retVal.createProjectCodeInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createProjectCodeInfoResponse1> OutputManagementServicePortType.createProjectCodeInfoAsync(createProjectCodeInfoRequest request) {
            return base.Channel.createProjectCodeInfoAsync(request);
        }
        
        /// <summary>
        /// Async create. The request is complete before the call is handed off, and the task yields
        /// the createProjectCodeInfoResponse1 envelope.
        /// </summary>
        public System.Threading.Tasks.Task<createProjectCodeInfoResponse1> createProjectCodeInfoAsync(sessionTokenType sessionHeader, createProjectCodeInfo createProjectCodeInfo) {
            createProjectCodeInfoRequest inValue = new createProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createProjectCodeInfo = createProjectCodeInfo;
            return ((OutputManagementServicePortType)(this)).createProjectCodeInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getProjectCodeInfoResponse1 OutputManagementServicePortType.getProjectCodeInfo(getProjectCodeInfoRequest request) {
            return base.Channel.getProjectCodeInfo(request);
        }
        
        /// <summary>
        /// Unlike the other operations, the body here is a plain string[], not a dedicated body
        /// type, so the array goes straight into the request's getProjectCodeInfo member. An empty
        /// array and null are both forwarded unchanged, and what each means is decided by the
        /// service.
        /// </summary>
        public getProjectCodeInfoResponse getProjectCodeInfo(sessionTokenType sessionHeader, string[] getProjectCodeInfo1) {
            getProjectCodeInfoRequest inValue = new getProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getProjectCodeInfo = getProjectCodeInfo1;
            getProjectCodeInfoResponse1 retVal = ((OutputManagementServicePortType)(this)).getProjectCodeInfo(inValue);
            // The reply body is returned as is. This method doesn't match its entries against the
            // strings that were sent.
            return retVal.getProjectCodeInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getProjectCodeInfoResponse1> OutputManagementServicePortType.getProjectCodeInfoAsync(getProjectCodeInfoRequest request) {
            return base.Channel.getProjectCodeInfoAsync(request);
        }
        
        /// <summary>
        /// Async form taking the same string[]. The array is placed in the request without any
        /// check on its length or contents.
        /// </summary>
        public System.Threading.Tasks.Task<getProjectCodeInfoResponse1> getProjectCodeInfoAsync(sessionTokenType sessionHeader, string[] getProjectCodeInfo) {
            getProjectCodeInfoRequest inValue = new getProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getProjectCodeInfo = getProjectCodeInfo;
            return ((OutputManagementServicePortType)(this)).getProjectCodeInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setProjectCodeInfoResponse1 OutputManagementServicePortType.setProjectCodeInfo(setProjectCodeInfoRequest request) {
            return base.Channel.setProjectCodeInfo(request);
        }
        
        /// <summary>
        /// Wraps setProjectCodeInfo1 unvalidated and blocks until the reply. Concurrent sets from
        /// different callers are not ordered by this class.
        /// </summary>
        public setProjectCodeInfoResponse setProjectCodeInfo(sessionTokenType sessionHeader, setProjectCodeInfo setProjectCodeInfo1) {
            setProjectCodeInfoRequest inValue = new setProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setProjectCodeInfo = setProjectCodeInfo1;
            setProjectCodeInfoResponse1 retVal = ((OutputManagementServicePortType)(this)).setProjectCodeInfo(inValue);
            return retVal.setProjectCodeInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setProjectCodeInfoResponse1> OutputManagementServicePortType.setProjectCodeInfoAsync(setProjectCodeInfoRequest request) {
            return base.Channel.setProjectCodeInfoAsync(request);
        }
        
        /// <summary>
        /// Async set. The change should be treated as applied only once the task completes without
        /// an exception.
        /// </summary>
        public System.Threading.Tasks.Task<setProjectCodeInfoResponse1> setProjectCodeInfoAsync(sessionTokenType sessionHeader, setProjectCodeInfo setProjectCodeInfo) {
            setProjectCodeInfoRequest inValue = new setProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setProjectCodeInfo = setProjectCodeInfo;
            return ((OutputManagementServicePortType)(this)).setProjectCodeInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteProjectCodeInfoResponse1 OutputManagementServicePortType.deleteProjectCodeInfo(deleteProjectCodeInfoRequest request) {
            return base.Channel.deleteProjectCodeInfo(request);
        }
        
        /// <summary>
        /// Sends one delete request per call. A retry after a timeout repeats it, and the effect of
        /// a second delete depends on the service.
        /// </summary>
        public deleteProjectCodeInfoResponse deleteProjectCodeInfo(sessionTokenType sessionHeader, deleteProjectCodeInfo deleteProjectCodeInfo1) {
            deleteProjectCodeInfoRequest inValue = new deleteProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteProjectCodeInfo = deleteProjectCodeInfo1;
            deleteProjectCodeInfoResponse1 retVal = ((OutputManagementServicePortType)(this)).deleteProjectCodeInfo(inValue);
            return retVal.deleteProjectCodeInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<deleteProjectCodeInfoResponse1> OutputManagementServicePortType.deleteProjectCodeInfoAsync(deleteProjectCodeInfoRequest request) {
            return base.Channel.deleteProjectCodeInfoAsync(request);
        }
        
        /// <summary>
        /// Async delete. The returned task yields the deleteProjectCodeInfoResponse1 envelope,
        /// which callers unwrap themselves.
        /// </summary>
        public System.Threading.Tasks.Task<deleteProjectCodeInfoResponse1> deleteProjectCodeInfoAsync(sessionTokenType sessionHeader, deleteProjectCodeInfo deleteProjectCodeInfo) {
            deleteProjectCodeInfoRequest inValue = new deleteProjectCodeInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteProjectCodeInfo = deleteProjectCodeInfo;
            return ((OutputManagementServicePortType)(this)).deleteProjectCodeInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getHomeButtonResponse1 OutputManagementServicePortType.getHomeButton(getHomeButtonRequest request) {
            return base.Channel.getHomeButton(request);
        }
        
        /// <summary>
        /// Same wrap, forward and unwrap steps as the other getters, using getHomeButton1 as the
        /// body. The button data comes back unmodified in getHomeButtonResponse.
        /// </summary>
        public getHomeButtonResponse getHomeButton(sessionTokenType sessionHeader, getHomeButton getHomeButton1) {
            getHomeButtonRequest inValue = new getHomeButtonRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHomeButton = getHomeButton1;
            getHomeButtonResponse1 retVal = ((OutputManagementServicePortType)(this)).getHomeButton(inValue);
            return retVal.getHomeButtonResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getHomeButtonResponse1> OutputManagementServicePortType.getHomeButtonAsync(getHomeButtonRequest request) {
            return base.Channel.getHomeButtonAsync(request);
        }
        
        /// <summary>
        /// Returns the envelope task for the home button read. Nothing is cached between calls, so
        /// every call goes to the service.
        /// </summary>
        public System.Threading.Tasks.Task<getHomeButtonResponse1> getHomeButtonAsync(sessionTokenType sessionHeader, getHomeButton getHomeButton) {
            getHomeButtonRequest inValue = new getHomeButtonRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHomeButton = getHomeButton;
            return ((OutputManagementServicePortType)(this)).getHomeButtonAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setHomeButtonResponse1 OutputManagementServicePortType.setHomeButton(setHomeButtonRequest request) {
            return base.Channel.setHomeButton(request);
        }
        
        /// <summary>
        /// Sync setter for the home button, built the same way as the other setters. setHomeButton1
        /// is forwarded unvalidated, and only the reply body reaches the caller.
        /// </summary>
        public setHomeButtonResponse setHomeButton(sessionTokenType sessionHeader, setHomeButton setHomeButton1) {
            setHomeButtonRequest inValue = new setHomeButtonRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setHomeButton = setHomeButton1;
            setHomeButtonResponse1 retVal = ((OutputManagementServicePortType)(this)).setHomeButton(inValue);
            return retVal.setHomeButtonResponse;
        }
    }
}
