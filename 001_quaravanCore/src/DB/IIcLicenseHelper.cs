/*
 * Declares a license refresh call plus read-only counts of assigned and available licenses.
 */
namespace quaravan.Core.DB
{
    public interface IIcLicenseHelper
    {
        void UpdateLicenses();
        int LicensesAssigned { get; }
        int LicensesAvailable { get; }
    }
}
