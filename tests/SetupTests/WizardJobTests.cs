/*
 * Tests the wizard's jobs through the real forms: picking applications into the shared job queue,
 * running installs and uninstalls, and whole LoopDialogs paths. Each test resets the installed
 * products, then loads the packages, the product codes on the medium and the installed
 * applications, in the order the program uses after its splash. The forms then work on the shared
 * JobsInQueueQ, NextDlg and AppConfig. Install and uninstall runs continue after the click
 * returns, so the tests keep showing the form until a button text changes or the form is disposed.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MainProg;
using Xunit;
using static MainProg.Program;

namespace SetupTests
{
    /// <summary>
    /// The wizard's jobs through the real forms and LoopDialogs' order, on the stand-ins.
    /// </summary>
    public class WizardJobTests
    {
        /// <summary>
        /// Program's state after the splash: the packages, the medium and the installed ones read.
        /// </summary>
        private static void StartAndLoad()
        {
            Support.StartProgram();
            // The package load must report success before the medium's product codes and the
            // installed applications are read.
            Assert.True(AppConfig.InitMelvenixInstallerPackages(false));
            GetAllProductPackagesProductCodesFromMedia();
            AppConfig.CheckInstalledMelvenixApplications();
        }

        /// <summary>
        /// Joins the messages of the description list, one per line, so tests can search it with
        /// Contains or split it into lines.
        /// </summary>
        private static string Description(FormApplicationsSelections form) =>
            string.Join("\n", form.listBoxDescription.Items.Cast<FormApplicationsSelections.DescriptionListBoxItem>().Select(o => o.Message));

        [Fact]
        public void CheckedProductsMakeTheQueue()
        {
            Support.ResetInstalledProducts();
            StartAndLoad();
            using (FormApplicationsSelections form = new FormApplicationsSelections())
            {
                form.Show();
                // With nothing installed the tree holds "All applications" and two groups, and
                // opening the form already queues all three applications.
                Assert.Equal(new[] { "All applications", "MELVENIX Software Reporting", "MELVENIX Software Structure" },
                    form.folderTreeD1.Nodes.Cast<TreeNode>().Select(o => o.Text));
                Assert.Equal(3, JobsInQueueQ.Count());

                // Clear all empties the queue, disables Next and puts the empty-selection text in
                // the description.
                Support.Click(form, "buttonClearAll");
                Assert.Equal(0, JobsInQueueQ.Count());
                Assert.False(form.buttonNext.Enabled);
                Assert.Equal("No application is selected for install/upgrade.", Description(form));

                TreeNode structure = form.folderTreeD1.Nodes.Cast<TreeNode>().Single(o => o.Text == "MELVENIX Software Structure");
                ProductNode beta = structure.Nodes.OfType<ProductNode>().Single(o => o.Text == "MELVENIX Software Beta");
                form.folderTreeD1.SelectedNode = beta;
                Assert.Contains("Beta analyses structures.", Description(form));
                // The key-press handler is called directly with a space to toggle the selected
                // product. The queue then holds only Beta, and the status label counts 1.
                Support.Call(form, "folderTreeD1_KeyPress", form.folderTreeD1, new KeyPressEventArgs(' '));
                Assert.Equal(new[] { "Beta" }, JobsInQueueQ.Jobs.Select(o => o.ProductNameInThisSetup));
                Assert.Equal("Status: 1 application is selected for install/upgrade", Support.Control<Label>(form, "StatusLabel").Text);

                // Selecting a group node lists the applications in that group, while the
                // icon-annotations button shows the legend for the node icons.
                form.folderTreeD1.SelectedNode = structure;
                Assert.Contains("Applications in group:", Description(form));
                Support.Click(form, "buttonShowIconAnnotations");
                Assert.Contains("Application nodes icons descriptions:", Description(form));
                // The checkbox is copied straight into AppConfig.ShowAllInstallingProductGroups.
                form.checkBoxShowAllAvailableMelvenixSoftwareGroups.Checked = true;
                Assert.True(AppConfig.ShowAllInstallingProductGroups);

                Support.Click(form, "buttonSelectAll");
                Assert.Equal(3, JobsInQueueQ.Count());
                // With three applications queued, Next leads to the install run.
                form.buttonNext.PerformClick();
                Assert.Equal(NextDialog.RunInstall, NextDlg);
            }
        }

        [Fact]
        public void PackageContentsOnTheMediumCanBeViewed()
        {
            Support.ResetInstalledProducts();
            StartAndLoad();
            string file = Path.Combine(Support.Root, "PackageContents.xml");
            // A package configuration with one product is written and its dorVversion element is
            // then cut out of the file. Reading it back must still work, and the form lists the
            // package name and "Alpha, 1.0.0" indented by a tab.
            CreatedPackageConfiguration written = new CreatedPackageConfiguration("MELVENIX Package", "20261201");
            written.AddIncludedProduct("Alpha", "20261130", "Alpha 1.0.0", "1.0.0", 1, CreatedPackageConfiguration.SesamDorVversion.V_version, "{A}", "{B}");
            written.WritePackageConfigrationToXmlFile(file);
            File.WriteAllText(file, File.ReadAllText(file).Replace("<dorVversion>V_version</dorVversion>", ""));
            // writeToOutput comes from Program through the static import.
            AppConfig.createdPackageConfiguarion = new CreatedPackageConfiguration(writeToOutput);
            AppConfig.createdPackageConfiguarion.ReadPackageConfigrationFromXmlFile(file);
            using (FormApplicationsSelections form = new FormApplicationsSelections())
            {
                form.Show();
                Support.Click(form, "buttonShowPackageContents");
                Assert.Contains("Package: 'MELVENIX Package'", Description(form));
                Assert.Contains("\tAlpha, 1.0.0", Description(form).Split('\n'));
            }
        }

        /// <summary>
        /// The queue of the three applications, as the selection leaves it.
        /// </summary>
        private static void SelectAllApplications()
        {
            Support.ResetInstalledProducts();
            StartAndLoad();
            // Building the selection form is enough to fill the queue, so the form is disposed
            // without being shown.
            using (FormApplicationsSelections selection = new FormApplicationsSelections())
                Assert.Equal(3, JobsInQueueQ.Count());
        }

        [Fact]
        public void AnInstallRunsToItsSummaryAndBackReadsTheConfigurationAgain()
        {
            SelectAllApplications();
            using (FormReadyToInstall form = new FormReadyToInstall())
            {
                form.Show();
                form.buttonStartAction.PerformClick();
                // The form is pumped until the button reads Finish; the status then counts 3 and
                // all three products are installed.
                Support.ShowUntil(form, () => form.buttonStartAction.Text == "Finish");
                Assert.Equal("Status: Successfully installed 3 applications", form.textBoxStatusInstall.Text);
                Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0", "MELVENIX Software Beta 1.0.0", "MELVENIX Software Gamma 1.0.0" }, Support.InstalledProducts());

                // Back disposes the form and sends the loop to selection. The configuration read
                // again then finds Beta installed once.
                Support.Click(form, "buttonBack");
                Support.ShowUntil(form, () => form.IsDisposed);
            }
            Assert.Equal(NextDialog.ApplicationSelection, NextDlg);
            Assert.Equal(1, AppConfig.MelvenixInstPkgs.Single(o => o.productName == "MELVENIX Software Beta").InstalledPackages.Count);
        }

        [Fact]
        public void AStopWaitsBetweenTwoPackagesAndContinueEndsTheRun()
        {
            SelectAllApplications();
            using (FormReadyToInstall form = new FormReadyToInstall())
            {
                form.Show();
                form.buttonStartAction.PerformClick();
                // While the run is going the button reads Stop. Clicking it halts between
                // packages, so exactly one package is installed when it reads Continue and the
                // status ends with "(Stopped)".
                Assert.Equal("Stop", form.buttonStartAction.Text);
                form.buttonStartAction.PerformClick();
                Support.ShowUntil(form, () => form.buttonStartAction.Text == "Continue");
                Assert.EndsWith("(Stopped)", form.textBoxStatusInstall.Text);
                Assert.Single(Support.InstalledProducts());

                // Continue installs the two remaining packages, and the Finish click leaves
                // RunInstallActionStarted false.
                form.buttonStartAction.PerformClick();
                Support.ShowUntil(form, () => form.buttonStartAction.Text == "Finish");
                Assert.Equal(3, Support.InstalledProducts().Length);
                form.buttonStartAction.PerformClick();
                Assert.False(form.ThreadDel.RunInstallActionStarted);
            }
        }

        [Fact]
        public void AMinorUpgradeIsQueuedAsAnUpgradeAndAFailedRemovalEndsIt()
        {
            Support.ResetInstalledProducts();
            Support.Install("Alpha");
            // A package for Alpha at the same version 1.0.0 but with a new product code and
            // Alpha's upgrade code is put on the medium, so Alpha is queued as an upgrade, not as
            // an install.
            Support.BuildPackage("Alpha", "1.0.0", "{A1A1A1A1-0000-0000-0000-000000000001}", Support.AlphaUpgradeCode);
            Support.PutPackage(Support.AppFolder, "Alpha", "1.0.0");
            StartAndLoad();
            using (FormApplicationsSelections selection = new FormApplicationsSelections())
                Assert.Equal(JobItemInWork.InstallAction.Upgrade, JobsInQueueQ.Jobs.Single(o => o.ProductNameInThisSetup == "Alpha").InstallAction);

            // The installed package is gone before the run, so removing it fails.
            Support.ResetInstalledProducts();
            using (FormReadyToInstall form = new FormReadyToInstall())
            {
                form.Show();
                form.buttonStartAction.PerformClick();
                Support.ShowUntil(form, () => form.buttonStartAction.Text == "Finish");
                // Only Beta and Gamma end up installed, and BAnyInstallerErrors records the failed
                // removal of Alpha.
                Assert.Equal(new[] { "MELVENIX Software Beta 1.0.0", "MELVENIX Software Gamma 1.0.0" }, Support.InstalledProducts());
                Assert.True(BAnyInstallerErrors);
                form.buttonStartAction.PerformClick();
            }
        }

        [Fact]
        public void AnUninstallRemovesTheTickedPackages()
        {
            Support.ResetInstalledProducts();
            Support.Install("Alpha");
            Support.Install("Beta");
            StartAndLoad();
            using (FormUninstall form = new FormUninstall())
            {
                form.Show();
                // Installed applications are listed by their short names, in the order Alpha,
                // Beta.
                Assert.Equal(new[] { "Alpha", "Beta" }, form.treeViewInstalledApps.Nodes.Cast<TreeNode>().Select(o => o.Text));
                // The menu items are reached by field name: select all queues both applications
                // and clear all empties the queue.
                Support.Field<ToolStripMenuItem>(form, "selectAlltoolStripMenuItem").PerformClick();
                Assert.Equal(2, JobsInQueueQ.Count());
                Support.Field<ToolStripMenuItem>(form, "clearAllSelectionsToolStripMenuItem").PerformClick();
                Assert.Equal(0, JobsInQueueQ.Count());
                // Ticking the second node, Beta, queues it alone; the form's Next button reads
                // Uninstall.
                form.treeViewInstalledApps.Nodes[1].Checked = true;

                Button uninstall = Support.Control<Button>(form, "buttonNext");
                Assert.Equal("Uninstall", uninstall.Text);
                uninstall.PerformClick();
                Support.ShowUntil(form, () => uninstall.Text == "Finish");
                Assert.Equal("Status: Successfully uninstalled 1 application", form.labelMessage.Text);
                Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0" }, Support.InstalledProducts());

                // Back sends the loop to maintenance, and the configuration read again no longer
                // holds Beta as installed.
                Support.Click(form, "buttonBack");
                Support.ShowUntil(form, () => form.IsDisposed);
            }
            Assert.Equal(NextDialog.MaintenanceSelection, NextDlg);
            Assert.Empty(AppConfig.MelvenixInstPkgs.Single(o => o.productName == "MELVENIX Software Beta").InstalledPackages);

            // A second run removes Alpha; clicking Finish afterwards ends the run and leaves
            // RunInstallActionStarted false.
            using (FormUninstall form = new FormUninstall())
            {
                form.Show();
                form.treeViewInstalledApps.Nodes[0].Checked = true;
                Button uninstall = Support.Control<Button>(form, "buttonNext");
                uninstall.PerformClick();
                Support.ShowUntil(form, () => uninstall.Text == "Finish");
                uninstall.PerformClick();
                Assert.False(form.ThreadDel.RunInstallActionStarted);
            }
        }

        /// <summary>
        /// Answers each form the dialog loop shows: it accepts the license, picks uninstall at
        /// maintenance and clicks Next. Selection and uninstall are cancelled instead, which ends
        /// the loop, so the recorded forms are exactly the path taken.
        /// </summary>
        private static void NextOrCancel(Form form)
        {
            if (form is FormLicenseAgreement license)
                license.checkBoxAgreeToLicense.Checked = true;
            if (form is FormMaintenance maintenance)
                maintenance.radioButtonUninstall.Checked = true;
            Support.Click(form, form is FormApplicationsSelections || form is FormUninstall ? "buttonCancel" : "buttonNext");
        }

        [Fact]
        public void AFirstInstallationGoesThroughLicenseConfigurationAndFoldersToTheSelection()
        {
            Support.ResetInstalledProducts();
            Support.StartProgram();
            // With nothing installed, the path runs from the license agreement through license
            // configuration and folders to selection.
            Assert.Equal(new[] { "FormLicenseAgreement", "LicenseManagerConfig", "FormDestinationFolders", "FormApplicationsSelections" },
                Support.Drive(Support.LoopDialogs, NextOrCancel).Forms);

            // Started as a program and cancelled at the license agreement, the wizard ends with
            // success: Cancel is clicked until the window is gone.
            var wizard = Support.RunSetup(Support.NewMedium(), window =>
            {
                // The same point is clicked every 500 ms for as long as the click command
                // succeeds.
                while (Support.Run("xdotool", Support.Root, "mousemove", "--window", window, "470", "364", "click", "1").ExitCode == 0)
                    Thread.Sleep(500);
            });
            // An exit code of 0 shows that cancelling at the first page still counts as success.
            Assert.Equal(0, wizard.ExitCode);
        }

        [Fact]
        public void OnceSomethingIsInstalledTheWizardOffersTheMaintenanceChoice()
        {
            Support.ResetInstalledProducts();
            Support.Install("Gamma");
            Support.StartProgram();
            // With Gamma installed, the license agreement leads to maintenance, and choosing
            // uninstall there opens the uninstall form.
            Assert.Equal(new[] { "FormLicenseAgreement", "FormMaintenance", "FormUninstall" }, Support.Drive(Support.LoopDialogs, NextOrCancel).Forms);
        }
    }
}
