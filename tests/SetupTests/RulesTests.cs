/*
 * Checks the smaller rules the installer relies on, one object at a time. It covers parsing of
 * command arguments, ordering, duplicate removal and counting in JobsQueue, comparison of three-
 * and four-part versions, evaluation of registry conditions, prefix stripping of product names,
 * and a write-then-read round trip of the package contents file. Most tests build their objects
 * directly. Tests that need Program.writeToOutput call Support.StartProgram first. Registry values
 * are written under the registry folder that Support sets up for this run.
 */
using System;
using System.IO;
using MainProg;
using Microsoft.Win32;
using Xunit;
using static MainProg.Program;

namespace SetupTests
{
    /// <summary>
    /// The rules that the jobs rest on: arguments, the job queue, versions, registry conditions,
    /// product names and the package contents file.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void CommandArgumentTakesSingularAndPluralFormsHelpAndValues()
        {
            // The plural form maps to the same argument, and the text after the equals sign
            // becomes the value.
            CommandArgument install = new CommandArgument("install_applications=Alpha,Beta");
            Assert.Equal(ValidCommandArgs.INSTALL_APPLICATION, install.Argument);
            Assert.Equal("Alpha,Beta", install.CmdParameterValue);
            Assert.Equal(ValidCommandArgs.UPDATE_ONLY_INSTALLED_APPLICATIONS, new CommandArgument("update_only_installed_application").Argument);
            Assert.Equal(ValidCommandArgs.HELP, new CommandArgument("/?").Argument);
            Assert.Equal(ValidCommandArgs.HELP, new CommandArgument("Help").Argument);
            Assert.Equal(ValidCommandArgs.NOT_VALID, new CommandArgument("0").Argument);
            // Only the first equals sign splits the argument, so the value keeps the rest: b=c.
            Assert.Equal("b=c", new CommandArgument("INSTALL_APPLICATION_GROUP=b=c").CmdParameterValue);
        }

        /// <summary>
        /// A null nodeTag makes an Install job and any tag makes an Uninstall job; the uninstall
        /// tests vary the tag to test duplicates.
        /// </summary>
        private static Utils.JobInQueue Job(int productIndex, Utils.EnumProductCategory category, string name, string nodeTag = null) =>
            new Utils.JobInQueue
            {
                ProductIndex = productIndex, ProdCategory = category, ProductNameInThisSetup = name, NodeTag = nodeTag,
                InstallAction = nodeTag == null ? JobItemInWork.InstallAction.Install : JobItemInWork.InstallAction.Uninstall
            };

        [Fact]
        public void JobsQueueSortsByCategoryThenNameAndDropsDuplicates()
        {
            Utils.JobsQueue queue = new Utils.JobsQueue();
            queue.AddInstallProduct(Job(1, Utils.EnumProductCategory.DnvsApp, "beta"));
            queue.AddInstallProduct(Job(2, Utils.EnumProductCategory.Common, "Zeta"));
            queue.AddInstallProduct(Job(3, Utils.EnumProductCategory.DnvsApp, "Alpha"));
            // This job has the same ProductIndex 1 as "beta". It is the one dropped, even though
            // its Common category would have sorted it first.
            queue.AddInstallProduct(Job(1, Utils.EnumProductCategory.Common, "beta again"));
            queue.SortAndRearrange();
            // Common comes before DnvsApp, then the order is by name: Zeta, then Alpha, then beta.
            Assert.Equal(new[] { "Zeta", "Alpha", "beta" }, queue.Jobs.ConvertAll(o => o.ProductNameInThisSetup));

            Utils.JobsQueue uninstall = new Utils.JobsQueue();
            uninstall.Clear(false);
            uninstall.AddUninstallProduct(Job(1, Utils.EnumProductCategory.DnvsApp, "Alpha", "1;0"));
            // Same index and same tag count as a duplicate, but "1;1" differs, so two jobs remain.
            uninstall.AddUninstallProduct(Job(1, Utils.EnumProductCategory.DnvsApp, "Alpha", "1;0"));
            uninstall.AddUninstallProduct(Job(1, Utils.EnumProductCategory.DnvsApp, "Alpha", "1;1"));
            Assert.Equal(2, uninstall.Count());
        }

        [Fact]
        public void JobsQueueCountsWhatTheSummariesRead()
        {
            Utils.JobsQueue queue = new Utils.JobsQueue();
            queue.Clear(true);
            for (int n = 0; n < 3; n++)
                queue.AddInstallProduct(Job(n, Utils.EnumProductCategory.DnvsApp, "P" + n));
            // FirstInQueue reads the front job without removing it.
            Assert.Equal(0, queue.FirstInQueue.ProductIndex);
            queue.setLastJobSuccess = true;
            // Setting the result of the last job removes it, so index 1 is now at the front.
            Assert.Equal(1, queue.FirstInQueue.ProductIndex);
            queue.setLastJobSuccess = true;
            queue.SetLastJobAlreadyInstalled = true;
            Assert.Equal(2, queue.FirstInQueue.ProductIndex);

            Assert.Equal(3, queue.NoOfProductsTotal);
            Assert.Equal(2, queue.NoOfProductsSuccessfulInstall);
            Assert.Equal(1, queue.NoOfProductsActuallyInstalled);
            Assert.Equal(1, queue.NoOfProductsAlreadyInstalled);
            // Job 2 has no result yet and counts as failed: 3 total minus 2 successful gives 1.
            Assert.Equal(1, queue.NoOfProductsInstallFailed);
            Assert.True(queue.AnyErrorsInProcessedJobs);

            // After the revert the queue holds one job, index 2, and the total of 3 is unchanged.
            queue.RevertRemoveFirstItemInQueue();
            Assert.Equal(1, queue.Count());
            Assert.Equal(2, queue.Jobs[0].ProductIndex);
            Assert.Equal(3, queue.NoOfProductsTotal);
        }

        [Fact]
        public void ProductVersionIgnoresTheRevisionOnlyWhenOneSideLacksIt()
        {
            // One side lacks a revision, so only three parts are compared and 1.2.3 equals
            // 1.2.3.9.
            Assert.Equal(0, new InstallPackage.ProductVersion_3("1.2.3").CompareTo(new InstallPackage.ProductVersion_3("1.2.3.9")));
            Assert.True(new InstallPackage.ProductVersion_3("1.2.3.4").CompareTo(new InstallPackage.ProductVersion_3("1.2.3.5")) < 0);
            // Only the revision differs, which is not a major upgrade; in the next line a changed
            // third part is.
            Assert.False(new InstallPackage.ProductVersion_3("1.2.3.1").VersionMajorUpgradeComparedTo(new InstallPackage.ProductVersion_3("1.2.3.9")));
            Assert.True(new InstallPackage.ProductVersion_3("1.2.3").VersionMajorUpgradeComparedTo(new InstallPackage.ProductVersion_3("1.2.4")));
            // A missing third part ranks below 1, so 1.2 is less than 1.2.1.
            Assert.True(new InstallPackage.ProductVersion_3("1.2").CompareTo(new InstallPackage.ProductVersion_3("1.2.1")) < 0);
        }

        /// <summary>
        /// Everything but the registry condition is fixed. StartProgram supplies the writeToOutput
        /// passed as the last argument.
        /// </summary>
        private static InstallPackages ProductWithRegistryCondition(string condition)
        {
            Support.StartProgram();
            return new InstallPackages("{00000000-0000-0000-0000-0000000000AA}", "MELVENIX Software Tool", "", "", false, false,
                InstallPackages.prod64bitsProp._32bits, Utils.EnumProductCategory.DnvsApp, "", "", "", condition, false, false, null, writeToOutput);
        }

        [Fact]
        public void RegistryConditionComparesVersionsNumbersAndText()
        {
            Support.StartProgram();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\MELVENIX Condition"))
            {
                // Compared as a version, 2.10 is at least 2.9; as a decimal number, 2.1 would be
                // less.
                key.SetValue("Version", "2.10");
                // Stored as a DWord, so Build is compared as a number: 5 > 4 holds and 5 <= 4 does
                // not.
                key.SetValue("Build", 5, RegistryValueKind.DWord);
                key.SetValue("Edition", "Professional");
            }
            // The key path ends with a backslash, and the value name and operator follow it.
            const string path = @"HKEY_LOCAL_MACHINE\SOFTWARE\MELVENIX Condition\";
            Assert.True(ProductWithRegistryCondition(path + "Version>=\"2.9\"").IsInstalledUsingRegistryCondition);
            Assert.False(ProductWithRegistryCondition(path + "Version<2.9").IsInstalledUsingRegistryCondition);
            Assert.True(ProductWithRegistryCondition(path + "Build>4").IsInstalledUsingRegistryCondition);
            Assert.False(ProductWithRegistryCondition(path + "Build<=4").IsInstalledUsingRegistryCondition);
            // The text comparison ignores case, so Professional >= professional holds.
            Assert.True(ProductWithRegistryCondition(path + "Edition>=professional").IsInstalledUsingRegistryCondition);
            // A value that does not exist makes the condition false, as does a condition with no
            // operator in the next line.
            Assert.False(ProductWithRegistryCondition(path + "Missing=1").IsInstalledUsingRegistryCondition);
            Assert.False(ProductWithRegistryCondition(path + "Version").IsInstalledUsingRegistryCondition);
            // With both = and < present, the operator read is Le.
            Assert.Equal(InstallPackages.RegistryValueCompareValue.Le, ProductWithRegistryCondition("a=b<c").GetsRegistryValueCompareValue);
        }

        [Fact]
        public void ProductNamesLoseTheMelvenixSoftwareAndKnownSesamPrefixes()
        {
            // The prefix is matched without regard to case or repeated spaces.
            Assert.Equal("Alpha Beta", InstallPackage.GetProductNameExMelvenixSoftware("Melvenix  SOFTWARE Alpha Beta"));
            // A second prefix is removed only before a product it knows; an unknown one stays, as
            // in the next line.
            Assert.Equal("GeniE V8", InstallPackage.GetProductNameExMelvenixSoftware("Sesam GeniE V8"));
            Assert.Equal("Sesam Unknown", InstallPackage.GetProductNameExMelvenixSoftware("Sesam Unknown"));
            // A name that is only the first prefix word is returned unchanged.
            Assert.Equal("MELVENIX", InstallPackage.GetProductNameExMelvenixSoftware("MELVENIX"));
        }

        [Fact]
        public void PackageContentsIsReadAgainstTheEmbeddedSchema()
        {
            Support.StartProgram();
            string file = Path.Combine(Support.Root, "PackageContents.xml");
            // The creation string given here comes back as a DateTime, checked below.
            CreatedPackageConfiguration written = new CreatedPackageConfiguration("MELVENIX Package", "20261201");
            written.AddIncludedProduct("Alpha", "20261130", "Alpha 1.0.0", "1.0.0", 1, CreatedPackageConfiguration.SesamDorVversion.V_version, "{A}", "{B}");
            Assert.True(written.WritePackageConfigrationToXmlFile(file));

            // This instance reads the file; it is reused for all three reads below.
            CreatedPackageConfiguration read = new CreatedPackageConfiguration(writeToOutput);
            Assert.True(read.ReadPackageConfigrationFromXmlFile(file));
            Assert.Equal(0, read.ErrorsCount);
            Assert.Equal(new DateTime(2026, 12, 1), read.CreationDate);
            Assert.Equal("Alpha 1.0.0", read.packageContets.includedApplication[0].productNameAndVersion);

            // An unknown element still lets the read succeed, but it is counted as one error.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<packageStatus>", "<unknownField /><packageStatus>"));
            Assert.True(read.ReadPackageConfigrationFromXmlFile(file));
            Assert.Equal(1, read.ErrorsCount);

            // A non-numeric status makes the read fail; its message box is answered with OK and
            // must begin with the failure text.
            File.WriteAllText(file, File.ReadAllText(file).Replace("<packageStatus>1<", "<packageStatus>high<"));
            Assert.Contains(Support.AnswerMessageBoxes(() => Assert.False(read.ReadPackageConfigrationFromXmlFile(file))),
                text => text.StartsWith("Failed to read file"));
        }
    }
}
