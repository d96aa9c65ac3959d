/*
 * Finds templates by their EMailTemplateContext, lists all, adds or updates and removes them, and
 * checks whether a context is valid.
 */
using System.Collections.Generic;

namespace quaravan.Core.DB.MailTemplate
{
    public interface IMailTemplateFactory
    {
        IMailTemplate FindByContext(MailTemplateHelper.EMailTemplateContext context);
        List<IMailTemplate> GetAll();

        bool AddOrUpdate(IMailTemplate mailTemplate);

        bool Remove(IMailTemplate mailTemplate);
        bool IsValidMailTemplateContext(MailTemplateHelper.EMailTemplateContext mailTemplateContext);
    }
}
