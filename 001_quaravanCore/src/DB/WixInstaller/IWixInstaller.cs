/*
 * An installer record with a type, an upgrade GUID, an IPP server URL, a printer name, a file
 * name, a version string and a language. Everything except Oid and Created is settable.
 */
using quaravan.ToolBox.Misc;
using System;
using quaravan.Core.DB;
using quaravan.Core;
using System.Security.Cryptography;

namespace quaravan.Core.DB.WixInstaller {
    public interface IWixInstaller {
        OID		                    Oid { get; }
        WixInstallerType            Type { get; set; }
        Guid                        UpgradeCode { get; set; }
		String                      IppServerUrl { get;set;}
		String                      PrinterName { get;set;}
		String                      InstallerFileName { get;set;}
		String                      Version { get;set;}
		Lang                        lang { get; set; }
        DateTime		            Created { get; }
    }        
}
