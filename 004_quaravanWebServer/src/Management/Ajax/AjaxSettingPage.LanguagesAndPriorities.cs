/*
 * Builds JSON for the languages and accounting-priority settings in the management Ajax page. The
 * languages call merges the supported languages with the names of language files found on disk.
 * The priority calls list every accounting priority, or the one currently configured, as id/title
 * objects. Titles come from a shared text lookup that falls back to the enum name.
 */
namespace quaravan.WebServer.Management.Ajax {

    using System;
    using System.IO;
    using System.Linq;
    using quaravan.Core.App;
    using quaravan.Core.Misc;
    using quaravan.ToolBox.Misc;
    using quaravan.WebServer.Log;
    using quaravan.WebServer.Web.Misc;
    using Newtonsoft.Json.Linq;

    internal sealed partial class AjaxSettingPage {

        #region SettingGetLanguages

        public JObject SettingGetLanguages() {
            try {
                JObject result = new JObject {
                    { "supported_languages",    JObject.FromObject(Text.GetSupportedLanguages()) }
                };

                // Only files named lang_*.txt directly in the directory are matched;
                // "language_files" is added only when at least one exists, so clients must handle
                // its absence.
                string[] languageFiles = Directory.GetFiles(Application.LanguageDirectory, "lang_*.txt");

                if(languageFiles is { Length: > 0 }) {
                    string[] languageFileNames = new string[languageFiles.Length];

                    for(int idx = 0; idx < languageFiles.Length; idx++) {
                        // Keeps just the file name, dropping the directory path.
                        languageFileNames[idx] = Path.GetFileName(languageFiles[idx]);
                    }

                    result.Add("language_files", JToken.FromObject(languageFileNames));
                }

                return result;
            }
            catch(Exception ex) {
                // Any failure, such as a missing language directory, is logged and returned as
                // error JSON rather than thrown.
                Logger.Management(nameof(SettingGetLanguages)).Error(ex);
                return WebTools.CreateErrorJson(ex.Message);
            }
        }

        #endregion

        #region SettingGetAccountingPriorities

        public JArray GetAccountingPriorities() {
            JArray accountingPriorities = new JArray();

            // One entry per enum value, with the enum name as id.
            EnumUtil.GetValues<AccountingPriority>().ToList().ForEach(accountingPriority => accountingPriorities.Add(new JObject {
                { "id", accountingPriority.ToString() },
                { "title", GetTextForAccountingPriority(accountingPriority) }
            }));

            return accountingPriorities;
        }

        public JObject GetCurrentAccountingPriority() {
            return new JObject {
                { "id", Config.AccountingPriority.ToString() },
                { "title", GetTextForAccountingPriority(Config.AccountingPriority) }
            };
        }

        public string GetTextForAccountingPriority(AccountingPriority accountingPriority) {
            string textKey = "setting.application.accounting.priority." + accountingPriority.ToString().ToLower();
            string? text = Text.GetText(textKey);
            // An empty result, or one equal to the key itself, counts as missing, so the enum name
            // is shown instead.
            return string.IsNullOrEmpty(text) || textKey.Equals(text) ? accountingPriority.ToString() : text;
        }

        #endregion

    }
}
