/*
 * Runs a Windows Forms setup program that installs, upgrades or uninstalls application packages
 * found in subfolders of its own folder. It works either through a chain of dialogs or, when
 * install, uninstall or update arguments are given, silently with its output on the console. Main
 * builds the output writer, the application configuration and the parsed command line in that
 * order, because argument parsing logs through the writer and resets state held in the
 * configuration. Main then runs a fixed series of environment checks, each of which can end the
 * run with its own exit code, and hands over to LoopDialogs, a state machine driven by the shared
 * NextDlg value. Argument handling, the dialogs and the job queue exchange results through static
 * fields such as AppConfig, JobsInQueueQ and the result flags, which Main reads after the loop to
 * pick one exit code.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using WindowsInstaller;

using MainProg.Properties;

#endregion

namespace MainProg
{
    [System.CLSCompliant(true)]
    [Localizable(false)]
    public


    static class Program
    {
        /// <summary>
        /// Main reads this flag only after the dialog loop. It turns into the InstallationErrors
        /// exit code, but only when no reboot, disk, error-count, missing-setup or
        /// missing-uninstall result was reported first.
        /// </summary>
        internal static bool BAnyInstallerErrors = false;
        /// <summary>
        /// Set by GetApplicationNamesFromArgument when AddProductUninstall refuses a name given to
        /// UNINSTALL_APPLICATION. Main turns it into the UninstallApplicationIsMissing exit code.
        /// </summary>
        internal static bool UninstallApplicationIsMissing = false;
        /// <summary>
        /// When true after the dialog loop, Main returns OutOfDiscSpace, unless a reboot is
        /// required, which is reported first.
        /// </summary>
        internal static bool OutOfDiscSpace = false;
        /// <summary>
        /// Keeps the license checkbox state across repeated visits to the license step. Each visit
        /// builds a new form, so without this field the box would come back unticked after Back and
        /// Next.
        /// </summary>
        private static bool _licenseAgreementCheckstate;
        /// <summary>
        /// Starts true, so a run with no install arguments never reports missing setups.
        /// ArgumentsUsedAndErrorMessages resets it to true before it applies the arguments again.
        /// </summary>
        private static bool _bAllSelectedApplicationsExistInSetupFolder = true;
        internal static bool BShowAllApplicationsGroupInSelectionDialog;

        /// <summary>
        /// ResetArgs creates this queue during argument parsing, and Main replaces it with an empty
        /// one just before the dialog loop. Jobs are therefore only queued from the splash step
        /// onward.
        /// </summary>
        internal static Utils.JobsQueue JobsInQueueQ = null;

        /// <summary>
        /// Current state of LoopDialogs. GetLastDialogPosition sets it to Finished each time a
        /// dialog is opened, so a dialog that does not change it ends the loop when it closes.
        /// </summary>
        internal static NextDialog NextDlg;
        /// <summary>
        /// (-1, -1) means that no dialog position has been stored yet. GetLastDialogPosition tests
        /// only X against -1 and lets Windows choose the location in that case.
        /// </summary>
        internal static Point CurrentDialogPosition = new Point(-1, -1);
        internal static string SesamExplorerToolTipText = "";
        /// <summary>
        /// Created and disposed by the inner using block in Main. ResetArgs writes into it while
        /// arguments are parsed, so it must exist before commandArguments is constructed.
        /// </summary>
        internal static ApplicationConfigs AppConfig;

        [UsedImplicitly]
        public


            const string CreatedPackageContentsFileName = "PackageContents.xml";

        /// <summary>
        /// Main looks for this file first and falls back to CreatedPackageContentsFileName only
        /// when it is absent. When both files exist, the test file wins.
        /// </summary>
        [UsedImplicitly]
        public


            const string CreatedPackageContentsFileNameTest = "PackageContents_Test.xml";

        [UsedImplicitly]
        public


            const string UserConfigFileName = "userconfig.config";
        internal static float dialogFontsize = 10;
        /// <summary>
        /// ResetArgs sets this back to install mode whenever arguments are parsed. The silent
        /// uninstall path switches it to UninstallApplications, and the maintenance dialog
        /// preselects the matching radio button from it.
        /// </summary>
        internal static MaintenanceDialogSelection MaintDialogSelection = MaintenanceDialogSelection.InstallOrUpgradeApplications;
        /// <summary>
        /// Most members of commandArguments are static and are read through the type. This instance
        /// exists for instance members such as use_messagebox, and it stays null until its
        /// constructor, called from Main, has returned.
        /// </summary>
        internal static commandArguments CommandArguments;
        /// <summary>
        /// Checked first after the dialog loop. When true, Main offers a reboot only in interactive
        /// runs and then returns 3010 ahead of every other result.
        /// </summary>
        internal static bool ErrorSuccessRebootRequired = false;
        internal static List<string> removeSesamPrefixInTheseApplicationNames = new List<string>
            {
                "Application Version Manager",
                "Bpopt",
                "DeepC",
                "Fatigue Manager",
                "FEMDiff",
                "Framework",
                "GeniE",
                "HydroD",
                "HydroMesh",
                "NewSestra",
                "PET",
                "Prepost",
                "Profast",
                "RAO",
                "Riflex",
                "Sestra",
                "Sima",
                "Simo",
                "Wadam",
                "Wajac",
                "Wasim"
            };

        /// <summary>
        /// Created on first use by WriteToOutput.init and disposed by WriteToOutput.Dispose.
        /// Because the field is static, all WriteToOutput instances share one writer.
        /// </summary>
        private static MainProg.NativeMethods.GuiConsoleWriter _guiConsoleWriter;

        internal static RedistributableFiles redistributableFiles;

        /// <summary>
        /// Backing field for Msinstaller, which fills it on first access.
        /// </summary>
        private static Installer _msinstaller;

        /// <summary>
        /// Created by the outer using block in Main. Argument parsing, the checks and the silent
        /// progress output all write through it, and it also counts the errors logged.
        /// </summary>
        internal static WriteToOutput writeToOutput;

        internal static StreamWriter StdOutWriter;

        /// <summary>
        /// The static initializer sets this when the class is first used, which is at startup
        /// because Main is in this class. TimeUsed measures from this moment.
        /// </summary>
        internal static DateTime TimeStart = DateTime.Now;


        /// <summary>
        /// Built from the executable's own folder. For example, an executable in C:\Setup gives
        /// C:\Setup\SoftwareProducts.xml, and Main stops with Missing_SoftwareProducts_xml when
        /// that file does not exist.
        /// </summary>
        public static string SoftwareApplicationsAndGroupsFile

        {
            get {return (ExeDirParentFolderFullName?.ToString() + "\\" + "SoftwareProducts.xml");}
        }

        /// <summary>
        /// Returns the folder that holds the running executable, not its parent. A new
        /// DirectoryInfo is built on every call, so Exists reflects the disk at the time of that
        /// call.
        /// </summary>
        internal static DirectoryInfo ExeDirParentFolderFullName
        {
            get { return new DirectoryInfo(Path.GetDirectoryName(Application.ExecutablePath)); }
        }

        /// <summary>
        /// Links setup files on disk to the configured packages, once per AppConfig. It reads the
        /// UpgradeCode property of every .msi file one folder level below the executable and
        /// registers each file with every package whose upgrade code matches, ignoring case.
        /// Packages that name a setup .exe are then registered when that file exists.
        /// </summary>
        internal static void GetAllProductPackagesProductCodesFromMedia()
        {


            if (!AppConfig.BFoundApplicationsPackagesProductCodes)
            {
                // The flag is set before the scan starts, so a missing folder or a failed
                // registration is not retried on later calls.
                AppConfig.BFoundApplicationsPackagesProductCodes = true;
                if (ExeDirParentFolderFullName.Exists)
                {
                    // Only the immediate subfolders are searched, and only the files directly
                    // inside them. Files lying next to the executable, or nested deeper, are never
                    // looked at.
                    foreach (DirectoryInfo folder in ExeDirParentFolderFullName.GetDirectories())
                        foreach (FileInfo fileInfo in
                            folder.GetFiles())
                            if ((fileInfo.Name.Substring(fileInfo.Name.Length - 4, 4).ToLower() == ".msi"))
                            {
                                string upgradeCode = InstallPackages.MsiGetProperty
                                    (fileInfo.FullName, "UpgradeCode");

                                // A file whose UpgradeCode matches several package entries is
                                // added to each of them.
                                foreach (InstallPackages installerPackageInfo in
                                    AppConfig.MelvenixInstPkgs)
                                    if (installerPackageInfo.upgradeCode.ToUpper() == upgradeCode.ToUpper())
                                    {
                                        // A failed registration sets AppConfig.ErrorsFound. The
                                        // dialog loop then ends right after the splash step.
                                        if (!installerPackageInfo.AddNewInstallPackage
                                                (fileInfo, null, ""))
                                            AppConfig.ErrorsFound = true;
                                    }
                            }
                    // A second pass over all packages, independent of the .msi scan. It registers
                    // setup executables together with the version and registry value that the
                    // configuration holds for them.
                    foreach (InstallPackages installerPackageInfo in AppConfig.MelvenixInstPkgs)
                        if (!string.IsNullOrEmpty(installerPackageInfo.SetupExeFilePath))
                        {
                            FileInfo setupExeFileInfo = new FileInfo(installerPackageInfo.SetupExeFilePath);

                            if (setupExeFileInfo.Exists)
                                installerPackageInfo.AddNewInstallPackage
                                    (setupExeFileInfo, installerPackageInfo.SetupExeFileVersion,
                                        installerPackageInfo.SetupRegistryInstalledValue);
                        }
                }
                else
                {
                    // A missing folder is reported only when an install or group install was
                    // requested. LogError raises the error count, which makes Main return
                    // NotValidArguments after the loop.
                    if ((CommandArguments != null)
                        && commandArguments.INSTALL_APPLICATION_OR_GROUP)
                    {
                        writeToOutput.LogError("Folder does not exist:\r\n\t" +

                                               ExeDirParentFolderFullName.FullName);
                        // Tells DisplayCommandLineArgsSyntax to print only the initial message and
                        // to leave out the full syntax text.
                        commandArguments.DisplayArgumentsDescription = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Holds one serializer per type, so that CreateDefaultXmlSerializer builds each one only
        /// once per process.
        /// </summary>
        static readonly Dictionary<Type, XmlSerializer> XmlSerializerCache = new Dictionary<Type, XmlSerializer>();



        /// <summary>
        /// The F0 format rounds to whole seconds. For example, 83.6 elapsed seconds is shown as "84
        /// seconds".
        /// </summary>
        internal static string TimeUsed
        {
            get { return string.Format("{0:F0} seconds", DateTime.Now.Subtract(TimeStart).TotalSeconds); }
        }

        /// <summary>
        /// Creates the Windows Installer COM automation object from its ProgID on first access and
        /// keeps reusing the same object afterwards.
        /// </summary>
        internal static Installer Msinstaller
        {
            get
            {
                if (_msinstaller == null)
                    _msinstaller = (Installer)Microsoft.VisualBasic.Interaction.CreateObject("WindowsInstaller.Installer");
                return _msinstaller;
            }
        }

        internal static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// The lookup table is rebuilt on every call. Undefined maps to an empty string, and any
        /// value missing from the table makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static string GetProductUpgradeCode(SelectPackage selectPackage)
        {
            Dictionary<SelectPackage, string> packageLut = new Dictionary<SelectPackage, string>
                                    {
                                        {SelectPackage.LicenseManager, "{9FBCC3E2-690A-4BC6-8E37-A1FC8C824D11}"},
                                        {SelectPackage.NauticusHull, "{2F55B428-C72E-49A1-A4A7-0516C41AC7DA}"},
                                        {SelectPackage.Undefined, ""}
                                    };
            return packageLut[selectPackage];
        }


        public static XmlSerializer CreateDefaultXmlSerializer(Type type)
        {
            XmlSerializer serializer;
            // On a cache hit the same serializer instance is returned every time.
            if (XmlSerializerCache.TryGetValue(type, out serializer))
                return serializer;

            // Builds the serializer from a type mapping made by an XmlReflectionImporter, with no
            // default namespace or overrides. The assignment on the next line both stores it in
            // the cache and returns it.
            XmlReflectionImporter importer = new XmlReflectionImporter();
            serializer = new XmlSerializer(importer.ImportTypeMapping(type, null, null));
            return XmlSerializerCache[type] = serializer;
        }

        /// <summary>
        /// Sets Environment.ExitCode and also returns the same number, so Main can use the result
        /// as its own return value. For example, RebootIsRequired gives 3010.
        /// </summary>
        static int SetReturnErrorlevel(ApplicationExitCodes returnCode)
        {
            Environment.ExitCode = (int)returnCode;
            return (int)returnCode;
        }

        /// <summary>
        /// Main runs its checks in a fixed order, and the first one that fails decides the exit
        /// code. Only after every check has passed does it run the dialog loop, and it then maps
        /// the shared result flags to one exit code.
        /// </summary>
        [STAThread]
        static int Main(string[] cmdArgs)
        {
            // The writer is created first and disposed last, because AppConfig and the argument
            // parser are both given it or write through it.
            using (writeToOutput = new WriteToOutput())
            {
                using (AppConfig = new ApplicationConfigs(writeToOutput))
                {
                    // Parsing can already log errors, for example conflicting install and
                    // uninstall arguments or no packages found. Such errors end the run here with
                    // ConfigurationError, before any help text is printed.
                    CommandArguments = new commandArguments(cmdArgs, writeToOutput); // To use Errors/Warnings in Main.
                    if (writeToOutput.GetNoOfErrors() > 0)
                        return SetReturnErrorlevel(ApplicationExitCodes.ConfigurationError);

                    // This runs before the help check, so even a help request fails when the
                    // product list file is missing.
                    if (!new FileInfo(SoftwareApplicationsAndGroupsFile).Exists)
                    {
                        writeToOutput.WriteLine("File does not exist: " + SoftwareApplicationsAndGroupsFile);
                        return SetReturnErrorlevel(ApplicationExitCodes.Missing_SoftwareProducts_xml);
                    }


                    // A help request, a parse error or an unrecognised token prints the syntax.
                    // The summary passed to it also applies each argument through UseArguments.
                    if (commandArguments.AnyOfArgumentsUsed(ValidCommandArgs.HELP) ||
                        (commandArguments.getErrors.Length > 0) ||
                        commandArguments.AnyOfArgumentsUsed(ValidCommandArgs.NOT_VALID))
                    {
                        commandArguments.DisplayCommandLineArgsSyntax(commandArguments.ArgumentsUsedAndErrorMessages());
                        return SetReturnErrorlevel(ApplicationExitCodes.NotValidArguments);
                    }

                    // SKIP_REBOOT_CHECK makes bDoRebootCheck false, so the registry is not read at
                    // all.
                    if (commandArguments.bDoRebootCheck && RebootIsRequired())
                    {
                        writeToOutput.WriteLine("A reboot is required.\r\nNew installations or updates on this computer " +
                                                "requires a reboot to complete.\r\n" +
                                                "Please restart and try again!", ApplicationConfigs.DialogProductText);
                        return SetReturnErrorlevel(ApplicationExitCodes.RebootIsRequired);
                    }

                    // In silent runs, the installed applications are read first, because applying
                    // the arguments inside ArgumentsUsedAndErrorMessages depends on what is
                    // installed.
                    if (commandArguments.SILENT_INSTALL)
                    {
                        AppConfig.CheckInstalledMelvenixApplications();
                        writeToOutput.WriteLine(commandArguments.ArgumentsUsedAndErrorMessages());

                        // This catches errors that were added only while the arguments were
                        // applied, such as invalid application names or
                        // UPDATE_ONLY_INSTALLED_APPLICATIONS combined with another action.
                        if (!commandArguments.bOnlyValidArguments)
                            return SetReturnErrorlevel(ApplicationExitCodes.NotValidArguments);
                    }

                    // The remaining checks run in this order: OS version, administrator rights, a
                    // second instance, then a running Windows Installer process. The first failure
                    // returns its own exit code.
                    if (!BSystemRequirementCheck())
                        return SetReturnErrorlevel(ApplicationExitCodes.SystemRequirementCheckFailed);
                    if (!IsUserAdministrator())
                    {
                        writeToOutput.WriteLine("To run this application you need local admin rights!");
                        return SetReturnErrorlevel(ApplicationExitCodes.IsUserAdministratorCheckFailed);
                    }
                    if (ApplicationIsAlreadyRunning())
                    {
                        writeToOutput.WriteLine("One version of this application is already running on this computer!");
                        return SetReturnErrorlevel(ApplicationExitCodes.ApplicationIsAlreadyRunning);
                    }

                    // In silent runs the reason goes to the console. Otherwise it is shown in a
                    // message box, whatever use_messagebox is set to.
                    if (isMsiexec_running())
                    {
                        if (commandArguments.SILENT_INSTALL)
                            writeToOutput.WriteLine("Cannot start while another Microsoft installer setup is running");
                        else
                            MessageBox.Show("Cannot start while another Microsoft installer setup is running");
                        return SetReturnErrorlevel(ApplicationExitCodes.MsiExecIsAlreadyRunning);
                    }

                    // Runs on every start that gets this far, before the 64-bit folder check. Each
                    // regsvr32 call inside it blocks until that process has exited.
                    CheckWscriptRegistrySettings();

                    // For 64 bits OS, but this app is running in a 32-bit image. "Program Files" is not detected correctly, use "Program files (X86)" instead
                    if (Is64BitOperatingSystem &&
                        string.Equals(Environment.GetEnvironmentVariable("ProgramFiles(x86)"),

                                      Environment.GetEnvironmentVariable("ProgramFiles")))
                    {
                        writeToOutput.WriteLine("Unable to detect \"Program files\" folder for 64-bit applications while this application is running in a 32-bit image!");
                        return SetReturnErrorlevel(ApplicationExitCodes.SystemRequirementCheckFailed);

                    }

                    if (AppConfig.ErrorsFound)
                        return -1;


                    JobsInQueueQ = new Utils.JobsQueue();

                    // Find package configuration file
                    string createdPackageConfigurationFileFullName = ExeDirParentFolderFullName?.ToString()
                                                                    + "\\" + CreatedPackageContentsFileNameTest;
                    // When both files exist, the test contents file takes precedence.
                    if (!File.Exists(createdPackageConfigurationFileFullName))
                        createdPackageConfigurationFileFullName = ExeDirParentFolderFullName?.ToString()
                                                                 + "\\" + CreatedPackageContentsFileName;

                    // Without either file, createdPackageConfiguarion is not assigned here.
                    if (File.Exists(createdPackageConfigurationFileFullName))
                    {
                        AppConfig.createdPackageConfiguarion = new CreatedPackageConfiguration(writeToOutput);
                        AppConfig.createdPackageConfiguarion.ReadPackageConfigrationFromXmlFile(createdPackageConfigurationFileFullName);
                    }

                    // Blocks until NextDlg reaches Finished. The loop reports its outcome only
                    // through the static flags and through the writer's error count.
                    LoopDialogs();
                    // The results are checked in this priority: reboot required, disk space,
                    // logged errors, missing setups, missing uninstall targets, installer errors,
                    // and then success. For example, a run that needs a reboot and also had
                    // installer errors exits with 3010.
                    if (ErrorSuccessRebootRequired)
                    {
                        if (!commandArguments.SILENT_INSTALL &&
                            MessageBox.Show("To complete this installation(s)/upgrade(s) a reboot is required. Do you want to reboot now?",
                                            Application.ProductName,
                                            MessageBoxButtons.YesNo) == DialogResult.Yes)
                            ShutdownReboot();
                        return SetReturnErrorlevel(ApplicationExitCodes.RebootIsRequired);
                    }

                    if (OutOfDiscSpace)
                        return SetReturnErrorlevel(ApplicationExitCodes.OutOfDiscSpace);

                    // The collected error text is shown with MessageBox.Show directly rather than
                    // through writeToOutput.
                    if (writeToOutput.GetNoOfErrors() > 0)
                    {
                        MessageBox.Show(writeToOutput.GetErrors(), Application.ProductName);
                        return SetReturnErrorlevel(ApplicationExitCodes.NotValidArguments);
                    }

                    // This flag is set to false only by the argument summary, when an argument names
                    // an application whose setup is missing.
                    if (!_bAllSelectedApplicationsExistInSetupFolder)
                        return SetReturnErrorlevel(ApplicationExitCodes.Missingapplicationsetups);

                    if (UninstallApplicationIsMissing)
                        return SetReturnErrorlevel(ApplicationExitCodes.UninstallApplicationIsMissing);

                    if (BAnyInstallerErrors)
                        return SetReturnErrorlevel(ApplicationExitCodes.InstallationErrors);

                    if (writeToOutput.GetNoOfErrors() > 0)
                        return SetReturnErrorlevel(ApplicationExitCodes.NotValidArguments);

                    return SetReturnErrorlevel(ApplicationExitCodes.Success);
                }
            }
        }

        /// <summary>
        /// The step that follows the splash screen in interactive runs. The license dialog disables
        /// its Back button when it is this step.
        /// </summary>
        internal static NextDialog FirstDialog
        {
            get { return NextDialog.LicenseAgreement; }
        }

        /// <summary>
        /// A loop over NextDlg. Each case builds its form in a using block and either shows it
        /// modally or, in silent runs, does the work without showing it. NextDlg is set either
        /// before the form is shown or by GetLastDialogPosition, so a step that nobody advances
        /// leads to Finished and the loop stops.
        /// </summary>
        static void LoopDialogs()
        {
            NextDlg = NextDialog.Splash;
            while (NextDlg != NextDialog.Finished)
                switch (NextDlg)
                {
                    case NextDialog.Splash:
                        // Set before the splash form is built, so it stays the default next step
                        // when the branches below leave it alone.
                        NextDlg = NextDialog.LicenseAgreement;
                        using (FormSplash formSplash = new FormSplash())
                        {
                            formSplash.Text = ApplicationConfigs.DialogProductText;
                            // The else further down belongs to this outer if, because the inner if
                            // has its own else. Silent runs therefore skip the license step and go
                            // straight to RunInstall, to UninstallApplications, or to Finished on
                            // a configuration error.
                            if (commandArguments.SILENT_INSTALL)
                                if (AppConfig.InitMelvenixInstallerPackages(false))
                                {
                                    GetAllProductPackagesProductCodesFromMedia();
                                    AppConfig.CheckInstalledMelvenixApplications();
                                    // INSTALL_APPLICATION_OR_GROUP also covers
                                    // UPDATE_ONLY_INSTALLED_APPLICATIONS. The uninstall branch is
                                    // therefore taken only when UNINSTALL_APPLICATION is the sole
                                    // action.
                                    if (commandArguments.INSTALL_APPLICATION_OR_GROUP)
                                    {
                                        // Queues the install jobs from the preselection that
                                        // argument parsing built. The status is printed afterwards
                                        // so that it shows the final selection.
                                        SetCheckStateFromListOfPreselectedApps();
                                        NextDlg = NextDialog.RunInstall;
                                        WriteInstallStatusToConsole();
                                    }
                                    else
                                    {
                                        NextDlg = NextDialog.UninstallApplications;
                                        MaintDialogSelection = MaintenanceDialogSelection.UninstallApplications;
                                    }
                                    AppConfig.UserAppSettings.SaveSettings();
                                }
                                else
                                {
                                    // Only sets Environment.ExitCode. The run then ends because
                                    // NextDlg becomes Finished.
                                    SetReturnErrorlevel(ApplicationExitCodes.ConfigurationError);
                                    NextDlg = NextDialog.Finished;
                                }
                            else
                                NextDlg = FirstDialog;

                            // The splash form is positioned but shown only in interactive runs. In
                            // silent runs it is disposed without ever being displayed.
                            formSplash.StartPosition = FormStartPosition.CenterScreen;
                            if (!commandArguments.SILENT_INSTALL)
                                formSplash.ShowDialog();

                            // Registration errors found while scanning the media end the run even
                            // when a next step was chosen above.
                            if (AppConfig.ErrorsFound)
                                NextDlg = NextDialog.Finished;
                        }
                        break;
                    case NextDialog.LicenseAgreement:
                        using (FormLicenseAgreement formLicenseAgreement = new FormLicenseAgreement())
                        {
                            // Also sets NextDlg to Finished, so unless the form changes it,
                            // closing the dialog ends the loop.
                            GetLastDialogPosition(formLicenseAgreement);
                            if (FirstDialog == NextDialog.LicenseAgreement)
                                formLicenseAgreement.buttonBack.Enabled = false;
                            // Reads the invariant-culture resource set, creating it if needed and
                            // falling back to parent cultures.
                            ResourceSet resourceSet =
                                Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture,
                                                                         true, true);
                            // When the RTF text resource is missing, only a message is written.
                            // NextDlg is still Finished, so the loop ends.
                            if (resourceSet.GetObject(@"MELVENIX_Software___LicenseAgreementText") is string licenseAgreementText)
                            {
                                formLicenseAgreement.licenseAgreementText.Rtf = licenseAgreementText;

                                // Find screen resolution scaling factor, depending on the app's DPI-Awareness mode, adjust text size.
                                Graphics graphics = formLicenseAgreement.CreateGraphics();
                                // For example, a 144 DPI screen gives 1.5, so the zoom set below
                                // becomes about 0.67. At 96 DPI both values are 1.
                                float scalingFactor = graphics.DpiX / 96;
                                graphics.Dispose();

                                // Text might be to big or small compared with other controls in the same app.
                                formLicenseAgreement.licenseAgreementText.ZoomFactor = 1 / scalingFactor;

                                // Restores the tick from an earlier visit before the dialog is
                                // shown.
                                formLicenseAgreement.checkBoxAgreeToLicense.Checked = _licenseAgreementCheckstate;
                                formLicenseAgreement.checkBoxAgreeToLicense.Select();

                                // Silent runs accept the license on the user's behalf and move on
                                // to RunInstall without showing the dialog.
                                if (commandArguments.SILENT_INSTALL)
                                {
                                    formLicenseAgreement.checkBoxAgreeToLicense.Checked = true;
                                    formLicenseAgreement.buttonNext.Select();
                                    NextDlg = NextDialog.RunInstall;
                                }
                                else
                                    formLicenseAgreement.ShowDialog();
                                // Saved after the dialog closes, so a later visit in the same run
                                // starts from the user's last choice.
                                _licenseAgreementCheckstate = formLicenseAgreement.checkBoxAgreeToLicense.Checked;
                            }
                            else
                                writeToOutput.WriteLine("Cannot find resource: MELVENIX_Software___LicenseAgreementText");
                        }
                        break;
                    case NextDialog.DestinationFolder:
                        using (FormDestinationFolders formDestinationFolders = new FormDestinationFolders())
                        {
                            GetLastDialogPosition(formDestinationFolders);
                            // Select only moves focus and does not click the button. In silent
                            // runs NextDlg therefore keeps the Finished value from
                            // GetLastDialogPosition unless the form itself changes it.
                            if (commandArguments.SILENT_INSTALL)
                                formDestinationFolders.buttonNext.Select();
                            else
                                formDestinationFolders.ShowDialog();
                        }
                        break;
                    case NextDialog.LicenseConfiguration:
                        using (LicenseManagerConfig licenseManagerConfig = new LicenseManagerConfig())
                        {
                            // The status labels are filled before the dialog is positioned and
                            // shown, so the dialog opens with current values.
                            SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(licenseManagerConfig);
                            GetLastDialogPosition(licenseManagerConfig);

                            if (commandArguments.SILENT_INSTALL)
                                licenseManagerConfig.buttonNext.Select();
                            else
                                licenseManagerConfig.ShowDialog();
                        }
                        break;
                    case NextDialog.MaintenanceSelection:
                        using (FormMaintenance formMaintenance = new FormMaintenance())
                        {
                            GetLastDialogPosition(formMaintenance);
                            // Preselects the radio button that matches the stored choice. Any
                            // other value leaves both buttons as the form created them.
                            switch (MaintDialogSelection)
                            {
                                case MaintenanceDialogSelection.InstallOrUpgradeApplications:
                                    formMaintenance.radioButtonInstall.Select();
                                    break;
                                case MaintenanceDialogSelection.UninstallApplications:
                                    formMaintenance.radioButtonUninstall.Select();
                                    break;
                            }
                            // Next gets focus last, so pressing Enter moves on with the
                            // preselected choice.
                            formMaintenance.buttonNext.Select();

                            if (commandArguments.SILENT_INSTALL)
                                formMaintenance.buttonNext.Select();
                            else
                                formMaintenance.ShowDialog();
                        }
                        break;
                    case NextDialog.UninstallApplications:
                        using (FormUninstall formUninstall = new FormUninstall())
                        {
                            GetLastDialogPosition(formUninstall);

                            // Silent uninstall ticks every tree node whose package is preselected,
                            // lists them, runs any queued jobs and prints a summary. The dialog is
                            // never shown in this case.
                            if (commandArguments.SILENT_INSTALL)
                            {
                                // Makes sure the "Uninstall actions:" heading is printed once,
                                // just before the first ticked application. When none is ticked,
                                // only the blank line is written.
                                bool titleIsPrinted = false;
                                foreach (TreeNode tn in formUninstall.treeViewInstalledApps.Nodes)
                                {
                                    // The node Tag is expected to start with a product index into
                                    // MelvenixInstPkgs, followed by ";". A Tag in any other form
                                    // throws here.
                                    int productIndex = Convert.ToInt32(tn.Tag.ToString().Split(';')[0]);
                                    if (AppConfig.MelvenixInstPkgs[productIndex].IsPreselected)
                                    {
                                        tn.Checked = true;
                                        if (!titleIsPrinted)
                                        {
                                            titleIsPrinted = true;
                                            writeToOutput.WriteLine("Uninstall actions:");
                                        }
                                        writeToOutput.WriteLine(" " + tn.Text + " (Uninstall)");
                                    }
                                }
                                writeToOutput.WriteLine("");
                                if (JobsInQueueQ.Count() > 0)
                                {
                                    // Sorting first makes the jobs run in the order that
                                    // JobInQueue's comparison defines.
                                    JobsInQueueQ.Jobs.Sort();
                                    // StartToDoJobs is called again and again until it returns
                                    // false. The loop has no body because the call does all the
                                    // work.
                                    while (formUninstall.ThreadDel.StartToDoJobs(false)) { }
                                }
                                formUninstall.GetInstallSummary();
                            }
                            else
                                formUninstall.ShowDialog();
                        }
                        break;
                    case NextDialog.ApplicationSelection:
                        using (FormApplicationsSelections formSelectApplications = new FormApplicationsSelections())
                        {
                            GetLastDialogPosition(formSelectApplications);
                            formSelectApplications.buttonNext.Select();
                            // Restores the "show all groups" checkbox from the configuration
                            // before the dialog opens.
                            formSelectApplications.checkBoxShowAllAvailableMelvenixSoftwareGroups.Checked = AppConfig.ShowAllInstallingProductGroups;

                            // Silent runs do not support this step. They only write a message, and
                            // since NextDlg stays Finished, the loop ends.
                            if (commandArguments.SILENT_INSTALL)
                                writeToOutput.WriteLine("This app is not yet configured for installation");
                            else
                                formSelectApplications.ShowDialog();
                        }
                        break;
                    case NextDialog.RunInstall:
                        using (FormReadyToInstall formReadyToInstall = new FormReadyToInstall())
                        {
                            GetLastDialogPosition(formReadyToInstall);
                            // Focuses the start button so that Enter starts the action in
                            // interactive runs.
                            formReadyToInstall.buttonStartAction.Select();
                            if (commandArguments.SILENT_INSTALL)
                            {
                                // Silent install runs the queued jobs only when there are any. The
                                // summary is printed either way, so an empty queue still gives a
                                // summary.
                                if (JobsInQueueQ.Count() > 0)
                                {
                                    JobsInQueueQ.Jobs.Sort();
                                    writeToOutput.WriteLine("Updating configuration:");
                                    formReadyToInstall.FillProductsInstallStatusNodes();
                                    while (formReadyToInstall.ThreadDel.StartToDoJobs(false)) { }
                                }
                                formReadyToInstall.GetInstallSummary();
                            }
                            else
                                formReadyToInstall.ShowDialog();
                        }
                        break;
                }
        }

        /// <summary>
        /// Restarts Windows with no delay. Process.Start returns at once, so Main goes on to return
        /// 3010 while the shutdown is under way.
        /// </summary>
        static void ShutdownReboot()
        {
            Process.Start("shutdown.exe", "-r -t 00");
        }

        /// <summary>
        /// Prints the custom folder settings when they differ from the defaults, then one status
        /// line per package that was named on the command line and is built for this OS. When a new
        /// setup package exists, its name including the version is used.
        /// </summary>
        static void WriteInstallStatusToConsole()
        {
            if (!AppConfig.UserAppSettings.IsAllValuesDefault)
                writeToOutput.WriteLine("\nConfiguration used in new installations:\n" + AppConfig.UserAppSettings.CustomFoldersConfigurationString());

            List<InstallPackages> installPackages = AppConfig.MelvenixInstPkgs;
            if (installPackages.Count == 0)
                return;

            // The heading depends on whether only installed applications are being updated or
            // applications were named explicitly.
            writeToOutput.WriteLine(commandArguments.UPDATE_ONLY_INSTALLED_APPLICATIONS ? "\nInstall status for installed applications:" : "\nInstall status for selected applications:");
            foreach (InstallPackages product in installPackages)
                if (product.ProductIsSeletecdInCommandArgument && Utils.ProductIsForThisOs(product.Product64BitsProp))
                {
                    if (product.InstnewPackage.Count > 0)
                        writeToOutput.WriteLine(" " + product.InstnewPackage[0].ProductNameInThisSetupIncludingVersion
                                                + " " + product.UpgradeStatusValueString());
                    else
                        writeToOutput.WriteLine(" " + product.productName + " " + product.UpgradeStatusValueString());
                }
            writeToOutput.WriteLine("");
        }

        /// <summary>
        /// Only sets Checked to true. Products that have no queued job keep whatever check state
        /// they already had.
        /// </summary>
        internal static void GetAllSelectedApplicationsFromJobsInQueue()
        {
            // ProductIndex must still point to the same entry. Sorting MelvenixInstPkgs after jobs
            // are queued would tick the wrong products.
            foreach (Utils.JobInQueue result in JobsInQueueQ.Jobs)
                AppConfig.MelvenixInstPkgs[result.ProductIndex].NodeProp.Checked = true;
        }

        /// <summary>
        /// Besides placing the form, this resets NextDlg to Finished and sets the window title.
        /// Every dialog step calls it before its form is shown.
        /// </summary>
        private static void GetLastDialogPosition(Form thisForm)
        {
            NextDlg = NextDialog.Finished;
            thisForm.Text = ApplicationConfigs.DialogProductText;
            // Only X is tested, so the stored point is used as soon as X has been set.
            if (CurrentDialogPosition.X == -1)
            {
                thisForm.StartPosition = FormStartPosition.WindowsDefaultLocation;
            }
            else
            {
                thisForm.StartPosition = FormStartPosition.Manual;
                thisForm.Location = CurrentDialogPosition;
            }
        }


        /// <summary>
        /// Fills the license dialog's status labels. Without a license manager package, the run
        /// button is disabled and the dialog reports that nothing is installed. Otherwise the first
        /// installed version is shown, and "Yes" is set when a major or minor update is flagged.
        /// For example, an installed version with no update flag still ends as "Yes" when the setup
        /// folder holds a new package, because the last block overrides the label.
        /// </summary>
        internal static void SetDNVSLicenseManagerUpgradeStatusInLicenseDialog(LicenseManagerConfig formlicenseManagerConfig)
        {
            InstallPackages licenseManagerPackage = AppConfig.MelvenixInstPkgs.Find(o => o.SelectPackageIs(SelectPackage.LicenseManager));

            if (licenseManagerPackage == null)
            {
                formlicenseManagerConfig.labelInstalledVersionMELVENIXSlLicman.Text = "Not installed";
                formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "Yes";
                formlicenseManagerConfig.buttonRunMELVENIXLicenseManager.Enabled = false;
                return;
            }

            formlicenseManagerConfig.buttonRunMELVENIXLicenseManager.Enabled = true;

            // Only the first entry of InstalledPackages is shown, even when several versions are
            // listed.
            if (licenseManagerPackage.InstalledPackages.Count > 0)
            {
                formlicenseManagerConfig.labelInstalledVersionMELVENIXSlLicman.Text = licenseManagerPackage.InstalledPackages[0].ProductVersion.ToString();
                formlicenseManagerConfig.GetMelvenixLicserversFromRegistry();

                if (licenseManagerPackage.NodeProp.ThisIsAMajorUpdate ||
                    licenseManagerPackage.NodeProp.ProductMinorUpgrade)

                {
                    formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "Yes";
                    formlicenseManagerConfig.buttonRunMELVENIXLicenseManager.Select();
                }
                else
                    formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "No";
            }
            else if (licenseManagerPackage.InstalledPackages.Count == 0)
            {
                formlicenseManagerConfig.labelInstalledVersionMELVENIXSlLicman.Text = "Not installed";
                formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "Yes";
            }

            // Runs after the branches above and overrides their label, so a new package in the
            // setup folder always means an update is required.
            if (licenseManagerPackage.InstnewPackage.Count > 0)
            {
                formlicenseManagerConfig.labelUpdateRequiredDNVSLicman.Text = "Yes";
                formlicenseManagerConfig.buttonRunMELVENIXLicenseManager.Select();
            }
        }

        /// <summary>
        /// Looks for another running process with the same process name whose executable carries
        /// the same assembly GuidAttribute. Its own process is excluded by comparing process Ids.
        /// When this assembly has no GuidAttribute, the answer is always false.
        /// </summary>
        static bool ApplicationIsAlreadyRunning()
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            Process currentProcess = Process.GetCurrentProcess();
            Object[] guidAttr = thisAssembly.GetCustomAttributes(typeof(GuidAttribute), true);
            if (!guidAttr.Any())
                return false;
            GuidAttribute guidInfo = guidAttr[0] as GuidAttribute;
            if (guidInfo != null)
            {
                string strGuid = guidInfo.Value;
                if (strGuid == null)
                    return false;
                Guid mine = new Guid(strGuid);

                // Only processes with the same name are examined, so a renamed copy of the
                // executable is not found.
                foreach (Process existingProcess in Process.GetProcessesByName(currentProcess.ProcessName))
                {

                    string fileName;
                    try
                    {
                        //Exception if process is for never versions of the app
                        fileName = existingProcess.MainModule.FileName;
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Skips processes whose main module is not an existing .exe file, before
                    // trying to load it.
                    if (!(fileName.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase) &&
                          new FileInfo(fileName).Exists)) continue;

                    Assembly otherAssembly;
                    try
                    {
                        // Loads the other executable into this process only to read its
                        // attributes. A file that is not a .NET assembly throws and is skipped by
                        // the catch.
                        otherAssembly = Assembly.LoadFile(fileName);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    Object[] otherGuidAttr = otherAssembly.GetCustomAttributes(typeof(GuidAttribute), true);
                    if (!otherGuidAttr.Any()) continue;

                    GuidAttribute guidAttr2 = otherGuidAttr[0] as GuidAttribute;
                    if (guidAttr2 != null)
                    {
                        string otherStrGuid = guidAttr2.Value;
                        if (otherStrGuid != null)
                        {
                            Guid processGuid = new Guid(otherStrGuid);
                            // Every instance matches its own GUID, so the Id comparison is what
                            // tells another instance apart from this one.
                            if (processGuid.Equals(mine))
                                if (currentProcess.Id != existingProcess.Id)
                                    return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sends all messages to one place: the console in silent runs, and message boxes otherwise
        /// when use_messagebox is set. It also counts errors and warnings and keeps the error texts
        /// joined together for GetErrors.
        /// </summary>
        internal sealed class WriteToOutput : LogEventHandler, IDisposable
        {
            private int noOfErrors;
            private string errorsStr;
            private int noOfWarnings;
            private bool _disposed;

            /// <summary>
            /// Disposes the static console writer that all instances share. The _disposed flag
            /// makes repeated Dispose calls do nothing.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        if (_guiConsoleWriter != null)
                            _guiConsoleWriter.Dispose();
                    }
                    _disposed = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }

            public override string GetErrors()
            {
                return errorsStr;
            }

            public override int GetNoOfErrors()
            {
                return noOfErrors;
            }

            public override int GetNoOfWarnings()
            {
                return noOfWarnings;
            }

            public override void LogInfo(string logText)
            {
                WriteLine(logText);
            }

            public override void LogWarning(string logText)
            {
                noOfWarnings++;
                WriteLine(logText);
            }

            public override void LogError(string logText)
            {
                // Error texts are joined with no separator. For example, LogError("a\n") followed
                // by LogError("b") gives "a\nb". The field starts as null, and appending to null
                // yields just the new text.
                errorsStr += logText;
                noOfErrors++;
                WriteLine(logText);
            }

            internal WriteToOutput()
            {
                init();
            }

            /// <summary>
            /// Always returns true. Its only effect is to create the shared console writer the
            /// first time it is needed.
            /// </summary>
            private static bool init()
            {
                if (_guiConsoleWriter == null)
                    _guiConsoleWriter = new MainProg.NativeMethods.GuiConsoleWriter();
                return true;
            }

            /// <summary>
            /// Uses the product name and version as the caption, for the message-box case.
            /// </summary>
            public void WriteLine(string linetoWrite)
            {
                if (init())
                    WriteLine(linetoWrite, Application.ProductName + " " + Application.ProductVersion);
            }

            public void Write(string texttoWrite)
            {
                if (init())
                    Console.Write(texttoWrite);
            }

            /// <summary>
            /// Silent runs write to the console. Otherwise the text is shown in a message box only
            /// when the CommandArguments instance allows it, and it is dropped when it does not.
            /// Calls outside silent mode therefore need Main to have finished constructing
            /// commandArguments.
            /// </summary>
            public void WriteLine(string linetoWrite, string caption)
            {
                if (!init()) return;
                if (commandArguments.SILENT_INSTALL)
                    Console.WriteLine(linetoWrite);
                else
                    if (CommandArguments.use_messagebox)
                        MessageBox.Show(linetoWrite, caption);
            }
            /// <summary>
            /// Returns the button the user clicked. When no box is shown, the defaultButton enum
            /// value is cast to DialogResult, so Button1, which has the value 0, comes back as
            /// DialogResult.None.
            /// </summary>
            public static DialogResult WriteLine(string linetoWrite, string caption, MessageBoxButtons buttons,
                                                 MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
            {
                if (!init()) return (DialogResult) defaultButton;
                if (commandArguments.SILENT_INSTALL)
                    Console.WriteLine(linetoWrite);
                else if (CommandArguments.use_messagebox)
                    return MessageBox.Show(linetoWrite, caption, buttons, icon, defaultButton);
                return (DialogResult) defaultButton;
            }
        }

        private enum ApplicationExitCodes
        {
            Success = 0,
            /// <summary>
            /// 3010 is the Windows Installer code for success with a reboot required. The codes
            /// from 21000 up are specific to this program.
            /// </summary>
            RebootIsRequired = 3010,
            NotValidArguments = 21000,
            SystemRequirementCheckFailed = 21001,
            IsUserAdministratorCheckFailed = 21002,
            MsiExecIsAlreadyRunning = 21003,
            Missingapplicationsetups = 21004,
            InstallationErrors = 21005,
            ApplicationIsAlreadyRunning = 21006,
            UninstallApplicationIsMissing = 21007,
            OutOfDiscSpace = 21008,
            Missing_SoftwareProducts_xml = 21009,
            ConfigurationError = 21010
        }
        internal

        enum

            MaintenanceDialogSelection
        {
            InstallOrUpgradeApplications,
            UninstallApplications
        }

        internal static class NativeMethods
        {
            [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
            internal static extern bool AllocConsole();

            [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware", SetLastError = true)]
            private static extern bool SetProcessDPIAware();
        }

        /// <summary>
        /// Decides whether another Windows Installer session is active. It counts only msiexec
        /// processes whose parent is also msiexec. When this program was itself started by msiexec,
        /// the first such process found is tolerated. For example, when launched from an MSI, one
        /// child msiexec passes and a second one makes this return true; when started directly, the
        /// first one found returns true.
        /// </summary>
        internal static bool isMsiexec_running()
        {
            Process thisProcess = Process.GetCurrentProcess();
            bool thisProcessParentIsMsiexec = false;

            using (Process parentMsiexecProcess = ApplicationConfigs.SafeNativeMethods.ParentProcessUtilities.GetParentProcess(thisProcess.Id))
            {
                // Only the process name of the parent is compared, so any process named msiexec
                // counts as the launcher.
                if (parentMsiexecProcess.ProcessName == "msiexec")
                {
                    /*
                        This is running as child process of msiexec ...
                        When singinst is the only msiexc process, this process is ok and not an error.
                    */
                    thisProcessParentIsMsiexec = true;
                }
            }

            bool jumpOneMsiexecProcess = false;
            foreach (Process msiexecProcess in Process.GetProcessesByName("msiexec"))
            {

                if (Process.GetProcessById(ApplicationConfigs.SafeNativeMethods.ParentProcessUtilities.GetParentProcess(msiexecProcess.Id).Id).ProcessName == "msiexec")
                {
                    // Uses the non-short-circuit &, but both sides are plain booleans, so the
                    // result is the same as with &&.
                    if (thisProcessParentIsMsiexec & !jumpOneMsiexecProcess)
                        // All others are error; another program is running ... msiexec or another message.
                        jumpOneMsiexecProcess = true;
                    else
                    {
                        writeToOutput.WriteLine("Microsoft Windows Installer is running.\n You have to wait until it has finished\n Please try again later", ApplicationConfigs.DialogProductText);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the per-user CLSID key shown in the comment below, under both registry paths,
        /// when it exists. It then runs regsvr32 silently on vbscript.dll in the x86 system folder
        /// and, on 64-bit Windows, again in the native system folder, waiting for each run to
        /// finish.
        /// </summary>
        internal static void CheckWscriptRegistrySettings()
        {
            /*      Wscript registry parameters may be wrong; delete both keys before continue. Example:
            In registry, the "CLSID" path: " HKEY_CURRENT_USER\SOFTWARE\Classes\Wow6432Node\CLSID\{B54F3741-5B07-11CF-A4B0-00AA004A55E8}"
            should be deleted.
            */
            string[] cLSID_SubKeyPaths = new[] 
                { 
                    "SOFTWARE\\Classes\\Wow6432Node\\CLSID\\",
                    "SOFTWARE\\Classes\\CLSID\\"
                };

            // The subtree is deleted only when OpenSubKey finds it, because DeleteSubKeyTree
            // throws when the key is missing.
            foreach (string cLSIDPath in cLSID_SubKeyPaths)
                using (RegistryKey cLSIDKey = Registry.CurrentUser.OpenSubKey(cLSIDPath + "{B54F3741-5B07-11CF-A4B0-00AA004A55E8}"))
                    if (cLSIDKey != null)
                        Registry.CurrentUser.DeleteSubKeyTree(cLSIDPath + "{B54F3741-5B07-11CF-A4B0-00AA004A55E8}");

            const string regsvr32Arguments = "-s vbscript.dll";
            // When UseShellExecute is true, the working directory is where the executable is
            // looked for. Changing WorkingDirectory is therefore what picks which regsvr32.exe
            // runs.
            ProcessStartInfo regsvr32StartInfo = new ProcessStartInfo
                                 {
                                     FileName = "regsvr32.exe",
                                     WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86),
                                     Arguments = regsvr32Arguments,
                                     WindowStyle = ProcessWindowStyle.Hidden
                                 };

            Process process32Bit = Process.Start(regsvr32StartInfo);
            if (process32Bit != null)
                process32Bit.WaitForExit();

            // If 64-bits OS; do the same as in the System32 directory.
            if (Is64BitOperatingSystem)
            {
                // The same start settings are reused with only the folder changed, so the second
                // run also gets the silent flag and a hidden window.
                regsvr32StartInfo.WorkingDirectory = Environment.SystemDirectory;
                Process process64Bit = Process.Start(regsvr32StartInfo);
                if (process64Bit != null) process64Bit.WaitForExit();
            }
        }

        /// <summary>
        /// Returns true only when the current token is in the Administrators role. Under UAC an
        /// administrator who is not elevated gets false, and so does any exception.
        /// </summary>
        public static bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin = false;
            try
            {
                WindowsIdentity windowsenIdentity = WindowsIdentity.GetCurrent();
                if (windowsenIdentity != null)
                {
                    WindowsPrincipal windowsenPrincipal = new WindowsPrincipal(windowsenIdentity);
                    isAdmin = windowsenPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        /// <summary>
        /// On 64-bit Windows this returns the x86 Program Files folder, and on 32-bit Windows the
        /// normal one.
        /// </summary>
        internal static string ProgramFilesx86()
        {
            return
                Is64BitOperatingSystem
                    ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)
                    : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        internal enum NextDialog
        {
            Splash,
            LicenseAgreement,
            LicenseConfiguration,
            MaintenanceSelection,
            DestinationFolder,
            UninstallApplications,
            ApplicationSelection,
            RunInstall,
            Finished
        }

        /// <summary>
        /// Undefined maps to an empty upgrade code in GetProductUpgradeCode.
        /// </summary>
        public enum SelectPackage
        {
            LicenseManager,
            NauticusHull,
            Undefined
        }

        /// <summary>
        /// Returns false when the license manager package is unknown or has no installed version.
        /// With two or more installed versions it writes an error message but still returns true.
        /// </summary>
        internal static bool IsMelvenixSLicenseManagerInstalled()
        {
            InstallPackages licenseManagerPackage = AppConfig.MelvenixInstPkgs.Find(o => o.SelectPackageIs(SelectPackage.LicenseManager));

            if (licenseManagerPackage == null || licenseManagerPackage.InstalledPackages.Count == 0)
                return false;

            if (licenseManagerPackage.InstalledPackages.Count == 1)
                return true;

            if (licenseManagerPackage.InstalledPackages.Count > 1)
                writeToOutput.WriteLine("Error: More than one \"License Manager\" is installed.\nYou can only have one version installed!");
            return true;
        }

        /// <summary>
        /// Accepts only NT-family systems at version 5.1 or later, and version 5.1 only with
        /// Service Pack 3. For example, 5.1 with Service Pack 2 fails, while 5.2 and all 6.x
        /// versions pass whatever their service pack. Without OS=Windows_NT in the environment the
        /// check fails.
        /// </summary>
        private static bool BSystemRequirementCheck()
        {
            /* All OS-es:

            Operating system	Version number
            Windows 10				    6.3*
            Windows Server 2012 R2	    6.3
            Windows 8.1				    6.3
            Windows Server 2012		    6.2
            Windows 8				    6.2
            Windows Server 2008 R2	    6.1
            Windows 7				    6.1
            Windows Server 2008		    6.0
            Windows Vista			    6.0
            Windows Server 2003 R2	    5.2
            Windows Server 2003		    5.2 
            Windows XP 64-bit Edition	5.2
            Windows XP			        5.1
            Windows 2000			    5.0
             
            Windows NT 			        4.0
            Windows Me			        4.90
            Windows 98			        4.10
            Windows 95			        4.00

            * Windows 8.1, Windows Server 2012 R2 and Windows 10 report version number 6.3 to applications
              that are not manifested for later versions.
            */

            OperatingSystem operatingSystem = Environment.OSVersion;

            // Reads the OS environment variable, not the version object, to decide on the NT
            // family.
            if (Environment.GetEnvironmentVariable("OS") == "Windows_NT")
            {
                // Must be XP (build 5.1) and at least XP with servicepack 3.
                if ((operatingSystem.Version.CompareTo(new Version("5.1")) < 0) ||
                    (operatingSystem.Version.Major == 5 && operatingSystem.Version.Minor == 1 &&
                     operatingSystem.ServicePack != "Service Pack 3"))
                {
                    writeToOutput.WriteLine("You need to upgrade your computer.\nThis setup application is for Windows XP sp3, Vista, Windows 7 or later versions only!", ApplicationConfigs.DialogProductText);
                    return false;
                }
                return true;
            }
            writeToOutput.WriteLine("This setup application is for Windows XP sp3, Vista, Windows 7 or later versions only!", ApplicationConfigs.DialogProductText);
            return false;
        }


        /// <summary>
        /// Reads the pending file rename list from the Session Manager key and reports a reboot
        /// only for the entries described below. A missing key or value means false.
        /// </summary>
        private static bool RebootIsRequired()
        {

            /*
             * Registries that show that a reboot is required:
             * Need to restart if "Melvenix" is found, or the string "Dnvs" or "MelvenixGL" (they are changed in same process depending on install files to be replaced),
             * or if a rollback file (.rbf) is pending:
             *  [HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control\Session Manager]
             *  "PendingFileRenameOperations"
             */

            const string item = "PendingFileRenameOperations";
            const StringComparison strCompare = StringComparison.InvariantCultureIgnoreCase;
            try
            {
                using (RegistryKey sessionManagerRegistryKey = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Control\\Session Manager"))
                if (sessionManagerRegistryKey != null)
                {
                    // The value name is found ignoring case, and the name actually found is then
                    // used to read the data.
                    string valueName = sessionManagerRegistryKey.GetValueNames().ToList().Find(o => o.Equals(item, strCompare));

                    if (string.IsNullOrEmpty(valueName))
                        // If the key does not exist, a reboot is probably not required.
                        return false;

                    // Find value data
                    string[] valueData = (string[])sessionManagerRegistryKey.GetValue(valueName);
                    // A reboot is needed only for a pending .rbf file, or for a .dll whose path
                    // has a folder named dnvs, dnvgl or melvenix. Other pending renames are
                    // ignored. Any registry failure, such as a value that is not a string array,
                    // counts as no reboot needed.
                    foreach (string value in valueData)
                    {
                        // Every string in the multi-string value is tested, so both the source and
                        // the target of each pending rename are checked.
                        if (value.EndsWith(".rbf", strCompare))
                            return true;
                        if (value.EndsWith(".dll", strCompare))
                        {
                            // Whole path segments are compared, ignoring case. A folder named
                            // exactly like one of the three names matches, while a folder whose
                            // name only contains one of them does not.
                            if (value.Split('\\').Contains("dnvs", StringComparer.InvariantCultureIgnoreCase)
                                || value.Split('\\').Contains("dnvgl", StringComparer.InvariantCultureIgnoreCase)
                                || value.Split('\\').Contains("melvenix", StringComparer.InvariantCultureIgnoreCase)
                                )
                                return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Queues an install job for each preselected package built for this OS that is either not
        /// installed or is a major update of an installed version. A job is queued only when
        /// SetNewState leaves the package checked and installable and a new setup package exists.
        /// </summary>
        internal static void SetCheckStateFromListOfPreselectedApps()
        {
            // This runs once per run. MelvenixInstPkgs is sorted first, so the ProductIndex values
            // in the queued jobs match the sorted order.
            if (AppConfig.BPreselectionDone)
                return;
            // Empties the queue first, so jobs from an earlier selection do not stay in it.
            JobsInQueueQ.Clear(true);

            AppConfig.MelvenixInstPkgs.Sort();
            foreach (InstallPackages product in AppConfig.MelvenixInstPkgs)
            {
                if (product.IsPreselected && Utils.ProductIsForThisOs(product.Product64BitsProp))
                {
                    // For example, a package that is not installed qualifies, and so does an
                    // installed one flagged as a major update. An installed package with only a
                    // minor upgrade is skipped here.
                    if (!product.NodeProp.SetupVersionInstalled ||
                        (product.NodeProp.ThisMajorMinorBuildVersionIsInstalled &&
                         product.NodeProp.ThisIsAMajorUpdate))
                    {
                        product.NodeProp.SetNewState(true, product.IsPreselectedAndUseDefaultInheritCheck);
                        if (product.NodeProp.ProductCanBeInstalled() &&
                            product.NodeProp.Checked)
                        {
                            // The first new setup package supplies the display name for the job.
                            // Without one, no job is queued.
                            InstallPackage sf = product.InstnewPackage.FirstOrDefault();
                            if (sf != null)

                            {
                                // The index is taken after the sort, so it matches the positions
                                // used later by GetAllSelectedApplicationsFromJobsInQueue.
                                Utils.JobInQueue jobInQueue = new Utils.JobInQueue
                                    {
                                        ProductIndex = AppConfig.MelvenixInstPkgs.IndexOf(product),
                                        ProdCategory = product.ProdCategory,
                                        ProductNameInThisSetup = sf.ProductNameInThisSetup
                                    };
                                JobsInQueueQ.AddInstallProduct(jobInQueue);
                            }
                        }
                    }
                }
            }
            AppConfig.BPreselectionDone = true;
        }

        /// <summary>
        /// Arguments are matched to these names ignoring case, with singular and plural forms of
        /// APPLICATION tried as well. NOT_VALID and HELP are never matched by name alone from other
        /// text.
        /// </summary>
        internal enum ValidCommandArgs
        {
            INSTALL_APPLICATION,
            UNINSTALL_APPLICATION,
            INSTALL_APPLICATION_GROUP,
            UPDATE_ONLY_INSTALLED_APPLICATIONS,
            SKIP_REBOOT_CHECK,
            NOT_VALID,
            HELP
        }

        /// <summary>
        /// Parses one command-line token of the form NAME or NAME=value. It also collects errors
        /// and warnings about that token while the arguments are being applied.
        /// </summary>
        internal class CommandArgument
        {
            private string _errorMessage = "";
            private string _warningMessage = "";
            internal ValidCommandArgs Argument = ValidCommandArgs.NOT_VALID;
            internal string CmdParameter;
            internal string CmdParameterValue = "";
            internal readonly bool CommandContainsEqualSign;

            internal CommandArgument(string cmdArg)
            {
                // Splits at the first equals sign only. For example, INSTALL_APPLICATION=a=b gives
                // the value "a=b".
                if (cmdArg.Contains("="))
                {
                    int pos = cmdArg.IndexOf("=", StringComparison.Ordinal);
                    CmdParameter = cmdArg.Substring(0, pos);
                    CmdParameterValue = cmdArg.Substring(pos + 1, cmdArg.Length - pos - 1);
                    TryParseArgument();
                    // Set after parsing. ToString and the name readers use it to tell "NAME=" with
                    // an empty value apart from a plain NAME.
                    CommandContainsEqualSign = true;
                }
                else
                {
                    CmdParameter = cmdArg;
                    TryParseArgument();
                    // A question mark anywhere in a token without '=' makes it a help request,
                    // whatever the parse found. For example, -? and /? both count.
                    if (cmdArg.Contains("?") || cmdArg.Contains("/?"))
                        Argument = ValidCommandArgs.HELP;
                    CmdParameterValue = "";
                }
            }

            internal string Errors
            {
                get { return _errorMessage; }
            }

            internal string Warnings
            {
                get { return _warningMessage; }
            }

            /// <summary>
            /// These are setter-only appenders. Each assignment adds one more line instead of
            /// replacing the text.
            /// </summary>
            internal string AddErrorMessage
            {
                set
                {
                    if (_errorMessage.Length == 0)
                        _errorMessage = value;
                    else
                        _errorMessage = _errorMessage + "\n" + value;
                }
            }

            internal string AddWarningMessage
            {
                set
                {
                    if (_warningMessage.Length == 0)
                        _warningMessage = value;
                    else
                        _warningMessage = _warningMessage + "\n" + value;
                }
            }

            /// <summary>
            /// Text made only of whitespace counts as no error.
            /// </summary>
            internal bool AnyErrors
            {
                get { return !_errorMessage.Trim().Length.Equals(0); }
            }

            internal bool AnyWarnings
            {
                get { return !_warningMessage.Trim().Length.Equals(0); }
            }

            /// <summary>
            /// A recognised argument is shown by its canonical name, and anything else by the raw
            /// text. For example, install_applications=x prints as "INSTALL_APPLICATION = x".
            /// </summary>
            public override string ToString()
            {
                string commArg = "";
                if (Argument.Equals(ValidCommandArgs.NOT_VALID) ||
                    Argument.Equals(ValidCommandArgs.HELP))
                    commArg = CmdParameter;
                else
                    commArg = Argument.ToString();
                if (CommandContainsEqualSign)
                    commArg += " = " + CmdParameterValue;
                return commArg;
            }

            /// <summary>
            /// When parsing fails, Enum.TryParse sets Argument to the first member. It also accepts
            /// numbers such as "3". Comparing the upper-cased text with the parsed member's name
            /// rejects both cases, so only a real member name counts.
            /// </summary>
            private bool TestParseArgument()
            {
                Enum.TryParse(CmdParameter, true, out Argument);
                return CmdParameter.ToUpper().Equals(Argument.ToString());
            }

            /// <summary>
            /// Tries the text as given, then with APPLICATIONS made singular, then with APPLICATION
            /// made plural. For example, Install_Applications matches INSTALL_APPLICATION and
            /// UPDATE_ONLY_INSTALLED_APPLICATION matches the plural member. After a failure the
            /// original text is restored and the token becomes NOT_VALID.
            /// </summary>
            private void TryParseArgument()
            {
                if (TestParseArgument())
                    return;
                string cmdParameterOriginal = CmdParameter;
                CmdParameter = cmdParameterOriginal.ToUpper()
                    .Replace("APPLICATIONS", "APPLICATION");
                if (TestParseArgument())
                    return;
                CmdParameter = cmdParameterOriginal.ToUpper()
                    .Replace("APPLICATION", "APPLICATIONS");
                if (TestParseArgument())
                    return;
                CmdParameter = cmdParameterOriginal;
                Argument = ValidCommandArgs.NOT_VALID;
            }
        }

        /// <summary>
        /// Holds the parsed command line in a static list, so constructing an instance replaces the
        /// arguments for the whole program. Its static properties answer which actions were
        /// requested, and its helpers apply them to AppConfig's preselection and package flags.
        /// </summary>
        internal class commandArguments
        {
            /// <summary>
            /// Static so that the static helpers can log. It is null until the constructor sets it,
            /// so those helpers need an instance to have been created first.
            /// </summary>
            private static LogEventHandler logEventHandler;

            /// <summary>
            /// When false, messages in interactive runs are dropped instead of being shown in
            /// message boxes.
            /// </summary>
            internal bool use_messagebox = true;

            internal bool bInitialSelectionsUsed;

            internal commandArguments(string[] argumentsIn, LogEventHandler logEventHandler)
            {
                // The log handler is assigned before the arguments, because the arguments setter
                // logs conflicts and check results.
                SetLogEventHandler = logEventHandler;
                SetArguments = argumentsIn;
            }

            /// <summary>
            /// True when at least one token has any of the given kinds. With no kinds given it
            /// returns false, and it needs _arguments, which exists only after ResetArgs has run.
            /// </summary>
            public static bool AnyOfArgumentsUsed(params ValidCommandArgs[] compArgs)
            {
                foreach (ValidCommandArgs compArg in compArgs)
                    if (_arguments.Find(delegate(CommandArgument o) { return o.Argument.Equals(compArg); }) != null)
                        return true;
                return false;
            }

            static List<CommandArgument> _arguments;

            private string[] SetArguments
            {
                set
                {
                    // A null array is treated as no arguments, which gives an interactive run.
                    if (value == null)
                        value = new string[] { };
                    // Also resets the maintenance choice, the preselection and the job queue, so
                    // parsing starts from a clean state.
                    ResetArgs();
                    foreach (string commandArg in value)
                        _arguments.Add(new CommandArgument(commandArg));

                    if (SILENT_INSTALL)
                        writeToOutput.WriteLine("\n\nRunning: MELVENIX - Software Installer, version: " +
                                                FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion + "\n");

                    // Install and uninstall conflicts are logged as errors here. Combinations with
                    // UPDATE_ONLY_INSTALLED_APPLICATIONS are rejected later, in UseArguments.
                    if (AnyOfArgumentsUsed(ValidCommandArgs.INSTALL_APPLICATION)
                        &&
                        AnyOfArgumentsUsed(ValidCommandArgs.UNINSTALL_APPLICATION))
                        logEventHandler.LogError(
                            "\nError: You can only use either INSTALL_APPLICATION or UNINSTALL_APPLICATION in the command");

                    if (AnyOfArgumentsUsed(ValidCommandArgs.INSTALL_APPLICATION_GROUP)
                        &&
                        AnyOfArgumentsUsed(ValidCommandArgs.UNINSTALL_APPLICATION))
                        logEventHandler.LogError(
                            "\nError: You can only use either INSTALL_APPLICATION_GROUP or UNINSTALL_APPLICATION in the command");

                    // Available applications are verified only for install or update runs, only
                    // when no reboot is pending or the check is skipped, and only when no error
                    // has been logged so far.
                    if (INSTALL_APPLICATION_OR_GROUP || AnyOfArgumentsUsed(ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS))
                        if (!bDoRebootCheck || !Program.RebootIsRequired())
                            if (bOnlyValidArguments && logEventHandler.GetNoOfErrors() == 0)
                                VerifyAvailableApplications();
                }
            }

            private LogEventHandler SetLogEventHandler
            {
                set { logEventHandler = value; }
            }

            /// <summary>
            /// Writes into AppConfig, so AppConfig must be constructed before commandArguments.
            /// </summary>
            private static void ResetArgs()
            {
                _arguments = new List<CommandArgument>();
                MaintDialogSelection = MaintenanceDialogSelection.InstallOrUpgradeApplications;

                // Make new list
                AppConfig.PreselectedProducts = new PreselectProductsClass();
                JobsInQueueQ = new Utils.JobsQueue();
            }


            /// <summary>
            /// Joins the per-argument errors with newlines and then appends everything the log
            /// handler collected. For example, one argument error "x" plus logged error "y" gives
            /// "x\ny".
            /// </summary>
            internal static string getErrors
            {
                get
                {
                    string errorText = "";
                    foreach (CommandArgument nextArg in _arguments)
                        if (nextArg.AnyErrors)
                        {
                            if (errorText.Length > 0)
                                errorText += "\n";
                            errorText += nextArg.Errors;
                        }
                    if (logEventHandler.GetNoOfErrors() > 0)
                        errorText += "\n" + logEventHandler.GetErrors();
                    return errorText;
                }
            }


            internal string GetWarnings
            {
                get
                {
                    string warningText = "";
                    foreach (CommandArgument nextArg in _arguments)
                        if (nextArg.AnyWarnings)
                        {
                            {
                                if (warningText.Length > 0)
                                    warningText += "\n";
                                warningText += nextArg.Warnings;

                            }
                        }
                    return warningText;
                }
            }

            /// <summary>
            /// Any of the four action arguments makes the run silent. SKIP_REBOOT_CHECK on its own,
            /// or a help request, leaves it interactive.
            /// </summary>
            internal static bool SILENT_INSTALL
            {
                get
                {
                    return AnyOfArgumentsUsed(ValidCommandArgs.INSTALL_APPLICATION
                                              , ValidCommandArgs.UNINSTALL_APPLICATION
                                              , ValidCommandArgs.INSTALL_APPLICATION_GROUP
                                              , ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS);
                }
            }

            /// <summary>
            /// getErrors includes the logged errors too, so any logged problem makes the arguments
            /// count as invalid.
            /// </summary>
            internal static bool bOnlyValidArguments
            {
                get
                {
                    return (!AnyOfArgumentsUsed(ValidCommandArgs.NOT_VALID)
                            && getErrors.Length <= 0);
                }
            }


            internal static bool bDoRebootCheck
            {
                get { return !AnyOfArgumentsUsed(ValidCommandArgs.SKIP_REBOOT_CHECK); }
            }

            /// <summary>
            /// A new array is returned on every call. UseArguments uses it to reject combining
            /// these actions with UPDATE_ONLY_INSTALLED_APPLICATIONS.
            /// </summary>
            internal static ValidCommandArgs[] install_uninstall_application_or_group
            {
                get
                {
                    return new ValidCommandArgs[]
                        {
                            ValidCommandArgs.INSTALL_APPLICATION,
                            ValidCommandArgs.UNINSTALL_APPLICATION,
                            ValidCommandArgs.INSTALL_APPLICATION_GROUP
                        };
                }
            }


            /// <summary>
            /// Also true for UPDATE_ONLY_INSTALLED_APPLICATIONS. A run with only
            /// UNINSTALL_APPLICATION is the one case that is silent while this is false.
            /// </summary>
            internal static bool INSTALL_APPLICATION_OR_GROUP
            {
                get
                {
                    return AnyOfArgumentsUsed(
                        ValidCommandArgs.INSTALL_APPLICATION,
                        ValidCommandArgs.INSTALL_APPLICATION_GROUP,
                        ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS);
                }
            }

            internal static bool UPDATE_ONLY_INSTALLED_APPLICATIONS
            {
                get
                {
                    return AnyOfArgumentsUsed(
                        ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS);
                }
            }


            internal bool bUNINSTALL_APPLICATION
            {
                get { return AnyOfArgumentsUsed(ValidCommandArgs.UNINSTALL_APPLICATION); }
            }

            internal static string ArgumentsUsedAndErrorMessages()
            {
                string commandDescription = "";
                // Reset first because UseArguments below clears it again for any missing setup.
                // Calling this method a second time applies every argument again.
                _bAllSelectedApplicationsExistInSetupFolder = true;
                foreach (CommandArgument nextArg in _arguments)
                {
                    // Applying the argument changes the preselection and the result flags, and can
                    // add errors that show up in the text built below.
                    UseArguments(nextArg);
                    //end of valid arguments, now validate arguments
                    if (nextArg.Argument.Equals(ValidCommandArgs.NOT_VALID))
                        commandDescription += "\nNot a valid command argument: \"" + nextArg + "\"";
                    else
                        commandDescription += "\nArgument: " + nextArg;
                    if (nextArg.AnyWarnings)
                        commandDescription += "\nWarning: " + nextArg.Warnings;
                    if (nextArg.AnyErrors)
                        commandDescription += "\nError: " + nextArg.Errors;
                    commandDescription += "\n";
                }
                // Logged errors, for example invalid application names found while applying
                // arguments, are appended after the per-argument lines.
                if (logEventHandler.GetNoOfErrors() > 0)
                    commandDescription = commandDescription + "\nError(s):\n" + logEventHandler.GetErrors();

                // Every entry starts with a newline, so the leading newlines are removed from the
                // final text.
                return commandDescription.TrimStart('\n');
            }

            /// <summary>
            /// A null name list means no packages are configured, and nothing is reported. An empty
            /// list is logged as an error, which makes Main exit with ConfigurationError.
            /// </summary>
            private static void VerifyAvailableApplications()
            {
                List<string> productsInSetup = AppConfig.GetAvailableMelvenixApplicationNames(false);
                if (productsInSetup == null)
                    // App is not configured for packages
                    return;

                if (productsInSetup.Count == 0)
                {
                    logEventHandler.LogError("No application is available for installation, searching in subfolders of:\n\t" + ExeDirParentFolderFullName);
                    return;
                }
                writeToOutput.WriteLine("\nSearched for MELVENIX applications in subfolders of:\n\t" + ExeDirParentFolderFullName + "\n");
            }

            /// <summary>
            /// Turned off by GetAllProductPackagesProductCodesFromMedia when the setup folder is
            /// missing.
            /// </summary>
            internal static bool DisplayArgumentsDescription = true;

            /// <summary>
            /// Prints the given message followed by the full syntax, including the available
            /// applications and groups. When the description is turned off or no packages are
            /// configured, only the message is printed.
            /// </summary>
            internal static void DisplayCommandLineArgsSyntax(string initialmessage)
            {
                List<string> productsInCurrentSetup = AppConfig.GetAvailableMelvenixApplicationNames(false);
                if (DisplayArgumentsDescription && productsInCurrentSetup != null)
                {
                    string productsInSetup = ApplicationConfigs.MergeToString(", ", AppConfig.GetAvailableMelvenixApplicationNames(false));
                    if (productsInSetup.Length == 0)
                        productsInSetup = "(none)";
                    string productsInSelectedConfig = ApplicationConfigs.MergeToString(", ", AppConfig.GetAvailableMelvenixApplicationNames(true));
                    if (productsInSelectedConfig.Length == 0)
                        productsInSelectedConfig = "\n  No application is installed.";
                    else


                        productsInSelectedConfig = "\n\"" + productsInSelectedConfig + "\"";

                    writeToOutput.WriteLine(initialmessage +
                        "\n\nCommand line arguments:" +
                        "\n\nSKIP_REBOOT_CHECK, do not stop if a reboot is required" +
                        "\n\nUPDATE_ONLY_INSTALLED_APPLICATIONS, update only installed applications" +
                        "\n\nINSTALL_APPLICATION_GROUP=<group1>,<group2>,...\n  where <group> is one of: \"" + AppConfig.GetAvailableMelvenixApplicationGroupNames(", ", true) + "\"" +
                        "\n\nINSTALL_APPLICATION=<app1>,<app2>,....\n  where <app> is one of the available installations in setup folder (or \"all\"):\n  \"" + productsInSetup + "\"" +
                        "\n\nUNINSTALL_APPLICATION=<app1>,<app2>,....\n  where <app> is the name of one of the installed applications (or \"all\"):" + productsInSelectedConfig +
                        "\n\nExample 1: Install 4 MELVENIX applications:\n setup INSTALL_APPLICATION=genie64,xtract64,cutres,presel" +
                        "\n\nExample 2: Install two packages (application groups):\n setup INSTALL_APPLICATION_GROUP=fixed,PipelineTools" +
                        "\n\nExample 3: Uninstall all MELVENIX applications:\n setup UNINSTALL_APPLICATION=all");
                }
                else
                    writeToOutput.WriteLine(initialmessage);
            }

            /// <summary>
            /// Applies one parsed argument to the selection state. Kinds without a case here, such
            /// as SKIP_REBOOT_CHECK or HELP, change nothing.
            /// </summary>
            internal static void UseArguments(CommandArgument nextArg)
            {
                switch (nextArg.Argument)
                {
                    case ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS:
                        // Selects every installed package that has exactly one new setup package
                        // and is built for this OS, and preselects it by name.
                        foreach (InstallPackages productConfiguration in AppConfig.MelvenixInstPkgs)
                            if (productConfiguration.InstalledPackages.Count > 0 &&
                                productConfiguration.InstnewPackage.Count == 1 &&
                                Utils.ProductIsForThisOs(productConfiguration.Product64BitsProp))
                                {
                                    productConfiguration.ProductIsSeletecdInCommandArgument = true;

                                    // Set state in dialog last dialog closed.
                                    PreselectProductClass pSc =
                                        new PreselectProductClass(productConfiguration.productName);
                                    AppConfig.PreselectedProducts.AddProduct(pSc);
                                }
                        // Each conflicting action present adds its own error to this argument.
                        foreach (ValidCommandArgs arg in install_uninstall_application_or_group)
                            if (AnyOfArgumentsUsed(arg))
                                nextArg.AddErrorMessage = "Argument " + ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS.ToString() +
                                                          " cannot be combined with argument " + arg.ToString();

                        break;

                    case ValidCommandArgs.INSTALL_APPLICATION_GROUP:
                        GetApplicationGroupNamesFromArgument(nextArg);
                        break;
                    case ValidCommandArgs.INSTALL_APPLICATION:
                        GetApplicationNamesFromArgument(nextArg, true); // Install
                        break;
                    case ValidCommandArgs.UNINSTALL_APPLICATION:
                        GetApplicationNamesFromArgument(nextArg, false); // Uninstall
                        break;
                }
            }

            /// <summary>
            /// Selects every package in each named group and preselects the ones that are not
            /// installed or are major updates. Unknown groups and missing setups only add warnings,
            /// which bOnlyValidArguments ignores. A missing setup still clears
            /// _bAllSelectedApplicationsExistInSetupFolder, and a token without '=' gets an error
            /// instead.
            /// </summary>
            private static void GetApplicationGroupNamesFromArgument(CommandArgument nextArg)
            {
                if (nextArg.CommandContainsEqualSign)
                {
                    // Both commas and double quotes act as separators. For example,
                    // fixed,PipelineTools gives two group names.
                    List<string> groupNames = new List<string>(nextArg.CmdParameterValue.Split(new[] { ',', '\"' }));

                    // Group names are trimmed and compared ignoring case against the joined list,
                    // split again on commas.
                    string[] groupsInLic = AppConfig.GetAvailableMelvenixApplicationGroupNames(",", false).Split(',');

                    List<string> unknownGroups = new List<string>();
                    List<string> packagesNotAvailable = new List<string>();
                    foreach (string groupName in groupNames)
                    {
                        if (groupsInLic.Contains(groupName.Trim(), StringComparer.InvariantCultureIgnoreCase))
                        {
                            List<string> melvenixApplicationNames = AppConfig.GetMelvenixApplicationInGroups(groupName);

                            foreach (string productName in melvenixApplicationNames)
                                foreach (InstallPackages productDetail in AppConfig.MelvenixInstPkgs)
                                    if (productDetail.productNameIs(productName))
                                    {
                                        // Preselected
                                        productDetail.ProductIsSeletecdInCommandArgument = true;
                                        if (!productDetail.NodeProp.SetupVersionInstalled ||
                                            (productDetail.NodeProp.ThisMajorMinorBuildVersionIsInstalled &&
                                            productDetail.NodeProp.ThisIsAMajorUpdate))
                                            AppConfig.PreselectedProducts.AddProduct(new PreselectProductClass(productName));

                                        // Not available;
                                        if (!productDetail.NodeProp.ProductIsAvailableInSetupFolder)
                                        {
                                            if (!packagesNotAvailable.Contains(productDetail.NodeProp.Product.productName))
                                                packagesNotAvailable.Add(productDetail.NodeProp.Product.productName);
                                            _bAllSelectedApplicationsExistInSetupFolder = false;
                                        }
                                    }
                        }
                        else
                            unknownGroups.Add(groupName);
                    }


                    // The warning wording depends on the count: plural for several names, singular
                    // for one, none for zero.
                    packagesNotAvailable.Sort();
                    if (packagesNotAvailable.Count > 1)
                        nextArg.AddWarningMessage = "These applications setups are missing in selected configuration: " + string.Join(", ", packagesNotAvailable);
                    if (packagesNotAvailable.Count == 1)
                        nextArg.AddWarningMessage = "This application setup is missing in selected configuration: " + string.Join(", ", packagesNotAvailable);

                    unknownGroups.Sort();
                    if (unknownGroups.Count > 1)
                        nextArg.AddWarningMessage = "Applications group names are not valid: " + string.Join(", ", unknownGroups);
                    if (unknownGroups.Count == 1)
                        nextArg.AddWarningMessage = "Application group name is not valid: " + string.Join(", ", unknownGroups);

                    // When any group is unknown, the list of valid group names is added to the
                    // warnings.
                    if (unknownGroups.Count > 0)
                        nextArg.AddWarningMessage = "Valid group names: " + AppConfig.GetAvailableMelvenixApplicationGroupNames(", ", true);
                }
                else
                    nextArg.AddErrorMessage = "Use parameter \"" + nextArg.CmdParameter + "=<value>\"";
            }




            /// <summary>
            /// Handles INSTALL_APPLICATION and UNINSTALL_APPLICATION values. Valid names are
            /// case-corrected and then preselected for install, or registered for uninstall. "All"
            /// is used only when it is not itself a valid product name, and any other unknown name
            /// is logged as an error. A token without '=' gets an error instead.
            /// </summary>
            private static void GetApplicationNamesFromArgument(CommandArgument nextArg, bool actionInstall)
            {
                if (nextArg.CommandContainsEqualSign)
                {
                    string[] productNamesNotTrimmed = nextArg.CmdParameterValue.Split(new[] { ',', '\"' });
                    List<string> productsInSetup = AppConfig.GetAvailableMelvenixApplicationNames(false);
                    // A null list means no packages are configured, so the argument is left
                    // unapplied and no error is added.
                    if (productsInSetup == null)
                        return;

                    List<string> productsNotAvailable = new List<string>();
                    List<string> productsNotInstalled = new List<string>();
                    List<string> productNames = new List<string>();
                    foreach (string productNameNotTrimmed in productNamesNotTrimmed)
                    {
                        string productNameTrimmed = productNameNotTrimmed.Trim();

                        bool selectedAllApps = productNameTrimmed.Equals("All", StringComparison.InvariantCultureIgnoreCase);

                        if (AppConfig.IsProductNameValid(productNameTrimmed))
                        {
                            string productNameProductNameCaseCorrect = AppConfig.GetProductNameCorrectCase(productNameTrimmed);
                            productNames.Add(productNameProductNameCaseCorrect);
                            if (actionInstall)
                            {
                                // Install marks the package as named on the command line even when
                                // its setup is missing, so that it still shows up in the status
                                // output.
                                AppConfig.MelvenixInstPkgs.Find(delegate(InstallPackages o)
                                { return o.productNameIs(productNameProductNameCaseCorrect); }).ProductIsSeletecdInCommandArgument = true;

                                if (!productsInSetup.Contains(productNameProductNameCaseCorrect))
                                {
                                    // Application selected in command line args is not available to install (missing in top folder).
                                    productsNotAvailable.Add(productNameProductNameCaseCorrect);
                                    _bAllSelectedApplicationsExistInSetupFolder = false;
                                }
                                else
                                    // Preselect the application.
                                    AppConfig.PreselectedProducts.AddProduct(new PreselectProductClass(productNameProductNameCaseCorrect, false));
                            }
                            else
                            {
                                // Uninstall
                                if (!AppConfig.PreselectedProducts.AddProductUninstall(new PreselectProductClass(productNameProductNameCaseCorrect)))
                                {
                                    productsNotInstalled.Add(productNameProductNameCaseCorrect);
                                    UninstallApplicationIsMissing = true;
                                }
                            }
                        }
                        else
                        {
                            // Not a valid product name
                            productNames.Add(productNameNotTrimmed);
                            // For "all", install selects every package that is not installed or
                            // has a major or minor upgrade, and uninstall registers every package
                            // that has an installed version.
                            if (selectedAllApps)
                            {
                                // All MELVENIX apps
                                foreach (InstallPackages productDetail in AppConfig.MelvenixInstPkgs)
                                {
                                    if (actionInstall)
                                    {
                                        // This is the same as: not installed, or a major update,
                                        // or a minor upgrade. For example, an installed package
                                        // with no update flag is left alone.
                                        if (!productDetail.NodeProp.SetupVersionInstalled ||
                                            (productDetail.NodeProp.SetupVersionInstalled &&
                                             productDetail.NodeProp.ThisIsAMajorUpdate) ||
                                            (productDetail.NodeProp.SetupVersionInstalled &&
                                             productDetail.NodeProp.ProductMinorUpgrade))
                                        {
                                            productDetail.ProductIsSeletecdInCommandArgument = true;

                                            AppConfig.PreselectedProducts.AddProduct(new PreselectProductClass(productDetail.productName, true));
                                            productDetail.NodeProp.Checked = true;
                                        }
                                    }
                                    // Uninstall
                                    else if (productDetail.NodeProp.OneVersionIsInstalled)
                                        AppConfig.PreselectedProducts.AddProductUninstall(new PreselectProductClass(productDetail.productName));


                                }
                            }
                            else
                            {
                                // Not valid
                                logEventHandler.LogError(" Command line argument: " + nextArg.CmdParameter +
                                                          "=" + productNameTrimmed + "\n" +
                                                          "   Application name \"" + productNameTrimmed + "\" is not valid\n");

                            }
                        }
                    }
                    // Sort the two lists
                    productsNotAvailable.Sort();
                    productsNotInstalled.Sort();
                    productNames.Sort();
                    // These messages go to the log handler as errors, so they count toward Main's
                    // error checks, unlike the group warnings.
                    if (productsNotAvailable.Count > 1)
                        logEventHandler.LogError(" These applications are not available for installation: " +
                                                  string.Join(", ", productsNotAvailable) + "\n");
                    if (productsNotAvailable.Count == 1)
                        logEventHandler.LogError(" This application is not available for installation: " +
                                                  string.Join(", ", productsNotAvailable) + "\n");
                    if (productsNotInstalled.Count > 1)
                        logEventHandler.LogError(" These applications are not installed on this computer: " +
                                                  string.Join(", ", productsNotInstalled) + "\n");
                    if (productsNotInstalled.Count == 1)
                        logEventHandler.LogError(" This application is not installed on this computer: " +
                                                  string.Join(", ", productsNotInstalled) + "\n");

                    // Rewrites the value as the sorted, comma-separated list of names for the
                    // summary. The flag is shared, so a missing setup from any earlier argument
                    // also stops the rewrite; for example, "b,a" becomes "a, b".
                    if (_bAllSelectedApplicationsExistInSetupFolder)
                        nextArg.CmdParameterValue = string.Join(", ", productNames) + "\n";
                }
                else
                    nextArg.AddErrorMessage = "Use parameter '" + nextArg.CmdParameter + "'=<value>";
            }
        }
    }
}
