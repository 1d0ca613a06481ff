// Stand-in for the command line of msiexec.exe, which system32/msiexec.exe starts: "/i package
// NAME=value ... /qb|/qn" registers the package as installed and "/x {ProductCode}" removes it; no
// files are laid down. See README, "Stand-ins".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace StandIn
{
    internal static class Program
    {
        private const int Success = 0;
        private const int Failure = 1;

        /// <summary>
        /// Switches without '=', such as /qb or /qn, are skipped. Any failure exits with 1, while
        /// msiexec returns a specific Windows Installer error code, such as 1605 for an unknown
        /// product on /x.
        /// </summary>
        private static int Main(string[] args)
        {
            try
            {
                if (args.Length >= 2 && args[0].Equals("/i", StringComparison.OrdinalIgnoreCase))
                    return Install(args[1], args.Skip(2).Where(o => o.Contains("=")).ToDictionary(
                        o => o.Substring(0, o.IndexOf('=')), o => o.Substring(o.IndexOf('=') + 1)));
                if (args.Length >= 2 && args[0].Equals("/x", StringComparison.OrdinalIgnoreCase))
                    return Uninstall(args[1].Trim('"'));
                Console.Error.WriteLine("msiexec.exe (stand-in): use /i package [NAME=value ...] or /x {ProductCode}");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("msiexec.exe (stand-in): " + e.Message);
            }
            return Failure;
        }

        private static int Install(string packagePath, Dictionary<string, string> properties)
        {
            DatabaseStandIn database = new DatabaseStandIn(packagePath);
            string productCode = database.Property("ProductCode").ToUpperInvariant();
            string installDir = properties.TryGetValue("INSTALLDIR", out string value) ? value : database.Property("INSTALLDIR")
                ?? Environment.GetEnvironmentVariable("ProgramFiles");
            string installLocation = Path.GetFullPath(InstallLocation(database, installDir).Replace('\\', '/')).TrimEnd('/') + "/";
            Directory.CreateDirectory(installLocation);

            string cacheFolder = Path.Combine(Environment.GetEnvironmentVariable("windir") ?? Path.GetTempPath(), "Installer");
            Directory.CreateDirectory(cacheFolder);
            string localPackage = Path.Combine(cacheFolder, productCode + ".msi");
            File.Copy(packagePath, localPackage, true);

            using (RegistryKey product = Registry.LocalMachine.CreateSubKey(InstallerStandIn.UninstallKey + "\\" + productCode))
            {
                product.SetValue("DisplayName", database.Property("ProductName"));
                product.SetValue("DisplayVersion", database.Property("ProductVersion"));
                product.SetValue("UpgradeCode", database.Property("UpgradeCode"));
                product.SetValue("PackageCode", (string)database[0][9]);
                product.SetValue("InstallLocation", installLocation);
                product.SetValue("LocalPackage", localPackage);
            }
            return Success;
        }

        /// <summary>
        /// The folder that the package's SetARPINSTALLLOCATION custom action names: a directory of
        /// its Directory table below INSTALLDIR, else INSTALLDIR.
        /// </summary>
        private static string InstallLocation(DatabaseStandIn database, string installDir)
        {
            string target = database.Query("SELECT `Target` FROM `CustomAction` WHERE `Action` = 'SetARPINSTALLLOCATION'").FirstOrDefault()?[0];
            string directory = target?.Trim('[', ']');
            string[] row = directory == null ? null : database.Query("SELECT `Directory_Parent`, `DefaultDir` FROM `Directory` WHERE `Directory` = ?", directory).FirstOrDefault();
            if (row == null || row[0] != "INSTALLDIR")
                return installDir;
            return installDir.TrimEnd('\\', '/') + "/" + row[1].Split('|').Last();
        }

        private static int Uninstall(string productCode)
        {
            using (RegistryKey product = InstallerStandIn.ProductKey(productCode))
            {
                if (product == null)
                {
                    Console.Error.WriteLine("msiexec.exe (stand-in): unknown product " + productCode);
                    return Failure;
                }
                string localPackage = product.GetValue("LocalPackage") as string;
                if (File.Exists(localPackage))
                    File.Delete(localPackage);
            }
            Registry.LocalMachine.DeleteSubKeyTree(InstallerStandIn.UninstallKey + "\\" + productCode);
            return Success;
        }
    }
}
