/*
 * Routes a set of settings get/set operations, certificate operations and loginMDSToken from a
 * typed client onto the WCF channel held by the ClientBase base class. Each operation has an
 * explicit interface member that passes a ready-made request envelope straight to base.Channel.
 * Beside it sits a public overload that builds that envelope from a session header and a body
 * object, then calls back through the interface. Synchronous overloads return only the body taken
 * from the reply envelope, while asynchronous overloads return the channel's task with the
 * envelope still wrapped around the body. The members share no state but the channel, and warning
 * 1591 for public members without XML documentation is switched off until the matching restore at
 * the end.
 */
#pragma warning disable 1591

namespace quaravan.Solvimex.Connector.OpenPlatform {
    public partial class OutputManagementServicePortTypeClient : System.ServiceModel.ClientBase<quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType>, quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType {

        /// <summary>
        /// Explicit interface member for the asynchronous setHomeButton call. It hands the caller's
        /// envelope to base.Channel unchanged and returns the channel's task, so no code in this
        /// class runs after the reply arrives. The Advanced browsable state hides it from default
        /// IntelliSense lists, which steers callers to the two-argument overload below.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setHomeButtonResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setHomeButtonAsync(quaravan.Solvimex.Connector.OpenPlatform.setHomeButtonRequest request) {
            // The task is returned without await, so an exception the channel throws while
            // starting the call reaches the caller at once. A fault in the reply shows up only
            // when the returned task is awaited.
            return base.Channel.setHomeButtonAsync(request);
        }
        
        /// <summary>
        /// Convenience overload that takes the session header and the body separately. It does not
        /// unwrap the reply, so the awaited value is still the setHomeButtonResponse1 envelope, and
        /// callers read its inner member themselves.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setHomeButtonResponse1> setHomeButtonAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setHomeButton setHomeButton) {
            // A new envelope is made for each call, so two calls in flight never share a request
            // object.
            quaravan.Solvimex.Connector.OpenPlatform.setHomeButtonRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setHomeButtonRequest();
            // Header and body go into the envelope as passed, with no null check; whatever the
            // caller supplies, null included, is what the channel receives.
            inValue.sessionHeader = sessionHeader;
            inValue.setHomeButton = setHomeButton;
            // The cast to the interface is what reaches the explicit member above. The public
            // overloads here all take two arguments, so a one-argument call on this without the
            // cast would not bind to the explicit implementation.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setHomeButtonAsync(inValue);
        }
        
        /// <summary>
        /// Synchronous explicit member for getHomeSetting. It blocks on base.Channel and returns
        /// the whole reply envelope, not just its body.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getHomeSetting(quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingRequest request) {
            return base.Channel.getHomeSetting(request);
        }
        
        /// <summary>
        /// Builds the request envelope, sends it through the interface, and returns only the inner
        /// getHomeSettingResponse. The parameter carries a 1 suffix, while the envelope field it
        /// fills keeps the plain name.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingResponse getHomeSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getHomeSetting getHomeSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHomeSetting = getHomeSetting1;
            // Nothing in this file catches exceptions, so a communication failure or service fault
            // raised by the channel leaves this method unchanged and reaches the caller.
            quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getHomeSetting(inValue);
            // Only the body member of the reply envelope goes back to the caller; any other parts
            // of the envelope are dropped at this point.
            return retVal.getHomeSettingResponse;
        }
        
        /// <summary>
        /// Task-returning twin of the explicit getHomeSetting member: the same envelope type goes
        /// in, and the same envelope type comes out once the task completes.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getHomeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingRequest request) {
            return base.Channel.getHomeSettingAsync(request);
        }
        
        /// <summary>
        /// Unlike the synchronous overload, this returns Task&lt;getHomeSettingResponse1&gt;, so
        /// after awaiting, the caller must read getHomeSettingResponse from the envelope to reach
        /// the body.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingResponse1> getHomeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getHomeSetting getHomeSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHomeSetting = getHomeSetting;
            // The envelope is filled before the channel is asked for its task, so the arguments
            // are taken in when this method is called, not when the task is awaited.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getHomeSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setHomeSetting. It forwards the envelope to the channel
        /// and returns the reply envelope whole, for callers that build requests themselves.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setHomeSetting(quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingRequest request) {
            return base.Channel.setHomeSetting(request);
        }
        
        /// <summary>
        /// Public synchronous setHomeSetting. It wraps the session header and body into one
        /// envelope, waits for the reply, and hands back just setHomeSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingResponse setHomeSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setHomeSetting setHomeSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setHomeSetting = setHomeSetting1;
            // This call blocks the current thread until the channel returns or throws; use the
            // Async overload where blocking is not acceptable.
            quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setHomeSetting(inValue);
            // The caller gets only the response body; the surrounding setHomeSettingResponse1
            // envelope is not exposed by this overload.
            return retVal.setHomeSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setHomeSetting. The task comes straight from
        /// base.Channel, so cancellation, timeouts and faults all follow the channel's behaviour.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setHomeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingRequest request) {
            return base.Channel.setHomeSettingAsync(request);
        }
        
        /// <summary>
        /// Returns the envelope task rather than the body, matching the other Async overloads in
        /// this class; the body is in setHomeSettingResponse of the awaited result.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingResponse1> setHomeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setHomeSetting setHomeSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setHomeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setHomeSetting = setHomeSetting;
            // The interface cast sends the one-argument call to the explicit member, which owns
            // the actual channel invocation.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setHomeSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getConnectorEnvironmentSetting. It sends the prebuilt
        /// envelope over the channel and returns the full reply envelope.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getConnectorEnvironmentSetting(quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingRequest request) {
            return base.Channel.getConnectorEnvironmentSetting(request);
        }
        
        /// <summary>
        /// Public overload that puts the session header and request body into a
        /// getConnectorEnvironmentSettingRequest, calls through the interface, and returns the
        /// unwrapped body.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingResponse getConnectorEnvironmentSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSetting getConnectorEnvironmentSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingRequest();
            // The same session header object is placed in every envelope the caller builds with
            // it. This class neither stores nor refreshes it, so the caller supplies a current one
            // on each call.
            inValue.sessionHeader = sessionHeader;
            inValue.getConnectorEnvironmentSetting = getConnectorEnvironmentSetting1;
            quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getConnectorEnvironmentSetting(inValue);
            // The inner getConnectorEnvironmentSettingResponse is returned as the envelope holds
            // it, with no copy or check.
            return retVal.getConnectorEnvironmentSettingResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for getConnectorEnvironmentSetting. It forwards straight
        /// to the channel with no continuation added.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getConnectorEnvironmentSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingRequest request) {
            return base.Channel.getConnectorEnvironmentSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload: it builds the envelope from its two arguments and returns the channel's
        /// task of the response envelope, not of the body.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingResponse1> getConnectorEnvironmentSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSetting getConnectorEnvironmentSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getConnectorEnvironmentSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getConnectorEnvironmentSetting = getConnectorEnvironmentSetting;
            // Goes through the interface-typed reference so the call lands on the explicit member
            // at the line marked above, keeping a single path to base.Channel.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getConnectorEnvironmentSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setConnectorEnvironmentSetting. The envelope passes
        /// through untouched, and the full reply envelope comes back.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setConnectorEnvironmentSetting(quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingRequest request) {
            return base.Channel.setConnectorEnvironmentSetting(request);
        }
        
        /// <summary>
        /// Synchronous setter overload: header and body go into a new envelope, the call blocks on
        /// the channel, and setConnectorEnvironmentSettingResponse is taken out of the reply.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingResponse setConnectorEnvironmentSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSetting setConnectorEnvironmentSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setConnectorEnvironmentSetting = setConnectorEnvironmentSetting1;
            // Exceptions from the channel pass straight through this line, so the caller sees them
            // directly with no wrapping added here.
            quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setConnectorEnvironmentSetting(inValue);
            // Only the response body is returned; to get at the whole reply envelope, call the
            // explicit interface member instead.
            return retVal.setConnectorEnvironmentSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setConnectorEnvironmentSetting. The channel's task is
        /// returned as is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setConnectorEnvironmentSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingRequest request) {
            return base.Channel.setConnectorEnvironmentSettingAsync(request);
        }
        
        /// <summary>
        /// Returns Task&lt;setConnectorEnvironmentSettingResponse1&gt;; the awaited envelope
        /// carries the body in setConnectorEnvironmentSettingResponse.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingResponse1> setConnectorEnvironmentSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSetting setConnectorEnvironmentSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setConnectorEnvironmentSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setConnectorEnvironmentSetting = setConnectorEnvironmentSetting;
            // The arguments are already in the envelope when this line runs, so changing the local
            // variables later does not change which objects this envelope points to.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setConnectorEnvironmentSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getPrintDataConverterSetting. It forwards the envelope
        /// to base.Channel and returns the reply envelope.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getPrintDataConverterSetting(quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingRequest request) {
            return base.Channel.getPrintDataConverterSetting(request);
        }
        
        /// <summary>
        /// Builds a getPrintDataConverterSettingRequest from the session header and body, calls
        /// synchronously through the interface, and returns the inner response.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingResponse getPrintDataConverterSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSetting getPrintDataConverterSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPrintDataConverterSetting = getPrintDataConverterSetting1;
            // Blocks until the channel delivers a reply or throws; no retry or timeout handling is
            // added in this class.
            quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getPrintDataConverterSetting(inValue);
            // The body member is read from the reply envelope and returned; the envelope itself is
            // discarded.
            return retVal.getPrintDataConverterSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for getPrintDataConverterSetting. It returns the task the
        /// channel produces, with nothing chained after it.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getPrintDataConverterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingRequest request) {
            return base.Channel.getPrintDataConverterSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload that leaves the reply wrapped: the caller awaits a
        /// getPrintDataConverterSettingResponse1 and reads getPrintDataConverterSettingResponse
        /// from it.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingResponse1> getPrintDataConverterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSetting getPrintDataConverterSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getPrintDataConverterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPrintDataConverterSetting = getPrintDataConverterSetting;
            // Reaches the explicit asynchronous member through the interface cast, which then
            // calls base.Channel.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getPrintDataConverterSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setPrintDataConverterSetting. The envelope goes straight
        /// to the channel, and the full reply comes back.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setPrintDataConverterSetting(quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingRequest request) {
            return base.Channel.setPrintDataConverterSetting(request);
        }
        
        /// <summary>
        /// Public synchronous overload: it packs the header and body into one envelope, waits for
        /// the reply, and returns only setPrintDataConverterSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingResponse setPrintDataConverterSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSetting setPrintDataConverterSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPrintDataConverterSetting = setPrintDataConverterSetting1;
            // The interface cast routes the call to the explicit member, which is the only code
            // here that touches base.Channel for this operation.
            quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setPrintDataConverterSetting(inValue);
            // The caller receives only the body member of the reply envelope.
            return retVal.setPrintDataConverterSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setPrintDataConverterSetting, forwarding to the channel
        /// with no await.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setPrintDataConverterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingRequest request) {
            return base.Channel.setPrintDataConverterSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload returning the envelope task; unlike the synchronous twin, the body is not
        /// unwrapped here.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingResponse1> setPrintDataConverterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSetting setPrintDataConverterSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setPrintDataConverterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPrintDataConverterSetting = setPrintDataConverterSetting;
            // The envelope is complete before this line runs, and the channel task is returned at
            // once without awaiting.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setPrintDataConverterSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getHddBackupSetting. It passes the envelope to
        /// base.Channel and returns the reply envelope unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getHddBackupSetting(quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingRequest request) {
            return base.Channel.getHddBackupSetting(request);
        }
        
        /// <summary>
        /// Synchronous getHddBackupSetting overload: it wraps header and body, calls through the
        /// interface, and returns getHddBackupSettingResponse from the reply.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingResponse getHddBackupSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSetting getHddBackupSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHddBackupSetting = getHddBackupSetting1;
            // A channel fault or communication error thrown here is not handled in this class and
            // reaches the caller unchanged.
            quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getHddBackupSetting(inValue);
            // Returns the body member only; it is null if the reply envelope's member is null,
            // since it is handed back with no check.
            return retVal.getHddBackupSettingResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for getHddBackupSetting; the task comes straight from the
        /// channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getHddBackupSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingRequest request) {
            return base.Channel.getHddBackupSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload: the awaited result is the getHddBackupSettingResponse1 envelope, and its
        /// getHddBackupSettingResponse member holds the body.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingResponse1> getHddBackupSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSetting getHddBackupSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getHddBackupSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getHddBackupSetting = getHddBackupSetting;
            // The interface cast sends this single-argument call to the explicit member, not to
            // either public two-argument overload.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getHddBackupSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setHddBackupSetting. It forwards the envelope and
        /// returns the full reply from the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setHddBackupSetting(quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingRequest request) {
            return base.Channel.setHddBackupSetting(request);
        }
        
        /// <summary>
        /// Public synchronous setter: it builds a setHddBackupSettingRequest from the session
        /// header and body, blocks for the reply, and returns its inner response.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingResponse setHddBackupSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSetting setHddBackupSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setHddBackupSetting = setHddBackupSetting1;
            // The current thread waits here until the channel returns or throws.
            quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setHddBackupSetting(inValue);
            // Only setHddBackupSettingResponse leaves this method; the envelope around it is
            // dropped.
            return retVal.setHddBackupSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setHddBackupSetting. The channel's task is returned as
        /// is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setHddBackupSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingRequest request) {
            return base.Channel.setHddBackupSettingAsync(request);
        }
        
        /// <summary>
        /// Returns the envelope task; callers unwrap setHddBackupSettingResponse themselves after
        /// awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingResponse1> setHddBackupSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSetting setHddBackupSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setHddBackupSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setHddBackupSetting = setHddBackupSetting;
            // The arguments are copied into the envelope by reference before the channel task is
            // requested.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setHddBackupSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for loginMDSToken. Like the settings calls, it takes an
        /// envelope that already holds a session header and forwards it to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.loginMDSToken(quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenRequest request) {
            return base.Channel.loginMDSToken(request);
        }
        
        /// <summary>
        /// Synchronous loginMDSToken overload: even this call takes a sessionTokenType header,
        /// which is placed in the envelope next to the loginMDSToken body before the call blocks on
        /// the channel.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenResponse loginMDSToken(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.loginMDSToken loginMDSToken1) {
            quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.loginMDSToken = loginMDSToken1;
            // The reply envelope comes back from the explicit member; no token or header from it
            // is stored on this client, so nothing carries over to later calls.
            quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).loginMDSToken(inValue);
            // Returns the loginMDSTokenResponse body; reading anything from it is left to the
            // caller.
            return retVal.loginMDSTokenResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for loginMDSToken, handing the envelope to base.Channel and
        /// returning its task.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.loginMDSTokenAsync(quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenRequest request) {
            return base.Channel.loginMDSTokenAsync(request);
        }
        
        /// <summary>
        /// Async loginMDSToken overload: it builds the envelope and returns
        /// Task&lt;loginMDSTokenResponse1&gt;, so the body sits in loginMDSTokenResponse of the
        /// awaited envelope.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenResponse1> loginMDSTokenAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.loginMDSToken loginMDSToken) {
            quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.loginMDSTokenRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.loginMDSToken = loginMDSToken;
            // The call is routed through the interface so that the explicit member makes the
            // channel call.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).loginMDSTokenAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getAllCustomSizeScanSetting. It forwards the prebuilt
        /// envelope and returns the full reply.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getAllCustomSizeScanSetting(quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingRequest request) {
            return base.Channel.getAllCustomSizeScanSetting(request);
        }
        
        /// <summary>
        /// Synchronous overload: it wraps header and body into a
        /// getAllCustomSizeScanSettingRequest, waits on the channel, and returns
        /// getAllCustomSizeScanSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingResponse getAllCustomSizeScanSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSetting getAllCustomSizeScanSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllCustomSizeScanSetting = getAllCustomSizeScanSetting1;
            // Errors raised by the channel pass through here uncaught.
            quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getAllCustomSizeScanSetting(inValue);
            // Only the body member of the reply is returned to the caller.
            return retVal.getAllCustomSizeScanSettingResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for getAllCustomSizeScanSetting, taken straight from the
        /// channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getAllCustomSizeScanSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingRequest request) {
            return base.Channel.getAllCustomSizeScanSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload: it fills the envelope and returns the channel task of the response
        /// envelope, not of the body.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingResponse1> getAllCustomSizeScanSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSetting getAllCustomSizeScanSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getAllCustomSizeScanSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getAllCustomSizeScanSetting = getAllCustomSizeScanSetting;
            // The interface cast reaches the explicit asynchronous member, which owns the channel
            // call.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getAllCustomSizeScanSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setAllCustomSizeScanSetting. The envelope goes to the
        /// channel unchanged, and the whole reply comes back.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setAllCustomSizeScanSetting(quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingRequest request) {
            return base.Channel.setAllCustomSizeScanSetting(request);
        }
        
        /// <summary>
        /// Public synchronous setter: header and body go into one envelope, the call blocks, and
        /// setAllCustomSizeScanSettingResponse is returned.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingResponse setAllCustomSizeScanSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSetting setAllCustomSizeScanSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setAllCustomSizeScanSetting = setAllCustomSizeScanSetting1;
            // Blocks the calling thread until the channel replies or throws.
            quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setAllCustomSizeScanSetting(inValue);
            // The envelope is dropped and its body member is returned.
            return retVal.setAllCustomSizeScanSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setAllCustomSizeScanSetting; no await, so the channel's
        /// task goes back as is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setAllCustomSizeScanSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingRequest request) {
            return base.Channel.setAllCustomSizeScanSettingAsync(request);
        }
        
        /// <summary>
        /// Returns Task&lt;setAllCustomSizeScanSettingResponse1&gt;; the caller reads
        /// setAllCustomSizeScanSettingResponse after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingResponse1> setAllCustomSizeScanSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSetting setAllCustomSizeScanSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setAllCustomSizeScanSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setAllCustomSizeScanSetting = setAllCustomSizeScanSetting;
            // The envelope is complete before this line runs, and the channel task is returned at
            // once.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setAllCustomSizeScanSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getPrinterSetting. It forwards to base.Channel and
        /// returns the reply envelope.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getPrinterSetting(quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingRequest request) {
            return base.Channel.getPrinterSetting(request);
        }
        
        /// <summary>
        /// Synchronous getPrinterSetting overload: it packs the session header and body, calls
        /// through the interface, and unwraps getPrinterSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingResponse getPrinterSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getPrinterSetting getPrinterSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPrinterSetting = getPrinterSetting1;
            // Any exception from the channel reaches the caller from this line, since nothing here
            // catches it.
            quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getPrinterSetting(inValue);
            // Only the inner response object is returned; the envelope type stays inside this
            // method.
            return retVal.getPrinterSettingResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for getPrinterSetting, forwarding the envelope to the
        /// channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getPrinterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingRequest request) {
            return base.Channel.getPrinterSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload: the awaited value is the getPrinterSettingResponse1 envelope, with the
        /// body in its getPrinterSettingResponse member.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingResponse1> getPrinterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getPrinterSetting getPrinterSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getPrinterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPrinterSetting = getPrinterSetting;
            // The interface cast sends the one-argument call to the explicit member declared
            // above.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getPrinterSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setPrinterSetting. It hands the envelope to the channel
        /// and returns the full reply.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setPrinterSetting(quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingRequest request) {
            return base.Channel.setPrinterSetting(request);
        }
        
        /// <summary>
        /// Public synchronous setter: it builds a setPrinterSettingRequest from header and body,
        /// blocks for the reply, and returns setPrinterSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingResponse setPrinterSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setPrinterSetting setPrinterSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPrinterSetting = setPrinterSetting1;
            // The calling thread waits here until the channel finishes the exchange or throws.
            quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setPrinterSetting(inValue);
            // The body member is returned and the rest of the envelope is discarded.
            return retVal.setPrinterSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setPrinterSetting, returning the channel's task
        /// directly.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setPrinterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingRequest request) {
            return base.Channel.setPrinterSettingAsync(request);
        }
        
        /// <summary>
        /// Returns the envelope task; after awaiting, setPrinterSettingResponse holds the body.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingResponse1> setPrinterSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setPrinterSetting setPrinterSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setPrinterSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPrinterSetting = setPrinterSetting;
            // Argument values are placed in the envelope before the task is obtained, so they are
            // fixed at call time.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setPrinterSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getPanelCustomizeSetting. It sends the envelope over the
        /// channel and returns the full reply.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getPanelCustomizeSetting(quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingRequest request) {
            return base.Channel.getPanelCustomizeSetting(request);
        }
        
        /// <summary>
        /// Synchronous overload: it wraps header and body into a getPanelCustomizeSettingRequest,
        /// waits for the channel, and returns getPanelCustomizeSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingResponse getPanelCustomizeSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSetting getPanelCustomizeSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPanelCustomizeSetting = getPanelCustomizeSetting1;
            // Channel exceptions pass through here to the caller with no handling in this class.
            quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getPanelCustomizeSetting(inValue);
            // Only the body member of the reply envelope is handed back.
            return retVal.getPanelCustomizeSettingResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for getPanelCustomizeSetting, taken straight from
        /// base.Channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getPanelCustomizeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingRequest request) {
            return base.Channel.getPanelCustomizeSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload returning Task&lt;getPanelCustomizeSettingResponse1&gt;; the body is not
        /// unwrapped here.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingResponse1> getPanelCustomizeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSetting getPanelCustomizeSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getPanelCustomizeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getPanelCustomizeSetting = getPanelCustomizeSetting;
            // The interface cast makes the explicit member, not this overload, perform the channel
            // call.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getPanelCustomizeSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setPanelCustomizeSetting. The envelope is forwarded
        /// unchanged, and the full reply is returned.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setPanelCustomizeSetting(quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingRequest request) {
            return base.Channel.setPanelCustomizeSetting(request);
        }
        
        /// <summary>
        /// Public synchronous setter: it packs the session header and body, blocks on the channel,
        /// and returns setPanelCustomizeSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingResponse setPanelCustomizeSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSetting setPanelCustomizeSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPanelCustomizeSetting = setPanelCustomizeSetting1;
            // Blocks until the reply arrives or the channel throws.
            quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setPanelCustomizeSetting(inValue);
            // The envelope is dropped and its body member is returned.
            return retVal.setPanelCustomizeSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setPanelCustomizeSetting; the channel's task is
        /// returned without await.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setPanelCustomizeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingRequest request) {
            return base.Channel.setPanelCustomizeSettingAsync(request);
        }
        
        /// <summary>
        /// Returns the envelope task; callers read setPanelCustomizeSettingResponse after awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingResponse1> setPanelCustomizeSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSetting setPanelCustomizeSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setPanelCustomizeSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setPanelCustomizeSetting = setPanelCustomizeSetting;
            // The envelope is fully filled before the task is requested through the interface.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setPanelCustomizeSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for getCertificateSetting. It forwards the envelope to
        /// base.Channel and returns the reply envelope.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getCertificateSetting(quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingRequest request) {
            return base.Channel.getCertificateSetting(request);
        }
        
        /// <summary>
        /// Synchronous getCertificateSetting overload: it builds the envelope from header and body,
        /// calls through the interface, and returns getCertificateSettingResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingResponse getCertificateSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getCertificateSetting getCertificateSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getCertificateSetting = getCertificateSetting1;
            // Exceptions from the channel are not caught here and reach the caller as thrown.
            quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getCertificateSetting(inValue);
            // The caller gets only the body member; the surrounding envelope is not exposed.
            return retVal.getCertificateSettingResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for getCertificateSetting, straight from the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.getCertificateSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingRequest request) {
            return base.Channel.getCertificateSettingAsync(request);
        }
        
        /// <summary>
        /// Async overload whose awaited result is the getCertificateSettingResponse1 envelope; the
        /// body is in getCertificateSettingResponse.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingResponse1> getCertificateSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.getCertificateSetting getCertificateSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.getCertificateSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.getCertificateSetting = getCertificateSetting;
            // The interface cast reaches the explicit asynchronous member, which makes the channel
            // call.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).getCertificateSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for setCertificateSetting. The envelope goes to the channel
        /// as given, and the whole reply comes back.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setCertificateSetting(quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingRequest request) {
            return base.Channel.setCertificateSetting(request);
        }
        
        /// <summary>
        /// Public synchronous setter: header and body go into a setCertificateSettingRequest, the
        /// call blocks, and setCertificateSettingResponse is returned.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingResponse setCertificateSetting(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setCertificateSetting setCertificateSetting1) {
            quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setCertificateSetting = setCertificateSetting1;
            // The current thread waits here for the channel to reply or throw.
            quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setCertificateSetting(inValue);
            // Returns the inner response and drops the envelope.
            return retVal.setCertificateSettingResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for setCertificateSetting; the channel's task is returned
        /// as is.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.setCertificateSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingRequest request) {
            return base.Channel.setCertificateSettingAsync(request);
        }
        
        /// <summary>
        /// Returns Task&lt;setCertificateSettingResponse1&gt;; unwrapping the body is left to the
        /// caller.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingResponse1> setCertificateSettingAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.setCertificateSetting setCertificateSetting) {
            quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.setCertificateSettingRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.setCertificateSetting = setCertificateSetting;
            // Arguments are fixed into the envelope before the interface call returns the task.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).setCertificateSettingAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for createCertificate. It passes the envelope to
        /// base.Channel and returns the full reply envelope.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.createCertificateResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.createCertificate(quaravan.Solvimex.Connector.OpenPlatform.createCertificateRequest request) {
            return base.Channel.createCertificate(request);
        }
        
        /// <summary>
        /// Synchronous createCertificate overload: it packs the session header and body, waits on
        /// the channel, and returns createCertificateResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.createCertificateResponse createCertificate(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.createCertificate createCertificate1) {
            quaravan.Solvimex.Connector.OpenPlatform.createCertificateRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.createCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createCertificate = createCertificate1;
            // A fault or communication error from the channel propagates from this line uncaught.
            quaravan.Solvimex.Connector.OpenPlatform.createCertificateResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).createCertificate(inValue);
            // Only the body member of the reply is returned.
            return retVal.createCertificateResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for createCertificate, forwarding directly to the
        /// channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.createCertificateResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.createCertificateAsync(quaravan.Solvimex.Connector.OpenPlatform.createCertificateRequest request) {
            return base.Channel.createCertificateAsync(request);
        }
        
        /// <summary>
        /// Async overload: the awaited envelope carries the body in createCertificateResponse; this
        /// method does not unwrap it.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.createCertificateResponse1> createCertificateAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.createCertificate createCertificate) {
            quaravan.Solvimex.Connector.OpenPlatform.createCertificateRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.createCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.createCertificate = createCertificate;
            // The interface cast routes the call to the explicit asynchronous member.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).createCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for deleteCertificate. The envelope goes to the channel
        /// unchanged, and the full reply is returned.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.deleteCertificate(quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateRequest request) {
            return base.Channel.deleteCertificate(request);
        }
        
        /// <summary>
        /// Public synchronous deleteCertificate: it builds the envelope from header and body,
        /// blocks for the reply, and returns deleteCertificateResponse.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateResponse deleteCertificate(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.deleteCertificate deleteCertificate1) {
            quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteCertificate = deleteCertificate1;
            // The calling thread blocks here; channel exceptions reach the caller directly.
            quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).deleteCertificate(inValue);
            // The envelope is discarded and only its body member goes back.
            return retVal.deleteCertificateResponse;
        }
        
        /// <summary>
        /// Asynchronous explicit member for deleteCertificate; the channel's task is returned
        /// without await.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.deleteCertificateAsync(quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateRequest request) {
            return base.Channel.deleteCertificateAsync(request);
        }
        
        /// <summary>
        /// Returns the envelope task; after awaiting, deleteCertificateResponse holds the body.
        /// </summary>
        public System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateResponse1> deleteCertificateAsync(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.deleteCertificate deleteCertificate) {
            quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.deleteCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.deleteCertificate = deleteCertificate;
            // The envelope is complete before the interface call hands back the channel's task.
            return ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).deleteCertificateAsync(inValue);
        }
        
        /// <summary>
        /// Explicit synchronous member for importCertificate. It forwards the envelope to
        /// base.Channel and returns the whole reply envelope.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        quaravan.Solvimex.Connector.OpenPlatform.importCertificateResponse1 quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.importCertificate(quaravan.Solvimex.Connector.OpenPlatform.importCertificateRequest request) {
            return base.Channel.importCertificate(request);
        }
        
        /// <summary>
        /// Synchronous importCertificate overload: it wraps the session header and body, calls
        /// through the interface, and returns importCertificateResponse from the reply.
        /// </summary>
        public quaravan.Solvimex.Connector.OpenPlatform.importCertificateResponse importCertificate(quaravan.Solvimex.Connector.OpenPlatform.sessionTokenType sessionHeader, quaravan.Solvimex.Connector.OpenPlatform.importCertificate importCertificate1) {
            quaravan.Solvimex.Connector.OpenPlatform.importCertificateRequest inValue = new quaravan.Solvimex.Connector.OpenPlatform.importCertificateRequest();
            inValue.sessionHeader = sessionHeader;
            inValue.importCertificate = importCertificate1;
            // Blocks until the channel replies; any exception it throws leaves this method
            // unchanged.
            quaravan.Solvimex.Connector.OpenPlatform.importCertificateResponse1 retVal = ((quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType)(this)).importCertificate(inValue);
            // The caller receives only the body member of the reply envelope.
            return retVal.importCertificateResponse;
        }
        
        /// <summary>
        /// Task-returning explicit member for importCertificate. Its only argument is a prebuilt
        /// importCertificateRequest, so a caller awaiting it must set sessionHeader and
        /// importCertificate on the envelope first, then read importCertificateResponse from the
        /// awaited result.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<quaravan.Solvimex.Connector.OpenPlatform.importCertificateResponse1> quaravan.Solvimex.Connector.OpenPlatform.OutputManagementServicePortType.importCertificateAsync(quaravan.Solvimex.Connector.OpenPlatform.importCertificateRequest request) {
            return base.Channel.importCertificateAsync(request);
        }
    }
}
#pragma warning restore 1591
