/*
 * Tests that the product configuration file of the medium loads into the typed data set, and that
 * the program's AppConfig builds products, groups and names from it. It also checks that
 * configurations with duplicates are refused and reported in message boxes. Tests that go through
 * AppConfig first call Support.StartProgram to rebuild Program's static state. Tests that change
 * the medium restore it in a finally block: WithConfiguration puts the file back, and the Gamma
 * test moves its folder back. The assembly-level attribute in Support stops parallel runs, because
 * these tests share the medium folder and Program's statics.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MainProg;
using Xunit;
using static MainProg.Program;

namespace SetupTests
{
    /// <summary>
    /// SoftwareProducts.xml, the products built from it, and its groups and names.
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void SoftwareProductsIsReadIntoTheDataSet()
        {
            // The output delegate drops every text, so only the return value and the data set are
            // checked.
            using (ProdDataFileApp dataFile = new ProdDataFileApp((text, type) => { }))
            {
                Assert.True(dataFile.ReadConfigrationDsFromXmlFile(SoftwareApplicationsAndGroupsFile, false));
                InstallPackagesDataSet dataSet = dataFile.productConfigDs;
                // Four rows, one for each product folder that Support lays on the medium.
                Assert.Equal(4, dataSet.InstallPackages.Count);
                Assert.Equal("Common", dataSet.InstallPackages.FindByProductName("MELVENIX Software License Manager").DbProductCategory);
                Assert.True(dataSet.ProductGroups.Single(o => o.ProductGroupNameShort == "all_applications").ShowAllApplicationsGroup);
                // In the shipped file no group nests in another;
                // GroupsListTheirProductsWithThoseOfTheirSubgroups adds that nesting itself.
                Assert.True(dataSet.ProductGroups.All(o => o.IsGroupIsMemberOfProductGroupNull() && o.IsgroupIconFileNull()));
                // DataTable.Select returns plain DataRow objects, so the cast is needed; Single
                // also asserts that the group has exactly one core product.
                InstallPackagesDataSet.ProductGroupPackagesRow core = (InstallPackagesDataSet.ProductGroupPackagesRow)dataSet.ProductGroupPackages
                    .Select("ProductGroup='MELVENIX Software Structure' AND CoreProductInGroup = true").Single();
                Assert.Equal("MELVENIX Software Alpha", core.ProductName);
            }
        }

        [Fact]
        public void AFileThatBreaksAConstraintIsRefused()
        {
            // The broken copy is written under Root, so the medium's own file stays untouched.
            string file = Path.Combine(Support.Root, "Duplicate.xml");
            XDocument configuration = XDocument.Load(SoftwareApplicationsAndGroupsFile);
            // Row finds the existing Beta row, and wrapping it in a new XElement appends a copy,
            // so the ProductName appears twice when loaded.
            configuration.Root.Add(new XElement(Support.Row(configuration, "InstallPackages", "ProductName", "MELVENIX Software Beta")));
            configuration.Save(file);
            // Every box is answered with Cancel; the read must return false, and one box must
            // quote the duplicated value.
            using (ProdDataFileApp dataFile = new ProdDataFileApp((text, type) => { }))
                Assert.Contains(Support.AnswerMessageBoxes(() => Assert.False(dataFile.ReadConfigrationDsFromXmlFile(file, false)), "Cancel"),
                    text => text.Contains("Value 'MELVENIX Software Beta' is already present"));
        }

        [Fact]
        public void ProductsAreBuiltFromTheConfiguration()
        {
            Support.StartProgram();
            Assert.True(AppConfig.InitMelvenixInstallerPackages(false));
            // Sorting makes the check independent of the order in which MelvenixInstPkgs was
            // filled.
            Assert.Equal(new[] { "MELVENIX Software Alpha", "MELVENIX Software Beta", "MELVENIX Software Gamma", "MELVENIX Software License Manager" },
                AppConfig.MelvenixInstPkgs.Select(o => o.productName).OrderBy(o => o));
            InstallPackages licenseManager = AppConfig.MelvenixInstPkgs.Single(o => o.SelectPackageIs(SelectPackage.LicenseManager));
            Assert.Equal(Utils.EnumProductCategory.Common, licenseManager.ProdCategory);
            // A clean build must leave ErrorsFound false; ADuplicateUpgradeCodeMakesNoProducts
            // checks the opposite case.
            Assert.False(AppConfig.ErrorsFound);
        }

        [Fact]
        public void ADuplicateUpgradeCodeMakesNoProducts()
        {
            // Giving Beta Alpha's upgrade code makes two products share one code.
            Support.WithConfiguration(configuration =>
                Support.Row(configuration, "InstallPackages", "ProductName", "MELVENIX Software Beta").Element("UpgradeCode").Value = Support.AlphaUpgradeCode,
                () =>
                {
                    Support.StartProgram();
                    // Boxes are answered with the default OK; the build must fail and name the
                    // shared code.
                    Assert.Contains(Support.AnswerMessageBoxes(() => Assert.False(AppConfig.InitMelvenixInstallerPackages(false))),
                        text => text.Contains("UpgradeCode " + Support.AlphaUpgradeCode + " already exists"));
                    Assert.True(AppConfig.ErrorsFound);
                });
        }

        [Fact]
        public void GroupsListTheirProductsWithThoseOfTheirSubgroups()
        {
            // The new element makes the Reporting group a member of the Structure group.
            Support.WithConfiguration(configuration =>
                Support.Row(configuration, "ProductGroups", "ProductGroup", "MELVENIX Software Reporting")
                    .Element("ProductGroupDescription").AddAfterSelf(new XElement("GroupIsMemberOfProductGroup", "MELVENIX Software Structure")),
                () =>
                {
                    Support.StartProgram();
                    Assert.Equal("structure, reporting, all_applications", AppConfig.GetAvailableMelvenixApplicationGroupNames(", ", false));
                    // The padded upper-case name still finds the group; Alpha is listed twice, so
                    // duplicates are kept.
                    Assert.Equal(new[] { "MELVENIX Software Alpha", "MELVENIX Software Alpha", "MELVENIX Software Beta", "MELVENIX Software Gamma" },
                        AppConfig.GetMelvenixApplicationInGroups(" STRUCTURE ").OrderBy(o => o));
                    // An unknown group gives an empty list rather than an exception.
                    Assert.Empty(AppConfig.GetMelvenixApplicationInGroups("unknown"));
                });
        }

        [Fact]
        public void OnlyGroupsWithAllTheirSetupsOnTheMediumAreAvailable()
        {
            string gamma = Path.Combine(Support.AppFolder, "Gamma");
            string away = Path.Combine(Support.Root, "Gamma.away");
            // Moving the folder off the medium leaves Gamma's setup missing while its
            // configuration row stays.
            Directory.Move(gamma, away);
            try
            {
                Support.StartProgram();
                // With true, only groups whose every setup is on the medium remain, so just
                // structure is listed.
                Assert.Equal("structure", AppConfig.GetAvailableMelvenixApplicationGroupNames(",", true));
                Assert.Equal(new[] { "Alpha", "Beta", "License Manager" }, AppConfig.GetAvailableMelvenixApplicationNames(false));
            }
            finally
            {
                // Restored in finally because other tests expect all four product folders.
                Directory.Move(away, gamma);
            }
        }

        [Fact]
        public void ProductNamesAreCheckedWithoutPrefixOrCase()
        {
            Support.StartProgram();
            AppConfig.InitMelvenixInstallerPackages(false);
            // Lower case and no prefix are still accepted.
            Assert.True(AppConfig.IsProductNameValid("alpha"));
            Assert.True(AppConfig.IsProductNameValid("MELVENIX Software License Manager"));
            Assert.False(AppConfig.IsProductNameValid("Delta"));
            // The stored casing is returned, without the common prefix.
            Assert.Equal("License Manager", AppConfig.GetProductNameCorrectCase("LICENSE manager"));
        }
    }
}
