/*
 * Builds the full HTML page a device shows after login when a card is to be assigned to the
 * logged-in user, and records that pending assignment against the device. GetPage first validates
 * device and user and makes sure a session exists. It then joins the header from GetHeader, the
 * shared head bar and a localized message, and adds an onload script chosen by device type.
 * GetHeader picks stylesheets and one core script from the device model, screen size and display
 * mode, and prefixes stylesheet paths with the cloud address for Ewb2 clients.
 */
using System;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using WebRequest = quaravan.WebServer.Web.Request.WebRequest;

namespace quaravan.WebServer.Ewb
{
  internal sealed class EwbCardAssignAfterLogin
  {
    public string GetPage( WebRequest request )
    {
      Lang lang = EwbTools.GetLanguage( request );

      string html;

      // A non-empty result is an already rendered error page and is returned as is. Only an empty
      // string means device and user were resolved and may be used below.
      html = new EwbTools().CheckDeviceAndUser( request, out IDevice? device, out IUser? user );
      if( html.Length > 0 ) {
        return html;
      }

      // Ensures a session exists for this device and user before the head bar and card-assign
      // scripts run against it.
      DataBase.EbxSessionFactory.GetOrCreateSession( device, user );
      html = GetHeader( device.UniqueIdentifier, request ) + "<body id='body'>" + (new EwbHead()).GetPage( request, false, true, true, false, false );
      html += "<div id='div_main'>";
      html += "<div id='div_assign_card'>" + Text.GetTextEwb( "ewb.card_assign_after_login", lang ) + "</div>";
      html += "<div id='div_assgin_card_img'></div>";
      html += "</div>"; // id div_main
      // EB3 devices call the onload functions directly. Elsewhere, outside cloud mode, each call
      // is wrapped so that a script error shows the wait box and reloads the page after 1000 ms.
      // In cloud mode, non-EB3 devices get no onload script.
      if( EwbTools.isEB3( request, device ) ) {
        html += "<script type='text/javascript' language='JavaScript'>onloadHead();onloadCardAssignAfterLogin();</script>";
      } else if( !Config.CloudMode ) {
        html += "<script type='text/javascript' language='JavaScript'>";
        html += "window.onload = function () {";
        html += "  try { onloadHead(); } catch (e) {";
        html += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
        html += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
        html += "  };";
        html += "  try { onloadCardAssignAfterLogin(); } catch (e) {";
        html += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
        html += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
        html += "  };";
        html += "}";
        html += "</script>";
      }

      html += "</body></html>";
      // Registration is keyed by the device's UniqueIdentifier. Removing before adding replaces
      // any earlier pending entry, so the latest user and time win. Small business hosts keep a
      // separate dictionary per SmallBusiness.StaticUid.
      if( CloudManager.StartupInfo.IsSmallBusinessHost ) {
        CardAssignAfterLogin.CardAssignAfterLoginDictSmallBusiness[SmallBusiness.StaticUid].TryRemove( device.UniqueIdentifier, out _ );
        CardAssignAfterLogin.CardAssignAfterLoginDictSmallBusiness[SmallBusiness.StaticUid].TryAdd( device.UniqueIdentifier, new CardAssignAfterLogin( user, DateTime.Now ) );
      } else {
        CardAssignAfterLogin.CardAssignAfterLoginDict.TryRemove( device.UniqueIdentifier, out _ );
        CardAssignAfterLogin.CardAssignAfterLoginDict.TryAdd( device.UniqueIdentifier, new CardAssignAfterLogin( user, DateTime.Now ) );
      }
      return html;
    }

    /// <summary>
    /// Device detection here uses the device returned by CheckForEwb2, not the one resolved in
    /// GetPage.
    /// </summary>
    private string GetHeader( string ipOrSerial, WebRequest request )
    {
      WebServer.Ewb2.Ewb2Tools.CheckForEwb2( request, out bool isEwb2, out string? _, out IDevice? device );
      string cloudAddress = string.Empty;
      if( isEwb2 ) {
        cloudAddress = WebServer.Ewb2.Ewb2Tools.GetCloudAddress();
      }

      string strHTML = "";
      // The XML declaration, doctype and html opening tag are written only for non-Ewb2 clients.
      if( !isEwb2 ) {
        strHTML += @"<?xml version=""1.0"" encoding=""UTF-8"" ?>";
        strHTML += @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">";
        strHTML += @"<html xmlns=""http://www.w3.org/1999/xhtml"">";
      }
      strHTML += @"  <head>";
      strHTML += @"    <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />";
      strHTML += @"    <title>" + ApplicationInfo.Product.Name + " " + Application.PackageVersion + "</title>";
      // Stylesheets go general first, then model and screen overlays, then page-specific files
      // with the same overlays, so later files override earlier rules through the normal CSS
      // cascade.
      strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/global.css\" />";
      if( EwbTools.Has800x600Screen( request, device ) ) {
        strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/global800x600.css\" />";
      }
      if( EwbTools.isEB3( request, device ) ) {
        strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/global3.css\" />";
      }
      if( EwbTools.isEBN( request, device ) ) {
        // BRIGHT display mode selects the B variant and every other mode selects the N variant;
        // the same choice is repeated for the page stylesheet below.
        if( device.EbnDisplayMode == EbnDisplayMode.BRIGHT ) {
          strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/globalB.css\" />";
        } else {
          strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/globalN.css\" />";
        }
      }
      if( EwbTools.Has1024x600Screen( request, device ) ) {
        strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/global1024x600.css\" />";
      }
      if( EwbTools.isEB4( request, device ) ) {
        strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/global4.css\" />";
      }
      strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/card_assign_after_login.css\" />";
      if( EwbTools.Has800x600Screen( request, device ) ) {
        strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/card_assign_after_login800x600.css\" />";
      }
      if( EwbTools.isEBN( request, device ) ) {
        if( device.EbnDisplayMode == EbnDisplayMode.BRIGHT ) {
          strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/card_assign_after_loginB.css\" />";
        } else {
          strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/card_assign_after_loginN.css\" />";
        }
      }
      if( EwbTools.Has1024x600Screen( request, device ) ) {
        strHTML += @"    <link rel=""stylesheet"" type=""text/css"" href=""" + cloudAddress + "/ewb/css/card_assign_after_login1024x600.css\" />";
      }
      // Exactly one core script is included: Ewb2 takes precedence over EB3, and all other devices
      // get the default core.js.
      if( isEwb2 ) {
        strHTML += @"    <script type=""text/javascript"" src=""/ewb/js/core_ewb2.js""></script>";
      } else if( EwbTools.isEB3( request, device ) ) {
        strHTML += @"    <script type=""text/javascript"" src=""/ewb/js/core_3.js""></script>";
      } else {
        strHTML += @"    <script type=""text/javascript"" src=""/ewb/js/core.js""></script>";
      }
      strHTML += @"    <script type=""text/javascript"" src=""/ewb/js/head.js""></script>";
      strHTML += @"    <script type=""text/javascript"" src=""/ewb/js/card_assign_after_login.js""></script>";
      strHTML += @"    <script type=""text/javascript"">";
      strHTML += @"    </script>";
      strHTML += @"  </head>";
      return strHTML;
    }
  }
}
