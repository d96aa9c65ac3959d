// Stand-in for the OXPd SDK's test service types that 014's copy of the SDK lacks: data types, messages and
// contracts written from the callers in 014, 001 and 003 (only the members they use).
namespace OXPd.Service.Test
{
    using System;
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class XmlNamespace
    {
        internal const string Uri = "http://www.hp.com/schemas/imaging/OXPd/service/test/2010/04/14";
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum KeyCode
    {
        A,
        B,
        C,
        D,
        E,
        F,
        G,
        H,
        I,
        J,
        K,
        L,
        M,
        N,
        O,
        P,
        Q,
        R,
        S,
        T,
        U,
        V,
        W,
        X,
        Y,
        Z,
        K0,
        K1,
        K2,
        K3,
        K4,
        K5,
        K6,
        K7,
        K8,
        K9,
        Cancel,
        KpdOk,
        Period,
        Other,
    }

    [Serializable]
    [XmlType(Namespace = XmlNamespace.Uri)]
    public enum BrowserState
    {
        Idle,
        Loading,
        Loaded,
        Other,
    }

    [MessageContract(WrapperName = "SyncEchoBinary", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class SyncEchoBinaryRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] data;

        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 1)]
        public uint millisecondsDelay;

        public SyncEchoBinaryRequest()
        {
        }

        public SyncEchoBinaryRequest(byte[] data, uint millisecondsDelay)
        {
            this.data = data;
            this.millisecondsDelay = millisecondsDelay;
        }
    }

    [MessageContract(WrapperName = "SyncEchoBinaryResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class SyncEchoBinaryResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] SyncEchoBinaryResult;

        public SyncEchoBinaryResponse()
        {
        }

        public SyncEchoBinaryResponse(byte[] SyncEchoBinaryResult)
        {
            this.SyncEchoBinaryResult = SyncEchoBinaryResult;
        }
    }

    [MessageContract(WrapperName = "AsyncEchoBinary", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class AsyncEchoBinaryRequest
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] data;

        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 1)]
        public uint millisecondsDelay;

        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 2)]
        public OXPd.Common.WebResourceWithTimeout callback;

        public AsyncEchoBinaryRequest()
        {
        }

        public AsyncEchoBinaryRequest(byte[] data, uint millisecondsDelay, OXPd.Common.WebResourceWithTimeout callback)
        {
            this.data = data;
            this.millisecondsDelay = millisecondsDelay;
            this.callback = callback;
        }
    }

    [MessageContract(WrapperName = "GetScreenCapture", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetScreenCaptureRequest
    {
        public GetScreenCaptureRequest()
        {
        }
    }

    [MessageContract(WrapperName = "GetScreenCaptureResponse", WrapperNamespace = XmlNamespace.Uri, IsWrapped = true)]
    public class GetScreenCaptureResponse
    {
        [MessageBodyMember(Namespace = XmlNamespace.Uri, Order = 0)]
        public byte[] GetScreenCaptureResult;

        public GetScreenCaptureResponse()
        {
        }

        public GetScreenCaptureResponse(byte[] GetScreenCaptureResult)
        {
            this.GetScreenCaptureResult = GetScreenCaptureResult;
        }
    }

    [ServiceContract(Namespace = XmlNamespace.Uri, ConfigurationName = "ITestService")]
    public interface ITestService
    {
        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/SyncEchoString", ReplyAction = XmlNamespace.Uri + "/ITestService/SyncEchoStringResponse")]
        [XmlSerializerFormat]
        string SyncEchoString(string message, uint millisecondsDelay);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/AsyncEchoString", ReplyAction = XmlNamespace.Uri + "/ITestService/AsyncEchoStringResponse")]
        [XmlSerializerFormat]
        void AsyncEchoString(string message, uint millisecondsDelay, OXPd.Common.WebResourceWithTimeout callback);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/SyncEchoBinary", ReplyAction = XmlNamespace.Uri + "/ITestService/SyncEchoBinaryResponse")]
        [XmlSerializerFormat]
        SyncEchoBinaryResponse SyncEchoBinary(SyncEchoBinaryRequest request);

        [OperationContract(IsOneWay = true, Action = XmlNamespace.Uri + "/ITestService/AsyncEchoBinary")]
        [XmlSerializerFormat]
        void AsyncEchoBinary(AsyncEchoBinaryRequest request);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/ExecuteJavaScript", ReplyAction = XmlNamespace.Uri + "/ITestService/ExecuteJavaScriptResponse")]
        [XmlSerializerFormat]
        string ExecuteJavaScript(string uiContextId, string script);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/GetBrowserState", ReplyAction = XmlNamespace.Uri + "/ITestService/GetBrowserStateResponse")]
        [XmlSerializerFormat]
        BrowserState GetBrowserState();

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/GetScreenCapture", ReplyAction = XmlNamespace.Uri + "/ITestService/GetScreenCaptureResponse")]
        [XmlSerializerFormat]
        GetScreenCaptureResponse GetScreenCapture(GetScreenCaptureRequest request);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/PressKey", ReplyAction = XmlNamespace.Uri + "/ITestService/PressKeyResponse")]
        [XmlSerializerFormat]
        void PressKey(KeyCode keyCode, bool isAltPressed, bool isControlPressed, bool isShiftPressed);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/PressScreen", ReplyAction = XmlNamespace.Uri + "/ITestService/PressScreenResponse")]
        [XmlSerializerFormat]
        void PressScreen(ushort xCoordinate, ushort yCoordinate);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/SetCaret", ReplyAction = XmlNamespace.Uri + "/ITestService/SetCaretResponse")]
        [XmlSerializerFormat]
        void SetCaret(bool visible);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/IsServiceEnabled", ReplyAction = XmlNamespace.Uri + "/ITestService/IsServiceEnabledResponse")]
        [XmlSerializerFormat]
        bool IsServiceEnabled();

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/EnableService", ReplyAction = XmlNamespace.Uri + "/ITestService/EnableServiceResponse")]
        [XmlSerializerFormat]
        void EnableService();

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/DisableService", ReplyAction = XmlNamespace.Uri + "/ITestService/DisableServiceResponse")]
        [XmlSerializerFormat]
        void DisableService();

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/GetTestStatistics", ReplyAction = XmlNamespace.Uri + "/ITestService/GetTestStatisticsResponse")]
        [XmlSerializerFormat]
        OXPd.Common.XMLElementContainer GetTestStatistics(OXPd.Common.XMLElementContainer payload);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/GetTestConfiguration", ReplyAction = XmlNamespace.Uri + "/ITestService/GetTestConfigurationResponse")]
        [XmlSerializerFormat]
        OXPd.Common.XMLElementContainer GetTestConfiguration();

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/LaunchAppAccessPoint", ReplyAction = XmlNamespace.Uri + "/ITestService/LaunchAppAccessPointResponse")]
        [XmlSerializerFormat]
        void LaunchAppAccessPoint(string appAccessPointId);

        [OperationContract(Action = XmlNamespace.Uri + "/ITestService/SetTestConfiguration", ReplyAction = XmlNamespace.Uri + "/ITestService/SetTestConfigurationResponse")]
        [XmlSerializerFormat]
        void SetTestConfiguration(OXPd.Common.XMLElementContainer payload);
    }
}
