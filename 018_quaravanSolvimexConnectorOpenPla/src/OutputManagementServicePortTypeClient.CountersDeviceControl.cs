/*
 * Exposes one WCF client for the OutputManagementServicePortType contract, with every operation
 * offered in up to four forms. Explicit interface methods take a request wrapper and pass it
 * straight to the channel that ClientBase manages. Public overloads take the session header and
 * the body separately, build that wrapper, and call the explicit method through a cast to the
 * interface. Synchronous overloads unwrap and return only the inner body, while asynchronous
 * overloads return a task for the whole wrapper. No exceptions are caught anywhere, so channel
 * faults and communication errors reach the caller unchanged.
 */
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ServiceModel;
using System.Threading.Tasks;

namespace quaravan.Solvimex.Connector.OpenPlatform
{
	public partial class OutputManagementServicePortTypeClient : ClientBase<OutputManagementServicePortType>, OutputManagementServicePortType
	{
		/// <summary>
		/// Builds a getFaxTransmissionCountRequest from the token and body, sends it through the
		/// interface's synchronous member, and returns only the wrapper's
		/// getFaxTransmissionCountResponse property. For example, getFaxTransmissionCount(token,
		/// body) creates a request with sessionHeader = token and getFaxTransmissionCount = body,
		/// gets back a wrapper from the channel, and hands out that wrapper's inner response.
		/// </summary>
		public getFaxTransmissionCountResponse getFaxTransmissionCount(sessionTokenType sessionHeader, getFaxTransmissionCount getFaxTransmissionCount1)
		{
			// The cast to the interface is needed because the one-argument request overloads are
			// explicit interface implementations, which can be called only through an
			// interface-typed reference. Without the cast, the class would have no member that
			// accepts a single request argument.
			return ((OutputManagementServicePortType)this).getFaxTransmissionCount(new getFaxTransmissionCountRequest
			{
				sessionHeader = sessionHeader,
				getFaxTransmissionCount = getFaxTransmissionCount1
			}).getFaxTransmissionCountResponse;
		}

		/// <summary>
		/// EditorBrowsable Advanced hides this wrapper-based overload from default IntelliSense
		/// listings. Being an explicit implementation, it can be reached only through an
		/// OutputManagementServicePortType reference, such as the cast used by the public
		/// overloads.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getFaxTransmissionCountResponse1> OutputManagementServicePortType.getFaxTransmissionCountAsync(getFaxTransmissionCountRequest request)
		{
			// Returns the channel's task directly, without async or await. Anything the channel
			// throws while starting the call leaves this method at once, and faults from the
			// operation itself appear when the caller awaits the task.
			return base.Channel.getFaxTransmissionCountAsync(request);
		}

		/// <summary>
		/// Unlike the synchronous overload, this returns a task for the full
		/// getFaxTransmissionCountResponse1 wrapper, so callers read the inner response themselves
		/// after awaiting. In the initializer, the left-hand getFaxTransmissionCount names the
		/// request property and the right-hand one names the parameter.
		/// </summary>
		public Task<getFaxTransmissionCountResponse1> getFaxTransmissionCountAsync(sessionTokenType sessionHeader, getFaxTransmissionCount getFaxTransmissionCount)
		{
			return ((OutputManagementServicePortType)this).getFaxTransmissionCountAsync(new getFaxTransmissionCountRequest
			{
				sessionHeader = sessionHeader,
				getFaxTransmissionCount = getFaxTransmissionCount
			});
		}

		/// <summary>
		/// Passes the prepared reception-count request unchanged to the channel and returns
		/// whatever wrapper the channel produces.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getFaxReceptionCountResponse1 OutputManagementServicePortType.getFaxReceptionCount(getFaxReceptionCountRequest request)
		{
			return base.Channel.getFaxReceptionCount(request);
		}

		/// <summary>
		/// Wraps the token and body, calls the explicit member above through the interface cast,
		/// and returns the inner getFaxReceptionCountResponse rather than the
		/// getFaxReceptionCountResponse1 wrapper.
		/// </summary>
		public getFaxReceptionCountResponse getFaxReceptionCount(sessionTokenType sessionHeader, getFaxReceptionCount getFaxReceptionCount1)
		{
			return ((OutputManagementServicePortType)this).getFaxReceptionCount(new getFaxReceptionCountRequest
			{
				sessionHeader = sessionHeader,
				getFaxReceptionCount = getFaxReceptionCount1
			}).getFaxReceptionCountResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getFaxReceptionCountResponse1> OutputManagementServicePortType.getFaxReceptionCountAsync(getFaxReceptionCountRequest request)
		{
			return base.Channel.getFaxReceptionCountAsync(request);
		}

		/// <summary>
		/// Returns a task for the whole getFaxReceptionCountResponse1 wrapper; the body is not
		/// unwrapped as it is in the synchronous form.
		/// </summary>
		public Task<getFaxReceptionCountResponse1> getFaxReceptionCountAsync(sessionTokenType sessionHeader, getFaxReceptionCount getFaxReceptionCount)
		{
			return ((OutputManagementServicePortType)this).getFaxReceptionCountAsync(new getFaxReceptionCountRequest
			{
				sessionHeader = sessionHeader,
				getFaxReceptionCount = getFaxReceptionCount
			});
		}

		/// <summary>
		/// Sends a ready-made getDeviceTotalRequest through the channel. The public two-argument
		/// overload below builds its request and routes through this member.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getDeviceTotalResponse1 OutputManagementServicePortType.getDeviceTotal(getDeviceTotalRequest request)
		{
			return base.Channel.getDeviceTotal(request);
		}

		/// <summary>
		/// The call path runs getDeviceTotal(token, body), then a new getDeviceTotalRequest, then
		/// the explicit member above, then Channel.getDeviceTotal. The result is the
		/// getDeviceTotalResponse1 wrapper, from which only getDeviceTotalResponse is returned.
		/// </summary>
		public getDeviceTotalResponse getDeviceTotal(sessionTokenType sessionHeader, getDeviceTotal getDeviceTotal1)
		{
			return ((OutputManagementServicePortType)this).getDeviceTotal(new getDeviceTotalRequest
			{
				sessionHeader = sessionHeader,
				getDeviceTotal = getDeviceTotal1
			}).getDeviceTotalResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getDeviceTotalResponse1> OutputManagementServicePortType.getDeviceTotalAsync(getDeviceTotalRequest request)
		{
			return base.Channel.getDeviceTotalAsync(request);
		}

		public Task<getDeviceTotalResponse1> getDeviceTotalAsync(sessionTokenType sessionHeader, getDeviceTotal getDeviceTotal)
		{
			return ((OutputManagementServicePortType)this).getDeviceTotalAsync(new getDeviceTotalRequest
			{
				sessionHeader = sessionHeader,
				getDeviceTotal = getDeviceTotal
			});
		}

		/// <summary>
		/// Channel call for resetAllCounters. The wrapper it receives already carries the session
		/// header, which is set by the public overload or by a caller using the interface directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		resetAllCountersResponse1 OutputManagementServicePortType.resetAllCounters(resetAllCountersRequest request)
		{
			return base.Channel.resetAllCounters(request);
		}

		/// <summary>
		/// Synchronous resetAllCounters returns only the inner resetAllCountersResponse, so the
		/// caller never sees the resetAllCountersResponse1 wrapper.
		/// </summary>
		public resetAllCountersResponse resetAllCounters(sessionTokenType sessionHeader, resetAllCounters resetAllCounters1)
		{
			return ((OutputManagementServicePortType)this).resetAllCounters(new resetAllCountersRequest
			{
				sessionHeader = sessionHeader,
				resetAllCounters = resetAllCounters1
			}).resetAllCountersResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<resetAllCountersResponse1> OutputManagementServicePortType.resetAllCountersAsync(resetAllCountersRequest request)
		{
			return base.Channel.resetAllCountersAsync(request);
		}

		public Task<resetAllCountersResponse1> resetAllCountersAsync(sessionTokenType sessionHeader, resetAllCounters resetAllCounters)
		{
			return ((OutputManagementServicePortType)this).resetAllCountersAsync(new resetAllCountersRequest
			{
				sessionHeader = sessionHeader,
				resetAllCounters = resetAllCounters
			});
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		resetCounterResponse1 OutputManagementServicePortType.resetCounter(resetCounterRequest request)
		{
			return base.Channel.resetCounter(request);
		}

		/// <summary>
		/// resetCounter follows the same path as resetAllCounters but sends the resetCounter body
		/// type instead. Each call here builds a new request wrapper, so nothing from earlier calls
		/// is reused.
		/// </summary>
		public resetCounterResponse resetCounter(sessionTokenType sessionHeader, resetCounter resetCounter1)
		{
			return ((OutputManagementServicePortType)this).resetCounter(new resetCounterRequest
			{
				sessionHeader = sessionHeader,
				resetCounter = resetCounter1
			}).resetCounterResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<resetCounterResponse1> OutputManagementServicePortType.resetCounterAsync(resetCounterRequest request)
		{
			return base.Channel.resetCounterAsync(request);
		}

		public Task<resetCounterResponse1> resetCounterAsync(sessionTokenType sessionHeader, resetCounter resetCounter)
		{
			return ((OutputManagementServicePortType)this).resetCounterAsync(new resetCounterRequest
			{
				sessionHeader = sessionHeader,
				resetCounter = resetCounter
			});
		}

		/// <summary>
		/// Explicit channel forwarder for lockControlPanel; it returns the
		/// lockControlPanelResponse1 wrapper as received.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		lockControlPanelResponse1 OutputManagementServicePortType.lockControlPanel(lockControlPanelRequest request)
		{
			return base.Channel.lockControlPanel(request);
		}

		/// <summary>
		/// Builds a lockControlPanelRequest from the token and body and returns the inner
		/// lockControlPanelResponse taken from the wrapper.
		/// </summary>
		public lockControlPanelResponse lockControlPanel(sessionTokenType sessionHeader, lockControlPanel lockControlPanel1)
		{
			return ((OutputManagementServicePortType)this).lockControlPanel(new lockControlPanelRequest
			{
				sessionHeader = sessionHeader,
				lockControlPanel = lockControlPanel1
			}).lockControlPanelResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<lockControlPanelResponse1> OutputManagementServicePortType.lockControlPanelAsync(lockControlPanelRequest request)
		{
			return base.Channel.lockControlPanelAsync(request);
		}

		public Task<lockControlPanelResponse1> lockControlPanelAsync(sessionTokenType sessionHeader, lockControlPanel lockControlPanel)
		{
			return ((OutputManagementServicePortType)this).lockControlPanelAsync(new lockControlPanelRequest
			{
				sessionHeader = sessionHeader,
				lockControlPanel = lockControlPanel
			});
		}

		/// <summary>
		/// Explicit channel forwarder for releaseControlPanel, the counterpart operation to
		/// lockControlPanel on this same contract.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		releaseControlPanelResponse1 OutputManagementServicePortType.releaseControlPanel(releaseControlPanelRequest request)
		{
			return base.Channel.releaseControlPanel(request);
		}

		/// <summary>
		/// Synchronous releaseControlPanel. Like every operation here, it adds no pairing or state
		/// tracking, so any required order relative to lockControlPanel is left to the caller and
		/// the service.
		/// </summary>
		public releaseControlPanelResponse releaseControlPanel(sessionTokenType sessionHeader, releaseControlPanel releaseControlPanel1)
		{
			return ((OutputManagementServicePortType)this).releaseControlPanel(new releaseControlPanelRequest
			{
				sessionHeader = sessionHeader,
				releaseControlPanel = releaseControlPanel1
			}).releaseControlPanelResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<releaseControlPanelResponse1> OutputManagementServicePortType.releaseControlPanelAsync(releaseControlPanelRequest request)
		{
			return base.Channel.releaseControlPanelAsync(request);
		}

		public Task<releaseControlPanelResponse1> releaseControlPanelAsync(sessionTokenType sessionHeader, releaseControlPanel releaseControlPanel)
		{
			return ((OutputManagementServicePortType)this).releaseControlPanelAsync(new releaseControlPanelRequest
			{
				sessionHeader = sessionHeader,
				releaseControlPanel = releaseControlPanel
			});
		}

		/// <summary>
		/// Explicit forwarder for lockScreen, which has the same wrapper-in, wrapper-out shape as
		/// the control panel operations.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		lockScreenResponse1 OutputManagementServicePortType.lockScreen(lockScreenRequest request)
		{
			return base.Channel.lockScreen(request);
		}

		public lockScreenResponse lockScreen(sessionTokenType sessionHeader, lockScreen lockScreen1)
		{
			return ((OutputManagementServicePortType)this).lockScreen(new lockScreenRequest
			{
				sessionHeader = sessionHeader,
				lockScreen = lockScreen1
			}).lockScreenResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<lockScreenResponse1> OutputManagementServicePortType.lockScreenAsync(lockScreenRequest request)
		{
			return base.Channel.lockScreenAsync(request);
		}

		public Task<lockScreenResponse1> lockScreenAsync(sessionTokenType sessionHeader, lockScreen lockScreen)
		{
			return ((OutputManagementServicePortType)this).lockScreenAsync(new lockScreenRequest
			{
				sessionHeader = sessionHeader,
				lockScreen = lockScreen
			});
		}

		/// <summary>
		/// Explicit forwarder for releaseScreen, paired by name with lockScreen above.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		releaseScreenResponse1 OutputManagementServicePortType.releaseScreen(releaseScreenRequest request)
		{
			return base.Channel.releaseScreen(request);
		}

		public releaseScreenResponse releaseScreen(sessionTokenType sessionHeader, releaseScreen releaseScreen1)
		{
			return ((OutputManagementServicePortType)this).releaseScreen(new releaseScreenRequest
			{
				sessionHeader = sessionHeader,
				releaseScreen = releaseScreen1
			}).releaseScreenResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<releaseScreenResponse1> OutputManagementServicePortType.releaseScreenAsync(releaseScreenRequest request)
		{
			return base.Channel.releaseScreenAsync(request);
		}

		public Task<releaseScreenResponse1> releaseScreenAsync(sessionTokenType sessionHeader, releaseScreen releaseScreen)
		{
			return ((OutputManagementServicePortType)this).releaseScreenAsync(new releaseScreenRequest
			{
				sessionHeader = sessionHeader,
				releaseScreen = releaseScreen
			});
		}

		/// <summary>
		/// Explicit forwarder for getBasicDeviceInfo, which hands a ready-made request to the
		/// channel.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getBasicDeviceInfoResponse1 OutputManagementServicePortType.getBasicDeviceInfo(getBasicDeviceInfoRequest request)
		{
			return base.Channel.getBasicDeviceInfo(request);
		}

		/// <summary>
		/// Returns the inner getBasicDeviceInfoResponse. Any fault raised by the channel propagates
		/// out of this call, because nothing here catches it.
		/// </summary>
		public getBasicDeviceInfoResponse getBasicDeviceInfo(sessionTokenType sessionHeader, getBasicDeviceInfo getBasicDeviceInfo1)
		{
			return ((OutputManagementServicePortType)this).getBasicDeviceInfo(new getBasicDeviceInfoRequest
			{
				sessionHeader = sessionHeader,
				getBasicDeviceInfo = getBasicDeviceInfo1
			}).getBasicDeviceInfoResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getBasicDeviceInfoResponse1> OutputManagementServicePortType.getBasicDeviceInfoAsync(getBasicDeviceInfoRequest request)
		{
			return base.Channel.getBasicDeviceInfoAsync(request);
		}

		public Task<getBasicDeviceInfoResponse1> getBasicDeviceInfoAsync(sessionTokenType sessionHeader, getBasicDeviceInfo getBasicDeviceInfo)
		{
			return ((OutputManagementServicePortType)this).getBasicDeviceInfoAsync(new getBasicDeviceInfoRequest
			{
				sessionHeader = sessionHeader,
				getBasicDeviceInfo = getBasicDeviceInfo
			});
		}

		/// <summary>
		/// Explicit forwarder for getDeviceStatus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getDeviceStatusResponse1 OutputManagementServicePortType.getDeviceStatus(getDeviceStatusRequest request)
		{
			return base.Channel.getDeviceStatus(request);
		}

		/// <summary>
		/// Wraps the token and body into a getDeviceStatusRequest and returns the inner
		/// getDeviceStatusResponse from the resulting wrapper.
		/// </summary>
		public getDeviceStatusResponse getDeviceStatus(sessionTokenType sessionHeader, getDeviceStatus getDeviceStatus1)
		{
			return ((OutputManagementServicePortType)this).getDeviceStatus(new getDeviceStatusRequest
			{
				sessionHeader = sessionHeader,
				getDeviceStatus = getDeviceStatus1
			}).getDeviceStatusResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getDeviceStatusResponse1> OutputManagementServicePortType.getDeviceStatusAsync(getDeviceStatusRequest request)
		{
			return base.Channel.getDeviceStatusAsync(request);
		}

		public Task<getDeviceStatusResponse1> getDeviceStatusAsync(sessionTokenType sessionHeader, getDeviceStatus getDeviceStatus)
		{
			return ((OutputManagementServicePortType)this).getDeviceStatusAsync(new getDeviceStatusRequest
			{
				sessionHeader = sessionHeader,
				getDeviceStatus = getDeviceStatus
			});
		}

		/// <summary>
		/// Explicit forwarder for requestPowerControl; the request is passed to the channel
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		requestPowerControlResponse1 OutputManagementServicePortType.requestPowerControl(requestPowerControlRequest request)
		{
			return base.Channel.requestPowerControl(request);
		}

		/// <summary>
		/// Synchronous requestPowerControl, which blocks the calling thread until the channel
		/// returns the requestPowerControlResponse1 wrapper, then returns its inner body.
		/// </summary>
		public requestPowerControlResponse requestPowerControl(sessionTokenType sessionHeader, requestPowerControl requestPowerControl1)
		{
			return ((OutputManagementServicePortType)this).requestPowerControl(new requestPowerControlRequest
			{
				sessionHeader = sessionHeader,
				requestPowerControl = requestPowerControl1
			}).requestPowerControlResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<requestPowerControlResponse1> OutputManagementServicePortType.requestPowerControlAsync(requestPowerControlRequest request)
		{
			return base.Channel.requestPowerControlAsync(request);
		}

		public Task<requestPowerControlResponse1> requestPowerControlAsync(sessionTokenType sessionHeader, requestPowerControl requestPowerControl)
		{
			return ((OutputManagementServicePortType)this).requestPowerControlAsync(new requestPowerControlRequest
			{
				sessionHeader = sessionHeader,
				requestPowerControl = requestPowerControl
			});
		}

		/// <summary>
		/// Explicit forwarder for deleteAllEWBHistory.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		deleteAllEWBHistoryResponse1 OutputManagementServicePortType.deleteAllEWBHistory(deleteAllEWBHistoryRequest request)
		{
			return base.Channel.deleteAllEWBHistory(request);
		}

		public deleteAllEWBHistoryResponse deleteAllEWBHistory(sessionTokenType sessionHeader, deleteAllEWBHistory deleteAllEWBHistory1)
		{
			return ((OutputManagementServicePortType)this).deleteAllEWBHistory(new deleteAllEWBHistoryRequest
			{
				sessionHeader = sessionHeader,
				deleteAllEWBHistory = deleteAllEWBHistory1
			}).deleteAllEWBHistoryResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<deleteAllEWBHistoryResponse1> OutputManagementServicePortType.deleteAllEWBHistoryAsync(deleteAllEWBHistoryRequest request)
		{
			return base.Channel.deleteAllEWBHistoryAsync(request);
		}

		public Task<deleteAllEWBHistoryResponse1> deleteAllEWBHistoryAsync(sessionTokenType sessionHeader, deleteAllEWBHistory deleteAllEWBHistory)
		{
			return ((OutputManagementServicePortType)this).deleteAllEWBHistoryAsync(new deleteAllEWBHistoryRequest
			{
				sessionHeader = sessionHeader,
				deleteAllEWBHistory = deleteAllEWBHistory
			});
		}

		/// <summary>
		/// Explicit forwarder for getImageLog.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getImageLogResponse1 OutputManagementServicePortType.getImageLog(getImageLogRequest request)
		{
			return base.Channel.getImageLog(request);
		}

		/// <summary>
		/// Synchronous getImageLog returns the inner getImageLogResponse. Paging or filtering, if
		/// any, travels inside the getImageLog body and is not interpreted by this method.
		/// </summary>
		public getImageLogResponse getImageLog(sessionTokenType sessionHeader, getImageLog getImageLog1)
		{
			return ((OutputManagementServicePortType)this).getImageLog(new getImageLogRequest
			{
				sessionHeader = sessionHeader,
				getImageLog = getImageLog1
			}).getImageLogResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getImageLogResponse1> OutputManagementServicePortType.getImageLogAsync(getImageLogRequest request)
		{
			return base.Channel.getImageLogAsync(request);
		}

		public Task<getImageLogResponse1> getImageLogAsync(sessionTokenType sessionHeader, getImageLog getImageLog)
		{
			return ((OutputManagementServicePortType)this).getImageLogAsync(new getImageLogRequest
			{
				sessionHeader = sessionHeader,
				getImageLog = getImageLog
			});
		}

		/// <summary>
		/// Explicit forwarder for clearAllImageLog, which differs from clearImageLog below only in
		/// its request and response types.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		clearAllImageLogResponse1 OutputManagementServicePortType.clearAllImageLog(clearAllImageLogRequest request)
		{
			return base.Channel.clearAllImageLog(request);
		}

		public clearAllImageLogResponse clearAllImageLog(sessionTokenType sessionHeader, clearAllImageLog clearAllImageLog1)
		{
			return ((OutputManagementServicePortType)this).clearAllImageLog(new clearAllImageLogRequest
			{
				sessionHeader = sessionHeader,
				clearAllImageLog = clearAllImageLog1
			}).clearAllImageLogResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<clearAllImageLogResponse1> OutputManagementServicePortType.clearAllImageLogAsync(clearAllImageLogRequest request)
		{
			return base.Channel.clearAllImageLogAsync(request);
		}

		public Task<clearAllImageLogResponse1> clearAllImageLogAsync(sessionTokenType sessionHeader, clearAllImageLog clearAllImageLog)
		{
			return ((OutputManagementServicePortType)this).clearAllImageLogAsync(new clearAllImageLogRequest
			{
				sessionHeader = sessionHeader,
				clearAllImageLog = clearAllImageLog
			});
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		clearImageLogResponse1 OutputManagementServicePortType.clearImageLog(clearImageLogRequest request)
		{
			return base.Channel.clearImageLog(request);
		}

		/// <summary>
		/// clearImageLog carries its own clearImageLog body. The session header and that body are
		/// copied into a new clearImageLogRequest before the call.
		/// </summary>
		public clearImageLogResponse clearImageLog(sessionTokenType sessionHeader, clearImageLog clearImageLog1)
		{
			return ((OutputManagementServicePortType)this).clearImageLog(new clearImageLogRequest
			{
				sessionHeader = sessionHeader,
				clearImageLog = clearImageLog1
			}).clearImageLogResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<clearImageLogResponse1> OutputManagementServicePortType.clearImageLogAsync(clearImageLogRequest request)
		{
			return base.Channel.clearImageLogAsync(request);
		}

		public Task<clearImageLogResponse1> clearImageLogAsync(sessionTokenType sessionHeader, clearImageLog clearImageLog)
		{
			return ((OutputManagementServicePortType)this).clearImageLogAsync(new clearImageLogRequest
			{
				sessionHeader = sessionHeader,
				clearImageLog = clearImageLog
			});
		}

		/// <summary>
		/// Explicit forwarder for getImageLogSetting. The matching setImageLogSetting operation
		/// follows with the same structure.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getImageLogSettingResponse1 OutputManagementServicePortType.getImageLogSetting(getImageLogSettingRequest request)
		{
			return base.Channel.getImageLogSetting(request);
		}

		public getImageLogSettingResponse getImageLogSetting(sessionTokenType sessionHeader, getImageLogSetting getImageLogSetting1)
		{
			return ((OutputManagementServicePortType)this).getImageLogSetting(new getImageLogSettingRequest
			{
				sessionHeader = sessionHeader,
				getImageLogSetting = getImageLogSetting1
			}).getImageLogSettingResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getImageLogSettingResponse1> OutputManagementServicePortType.getImageLogSettingAsync(getImageLogSettingRequest request)
		{
			return base.Channel.getImageLogSettingAsync(request);
		}

		public Task<getImageLogSettingResponse1> getImageLogSettingAsync(sessionTokenType sessionHeader, getImageLogSetting getImageLogSetting)
		{
			return ((OutputManagementServicePortType)this).getImageLogSettingAsync(new getImageLogSettingRequest
			{
				sessionHeader = sessionHeader,
				getImageLogSetting = getImageLogSetting
			});
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		setImageLogSettingResponse1 OutputManagementServicePortType.setImageLogSetting(setImageLogSettingRequest request)
		{
			return base.Channel.setImageLogSetting(request);
		}

		/// <summary>
		/// Sends the setImageLogSetting body along with the token and returns the inner
		/// setImageLogSettingResponse.
		/// </summary>
		public setImageLogSettingResponse setImageLogSetting(sessionTokenType sessionHeader, setImageLogSetting setImageLogSetting1)
		{
			return ((OutputManagementServicePortType)this).setImageLogSetting(new setImageLogSettingRequest
			{
				sessionHeader = sessionHeader,
				setImageLogSetting = setImageLogSetting1
			}).setImageLogSettingResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<setImageLogSettingResponse1> OutputManagementServicePortType.setImageLogSettingAsync(setImageLogSettingRequest request)
		{
			return base.Channel.setImageLogSettingAsync(request);
		}

		public Task<setImageLogSettingResponse1> setImageLogSettingAsync(sessionTokenType sessionHeader, setImageLogSetting setImageLogSetting)
		{
			return ((OutputManagementServicePortType)this).setImageLogSettingAsync(new setImageLogSettingRequest
			{
				sessionHeader = sessionHeader,
				setImageLogSetting = setImageLogSetting
			});
		}

		/// <summary>
		/// The naming is reversed for this operation: the wrapper type is getComponentInfoResponse,
		/// with no trailing 1, and its payload is a property named getComponentInfoResponse1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getComponentInfoResponse OutputManagementServicePortType.getComponentInfo(getComponentInfoRequest request)
		{
			return base.Channel.getComponentInfo(request);
		}

		/// <summary>
		/// Returns an abstractComponentType array taken from the wrapper's
		/// getComponentInfoResponse1 property rather than a response object. The array is passed
		/// through exactly as the wrapper holds it, with no check for null or empty.
		/// </summary>
		public abstractComponentType[] getComponentInfo(sessionTokenType sessionHeader, getComponentInfo getComponentInfo1)
		{
			return ((OutputManagementServicePortType)this).getComponentInfo(new getComponentInfoRequest
			{
				sessionHeader = sessionHeader,
				getComponentInfo = getComponentInfo1
			}).getComponentInfoResponse1;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<getComponentInfoResponse> OutputManagementServicePortType.getComponentInfoAsync(getComponentInfoRequest request)
		{
			return base.Channel.getComponentInfoAsync(request);
		}

		/// <summary>
		/// The task resolves to the getComponentInfoResponse wrapper, so callers must read
		/// getComponentInfoResponse1 themselves to get the component array.
		/// </summary>
		public Task<getComponentInfoResponse> getComponentInfoAsync(sessionTokenType sessionHeader, getComponentInfo getComponentInfo)
		{
			return ((OutputManagementServicePortType)this).getComponentInfoAsync(new getComponentInfoRequest
			{
				sessionHeader = sessionHeader,
				getComponentInfo = getComponentInfo
			});
		}

		/// <summary>
		/// Explicit forwarder for deleteAllUserCache.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		deleteAllUserCacheResponse1 OutputManagementServicePortType.deleteAllUserCache(deleteAllUserCacheRequest request)
		{
			return base.Channel.deleteAllUserCache(request);
		}

		public deleteAllUserCacheResponse deleteAllUserCache(sessionTokenType sessionHeader, deleteAllUserCache deleteAllUserCache1)
		{
			return ((OutputManagementServicePortType)this).deleteAllUserCache(new deleteAllUserCacheRequest
			{
				sessionHeader = sessionHeader,
				deleteAllUserCache = deleteAllUserCache1
			}).deleteAllUserCacheResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<deleteAllUserCacheResponse1> OutputManagementServicePortType.deleteAllUserCacheAsync(deleteAllUserCacheRequest request)
		{
			return base.Channel.deleteAllUserCacheAsync(request);
		}

		public Task<deleteAllUserCacheResponse1> deleteAllUserCacheAsync(sessionTokenType sessionHeader, deleteAllUserCache deleteAllUserCache)
		{
			return ((OutputManagementServicePortType)this).deleteAllUserCacheAsync(new deleteAllUserCacheRequest
			{
				sessionHeader = sessionHeader,
				deleteAllUserCache = deleteAllUserCache
			});
		}

		/// <summary>
		/// Explicit forwarder for loginMDS; the request it passes on carries no session header.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		loginMDSResponse1 OutputManagementServicePortType.loginMDS(loginMDSRequest request)
		{
			return base.Channel.loginMDS(request);
		}

		/// <summary>
		/// loginMDS and logoutMDS are the only public overloads in this class that take no
		/// sessionTokenType. They build their wrapper from the body alone and return the inner
		/// loginMDSResponse or logoutMDSResponse.
		/// </summary>
		public loginMDSResponse loginMDS(loginMDS loginMDS1)
		{
			return ((OutputManagementServicePortType)this).loginMDS(new loginMDSRequest
			{
				loginMDS = loginMDS1
			}).loginMDSResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<loginMDSResponse1> OutputManagementServicePortType.loginMDSAsync(loginMDSRequest request)
		{
			return base.Channel.loginMDSAsync(request);
		}

		/// <summary>
		/// Async loginMDS returns a task for the whole loginMDSResponse1 wrapper, and only the
		/// loginMDS body goes into the request.
		/// </summary>
		public Task<loginMDSResponse1> loginMDSAsync(loginMDS loginMDS)
		{
			return ((OutputManagementServicePortType)this).loginMDSAsync(new loginMDSRequest
			{
				loginMDS = loginMDS
			});
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		logoutMDSResponse1 OutputManagementServicePortType.logoutMDS(logoutMDSRequest request)
		{
			return base.Channel.logoutMDS(request);
		}

		/// <summary>
		/// Synchronous logoutMDS, built the same way as loginMDS, with a body but no session
		/// header.
		/// </summary>
		public logoutMDSResponse logoutMDS(logoutMDS logoutMDS1)
		{
			return ((OutputManagementServicePortType)this).logoutMDS(new logoutMDSRequest
			{
				logoutMDS = logoutMDS1
			}).logoutMDSResponse;
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		Task<logoutMDSResponse1> OutputManagementServicePortType.logoutMDSAsync(logoutMDSRequest request)
		{
			return base.Channel.logoutMDSAsync(request);
		}

		public Task<logoutMDSResponse1> logoutMDSAsync(logoutMDS logoutMDS)
		{
			return ((OutputManagementServicePortType)this).logoutMDSAsync(new logoutMDSRequest
			{
				logoutMDS = logoutMDS
			});
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		getMDSSettingResponse1 OutputManagementServicePortType.getMDSSetting(getMDSSettingRequest request)
		{
			return base.Channel.getMDSSetting(request);
		}

		/// <summary>
		/// Synchronous getMDSSetting. Unlike the two MDS operations above, it sends a session
		/// header together with its body and returns the inner getMDSSettingResponse.
		/// </summary>
		public getMDSSettingResponse getMDSSetting(sessionTokenType sessionHeader, getMDSSetting getMDSSetting1)
		{
			return ((OutputManagementServicePortType)this).getMDSSetting(new getMDSSettingRequest
			{
				sessionHeader = sessionHeader,
				getMDSSetting = getMDSSetting1
			}).getMDSSettingResponse;
		}
	}
}
