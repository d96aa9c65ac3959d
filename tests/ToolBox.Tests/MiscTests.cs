using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Xunit;

namespace ToolBox.Tests
{
    public class MiscTests
    {
        [Fact]
        public void EnumUtilParsesStoredNamesAndFallsBackOnUnknownOnes()
        {
            Assert.Equal(QueueType.EbxDirect, EnumUtil.Parse<QueueType>("ebxdirect"));
            Assert.Equal(QueueType.IppDirect, EnumUtil.Parse<QueueType>(((int)QueueType.IppDirect).ToString()));
            Assert.Equal(PaperFormat.A3, EnumUtil.Parse("no such format", PaperFormat.A3));
            Assert.Equal(PaperFormat.A3, EnumUtil.Parse("987654", PaperFormat.A3));
            Assert.Equal(default(QueueType), EnumUtil.Parse<QueueType>(null));
        }

        [Fact]
        public void CompressedBridgeTextComesBackWhole()
        {
            var text = "{\"jobs\":[" + string.Join(",", new string[200]).Replace(",", "{\"name\":\"Überweisung.pdf\"},") + "{}]}";
            var packed = StringCompressor.CompressString(text);
            Assert.True(packed.Length < text.Length);
            Assert.Equal(text, StringCompressor.DecompressString(packed));
        }

        [Fact]
        public void StartupInfoKeepsItsLanguageThroughTheBridgeJson()
        {
            var sent = new StartupInfoData { Uid = "abc-99", Lang = "DE" };
            var json = JObject.FromObject(sent);
            Assert.Equal("DE", (string)json["Lang"]);
            var received = JsonConvert.DeserializeObject<StartupInfoData>(json.ToString());
            Assert.True(received.Lang == Languages.Deutsch);
            Assert.Equal("de", ((string)received.Lang).ToLowerInvariant());
        }

        [Fact]
        public void MapReadsMissingKeysAsDefaultAndPutReplaces()
        {
            var map = new Map<string, object>();
            map.Put("windows", "true");
            map.Put("windows", "false");
            map.Put("count", 3);
            Assert.Equal("false", map.GetStringValue("windows"));
            Assert.Equal("3", map.GetStringValue("count"));
            Assert.Equal(string.Empty, map.GetStringValue("missing"));
            Assert.Null(map["missing"]);
            Assert.Equal(true, map.Get("addNewUser", true));
            Assert.Equal(2, map.Count);
        }
    }
}
