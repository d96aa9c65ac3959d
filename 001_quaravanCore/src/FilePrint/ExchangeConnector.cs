/*
 * Creates an Exchange Web Services client using the username, password and domain from the mail
 * print settings, and applies the configured Exchange timeout to that client.
 */
using quaravan.Core.Auth;
using quaravan.Core.DB.MailPrint;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;
using System.Security;
using System.Threading;

namespace quaravan.Core.FilePrint {
  internal class ExchangeConnector : BaseExchangeConnector {
    public ExchangeConnector(IMailPrint mailPrint) {
      client = EWSClient.GetEWSClient(mailPrint.Exchange.EwsUrl, mailPrint.Exchange.Username, mailPrint.Exchange.Password, mailPrint.Exchange.Domain);
      ((Aspose.Email.Clients.Exchange.IExchangeClientBase)client).Timeout = Core.App.Config.MailPrintExchangeTimeout;
    }
  }
}
