/*
 * Reply from OnGetParameter with the value as an untyped object, so callers must cast it, plus a
 * BridgeErrorCode and an empty-by-default error description.
 */
using quaravan.PmBridge.Misc;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class GetParameterResponse : IResponse
	{
		public object Value { get; set; }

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
