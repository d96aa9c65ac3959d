/*
 * Delivers the files from a scan on an HP device to the user currently logged on there, either by
 * mail or into a folder under the user's home directory. Send resolves the device, session and
 * user from the source IP and picks the delivery path. ScanToMail attaches the encrypted files and
 * fills a mail template. ScanToSmb decrypts each file and writes it while impersonating the user,
 * using PathCombine for the folder and FileNameUnifier for a free name. In both paths the
 * encrypted source files are deleted once the send or write step returns, and errors from the
 * delete are ignored.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.MailTemplate;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.Core.Util;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using static quaravan.ToolBox.Misc.Crypter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace quaravan.Core.Hp
{
    internal static class ScanUploadHandler
    {
        /// <summary>
        /// Appended directly to the home directory, so the result ends in a backslash and the home
        /// directory is expected without one.
        /// </summary>
        public const string SCAN_DIR = "\\SCAN\\";

        /// <summary>
        /// A lookup that finds nothing ends the call quietly. Only a device without HP data is
        /// logged, with the file names and the IP. Scan methods other than Mail and Smb do nothing.
        /// Any exception, including one from the delivery methods, is logged against the source IP
        /// and not rethrown.
        /// </summary>
        public static void Send(List<string> fileNames, HpScanMethod scanMethod, string sourceIp, string scanJobId)
        {
            try
            {
                IDevice device = DataBase.DeviceFactory.FindByIpOrResolvedIp(sourceIp);
                if (device.HpOrNull == null)
                {
                    EventLogger.Error("event.hp.scan_upload.no_hp_device", string.Join(", ", fileNames), sourceIp);
                    return;
                }

                IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                if (session == null)
                {
                    return;
                }

                IUser user = DataBase.UserFactory.FindByOID(session.UserId);
                if (user == null)
                {
                    return;
                }

                switch (scanMethod)
                {
                    case HpScanMethod.Mail:
                        ScanToMail(user, fileNames);
                        break;
                    case HpScanMethod.Smb:
                        ScanToSmb(user, fileNames);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(sourceIp, ex);
            }
        }

        private static void ScanToMail(IUser user, List<string> encFileNames)
        {
            Smtp smtp = new Smtp();
            // Attachments are added before the try below, so a failure here reaches Send's handler
            // instead of the log in this method.
            List<CryptoFile> files = new List<CryptoFile>();

            encFileNames.ForEach(delegate (string encFileName)
            {
                files.Add(smtp.AddEncryptedAttachement(encFileName));
            });

            try
            {
                string content = "";

                MailTemplateHelper.EMailTemplateContext context = MailTemplateHelper.EMailTemplateContext.template_general_scan_to_mail_success;
                IMailTemplate template = DataBase.MailTemplateFactory.FindByContext(context);
                // A missing or disabled template still sends a mail, with the fixed subject "Scan
                // Files" and an empty body.
                if (template != null && template.IsEnabled)
                {
                    content = template.HtmlData;
                    content = PlaceholderReplacer.ReplaceDefaultPlaceholder(content);
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.FullnameDefault, user.Fullname);
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.UsernameDefault, user.Name);
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.Department, user.DepartmentName);
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.MailTo, user.PrimaryEmail);
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.HomeDir, user.HomeDirectory);
                    // The balance value is cast to long before CurrencyBuilder formats it with the
                    // configured currency format.
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.Balance, new CurrencyBuilder().Create((long)user.Balance.Value, Config.CurrencyFormatUsage, true));
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.FilenameDefault, string.Join("<br />", files.Select(file => file.FileNameWithExtension).ToList()));
                    // The Pages placeholder receives the number of attached files; three files
                    // give "3".
                    content = PlaceholderReplacer.Replace(content, PlaceholderReplacer.EPlaceholder.Pages, files.Count.ToString());
                    smtp.SendEmail(Config.EmailFrom, template.Subject, content, user.PrimaryEmail);
                }
                else
                {
                    smtp.SendEmail(Config.EmailFrom, "Scan Files", content /*should be empty as no template has been found!*/, user.PrimaryEmail);
                }

                // Encrypted sources are deleted only after SendEmail returns; if sending throws,
                // the catch below logs the error and the files stay on disk.
                encFileNames.ForEach(delegate (string encFileName)
                {
                    try
                    {
                        File.Delete(encFileName);
                    }
                    catch
                    { }
                });
            }
            catch(Exception exc) 
            {
                Logger.General().Error(user.Fullname, "ScanToMail error: " + exc?.ToString());
            }
        }

        /// <summary>
        /// Credentials are read first. A password not marked to be remembered is cleared from the
        /// login right after it is copied, so it serves this one delivery.
        /// </summary>
        private static void ScanToSmb(IUser user, List<string> encFileNames)
        {

                string homeDirectory = user.HomeDirectorySpecial;
                string username = user.Name;
                string domain = user.Login.DomainName;
                string password = user.Login.SmbScanPassword;
                if (!user.Login.SmbScanPasswordRemember)
                {
                    user.Login.ClearSmbScanPassword();
                }

                // The scan folder is resolved and created while impersonating, so it is created
                // with the user's rights.
                Impersonation impersonation = new Impersonation(domain, username, password);
                impersonation.Enter();
                string pathToScanFile = PathCombine(homeDirectory, SCAN_DIR);
                impersonation.Leave();


                // For each file: decrypt it into memory, write it under impersonation to a free
                // name, then delete the encrypted source outside impersonation. An exception in
                // decryption or writing leaves this method, skips the remaining files and reaches
                // Send's handler.
                encFileNames.ForEach(delegate (string encFilePath)
                {
                    CryptoFile cryptoFile = Crypter.DecryptCsFile(encFilePath);
                    MemoryStream decryptedMemoryStream = Crypter.GetDecryptedCryptoStreamAsMemoryStream(cryptoFile.CryptoStream);
                    string absoluteFilePath;

                    try
                    {
                        impersonation.Enter();
                        FileNameUnifier(pathToScanFile, cryptoFile.FileName, cryptoFile.ExtensionName, out absoluteFilePath);

                        // FileNameUnifier has just picked a name that did not exist, so this check
                        // skips the write only if the file appeared in the meantime.
                        if (!File.Exists(absoluteFilePath))
                        {
                            FileStream cryptoFileStream = File.Open(absoluteFilePath, FileMode.CreateNew);
                            decryptedMemoryStream.CopyTo(cryptoFileStream);
                            decryptedMemoryStream.Close();
                            cryptoFileStream.Close();
                            cryptoFile.CryptoStream.Close();
                        }
                    }
                    finally
                    {
                        impersonation.Leave();
                    }

                    try
                    {
                        File.Delete(encFilePath);
                    }
                    catch
                    { }


                });

                impersonation.Leave();

        }


        /// <summary>
        /// Tries dir + "\" + name + ext first, then name + counter + ext with the counter starting
        /// at 0, until a name is free. The counter form joins dir and name with no separator, so it
        /// relies on dir ending in one. Example: with dir "...\SCAN\", name "scan" and ext ".pdf",
        /// it tries "...\SCAN\\scan.pdf", then "...\SCAN\scan0.pdf", then "...\SCAN\scan1.pdf".
        /// </summary>
        private static void FileNameUnifier(string absolutePathToDir, string fileName, string fileExtension, out string absolutePathToFile)
        {
            absolutePathToFile = absolutePathToDir + "\\" + fileName + fileExtension;
            int i = 0;
            while (File.Exists(absolutePathToFile))
            {
                absolutePathToFile = absolutePathToDir + fileName + i + fileExtension;
                ++i;
            }
        }

        /// <summary>
        /// Joins the paths by plain concatenation. A failed CreateDirectory is logged and the path
        /// is still returned. Only an exception outside that inner catch falls back to the home
        /// directory itself.
        /// </summary>
        private static string PathCombine(string homeDir, string scanDir)
        {
            string path = homeDir + scanDir;
            try
            {
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (Exception exc)
                    {
                        Logger.General().Error("", "Unable to create directory: " + path + ". " + exc?.ToString());
                    }
                }

                return path;
            }
            catch
            {
                return homeDir;
            }
        }
    }
}
