/*
 * Shows the queued install jobs as a tree with state icons and drives the install run from one
 * Start/Stop/Continue/Retry/Finish button. The constructor hands the form's node-updating methods
 * to ThreadDel as delegates, so the job runner calls back into the form to select the node in work
 * (SelectNodeInFocus), spin its icon, set its final icon and text, and report completion
 * (ThreadFinished, then GetInstallSummary for the status text). State is shared through
 * ThreadDel's flags (RunInstallActionStarted, BreakInstallLoop, ResumeInstallLoopEnabled,
 * RetryLastItem) and through _nodeInWork, which SelectNodeInFocus must set before the icon and
 * text callbacks touch a node.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;

namespace MainProg
{
    [Localizable(false)]
    public partial class FormReadyToInstall : Form
    {
        /// <summary>
        /// Member order must match the key indices 0 to 11 of imageList1, the tree's
        /// StateImageList, because values are cast to int and used as StateImageIndex; reordering
        /// shows the wrong icons.
        /// </summary>
        internal enum JobListStatusIcon
        {
            Selected,
            InOrder,
            NotInOrder,
            Warning,
            Rotate1,
            Rotate2,
            Rotate3,
            Rotate4,
            Rotate5,
            Rotate6,
            Rotate7,
            Rotate8
        }

        readonly internal ThreadDelegates ThreadDel = new ThreadDelegates();
        /// <summary>
        /// Node the job runner is currently updating; set by SelectNodeInFocus or SelectNodeIndex
        /// and read by every icon and text callback.
        /// </summary>
        private TreeNode _nodeInWork;
        /// <summary>
        /// Set by any Start-button click or by AfterCheck during a run; when true, Back refreshes
        /// the application configuration on the background worker before closing.
        /// </summary>
        private bool _installConfigChanged;
        /// <summary>
        /// Once Back is pressed this stays true, and FormReadyToInstall_Enter turns it into the
        /// application-wide wait cursor.
        /// </summary>
        private bool _refreshingConfiguration;
        public FormReadyToInstall()
        {
            InitializeComponent();
            Utils.ConfigureFonts(this);
            // Each delegate lets ThreadDel call into this form without holding a reference to its
            // controls.
            ThreadDel.m_DelegateGetProcessExitStatus = this.ThreadDel.GetProcessExitStatus;
            ThreadDel.m_UpdateJobStatus = this.ThreadDel.UpdateJobStatus;
            ThreadDel.m_DelegateGetInstallSummary = GetInstallSummary;
            ThreadDel.m_DelegateTreadFinished = ThreadFinished;
            ThreadDel.m_DelegateRotateProductIconOnJobList = RotateProductIconOnJobList;
            ThreadDel.m_DelegateSetNodeStatusIcon = SetNodeStatusIcon;
            ThreadDel.m_DelegateSetNodeText = SetNodeText;
            ThreadDel.m_DelegateSetNodeInFocus = SelectNodeInFocus;            
            workProsess.m_form = this;           
            workProsess.m_td = ThreadDel;
        }

        private void SelectNodeInFocus(int selectNodeIndex)
        {
            // The index is a job's NodeIndex from FillProductsInstallStatusNodes; an index outside
            // Nodes makes the TreeNodeCollection indexer throw.
            bufferedTreeViewProductsToInstallStatus.SelectedNode = bufferedTreeViewProductsToInstallStatus.Nodes[selectNodeIndex];
            _nodeInWork = bufferedTreeViewProductsToInstallStatus.SelectedNode;
        }

        internal void GetInstallSummary()
        {
            // Silent runs print a newline and "Summary:" to the output, while interactive runs
            // show "Status:" in the text box.
            string prepart = Program.commandArguments.SILENT_INSTALL ? "\nSummary: " : "Status: ";
            string summaryInstall = "";
            int installCount = Program.JobsInQueueQ.NoOfProductsActuallyInstalled;
            int alreadyInstalledCount = Program.JobsInQueueQ.NoOfProductsAlreadyInstalled;
            // All products succeeded. Example: total 3, succeeded 3, installCount 2, already
            // installed 1 gives "Status: Successfully installed 2 applications and 1 already
            // installed or newer".
            if (Program.JobsInQueueQ.NoOfProductsSuccessfulInstall == Program.JobsInQueueQ.NoOfProductsTotal)
            {
                if (Program.JobsInQueueQ.NoOfProductsTotal == 0)
                    summaryInstall = prepart + "No products were installed or upgraded";
                else
                if ((installCount == 0) && (alreadyInstalledCount > 0))
                    summaryInstall = prepart + alreadyInstalledCount + " application" + (alreadyInstalledCount == 1 ? "" : "s") + " already installed or newer";
                else
                {
                    string summary = prepart + "Successfully installed " + installCount + " application"; 
                    if (installCount != 1) summary += "s";
                    if (alreadyInstalledCount > 0) 
                        summary += " and " + alreadyInstalledCount + " already installed or newer";
                    summaryInstall = summary;
                }
            }
            else
            {
                // Not every product succeeded. Example: installCount 1, upgrades 2, downgrades 0,
                // failures 1 gives "Status: Successfully installed 1 application and upgraded 2
                // applications. 1 setup failed. ".
                if (Program.JobsInQueueQ.NoOfProductsTotal == 0)
                    summaryInstall = prepart + "No products were installed";
                else
                {
                    string summary = prepart + "Successfully installed " + installCount + " application";
                    if (installCount != 1) summary += "s";
                    if (alreadyInstalledCount > 0) summary += "; " + alreadyInstalledCount + " already installed or newer";
                    if (Program.JobsInQueueQ.NoOfProductsUpgrade > 0)
                    {                        
                        // With no downgrade clause following, the upgrade clause takes the "and";
                        // otherwise it takes a comma and the downgrade clause gets the "and".
                        if (Program.JobsInQueueQ.NoOfProductsDowngrade == 0) 
                            summary += " and upgraded " + Program.JobsInQueueQ.NoOfProductsUpgrade + " application";
                        else
                            summary += ", upgraded " + Program.JobsInQueueQ.NoOfProductsUpgrade + " application";
                        if (Program.JobsInQueueQ.NoOfProductsUpgrade != 1)
                            summary += "s";
                    }
                    if (Program.JobsInQueueQ.NoOfProductsDowngrade > 0)
                    {
                        summary += " and downgraded " + Program.JobsInQueueQ.NoOfProductsDowngrade + " application";
                        if (Program.JobsInQueueQ.NoOfProductsDowngrade != 1)
                            summary += "s";
                    }
                    summary += ". ";
                    int failCount = Program.JobsInQueueQ.NoOfProductsInstallFailed;
                    if (failCount > 1)
                        summary += failCount + " setups failed. ";
                    if (failCount == 1)
                        summary += "1 setup failed. ";
                    summaryInstall = summary;
                }
            }
            // Suffixes are appended after either branch, so a stopped run or a pending reboot is
            // noted whatever the counts.
            if (ThreadDel.BreakInstallLoop) summaryInstall += " (Stopped)";
            if (Program.ErrorSuccessRebootRequired)
                summaryInstall += " (Reboot to complete)";
            buttonStartAction.Focus();
            updateStatusLabelText = summaryInstall;
        }

        /// <summary>
        /// Called when a job ends. Three outcomes: a requested stop with jobs left pauses the run;
        /// otherwise StartToDoJobs(true) is tried and a true result keeps the run going; otherwise
        /// the run is finished and the button becomes Finish.
        /// </summary>
        private void ThreadFinished(bool lastButOneProductInQueue)
        {
            if ((ThreadDel.BreakInstallLoop) && (Program.JobsInQueueQ.Count() > 0))
            {
                // The UI is switched to Continue only once per stop; clearing BreakInstallLoop and
                // setting ResumeInstallLoopEnabled lets FormClosing allow closing and sends the
                // next Start click down the resume path.
                if (!ThreadDel.ResumeInstallLoopEnabled)
                {
                    ControlBox = true;
                    buttonStartAction.Text = "Continue";
                    buttonStartAction.Enabled = true;
                    buttonCancel.Enabled = true;
                    buttonBack.Enabled = true;
                    ThreadDel.BreakInstallLoop = false;
                    ThreadDel.ResumeInstallLoopEnabled = true;
                }
                if (ThreadDel.RetryLastItem)
                    buttonStartAction.Text = "Retry";
                return;
            }
            if (ThreadDel.StartToDoJobs(true))
            {
                // A stop requested while StartToDoJobs returned true still switches the button to
                // Finish and clears the stop flag.
                if (ThreadDel.BreakInstallLoop)
                {
                    ControlBox = true;
                    buttonStartAction.Text = "Finish";
                    labelReadyToInstallTheSelectedApplications.Visible = false;
                    buttonBack.Enabled = true;
                    buttonCancel.Enabled = true;                    
                    ThreadDel.BreakInstallLoop = false;
                    return;
                }
                // The last job cannot be stopped between jobs, so the Stop button is disabled for
                // it.
                if (lastButOneProductInQueue)
                    buttonStartAction.Enabled = false;
                return;
            }
            ControlBox = true;
            buttonStartAction.Text = "Finish";
            buttonStartAction.Enabled = true;
            buttonStartAction.Select();
            buttonCancel.Enabled = true;
            buttonBack.Enabled = true;
            ThreadDel.RunInstallActionStarted = false;
            ThreadDel.BreakInstallLoop = false;
            // Errors are copied to the program-wide flag only at the end of a run.
            if (Program.JobsInQueueQ.AnyErrorsInProcessedJobs) Program.BAnyInstallerErrors = true;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Saving the position lets the next dialog open in the same place; Close can still be
            // cancelled by FormReadyToInstall_FormClosing while a run is active.
            Program.CurrentDialogPosition = Location;
            Close();
        }

        private void FormReadyToInstall_Shown(object sender, EventArgs e)
        {
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            _refreshingConfiguration = true;
            buttonBack.Enabled = false;
            buttonCancel.Enabled = false;
            buttonStartAction.Enabled = false;
            Program.NextDlg = Program.NextDialog.ApplicationSelection;
            Program.CurrentDialogPosition = Location;
            // Without a configuration change the form closes at once; otherwise
            // backgroundWorkerReadyToInstall_RunWorkerCompleted closes it after the refresh.
            if (_installConfigChanged)
            {
                this.UseWaitCursor = true;
                backgroundWorkerReadyToInstall.RunWorkerAsync();
            }
            else
                Close();
        }

        private void FormReadyToInstall_Load(object sender, EventArgs e)
        {
            FillProductsInstallStatusNodes();
        }

        internal void FillProductsInstallStatusNodes()
        {
            // Sorting before the nodes are added keeps tree order equal to job order, so each
            // job's NodeIndex matches its node's position.
            Program.JobsInQueueQ.SortAndRearrange();
            foreach (Utils.JobInQueue jobQitem in Program.JobsInQueueQ.Jobs)
            {
                TreeNode trNode = new TreeNode(jobQitem.ProductNameInThisSetup);
                trNode.Name = jobQitem.ProductNameInThisSetup;
                // The Tag holds the product index as a string, not as an int.
                trNode.Tag = jobQitem.ProductIndex.ToString();
                jobQitem.NodeIndex = bufferedTreeViewProductsToInstallStatus.Nodes.Add(trNode);
            }
            foreach (TreeNode treeNode in bufferedTreeViewProductsToInstallStatus.Nodes)
            {
                treeNode.StateImageIndex = (int)JobListStatusIcon.Selected;
            }
            // In silent mode the run starts without user input as soon as the form loads.
            if (Program.commandArguments.SILENT_INSTALL)
                buttonStartAction.PerformClick();
        }

        /// <summary>
        /// One button with several roles, chosen in order by its Text and ThreadDel flags: close
        /// when finished or the queue is empty, stop a running loop, ignore clicks while a stop is
        /// pending, refuse while the Windows installer runs, otherwise start or resume.
        /// </summary>
        private void buttonStartAction_Click(object sender, EventArgs e)
        {
            ControlBox = false;
            _installConfigChanged = true;
            if ((buttonStartAction.Text == "Finish") ||
                (ThreadDel.RunInstallActionStarted &&
                 (Program.JobsInQueueQ.Count() == 0) &&
                 !ThreadDel.BreakInstallLoop))
            {
                Close();
                return;
            }
            // A running, unpaused loop is asked to stop; ThreadFinished acts on BreakInstallLoop
            // when the current job ends.
            if (ThreadDel.RunInstallActionStarted && !ThreadDel.ResumeInstallLoopEnabled)
            {
                ThreadDel.BreakInstallLoop = true;
                ThreadDel.ResumeInstallLoopEnabled = false;
                buttonStartAction.Text = "Stopping";
                buttonBack.Enabled = false;
                buttonCancel.Enabled = false;
                return;
            }
            // A stop is still pending, so the click is ignored.
            if (ThreadDel.BreakInstallLoop) return;
            if (Program.isMsiexec_running())
            {
                updateStatusLabelText = "Microsoft Windows installer is already running. Please wait.";
                return;
            }            
            buttonBack.Enabled = false;
            buttonCancel.Enabled = false;
            ThreadDel.BreakInstallLoop = false;
            ThreadDel.RunInstallActionStarted = true;
            ThreadDel.ResumeInstallLoopEnabled = false;
            buttonStartAction.Text = "Stop";
            // With at most one job queued there is nothing to stop between jobs, so the button is
            // disabled.
            if (Program.JobsInQueueQ.Count() <= 1) buttonStartAction.Enabled = false;
            updateStatusLabelText = "Status: Installing ...";
            ThreadDel.StartToDoJobs(true);
        }

        /// <summary>
        /// Write-only; the value must not be null, because EnsureVisible is called on the newly
        /// selected node.
        /// </summary>
        private TreeNode SelectNodeIndex
        {
            set
            {
                _nodeInWork = value;
                bufferedTreeViewProductsToInstallStatus.SelectedNode = value;
                bufferedTreeViewProductsToInstallStatus.Focus();
                bufferedTreeViewProductsToInstallStatus.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// The iconIndex argument is a state image index, a JobListStatusIcon value.
        /// </summary>
        private void SetNodeStatusIcon(int iconIndex, bool jobSuccess, bool outOfDiscSpace)
        {
            // The success result is recorded on the queue even when no node is in work.
            Program.JobsInQueueQ.setLastJobSuccess = jobSuccess;
            // Only ever set to true here, so one out-of-space job keeps the program-wide flag set.
            if (outOfDiscSpace)
                Program.OutOfDiscSpace = true;
            if (_nodeInWork != null) _nodeInWork.StateImageIndex = iconIndex;
        }

        private void SetNodeText(string nodeText)
        {
            if (_nodeInWork != null) _nodeInWork.Text = nodeText;
        }

        /// <summary>
        /// Steps the node through Rotate1..Rotate8 (indices 4..11) with wraparound. Example: at
        /// Rotate8 (11), rotating right gives Rotate1 (4); at Rotate1, rotating left gives Rotate8.
        /// A node still showing a non-rotate icon, such as Selected (0), starts at Rotate1.
        /// </summary>
        private void RotateProductIconOnJobList(bool rotateRight, bool firstRotateIcon)
        {
            // Unlike the other callbacks this has no null check, so a node must already be
            // selected.
            int setImageIndex = _nodeInWork.StateImageIndex;
            if (firstRotateIcon || setImageIndex < (int)JobListStatusIcon.Rotate1) setImageIndex = (int)JobListStatusIcon.Rotate1;
            else if (rotateRight)
                if (setImageIndex < (int)JobListStatusIcon.Rotate8)
                    setImageIndex++;
                else
                    setImageIndex = (int)JobListStatusIcon.Rotate1;
            else
                if (setImageIndex > (int)JobListStatusIcon.Rotate1)
                    setImageIndex--;
                else
                    setImageIndex = (int)JobListStatusIcon.Rotate8;
            _nodeInWork.StateImageIndex = setImageIndex;
            updateStatusLabelText = ThreadDel.JobItemInWork.LastJobPrePart + ": " +
                                    ThreadDel.JobItemInWork.JobProductNameThisSetup;
        }

        private void FormReadyToInstall_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Blocks closing by any route while a run is active and not paused.
            if (ThreadDel.RunInstallActionStarted && !ThreadDel.ResumeInstallLoopEnabled) e.Cancel = true;
        }

        private void FormReadyToInstall_Enter(object sender, EventArgs e)
        {
            // Application.UseWaitCursor applies to every open form, not just this one.
            System.Windows.Forms.Application.UseWaitCursor = _refreshingConfiguration;
        }

        /// <summary>
        /// Runs on a worker thread and touches no controls; the two follow-up calls run only when
        /// package initialisation returns true.
        /// </summary>
        private void backgroundWorkerReadyToInstall_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Program.AppConfig.InitMelvenixInstallerPackages(true))
            {
                Program.GetAllProductPackagesProductCodesFromMedia();
                Program.AppConfig.CheckInstalledMelvenixApplications();
            }

        }

        private void backgroundWorkerReadyToInstall_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checking a node during a run returns the form to its pre-run state with the button back
        /// at Start.
        /// </summary>
        private void bufferedTreeViewProductsToInstallStatus_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (ThreadDel.RunInstallActionStarted)
            {
                ControlBox = true;
                _installConfigChanged = true;
                buttonStartAction.Text = "Start";
                labelReadyToInstallTheSelectedApplications.Visible = false;
                buttonBack.Enabled = true;
                buttonCancel.Enabled = true;
                ThreadDel.BreakInstallLoop = false;
                ThreadDel.RunInstallActionStarted = false;
                ThreadDel.ResumeInstallLoopEnabled = false;
            }           
        }

        /// <summary>
        /// Write-only; in silent mode each status line is also written to Program.writeToOutput.
        /// </summary>
        private string updateStatusLabelText
        {
            set
            {
                if (Program.commandArguments.SILENT_INSTALL) Program.writeToOutput.WriteLine(value);
                textBoxStatusInstall.Text = value;
            }
        }
    }
}
