/*
 * Helpers for the HP device integration. They build the service and panel URLs from Config, fetch
 * the device's scan and copy option strings once and store them as JSON on the device, and map HP
 * job types, media sizes and language codes to the program's own values. They also handle
 * panel-side session work: logging a user out everywhere, checking the smart.ONE or license state,
 * switching smart.ONE activation and showing panel screens. Each start-up reset runs these steps
 * in a fixed order. Devices are reached through their HpOrNull part, and the database factories
 * are the shared state between the methods.
 */
using OXPd.Domain.Job;
using OXPd.Domain.Media;
using OXPd.Domain.Options;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.HpJob;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace quaravan.Core.Hp
{
  public class HpTools
  {
    public static string GetServiceAddress()
    {
      string scheme = Config.HpServiceHttps ? "https" : "http";
      return scheme + "://" + Config.IpAddress + ":" + Config.HpServicePort.ToString();
    }

    /// <summary>
    /// Same shape as GetServiceAddress but uses the panel settings. ShowCardSelfAssignmentScreen
    /// uses this base to build the URL the device panel loads.
    /// </summary>
    public static string GetWebServerAddress()
    {
      string scheme = Config.HpPanelHttps ? "https" : "http";
      return scheme + "://" + Config.IpAddress + ":" + Config.HpPanelPort.ToString();
    }

    /// <summary>
    /// CallerFilePath fills the argument with the calling source file's path, so a call from Foo.cs
    /// gives DisplayName_Foo. Pass nothing here, or the caller's name is replaced.
    /// </summary>
    public static string GetName([CallerFilePath] string callerFilePath = "")
    {
      return ApplicationInfo.Product.DisplayName + "_" + Path.GetFileNameWithoutExtension(callerFilePath);
    }

    /// <summary>
    /// Fills all four option fields one after another. Each one already set is kept unless
    /// overrideIfSet is true. Each setter opens its own connector to the device.
    /// </summary>
    public static void SetDeviceOptions(IDevice device, bool overrideIfSet = false)
    {
      SetDeviceScanBasicOptionsProfile(device, overrideIfSet);
      SetDeviceScanDefaultBasicOptions(device, overrideIfSet);
      SetDeviceCopyBasicOptionsProfile(device, overrideIfSet);
      SetDeviceCopyDefaultBasicOptions(device, overrideIfSet);
    }

    /// <summary>
    /// Queries the device only when the stored profile is null or empty, or when override is asked
    /// for. The result is stored after ConvertDeviceOptionsToJson.
    /// </summary>
    public static void SetDeviceScanBasicOptionsProfile(IDevice device, bool overrideIfSet = false)
    {
      if (overrideIfSet || string.IsNullOrEmpty(device.HpOrNull.ScanBasicOptionsProfile))
      {
        HpConnector.Scan scan = new HpConnector.Scan(device);
        device.HpOrNull.ScanBasicOptionsProfile = ConvertDeviceOptionsToJson(scan.GetBasicOptionsProfile2String());
      }
    }

    public static void SetDeviceScanDefaultBasicOptions(IDevice device, bool overrideIfSet = false)
    {
      if (overrideIfSet || string.IsNullOrEmpty(device.HpOrNull.ScanDefaultBasicOptions))
      {
        HpConnector.Scan scan = new HpConnector.Scan(device);
        device.HpOrNull.ScanDefaultBasicOptions = ConvertDeviceOptionsToJson(scan.GetDefaultBasicOptions2String());
      }
    }

    /// <summary>
    /// The copy profile string is stored as the connector returns it, without the JSON conversion
    /// the other three setters apply.
    /// </summary>
    public static void SetDeviceCopyBasicOptionsProfile(IDevice device, bool overrideIfSet = false)
    {
      if (overrideIfSet || string.IsNullOrEmpty(device.HpOrNull.CopyBasicOptionsProfile))
      {
        HpConnector.Copy copy = new HpConnector.Copy(device);
        device.HpOrNull.CopyBasicOptionsProfile = copy.GetCopyOptionsProfileString();
      }
    }

    public static void SetDeviceCopyDefaultBasicOptions(IDevice device, bool overrideIfSet = false)
    {
      if (overrideIfSet || string.IsNullOrEmpty(device.HpOrNull.CopyDefaultBasicOptions))
      {
        HpConnector.Copy copy = new HpConnector.Copy(device);
        device.HpOrNull.CopyDefaultBasicOptions = ConvertDeviceOptionsToJson(copy.GetDefaultCopyOptionsString());
      }
    }

    /// <summary>
    /// Clearing these fields makes the next SetDeviceOptions call query the device again even
    /// without overrideIfSet.
    /// </summary>
    public static void UnsetDeviceOptions(IDevice device)
    {
      device.HpOrNull.ScanBasicOptionsProfile = null;
      device.HpOrNull.ScanDefaultBasicOptions = null;
      device.HpOrNull.CopyBasicOptionsProfile = null;
      device.HpOrNull.CopyDefaultBasicOptions = null;
    }

    /// <summary>
    /// Only the first destination decides: WebService maps to IpFax, Email to scan-to-mail and anything else
    /// to scan-to-folder. A null or empty array also gives scan-to-folder.
    /// </summary>
    public static HpJobType ConvertScanJobType(JobDestination[] jobDestinations)
    {
      if (jobDestinations != null)
      {
        foreach (JobDestination jobDestination in jobDestinations)
        {
          if (jobDestination == JobDestination.WebService)
            return HpJobType.IpFax;
          return jobDestination == JobDestination.Email ? HpJobType.SCAN_4_MAIL : HpJobType.SCAN_4_NET;
        }
      }
      return HpJobType.SCAN_4_NET;
    }

    /// <summary>
    /// Plus and extra variants fold into their base ISO or letter size, and rotated letter also
    /// gives Letter. General 4x6in counts as CUSTOM. Any id not listed here gives Unknown.
    /// </summary>
    public static PaperFormat ConvertFromHpMediaSize(MediaSizeId mediaSizeId)
    {
      switch (mediaSizeId)
      {
        case MediaSizeId.ISO_A0_841x1189mm:
          return PaperFormat.A0;
        case MediaSizeId.ISO_A1_594x841mm:
        case MediaSizeId.IsoA1Plus:
          return PaperFormat.A1;
        case MediaSizeId.ISO_A2_420x594mm:
        case MediaSizeId.IsoA2Plus:
          return PaperFormat.A2;
        case MediaSizeId.ISO_A3_297x420mm:
          return PaperFormat.A3;
        case MediaSizeId.ISO_A4_210x297mm:
        case MediaSizeId.IsoA4Plus:
          return PaperFormat.A4;
        case MediaSizeId.ISO_A5_148x210mm:
          return PaperFormat.A5;
        case MediaSizeId.IsoA5Extra:
          return PaperFormat.A5;
        case MediaSizeId.Envelope_Comm10_4point125x9point5in:
          return PaperFormat.DL_Envelope;
        case MediaSizeId.ANSI_A_8point5x11in:
        case MediaSizeId.NaLetterPlus:
          return PaperFormat.Letter;
        case MediaSizeId.ANSI_A_Rotated_8point5x11in:
          return PaperFormat.Letter;
        case MediaSizeId.Custom:
        case MediaSizeId.General_4x6in:
          return PaperFormat.CUSTOM;
        case MediaSizeId.JIS_B0_1030x1456mm:
          return PaperFormat.B0;
        case MediaSizeId.JIS_B1_728x1030mm:
          return PaperFormat.B1;
        case MediaSizeId.JIS_B2_515x728mm:
          return PaperFormat.B2;
        case MediaSizeId.JIS_B3_364x515mm:
          return PaperFormat.B3;
        default:
          return PaperFormat.Unknown;
      }
    }

    /// <summary>
    /// Auto is replaced by the first two characters of the current culture name. English becomes
    /// its text plus -US. Any other value joins the lower and upper case of its text, so text "de"
    /// gives "de-DE".
    /// </summary>
    public static string GetLanguageCodeFromLang(Lang lang)
    {
      if (lang == Languages.Auto)
        lang = (Lang) CultureInfo.CurrentCulture.Name.Substring(0, 2);
      if (lang == Languages.English)
        return (string) lang + "-US";
      return lang.ToString().ToLower() + "-" + lang.ToString().ToUpper();
    }

    /// <summary>
    /// For each session of the user, an HP device that still exists is logged out through
    /// HpLoginLogout. When the device record is gone, the session's jobs and the session are
    /// deleted directly, because there is no panel to log out of. Sessions on devices of other
    /// types are left alone. The caller's device is logged out at the end in every case, even when
    /// the user had no sessions.
    /// </summary>
    public static void LogoutFromAllDevices(IUser user, IDevice callerDevice)
    {
      List<IEbxSession> sessionsForUser = DataBase.EbxSessionFactory.GetSessionsForUser(user);
      if (sessionsForUser.Count > 0)
      {
        sessionsForUser.ForEach(session =>
        {
          IDevice ofId = DataBase.DeviceFactory.FindByOID(session.DeviceId);
          if (ofId == null || ofId.Type == DeviceType.Hp)
          {
            if (ofId != null)
            {
              HpLoginLogout.Logout(ofId, HpLogoutCaller.SERVER, "LogoutFromAllDevices1");
            }
            else
            {
              DataBase.HpJobFactory.RemoveAllHpJobs(session);
              DataBase.EbxSessionFactory.DeleteHpSession(session);
              Logger.General().Info(callerDevice.IpAddress, "Session deleted");
            }
          }
        });
      }
      HpLoginLogout.Logout(callerDevice, HpLogoutCaller.SERVER, "LogoutFromAllDevices2");
    }

    /// <summary>
    /// Re-reads the device from the database by Oid. With reset, LastPage is cleared first, so an
    /// earlier error page does not cause the early false return. Without reset, a device already
    /// showing the no-smart.ONE or no-license page returns false without sending the message again.
    /// Smartone login needs an assigned smart.ONE and a license or trial. Embedded login needs only
    /// the license or trial. Any other login type, a missing device or an exception gives false.
    /// </summary>
    public static bool CheckHpForSmartOneOrLicense(IDevice device, bool reset = false)
    {
      try
      {
        IDevice ofId = DataBase.DeviceFactory.FindByOID(device.Oid);
        if (ofId != null)
        {
          if (reset)
          {
            ofId.HpOrNull.LastPage = HpPage.UNKNOWN;
          }

          if (ofId.HpOrNull.LastPage == HpPage.NO_SMARTONE_ASSIGNED || ofId.HpOrNull.LastPage == HpPage.NO_LICENSE)
            return false;
          bool flag = ofId.HpOrNull.LastPage == HpPage.NO_LICENSE;
          if (ofId.HpOrNull != null && ofId.HpOrNull.LoginType == EHpPanelLoginType.Smartone)
          {
            if (ofId.HpOrNull.SmartOneOID.IsNull)
            {
              if (!flag)
                new HpConnector(ofId).UiShowMessage(HpMessageType.ERROR, "no_smart_one_device_assigned", Text.GetText("hp.panel.message.no_smart_one_assigned.title"), Text.GetText("hp.message.page.ok"), 0, null);
              return false;
            }
            if (!ofId.HpOrNull.SmartOneOID.IsNull && !IsLicensedOrTrial(device))
            {
              if (!flag)
                new HpConnector(ofId).UiShowMessage(HpMessageType.ERROR, "no_license", Text.GetText("hp.panel.message.smart_one_not_licensed.title"), Text.GetText("hp.message.page.ok"), 0, null);
              return false;
            }
            // On success with reset, any panel session still open is ended.
            if (reset)
              new HpConnector(ofId).UiEndSession();
            return true;
          }
          if (ofId.HpOrNull != null && ofId.HpOrNull.LoginType == EHpPanelLoginType.Embedded)
          {
            if (!IsLicensedOrTrial(device))
            {
              if (!flag)
                new HpConnector(ofId).UiShowMessage(HpMessageType.ERROR, "no_license", Text.GetText("hp.panel.message.device_not_licensed.title"), Text.GetText("hp.message.page.ok"), 0, null);
              return false;
            }
            if (reset)
              new HpConnector(ofId).UiEndSession();
            return true;
          }
        }
      }
      catch (Exception ex)
      {
        Logger.General().Error("CheckHpForSmartOne", "Error while checking smart.ONE for device. " + ex?.ToString());
      }
      return false;
    }

    /// <summary>
    /// Sends the service-mode screen only when the panel is not already on it, so repeated calls
    /// don't redraw it. The return value depends only on the flag, and a null device gives false.
    /// </summary>
    public static bool CheckIfServiceModeEnabled(IDevice device)
    {
      if (device != null && device.ServiceModeEnabled && (device.HpOrNull != null && device.HpOrNull.LastPage != HpPage.SERVICE_MODE))
        new HpConnector(device).UiShowServiceMode("");
      return device != null && device.ServiceModeEnabled;
    }

    public static bool IsLicensedOrTrial(IDevice device)
    {
      return device.IsLicensedOrTrial();
    }

    /// <summary>
    /// Activates smart.ONE or deactivates if necessary.
    /// </summary>
    /// <param name="device"></param>
    public static void ActiveDeactiveSmartone(IDevice device)
    {
      if (device.HpOrNull.LoginType == EHpPanelLoginType.Embedded)
      {
        ISmartOne smartOne = DataBase.SmartOneFactory.FindOneByTargetDevice(device.Oid);
        if (smartOne != null)
          smartOne.IsActivated = false;
      }
      else
      {
        if (device.HpOrNull.LoginType != EHpPanelLoginType.Smartone)
          return;
        ISmartOne smartOne = DataBase.SmartOneFactory.FindOneByTargetDevice(device.Oid);
        if (smartOne != null)
        {
          smartOne.IsActivated = true;
          DataBase.SmartOneFactory.StartSmartOneThread(smartOne);
        }
      }
    }

    /// <summary>
    /// Removes the assigned smart.ONE from the device
    /// </summary>
    /// <param name="device"></param>
    public static void RemoveSmartOneFromDevice(IDevice device)
    {
      // If no smart.ONE is found, the device's SmartOneOID is left as it is. Otherwise both sides
      // are unlinked, and the smart.ONE also loses its license and activation.
      ISmartOne ofId = DataBase.SmartOneFactory.FindByOID(device.HpOrNull.SmartOneOID);
      if (ofId == null)
        return;
      ofId.SetTargetDevice(null);
      ofId.License = false;
      ofId.IsActivated = false;
      device.HpOrNull.SmartOneOID = null;
    }

    /// <summary>
    /// Runs on a background thread and returns at once. It ends the current panel session, marks
    /// the page, then keeps trying to reserve the panel for the self-assignment URL with the card
    /// id. After each failure it logs, ends the session again and waits 500 ms. There is no retry
    /// limit, so the thread runs until a reservation succeeds.
    /// </summary>
    public static void ShowCardSelfAssignmentScreen(IDevice device, string cardId)
    {
      new Thread(new ThreadStart(() =>
      {
        bool reserved = false;
        HpConnector hpConnector = new HpConnector(device);
        hpConnector.UiEndSession();
        device.HpOrNull.LastPage = HpPage.CARD_SELF_ASSIGNMENT;
        while (!reserved)
        {
          try
          {
            hpConnector.UiReserveContext(HpTools.GetWebServerAddress() + "/?page=card_self_assignment&card_id=" + cardId);
            reserved = true;
          }
          catch (Exception ex)
          {
            Logger.General().Info(device.IpAddress, "UiEndSession-->" + ex?.ToString());
            hpConnector.UiEndSession();
            Thread.Sleep(500);
            reserved = false;
          }
        }
      })){Name = SmallBusiness.GetNameForThread()}.Start();
    }

    /// <summary>
    /// Clears the logout and page state before the steps that read it. It then reloads every option
    /// from the device with override, runs the license check with reset, which may end a panel
    /// session, and only after that starts the welcome screen, service mode and inactivity timer.
    /// </summary>
    public static void ResetDeviceValuesOnServerStart(IDevice device)
    {
      device.HpOrNull.LogoutStarted = false;
      device.HpOrNull.LastPage = HpPage.UNKNOWN;
      HpTools.SetDeviceOptions(device, true);
      HpTools.CheckHpForSmartOneOrLicense(device, true);
      if (device.HpOrNull.ShowWelcomeScreen)
        WelcomeScreen.GetInstance(device).Start();
      if (device.ServiceModeEnabled)
        new HpConnector(device).UiShowServiceMode("");
      UiInactivityTimer.GetInstance(device).Start();
    }

    /// <summary>
    /// Builds an HTML debug view. A null device lists every HP session, and a device lists only its
    /// HpOk session. Each session opens a Session div and an HpSession div. Jobs and pages add
    /// inner divs that close inside the loop. The two closing tags at the end of each session close
    /// the HpSession and Session divs. No sessions gives the plain text "No session found.".
    /// </summary>
    public static string GetSessionAsString(IDevice device)
    {
      string str = string.Empty;
      List<IEbxSession> ebxSessionList = new List<IEbxSession>();
      if (device == null)
      {
        ebxSessionList = DataBase.EbxSessionFactory.GetAllHpSessions();
      }
      else
      {
        IEbxSession hpOkSession = DataBase.EbxSessionFactory.FindHpOkSession(device);
        if (hpOkSession != null)
          ebxSessionList.Add(hpOkSession);
      }
      if (ebxSessionList == null || ebxSessionList.Count == 0)
        return "No session found.";
      foreach (IEbxSession ebxSession in ebxSessionList)
      {
        str += "<b>Session</b>";
        str += "<div style='margin-left: 20px;'>";
        str = str + "DeviceId: " + ebxSession.DeviceId.ToString() + "<br>";
        IDevice ofId = DataBase.DeviceFactory.FindByOID(ebxSession.DeviceId);
        if (ofId != null)
          str = str + "Device: " + ofId.IpAddress + "<br>";
        else
          str += "Device: null<br>";
        IUser ofId1 = DataBase.UserFactory.FindByOID(ebxSession.UserId);
        if (ofId1 != null)
          str = str + "User: " + ofId1.Name + "<br>";
        else
          str += "User: null<br>";
        str = str + "BudgetExternal: " + ebxSession.BudgetExternal.ToString() + "<br>";
        str = str + "BudgetInternal: " + ebxSession.BudgetInternal.ToString() + "<br>";
        str = str + "BudgetTotal: " + ebxSession.BudgetTotal.ToString() + "<br>";
        str = str + "Card: " + ebxSession.Card + "<br>";
        str = str + "Created: " + ebxSession.Created.ToString() + "<br>";
        str = str + "Language: " + (string) ebxSession.Language + "<br>";
        str = str + "LoginTime: " + ebxSession.LoginTime.ToString() + "<br>";
        str = str + "Project: " + ebxSession.Project + "<br>";
        str = str + "Status: " + ebxSession.Status.ToString() + "<br>";
        str = str + "Subproject: " + ebxSession.Subproject + "<br>";
        str = str + "UserId: " + ebxSession.UserId.ToString() + "<br>";
        str += "<b>HpSession</b>";
        str += "<div style='margin-left: 20px;'>";
        if (ebxSession.HpSession != null)
        {
          str = str + "UsedBudgetExternal: " + ebxSession.HpSession.UsedBudgetExternal.ToString() + "<br>";
          str = str + "UsedBudgetInternal: " + ebxSession.HpSession.UsedBudgetInternal.ToString() + "<br>";
          str = str + "LastActive: " + ebxSession.HpSession.LastActive.ToString() + "<br>";
          str = str + "TerminalSessionOid: " + ebxSession.HpSession.TerminalSessionOid?.ToString() + "<br>";
          str = str + "ErrorStarted: " + ebxSession.HpSession.ErrorStarted.ToString() + "<br>";
          str = str + "ErrorReason: " + ebxSession.HpSession.ErrorReason + "<br>";
          List<IHpJob> ebxHpJobsForSession = DataBase.HpJobFactory.FindBySession(ebxSession);
          if (ebxHpJobsForSession.Count > 0)
          {
            str += "<b>HpJobs</b>";
            str += "<div style='margin-left: 20px;'>";
            foreach (IHpJob ebxHpJob in ebxHpJobsForSession)
            {
              str = str + "<b>JobId: " + ebxHpJob.JobId + "<br></b>";
              str = str + "Created: " + ebxHpJob.Created.ToString() + "<br>";
              str = str + "DuplexMode: " + ebxHpJob.DuplexMode.ToString() + "<br>";
              str = str + "HpGuid: " + ebxHpJob.HpGuid + "<br>";
              str = str + "HpPrintJobId: " + ebxHpJob.HpPrintJobId.ToString() + "<br>";
              str = str + "LastActive: " + ebxHpJob.LastActive.ToString() + "<br>";
              str = str + "Price: " + ebxHpJob.Price.ToString() + "<br>";
              str = str + "Status: " + ebxHpJob.Status.ToString() + "<br>";
              str = str + "Type: " + ebxHpJob.Type.ToString() + "<br>";
              if (ebxHpJob.Pages != null && ebxHpJob.Pages.Count > 0)
              {
                str += "<b>Pages</b>";
                str += "<div style='margin-left: 20px;'>";
                foreach (IPages page in ebxHpJob.Pages)
                {
                  str = str + "Format: " + page.Format.ToString() + "<br>";
                  str = str + "PagesBw: " + page.PagesBw.ToString() + "<br>";
                  str = str + "PagesColor: " + page.PagesColor.ToString() + "<br>";
                }
                str += "</div>";
              }
              str += "<br>";
            }
            str += "</div>";
          }
        }
        else
          str += "HpSession: null";
        str += "</div>";
        str += "</div><br>";
      }
      return str;
    }

    /// <summary>
    /// SMARTONE login always uses money mode. Otherwise only a user whose AccountingType is Balance
    /// does, and a null user does not.
    /// </summary>
    public static bool IsMoneyModeEnabled(IDevice device, IUser user)
    {
      if (device.HpOrNull.LoginType == EHpPanelLoginType.Smartone)
        return true;
      if (user != null && user.AccountingType == UserAccType.Balance)
        return true;
      return false;

    }

    /// <summary>
    /// Turns the device's option dump into JSON. It first swaps [ with { and ] with }, using # as a
    /// placeholder, so any # in the input becomes a brace. Next = becomes :, and a comma between
    /// digits becomes a decimal point. Each run of letters, digits, dots and underscores is then
    /// quoted, and all single quotes become double quotes. For example [mode=Color, scale=1,5]
    /// gives {"mode":"Color", "scale":"1.5"}.
    /// </summary>
    public static string ConvertDeviceOptionsToJson(string str)
    {
      return Regex.Replace(Regex.Replace(Regex.Replace(str.Replace("[", "#").Replace("{", "[").Replace("#", "{").Replace("]", "#").Replace("}", "]").Replace("#", "}").Replace("=", ":"), "(\\d),(?=\\d)", "$1."), "([a-zA-Z0-9\\._]+)", "'$1'"), "'", "\"");
    }

    public static class Base64Image
    {
      /// <summary>
      /// The part after the last dot becomes the MIME subtype, so logo.png gives
      /// data:image/png;base64,... A path with no dot makes LastIndexOf return -1, and Substring
      /// then throws ArgumentOutOfRangeException.
      /// </summary>
      public static string ImageFileToBase64(string path)
      {
        string str = path.Substring(path.LastIndexOf(".", StringComparison.Ordinal), path.Length - path.LastIndexOf(".", StringComparison.Ordinal)).ReplaceFirst(".", "");
        File.ReadAllBytes(path);
        return "data:image/" + str + ";base64," + Convert.ToBase64String(File.ReadAllBytes(path));
      }
    }
  }
}
