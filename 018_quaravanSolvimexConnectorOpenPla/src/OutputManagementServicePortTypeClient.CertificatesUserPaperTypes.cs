/*
 * Adds certificate import and export, plus installing, uninstalling and listing user paper types,
 * to the service client, each in a blocking and a task-returning form. Public overloads take a
 * session header and an operation body, wrap both in a request object, and call the matching
 * explicit interface member by casting this to OutputManagementServicePortType. Those explicit
 * members pass the request unchanged to the channel inherited from ClientBase. The blocking
 * overloads return the inner response body taken from the wrapper, while the task-returning ones
 * hand back the wrapper task itself.
 */
namespace quaravan.Solvimex.Connector.OpenPlatform
{
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType
    {
        /// <summary>
        /// Task-returning certificate import; the caller gets the importCertificateResponse1
        /// wrapper and must read the body from it after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<importCertificateResponse1> importCertificateAsync (
                        sessionTokenType sessionHeader, 
                        importCertificate importCertificate)
        {
            // A new request is built on every call, so concurrent calls never share request state.
            importCertificateRequest inValue = new importCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importCertificate = importCertificate;
            // The cast selects the explicit interface member instead of this public overload, so
            // the shared method name does not recurse.
            return ((OutputManagementServicePortType)(this)).importCertificateAsync(inValue);
        }

        /// <summary>
        /// The Advanced browsable state hides this member in normal IntelliSense views; there is no
        /// catch here, so any exception from base.Channel reaches the caller as thrown.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        exportCertificateResponse1 OutputManagementServicePortType.exportCertificate (exportCertificateRequest request)
        {
            return base.Channel.exportCertificate(request);
        }

        /// <summary>
        /// Blocking export: the call waits on the channel and then unwraps the response.
        /// </summary>
        public exportCertificateResponse exportCertificate (
                        sessionTokenType sessionHeader, 
                        exportCertificate exportCertificate1)
        {
            exportCertificateRequest inValue = new exportCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportCertificate = exportCertificate1;
            // The explicit member is called synchronously here, so this thread blocks until the
            // service replies or the channel throws.
            exportCertificateResponse1 retVal = ((OutputManagementServicePortType)(this)).exportCertificate(inValue);
            // Only the exportCertificateResponse member of the wrapper is returned, so callers of
            // this overload see the body type rather than exportCertificateResponse1.
            return retVal.exportCertificateResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<exportCertificateResponse1> OutputManagementServicePortType.exportCertificateAsync (exportCertificateRequest request)
        {
            // Returns the channel's task directly without awaiting it, so faults surface when the
            // caller awaits.
            return base.Channel.exportCertificateAsync(request);
        }

        public System.Threading.Tasks.Task<exportCertificateResponse1> exportCertificateAsync (
                        sessionTokenType sessionHeader, 
                        exportCertificate exportCertificate)
        {
            // Same request shape as the blocking export, but the task of the whole wrapper is
            // returned and nothing is unpacked.
            exportCertificateRequest inValue = new exportCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.exportCertificate = exportCertificate;
            return ((OutputManagementServicePortType)(this)).exportCertificateAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        installUserPaperTypeResponse1 OutputManagementServicePortType.installUserPaperType (installUserPaperTypeRequest request)
        {
            // Forwards the paper type install request to the channel as is.
            return base.Channel.installUserPaperType(request);
        }

        public installUserPaperTypeResponse installUserPaperType (
                        sessionTokenType sessionHeader, 
                        installUserPaperType installUserPaperType1)
        {
            // The header and body are copied onto a fresh request so that both travel together in
            // one message.
            installUserPaperTypeRequest inValue = new installUserPaperTypeRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.installUserPaperType = installUserPaperType1;
            installUserPaperTypeResponse1 retVal = ((OutputManagementServicePortType)(this)).installUserPaperType(inValue);
            // Unwrapping mirrors exportCertificate: only installUserPaperTypeResponse is passed
            // back.
            return retVal.installUserPaperTypeResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<installUserPaperTypeResponse1> OutputManagementServicePortType.installUserPaperTypeAsync (installUserPaperTypeRequest request)
        {
            // The async install is forwarded unchanged; the returned task completes when the
            // channel's task does.
            return base.Channel.installUserPaperTypeAsync(request);
        }

        public System.Threading.Tasks.Task<installUserPaperTypeResponse1> installUserPaperTypeAsync (
                        sessionTokenType sessionHeader, 
                        installUserPaperType installUserPaperType)
        {
            installUserPaperTypeRequest inValue = new installUserPaperTypeRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.installUserPaperType = installUserPaperType;
            // The caller receives installUserPaperTypeResponse1 and reads the body from it after
            // awaiting.
            return ((OutputManagementServicePortType)(this)).installUserPaperTypeAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        uninstallUserPaperTypeResponse1 OutputManagementServicePortType.uninstallUserPaperType (uninstallUserPaperTypeRequest request)
        {
            // Uninstall uses the same forwarding as install, with no checks on the request.
            return base.Channel.uninstallUserPaperType(request);
        }

        public uninstallUserPaperTypeResponse uninstallUserPaperType (
                        sessionTokenType sessionHeader, 
                        uninstallUserPaperType uninstallUserPaperType1)
        {
            uninstallUserPaperTypeRequest inValue = new uninstallUserPaperTypeRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.uninstallUserPaperType = uninstallUserPaperType1;
            // Synchronous call through the interface cast, which reaches the explicit member above
            // and not this overload.
            uninstallUserPaperTypeResponse1 retVal = ((OutputManagementServicePortType)(this)).uninstallUserPaperType(inValue);
            return retVal.uninstallUserPaperTypeResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<uninstallUserPaperTypeResponse1> OutputManagementServicePortType.uninstallUserPaperTypeAsync (uninstallUserPaperTypeRequest request)
        {
            // Returns the channel task unawaited, so exceptions appear at the caller's await.
            return base.Channel.uninstallUserPaperTypeAsync(request);
        }

        public System.Threading.Tasks.Task<uninstallUserPaperTypeResponse1> uninstallUserPaperTypeAsync (
                        sessionTokenType sessionHeader, 
                        uninstallUserPaperType uninstallUserPaperType)
        {
            uninstallUserPaperTypeRequest inValue = new uninstallUserPaperTypeRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.uninstallUserPaperType = uninstallUserPaperType;
            // As with the other async overloads, the wrapper task is returned without unpacking.
            return ((OutputManagementServicePortType)(this)).uninstallUserPaperTypeAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getAllUserPaperTypeResponse1 OutputManagementServicePortType.getAllUserPaperType (getAllUserPaperTypeRequest request)
        {
            // Listing user paper types goes straight to the channel like the other operations.
            return base.Channel.getAllUserPaperType(request);
        }

        public getAllUserPaperTypeResponse getAllUserPaperType (
                        sessionTokenType sessionHeader, 
                        getAllUserPaperType getAllUserPaperType1)
        {
            getAllUserPaperTypeRequest inValue = new getAllUserPaperTypeRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllUserPaperType = getAllUserPaperType1;
            getAllUserPaperTypeResponse1 retVal = ((OutputManagementServicePortType)(this)).getAllUserPaperType(inValue);
            // Only getAllUserPaperTypeResponse is returned; the wrapper object is dropped after
            // this line.
            return retVal.getAllUserPaperTypeResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getAllUserPaperTypeResponse1> OutputManagementServicePortType.getAllUserPaperTypeAsync (getAllUserPaperTypeRequest request)
        {
            // Task from the channel is passed through as is.
            return base.Channel.getAllUserPaperTypeAsync(request);
        }

        public System.Threading.Tasks.Task<getAllUserPaperTypeResponse1> getAllUserPaperTypeAsync (
                        sessionTokenType sessionHeader, 
                        getAllUserPaperType getAllUserPaperType)
        {
            getAllUserPaperTypeRequest inValue = new getAllUserPaperTypeRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllUserPaperType = getAllUserPaperType;
            // Builds the request from the header and body, then returns the task of the full
            // wrapper.
            return ((OutputManagementServicePortType)(this)).getAllUserPaperTypeAsync(inValue);
        }
    }
}
