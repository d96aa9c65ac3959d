/*
 * Creates an installer record from all its fields, finds one by file name, and deletes a given
 * record. A parameterless DeleteWrongUpgradeCodes is also provided.
 */
using quaravan.ToolBox;
using quaravan.ToolBox.Misc;
using quaravan.Core.DB;
using System.Xml.Serialization;
using System;
using quaravan.Core;

namespace quaravan.Core.DB.WixInstaller {
    public interface IWixInstallerFactory {
        IWixInstaller Create(WixInstallerType type, String installerFileName, string ippServerUrl, string printerName, Guid	upgradeCode, string ippInstallerVersion, Lang lang);
        IWixInstaller FindByInstallerFileName(String installerFileName);
        void Delete(IWixInstaller wixInstaller);
        void DeleteWrongUpgradeCodes();
    }
}
