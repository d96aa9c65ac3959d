namespace quaravan.Core.DB
{
    /// <summary>
    /// Totals of the records of one month (IRecordFactory.GetMonthlyStat), stored in the stats.
    /// </summary>
    public class TotalMonthlyStatData
    {
        public int TotalPagesCount { get; set; }
        public long TotalUploadJobSize { get; set; }
        public long TotalDownloadJobSize { get; set; }
    }

    /// <summary>
    /// The pages of one user or device in one month (IUserDeviceStatFactory).
    /// </summary>
    public interface IMonthlyUserDeviceStatData
    {
        int PagesCount { get; set; }
    }

    public class MonthlyUserStatData : IMonthlyUserDeviceStatData
    {
        public string Username { get; set; }
        public string UserFullname { get; set; }
        public int PagesCount { get; set; }
        public long UploadJobSize { get; set; }
    }

    public class MonthlyDeviceStatData : IMonthlyUserDeviceStatData
    {
        public string SerialNumber { get; set; }
        public int PagesCount { get; set; }
    }
}
