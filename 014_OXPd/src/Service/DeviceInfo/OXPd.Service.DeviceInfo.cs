namespace OXPd.Service.DeviceInfo
{
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01", ConfigurationName="OXPd.Service.DeviceInfo.IDeviceInfoService")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IDeviceInfoService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01/IDeviceInfoS" +
            "ervice/GetManufacturerInfo", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01/IDeviceInfoS" +
            "ervice/GetManufacturerInfo")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.DeviceInfo.ManufacturerInfo GetManufacturerInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01/IDeviceInfoS" +
            "ervice/GetCustomerInfo", ReplyAction="http://www.hp.com/schemas/imaging/OXPd/service/deviceinfo/2013/03/01/IDeviceInfoS" +
            "ervice/GetCustomerInfo")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OXPd.Service.DeviceInfo.CustomerInfo GetCustomerInfo();
    }
}
