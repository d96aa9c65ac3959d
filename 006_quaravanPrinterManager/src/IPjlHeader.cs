/*
 * Declares the values of a PJL header: its type, duplex, user name, language, project and
 * PostScript page counts.
 */
using System;
using System.Security.Cryptography;

public interface IPjlHeader
{
    quaravan.ToolBox.Misc.PjlHeaderType Type { get; }
    string Duplex { get; set; }
    string UserName { get; set; }
    string Language { get; set; }
    string Project { get; set; }
    String PjlPostscriptPages { get; }
    int PostscriptPages { get; set; }
}
