/*
 * Turns a requested management page name into that page's HTML and writes it into the response.
 * The roleSequence and rolePageMap tables drive access: ContainsRole checks whether any held role
 * unlocks the requested name, and GetFirstRolePage picks a fallback page in a fixed priority
 * order. GetHtmlForPage first splits an optional tab off the name, then applies the access rules,
 * then runs one switch case. Each case fills the page's title, stylesheet and script slots,
 * registers the templates its HTML expects under placeholder keys, and renders the named HTML file
 * through the single ManagementHtmlPage built in the constructor.
 */
using quaravan.Core;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using quaravan.WebServer.Html;
using quaravan.WebServer.Html.Templates;
using quaravan.WebServer.Web;
using quaravan.WebServer.Web.Request;
using quaravan.WebServer.Web.Session;
using System;
using System.Collections.Generic;
using System.IO;
using App = quaravan.Core.App;

namespace quaravan.WebServer.Management
{
    /// <summary>
    /// Page router for the management area, built on HtmlRouterBase; one instance is bound to the
    /// session given to its constructor.
    /// </summary>
    internal class ManagementHtmlRouter : HtmlRouterBase
    {
        /// <summary>
        /// The one page object that collects index parameters, page parameters and templates for
        /// every GetHtmlForPage call on this router before rendering.
        /// </summary>
        private ManagementHtmlPage html;

        /// <summary>
        /// Priority order that GetFirstRolePage walks when a user asks for a page none of their
        /// roles unlocks; the first entry the user holds wins. INVALID and ADMIN_ROLE_MANAGER are
        /// absent here, so a user holding only those roles falls back to the dashboard. USER
        /// appears both first and again near the end; only the first occurrence can ever match.
        /// </summary>
        private List<AdminRole> roleSequence = new List<AdminRole>
        {
            AdminRole.USER,
            AdminRole.DEPARTMENT,
            AdminRole.PERMISSIONS,
            AdminRole.PROJECT,
            AdminRole.DOMAIN,
            AdminRole.QUEUE,
            AdminRole.QUEUE_PRINT,
            AdminRole.QUEUE_CHANGE_USER,
            AdminRole.PRINTERS,
            AdminRole.SOLVIMEX,
            AdminRole.SOLVIMEX_ESF,
            AdminRole.HP,
            AdminRole.NETCARD_READER,
            AdminRole.MOBILE_PRINT,
            AdminRole.TOUCH_ON,
            AdminRole.SMART_ONE,
            AdminRole.LOAD_UP,
            AdminRole.REPORTS,
            AdminRole.ACCOUNTING,
            AdminRole.GENERAL,
            AdminRole.SETTING_USER,
            AdminRole.DASHBOARD,
            AdminRole.SCHEDULES,
            AdminRole.RULES,
            AdminRole.READER_PROFILES,
            AdminRole.USER,
            AdminRole.SNMP_TABLE,
            AdminRole.PRICE_LINES,
            AdminRole.ENCRYPT_RECORD
        };

        /// <summary>
        /// Maps each role to the page name it unlocks, and ContainsRole reads it for every role a
        /// user holds. Keep the values equal to the
        /// lowercase case labels of the switch in GetHtmlForPage.
        /// </summary>
        private Dictionary<AdminRole, string> rolePageMap = new Dictionary<AdminRole, string>
        {
            { AdminRole.USER, "user" },
            { AdminRole.DEPARTMENT, "department" },
            { AdminRole.PERMISSIONS, "permission" },
            { AdminRole.PROJECT, "project" },
            { AdminRole.DOMAIN, "domain" },
            { AdminRole.QUEUE, "queue" },
            { AdminRole.QUEUE_PRINT, "queue" },
            { AdminRole.QUEUE_CHANGE_USER, "queue" },
            { AdminRole.PRINTERS, "printer" },
            { AdminRole.SOLVIMEX, "ebx" },
            { AdminRole.SOLVIMEX_ESF, "esf" },
            { AdminRole.HP, "hp" },
            { AdminRole.NETCARD_READER, "netcard" },
            { AdminRole.MOBILE_PRINT, "mobile_print" },
            { AdminRole.TOUCH_ON, "touch_on" },
            { AdminRole.SMART_ONE, "smart_one" },
            { AdminRole.LOAD_UP, "load_up" },
            { AdminRole.REPORTS, "report" },
            { AdminRole.ACCOUNTING, "activity" },
            { AdminRole.GENERAL, "setting_server" },
            { AdminRole.SETTING_USER, "setting_user" },
            { AdminRole.DASHBOARD, "dashboard" },
            { AdminRole.SCHEDULES, "schedules" },
            { AdminRole.RULES, "rules" },
            { AdminRole.READER_PROFILES, "card" },
            { AdminRole.INVALID, "invalid" },
            { AdminRole.SNMP_TABLE, "snmp_table" },
            { AdminRole.PRICE_LINES, "price_lines" },
            { AdminRole.ENCRYPT_RECORD, "setting_server" },
            { AdminRole.ADMIN_ROLE_MANAGER, "user" }
        };

        /// <summary>
        /// Fixes the pro flag and builds the page in the configured language once, so every render
        /// from this router shares that language and session.
        /// </summary>
        public ManagementHtmlRouter(WebSessionBase session) {
            // Pro mode is on for a pro installation or when the product name is exactly "MOPS"; it
            // controls the project and activity redirects for built-in admins and whether the
            // domain add control is shown.
            pro = App.Installation.ProVersion || ApplicationInfo.Product.Name == "MOPS";
            html = new ManagementHtmlPage(App.Config.Language, session);
        }

        /// <summary>
        /// Exposes the same page object the switch fills, so the base class and callers read the
        /// parameters gathered by the last render.
        /// </summary>
        public override HtmlPage HtmlPage { get { return html; } }

        /// <summary>
        /// Returns true when at least one role maps to exactly pageName; the comparison is
        /// case-sensitive, so "User" does not match "user" even though the switch would accept it.
        /// </summary>
        public bool ContainsRole(List<IRole> roles, string pageName)
        {
            // An empty role list skips the loop and returns false, which sends the caller on to
            // GetFirstRolePage.
            foreach (IRole role in roles)
            {
                // The dictionary indexer throws KeyNotFoundException for a role with no entry in
                // rolePageMap, so every role a user can hold needs an entry there. Several roles
                // share one page, e.g. QUEUE, QUEUE_PRINT and QUEUE_CHANGE_USER all unlock
                // "queue".
                if (rolePageMap[role.RoleName] == pageName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the landing page by the order of roleSequence, not the order of the user's
        /// roles. Example: roles {REPORTS, DEPARTMENT} give "department", because DEPARTMENT comes
        /// before REPORTS in the sequence.
        /// </summary>
        public string GetFirstRolePage(List<IRole> roles)
        {
            // Outer loop over the sequence, inner loop over the user's roles; the cost is sequence
            // length times role count, which stays small.
            foreach (AdminRole order in roleSequence)
            {
                foreach (IRole role in roles)
                {
                    // Returns at the first match, so lower-priority roles the user also holds are
                    // never looked at.
                    if (order == role.RoleName)
                        return rolePageMap[order];
                }
            }
            // Fallback when no held role is in the sequence, including an empty role list: the
            // dashboard page name, taken from the map so it stays in step with the switch label.
            return rolePageMap[AdminRole.DASHBOARD];
        }

        /// <summary>
        /// Resolves the final page name in three steps: split off the tab, apply the access rules
        /// for the built-in admin, the support admin or a database user, then render through the
        /// switch. Nothing is returned; the result is written to response.Message, or to Status and
        /// Message for an unknown name.
        /// </summary>
        public override void GetHtmlForPage(string pageName, WebSessionBase session, WebRequest request, ref WebResponse response)
        {
            // A name such as "setting_server.general" gives pageName "setting_server" and tab
            // "general". With "a.b.c" only "b" becomes the tab and "c" is dropped; a name without
            // a dot keeps an empty tab.
            string[] pageParams = pageName.Split('.');
            pageName = pageParams[0];
            // The tab is only passed on by the two settings pages, as their TAB page parameter.
            string tab = String.Empty;

            if (pageParams.Length > 1) {
                tab = pageParams[1];
            }

            // The built-in admin is recognised by its configured name together with a null user
            // OID; it skips the role checks and may open any page, with the exception below.
            if (session.ExecUser == App.Config.AdminName && session.ExecUserOid == null)
            {
                // Without pro mode the project and activity pages are not offered to the built-in
                // admin, who is sent to the user page instead.
                if (!pro && (pageName == "project" || pageName == "activity"))
                {
                    pageName = "user";
                }
            }
            else if (session.ExecUser == App.Config.SupportAdminName && session.ExecUserOid == null)
            {
                // The support admin gets the same redirect only when account creation is allowed
                // for support; otherwise it may open project and activity even without pro mode.
                if (App.Config.SupportAllowCreateAccount && !pro && (pageName == "project" || pageName == "activity"))
                {
                    pageName = "user";
                }
            }
            else
            {
                // Every other session is a database user looked up by its OID; their roles decide
                // which pages are reachable.
                IUser user = DataBase.UserFactory.FindByOID(session.ExecUserOid);
                // When the requested page is not unlocked by any held role, it is replaced
                // silently with the first page by priority instead of an error, so the user always
                // lands on a page they may see.
                if (!ContainsRole(user.Roles, pageName))
                {
                    // Names not in the map, such as "login" or an empty name, are never matched by
                    // ContainsRole, so a database user asking for them is redirected here as well.
                    pageName = GetFirstRolePage(user.Roles);
                }
            }

            // Stylesheets come from the look-and-feel directory of the base class, while scripts
            // always come from /js; both are set per page in the switch below.
            string prefix = LookAndFeelDirectory;
            // Every page loads the minified script, e.g. "user" becomes "/js/user.min.js".
            string suffix = ".min";

            // Matching is done on the lowercased name, but GetHtml still receives pageName as it
            // stands. Each case uses the placeholder keys its HTML file expects; the keys differ
            // between pages (USERS_SELECTION_BOX on some, USER_SELECTION_BOX on others), so a case
            // must use the exact key its HTML file uses.
            switch (pageName.ToLower())
            {

                     // The user page needs the most templates: the paginated list, the paginator,
                     // selection boxes for users, departments, security groups and Entra ID
                     // groups, and a project picker.
                     case "user":

                    html.AddIndexParam("PAGE.TITLE", Text.GetText("user.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/user.css");
                    html.AddIndexParam("PAGE.JS", "/js/user" + suffix + ".js");

                    // The list template only holds text keys here; each setter takes a text key,
                    // not a finished translated string.
                    PaginatedListTemplate userTemplate = new PaginatedListTemplate();
                    userTemplate.SetPlaceholderText("user.menu.search.placeholder");
                    userTemplate.SetEmptyListText("user.list.empty.description");
                    userTemplate.SetCheckedListText("user.checklist.title");
                    userTemplate.SetCheckedAllKeyText("user.checklist.title.all");
                    userTemplate.SetCheckedNoneText("user.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", userTemplate);

                    PaginatorTemplate templatePaginatorUser = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorUser);

                    UsersSelectionBoxTemplate userSelectionTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USERS_SELECTION_BOX", userSelectionTemplate);

                    DepartmentsSelectionBoxTemplate departmentSelectionTemplate = new DepartmentsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEPARTMENTS_SELECTION_BOX", departmentSelectionTemplate);

                    SecurityGroupsSelectionBoxTemplate groupSelectionTemplate = new SecurityGroupsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.GROUPS_SELECTION_BOX", groupSelectionTemplate);

                    EntraIdGroupsSelectionBoxTemplate entraIdGroupSelectionTemplate = new EntraIdGroupsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.GROUPS_ENTRA_ID_SELECTION_BOX", entraIdGroupSelectionTemplate);

                    // The project picker uses the generic multi-selection box, so all five of its
                    // text keys are set here rather than coming from a dedicated template class.
                    MultiSelectionBoxTemplate projectSelectionTemplate = new MultiSelectionBoxTemplate();
                    projectSelectionTemplate.SetPlaceholderText("user.box.add.projects.search.placeholder");
                    projectSelectionTemplate.SetAvailableTitle("user.box.add.projects.available.title");
                    projectSelectionTemplate.SetAvailableEmptyText("user.box.add.projects.available.empty");
                    projectSelectionTemplate.SetSelectedTitle("user.box.add.projects.selected.title");
                    projectSelectionTemplate.SetSelectedEmptyText("user.box.add.projects.selected.empty");
                    html.AddTemplate("TEMPLATE.PROJECTS_SELECTION_BOX", projectSelectionTemplate);

                    // In cloud mode only the file name of the CSV import path is given to the
                    // page, so its directory never reaches the browser.
                    if (App.Config.CloudMode) {
                        html.AddPageParam("USER.CSV_IMPORT_FILE", Path.GetFileName(App.Config.CsvImportUserFile));
                    } else {
                        html.AddPageParam("USER.CSV_IMPORT_FILE", App.Config.CsvImportUserFile.Replace("\\","\\\\"));
                    }

                    // Renders user.html into the response message; every case ends with this same
                    // render step using its own file.
                    response.Message = html.GetHtml(pageName, "user.html");
                    break;

                // Department list page: the paginated list and the paginator, with no extra page
                // parameters.
                case "department":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("department.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/department.css");
                    html.AddIndexParam("PAGE.JS", "/js/department" + suffix + ".js");

                    PaginatedListTemplate departmentTemplate = new PaginatedListTemplate();
                    departmentTemplate.SetPlaceholderText("department.list.search.placeholder");
                    departmentTemplate.SetEmptyListText("department.list.empty");
                    departmentTemplate.SetCheckedListText("department.checklist.title");
                    departmentTemplate.SetCheckedAllKeyText("department.checklist.title.all");
                    departmentTemplate.SetCheckedNoneText("department.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", departmentTemplate);

                    PaginatorTemplate templatePaginatorDepartment = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorDepartment);

                    response.Message = html.GetHtml(pageName, "department.html");
                    break;

                // The permission page has no paginated list, but it uses the same four selection
                // boxes as the user page, under the same keys.
                case "permission":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("permission.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/permission.css");
                    html.AddIndexParam("PAGE.JS", "/js/permission" + suffix + ".js");

                    PaginatorTemplate templatePaginatorPermission = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorPermission);

                    UsersSelectionBoxTemplate userMultiSelectionTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USERS_SELECTION_BOX", userMultiSelectionTemplate);

                    DepartmentsSelectionBoxTemplate departmentMultiSelectionTemplate = new DepartmentsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEPARTMENTS_SELECTION_BOX", departmentMultiSelectionTemplate);

                    SecurityGroupsSelectionBoxTemplate groupMultiSelectionTemplate = new SecurityGroupsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.GROUPS_SELECTION_BOX", groupMultiSelectionTemplate);

                    EntraIdGroupsSelectionBoxTemplate entraIdGroupMultiSelectionTemplate = new EntraIdGroupsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.GROUPS_ENTRA_ID_SELECTION_BOX", entraIdGroupMultiSelectionTemplate);

                    response.Message = html.GetHtml(pageName, "permission.html");
                    break;

                // The project page registers the users selection box under the MULTI_SELECTION_BOX
                // key, not USERS_SELECTION_BOX.
                case "project":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("project.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/project.css");
                    html.AddIndexParam("PAGE.JS", "/js/project" + suffix + ".js");

                    PaginatedListTemplate projectTemplate = new PaginatedListTemplate();
                    projectTemplate.SetPlaceholderText("project.list.search.placeholder");
                    projectTemplate.SetEmptyListText("project.list.empty");
                    projectTemplate.SetCheckedListText("project.checklist.title");
                    projectTemplate.SetCheckedAllKeyText("project.checklist.title.all");
                    projectTemplate.SetCheckedNoneText("project.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", projectTemplate);

                    PaginatorTemplate templatePaginatorProject = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorProject);

                    UsersSelectionBoxTemplate projectMultiSelectionTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.MULTI_SELECTION_BOX", projectMultiSelectionTemplate);

                    // The project import path follows the same rule as the user CSV path: file
                    // name only in cloud mode, full path with doubled backslashes otherwise.
                    if (App.Config.CloudMode) {
                        html.AddPageParam("PROJECT.IMPORT_FILE", Path.GetFileName(App.Config.ProjectImportFile));
                    } else {
                        html.AddPageParam("PROJECT.IMPORT_FILE", App.Config.ProjectImportFile.Replace("\\","\\\\"));
                    }

                    response.Message = html.GetHtml(pageName, "project.html");
                    break;

                // The domain page decides whether its add control is visible; that depends on how
                // many domains exist after the step below.
                case "domain":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("domain.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/domain.css");
                    html.AddIndexParam("PAGE.JS", "/js/domain" + suffix + ".js");

                    // If no domains exist, create a local domain
                    List<IDomain> domains = DataBase.DomainFactory.GetAll();

                    // The local domain is only created outside cloud mode, and any exception from
                    // creating it is swallowed, so the count then stays at zero and the page still
                    // renders.
                    if (!App.Config.CloudMode && domains.Count == 0)
                    {
                        try
                        {
                            // When creation succeeds the new domain is added to the local list,
                            // which raises the count to 1 for the visibility check below.
                            domains.Add(Tools.CreateLocalDomain());
                        }
                        catch {}
                    }

                    // An empty style shows the add control and "display: none;" hides it. It is
                    // shown in pro mode or when no domain exists. Example: without pro mode, with
                    // one domain, the control is hidden.
                    html.AddPageParam("DOMAIN.ADD", pro || domains.Count == 0 ? "" : "display: none;");

                    response.Message = html.GetHtml(pageName, "domain.html");
                    break;

                // The queue page serves every queue-related role, since QUEUE, QUEUE_PRINT and
                // QUEUE_CHANGE_USER all map to "queue".
                case "queue":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("queue.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/queue.css");
                    html.AddIndexParam("PAGE.JS", "/js/queue" + suffix + ".js");

                    PaginatedListTemplate queueTemplate = new PaginatedListTemplate();
                    queueTemplate.SetPlaceholderText("queue.list.search.placeholder");
                    queueTemplate.SetEmptyListText("queue.list.empty");
                    queueTemplate.SetCheckedListText("queue.checklist.title");
                    queueTemplate.SetCheckedAllKeyText("queue.checklist.title.all");
                    queueTemplate.SetCheckedNoneText("queue.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", queueTemplate);

                    PaginatorTemplate templatePaginatorQueue = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorQueue);

                    response.Message = html.GetHtml(pageName, "queue.html");
                    break;

                // Page reached through the SOLVIMEX role, whose map entry is "ebx".
                case "ebx":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("ebx.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/ebx.css");
                    html.AddIndexParam("PAGE.JS", "/js/ebx" + suffix + ".js");

                    PaginatedListTemplate ebnTemplate = new PaginatedListTemplate();
                    ebnTemplate.SetPlaceholderText("ebx.list.search.placeholder");
                    ebnTemplate.SetEmptyListText("ebx.list.empty");
                    ebnTemplate.SetCheckedListText("ebx.checklist.title");
                    ebnTemplate.SetCheckedAllKeyText("ebx.checklist.title.all");
                    ebnTemplate.SetCheckedNoneText("ebx.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", ebnTemplate);

                    PaginatorTemplate templatePaginatorEbn = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorEbn);

                    // Exactly one of the two display-mode options gets "selected", the one
                    // matching the configured default; if the default is neither DARK nor BRIGHT,
                    // both stay empty.
                    html.AddPageParam("DEFAULT.DISPLAY_MODE_DARK", App.Config.EbnDisplayModeDefault == EbnDisplayMode.DARK ? "selected" : "");
                    html.AddPageParam("DEFAULT.DISPLAY_MODE_BRIGHT", App.Config.EbnDisplayModeDefault == EbnDisplayMode.BRIGHT ? "selected" : "");

                    response.Message = html.GetHtml(pageName, "ebx.html");
                    break;

                // Page reached through the SOLVIMEX_ESF role; besides the list it adds a
                // single-user selection box under USER_SELECTION_BOX.
                case "esf":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("esf.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/esf.css");
                    html.AddIndexParam("PAGE.JS", "/js/esf" + suffix + ".js");

                    PaginatedListTemplate esfTemplate = new PaginatedListTemplate();
                    esfTemplate.SetPlaceholderText("esf.list.search.placeholder");
                    esfTemplate.SetEmptyListText("esf.list.empty");
                    esfTemplate.SetCheckedListText("esf.checklist.title");
                    esfTemplate.SetCheckedAllKeyText("esf.checklist.title.all");
                    esfTemplate.SetCheckedNoneText("esf.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", esfTemplate);

                    PaginatorTemplate templatePaginatorEsf = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorEsf);

                    UsersSelectionBoxTemplate esfAssignUSerTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USER_SELECTION_BOX", esfAssignUSerTemplate);

                    response.Message = html.GetHtml(pageName, "esf.html");
                    break;

                // The hp list reads its search, empty and checklist texts from the ebx text keys,
                // so changing those keys changes both pages.
                case "hp":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("hp.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/hp.css");
                    html.AddIndexParam("PAGE.JS", "/js/hp" + suffix + ".js");

                    PaginatedListTemplate hpTemplate = new PaginatedListTemplate();
                    hpTemplate.SetPlaceholderText("ebx.list.search.placeholder");
                    hpTemplate.SetEmptyListText("ebx.list.empty");
                    hpTemplate.SetCheckedListText("ebx.checklist.title");
                    hpTemplate.SetCheckedAllKeyText("ebx.checklist.title.all");
                    hpTemplate.SetCheckedNoneText("ebx.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", hpTemplate);

                    PaginatorTemplate templatePaginatorHp = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorHp);

                    response.Message = html.GetHtml(pageName, "hp.html");
                    break;

                // The title and list texts use the plural "printers" keys, while the files and
                // case label use "printer".
                case "printer":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("printers.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/printer.css");
                    html.AddIndexParam("PAGE.JS", "/js/printer" + suffix + ".js");

                    PaginatedListTemplate printerTemplate = new PaginatedListTemplate();
                    printerTemplate.SetPlaceholderText("printers.list.search.placeholder");
                    printerTemplate.SetEmptyListText("printers.list.empty");
                    printerTemplate.SetCheckedListText("printers.checklist.title");
                    printerTemplate.SetCheckedAllKeyText("printers.checklist.title.all");
                    printerTemplate.SetCheckedNoneText("printers.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", printerTemplate);

                    PaginatorTemplate templatePaginatorPrinter = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorPrinter);

                    response.Message = html.GetHtml(pageName, "printer.html");
                    break;

                // The netcard page has no paginated list; its queue selection box is registered
                // under the VQUEUE_BOX key.
                case "netcard":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("netcard.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/netcard.css");
                    html.AddIndexParam("PAGE.JS", "/js/netcard" + suffix + ".js");

                    PaginatorTemplate templatePaginatorNetcard = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorNetcard);

                    QueuesSelectionBoxTemplate netcardInstallTemplate = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.VQUEUE_BOX", netcardInstallTemplate);
                    
                    response.Message = html.GetHtml(pageName, "netcard.html");
                    break;

                // The mobile print page pairs a queue selection box with a single-user selection
                // box and a paginator.
                case "mobile_print":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("mobile_print.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/mobile_print.css");
                    html.AddIndexParam("PAGE.JS", "/js/mobile_print" + suffix + ".js");

                    QueuesSelectionBoxTemplate mobilePrintQueueSelectionTemplate = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.QUEUE_SELECTION_BOX", mobilePrintQueueSelectionTemplate);

                    UsersSelectionBoxTemplate mobilePrintUserSelectionTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USER_SELECTION_BOX", mobilePrintUserSelectionTemplate);

                    PaginatorTemplate templatePaginatorMobilePrint = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorMobilePrint);

                    response.Message = html.GetHtml(pageName, "mobile_print.html");
                    break;

                // The touch_on, smart_one and netcard pages all register a queue box under
                // VQUEUE_BOX; touch_on and smart_one also add a list with their own text keys.
                case "touch_on":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("touch_on.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/touch_on.css");
                    html.AddIndexParam("PAGE.JS", "/js/touch_on" + suffix + ".js");

                    PaginatedListTemplate dalvoViaTemplate = new PaginatedListTemplate();
                    dalvoViaTemplate.SetPlaceholderText("touch_on.list.search.placeholder");
                    dalvoViaTemplate.SetEmptyListText("touch_on.list.empty");
                    dalvoViaTemplate.SetCheckedListText("touch_on.checklist.title");
                    dalvoViaTemplate.SetCheckedAllKeyText("touch_on.checklist.title.all");
                    dalvoViaTemplate.SetCheckedNoneText("touch_on.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", dalvoViaTemplate);

                    PaginatorTemplate templatePaginatorDalvoVia = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorDalvoVia);

                    QueuesSelectionBoxTemplate dalvoViaInstallTemplate = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.VQUEUE_BOX", dalvoViaInstallTemplate);

                    response.Message = html.GetHtml(pageName, "touch_on.html");
                    break;

                 // The smart_one page has the same layout as touch_on: list, paginator and queue
                 // box, with its own text keys.
                 case "smart_one":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("smart_one.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/smart_one.css");
                    html.AddIndexParam("PAGE.JS", "/js/smart_one" + suffix + ".js");

                    PaginatedListTemplate smartOneTemplate = new PaginatedListTemplate();
                    smartOneTemplate.SetPlaceholderText("smart_one.list.search.placeholder");
                    smartOneTemplate.SetEmptyListText("smart_one.list.empty");
                    smartOneTemplate.SetCheckedListText("smart_one.checklist.title");
                    smartOneTemplate.SetCheckedAllKeyText("smart_one.checklist.title.all");
                    smartOneTemplate.SetCheckedNoneText("smart_one.checklist.empty");
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", smartOneTemplate);

                    PaginatorTemplate templatePaginatorSmartOne = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorSmartOne);

                    QueuesSelectionBoxTemplate smartOneInstallTemplate = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.VQUEUE_BOX", smartOneInstallTemplate);

                    response.Message = html.GetHtml(pageName, "smart_one.html");
                    break;
                
                // The load_up page only needs the paginator.
                case "load_up":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("load_up.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/load_up.css");
                    html.AddIndexParam("PAGE.JS", "/js/load_up" + suffix + ".js");

                    PaginatorTemplate templatePaginatorLoadUp = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorLoadUp);

                    response.Message = html.GetHtml(pageName, "load_up.html");
                    break;
                // The report page registers five filter pickers (users, departments, devices,
                // projects, formats) under the *_MULTI_SELECT keys, plus a paginator.
                case "report":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("report.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/report.css");
                    html.AddIndexParam("PAGE.JS", "/js/report" + suffix + ".js");

                    UsersSelectionBoxTemplate userMultiSelectTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USER_MULTI_SELECT", userMultiSelectTemplate);

                    DepartmentsSelectionBoxTemplate departmentMultiSelectTemplate = new DepartmentsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEPARTMENT_MULTI_SELECT", departmentMultiSelectTemplate);

                    DevicesSelectionBoxTemplate devicesMultiSelectTemplate = new DevicesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEVICES_MULTI_SELECT", devicesMultiSelectTemplate);

                    ProjectsSelectionBoxTemplate projectsMultiSelectTemplate = new ProjectsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.PROJECTS_MULTI_SELECT", projectsMultiSelectTemplate);

                    // The formats picker is the generic multi-selection box with no text keys set
                    // here.
                    MultiSelectionBoxTemplate formatsMultiSelectTemplate = new MultiSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.FORMATS_MULTI_SELECT", formatsMultiSelectTemplate);

                    PaginatorTemplate paginatorTemplate = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", paginatorTemplate);

                    response.Message = html.GetHtml(pageName, "report.html");
                    break;

                // The activity page needs no templates. Built-in admins reach it only in pro mode,
                // or as support admin when account creation is off; database users need the
                // ACCOUNTING role.
                case "activity":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("activity.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/activity.css");
                    html.AddIndexParam("PAGE.JS", "/js/activity" + suffix + ".js");

                    response.Message = html.GetHtml(pageName, "activity.html");
                    break;

                // The server settings page is unlocked by both GENERAL and ENCRYPT_RECORD; it
                // shares the "setting.page.title" text key with the user settings page.
                case "setting_server":
                
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("setting.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/setting_server.css");
                    html.AddIndexParam("PAGE.JS", "/js/setting_server" + suffix + ".js");
                    // The flag is passed as the literal text "true" or "false", not as a boolean.
                    html.AddPageParam("RADIUS.USAGE", App.Config.RadiusUsage ? "true" : "false");
                    // Passes on the tab split off the page name, e.g. "general" from
                    // "setting_server.general", or an empty string when there was none.
                    html.AddPageParam("TAB", tab);

                    // The offline licensing state is passed as the word "enabled" or "disabled".
                    html.AddPageParam("OFFLINE.LICENSING.ENABLED", App.Config.OfflineLicensingEnabled ? "enabled" : "disabled");

                    PaginatorTemplate templatePaginatorSettingServer = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorSettingServer);

                    UsersSelectionBoxTemplate operatorSelectTemplate = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USER_SELECTION_BOX", operatorSelectTemplate);

                    QueuesSelectionBoxTemplate serverMsgTemplate = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.QUEUE_SELECTION_BOX", serverMsgTemplate);

                    DevicesSelectionBoxTemplate serverDevicesTemplate = new DevicesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEVICE_SELECTION_BOX", serverDevicesTemplate);

                    response.Message = html.GetHtml(pageName, "setting_server.html");
                    break;

                // The user settings page gets the same tab parameter and the same user, queue and
                // device selection keys as the server settings page, but no RADIUS or licensing
                // flags.
                case "setting_user":
                    html.AddIndexParam("PAGE.TITLE", Text.GetText("setting.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS", prefix + "/setting_user.css");
                    html.AddIndexParam("PAGE.JS", "/js/setting_user" + suffix + ".js");
                    html.AddPageParam("TAB", tab);

                    PaginatorTemplate templatePaginatorSettingUser = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorSettingUser);

                    UsersSelectionBoxTemplate userSelectionTemplateSettingUser = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USER_SELECTION_BOX", userSelectionTemplateSettingUser);

                    QueuesSelectionBoxTemplate queueSelectionTemplateSettingUser = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.QUEUE_SELECTION_BOX", queueSelectionTemplateSettingUser);

                    DevicesSelectionBoxTemplate deviceSelectionTemplateSettingUser = new DevicesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEVICE_SELECTION_BOX", deviceSelectionTemplateSettingUser);

                    response.Message = html.GetHtml(pageName, "setting_user.html");
                    break;

                // The dashboard is also the fallback page from GetFirstRolePage, so it must render
                // even for a user whose roles unlock nothing else; its list template gets no text
                // keys.
                case "dashboard":
                    html.AddIndexParam("PAGE.TITLE",  Text.GetText("dashboard.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS",    prefix + "/dashboard.css");
                    html.AddIndexParam("PAGE.JS",     "/js/dashboard" + suffix + ".js");

                    PaginatedListTemplate dashboardTemplate = new PaginatedListTemplate();
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", dashboardTemplate);

                    PaginatorTemplate templatePaginatorDashboard = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorDashboard);

                    response.Message = html.GetHtml(pageName, "dashboard.html");
                    break;

                // The schedules page uses the plural keys USERS_, DEPARTMENTS_ and
                // DEVICES_SELECTION_BOX, unlike the singular keys used on the settings pages.
                case "schedules":
                    html.AddIndexParam("PAGE.TITLE",  Text.GetText("schedules.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS",    prefix + "/schedules.css");
                    html.AddIndexParam("PAGE.JS",     "/js/schedules" + suffix + ".js");

                    PaginatorTemplate templatePaginatorSchedules = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorSchedules);

                    UsersSelectionBoxTemplate usersSelectionTemplatePairings = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USERS_SELECTION_BOX", usersSelectionTemplatePairings);

                    DepartmentsSelectionBoxTemplate departmentsSelectionTemplatePairings = new DepartmentsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEPARTMENTS_SELECTION_BOX", departmentsSelectionTemplatePairings);

                    DevicesSelectionBoxTemplate devicesSelectionTemplatePairings = new DevicesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEVICES_SELECTION_BOX", devicesSelectionTemplatePairings);

                    response.Message = html.GetHtml(pageName, "schedules.html");
                    break;

                // The rules page registers the widest set of selection boxes: users, departments,
                // security groups, Entra ID groups and queues, plus the list and paginator.
                case "rules":
                    html.AddIndexParam("PAGE.TITLE",  Text.GetText("rules.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS",    prefix + "/rules.css");
                    html.AddIndexParam("PAGE.JS",     "/js/rules" + suffix + ".js");

                    PaginatorTemplate templatePaginatorRules = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorRules);

                    PaginatedListTemplate listTemplateRules = new PaginatedListTemplate();
                    html.AddTemplate("TEMPLATE.PAGINATED_LIST", listTemplateRules);

                    UsersSelectionBoxTemplate templateUserSelectionRules = new UsersSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.USERS_SELECTION_BOX", templateUserSelectionRules);

                    DepartmentsSelectionBoxTemplate departmentsSelectionTemplateRules = new DepartmentsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.DEPARTMENTS_SELECTION_BOX", departmentsSelectionTemplateRules);

                    SecurityGroupsSelectionBoxTemplate groupsSelectionTemplateRules = new SecurityGroupsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.GROUPS_SELECTION_BOX", groupsSelectionTemplateRules);

                    EntraIdGroupsSelectionBoxTemplate entraIdGroupsSelectionTemplateRules = new EntraIdGroupsSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.GROUPS_ENTRA_ID_SELECTION_BOX", entraIdGroupsSelectionTemplateRules);

                    QueuesSelectionBoxTemplate queuesSelectionTemplateRules = new QueuesSelectionBoxTemplate();
                    html.AddTemplate("TEMPLATE.QUEUES_SELECTION_BOX", queuesSelectionTemplateRules );

                    response.Message = html.GetHtml(pageName, "rules.html");
                    break;

                // Page for the READER_PROFILES role, whose map entry is "card"; it needs no
                // templates.
                case "card":
                    html.AddIndexParam("PAGE.TITLE",  Text.GetText("card.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS",    prefix + "/card.css");
                    html.AddIndexParam("PAGE.JS",     "/js/card" + suffix + ".js");

                    response.Message = html.GetHtml(pageName, "card.html");
                    break;

                // The SNMP table page only needs the paginator.
                case "snmp_table":
                html.AddIndexParam("PAGE.TITLE",  Text.GetText("snmp_table.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS",    prefix + "/snmp_table.css");
                    html.AddIndexParam("PAGE.JS",     "/js/snmp_table" + suffix + ".js");

                    PaginatorTemplate templatePaginatorSnmpTable = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorSnmpTable);

                    response.Message = html.GetHtml(pageName, "snmp_table.html");
                    break;

                // The price lines page only needs the paginator.
                case "price_lines":
                    html.AddIndexParam("PAGE.TITLE",  Text.GetText("price_lines.page.title", App.Config.Language));
                    html.AddIndexParam("PAGE.CSS",    prefix + "/price_lines.css");
                    html.AddIndexParam("PAGE.JS",     "/js/price_lines" + suffix + ".js");

                    PaginatorTemplate templatePaginatorPriceLines = new PaginatorTemplate();
                    html.AddTemplate("SCRIPT.TEMPLATE.PAGINATOR", templatePaginatorPriceLines);

                    response.Message = html.GetHtml(pageName, "price_lines.html");
                    break;

                // "login" leaves the response untouched: no message and no status change. Only the
                // built-in and support admins reach this case, because a database user asking for
                // it is redirected by the role check.
                case "login":
                    break;

                // Any other name gets a BadRequest status. A database user can land here only by
                // holding a role whose map entry has no case, such as INVALID mapping to
                // "invalid".
                default:
                    response.Status = ResponseStatus.BadRequest;
                    response.Message = "Unknown request";
                    break;
            }
        }
    }
}
