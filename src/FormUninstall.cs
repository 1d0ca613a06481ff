/*
 * Lists installed products from the package configuration as checkable tree nodes, lets the user
 * choose which to uninstall, and runs the uninstall jobs. The constructor fills the tree and
 * empties the shared job queue. It also plugs this form's UI callbacks into ThreadDel, so the job
 * runner can report status, change node icons and text, select a node and remove it. Each check
 * change rebuilds Program.JobsInQueueQ from the checked nodes, whose tags point back into the
 * configuration. buttonNext works as Uninstall, Stop, Continue or Finish depending on the
 * ThreadDel flags, and TreadFinished, handed to ThreadDel as its finish callback, either starts
 * the next job or gives the controls back to the user.
 */
namespace MainProg;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

[Localizable(false)]
public class FormUninstall : Form
{
  private IContainer components;
  /// <summary>
  /// Holds the callbacks and the BreakInstallLoop, ResumeInstallLoopEnabled and
  /// RunInstallActionStarted flags, which this form and the job runner both read and write.
  /// </summary>
  internal readonly ThreadDelegates ThreadDel = new();

  public FormUninstall()
  {
    // Required for Windows Form Designer support
    InitializeComponent();

    Utils.ConfigureFonts(this);

    FillListOfInstalledProducts();

    // Starts with an empty queue; it is rebuilt from the checked nodes on every AfterCheck.
    Program.JobsInQueueQ.Clear(false);

    labelMessage.Text = "";

    // The first two callbacks point at ThreadDel's own methods and the rest at this form's
    // handlers.
    ThreadDel.m_DelegateGetProcessExitStatus = ThreadDel.GetProcessExitStatus;

    ThreadDel.m_UpdateJobStatus = ThreadDel.UpdateJobStatus;

    ThreadDel.m_DelegateGetInstallSummary = GetInstallSummary;

    ThreadDel.m_DelegateTreadFinished = TreadFinished;

    ThreadDel.m_DelegateRotateProductIconOnJobList = RotateProductIconOnJobList;

    ThreadDel.m_DelegateSetNodeStatusIcon = SetNodeStatusIcon;

    ThreadDel.m_DelegateSetNodeText = SetNodeText;

    ThreadDel.m_DelegateSelectNodeByTag = SelectNodeByTag;

    ThreadDel.m_DelegateRemoveCurrentNode = RemoveNodeInWork;

    workProsess.m_form = this;

    workProsess.m_td = ThreadDel;
  }

  private void SelectNodeByTag(string selectNodeTag)
  {
    SelectNodeTag = selectNodeTag;
  }

  #region Event handlers

  private void RotateProductIconOnJobList(bool rotateRight, bool initIcon)
  {
    // The status reads "<LastJobPrePart>: <product name>" for the job in work.
    UpdateStatusLabelText = ThreadDel.JobItemInWork.LastJobPrePart + ": " + ThreadDel.JobItemInWork.JobProductNameThisSetup;
  }

  private void SetNodeStatusIcon(int iconIndex, bool jobSuccess, bool outOfDiscSpace)
  {
    // This and the next two callbacks act on whichever node is currently selected, so they rely on
    // SelectNodeByTag having selected the node in work first.
    Program.JobsInQueueQ.setLastJobSuccess = jobSuccess;

    if (treeViewInstalledApps.SelectedNode != null)
    {
      treeViewInstalledApps.SelectedNode.StateImageIndex = iconIndex;
    }
  }

  private void SetNodeText(string nodeText)
  {
    if (treeViewInstalledApps.SelectedNode != null)
    {
      treeViewInstalledApps.SelectedNode.Text = nodeText;
    }
  }

  private void RemoveNodeInWork()
  {
    if (treeViewInstalledApps.SelectedNode != null)
    {
      treeViewInstalledApps.SelectedNode.Remove();
    }

    // Removing the node counts as a successful job.
    Program.JobsInQueueQ.setLastJobSuccess = true;
  }

  #endregion

  private string UpdateStatusLabelText
  {
    set
    {
      // In silent mode the text also goes to the program output, so progress is visible without
      // the form.
      if (Program.commandArguments.SILENT_INSTALL)
      {
        Program.writeToOutput.WriteLine(value);
      }

      labelMessage.Text = value;
    }
  }

  private string SelectNodeTag
  {
    set //Used for selecting treeview installed application
    {
      // Compares only top-level node tags with the "package;installed" string. If no tag matches,
      // the selection stays as it was.
      foreach (TreeNode objNode in treeViewInstalledApps.Nodes)
      {
        if (objNode.Tag.Equals(value))
        {
          treeViewInstalledApps.SelectedNode = objNode;
          treeViewInstalledApps.Focus();
          treeViewInstalledApps.SelectedNode.EnsureVisible();
        }
      }
    }
  }

  private void FillListOfInstalledProducts()
  {
    // Next stays disabled until AfterCheck finds at least one checked node.
    buttonNext.Enabled = false;

    foreach (InstallPackages oPackages in Program.AppConfig.MelvenixInstPkgs)
    {
      foreach (InstallPackage oInstalledPkg in oPackages.InstalledPackages)
      {
        TreeNode objTreeNode = new();

        // Packages with a setup path are listed only if it ends in .msi and the category isn't
        // Redist. Packages with an empty path are listed unfiltered.
        if (!string.IsNullOrEmpty(oPackages.SetupExeFilePath))
        {
          if (!oPackages.SetupExeFilePath.EndsWith(".msi", System.StringComparison.InvariantCultureIgnoreCase))
          {
            continue;
          }

          if (oPackages.ProdCategory.Equals(Utils.EnumProductCategory.Redist))
          {
            continue;
          }
        }

        // Tag holds the two list positions, e.g. "2;0" for the first installed entry of the
        // package at index 2; AfterCheck splits it back into indexes.
        objTreeNode.Tag =
          Program.AppConfig.MelvenixInstPkgs.IndexOf(oPackages) + ";" +
          oPackages.InstalledPackages.IndexOf(oInstalledPkg);

        objTreeNode.Text = InstallPackage.GetProductNameExMelvenixSoftware(oInstalledPkg.ProductNameInThisSetup);

        treeViewInstalledApps.Nodes.Add(objTreeNode);
      }
    }

    treeViewInstalledApps.Sort();
  }

  private void TreadFinished(bool lastButOneProductInQueue)
  {
    // A stop was requested and the run is not yet resumable, so the run pauses: Next becomes
    // Continue, and setting ResumeInstallLoopEnabled makes the next click resume instead of
    // stopping.
    if (ThreadDel.BreakInstallLoop && !ThreadDel.ResumeInstallLoopEnabled)
    {
      ControlBox = true;
      buttonNext.Text = "Continue";//Change text on button next to Resume
      buttonNext.Enabled = true;
      buttonCancel.Enabled = true;
      buttonBack.Enabled = true;
      ThreadDel.BreakInstallLoop = false;
      ThreadDel.ResumeInstallLoopEnabled = true;
      treeViewInstalledApps.Enabled = true;

      return;
    }

    // A true result means another job was started. A stop requested meanwhile turns Next into
    // Finish.
    if (ThreadDel.StartToDoJobs(true))
    {
      if (ThreadDel.BreakInstallLoop)
      {
        ControlBox = true;
        buttonNext.Text = "Finish";
        buttonBack.Enabled = true;
        buttonCancel.Enabled = true;
        ThreadDel.BreakInstallLoop = false;
        treeViewInstalledApps.Enabled = true;
        return;
      }

      // Disables Next for the final product, the same rule buttonNext_Click applies when the queue
      // holds one job or none.
      if (lastButOneProductInQueue)
      {
        buttonNext.Enabled = false; //last product in install queue
      }
    }
    else
    {
      // A false result is handled as the end of the run: all controls are re-enabled and Next
      // becomes Finish.
      ControlBox = true;
      buttonNext.Text = "Finish";
      buttonNext.Enabled = true;
      buttonNext.Select(); //set button Next as the button to be activated when enter key is pressed
      buttonCancel.Enabled = true;
      buttonBack.Enabled = true;
      ThreadDel.RunInstallActionStarted = false;
      ThreadDel.BreakInstallLoop = false;
      treeViewInstalledApps.Enabled = true;

      if (Program.JobsInQueueQ.AnyErrorsInProcessedJobs)
      {
        Program.BAnyInstallerErrors = true;
      }
    }
  }

  internal void GetInstallSummary()
  {
    string sText;

    if (Program.commandArguments.SILENT_INSTALL)
    {
      sText = "\nSummary: ";
    }
    else
    {
      sText = "Status: ";
    }

    string sTextInstallUninstallFails;

    // Success is judged by comparing install counts, but the text reports the uninstall count.
    // With 3 total, 2 successful and 1 failed, this yields "Status: Successfully uninstalled 2
    // applications. 1 setup failed. ".
    if (Program.JobsInQueueQ.NoOfProductsSuccessfulInstall == Program.JobsInQueueQ.NoOfProductsTotal)
    {
      if (Program.JobsInQueueQ.NoOfProductsTotal == 0)
      {
        sTextInstallUninstallFails = sText + "No product is installed or uninstalled";
      }
      else
      {
        sTextInstallUninstallFails =
          sText + "Successfully uninstalled " +
          Program.JobsInQueueQ.NoOfProductsSuccessfulUninstall +
          " application" +
          (Program.JobsInQueueQ.NoOfProductsSuccessfulUninstall == 1 ? "" : "s");
      }
    }
    else
    {
      if (Program.JobsInQueueQ.NoOfProductsTotal == 0)
      {
        sTextInstallUninstallFails =
          sText + Program.JobsInQueueQ.NoOfProductsSuccessfulUninstall +
          " applications was uninstalled";
      }
      else
      {
        sTextInstallUninstallFails = sText + "Successfully uninstalled " + Program.JobsInQueueQ.NoOfProductsSuccessfulUninstall +
          " application" + (Program.JobsInQueueQ.NoOfProductsSuccessfulUninstall == 1 ? "" : "s") + ". ";

        int iNoOfFailedSetups = Program.JobsInQueueQ.NoOfProductsInstallFailed;

        if (iNoOfFailedSetups > 1)
        {
          sTextInstallUninstallFails =
            sTextInstallUninstallFails + iNoOfFailedSetups + " setups failed. ";
        }

        if (iNoOfFailedSetups == 1)
        {
          sTextInstallUninstallFails += "1 setup failed. ";
        }
      }
    }

    // The stop flag is still set when the summary is built after a requested stop.
    if (ThreadDel.BreakInstallLoop)
    {
      sTextInstallUninstallFails += " (Stopped)";
    }

    buttonNext.Focus();     //set button Next as the button to be activated when enter key is pressed

    UpdateStatusLabelText = sTextInstallUninstallFails;
  }

  private void buttonNext_Click(object sender, EventArgs e)
  {
    ControlBox = false;

    // Records that a run was attempted, so Back rescans the installed applications before closing.
    _installConfigChanged = true;

    // The checks run in order. Finish, or a started run with an empty queue and no pending stop,
    // closes the form. A running, unpaused job gets a stop request. A pending stop ignores the
    // click. Otherwise the run starts or resumes.
    if (buttonNext.Text == "Finish" ||
      (ThreadDel.RunInstallActionStarted && Program.JobsInQueueQ.Count() == 0 && !ThreadDel.BreakInstallLoop))
    {
      Close();
      return;
    }

    if (ThreadDel.RunInstallActionStarted && !ThreadDel.ResumeInstallLoopEnabled)
    {
      // Only sets the flag; TreadFinished acts on it once the current job ends.
      ThreadDel.BreakInstallLoop = true;
      ThreadDel.ResumeInstallLoopEnabled = false;
      buttonNext.Text = "Stopping";
      buttonBack.Enabled = false;
      buttonCancel.Enabled = false;

      return;
    }

    if (ThreadDel.BreakInstallLoop)
    {
      return;
    }

    // Nothing is started while another Windows Installer process is running, and the flags stay
    // unchanged.
    if (Program.isMsiexec_running())
    {
      UpdateStatusLabelText = "Microsoft Windows installer is already running. Please wait.";

      return;
    }

    buttonBack.Enabled = false;
    buttonCancel.Enabled = false;
    ThreadDel.BreakInstallLoop = false;
    ThreadDel.RunInstallActionStarted = true;
    ThreadDel.ResumeInstallLoopEnabled = false;

    buttonNext.Text = "Stop";//Change text on button next

    // With one job or none there is nothing to stop between jobs, so Next is disabled.
    if (Program.JobsInQueueQ.Count() <= 1)
    {
      buttonNext.Enabled = false;
    }

    treeViewInstalledApps.Enabled = false;

    UpdateStatusLabelText = "Status: Uninstalling ...";

    ThreadDel.StartToDoJobs(true);
  }

  private void buttonCancel_Click(object sender, EventArgs e)
  {
    Program.CurrentDialogPosition = Location;

    Close();
  }

  private void FormUninstall_Shown(object sender, EventArgs e)
  {
  }

  private void FormUninstall_Load(object sender, EventArgs e)
  {
  }

  private bool _installConfigChanged;

  private void buttonBack_Click(object sender, EventArgs e)
  {
    buttonBack.Enabled = false;
    buttonCancel.Enabled = false;
    buttonNext.Enabled = false;

    Program.NextDlg = Program.NextDialog.MaintenanceSelection;

    Program.CurrentDialogPosition = Location;

    // After a run, the installed state is re-read on the worker thread. RunWorkerCompleted then
    // closes the form, and NextDlg is already set to the maintenance selection.
    if (_installConfigChanged)
    {
      UseWaitCursor = true;

      backgroundWorkerUninstall.RunWorkerAsync();
    }
    else
    {
      Close();
    }
  }

  private void treeViewInstalledApps_AfterCheck(object sender, TreeViewEventArgs e)
  {
    ControlBox = true;
    // Each check change clears the queue and resets all three run flags, so a paused run is
    // discarded. The tree is disabled while a run is active, so this can't happen mid-job.
    Program.JobsInQueueQ.Clear(false);
    buttonNext.Enabled = true;
    buttonCancel.Enabled = true;
    buttonBack.Enabled = true;
    ThreadDel.BreakInstallLoop = false;
    ThreadDel.ResumeInstallLoopEnabled = false;
    ThreadDel.RunInstallActionStarted = false;

    foreach (TreeNode objTreeNode in treeViewInstalledApps.Nodes)
    {
      if (objTreeNode.Checked)
      {
        string[] sTagParts = objTreeNode.Tag.ToString().Split(';');

        // Relies on the "package;installed" tag format written by FillListOfInstalledProducts.
        int iProductIndex = System.Convert.ToInt32(sTagParts[0]);
        int iInstallIndex = System.Convert.ToInt32(sTagParts[1]);

        Utils.JobInQueue objJobInQueue = new()
        {
          ProductIndex = iProductIndex,
          InstalledIndex = iInstallIndex,
          ProductNameInThisSetup = objTreeNode.Text,
          NodeTag = (string)objTreeNode.Tag,
          InstallAction = JobItemInWork.InstallAction.Uninstall
        };

        Program.JobsInQueueQ.AddUninstallProduct(objJobInQueue);
      }
    }

    if (Program.JobsInQueueQ.Count() == 0)
    {
      buttonNext.Enabled = false;
      buttonNext.Text = "Select";
    }
    else
    {
      buttonNext.Enabled = true;
      buttonNext.Text = "Uninstall";
    }
  }

  private void FormUninstall_FormClosing(object sender, FormClosingEventArgs e)
  {
    // Cancels every close, including those from the buttons, while a run is active and not paused
    // at Continue.
    if (ThreadDel.RunInstallActionStarted && !ThreadDel.ResumeInstallLoopEnabled)
    {
      e.Cancel = true;
    }
  }

  private void contextMenuStripUninstall_Opening(object sender, CancelEventArgs e)
  {
  }

  private void contextMenuStripUninstall_Click(object sender, EventArgs e)
  {
  }

  private void selectAlltoolStripMenuItem_Click(object sender, EventArgs e)
  {
    foreach (TreeNode objTreeNode in treeViewInstalledApps.Nodes)
    {
      // Each assignment raises AfterCheck, so the queue is rebuilt once per node.
      objTreeNode.Checked = true;
    }
  }

  private void clearAllSelectionsToolStripMenuItem_Click(object sender, EventArgs e)
  {
    foreach (TreeNode objTreeNode in treeViewInstalledApps.Nodes)
    {
      objTreeNode.Checked = false;
    }
  }

  private void backgroundWorkerUninstall_DoWork(object sender, DoWorkEventArgs e)
  {
    // Clears the product-code flag, then reloads the packages and re-reads product codes and
    // installed applications only if reloading succeeds.
    Program.AppConfig.BFoundApplicationsPackagesProductCodes = false;

    if (Program.AppConfig.InitMelvenixInstallerPackages(true))
    {
      Program.GetAllProductPackagesProductCodesFromMedia();

      Program.AppConfig.CheckInstalledMelvenixApplications();
    }
  }

  private void backgroundWorkerUninstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
  {
    Close();
  }

  #region Windows Form Designer generated code

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      components?.Dispose();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Required method for Designer support - do not modify
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    components = new Container();
   
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUninstall));
    buttonBack = new Button();
    buttonCancel = new Button();
    buttonNext = new Button();
    label1 = new Label();
    label2 = new Label();
    pictureBox1 = new PictureBox();
    labelMessage = new Label();
    pictureBox2 = new PictureBox();
    treeViewInstalledApps = new TreeView();
    contextMenuStripUninstall = new ContextMenuStrip(components);
    selectAlltoolStripMenuItem = new ToolStripMenuItem();
    clearAllSelectionsToolStripMenuItem = new ToolStripMenuItem();
    backgroundWorkerUninstall = new BackgroundWorker();
    ((ISupportInitialize)pictureBox1).BeginInit();
    ((ISupportInitialize)pictureBox2).BeginInit();
    contextMenuStripUninstall.SuspendLayout();
    SuspendLayout();
    // 
    // buttonBack
    // 
    buttonBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
    buttonBack.Location = new Point(248, 350);
    buttonBack.Name = "buttonBack";
    buttonBack.Size = new Size(75, 28);
    buttonBack.TabIndex = 3;
    buttonBack.Text = "< Back";
    buttonBack.UseVisualStyleBackColor = true;
    buttonBack.Click += buttonBack_Click;
    // 
    // buttonCancel
    // 
    buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
    buttonCancel.Location = new Point(432, 350);
    buttonCancel.Name = "buttonCancel";
    buttonCancel.Size = new Size(75, 28);
    buttonCancel.TabIndex = 2;
    buttonCancel.Text = "Cancel";
    buttonCancel.UseVisualStyleBackColor = true;
    buttonCancel.Click += buttonCancel_Click;
    // 
    // buttonNext
    // 
    buttonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
    buttonNext.Location = new Point(329, 350);
    buttonNext.Name = "buttonNext";
    buttonNext.Size = new Size(97, 28);
    buttonNext.TabIndex = 1;
    buttonNext.Text = "Uninstall";
    buttonNext.UseVisualStyleBackColor = true;
    buttonNext.Click += buttonNext_Click;
    // 
    // label1
    // 
    label1.BackColor = SystemColors.Window;
    label1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
    label1.Location = new Point(13, 8);
    label1.Name = "label1";
    label1.Size = new Size(248, 20);
    label1.TabIndex = 5;
    label1.Text = "Uninstall Applications dialog";
    // 
    // label2
    // 
    label2.BackColor = SystemColors.Window;
    label2.Location = new Point(14, 32);
    label2.Name = "label2";
    label2.Size = new Size(367, 22);
    label2.TabIndex = 6;
    label2.Text = "Select applications to uninstall.";
    // 
    // pictureBox1
    // 
    pictureBox1.Image = Properties.Resources.IsDialogBannerOBBEBEX;
    pictureBox1.InitialImage = null;
    pictureBox1.Location = new Point(-3, 0);
    pictureBox1.Name = "pictureBox1";
    pictureBox1.Size = new Size(526, 57);
    pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
    pictureBox1.TabIndex = 4;
    pictureBox1.TabStop = false;
    // 
    // labelMessage
    // 
    labelMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
    labelMessage.Location = new Point(16, 298);
    labelMessage.Name = "labelMessage";
    labelMessage.Size = new Size(487, 46);
    labelMessage.TabIndex = 8;
    labelMessage.Text = "label3";
    // 
    // pictureBox2
    // 
    pictureBox2.Location = new Point(0, 0);
    pictureBox2.Name = "pictureBox2";
    pictureBox2.Size = new Size(516, 57);
    pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
    pictureBox2.TabIndex = 9;
    pictureBox2.TabStop = false;
    // 
    // treeViewInstalledApps
    // 
    treeViewInstalledApps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    treeViewInstalledApps.BackColor = SystemColors.Control;
    treeViewInstalledApps.BorderStyle = BorderStyle.None;
    treeViewInstalledApps.CheckBoxes = true;
    treeViewInstalledApps.ContextMenuStrip = contextMenuStripUninstall;
    treeViewInstalledApps.Location = new Point(44, 70);
    treeViewInstalledApps.Name = "treeViewInstalledApps";
    treeViewInstalledApps.ShowLines = false;
    treeViewInstalledApps.Size = new Size(437, 211);
    treeViewInstalledApps.TabIndex = 10;
    treeViewInstalledApps.AfterCheck += treeViewInstalledApps_AfterCheck;
    // 
    // contextMenuStripUninstall
    // 
    contextMenuStripUninstall.ImageScalingSize = new Size(20, 20);
    contextMenuStripUninstall.Items.AddRange(new ToolStripItem[] { selectAlltoolStripMenuItem, clearAllSelectionsToolStripMenuItem });
    contextMenuStripUninstall.Name = "contextMenuStripUninstall";
    contextMenuStripUninstall.ShowImageMargin = false;
    contextMenuStripUninstall.Size = new Size(147, 48);
    contextMenuStripUninstall.Opening += contextMenuStripUninstall_Opening;
    contextMenuStripUninstall.Click += contextMenuStripUninstall_Click;
    // 
    // selectAlltoolStripMenuItem
    // 
    selectAlltoolStripMenuItem.Name = "selectAlltoolStripMenuItem";
    selectAlltoolStripMenuItem.Size = new Size(146, 22);
    selectAlltoolStripMenuItem.Text = "Select all";
    selectAlltoolStripMenuItem.Click += selectAlltoolStripMenuItem_Click;
    // 
    // clearAllSelectionsToolStripMenuItem
    // 
    clearAllSelectionsToolStripMenuItem.Name = "clearAllSelectionsToolStripMenuItem";
    clearAllSelectionsToolStripMenuItem.Size = new Size(146, 22);
    clearAllSelectionsToolStripMenuItem.Text = "Clear all selections";
    clearAllSelectionsToolStripMenuItem.Click += clearAllSelectionsToolStripMenuItem_Click;
    // 
    // backgroundWorkerUninstall
    // 
    backgroundWorkerUninstall.DoWork += backgroundWorkerUninstall_DoWork;
    backgroundWorkerUninstall.RunWorkerCompleted += backgroundWorkerUninstall_RunWorkerCompleted;
    // 
    // FormUninstall
    // 
    AutoScaleMode = AutoScaleMode.None;
    AutoSizeMode = AutoSizeMode.GrowAndShrink;
    ClientSize = new Size(523, 383);
    Controls.Add(treeViewInstalledApps);
    Controls.Add(label2);
    Controls.Add(labelMessage);
    Controls.Add(label1);
    Controls.Add(pictureBox1);
    Controls.Add(buttonBack);
    Controls.Add(buttonCancel);
    Controls.Add(buttonNext);
    Controls.Add(pictureBox2);
    Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
    Icon = (Icon)resources.GetObject("$this.Icon");
    MaximumSize = new Size(539, 1100);
    MinimumSize = new Size(539, 398);
    Name = "FormUninstall";
    SizeGripStyle = SizeGripStyle.Show;
    StartPosition = FormStartPosition.Manual;
    Text = "MELVENIX - Software Installer";
    FormClosing += FormUninstall_FormClosing;
    Load += FormUninstall_Load;
    Shown += FormUninstall_Shown;
    ((ISupportInitialize)pictureBox1).EndInit();
    ((ISupportInitialize)pictureBox2).EndInit();
    contextMenuStripUninstall.ResumeLayout(false);
    ResumeLayout(false);

  }

  private Button buttonBack;
  private Button buttonCancel;
  private PictureBox pictureBox1;
  private System.Windows.Forms.Label label1;
  private System.Windows.Forms.Label label2;
  public System.Windows.Forms.Label labelMessage;
  private PictureBox pictureBox2;
  private ContextMenuStrip contextMenuStripUninstall;
  private ToolStripMenuItem selectAlltoolStripMenuItem;
  private ToolStripMenuItem clearAllSelectionsToolStripMenuItem;
  private BackgroundWorker backgroundWorkerUninstall;

  #endregion

  internal TreeView treeViewInstalledApps;
  private Button buttonNext;
}
