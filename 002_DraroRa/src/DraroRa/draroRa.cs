/*
 * Declares the enumerations that serve as field types for protobuf data in the DraroRa namespace,
 * covering outcomes of login, logout, payment, print-job and cost-center operations plus
 * notification kinds, currencies, purse types, units and statuses. Each member carries a
 * Google.Protobuf OriginalName attribute holding its schema name, which the library uses when enum
 * values are written or read by name, for example in JSON. The numbers are what travels on the
 * wire, so both sides must agree on them; renumbering a member changes its meaning for the other
 * side.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DraroRa {

  #region Enums
  /// <summary>
  /// Zero is what a protobuf enum field reads as when it was never set, so an absent result here
  /// reads as Ok.
  /// </summary>
  public enum AddCostCenterResult {
    [pbr::OriginalName("AddCostCenterResult_OK")] Ok = 0,
    [pbr::OriginalName("AddCostCenterResult_ALREADY_EXIST")] AlreadyExist = 1,
    [pbr::OriginalName("AddCostCenterResult_ERROR")] Error = 2,
  }

  public enum AdminNotificationType {
    [pbr::OriginalName("AdminNotificationType_DISABLE_TERMINAL")] DisableTerminal = 0,
    [pbr::OriginalName("AdminNotificationType_ENABLE_TERMINAL")] EnableTerminal = 1,
    [pbr::OriginalName("AdminNotificationType_REBOOT_TERMINAL")] RebootTerminal = 2,
  }

  /// <summary>
  /// An unset currency field reads as Euro, the zero member; Kontingent is listed at 3 alongside
  /// the monetary currencies.
  /// </summary>
  public enum Currency {
    [pbr::OriginalName("Currency_EURO")] Euro = 0,
    [pbr::OriginalName("Currency_DOLLAR")] Dollar = 1,
    [pbr::OriginalName("Currency_CHF")] Chf = 2,
    [pbr::OriginalName("Currency_KONTINGENT")] Kontingent = 3,
  }

  public enum DeletePrintJobResult {
    [pbr::OriginalName("DeletePrintJobResult_OK")] Ok = 0,
    [pbr::OriginalName("DeletePrintJobResult_ERROR")] Error = 1,
  }

  public enum EncryptType {
    [pbr::OriginalName("EncryptType_NONE")] None = 0,
    [pbr::OriginalName("EncryptType_AES")] Aes = 1,
  }

  /// <summary>
  /// An unset language field reads as De, because De holds 0.
  /// </summary>
  public enum Language {
    [pbr::OriginalName("Language_DE")] De = 0,
    [pbr::OriginalName("Language_EN")] En = 1,
    [pbr::OriginalName("Language_ES")] Es = 2,
    [pbr::OriginalName("Language_FR")] Fr = 3,
    [pbr::OriginalName("Language_IT")] It = 4,
  }

  /// <summary>
  /// Success holds 0, so a login result that was never set reads as Success.
  /// </summary>
  public enum LoginResult {
    [pbr::OriginalName("LoginResult_SUCCESS")] Success = 0,
    [pbr::OriginalName("LoginResult_FAILED")] Failed = 1,
  }

  public enum LoginType {
    [pbr::OriginalName("LoginType_CARD")] Card = 0,
    [pbr::OriginalName("LoginType_PIN")] Pin = 1,
    [pbr::OriginalName("LoginType_ID")] Id = 2,
    [pbr::OriginalName("LoginType_ID_PWD")] IdPwd = 3,
  }

  /// <summary>
  /// Complete holds 0 and is therefore also the value read for an unset field; codes 1 to 4 are the
  /// alternatives.
  /// </summary>
  public enum LogoutResult {
    [pbr::OriginalName("LogoutResult_COMPLETE")] Complete = 0,
    [pbr::OriginalName("LogoutResult_ACCOUNTINFO_MISSING")] AccountinfoMissing = 1,
    [pbr::OriginalName("LogoutResult_SNMP_POLLING_ACTIVE")] SnmpPollingActive = 2,
    [pbr::OriginalName("LogoutResult_OTHER_ERROR")] OtherError = 3,
    [pbr::OriginalName("LogoutResult_SMTP_ACTIVE")] SmtpActive = 4,
  }

  public enum PayScanResult {
    [pbr::OriginalName("PayScanResult_PAID")] Paid = 0,
    [pbr::OriginalName("PayScanResult_BALANCE_TOO_LOW")] BalanceTooLow = 1,
    [pbr::OriginalName("PayScanResult_OTHER_ERROR")] OtherError = 2,
  }

  public enum PlotUnit {
    [pbr::OriginalName("PlotUnit_MILLIMETER")] Millimeter = 0,
    [pbr::OriginalName("PlotUnit_INCH")] Inch = 1,
  }

  /// <summary>
  /// NoPlotter holds 0, so an unset field reads as no plotter accounting.
  /// </summary>
  public enum PlotterAccoutingType {
    [pbr::OriginalName("PlotterAccoutingType_NO_PLOTTER")] NoPlotter = 0,
    [pbr::OriginalName("PlotterAccoutingType_RUNNING_METER")] RunningMeter = 1,
    [pbr::OriginalName("PlotterAccoutingType_SQUARE_METER")] SquareMeter = 2,
  }

  /// <summary>
  /// The numbers run AnalyzePending 0, Printable 1, SentToMfp 2, Printing 3, Printed 4, then Error
  /// 5; any code that compares statuses numerically depends on this order staying as it is.
  /// </summary>
  public enum PrintJobStatus {
    [pbr::OriginalName("PrintJobStatus_ANALYZE_PENDING")] AnalyzePending = 0,
    [pbr::OriginalName("PrintJobStatus_PRINTABLE")] Printable = 1,
    [pbr::OriginalName("PrintJobStatus_SENT_TO_MFP")] SentToMfp = 2,
    [pbr::OriginalName("PrintJobStatus_PRINTING")] Printing = 3,
    [pbr::OriginalName("PrintJobStatus_PRINTED")] Printed = 4,
    [pbr::OriginalName("PrintJobStatus_ERROR")] Error = 5,
  }

  public enum PrintJobType {
    [pbr::OriginalName("PrintJobType_PRINT")] Print = 0,
    [pbr::OriginalName("PrintJobType_PLOT")] Plot = 1,
  }

  /// <summary>
  /// Background holds 0 and is what an unset purse field reads as; the values run from 0 to 6
  /// without gaps.
  /// </summary>
  public enum PurseType {
    [pbr::OriginalName("PurseType_BACKGROUND")] Background = 0,
    [pbr::OriginalName("PurseType_PURSE_1")] Purse1 = 1,
    [pbr::OriginalName("PurseType_PURSE_2")] Purse2 = 2,
    [pbr::OriginalName("PurseType_COSTCENTER")] Costcenter = 3,
    [pbr::OriginalName("PurseType_CONTINGENT")] Contingent = 4,
    [pbr::OriginalName("PurseType_SUBSIDY")] Subsidy = 5,
    [pbr::OriginalName("PurseType_COSTCENTER_CONTINGENT")] CostcenterContingent = 6,
  }

  public enum ReleasePrintJobResult {
    [pbr::OriginalName("ReleasePrintJobResult_OK")] Ok = 0,
    [pbr::OriginalName("ReleasePrintJobResult_ERROR")] Error = 1,
  }

  /// <summary>
  /// Unknown holds 0, so an unset scan mode stays distinct from Mail and Network.
  /// </summary>
  public enum ScanMode {
    [pbr::OriginalName("ScanMode_UNKNOWN")] Unknown = 0,
    [pbr::OriginalName("ScanMode_MAIL")] Mail = 1,
    [pbr::OriginalName("ScanMode_NETWORK")] Network = 2,
  }

  /// <summary>
  /// Ok holds 0; the codes 1 to 7 each name a different outcome, with OtherError last at 7.
  /// </summary>
  public enum SessionInfoResult {
    [pbr::OriginalName("SessionInfoResult_OK")] Ok = 0,
    [pbr::OriginalName("SessionInfoResult_CARD_BLOCKED")] CardBlocked = 1,
    [pbr::OriginalName("SessionInfoResult_CARD_NOT_ALLOWED")] CardNotAllowed = 2,
    [pbr::OriginalName("SessionInfoResult_CARD_LOCKED")] CardLocked = 3,
    [pbr::OriginalName("SessionInfoResult_CARD_ALREADY_LOGGED_IN")] CardAlreadyLoggedIn = 4,
    [pbr::OriginalName("SessionInfoResult_PIN_UNKNOWN")] PinUnknown = 5,
    [pbr::OriginalName("SessionInfoResult_ID_PWD_UNKNOWN")] IdPwdUnknown = 6,
    [pbr::OriginalName("SessionInfoResult_OTHER_ERROR")] OtherError = 7,
  }

  /// <summary>
  /// A number outside these members can still arrive from a peer and is kept as that bare number
  /// cast to the enum, so a switch over it needs a default branch.
  /// </summary>
  public enum SessionNotificationType {
    [pbr::OriginalName("SessionNotificationType_UPDATE_SNMP")] UpdateSnmp = 0,
    [pbr::OriginalName("SessionNotificationType_FINAL_SNMP")] FinalSnmp = 1,
    [pbr::OriginalName("SessionNotificationType_LOGOUT_BY_SERVER")] LogoutByServer = 2,
    [pbr::OriginalName("SessionNotificationType_PAY_SCAN")] PayScan = 3,
  }

  /// <summary>
  /// Started holds 0, so an unset field reads as Started rather than as an error.
  /// </summary>
  public enum SnmpResult {
    [pbr::OriginalName("SnmpResult_STARTED")] Started = 0,
    [pbr::OriginalName("SnmpResult_UPDATE")] Update = 1,
    [pbr::OriginalName("SnmpResult_STOPPED")] Stopped = 2,
    [pbr::OriginalName("SnmpResult_PRINTER_UNREACHABLE")] PrinterUnreachable = 3,
    [pbr::OriginalName("SnmpResult_OTHER_ERROR")] OtherError = 4,
  }

  /// <summary>
  /// Enabled holds 0, so an unset terminal status reads as Enabled.
  /// </summary>
  public enum TerminalStatus {
    [pbr::OriginalName("TerminalStatus_ENABLED")] Enabled = 0,
    [pbr::OriginalName("TerminalStatus_DISABLED")] Disabled = 1,
  }

  public enum TransactionResult {
    [pbr::OriginalName("TransactionResult_OK")] Ok = 0,
    [pbr::OriginalName("TransactionResult_ERROR")] Error = 1,
  }

  #endregion

}

#endregion Designer generated code
