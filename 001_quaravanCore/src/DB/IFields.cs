/*
 * Declares editable user fields such as name, email, home directories, department, card number,
 * PIN, company and alias. Two flags govern how the alias is treated.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IFields
    {
        string Fullname { get; set; }
        string Email { get; set; }
        string HomeDirectory { get; set; }
        string CustomHomeDirectory { get; set; }
        string Department { get; set; }
        string CardNumber { get; set; }
        string Pin { get; set; }
        string Company { get; set; }
        string Alias { get; set; }
        bool AliasRemoveSpaces { get; set; }
        bool AliasRemoveOld { get; set; }
    }
}
