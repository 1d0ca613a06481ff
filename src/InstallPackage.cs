/*
 * Holds what one setup package of a product reveals about itself and turns it into display and
 * comparison values. Callers set the fields and call the Windows Installer readers
 * (DetectUsing32BitsExcelInterop, GetUsedINSTALLDIR, MsiGetSummaryInfoProperty) on an open
 * database. The derived properties then combine those fields with product-level settings read
 * through the shared InstallPackages object, such as the setup-exe path, the version override and
 * the registry condition. GetUsedINSTALLDIR reads InstallLocation, so that field must be set
 * before it runs. ProductVersion_3 wraps System.Version so that versions lacking a revision
 * compare on their first three parts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using MainProg.Properties;

namespace MainProg {
#pragma warning disable CA1308
    class InstallPackage

#pragma warning restore CA1308
    {
        /// <summary>
        /// Product-level record passed in at construction; the product name, version override,
        /// setup-exe path and registry condition are read from it rather than stored here.
        /// </summary>
        private InstallPackages _ProductBase;
        /// <summary>
        /// PackageCodeInThisSetup is filled by MsiGetSummaryInfoProperty from the revision-number
        /// summary property; ProductNameInThisSetup feeds both display-name properties below.
        /// </summary>
        internal string ProductCodeInThisSetup, PackageCodeInThisSetup, ProductNameInThisSetup;
        /// <summary>
        /// Only ever set to true, by DetectUsing32BitsExcelInterop; nothing in this class resets
        /// it, so a later call on another database cannot clear it.
        /// </summary>
        internal bool Using32BitsExcelInterop;
        internal string Template;
        internal string MsiSetupFilePath;              //full path to msi
        internal string SetupFolderName;               //folder name
        internal string UsedINSTALLDIR = "";              //INSTALLDIR initially used to calculate hash string and INSTALLPATH
        /// <summary>
        /// When this is msiInstallStateDefault, or the product has a setup-exe path,
        /// NodeColorInstalledProduct and MsiInstallStateError treat the package as having no state
        /// error.
        /// </summary>
        internal WindowsInstaller.MsiInstallState msiInstallState;
        /// <summary>
        /// GetUsedINSTALLDIR derives UsedINSTALLDIR from the parent of this folder, so it must be
        /// set before that method runs.
        /// </summary>
        internal string InstallLocation;

        internal InstallPackage(InstallPackages ProductBaseClass) {
            _ProductBase = ProductBaseClass;
        }

        public string ProductName => _ProductBase.productName;

        public bool ProductNameContainsVersion => _ProductBase.ProductNameContainsVersion;

        internal string ProductNameInThisSetupExMelvenixSoftware => GetProductNameExMelvenixSoftware(ProductNameInThisSetup);

        /// <summary>
        /// Queries the CustomAction table for the row named ExcelNotExist and sets
        /// Using32BitsExcelInterop when that row's Type column holds the value 19. Only the first
        /// fetched row is checked, and a missing row leaves the flag unchanged.
        /// </summary>
        internal void DetectUsing32BitsExcelInterop(WindowsInstaller.Database msiDb) {
            //Find executable condition to test. Action == ExcelNotExist
            WindowsInstaller.View arpView = msiDb.OpenView("SELECT * FROM CustomAction WHERE Action = 'ExcelNotExist'");
            arpView.Execute();

            WindowsInstaller.Record rec = arpView.Fetch();
            // Record fields are 1-based, so rec[2] is the row's second column, Type, in the column
            // order that GetUsedINSTALLDIR also selects explicitly; any field count other than 5
            // leaves the flag alone.
            if (rec != null && rec.FieldCount == 5 && rec[2].Equals("19")) {
                Using32BitsExcelInterop = true;
            }

            arpView.Close();
            // The view is a COM object; closing it and then releasing it frees the underlying view
            // now rather than when the runtime wrapper is collected.
            if (System.Runtime.InteropServices.Marshal.IsComObject(arpView)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(arpView);
        }

        internal Color NodeColorInstalledProduct() {
            // Dark blue when the install state is msiInstallStateDefault or the product has a
            // non-empty setup-exe path, red otherwise; MsiInstallStateError uses the same test, so
            // a red node always comes with a non-empty error text.
            return msiInstallState.Equals(WindowsInstaller.MsiInstallState.msiInstallStateDefault) || _ProductBase.SetupExeFilePath.Length > 0 ? Color.DarkBlue : Color.Red;
        }

        /// <summary>
        /// Decides whether the package's platform suits the product: an empty Template accepts
        /// everything, and a first Template entry ending in "64" is accepted only for a product
        /// marked _64bitsOnly. Template must be non-null, as filled by MsiGetSummaryInfoProperty.
        /// </summary>
        internal bool TemplateTarget(InstallPackages.prod64bitsProp product64BitsProp) {
            if (Template.Length == 0) return true;
            string[] templateArray = Template.Split(';');
            // Example: Template "x64;1033" gives "x64" as its first entry, so the result is false
            // unless product64BitsProp is _64bitsOnly, while "Intel;1033" always returns true.
            if (templateArray.Length > 0 && templateArray[0].EndsWith("64") && !product64BitsProp.Equals(InstallPackages.prod64bitsProp._64bitsOnly))
                return false;
            return true;
        }

        /// <summary>
        /// May be null; ProductNameInThisSetupIncludingVersion then leaves the version out of the
        /// name.
        /// </summary>
        internal ProductVersion_3 ProductVersion { get; set; }

        internal Version overridedProductVersion => _ProductBase.ProductVersionOverride;

        /// <summary>
        /// With an override set on the product, this package's own ProductVersion is ignored for
        /// comparisons.
        /// </summary>
        internal ProductVersion_3 ProductVersionForComparison =>
            overridedProductVersion != null ? new ProductVersion_3(overridedProductVersion) : ProductVersion;

        /// <summary>
        /// Empty whenever NodeColorInstalledProduct gives dark blue; otherwise the enum name with
        /// its msiInstallState prefix replaced, so a value named msiInstallStateXyz becomes
        /// "Install state: Xyz".
        /// </summary>
        internal string MsiInstallStateError => msiInstallState.Equals(WindowsInstaller.MsiInstallState.msiInstallStateDefault) || _ProductBase.SetupExeFilePath.Length > 0
                        ? ""
                        : msiInstallState.ToString().Replace("msiInstallState", "Install state: ");

        internal string ProductNameInThisSetupIncludingVersion => !string.IsNullOrEmpty(_ProductBase.InstallRegistryCondition) && ProductVersion != null
                        ? GetProductNameExMelvenixSoftware(ProductNameInThisSetup)
                        : !ProductNameContainsVersion
                            ? ProductVersion == null
                                ? GetProductNameExMelvenixSoftware(ProductNameInThisSetup)
                                : GetProductNameExMelvenixSoftware(ProductNameInThisSetup) + " " + ProductVersion
                            : GetProductNameExMelvenixSoftware(ProductNameInThisSetup);

        [System.ComponentModel.Localizable(false)]
        internal void GetUsedINSTALLDIR(WindowsInstaller.Database msiDb) {
            // Reset first, so a call that finds no qualifying action, or stops early, leaves an
            // empty string rather than a value from an earlier database.
            UsedINSTALLDIR = "";
            WindowsInstaller.View arpView = msiDb.OpenView("SELECT Action, Type, Source, Target FROM CustomAction");
            arpView.Execute();

            WindowsInstaller.Record rec = arpView.Fetch();
            while (rec != null) {
                // Fields are read by 1-based index in the order selected above: 1 Action, 2 Type,
                // 3 Source, 4 Target.
                string strAction = rec[1].Trim();
                string strType = rec[2].Trim();
                string strSource = rec[3].Trim();
                string strTarget = rec[4].Trim();
                // Matches an action named SetARPINSTALLLOCATION with source ARPINSTALLLOCATION and
                // a bracketed target such as "[APPDIR]"; action and source compare
                // case-insensitively, while the type must be exactly "51".
                if (strAction.Equals("SetARPINSTALLLOCATION", StringComparison.InvariantCultureIgnoreCase) &&
                    strType.Equals("51") && strSource.Equals("ARPINSTALLLOCATION", StringComparison.InvariantCultureIgnoreCase)
                    && strTarget.StartsWith("[", StringComparison.OrdinalIgnoreCase) && strTarget.EndsWith("]", StringComparison.OrdinalIgnoreCase)) {
                    string strMSIvariable = strTarget.Trim(new[] { '[', ']' });
                    // When the location is INSTALLDIR itself, scanning stops and UsedINSTALLDIR
                    // stays empty; this comparison is case-sensitive.
                    if (strMSIvariable.Equals("INSTALLDIR"))
                        break;
                    else if (strMSIvariable.IndexOf('\'') < 0) {
                        // Looks up the parent of the named directory in the Directory table. The
                        // name is spliced into a quoted literal of the query, which is why names
                        // containing an apostrophe are passed over and the scan moves on to the
                        // next action.
                        WindowsInstaller.View arpViewParentDirectory = msiDb.OpenView("SELECT Directory_Parent FROM Directory WHERE Directory = '" + strMSIvariable + "'");
                        arpViewParentDirectory.Execute();
                        WindowsInstaller.Record recParent = arpViewParentDirectory.Fetch();
                        arpViewParentDirectory.Close();
                        if (System.Runtime.InteropServices.Marshal.IsComObject(arpViewParentDirectory)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(arpViewParentDirectory);
                        // A missing Directory row lets the scan continue with later actions; a
                        // found row ends the scan in every branch below.
                        if (recParent != null) {
                            string directoryParent = recParent[1].Trim();
                            // Only a directory sitting directly under INSTALLDIR, with an
                            // InstallLocation that exists on disk, yields a value: the parent of
                            // InstallLocation plus a backslash. Example: InstallLocation
                            // C:\Apps\Foo\Bin gives "C:\Apps\Foo\".
                            if (directoryParent.Equals("INSTALLDIR") && Directory.Exists(InstallLocation)) {
                                DirectoryInfo parentDir = new DirectoryInfo(InstallLocation).Parent;
                                // A root folder has no parent, so nothing is set.
                                if (parentDir == null) break;
                                UsedINSTALLDIR = parentDir.FullName + "\\";
                                break;
                            }
                            // Any other parent also stops the scan and leaves the empty string.
                            break;
                        }
                    }
                }
                rec = arpView.Fetch();
            }
            arpView.Close();
            if (System.Runtime.InteropServices.Marshal.IsComObject(arpView)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(arpView);
            return;
        }

        /// <summary>
        /// Reads one summary-information property into a field: the template into Template and the
        /// revision number into PackageCodeInThisSetup. Other enum values only print a notice, and
        /// any exception is written to the output with the field left as it was.
        /// </summary>
        internal void MsiGetSummaryInfoProperty(WindowsInstaller.Database msiDb, SummaryInformationPropertyItem sumInfoProp) {
            try {
                WindowsInstaller.SummaryInfo spi = msiDb[14];
                switch (sumInfoProp) {
                    case SummaryInformationPropertyItem.Template:
                        Template = (string)spi[(int)sumInfoProp];
                        break;
                    case SummaryInformationPropertyItem.Revision_number:
                        PackageCodeInThisSetup = (string)spi[(int)sumInfoProp];
                        break;
                    default:
                        Program.writeToOutput.WriteLine(@"Save summary information property " + sumInfoProp + @" is not implemented!");
                        break;
                }
                // Released right away, like the views above, instead of waiting for the wrapper to
                // be collected.
                if (System.Runtime.InteropServices.Marshal.IsComObject(spi)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(spi);
            } catch (Exception e) {
                Program.writeToOutput.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// The values are the summary property ids used as indexes into the summary-information
        /// object, so they must not be renumbered.
        /// </summary>
        internal enum SummaryInformationPropertyItem {
            Template = 7,
            Revision_number = 9
        }

        /// <summary>
        /// Strips a leading "MELVENIX Software" (case-insensitive), e.g. "Melvenix Software Foo
        /// Bar" becomes "Foo Bar". A leading "Sesam" is stripped only when the rest starts with a
        /// name in removeSesamPrefixInTheseApplicationNames. Names of one word or fewer are
        /// returned unchanged.
        /// </summary>
        internal static string GetProductNameExMelvenixSoftware(string productNameInThisSetup) {
            // Splitting and dropping empty entries collapses runs of spaces, so a stripped result
            // joins the remaining words with single spaces, while an unchanged name comes back
            // with its original spacing.
            List<string> productWords = productNameInThisSetup.Split(' ').Where(s => !string.IsNullOrEmpty(s)).ToList();
            if (productWords.Count <= 1) return productNameInThisSetup;
            if (string.Equals(productWords[0], "MELVENIX", StringComparison.InvariantCultureIgnoreCase)
                && string.Equals(productWords[1], "Software", StringComparison.InvariantCultureIgnoreCase)) {
                // The two-word prefix on its own yields an empty string, because GetRange(2, 0) is
                // empty; a three-word name keeps only its last word.
                return string.Join(" ", productWords.GetRange(2, productWords.Count - 2));

            }
            if (string.Equals(productWords[0], "Sesam", StringComparison.InvariantCultureIgnoreCase)) {
                foreach (string removeProductName in Program.removeSesamPrefixInTheseApplicationNames) {
                    // The match is a case-insensitive prefix test on the whole remaining string,
                    // not on whole words, so a list entry "Ab" would also accept a rest of "Abc
                    // Def"; the first entry that matches ends the loop.
                    string potentialName = string.Join(" ", productWords.GetRange(1, productWords.Count - 1));
                    if (potentialName.Length >= removeProductName.Length
                        && removeProductName.Equals(potentialName.Substring(0, removeProductName.Length), StringComparison.InvariantCultureIgnoreCase))
                        return potentialName;
                }
            }
            // Names that start with neither prefix, or whose rest matches no list entry, come back
            // exactly as passed in.
            return productNameInThisSetup;
        }

        #region nested helper class
        /// <summary>
        /// Wraps a System.Version so that a version given with fewer than four parts compares on
        /// its first three parts against any other, and so that two versions can be tested for a
        /// difference in major, minor or build.
        /// </summary>
        internal class ProductVersion_3 : IComparable<ProductVersion_3> {
            internal Version _ProductVersion;

            internal ProductVersion_3(Version prodVersion) {
                _ProductVersion = prodVersion;
            }

            internal ProductVersion_3(string prodVersion) {
                _ProductVersion = new Version(prodVersion);
            }

            public int CompareTo(ProductVersion_3 other) {
                if (_ProductVersion.Revision == -1 || other._ProductVersion.Revision == -1) {
                    return new Version(_ProductVersion.Major, _ProductVersion.Minor, Math.Max(_ProductVersion.Build, 0))
                            .CompareTo(new Version(other._ProductVersion.Major, other._ProductVersion.Minor, Math.Max(other._ProductVersion.Build, 0)));
                }

                return _ProductVersion.CompareTo(other._ProductVersion);
            }

            public bool VersionMajorUpgradeComparedTo(ProductVersion_3 other) {
                int comp = new Version(_ProductVersion.Major, _ProductVersion.Minor, Math.Max(_ProductVersion.Build, 0))
                        .CompareTo(new Version(other._ProductVersion.Major, other._ProductVersion.Minor, Math.Max(other._ProductVersion.Build, 0)));
                return comp != 0;
            }

            public override string ToString() {
                return _ProductVersion.ToString();
            }

            private string Sesam3VersionString {
                get {
                    string version = _ProductVersion.Major + "." + _ProductVersion.Minor + "-";
                    if (_ProductVersion.Build < 10)
                        version = version + "0" + _ProductVersion.Build.ToString(CultureInfo.InvariantCulture);
                    else
                        version = version + _ProductVersion.Build.ToString(CultureInfo.InvariantCulture);
                    return version;
                }
            }
        }
        #endregion
    }
}
