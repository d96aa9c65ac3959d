namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Thirteen templates, implicitly numbered 0 to 12, with All = 0 first; Month1 to Month12 sit
    /// at 9 to 12.
    /// </summary>
    public enum ReportFilterTimespanTemplate
    {
        All,
        Free,
        Today,
        ThisMonth,
        LastMonth,
        ThisQuarter,
        LastQuarter,
        ThisYear,
        LastYear,
        Month1,
        Month3,
        Month6,
        Month12
    }
}
