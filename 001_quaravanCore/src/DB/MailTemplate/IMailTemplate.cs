/*
 * Holds a mail template's context, enabled flag, subject and HTML body.
 */
namespace quaravan.Core.DB.MailTemplate
{
    public interface IMailTemplate
    {
        MailTemplateHelper.EMailTemplateContext Context { get; set; }

        bool IsEnabled { get; set; }

        string Subject { get; set; }

        string HtmlData { get; set; }
    }
}
