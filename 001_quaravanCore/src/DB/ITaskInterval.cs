/*
 * Declares a task interval as six settable int fields, from years down to seconds, with no total
 * or normalization here.
 */
namespace quaravan.Core.DB
{
    public interface ITaskInterval
    {

        int Years { get; set; }
        int Months { get; set; }
        int Days { get; set; }

        int Hours { get; set; }
        int Minutes { get; set; }
        int Seconds { get; set; }
    }
}
