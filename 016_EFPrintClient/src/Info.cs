/*
 * A topmost WinForms window that shows the server connection status and a timestamped log list,
 * and hides instead of closing when the user closes it. Worker threads call Connection, addLog,
 * addDebug, ShowInfoFenster and HideInfoFenster. Each of these marshals onto the UI thread with
 * Invoke when needed and then runs a do* worker. doSetConnection acts only on status changes,
 * which it detects by comparing against the static lastConnectionState. Losing the connection
 * shows a tray balloon and the window once; regaining it logs a line, waits a second and hides the
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EF.PrintClient
{
    public class Info : Form
    {
        private bool connection;
        private static bool lastConnectionState = true; // damit am Anfang keine Sprechblase kommt
        private string tmpLogString = "";

        private IContainer components;
        private Label lbl_status;
        private Label lbl_statusDescription;
        private ListBox listBoxLogger;

        public Info()
        {
            // Forces the window handle into existence so InvokeRequired and Invoke work from
            // worker threads even before the form is first shown.
            CreateHandle();
            InitializeComponent();

            Icon = Program.Product.TaskbarIcon;
            lbl_statusDescription.Text = Program.statusDescription;

            Text = Program.popuptext;

            // Sets the field rather than the property, so construction triggers no status change
            // handling.
            connection = false;
        }

        public bool Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;
                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(doSetConnection));
                    return;
                }
                doSetConnection();
            }
        }

        private void doSetConnection()
        {
            if (connection)
            {
                lbl_status.Text = Program.connection;
                if (!lastConnectionState)
                {
                    addLog(Program.connection);

                    // Info zum ConnectionStatus bleibt kurz bestehen
					System.Threading.Thread.Sleep(1000);

                    HideInfoFenster();
                }
            }
            else
            {
                lbl_status.Text = Program.noConnection;
                if (lastConnectionState && Program.notiIco != null)
                {
                    Program.notiIco.BalloonTipText = Program.noConnection;
                    addLog(Program.noConnection);

                    Program.notiIco.ShowBalloonTip(2000);
                    Show();
                    BringToFront();
                }
            }
            // Recording the state here is what makes the next call act only on a change, so
            // repeated false values show the balloon just once.
            lastConnectionState = Connection;
        }

        public void ShowInfoFenster()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(doShowInfoFenster));
                return;
            }
            doShowInfoFenster();
        }

        private void doShowInfoFenster()
        {
            if (Program.debug)
            {
                // Debug mode enlarges the window and list, matching the wider 84-character lines
                // that doAddLog uses in that mode.
                Width = 700;
                Height = 500;

                listBoxLogger.Width = 670;
                listBoxLogger.Height = 410;
            }

            if (Connection)
            {
                lbl_status.Text = Program.connection;
            }
            else
            {
                lbl_status.Text = Program.noConnection;
            }

            Show();
            BringToFront();
        }

        public void addDebug(string logString)
        {
            if (Program.debug)
            {
                addLog(logString);
            }
        }

        public void addLog(string logString)
        {
            // MethodInvoker takes no arguments, so the text reaches doAddLog through this field.
            tmpLogString = logString;
            if (InvokeRequired)
            {
	            Invoke(new MethodInvoker(doAddLog));
	            return;
            }

            doAddLog();
        }

        private void doAddLog()
        {
            string curTime = DateTime.Now.ToString("HH:mm:ss");
            int lineWidth = 50;

            if (Program.debug)
            {
                lineWidth = 84;
            }

            // A 120-character message at width 50 becomes pieces of 50, 50 and 20 characters. Each
            // becomes its own list row with the same time stamp, and the later two are prefixed
            // with "..".
            if (tmpLogString.Length > lineWidth)
            {
                string[] pieces = SplitSpecial(tmpLogString, lineWidth);

                for (int i=0; i < pieces.Length; i++)
                {
                    string piece = pieces[i];
                    if (i > 0)
                    {
                        piece = ".." + piece;
                    }

		            listBoxLogger.Items.Add(string.Format(curTime) + " " + piece);
                }
            }
            else
            {
                listBoxLogger.Items.Add(string.Format(curTime) + " " + tmpLogString);
            }
            // Scrolls so the newest row is visible.
            listBoxLogger.TopIndex = listBoxLogger.Items.Count - 1;
        }

        private static IEnumerable<string> Split(string str, int chunkSize)
        {
            return Enumerable.Range(0, str.Length / chunkSize)
				.Select(i => str.Substring(i * chunkSize, chunkSize));
        }

        public void HideInfoFenster()
        {
            if (InvokeRequired)
            {
	            Invoke(new MethodInvoker(doHideInfoFenster));
	            return;
            }

            doHideInfoFenster();
        }

        private void doHideInfoFenster()
        {
            Hide();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is cancelled; other close reasons, such as a Windows shutdown,
            // proceed.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
            Hide();
        }

        /// <summary>
        /// Cuts input into consecutive pieces of length characters, with the last piece taking
        /// whatever remains; an empty input gives an empty array.
        /// </summary>
        static string[] SplitSpecial(string input, int length)
        {
            var output = new List<string>();
            for (int index = 0; index < input.Length; index += length)
            {
                if (index + length < input.Length)
                {
                    output.Add(input.Substring(index, length));
                }
                else
                {
                    output.Add(input.Substring(index));
                }
            }
            return output.ToArray();
        }

        protected override void Dispose(bool disposing)
        {
	        if (disposing && (components != null))
	        {
                components.Dispose();
	        }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Info));
            lbl_status = new Label();
            lbl_statusDescription = new Label();
            listBoxLogger = new ListBox();
            SuspendLayout();
            // 
            // lbl_status
            // 
            lbl_status.AutoSize = true;
            lbl_status.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lbl_status.Location = new Point(58, 18);
            lbl_status.Name = "lbl_status";
            lbl_status.Size = new Size(178, 13);
            lbl_status.TabIndex = 1;
            lbl_status.Text = "Keine Verbindung zum Server!";
            // 
            // lbl_statusDescription
            // 
            lbl_statusDescription.AutoSize = true;
            lbl_statusDescription.Location = new Point(12, 18);
            lbl_statusDescription.Name = "lbl_statusDescription";
            lbl_statusDescription.Size = new Size(40, 13);
            lbl_statusDescription.TabIndex = 2;
            lbl_statusDescription.Text = "Status:";
            // 
            // listBoxLogger
            // 
            listBoxLogger.Font = new Font("Courier New", 8F, FontStyle.Regular, GraphicsUnit.Point, 0);
            listBoxLogger.FormattingEnabled = true;
            listBoxLogger.HorizontalScrollbar = true;
            listBoxLogger.ItemHeight = 14;
            listBoxLogger.Location = new Point(12, 46);
            listBoxLogger.Name = "listBoxLogger";
            listBoxLogger.Size = new Size(460, 186);
            listBoxLogger.TabIndex = 3;
            // 
            // Info
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(484, 246);
            Controls.Add(listBoxLogger);
            Controls.Add(lbl_statusDescription);
            Controls.Add(lbl_status);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = Program.Product.TaskbarIcon;
            Name = "Info";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "bririTo Pop Up";
            TopMost = true;
            FormClosing += new FormClosingEventHandler(Form1_FormClosing);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
