/*
 * Holds the state of one installer run and builds it in stages. The constructor reads the product
 * and group configuration when its file exists. InitMelvenixInstallerPackages turns each
 * configured product row into an InstallPackages object, and CheckInstalledMelvenixApplications
 * asks the Windows Installer for the installed versions of each product and derives its upgrade
 * status. The query methods run these stages on demand, so a caller may ask for names or groups
 * before anything is loaded; private flags keep the package list from being rebuilt on every call
 * and the installed scan from being repeated. Errors are logged through the handler given to the
 * constructor and recorded in ErrorsFound, and a nested native helper finds the parent of a
 * process from a Toolhelp snapshot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using WindowsInstaller;

namespace MainProg
{
    /// <summary>
    /// The configuration of one run: the products and groups read from SoftwareProducts.xml, the
    /// packages found for them on the installation medium and on this computer, the user's folder
    /// settings and the products preselected by the command line.
    /// </summary>
    [Localizable(false)]
    internal sealed class ApplicationConfigs : IDisposable
    {
        /// <summary>
        /// Receives every log line of this class, including those raised while the configuration
        /// file is parsed.
        /// </summary>
        private readonly LogEventHandler _logEventHandler;
        /// <summary>
        /// Set only after a complete build of MelvenixInstPkgs. A build that throws leaves it as it
        /// was, so a failed first build is tried again by the next non-reload call.
        /// </summary>
        private bool _packagesInitialized;
        /// <summary>
        /// Reset whenever MelvenixInstPkgs is rebuilt, because the new objects start with empty
        /// installed lists; set only at the end of CheckInstalledMelvenixApplications.
        /// </summary>
        private bool _installedApplicationsChecked;

        /// <summary>
        /// One entry per row of the InstallPackages table, in table order; readonly, so it is
        /// cleared and refilled in place rather than replaced.
        /// </summary>
        internal readonly List<InstallPackages> MelvenixInstPkgs = new List<InstallPackages>();
        internal readonly ApplicationSettingsConfig UserAppSettings;
        internal PreselectProductsClass PreselectedProducts;
        internal ProdDataFileApp ProdDataFile;
        internal CreatedPackageConfiguration createdPackageConfiguarion;
        internal bool ErrorsFound;
        internal bool BFoundApplicationsPackagesProductCodes;
        internal bool BPreselectionDone;
        internal bool ShowAllInstallingProductGroups;
        internal bool AnyCompletePackagesIsAvailable;
        internal int DescriptionHorisontalExtent;

        internal ApplicationConfigs(LogEventHandler logEventHandler)
        {
            _logEventHandler = logEventHandler;
            UserAppSettings = new ApplicationSettingsConfig();
            PreselectedProducts = new PreselectProductsClass();
            // Without the file ProdDataFile stays null, and InitMelvenixInstallerPackages later
            // logs that no configuration was read.
            if (File.Exists(Program.SoftwareApplicationsAndGroupsFile))
                ReadProdDataFile();
        }

        internal static string DialogProductText => "MELVENIX - Software Installer";

        /// <summary>
        /// msiexec switch: /qn installs with no user interface, /qb with a basic progress
        /// interface.
        /// </summary>
        internal static string MsiInstallDisplayOption => Program.commandArguments.SILENT_INSTALL ? "/qn" : "/qb";

        internal static string MergeToString(string separator, List<string> names) => string.Join(separator, names);

        /// <summary>
        /// A first installation: no product of the configuration is installed on this computer.
        /// </summary>
        internal bool ShowLicenseConfigAndDestFolders => MelvenixInstPkgs.All(o => o.InstalledPackages.Count == 0);

        private bool ReadProdDataFile()
        {
            // A reload replaces the previous parsed configuration, so that one is disposed first.
            ProdDataFile?.Dispose();
            ProdDataFile = new ProdDataFileApp(LogProdDataFileEvent);
            // On a parse failure the half-read object is disposed and cleared, so ProdDataFile is
            // either null or a fully read configuration.
            if (ProdDataFile.ReadConfigrationDsFromXmlFile(Program.SoftwareApplicationsAndGroupsFile, false))
                return true;
            ProdDataFile.Dispose();
            ProdDataFile = null;
            ErrorsFound = true;
            return false;
        }

        private void LogProdDataFileEvent(string logText, EventLogEntryType logType)
        {
            // Error text gets a trailing newline and warnings stay as they are; every other entry
            // type, Information included, is logged as info.
            if (logType == EventLogEntryType.Error)
                _logEventHandler.LogError(logText + "\n");
            else if (logType == EventLogEntryType.Warning)
                _logEventHandler.LogWarning(logText);
            else
                _logEventHandler.LogInfo(logText);
        }

        /// <summary>
        /// Builds one InstallPackages per product of the configuration. Without reload it builds
        /// only once; with reload SoftwareProducts.xml is read again and the media are scanned
        /// again.
        /// </summary>
        internal bool InitMelvenixInstallerPackages(bool reload)
        {
            // A reload re-reads the file even when packages exist; a failed re-read returns false
            // before the current list is touched.
            if (reload)
            {
                if (!ReadProdDataFile())
                    return false;
                BFoundApplicationsPackagesProductCodes = false;
            }
            else if (_packagesInitialized)
                return true;

            // Reached on a first build when the constructor found no configuration file.
            if (ProdDataFile == null)
            {
                _logEventHandler.LogError("No configuration of applications is read from: " + Program.SoftwareApplicationsAndGroupsFile + "\n");
                ErrorsFound = true;
                return false;
            }

            // The list is rebuilt from scratch, so no entry of a previous configuration survives a
            // reload.
            MelvenixInstPkgs.Clear();
            _installedApplicationsChecked = false;
            foreach (InstallPackagesDataSet.InstallPackagesRow row in ProdDataFile.productConfigDs.InstallPackages)
            {
                try
                {
                    // A malformed ProductVersionOverride such as "abc" makes the Version
                    // constructor throw, while "2.1" gives version 2.1 and a null column gives no
                    // override.
                    InstallPackages product = new InstallPackages(row.UpgradeCode, row.ProductName, row.ProductNamePlatformTwin,
                        row.ProductDescription, row.UniqueProductCodeInEachVersion, row.ProductNameContainsVersion,
                        InstallPackages.getprod64bitsProp(row.Prod64bitsProp), Utils.GetprodCategory(row.DbProductCategory),
                        row.SetupExeFilePath, row.SetupExeFileArguments, row.InstallFileCondition, row.InstallRegistryCondition,
                        row.UsesWorkspaceFolder, row.IncludeAllFilesInSetupFilesFolder,
                        row.IsProductVersionOverrideNull() ? null : new Version(row.ProductVersionOverride), _logEventHandler);
                    // File.Exists gives false for a missing, empty or null path, so a product with
                    // no file condition gets false here.
                    product.InstallFileConditionState = File.Exists(row.InstallFileCondition);
                    MelvenixInstPkgs.Add(product);
                }
                catch (Exception e)
                {
                    // The first product that cannot be built stops the whole build. Earlier
                    // entries stay in the list, but the method returns false and
                    // _packagesInitialized keeps its old value.
                    _logEventHandler.LogError("Product " + row.ProductName + ": " + e.Message + "\n");
                    ErrorsFound = true;
                    return false;
                }
            }
            _packagesInitialized = true;
            return true;
        }

        /// <summary>
        /// Reads the installed versions of every product from the Windows Installer, then sets the
        /// upgrade status of each product against the packages on the medium.
        /// </summary>
        internal void CheckInstalledMelvenixApplications()
        {
            // Builds the package list if no build has completed yet; once a build is done, this
            // returns at once.
            InitMelvenixInstallerPackages(false);
            Program.GetAllProductPackagesProductCodesFromMedia();
            Installer installer = Program.Msinstaller;
            foreach (InstallPackages product in MelvenixInstPkgs)
            {
                // Cleared first so that repeated checks don't add the same installed version
                // twice.
                product.InstalledPackages.Clear();
                // Every product code the Windows Installer has registered under this upgrade code,
                // one per installed related version.
                foreach (string productCode in installer.get_RelatedProducts(product.upgradeCode))
                {
                    InstallPackage installed = new InstallPackage(product)
                    {
                        ProductCodeInThisSetup = productCode,
                        PackageCodeInThisSetup = installer.get_ProductInfo(productCode, "PackageCode"),
                        ProductNameInThisSetup = installer.get_ProductInfo(productCode, "ProductName"),
                        ProductVersion = new InstallPackage.ProductVersion_3(installer.get_ProductInfo(productCode, "VersionString")),
                        InstallLocation = installer.get_ProductInfo(productCode, "InstallLocation"),
                        msiInstallState = installer[productCode]
                    };
                    // LocalPackage is the copy of the MSI database that the Windows Installer
                    // cached at install time. When that copy exists, it is opened read-only and
                    // the installation folder used then is read from it.
                    string localPackage = installer.get_ProductInfo(productCode, "LocalPackage");
                    if (File.Exists(localPackage))
                        using (InstallPackages.MsiDbOject msiDbObject = new InstallPackages.MsiDbOject(localPackage, MsiOpenDatabaseMode.msiOpenDatabaseModeReadOnly))
                            if (msiDbObject.MsiDb != null)
                                installed.GetUsedINSTALLDIR(msiDbObject.MsiDb);
                    product.InstalledPackages.Add(installed);
                }
                // A product installed by its own setup program has no Windows Installer record, so
                // the registry condition alone decides. A placeholder entry carrying just the name
                // makes InstalledPackages.Count nonzero, and the queries below count that as
                // installed.
                if (!string.IsNullOrEmpty(product.SetupExeFilePath) && product.IsInstalledUsingRegistryCondition)
                    product.InstalledPackages.Add(new InstallPackage(product) { ProductNameInThisSetup = product.productName });
            }
            // Status is worked out in a second pass, after the first loop has filled every
            // product's installed list.
            foreach (InstallPackages product in MelvenixInstPkgs)
            {
                product.NodeProp.InitializeNodeProp(product.productName);
                product.GetUpgradeStatus();
            }
            _installedApplicationsChecked = true;
        }

        /// <summary>
        /// The names of the products for this OS with a setup on the medium (installed false) or an
        /// installed version (installed true), sorted; null when no configuration was read.
        /// </summary>
        internal List<string> GetAvailableMelvenixApplicationNames(bool installed)
        {
            if (ProdDataFile == null)
                return null;
            InitMelvenixInstallerPackages(false);
            Program.GetAllProductPackagesProductCodesFromMedia();
            // The installed scan costs Windows Installer queries, so it runs only when installed
            // names are requested and no scan has finished since the last rebuild.
            if (installed && !_installedApplicationsChecked)
                CheckInstalledMelvenixApplications();
            // Products for the other bitness are left out, and the second test counts installed
            // versions or setups on the medium. Example: a product with two installed versions and
            // no setup on the medium is listed only when installed is true.
            List<string> names = MelvenixInstPkgs
                .Where(o => Utils.ProductIsForThisOs(o.Product64BitsProp) && (installed ? o.InstalledPackages.Count : o.InstnewPackage.Count) > 0)
                .Select(o => InstallPackage.GetProductNameExMelvenixSoftware(o.productName)).ToList();
            // Sorted with the current culture's string order.
            names.Sort();
            return names;
        }

        internal bool IsProductNameValid(string productName) => MelvenixInstPkgs.Any(o => o.productNameIs(productName));

        /// <summary>
        /// Precondition: the name must pass IsProductNameValid. Find returns null for an unknown
        /// name, and reading productName from that null then throws.
        /// </summary>
        internal string GetProductNameCorrectCase(string productName) =>
            InstallPackage.GetProductNameExMelvenixSoftware(MelvenixInstPkgs.Find(o => o.productNameIs(productName)).productName);

        /// <summary>
        /// The short names of the groups; with availableOnly, only the groups whose applications
        /// all have a setup on the medium.
        /// </summary>
        internal string GetAvailableMelvenixApplicationGroupNames(string separator, bool availableOnly)
        {
            if (ProdDataFile == null)
                return "";
            // Only the availability filter needs the packages, so a plain listing reads just the
            // group table.
            if (availableOnly)
            {
                InitMelvenixInstallerPackages(false);
                Program.GetAllProductPackagesProductCodesFromMedia();
            }
            // Groups keep their table order. A group with no products passes the filter because
            // All over an empty list is true, and product names are compared exactly, case
            // included.
            return string.Join(separator, ProdDataFile.productConfigDs.ProductGroups
                .Where(group => !availableOnly || GetProductsOfGroup(group.ProductGroup).All(
                    name => MelvenixInstPkgs.Any(o => o.productName == name && o.InstnewPackage.Count > 0)))
                .Select(group => group.ProductGroupNameShort));
        }

        /// <summary>
        /// The product names of the group with this short name, with those of its subgroups.
        /// </summary>
        internal List<string> GetMelvenixApplicationInGroups(string group)
        {
            // The short name is trimmed and matched ignoring case, so " abc " finds a group stored
            // as "ABC". The first match wins, no match gives an empty list, and a read
            // configuration is required.
            InstallPackagesDataSet.ProductGroupsRow groupRow = ProdDataFile.productConfigDs.ProductGroups.FirstOrDefault(
                o => o.ProductGroupNameShort.Equals(group.Trim(), StringComparison.InvariantCultureIgnoreCase));
            return groupRow == null ? new List<string>() : GetProductsOfGroup(groupRow.ProductGroup);
        }

        private List<string> GetProductsOfGroup(string productGroup)
        {
            InstallPackagesDataSet dataSet = ProdDataFile.productConfigDs;
            // Direct members come first, then each subgroup's products are appended depth first.
            // Example: group A lists p1 and its subgroup B lists p2, so A gives [p1, p2]. A
            // product listed in both A and B appears twice, and membership links must not form a
            // cycle or the recursion never ends.
            List<string> productNames = dataSet.ProductGroupPackages.Where(o => o.ProductGroup == productGroup).Select(o => o.ProductName).ToList();
            foreach (InstallPackagesDataSet.ProductGroupsRow subGroup in dataSet.ProductGroups)
                if (!subGroup.IsGroupIsMemberOfProductGroupNull() && subGroup.GroupIsMemberOfProductGroup == productGroup)
                    productNames.AddRange(GetProductsOfGroup(subGroup.ProductGroup));
            return productNames;
        }

        public void Dispose()
        {
            // Disposes what this object created; ProdDataFile is null when no configuration was
            // read.
            UserAppSettings.Dispose();
            ProdDataFile?.Dispose();
        }

        internal static class SafeNativeMethods
        {
            /// <summary>
            /// Toolhelp flag that puts all running processes into the snapshot.
            /// </summary>
            private const uint TH32CS_SNAPPROCESS = 0x00000002;

            /// <summary>
            /// Must match the native layout field for field. The name is an inline fixed-length
            /// character buffer, so Marshal.SizeOf yields the native structure size.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private struct PROCESSENTRY32
            {
                internal uint dwSize;
                internal uint cntUsage;
                internal uint th32ProcessID;
                internal IntPtr th32DefaultHeapID;
                internal uint th32ModuleID;
                internal uint cntThreads;
                internal uint th32ParentProcessID;
                internal int pcPriClassBase;
                internal uint dwFlags;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                internal string szExeFile;
            }

            [DllImport("kernel32", SetLastError = true)]
            private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

            [DllImport("kernel32", CharSet = CharSet.Ansi)]
            private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

            [DllImport("kernel32", CharSet = CharSet.Ansi)]
            private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

            [DllImport("kernel32", SetLastError = true)]
            private static extern bool CloseHandle(IntPtr hObject);

            internal static class ParentProcessUtilities
            {
                /// <summary>
                /// The parent of a process, from a snapshot of the running processes.
                /// </summary>
                internal static Process GetParentProcess(int processId)
                {
                    IntPtr snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
                    try
                    {
                        // The native walk rejects an entry whose dwSize is not the structure size,
                        // so it is set before the first call.
                        PROCESSENTRY32 entry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };
                        // Walks the snapshot until the requested id is found; the snapshot is
                        // taken once, so processes started afterwards are not seen.
                        for (bool found = Process32First(snapshot, ref entry); found; found = Process32Next(snapshot, ref entry))
                            if (entry.th32ProcessID == processId)
                                return Process.GetProcessById((int)entry.th32ParentProcessID);
                        return null;
                    }
                    finally
                    {
                        // Closes the snapshot handle on every exit path, including the early
                        // return.
                        CloseHandle(snapshot);
                    }
                }
            }
        }
    }
}
