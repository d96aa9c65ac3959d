/*
 * A named price table holding one integer price and one integer quota per operation kind, plus a
 * plotter accounting mode. Oid and Name have no setters, so a table keeps its identity and name,
 * while prices and quotas are changed in place. Prices can be read all at once as a string-keyed
 * map of integers, or one at a time by PriceType.
 */
using quaravan;
using quaravan.Core.DB;
using quaravan.ToolBox.Misc;
namespace quaravan.Core.DB.PriceTable{
    public interface IPriceTable{
        OID Oid { get; }
        string Name { get; }
        string Description { get; set; }
        /// <summary>
        /// Each price property here has a counterpart with the same name and a Quota suffix further
        /// down, including PlotterUnitPrice.
        /// </summary>
        int CopyA3 { get; set; }
        int CopyA3Color { get; set; }
        int CopyA4 { get; set; }
        int CopyA4Color { get; set; }
        int PrintA4 { get; set; }
        int PrintA4Color { get; set; }
        int PrintA3 { get; set; }
        int PrintA3Color { get; set; }
        int Scan4Mail { get; set; }
        int Scan4Net { get; set; }
        int ReceiveFax { get; set; }
        int SendFax { get; set; }
        int PlotterUnitPrice { get; set; }
        int CopyA3Quota { get; set; }
        int CopyA3ColorQuota { get; set; }
        int CopyA4Quota { get; set; }
        int CopyA4ColorQuota { get; set; }
        int PrintA4Quota { get; set; }
        int PrintA4ColorQuota { get; set; }
        int PrintA3Quota { get; set; }
        int PrintA3ColorQuota { get; set; }
        int Scan4MailQuota { get; set; }
        int Scan4NetQuota { get; set; }
        int ReceiveFaxQuota { get; set; }
        int SendFaxQuota { get; set; }
        int PlotterUnitPriceQuota { get; set; }
        PlotterAccountingType PlotterAccountingType { get; set; }
        Map<string, int> GetAllPrices();
        int GetPriceValue(PriceType priceType);
    }
}
