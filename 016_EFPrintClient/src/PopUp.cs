/*
 * Shows a top-most window for one incoming print job, described by a server JSON string, and sends
 * the user's answer back through Daten.DatenSenden. The constructor does one of three things: it
 * shows a tray balloon for a plain notification, it answers automatically from the stored settings
 * in Program.user, or it builds the form for the job's popup_type. That form can be a message, a
 * confirmation, a credential prompt, or a paged project and sub-project picker filled by
 * ProjectQuery. Search terms and the current project page are static, so they carry over to the
 * next popup, and one-shot dontSearch flags stop programmatic text changes from starting server
 * queries. Submitting sends job_answer and closing without an answer sends job_cancel; once a
 * close goes through, a new thread runs Program.StartAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace EF.PrintClient
{
    /// <summary>
    /// One instance per job popup: instance fields hold the controls and per-form flags, while
    /// static fields hold search state shared by every instance.
    /// </summary>
    internal sealed class PopUp : Form
    {
        /// <summary>
        /// Operation names sent as "op" by ProjectQuery; the same values decide which optional
        /// request fields are added and whether the reply fills the project list or the sub-project
        /// list.
        /// </summary>
        public static readonly string PROJECT_QUERY = "project_query";
        public static readonly string SUBPROJECT_QUERY = "subproject_query";
        /// <summary>
        /// Static, so the last search term survives into the next PopUp, where the constructor and
        /// btn_sendUserData_Click write it back into the search box. Terms are lower-cased when
        /// read from the box, and a name term is sent in preference to a description term.
        /// </summary>
        private static string searchProject;
        private static string searchProjectDesc;
        private static string searchSubProject;
        private static string searchSubProjectDesc;
        /// <summary>
        /// Zero-based project page requested from the server, static like the search terms; a
        /// search change resets it to 0 and the page buttons move it by one.
        /// </summary>
        private static int pageProject;
        /// <summary>
        /// Total project count from the last project reply, divided by project_per_page to get the
        /// page count.
        /// </summary>
        private static int projectCount;

        /// <summary>
        /// Every ListViewItem added by the insert methods, alongside the copies held by the list
        /// views themselves.
        /// </summary>
        private readonly List<ListViewItem> projects = new List<ListViewItem>();
        private readonly List<ListViewItem> subProjects = new List<ListViewItem>();
        private string costs;
        /// <summary>
        /// One-shot flags, set just before the code assigns a search box's Text. The next
        /// TextChanged for that box consumes the flag and returns, so the assignment starts no
        /// server query; each flag is reset to false by the handler that reads it.
        /// </summary>
        private bool dontSearchProject;
        private bool dontSearchProjectDesc;
        private bool dontSearchSubProject;
        private bool dontSearchSubProjectDesc;
        /// <summary>
        /// True when the server data carried a notification with an OK button; the form then shows
        /// only the message, and closing it skips the job_cancel exchange.
        /// </summary>
        private readonly bool isNotificaton;
        private string pageName;
        /// <summary>
        /// Job id sent with every request; cleared while closing so no further checks run for it,
        /// and restored if the cancel request fails.
        /// </summary>
        public string printjob_id;
        /// <summary>
        /// Set once the job counts as answered, by a successful submit or by JobCheckerClose, so
        /// that FormClosing neither asks for confirmation nor sends job_cancel.
        /// </summary>
        private bool send;
        private IContainer components;
        public Label lbl_docName;
        private Button btn_submit;
        private Panel pnl_submit;
        private Panel pnl_jobInfo;
        private Panel pnl_userData;
        private CheckBox chk_saveUserData;
        private TextBox txt_user;
        private Label lbl_user;
        private Button btn_cancel;
        private Button btn_sendUserData;
        private PictureBox pictureBox1;
        private Panel pnl_password;
        private TextBox txt_pwd;
        private Label lbl_password;
        private Panel pnlSaveJobTime;
        private Label lbl_saveTime;
        private TextBox txt_saveTime;
        private CheckBox chk_saveTime;
        private NotifyIcon notifyIcon1;
        public Label lbl_costs;
        public Label lbl_pages;
        private TextBox txt_subProjectDescriptionSearch;
        private Label lbl_subProjectDescription;
        private Label lbl_subProjectName;
        private Label lbl_projectName;
        private ListView lst_subProjects;
        private ColumnHeader subProjects_name;
        private ColumnHeader subProjects_description;
        private TextBox txt_projectSearch;
        private TextBox txt_subProjectSearch;
        private ListView lst_projects;
        private ColumnHeader favorite;
        private ColumnHeader projects_name;
        private ColumnHeader projects_description;
        private Label lbl_projectDescription;
        private TextBox txt_projectDescriptionSearch;
        private Panel pnl_projectData;
        private Label lbl_saveJobs;
        private CheckBox chk_saveJobs;
        private TextBox txt_saveJobs;
        private Label lbl_project_page;
        private Button project_plus;
        private Button project_minus;
        private CheckBox chk_teamprint;
        private Panel pnl_message;
        private Label lbl_message;
        private Button btn_message_cancel;

        /// <summary>
        /// Control creation waits until the notification and stored-answer checks are done, because
        /// both can finish the job with an early return before any window exists.
        /// </summary>
        public PopUp(string serversays)
        {
            // Set when an automatic answer produced a reply carrying a message; that reply then
            // replaces jsonObject as the source for building the form.
            var correctJob = false;
            string messageHead = string.Empty, message = string.Empty;

            JObject jsonObject = JObject.Parse(serversays);

            if (jsonObject["notification"] != null)
            {
                var notification = (JObject) jsonObject["notification"];
                messageHead = (string) notification["message_head"];
                message = (string) notification["message"];

                // With an OK button the notification becomes a message-only form. Without one it
                // is just a 5000 ms tray balloon, after which the delayed next action starts and
                // the constructor returns with no controls built.
                if ((bool) notification["ok_button"])
                    isNotificaton = true;
                else
                {
                    Program.notiIco.BalloonTipTitle = messageHead;
                    Program.notiIco.BalloonTipText = message;
                    Program.notiIco.ShowBalloonTip(5000);
                    var thread = new System.Threading.Thread(Program.StartActionDelay);
                    thread.Start();
                    return;
                }
            }
            else
                isNotificaton = false;


            // The user asked to skip popups for a number of jobs or minutes, so the job is
            // answered at once with the stored credentials, project, sub-project and private flag
            // instead of asking.
            if (!isNotificaton && (Program.user.SaveJobs > 0 || Program.user.SaveTime > 0))
            {
                Program.infoFenster.addDebug("Program.user.SaveJobs=" + Program.user.SaveJobs);
                Program.infoFenster.addDebug("Program.user.SaveTime=" + Program.user.SaveTime);

                JObject data = new JObject();
                data.Add("op", "job_answer");
                data.Add("job_id", jsonObject["job_id"]);
                data.Add("username", Program.user.Username);
                data.Add("password", Program.user.Password);
                data.Add("project_id", Program.user.ProjectId);
                data.Add("subproject", Program.user.SubProject);
                data.Add("chk_teamprint_private", Program.user.ChkTeamPrintPrivate);
                var storedAnswerReply = new Daten().DatenSenden(data.ToString());

                // A reply that parses as JSON with a non-empty message means the server wants the
                // user to see something. Plain replies such as ok fail to parse and are caught
                // here.
                try
                {
                    JObject replyObject = JObject.Parse(storedAnswerReply);
                    if (!string.IsNullOrEmpty((string) replyObject["message"]))
                    {
                        jsonObject = replyObject;
                        correctJob = true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }


                // An ok reply means the stored answer was accepted. The remaining job count drops
                // by one and the tray menu entry shows the new count; at zero the entry is
                // unchecked and hidden. Example: SaveJobs 1 becomes 0 and the entry disappears;
                // with only SaveTime set, no count changes. The next action then starts and no
                // form is built.
                if (!correctJob)
                {
                    if (storedAnswerReply == "ok")
                    {
                        if (Program.user.SaveJobs >= 1)
                        {
                            Program.user.SaveJobs--;
                            Program.jobTimeSave.Text = Program.contextSavejobs.Replace("{0}",
                                Program.user.SaveJobs.ToString());
                            Program.jobTimeSave.Checked = true;

                            if (Program.user.SaveJobs == 0)
                            {
                                Program.jobTimeSave.Checked = false;
                                Program.jobTimeSave.Visible = false;
                            }
                        }

                        var thread = new System.Threading.Thread(Program.StartAction);
                        thread.Start();
                        return;
                    }

                    // Any other reply shows an error and then falls through, so the user answers
                    // this job in the normal popup.
                    if (storedAnswerReply.StartsWith("error:"))
                        MessageBox.Show(storedAnswerReply.Substring("error:".Length));
                    else
                        MessageBox.Show(Program.noConnection);
                }
            }
            // setText must run before the page label is built below, because it fills pageName;
            // SetDefaultHeights gives the full-size layout that later cases shrink.
            InitializeComponent();
            setText();
            SetDefaultHeights();
            // Notification form: the title line shows the message head, the page and cost labels
            // are hidden, and the message button gets its own caption.
            if (isNotificaton)
            {
                Text = "bririTo";

                lbl_docName.Text = messageHead;

                showMessage(message);

                lbl_pages.Visible = false;
                lbl_costs.Visible = false;
                Visible = true;

                btn_message_cancel.Text = Program.text[48, 1];
            }
            else
            {
                send = false;
                printjob_id = (string) jsonObject["job_id"];
                Text = (string) jsonObject["doc_name"];
                lbl_docName.Text = Text;

                lbl_pages.Visible = true;
                // For exactly one page the last character of pageName is cut off to form the
                // singular, so a page word "pages" would give "1 page".
                lbl_pages.Text = ((int) jsonObject["pages"]).ToString();
                if (lbl_pages.Text == "1")
                    lbl_pages.Text += " " + pageName.Substring(0, pageName.Length - 1);
                else
                    lbl_pages.Text += " " + pageName;
                // Copies above 1 are prefixed to the label, so 3 copies of 2 pages read "3 x 2
                // pages"; 0 and 1 leave it unchanged.
                var copies = ((int) jsonObject["copies"]).ToString();
                if (!string.IsNullOrEmpty(copies))
                    if (copies != "1" && copies != "0")
                        lbl_pages.Text = copies + " x " + lbl_pages.Text;

                // Gruppen in Projekte einfügen
                lst_projects.Groups.Add(new ListViewGroup("Favoriten"));
                // Group order matters: ProjectInsert puts favorites into Groups[0] and all other
                // projects into Groups[1]. Both groups must exist before the switch below can call
                // ProjectQuery.
                lst_projects.Groups.Add(new ListViewGroup("Alle Projekte"));

                // Kosten in Label lbl_costs
                lbl_costs.Visible = true;
                lbl_costs.Text = string.Empty;

                // The private-job checkbox shows only when the server offers it, and its state
                // starts from the stored preference.
                if ((bool) jsonObject["teamprint_private"])
                    chk_teamprint.Visible = true;
                else
                    chk_teamprint.Visible = false;

                chk_teamprint.Checked = Program.user.ChkTeamPrintPrivate;

                // popup_type picks which panels are visible and which height layout applies; an
                // unmatched type keeps the default layout with every panel as created.
                switch ((string) jsonObject["popup_type"])
                {
                    case "Message":
                        showMessage((string) jsonObject["message"]);
                        break;

                    // Confirmation shows only the job info, save options and submit bar, which
                    // SetConfirmHeights moves up under the job info.
                    case "Confirmation":
                        pnl_message.Visible = false;
                        pnl_userData.Visible = false;
                        pnl_projectData.Visible = false;
                        SetConfirmHeights();
                        break;

                    // Username asks for the name only: the password panel is hidden and submit
                    // sends the answer directly, so the separate send button is hidden. A stored
                    // name pre-checks the save box.
                    case "Username":
                        pnl_message.Visible = false;
                        pnl_userData.Visible = true;
                        btn_sendUserData.Visible = false;
                        SetUsernamePasswordHeights();
                        txt_user.Text = Program.user.Username;
                        txt_pwd.Text = Program.user.Password;
                        pnl_password.Visible = false;
                        if (!txt_user.Text.Equals(""))
                            chk_saveUserData.Checked = true;
                        pnl_projectData.Visible = false;
                        break;

                    case "UsernamePassword":
                        pnl_message.Visible = false;
                        pnl_userData.Visible = true;
                        btn_sendUserData.Visible = false;
                        SetUsernamePasswordHeights();
                        txt_user.Text = Program.user.Username;
                        txt_pwd.Text = Program.user.Password;
                        pnl_password.Visible = true;
                        if (!txt_pwd.Text.Equals(""))
                            chk_saveUserData.Checked = true;
                        pnl_projectData.Visible = false;
                        break;

                    // UsernamePasswordProject first shows only the credential panel with its own
                    // send button. With a stored password the project list is requested at once.
                    // On success the form switches to the full project layout; on failure it stays
                    // as the query left it, which has already shown the message or error.
                    case "UsernamePasswordProject":
                        pnl_message.Visible = false;
                        pnlSaveJobTime.Visible = false;
                        pnl_submit.Visible = false;
                        pnl_userData.Visible = true;
                        txt_user.Text = Program.user.Username;
                        txt_pwd.Text = Program.user.Password;
                        pnl_password.Visible = true;
                        btn_sendUserData.Visible = true;
                        pnl_projectData.Visible = false;

                        if (!txt_pwd.Text.Equals(""))
                        {
                            chk_saveUserData.Checked = true;

                            if (!ProjectQuery(PROJECT_QUERY, txt_user.Text, txt_pwd.Text))
                                break;

                            SetDefaultHeights();
                            // Restores the previous search into its box, with the flag preventing
                            // a second query; the sub-project search is reset because the project
                            // selection is new.
                            if (!string.IsNullOrEmpty(searchProject))
                            {
                                dontSearchProject = true;
                                txt_projectSearch.Text = searchProject;
                            }
                            else if (!string.IsNullOrEmpty(searchProjectDesc))
                            {
                                dontSearchProjectDesc = true;
                                txt_projectDescriptionSearch.Text = searchProjectDesc;
                            }

                            dontSearchSubProject = true;
                            searchSubProject = string.Empty;
                            dontSearchSubProjectDesc = true;
                            searchSubProjectDesc = string.Empty;
                            pnl_submit.Visible = true;
                            pnl_projectData.Visible = true;
                            pnl_userData.Visible = false;
                            pnlSaveJobTime.Visible = true;
                        }
                        break;

                    // Project loads the list without credentials; if the query fails, the
                    // remaining setup is skipped.
                    case "Project":
                        pnl_message.Visible = false;
                        if (!ProjectQuery(PROJECT_QUERY, "", ""))
                            break;
                        if (!string.IsNullOrEmpty(searchProject))
                        {
                            dontSearchProject = true;
                            txt_projectSearch.Text = searchProject;
                        }
                        else if (!string.IsNullOrEmpty(searchProjectDesc))
                        {
                            dontSearchProjectDesc = true;
                            txt_projectDescriptionSearch.Text = searchProjectDesc;
                        }
                        dontSearchSubProject = true;
                        searchSubProject = string.Empty;
                        dontSearchSubProjectDesc = true;
                        searchSubProjectDesc = string.Empty;
                        pnl_userData.Visible = false;
                        break;
                }

                // The checker thread receives the form and the job id; JobCheckerClose lets a
                // caller close the form as answered.
                Visible = true;

                object[] args = {this, printjob_id};
                var jobChecker = new System.Threading.Thread(new JobChecker().StartJobChecker);
                jobChecker.Start(args);
            }
        }

        /// <summary>
        /// Full layout: pnl_userData and pnl_projectData share Top 66 under the 48-high job info at
        /// 12. The save options start at 458 (66 + 386 + 6) and the submit bar at 529 (458 + 65 +
        /// 6).
        /// </summary>
        private void SetDefaultHeights()
        {
            Height = 605;
            pnl_jobInfo.Top = 12;
            pnl_userData.Top = 66;
            pnl_projectData.Top = 66;
            pnlSaveJobTime.Top = 458;
            pnl_submit.Top = 529;
        }

        /// <summary>
        /// Confirmation layout without user or project panels: the save options sit at 68, just
        /// under the job info (12 + 48 + 8), the submit bar at 139 (68 + 65 + 6), and the window
        /// height is 215.
        /// </summary>
        private void SetConfirmHeights()
        {
            Height = 215;
            pnlSaveJobTime.Top = 68;
            pnl_submit.Top = 139;
        }

        /// <summary>
        /// Credential layout: pnl_userData at Top 66 with height 74 ends at 140, so the save
        /// options sit at 146 and the submit bar at 217 (146 + 65 + 6).
        /// </summary>
        private void SetUsernamePasswordHeights()
        {
            Height = 293;
            pnlSaveJobTime.Top = 146;
            pnl_submit.Top = 217;
        }

        /// <summary>
        /// Only the height changes; pnl_message already sits at Top 66 and has its own button for
        /// closing the form.
        /// </summary>
        private void SetMessageHeights()
        {
            Height = 220;
        }

        /// <summary>
        /// Validates the visible inputs and stores or clears the credentials. It then sends
        /// job_answer with the selected project, sub-project and favorite ids; on ok it stores the
        /// skip-popup setting and closes the form.
        /// </summary>
        private void btn_submit_Click(object sender, EventArgs e)
        {
            // && binds tighter than ||, so this reads: user panel shown with an empty name, or
            // password panel shown with an empty password.
            if (pnl_userData.Visible && txt_user.Text == "" || pnl_password.Visible && txt_pwd.Text == "")
            {
                MessageBox.Show(Program.text[38, 1]);
                return;
            }
            // A project must be selected, and a sub-project too whenever the selected project has
            // any listed.
            if (pnl_projectData.Visible)
                if (lst_projects.SelectedItems.Count == 0 || lst_subProjects.Items.Count > 0 && lst_subProjects.SelectedItems.Count == 0)
                {
                    MessageBox.Show(Program.text[39, 1]);
                    return;
                }

            // On the first save (no stored name yet), the tray menu's saved-data entry is turned
            // on and a balloon tells the user. Unchecking the box forgets the stored credentials.
            if (pnl_userData.Visible)
                if (chk_saveUserData.Checked)
                {
                    // notify users if saveuserdata is checked first time
                    if (string.IsNullOrEmpty(Program.user.Username))
                    {
                        Program.userDataSave.Checked = true;
                        Program.userDataSave.Visible = true;
                        Program.notiIco.BalloonTipText = Program.contextSaveuserdata;
                        Program.notiIco.ShowBalloonTip(10000);
                    }
                    Program.user.Username = txt_user.Text;
                    Program.user.Password = txt_pwd.Text;
                }
                else
                {
                    Program.user.Username = "";
                    Program.user.Password = "";
                }


            var project_id = "";
            var subproject = "";

            if (pnl_projectData.Visible)
            {
                // Project ids live in SubItems[3] because the item text is left blank for the
                // favorite checkbox column; the sub-project is sent by its name.
                project_id = lst_projects.SelectedItems[0].SubItems[3].Text;
                if (lst_subProjects.SelectedItems.Count > 0)
                    subproject = lst_subProjects.SelectedItems[0].Text;
            }

            // Look at check boxes
            var favorites = new JArray();
            // A checked box marks a favorite, so the ids of all checked items go to the server
            // with the answer.
            foreach (ListViewItem item in lst_projects.Items)
                if (item.Checked)
                    favorites.Add(item.SubItems[3].Text);

            Program.user.ChkTeamPrintPrivate = chk_teamprint.Checked;

            var data = new JObject();
            data.Add("op", "job_answer");
            data.Add("job_id", printjob_id);
            data.Add("username", txt_user.Text);
            data.Add("password", txt_pwd.Text);
            data.Add("project_id", project_id);
            data.Add("subproject", subproject);
            data.Add("chk_teamprint_private", Program.user.ChkTeamPrintPrivate);
            if (favorites.Count > 0)
                data.Add("favorites", favorites);
            var serversays = new Daten().DatenSenden(data.ToString());

            // A JSON reply with a message keeps the form open and shows it. Non-JSON replies such
            // as ok or error: land in the empty catch and are handled below.
            try
            {
                var message = (string) JObject.Parse(serversays)["message"];
                if (!string.IsNullOrEmpty(message))
                {
                    showMessage(message);
                    return;
                }
            }
            catch (Exception)
            {
            }

            if (serversays == "ok")
            {
                // Skip-popup by job count: the selected project is stored for the constructor's
                // automatic answers, and the count comes from the text box. Example: "5" stores 5,
                // while text that Convert.ToInt16 rejects, such as "abc" or "40000", stores 0. The
                // tray entry and a balloon then show the count.
                if (chk_saveJobs.Checked)
                {
                    if (pnl_projectData.Visible)
                    {
                        Program.user.ProjectId = lst_projects.SelectedItems[0].SubItems[3].Text;
                        Program.user.SubProject = lst_subProjects.SelectedItems.Count > 0
                            ? lst_subProjects.SelectedItems[0].Text
                            : "";
                    }

                    try
                    {
                        Program.user.SaveJobs = Convert.ToInt16(txt_saveJobs.Text);
                    }
                    catch
                    {
                        Program.user.SaveJobs = 0;
                    }

                    Program.jobTimeSave.Text = Program.contextSavejobs.Replace("{0}", Program.user.SaveJobs.ToString());
                    Program.jobTimeSave.Checked = true;
                    Program.jobTimeSave.Visible = true;
                    Program.notiIco.BalloonTipText = Program.contextSavejobs.Replace("{0}",
                        Program.user.SaveJobs.ToString());
                    Program.notiIco.ShowBalloonTip(10000);
                }
                else if (chk_saveTime.Checked)
                {
                    if (pnl_projectData.Visible)
                    {
                        Program.user.ProjectId = lst_projects.SelectedItems[0].SubItems[3].Text;
                        Program.user.SubProject = lst_subProjects.SelectedItems.Count > 0
                            ? lst_subProjects.SelectedItems[0].Text
                            : "";
                    }

                    try
                    {
                        Program.user.SaveTime = Convert.ToInt16(txt_saveTime.Text);
                    }
                    catch
                    {
                        Program.user.SaveTime = 0;
                    }

                    Program.jobTimeSave.Text = Program.contextSavetime.Replace("{0}", Program.user.SaveTime.ToString());
                    Program.jobTimeSave.Checked = true;
                    Program.jobTimeSave.Visible = true;
                    Program.notiIco.BalloonTipText = Program.contextSavetime.Replace("{0}",
                        Program.user.SaveTime.ToString());
                    Program.notiIco.ShowBalloonTip(10000);
                }

                // send must be set before Close so that FormClosing treats the job as answered.
                send = true;
                Close();
                return;
            }

            // An error: prefix carries the text to show; a reply matching none of these cases
            // leaves the form open without any notice.
            if (serversays.StartsWith("error:"))
                MessageBox.Show(serversays.Substring("error:".Length));
        }

        /// <summary>
        /// Replaces the designer captions with the localized strings in column 1 of Program.text.
        /// Each search-box assignment is preceded by its dontSearch flag so it starts no query, and
        /// pageName is kept for the page label built in the constructor.
        /// </summary>
        private void setText()
        {
            btn_submit.Text = Program.text[0, 1];
            btn_cancel.Text = Program.text[1, 1];
            btn_message_cancel.Text = Program.text[47, 1];
            btn_sendUserData.Text = Program.text[2, 1];
            chk_saveJobs.Text = Program.text[4, 1];
            chk_saveTime.Text = Program.text[5, 1];
            chk_saveUserData.Text = Program.text[6, 1];
            chk_teamprint.Text = Program.text[46, 1];
            lbl_costs.Text = Program.text[7, 1];
            lbl_docName.Text = Program.text[8, 1];
            lbl_pages.Text = Program.text[11, 1];
            lbl_password.Text = Program.text[12, 1]; // Passwort
            lbl_projectDescription.Text = Program.text[13, 1];
            lbl_projectName.Text = Program.text[14, 1]; // Projekt
            lbl_saveJobs.Text = Program.text[15, 1]; // Jobs nicht anzeigen.
            lbl_saveTime.Text = Program.text[16, 1]; // Min. n. anzeigen.
            lbl_subProjectDescription.Text = Program.text[17, 1];
            lbl_subProjectName.Text = Program.text[18, 1];
            lbl_user.Text = Program.text[19, 1]; // Benutzer
            dontSearchProject = true;
            txt_projectSearch.Text = Program.text[23, 1]; // Suche...
            dontSearchProjectDesc = true;
            txt_projectDescriptionSearch.Text = Program.text[23, 1]; // Suche...
            dontSearchSubProject = true;
            txt_subProjectSearch.Text = Program.text[23, 1]; // Suche...
            dontSearchSubProjectDesc = true;
            txt_subProjectDescriptionSearch.Text = Program.text[23, 1]; // Suche...
            lst_projects.Columns[0].Text = Program.text[24, 1]; // Favorit
            lst_projects.Columns[1].Text = Program.text[25, 1];
                // Name
            lst_subProjects.Columns[0].Text = Program.text[25, 1];
                // Name
            lst_projects.Columns[2].Text = Program.text[26, 1];
                // Beschreibung
            lst_subProjects.Columns[1].Text = Program.text[26, 1];
                // Beschreibung
            pageName = Program.text[11, 1];
            costs = Program.text[8, 1];
        }

        /// <summary>
        /// Switches the form to message-only: every input panel is hidden, "&lt;br/&gt;" becomes a
        /// newline for the label, and the height shrinks. Used for notifications, Message popups
        /// and any server reply that carries a message.
        /// </summary>
        private void showMessage(string message)
        {
            pnl_userData.Visible = false;
            pnl_projectData.Visible = false;
            pnlSaveJobTime.Visible = false;
            pnl_submit.Visible = false;
            pnl_message.Visible = true;

            message = message.Replace("<br/>", "\n");
            lbl_message.Text = message;

            SetMessageHeights();
        }

        /// <summary>
        /// Closing goes through PopUp_FormClosing, which asks before cancelling an unanswered job.
        /// </summary>
        private void btn_cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Requests either a project page or the sub-projects of the selected project, and fills
        /// the matching list. Returns false when the reply carried a message, which then replaces
        /// the form's inputs, or an error: text. Otherwise it returns true after the list is
        /// filled.
        /// </summary>
        private bool ProjectQuery(string query, string username, string password)
        {
            var data = new JObject();
            data.Add("op", query);
            data.Add("job_id", printjob_id);

            // Sub-project requests read SelectedItems[0], so every caller checks for a selection
            // first. Credentials are added only for other queries, and only with a non-empty user
            // name.
            if (query == SUBPROJECT_QUERY)
            {
                data.Add("project_id", lst_projects.SelectedItems[0].SubItems[3].Text);
                if (!string.IsNullOrEmpty(searchSubProject))
                    data.Add("search_subproject", searchSubProject);
                else if (!string.IsNullOrEmpty(searchSubProjectDesc))
                    data.Add("search_subproject_desc", searchSubProjectDesc);
            }
            else if (!string.IsNullOrEmpty(username))
            {
                data.Add("username", username);
                data.Add("password", password);
            }

            // Name search takes precedence over description search. The handlers clear one box
            // when the other is typed, so normally only one term is set.
            if (query == PROJECT_QUERY)
            {
                if (!string.IsNullOrEmpty(searchProject))
                    data.Add("search_project", searchProject);
                else if (!string.IsNullOrEmpty(searchProjectDesc))
                    data.Add("search_project_desc", searchProjectDesc);
                data.Add("page_project", pageProject);
            }

            var serversays = new Daten().DatenSenden(data.ToString());

            try
            {
                var message = (string) JObject.Parse(serversays)["message"];
                if (!string.IsNullOrEmpty(message))
                {
                    showMessage(message);
                    return false;
                }
            }
            catch (Exception)
            {
            }

            if (serversays.StartsWith("error:"))
            {
                MessageBox.Show(serversays.Substring("error:".Length));
                return false;
            }

            // With no sub-projects, the project list stretches to 331, reaching 35 + 331 = 366,
            // the bottom of lst_subProjects (226 + 140). When sub-projects exist, it shrinks back
            // to 140 so both lists show.
            if (query == PROJECT_QUERY)
            {
                ProjectInsert(serversays);
                lst_projects.Height = 331;
            }

            if (query == SUBPROJECT_QUERY)
            {
                if (SubProjectInsert(serversays))
                    lst_projects.Height = 140;
                else
                    lst_projects.Height = 331;
            }
            return true;
        }

        /// <summary>
        /// Fills lst_projects from a project reply without clearing it; the search and page
        /// handlers clear it before querying. It does reset the sub-project list and its search
        /// boxes, because a new project page drops any sub-project choice.
        /// </summary>
        private void ProjectInsert(string projectsReply)
        {
            lst_subProjects.Items.Clear();
            subProjects.Clear();
            searchSubProject = string.Empty;
            dontSearchSubProject = true;
            txt_subProjectSearch.Text = Program.text[45, 1];
            searchSubProjectDesc = string.Empty;
            dontSearchSubProjectDesc = true;
            txt_subProjectDescriptionSearch.Text = Program.text[45, 1];

            JObject jsonObject = JObject.Parse(projectsReply);

            var projects = new JArray();
            var favorites = new JArray();

            if (jsonObject["projects"] != null)
                projects = (JArray) jsonObject["projects"];
            if (jsonObject["favorites"] != null)
                favorites = (JArray) jsonObject["favorites"];

            // The page count is a ceiling division. Example: 45 projects at 20 per page gives 2 +
            // 1 = 3 pages. On pageProject 0 the label reads "1/3" with < disabled and > enabled;
            // on pageProject 2 it reads "3/3" with > disabled.
            projectCount = (int) jsonObject["project_count"];
            var projectPerPage = (int) jsonObject["project_per_page"];
            var pageCount = projectCount/projectPerPage + (projectCount%projectPerPage > 0 ? 1 : 0);
            var currPage = pageProject + 1;

            lbl_project_page.Text = currPage + "/" + pageCount;

            if (currPage >= pageCount)
                project_plus.Enabled = false;
            else
                project_plus.Enabled = true;

            if (currPage == 1)
                project_minus.Enabled = false;
            else
                project_minus.Enabled = true;

            // Each item has blank text (the favorite checkbox column), then name, description, the
            // id at SubItems[3] and a marker: "1" for the all-projects group, "0" for favorites,
            // which alone start checked.
            foreach (JObject project in projects)
            {
                var newItem = new ListViewItem();

                newItem.Text = (string) project["id"];
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem {Text = (string) project["name"]});
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem {Text = (string) project["description"]});
                // The id is copied into SubItems[3] before Text is blanked, because Text is what
                // the favorite column shows.
                newItem.SubItems.Add(newItem.Text);
                newItem.Text = "";
                newItem.Group = lst_projects.Groups[1];
                newItem.SubItems.Add("1");
                newItem.Checked = false;

                this.projects.Add(newItem);
                lst_projects.Items.Add(newItem);
            }

            foreach (JObject favorite in favorites)
            {
                var newItem = new ListViewItem();

                newItem.Text = (string) favorite["id"];
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem {Text = (string) favorite["name"]});
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem {Text = (string) favorite["description"]});
                newItem.SubItems.Add(newItem.Text);
                newItem.Text = "";
                newItem.Group = lst_projects.Groups[0];
                newItem.SubItems.Add("0");
                newItem.Checked = true;

                this.projects.Add(newItem);
                lst_projects.Items.Add(newItem);
            }
        }

        /// <summary>
        /// Fills lst_subProjects and returns whether the selected project has sub-projects, which
        /// decides the project list height in ProjectQuery. When has_subprojects reads as "false",
        /// the list stays empty, which also lets btn_submit_Click accept a project without a
        /// sub-project.
        /// </summary>
        private bool SubProjectInsert(string subProjectsReply)
        {
            lst_subProjects.Items.Clear();
            subProjects.Clear();

            JObject jsonObject = JObject.Parse(subProjectsReply);
            var subprojects = new JArray();

            if ((string) jsonObject["has_subprojects"] == "false")
                return false;

            if (jsonObject["subprojects"] != null)
                subprojects = (JArray) jsonObject["subprojects"];

            foreach (JObject subproject in subprojects)
            {
                var newItem = new ListViewItem();

                newItem.Text = (string) subproject["name"];
                newItem.SubItems.Add(new ListViewItem.ListViewSubItem {Text = (string) subproject["description"]});

                lst_subProjects.Items.Add(newItem);

                subProjects.Add(newItem);
            }
            return true;
        }

        /// <summary>
        /// Marks the job as answered before closing, so FormClosing sends no job_cancel and shows
        /// no prompt, yet still clears the job id and starts the next action.
        /// </summary>
        public void JobCheckerClose()
        {
            send = true;
            Close();
        }

        /// <summary>
        /// For notifications it only starts the next action. For an unanswered job closed by the
        /// user, it asks for confirmation and sends job_cancel with the current favorites; the form
        /// stays open if the user says no or the reply is not ok. Otherwise it stops job checking
        /// and starts the next action on a new thread.
        /// </summary>
        private void PopUp_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isNotificaton)
            {
                var thread = new System.Threading.Thread(Program.StartAction);
                thread.Start();
                return;
            }

            if (!send && e.CloseReason == CloseReason.UserClosing)
            {
                if (MessageBox.Show(Program.text[40, 1], Program.text[41, 1], MessageBoxButtons.YesNo) ==
                    DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }

                // Favorites go with the cancel request too, so checkbox changes made before
                // cancelling are still sent.
                var favorites = new JArray();
                foreach (ListViewItem item in lst_projects.Items)
                    if (item.Checked)
                        favorites.Add(item.SubItems[3].Text);

                var data = new JObject();
                data.Add("op", "job_cancel");
                data.Add("job_id", printjob_id);
                if (favorites.Count > 0)
                    data.Add("favorites", favorites);

                printjob_id = string.Empty; // es darf kein check mehr gemacht werden
                if (new Daten().DatenSenden(data.ToString()) != "ok")
                {
                    e.Cancel = true;
                    MessageBox.Show(Program.text[42, 1], Program.text[43, 1]);
                    // The id is read back from the request object because the field was cleared
                    // just before sending.
                    printjob_id = (string) data["job_id"];
                    // The checker stopped on the cleared id; the open form's job is checked again.
                    new System.Threading.Thread(new JobChecker().StartJobChecker).Start(new object[] {this, printjob_id});
                    return;
                }
            }
            printjob_id = string.Empty; // es darf kein check mehr gemacht werden
            // The cleared id and the static JobChecker.doCheck flag are both set before the next
            // action starts.
            JobChecker.doCheck = false;

            var nextActionThread = new System.Threading.Thread(Program.StartAction);
            nextActionThread.Start();
        }

        /// <summary>
        /// SelectedIndexChanged also fires when the selection is removed; only an actual selection
        /// starts a sub-project query, which reads SelectedItems[0].
        /// </summary>
        private void lst_projects_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lst_projects.SelectedItems.Count > 0)
                ProjectQuery(SUBPROJECT_QUERY, "", "");
        }

        /// <summary>
        /// Keeps txt_saveJobs parseable as a 16-bit integer: anything Convert.ToInt16 rejects, such
        /// as "12a" or "40000" (above 32767), empties the box.
        /// </summary>
        private void txt_saveData_TextChanged(object sender, EventArgs e)
        {
            try
            {
                Convert.ToInt16(txt_saveJobs.Text);
            }
            catch
            {
                txt_saveJobs.Text = "";
            }
        }

        /// <summary>
        /// Requires both credential fields, then loads the project list with them. On success the
        /// search restore and credential saving match the constructor's path, and the user,
        /// project, save and submit panels all become visible.
        /// </summary>
        private void btn_sendUserData_Click(object sender, EventArgs e)
        {
            if (pnl_userData.Visible)
                if (txt_user.Text == "" || txt_pwd.Text == "")
                {
                    MessageBox.Show(Program.text[44, 1]);
                    return;
                }

            if (ProjectQuery(PROJECT_QUERY, txt_user.Text, txt_pwd.Text))
            {
                if (!string.IsNullOrEmpty(searchProject))
                {
                    dontSearchProject = true;
                    txt_projectSearch.Text = searchProject;
                }
                else if (!string.IsNullOrEmpty(searchProjectDesc))
                {
                    dontSearchProjectDesc = true;
                    txt_projectDescriptionSearch.Text = searchProjectDesc;
                }

                dontSearchSubProject = true;
                searchSubProject = string.Empty;
                dontSearchSubProjectDesc = true;
                searchSubProjectDesc = string.Empty;

                if (chk_saveUserData.Checked)
                {
                    Program.user.Username = txt_user.Text;
                    Program.user.Password = txt_pwd.Text;
                    Program.userDataSave.Checked = true;
                    Program.userDataSave.Visible = true;
                    Program.notiIco.BalloonTipText = Program.contextSaveuserdata;
                    Program.notiIco.ShowBalloonTip(10000);
                }
                else
                {
                    Program.user.Username = "";
                    Program.user.Password = "";
                }
                pnl_userData.Visible = true;
                pnl_submit.Visible = true;
                pnl_projectData.Visible = true;
                pnlSaveJobTime.Visible = true;
            }
        }

        /// <summary>
        /// Clears the placeholder when the box gets focus, with the flag stopping that clearing
        /// from running a search; any other text, such as a restored term, is left for editing.
        /// </summary>
        private void txt_projectSearch_Enter(object sender, EventArgs e)
        {
            if (txt_projectSearch.Text == Program.text[45, 1])
            {
                dontSearchProject = true;
                txt_projectSearch.Text = "";
            }
        }

        /// <summary>
        /// Same placeholder handling as the project name box.
        /// </summary>
        private void txt_projectDescriptionSearch_Enter(object sender, EventArgs e)
        {
            if (txt_projectDescriptionSearch.Text == Program.text[45, 1])
            {
                dontSearchProjectDesc = true;
                txt_projectDescriptionSearch.Text = "";
            }
        }

        /// <summary>
        /// Same placeholder handling for the sub-project name box.
        /// </summary>
        private void txt_subProjectSearch_Enter(object sender, EventArgs e)
        {
            if (txt_subProjectSearch.Text == Program.text[45, 1])
            {
                dontSearchSubProject = true;
                txt_subProjectSearch.Text = "";
            }
        }

        /// <summary>
        /// Same placeholder handling for the sub-project description box.
        /// </summary>
        private void txt_subProjectDescriptionSearch_Enter(object sender, EventArgs e)
        {
            if (txt_subProjectDescriptionSearch.Text == Program.text[45, 1])
            {
                dontSearchSubProjectDesc = true;
                txt_subProjectDescriptionSearch.Text = "";
            }
        }

        /// <summary>
        /// Job-count and minute skipping exclude each other, and both turn on credential saving,
        /// because the constructor answers skipped jobs with the stored user name and password.
        /// </summary>
        private void chk_saveJobs_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_saveJobs.Checked)
            {
                chk_saveTime.Checked = false;
                chk_saveUserData.Checked = true;
            }
        }

        /// <summary>
        /// Mirror of chk_saveJobs_CheckedChanged for the minute option.
        /// </summary>
        private void chk_saveTime_CheckedChanged(object sender, EventArgs e)
        {
            if (chk_saveTime.Checked)
            {
                chk_saveJobs.Checked = false;
                chk_saveUserData.Checked = true;
            }
        }

        /// <summary>
        /// A user edit starts a new name search from page 0. The description box is emptied under
        /// its flag, so it neither searches nor stays in the request, and the lower-cased term is
        /// stored statically for later popups. Nothing happens while Program.isAddressValid is
        /// false.
        /// </summary>
        private void txt_projectSearch_TextChanged(object sender, EventArgs e)
        {
            if (dontSearchProject)
            {
                dontSearchProject = false;
                return;
            }
            if (!Program.isAddressValid)
                return;

            lst_projects.Items.Clear();
            searchProject = txt_projectSearch.Text.ToLower();
            searchProjectDesc = string.Empty;
            if (txt_projectDescriptionSearch.Text != string.Empty)
            {
                dontSearchProjectDesc = true;
                txt_projectDescriptionSearch.Text = string.Empty;
            }
            pageProject = 0;
            ProjectQuery(PROJECT_QUERY, "", "");
        }

        /// <summary>
        /// Mirror of the name search; it also empties the sub-project list at once, because the
        /// project selection is lost.
        /// </summary>
        private void txt_projectDescriptionSearch_TextChanged(object sender, EventArgs e)
        {
            if (dontSearchProjectDesc)
            {
                dontSearchProjectDesc = false;
                return;
            }
            if (!Program.isAddressValid)
                return;

            lst_projects.Items.Clear();
            lst_subProjects.Items.Clear();
            searchProject = string.Empty;
            searchProjectDesc = txt_projectDescriptionSearch.Text.ToLower();
            if (txt_projectSearch.Text != string.Empty)
            {
                dontSearchProject = true;
                txt_projectSearch.Text = string.Empty;
            }
            pageProject = 0;
            ProjectQuery(PROJECT_QUERY, "", "");
        }

        /// <summary>
        /// Sub-project name search: it empties the description box under its flag and queries only
        /// when a project is selected, because the request carries that project's id.
        /// </summary>
        private void txt_subProject_Search_TextChanged(object sender, EventArgs e)
        {
            if (dontSearchSubProject)
            {
                dontSearchSubProject = false;
                return;
            }
            if (!Program.isAddressValid)
                return;

            lst_subProjects.Items.Clear();
            searchSubProject = txt_subProjectSearch.Text.ToLower();
            searchSubProjectDesc = string.Empty;
            if (txt_subProjectDescriptionSearch.Text != string.Empty)
            {
                dontSearchSubProjectDesc = true;
                txt_subProjectDescriptionSearch.Text = string.Empty;
            }
            if (lst_projects.SelectedItems.Count > 0)
                ProjectQuery(SUBPROJECT_QUERY, "", "");
        }

        /// <summary>
        /// Mirror of the sub-project name search for descriptions.
        /// </summary>
        private void txt_subProjectDescriptionSearch_TextChanged(object sender, EventArgs e)
        {
            if (dontSearchSubProjectDesc)
            {
                dontSearchSubProjectDesc = false;
                return;
            }
            if (!Program.isAddressValid)
                return;

            lst_subProjects.Items.Clear();
            searchSubProject = string.Empty;
            searchSubProjectDesc = txt_subProjectDescriptionSearch.Text.ToLower();
            if (txt_subProjectSearch.Text != string.Empty)
            {
                dontSearchSubProject = true;
                txt_subProjectSearch.Text = string.Empty;
            }
            if (lst_projects.SelectedItems.Count > 0)
                ProjectQuery(SUBPROJECT_QUERY, "", "");
        }

        /// <summary>
        /// Previous page, clamped at 0; ProjectInsert also disables this button on the first page.
        /// </summary>
        private void project_minus_Click(object sender, EventArgs e)
        {
            if (!Program.isAddressValid)
                return;

            lst_projects.Items.Clear();
            pageProject--;
            if (pageProject < 0)
                pageProject = 0;
            ProjectQuery(PROJECT_QUERY, "", "");
        }

        /// <summary>
        /// Next page, with no upper bound here, since ProjectInsert disables the button on the last
        /// page. Example: on "2/3" a click requests pageProject 2 and the label becomes "3/3".
        /// </summary>
        private void project_plus_Click(object sender, EventArgs e)
        {
            if (!Program.isAddressValid)
                return;

            lst_projects.Items.Clear();
            pageProject++;
            ProjectQuery(PROJECT_QUERY, "", "");
        }

        /// <summary>
        /// The message panel's button; closing goes through PopUp_FormClosing like any other close.
        /// </summary>
        private void btn_message_ok_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unchecking credential saving turns off both skip options, since automatic answers depend
        /// on stored credentials.
        /// </summary>
        private void chk_saveUserData_CheckedChanged(object sender, EventArgs e)
        {
            if (!chk_saveUserData.Checked)
            {
                chk_saveTime.Checked = false;
                chk_saveJobs.Checked = false;
            }
        }

        /// <summary>
        /// Disposes the components container, which owns notifyIcon1, before the base class
        /// disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control, wires the event handlers and sets designer captions
        /// that setText later replaces. lst_projects has checkboxes for favorites and single
        /// selection. pnl_userData, pnl_projectData and pnl_message all start at Top 66, so panel
        /// visibility decides what the user sees. Layout stays suspended while children are added
        /// and resumes at the end.
        /// </summary>
        public void InitializeComponent()
        {
            components = new Container();
            var componentResourceManager = new ComponentResourceManager(typeof (PopUp));
            lbl_docName = new Label();
            btn_submit = new Button();
            pnl_submit = new Panel();
            chk_teamprint = new CheckBox();
            btn_cancel = new Button();
            pnl_jobInfo = new Panel();
            lbl_costs = new Label();
            lbl_pages = new Label();
            pictureBox1 = new PictureBox();
            pnl_userData = new Panel();
            pnl_password = new Panel();
            txt_pwd = new TextBox();
            lbl_password = new Label();
            btn_sendUserData = new Button();
            chk_saveUserData = new CheckBox();
            txt_user = new TextBox();
            lbl_user = new Label();
            pnlSaveJobTime = new Panel();
            lbl_saveTime = new Label();
            chk_saveTime = new CheckBox();
            txt_saveTime = new TextBox();
            lbl_saveJobs = new Label();
            chk_saveJobs = new CheckBox();
            txt_saveJobs = new TextBox();
            notifyIcon1 = new NotifyIcon(components);
            txt_subProjectDescriptionSearch = new TextBox();
            lbl_subProjectDescription = new Label();
            lbl_subProjectName = new Label();
            lbl_projectName = new Label();
            lst_subProjects = new ListView();
            subProjects_name = new ColumnHeader();
            subProjects_description = new ColumnHeader();
            txt_projectSearch = new TextBox();
            txt_subProjectSearch = new TextBox();
            lst_projects = new ListView();
            favorite = new ColumnHeader();
            projects_name = new ColumnHeader();
            projects_description = new ColumnHeader();
            lbl_projectDescription = new Label();
            txt_projectDescriptionSearch = new TextBox();
            pnl_projectData = new Panel();
            lbl_project_page = new Label();
            project_plus = new Button();
            project_minus = new Button();
            pnl_message = new Panel();
            btn_message_cancel = new Button();
            lbl_message = new Label();
            pnl_submit.SuspendLayout();
            pnl_jobInfo.SuspendLayout();
            ((ISupportInitialize) pictureBox1).BeginInit();
            pnl_userData.SuspendLayout();
            pnl_password.SuspendLayout();
            pnlSaveJobTime.SuspendLayout();
            pnl_projectData.SuspendLayout();
            pnl_message.SuspendLayout();
            SuspendLayout();
            lbl_docName.AutoSize = true;
            lbl_docName.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lbl_docName.Location = new Point(12, 7);
            lbl_docName.Name = "lbl_docName";
            lbl_docName.Size = new Size(41, 13);
            lbl_docName.TabIndex = 102;
            lbl_docName.Text = "label1";
            btn_submit.Location = new Point(469, 7);
            btn_submit.Name = "btn_submit";
            btn_submit.Size = new Size(75, 23);
            btn_submit.TabIndex = 24;
            btn_submit.Text = "Senden";
            btn_submit.UseVisualStyleBackColor = true;
            btn_submit.Click += btn_submit_Click;
            pnl_submit.BackColor = Color.FromArgb(215, 228, 242);
            pnl_submit.Controls.Add(chk_teamprint);
            pnl_submit.Controls.Add(btn_cancel);
            pnl_submit.Controls.Add(btn_submit);
            pnl_submit.Location = new Point(12, 529);
            pnl_submit.Name = "pnl_submit";
            pnl_submit.Size = new Size(561, 36);
            pnl_submit.TabIndex = 109;
            chk_teamprint.AutoSize = true;
            chk_teamprint.Location = new Point(15, 11);
            chk_teamprint.Name = "chk_teamprint";
            chk_teamprint.Size = new Size(223, 17);
            chk_teamprint.TabIndex = 25;
            chk_teamprint.Text = "Druckjob nur für mich sichtbar (Teamprint)";
            chk_teamprint.UseVisualStyleBackColor = true;
            btn_cancel.Location = new Point(388, 7);
            btn_cancel.Name = "btn_cancel";
            btn_cancel.Size = new Size(75, 23);
            btn_cancel.TabIndex = 23;
            btn_cancel.Text = "Abbrechen";
            btn_cancel.UseVisualStyleBackColor = true;
            btn_cancel.Click += btn_cancel_Click;
            pnl_jobInfo.BackColor = Color.FromArgb(215, 228, 242);
            pnl_jobInfo.Controls.Add(lbl_costs);
            pnl_jobInfo.Controls.Add(lbl_pages);
            pnl_jobInfo.Controls.Add(pictureBox1);
            pnl_jobInfo.Controls.Add(lbl_docName);
            pnl_jobInfo.Location = new Point(12, 12);
            pnl_jobInfo.Name = "pnl_jobInfo";
            pnl_jobInfo.Size = new Size(561, 48);
            pnl_jobInfo.TabIndex = 105;
            lbl_costs.AutoSize = true;
            lbl_costs.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lbl_costs.Location = new Point(213, 27);
            lbl_costs.Name = "lbl_costs";
            lbl_costs.Size = new Size(35, 13);
            lbl_costs.TabIndex = 104;
            lbl_costs.Text = "label1";
            lbl_pages.AutoSize = true;
            lbl_pages.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            lbl_pages.Location = new Point(12, 27);
            lbl_pages.Name = "lbl_pages";
            lbl_pages.Size = new Size(35, 13);
            lbl_pages.TabIndex = 103;
            lbl_pages.Text = "label1";
            pictureBox1.Image = Program.Product.ProductLogo;
            pictureBox1.Location = new Point(456, 5);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(96, 39);
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.TabIndex = 2;
            pictureBox1.TabStop = false;
            pnl_userData.BackColor = Color.FromArgb(215, 228, 242);
            pnl_userData.Controls.Add(pnl_password);
            pnl_userData.Controls.Add(btn_sendUserData);
            pnl_userData.Controls.Add(chk_saveUserData);
            pnl_userData.Controls.Add(txt_user);
            pnl_userData.Controls.Add(lbl_user);
            pnl_userData.Location = new Point(12, 66);
            pnl_userData.Name = "pnl_userData";
            pnl_userData.Size = new Size(561, 74);
            pnl_userData.TabIndex = 106;
            pnl_password.Controls.Add(txt_pwd);
            pnl_password.Controls.Add(lbl_password);
            pnl_password.Location = new Point(216, 3);
            pnl_password.Name = "pnl_password";
            pnl_password.Size = new Size(197, 26);
            pnl_password.TabIndex = 2;
            txt_pwd.Location = new Point(54, 6);
            txt_pwd.Name = "txt_pwd";
            txt_pwd.PasswordChar = '*';
            txt_pwd.Size = new Size(140, 20);
            txt_pwd.TabIndex = 2;
            lbl_password.AutoSize = true;
            lbl_password.Location = new Point(-3, 9);
            lbl_password.Name = "lbl_password";
            lbl_password.Size = new Size(53, 13);
            lbl_password.TabIndex = 5;
            lbl_password.Text = "Passwort:";
            btn_sendUserData.Location = new Point(408, 44);
            btn_sendUserData.Name = "btn_sendUserData";
            btn_sendUserData.Size = new Size(148, 23);
            btn_sendUserData.TabIndex = 4;
            btn_sendUserData.Text = "Benutzerdaten senden";
            btn_sendUserData.UseVisualStyleBackColor = true;
            btn_sendUserData.Click += btn_sendUserData_Click;
            chk_saveUserData.AutoSize = true;
            chk_saveUserData.Location = new Point(450, 11);
            chk_saveUserData.Name = "chk_saveUserData";
            chk_saveUserData.Size = new Size(104, 17);
            chk_saveUserData.TabIndex = 3;
            chk_saveUserData.Text = "Daten speichern";
            chk_saveUserData.UseVisualStyleBackColor = true;
            chk_saveUserData.CheckedChanged += chk_saveUserData_CheckedChanged;
            txt_user.Location = new Point(60, 9);
            txt_user.Name = "txt_user";
            txt_user.Size = new Size(140, 20);
            txt_user.TabIndex = 1;
            lbl_user.AutoSize = true;
            lbl_user.Location = new Point(8, 12);
            lbl_user.Name = "lbl_user";
            lbl_user.Size = new Size(52, 13);
            lbl_user.TabIndex = 6;
            lbl_user.Text = "Benutzer:";
            pnlSaveJobTime.BackColor = Color.FromArgb(215, 228, 242);
            pnlSaveJobTime.Controls.Add(lbl_saveTime);
            pnlSaveJobTime.Controls.Add(chk_saveTime);
            pnlSaveJobTime.Controls.Add(txt_saveTime);
            pnlSaveJobTime.Controls.Add(lbl_saveJobs);
            pnlSaveJobTime.Controls.Add(chk_saveJobs);
            pnlSaveJobTime.Controls.Add(txt_saveJobs);
            pnlSaveJobTime.Location = new Point(12, 458);
            pnlSaveJobTime.Name = "pnlSaveJobTime";
            pnlSaveJobTime.Size = new Size(561, 65);
            pnlSaveJobTime.TabIndex = 110;
            lbl_saveTime.AutoSize = true;
            lbl_saveTime.Location = new Point(201, 36);
            lbl_saveTime.Name = "lbl_saveTime";
            lbl_saveTime.Size = new Size(120, 13);
            lbl_saveTime.TabIndex = 13;
            lbl_saveTime.Text = "Minuten nicht anzeigen.";
            chk_saveTime.AutoSize = true;
            chk_saveTime.Location = new Point(15, 35);
            chk_saveTime.Name = "chk_saveTime";
            chk_saveTime.Size = new Size(138, 17);
            chk_saveTime.TabIndex = 13;
            chk_saveTime.Text = "PopUp für die nächsten";
            chk_saveTime.UseVisualStyleBackColor = true;
            chk_saveTime.CheckedChanged += chk_saveTime_CheckedChanged;
            txt_saveTime.Location = new Point(159, 33);
            txt_saveTime.Name = "txt_saveTime";
            txt_saveTime.Size = new Size(29, 20);
            txt_saveTime.TabIndex = 12;
            lbl_saveJobs.AutoSize = true;
            lbl_saveJobs.Location = new Point(201, 14);
            lbl_saveJobs.Name = "lbl_saveJobs";
            lbl_saveJobs.Size = new Size(104, 13);
            lbl_saveJobs.TabIndex = 13;
            lbl_saveJobs.Text = "Jobs nicht anzeigen.";
            chk_saveJobs.AutoSize = true;
            chk_saveJobs.Location = new Point(15, 13);
            chk_saveJobs.Name = "chk_saveJobs";
            chk_saveJobs.Size = new Size(138, 17);
            chk_saveJobs.TabIndex = 14;
            chk_saveJobs.Text = "PopUp für die nächsten";
            chk_saveJobs.UseVisualStyleBackColor = true;
            chk_saveJobs.CheckedChanged += chk_saveJobs_CheckedChanged;
            txt_saveJobs.Location = new Point(159, 11);
            txt_saveJobs.Name = "txt_saveJobs";
            txt_saveJobs.Size = new Size(29, 20);
            txt_saveJobs.TabIndex = 12;
            notifyIcon1.Text = "notifyIcon1";
            notifyIcon1.Visible = true;
            txt_subProjectDescriptionSearch.Location = new Point(294, 201);
            txt_subProjectDescriptionSearch.Name = "txt_subProjectDescriptionSearch";
            txt_subProjectDescriptionSearch.Size = new Size(87, 20);
            txt_subProjectDescriptionSearch.TabIndex = 19;
            txt_subProjectDescriptionSearch.Text = "Suche...";
            txt_subProjectDescriptionSearch.TextChanged += txt_subProjectDescriptionSearch_TextChanged;
            txt_subProjectDescriptionSearch.Enter += txt_subProjectDescriptionSearch_Enter;
            lbl_subProjectDescription.AutoSize = true;
            lbl_subProjectDescription.Location = new Point(213, 205);
            lbl_subProjectDescription.Name = "lbl_subProjectDescription";
            lbl_subProjectDescription.Size = new Size(75, 13);
            lbl_subProjectDescription.TabIndex = 18;
            lbl_subProjectDescription.Text = "Beschreibung:";
            lbl_subProjectName.AutoSize = true;
            lbl_subProjectName.Location = new Point(17, 205);
            lbl_subProjectName.Name = "lbl_subProjectName";
            lbl_subProjectName.Size = new Size(74, 13);
            lbl_subProjectName.TabIndex = 10;
            lbl_subProjectName.Text = "Unterprojekte:";
            lbl_projectName.AutoSize = true;
            lbl_projectName.Location = new Point(17, 13);
            lbl_projectName.Name = "lbl_projectName";
            lbl_projectName.Size = new Size(49, 13);
            lbl_projectName.TabIndex = 11;
            lbl_projectName.Text = "Projekte:";
            lst_subProjects.BorderStyle = BorderStyle.None;
            lst_subProjects.Columns.AddRange(new[] {subProjects_name, subProjects_description});
            lst_subProjects.Cursor = Cursors.Hand;
            lst_subProjects.FullRowSelect = true;
            lst_subProjects.Location = new Point(15, 226);
            lst_subProjects.MultiSelect = false;
            lst_subProjects.Name = "lst_subProjects";
            lst_subProjects.Size = new Size(529, 140);
            lst_subProjects.TabIndex = 13;
            lst_subProjects.UseCompatibleStateImageBehavior = false;
            lst_subProjects.View = View.Details;
            subProjects_name.Text = "Name";
            subProjects_name.Width = 200;
            subProjects_description.Text = "Beschreibung";
            subProjects_description.Width = 300;
            txt_projectSearch.Location = new Point(92, 9);
            txt_projectSearch.Name = "txt_projectSearch";
            txt_projectSearch.Size = new Size(87, 20);
            txt_projectSearch.TabIndex = 14;
            txt_projectSearch.Text = "Suche...";
            txt_projectSearch.TextChanged += txt_projectSearch_TextChanged;
            txt_projectSearch.Enter += txt_projectSearch_Enter;
            txt_subProjectSearch.Location = new Point(92, 201);
            txt_subProjectSearch.Name = "txt_subProjectSearch";
            txt_subProjectSearch.Size = new Size(87, 20);
            txt_subProjectSearch.TabIndex = 15;
            txt_subProjectSearch.Text = "Suche...";
            txt_subProjectSearch.TextChanged += txt_subProject_Search_TextChanged;
            txt_subProjectSearch.Enter += txt_subProjectSearch_Enter;
            lst_projects.Activation = ItemActivation.OneClick;
            lst_projects.BorderStyle = BorderStyle.None;
            lst_projects.CheckBoxes = true;
            lst_projects.Columns.AddRange(new[] {favorite, projects_name, projects_description});
            lst_projects.Cursor = Cursors.Hand;
            lst_projects.FullRowSelect = true;
            lst_projects.HideSelection = false;
            lst_projects.Location = new Point(15, 35);
            lst_projects.MultiSelect = false;
            lst_projects.Name = "lst_projects";
            lst_projects.Size = new Size(529, 140);
            lst_projects.TabIndex = 12;
            lst_projects.UseCompatibleStateImageBehavior = false;
            lst_projects.View = View.Details;
            lst_projects.SelectedIndexChanged += lst_projects_SelectedIndexChanged;
            favorite.Text = "Favorit";
            favorite.Width = 58;
            projects_name.Text = "Name";
            projects_name.Width = 160;
            projects_description.Text = "Beschreibung";
            projects_description.Width = 280;
            lbl_projectDescription.AutoSize = true;
            lbl_projectDescription.Location = new Point(213, 13);
            lbl_projectDescription.Name = "lbl_projectDescription";
            lbl_projectDescription.Size = new Size(75, 13);
            lbl_projectDescription.TabIndex = 16;
            lbl_projectDescription.Text = "Beschreibung:";
            txt_projectDescriptionSearch.Location = new Point(294, 9);
            txt_projectDescriptionSearch.Name = "txt_projectDescriptionSearch";
            txt_projectDescriptionSearch.Size = new Size(87, 20);
            txt_projectDescriptionSearch.TabIndex = 17;
            txt_projectDescriptionSearch.Text = "Suche...";
            txt_projectDescriptionSearch.TextChanged += txt_projectDescriptionSearch_TextChanged;
            txt_projectDescriptionSearch.Enter += txt_projectDescriptionSearch_Enter;
            pnl_projectData.BackColor = Color.FromArgb(215, 228, 242);
            pnl_projectData.Controls.Add(lbl_project_page);
            pnl_projectData.Controls.Add(project_plus);
            pnl_projectData.Controls.Add(project_minus);
            pnl_projectData.Controls.Add(txt_projectDescriptionSearch);
            pnl_projectData.Controls.Add(lbl_projectDescription);
            pnl_projectData.Controls.Add(lst_projects);
            pnl_projectData.Controls.Add(txt_subProjectSearch);
            pnl_projectData.Controls.Add(txt_projectSearch);
            pnl_projectData.Controls.Add(lst_subProjects);
            pnl_projectData.Controls.Add(lbl_projectName);
            pnl_projectData.Controls.Add(lbl_subProjectName);
            pnl_projectData.Controls.Add(lbl_subProjectDescription);
            pnl_projectData.Controls.Add(txt_subProjectDescriptionSearch);
            pnl_projectData.Location = new Point(12, 66);
            pnl_projectData.Name = "pnl_projectData";
            pnl_projectData.Size = new Size(561, 386);
            pnl_projectData.TabIndex = 107;
            lbl_project_page.Location = new Point(457, 13);
            lbl_project_page.Name = "lbl_project_page";
            lbl_project_page.Size = new Size(60, 13);
            lbl_project_page.TabIndex = 22;
            lbl_project_page.Text = "lbl_project_page";
            lbl_project_page.TextAlign = ContentAlignment.TopCenter;
            project_plus.Location = new Point(521, 7);
            project_plus.Name = "project_plus";
            project_plus.Size = new Size(23, 23);
            project_plus.TabIndex = 21;
            project_plus.Text = ">";
            project_plus.UseVisualStyleBackColor = true;
            project_plus.Click += project_plus_Click;
            project_minus.Location = new Point(430, 7);
            project_minus.Name = "project_minus";
            project_minus.Size = new Size(23, 23);
            project_minus.TabIndex = 20;
            project_minus.Text = "<";
            project_minus.UseVisualStyleBackColor = true;
            project_minus.Click += project_minus_Click;
            pnl_message.BackColor = Color.FromArgb(215, 228, 242);
            pnl_message.Controls.Add(btn_message_cancel);
            pnl_message.Controls.Add(lbl_message);
            pnl_message.Location = new Point(12, 66);
            pnl_message.Name = "pnl_message";
            pnl_message.Size = new Size(561, 113);
            pnl_message.TabIndex = 111;
            btn_message_cancel.Location = new Point(430, 80);
            btn_message_cancel.Name = "btn_message_cancel";
            btn_message_cancel.Size = new Size(114, 23);
            btn_message_cancel.TabIndex = 26;
            btn_message_cancel.Text = "Job abbrechen";
            btn_message_cancel.UseVisualStyleBackColor = true;
            btn_message_cancel.Click += btn_message_ok_Click;
            lbl_message.AutoSize = true;
            lbl_message.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lbl_message.Location = new Point(12, 12);
            lbl_message.MaximumSize = new Size(517, 0);
            lbl_message.Name = "lbl_message";
            lbl_message.Size = new Size(76, 13);
            lbl_message.TabIndex = 15;
            lbl_message.Text = "lbl_message";
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(585, 577);
            Controls.Add(pnl_message);
            Controls.Add(pnlSaveJobTime);
            Controls.Add(pnl_projectData);
            Controls.Add(pnl_userData);
            Controls.Add(pnl_jobInfo);
            Controls.Add(pnl_submit);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = Program.Product.TaskbarIcon;
            Name = "PopUp";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "bririTo";
            TopMost = true;
            FormClosing += PopUp_FormClosing;
            pnl_submit.ResumeLayout(false);
            pnl_submit.PerformLayout();
            pnl_jobInfo.ResumeLayout(false);
            pnl_jobInfo.PerformLayout();
            ((ISupportInitialize) pictureBox1).EndInit();
            pnl_userData.ResumeLayout(false);
            pnl_userData.PerformLayout();
            pnl_password.ResumeLayout(false);
            pnl_password.PerformLayout();
            pnlSaveJobTime.ResumeLayout(false);
            pnlSaveJobTime.PerformLayout();
            pnl_projectData.ResumeLayout(false);
            pnl_projectData.PerformLayout();
            pnl_message.ResumeLayout(false);
            pnl_message.PerformLayout();
            ResumeLayout(false);
        }
    }
}
