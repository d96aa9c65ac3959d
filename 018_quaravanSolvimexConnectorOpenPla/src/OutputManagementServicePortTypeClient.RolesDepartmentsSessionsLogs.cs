/*
 * Exposes role, department, group, session, log and counter operations of a remote service through
 * a WCF client proxy; this is one part of a partial client class. Each operation has up to four
 * forms. An explicit interface member passes a request wrapper straight to ClientBase's Channel. A
 * public synchronous method builds that wrapper from its arguments and returns only the inner
 * response, and a public asynchronous method builds the same wrapper but returns the whole reply
 * wrapper in a Task. Public methods reach the channel only by casting this to
 * OutputManagementServicePortType, so every call in this file funnels through the explicit
 * members. The client instance and its channel are the only shared state: nothing here caches
 * results or stores a token, so callers pass a sessionHeader to every public method except login
 * and getAuthenticationInfo.
 */
namespace quaravan.Solvimex.Connector.OpenPlatform {
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using System.ServiceModel;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.CodeDom.Compiler;
    
    
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType {
        
        /// <summary>
        /// Places the session token and the createRole body into a new createRoleRequest, calls the
        /// interface form of createRole with it, and returns only the createRoleResponse property
        /// of the reply, so callers never handle the message wrapper type.
        /// </summary>
        public createRoleResponse createRole(sessionTokenType sessionHeader, createRole createRole1) {
            createRoleRequest inValue = new createRoleRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createRole = createRole1;
            // The cast is needed because the request-taking overload is reached through the
            // interface. Without it the call would bind only to this class's public members and
            // would never reach the channel-forwarding code.
            return ((OutputManagementServicePortType)(this)).createRole(inValue).createRoleResponse;
        }
        
        /// <summary>
        /// EditorBrowsableState.Advanced lets editors that honor the attribute hide this raw
        /// request/response form from default completion lists. Being an explicit implementation,
        /// it can be called only through an OutputManagementServicePortType reference.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createRoleResponse1> OutputManagementServicePortType.createRoleAsync(createRoleRequest request) {
            // Passes the prepared request to the WCF channel unchanged and returns the channel's
            // Task as is. Nothing here awaits, retries or catches, so completion and any failure
            // are observed by whoever awaits the task.
            return base.Channel.createRoleAsync(request);
        }
        
        /// <summary>
        /// Builds the same createRoleRequest as the synchronous form. The Task result is the full
        /// createRoleResponse1 wrapper rather than its inner response, so callers unwrap it
        /// themselves.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.createRoleResponse1> createRoleAsync(sessionTokenType sessionHeader, createRole createRole) {
            createRoleRequest inValue = new createRoleRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createRole = createRole;
            // Dispatches through the interface cast for the same reason as the synchronous form.
            // The task is returned without awaiting, so this method itself does no asynchronous
            // work.
            return ((OutputManagementServicePortType)(this)).createRoleAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteRoleResponse1 OutputManagementServicePortType.deleteRole(deleteRoleRequest request) {
            return base.Channel.deleteRole(request);
        }
        
        /// <summary>
        /// No argument is checked. A null sessionHeader or deleteRole1 is stored in the request as
        /// given, and what happens next depends on serialization and the service.
        /// </summary>
        public deleteRoleResponse deleteRole(sessionTokenType sessionHeader, deleteRole deleteRole1) {
            deleteRoleRequest inValue = new deleteRoleRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteRole = deleteRole1;
            // The interface call returns a deleteRoleResponse1 wrapper; only its
            // deleteRoleResponse property is handed back, and any other content of the wrapper is
            // dropped.
            return ((OutputManagementServicePortType)(this)).deleteRole(inValue).deleteRoleResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<deleteRoleResponse1> OutputManagementServicePortType.deleteRoleAsync(deleteRoleRequest request) {
            // Asynchronous channel call for role deletion. It returns the channel's task directly,
            // so a caller that never awaits it will not observe a failure.
            return base.Channel.deleteRoleAsync(request);
        }
        
        /// <summary>
        /// Mirrors the synchronous deleteRole in how it builds the request. It differs only in
        /// returning Task&lt;deleteRoleResponse1&gt;, which leaves the wrapper intact.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.deleteRoleResponse1> deleteRoleAsync(sessionTokenType sessionHeader, deleteRole deleteRole) {
            deleteRoleRequest inValue = new deleteRoleRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteRole = deleteRole;
            return ((OutputManagementServicePortType)(this)).deleteRoleAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        importRoleInfoFileResponse1 OutputManagementServicePortType.importRoleInfoFile(importRoleInfoFileRequest request) {
            return base.Channel.importRoleInfoFile(request);
        }
        
        /// <summary>
        /// Synchronous import: wraps the header and the importRoleInfoFile1 body, blocks on the
        /// channel call, and returns the inner importRoleInfoFileResponse.
        /// </summary>
        public importRoleInfoFileResponse importRoleInfoFile(sessionTokenType sessionHeader, importRoleInfoFile importRoleInfoFile1) {
            importRoleInfoFileRequest inValue = new importRoleInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importRoleInfoFile = importRoleInfoFile1;
            // The whole call blocks the calling thread until the channel returns or throws. Use
            // the Async form where blocking is not acceptable.
            return ((OutputManagementServicePortType)(this)).importRoleInfoFile(inValue).importRoleInfoFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<importRoleInfoFileResponse1> OutputManagementServicePortType.importRoleInfoFileAsync(importRoleInfoFileRequest request) {
            // Task-returning channel call for the import. The request object must stay unchanged
            // until the task completes, because the same instance is passed to the channel.
            return base.Channel.importRoleInfoFileAsync(request);
        }
        
        /// <summary>
        /// Builds the import request exactly as the synchronous form does. The difference is that
        /// the whole reply wrapper comes back in the task.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.importRoleInfoFileResponse1> importRoleInfoFileAsync(sessionTokenType sessionHeader, importRoleInfoFile importRoleInfoFile) {
            importRoleInfoFileRequest inValue = new importRoleInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importRoleInfoFile = importRoleInfoFile;
            return ((OutputManagementServicePortType)(this)).importRoleInfoFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        exportRoleInfoFileResponse1 OutputManagementServicePortType.exportRoleInfoFile(exportRoleInfoFileRequest request) {
            // Channel pass-through for exporting role information. Any payload in the reply is
            // carried back inside exportRoleInfoFileResponse1.
            return base.Channel.exportRoleInfoFile(request);
        }
        
        /// <summary>
        /// Returns only exportRoleInfoFileResponse from the reply wrapper. Code that needs anything
        /// else in the wrapper should call the interface form directly.
        /// </summary>
        public exportRoleInfoFileResponse exportRoleInfoFile(sessionTokenType sessionHeader, exportRoleInfoFile exportRoleInfoFile1) {
            exportRoleInfoFileRequest inValue = new exportRoleInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportRoleInfoFile = exportRoleInfoFile1;
            // Unwraps the reply in the same expression as the call. If the channel throws, nothing
            // is returned and the exception propagates.
            return ((OutputManagementServicePortType)(this)).exportRoleInfoFile(inValue).exportRoleInfoFileResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<exportRoleInfoFileResponse1> OutputManagementServicePortType.exportRoleInfoFileAsync(exportRoleInfoFileRequest request) {
            // Forwards the export request asynchronously. Like every explicit member here, it adds
            // no behavior beyond handing the request to the channel.
            return base.Channel.exportRoleInfoFileAsync(request);
        }
        
        /// <summary>
        /// Asynchronous export wrapper. Its parameter shares its name with the body type, so the
        /// assignment below stores the argument, not a type.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.exportRoleInfoFileResponse1> exportRoleInfoFileAsync(sessionTokenType sessionHeader, exportRoleInfoFile exportRoleInfoFile) {
            exportRoleInfoFileRequest inValue = new exportRoleInfoFileRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportRoleInfoFile = exportRoleInfoFile;
            return ((OutputManagementServicePortType)(this)).exportRoleInfoFileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getSecuritySettingResponse1 OutputManagementServicePortType.getSecuritySetting(getSecuritySettingRequest request) {
            // Passes getSecuritySettingRequest through the channel. Both reading and writing
            // security settings use this same header-plus-body request shape.
            return base.Channel.getSecuritySetting(request);
        }
        
        /// <summary>
        /// Wraps sessionHeader and the getSecuritySetting1 body and returns the unwrapped
        /// getSecuritySettingResponse. The caller decides which settings to ask for through the
        /// body object.
        /// </summary>
        public getSecuritySettingResponse getSecuritySetting(sessionTokenType sessionHeader, getSecuritySetting getSecuritySetting1) {
            getSecuritySettingRequest inValue = new getSecuritySettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getSecuritySetting = getSecuritySetting1;
            // The reply wrapper is discarded once its inner property is read, so only
            // getSecuritySettingResponse survives this call.
            return ((OutputManagementServicePortType)(this)).getSecuritySetting(inValue).getSecuritySettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getSecuritySettingResponse1> OutputManagementServicePortType.getSecuritySettingAsync(getSecuritySettingRequest request) {
            // Asynchronous channel call for reading security settings. It is returned unawaited,
            // as in every explicit Async member in this file.
            return base.Channel.getSecuritySettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous read of security settings. It builds the request identically to the
        /// synchronous form and hands back Task&lt;getSecuritySettingResponse1&gt;.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getSecuritySettingResponse1> getSecuritySettingAsync(sessionTokenType sessionHeader, getSecuritySetting getSecuritySetting) {
            getSecuritySettingRequest inValue = new getSecuritySettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getSecuritySetting = getSecuritySetting;
            return ((OutputManagementServicePortType)(this)).getSecuritySettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setSecuritySettingResponse1 OutputManagementServicePortType.setSecuritySetting(setSecuritySettingRequest request) {
            // Channel pass-through for writing security settings. This file attaches no ordering
            // to it, such as a prior getSecuritySetting, so any such order is up to the caller.
            return base.Channel.setSecuritySetting(request);
        }
        
        /// <summary>
        /// Wraps the header and the setSecuritySetting1 body and returns
        /// setSecuritySettingResponse. The body is sent as given, with no merge against current
        /// settings here.
        /// </summary>
        public setSecuritySettingResponse setSecuritySetting(sessionTokenType sessionHeader, setSecuritySetting setSecuritySetting1) {
            setSecuritySettingRequest inValue = new setSecuritySettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setSecuritySetting = setSecuritySetting1;
            // Goes through the interface member, so any behavior added to the explicit
            // implementation applies to both the public form and direct interface callers.
            return ((OutputManagementServicePortType)(this)).setSecuritySetting(inValue).setSecuritySettingResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setSecuritySettingResponse1> OutputManagementServicePortType.setSecuritySettingAsync(setSecuritySettingRequest request) {
            // Asynchronous write of security settings through the channel. It returns the channel
            // task unchanged.
            return base.Channel.setSecuritySettingAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setSecuritySetting wrapper. Awaiting the result yields the
        /// setSecuritySettingResponse1 wrapper, not the inner response.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.setSecuritySettingResponse1> setSecuritySettingAsync(sessionTokenType sessionHeader, setSecuritySetting setSecuritySetting) {
            setSecuritySettingRequest inValue = new setSecuritySettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setSecuritySetting = setSecuritySetting;
            return ((OutputManagementServicePortType)(this)).setSecuritySettingAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAuthenticationInfoResponse1 OutputManagementServicePortType.getAuthenticationInfo(getAuthenticationInfoRequest request) {
            // Forwards getAuthenticationInfoRequest to the channel. The request this file builds
            // for it carries only a body.
            return base.Channel.getAuthenticationInfo(request);
        }
        
        /// <summary>
        /// One of only two public operations here without a sessionHeader parameter, so the request
        /// is built from the getAuthenticationInfo1 body alone and no session token is attached.
        /// </summary>
        public getAuthenticationInfoResponse getAuthenticationInfo(getAuthenticationInfo getAuthenticationInfo1) {
            getAuthenticationInfoRequest inValue = new getAuthenticationInfoRequest();
            inValue.getAuthenticationInfo = getAuthenticationInfo1;
            // With no header assigned, the request's sessionHeader member, if the type has one,
            // keeps its default value. Only the body field is set.
            return ((OutputManagementServicePortType)(this)).getAuthenticationInfo(inValue).getAuthenticationInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAuthenticationInfoResponse1> OutputManagementServicePortType.getAuthenticationInfoAsync(getAuthenticationInfoRequest request) {
            // Asynchronous channel form of getAuthenticationInfo. Apart from the missing header,
            // the forwarding is identical to the other operations.
            return base.Channel.getAuthenticationInfoAsync(request);
        }
        
        /// <summary>
        /// Headerless asynchronous wrapper. It returns the full getAuthenticationInfoResponse1
        /// through the task, like the other Async forms.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getAuthenticationInfoResponse1> getAuthenticationInfoAsync(getAuthenticationInfo getAuthenticationInfo) {
            getAuthenticationInfoRequest inValue = new getAuthenticationInfoRequest();
            inValue.getAuthenticationInfo = getAuthenticationInfo;
            return ((OutputManagementServicePortType)(this)).getAuthenticationInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createDepartmentResponse1 OutputManagementServicePortType.createDepartment(createDepartmentRequest request) {
            // Sends createDepartmentRequest as is. Department, group and role operations all share
            // this header-plus-body forwarding pattern.
            return base.Channel.createDepartment(request);
        }
        
        /// <summary>
        /// Wraps sessionHeader and the createDepartment1 body and returns createDepartmentResponse.
        /// Any identifier the service assigns comes back only through that object.
        /// </summary>
        public createDepartmentResponse createDepartment(sessionTokenType sessionHeader, createDepartment createDepartment1) {
            createDepartmentRequest inValue = new createDepartmentRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createDepartment = createDepartment1;
            // The synchronous path blocks until the reply arrives; exceptions from the channel
            // propagate unchanged.
            return ((OutputManagementServicePortType)(this)).createDepartment(inValue).createDepartmentResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createDepartmentResponse1> OutputManagementServicePortType.createDepartmentAsync(createDepartmentRequest request) {
            // Asynchronous channel call for creating a department, returned unawaited.
            return base.Channel.createDepartmentAsync(request);
        }
        
        /// <summary>
        /// Asynchronous department creation. It returns the full reply wrapper inside the task.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.createDepartmentResponse1> createDepartmentAsync(sessionTokenType sessionHeader, createDepartment createDepartment) {
            createDepartmentRequest inValue = new createDepartmentRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createDepartment = createDepartment;
            return ((OutputManagementServicePortType)(this)).createDepartmentAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteDepartmentResponse1 OutputManagementServicePortType.deleteDepartment(deleteDepartmentRequest request) {
            // Channel pass-through for department deletion. The request is not inspected or logged
            // here.
            return base.Channel.deleteDepartment(request);
        }
        
        /// <summary>
        /// Wraps the header and the deleteDepartment1 body and returns deleteDepartmentResponse.
        /// Which department is targeted is defined entirely by the body.
        /// </summary>
        public deleteDepartmentResponse deleteDepartment(sessionTokenType sessionHeader, deleteDepartment deleteDepartment1) {
            deleteDepartmentRequest inValue = new deleteDepartmentRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteDepartment = deleteDepartment1;
            // Uses the same cast-and-unwrap step as every synchronous method in this file, so a
            // change to the unwrap rule has to be made in each of them.
            return ((OutputManagementServicePortType)(this)).deleteDepartment(inValue).deleteDepartmentResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<deleteDepartmentResponse1> OutputManagementServicePortType.deleteDepartmentAsync(deleteDepartmentRequest request) {
            // Asynchronous department deletion through the channel.
            return base.Channel.deleteDepartmentAsync(request);
        }
        
        /// <summary>
        /// Asynchronous wrapper for department deletion. It returns
        /// Task&lt;deleteDepartmentResponse1&gt;.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.deleteDepartmentResponse1> deleteDepartmentAsync(sessionTokenType sessionHeader, deleteDepartment deleteDepartment) {
            deleteDepartmentRequest inValue = new deleteDepartmentRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteDepartment = deleteDepartment;
            return ((OutputManagementServicePortType)(this)).deleteDepartmentAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getDepartmentInfoResponse1 OutputManagementServicePortType.getDepartmentInfo(getDepartmentInfoRequest request) {
            // Forwards getDepartmentInfoRequest to the channel. This is the only request in the
            // file whose body is a plain string array rather than a dedicated body type.
            return base.Channel.getDepartmentInfo(request);
        }
        
        /// <summary>
        /// Takes a string[] as the body. The array reference is stored in the request as given,
        /// with no null, empty or duplicate check, so a null or empty array is sent just as it is.
        /// </summary>
        public getDepartmentInfoResponse getDepartmentInfo(sessionTokenType sessionHeader, string[] getDepartmentInfo1) {
            getDepartmentInfoRequest inValue = new getDepartmentInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getDepartmentInfo = getDepartmentInfo1;
            // Returns getDepartmentInfoResponse from the reply. How the response relates to the
            // strings passed in is not visible here.
            return ((OutputManagementServicePortType)(this)).getDepartmentInfo(inValue).getDepartmentInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getDepartmentInfoResponse1> OutputManagementServicePortType.getDepartmentInfoAsync(getDepartmentInfoRequest request) {
            // Asynchronous channel call for department lookup. Because the array is shared by
            // reference, changing it before the task completes can affect what is serialized.
            return base.Channel.getDepartmentInfoAsync(request);
        }
        
        /// <summary>
        /// Asynchronous department lookup. It stores the same string[] reference in the request and
        /// returns the reply wrapper in the task.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getDepartmentInfoResponse1> getDepartmentInfoAsync(sessionTokenType sessionHeader, string[] getDepartmentInfo) {
            getDepartmentInfoRequest inValue = new getDepartmentInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getDepartmentInfo = getDepartmentInfo;
            return ((OutputManagementServicePortType)(this)).getDepartmentInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setDepartmentInfoResponse1 OutputManagementServicePortType.setDepartmentInfo(setDepartmentInfoRequest request) {
            // Channel pass-through for updating department information.
            return base.Channel.setDepartmentInfo(request);
        }
        
        /// <summary>
        /// Wraps the header and the setDepartmentInfo1 body and returns setDepartmentInfoResponse.
        /// Nothing here merges the body with existing data first.
        /// </summary>
        public setDepartmentInfoResponse setDepartmentInfo(sessionTokenType sessionHeader, setDepartmentInfo setDepartmentInfo1) {
            setDepartmentInfoRequest inValue = new setDepartmentInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setDepartmentInfo = setDepartmentInfo1;
            // The unwrap step assumes the reply wrapper is returned; if the channel throws, no
            // response object exists to unwrap.
            return ((OutputManagementServicePortType)(this)).setDepartmentInfo(inValue).setDepartmentInfoResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setDepartmentInfoResponse1> OutputManagementServicePortType.setDepartmentInfoAsync(setDepartmentInfoRequest request) {
            // Asynchronous update of department information through the channel.
            return base.Channel.setDepartmentInfoAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setDepartmentInfo wrapper, returning the full reply wrapper through the
        /// task.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.setDepartmentInfoResponse1> setDepartmentInfoAsync(sessionTokenType sessionHeader, setDepartmentInfo setDepartmentInfo) {
            setDepartmentInfoRequest inValue = new setDepartmentInfoRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setDepartmentInfo = setDepartmentInfo;
            return ((OutputManagementServicePortType)(this)).setDepartmentInfoAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createGroupResponse1 OutputManagementServicePortType.createGroup(createGroupRequest request) {
            // Sends createGroupRequest through the channel unchanged. Group operations follow the
            // same create, delete, get and set set of methods as departments.
            return base.Channel.createGroup(request);
        }
        
        /// <summary>
        /// Wraps sessionHeader and the createGroup1 body and returns only createGroupResponse.
        /// </summary>
        public createGroupResponse createGroup(sessionTokenType sessionHeader, createGroup createGroup1) {
            createGroupRequest inValue = new createGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createGroup = createGroup1;
            // Each call builds a new request object, so no request state carries over between
            // group operations on the same client.
            return ((OutputManagementServicePortType)(this)).createGroup(inValue).createGroupResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<createGroupResponse1> OutputManagementServicePortType.createGroupAsync(createGroupRequest request) {
            // Asynchronous group creation on the channel.
            return base.Channel.createGroupAsync(request);
        }
        
        /// <summary>
        /// Asynchronous group creation. It returns Task&lt;createGroupResponse1&gt; without
        /// unwrapping.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.createGroupResponse1> createGroupAsync(sessionTokenType sessionHeader, createGroup createGroup) {
            createGroupRequest inValue = new createGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createGroup = createGroup;
            return ((OutputManagementServicePortType)(this)).createGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        deleteGroupResponse1 OutputManagementServicePortType.deleteGroup(deleteGroupRequest request) {
            // Channel pass-through for group deletion.
            return base.Channel.deleteGroup(request);
        }
        
        /// <summary>
        /// Wraps the header and the deleteGroup1 body and returns deleteGroupResponse.
        /// </summary>
        public deleteGroupResponse deleteGroup(sessionTokenType sessionHeader, deleteGroup deleteGroup1) {
            deleteGroupRequest inValue = new deleteGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteGroup = deleteGroup1;
            // Blocks on the channel and keeps only the inner deleteGroupResponse.
            return ((OutputManagementServicePortType)(this)).deleteGroup(inValue).deleteGroupResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<deleteGroupResponse1> OutputManagementServicePortType.deleteGroupAsync(deleteGroupRequest request) {
            // Asynchronous group deletion through the channel.
            return base.Channel.deleteGroupAsync(request);
        }
        
        /// <summary>
        /// Asynchronous deleteGroup wrapper; awaiting it yields the reply wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.deleteGroupResponse1> deleteGroupAsync(sessionTokenType sessionHeader, deleteGroup deleteGroup) {
            deleteGroupRequest inValue = new deleteGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteGroup = deleteGroup;
            return ((OutputManagementServicePortType)(this)).deleteGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getGroupResponse1 OutputManagementServicePortType.getGroup(getGroupRequest request) {
            // Forwards getGroupRequest to the channel unchanged.
            return base.Channel.getGroup(request);
        }
        
        /// <summary>
        /// Wraps sessionHeader and the getGroup1 body. Which groups are read is defined by the
        /// body, and the result is getGroupResponse.
        /// </summary>
        public getGroupResponse getGroup(sessionTokenType sessionHeader, getGroup getGroup1) {
            getGroupRequest inValue = new getGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getGroup = getGroup1;
            // Unwraps the reply in the same way as every synchronous call here.
            return ((OutputManagementServicePortType)(this)).getGroup(inValue).getGroupResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getGroupResponse1> OutputManagementServicePortType.getGroupAsync(getGroupRequest request) {
            // Asynchronous group read through the channel.
            return base.Channel.getGroupAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getGroup wrapper. Callers read the inner response from the returned
        /// getGroupResponse1 themselves.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getGroupResponse1> getGroupAsync(sessionTokenType sessionHeader, getGroup getGroup) {
            getGroupRequest inValue = new getGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getGroup = getGroup;
            return ((OutputManagementServicePortType)(this)).getGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        setGroupResponse1 OutputManagementServicePortType.setGroup(setGroupRequest request) {
            // Channel pass-through for updating a group.
            return base.Channel.setGroup(request);
        }
        
        /// <summary>
        /// Wraps the header and the setGroup1 body and returns setGroupResponse.
        /// </summary>
        public setGroupResponse setGroup(sessionTokenType sessionHeader, setGroup setGroup1) {
            setGroupRequest inValue = new setGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setGroup = setGroup1;
            // Uses the same interface-dispatch step as the other synchronous wrappers, so direct
            // interface callers and this method hit the same code.
            return ((OutputManagementServicePortType)(this)).setGroup(inValue).setGroupResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<setGroupResponse1> OutputManagementServicePortType.setGroupAsync(setGroupRequest request) {
            // Asynchronous group update through the channel.
            return base.Channel.setGroupAsync(request);
        }
        
        /// <summary>
        /// Asynchronous setGroup wrapper, returning the full reply wrapper in the task.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.setGroupResponse1> setGroupAsync(sessionTokenType sessionHeader, setGroup setGroup) {
            setGroupRequest inValue = new setGroupRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setGroup = setGroup;
            return ((OutputManagementServicePortType)(this)).setGroupAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        loginResponse1 OutputManagementServicePortType.login(loginRequest request) {
            // Forwards loginRequest to the channel. Like getAuthenticationInfo, its request is
            // built here without a session header.
            return base.Channel.login(request);
        }
        
        /// <summary>
        /// Builds the request from the login1 body alone and returns loginResponse. The client does
        /// not read or keep any value from the reply, so callers must extract whatever they later
        /// pass as sessionHeader themselves.
        /// </summary>
        public loginResponse login(login login1) {
            loginRequest inValue = new loginRequest();
            inValue.login = login1;
            // The reply wrapper is dropped after unwrapping; only loginResponse leaves this
            // method.
            return ((OutputManagementServicePortType)(this)).login(inValue).loginResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<loginResponse1> OutputManagementServicePortType.loginAsync(loginRequest request) {
            // Asynchronous login through the channel, returned unawaited.
            return base.Channel.loginAsync(request);
        }
        
        /// <summary>
        /// Headerless asynchronous login. The task yields loginResponse1, which the caller must
        /// unwrap.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.loginResponse1> loginAsync(login login) {
            loginRequest inValue = new loginRequest();
            inValue.login = login;
            return ((OutputManagementServicePortType)(this)).loginAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        logoutResponse1 OutputManagementServicePortType.logout(logoutRequest request) {
            // Channel pass-through for logout.
            return base.Channel.logout(request);
        }
        
        /// <summary>
        /// Unlike login, logout takes a sessionHeader, which is placed in the request next to the
        /// logout1 body. Nothing in this client clears or invalidates a stored token, since none is
        /// kept here.
        /// </summary>
        public logoutResponse logout(sessionTokenType sessionHeader, logout logout1) {
            logoutRequest inValue = new logoutRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.logout = logout1;
            // Returns logoutResponse. A failed logout surfaces as an exception from the channel,
            // not as a special return value added here.
            return ((OutputManagementServicePortType)(this)).logout(inValue).logoutResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<logoutResponse1> OutputManagementServicePortType.logoutAsync(logoutRequest request) {
            // Asynchronous logout through the channel.
            return base.Channel.logoutAsync(request);
        }
        
        /// <summary>
        /// Asynchronous logout wrapper, returning the full reply wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.logoutResponse1> logoutAsync(sessionTokenType sessionHeader, logout logout) {
            logoutRequest inValue = new logoutRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.logout = logout;
            return ((OutputManagementServicePortType)(this)).logoutAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        keepSessionAliveResponse1 OutputManagementServicePortType.keepSessionAlive(keepSessionAliveRequest request) {
            // Forwards keepSessionAliveRequest unchanged. Nothing in this file calls it on a
            // schedule, so any periodic calling is up to the caller.
            return base.Channel.keepSessionAlive(request);
        }
        
        /// <summary>
        /// Wraps the current sessionHeader and the keepSessionAlive1 body and returns
        /// keepSessionAliveResponse.
        /// </summary>
        public keepSessionAliveResponse keepSessionAlive(sessionTokenType sessionHeader, keepSessionAlive keepSessionAlive1) {
            keepSessionAliveRequest inValue = new keepSessionAliveRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.keepSessionAlive = keepSessionAlive1;
            // Synchronous and blocking, like every public non-Async method here.
            return ((OutputManagementServicePortType)(this)).keepSessionAlive(inValue).keepSessionAliveResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<keepSessionAliveResponse1> OutputManagementServicePortType.keepSessionAliveAsync(keepSessionAliveRequest request) {
            // Asynchronous keep-alive on the channel. This form avoids blocking a thread when it
            // is called repeatedly.
            return base.Channel.keepSessionAliveAsync(request);
        }
        
        /// <summary>
        /// Asynchronous keepSessionAlive wrapper. It returns Task&lt;keepSessionAliveResponse1&gt;.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.keepSessionAliveResponse1> keepSessionAliveAsync(sessionTokenType sessionHeader, keepSessionAlive keepSessionAlive) {
            keepSessionAliveRequest inValue = new keepSessionAliveRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.keepSessionAlive = keepSessionAlive;
            return ((OutputManagementServicePortType)(this)).keepSessionAliveAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getLogResponse1 OutputManagementServicePortType.getLog(getLogRequest request) {
            // Channel pass-through for reading logs.
            return base.Channel.getLog(request);
        }
        
        /// <summary>
        /// Wraps the header and the getLog1 body and returns getLogResponse. Any filtering or
        /// paging is expressed only through the body.
        /// </summary>
        public getLogResponse getLog(sessionTokenType sessionHeader, getLog getLog1) {
            getLogRequest inValue = new getLogRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getLog = getLog1;
            // Only the inner getLogResponse is returned; the wrapper is not kept.
            return ((OutputManagementServicePortType)(this)).getLog(inValue).getLogResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getLogResponse1> OutputManagementServicePortType.getLogAsync(getLogRequest request) {
            // Asynchronous log read through the channel.
            return base.Channel.getLogAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getLog wrapper. Callers unwrap getLogResponse1 themselves.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getLogResponse1> getLogAsync(sessionTokenType sessionHeader, getLog getLog) {
            getLogRequest inValue = new getLogRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getLog = getLog;
            return ((OutputManagementServicePortType)(this)).getLogAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        clearAllLogResponse1 OutputManagementServicePortType.clearAllLog(clearAllLogRequest request) {
            // Forwards clearAllLogRequest to the channel. There is no confirmation step here; the
            // request goes out as soon as the method is called.
            return base.Channel.clearAllLog(request);
        }
        
        /// <summary>
        /// Wraps the header and the clearAllLog1 body and returns clearAllLogResponse. Compare
        /// clearLog below, which takes its own body type.
        /// </summary>
        public clearAllLogResponse clearAllLog(sessionTokenType sessionHeader, clearAllLog clearAllLog1) {
            clearAllLogRequest inValue = new clearAllLogRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.clearAllLog = clearAllLog1;
            // Blocks until the service replies or the channel throws.
            return ((OutputManagementServicePortType)(this)).clearAllLog(inValue).clearAllLogResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<clearAllLogResponse1> OutputManagementServicePortType.clearAllLogAsync(clearAllLogRequest request) {
            // Asynchronous clear-all through the channel.
            return base.Channel.clearAllLogAsync(request);
        }
        
        /// <summary>
        /// Asynchronous clearAllLog wrapper, returning the full reply wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.clearAllLogResponse1> clearAllLogAsync(sessionTokenType sessionHeader, clearAllLog clearAllLog) {
            clearAllLogRequest inValue = new clearAllLogRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.clearAllLog = clearAllLog;
            return ((OutputManagementServicePortType)(this)).clearAllLogAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        clearLogResponse1 OutputManagementServicePortType.clearLog(clearLogRequest request) {
            // Channel pass-through for clearLog. Its request type is separate from
            // clearAllLogRequest.
            return base.Channel.clearLog(request);
        }
        
        /// <summary>
        /// Wraps the header and the clearLog1 body and returns clearLogResponse. Which entries are
        /// targeted depends only on the body.
        /// </summary>
        public clearLogResponse clearLog(sessionTokenType sessionHeader, clearLog clearLog1) {
            clearLogRequest inValue = new clearLogRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.clearLog = clearLog1;
            // Unwraps the reply the same way as the other synchronous methods.
            return ((OutputManagementServicePortType)(this)).clearLog(inValue).clearLogResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<clearLogResponse1> OutputManagementServicePortType.clearLogAsync(clearLogRequest request) {
            // Asynchronous clearLog through the channel.
            return base.Channel.clearLogAsync(request);
        }
        
        /// <summary>
        /// Asynchronous clearLog wrapper; the task yields clearLogResponse1.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.clearLogResponse1> clearLogAsync(sessionTokenType sessionHeader, clearLog clearLog) {
            clearLogRequest inValue = new clearLogRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.clearLog = clearLog;
            return ((OutputManagementServicePortType)(this)).clearLogAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCounterResponse1 OutputManagementServicePortType.getCounter(getCounterRequest request) {
            // Forwards getCounterRequest to the channel. The counter, print, scan and fax count
            // calls all use the same forwarding shape.
            return base.Channel.getCounter(request);
        }
        
        /// <summary>
        /// Wraps sessionHeader and the getCounter1 body and returns getCounterResponse.
        /// </summary>
        public getCounterResponse getCounter(sessionTokenType sessionHeader, getCounter getCounter1) {
            getCounterRequest inValue = new getCounterRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getCounter = getCounter1;
            // Counter values are returned exactly as the service sent them in the inner response;
            // nothing is summed or converted here.
            return ((OutputManagementServicePortType)(this)).getCounter(inValue).getCounterResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCounterResponse1> OutputManagementServicePortType.getCounterAsync(getCounterRequest request) {
            // Asynchronous counter read through the channel.
            return base.Channel.getCounterAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getCounter wrapper, returning the full reply wrapper.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getCounterResponse1> getCounterAsync(sessionTokenType sessionHeader, getCounter getCounter) {
            getCounterRequest inValue = new getCounterRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getCounter = getCounter;
            return ((OutputManagementServicePortType)(this)).getCounterAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getPrintCountResponse1 OutputManagementServicePortType.getPrintCount(getPrintCountRequest request) {
            // Channel pass-through for the print count request.
            return base.Channel.getPrintCount(request);
        }
        
        /// <summary>
        /// Wraps the header and the getPrintCount1 body and returns getPrintCountResponse.
        /// </summary>
        public getPrintCountResponse getPrintCount(sessionTokenType sessionHeader, getPrintCount getPrintCount1) {
            getPrintCountRequest inValue = new getPrintCountRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPrintCount = getPrintCount1;
            // Blocking call; the inner response is the only thing returned.
            return ((OutputManagementServicePortType)(this)).getPrintCount(inValue).getPrintCountResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getPrintCountResponse1> OutputManagementServicePortType.getPrintCountAsync(getPrintCountRequest request) {
            // Asynchronous print-count read through the channel.
            return base.Channel.getPrintCountAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getPrintCount wrapper. Callers unwrap getPrintCountResponse1 themselves.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getPrintCountResponse1> getPrintCountAsync(sessionTokenType sessionHeader, getPrintCount getPrintCount) {
            getPrintCountRequest inValue = new getPrintCountRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPrintCount = getPrintCount;
            return ((OutputManagementServicePortType)(this)).getPrintCountAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getScanCountResponse1 OutputManagementServicePortType.getScanCount(getScanCountRequest request) {
            // Channel pass-through for the scan count request.
            return base.Channel.getScanCount(request);
        }
        
        /// <summary>
        /// Wraps the header and the getScanCount1 body and returns getScanCountResponse.
        /// </summary>
        public getScanCountResponse getScanCount(sessionTokenType sessionHeader, getScanCount getScanCount1) {
            getScanCountRequest inValue = new getScanCountRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getScanCount = getScanCount1;
            // Same cast-and-unwrap step as the print-count method above.
            return ((OutputManagementServicePortType)(this)).getScanCount(inValue).getScanCountResponse;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getScanCountResponse1> OutputManagementServicePortType.getScanCountAsync(getScanCountRequest request) {
            // Asynchronous scan-count read through the channel.
            return base.Channel.getScanCountAsync(request);
        }
        
        /// <summary>
        /// Asynchronous getScanCount wrapper, returning Task&lt;getScanCountResponse1&gt;.
        /// </summary>
        public System.Threading.Tasks.Task<Solvimex.Connector.OpenPlatform.getScanCountResponse1> getScanCountAsync(sessionTokenType sessionHeader, getScanCount getScanCount) {
            getScanCountRequest inValue = new getScanCountRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getScanCount = getScanCount;
            return ((OutputManagementServicePortType)(this)).getScanCountAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getFaxTransmissionCountResponse1 OutputManagementServicePortType.getFaxTransmissionCount(getFaxTransmissionCountRequest request) {
            // Sends getFaxTransmissionCountRequest straight to the channel. It is the last member
            // in this part of the class, and in this part it is the only operation without public
            // header-plus-body forms, so callers here must build the request and go through an
            // OutputManagementServicePortType reference.
            return base.Channel.getFaxTransmissionCount(request);
        }
    }
}
