#pragma warning disable 1591

namespace quaravan.Solvimex.Connector.OpenPlatform
{
    using System.Xml.Serialization;
    
    
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType {
        
        /// <summary>
        /// Explicit implementation of the contract member, reachable only through an
        /// OutputManagementServicePortType reference; the EditorBrowsable Advanced attribute hides
        /// it from default IntelliSense lists so callers mostly see the two-argument overload
        /// instead.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getDepartmentUserListResponse1 OutputManagementServicePortType.getDepartmentUserList(getDepartmentUserListRequest request) {
            // Channel is the ClientBase proxy for the contract, so the wrapper, session header
            // included, is serialized and sent as is; communication errors and service faults
            // surface from this call.
            return this.Channel.getDepartmentUserList(request);
        }
        
        /// <summary>
        /// Builds the request wrapper from the header and body, sends it, and hands back only the
        /// inner body, so callers never handle the outer getDepartmentUserListResponse1 type.
        /// </summary>
        public getDepartmentUserListResponse getDepartmentUserList(sessionTokenType sessionHeader, getDepartmentUserList getDepartmentUserList1) {
            // A new wrapper is built per call, so nothing carries over between calls; null header
            // or body values are assigned unchanged, with no check in this method.
            getDepartmentUserListRequest request = new getDepartmentUserListRequest();
            request.sessionHeader = sessionHeader;
            request.getDepartmentUserList = getDepartmentUserList1;
            // The cast is needed because the wrapper-taking member is an explicit interface
            // implementation: the class itself has no one-argument getDepartmentUserList, so the
            // call would not compile without it. If the channel handed back a null wrapper,
            // reading getDepartmentUserListResponse would throw NullReferenceException.
            return ((OutputManagementServicePortType)(this)).getDepartmentUserList(request).getDepartmentUserListResponse;
        }
        
        /// <summary>
        /// Asynchronous contract member, hidden from default IntelliSense like its synchronous
        /// pair; it returns the channel's task directly, adding no continuation or unwrapping.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getDepartmentUserListResponse1> OutputManagementServicePortType.getDepartmentUserListAsync(getDepartmentUserListRequest request) {
            return this.Channel.getDepartmentUserListAsync(request);
        }
        
        /// <summary>
        /// Unlike the synchronous overload, this returns a task of the outer wrapper, so an
        /// awaiting caller reads getDepartmentUserListResponse from the result itself.
        /// </summary>
        public System.Threading.Tasks.Task<getDepartmentUserListResponse1> getDepartmentUserListAsync(sessionTokenType sessionHeader, getDepartmentUserList getDepartmentUserList) {
            getDepartmentUserListRequest request = new getDepartmentUserListRequest();
            request.sessionHeader = sessionHeader;
            request.getDepartmentUserList = getDepartmentUserList;
            // Goes through the same interface cast as the synchronous path; the task is returned
            // unawaited, so a fault it carries is observed only when the caller awaits or inspects
            // it.
            return ((OutputManagementServicePortType)(this)).getDepartmentUserListAsync(request);
        }
        
        /// <summary>
        /// Group listing follows the same shape as the department user list: this explicit member
        /// forwards the wrapper to the channel untouched.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getGroupListResponse1 OutputManagementServicePortType.getGroupList(getGroupListRequest request) {
            return this.Channel.getGroupList(request);
        }
        
        /// <summary>
        /// Synchronous group listing: blocks until the reply arrives, then returns the
        /// getGroupListResponse body taken out of the getGroupListResponse1 wrapper.
        /// </summary>
        public getGroupListResponse getGroupList(sessionTokenType sessionHeader, getGroupList getGroupList1) {
            getGroupListRequest request = new getGroupListRequest();
            request.sessionHeader = sessionHeader;
            request.getGroupList = getGroupList1;
            // The interface cast reaches the explicit member above; without it the one-argument
            // call has no target on the class surface.
            return ((OutputManagementServicePortType)(this)).getGroupList(request).getGroupListResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getGroupListResponse1> OutputManagementServicePortType.getGroupListAsync(getGroupListRequest request) {
            return this.Channel.getGroupListAsync(request);
        }
        
        /// <summary>
        /// Returns Task of getGroupListResponse1, the outer wrapper; reading getGroupListResponse
        /// from the awaited value is left to the caller.
        /// </summary>
        public System.Threading.Tasks.Task<getGroupListResponse1> getGroupListAsync(sessionTokenType sessionHeader, getGroupList getGroupList) {
            getGroupListRequest request = new getGroupListRequest();
            request.sessionHeader = sessionHeader;
            request.getGroupList = getGroupList;
            return ((OutputManagementServicePortType)(this)).getGroupListAsync(request);
        }
        
        /// <summary>
        /// Explicit member for listing the users of a group, passing the wrapper straight to the
        /// channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getGroupUserListResponse1 OutputManagementServicePortType.getGroupUserList(getGroupUserListRequest request) {
            return this.Channel.getGroupUserList(request);
        }
        
        /// <summary>
        /// Copies the session header and getGroupUserList body into a fresh wrapper, sends it, and
        /// returns just the getGroupUserListResponse body.
        /// </summary>
        public getGroupUserListResponse getGroupUserList(sessionTokenType sessionHeader, getGroupUserList getGroupUserList1) {
            getGroupUserListRequest request = new getGroupUserListRequest();
            request.sessionHeader = sessionHeader;
            request.getGroupUserList = getGroupUserList1;
            return ((OutputManagementServicePortType)(this)).getGroupUserList(request).getGroupUserListResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getGroupUserListResponse1> OutputManagementServicePortType.getGroupUserListAsync(getGroupUserListRequest request) {
            return this.Channel.getGroupUserListAsync(request);
        }
        
        /// <summary>
        /// Asynchronous counterpart; the caller unwraps getGroupUserListResponse from the awaited
        /// getGroupUserListResponse1.
        /// </summary>
        public System.Threading.Tasks.Task<getGroupUserListResponse1> getGroupUserListAsync(sessionTokenType sessionHeader, getGroupUserList getGroupUserList) {
            getGroupUserListRequest request = new getGroupUserListRequest();
            request.sessionHeader = sessionHeader;
            request.getGroupUserList = getGroupUserList;
            return ((OutputManagementServicePortType)(this)).getGroupUserListAsync(request);
        }
        
        /// <summary>
        /// Explicit member behind createUser; whatever wrapper arrives is sent unchanged, so any
        /// validation of the new user's data happens elsewhere.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createUserResponse1 OutputManagementServicePortType.createUser(createUserRequest request) {
            return this.Channel.createUser(request);
        }
        
        /// <summary>
        /// Synchronous createUser returns the service's createUserResponse body once the reply
        /// arrives; a service fault is raised from the channel call rather than returned as a
        /// value.
        /// </summary>
        public createUserResponse createUser(sessionTokenType sessionHeader, createUser createUser1) {
            createUserRequest request = new createUserRequest();
            request.sessionHeader = sessionHeader;
            request.createUser = createUser1;
            // Reads createUserResponse from the createUserResponse1 wrapper that the explicit
            // member returns.
            return ((OutputManagementServicePortType)(this)).createUser(request).createUserResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createUserResponse1> OutputManagementServicePortType.createUserAsync(createUserRequest request) {
            return this.Channel.createUserAsync(request);
        }
        
        /// <summary>
        /// Starts createUser without blocking and returns the wrapper task; because the task is not
        /// awaited here, a caller that never awaits it never observes its outcome.
        /// </summary>
        public System.Threading.Tasks.Task<createUserResponse1> createUserAsync(sessionTokenType sessionHeader, createUser createUser) {
            createUserRequest request = new createUserRequest();
            request.sessionHeader = sessionHeader;
            request.createUser = createUser;
            return ((OutputManagementServicePortType)(this)).createUserAsync(request);
        }
        
        /// <summary>
        /// Explicit member behind deleteUser, forwarding the request wrapper to the channel as it
        /// stands.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteUserResponse1 OutputManagementServicePortType.deleteUser(deleteUserRequest request) {
            return this.Channel.deleteUser(request);
        }
        
        /// <summary>
        /// Sends the session header and deleteUser body, then returns the unwrapped
        /// deleteUserResponse; the method adds no retry, so a failed call surfaces to the caller
        /// once.
        /// </summary>
        public deleteUserResponse deleteUser(sessionTokenType sessionHeader, deleteUser deleteUser1) {
            deleteUserRequest request = new deleteUserRequest();
            request.sessionHeader = sessionHeader;
            request.deleteUser = deleteUser1;
            return ((OutputManagementServicePortType)(this)).deleteUser(request).deleteUserResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<deleteUserResponse1> OutputManagementServicePortType.deleteUserAsync(deleteUserRequest request) {
            return this.Channel.deleteUserAsync(request);
        }
        
        /// <summary>
        /// Asynchronous deleteUser: returns the deleteUserResponse1 task, leaving unwrapping to the
        /// caller.
        /// </summary>
        public System.Threading.Tasks.Task<deleteUserResponse1> deleteUserAsync(sessionTokenType sessionHeader, deleteUser deleteUser) {
            deleteUserRequest request = new deleteUserRequest();
            request.sessionHeader = sessionHeader;
            request.deleteUser = deleteUser;
            return ((OutputManagementServicePortType)(this)).deleteUserAsync(request);
        }
        
        /// <summary>
        /// Explicit member for reading user information; the wrapper's getUserInfo field carries a
        /// string array rather than a dedicated body object.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getUserInfoResponse1 OutputManagementServicePortType.getUserInfo(getUserInfoRequest request) {
            return this.Channel.getUserInfo(request);
        }
        
        /// <summary>
        /// Here the body is a plain string array, stored in the wrapper as the whole getUserInfo
        /// element; null or empty arrays pass through this method unchecked.
        /// </summary>
        public getUserInfoResponse getUserInfo(sessionTokenType sessionHeader, string[] getUserInfo1) {
            getUserInfoRequest request = new getUserInfoRequest();
            request.sessionHeader = sessionHeader;
            request.getUserInfo = getUserInfo1;
            // Returns the getUserInfoResponse body taken from getUserInfoResponse1.
            return ((OutputManagementServicePortType)(this)).getUserInfo(request).getUserInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getUserInfoResponse1> OutputManagementServicePortType.getUserInfoAsync(getUserInfoRequest request) {
            return this.Channel.getUserInfoAsync(request);
        }
        
        /// <summary>
        /// Asynchronous overload that also takes the bare string array; its result is the
        /// getUserInfoResponse1 wrapper task.
        /// </summary>
        public System.Threading.Tasks.Task<getUserInfoResponse1> getUserInfoAsync(sessionTokenType sessionHeader, string[] getUserInfo) {
            getUserInfoRequest request = new getUserInfoRequest();
            request.sessionHeader = sessionHeader;
            request.getUserInfo = getUserInfo;
            return ((OutputManagementServicePortType)(this)).getUserInfoAsync(request);
        }
        
        /// <summary>
        /// Explicit member that forwards user-information updates to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setUserInfoResponse1 OutputManagementServicePortType.setUserInfo(setUserInfoRequest request) {
            return this.Channel.setUserInfo(request);
        }
        
        /// <summary>
        /// Wraps the session header and setUserInfo body, sends them, and returns the
        /// setUserInfoResponse body.
        /// </summary>
        public setUserInfoResponse setUserInfo(sessionTokenType sessionHeader, setUserInfo setUserInfo1) {
            setUserInfoRequest request = new setUserInfoRequest();
            request.sessionHeader = sessionHeader;
            request.setUserInfo = setUserInfo1;
            return ((OutputManagementServicePortType)(this)).setUserInfo(request).setUserInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setUserInfoResponse1> OutputManagementServicePortType.setUserInfoAsync(setUserInfoRequest request) {
            return this.Channel.setUserInfoAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setUserInfo; callers read setUserInfoResponse from the awaited wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<setUserInfoResponse1> setUserInfoAsync(sessionTokenType sessionHeader, setUserInfo setUserInfo) {
            setUserInfoRequest request = new setUserInfoRequest();
            request.sessionHeader = sessionHeader;
            request.setUserInfo = setUserInfo;
            return ((OutputManagementServicePortType)(this)).setUserInfoAsync(request);
        }
        
        /// <summary>
        /// Explicit member for reading quotas, sending the wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllQuotaResponse1 OutputManagementServicePortType.getAllQuota(getAllQuotaRequest request) {
            return this.Channel.getAllQuota(request);
        }
        
        /// <summary>
        /// Synchronous getAllQuota: builds getAllQuotaRequest from header and body, then returns
        /// only getAllQuotaResponse.
        /// </summary>
        public getAllQuotaResponse getAllQuota(sessionTokenType sessionHeader, getAllQuota getAllQuota1) {
            getAllQuotaRequest request = new getAllQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.getAllQuota = getAllQuota1;
            return ((OutputManagementServicePortType)(this)).getAllQuota(request).getAllQuotaResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllQuotaResponse1> OutputManagementServicePortType.getAllQuotaAsync(getAllQuotaRequest request) {
            return this.Channel.getAllQuotaAsync(request);
        }
        
        /// <summary>
        /// Task of getAllQuotaResponse1, the outer wrapper, returned straight from the explicit
        /// member.
        /// </summary>
        public System.Threading.Tasks.Task<getAllQuotaResponse1> getAllQuotaAsync(sessionTokenType sessionHeader, getAllQuota getAllQuota) {
            getAllQuotaRequest request = new getAllQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.getAllQuota = getAllQuota;
            return ((OutputManagementServicePortType)(this)).getAllQuotaAsync(request);
        }
        
        /// <summary>
        /// Explicit member that passes setAllQuota requests to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setAllQuotaResponse1 OutputManagementServicePortType.setAllQuota(setAllQuotaRequest request) {
            return this.Channel.setAllQuota(request);
        }
        
        /// <summary>
        /// Sends the setAllQuota body with the session header and returns the setAllQuotaResponse
        /// body from the setAllQuotaResponse1 wrapper.
        /// </summary>
        public setAllQuotaResponse setAllQuota(sessionTokenType sessionHeader, setAllQuota setAllQuota1) {
            setAllQuotaRequest request = new setAllQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.setAllQuota = setAllQuota1;
            return ((OutputManagementServicePortType)(this)).setAllQuota(request).setAllQuotaResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setAllQuotaResponse1> OutputManagementServicePortType.setAllQuotaAsync(setAllQuotaRequest request) {
            return this.Channel.setAllQuotaAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setAllQuota; the wrapper task is returned without awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<setAllQuotaResponse1> setAllQuotaAsync(sessionTokenType sessionHeader, setAllQuota setAllQuota) {
            setAllQuotaRequest request = new setAllQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.setAllQuota = setAllQuota;
            return ((OutputManagementServicePortType)(this)).setAllQuotaAsync(request);
        }
        
        /// <summary>
        /// Explicit member for job-quota reads, forwarding the wrapper as is.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getJobQuotaResponse1 OutputManagementServicePortType.getJobQuota(getJobQuotaRequest request) {
            return this.Channel.getJobQuota(request);
        }
        
        /// <summary>
        /// Returns the getJobQuotaResponse body after a blocking round trip through the explicit
        /// member.
        /// </summary>
        public getJobQuotaResponse getJobQuota(sessionTokenType sessionHeader, getJobQuota getJobQuota1) {
            getJobQuotaRequest request = new getJobQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.getJobQuota = getJobQuota1;
            return ((OutputManagementServicePortType)(this)).getJobQuota(request).getJobQuotaResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getJobQuotaResponse1> OutputManagementServicePortType.getJobQuotaAsync(getJobQuotaRequest request) {
            return this.Channel.getJobQuotaAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getJobQuota, yielding the getJobQuotaResponse1 wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<getJobQuotaResponse1> getJobQuotaAsync(sessionTokenType sessionHeader, getJobQuota getJobQuota) {
            getJobQuotaRequest request = new getJobQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.getJobQuota = getJobQuota;
            return ((OutputManagementServicePortType)(this)).getJobQuotaAsync(request);
        }
        
        /// <summary>
        /// Explicit member for job-quota writes, sending the wrapper to the channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setJobQuotaResponse1 OutputManagementServicePortType.setJobQuota(setJobQuotaRequest request) {
            return this.Channel.setJobQuota(request);
        }
        
        /// <summary>
        /// Packs header and setJobQuota body, sends them, and unwraps setJobQuotaResponse.
        /// </summary>
        public setJobQuotaResponse setJobQuota(sessionTokenType sessionHeader, setJobQuota setJobQuota1) {
            setJobQuotaRequest request = new setJobQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.setJobQuota = setJobQuota1;
            return ((OutputManagementServicePortType)(this)).setJobQuota(request).setJobQuotaResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setJobQuotaResponse1> OutputManagementServicePortType.setJobQuotaAsync(setJobQuotaRequest request) {
            return this.Channel.setJobQuotaAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setJobQuota; the caller reads setJobQuotaResponse from the result.
        /// </summary>
        public System.Threading.Tasks.Task<setJobQuotaResponse1> setJobQuotaAsync(sessionTokenType sessionHeader, setJobQuota setJobQuota) {
            setJobQuotaRequest request = new setJobQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.setJobQuota = setJobQuota;
            return ((OutputManagementServicePortType)(this)).setJobQuotaAsync(request);
        }
        
        /// <summary>
        /// Explicit member behind resetAllQuota, forwarding the wrapper unchanged.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        resetAllQuotaResponse1 OutputManagementServicePortType.resetAllQuota(resetAllQuotaRequest request) {
            return this.Channel.resetAllQuota(request);
        }
        
        /// <summary>
        /// Sends resetAllQuota with the session header and returns the resetAllQuotaResponse body;
        /// nothing here limits how often it is called.
        /// </summary>
        public resetAllQuotaResponse resetAllQuota(sessionTokenType sessionHeader, resetAllQuota resetAllQuota1) {
            resetAllQuotaRequest request = new resetAllQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.resetAllQuota = resetAllQuota1;
            return ((OutputManagementServicePortType)(this)).resetAllQuota(request).resetAllQuotaResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<resetAllQuotaResponse1> OutputManagementServicePortType.resetAllQuotaAsync(resetAllQuotaRequest request) {
            return this.Channel.resetAllQuotaAsync(request);
        }
        
        /// <summary>
        /// Asynchronous resetAllQuota, returning the resetAllQuotaResponse1 task.
        /// </summary>
        public System.Threading.Tasks.Task<resetAllQuotaResponse1> resetAllQuotaAsync(sessionTokenType sessionHeader, resetAllQuota resetAllQuota) {
            resetAllQuotaRequest request = new resetAllQuotaRequest();
            request.sessionHeader = sessionHeader;
            request.resetAllQuota = resetAllQuota;
            return ((OutputManagementServicePortType)(this)).resetAllQuotaAsync(request);
        }
        
        /// <summary>
        /// Here the type names are swapped relative to the other operations: the outer wrapper is
        /// getNetworkSettingResponse, and the inner body sits in its getNetworkSettingResponse1
        /// member.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getNetworkSettingResponse OutputManagementServicePortType.getNetworkSetting(getNetworkSettingRequest request) {
            return this.Channel.getNetworkSetting(request);
        }
        
        /// <summary>
        /// The synchronous overload returns the abstractNetworkSettingType array held in
        /// getNetworkSettingResponse1 rather than a single response object.
        /// </summary>
        public abstractNetworkSettingType[] getNetworkSetting(sessionTokenType sessionHeader, getNetworkSetting getNetworkSetting1) {
            getNetworkSettingRequest request = new getNetworkSettingRequest();
            request.sessionHeader = sessionHeader;
            request.getNetworkSetting = getNetworkSetting1;
            // Reads getNetworkSettingResponse1, the array member of the getNetworkSettingResponse
            // wrapper; renaming either type or member must keep this pairing intact.
            return ((OutputManagementServicePortType)(this)).getNetworkSetting(request).getNetworkSettingResponse1;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getNetworkSettingResponse> OutputManagementServicePortType.getNetworkSettingAsync(getNetworkSettingRequest request) {
            return this.Channel.getNetworkSettingAsync(request);
        }
        
        /// <summary>
        /// The task's result is the outer getNetworkSettingResponse wrapper, so awaiting callers
        /// take the array from its getNetworkSettingResponse1 member.
        /// </summary>
        public System.Threading.Tasks.Task<getNetworkSettingResponse> getNetworkSettingAsync(sessionTokenType sessionHeader, getNetworkSetting getNetworkSetting) {
            getNetworkSettingRequest request = new getNetworkSettingRequest();
            request.sessionHeader = sessionHeader;
            request.getNetworkSetting = getNetworkSetting;
            return ((OutputManagementServicePortType)(this)).getNetworkSettingAsync(request);
        }
        
        /// <summary>
        /// Explicit member for network-setting writes; the wrapper's setNetworkSetting field holds
        /// an array of settings.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setNetworkSettingResponse1 OutputManagementServicePortType.setNetworkSetting(setNetworkSettingRequest request) {
            return this.Channel.setNetworkSetting(request);
        }
        
        /// <summary>
        /// The body is passed in as an abstractNetworkSettingType array and stored in the wrapper
        /// unchanged; the setNetworkSettingResponse body is returned.
        /// </summary>
        public setNetworkSettingResponse setNetworkSetting(sessionTokenType sessionHeader, abstractNetworkSettingType[] setNetworkSetting1) {
            setNetworkSettingRequest request = new setNetworkSettingRequest();
            request.sessionHeader = sessionHeader;
            request.setNetworkSetting = setNetworkSetting1;
            return ((OutputManagementServicePortType)(this)).setNetworkSetting(request).setNetworkSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setNetworkSettingResponse1> OutputManagementServicePortType.setNetworkSettingAsync(setNetworkSettingRequest request) {
            return this.Channel.setNetworkSettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setNetworkSetting taking the same array; the result is the
        /// setNetworkSettingResponse1 wrapper task.
        /// </summary>
        public System.Threading.Tasks.Task<setNetworkSettingResponse1> setNetworkSettingAsync(sessionTokenType sessionHeader, abstractNetworkSettingType[] setNetworkSetting) {
            setNetworkSettingRequest request = new setNetworkSettingRequest();
            request.sessionHeader = sessionHeader;
            request.setNetworkSetting = setNetworkSetting;
            return ((OutputManagementServicePortType)(this)).setNetworkSettingAsync(request);
        }
        
        /// <summary>
        /// Explicit member for reading quota-management settings, sending the wrapper through
        /// Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getQuotaManagementSettingResponse1 OutputManagementServicePortType.getQuotaManagementSetting(getQuotaManagementSettingRequest request) {
            return this.Channel.getQuotaManagementSetting(request);
        }
        
        /// <summary>
        /// Returns the getQuotaManagementSettingResponse body from its
        /// getQuotaManagementSettingResponse1 wrapper.
        /// </summary>
        public getQuotaManagementSettingResponse getQuotaManagementSetting(sessionTokenType sessionHeader, getQuotaManagementSetting getQuotaManagementSetting1) {
            getQuotaManagementSettingRequest request = new getQuotaManagementSettingRequest();
            request.sessionHeader = sessionHeader;
            request.getQuotaManagementSetting = getQuotaManagementSetting1;
            return ((OutputManagementServicePortType)(this)).getQuotaManagementSetting(request).getQuotaManagementSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getQuotaManagementSettingResponse1> OutputManagementServicePortType.getQuotaManagementSettingAsync(getQuotaManagementSettingRequest request) {
            return this.Channel.getQuotaManagementSettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous read of quota-management settings, returning the wrapper task unawaited.
        /// </summary>
        public System.Threading.Tasks.Task<getQuotaManagementSettingResponse1> getQuotaManagementSettingAsync(sessionTokenType sessionHeader, getQuotaManagementSetting getQuotaManagementSetting) {
            getQuotaManagementSettingRequest request = new getQuotaManagementSettingRequest();
            request.sessionHeader = sessionHeader;
            request.getQuotaManagementSetting = getQuotaManagementSetting;
            return ((OutputManagementServicePortType)(this)).getQuotaManagementSettingAsync(request);
        }
        
        /// <summary>
        /// Explicit member for writing quota-management settings.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setQuotaManagementSettingResponse1 OutputManagementServicePortType.setQuotaManagementSetting(setQuotaManagementSettingRequest request) {
            return this.Channel.setQuotaManagementSetting(request);
        }
        
        /// <summary>
        /// Sends the setQuotaManagementSetting body with the header and returns
        /// setQuotaManagementSettingResponse.
        /// </summary>
        public setQuotaManagementSettingResponse setQuotaManagementSetting(sessionTokenType sessionHeader, setQuotaManagementSetting setQuotaManagementSetting1) {
            setQuotaManagementSettingRequest request = new setQuotaManagementSettingRequest();
            request.sessionHeader = sessionHeader;
            request.setQuotaManagementSetting = setQuotaManagementSetting1;
            return ((OutputManagementServicePortType)(this)).setQuotaManagementSetting(request).setQuotaManagementSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setQuotaManagementSettingResponse1> OutputManagementServicePortType.setQuotaManagementSettingAsync(setQuotaManagementSettingRequest request) {
            return this.Channel.setQuotaManagementSettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous write; callers unwrap setQuotaManagementSettingResponse themselves.
        /// </summary>
        public System.Threading.Tasks.Task<setQuotaManagementSettingResponse1> setQuotaManagementSettingAsync(sessionTokenType sessionHeader, setQuotaManagementSetting setQuotaManagementSetting) {
            setQuotaManagementSettingRequest request = new setQuotaManagementSettingRequest();
            request.sessionHeader = sessionHeader;
            request.setQuotaManagementSetting = setQuotaManagementSetting;
            return ((OutputManagementServicePortType)(this)).setQuotaManagementSettingAsync(request);
        }
        
        /// <summary>
        /// Explicit member for reading application-environment settings, forwarded unchanged to the
        /// channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getApplicationEnvironmentSettingResponse1 OutputManagementServicePortType.getApplicationEnvironmentSetting(getApplicationEnvironmentSettingRequest request) {
            return this.Channel.getApplicationEnvironmentSetting(request);
        }
        
        /// <summary>
        /// Builds the request from header and body, then returns
        /// getApplicationEnvironmentSettingResponse from the wrapper.
        /// </summary>
        public getApplicationEnvironmentSettingResponse getApplicationEnvironmentSetting(sessionTokenType sessionHeader, getApplicationEnvironmentSetting getApplicationEnvironmentSetting1) {
            getApplicationEnvironmentSettingRequest request = new getApplicationEnvironmentSettingRequest();
            request.sessionHeader = sessionHeader;
            request.getApplicationEnvironmentSetting = getApplicationEnvironmentSetting1;
            return ((OutputManagementServicePortType)(this)).getApplicationEnvironmentSetting(request).getApplicationEnvironmentSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getApplicationEnvironmentSettingResponse1> OutputManagementServicePortType.getApplicationEnvironmentSettingAsync(getApplicationEnvironmentSettingRequest request) {
            return this.Channel.getApplicationEnvironmentSettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous read returning Task of getApplicationEnvironmentSettingResponse1.
        /// </summary>
        public System.Threading.Tasks.Task<getApplicationEnvironmentSettingResponse1> getApplicationEnvironmentSettingAsync(sessionTokenType sessionHeader, getApplicationEnvironmentSetting getApplicationEnvironmentSetting) {
            getApplicationEnvironmentSettingRequest request = new getApplicationEnvironmentSettingRequest();
            request.sessionHeader = sessionHeader;
            request.getApplicationEnvironmentSetting = getApplicationEnvironmentSetting;
            return ((OutputManagementServicePortType)(this)).getApplicationEnvironmentSettingAsync(request);
        }
        
        /// <summary>
        /// Explicit member for writing application-environment settings.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setApplicationEnvironmentSettingResponse1 OutputManagementServicePortType.setApplicationEnvironmentSetting(setApplicationEnvironmentSettingRequest request) {
            return this.Channel.setApplicationEnvironmentSetting(request);
        }
        
        /// <summary>
        /// Sends setApplicationEnvironmentSetting and returns the unwrapped
        /// setApplicationEnvironmentSettingResponse body.
        /// </summary>
        public setApplicationEnvironmentSettingResponse setApplicationEnvironmentSetting(sessionTokenType sessionHeader, setApplicationEnvironmentSetting setApplicationEnvironmentSetting1) {
            setApplicationEnvironmentSettingRequest request = new setApplicationEnvironmentSettingRequest();
            request.sessionHeader = sessionHeader;
            request.setApplicationEnvironmentSetting = setApplicationEnvironmentSetting1;
            return ((OutputManagementServicePortType)(this)).setApplicationEnvironmentSetting(request).setApplicationEnvironmentSettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setApplicationEnvironmentSettingResponse1> OutputManagementServicePortType.setApplicationEnvironmentSettingAsync(setApplicationEnvironmentSettingRequest request) {
            return this.Channel.setApplicationEnvironmentSettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous write; the wrapper task is passed back as is.
        /// </summary>
        public System.Threading.Tasks.Task<setApplicationEnvironmentSettingResponse1> setApplicationEnvironmentSettingAsync(sessionTokenType sessionHeader, setApplicationEnvironmentSetting setApplicationEnvironmentSetting) {
            setApplicationEnvironmentSettingRequest request = new setApplicationEnvironmentSettingRequest();
            request.sessionHeader = sessionHeader;
            request.setApplicationEnvironmentSetting = setApplicationEnvironmentSetting;
            return ((OutputManagementServicePortType)(this)).setApplicationEnvironmentSettingAsync(request);
        }
        
        /// <summary>
        /// Explicit member for reading standard software information, forwarding the wrapper to
        /// Channel.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllStandardSoftwareInfoResponse1 OutputManagementServicePortType.getAllStandardSoftwareInfo(getAllStandardSoftwareInfoRequest request) {
            return this.Channel.getAllStandardSoftwareInfo(request);
        }
        
        /// <summary>
        /// Returns the getAllStandardSoftwareInfoResponse body after a blocking call through the
        /// explicit member.
        /// </summary>
        public getAllStandardSoftwareInfoResponse getAllStandardSoftwareInfo(sessionTokenType sessionHeader, getAllStandardSoftwareInfo getAllStandardSoftwareInfo1) {
            getAllStandardSoftwareInfoRequest request = new getAllStandardSoftwareInfoRequest();
            request.sessionHeader = sessionHeader;
            request.getAllStandardSoftwareInfo = getAllStandardSoftwareInfo1;
            return ((OutputManagementServicePortType)(this)).getAllStandardSoftwareInfo(request).getAllStandardSoftwareInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllStandardSoftwareInfoResponse1> OutputManagementServicePortType.getAllStandardSoftwareInfoAsync(getAllStandardSoftwareInfoRequest request) {
            return this.Channel.getAllStandardSoftwareInfoAsync(request);
        }
        
        /// <summary>
        /// Asynchronous variant returning the getAllStandardSoftwareInfoResponse1 wrapper task.
        /// </summary>
        public System.Threading.Tasks.Task<getAllStandardSoftwareInfoResponse1> getAllStandardSoftwareInfoAsync(sessionTokenType sessionHeader, getAllStandardSoftwareInfo getAllStandardSoftwareInfo) {
            getAllStandardSoftwareInfoRequest request = new getAllStandardSoftwareInfoRequest();
            request.sessionHeader = sessionHeader;
            request.getAllStandardSoftwareInfo = getAllStandardSoftwareInfo;
            return ((OutputManagementServicePortType)(this)).getAllStandardSoftwareInfoAsync(request);
        }
        
        /// <summary>
        /// Explicit member for listing role names.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getRoleNamesResponse1 OutputManagementServicePortType.getRoleNames(getRoleNamesRequest request) {
            return this.Channel.getRoleNames(request);
        }
        
        /// <summary>
        /// Packs the header and getRoleNames body and returns only getRoleNamesResponse.
        /// </summary>
        public getRoleNamesResponse getRoleNames(sessionTokenType sessionHeader, getRoleNames getRoleNames1) {
            getRoleNamesRequest request = new getRoleNamesRequest();
            request.sessionHeader = sessionHeader;
            request.getRoleNames = getRoleNames1;
            return ((OutputManagementServicePortType)(this)).getRoleNames(request).getRoleNamesResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getRoleNamesResponse1> OutputManagementServicePortType.getRoleNamesAsync(getRoleNamesRequest request) {
            return this.Channel.getRoleNamesAsync(request);
        }
        
        /// <summary>
        /// Asynchronous role-name listing; the caller reads getRoleNamesResponse from the awaited
        /// wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<getRoleNamesResponse1> getRoleNamesAsync(sessionTokenType sessionHeader, getRoleNames getRoleNames) {
            getRoleNamesRequest request = new getRoleNamesRequest();
            request.sessionHeader = sessionHeader;
            request.getRoleNames = getRoleNames;
            return ((OutputManagementServicePortType)(this)).getRoleNamesAsync(request);
        }
        
        /// <summary>
        /// Explicit member for reading a role, passing the wrapper to the channel untouched.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getRoleResponse1 OutputManagementServicePortType.getRole(getRoleRequest request) {
            return this.Channel.getRole(request);
        }
        
        /// <summary>
        /// Returns the getRoleResponse body taken from getRoleResponse1 once the reply arrives.
        /// </summary>
        public getRoleResponse getRole(sessionTokenType sessionHeader, getRole getRole1) {
            getRoleRequest request = new getRoleRequest();
            request.sessionHeader = sessionHeader;
            request.getRole = getRole1;
            return ((OutputManagementServicePortType)(this)).getRole(request).getRoleResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getRoleResponse1> OutputManagementServicePortType.getRoleAsync(getRoleRequest request) {
            return this.Channel.getRoleAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getRole, returning the wrapper task without awaiting it.
        /// </summary>
        public System.Threading.Tasks.Task<getRoleResponse1> getRoleAsync(sessionTokenType sessionHeader, getRole getRole) {
            getRoleRequest request = new getRoleRequest();
            request.sessionHeader = sessionHeader;
            request.getRole = getRole;
            return ((OutputManagementServicePortType)(this)).getRoleAsync(request);
        }
        
        /// <summary>
        /// Explicit member for updating a role.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setRoleResponse1 OutputManagementServicePortType.setRole(setRoleRequest request) {
            return this.Channel.setRole(request);
        }
        
        /// <summary>
        /// Sends the setRole body with the session header and returns the setRoleResponse body.
        /// </summary>
        public setRoleResponse setRole(sessionTokenType sessionHeader, setRole setRole1) {
            setRoleRequest request = new setRoleRequest();
            request.sessionHeader = sessionHeader;
            request.setRole = setRole1;
            return ((OutputManagementServicePortType)(this)).setRole(request).setRoleResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setRoleResponse1> OutputManagementServicePortType.setRoleAsync(setRoleRequest request) {
            return this.Channel.setRoleAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setRole; a fault carried by the task surfaces only when the caller awaits
        /// it.
        /// </summary>
        public System.Threading.Tasks.Task<setRoleResponse1> setRoleAsync(sessionTokenType sessionHeader, setRole setRole) {
            setRoleRequest request = new setRoleRequest();
            request.sessionHeader = sessionHeader;
            request.setRole = setRole;
            return ((OutputManagementServicePortType)(this)).setRoleAsync(request);
        }
        
        /// <summary>
        /// Explicit member for creating a role; as with the others, it is reachable only through an
        /// OutputManagementServicePortType reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createRoleResponse1 OutputManagementServicePortType.createRole(createRoleRequest request) {
            // The createRoleRequest wrapper, session header included, goes to the channel as
            // given, and the createRoleResponse1 wrapper comes back unopened.
            return this.Channel.createRole(request);
        }
    }
}

#pragma warning restore 1591
