/*
 * Request for OnSetStartupInfo wrapping one StartupInfoData object, null unless set.
 */
using quaravan.ToolBox.Cloud;

namespace quaravan.PmBridge.GetFromPM.Data
{
	public sealed class SetStartupInfoRequest : Misc.IRequest
	{
		public StartupInfoData StartupInfoData { get; set; }
	}
}
