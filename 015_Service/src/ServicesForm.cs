/*
 * Shows a window with one button per managed service, and each button's caption (Install, Start or
 * Stop) follows that service's current state. The constructor brands the form and looks up the
 * install directory in the registry. If no directory exists, it disables both service buttons and
 * stops there; otherwise it reads each service's state through ServiceHandler. A click runs the
 * matching ServiceHandler action on a background thread, then moves back to the UI thread to
 * recheck the state and relabel the button. Each service has two names: the service name passed to
 * ServiceHandler and the exe name passed to Install.
 */
using System;
using quaravan.ToolBox.Cloud;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace Service
{
  public partial class ServicesForm : Form
  {
    /// <summary>
    /// Read once per process; it picks the branding and the registry keys searched below.
    /// </summary>
    private static readonly string productName = ApplicationInfo.Product.Name;
    private static readonly string dataManager = "DataManager";
    /// <summary>
    /// The dm/pm strings are the service names looked up by ServiceHandler, while dataManager and
    /// printerManager serve as label text and as the exe name passed to Install.
    /// </summary>
    private static readonly string dmService = "bririTo.DataManager";
    private static readonly string printerManager = "PrinterManager";
    private static readonly string pmService = "bririTo.PrinterManager";

    private System.ComponentModel.IContainer components = null;
    private Button BtnCancel;
    private Label DataManagerText;
    private Label PrinterManagerText;
    private Button BtnDataManager;
    private Button BtnPrinterManager;
    private PictureBox HeaderPicture;
    private Panel TitlePanel;
    private Label TitleText;

    public ServicesForm()
    {
      InitializeComponent();

      // Only "MOPS" and "talleZo" get their own header and icon; any other product keeps the designer
      // defaults.
      if (productName == "MOPS")
      {
        HeaderPicture.Image = Properties.Resources.head_mops;
        Icon = Properties.Resources.mops;
      }
      if (productName == "talleZo")
      {
        HeaderPicture.Image = Properties.Resources.head_tallezo;
        Icon = Properties.Resources.tallezo;
      }
      Text = productName + " - Services";
      TitleText.Text = string.Format("Install, start or stop {0} services.", productName);
      DataManagerText.Text = dataManager + " Service";
      PrinterManagerText.Text = printerManager + " Service";

      // Registry.GetValue returns the default string.Empty when the value is absent and null when
      // the key is absent, and IsNullOrEmpty catches both.
      string instDir = (string)Registry.GetValue(Registry.LocalMachine?.ToString() + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productName, "InstallDir", string.Empty);
      if (string.IsNullOrEmpty(instDir))
      {
        // As a fallback, the DataManager service's ImagePath is used.
        string imagePath = (string)Registry.GetValue(Registry.LocalMachine?.ToString() + @"\System\CurrentControlSet\Services\" + dmService, "ImagePath", string.Empty);
        if (!string.IsNullOrEmpty(imagePath))
        {
          // Strips quotes, keeps the folder and drops a trailing \bin. For example,
          // "C:\App\bin\DataManager.exe" becomes "C:\App\bin" and then "C:\App".
          instDir = Path.GetDirectoryName(imagePath.Replace(@"""", ""));
          instDir = instDir.Substring(0, instDir.Length - (instDir.EndsWith(@"\bin") ? 4 : 0));
        }
      }
      // In this case the buttons stay disabled and the state lookups below are skipped.
      if (string.IsNullOrEmpty(instDir) || !Directory.Exists(instDir))
      {
        BtnDataManager.Enabled = false;
        BtnPrinterManager.Enabled = false;
        MessageBox.Show("No " + productName + " installation was detected", "No application", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      ServiceHandler dmHandler = new ServiceHandler(dmService);
      ServiceStatus dmStatus = dmHandler.GetStatus();
      // The caption names the action a click will take, which is the reverse of the current state.
      BtnDataManager.Text = (dmStatus == ServiceStatus.Running) ? "Stop" :
                            (dmStatus == ServiceStatus.Stopped) ? "Start" :
                            "Install";

      ServiceHandler pmHandler = new ServiceHandler(pmService);
      ServiceStatus pmStatus = pmHandler.GetStatus();
      BtnPrinterManager.Text = (pmStatus == ServiceStatus.Running) ? "Stop" :
                               (pmStatus == ServiceStatus.Stopped) ? "Start" :
                               "Install";
    }

    private void BtnCancel_Click(object sender, EventArgs e)
    {
      Application.Exit();
    }

    private void BtnDataManager_Click(object sender, EventArgs e)
    {
      Button_Click(BtnDataManager, dmService, dataManager);
    }

    private void BtnPrinterManager_Click(object sender, EventArgs e)
    {
      Button_Click(BtnPrinterManager, pmService, printerManager);
    }

    /// <summary>
    /// Handles clicks on both service buttons: it disables the clicked button and shows the wait
    /// cursor, then does the work on a new thread so the form stays responsive.
    /// </summary>
    private void Button_Click(Button button, string serviceName, string exeName)
    {
      UseWaitCursor = true;
      button.Enabled = false;
      new Thread(new ThreadStart(
      () =>
      {
        try
        {
          ServiceHandler handler = new ServiceHandler(serviceName);
          try
          {
            // The state is read again here rather than taken from the caption, so the action
            // follows the service's state at the moment of the click.
            ServiceStatus status = handler.GetStatus();
            switch (status)
            {
              case ServiceStatus.None:
                handler.Install(exeName);
                break;
              case ServiceStatus.Stopped:
                handler.Start();
                break;
              case ServiceStatus.Running:
                handler.Stop();
                break;
            }
            // Waits two seconds before the state is rechecked in finally.
            Thread.Sleep(2000);
          }
          catch (Exception exc)
          {
            MessageBox.Show("Error in process:\n\n" + exc.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          finally
          {
            // Runs on the UI thread through Invoke, because controls must be changed from the
            // thread that owns them. Since it sits in finally, it runs after both success and
            // error.
            MethodInvoker mi = new MethodInvoker(
            () =>
            {   // refreshing status after process
              ServiceStatus status = handler.GetStatus();
              UseWaitCursor = false;
              button.Enabled = true;
              button.Text = (status == ServiceStatus.Running) ? "Stop" :
                            (status == ServiceStatus.Stopped) ? "Start" :
                            "Install";
            });
            this.Invoke(mi);
          }
        }
        catch (Exception )
        { }
      }
      )) { Name = SmallBusiness.GetNameForThread() }.Start();
    }

    /// <summary>
    /// Disposes the designer's component container, then the form itself.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. The captions and header set here are defaults that the constructor
    /// overwrites.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServicesForm));
      this.BtnCancel = new System.Windows.Forms.Button();
      this.DataManagerText = new System.Windows.Forms.Label();
      this.PrinterManagerText = new System.Windows.Forms.Label();
      this.BtnDataManager = new System.Windows.Forms.Button();
      this.BtnPrinterManager = new System.Windows.Forms.Button();
      this.HeaderPicture = new System.Windows.Forms.PictureBox();
      this.TitlePanel = new System.Windows.Forms.Panel();
      this.TitleText = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.HeaderPicture)).BeginInit();
      this.TitlePanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // BtnCancel
      // 
      this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.BtnCancel.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.BtnCancel.Location = new System.Drawing.Point(364, 202);
      this.BtnCancel.Name = "BtnCancel";
      this.BtnCancel.Size = new System.Drawing.Size(110, 32);
      this.BtnCancel.TabIndex = 0;
      this.BtnCancel.Text = "Cancel";
      this.BtnCancel.UseVisualStyleBackColor = true;
      this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
      // 
      // DataManagerText
      // 
      this.DataManagerText.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.DataManagerText.Location = new System.Drawing.Point(54, 96);
      this.DataManagerText.Name = "DataManagerText";
      this.DataManagerText.Size = new System.Drawing.Size(284, 16);
      this.DataManagerText.TabIndex = 0;
      this.DataManagerText.Text = "DataManager Service";
      // 
      // PrinterManagerText
      // 
      this.PrinterManagerText.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.PrinterManagerText.Location = new System.Drawing.Point(54, 144);
      this.PrinterManagerText.Name = "PrinterManagerText";
      this.PrinterManagerText.Size = new System.Drawing.Size(284, 16);
      this.PrinterManagerText.TabIndex = 0;
      this.PrinterManagerText.Text = "PrinterManager Service";
      // 
      // BtnDataManager
      // 
      this.BtnDataManager.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.BtnDataManager.Location = new System.Drawing.Point(364, 88);
      this.BtnDataManager.Name = "BtnDataManager";
      this.BtnDataManager.Size = new System.Drawing.Size(110, 32);
      this.BtnDataManager.TabIndex = 0;
      this.BtnDataManager.TabStop = false;
      this.BtnDataManager.Text = "Install";
      this.BtnDataManager.UseVisualStyleBackColor = true;
      this.BtnDataManager.Click += new System.EventHandler(this.BtnDataManager_Click);
      // 
      // BtnPrinterManager
      // 
      this.BtnPrinterManager.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.BtnPrinterManager.Location = new System.Drawing.Point(364, 136);
      this.BtnPrinterManager.Name = "BtnPrinterManager";
      this.BtnPrinterManager.Size = new System.Drawing.Size(110, 32);
      this.BtnPrinterManager.TabIndex = 0;
      this.BtnPrinterManager.TabStop = false;
      this.BtnPrinterManager.Text = "Install";
      this.BtnPrinterManager.UseVisualStyleBackColor = true;
      this.BtnPrinterManager.Click += new System.EventHandler(this.BtnPrinterManager_Click);
      // 
      // HeaderPicture
      // 
      this.HeaderPicture.Image = ((System.Drawing.Image)(resources.GetObject("HeaderPicture.Image")));
      this.HeaderPicture.Location = new System.Drawing.Point(0, 0);
      this.HeaderPicture.Name = "HeaderPicture";
      this.HeaderPicture.Size = new System.Drawing.Size(150, 58);
      this.HeaderPicture.TabIndex = 5;
      this.HeaderPicture.TabStop = false;
      // 
      // TitlePanel
      // 
      this.TitlePanel.BackColor = System.Drawing.Color.White;
      this.TitlePanel.Controls.Add(this.TitleText);
      this.TitlePanel.Location = new System.Drawing.Point(148, 0);
      this.TitlePanel.Name = "TitlePanel";
      this.TitlePanel.Size = new System.Drawing.Size(338, 58);
      this.TitlePanel.TabIndex = 6;
      // 
      // TitleText
      // 
      this.TitleText.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.TitleText.Location = new System.Drawing.Point(32, 21);
      this.TitleText.Name = "TitleText";
      this.TitleText.Size = new System.Drawing.Size(294, 20);
      this.TitleText.TabIndex = 0;
      this.TitleText.Text = "TitleText";
      // 
      // ServicesForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.BtnCancel;
      this.ClientSize = new System.Drawing.Size(486, 246);
      this.Controls.Add(this.TitlePanel);
      this.Controls.Add(this.HeaderPicture);
      this.Controls.Add(this.BtnPrinterManager);
      this.Controls.Add(this.BtnDataManager);
      this.Controls.Add(this.PrinterManagerText);
      this.Controls.Add(this.DataManagerText);
      this.Controls.Add(this.BtnCancel);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.Name = "ServicesForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Services";
      ((System.ComponentModel.ISupportInitialize)(this.HeaderPicture)).EndInit();
      this.TitlePanel.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
