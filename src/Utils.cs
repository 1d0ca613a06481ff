using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using static System.String;

namespace MainProg
{
    [Localizable(false)]
    public static class Utils
    {


        /// <summary>
        /// Get a value that is referenced from the Registry Hives
        /// </summary>
        /// <param name="regKeyAndValue">The full path reference to the registry value name</param>
        /// <returns>Value name</returns>
        internal static object GetRegistryValueName(string regKeyAndValue)
        {

            // sample input 
            //@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\Release"

            // The last segment is the value name
            string valueName = regKeyAndValue.Split('\\').Last();

            // The key path is everything before the last backslash; for the sample it ends in
            // "\v4\Full" and the value name is "Release". Without a backslash the length goes
            // negative and Substring throws.
            string path = regKeyAndValue.Substring(0, regKeyAndValue.Length - valueName.Length - 1);
            if (path.StartsWith(@"HKEY_LOCAL_MACHINE\", StringComparison.OrdinalIgnoreCase))
            {
                string path2 = path.Substring(@"HKEY_LOCAL_MACHINE\".Length);
                RegistryView rv = RegistryView.Default;
                // A trailing \x86 or \x64 segment selects the 32- or 64-bit registry view; other
                // keys use the default view.
                if (path2.EndsWith(@"\x86", StringComparison.OrdinalIgnoreCase))
                {
                    rv = RegistryView.Registry32;
                }
                else if (path2.EndsWith(@"\x64", StringComparison.OrdinalIgnoreCase))
                {
                    rv = RegistryView.Registry64;
                }
                using (RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, rv))
                using (var openSubKey = regKey.OpenSubKey(path2))
                {
                    return openSubKey?.GetValue(valueName);
                }
            }
            // Other hives go through Registry.GetValue, which also yields null when the key or
            // value is missing.
            return Microsoft.Win32.Registry.GetValue(path, valueName, null);
        }


        internal static bool ProductIsForThisOs(InstallPackages.prod64bitsProp this64BitsProp)
        {
            // On a 64-bit OS everything except 32-bit-only products fits; on a 32-bit OS only
            // 64-bit-only products are rejected.
            if (Program.Is64BitOperatingSystem)
            {
                if (!this64BitsProp.Equals(InstallPackages.prod64bitsProp._32bitsOnly))
                    return true;
            }
            else
            {
                if (this64BitsProp.Equals(InstallPackages.prod64bitsProp._32bitsOnly))
                    return true;

                if (this64BitsProp.Equals(InstallPackages.prod64bitsProp._64bitsOnly))
                    return false;

                return true;
            }

            return false;
        }

        public static EnumProductCategory GetprodCategory(string categoryString)
        {
            EnumProductCategory prodCategory;
            try
            {
                // Matching is case-sensitive. A null or unknown name leaves prodCategory at its
                // default, Redist, and a numeric string parses even if no member has that value.
                Enum.TryParse(categoryString, out prodCategory);
            }
            catch (ArgumentException eArg)
            {
                MessageBox.Show(eArg.Message);
                throw new Exception(eArg.Message);
            }

            return prodCategory;
        }

        #region ForManifest

        /// <summary>
        /// Declaration order is the queue order after SortAndRearrange, because
        /// JobInQueue.CompareTo compares these values.
        /// </summary>
        public enum EnumProductCategory
        {
            Redist,
            Common,
            DnvsApp,
            GaldalorApp = DnvsApp
        }


        internal class JobInQueue : IEquatable<JobInQueue>, IComparable
        {
            private JobItemInWork.InstallAction _installAction;
            internal int ProductIndex;
            internal int InstalledIndex;
            internal string ProductNameInThisSetup;
            internal string NodeTag;
            internal int NodeIndex;
            internal bool LastProductInQueue;
            internal bool LastButOneProductInQueue;
            internal EnumProductCategory ProdCategory;

            internal JobInQueue()
            {
                _installAction = JobItemInWork.InstallAction.Unknown;
                Success = false;
                AlreadyInstalled = false;
            }

            internal JobItemInWork.InstallAction InstallAction
            {
                get { return _installAction; }
                set
                {
                    _installAction = value;
                }
            }
            /// <summary>
            /// True whenever the Uninstall flag is not set, whatever other flags the action has.
            /// </summary>
            internal bool Install
            {
                get
                {
                    if ((_installAction).HasFlag(JobItemInWork.InstallAction.Uninstall)) return false;
                    return true;
                }
            }
            internal bool Success { get; set; }

            internal bool AlreadyInstalled { get; set; }

            internal InstallPackages JinstallPackage
            {
                get
                {
                    // Looked up on every read; ProductIndex must be a valid index into
                    // MelvenixInstPkgs.
                    return Program.AppConfig.MelvenixInstPkgs[ProductIndex];
                }
            }

            /// <summary>
            /// Install jobs match on category and ProductIndex, and uninstall jobs on category and
            /// NodeTag; this job's action picks the rule. A job without NodeTag never equals
            /// anything, itself included.
            /// </summary>
            public bool Equals(JobInQueue other)
            {
                if (NodeTag == null || other.NodeTag == null)
                    return false;

                if (Install)
                {
                    if (ProdCategory.Equals(other.ProdCategory) && ProductIndex.Equals(other.ProductIndex))
                        return true;
                }
                else
                {
                    if (ProdCategory.Equals(other.ProdCategory) && NodeTag.Equals(other.NodeTag))
                        return true;
                }

                return false;
            }

            public int CompareTo(object other)
            {
                // A null value means that this object is greater.
                if (!(other is JobInQueue otherJob))
                    return 1;

                // Category first, by enum value, then product name ignoring case.
                int testCategory = ProdCategory.CompareTo(otherJob.ProdCategory);
                return testCategory != 0 ? testCategory : String.Compare(ProductNameInThisSetup, otherJob.ProductNameInThisSetup, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Queued installation and uninstallation of Windows Services, when started from a thread.
        /// </summary>
        internal class JobsQueue
        {
            private List<JobInQueue> _jobInQueue;
            private readonly List<JobInQueue> _processedItemInQueue;

            /// <summary>
            /// Applies to the job most recently taken through FirstInQueue, so read that first;
            /// Last() throws while nothing has been taken.
            /// </summary>
            internal bool setLastJobSuccess
            {
                set
                {
                    _processedItemInQueue.Last().Success = value;
                }
            }

            internal bool SetLastJobAlreadyInstalled
            {
                set
                {
                    _processedItemInQueue.Last().AlreadyInstalled = value;
                }
            }

            private void RemoveFirstItemInQueue()
            {
                if (_jobInQueue == null || _jobInQueue.Count <= 0)
                    return;

                _processedItemInQueue.AddRange(_jobInQueue.GetRange(0, 1));
                _jobInQueue.RemoveAt(0);
            }

            /// <summary>
            /// Puts the most recently taken job back at the head of the pending list, undoing one
            /// FirstInQueue read.
            /// </summary>
            internal void RevertRemoveFirstItemInQueue()
            {
                if (_jobInQueue == null || _processedItemInQueue.Count <= 0)
                    return;

                _jobInQueue.Insert(0, _processedItemInQueue.Last());
                _processedItemInQueue.RemoveAt(_processedItemInQueue.Count - 1);
            }

            /// <summary>
            /// Each read consumes a job: the head of the pending list moves to the processed list
            /// and is returned. With nothing pending, the previous job comes back again. With no
            /// jobs at all, Last() throws InvalidOperationException.
            /// </summary>
            internal JobInQueue FirstInQueue
            {
                get
                {
                    RemoveFirstItemInQueue();
                    return _processedItemInQueue.Last();
                }
            }

            internal List<JobInQueue> Jobs
            {
                get
                {
                    return _jobInQueue;
                }
            }

            /// <summary>
            /// List.Sort is not stable, so jobs with equal category and name may swap places.
            /// </summary>
            internal void SortAndRearrange()
            {
                try
                {
                    // Sort by product category, then by product name
                    _jobInQueue.Sort();
                }
                catch (Exception)
                {
                    throw;
                }
            }

            /// <summary>
            /// Success starts false, so a job taken but not yet reported counts as an error.
            /// </summary>
            internal bool AnyErrorsInProcessedJobs
            {
                get
                {
                    if (_processedItemInQueue.Count == 0)
                        return false;

                    return _processedItemInQueue.Any(o => !o.Success);
                }
            }
            internal JobsQueue()
            {
                _jobInQueue = new List<JobInQueue>();
                _processedItemInQueue = new List<JobInQueue>();
            }
            internal void Clear(bool prepareForInstallation)
            {
                _jobInQueue.Clear();
                _processedItemInQueue.Clear();

                InstallAction = prepareForInstallation;
            }
            /// <summary>
            /// Duplicates are found by ProductIndex alone, so a second job for the same product is
            /// dropped whatever its category.
            /// </summary>
            internal void AddInstallProduct(JobInQueue newJobInQueue)
            {
                if (_jobInQueue == null)
                    _jobInQueue = new List<JobInQueue>();

                // Install NET35 offline and NET35 online will end with the same InstalledIndex!
                if (!_jobInQueue.Any(o => o.ProductIndex.Equals(newJobInQueue.ProductIndex)))
                    _jobInQueue.Add(newJobInQueue);

            }

            /// <summary>
            /// Contains goes through JobInQueue.Equals, so a job without NodeTag is never seen as a
            /// duplicate.
            /// </summary>
            internal void AddUninstallProduct(JobInQueue newJobInQueue)
            {
                if (_jobInQueue == null)
                    _jobInQueue = new List<JobInQueue>();

                if (!_jobInQueue.Contains(newJobInQueue))
                    _jobInQueue.Add(newJobInQueue);
            }
            public int Count()
            {
                return _jobInQueue.Count();
            }
            public  int NoOfProductsTotal
            {
                get
                {
                    return _jobInQueue.Count + _processedItemInQueue.Count;
                }
            }
            public  int NoOfProductsSuccessfulInstall
            {
                get
                {
                    return (_processedItemInQueue.FindAll(o => o.Success && (o.InstallAction).HasFlag(JobItemInWork.InstallAction.Install))).Count;
                }
            }
            /// <summary>
            /// This and NoOfProductsAlreadyInstalled split NoOfProductsSuccessfulInstall by the
            /// AlreadyInstalled flag.
            /// </summary>
            public  int NoOfProductsActuallyInstalled
            {
                get
                {
                    return (_processedItemInQueue.FindAll(o => o.Success && !o.AlreadyInstalled && (o.InstallAction).HasFlag(JobItemInWork.InstallAction.Install))).Count;
                }
            }
            public  int NoOfProductsAlreadyInstalled
            {
                get
                {
                    return (_processedItemInQueue.FindAll(o => o.Success && o.AlreadyInstalled && (o.InstallAction).HasFlag(JobItemInWork.InstallAction.Install))).Count;
                }
            }
            public  int NoOfProductsSuccessfulUninstall
            {
                get
                {
                    return (_processedItemInQueue.FindAll(o => o.Success && (o.InstallAction).HasFlag(JobItemInWork.InstallAction.Uninstall))).Count;
                }
            }
            /// <summary>
            /// Counts every taken job without Success, including uninstalls and jobs still awaiting
            /// a result.
            /// </summary>
            public  int NoOfProductsInstallFailed
            {
                get { return (_processedItemInQueue.FindAll(o => !o.Success)).Count; }
            }
            public  int NoOfProductsUpgrade
            {
                get
                {
                    return (_processedItemInQueue.FindAll(o => o.Success && (o.InstallAction).HasFlag(JobItemInWork.InstallAction.Upgrade))).Count;
                }
            }
            public  int NoOfProductsDowngrade
            {
                get
                {
                    return (_processedItemInQueue.FindAll(o => o.Success && (o.InstallAction).HasFlag(JobItemInWork.InstallAction.Downgrade))).Count;
                }
            }

            /// <summary>
            /// ProcessedInstall
            /// </summary>
            internal bool InstallAction { get; private set; }

        }
        #endregion


        /// <summary>
        /// Breaks text into display lines no wider than maxWith pixels. Splitting is on '\n' only,
        /// so a '\r' from CRLF text stays at each line end.
        /// </summary>
        internal static IEnumerable<string> WrapTextList(string textToWrapAll, int maxWith, Font descrFont)
        {
            List<string> outList = new List<string>();

            // Split the string on each NewLine and loop on that
            foreach (string textLine in textToWrapAll.Split('\n'))
            {
                Size size = TextRenderer.MeasureText(textLine, descrFont);

                // Now, why not just output back this line when space left for all the text?
                if (size.Width < maxWith)
                {
                    outList.Add(textLine);
                    continue;
                }


                // Build a new line if so far the width of the text has not come to MaxWith
                List<string> allwords = new List<string>();

                // Special case for (NET Framework * on a single line:
                int wordListFrom = 0;
                // A bracketed part whose inner text is 16 to 49 characters becomes a single word
                // that is never broken inside.
                Match m = Regex.Match(textLine, @"\((.*?)\)");

                string segmentIndent = "";

                // Special case for rendering out text python style explicitly preceded by "\t"
                if (textLine.StartsWith("\t"))
                {
                    // The tab is prefixed to every segment of this line, and wordListFrom starts
                    // past it so it is not added twice.
                    segmentIndent = "\t";
                    wordListFrom = 1;
                }
                while (m.Success)
                {
                    if (m.Groups[1].Length > 15 && m.Groups[1].Length < 50)
                    {
                        // NET 3.5 needs special fontsize, make line break before
                        allwords.AddRange(

                            //Aligns remark text at the beginning of the next line
                            GetWords(
                                //if a backslash-t precedes the line, then align justified text at the beginning of this line
                                segmentIndent +
                                textLine.Substring(wordListFrom, m.Groups[1].Index - 1 - wordListFrom))
                            );

                        // Moves past the ')'. For "Needs (NET Framework 3.5 SP1 runtime) now" the
                        // group starts at 7 with length 29: "Needs " goes before, the bracketed
                        // part is one word, and wordListFrom becomes 37, leaving " now".
                        wordListFrom = m.Groups[1].Index + m.Groups[1].Length + 1;
                        //Split "(RETURNSTRING)" at a line of its own
                        allwords.Add(
                                    //if a backslash-t precedes the line, then align justified text at the beginning of the next line
                                    segmentIndent + textLine.Substring(m.Groups[1].Index - 1, m.Groups[1].Length + 2)
                                    );
                    }
                    m = m.NextMatch();
                }
                // Adds whatever follows the last bracketed part, or the whole line when none
                // qualified.
                if (textLine.Substring(wordListFrom, textLine.Length - wordListFrom).Trim().Length > 0)
                {
                    allwords.AddRange(GetWords(
                        //if a backslash-t precedes the line, then align justified text at the beginning of the next line
                        segmentIndent +
                        textLine.Substring(wordListFrom, textLine.Length - wordListFrom)));
                }

                StringBuilder actualLine = new StringBuilder("");

                // foreach word in the list of words
                foreach (string word in allwords)
                {
                    // if the line + the current word fits within maxWith
                    if (actualLine.Length == 0 || TextRenderer.MeasureText(actualLine?.ToString() + word, descrFont).Width <= maxWith)
                    {

                        //if the actual line is not emtpy - add an empty space in front of the word
                        if (actualLine.Length != 0)
                        {
                            // add an empty space in front of the word
                            actualLine.Append(" ");
                        }
                        //just add the word to the column
                        actualLine.Append(word);
                    }
                    else // if the line width would be more than maxWith
                    {
                        // if anything in the actual line, add the string to the strings list
                        if (actualLine.Length > 0)
                        {
                            outList.Add(actualLine.ToString());
                        }
                        actualLine = new StringBuilder(word);
                    }
                }


                // finally also add the string to the strings list
                // (the leftovers)
                if (actualLine.Length > 0)
                {
                    outList.Add(actualLine.ToString());
                }
            }

            return outList;

        }

        internal static void ConfigureFonts(Form form)
        {
            Graphics g = form.CreateGraphics();
            // Screen DPI over 96, e.g. 1.5 at 144 DPI. Dividing the point size by it keeps pixel
            // height fixed: dialogFontsize 12 gives 8 pt, which is 16 px at 144 DPI, the same as
            // 12 pt at 96 DPI.
            float dpiRatio = g.DpiX / 96.0f;
            g.Dispose();

            //Set font relative to the desktop settings
            foreach (Control control in form.Controls)
            {
                Font oldFont = control.Font;
                // Only direct children change and each keeps its style; controls inside a GroupBox
                // need the overload below.
                control.Font = new Font(SystemFonts.MessageBoxFont.Name, Program.dialogFontsize / dpiRatio, oldFont.Style, GraphicsUnit.Point);
            }
        }

        internal static void ConfigureFont(Label label, Form form)
        {
            Graphics g = form.CreateGraphics();
            float dpiRatio = g.DpiX / 96.0f;
            g.Dispose();

            // No style is passed, so the label becomes regular even if it was bold.
            label.Font = new Font(SystemFonts.MessageBoxFont.Name, Program.dialogFontsize / dpiRatio, GraphicsUnit.Point);
        }

        internal static void ConfigureFonts(GroupBox groupBox, Form form)
        {
            Graphics g = form.CreateGraphics();
            float dpiRatio = g.DpiX / 96.0f;
            g.Dispose();

            //Set font relative to the desktop settings
            foreach (Control control in groupBox.Controls)
            {
                Font oldFont = control.Font;
                control.Font = new Font(SystemFonts.MessageBoxFont.Name, Program.dialogFontsize / dpiRatio, oldFont.Style, GraphicsUnit.Point);
            }
        }
        private static IEnumerable<string> GetWords(string instr)
        {
            // Splits on single spaces only; two spaces in a row give an empty word.
            return instr.Split(' ');
        }

    }
}
