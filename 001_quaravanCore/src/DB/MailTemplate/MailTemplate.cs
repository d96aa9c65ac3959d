/*
 * Builds a mail template from a JSON object by reading the four properties named in CodingKeys
 * once, in the constructor. Missing or unreadable values fall back to Unknown, false or null
 * instead of throwing.
 */
using Newtonsoft.Json.Linq;
using System;
using static quaravan.Core.DB.MailTemplate.MailTemplateHelper;

namespace quaravan.Core.DB.MailTemplate
{
    internal class MailTemplate : IMailTemplate
    {
        private JObject jObject;
        public EMailTemplateContext Context { get; set; }
        public bool IsEnabled { get; set; }
        public string Subject { get; set; }
        public string HtmlData { get; set; }

        public MailTemplate(JObject jObject)
        {
            this.jObject = jObject;
            // A missing or unrecognized context string makes TryParse fail, which leaves Context
            // as Unknown.
            if (Enum.TryParse(GetStringOrNull(CodingKeys.CONTEXT), out EMailTemplateContext parsedContext))
            {
                Context = parsedContext;
            }
            else
            {
                Context = EMailTemplateContext.Unknown;
            }
            IsEnabled = GetBool(CodingKeys.ENABLED);
            Subject = GetStringOrNull(CodingKeys.SUBJECT);
            HtmlData = GetStringOrNull(CodingKeys.HTML_DATA);
        }

        private bool GetBool(string key)
        {
            try
            {
                // A missing key makes jObject[key] null, so ToString throws and the catch returns
                // false; any text other than a case-insensitive "true" also gives false.
                return bool.TryParse(jObject[key].ToString(), out bool value) && value;
            }
            catch
            {
                return false;
            }
        }

        private string GetStringOrNull(string key)
        {
            try
            {
                // The null-conditional returns null for a missing key instead of throwing.
                return jObject[key]?.ToString();
            }
            catch
            {
                return null;
            }
        }

        public struct CodingKeys
        {
            internal const string CONTEXT = "context";

            internal const string ENABLED = "enabled";

            internal const string SUBJECT = "subject";

            internal const string HTML_DATA = "html_data";
        }
    }
}
