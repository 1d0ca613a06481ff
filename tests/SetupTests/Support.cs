using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using MainProg;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SetupTests
{
    /// <summary>
    /// The Windows environment of a stand-in root for this test run, the test packages built with
    /// wixl, and the medium of the in-process tests: the folder that holds setup.exe here.
    /// </summary>
    internal static class Support
    {
        internal static readonly string RepoRoot = FindRepoRoot();
        internal static readonly string AppFolder = Path.GetDirectoryName(Application.ExecutablePath);
        internal static readonly string Root = Path.Combine(Path.GetTempPath(), "setup-tests-" + Process.GetCurrentProcess().Id);
        internal static readonly string Packages = Path.Combine(Root, "packages");
        internal static readonly string Uninstall = Path.Combine(Root, "registry", "LocalMachine", "software", "microsoft", "windows", "currentversion", "uninstall");

        internal const string AlphaUpgradeCode = "{6E1F3A20-4B7C-4D2E-9A51-0C8D2B7E4A11}";

        static Support()
        {
            foreach (string folder in new[] { "Windows", "Program Files", "Program Files (x86)", "registry", "LocalAppData", "packages" })
                Directory.CreateDirectory(Path.Combine(Root, folder));
            SetEnvironment("OS", "Windows_NT");
            SetEnvironment("windir", Path.Combine(Root, "Windows"));
            SetEnvironment("ProgramFiles", Path.Combine(Root, "Program Files"));
            SetEnvironment("ProgramFiles(x86)", Path.Combine(Root, "Program Files (x86)"));
            SetEnvironment("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            SetEnvironment("XDG_DATA_HOME", Path.Combine(Root, "LocalAppData"));
            SetEnvironment("PATH", AppFolder + ":" + Environment.GetEnvironmentVariable("PATH"));
            BuildPackage("Alpha", "1.0.0", "{A1A1A1A1-0000-0000-0000-000000000001}", AlphaUpgradeCode);
            BuildPackage("Alpha", "2.0.0", "{A1A1A1A1-0000-0000-0000-000000000002}", AlphaUpgradeCode);
            BuildPackage("Beta", "1.0.0", "{B2B2B2B2-0000-0000-0000-000000000001}", "{7A2B4C31-5D8E-4F3A-8B62-1D9E3C8F5B22}");
            BuildPackage("Gamma", "1.0.0", "{C3C3C3C3-0000-0000-0000-000000000001}", "{8B3C5D42-6E9F-4A4B-9C73-2EAF4D9A6C33}");
            BuildPackage("License Manager", "1.0.0", "{D4D4D4D4-0000-0000-0000-000000000001}", "{9FBCC3E2-690A-4BC6-8E37-A1FC8C824D11}");
            LayMedium(AppFolder);
        }

        private static void SetEnvironment(string name, string value) => Environment.SetEnvironmentVariable(name, value);

        private static string FindRepoRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "run-setup")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }

        internal static void BuildPackage(string name, string version, string productCode, string upgradeCode)
        {
            string output = Path.Combine(Packages, name + " " + version + ".msi");
            Run("wixl", Path.Combine(RepoRoot, "tests", "data"), "-D", "ProductCode=" + productCode, "-D", "ProductName=MELVENIX Software " + name,
                "-D", "Version=" + version, "-D", "UpgradeCode=" + upgradeCode, "-D", "Folder=" + name.Replace(" ", ""), "-o", output, "Product.wxs");
        }

        /// <summary>
        /// Puts the 1.0.0 packages in subfolders of the medium, one folder a product.
        /// </summary>
        internal static void LayMedium(string medium)
        {
            foreach (string name in new[] { "Alpha", "Beta", "Gamma", "License Manager" })
                PutPackage(medium, name, "1.0.0");
        }

        internal static void PutPackage(string medium, string name, string version)
        {
            string folder = Path.Combine(medium, name.Replace(" ", ""));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Packages, name + " " + version + ".msi"), Path.Combine(folder, name.Replace(" ", "") + ".msi"), true);
        }

        /// <summary>
        /// A medium of its own: the files beside setup.exe and the 1.0.0 packages.
        /// </summary>
        internal static string NewMedium()
        {
            string medium = Path.Combine(Root, "medium-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(medium);
            foreach (string file in Directory.GetFiles(AppFolder))
                File.Copy(file, Path.Combine(medium, Path.GetFileName(file)));
            LayMedium(medium);
            return medium;
        }

        /// <summary>
        /// Nothing is installed: the products that the stand-in registered are gone.
        /// </summary>
        internal static void ResetInstalledProducts()
        {
            if (Directory.Exists(Uninstall))
                Directory.Delete(Uninstall, true);
        }

        /// <summary>
        /// "DisplayName DisplayVersion" of each product that the stand-in registered, sorted.
        /// </summary>
        internal static string[] InstalledProducts() =>
            (Directory.Exists(Uninstall) ? Directory.GetFiles(Uninstall, "values.xml", SearchOption.AllDirectories) : new string[0])
                .Select(file => XDocument.Load(file).Root.Elements("value").ToDictionary(o => (string)o.Attribute("name"), o => o.Value))
                .Select(values => values["DisplayName"] + " " + values["DisplayVersion"]).OrderBy(o => o).ToArray();

        internal static (int ExitCode, string Output) Run(string fileName, string workingDirectory, params string[] arguments) =>
            Run(new ProcessStartInfo(fileName, string.Join(" ", arguments.Select(o => "\"" + o + "\""))) { WorkingDirectory = workingDirectory });

        private static (int ExitCode, string Output) Run(ProcessStartInfo startInfo)
        {
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            using (Process process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output + error.Result);
            }
        }

        /// <summary>
        /// Starts setup.exe as a process with the README's start command, on a medium, in the
        /// stand-in root of this test run. Each message box it shows is closed with its default
        /// button, and its caption is returned.
        /// </summary>
        internal static (int ExitCode, string Output, List<string> Boxes) RunSetup(string medium, params string[] arguments) =>
            RunSetup(medium, window => Run("xdotool", Root, "key", "--window", window, "Return"), arguments);

        /// <summary>
        /// As above, with each window of setup.exe handed to answer.
        /// </summary>
        internal static (int ExitCode, string Output, List<string> Boxes) RunSetup(string medium, Action<string> answer, params string[] arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("bash", string.Join(" ", new[] { Path.Combine(RepoRoot, "stubs", "run-setup") }.Concat(arguments).Select(o => "\"" + o + "\"")));
            startInfo.EnvironmentVariables["MEDIUM"] = medium;
            startInfo.EnvironmentVariables["STANDIN_ROOT"] = Root;
            List<string> boxes = new List<string>();
            Func<string[]> windows = () => Run("xdotool", Root, "search", "--name", "^MELVENIX - Software Installer").Output
                .Split('\n').Where(o => o.Length > 0 && o.All(char.IsDigit)).ToArray();
            HashSet<string> seen = new HashSet<string>(windows());
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    foreach (string window in windows().Where(seen.Add))
                    {
                        var name = Run("xdotool", Root, "getwindowname", window);
                        if (name.ExitCode == 0)
                            boxes.Add(name.Output.Trim());
                        answer(window);
                    }
                    Thread.Sleep(300);
                }
            });
            watcher.Start();
            try
            {
                var (exitCode, output) = Run(startInfo);
                return (exitCode, output, boxes);
            }
            finally
            {
                Volatile.Write(ref done, true);
                watcher.Join();
            }
        }

        /// <summary>
        /// Runs a test with SoftwareProducts.xml of the medium changed by edit, then puts the
        /// shipped file back.
        /// </summary>
        internal static void WithConfiguration(Action<XDocument> edit, Action test)
        {
            string file = Path.Combine(AppFolder, "SoftwareProducts.xml");
            string shipped = File.ReadAllText(file);
            XDocument configuration = XDocument.Parse(shipped);
            edit(configuration);
            configuration.Save(file);
            try
            {
                test();
            }
            finally
            {
                File.WriteAllText(file, shipped);
            }
        }

        internal static XElement Row(XDocument configuration, string table, string column, string value) =>
            configuration.Root.Elements(table).First(o => (string)o.Element(column) == value);

        /// <summary>
        /// Program's state as Main makes it before the dialogs: the output, the configuration of the
        /// medium, the parsed arguments and the job queue.
        /// </summary>
        internal static void StartProgram(params string[] arguments)
        {
            Program.writeToOutput = new Program.WriteToOutput();
            Program.AppConfig = new ApplicationConfigs(Program.writeToOutput);
            Program.CommandArguments = new Program.commandArguments(arguments, Program.writeToOutput);
            Program.JobsInQueueQ = new Utils.JobsQueue();
            Program.CurrentDialogPosition = new System.Drawing.Point(-1, -1);
            Program.BAnyInstallerErrors = false;
        }

        /// <summary>
        /// Runs an action that shows message boxes; each box is read and answered with the button
        /// of that text. Returns the texts of the boxes.
        /// </summary>
        internal static List<string> AnswerMessageBoxes(Action action, string button = "OK") => Drive(action, null, button).Messages;

        /// <summary>
        /// Runs an action that shows forms, as a user would: each dialog that appears (but the
        /// splash) is handed to onForm on its own thread, and each message box is read and answered
        /// with the button of that text. Returns the names of the dialogs and the texts of the boxes.
        /// </summary>
        internal static (List<string> Forms, List<string> Messages) Drive(Action action, Action<Form> onForm, string button = "OK")
        {
            List<string> forms = new List<string>();
            List<string> texts = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList().Where(o => o.Visible && !(o is FormSplash) && !seen.Contains(o)))
                    {
                        if (form.GetType().Name != "MessageBoxForm")
                        {
                            seen.Add(form);
                            lock (forms)
                                forms.Add(form.GetType().Name);
                            form.BeginInvoke((Action)(() => onForm(form)));
                            continue;
                        }
                        form.Invoke((Action)(() =>
                        {
                            Type type = form.GetType();
                            string text = (string)type.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            Button[] buttons = (Button[])type.GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            Button answer = buttons.FirstOrDefault(o => o != null && o.Text == button);
                            if (answer == null || !form.Visible)
                                return;
                            lock (texts)
                                texts.Add(text);
                            answer.PerformClick();
                        }));
                    }
                    Thread.Sleep(100);
                }
            });
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                Volatile.Write(ref done, true);
                watcher.Join();
            }
            return (forms, texts);
        }

        internal static void Click(Form form, string buttonName) => Control<Button>(form, buttonName).PerformClick();

        internal static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Calls a private event handler or member of a form, as the event would.
        /// </summary>
        internal static object Call(object target, string method, params object[] arguments) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);

        internal static T Field<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// Runs Program's dialogs in their order, from the splash on.
        /// </summary>
        internal static void LoopDialogs() => typeof(Program).GetMethod("LoopDialogs", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

        /// <summary>
        /// Installs a package of the medium with the stand-in's msiexec.
        /// </summary>
        internal static void Install(string name) =>
            Assert.Equal(0, Run("msiexec.exe", AppFolder, "/i", Path.Combine(AppFolder, name.Replace(" ", ""), name.Replace(" ", "") + ".msi")).ExitCode);

        /// <summary>
        /// Shows a form and lets it run until the condition holds.
        /// </summary>
        internal static void ShowUntil(Form form, Func<bool> condition, int seconds = 60)
        {
            form.Show();
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
