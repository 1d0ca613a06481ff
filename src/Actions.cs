/*
 * Runs the setup commands of the job at the head of the install queue, either on the calling
 * thread or on a worker thread, and reports each result through Windows Installer exit codes.
 * ThreadDelegates keeps the loop flags and the UI callbacks, and workProsess reads the same
 * instance through its static m_td field. Both m_td and m_form must be assigned before
 * StartToDoJobs starts the worker. On the worker thread every UI change goes through
 * m_form.Invoke, so it runs on the form's thread. Before an msiexec install runs, its package is
 * costed to find out whether the target disk has room.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using WindowsInstaller;
using static MainProg.Utils;

namespace MainProg
{
    [Localizable(false)]
    public class ThreadDelegates
    {
        /// <summary>
        /// Base icon index used for failures. The success icon is taken as this value minus 2,
        /// which is index 1.
        /// </summary>
        internal const int DefaultInstallIconIndex = 3;

        internal bool RunInstallActionStarted = false;
        internal bool BreakInstallLoop = false;
        internal bool ResumeInstallLoopEnabled = false;
        internal bool RetryLastItem = false;

        /// <summary>
        /// Current job, replaced for each product by RunSyncronousInstallOrUpdate or by the
        /// workProsess constructor; GetProcessExitStatus reads its names and result text.
        /// </summary>
        internal JobItemInWork JobItemInWork = null;
        internal Thread m_WorkingThread = null;
        internal DelegateGetProcessExitStatus m_DelegateGetProcessExitStatus = null;
        internal DelegateUpdateJobStatus m_UpdateJobStatus = null;
        public DelegateTraadFinished m_DelegateTreadFinished = null;
        public DelegateGetInstallSummary m_DelegateGetInstallSummary = null;
        public DelegateRotateProductIconOnJobList m_DelegateRotateProductIconOnJobList = null;
        public DelegateSetNodeStatusIcon m_DelegateSetNodeStatusIcon = null;
        public DelegateSetNodeInFocus m_DelegateSetNodeInFocus = null;
        public DelegateSelectNodeByTag m_DelegateSelectNodeByTag = null;
        public DelegateSetNodeText m_DelegateSetNodeText = null;
        public DelegateRemoveCurrentNode m_DelegateRemoveCurrentNode = null;


        /// <summary>
        /// Returns false, and starts nothing, when the queue is empty or a stop was requested.
        /// Otherwise it flags the head job's queue position and runs it, returning true.
        /// </summary>
        internal bool StartToDoJobs(bool useAsyncTread)
        {
            // Every product node is unchecked before a job starts, including when the method then
            // returns false.
            foreach (InstallPackages product in Program.AppConfig.MelvenixInstPkgs)
            {
                product.NodeProp.Checked = false;
            }

            if (Program.JobsInQueueQ.Count() <= 0 || BreakInstallLoop)
            {
                // The stop request is consumed here, so the call after a stop can run the queue
                // again.
                BreakInstallLoop = false;
                return false;
            }

            // With one job left, the head job gets both flags, because a count of 1 also passes
            // the check for 2. With two jobs left, it gets only LastButOneProductInQueue.
            if (Program.JobsInQueueQ.Count() <= 1)
                Program.JobsInQueueQ.Jobs[0].LastProductInQueue = true;

            if (Program.JobsInQueueQ.Count() <= 2)
                Program.JobsInQueueQ.Jobs[0].LastButOneProductInQueue = true;

            // After a disk-space failure, the skipped job is put back before FirstInQueue is read,
            // so it is tried again.
            if (RetryLastItem)
                Program.JobsInQueueQ.RevertRemoveFirstItemInQueue();

            if (useAsyncTread)
            {
                this.m_WorkingThread = new Thread(new ParameterizedThreadStart(WorkerThreadFunction));
                this.m_WorkingThread.Name = "working  ...";
                // The worker does not use this instance directly; it acts on workProsess.m_td and
                // workProsess.m_form.
                this.m_WorkingThread.Start(Program.JobsInQueueQ.FirstInQueue);
            }
            else
            {
                RunSyncronousInstallOrUpdate(Program.JobsInQueueQ.FirstInQueue);
            }

            return true;
        }

        /// <summary>
        /// Runs on the calling thread and writes progress to Program.writeToOutput. The product
        /// line opens with a prefix and the product name, and a later WriteLine ends it.
        /// </summary>
        private void RunSyncronousInstallOrUpdate(JobInQueue applicationToInstall)
        {
            this.JobItemInWork = new JobItemInWork(applicationToInstall);

            if (JobItemInWork.SetupCommands.ProcessStartInfo.Count > 0)
            {
                Program.writeToOutput.Write(JobItemInWork.LastJobPrePart + ": " + InstallPackage.GetProductNameExMelvenixSoftware(JobItemInWork.JobProductNameThisSetup));
            }

            foreach (ProcessStartInfo processStartInfo in this.JobItemInWork.SetupCommands.ProcessStartInfo)
            {
                // A command is the product's last when it is the final entry in the list. A
                // failing exit code below can also make it the last.
                bool lastJobForThisProduct = this.JobItemInWork.SetupCommands.ProcessStartInfo.IndexOf(processStartInfo) == this.JobItemInWork.SetupCommands.ProcessStartInfo.Count - 1;
                bool bIOutOfDiskSpace = workProsess.IsOutOfDiskSpace(processStartInfo, this.JobItemInWork.Installdir);
                if (bIOutOfDiskSpace)
                {
                    Program.writeToOutput.WriteLine(", insufficent free disk space available");
                    BreakInstallLoop = true;
                    RetryLastItem = true;
                    // Unlike the worker path, this path writes a plain line and sets the queue and
                    // disk flags. It updates no node.
                    Program.JobsInQueueQ.setLastJobSuccess = false;
                    Program.OutOfDiscSpace = true;
                }
                else
                {
                    using (Process p = Process.Start(processStartInfo))
                    {
                        if (p != null)
                        {
                            p.WaitForExit();
                            // A failing command is the product's last, as on the worker thread.
                            if (p.ExitCode != 0 && p.ExitCode != 1641 && p.ExitCode != 3010)
                                lastJobForThisProduct = true;
                            this.GetProcessExitStatus(p.ExitCode, lastJobForThisProduct, applicationToInstall.Install);
                        }
                    }
                }
                if (lastJobForThisProduct)
                {
                    // The result text is set only on failure, so a successful product just ends
                    // its output line.
                    if (this.JobItemInWork.JobActionResultString.Length > 0)
                        Program.writeToOutput.WriteLine(", " + this.JobItemInWork.JobActionResultString.ToLower());
                    else
                        Program.writeToOutput.WriteLine("");
                }
                // Out of disk space ends the product's commands even when the command was not its
                // last.
                if (bIOutOfDiskSpace || lastJobForThisProduct)
                    break;
            }
        }

        private static void WorkerThreadFunction(object workerJobInQueue)
        {
            new workProsess((JobInQueue)workerJobInQueue);
            workProsess.Run();
        }

        internal delegate void DelegateGetProcessExitStatus(int processExitCode, bool lastJobForThisProduct, bool install);
        /// <summary>
        /// Sets the failure icon and replaces the node text with the message. The worker sends its
        /// error messages through m_UpdateJobStatus.
        /// </summary>
        internal void UpdateJobStatus(string statusMessage)
        {
            this.m_DelegateSetNodeStatusIcon(DefaultInstallIconIndex, false, false);
            this.m_DelegateSetNodeText(statusMessage);
        }
        internal delegate void DelegateUpdateJobStatus(string statusMessage);

        public delegate void DelegateTraadFinished(bool lastButOneProductInQueue);
        public delegate void DelegateGetInstallSummary();
        public delegate void DelegateRotateProductIconOnJobList(bool rotateRight, bool initRotateIcon);
        public delegate void DelegateSetNodeStatusIcon(int SetIconIndex, bool JobSuccess, bool OutOfDiskSpace);
        public delegate void DelegateSetNodeInFocus(int nodeIndex);
        public delegate void DelegateSelectNodeByTag(string nodeTag);
        public delegate void DelegateSetNodeText(string nodeText);
        public delegate void DelegateRemoveCurrentNode();
        /// <summary>
        /// Sorts an exit code into success or failure and updates the current node. In the
        /// synchronous path it runs on the calling thread; the worker reaches it through Invoke.
        /// </summary>
        internal void GetProcessExitStatus(int exitCode, bool lastJobForThisProduct, bool install)
        {
            if (exitCode == 1641 || exitCode == 3010) // ok but reboot required, see http://support.microsoft.com/kb/244285/en-us
                Program.ErrorSuccessRebootRequired = true;
            switch (exitCode)
	        {   // success etc: http://msdn.microsoft.com/en-us/library/ms537386(v=vs.85).aspx
		        case 0:     // Action completed successfully.
		        case 1638:  // This version of %1 is already installed. Setup will now exit.
                case 1641:	// The requested operation completed successfully. The system will be restarted so the changes can take effect.
                case 3010:
			        break;
                default:
                    {
                        // A failure sets the icon and result text, marks that some installer
                        // failed, and returns before the success handling below. Example: exit
                        // code 1603 gives "<LastJobToDo> failed, return code: 1603".
                        this.m_DelegateSetNodeStatusIcon(DefaultInstallIconIndex, false, false); // Red cross icon 
                        JobItemInWork.JobActionResultString = (exitCode == 1602) ? JobItemInWork.LastJobToDo.ToLower() + " canceled by user" : JobItemInWork.LastJobToDo + " failed, return code: " + exitCode;
                        if (this.JobItemInWork.JobActionResultString.Length > 0)
                            this.m_DelegateSetNodeText(this.JobItemInWork.JobProductNameThisSetup + ", " + this.JobItemInWork.JobActionResultString);
                        Program.BAnyInstallerErrors = true;
                        if (exitCode == 1602) // User clicked cancel
                        {
                            // A cancel also stops the queue: StartToDoJobs returns false on its
                            // next call, and the worker shows the summary.
                            BreakInstallLoop = true;
                        }    
                    }
                    return;
	        }
            if (exitCode == 1638) // 1638: Product already installed
            {
                Program.JobsInQueueQ.SetLastJobAlreadyInstalled = true;
            }
            // Success is shown only after the product's final command. An install gets index 1 and
            // the success flag. An uninstall removes its node from the list.
            if (lastJobForThisProduct)
            {
            	if (install)
                	this.m_DelegateSetNodeStatusIcon(DefaultInstallIconIndex - 2, true, false); // Green check icon 
                else
                    m_DelegateRemoveCurrentNode();
            }
        }
    }

    [Localizable(false)]
    public class workProsess
    {
        /// <summary>
        /// Form whose Invoke moves the worker's delegate calls onto the UI thread. Run also checks
        /// IsHandleCreated on it when reporting an exception.
        /// </summary>
        internal static Form m_form = null;

        internal static ThreadDelegates m_td;

        /// <summary>
        /// Only stores the job on the shared m_td, and Run then reads it from there. The object
        /// itself holds no state.
        /// </summary>
        internal workProsess(JobInQueue nodeproductInstall)
        {
            m_td.JobItemInWork = new JobItemInWork(nodeproductInstall);
        }

        internal static void Run()
        {
            bool lastJobForThisProduct = false;
            bool rotateArrow = true;

            // Runs on the worker thread, one command at a time; the loop ends early on a
            // disk-space failure or a failing command.
            foreach (ProcessStartInfo info in m_td.JobItemInWork.SetupCommands.ProcessStartInfo)
            {
                if (m_td.JobItemInWork.SetupCommands.ProcessStartInfo.IndexOf(info) == (m_td.JobItemInWork.SetupCommands.ProcessStartInfo.Count - 1))
                {
                    lastJobForThisProduct = true;
                }
                int exitCode = 0;

                bool bIsOutOfDiskSpace = false;

                try
                {
                    // Installs focus the node by index and check disk space. Uninstalls select
                    // their node by tag and skip the disk check.
                    if (m_td.JobItemInWork.Install)
                    {
                        m_form.Invoke(m_td.m_DelegateSetNodeInFocus, m_td.JobItemInWork.JobNodeInstallIndex);

                        bIsOutOfDiskSpace = IsOutOfDiskSpace(info, m_td.JobItemInWork.Installdir);
                    }
                    else
                    {
                        m_form.Invoke(m_td.m_DelegateSelectNodeByTag, m_td.JobItemInWork.JobNodeTag);
                    }
                    if (bIsOutOfDiskSpace)
                    {
                        lastJobForThisProduct = true;
                        m_form.Invoke(m_td.m_UpdateJobStatus, m_td.JobItemInWork.JobProductNameThisSetup + ", insufficent disk space available");
                        m_form.Invoke(m_td.m_DelegateSetNodeStatusIcon, ThreadDelegates.DefaultInstallIconIndex, false, true);
                        m_td.RetryLastItem = true;
                        m_td.BreakInstallLoop = true;
                    }
                    else
                    {
                        // If Process.Start returns null, the loop below is skipped, exitCode stays
                        // 0, and the command is reported as a success.
                        Process p = Process.Start(info);
                        // Poll every 400 ms and rotate the job icon until the installer has exited;
                        // only the first rotation initialises the icon.
                        while (p != null)
                        {
                            m_form.Invoke(m_td.m_DelegateRotateProductIconOnJobList, lastJobForThisProduct, rotateArrow);
                            rotateArrow = false;
                            Thread.Sleep(400);
                            if (p.HasExited)
                            {
                                // Unlike GetProcessExitStatus, 1638 is not listed here, so an
                                // already-installed result ends the product's commands.
                                // GetProcessExitStatus still counts it as a success.
                                switch (p.ExitCode)
                                {
                                    case 0: // Success
                                    case 1641: // ok but restart initiated
                                    case 3010: // ok but reboot required: http://support.microsoft.com/kb/244285/en-us
                                        break;
                                    default: 
                                        lastJobForThisProduct = true; // Red exclamation mark (fail)
                                        break;
                                }
                                exitCode = p.ExitCode;
                                break;
                            }
                        }
                        m_form.Invoke(m_td.m_DelegateGetProcessExitStatus, exitCode, lastJobForThisProduct, m_td.JobItemInWork.Install);
                        p?.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // When the form cannot take the message, it is shown in a message box instead.
                    // A command that cannot start fails the product and ends its commands.
                    lastJobForThisProduct = true;
                    Program.BAnyInstallerErrors = true;
                    if (m_form.IsHandleCreated)
                    {
                        m_form.Invoke(m_td.m_UpdateJobStatus, m_td.JobItemInWork.JobProductNameThisSetup + ", install failed: " + ex.Message);
                    }
                    else
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
                // Out of disk space, a failure, an exception or the final command each end this
                // product's command loop.
                if (bIsOutOfDiskSpace || lastJobForThisProduct)
                    break;
            }
            // The summary appears after the last queued job, or when a cancel or disk-space
            // failure stops the loop.
            if (m_td.JobItemInWork.LastJobItemInQueue || m_td.BreakInstallLoop)
            {
                m_form.Invoke(m_td.m_DelegateGetInstallSummary);
            }
            // This always runs when Run ends, and it passes the job's last-but-one flag to the UI.
            m_form.Invoke(m_td.m_DelegateTreadFinished, m_td.JobItemInWork.LastButOneJobItemInQueue);
        }
        /// <summary>
        /// Returns true only when an msiexec install names a .msi package whose costing reports too
        /// little disk space. Any other command returns false. When called from Run, an exception
        /// here is reported like a failed start.
        /// </summary>
        internal static bool IsOutOfDiskSpace(ProcessStartInfo action, string installdir)
        {
            bool isOutOfDiskSpace = false;
            if (m_td.JobItemInWork.SetupCommands.InstallAction == JobItemInWork.InstallAction.Install
                && action.FileName.Equals("msiexec.exe", StringComparison.CurrentCultureIgnoreCase))
            {
                // Windows Installer shows no UI while this process opens and costs the package.
                Program.Msinstaller.UILevel = MsiUILevel.msiUILevelNone;
                // Example: arguments /i "setup.msi" /qn split on quotes into "/i ", "setup.msi"
                // and " /qn". The first part trims to "/i", so the quoted second part is the path.
                // Unquoted arguments leave the whole string as the first part, which fails the
                // .msi test.
                string msiPath = action.Arguments.Split('\"')[0].Trim();

                if (msiPath.Equals("/i"))
                    msiPath = action.Arguments.Split('\"')[1].Trim();

                if (msiPath.EndsWith(".msi", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Run msi action like CostInitialize, FileCost, CostFinalize and InstallValidate
                    // in order to verify the "VerifyDiskSpace" configuration.
                    Database msiDatabase = Program.Msinstaller.OpenDatabase(msiPath, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly);
                    Session msiSession = Program.Msinstaller.OpenPackage(msiDatabase, 0);

                    // When the command sets INSTALLDIR, the session costs against the job's
                    // install directory instead of the package default.
                    if (action.Arguments.Contains("INSTALLDIR"))
                        msiSession["INSTALLDIR"] = installdir;

                    msiSession.DoAction("CostInitialize");
                    msiSession.DoAction("FileCost");
                    msiSession.DoAction("CostFinalize");
                    msiSession.DoAction("InstallValidate");

                    isOutOfDiskSpace = !msiSession.VerifyDiskSpace;

                    // The session is released before the database it was opened from.
                    if (Marshal.IsComObject(msiSession)) Marshal.FinalReleaseComObject(msiSession);
                    if (Marshal.IsComObject(msiDatabase)) Marshal.FinalReleaseComObject(msiDatabase);
                }
            }
            return isOutOfDiskSpace;
        }

    }
}
