/*
 * A named SNMP table with one string entry per copy, print, scan and fax operation kind, using the
 * same operation names as the price table. It also holds state and plotter entries. Oid and Name
 * have no setters, and everything else can be set.
 */
using quaravan.Core.DB;
using quaravan.Core.Util.Snmp;
using quaravan.ToolBox.Misc;
namespace quaravan.Core.DB.SnmpTable{
    public interface ISnmpTable{
        OID Oid { get; }
        string Name { get; }
        string Description { get; set; }
        string CopyA3 { get; set; }
        string CopyA3Color { get; set; }
        string CopyA4 { get; set; }
        string CopyA4Color { get; set; }
        string PrintA4 { get; set; }
        string PrintA4Color { get; set; }
        string PrintA3 { get; set; }
        string PrintA3Color { get; set; }
        string Scan4Mail { get; set; }
        string Scan4Net { get; set; }
        string ReceiveFax { get; set; }
        string SendFax { get; set; }
        string StateOID { get; set; }
        string StateValues { get; set; }
        string PlotterRunning { get; set; }
        string PlotterSquare { get; set; }
        
    }
}
