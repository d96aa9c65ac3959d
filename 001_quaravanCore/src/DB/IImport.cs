/*
 * Declares user import options: which accounts to skip or delete, whether internal users are
 * overwritten, and random PIN generation with its length and email delivery.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IImport
    {
        bool IgnoreDisabledUserAccounts { get; set; }
        bool AzureAdIgnoreGuests { get; set; }
        bool DeleteUnknownUser { get; set; }
        bool OverwriteInternalUser { get; set; }
        bool GenerateRandomPin { get; set; }
        int RandomPinLength { get; set; }
        bool EmailPin { get; set; }
    }
}
