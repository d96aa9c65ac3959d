/*
 * Builds the project selection dialog and answers its follow-up requests for choosing a project
 * and then a subproject. GetPage checks device and user, counts what can be listed, and either
 * returns a message page, saves a finished choice and hands off to EwbSelect, or renders an empty
 * button grid. The grid is a full table when everything fits, or a smaller paged table with search
 * keyboard and scroll bar. FillProjectButtons returns one page of labels for that grid as JSON.
 * SubmitProjectManual and ProjectNone store a typed or cleared choice in both the session and the
 * user's project settings. The grid-size fields are per instance and are only correct after
 * SetCountColumnsRows has run for the request.
 */
using Newtonsoft.Json.Linq;

using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Misc;

using quaravan.ToolBox.Misc;

using quaravan.WebServer.Ewb2;
using quaravan.WebServer.Log;
using quaravan.WebServer.Web.Request;
using System;
using System.Collections.Generic;

namespace quaravan.WebServer.Ewb
{
  /// <summary>
  /// Select special project according to selected settings (all, global, user) for the User in EWB / ProjectSelect dialog
  /// </summary>
  sealed class EwbProjectSelect
  {
    /// <summary>
    /// Default count of project rows and columns in the full grid (32 items)
    /// </summary>
    int countFull = 32;
    /// <summary>
    /// Default count of project rows and columns in the search grid (12 items)
    /// </summary>
    int countSearch = 12;
    /// <summary>
    /// Count of columns
    /// </summary>
    int columns = 4;
    /// <summary>
    /// Count of rows in the full grid
    /// </summary>
    int rowsFull = 8;
    /// <summary>
    /// Count of rows in the search grid
    /// </summary>
    int rowsSearch = 3;

    /// <summary>
    /// Get ProjectSelect page according to selected settings
    /// </summary>
    /// <param name="request">Request</param>
    /// <returns>Web page</returns>
    public string GetPage(WebRequest request)
    {
      //get device language first
      Lang lang = EwbTools.GetLanguage(request);

      //check upload of device and user
      string reload = new EwbTools().CheckDeviceAndUser(request, out IDevice device, out IUser user);
      // A non-empty result from the device and user check is a complete page, so it is returned in
      // place of the dialog.
      if (reload.Length > 0) { return reload; }

      // The session is where the chosen project and subproject are kept for this device and user
      // pair.
      IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);

      //prepare screen resolution
      SetCountColumnsRows(request);

      //get parameters
      string op = request.GetParam("op");
      // When a subproject is clicked, projectObjectId is the parent project's id that an earlier
      // page wrote into div_project_object_id, and objectId is the subproject name.
      string projectObjectId = request.GetParam("projectObjectId");
      string objectId = request.GetParam("objectId");
      ProjectSearchMode searchMode = ProjectSearchMode.None;
      // A missing searchMode means the dialog is being opened fresh; any other value must parse as
      // a ProjectSearchMode.
      if (request.GetParam("searchMode") == string.Empty) { searchMode = ProjectSearchMode.None; }
      else { searchMode = EnumUtil.Parse<ProjectSearchMode>(request.GetParam("searchMode")); }

      //project count and search mode
      long projectCount = 0;
      string bottom;
      // After each branch, searchMode names what the grid will list next: opening fresh lists
      // projects, and picking a project lists its subprojects.
      if (searchMode == ProjectSearchMode.None)
      {
        //check count of visible projects
        projectCount = DataBase.ProjectFactory.GetUserAndGlobalCount(user.ProjectSettings.ProjectIds);
        searchMode = ProjectSearchMode.Project;
        if (projectCount == 0)
        {
          // With nothing to list, a required project gives an error page and an optional one gives
          // an info page; the two calls also differ in the fifth argument.
          if (user.ProjectSettings.Required)
          {
            return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.error", lang), Text.GetTextEwb("ewb.project.message.required_not_found", lang), "select", false, null);
          }
          else
          {
            return new EwbMessage().GetPage(request, Text.GetTextEwb("ewb.info", lang), Text.GetTextEwb("ewb.project.message.not_found", lang), "select", true, null);
          }
        }
      }
      else if (searchMode == ProjectSearchMode.Project || searchMode == ProjectSearchMode.ProjectDesc)
      {
        // The clicked project's subprojects become the new list, and its id is carried forward in
        // projectObjectId for the next step.
        IProject project = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(objectId));
        projectCount = project.SubprojectCount();
        projectObjectId = objectId;
        //search mode
        searchMode = ProjectSearchMode.Subproject;
        // A project without subprojects is a finished choice: it is saved with an empty subproject
        // and the dialog moves straight to EwbSelect.
        if (projectCount == 0)
        {
          //save the last seletions
          session.Project = project.Name;
          session.Subproject = string.Empty;
          user.ProjectSettings.LastProject = session.Project;
          user.ProjectSettings.LastSubproject = session.Subproject;
          Logger.General().Info(device.UniqueIdentifier, "No subprojects found. last_project=" + user.ProjectSettings.LastProject + " last_subproject=" + user.ProjectSettings.LastSubproject);
          return new EwbSelect().GetPage(request);
        }
      }
      else if (searchMode == ProjectSearchMode.Subproject || searchMode == ProjectSearchMode.SubprojectDesc)
      {
        //save the last seletions
        session.Project = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectObjectId)).Name;
        session.Subproject = objectId;
        user.ProjectSettings.LastProject = session.Project;
        user.ProjectSettings.LastSubproject = session.Subproject;
        Logger.General().Info(device.UniqueIdentifier, "last_project=" + user.ProjectSettings.LastProject + " last_subproject=" + user.ProjectSettings.LastSubproject);
        return new EwbSelect().GetPage(request);
      }

      //draw the page
      bottom = "";
      // The two EwbHead calls differ only in the third flag, which is false only when the session
      // still needs a project and no op was given.
      if (session.Status == EbxSessionStatus.NeedProject && op == string.Empty)
      {
        bottom = GetHeader(request) + "<body>" + new EwbHead().GetPage(request, false, true, false, true, false);
      }
      else
      {
        bottom = GetHeader(request) + "<body>" + new EwbHead().GetPage(request, false, true, true, true, false);
      }
      // These hidden divs carry the next list mode, the parent project id and the total count into
      // the page for its scripts.
      bottom += "<div id='div_searchmode' class='hidden'>" + searchMode.ToString() + "</div>";
      // projectObjectId comes straight from the request, so it is HTML-encoded before being placed
      // in markup.
      bottom += "<div id='div_project_object_id' class='hidden'>" + System.Net.WebUtility.HtmlEncode(projectObjectId) + "</div>";
      bottom += "<div id='div_main'>";
      bottom += "<div id='div_project_count_total' class='hidden'>" + projectCount.ToString() + "</div>";
      // More items than countFull switches to the search layout: fewer rows, a mode button,
      // localized prompt texts, a search string area, a scroll bar and an on-screen keyboard.
      // Example with defaults: 50 projects exceed 32, so 3 rows of 4 buttons are drawn.
      if (projectCount > countFull)
      {
        bottom += GetProjectButtons(rowsSearch, columns, projectCount);
        bottom += "<button id='btn_project_search_mode'></button>";
        bottom += "<div id='div_project_search'>" + Text.GetTextEwb("ewb.project.project.search", lang) + "</div>";
        bottom += "<div id='div_project_search_desc'>" + Text.GetTextEwb("ewb.project.project.search_desc", lang) + "</div>";
        bottom += "<div id='div_subproject_search'>" + Text.GetTextEwb("ewb.project.subproject.search", lang) + "</div>";
        bottom += "<div id='div_subproject_search_desc'>" + Text.GetTextEwb("ewb.project.subproject.search_desc", lang) + "</div>";
        bottom += "<div id='div_project_search_string'></div>";
        bottom += "</div>";
        bottom += GetScrollBar();
        bottom += "<div id='div_keyboard'>" + EwbTools.GenerateKeyboard() + "</div>";
      }
      else
      {
        // When all items fit, the full grid is drawn, trimmed to projectCount buttons by
        // GetProjectButtons.
        bottom += GetProjectButtons(rowsFull, columns, projectCount);
        bottom += "</div>";
      }
      // EB3 devices call the onload handlers directly; other devices wrap each one so a failing
      // handler shows div_wait and reloads the page after 1000 ms.
      if (EwbTools.isEB3(request, device))
      {
        bottom += "<script type='text/javascript' language='JavaScript'>onloadHead();onloadProjectSelect();onloadKeyboard();</script>";
      }
      else
      {
        bottom += "<script type='text/javascript' language='JavaScript'>";
        bottom += "window.onload = function () {";
        bottom += "  try { onloadHead(); } catch (e) {";
        bottom += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
        bottom += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
        bottom += "  };";
        bottom += "  try { onloadProjectSelect(); } catch (e) {";
        bottom += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
        bottom += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
        bottom += "  };";
        bottom += "  try { onloadKeyboard(); } catch (e) {";
        bottom += "    if (document.getElementById('div_wait')) { document.getElementById('div_wait').style.display = 'block'; }";
        bottom += "    window.setTimeout( function() { window.location.reload(true);}, 1000);";
        bottom += "  };";
        bottom += "}";
        bottom += "</script>";
      }
      bottom += "</body></html>";
      return bottom;
    }

    /// <summary>
    /// Fill project buttons for pagination
    /// </summary>
    /// <param name="request">Request</param>
    /// <returns>JSON with project list</returns>
    public JObject FillProjectButtons(WebRequest request)
    {
      Lang lang = EwbTools.GetLanguage(request);

      //prepare screen resolution
      SetCountColumnsRows(request);

      // The IP is used for logging here; demo mode swaps in the configured demo device IP, and
      // development IP mode replaces one fixed address with another.
      string deviceIp = request.RemoteAddress;
      if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp)) { deviceIp = Config.DemoDeviceIp; }
      if (Config.DevelopmentModeIP && deviceIp == "192.168.1.35") { deviceIp = "192.168.1.103"; }

      //get request paramaters
      string userBsonId = request.GetParam("userBsonId");
      ProjectSearchMode searchMode = EnumUtil.Parse<ProjectSearchMode>(request.GetParam("searchMode"));
      string search = request.GetParam("search");
      int page = 0;
      // Unparsable page or total values stay at 0, giving the first page and a total of 0.
      int.TryParse(request.GetParam("page"), out page);
      long projectCount = 0;
      long.TryParse(request.GetParam("projectCountTotal"), out projectCount);
      string projectObjectId = request.GetParam("projectObjectId");
      // Same threshold as GetPage: a total within countFull puts every item on one page, otherwise
      // countSearch items per page. Example with defaults: total 20 gives perPage 20; total 50
      // gives 12, and page 2 skips 24 items.
      int perPage = (projectCount <= countFull) ? (int)projectCount : countSearch;

      //prepare JSon with result
      JObject result = new JObject();

      if (searchMode == ProjectSearchMode.Project || searchMode == ProjectSearchMode.ProjectDesc)
      {
        //get logged user
        IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));

        //find projects
        long projectsTotal = 0;
        // Paging is done by the factory, which gets the skip count page * perPage and the page
        // size; the last flag is true only for the description search mode, and projectsTotal is
        // filled through ref.
        List<IProject> projects = DataBase.ProjectFactory.GetUserAndGlobal(new List<OID>(), user.ProjectSettings.ProjectIds, search, true, page * perPage, perPage, searchMode == ProjectSearchMode.ProjectDesc, ref projectsTotal);

        if (page == 0)
        {
          result.Add("scroll_up", false);
        }
        else
        {
          result.Add("scroll_up", true);
        }

        // Scroll down is offered only while items remain past this page. Example: total 50,
        // perPage 12; page 3 ends at 48 < 50 so true, page 4 ends at 60 so false.
        if (page * perPage + perPage >= projectsTotal)
        {
          result.Add("scroll_down", false);
        }
        else
        {
          result.Add("scroll_down", true);
        }

        result.Add("page", page);
        result.Add("per_page", perPage);

        //not found project warning
        if (projectsTotal == 0)
        {
          // The message text has a {0} placeholder that is replaced with the search string.
          result.Add("not_found", Text.GetTextEwb("ewb.project.project.not_found", lang).Replace("{0}", search));
        }

        //make up project list
        for (int i = 0; i < perPage; i++)
        {
          if (i < projects.Count)
          {
            // Projects are identified by their OID string, and the label is Name or
            // Name/Description.
            result.Add("objectId" + i.ToString(), ((OID)projects[i].Oid).ToString());
            if (projects[i].Description.Length > 0)
            {
              result.Add("label" + i.ToString(), projects[i].Name + "/" + projects[i].Description);
            }
            else
            {
              result.Add("label" + i.ToString(), projects[i].Name);
            }
          }
          else
          {
            result.Add("objectId" + i.ToString(), "");
            result.Add("label" + i.ToString(), "");
          }
        }
      }
      else if (searchMode == ProjectSearchMode.Subproject || searchMode == ProjectSearchMode.SubprojectDesc)
      {
        //find project
        List<ISubproject> subprojects = DataBase.ProjectFactory.FindByOID(DataBase.Oid.Parse(projectObjectId)).Subprojects;

        //sort by description
        if (searchMode == ProjectSearchMode.SubprojectDesc)
        {
          // Empty descriptions are replaced by a long run of 'z' for the comparison, so they sort
          // after most real descriptions.
          subprojects.Sort(delegate (ISubproject x, ISubproject y) {
            string xSort = x.Description == "" ? "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz" : x.Description;
            string ySort = y.Description == "" ? "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz" : y.Description;
            return xSort.CompareTo(ySort);
          });
        }

        List<ISubproject> found = new List<ISubproject>();
        int foundIndex = 0;
        // Matching is a case-insensitive prefix test on the name or the description, depending on
        // the mode; an empty search string matches everything.
        foreach (ISubproject found_sb in subprojects)
        {
          if (searchMode == ProjectSearchMode.Subproject)
          {
            if (found_sb.Name.ToLower().StartsWith(search.ToLower()))
            {
              foundIndex++;
              // Matches numbered up to page * perPage belong to earlier pages and are skipped;
              // every later match is kept. Example: page 1, perPage 12 keeps matches 13 onward.
              if (foundIndex > page * perPage)
              {
                found.Add(found_sb);
              }
            }
          }
          else if (searchMode == ProjectSearchMode.SubprojectDesc)
          {
            Logger.General().Info(deviceIp, found_sb.Description.ToLower() + " --> " + search.ToLower());
            if (found_sb.Description.ToLower().StartsWith(search.ToLower()))
            {
              foundIndex++;
              if (foundIndex > page * perPage)
              {
                found.Add(found_sb);
              }
            }
          }
        }

        if (page == 0)
        {
          result.Add("scroll_up", false);
        }
        else
        {
          result.Add("scroll_up", true);
        }

        // found holds every match from this page on, so more than perPage entries means another
        // page exists.
        if (perPage >= found.Count)
        {
          result.Add("scroll_down", false);
        }
        else
        {
          result.Add("scroll_down", true);
        }

        result.Add("page", page);
        result.Add("per_page", perPage);

        //not found subproject warning
        if (found.Count == 0)
        {
          result.Add("not_found", Text.GetTextEwb("ewb.project.subproject.not_found", lang).Replace("{0}", search));
        }

        //make up subproject list
        for (int i = 0; i < perPage; i++)
        {
          if (i < found.Count)
          {
            // Subprojects are identified by name, which GetPage later stores directly as
            // session.Subproject.
            result.Add("objectId" + i.ToString(), found[i].Name);
            if (found[i].Description.Length > 0)
            {
              result.Add("label" + i.ToString(), found[i].Name + "/" + found[i].Description);
            }
            else
            {
              result.Add("label" + i.ToString(), found[i].Name);
            }
          }
          else
          {
            result.Add("objectId" + i.ToString(), "");
            result.Add("label" + i.ToString(), "");
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Submit manual project
    /// </summary>
    /// <param name="request">Request</param>
    /// <returns>Result</returns>
    public JObject SubmitProjectManual(WebRequest request)
    {
      string deviceIp = request.RemoteAddress;
      if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp)) { deviceIp = Config.DemoDeviceIp; }
      // Demo and development IP mode adjust the address used for the device lookup and the log.
      if (Config.DevelopmentModeIP && deviceIp == "192.168.1.35") { deviceIp = "192.168.1.103"; }

      //get request paramaters
      string userBsonId = request.GetParam("userBsonId");
      string project = request.GetParam("project");
      string subproject = request.GetParam("subproject");

      //device
      IDevice device;
      // In cloud mode the device comes from the request; otherwise it is found by its IP or
      // resolved IP.
      if (Config.CloudMode) { device = Ewb2Tools.GetDevice(request); }
      else { device = DataBase.DeviceFactory.FindByIpOrResolvedIp(deviceIp); }

      //logged user
      IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));

      IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);

      //manual entry
      if (project != string.Empty)
      {
        //save the last seletions
        session.Project = project;
        // The subproject is only kept together with a project; without one it is cleared.
        if (subproject != string.Empty) { session.Subproject = subproject; }
        else { session.Subproject = string.Empty; }

        user.ProjectSettings.LastProject = session.Project;
        user.ProjectSettings.LastSubproject = session.Subproject;
        Logger.General().Info(deviceIp, "Manual entry. last_project=" + user.ProjectSettings.LastProject + " last_subproject=" + user.ProjectSettings.LastSubproject);
        // With AddManual set, the typed project, and its subproject if given, are also created in
        // the database.
        if (user.ProjectSettings.AddManual)
        {

          IProject new_pr = DataBase.ProjectFactory.Create(project, "", true);
          if (subproject != string.Empty)
          {
            new_pr.AddSubproject(subproject, "");
          }
        }
      }
      // Exceptions are not caught here, unlike in ProjectNone.
      return new JObject { { "ok", true } };
    }

    /// <summary>
    /// Project none selected
    /// </summary>
    /// <param name="request">Request</param>
    /// <returns>OK</returns>
    public JObject ProjectNone(WebRequest request)
    {
      string deviceIp = request.RemoteAddress;
      if (Config.DemoServer && !string.IsNullOrEmpty(Config.DemoDeviceIp)) { deviceIp = Config.DemoDeviceIp; }
      if (Config.DevelopmentModeIP && deviceIp == "192.168.1.35") { deviceIp = "192.168.1.103"; }

      JObject result = new JObject();
      // Any failure in the lookups or updates is logged and returned under "error" instead of
      // "ok".
      try
      {
        //get request paramaters
        string userBsonId = request.GetParam("userBsonId");

        //device
        IDevice device;
        if (Config.CloudMode) { device = Ewb2Tools.GetDevice(request); }
        else { device = DataBase.DeviceFactory.FindByIpOrResolvedIp(deviceIp); }

        //logged user
        IUser user = DataBase.UserFactory.FindByOID(DataBase.Oid.Parse(userBsonId));

        IEbxSession session = DataBase.EbxSessionFactory.GetOrCreateSession(device, user);

        //put it to none
        session.Project = string.Empty;
        session.Subproject = string.Empty;
        user.ProjectSettings.LastProject = string.Empty;
        user.ProjectSettings.LastSubproject = string.Empty;
        result.Add("ok", true);
      }
      catch (Exception e)
      {
        Logger.General().Error(deviceIp, e);
        result.Add("error", e.Message);
      }
      return result;
    }

    /// <summary>
    /// Set count of columns and rows
    /// </summary>
    /// <param name="request">Request</param>
    void SetCountColumnsRows(WebRequest request)
    {
      if (EwbTools.Has800x600Screen(request, null))
      {
        countFull = 40;
        countSearch = 20;
        columns = 4;
        rowsFull = 10;
        rowsSearch = 5;
      }
      if (EwbTools.Has1024x600Screen(request, null))
      {
        countFull = 40;
        countSearch = 25;
        columns = 5;
        rowsFull = 10;
        rowsSearch = 5;
      }
    }

    /// <summary>
    /// Get a project buttons string
    /// </summary>
    /// <param name="rows">Count of rows</param>
    /// <param name="columns">Count of columns</param>
    /// <param name="projectCount">Count of projects</param>
    /// <returns></returns>
    private string GetProjectButtons(int rows, int columns, long projectCount)
    {
      // Buttons are numbered btn_project0, btn_project1 and so on across each row, matching the
      // objectId and label keys in FillProjectButtons.
      int projectIndex = 0;
      string bottom = "";
      bottom += "<table id='tbl_projects'>";
      for (int r = 0; r < rows; r++)
      {
        bottom += "<tr>";
        for (int c = 0; c < columns; c++)
        {
          bottom += "<td>";
          bottom += "<button class='btn_project' id='btn_project" + projectIndex.ToString() + "'><div class='div_project' id='div_project" + projectIndex.ToString() + "'></div></button>";
          bottom += "</td>";
          projectIndex++;
          // Both loops stop once projectCount buttons exist. Example: 10 items in 4 columns give
          // rows of 4, 4 and 2; counts above rows times columns fill the whole table. GetPage only
          // calls this with a count above zero.
          if (projectIndex == projectCount) { break; }
        }
        bottom += "</tr>";
        if (projectIndex == projectCount) { break; }
      }
      bottom += "</table>";
      return bottom;
    }

    /// <summary>
    /// Get a ScrollBar string
    /// </summary>
    /// <returns>ScrollBar string</returns>
    private string GetScrollBar()
    {
      string bottom = "";
      bottom += "<div id='div_scrollbar'>";
      bottom += "  <button id='btn_scroll_up'></button>";
      bottom += "  <div></div>";
      bottom += "  <button id='btn_scroll_down'></button>";
      bottom += "</div>";
      return bottom;
    }

    /// <summary>
    /// Get Header string
    /// </summary>
    /// <param name="request">Request</param>
    /// <returns>Header string</returns>
    private string GetHeader(WebRequest request)
    {
      // The device found here picks the stylesheets and the EBN display mode below.
      Ewb2Tools.CheckForEwb2(request, out bool useEwb2, out _, out IDevice device);
      string cloudAddress = string.Empty;
      if (useEwb2) { cloudAddress = Ewb2Tools.GetCloudAddress(); }
      string html = "";
      // The XML prolog, XHTML doctype and html element are written only for non-EWB2 requests.
      if (!useEwb2)
      {
        html += "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
        html += "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">";
        html += "<html xmlns=\"http://www.w3.org/1999/xhtml\">";
      }
      html += "  <head>";
      html += "    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />";
      html += "    <title>" + ApplicationInfo.Product.Name + " " + Core.App.Application.PackageVersion + "</title>";
      // Stylesheets are prefixed with the cloud address only for EWB2; they go from global to
      // device- and screen-specific, so later sheets override earlier rules of the same
      // specificity.
      html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global.css\" />";
      if (EwbTools.Has800x600Screen(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global800x600.css\" />"; }
      if (EwbTools.isEB3(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global3.css\" />"; }
      if (EwbTools.isEBN(request, device))
      {
        if (device.EbnDisplayMode == EbnDisplayMode.BRIGHT) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalB.css\" />"; }
        else { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/globalN.css\" />"; }
      }
      if (EwbTools.Has1024x600Screen(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global1024x600.css\" />"; }
      if (EwbTools.isEB4(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/global4.css\" />"; }
      html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/project_select.css\" />";
      if (EwbTools.Has800x600Screen(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/project_select800x600.css\" />"; }
      if (EwbTools.isEB3(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/project_select3.css\" />"; }
      if (EwbTools.isEBN(request, device))
      {
        if (device.EbnDisplayMode == EbnDisplayMode.BRIGHT) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/project_selectB.css\" />"; }
        else { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/project_selectN.css\" />"; }
      }
      if (EwbTools.Has1024x600Screen(request, device)) { html += "    <link rel=\"stylesheet\" type=\"text/css\" href=\"" + cloudAddress + "/ewb/css/project_select1024x600.css\" />"; }
      // Script paths carry no cloud prefix; EWB2 and EB3 each get their own core script, and EB3
      // also gets its own project_select script.
      if (useEwb2) { html += "    <script type=\"text/javascript\" src=\"/ewb/js/core_ewb2.js\"></script>"; }
      else
      {
        if (EwbTools.isEB3(request, device)) { html += "    <script type=\"text/javascript\" src=\"/ewb/js/core_3.js\"></script>"; }
        else { html += "    <script type=\"text/javascript\" src=\"/ewb/js/core.js\"></script>"; }
      }
      html += "    <script type=\"text/javascript\" src=\"/ewb/js/head.js\"></script>";
      if (EwbTools.isEB3(request, device)) { html += "    <script type=\"text/javascript\" src=\"/ewb/js/project_select_3.js\"></script>"; }
      else { html += "    <script type=\"text/javascript\" src=\"/ewb/js/project_select.js\"></script>"; }
      html += "    <script type=\"text/javascript\" src=\"/ewb/js/keyboard.js\"></script>";
      html += "  </head>";
      return html;
    }
  }
}
