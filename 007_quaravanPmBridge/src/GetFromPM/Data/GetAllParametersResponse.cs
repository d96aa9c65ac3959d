/*
 * Reply from OnGetAllParameters mapping parameter names to values of any type; Values has no
 * initializer, so it is null unless set, while the error description starts empty.
 */
using System.Collections.Generic;
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class GetAllParametersResponse : IResponse
	{
		public Dictionary<string, object> Values { get; set; }

		BridgeErrorCode errorCode;
		public BridgeErrorCode ErrorCode
		{
			get { return errorCode;  }
			set { errorCode = value; }
		}

		string errorDesc = string.Empty;
		public string ErrorDescription
		{
			get { return errorDesc;  }
			set { errorDesc = value; }
		}
	}
}
