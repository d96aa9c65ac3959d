/*
 * Plain data holder for one paper drawer: its format, level and id.
 */
namespace quaravan.Core.Util.Snmp {

    public sealed class DrawerStatus {
        public string PaperFormat { get; set; }
        public int Level { get; set; }
        public int DrawerId { get; set; }
    }
}
