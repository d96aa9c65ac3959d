/*
 * Turns card reader input from an HP device's HID accessory into a panel login, a logout, a PIN
 * prompt or a card self-assignment screen. When an accessory context is created,
 * OwnedAccessoryEvent opens the HID channel and starts reading. HidReportEvent then receives the
 * keystroke reports, which ParseHidReport joins per server context in the static hidDict until a
 * newline completes the card number. The raw number is normalized through the device's card
 * profile. The result is then checked against the device's open session and the user database to
 * decide whether the swipe logs out, logs in, asks for a PIN on a background thread, or offers
 * self-assignment of an unknown card.
 */
using quaravan.Core.App;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Hp;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using OXPd.Service.Accessories;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace quaravan.Hp.EventHandler
{
    /// <summary>
    /// Holds no per-instance state; card data that must survive between HID events lives only in
    /// the static hidDict.
    /// </summary>
    public class AccessoriesServiceCallback : IAccessoriesServiceCallback
    {
        public void HidReportEvent(HidReportEventData hidReportEventData)
        {
            // Placeholder so the outer catch still has a context id to log if reading the event
            // data itself fails, for example on a null event.
            string serverContextId = "EmptyServerContextId";
            try
            {
                serverContextId = hidReportEventData.serverContextId;
                // The server context id serves as the device address: the lookup matches it
                // against stored or resolved IP addresses.
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                if (device == null)
                {
                    Log.Logger.General().Error(serverContextId, "Device not found in DB.");
                    return;
                }

                if (device.HpOrNull == null)
                {
                    Log.Logger.General().Error(serverContextId, "Device " + device.IpAddress + " is not a HP device");
                    return;
                }
                // Devices set to NFC passive authentication ignore HID reports entirely, and
                // returning before ParseHidReport means nothing is buffered in hidDict for them.
                if (device.HpOrNull.LoginType == EHpPanelLoginType.NFCPassiveAuthentication)
                {
                    return;
                }

                Log.Logger.General().Info(device.IpAddress, "HidReportEvent. Ordinal=" + hidReportEventData.ordinal.ToString() + " reports.Length =" + ((hidReportEventData.reports != null) ? hidReportEventData.reports.Length.ToString() : "null"));

                string cardId = ParseHidReport(hidReportEventData);
                Log.Logger.General().Info(device.IpAddress, "HidReportEvent. Raw CardId=" + cardId);

                // Uses the device's own card profile if it is set and still exists in the
                // database, otherwise the default preparation; both take the raw id and return the
                // normalized one.
                if (device.CardProfileID != null)
                {
                    var cardProfile = DataBase.CardProfileFactory.FindByOID(device.CardProfileID);
                    if (cardProfile != null)
                    {
                        cardId = cardProfile.PrepareCardID(device.IpAddress, cardId);
                    }
                    else
                    {
                        cardId = DataBase.CardProfileFactory.PrepareDefaultCardID(device.IpAddress, cardId);
                    }
                }
                else
                {
                    cardId = DataBase.CardProfileFactory.PrepareDefaultCardID(device.IpAddress, cardId);
                }
                // While a multi-part card number is still incomplete, ParseHidReport returns an
                // empty id. An empty prepared id ends handling here.
                if (string.IsNullOrEmpty(cardId)) { return; }
                Log.Logger.General().Info(device.IpAddress, "HidReportEvent. Converted CardId=" + cardId);

                IEbxSession session = DataBase.EbxSessionFactory.FindHpOkSession(device);
                var hpConnector = new HpConnector(device);
                try
                {
                    IUser cardUser = DataBase.UserFactory.FindByCardNumber(cardId);
                    // With an OK session already open, a swipe never logs anyone in. It logs out
                    // only when the card belongs to the session's user, and any other card,
                    // including an unknown one, is ignored.
                    if (session != null)
                    {
                        if (cardUser != null)
                        {
                            if (session.UserId.Equals(cardUser.Oid))
                            {
                                HpLoginLogout.Logout(device, HpLogoutCaller.Card, "Card");
                            }
                        }
                        return;
                    }

                    if (cardUser != null)
                    {
                        // A known card with no OK session: if CheckForExistingSession reports
                        // true, neither a login nor a PIN screen follows.
                        if (HpLoginLogout.CheckForExistingSession(device, cardUser))
                        {
                            // Existing session found.
                            return;
                        }
                    }

                    // PIN confirmation applies only to cards already linked to a user. An unknown
                    // card goes through the same CardNotFound handling as a failed card login,
                    // which can offer self-assignment.
                    if (device.HpOrNull.LoginCardPinConfirmation)
                    {
                        if (cardUser != null)
                        {
                            showPinConfirmationScreen(device, cardId);
                        }
                        else
                        {
                            throw AuthException.CardNotFound;
                        }
                    }
                    else
                    {
                        // Without PIN confirmation the card alone authenticates.
                        // AuthenticateByCard signals failure by throwing AuthException, so
                        // LoginEmbedded runs only for a resolved user.
                        cardUser = new Authentication().AuthenticateByCard(cardId);
                        session = HpLoginLogout.LoginEmbedded(device, cardUser, true, HpLoginCaller.Card);
                    }
                }
                catch (AuthException ex)
                {
                    // Compared by reference, so only the shared AuthException.CardNotFound
                    // instance takes this branch; other auth failures are logged and recorded as
                    // login-failure events.
                    if (ex == AuthException.CardNotFound)
                    {
                        Log.Logger.General().Error(device.IpAddress, string.Format("User for card '{0}' is not found in the domains", cardId));
                        // Passes the session as it stood before the throw;
                        // HandleCardSelfAssignmentRequest uses it to decide whether
                        // self-assignment is allowed.
                        HandleCardSelfAssignmentRequest(cardId, device, session);
                    }
                    else
                    {
                        Log.Logger.General().Error(device.IpAddress, string.Format("Failed to authenticate user for card '{0}' > {1}", cardId, ex.Message));
                        EventLogger.Warning("hp.event.user.login.fail", new string[] { device.IpAddress, "CardId: " + cardId + " Error: " + ex.Message });
                    }
                }
                catch (Exception e)
                {
                    // Non-auth errors during lookup or login are logged like auth failures but
                    // never lead to self-assignment.
                    Log.Logger.General().Error(device.IpAddress, string.Format("Failed to authenticate user for card '{0}' > {1}", cardId, e.Message));
                    EventLogger.Warning("hp.event.user.login.fail", new string[] { device.IpAddress, "CardId: " + cardId + " Error: " + e.Message });
                }
            }
            catch (Exception e)
            {
                Log.Logger.General().Error(serverContextId, e);
            }
        }

        /// <summary>
        /// Shows the self-assignment screen for an unknown card and returns true when it did. It
        /// needs service mode off, card login on and card assignment on, and with a session open it
        /// also needs CardAssignAfterLogin. Example: CardAssign on, CardAssignAfterLogin off and a
        /// session open give false and no screen.
        /// </summary>
        private bool HandleCardSelfAssignmentRequest(string cardId, IDevice device, IEbxSession session)
        {
            if (!device.ServiceModeEnabled &&
                device.HpOrNull.LoginMethodCard &&
                ((device.CardAssign && session == null) ||
                    (device.CardAssign && device.CardAssignAfterLogin && session != null))
              )
            {
                if (!string.IsNullOrEmpty(cardId))
                {
                    HpTools.ShowCardSelfAssignmentScreen(device, cardId);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Moves the panel to the PIN entry page for this card on a background thread, so the HID
        /// callback returns without waiting on the device.
        /// </summary>
        private void showPinConfirmationScreen(IDevice device, string cardId)
        {
            Thread screenThread = new Thread(() =>
            {
                bool pinScreenReserved = false;

                while (pinScreenReserved == false)
                {
                    try
                    {
                        // Ends the current UI session before reserving the PIN page. If either
                        // call fails, both are retried every 250 ms with no attempt limit, so the
                        // thread lives until they succeed.
                        new HpConnector(device).UiEndSession();
                        // The card id travels as a query parameter of the credentials page,
                        // together with pin_required=true.
                        new HpConnector(device).UiReserveContext(HpTools.GetWebServerAddress() + "/?page=credentials&pin_required=true&card_id=" + cardId);
                        pinScreenReserved = true;
                    }
                    catch (Exception e)
                    {
                        Log.Logger.General().Info(device.IpAddress, "UiEndSession-->" + e);
                        Thread.Sleep(250);
                        pinScreenReserved = false;
                    }
                }

            });
            screenThread.Name = ToolBox.Cloud.SmallBusiness.GetNameForThread("showPinConfirmationScreen");
            screenThread.Start();
        }

        private static object lockObject = new object();
        /// <summary>
        /// Static, so shared across instances: for each server context, the HID events of a card
        /// read still in progress. The first event without a newline creates an entry, and a
        /// completed number removes it.
        /// </summary>
        private static ConcurrentDictionary<string, List<HidReportEventData>> hidDict = new ConcurrentDictionary<string, List<HidReportEventData>>();
        /// <summary>
        /// Returns the joined card number without newlines once a newline has arrived, otherwise an
        /// empty string.
        /// </summary>
        private string ParseHidReport(HidReportEventData hidReportEventData)
        {
            // The first event for a context is only stored and gives an empty result, unless it
            // already holds a complete card number. Joining starts with the second event.
            if (hidDict.ContainsKey(hidReportEventData.serverContextId))
            {
                var reportEventsForContext = hidDict[hidReportEventData.serverContextId];
                reportEventsForContext.Add(hidReportEventData);
                string[] parsedReports = new string[] { };
                // Iterates a copy so stale events can be removed from the stored list inside the
                // loop. Events more than 2 seconds older than the current event are dropped, and
                // the rest are placed by ordinal, so events that arrive out of order still join
                // correctly.
                foreach (var eventData in reportEventsForContext.ToList())
                {
                    if (hidReportEventData.timestamp > eventData.timestamp.AddSeconds(2))
                    {
                        reportEventsForContext.Remove(eventData);
                    }
                    else
                    {
                        var parsedEvent = ParseHidReportData(eventData);
                        if (parsedReports.Length > eventData.ordinal)
                        {
                            parsedReports[eventData.ordinal] = parsedEvent;
                        }
                        else
                        {
                            // Grows the array to ordinal + 1. Unfilled slots stay null and are
                            // skipped when joining, so ordinals 0 and 2 alone give two joined
                            // parts.
                            Array.Resize(ref parsedReports, (int)eventData.ordinal + 1);
                            parsedReports[eventData.ordinal] = parsedEvent;
                        }
                    }
                }

                // Example: ordinal 0 parses to 12 and ordinal 1 to 34 plus a newline, both within
                // 2 seconds. Joined they end with a newline, so the entry is removed and 1234 is
                // returned.
                string cardId = string.Empty;
                foreach (var parsedReport in parsedReports)
                {
                    if (!string.IsNullOrEmpty(parsedReport)) { cardId += parsedReport; }
                }
                // Remove CR LF
                if (cardId.EndsWith("\n"))
                {
                    // Removing the entry lets the next swipe start fresh. Without a trailing
                    // newline the entry stays and the method falls through to return an empty
                    // string.
                    hidDict.TryRemove(hidReportEventData.serverContextId, out _);
                    return cardId.Replace("\n", "");
                }
            }
            else
            {
                var parsedFirstEvent = ParseHidReportData(hidReportEventData);
                // A read completed in a single event is returned without being stored.
                if (parsedFirstEvent.EndsWith("\n"))
                {
                    return parsedFirstEvent.Replace("\n", "");
                }
                var reportEvents = new List<HidReportEventData>();
                reportEvents.Add(hidReportEventData);
                // If an entry for this context already exists, TryAdd leaves it untouched and this
                // event is not stored.
                hidDict.TryAdd(hidReportEventData.serverContextId, reportEvents);
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts HID keyboard usage codes to text and skips zeros. Codes below 0x1D are offset
        /// by 0x5D (0x04 gives a), codes 0x1D to 0x26 become the code minus 0x1D (0x1E gives 1),
        /// 0x27 gives 0, and 0x28 gives the newline that ends a card number. Any other code is
        /// dropped.
        /// </summary>
        private string ParseHidReportData(HidReportEventData hidReportEventData)
        {
            string parsedHidData = string.Empty;
            // A null reports array throws here, and HidReportEvent's outer catch logs it.
            foreach (var report in hidReportEventData.reports)
            {
                foreach (var data in report.data)
                {
                    if (data == 0) { continue; }
                    else if (data > 0 && data < 0x1D) { parsedHidData += ((char)(data + 0x5D)).ToString(); }
                    else if (data >= 0x1D && data <= 0x26) { parsedHidData += (data - 0x1D).ToString(); }
                    else if (data == 0x27) { parsedHidData += "0"; }
                    else if (data == 0x28) { parsedHidData += "\n"; }

                }
            }
            return parsedHidData;
        }

        /// <summary>
        /// On ContextCreated, opens the accessory's HID channel and starts reading for that
        /// accessory context under this server context id. Every other event code is only logged.
        /// </summary>
        public void OwnedAccessoryEvent(OwnedAccessoryEventData ownedAccessoryEventData)
        {
            var serverContextId = "EmptyServerContextId";
            try
            {
                var accessoryContextId = ownedAccessoryEventData.accessoryContextId;
                serverContextId = ownedAccessoryEventData.serverContextId;
                Log.Logger.General().Info(serverContextId, "AccessoryEvent. EvenCode=" + ownedAccessoryEventData.eventCode.ToString());
                var device = DataBase.DeviceFactory.FindByIpOrResolvedIp(serverContextId);
                // Unknown and non-HP devices are skipped without a log entry.
                if (device != null && device.HpOrNull != null)
                {
                    if (ownedAccessoryEventData.eventCode == OwnedAccessoryEventCode.ContextCreated)
                    {
                        new HpConnector(device).AccessoryHidOpen(accessoryContextId);
                        new HpConnector(device).AccessoryHidStartReading(accessoryContextId, serverContextId);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Logger.General().Error(serverContextId, e);
            }
        }

        /// <summary>
        /// Only logs the encrypted container; no card handling follows from remote HID reports.
        /// </summary>
        public void RemoteHidReportEvent(string encryptedDataContainer)
        {
            try
            {
                Log.Logger.General().Info(null, "RemoteHidReportEvent encryptedDataContainer=" + encryptedDataContainer);

            }
            catch (Exception e)
            {

                Log.Logger.General().Error(null, "RemoteHidReportEvent Exception=" + e);
            }
        }
    }
}
