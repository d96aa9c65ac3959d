using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EF.PrintClient;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.Popup;
using quaravan.ToolBox.Misc;
using Xunit;
using Dialog = EF.PrintClient.PopUp;

namespace PopUp.Tests
{
    /// <summary>
    /// Sets up what Program.Main sets up (info window, tray icon, menu entries) on a UI thread with
    /// its own message loop, and points the client at the loopback popup server.
    /// </summary>
    public sealed class ClientFixture : IDisposable
    {
        public readonly LoopbackPopupServer Server = new LoopbackPopupServer();

        public ClientFixture()
        {
            var ready = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                Program.notiIco = new NotifyIcon { Icon = Program.Product.TaskbarIcon, BalloonTipTitle = "Print pop-up" };
                Program.jobTimeSave = new MenuItem();
                Program.userDataSave = new MenuItem();
                Program.infoFenster = new Info();
                Program.infoFenster.ShowInfoFenster();
                Program.infoFenster.HideInfoFenster();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ready.Wait(30000));
            Program.argsServerIP = "127.0.0.1";
            Program.argsServerPort = Server.Port;
            Program.language = "en";
            Program.user.WindowsIdentity = "alice";
            Program.user.MachineName = "PC1";
            Server.Answer = r => (string)r["op"] == "text_request" ? Texts.ToString() : "no_new_data";
            Assert.True(Text.TextAbfragen());
        }

        public static readonly JObject Texts = new JObject
        {
            { "popup.gui.popup.controls.btn_submit", "OK" },
            { "popup.gui.popup.controls.lbl_pages", "pages" },
            { "popup.status.noconnection", "offline" },
            { "popup.status.connection", "online" },
            { "popup.notify.context.info", "About" },
            { "popup.notify.context.exit", "Quit" },
            { "popup.notify.context.savejobs", "Skip {0} jobs" },
            { "popup.notify.context.saveuserdata", "Don't ask again" },
            { "popup.notify.balloon.title", "Print pop-up" },
        };

        public T OnUi<T>(Func<T> f)
        {
            return (T)Program.infoFenster.Invoke(f);
        }

        /// <summary>The open job dialogs, read on the UI thread.</summary>
        internal Dialog[] Dialogs()
        {
            return OnUi(() => Application.OpenForms.OfType<Dialog>().Where(d => d.Visible).ToArray());
        }

        public void Dispose()
        {
            Server.Answer = r => "no_new_data";
            Program.infoFenster.BeginInvoke(new MethodInvoker(Application.ExitThread));
            Server.Dispose();
        }
    }

    public class PopUpClientTests : IClassFixture<ClientFixture>
    {
        private readonly ClientFixture f;
        private readonly LoopbackPopupServer server;

        public PopUpClientTests(ClientFixture fixture)
        {
            f = fixture;
            server = fixture.Server;
        }

        /// <summary>Serves the job once to whoever asks (the test or a poll the client left running).</summary>
        private void ServeJobOnce(JObject job, Func<JObject, string> other)
        {
            int served = 0;
            server.Answer = r =>
            {
                if ((string)r["op"] == "status_request")
                    return Interlocked.Exchange(ref served, 1) == 0 ? job.ToString() : "no_new_data";
                return other(r);
            };
        }

        [Fact]
        public void TextRequest_FillsTheMenuTextsInTheClientsLanguage()
        {
            server.Answer = r => (string)r["op"] == "text_request" ? ClientFixture.Texts.ToString() : "no_new_data";
            Program.contextExit = "Exit";

            Assert.True(Text.TextAbfragen());

            JObject request = server.Next("text_request");
            Assert.Equal("en", (string)request["lang"]);
            Assert.Equal("Quit", Program.contextExit);
            Assert.Equal("About", Program.contextInfo);
            Assert.Equal("online", Program.connection);
            Assert.Equal("OK", Program.text[0, 1]);
        }

        [Fact]
        public void StatusRequest_OpensTheJobDialog_AndTheAnswerCarriesTheUsersChoice()
        {
            var job = new JObject
            {
                { "job_id", "J1" }, { "doc_name", "report.pdf" }, { "pages", 3 }, { "copies", 2 },
                { "teamprint_private", true }, { "popup_type", "Confirmation" },
            };
            ServeJobOnce(job, r => "ok");

            Status.StatusAbfragen();

            JObject status = server.Next("status_request");
            Assert.Equal("alice", (string)status["windows_identy"]);
            Assert.Equal("PC1", (string)status["machine_name"]);
            Dialog dialog = WaitFor(() => f.Dialogs().FirstOrDefault(d => d.printjob_id == "J1"));
            Assert.NotNull(dialog);
            Assert.Equal("report.pdf", f.OnUi(() => dialog.lbl_docName.Text));
            Assert.Equal("2 x 3 pages", f.OnUi(() => dialog.lbl_pages.Text));
            Assert.NotNull(server.Next("job_check"));

            f.OnUi(() =>
            {
                Control<CheckBox>(dialog, "chk_teamprint").Checked = true;
                Control<Button>(dialog, "btn_submit").PerformClick();
                return 0;
            });

            JObject answer = server.Next("job_answer");
            Assert.NotNull(answer);
            Assert.Equal("J1", (string)answer["job_id"]);
            Assert.True((bool)answer["chk_teamprint_private"]);
            Assert.NotNull(WaitFor(() => f.Dialogs().Contains(dialog) ? null : "closed"));
        }

        [Fact]
        public void JobCheck_ClosesTheDialog_WhenTheJobIsHandledElsewhere()
        {
            var job = new JObject
            {
                { "job_id", "J3" }, { "doc_name", "slides.pdf" }, { "pages", 5 }, { "copies", 1 },
                { "teamprint_private", false }, { "popup_type", "Confirmation" },
            };
            bool handledElsewhere = false;
            ServeJobOnce(job, r => (string)r["op"] == "job_check" && handledElsewhere ? "The job was printed at another device." : "ok");

            Status.StatusAbfragen();
            Dialog dialog = WaitFor(() => f.Dialogs().FirstOrDefault(d => d.printjob_id == "J3"));
            Assert.NotNull(dialog);
            Assert.Equal("J3", (string)server.Next("job_check")["job_id"]);

            handledElsewhere = true;

            Assert.NotNull(WaitFor(() => f.Dialogs().Contains(dialog) ? null : "closed"));
            Assert.Equal("The job was printed at another device.", f.OnUi(() => Program.notiIco.BalloonTipText));
            Assert.Null(server.Next("job_cancel", 1000));
        }

        [Fact]
        public void SavedChoice_AnswersTheNextJobWithoutTheDialog_AndCountsDown()
        {
            Program.user.SaveJobs = 2;
            Program.user.ProjectId = "P7";
            Program.user.SubProject = "S1";
            var job = new JObject
            {
                { "job_id", "J2" }, { "doc_name", "memo.txt" }, { "pages", 1 }, { "copies", 1 },
                { "teamprint_private", false }, { "popup_type", "Project" },
            };
            try
            {
                ServeJobOnce(job, r => "ok");

                Status.StatusAbfragen();

                JObject answer = server.Next("job_answer");
                Assert.NotNull(answer);
                Assert.Equal("J2", (string)answer["job_id"]);
                Assert.Equal("P7", (string)answer["project_id"]);
                Assert.Equal("S1", (string)answer["subproject"]);
                Assert.NotNull(WaitFor(() => Program.user.SaveJobs == 1 ? "counted" : null));
                Assert.Empty(f.Dialogs().Where(d => d.printjob_id == "J2"));
            }
            finally
            {
                Program.user.SaveJobs = 0;
            }
        }

        [Fact]
        public void UsernamePasswordJob_SendsTheEnteredCredentials_AndRemembersThemWhenAsked()
        {
            var job = new JObject
            {
                { "job_id", "J6" }, { "doc_name", "shared.pdf" }, { "pages", 1 }, { "copies", 1 },
                { "teamprint_private", false }, { "popup_type", "UsernamePassword" },
            };
            ServeJobOnce(job, r => "ok");
            try
            {
                Status.StatusAbfragen();
                Dialog dialog = WaitFor(() => f.Dialogs().FirstOrDefault(d => d.printjob_id == "J6"));
                Assert.NotNull(dialog);
                f.OnUi(() =>
                {
                    Control<TextBox>(dialog, "txt_user").Text = "bob";
                    Control<TextBox>(dialog, "txt_pwd").Text = "s3cret";
                    Control<CheckBox>(dialog, "chk_saveUserData").Checked = true;
                    Control<Button>(dialog, "btn_submit").PerformClick();
                    return 0;
                });

                JObject answer = server.Next("job_answer");
                Assert.NotNull(answer);
                Assert.Equal("bob", (string)answer["username"]);
                Assert.Equal("s3cret", (string)answer["password"]);
                Assert.Equal("bob", Program.user.Username);
                Assert.Equal("s3cret", Program.user.Password);
            }
            finally
            {
                Program.user.Username = "";
                Program.user.Password = "";
            }
        }

        [Fact]
        public void ProjectJob_ListsTheProjectsAndSubprojects_AndTheAnswerCarriesTheChosenOnes()
        {
            var job = new JObject
            {
                { "job_id", "J5" }, { "doc_name", "plan.dwg" }, { "pages", 2 }, { "copies", 1 },
                { "teamprint_private", false }, { "popup_type", "Project" },
            };
            var projects = new JObject
            {
                { "projects", new JArray { new JObject { { "id", "P1" }, { "name", "Alpha" }, { "description", "first" } }, new JObject { { "id", "P2" }, { "name", "Beta" }, { "description", "second" } } } },
                { "project_count", 2 }, { "project_per_page", 20 },
            };
            var subprojects = new JObject { { "has_subprojects", "true" }, { "subprojects", new JArray { new JObject { { "name", "B-1" }, { "description", "one" } } } } };
            ServeJobOnce(job, r =>
                (string)r["op"] == "project_query" ? projects.ToString()
                : (string)r["op"] == "subproject_query" ? ((string)r["project_id"] == "P2" ? subprojects.ToString() : new JObject { { "has_subprojects", "false" } }.ToString())
                : "ok");

            Status.StatusAbfragen();
            Dialog dialog = WaitFor(() => f.Dialogs().FirstOrDefault(d => d.printjob_id == "J5"));
            Assert.NotNull(dialog);
            Assert.Equal("J5", (string)server.Next("project_query")["job_id"]);
            var list = Control<ListView>(dialog, "lst_projects");
            Assert.Equal(new[] { "Alpha", "Beta" }, f.OnUi(() => list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray()));

            f.OnUi(() => { list.Items.Cast<ListViewItem>().Single(i => i.SubItems[3].Text == "P2").Selected = true; return 0; });
            Assert.Equal("P2", (string)server.Next("subproject_query")["project_id"]);
            var sub = Control<ListView>(dialog, "lst_subProjects");
            f.OnUi(() =>
            {
                sub.Items[0].Selected = true;
                Control<Button>(dialog, "btn_submit").PerformClick();
                return 0;
            });

            JObject answer = server.Next("job_answer");
            Assert.NotNull(answer);
            Assert.Equal("P2", (string)answer["project_id"]);
            Assert.Equal("B-1", (string)answer["subproject"]);
            Assert.NotNull(WaitFor(() => f.Dialogs().Contains(dialog) ? null : "closed"));
        }

        [Fact]
        public void ProjectJob_SubprojectSearchTypedBeforeAProjectIsChosen_GoesWithTheProjectsSubprojectQuery()
        {
            var job = new JObject
            {
                { "job_id", "J8" }, { "doc_name", "site.dwg" }, { "pages", 1 }, { "copies", 1 },
                { "teamprint_private", false }, { "popup_type", "Project" },
            };
            var projects = new JObject
            {
                { "projects", new JArray { new JObject { { "id", "P1" }, { "name", "Alpha" }, { "description", "first" } }, new JObject { { "id", "P2" }, { "name", "Beta" }, { "description", "second" } } } },
                { "project_count", 2 }, { "project_per_page", 20 },
            };
            var subprojects = new JObject { { "has_subprojects", "true" }, { "subprojects", new JArray { new JObject { { "name", "B-1" }, { "description", "one" } } } } };
            ServeJobOnce(job, r =>
                (string)r["op"] == "project_query" ? projects.ToString()
                : (string)r["op"] == "subproject_query" ? subprojects.ToString()
                : "ok");
            bool addressValid = Program.isAddressValid;
            Program.isAddressValid = true; // as after a start with -ip=
            Dialog dialog = null;
            try
            {
                Status.StatusAbfragen();
                dialog = WaitFor(() => f.Dialogs().FirstOrDefault(d => d.printjob_id == "J8"));
                Assert.NotNull(dialog);
                Assert.NotNull(server.Next("project_query"));

                f.OnUi(() =>
                {
                    var search = Control<TextBox>(dialog, "txt_subProjectSearch");
                    search.Text = "b"; // typed key by key
                    search.Text = "b-";
                    return 0;
                });
                var list = Control<ListView>(dialog, "lst_projects");
                f.OnUi(() => { list.Items.Cast<ListViewItem>().Single(i => i.SubItems[3].Text == "P2").Selected = true; return 0; });

                JObject query = server.Next("subproject_query");
                Assert.NotNull(query);
                Assert.Equal("P2", (string)query["project_id"]);
                Assert.Equal("b-", (string)query["search_subproject"]);
                f.OnUi(() =>
                {
                    Control<ListView>(dialog, "lst_subProjects").Items[0].Selected = true;
                    Control<Button>(dialog, "btn_submit").PerformClick();
                    return 0;
                });
                Assert.Equal("B-1", (string)server.Next("job_answer")["subproject"]);
                Assert.NotNull(WaitFor(() => f.Dialogs().Contains(dialog) ? null : "closed"));
            }
            finally
            {
                Program.isAddressValid = addressValid;
                if (dialog != null && f.Dialogs().Contains(dialog))
                {
                    // no dialog or job check of this one left for the other tests
                    f.OnUi(() => { dialog.JobCheckerClose(); return 0; });
                    Thread.Sleep(1500);
                    while (server.Requests.TryTake(out JObject _)) { }
                }
            }
        }

        /// <summary>The program itself, started as a user starts it: options from "bririTo Popup.ini", the command line before them.</summary>
        [Fact]
        public void Program_StartsWithTheOptionsOfItsIniFileAndCommandLine_AndPollsTheServer()
        {
            string exe = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(exe, "out", "bin", "bririTo PopUp.exe")))
                exe = Path.GetDirectoryName(exe.TrimEnd('/'));
            exe = Path.Combine(exe, "out", "bin", "bririTo PopUp.exe");
            string dir = Path.Combine(Path.GetTempPath(), "popup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var own = new LoopbackPopupServer()) // the in-process client of the other tests polls the fixture's
            {
                File.WriteAllLines(Path.Combine(dir, "bririTo Popup.ini"), new[] { "ip=127.0.0.2", "lang=de", "port=" + own.Port });
                own.Answer = r => (string)r["op"] == "text_request" ? ClientFixture.Texts.ToString() : "no_new_data";

                var start = new ProcessStartInfo("mono", "\"" + exe + "\" -ip=127.0.0.1") { WorkingDirectory = dir, UseShellExecute = false };
                using (var program = Process.Start(start))
                {
                    try
                    {
                        JObject text = own.Next("text_request", 20000);
                        Assert.NotNull(text);
                        Assert.Equal("de", (string)text["lang"]);
                        JObject status = own.Next("status_request", 20000);
                        Assert.NotNull(status);
                        Assert.Equal(Environment.MachineName, (string)status["machine_name"]);
                    }
                    finally
                    {
                        program.Kill();
                        program.WaitForExit(10000);
                        Directory.Delete(dir, true);
                    }
                }
            }
        }

        [Fact]
        public void TheDataManagersPopupServer_SendsTextsAndThePendingJobOfTheUser_AndTakesTheAnswer()
        {
            var config = Core.Tests.TestConfigFactory.Register();
            int port = LoopbackPopupServer.FreePort();
            config.Values["PopUpPort"] = port;
            config.Values["PopupActivated"] = 1;
            config.Values["PopupFindPrintJobsByUsernameNew"] = 1;
            string askedFor = null;
            var user = new Core.Tests.Fake<IUser>().Set("Name", "alice").Object;
            var job = new Core.Tests.Fake<IJob>().Set("JobId", "J42").Set("DocumentName", "budget.xlsx").Set("Pages", 4).Set("Copies", 1)
                .Set("PopupType", PopupType.Confirmation).Object;
            var users = new Core.Tests.Fake<IUserFactory>()
                .On("FindByNameOrAliasOrUpn", a => { askedFor = (string)a[0]; return user; }).On("FindByOID", a => user);
            var jobs = new Core.Tests.Fake<IJobFactory>()
                .On("FindOneForPopup", a => a[0] == user && job.PopupType == PopupType.Confirmation ? job : null).On("FindByJobId", a => (string)a[0] == "J42" ? job : null);
            DataBase.RegisterFactories(null, null, null, null, null, null, null, null, null, null, null, null, jobs.Object, null, null, null, null, null, null, null,
                null, null, null, null, users.Object, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            var popupServer = PopupServerTcp.GetInstance();
            popupServer.Start();
            Program.argsServerPort = port;
            try
            {
                // the server's listener thread comes up a little after Start
                Assert.NotNull(WaitFor(() => Text.TextAbfragen() ? "texts" : null));
                Assert.Equal(quaravan.Core.Misc.Text.GetText("popup.status.connection", (Lang)"en"), Program.connection);

                Status.StatusAbfragen();
                Dialog dialog = WaitFor(() => f.Dialogs().FirstOrDefault(d => d.printjob_id == "J42"));
                Assert.NotNull(dialog);
                Assert.Equal("alice", askedFor);
                Assert.Equal("budget.xlsx", f.OnUi(() => dialog.lbl_docName.Text));

                f.OnUi(() =>
                {
                    Control<CheckBox>(dialog, "chk_teamprint").Checked = true;
                    Control<Button>(dialog, "btn_submit").PerformClick();
                    return 0;
                });
                Assert.NotNull(WaitFor(() => job.PopupType == PopupType.Done ? "answered" : null));
                Assert.True(job.TeamprintPrivate);
                Assert.NotNull(WaitFor(() => f.Dialogs().Contains(dialog) ? null : "closed"));
            }
            finally
            {
                popupServer.Stop();
                Program.argsServerPort = server.Port;
            }
        }

        private static T Control<T>(Dialog dialog, string name)
        {
            return (T)typeof(Dialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
        }

        private static T WaitFor<T>(Func<T> probe, int timeoutMs = 15000) where T : class
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                T value = probe();
                if (value != null)
                    return value;
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
