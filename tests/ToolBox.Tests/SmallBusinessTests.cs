using System;
using System.Collections.Generic;
using quaravan.ToolBox.Cloud;
using Xunit;

namespace ToolBox.Tests
{
    [Collection("ToolBox process state")]
    public class SmallBusinessTests
    {
        [Fact]
        public void TenantUidComesFromTheRequestHostAndOnlyListedTenantsPass()
        {
            var info = CloudManager.StartupInfo;
            var before = (info.IsSmallBusinessHost, info.Uid, info.SmallBusinessDatas);
            try
            {
                info.IsSmallBusinessHost = true;
                info.Uid = "hst-01";
                info.SmallBusinessDatas = new List<StartupInfoData> { new StartupInfoData { Uid = "abc-99" } };

                SmallBusiness.SetUidFromHost("https://userportal-abc-99.test.tenant-cloud.example:443/index.html");
                Assert.Equal("abc-99", SmallBusiness.StaticUid);
                Assert.EndsWith("]~abc-99", SmallBusiness.GetNameForThread());

                SmallBusiness.SetUidFromHost("management-hst-01.tenant-cloud.example");
                Assert.Equal(SmallBusiness.ConstSystemUid, SmallBusiness.StaticUid);

                Assert.Throws<Exception>(() => SmallBusiness.SetUidFromHost("userportal-zzz-11.tenant-cloud.example"));
                Assert.Throws<Exception>(() => SmallBusiness.GetDatabase("zzz-11"));
            }
            finally
            {
                SmallBusiness.StaticUid = null;
                (info.IsSmallBusinessHost, info.Uid, info.SmallBusinessDatas) = before;
            }
        }
    }
}
