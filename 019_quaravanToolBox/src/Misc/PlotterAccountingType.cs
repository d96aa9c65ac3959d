/*
 * NoPlotter = 0 is the zero default; RunningMeter = 1 and SquareMeter = 2 follow.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PlotterAccountingType
    {
        NoPlotter = 0,
        RunningMeter = 1,
        SquareMeter = 2
    }
}
