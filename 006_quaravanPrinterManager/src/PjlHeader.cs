/*
 * Defines one PJL header model for each header type, each implementing IPjlHeader and tagging
 * itself with a PjlHeaderType. Static string properties hold the exact prefix a header line starts
 * with, each ending where the value begins. Instance properties hold the values for one job. Every
 * class carries the same shared members: Duplex, UserName, Language, Project, the "%%Pages: "
 * PostScript comment prefix and a PostscriptPages count. The classes differ only in which prefixes
 * they know and how those prefixes are spelled, so picking the class by header type picks the
 * wording.
 */
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Misc;
using System;
using System.Diagnostics.CodeAnalysis;


/// <summary>
/// Header model for PDF jobs: it has only the shared members, and its language is fixed rather than
/// stored.
/// </summary>
public class PdfPjlHeader : IPjlHeader
{
    public PjlHeaderType Type => PjlHeaderType.PDF;   
    public string Duplex { get; set; }
    public string UserName { get; set; }

    public string Language
    {
        // Always reports the PDF member name of PrintJobLanguage as text, whatever was assigned.
        get
        {
            return PrintJobLanguage.PDF.ToString();
        }
        // Assignments are discarded, so Language stays tied to the header type and not to any
        // assigned value.
        set
        {
            
        }
    }

    /// <summary>
    /// Kept as a static prefix although Language itself is fixed, so this class offers the same
    /// ENTER LANGUAGE spelling as the others.
    /// </summary>
    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";
    public string Project { get; set; }
    /// <summary>
    /// Exposed through an instance getter, unlike the static PJL prefixes, and identical in every
    /// class here; the page count itself is kept separately in PostscriptPages as an int.
    /// </summary>
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }
}

/// <summary>
/// Same layout as the PDF model, except that Language always reads as the XPS member name and
/// ignores assignments.
/// </summary>
public class XpsPjlHeader : IPjlHeader
{
    public PjlHeaderType Type => PjlHeaderType.XPS;
    public string Duplex { get; set; }
    public string UserName { get; set; }

    public string Language
    {
        get
        {
            return PrintJobLanguage.XPS.ToString();
        }
        set
        {
            
        }
    }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";
    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }
}

/// <summary>
/// Model for unrecognised header types: unlike the PDF and XPS models it also knows the DUPLEX,
/// USERNAME and COPIES prefixes, while its Language stays fixed to the UNKNOWN member name.
/// </summary>
public class UnknownPjlHeader : IPjlHeader
{
    public PjlHeaderType Type => PjlHeaderType.UNKNOWN;

    public static string PjlDuplex => "@PJL SET DUPLEX=";
    public string Duplex { get; set; }

    public static string PjlUserName => "@PJL SET USERNAME=";
    public string UserName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";
    public string Language
    {
        get
        {
            return PrintJobLanguage.UNKNOWN.ToString();
        }
        set
        {
        }
    }

    /// <summary>
    /// Copies is a string here, as in every class in this file, so the value is carried as text and
    /// not parsed into a number.
    /// </summary>
    public static string PjlCopies => "@PJL SET COPIES=";          
    public string Copies { get; set; }
    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }
}

/// <summary>
/// Language here is an ordinary settable property, unlike the fixed-language models, and the class
/// adds render-mode, colour-model, job-name, string-code-set and LJOBINFO user-id prefixes.
/// </summary>
public class SolvimexGenericPjlHeader : IPjlHeader
{
	public PjlHeaderType Type => PjlHeaderType.SolvimexGeneric;
	public string Duplex { get; set; }

    public static string PjlUserName => "@PJL SET USERNAME=";

    public string UserName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";

    public string Language { get; set; }

    public static string PjlCopies => "@PJL SET COPIES=";

    public string Copies { get; set; }

    public static string PjlRenderMode => "@PJL SET RENDERMODE=";

    public string RenderMode { get; set; }
    public static string PjlLColorModel => "@PJL SET LCOLORMODEL=";
   
    public static string PjlJobName => "@PJL SET JOBNAME=";
    public static string StringCodeSet => "@PJL SET STRINGCODESET=";
    /// <summary>
    /// Uses the LJOBINFO command instead of SET, with the user identifier following USERID=.
    /// </summary>
    public static string LJobInfo => "@PJL LJOBINFO USERID=";
    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }

}

/// <summary>
/// Same prefix set as the model above minus STRINGCODESET and LJOBINFO, under its own header type
/// tag.
/// </summary>
public class LexmarkUniversalPjlHeader : IPjlHeader
{
	public PjlHeaderType Type => PjlHeaderType.LexmarkUniversal;
    public string Duplex { get; set; }

    public static string PjlUserName => "@PJL SET USERNAME=";

    public string UserName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";

    public string Language { get; set; }

    public static string PjlCopies => "@PJL SET COPIES=";

    public string Copies { get; set; }

    public static string PjlRenderMode => "@PJL SET RENDERMODE=";

    public string RenderMode { get; set; }

    public static string PjlLColorModel => "@PJL SET LCOLORMODEL=";

    public static string PjlJobName => "@PJL SET JOBNAME=";

    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }
}

/// <summary>
/// Knows only the basic DUPLEX, USERNAME, ENTER LANGUAGE and COPIES prefixes, in their plain
/// spelling.
/// </summary>
public class SharpPjlHeader : IPjlHeader
{
    public PjlHeaderType Type => PjlHeaderType.Sharp;

    public static string PjlDuplex => "@PJL SET DUPLEX=";
    public string Duplex { get; set; }

    public static string PjlUserName => "@PJL SET USERNAME=";

    public string UserName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";

    public string Language { get; set; }

    public static string PjlCopies => "@PJL SET COPIES=";

    public string Copies { get; set; }

    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }
}

public class KonicaMinoltaPjlHeader : IPjlHeader
{
    public PjlHeaderType Type => PjlHeaderType.KonicaMinolta;

    public static string PjlDuplex => "@PJL SET DUPLEX = ";
    public string Duplex { get; set; }

    public static string PjlUserName => "@PJL SET USERNAME = ";

    public string UserName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE = ";

    public string Language { get; set; }

    /// <summary>
    /// This header type uses the QTY keyword for copies instead of COPIES.
    /// </summary>
    public static string PjlCopies => "@PJL SET QTY = ";

    public string Copies { get; set; }

    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }
}

/// <summary>
/// Largest model: most settings use DSSC PRINT prefixes, several also have a PostScript comment
/// form, and the job name and copies have extra variants.
/// </summary>
public class EbxPjlHeader : IPjlHeader
{
    /// <summary>
    /// The only Type with a setter, so an instance starts with this default tag but can be retagged
    /// after construction.
    /// </summary>
    public PjlHeaderType Type { get; set; } = PjlHeaderType.SolvimexEbx;

    public static string PjlJobName => "@PJL JOB NAME=";
    /// <summary>
    /// Two DSSC job-name prefixes sit alongside the PJL one, and all three share the one JobName
    /// property.
    /// </summary>
    public static string PjlJobNameMac => "DSSC JOB NAME=";
    public static string PjlJobNameMac2 => "DSSC PRINT JOB NAME=";
    public string JobName { get; set; }

    public static string PjlRenderMode => "DSSC PRINT RENDERMODE=";
    public string RenderMode { get; set; }

    public static string PjlDuplex => "DSSC PRINT DUPLEX=";
    /// <summary>
    /// PostScript DSC comment forms of the same settings; these end in a space or ": " before the
    /// value instead of "=".
    /// </summary>
    public static string PjlDuplexPS => "%%BeginFeature: *Duplex ";
    public string Duplex { get; set; }

    public static string PjlSheetOrientation => "DSSC PRINT SHEETORIENTATION=";
    public static string PjlSheetOrientationPS => "%%PageOrder: ";
    public string SheetOrientation { get; set; }

    public static string PjlOrientation => "DSSC PRINT ORIENTATION=";
    public static string PjlOrientationPS => "%%Orientation: ";
    public string Orientation { get; set; }

    public static string PjlUserName => "DSSC PRINT USERLOGIN=";
    public string UserName { get; set; }

    public static string PjlCopies => "@PJL SET COPIES=";
    public static string PjlCopiesMac => "%RBINumCopies: ";
    public string Copies { get; set; }

    public static string PjlLdapName => "DSSC PRINT LDAPNAME=";
    public string LdapName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";
    public string Language { get; set; }

    public static string PjlCertified => "DSSC PRINT CERTIFIED=";
    public string Certified { get; set; }

    public static string PjlDomainName => "DSSC PRINT DOMAINNAME=";
    public string DomainName { get; set; }

    public static string PjlErasableBlue => "DSSC PRINT ERASABLETONER=";
    public string ErasableBlue { get; set; }

    public string AppName { get; set; }
    public static string PjlAppName => "DSSC PRINT APPNAME=";

    /// <summary>
    /// Pages and PageSize are strings for the JOBENDINFO prefixes, separate from the integer
    /// PostscriptPages count.
    /// </summary>
    public string Pages { get; set; }
    public static string PjlPages => "DSSC PRINT JOBENDINFO PAGES=";

    public string PageSize { get; set; }
    public static string PjlPageSize => "DSSC PRINT JOBENDINFO PAGESIZE=";
    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }

    public static string PjlSubmissionLoc => "DSSC PRINT SUBMISSIONLOC=";
    public string SubmissionLoc { get; set; }

    public static string PjlStaple => "DSSC PRINT STAPLE=";
}
/// <summary>
/// Model whose copies keyword is QTY and which adds job-name, grayscale, planes-in-use and nine
/// job-accounting attribute prefixes.
/// </summary>
public class HpPjlHeader : IPjlHeader
{
    public PjlHeaderType Type => PjlHeaderType.Hp;
    public string Duplex { get; set; }

    public static string PjlUserName => "@PJL SET USERNAME=";
    public string UserName { get; set; }

    public static string PjlLanguage => "@PJL ENTER LANGUAGE=";
    public string Language { get; set; }

    /// <summary>
    /// Both spellings of the copies prefix are kept, without and with a space before "=", sharing
    /// one Copies property.
    /// </summary>
    public static string PjlCopies => "@PJL SET QTY=";
    public static string PjlCopies2 => "@PJL SET QTY =";
    public string Copies { get; set; }

    /// <summary>
    /// JOB NAME and SET JOBNAME are different PJL commands that share the one JobName property.
    /// </summary>
    public static string PjlJobName => "@PJL JOB NAME=";
    public static string PjlSetJobName => "@PJL SET JOBNAME=";
    public string JobName { get; set; }

    public string Project { get; set; }
    public string PjlPostscriptPages { get { return "%%Pages: "; } }
    public int PostscriptPages { get; set; }

    public static string PjlGrayScale => "@PJL SET GRAYSCALE=";
    public string GrayScale { get; set; }

    public static string PjlPlanesInUse => "@PJL SET PLANESINUSE=";
    public string PlanesInUse { get; set; }

    /// <summary>
    /// Each JOBATTR prefix includes the opening double quote and the JobAcctN= key, so the text
    /// right after it is the value for slot N, held in JobAttrN; the slots run from 1 to 9.
    /// </summary>
    public static string PjlJobAttr1 => "@PJL SET JOBATTR=\"JobAcct1=";
    public string JobAttr1 { get; set; }
    public static string PjlJobAttr2 => "@PJL SET JOBATTR=\"JobAcct2=";
    public string JobAttr2 { get; set; }
    public static string PjlJobAttr3 => "@PJL SET JOBATTR=\"JobAcct3=";
    public string JobAttr3 { get; set; }
    public static string PjlJobAttr4 => "@PJL SET JOBATTR=\"JobAcct4=";
    public string JobAttr4 { get; set; }
    public static string PjlJobAttr5 => "@PJL SET JOBATTR=\"JobAcct5=";
    public string JobAttr5 { get; set; }
    public static string PjlJobAttr6 => "@PJL SET JOBATTR=\"JobAcct6=";
    public string JobAttr6 { get; set; }
    public static string PjlJobAttr7 => "@PJL SET JOBATTR=\"JobAcct7=";
    public string JobAttr7 { get; set; }
    public static string PjlJobAttr8 => "@PJL SET JOBATTR=\"JobAcct8=";
    public string JobAttr8 { get; set; }
    public static string PjlJobAttr9 => "@PJL SET JOBATTR=\"JobAcct9=";
    public string JobAttr9 { get; set; }
}
