/*
 * Tests the wizard pages shown before application selection by building each real form, setting
 * its controls, clicking its buttons and then checking the static NextDlg that the form leaves for
 * the dialog loop. Most tests first bring the program to a known state with nothing installed,
 * because where a page leads depends on what is installed. For example, the license agreement
 * leads to license configuration on a clean machine and to maintenance once a product is
 * installed. The tests that change the registry or the user config file remove those changes
 * again.
 */
using System.IO;
using System.Windows.Forms;
using MainProg;
using Microsoft.Win32;
using Xunit;
using static MainProg.Program;

namespace SetupTests
{
    /// <summary>
    /// The dialogs that LoopDialogs opens before the application selection, through the real forms.
    /// </summary>
    public class WizardDialogTests
    {
        /// <summary>
        /// Installed products are reset before the program starts, and the installed applications
        /// are read after it starts, so the forms see an empty installed set.
        /// </summary>
        private static void StartWithNothingInstalled()
        {
            Support.ResetInstalledProducts();
            Support.StartProgram();
            AppConfig.CheckInstalledMelvenixApplications();
        }

        [Fact]
        public void LicenseAgreementHoldsNextBackUntilAcceptedThenLeadsOn()
        {
            StartWithNothingInstalled();
            using (FormLicenseAgreement form = new FormLicenseAgreement())
            {
                form.Show();
                // Next starts disabled and only the agree box enables it, so the page cannot be
                // left forward without accepting.
                Assert.False(form.buttonNext.Enabled);
                form.checkBoxAgreeToLicense.Checked = true;
                Assert.True(form.buttonNext.Enabled);
                form.buttonNext.PerformClick();
                Assert.Equal(NextDialog.LicenseConfiguration, NextDlg);
            }

            // The same license steps now lead to maintenance, because one product is installed and
            // the installed applications are read again before the form is built.
            Support.Install("Alpha");
            AppConfig.CheckInstalledMelvenixApplications();
            using (FormLicenseAgreement form = new FormLicenseAgreement())
            {
                form.Show();
                form.checkBoxAgreeToLicense.Checked = true;
                form.buttonNext.PerformClick();
                Assert.Equal(NextDialog.MaintenanceSelection, NextDlg);
            }
        }

        [Fact]
        public void MaintenanceLeadsToTheChosenJob()
        {
            StartWithNothingInstalled();
            // The shared selection is set before construction because the form checks the matching
            // radio button while it is being built, as the next assertion shows.
            MaintDialogSelection = MaintenanceDialogSelection.UninstallApplications;
            using (FormMaintenance form = new FormMaintenance())
            {
                Assert.True(form.radioButtonUninstall.Checked);
                form.Show();
                form.buttonNext.PerformClick();
                Assert.Equal(NextDialog.UninstallApplications, NextDlg);
            }
            using (FormMaintenance form = new FormMaintenance())
            {
                form.Show();
                form.radioButtonInstall.Checked = true;
                form.buttonNext.PerformClick();
                Assert.Equal(NextDialog.ApplicationSelection, NextDlg);
                // Choosing install writes the choice back into the shared MaintDialogSelection as
                // well as setting NextDlg.
                Assert.Equal(MaintenanceDialogSelection.InstallOrUpgradeApplications, MaintDialogSelection);
            }
            using (FormMaintenance form = new FormMaintenance())
            {
                form.Show();
                // Back from maintenance returns the loop to the license agreement.
                Support.Click(form, "buttonBack");
                Assert.Equal(NextDialog.LicenseAgreement, NextDlg);
            }
        }

        [Fact]
        public void LicenseConfigurationShowsTheServersAndInstallsTheLicenseManager()
        {
            StartWithNothingInstalled();
            // Two servers are separated by a semicolon in the registry value; the label shows them
            // one per line with a two-space indent after the first.
            using (RegistryKey flexlm = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FLEXlm License Manager"))
                flexlm.SetValue("MELVENIX_LICENSE_FILE", "27000@license1;27001@license2");
            using (LicenseManagerConfig form = new LicenseManagerConfig())
            {
                form.GetMelvenixLicserversFromRegistry();
                Assert.Contains("27000@license1\n  27001@license2", form.labelLicenseServers.Text);
                // Before the license manager runs, its version label reads "Not installed".
                // Running it installs version 1.0.0, which both the label and the installed
                // product list then show.
                SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(form);
                Assert.Equal("Not installed", form.labelInstalledVersionMELVENIXSlLicman.Text);

                form.Show();
                form.buttonRunMELVENIXLicenseManager.PerformClick();
                Assert.Equal("1.0.0", form.labelInstalledVersionMELVENIXSlLicman.Text);
                Assert.Equal(new[] { "MELVENIX Software License Manager 1.0.0" }, Support.InstalledProducts());
                form.buttonNext.PerformClick();
                Assert.Equal(NextDialog.DestinationFolder, NextDlg);
            }
            // Once the key is removed, reading the servers again gives the fallback text instead
            // of an empty list.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\FLEXlm License Manager");
            using (LicenseManagerConfig form = new LicenseManagerConfig())
            {
                form.GetMelvenixLicserversFromRegistry();
                Assert.Equal("No license server is set for MELVENIX applications", form.labelLicenseServers.Text);
            }
        }

        [Fact]
        public void DestinationFoldersAreSavedAndAClashKeepsTheDialogOpen()
        {
            // The file is written before the program starts so that startup reads settings that
            // hold only the 32-bit folder.
            string userConfig = Path.Combine(Support.Root, "LocalAppData", "MELVENIX", "MELVENIX - Software Installer", "userconfig.config");
            Directory.CreateDirectory(Path.GetDirectoryName(userConfig));
            File.WriteAllText(userConfig, "<ApplicationSettingsUserData><SelectedRootFolder32Bits>C:\\Apps32\\</SelectedRootFolder32Bits></ApplicationSettingsUserData>");
            StartWithNothingInstalled();
            try
            {
                // A file without some folders is saved again as a silent run saves it.
                AppConfig.UserAppSettings.SaveSettings();
                string folder64 = Path.Combine(Support.Root, "Apps64") + "\\";
                using (FormDestinationFolders form = new FormDestinationFolders())
                {
                    form.Show();
                    form.textBoxFolder64Bits.Text = folder64;
                    form.buttonNext.PerformClick();
                    Assert.Equal(NextDialog.ApplicationSelection, NextDlg);
                }
                Assert.Contains(folder64, File.ReadAllText(userConfig));

                // A save that could not write the file does not keep the next one from writing.
                File.Delete(userConfig);
                // A directory with the file's name makes the write fail, and exactly one message
                // box is expected. After the directory is removed, the next save must write the
                // file with the workspace folder set in between.
                Directory.CreateDirectory(userConfig);
                AppConfig.UserAppSettings.SelectedWorkspaceFolder = Path.Combine(Support.Root, "Work");
                Assert.Single(Support.AnswerMessageBoxes(AppConfig.UserAppSettings.SaveSettings));
                Directory.Delete(userConfig);
                AppConfig.UserAppSettings.SaveSettings();
                Assert.Contains(Path.Combine(Support.Root, "Work"), File.ReadAllText(userConfig));

                // NextDlg is set to Finished first, so the later assertion proves that the clash
                // leaves it unchanged.
                NextDlg = NextDialog.Finished;
                using (FormDestinationFolders form = new FormDestinationFolders())
                {
                    form.Show();
                    // The 32-bit box gets the same folder as the 64-bit box, which is the clash
                    // the form refuses.
                    form.textBoxFolder32Bits.Text = folder64;
                    Assert.Equal(new[] { "You cannot use the same folder for 32 and 64-bit applications" },
                        Support.AnswerMessageBoxes(() => form.buttonNext.PerformClick()));
                    Assert.True(form.Visible);
                    Assert.Equal(NextDialog.Finished, NextDlg);
                }
            }
            finally
            {
                // The file is deleted even when an assertion fails, so later tests do not start
                // with these saved folders.
                File.Delete(userConfig);
            }
        }

        [Fact]
        public void AFailedLoadEndsTheWizard()
        {
            // Beta's configuration row is given Alpha's upgrade code. The load then reports
            // "already exists", sets ErrorsFound and ends the loop at Finished without opening any
            // form. The close callback is only there for a form that might appear.
            Support.WithConfiguration(configuration =>
                Support.Row(configuration, "InstallPackages", "ProductName", "MELVENIX Software Beta").Element("UpgradeCode").Value = Support.AlphaUpgradeCode,
                () =>
                {
                    Support.StartProgram();
                    var (forms, messages) = Support.Drive(Support.LoopDialogs, form => form.Close());
                    Assert.Empty(forms);
                    Assert.Contains(messages, text => text.Contains("already exists"));
                    Assert.True(AppConfig.ErrorsFound);
                    Assert.Equal(NextDialog.Finished, NextDlg);
                });
        }
    }
}
