using System.IO;
using System.Reflection;
using MainProg;
using Microsoft.Win32;
using Xunit;

namespace SetupTests
{
    /// <summary>
    /// The command-line jobs, with setup.exe started as a process under the stand-ins' environment.
    /// A Linux exit status keeps 8 bits of setup.exe's exit code.
    /// </summary>
    public class CommandLineJobTests
    {
        /// <summary>
        /// 21000 is 82 × 256 + 8, so the low byte is 8.
        /// </summary>
        private const int NotValidArguments = 21000 & 0xFF;

        [Fact]
        public void HelpShowsTheApplicationsAndGroupsOfTheMedium()
        {
            Support.ResetInstalledProducts();
            Support.Install("Beta");
            int exitCode = 0;
            // Assert.Single requires the run to produce exactly one item, and that item is the
            // help text checked below.
            string help = Assert.Single(Support.AnswerMessageBoxes(() =>
                exitCode = (int)typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { "HELP" } })));
            // In-process the full 21000 comes back; as a process the same code would surface as 8.
            Assert.Equal(21000, exitCode);
            Assert.Contains("where <group> is one of: \"structure, reporting, all_applications\"", help);
            Assert.Contains("(or \"all\"):\n  \"Alpha, Beta, Gamma, License Manager\"", help);
            // Only Beta is listed as installed, because only Beta was installed above.
            Assert.Contains("installed applications (or \"all\"):\n\"Beta\"", help);
        }

        [Fact]
        public void ClashingArgumentsOrAnUnknownApplicationStopTheRun()
        {
            Support.ResetInstalledProducts();
            string medium = Support.NewMedium();
            var clash = Support.RunSetup(medium, "INSTALL_APPLICATION=Alpha", "UNINSTALL_APPLICATION=Beta");
            // 21010 & 0xFF is 18.
            Assert.Equal(21010 & 0xFF, clash.ExitCode);
            Assert.Contains("You can only use either INSTALL_APPLICATION or UNINSTALL_APPLICATION", clash.Output);
            var unknown = Support.RunSetup(medium, "INSTALL_APPLICATION=Delta");
            Assert.Equal(NotValidArguments, unknown.ExitCode);
            Assert.Contains("Application name \"Delta\" is not valid", unknown.Output);
            // Neither failed run may register anything.
            Assert.Empty(Support.InstalledProducts());
        }

        [Fact]
        public void InstallApplicationInstallsTheNamedApplicationsThenAll()
        {
            Support.ResetInstalledProducts();
            string medium = Support.NewMedium();
            // The lowercase "alpha" must still be accepted.
            var named = Support.RunSetup(medium, "INSTALL_APPLICATION=alpha,Beta");
            Assert.Equal(0, named.ExitCode);
            Assert.Contains("Summary: Successfully installed 2 applications", named.Output);
            Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0", "MELVENIX Software Beta 1.0.0" }, Support.InstalledProducts());

            var all = Support.RunSetup(medium, "INSTALL_APPLICATION=all");
            Assert.Equal(0, all.ExitCode);
            // After "all", four products are registered in total.
            Assert.Equal(4, Support.InstalledProducts().Length);
        }

        [Fact]
        public void InstallApplicationGroupInstallsTheApplicationsOfTheGroup()
        {
            Support.ResetInstalledProducts();
            var run = Support.RunSetup(Support.NewMedium(), "INSTALL_APPLICATION_GROUP=Reporting");
            Assert.Equal(0, run.ExitCode);
            // The Reporting group yields exactly Alpha and Gamma.
            Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0", "MELVENIX Software Gamma 1.0.0" }, Support.InstalledProducts());

            Support.ResetInstalledProducts();
            string medium = Support.NewMedium();
            Directory.Delete(Path.Combine(medium, "Gamma"), true);
            var missing = Support.RunSetup(medium, "INSTALL_APPLICATION_GROUP=Reporting", "SKIP_REBOOT_CHECK");
            // With Gamma's folder removed, the run ends with 21004 & 0xFF = 12, yet Alpha from the
            // same group is still installed.
            Assert.Equal(21004 & 0xFF, missing.ExitCode);
            Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0" }, Support.InstalledProducts());
        }

        [Fact]
        public void UpdateOnlyInstalledApplicationsInstallsTheNewVersion()
        {
            Support.ResetInstalledProducts();
            Support.Install("Alpha");
            string medium = Support.NewMedium();
            // Only Alpha is installed, so it alone gets the 2.0.0 package. The check below expects
            // a single Alpha entry at the new version.
            Support.PutPackage(medium, "Alpha", "2.0.0");
            var run = Support.RunSetup(medium, "UPDATE_ONLY_INSTALLED_APPLICATIONS");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Upgrading: Alpha", run.Output);
            Assert.Equal(new[] { "MELVENIX Software Alpha 2.0.0" }, Support.InstalledProducts());
        }

        [Fact]
        public void UninstallApplicationRemovesANameOrAllAndReportsOneNotInstalled()
        {
            Support.ResetInstalledProducts();
            foreach (string name in new[] { "Alpha", "Beta", "Gamma" })
                Support.Install(name);
            string medium = Support.NewMedium();
            var beta = Support.RunSetup(medium, "UNINSTALL_APPLICATION=Beta");
            Assert.Equal(0, beta.ExitCode);
            Assert.Contains("Summary: Successfully uninstalled 1 application", beta.Output);
            Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0", "MELVENIX Software Gamma 1.0.0" }, Support.InstalledProducts());

            var missing = Support.RunSetup(medium, "UNINSTALL_APPLICATION=Beta");
            // Naming an application that is no longer installed ends with code 8.
            Assert.Equal(NotValidArguments, missing.ExitCode);
            Assert.Contains("This application is not installed on this computer: Beta", missing.Output);

            Assert.Equal(0, Support.RunSetup(medium, "UNINSTALL_APPLICATION=all").ExitCode);
            Assert.Empty(Support.InstalledProducts());
        }

        [Fact]
        public void APendingRebootStopsTheRunUnlessTheCheckIsSkipped()
        {
            Support.ResetInstalledProducts();
            string medium = Support.NewMedium();
            const string sessionManager = @"System\CurrentControlSet\Control\Session Manager";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(sessionManager))
                key.SetValue("PendingFileRenameOperations", new[] { @"\??\C:\Program Files\MELVENIX\Alpha\alpha.dll", "" }, RegistryValueKind.MultiString);
            try
            {
                var stopped = Support.RunSetup(medium, "INSTALL_APPLICATION=Alpha");
                // 3010 & 0xFF is 194. Nothing may be installed while the reboot is pending.
                Assert.Equal(3010 & 0xFF, stopped.ExitCode);
                Assert.Contains("A reboot is required", stopped.Output);
                Assert.Empty(Support.InstalledProducts());

                Assert.Equal(0, Support.RunSetup(medium, "INSTALL_APPLICATION=Alpha", "SKIP_REBOOT_CHECK").ExitCode);
                Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0" }, Support.InstalledProducts());
            }
            finally
            {
                // Removes the value even if an assertion failed, so later tests do not see a
                // pending reboot.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(sessionManager))
                    key.DeleteValue("PendingFileRenameOperations");
            }
        }

        [Fact]
        public void AMissingSoftwareProductsStopsTheRun()
        {
            // No reset here, because the run is expected to stop before any installing.
            string medium = Support.NewMedium();
            File.Delete(Path.Combine(medium, "SoftwareProducts.xml"));
            var run = Support.RunSetup(medium, "INSTALL_APPLICATION=Alpha");
            // 21009 & 0xFF is 17. The expected path joins the medium and the file name with a
            // backslash.
            Assert.Equal(21009 & 0xFF, run.ExitCode);
            Assert.Contains("File does not exist: " + medium + "\\SoftwareProducts.xml", run.Output);
        }

        [Fact]
        public void AnUnreadablePackageContentsIsShownAfterTheSilentRun()
        {
            Support.ResetInstalledProducts();
            string medium = Support.NewMedium();
            File.WriteAllText(Path.Combine(medium, "PackageContents.xml"),
                "<PackageContents><packageName>P</packageName><includedApplication><includedProduct><packageStatus>high</packageStatus></includedProduct></includedApplication></PackageContents>");
            var run = Support.RunSetup(medium, "INSTALL_APPLICATION=Alpha");
            // The silent install of Alpha still goes through. The unreadable file is then reported
            // in the output and in message boxes, all with the product caption, and the run ends
            // with 8.
            Assert.Equal(NotValidArguments, run.ExitCode);
            Assert.Contains("Failed to read file", run.Output);
            Assert.NotEmpty(run.Boxes);
            Assert.All(run.Boxes, caption => Assert.Equal("MELVENIX - Software Installer", caption));
            Assert.Equal(new[] { "MELVENIX Software Alpha 1.0.0" }, Support.InstalledProducts());
        }
    }
}
