/*
 * Base record for an operation queued against a gateway: the constructor stores the gateway id,
 * stamps the local creation time and assigns a fresh GUID string as the operation id.
 */
using quaravan.ToolBox.Cloud;
using System;

namespace quaravan.Core.Gateway
{
    internal abstract class GatewayOperation
    {
        public string GatewayId { get; set; }
        public DateTime Created { get; set; }
        public string OperationId { get; set; }

        public GatewayOperation(string gatewayId)
        {
            GatewayId = gatewayId;
            Created = DateTime.Now;
            OperationId = Guid.NewGuid().ToString();
        }

    }


    internal class UpdateConfigGatewayOperation : GatewayOperation
    {
        public UpdateConfigGatewayOperation(string gatewayId) : base(gatewayId)
        {
        }
    }
}
