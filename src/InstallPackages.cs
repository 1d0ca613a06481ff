/*
 * Models one installable product: the setup found on the installation media (InstnewPackage), the
 * versions already on the machine (InstalledPackages), and the settings that decide how it is
 * installed. The constructor records the settings and checks the program-wide product list for a
 * repeated name or upgrade code. AddNewInstallPackage is then called for each setup file; it reads
 * an MSI database, or an executable's version, into an InstallPackage. GetUpgradeStatus compares
 * the found setup with the installed packages and sets flags on NodeProp, and NodeColor and
 * UpgradeStatusValueString only read those flags, so they give meaningful results only after it
 * has run. SetupCommands and UninstallCommands turn the same data into ordered msiexec or setup
 * executable starts, wrapped in a JobStartInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WindowsInstaller;

namespace MainProg
{
    /// <summary>
    /// Ordering goes by productName through CompareTo, so a list of these objects sorts by product
    /// name. The attribute marks the class as not localizable for designer tools.
    /// </summary>
    [
        Localizable(false)
    ]
    public class InstallPackages : IComparable<InstallPackages>
    {
        /// <summary>
        /// Operator parsed from InstallRegistryCondition by GetsRegistryValueCompareValue. None
        /// means the condition holds none of the characters '&lt;', '=' or '&gt;', and it turns the
        /// registry check off.
        /// </summary>
        public enum RegistryValueCompareValue
        {
            Eq,
            Lt,
            Gt,
            Ge,
            Le,
            None
        }

        /// <summary>
        /// Used only by AddNewInstallPackage, to log a second, different MSI found for the same
        /// product.
        /// </summary>
        private LogEventHandler logEventHandler;

        /// <summary>
        /// The three operator characters. They are searched for in InstallRegistryCondition and
        /// also used as split separators, so the text before the first operator is the registry
        /// name and the text after the last one is the expected value.
        /// </summary>
        private readonly List<char> installRegistryConditions = new List<char>() { '<', '=', '>' };

        internal string upgradeCode { get; private set; }

        /// <summary>
        /// Chooses between the two strategies in SetupCommands and GetUpgradeStatus. When true,
        /// installed versions are matched by product code and package code; when false, versions
        /// are compared and an optional setup executable path is considered.
        /// </summary>
        internal readonly bool UniqueProductCodeInEachVersion;

        internal readonly Utils.EnumProductCategory ProdCategory;

        /// <summary>
        /// Setups found on the installation media; only one per product is accepted.
        /// AddNewInstallPackage refuses a second MSI, and productVersionInThisSetup and
        /// SetupCommands throw when more than one is present.
        /// </summary>
        internal readonly List<InstallPackage> InstnewPackage;

        /// <summary>
        /// Packages found on the machine for this product. Apart from creating the list, code here
        /// only reads it: GetUpgradeStatus and SetupCommands compare each entry with the setup in
        /// InstnewPackage.
        /// </summary>
        internal List<InstallPackage> InstalledPackages;

        /// <summary>
        /// Display and selection flags for this product's tree node. They are created in the
        /// constructor with a reference back to this object, written by GetUpgradeStatus, and read
        /// by NodeColor and UpgradeStatusValueString.
        /// </summary>
        internal readonly NodePropProduct NodeProp;

        /// <summary>
        /// True when the upgrade code mapped from the given selection equals this product's,
        /// ignoring case under the invariant culture.
        /// </summary>
        internal bool SelectPackageIs(Program.SelectPackage comapreWith)
        {
            return this.upgradeCode.Equals(Program.GetProductUpgradeCode(comapreWith), StringComparison.InvariantCultureIgnoreCase);
        }

        internal string productName { get; private set; }

        private string _setupExeFilePath;

        /// <summary>
        /// Filled by the SetupExeFilePath setter from the file's version resource; it is null when
        /// that file does not exist.
        /// </summary>
        internal Version SetupExeFileVersion;

        private readonly string SetupExeFileArguments;

        internal readonly string InstallFileCondition;

        /// <summary>
        /// Expected shape, traced through the parsing code: a registry name, an operator and a
        /// value. For example, Ver&gt;="2.1" splits on the operator characters into "Ver", "" and
        /// "\"2.1\"", because "&gt;=" yields an empty piece between its two characters.
        /// </summary>
        internal readonly string InstallRegistryCondition;

        /// <summary>
        /// Read by the status text and by the check for the hard-coded setup executable name in
        /// GetUpgradeStatus; nothing in this class sets it.
        /// </summary>
        internal bool InstallFileConditionState;

        internal readonly bool usesWorkspaceFolder;

        internal bool ProductIsSeletecdInCommandArgument;

        internal Version ProductVersionOverride { get; set; }

        /// <summary>
        /// Case-insensitive comparison made after both names pass through the same InstallPackage
        /// helper, so whatever the helper changes applies equally to both sides.
        /// </summary>
        internal bool productNameIs(string otherProductName)
        {
            return String.Compare(InstallPackage.GetProductNameExMelvenixSoftware(this.productName), InstallPackage.GetProductNameExMelvenixSoftware(otherProductName), true) == 0;
        }

        /// <summary>
        /// Name of the same product's entry for the other platform. The constructor stores an empty
        /// string on a 32-bit operating system, which turns off the twin lookup in
        /// GetUpgradeStatus.
        /// </summary>
        internal string ProductNamePlatformTwin { get; private set; }

        /// <summary>
        /// True when this product's name appears in the preselected list of the application
        /// configuration.
        /// </summary>
        internal bool IsPreselected
        {
            get
            {
                return MainProg.Program.AppConfig.PreselectedProducts.Contains(this.productName);
            }
        }

        internal bool IsPreselectedAndUseDefaultInheritCheck
        {
            get
            {
                return MainProg.Program.AppConfig.PreselectedProducts.UseDefaultInheritCheck(this.productName);
            }
        }

        internal string ProductDescription { get; set; }

        internal prod64bitsProp Product64BitsProp { get; private set; }

        /// <summary>
        /// Parsed from configuration text by getprod64bitsProp. _64bitsOnly selects the 64-bit root
        /// folder, allows an x64 MSI template, and disables the product on a 32-bit operating
        /// system. _32bitsExistIn64bits changes the default inherit check and several status texts.
        /// </summary>
        internal enum prod64bitsProp
        {
            _32bits,
            _32bitsOnly,
            _64bitsOnly,
            _32bitsExistIn64bits
        }

        internal bool ProductNameContainsVersion { get; private set; }


        /// <summary>
        /// The expected value: the last piece after splitting on the operator characters, with
        /// surrounding quotes removed, so Ver&gt;="2.1" gives 2.1. Spaces between the operator and
        /// the value are kept here and are trimmed only where the version comparison parses the
        /// value.
        /// </summary>
        internal string SetupRegistryInstalledValue
        {
            get
            {
                // With no operator there is no value to read, so an empty string is returned
                // instead of splitting.
                if (this.GetsRegistryValueCompareValue.Equals(RegistryValueCompareValue.None))
                {
                    return "";
                }
                string[] registryKeyValue = InstallRegistryCondition.Split(this.installRegistryConditions.ToArray());
                return registryKeyValue[registryKeyValue.Length - 1].Trim(new char[] { '"' });
            }
        }

        internal string SetupExeFilePath
        {
            get => _setupExeFilePath;
            // Setting the path also reads the file version. An empty path returns before that, so
            // SetupExeFileVersion keeps whatever value it had.
            set
            {
                _setupExeFilePath = value;
                if (_setupExeFilePath.Length == 0)
                {
                    return;
                }

                SetupExeFileVersion = GetExeFileVersion(value);
            }
        }

        internal static Version GetExeFileVersion(string exeFilePath)
        {
            FileInfo setupFileInfo = new FileInfo(exeFilePath);
            if (!setupFileInfo.Exists)
            {
                return null;
            }
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(exeFilePath);
            return new Version(fileVersion.FileMajorPart.ToString() + "." + fileVersion.FileMinorPart.ToString() + "." + fileVersion.FileBuildPart.ToString() + "." + fileVersion.FilePrivatePart.ToString());
        }

        /// <summary>
        /// Collects every operator character anywhere in the condition, including any inside the
        /// name or the value, so their order does not matter: "&lt;=" and "=&lt;" both give Le, and
        /// a lone '=' gives Eq. With '&lt;' and '&gt;' but no '=', the result is Lt because '&lt;'
        /// is tested first.
        /// </summary>
        internal RegistryValueCompareValue GetsRegistryValueCompareValue
        {
            get
            {
                List<char> conditions = InstallRegistryCondition.ToCharArray().Where(compchar => this.installRegistryConditions.Contains(compchar)).ToList();
                if (conditions.Contains('='))
                {
                    if (conditions.Contains('<'))
                    {
                        return RegistryValueCompareValue.Le;
                    }
                    else if (conditions.Contains('>'))
                    {
                        return RegistryValueCompareValue.Ge;
                    }
                    return RegistryValueCompareValue.Eq;
                }
                else if (conditions.Contains('<'))
                {
                    return RegistryValueCompareValue.Lt;
                }
                else if (conditions.Contains('>'))
                {
                    return RegistryValueCompareValue.Gt;
                }
                return RegistryValueCompareValue.None;
            }
        }

        /// <summary>
        /// Reads the registry value named before the operator and compares it with
        /// SetupRegistryInstalledValue using the parsed operator. A string that parses as a version
        /// is compared as a version, any other string only for case-insensitive equality, and an
        /// int as an integer. Any other type, including no value at all, gives false.
        /// </summary>
        internal bool IsInstalledUsingRegistryCondition
        {
            get
            {
                RegistryValueCompareValue compareValue = this.GetsRegistryValueCompareValue;
                if (compareValue.Equals(RegistryValueCompareValue.None))
                {
                    return false;
                }

                string[] registryKeyValue = InstallRegistryCondition.Split(this.installRegistryConditions.ToArray());
                // The name is stripped of quotes and then of whitespace, so Ver >= "2.1" still
                // reads the value named Ver.
                object installedRegistryValue = Utils.GetRegistryValueName(registryKeyValue[0].Trim(new char[] { '"' }).Trim());
                if (installedRegistryValue is string installedRegistryValueString)
                {
                    if (this.SetupRegistryInstalledValue.Length > 0)
                    {
                        Version installedVersion;
                        Version installingVersion;
                        // Both sides must parse as System.Version. For example, registry 2.1.5
                        // against expected 2.1 compares greater, so Ge and Gt are true. Note that
                        // 2.1 ranks below 2.1.0, because the missing build part counts as lower.
                        if (Version.TryParse(installedRegistryValueString.Trim(), out installedVersion) && Version.TryParse(this.SetupRegistryInstalledValue.Trim(), out installingVersion))
                        {
                            int compareRes = installedVersion.CompareTo(installingVersion);
                            switch (compareValue)
                            {
                                case RegistryValueCompareValue.Eq:
                                    return compareRes == 0;
                                case RegistryValueCompareValue.Ge:
                                    return compareRes >= 0;
                                case RegistryValueCompareValue.Gt:
                                    return compareRes > 0;
                                case RegistryValueCompareValue.Le:
                                    return compareRes <= 0;
                                case RegistryValueCompareValue.Lt:
                                    return compareRes < 0;
                            }
                            // Every operator except None is handled in the switch, and None
                            // returned earlier, so this line only gives the compiler a return
                            // value.
                            return false;
                        }
                        else
                        {
                            // When either side is not a version, the operator is ignored and only
                            // case-insensitive equality counts, so a Ge condition on a non-version
                            // string behaves like Eq.
                            return String.Compare(installedRegistryValueString
                                                , this.SetupRegistryInstalledValue
                                                , StringComparison.CurrentCultureIgnoreCase) == 0;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                else if (installedRegistryValue is int)
                {
                    int installedRegistryValueInt = Convert.ToInt32(installedRegistryValue);
                    int installingregistryValueInt;
                    // An expected value that is not an integer, including an empty one, makes
                    // Convert.ToInt32 throw, and the condition is false.
                    try
                    {
                        installingregistryValueInt = Convert.ToInt32(this.SetupRegistryInstalledValue);
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                    switch (compareValue)
                    {
                        case RegistryValueCompareValue.Eq:
                            return installedRegistryValueInt == installingregistryValueInt;
                        case RegistryValueCompareValue.Ge:
                            return installedRegistryValueInt >= installingregistryValueInt;
                        case RegistryValueCompareValue.Gt:
                            return installedRegistryValueInt > installingregistryValueInt;
                        case RegistryValueCompareValue.Le:
                            return installedRegistryValueInt <= installingregistryValueInt;
                        case RegistryValueCompareValue.Lt:
                            return installedRegistryValueInt < installingregistryValueInt;
                    }
                }
                return false;
            }

        }

        /// <summary>
        /// Null when no setup was found. With more than one setup the node is disabled before the
        /// exception is thrown, so the product stays disabled even when a caller catches it. With
        /// exactly one, the loop returns that setup's version on its first pass.
        /// </summary>
        internal Version productVersionInThisSetup
        {
            get
            {
                if (this.InstnewPackage.Count == 0)
                {
                    return null;
                }

                if (this.InstnewPackage.Count > 1)
                {
                    this.NodeProp.Disabled = true;
                    throw new Exception("ERROR: More than one setup for product \"" + this.productName + "\" exists in installation media subfolders.\n\nIf you continue, this product will not be available for selection!");
                }

                foreach (InstallPackage installPackage in this.InstnewPackage)
                {
                    return installPackage.ProductVersion._ProductVersion;
                }

                return null;

            }
        }

        /// <summary>
        /// Builds the ordered process starts for installing this product: quiet uninstall steps for
        /// replaced versions first, then the install itself. It throws unless exactly one setup is
        /// present, so the loop body runs once and returns from inside.
        /// </summary>
        internal JobStartInfo SetupCommands()
        {
            JobStartInfo jobStartInfo = new JobStartInfo();
            Version upgradingFromVersion = null;
            if (this.InstnewPackage == null)
            {
                throw new Exception("No setup exists!");
            }

            if (this.InstnewPackage.Count == 0)
            {
                throw new Exception("No setup exists!");

            }

            if (this.InstnewPackage.Count > 1)
            {
                throw new Exception("More than on setup exists!");
            }

            foreach (InstallPackage installPkgCurrent in this.InstnewPackage)
            {
                // Only an installed package with the same product code but a different package
                // code is removed first; installed packages with other product codes stay
                // installed side by side.
                if (UniqueProductCodeInEachVersion)
                {

                    foreach (InstallPackage installedPkgCurrent in this.InstalledPackages)
                    {
                        if (installedPkgCurrent.PackageCodeInThisSetup != installPkgCurrent.PackageCodeInThisSetup)
                        {
                            if (installedPkgCurrent.ProductCodeInThisSetup == installPkgCurrent.ProductCodeInThisSetup)
                            {
                                // The uninstall reuses the msiexec template of the new setup, so
                                // it runs with the new setup's folder as working directory; only
                                // the arguments point at the installed product code.
                                ProcessStartInfo processStartInfoDowngradeUninstall = this.GetMsiCommandObj(installPkgCurrent);
                                // With several matches, the last one's version becomes the
                                // from-version that decides between upgrade and downgrade.
                                upgradingFromVersion = installedPkgCurrent.ProductVersion._ProductVersion;
                                processStartInfoDowngradeUninstall.Arguments = "/x \"" + installedPkgCurrent.ProductCodeInThisSetup + "\" /qn";
                                jobStartInfo.ProcessStartInfo.Add(processStartInfoDowngradeUninstall);
                            }
                        }
                    }

                    ProcessStartInfo processStartInfo = this.GetMsiCommandObj(installPkgCurrent);
                    // Arguments look like /i "path.msi" INSTALLDIR="root" WORKSPACES="folder"
                    // followed by the display option. The leading space in
                    // GetmsiInstallCommandArgs separates the two properties.
                    processStartInfo.Arguments = "/i \"" + installPkgCurrent.MsiSetupFilePath + "\" " + this.GetInstalldirDefaultOrCusomProperty + this.GetmsiInstallCommandArgs();
                    jobStartInfo.ProcessStartInfo.Add(processStartInfo);

                    // When there is no uninstall step, upgradingFromVersion stays null, and the
                    // job is classified as a plain install.
                    jobStartInfo.MinorUpgradeOrDowngrade(upgradingFromVersion, installPkgCurrent.ProductVersion._ProductVersion);

                }
                else
                {
                    // The product whose name is hard-coded here is installed by running setup.exe
                    // from the MSI's folder with fixed arguments instead of msiexec, and its job
                    // is recorded as an install.
                    if (this.productName == "Sesam Explorer")
                    {
                        ProcessStartInfo processStartInfo = new ProcessStartInfo
                        {
                            FileName = Path.GetDirectoryName(installPkgCurrent.MsiSetupFilePath) + "\\setup.exe"
                            ,
                            WorkingDirectory = installPkgCurrent.SetupFolderName
                            ,
                            Verb = this.productName
                            ,
                            UseShellExecute = false
                            ,
                            Arguments = "/v/qb"
                        };
                        jobStartInfo.ProcessStartInfo.Add(processStartInfo);
                        jobStartInfo.InstallAction = JobItemInWork.InstallAction.Install;
                    }
                    else
                    {
                        // Without a setup executable, every installed package whose package code
                        // differs from the setup's is uninstalled before the install, whatever its
                        // product code.
                        if (String.IsNullOrEmpty(this.SetupExeFilePath))
                        {

                            foreach (InstallPackage installedPkgCurrent in this.InstalledPackages)
                            {

                                if (installedPkgCurrent.PackageCodeInThisSetup != installPkgCurrent.PackageCodeInThisSetup)
                                {
                                    ProcessStartInfo processStartInfoDowngradeUninstall = this.GetMsiCommandObj(installPkgCurrent);
                                    upgradingFromVersion = installedPkgCurrent.ProductVersion._ProductVersion;
                                    processStartInfoDowngradeUninstall.Arguments = "/x \"" + installedPkgCurrent.ProductCodeInThisSetup + "\" /qn";
                                    jobStartInfo.ProcessStartInfo.Add(processStartInfoDowngradeUninstall);
                                }

                            }

                            ProcessStartInfo processStartInfo = this.GetMsiCommandObj(installPkgCurrent);
                            processStartInfo.Arguments = "/i \"" + installPkgCurrent.MsiSetupFilePath + "\" " + this.GetInstalldirDefaultOrCusomProperty + this.GetmsiInstallCommandArgs();
                            jobStartInfo.ProcessStartInfo.Add(processStartInfo);

                            jobStartInfo.MinorUpgradeOrDowngrade(upgradingFromVersion, installPkgCurrent.ProductVersion._ProductVersion);
                        }
                        else
                        {
                            // The parent of the executable path is the folder holding it. When
                            // there is none, no start is added, and the job is returned empty with
                            // its action still Unknown.
                            DirectoryInfo setupFolder = new DirectoryInfo(this.SetupExeFilePath).Parent;
                            if (setupFolder != null)
                            {
                                ProcessStartInfo processStartInfo = new ProcessStartInfo
                                {
                                    FileName = this.SetupExeFilePath
                                    ,
                                    WorkingDirectory = setupFolder.FullName
                                    ,
                                    Verb = this.productName
                                    ,
                                    UseShellExecute = false
                                    ,
                                    Arguments = this.SetupExeFileArguments
                                };
                                jobStartInfo.ProcessStartInfo.Add(processStartInfo);
                                jobStartInfo.InstallAction = JobItemInWork.InstallAction.Install;

                            }
                        }
                    }

                }

                return jobStartInfo;
            }
            // Reached only if the loop does not run, which the count checks above rule out.
            return null;

        }

        /// <summary>
        /// Builds one quiet msiexec uninstall of the installed package at the given index; an index
        /// outside InstalledPackages throws. The product code is passed unquoted here.
        /// </summary>
        internal JobStartInfo UninstallCommands(int installedIndex)
        {
            JobStartInfo jobStartInfo = new JobStartInfo { InstallAction = JobItemInWork.InstallAction.Uninstall };
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = "msiexec.exe"
                ,
                WorkingDirectory = Environment.SystemDirectory
                ,
                Arguments = "/x " + this.InstalledPackages[installedIndex].ProductCodeInThisSetup + " /qn"
                ,
                WindowStyle = ProcessWindowStyle.Normal
                ,
                UseShellExecute = false

            };
            jobStartInfo.ProcessStartInfo.Add(processStartInfo);
            return jobStartInfo;
        }

        /// <summary>
        /// Starts with a space so it can follow INSTALLDIR directly. It adds the selected workspace
        /// folder as the WORKSPACES property, followed by the shared display option.
        /// </summary>
        private string GetmsiInstallCommandArgs()
        {
            return
                " WORKSPACES=\"" + MainProg.Program.AppConfig.UserAppSettings.SelectedWorkspaceFolder + "\"" + " " + ApplicationConfigs.MsiInstallDisplayOption;
        }

        /// <summary>
        /// Only _64bitsOnly products use the 64-bit root folder; every other setting, including
        /// _32bitsExistIn64bits, uses the 32-bit one.
        /// </summary>
        internal string GetInstalldirDefaultOrCusom
        {
            get
            {
                string returnValue;
                if (this.Product64BitsProp == prod64bitsProp._64bitsOnly)
                {
                    returnValue = MainProg.Program.AppConfig.UserAppSettings.SelectedRootFolder64Bits;
                }
                else
                {
                    returnValue = MainProg.Program.AppConfig.UserAppSettings.SelectedRootFolder32Bits;
                }
                return returnValue;
            }
        }

        internal string GetInstalldirDefaultOrCusomProperty
        {
            get
            {
                // Trailing backslashes are removed so the value ends right before the closing
                // quote; for example, C:\Programs\ gives INSTALLDIR="C:\Programs".
                return "INSTALLDIR=\"" + this.GetInstalldirDefaultOrCusom.TrimEnd('\\') + "\"";
            }
        }



        /// <summary>
        /// Template for the msiexec starts: the setup's folder as working directory and no shell
        /// execution; callers set Arguments. The Verb carries the product name, but Process.Start
        /// does not act on it while UseShellExecute is false.
        /// </summary>
        internal ProcessStartInfo GetMsiCommandObj(InstallPackage installPkgCurrent)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = "msiexec.exe"
                ,
                WorkingDirectory = installPkgCurrent.SetupFolderName
                ,
                Verb = this.productName
                ,
                UseShellExecute = false
            };
            return processStartInfo;
        }

        /// <summary>
        /// Opens the MSI read-only for a single property lookup and releases the database
        /// afterwards. If the file fails to open, the database is null, so the lookup in the
        /// overload below fails and returns an empty string.
        /// </summary>
        internal static string MsiGetProperty(string msiFile, string getThisPropertyValue)
        {
            using (MsiDbOject msiDocObject = new MsiDbOject(msiFile, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly))
            {
                return MsiGetProperty(msiDocObject, getThisPropertyValue);
            }
        }

        /// <summary>
        /// Result of SetupCommands or UninstallCommands. The starts are listed in the order they
        /// are meant to run, and InstallAction stays Unknown until a builder sets it.
        /// </summary>
        internal class JobStartInfo
        {
            internal JobItemInWork.InstallAction InstallAction
            {
                get;
                set;
            }

            internal List<ProcessStartInfo> ProcessStartInfo
            {
                get;
                set;
            }

            public JobStartInfo()
            {
                this.ProcessStartInfo = new List<ProcessStartInfo>();
                this.InstallAction = JobItemInWork.InstallAction.Unknown;
            }

            /// <summary>
            /// Classifies the job from the installed and new versions. No installed version means
            /// Install. An installed version lower or equal means Upgrade, so reinstalling 2.0.3
            /// over 2.0.3 counts as an upgrade. A higher one, such as 2.0.5 replaced by 2.0.3,
            /// means Downgrade. A null new version compares below any installed one and also gives
            /// Downgrade.
            /// </summary>
            internal void MinorUpgradeOrDowngrade(Version firstVersion, Version lastVersion)
            {
                if (firstVersion == null)
                {
                    this.InstallAction = JobItemInWork.InstallAction.Install;
                    return;
                }
                else
                {
                    if (firstVersion.CompareTo(lastVersion) <= 0)
                    {
                        this.InstallAction = JobItemInWork.InstallAction.Upgrade;
                        return;
                    }
                    else
                    {
                        this.InstallAction = JobItemInWork.InstallAction.Downgrade;
                        return;
                    }
                }

            }

        }

        /// <summary>
        /// Runs a parameterized query on the Property table and returns column 2, the value. When
        /// no row matches, Fetch returns null and indexing it throws. A missing property therefore
        /// shows a message box and yields an empty string, which AddNewInstallPackage treats as
        /// "skip this file" when reading ProductCode.
        /// </summary>
        internal static string MsiGetProperty(MsiDbOject msiDb, string getThisPropertyValue)
        {
            WindowsInstaller.View propertyView = null;
            try
            {
                WindowsInstaller.Record getPropertyParameter = Program.Msinstaller.CreateRecord(1);
                getPropertyParameter[1] = getThisPropertyValue;
                propertyView = msiDb.MsiDb.OpenView("SELECT * FROM Property WHERE Property = ?");
                propertyView.Execute(getPropertyParameter);
                return propertyView.Fetch()[2];
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return "";
            }
            finally
            {
                // The view is released, also after a failure, so the COM object does not keep the
                // MSI file open. The record objects are not released.
                if (propertyView != null)
                {
                    propertyView.Close();
                    if (Marshal.IsComObject(propertyView)) Marshal.FinalReleaseComObject(propertyView);
                }
            }

        }

        /// <summary>
        /// Owns one opened Windows Installer database. The constructor does not throw on failure:
        /// it writes a message and leaves MsiDb null, so every user of this class must cope with a
        /// null database.
        /// </summary>
        internal sealed class MsiDbOject : IDisposable
        {
            internal readonly WindowsInstaller.Database MsiDb = null;

            public MsiDbOject(string msiFileName, MsiOpenDatabaseMode msiFileOpenMode)
            {
                try
                {
                    MsiDb = Program.Msinstaller.OpenDatabase(msiFileName, msiFileOpenMode);
                }
                catch (Exception ex)
                {
                    // This exact message text gets a shorter line that names the file; any other
                    // error writes its own message.
                    if (ex.Message == "OpenDatabase,DatabasePath,OpenMode")
                    {
                        Program.writeToOutput.WriteLine("Unable to open MSI database file: \r\n" + msiFileName);
                    }
                    else
                    {
                        Program.writeToOutput.WriteLine(ex.Message);
                    }
                }
            }

            private bool disposed = false;

            /// <summary>
            /// Releases the COM database at most once. There is no finalizer, so the release
            /// happens only through Dispose, as the using blocks in this class call it.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        if (MsiDb != null)
                        {
                            if (Marshal.IsComObject(MsiDb)) Marshal.FinalReleaseComObject(MsiDb);
                        }
                    }
                }
                this.disposed = true;
            }

            public void Dispose()
            {
                this.Dispose(true);
            }
        }

        /// <summary>
        /// The first matching rule wins, so the order matters: an installed setup shows dark blue
        /// even when the node is also disabled. Red means none of the listed states applies.
        /// </summary>
        internal System.Drawing.Color NodeColor()
        {

            if (this.NodeProp.SetupVersionInstalled)
            {
                return Color.DarkBlue;
            }
            else if (this.NodeProp.ANewerVersionIsInstalled)
            {
                return Color.BlueViolet;
            }
            else if (this.NodeProp.OneVersionIsInstalled && this.NodeProp.Disabled)
            {
                return Color.CadetBlue;
            }
            else if (!this.NodeProp.ProductIsAvailableIn32Or64Platform && this.NodeProp.OneVersionIsInstalled3264)
            {
                return Color.Black;
            }
            else if (this.NodeProp.ProductIsAvailableIn32Or64Platform)
            {
                return Color.DarkBlue;
            }

            else
            {
                return Color.Red;
            }

        }

        /// <summary>
        /// Builds the suffix for the node label from the flags GetUpgradeStatus sets and from the
        /// checked state. The branch is chosen first by installed state, then by whether setup
        /// files exist, then by minor upgrade, unique product codes and setup executable.
        /// </summary>
        internal string UpgradeStatusValueString()
        {
            if (this.NodeProp.SetupVersionInstalled)
            {
                // For the hard-coded product name, a non-empty tooltip text set by
                // GetUpgradeStatus replaces the usual installed text with a longer note.
                if (this.productName == "Sesam Explorer" && MainProg.Program.SesamExplorerToolTipText.Length > 0)
                {
                    return "(This is the current Sesam install version. For more information see readme.pdf found on the install media)";
                }
                return " (Installed)";
            }
            else if (InstnewPackage.Count == 0)
            {
                // No setup files were found; the text depends on whether some platform version is
                // installed and on the install file condition state.
                if (this.NodeProp.OneVersionIsInstalled3264)
                {
                    return " (one version is installed, setup files do not exist)";
                }
                else if (!this.InstallFileConditionState)
                {
                    return " (it is not installed and setup files do not exist)";
                }
                else
                {
                    return " (the reference version is installed)";
                }
            }
            else
            {
                // The minor-upgrade texts use flags set by GetMinorUpgradeConfig; the
                // same-revision case gets no revision detail.
                if (this.NodeProp.ProductMinorUpgrade)
                {
                    if (this.NodeProp.ProductMinorUpgradeSameRevision)
                    {
                        if (!this.NodeProp.Checked)
                        {
                            return " (Not checked for a minor upgrade)";
                        }
                        else
                        {
                            return " (Checked for a minor upgrade)";
                        }
                    }
                    else
                    {
                        // Returns the closing parenthesis, with a revision range added when the
                        // revisions differ; the texts below leave their parenthesis open for it to
                        // close.
                        string versioninfo = this.RevisionVersionText();

                        if (this.NodeProp.ProductMinorUpgradeHigherRevision)
                        {
                            if (this.NodeProp.Checked)
                            {
                                return " (Checked for minor upgrade" + versioninfo;
                            }
                            else
                            {
                                return " (Not checked for minor upgrade" + versioninfo;
                            }

                        }
                        else
                        {
                            if (this.NodeProp.Checked)
                            {
                                return " (Checked for a minor downgrade" + versioninfo;
                            }
                            else
                            {
                                return " (Not checked for a minor downgrade" + versioninfo;
                            }
                        }
                    }
                }
                else if (this.UniqueProductCodeInEachVersion)
                {
                    if (this.NodeProp.ThisIsAMajorUpdate)
                    {
                        // A 32-bit setup that also exists as 64-bit gets its own wording on a
                        // 64-bit operating system.
                        if (this.Product64BitsProp.Equals(prod64bitsProp._32bitsExistIn64bits) && Program.Is64BitOperatingSystem)
                        {
                            if (!this.NodeProp.Checked)
                            {
                                return " (New version, exists in 64-bit version)";
                            }
                            else
                            {
                                return " (New version, exists in 64-bit version, checked for installation)";
                            }
                        }
                        else if (!this.NodeProp.Checked)
                        {
                            return " (New version)";
                        }
                        else
                        {
                            return " (New version, checked for installation)";
                        }
                    }
                    else if (this.NodeProp.Checked)
                    {

                        if (this.NodeProp.ThisMajorMinorBuildVersionIsInstalled)
                        {
                            if (this.NodeProp.ProductMinorUpgradeHigherRevision)
                            {
                                return " (Not installed, checked for installation, minor upgrade)";
                            }
                            else
                            {
                                return " (Not installed, checked for installation, yet a newer version is installed)";
                            }
                        }
                        else if (this.Product64BitsProp.Equals(prod64bitsProp._32bitsExistIn64bits) && Program.Is64BitOperatingSystem)
                        {
                            return " (Not installed, exists in 64-bit version, checked for installation)";
                        }
                        else
                        {
                            return " (Not installed, will be installed.)";
                        }
                    }
                    else if (this.NodeProp.ANewerVersionIsInstalled)
                    {
                        return " (A newer version is installed)";
                    }
                    else if (this.NodeProp.OneVersionIsInstalled)
                    {
                        return " (This is a newer version)";
                    }
                    else if (!this.NodeProp.OneVersionIsInstalled3264)
                    {
                        return " (Not installed, will not be installed.)";
                    }
                    else if (!this.Product64BitsProp.Equals(prod64bitsProp._32bitsExistIn64bits))
                    {
                        return " (32-bit version is installed, this version is not checked for installation)";
                    }
                    else
                    {
                        return " (64-bit version is installed, this version is not checked for installation)";
                    }
                }
                else
                {
                    // Without the unique product code flag, a plain MSI setup is described by
                    // whether an installed version exists and whether this setup is a major
                    // update.
                    if (String.IsNullOrEmpty(this.SetupExeFilePath))
                    {
                        if (this.InstalledPackages.Count > 0)
                        {
                            if (!this.NodeProp.ThisIsAMajorUpdate)
                            {
                                return " (The installed version is newer)";
                            }
                            else if (!this.NodeProp.Checked)
                            {
                                return " (Check to upgrade existing version)";
                            }
                            else
                            {
                                return " (This is a newer version, the existing version will be upgraded)";
                            }
                        }
                        else if (!this.NodeProp.Checked)
                        {
                            return " (Not checked for installation)";
                        }
                        else
                        {
                            return " (Not installed, checked for installation)";
                        }
                    }
                    else if (!String.IsNullOrEmpty(this.SetupExeFileInstallMessage))
                    {
                        return "\n\t(" + this.SetupExeFileInstallMessage + ")";
                    }
                    else
                    {
                        if (this.NodeProp.CheckedForInstallation())
                        {
                            return " (Checked for installation)";
                        }
                        else if (this.NodeProp.ANewerVersionIsInstalled)
                        {
                            return " (A newer version is installed)";
                        }
                        else
                        {
                            return " (Not checked for installation)";
                        }
                    }
                }
            }


        }

        private string RevisionVersionText()
        {
            string versioninfo = ")";
            if (this.NodeProp.ProductMinorUpgradeHigerRevisionCompareValue != this.productVersionInThisSetup.Revision)
            {
                versioninfo = ", from revision " + this.NodeProp.ProductMinorUpgradeHigerRevisionCompareValue.ToString() + " to revision " + this.productVersionInThisSetup.Revision.ToString() + ")";
            }

            return versioninfo;
        }

        /// <summary>
        /// Fills NodeProp by comparing the setup with the installed packages. Flags are only set to
        /// true here, never cleared, so results build up over repeated calls. Call it before
        /// NodeColor or UpgradeStatusValueString.
        /// </summary>
        internal void GetUpgradeStatus()
        {

            // A product with no setup, or a 64-bit-only product on a 32-bit operating system, is
            // disabled but is still evaluated below.
            if (this.InstnewPackage.Count == 0 || (!Program.Is64BitOperatingSystem && this.Product64BitsProp.CompareTo(prod64bitsProp._64bitsOnly) == 0))
            {
                this.NodeProp.Disabled = true;
            }

            if (this.UniqueProductCodeInEachVersion)
            {
                foreach (InstallPackage newInstalledPackage in this.InstnewPackage)
                {
                    foreach (InstallPackage installedPackage in this.InstalledPackages)
                    {
                        // Equal package codes mean this very setup is installed.
                        if (newInstalledPackage.PackageCodeInThisSetup == installedPackage.PackageCodeInThisSetup)
                        {
                            this.NodeProp.SetupVersionInstalled = true;
                        }
                    }

                    bool versionLowerIsInstalled = false;
                    Version productVersionInThisSetup = this.productVersionInThisSetup;
                    // On a 64-bit operating system, the twin product for the other platform is
                    // looked up by name in the program-wide list. Any of its installed versions
                    // that is newer than this setup sets the other-platform flag.
                    if (this.ProductNamePlatformTwin.Length > 0)
                    {
                        InstallPackages P = MainProg.Program.AppConfig.MelvenixInstPkgs.Find(O => O.productNameIs(ProductNamePlatformTwin));
                        foreach (InstallPackage installedPkg in P.InstalledPackages)
                        {
                            if (installedPkg.ProductVersion.CompareTo(new InstallPackage.ProductVersion_3(productVersionInThisSetup)) > 0)
                                this.NodeProp.ANewerVersionIsInstalledOtherPlatform = true;
                        }
                    }

                    foreach (InstallPackage installedPackage in this.InstalledPackages)
                    {
                        // When VersionMajorUpgradeComparedTo is false for an installed package,
                        // the revision details are recorded by GetMinorUpgradeConfig, which also
                        // sets ProductMinorUpgrade when the package codes differ.
                        if (!newInstalledPackage.ProductVersion.VersionMajorUpgradeComparedTo(installedPackage.ProductVersion))
                        {
                            this.NodeProp.ThisMajorMinorBuildVersionIsInstalled = true;

                            this.GetMinorUpgradeConfig(newInstalledPackage, installedPackage);
                        }
                        if (installedPackage.ProductVersion.CompareTo(new InstallPackage.ProductVersion_3(productVersionInThisSetup)) > 0)
                        {
                            this.NodeProp.ANewerVersionIsInstalled = true;
                        }
                        if (installedPackage.ProductVersion.CompareTo(new InstallPackage.ProductVersion_3(productVersionInThisSetup)) < 0)
                        {
                            versionLowerIsInstalled = true;
                        }


                    }
                    // A major update needs some lower version installed and no higher one. For
                    // example, installed 1.0 and 3.0 with setup 2.0 is not a major update.
                    if (versionLowerIsInstalled && !this.NodeProp.ANewerVersionIsInstalled)
                    {
                        this.NodeProp.ThisIsAMajorUpdate = true;
                    }

                }
            }
            else
            {
                // Without unique product codes, each installed package is compared with the setups
                // in turn.
                foreach (InstallPackage installedPackageCurrent in this.InstalledPackages)
                {
                    // An exact install needs both the package code and the product code to match;
                    // installed entries without a product code skip this test.
                    if (installedPackageCurrent.ProductCodeInThisSetup != null)
                    {
                        InstallPackage theMatch = this.InstnewPackage.Find(
                        delegate (InstallPackage o)
                        {
                            return (o.PackageCodeInThisSetup == installedPackageCurrent.PackageCodeInThisSetup) && (o.ProductCodeInThisSetup == installedPackageCurrent.ProductCodeInThisSetup);
                        }
                        );
                        if (theMatch != null)
                        {
                            this.NodeProp.SetupVersionInstalled = true;
                        }

                    }
                    // The same product code and the same version, but a different package code,
                    // mark a minor upgrade.
                    InstallPackage theMatch2 = this.InstnewPackage.Find(
                        delegate (InstallPackage o)
                        {
                            return (o.PackageCodeInThisSetup != installedPackageCurrent.PackageCodeInThisSetup)
                                && (o.ProductVersion.CompareTo(installedPackageCurrent.ProductVersion) == 0)
                                && o.ProductCodeInThisSetup == installedPackageCurrent.ProductCodeInThisSetup
                                ;
                        }
                        );
                    if (theMatch2 != null)
                    {
                        this.NodeProp.ProductMinorUpgrade = true;
                        this.GetMinorUpgradeConfig(theMatch2, installedPackageCurrent);
                    }
                    // Installed packages with a null version are skipped in both version
                    // comparisons.
                    foreach (InstallPackage installPackage in this.InstnewPackage)
                    {
                        if (installedPackageCurrent.ProductVersion != null && installedPackageCurrent.ProductVersion.CompareTo(installPackage.ProductVersionForComparison) > 0)
                        {
                            this.NodeProp.ANewerVersionIsInstalled = true;
                        }
                    }
                    // The check uses the flag as accumulated so far. An installed package visited
                    // before a newer one may already have set ThisIsAMajorUpdate, and that flag
                    // stays set.
                    if (!this.NodeProp.ANewerVersionIsInstalled)
                    {
                        foreach (InstallPackage installPackage in this.InstnewPackage)
                        {
                            if (installedPackageCurrent.ProductVersion != null && installedPackageCurrent.ProductVersion.CompareTo(installPackage.ProductVersionForComparison) < 0)
                            {
                                this.NodeProp.ThisIsAMajorUpdate = true;
                            }
                        }
                    }

                    // For setup executables, a satisfied registry condition, or an installed
                    // version equal to the first setup's comparison version, counts as installed.
                    if (!String.IsNullOrEmpty(this.SetupExeFilePath))
                    {
                        if (this.InstnewPackage.Count > 0)
                        {
                            if (this.IsInstalledUsingRegistryCondition)
                            {
                                this.NodeProp.SetupVersionInstalled = true;
                            }
                            else if (installedPackageCurrent.ProductVersion != null && installedPackageCurrent.ProductVersion.CompareTo(this.InstnewPackage[0].ProductVersionForComparison) == 0)
                            {
                                this.NodeProp.SetupVersionInstalled = true;
                            }
                        }
                    }

                    // For the hard-coded product name, a newer or a lower installed version marks
                    // the product as installed and sets the shared tooltip text. If some setup has
                    // exactly the installed version, the node is checked and the text changes.
                    if (this.productName == "Sesam Explorer")
                    {
                        if (this.NodeProp.ANewerVersionIsInstalled)
                        {
                            MainProg.Program.SesamExplorerToolTipText = "A newer version of Sesam Explorer is already installed.";
                            this.NodeProp.SetupVersionInstalled = true;
                        }
                        else if (this.NodeProp.ThisIsAMajorUpdate)
                        {
                            MainProg.Program.SesamExplorerToolTipText = "One version of Sesam Explorer is already installed. Upgrade is not possible.";
                            this.NodeProp.SetupVersionInstalled = true;
                            if (this.InstnewPackage.Find(
                                delegate (InstallPackage o)
                                {
                                    return o.ProductVersion.CompareTo(installedPackageCurrent.ProductVersion) == 0;
                                }
                                ) != null)
                            {
                                MainProg.Program.SesamExplorerToolTipText = "Same version of Sesam Explorer is already installed. Check for upgrade";
                                this.NodeProp.Checked = true;
                            }
                        }
                    }
                }
            }
            // A setup executable path ending in this hard-coded file name counts as installed when
            // the file exists and the install file condition state is true. An empty path never
            // matches.
            if (SetupExeFilePath.EndsWith("DXSETUP.EXE", StringComparison.CurrentCultureIgnoreCase))
            {
                if (File.Exists(SetupExeFilePath) && InstallFileConditionState)
                {
                    this.NodeProp.SetupVersionInstalled = true;
                }
            }
            // An installed setup always ends this call checked.
            if (this.NodeProp.SetupVersionInstalled)
            {
                this.NodeProp.Checked = true;
            }
        }

        /// <summary>
        /// Records revision details only when the package codes differ, ignoring case. For example,
        /// setup revision 7 against installed revision 3 stores 3 as the compare value and sets
        /// HigherRevision. Equal revisions set SameRevision, and a lower setup revision sets
        /// HigherRevision to false. Any other CompareTo result leaves the flags as they were.
        /// </summary>
        private void GetMinorUpgradeConfig(InstallPackage installPackageInThisSetup, InstallPackage installedPackageCurrent)
        {
            if (String.Compare(installPackageInThisSetup.PackageCodeInThisSetup, installedPackageCurrent.PackageCodeInThisSetup, true) != 0)
            {
                this.NodeProp.ProductMinorUpgrade = true;
                this.NodeProp.ProductMinorUpgradeHigerRevisionCompareValue = installedPackageCurrent.ProductVersion._ProductVersion.Revision;
                int compRev = installPackageInThisSetup.ProductVersion._ProductVersion.Revision.CompareTo(installedPackageCurrent.ProductVersion._ProductVersion.Revision);
                switch (compRev)
                {
                    case -1:
                        this.NodeProp.ProductMinorUpgradeHigherRevision = false;
                        break;
                    case 0:
                        this.NodeProp.ProductMinorUpgradeSameRevision = true;
                        break;
                    case 1:
                        this.NodeProp.ProductMinorUpgradeHigherRevision = true;
                        break;
                    default:
                        break;

                }
            }
        }

        /// <summary>
        /// Accepts the exact, case-sensitive member name or a number, so "_64bitsOnly" and "2" both
        /// give _64bitsOnly. On failure a message box appears and the default member _32bits is
        /// returned.
        /// </summary>
        internal static prod64bitsProp getprod64bitsProp(string propValue)
        {
            prod64bitsProp thisprop;
            bool convertedOK = Enum.TryParse<prod64bitsProp>(propValue, out thisprop);
            if (!convertedOK)
            {
                MessageBox.Show("Not a valid 64-bit prop. value: " + propValue);
            }
            return thisprop;
        }

        #region AddNewInstallPackage
        /// <summary>
        /// When not empty, UpgradeStatusValueString shows this instead of the usual setup
        /// executable texts.
        /// </summary>
        internal string SetupExeFileInstallMessage = "";

        /// <summary>
        /// Stores the configuration for one product and creates its empty package lists and node
        /// flags. It then searches the program-wide list: a repeated product name shows a message
        /// and returns early, skipping the default inherit check below, while a repeated upgrade
        /// code throws. This constructor does not add the object to that list.
        /// </summary>
        internal InstallPackages(string UpgradeCode, string ProductName, string ProductNamePlatformTwin, string ProductDescription, bool UniqueProductCodeInEachVersion, bool ProductNameContainsVersion, prod64bitsProp Prod64bitsProp, Utils.EnumProductCategory prodCategory, string SetupExeFilePath, string SetupExeFileArguments, string InstallFileCondition, string InstallRegistryCondition, bool UsesWorkspaceFolder, bool IncludeAllFilesInSetupFilesFolder, Version productVersionOverride, LogEventHandler logEventHandler)
        {
            this.ProductDescription = ProductDescription;
            this.upgradeCode = UpgradeCode;
            this.productName = ProductName;
            this.ProductNamePlatformTwin = MainProg.Program.Is64BitOperatingSystem ? ProductNamePlatformTwin : "";
            this.UniqueProductCodeInEachVersion = UniqueProductCodeInEachVersion;
            this.ProductNameContainsVersion = ProductNameContainsVersion;
            this.ProdCategory = prodCategory;
            this.Product64BitsProp = Prod64bitsProp;
            // Assigning through the property reads the executable's version right away.
            this.SetupExeFilePath = SetupExeFilePath;
            this.SetupExeFileArguments = SetupExeFileArguments;
            this.InstallFileCondition = InstallFileCondition;
            this.InstallRegistryCondition = InstallRegistryCondition;
            this.usesWorkspaceFolder = UsesWorkspaceFolder;
            this.ProductVersionOverride = productVersionOverride;
            this.logEventHandler = logEventHandler;

            if (this.InstnewPackage == null)
            {
                this.InstnewPackage = new List<InstallPackage>();
            }
            if (this.InstalledPackages == null)
            {
                this.InstalledPackages = new List<InstallPackage>();
            }
            if (this.NodeProp == null)
            {
                this.NodeProp = new NodePropProduct(this);
            }

            InstallPackages foundduplicateProductName = MainProg.Program.AppConfig.MelvenixInstPkgs.Find(
            delegate (InstallPackages minT)
            {
                return (minT.InstnewPackage != null) && (minT.productName == ProductName);
            }
            );
            if (foundduplicateProductName != null)
            {
                MessageBox.Show("ProductName " + productName + " already exists");
                return;
            }
            InstallPackages foundduplicateUpgradeCode = MainProg.Program.AppConfig.MelvenixInstPkgs.Find(
            delegate (InstallPackages minT)
            {
                return ((minT.InstnewPackage != null) && (minT.upgradeCode == UpgradeCode));
            }
            );
            if (foundduplicateUpgradeCode != null)
            {
                throw new Exception("UpgradeCode " + UpgradeCode + " already exists");
            }
            // On a 64-bit operating system, a 32-bit product that also exists as 64-bit starts
            // with the default inherit check off; all other products start with it on.
            if (MainProg.Program.Is64BitOperatingSystem && (this.Product64BitsProp == prod64bitsProp._32bitsExistIn64bits))
            {
                this.NodeProp._defaultInheritCheck = false;
            }
            else
            {
                this.NodeProp._defaultInheritCheck = true;
            }
        }

        public int CompareTo(InstallPackages other)
        {
            return this.productName.CompareTo(other.productName);
        }

        /// <summary>
        /// Adds one setup file found on the media. It returns true when the file was added or
        /// harmlessly skipped, and false when it was rejected. MSI files are read through their
        /// database; any other file is treated as a setup executable and described by its file
        /// version.
        /// </summary>
        internal bool AddNewInstallPackage(FileInfo setupFile, Version overrideVersion, string setupRegitryInstalledValue)
        {
            InstallPackage installPkgCurrent = new InstallPackage(this);
            if (setupFile.Name.EndsWith(".msi", StringComparison.InvariantCultureIgnoreCase))
            {

                using (MsiDbOject msiDocObject = new MsiDbOject(setupFile.FullName, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly))
                {

                    string productCode = MsiGetProperty(msiDocObject, "ProductCode");
                    // An empty product code, which is also what a failed open or lookup yields,
                    // skips the file without an error.
                    if (productCode == "")
                    {
                        return true;
                    }

                    // Upper-casing the product code keeps later equality tests against installed
                    // product codes consistent in case.
                    installPkgCurrent.ProductCodeInThisSetup = productCode.ToUpper();
                    installPkgCurrent.ProductVersion = new InstallPackage.ProductVersion_3(MsiGetProperty(msiDocObject, "ProductVersion"));
                    installPkgCurrent.ProductNameInThisSetup = MsiGetProperty(msiDocObject, "ProductName");
                    installPkgCurrent.MsiGetSummaryInfoProperty(msiDocObject.MsiDb, InstallPackage.SummaryInformationPropertyItem.Revision_number);
                    installPkgCurrent.MsiGetSummaryInfoProperty(msiDocObject.MsiDb, InstallPackage.SummaryInformationPropertyItem.Template);
                    installPkgCurrent.DetectUsing32BitsExcelInterop(msiDocObject.MsiDb);

                    // The template is a semicolon-separated list such as x64;1033; an x64 entry is
                    // accepted only for _64bitsOnly products.
                    if (installPkgCurrent.Template.Split(new char[] { ';' }).Contains("x64") && this.Product64BitsProp != prod64bitsProp._64bitsOnly)
                    {
                        MainProg.Program.writeToOutput.WriteLine("Product " + installPkgCurrent.ProductNameInThisSetup + " has incorrect template: " + installPkgCurrent.Template);
                        return false;
                    }
                    else
                    {
                        installPkgCurrent.MsiSetupFilePath = setupFile.FullName;
                        if (setupFile.Directory != null)
                        {
                            installPkgCurrent.SetupFolderName = setupFile.Directory.FullName;
                        }

                        // Finding the same MSI path again is ignored. A second, different MSI for
                        // the product is logged as an error and rejected, so InstnewPackage keeps
                        // at most one MSI.
                        if (this.InstnewPackage.Count == 1)
                        {
                            if (this.InstnewPackage[0].MsiSetupFilePath.Equals(installPkgCurrent.MsiSetupFilePath, StringComparison.InvariantCultureIgnoreCase))
                            {
                                return true;
                            }
                            else
                            {
                                string foundMsiSetupFileMessage = "\nYou can only have one version of each application setup in source media!" +
                                    "\nProduct: " + this.productName +
                                    "\nFirst setup file: \n" + this.InstnewPackage[0].MsiSetupFilePath +
                                    "\nSecond setup file: \n" + installPkgCurrent.MsiSetupFilePath;
                                this.logEventHandler.LogError("\n" + foundMsiSetupFileMessage);
                                MainProg.Program.commandArguments.DisplayArgumentsDescription = false;
                                return false;
                            }
                        }
                        else
                        {
                            this.InstnewPackage.Add(installPkgCurrent);
                            return true;
                        }
                    }
                }

            }
            else
            {
                if (File.Exists(setupFile.FullName))
                {
                    // The file is known to exist here, so GetExeFileVersion returns a version, and
                    // its text parses back through getVersionFromString.
                    string fileVersion = GetExeFileVersion(setupFile.FullName).ToString();
                    installPkgCurrent.ProductVersion = new InstallPackage.ProductVersion_3(getVersionFromString(fileVersion));
                    if (overrideVersion != null)
                    {
                        installPkgCurrent.ProductVersion = new InstallPackage.ProductVersion_3(overrideVersion);
                        installPkgCurrent.ProductNameInThisSetup = System.Diagnostics.FileVersionInfo.GetVersionInfo(setupFile.FullName).ProductName.Trim() + " - " + fileVersion;
                        if (!installPkgCurrent.ProductNameContainsVersion)
                        {
                            installPkgCurrent.ProductNameInThisSetup = installPkgCurrent.ProductNameInThisSetup + " (" + overrideVersion + ")";
                        }
                    }

                    // A registry installed value means the product is detected through the
                    // registry, so the version is cleared and the value is shown in the name.
                    if (setupRegitryInstalledValue.Length > 0)
                    {
                        installPkgCurrent.ProductVersion = null;
                        installPkgCurrent.ProductNameInThisSetup = System.Diagnostics.FileVersionInfo.GetVersionInfo(setupFile.FullName).ProductName.Trim() + " - " + fileVersion + " (" + setupRegitryInstalledValue + ")";
                    }

                    // The redistributable files helper is created on first use and kept on Program
                    // for later calls.
                    if (Program.redistributableFiles == null)
                    {
                        Program.redistributableFiles = new RedistributableFiles();
                    }
                    // A name overridden by the redistributable files helper, or an empty name, is
                    // replaced by this product's configured name.
                    bool productOverrideNameExist = Program.redistributableFiles.OverrideProductName(setupFile);
                    if (installPkgCurrent.ProductNameInThisSetup.Trim().Length == 0 || productOverrideNameExist)
                    {
                        installPkgCurrent.ProductNameInThisSetup = this.productName;
                    }

                    if (setupFile.Directory != null)
                    {
                        installPkgCurrent.SetupFolderName = setupFile.Directory.FullName;
                    }

                    this.InstnewPackage.Add(installPkgCurrent);
                }
                else
                {
                    return false;
                }

                return true;
            }

        }

        /// <summary>
        /// Tries the whole text first, then only the part before the first space, so "1.2.3 beta"
        /// gives 1.2.3; it returns null when neither parses.
        /// </summary>
        private static Version getVersionFromString(string strVersion)
        {
            try
            {
                return new Version(strVersion);
            }
            catch
            {
                try
                {
                    return new Version(strVersion.Split(' ')[0]);
                }
                catch
                {
                    return null;
                }
            }

        }

        #endregion
    }
}
