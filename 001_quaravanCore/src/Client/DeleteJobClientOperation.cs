/*
 * Client operation carrying job ids; the list starts empty and can be filled but not replaced.
 */
using System.Collections.Generic;

namespace quaravan.Core.Client
{
  class DeleteJobClientOperation : ClientOperation
  {
    public List<string> JobIds { get; private set; }

    public DeleteJobClientOperation(string clientId) : base(clientId)
    {
      JobIds = new List<string>();
    }
  }
}
