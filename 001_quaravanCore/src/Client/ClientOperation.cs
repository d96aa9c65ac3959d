/*
 * Base for queued client operations; each records its client id, creation time and a new GUID
 * string as its id.
 */
using System;

namespace quaravan.Core.Client
{
  abstract class ClientOperation
  {
    public string ClientId { get; set; }
    public DateTime Created { get; set; }
    public string OperationId { get; set; }

    public ClientOperation(string clientId)
    {
      ClientId = clientId;
      Created = DateTime.Now;
      OperationId = Guid.NewGuid().ToString();
    }
  }
}
