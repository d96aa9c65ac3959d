/*
 * Client operation carrying ReleaseJobInfo entries; the list starts empty and can be added to but
 * not replaced.
 */
using quaravan.ToolBox.Misc;
using System.Collections.Generic;

namespace quaravan.Core.Client
{
  class ReleaseJobClientOperation : ClientOperation
  {
    public List<ReleaseJobInfo> ReleaseJobInfos { get; private set; }

    public ReleaseJobClientOperation(string clientId) : base(clientId)
    {
      ReleaseJobInfos = new List<ReleaseJobInfo>();
    }
  }
}
