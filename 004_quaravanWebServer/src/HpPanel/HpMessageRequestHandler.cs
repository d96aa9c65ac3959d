/*
 * Builds the extra text for the panel's message page from the "context" request parameter. The
 * router's "message" case calls it after setting the generic message parameters. The encoded
 * context is always passed to the template. Two known contexts then look up the user and device
 * named by "user_id" and "device_id". When both exist, they add the user's id, a localized title
 * and an HTML paragraph as page parameters. Any other context, or a user or device that is not
 * found, adds nothing beyond the context parameter.
 */
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.Core.Misc.Currency;
using quaravan.WebServer.Web.Request;

namespace quaravan.WebServer.HpPanel;

internal class HpMessageRequestHandler
{
    /// <summary>
    /// Handles one message request; it returns without adding anything when there is no usable
    /// context.
    /// </summary>
    public void Handle(WebRequest request, HpPanelHtmlPage html)
    {
        var context = request.Parameters.GetStringValue("context");

        // A missing or empty context stops here, before any parameter is added.
        if (string.IsNullOrEmpty(context))
        {
            return;
        }

        // The template gets the encoded value, while the switch below compares the raw value
        // against the known contexts.
        html.AddPageParam("PAGE.MESSAGE.CONTEXT", System.Net.WebUtility.HtmlEncode(context));

        switch (context)
        {
            case "already_logged_in":
            {
                HpAlreadyLoggedIn(request, html);
                break;
            }
            case "user_has_no_balance":
            {
                HpUserHasNoBalance(request, html);
                break;
            }
        }
    }

    private void HpAlreadyLoggedIn(WebRequest request, HpPanelHtmlPage html)
    {
        OID userId = request.Parameters.GetOID("user_id");
        OID deviceId = request.Parameters.GetOID("device_id");

        IUser? user = null;
        // The database lookup runs only for a non-null OID, and a missing user ends the method
        // with no further parameters.
        if (!DataBase.Oid.IsNull(userId))
        {
            user = DataBase.UserFactory.FindByOID(userId);
        }

        if (user == null)
        {
            return;
        }

        IDevice? device = null;
        if (!DataBase.Oid.IsNull(deviceId))
        {
            device = DataBase.DeviceFactory.FindByOID(deviceId);
        }

        // The device must also exist, even though the message itself is built from the user's
        // sessions.
        if (device == null)
        {
            return;
        }

        List<IDevice> devicesWithActiveLogin = new List<IDevice>();
        List<IEbxSession> sessions = DataBase.EbxSessionFactory.GetSessionsForUser(user);

        // Sums BudgetTotal over every session of the user, including sessions without a device.
        // For example, budgets of 200 and 300 give 500, and that same total is printed under each
        // device where money mode is on.
        int reservedBalance = 0;
        sessions.ForEach(session =>
        {
            if (!session.DeviceId.IsNull)
            {
                IDevice? dev = DataBase.DeviceFactory.FindByOID(session.DeviceId);
                if (dev != null)
                {
                    devicesWithActiveLogin.Add(dev);
                }
            }

            reservedBalance += session.BudgetTotal;
        });

        html.AddPageParam("PAGE.MESSAGE.USER.ID", user.Oid.ToString());
        html.AddPageParam("PAGE.MESSAGE.TITLE", Text.GetText("hp.panel.message.already_logged_in.title", user.Language));

        string messageDescription = "<p>";
        devicesWithActiveLogin.ForEach(activeDevice =>
        {
            // Each line shows the device description followed by its IP in parentheses, or only
            // the IP when the description is empty.
            messageDescription += (string.IsNullOrEmpty(activeDevice.Description)
                                      ? activeDevice.IpAddress
                                      : activeDevice.Description + " (" + activeDevice.IpAddress + ")") + "<br/>";

            if (HpTools.IsMoneyModeEnabled(activeDevice, user))
            {
                messageDescription += string.Format(
                    Text.GetText("hp.panel.message.already_logged_in.reserved_balance", user.Language),
                    new CurrencyBuilder().Create(reservedBalance));
            }
            
            if (devicesWithActiveLogin.Count > 1 && activeDevice == devicesWithActiveLogin.Last())
            {
                messageDescription += "</br>";
            }
        });

        messageDescription += "</p>";
        html.AddPageParam("PAGE.MESSAGE", messageDescription);
    }

    private void HpUserHasNoBalance(WebRequest request, HpPanelHtmlPage html)
    {
        OID userId = request.Parameters.GetOID("user_id");
        OID deviceId = request.Parameters.GetOID("device_id");

        IUser? user = null;
        if (!DataBase.Oid.IsNull(userId))
        {
            user = DataBase.UserFactory.FindByOID(userId);
        }

        if (user == null)
        {
            return;
        }

        IDevice? device = null;
        if (!DataBase.Oid.IsNull(deviceId))
        {
            device = DataBase.DeviceFactory.FindByOID(deviceId);
        }

        if (device == null)
        {
            return;
        }

        int availableBalance = 0;
        // The user's current balance is passed through CurrencyBuilder into the localized
        // "available balance" text.
        availableBalance = user.Balance.Value;

        html.AddPageParam("PAGE.MESSAGE.USER.ID", user.Oid.ToString());
        html.AddPageParam("PAGE.MESSAGE.TITLE", Text.GetText("hp.panel.message.user_has_no_balance.title", user.Language));

        string messageDescription = "<p>";

        messageDescription += string.Format(
            Text.GetText("hp.panel.message.user_has_no_balance.available_balance", user.Language),
            new CurrencyBuilder().Create(availableBalance));

        messageDescription += "</p>";
        html.AddPageParam("PAGE.MESSAGE", messageDescription);
    }
}
