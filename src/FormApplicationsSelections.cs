/*
 * A dialog in a step-by-step installer where the user ticks applications and application groups in
 * an owner-drawn tree and reads wrapped, colored text about the current node in an owner-drawn
 * list box beside it. Each tick change goes through UpdateNodeState into
 * SaveAllSelectedApplicationsInJobsInQueue, which rebuilds the shared Program.JobsInQueueQ from
 * the tree and updates the status label and the Next button. Description text is first collected
 * as whole messages in _listBoxDescriptionItems. ListBoxdescriptionRefresh then wraps it into list
 * box rows, so callers clear, add and refresh in that order. The static Fontscale comes from the
 * form's horizontal DPI in the constructor and divides every font size drawn here. Back and Next
 * record the next dialog in Program.NextDlg before closing the form, while Cancel only closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MainProg.Properties;
using MainProg;


// ReSharper disable LocalizableElement



namespace MainProg
{
    [Localizable(false)]
	internal class FormApplicationsSelections : Form
    {
        /// <summary>
        /// Integer install-state codes: values from -7 to -1 report failures or unknown conditions,
        /// and 0 and up report an actual state.
        /// </summary>
        internal enum INSTALLSTATE
        {
            INSTALLSTATE_NOTUSED = -7,   // component disabled
            INSTALLSTATE_BADCONFIG = -6,   // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,   // installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4, // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,   // return buffer overflow
            INSTALLSTATE_INVALIDARG = -2,   // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,   // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,   // broken
            INSTALLSTATE_ADVERTISED = 1,   // advertised feature
            INSTALLSTATE_REMOVED = 1,   // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,   // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,   // installed on local drive
            INSTALLSTATE_SOURCE = 4,   // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5    // use default, local or source
        }


        /// <summary>
        /// One line of the description pane, holding its text, color, optional icon and its own
        /// font. A long message is held as one item, and GetEnumList splits it into several new
        /// items. Those split items are what listBoxDescription_DrawItem paints. Items sort by
        /// message, so group listings come out in order.
        /// </summary>
        public class DescriptionListBoxItem : IComparable<DescriptionListBoxItem>, IDisposable {
            // Flag: Has Dispose already been called?
            bool _disposed;

            /// <summary>
            /// Dispose pattern: the _disposed flag makes every call after the first do nothing, and
            /// the font is released only when disposing is true.
            /// </summary>
            private void Dispose(bool disposing) {
                if (!_disposed) {
                    if (disposing)
                    {
                        // Dispose managed resources.
                        LbFont.Dispose();
                    }

                    _disposed = true;
                }
            }

            /// <summary>
            /// No finalizer exists here, so disposing is always true on this path.
            /// </summary>
            public void Dispose() {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
            }

            /// <summary>
            /// Wrap width in pixels for GetEnumList, defaulting to the configured extent times
            /// 100/90 in integer math, so 450 becomes 500. ListBoxdescriptionRefresh replaces it
            /// with the plain extent before wrapping, and GetEnumList throws while it is 0.
            /// </summary>
            private int _witdh = Program.AppConfig.DescriptionHorisontalExtent * 100 / 90;

            /// <summary>
            /// The font size is 8.25 pt divided by Fontscale, so at 144 DPI (scale 1.5) the item
            /// gets a 5.5 pt font. Fontscale must already be set by the form constructor before any
            /// item is built.
            /// </summary>
            public DescriptionListBoxItem(Color c, string m, FontStyle fontStyle, float fontScale) {
                ItemColor = c;
                Message = m;
                SolidBrush = new SolidBrush(c);
                _lbFontStyle = fontStyle;
                LbFont = new Font("Microsoft Sans Serif", 8.25F / fontScale, _lbFontStyle, GraphicsUnit.Point,
                              0);
            }

            /// <summary>
            /// Drawn before the text when set; AddIconDescriptionLine sets it for the icon legend.
            /// </summary>
            public Image ItemIcon { get; set; }

            /// <summary>
            /// UpdateProductGroupDescription recolors items to red after creation. That works
            /// because DrawItem builds its brush from this value at paint time.
            /// </summary>
            public Color ItemColor { get; set; }

            public string Message { get; set; }

            SolidBrush SolidBrush { [UsedImplicitly] get; set; }

            /// <summary>
            /// Used both to draw and to measure this item. RefreshSize can replace it with the
            /// form's shared description font.
            /// </summary>
            internal Font LbFont;
            /// <summary>
            /// Kept so the lines split off by GetEnumList get the same style, for example italic
            /// headers staying italic.
            /// </summary>
            private readonly FontStyle _lbFontStyle;

            /// <summary>
            /// Ordinal comparison, so case matters and uppercase sorts before lowercase: "Zeta"
            /// comes before "alpha".
            /// </summary>
            public int CompareTo(DescriptionListBoxItem newOther) {
                return String.Compare(Message, newOther.Message, StringComparison.Ordinal);
            }

            /// <summary>
            /// Called just before GetEnumList, so wrapping is measured with this width and this
            /// font.
            /// </summary>
            public void RefreshSize(int witdh, Font lbFont) {
                _witdh = witdh;
                LbFont = lbFont;
            }

            /// <summary>
            /// The wrap width is _witdh minus the width of five underscores in LbFont, for example
            /// 500 - 30 = 470 pixels. Each wrapped line becomes a new item with the same color and
            /// style and a fresh font at the current Fontscale. The item itself is not part of the
            /// returned list.
            /// </summary>
            public IEnumerable<DescriptionListBoxItem> GetEnumList() {
                if (_witdh == 0) {
                    throw new Exception("Cannot display description when with is not set!");
                }
                Size addWidth = TextRenderer.MeasureText( "_____", LbFont);
                IEnumerable<string> enumerable = Utils.WrapTextList(Message, _witdh - addWidth.Width, LbFont);
                List<DescriptionListBoxItem> xDescriptionListBoxItems = new List<DescriptionListBoxItem>();
                foreach (string lineText in enumerable) {
                    xDescriptionListBoxItems.Add(new DescriptionListBoxItem(ItemColor, lineText, _lbFontStyle, Fontscale));
                }
                return xDescriptionListBoxItems;
            }
        }


        /// <summary>
        /// Unwrapped messages for the current view. ListBoxdescriptionClear replaces this list, and
        /// ListBoxdescriptionRefresh turns it into wrapped list box rows.
        /// </summary>
        private List<DescriptionListBoxItem> _listBoxDescriptionItems;

        /// <summary>
        /// Queues one message in regular style; nothing shows until ListBoxdescriptionRefresh runs.
        /// </summary>
        private void ListBoxDescriptionXAdd(Color color, string text) {
            _listBoxDescriptionItems.Add(new DescriptionListBoxItem(color, text, FontStyle.Regular, Fontscale));
        }
        /// <summary>
        /// Queues prebuilt items as they are, keeping their own color, style and icon.
        /// </summary>
        private void ListBoxDescriptionXAdd(List<DescriptionListBoxItem> descrItems) {
            foreach (DescriptionListBoxItem di in descrItems) {
                _listBoxDescriptionItems.Add(di);
            }
        }


        /// <summary>
        /// Resets both the pending messages and the visible rows. It also sets HorizontalExtent
        /// back to 0 so DrawItem can grow it again to the widest new line.
        /// </summary>
        private void ListBoxdescriptionClear() {
            _listBoxDescriptionItems = new List<DescriptionListBoxItem>();
            this.listBoxDescription.Items.Clear();
            this.listBoxDescription.HorizontalExtent = 0;
        }

        /// <summary>
        /// Gives every pending item the current pane width and the shared font, then appends each
        /// item's wrapped lines to the list box. It only appends, so the callers clear before
        /// adding, or the text would show twice.
        /// </summary>
        private void ListBoxdescriptionRefresh() {
            foreach (DescriptionListBoxItem di in _listBoxDescriptionItems) {
                di.RefreshSize(Program.AppConfig.DescriptionHorisontalExtent, _descrFont);
            }

            foreach (DescriptionListBoxItem xListBoxDescriptionItems in _listBoxDescriptionItems) {
                foreach (DescriptionListBoxItem descriptionListBoxItem in xListBoxDescriptionItems.GetEnumList()) {
                    listBoxDescription.Items.Add(descriptionListBoxItem);
                }
            }
        }

        /// <summary>
        /// Bold font used by NodeBounds to measure node text; created once in the constructor and
        /// released in Dispose.
        /// </summary>
        private readonly Font _tagFont;

        /// <summary>
        /// Install counters shared by all instances of the form. InitializeFolderTreeD1 replaces
        /// the instance, and SetProductListStatusTag resets it before each recount.
        /// </summary>
        private static InstallStatusSummary ins;

        /// <summary>
        /// Product and group headers both use black, while the per-application lines listed by
        /// Select all use blue.
        /// </summary>
        private readonly Color _productNodeColorInDescriptionHeader = Color.Black;
        private readonly Color _groupNodeColorInDescriptionHeader = Color.Black;
        private readonly Color _productNodeColorInDescription = Color.Blue;

        /// <summary>
        /// Shared font given to every item by ListBoxdescriptionRefresh, so wrapping is measured in
        /// one font whatever style an item has.
        /// </summary>
        private readonly Font _descrFont;


        /// <summary>
        /// Carries Ctrl-key state from KeyDown to KeyPress for the Ctrl+A shortcut.
        /// </summary>
        private readonly ControlKeyPressed _controlKeyPressed = new ControlKeyPressed();

        /// <summary>
        /// Horizontal DPI divided by 96, for example 1.25 at 120 DPI. It is static so the nested
        /// item class can read it, and the form constructor sets it.
        /// </summary>
        internal static float Fontscale;

        /// <summary>
        /// Designer container that owns imageList1 and the context menu; released in Dispose.
        /// </summary>
        private IContainer components;
        private PictureBox pictureBox1;
        private Button buttonBack;
        private Button buttonCancel;
        private Label StatusLabel;
        private Label labelDescription;
        private Button buttonClearAll;
        private ImageList imageList1;
        private Label labelApplicationsAndPackages;
        private PictureBox pictureBox2;
        public Label SelectProductDialogDescription;
        public FolderTreeD folderTreeD1;
        public Button buttonNext;
        public CheckBox checkBoxShowAllAvailableMelvenixSoftwareGroups;
        private Button buttonSelectAll;
        public ListBox listBoxDescription;
        private Button buttonShowPackageContents;
        private TextBox textBoxPackageInfo;
        private Button buttonShowIconAnnotations;
        private SplitContainer splitContainer1;
        private ContextMenuStrip contextMenuStripApplicationsSelections;
        private ToolStripMenuItem copyDescriptionToClipboardToolStripMenuItem;


        /// <summary>
        /// KeyDownCommon sets ControlKey when Ctrl goes down and, while it is set, records the next
        /// key's code in upper case. KeyPressCommon reads both fields and clears the flag.
        /// </summary>
        private class ControlKeyPressed {
            internal bool ControlKey;
            internal string Controlcharacter;
        }

        /// <summary>
        /// Fonts and Fontscale must exist before any description item is built, and the tree is
        /// built last, after the queue and the pane width are set.
        /// </summary>
        internal FormApplicationsSelections() {

            InitializeComponent();


            Utils.ConfigureFonts(this);
            Utils.ConfigureFont(this.labelApplicationsAndPackages, this);
            Utils.ConfigureFont(this.labelDescription, this);

            // The form's Graphics gives its DPI. At 96 DPI Fontscale is 1, so fonts stay at 8.25
            // pt.
            Graphics formG = this.CreateGraphics();
            Fontscale = formG.DpiX / 96;
            formG.Dispose();
            _descrFont = new Font("Microsoft Sans Serif", 8.25F / Fontscale, FontStyle.Regular, GraphicsUnit.Point, 0);
            _tagFont = new Font("Helvetica", 8.25F / Fontscale, FontStyle.Bold, GraphicsUnit.Point, 0);

            Program.JobsInQueueQ.Clear(true);
            // Set before any DescriptionListBoxItem exists, because each item's wrap-width field
            // reads this value when the item is created.
            Program.AppConfig.DescriptionHorisontalExtent = listBoxDescription.Width;
            _listBoxDescriptionItems = new List<DescriptionListBoxItem>();

            // A missing or empty package configuration hides the package date and the View package
            // contents button.
            if (Program.AppConfig.createdPackageConfiguarion == null || Program.AppConfig.createdPackageConfiguarion.IsEmpty) {
                this.textBoxPackageInfo.Visible = false;
                this.buttonShowPackageContents.Visible = false;
            } else {
                this.textBoxPackageInfo.Text = "Package creation date: " + Program.AppConfig.createdPackageConfiguarion.CreationDate.ToLongDateString();
                // Turns the contents button red when any included application is either not
                // flagged Release or is a D-version. Release builds that are not D-versions reach
                // the continue and leave the color alone.
                foreach (CreatedPackageConfiguration.includedProduct includedApplication in Program.AppConfig.createdPackageConfiguarion.packageContets.includedApplication) {
                    if (includedApplication.PackageStatus.HasFlag(CreatedPackageConfiguration.PkgStatusValue.Release)) {
                        if (!CreatedPackageConfiguration.GetSesamDorVversion(includedApplication.dorVversion).Equals(CreatedPackageConfiguration.SesamDorVversion.D_version)) {
                            continue;
                        }
                    }
                    this.buttonShowPackageContents.ForeColor = Color.Red;
                }


            }

            // InitializeFolderTreeD1 runs after the tree is built, since it may remove all of the
            // tree's nodes.
            GetProductGroupsTreeNodes();
            InitializeFolderTreeD1();
        }


        /// <summary>
        /// Loads the group names into configuration, rebuilds the tree and then recomputes the job
        /// queue from the new tree. The pane is cleared before and after, so it ends up empty.
        /// </summary>
        private void GetProductGroupsTreeNodes() {
            Program.AppConfig.GetAvailableMelvenixApplicationGroupNames(",", true);
            ListBoxdescriptionClear();

            folderTreeD1.InitializeTree();
            SaveAllSelectedApplicationsInJobsInQueue();
            ListBoxdescriptionClear();
        }

        /// <summary>
        /// When neither the show-all option is on nor any complete package is available, it empties
        /// the tree, disables Select all and Clear all, shows a red message naming the searched
        /// parent folder, and returns false. Otherwise it enables both buttons, recounts the
        /// install status, shows the general notes and returns true.
        /// </summary>
        private bool InitializeFolderTreeD1() {
            ListBoxdescriptionClear();
            if (!Program.AppConfig.ShowAllInstallingProductGroups && !Program.AppConfig.AnyCompletePackagesIsAvailable) {
                ListBoxDescriptionXAdd(Color.Red, $"Searched for MELVENIX applications in subfolders of:");
                // A null parent folder leaves only a tab on this line.
                ListBoxDescriptionXAdd(Color.Black, $"\t{Program.ExeDirParentFolderFullName?.ToString()}");
                ListBoxDescriptionXAdd(Color.Red, $"Result: Found no complete set of applications for any MELVENIX package!");

                FolderTreeD.RemoveNodes(folderTreeD1.Nodes);
                this.buttonSelectAll.Enabled = false;
                this.buttonClearAll.Enabled = false;
                this.ListBoxdescriptionRefresh();
                return false;
            }
            this.buttonSelectAll.Enabled = true;
            this.buttonClearAll.Enabled = true;
            ins = new InstallStatusSummary();
            SetProductListStatusTag();
            this.ListBoxdescriptionRefresh();
            return true;
        }

        /// <summary>
        /// Adds up installed and available counts over all package groups and counts the groups
        /// with at least one installed package. For example, groups with 2 and 0 installed give
        /// ProductsInstalled 2 and ProductNamesNoOf 1. It then queues one note, whose extra
        /// paragraphs depend on the destination-folder option and on a 64-bit OS, followed by a
        /// blank spacer line.
        /// </summary>
        private void SetProductListStatusTag() {
            ins.ResetCounters();
            foreach (InstallPackages installedPackageGroup in Program.AppConfig.MelvenixInstPkgs) {
                ins.ProductsInstalled += installedPackageGroup.InstalledPackages.Count;
                ins.ProductsAvailableOnThisMedia += installedPackageGroup.InstnewPackage.Count;

                if (installedPackageGroup.InstalledPackages.Count > 0) {
                    ins.ProductNamesNoOf += 1;
                }
            }
            string s = "You can install more than one version of the individual applications on your computer.\nThe applications will be stored in separate folders.\n\n" +
                       "Run 'Application Version Manager' to set the versions you would like to use as default.";

            if (!Program.AppConfig.ShowLicenseConfigAndDestFolders) {
                s +=
                    "\n\nIf you want to uninstall applications, press <Back button and choose \"Select applications to uninstall\" in the maintenance dialog.";
            }

            if (Environment.Is64BitOperatingSystem) {
                s +=
                    "\n\nFor applications created for both 64 and 32-bit platform, only the 64-bit versions are selected when you check one application group or use button \"Select All\"";
            }

            ListBoxDescriptionXAdd(Color.Black, s);
            ListBoxDescriptionXAdd(Color.Black, " ");
        }


        private void buttonCancel_Click(object sender, EventArgs e) {
            Close();
        }
        /// <summary>
        /// Rebuilds the shared queue from the checked tree nodes and shows its size on the status
        /// label: 0 disables Next, 1 uses the singular text and 3 uses the plural one. It also
        /// marks the initial selections in Program.CommandArguments as used.
        /// </summary>
        internal void SaveAllSelectedApplicationsInJobsInQueue() {
            Program.JobsInQueueQ.Clear(true);
            FolderTreeD.AddSelectedApplicationsToJobsQueue(folderTreeD1.Nodes);

            int jobsInQueueQCount = Program.JobsInQueueQ.Count();
            switch (Program.JobsInQueueQ.Count())
                {
                case 0:
                    StatusLabel.Text = "Status: No application is selected for install/upgrade";
                    buttonNext.Enabled = false;
                    break;
                case 1:
                    StatusLabel.Text = $"Status: {jobsInQueueQCount} application is selected for install/upgrade";
                    this.buttonNext.Enabled = true;
                    break;
                default:
                    StatusLabel.Text = $"Status: {jobsInQueueQCount} applications are selected for install/upgrade";
                    this.buttonNext.Enabled = true;
                    break;
            }
            Program.CommandArguments.bInitialSelectionsUsed = true;
        }

        /// <summary>
        /// Saves the window location, then goes back to the destination folder dialog when license,
        /// config and folder pages are shown, and to the maintenance choice otherwise.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e) {
            Program.CurrentDialogPosition = Location;

            if (Program.AppConfig.ShowLicenseConfigAndDestFolders) {
                Program.NextDlg = Program.NextDialog.DestinationFolder;
            }
            else {
                Program.NextDlg = Program.NextDialog.MaintenanceSelection;
            }
            Close();
        }

        /// <summary>
        /// Rebuilds the tree view and sets states on all nodes in two passes before saving the
        /// queue. It then lists every queued application in blue under a header; with nothing
        /// queued, only the "no application" line appears.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e) {

            // InitializeFolderTreeD1 fills the pane, and the clear right after removes that text
            // so only the selection list shows.
            InitializeFolderTreeD1();
            ListBoxdescriptionClear();

            FolderTreeD.SetNewStateOnSubNodes(folderTreeD1.Nodes, true, false, false);
            FolderTreeD.SetNewStateOnSubNodes(folderTreeD1.Nodes, true, true, true);

            SaveAllSelectedApplicationsInJobsInQueue();

            if (Program.JobsInQueueQ.Count() == 0) {
                this.ListBoxDescriptionXAdd(Color.Black, "No application is selected for install/upgrade.");
            }
            else {
                this.ListBoxDescriptionXAdd(Color.Black, "Selected all available applications for installation\\upgrade:");
            }

            foreach (Utils.JobInQueue SelectedJob in Program.JobsInQueueQ.Jobs) {
                ListBoxDescriptionXAdd(this._productNodeColorInDescription, "\t-" + SelectedJob.ProductNameInThisSetup);
            }
            this.ListBoxdescriptionRefresh();
        }

        /// <summary>
        /// Resets the initial-selections flag, rebuilds the tree and passes false as the new state
        /// for all nodes. It then saves the queue, rebuilds the tree view and shows a single "no
        /// application" line.
        /// </summary>
        private void buttonClearAll_Click(object sender, EventArgs e) {
            Program.CommandArguments.bInitialSelectionsUsed = false;
            GetProductGroupsTreeNodes();
            FolderTreeD.SetNewStateOnSubNodes(folderTreeD1.Nodes, true, false, false);
            SaveAllSelectedApplicationsInJobsInQueue();
            InitializeFolderTreeD1();
            ListBoxdescriptionClear();
            ListBoxDescriptionXAdd(Color.Black, "No application is selected for install/upgrade.");
            ListBoxdescriptionRefresh();
        }

        /// <summary>
        /// On load, calls Program.GetAllSelectedApplicationsFromJobsInQueue, then rebuilds the
        /// queue and the status label from the tree.
        /// </summary>
        private void treeViewProductList_Load(object sender, EventArgs e) {
            Program.GetAllSelectedApplicationsFromJobsInQueue();
            SaveAllSelectedApplicationsInJobsInQueue();
        }

        /// <summary>
        /// Saves the queue once more so the install step gets the tree's final state.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e) {
            SaveAllSelectedApplicationsInJobsInQueue();
            Program.NextDlg = Program.NextDialog.RunInstall;
            Program.CurrentDialogPosition = Location;
            Close();
        }

        /// <summary>
        /// Selecting a product shows its details and refreshes its icon; selecting a group shows
        /// the group listing.
        /// </summary>
        private void folderTreeD1_AfterSelect(object sender, TreeViewEventArgs e) {
            if (e.Node is ProductNode tnSelected) {
                UpdateProductNodeDescription(tnSelected);

                tnSelected.refreshIcon();
            }

            if (e.Node is ProductGroupNode) {
                UpdateProductGroupDescription();
            }
        }

        /// <summary>
        /// Lists a group: first its italic description and a blank line if it has one, then the
        /// sorted, de-duplicated lines of every product beneath it. Next come, in red, other
        /// products in the package that match the test below, and a final blank line. It returns
        /// early unless the tree's selected node is a group.
        /// </summary>
        private void UpdateProductGroupDescription() {
            if (folderTreeD1.SelectedNode == null) {
                return;
            }
            if (!(folderTreeD1.SelectedNode is ProductGroupNode productGroupNode)) {
                return;
            }

            ListBoxdescriptionClear();


            if (productGroupNode.ProductGroupDescription.Length > 0) {
                this._listBoxDescriptionItems.Add(new DescriptionListBoxItem(this._groupNodeColorInDescriptionHeader,
                    productGroupNode.ProductGroupDescription, FontStyle.Italic, Fontscale));
                ListBoxDescriptionXAdd(Color.Black, "");
            }


            ListBoxDescriptionXAdd(Color.Black, "Applications in group:");

            List<DescriptionListBoxItem> thisDescriptionList = new List<DescriptionListBoxItem>();
            GetProductDescriptions(productGroupNode, thisDescriptionList);
            // Sort uses CompareTo, which orders the lines ordinally by message.
            thisDescriptionList.Sort();

            foreach (DescriptionListBoxItem line in thisDescriptionList) {
                ListBoxDescriptionXAdd(new List<DescriptionListBoxItem> { line });
            }
            productGroupNode.RefreshIcon();
            var missingInstallPackages = new List<string>();
            foreach (ProductNode x in productGroupNode.OtherProductsIncludedInPackage) {
                // && binds tighter than ||. A product is listed when it is unchecked and either
                // installable with no newer version installed, or has a non-empty install file
                // condition that is not met.
                if (!x.info.ANewerVersionIsInstalled
                    && x.info.ProductCanBeInstalled()
                    && !x.Info.NodeProp.Checked
                    || (!string.IsNullOrEmpty(x.InstallPackagesInfo.InstallFileCondition)
                        && !x.InstallPackagesInfo.InstallFileConditionState
                        && !x.Info.NodeProp.Checked)
                    
                    )
                {
                    IEnumerable<DescriptionListBoxItem> productLines = x.getProductNameAndInstallStatusInCurrentSetupFolder(true);
                    foreach (DescriptionListBoxItem descriptionListBoxItem in productLines) {
                        // Recolored before queueing; DrawItem reads the color when it paints.
                        descriptionListBoxItem.ItemColor = Color.Red;
                        ListBoxDescriptionXAdd(new List<DescriptionListBoxItem> { descriptionListBoxItem });
                    }
                }
            }

            ListBoxDescriptionXAdd(Color.Red, "");
            foreach (string line in missingInstallPackages) {
                ListBoxDescriptionXAdd(Color.Black, line);
            }

            this.ListBoxdescriptionRefresh();
        }

        /// <summary>
        /// Walks a group recursively and collects each product's status lines. A line whose message
        /// equals one already collected is skipped, so a product under two subgroups appears once.
        /// Nodes whose type is exactly ProductNode are read, and any other node is treated as a
        /// subgroup and walked.
        /// </summary>
        private static void GetProductDescriptions(ProductGroupNode pn, List<DescriptionListBoxItem> thisDescriptionList) {
            if (thisDescriptionList == null) {
                thisDescriptionList = new List<DescriptionListBoxItem>();
            }

            foreach (TreeNode node in pn.Nodes) {
                if (node.GetType() == typeof(ProductNode))
                {
                    IEnumerable<DescriptionListBoxItem> tList = ((ProductNode)node).getProductNameAndInstallStatusInCurrentSetupFolder(true);
                    foreach (DescriptionListBoxItem line in tList)
                    {
                        DescriptionListBoxItem existingLine = thisDescriptionList.Find(o => o.Message.Equals(line.Message));
                        if (existingLine == null)
                        {
                            thisDescriptionList.Add(line);
                        }
                    }
                }
                else {
                    GetProductDescriptions((ProductGroupNode)node, thisDescriptionList);
                }
            }
        }

        /// <summary>
        /// Shows one product: its description as an italic header with a trailing line break, and a
        /// "Contained in this installation" header only when the product is in the setup folder.
        /// Then come its status lines and, when a version is installed, a blank line and the
        /// installed versions.
        /// </summary>
        private void UpdateProductNodeDescription(ProductNode pn) {
            ListBoxdescriptionClear();

            if (!string.IsNullOrEmpty(pn.Info.ProductDescription)) {
                List<DescriptionListBoxItem> di = new List<DescriptionListBoxItem>();

                di.Add(new DescriptionListBoxItem(_productNodeColorInDescriptionHeader, pn.Info.ProductDescription + "\n", FontStyle.Italic, Fontscale));
                ListBoxDescriptionXAdd(di);
            }


            if (pn.Info.NodeProp.ProductIsAvailableInSetupFolder) {
                ListBoxDescriptionXAdd(_productNodeColorInDescriptionHeader, "Contained in this installation:");
            }
            ListBoxDescriptionXAdd(pn.getProductNameAndInstallStatusInCurrentSetupFolder(false));
            if (pn.info.OneVersionIsInstalled) {
                ListBoxDescriptionXAdd(_productNodeColorInDescriptionHeader, "");
                ListBoxDescriptionXAdd(_productNodeColorInDescriptionHeader, "Installed versions on this computer:");
                ListBoxDescriptionXAdd(pn.getProductInstalledOnThiscomputer());
            }
            this.ListBoxdescriptionRefresh();
        }


        private void folderTreeD1_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
        }

        /// <summary>
        /// Space toggles the selected node, then the whole tree's states are reapplied with all
        /// three flags false.
        /// </summary>
        private void folderTreeD1_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar.Equals(' ') && folderTreeD1.SelectedNode != null) {
                UpdateNodeState(folderTreeD1.SelectedNode, true);
                FolderTreeD.SetNewStateOnSubNodes(folderTreeD1.Nodes, false, false, false);
            }
        }

        /// <summary>
        /// Selects the clicked node, then treats a click within the 16 pixels left of the node text
        /// as a toggle. With Bounds.X 40, a click at 30 toggles, a click at 50 only reapplies the
        /// tree states, and a click at 20 does nothing.
        /// </summary>
        private void folderTreeD1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
            TreeNode tn = folderTreeD1.GetNodeAt(e.X, e.Y);
            folderTreeD1.SelectedNode = tn;

            if (e.X >= e.Node.Bounds.X - 16) {
                if (e.X < e.Node.Bounds.X) {
                    UpdateNodeState(e.Node, true);
                }
                FolderTreeD.SetNewStateOnSubNodes(folderTreeD1.Nodes, false, false, true);
            }
        }

        /// <summary>
        /// With changeNodeState true the node's check is flipped; otherwise its current value is
        /// applied again. Products update their own state and description, while groups set their
        /// state, push it to all child nodes, refresh their icon and list the group. The queue is
        /// rebuilt last in both cases so it matches the tree.
        /// </summary>
        private void UpdateNodeState(TreeNode tNode, bool changeNodeState) {
            if (tNode is ProductNode productNode) {
                productNode.SetNewProductNodeState(changeNodeState ? !productNode.info.Checked : productNode.info.Checked, false);
                UpdateProductNodeDescription(productNode);
            }


            if (tNode is ProductGroupNode productGroupNode) {
                // ReSharper disable once RedundantAssignment
                bool newCheckedState = false;
                if (changeNodeState) {
                    newCheckedState = !productGroupNode._checked;
                }
                else {
                    newCheckedState = productGroupNode._checked;
                }
                productGroupNode.SetProductGroupNodeState(newCheckedState);
                FolderTreeD.SetNewStateOnSubNodes(productGroupNode.Nodes, changeNodeState, newCheckedState, true);
                productGroupNode.RefreshIcon();
                UpdateProductGroupDescription();
            }
            SaveAllSelectedApplicationsInJobsInQueue();
        }

        /// <summary>
        /// Paints one row: the background, an optional icon, the text with tabs shown as two
        /// spaces, and the focus box. With a 16-pixel icon, the icon is drawn at X + 16 and the
        /// text at X + 32. It then measures the whole message and widens HorizontalExtent when the
        /// line is wider, so the scroll bar covers the widest row painted so far.
        /// </summary>
        private void listBoxDescription_DrawItem(object sender, DrawItemEventArgs e) {
            // An index of -1 means there is no item to draw.
            if (e.Index == -1) {
                return;
            }
            if (listBoxDescription.Items[e.Index] is DescriptionListBoxItem item) {
                using (var brush = new SolidBrush(item.ItemColor)) {
                    e.DrawBackground();
                    Rectangle bounds = e.Bounds;
                    if (item.ItemIcon != null) {
                        bounds.X += item.ItemIcon.Width;
                        e.Graphics.DrawImageUnscaled(item.ItemIcon, bounds);
                        bounds.X += item.ItemIcon.Width;
                    }
                    e.Graphics.DrawString(item.Message.Replace("\t", "  "), item.LbFont, brush, bounds,
                        StringFormat.GenericTypographic);
                    e.DrawFocusRectangle();

                    // Falls back to the sender's font when the item has none.
                    Font fontToUse = item.LbFont ?? new Font(((TreeView)sender).Font, FontStyle.Regular);
                    int textSize = (int) (e.Graphics.MeasureString(item.Message, fontToUse)).Width + bounds.X;
                    if (listBoxDescription.HorizontalExtent < textSize) {
                        listBoxDescription.HorizontalExtent = textSize;
                    }
                }
            }
        }

        private void folderTreeD1_MouseMove(object sender, MouseEventArgs e) {
        }




        /// <summary>
        /// Draws a node's text over a background box: dark blue for a selected group, blue for a
        /// selected product and white otherwise. The font is 8.25 pt divided by the graphics DPI
        /// factor, and the measured width is multiplied by Fontscale to size the box, so 100 pixels
        /// at scale 1.25 gives 125.
        /// </summary>
        private void folderTreeD1_DrawNode(object sender, DrawTreeNodeEventArgs e) {
            Rectangle r = e.Node.Bounds;
            // A node with zero height has nothing to paint.
            if (r.Bottom == 0) {
                r = e.Node.Bounds;
                if (r.Height == 0) {
                    return;
                }
            }
            Color Col;
            Brush Brsh;
            if ((e.State & TreeNodeStates.Selected) != 0) {
                if (e.Node is ProductGroupNode) {
                    Brsh = Brushes.DarkBlue;
                }
                else {
            Brsh = Brushes.Blue;
                }
                Col = Color.FromKnownColor(KnownColor.HighlightText);
            }
            else {
                Brsh = Brushes.White;
                Col = Color.Black;
            }

            float formGraphicsDpiFactor = e.Graphics.DpiX / 96;
            // A new font is created on every draw call and disposed at its end.
            var textFont = new Font("Microsoft Sans Serif", 8.25F / formGraphicsDpiFactor, FontStyle.Regular, GraphicsUnit.Point, 0);
            SizeF stringSize = e.Graphics.MeasureString(e.Node.Text, textFont);
            var newRect = e.Node.Bounds;
            newRect.Width = (int)(stringSize.Width * Fontscale);


            // Products, and groups without an icon, get text only. A group with an icon gets the
            // icon in a square as tall as the node, inset 2 pixels on each side, and its text box
            // moves 20 pixels right.
            if (e.Node is ProductNode || ((ProductGroupNode)e.Node).ProductGroupIcon == null) {
                e.Graphics.FillRectangle(Brsh, Rectangle.Inflate(newRect, 0, 0));
                TextRenderer.DrawText(e.Graphics, e.Node.Text, textFont, newRect, Col);
            }
            else {
                Rectangle rectangle = newRect;
                rectangle.Width = rectangle.Height;
                rectangle.Inflate(-2, -2);

                newRect.X += 20;

                e.Graphics.FillRectangle(Brsh, Rectangle.Inflate(newRect, 0, 0));
                TextRenderer.DrawText(e.Graphics, e.Node.Text, textFont, Rectangle.Inflate(newRect, 0, 0), Col);

                e.Graphics.DrawIcon(((ProductGroupNode)e.Node).ProductGroupIcon, rectangle);
            }
            textFont.Dispose();
        }


        /// <summary>
        /// Widens a node's bounds by its bold text width plus 6 and keeps the left edge, because
        /// the offset and the inflate each use half. A width of 66 moves the box 33 right and then
        /// grows it 33 on each side, leaving X unchanged and adding 66 to Width. An odd width loses
        /// a pixel to integer division.
        /// </summary>
        private Rectangle NodeBounds(TreeNode node) {
            Rectangle bounds = node.Bounds;
            Graphics foGraphics = folderTreeD1.CreateGraphics();
            var tagWidth = (int) foGraphics.MeasureString(node.Text, _tagFont).Width + 6;
            bounds.Offset(tagWidth / 2, 0);
            bounds = Rectangle.Inflate(bounds, tagWidth / 2, 0);
            foGraphics.Dispose();
            return bounds;
        }

        /// <summary>
        /// Switches between showing all groups and only complete ones. It resets the initial
        /// selections, rebuilds the tree, rebuilds the queue from the new tree and explains the
        /// current view.
        /// </summary>
        private void checkBoxShowAllAvailableMelvenixSoftwareApplications_CheckedChanged(object sender, EventArgs e) {
            Program.CommandArguments.bInitialSelectionsUsed = false;
            Program.AppConfig.ShowAllInstallingProductGroups = checkBoxShowAllAvailableMelvenixSoftwareGroups.Checked;
            folderTreeD1.InitializeTree();
            ListBoxdescriptionClear();
            SaveAllSelectedApplicationsInJobsInQueue();
            if (Program.AppConfig.ShowAllInstallingProductGroups) {
                ListBoxDescriptionXAdd(Color.Black, "In the tree view on left side, all application packages that contains installed applications, or contains applications available for installation are shown.");
            }
            else {
                ListBoxDescriptionXAdd(Color.Black, "In the tree view on left side, only application packages available for installation are shown (complete packages, that contains all applications).");
            }
            this.ListBoxdescriptionRefresh();
        }

        /// <summary>
        /// Lists the package contents under a header with the installer's file version, the package
        /// name and the creation date. Line colors are violet for D-versions with their status,
        /// blue for Release builds with no suffix, dark goldenrod for InAcceptance or
        /// NoMatchForSearchCriteria, and red with status for all others. The constructor hides this
        /// button unless a non-empty package configuration exists.
        /// </summary>
        private void buttonShowPackageContents_Click(object sender, EventArgs e) {
            this.ListBoxdescriptionClear();
            var descriptionListBoxItems = new List<DescriptionListBoxItem>();
            descriptionListBoxItems.Add(new DescriptionListBoxItem(_productNodeColorInDescriptionHeader
                , "Using MELVENIX - Software Installer version: "
                + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion
                + "\nPackage: '" + Program.AppConfig.createdPackageConfiguarion.packageContets.packageName + "'"
                + "\nwas created: " + Program.AppConfig.createdPackageConfiguarion.CreationDate.ToLongDateString() + ", containing these applications:"
                , FontStyle.Regular, Fontscale));
            ListBoxDescriptionXAdd(descriptionListBoxItems);
            foreach (CreatedPackageConfiguration.includedProduct includedApplication in Program.AppConfig.createdPackageConfiguarion.packageContets.includedApplication) {
                Color lineColor;
                string versionProperty = "";
                if (CreatedPackageConfiguration.GetSesamDorVversion(includedApplication.dorVversion).Equals(CreatedPackageConfiguration.SesamDorVversion.D_version)) {
                    lineColor = Color.Violet;
                    versionProperty = ", D-version";
                    versionProperty += " (" + includedApplication.PackageStatusToString() + ")";

                }
                else if (includedApplication.PackageStatus.HasFlag(CreatedPackageConfiguration.PkgStatusValue.Release)) {
                    lineColor = Color.Blue;
                }
                else {
                    if ((includedApplication.PackageStatus & (CreatedPackageConfiguration.PkgStatusValue.InAcceptance | CreatedPackageConfiguration.PkgStatusValue.NoMatchForSearchCriteria)) != 0) {
                        lineColor = Color.DarkGoldenrod;
                    }
                    else {
                        lineColor = Color.Red;
                    }
                    versionProperty = versionProperty + " (" + includedApplication.PackageStatusToString() + ")";
                }

                ListBoxDescriptionXAdd(lineColor,
                    "\t" + includedApplication.productName + ", " + includedApplication.productVersion + versionProperty);
            }
            this.ListBoxdescriptionRefresh();
        }

        private void FormApplicationsSelections_KeyPress(object sender, KeyPressEventArgs e) {
            KeyPressCommon(e);
        }

        private void FormApplicationsSelections_KeyDown(object sender, KeyEventArgs e) {
            KeyDownCommon(e);
        }

        /// <summary>
        /// Forwarded so the Ctrl+A shortcut also works while Select all has focus.
        /// </summary>
        private void buttonSelectAll_KeyDown(object sender, KeyEventArgs e) {
            KeyDownCommon(e);
        }

        // ReSharper disable once InconsistentNaming
        private void KeyDownCommon(KeyEventArgs e) {
            if (_controlKeyPressed.ControlKey) {
                _controlKeyPressed.Controlcharacter = e.KeyCode.ToString().ToUpper();
            }
            if (e.KeyCode.Equals(Keys.ControlKey)) {
                _controlKeyPressed.ControlKey = true;
            }
        }

        private void buttonSelectAll_KeyPress(object sender, KeyPressEventArgs e) {
            KeyPressCommon(e);
        }
        // ReSharper disable once InconsistentNaming
        private void KeyPressCommon(KeyPressEventArgs e) {
            if (_controlKeyPressed.ControlKey) {
                if (_controlKeyPressed.Controlcharacter.Equals("A")) {
                    Program.AppConfig.ShowAllInstallingProductGroups =
                        !Program.AppConfig.ShowAllInstallingProductGroups;
                    GetProductGroupsTreeNodes();
                }
                e.Handled = true;
                _controlKeyPressed.ControlKey = false;
            }
        }

        /// <summary>
        /// Writes the icon legend straight into the list box, bypassing the pending list. Its lines
        /// are not wrapped, and the next ListBoxdescriptionClear removes them. Each enum value
        /// appears in the product or group section only if that section's in-use list contains its
        /// integer value.
        /// </summary>
        private void buttonShowIconAnnotations_Click(object sender, EventArgs e) {
            listBoxDescription.Items.Clear();

            listBoxDescription.Items.Add(new DescriptionListBoxItem(Color.Blue, "Application nodes icons descriptions:", FontStyle.Italic, Fontscale));
            foreach (NodeiconIndex nodeIndex in (NodeiconIndex[]) Enum.GetValues(typeof (NodeiconIndex))) {
                AddIconDescriptionLine(nodeIndex, GetIconDescription(nodeIndex, true), ProductNode.StatusProductsIconsInUse.Contains((int)nodeIndex));
            }
            listBoxDescription.Items.Add(new DescriptionListBoxItem(Color.Blue, "", FontStyle.Italic, Fontscale));
            listBoxDescription.Items.Add(new DescriptionListBoxItem(Color.Blue, "Application group nodes icons descriptions:", FontStyle.Italic, Fontscale));
            foreach (NodeiconIndex nodeIndex in (NodeiconIndex[])Enum.GetValues(typeof(NodeiconIndex))) {
                AddIconDescriptionLine(nodeIndex, GetIconDescription(nodeIndex, false), ProductGroupNode.StatusGroupIconsInUse.Contains((int) nodeIndex));
            }
        }
        /// <summary>
        /// Product and group nodes get different texts for the same icon; a value without a text
        /// gives an empty string.
        /// </summary>
        private static string GetIconDescription(NodeiconIndex nodeIndex, bool iSproductNode) {
            if (iSproductNode) {
                switch (nodeIndex) {
                    case NodeiconIndex.Unchecked:
                        return "The application is not installed and is not checked for installation";
                    case NodeiconIndex.CheckedBlack:
                        return "The application is checked for installation";
                    case NodeiconIndex.Disabled:
                        return "Setup files do not exist";
                    case NodeiconIndex.CheckPartly:
                        return "A version of this application is installed, the available version is not checked for installation";
                    case NodeiconIndex.CheckedBlue:
                        return "The application in the setup folder is installed";
                    case NodeiconIndex.CheckedBlueViolet:
                        return "A newer version of the application is installed";
                    case NodeiconIndex.CheckedBluePartly:
                        return "An upgrade for existing version is available, not checked for installation";
                    case NodeiconIndex.CheckedBluePartlyRed:
                        return "This application is installed, setup files do not exist";
                    case NodeiconIndex.UncheckedRed:
                        return "This application is not installed and setup files do not exist";
                    case NodeiconIndex.CheckedRed:
                        return "This application is installed, setup files do not exist";
                    default:
                        return "";
                }
            }
            switch (nodeIndex) {
                case NodeiconIndex.Unchecked:
                    return "No application in group is installed or selected for installation";
                case NodeiconIndex.CheckedBlack:
                    return "All available applications in group are selected for installation";
                case NodeiconIndex.CheckPartly:
                    return "At least one application (but not all available) in group is selected for installation";
                case NodeiconIndex.CheckedBlue:
                    return "All applications in group are installed";
                case NodeiconIndex.CheckedBluePartly:
                    return "All applications in group are installed, but not all applications are available in setup folder";
                case NodeiconIndex.UncheckPartly:
                    return "At least one application in group is installed, but none is checked for installation";
                case NodeiconIndex.UncheckPartlyRed:
                    return "At least one application in group is installed, some applications in group are not available for installation";
                case NodeiconIndex.CheckedBluePartlyRed:
                    return "All applications are installed, no application is selected, setup files for some applications are not available";
                case NodeiconIndex.UncheckedRed:
                    return "No application in group is installed and some setup files for this group are missing";
                case NodeiconIndex.CheckedRed:
                    return "At least one application is selected for installation, setup files for at least one application in group is missing";
                case NodeiconIndex.CheckPartlyRed:
                    return "At least one application in group is installed and setup files for some applications are missing";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Skips icons that are not in use. The image is taken from imageList1 at the enum's
        /// integer value, so the enum values and the image list order must match.
        /// </summary>
        private void AddIconDescriptionLine(NodeiconIndex nodeIdx, string iconDescription, bool iconInUse) {
            var fontStyle = FontStyle.Regular;
            if (!iconInUse)
            {
                return;
            }
            var i = new DescriptionListBoxItem(Color.Black, iconDescription, fontStyle, Fontscale) { ItemIcon = imageList1.Images[(int)nodeIdx] };
            listBoxDescription.Items.Add(i);
        }

        /// <summary>
        /// Makes every menu item visible each time the menu opens.
        /// </summary>
        private void contextMenuStripApplicationsSelections_Opening(object sender, CancelEventArgs e) {
            foreach (var o in this.contextMenuStripApplicationsSelections.Items) {
                if (o is ToolStripItem item) item.Visible = true;
            }
            this.contextMenuStripApplicationsSelections.Visible = true;
        }

        /// <summary>
        /// Copies each row's message followed by CRLF, so wrapped rows come out as separate lines.
        /// An empty pane leaves the clipboard unchanged.
        /// </summary>
        private void contextMenuStripApplicationsSelections_Click(object sender, EventArgs e) {
            string cpClip = "";
            foreach (var o in this.listBoxDescription.Items) {
                if (o is DescriptionListBoxItem item) cpClip += item.Message + "\r\n";
            }
            if (cpClip.Length > 0) {
                Clipboard.SetText( cpClip );
            }
        }

        private void textBoxPackageInfo_TextChanged(object sender, EventArgs e) {

        }

        /// <summary>
        /// Releases the designer components and the two fonts made in the constructor before the
        /// base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
                _tagFont.Dispose();
                _descrFont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: creates the controls, wires their events and turns on owner drawing for
        /// the tree (text only) and the list box (variable height). That routes painting to
        /// folderTreeD1_DrawNode and listBoxDescription_DrawItem.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormApplicationsSelections));
            this.SelectProductDialogDescription = new Label();
            this.buttonBack = new Button();
            this.buttonCancel = new Button();
            this.buttonNext = new Button();
            this.StatusLabel = new Label();
            this.imageList1 = new ImageList(this.components);
            this.labelDescription = new Label();
            this.buttonClearAll = new Button();
            this.labelApplicationsAndPackages = new Label();
            this.pictureBox2 = new PictureBox();
            this.pictureBox1 = new PictureBox();
            this.listBoxDescription = new ListBox();
            this.contextMenuStripApplicationsSelections = new ContextMenuStrip(this.components);
            this.copyDescriptionToClipboardToolStripMenuItem = new ToolStripMenuItem();
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups = new CheckBox();
            this.buttonSelectAll = new Button();
            this.buttonShowPackageContents = new Button();
            this.textBoxPackageInfo = new TextBox();
            this.buttonShowIconAnnotations = new Button();
            this.splitContainer1 = new SplitContainer();
            this.folderTreeD1 = new FolderTreeD();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStripApplicationsSelections.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((ISupportInitialize)(this.folderTreeD1)).BeginInit();
            this.SuspendLayout();
            // 
            // SelectProductDialogDescription
            // 
            this.SelectProductDialogDescription.BackColor = SystemColors.Window;
            this.SelectProductDialogDescription.Font = new Font("Verdana", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.SelectProductDialogDescription.ForeColor = SystemColors.ControlText;
            this.SelectProductDialogDescription.Location = new Point(3, 28);
            this.SelectProductDialogDescription.Margin = new Padding(4, 0, 4, 0);
            this.SelectProductDialogDescription.Name = "SelectProductDialogDescription";
            this.SelectProductDialogDescription.Size = new Size(606, 25);
            this.SelectProductDialogDescription.TabIndex = 5;
            this.SelectProductDialogDescription.Text = "Select the MELVENIX applications that you want to install.";
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonBack.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonBack.Location = new Point(669, 439);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new Size(82, 28);
            this.buttonBack.TabIndex = 6;
            this.buttonBack.Text = "< Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonCancel.Location = new Point(839, 439);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(82, 28);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonNext.Enabled = false;
            this.buttonNext.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonNext.Location = new Point(754, 439);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(82, 28);
            this.buttonNext.TabIndex = 1;
            this.buttonNext.Text = "Next >";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            // 
            // StatusLabel
            // 
            this.StatusLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.StatusLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.StatusLabel.Location = new Point(8, 375);
            this.StatusLabel.Margin = new Padding(4, 0, 4, 0);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new Size(913, 25);
            this.StatusLabel.TabIndex = 10;
            this.StatusLabel.Text = "Status:";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "ucheck16x16.ico");
            this.imageList1.Images.SetKeyName(1, "check16x16.ico");
            this.imageList1.Images.SetKeyName(2, "Disable-1.ico");
            this.imageList1.Images.SetKeyName(3, "check16x16-partly.ico");
            this.imageList1.Images.SetKeyName(4, "checked darkblue.ico");
            this.imageList1.Images.SetKeyName(5, "ucheck-Warn.ico");
            this.imageList1.Images.SetKeyName(6, "check16x16-Warn.ico");
            this.imageList1.Images.SetKeyName(7, "check-partly-Warn.ico");
            this.imageList1.Images.SetKeyName(8, "checked darkblue -partly.ico");
            this.imageList1.Images.SetKeyName(9, "uncheck16x16-partly.ico");
            this.imageList1.Images.SetKeyName(10, "checked darkblue -partly-Warn.ico");
            this.imageList1.Images.SetKeyName(11, "checked darkblue -Warn.ico");
            this.imageList1.Images.SetKeyName(12, "checked green-partly.ico");
            this.imageList1.Images.SetKeyName(13, "uncheck partly - warning.ico");
            this.imageList1.Images.SetKeyName(14, "checked blueviolet.ico");
            // 
            // labelDescription
            // 
            this.labelDescription.Dock = DockStyle.Fill;
            this.labelDescription.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelDescription.Location = new Point(0, 0);
            this.labelDescription.Margin = new Padding(4, 0, 4, 0);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new Size(596, 280);
            this.labelDescription.TabIndex = 16;
            this.labelDescription.Text = "Description";
            // 
            // buttonClearAll
            // 
            this.buttonClearAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonClearAll.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonClearAll.Location = new Point(98, 403);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.Size = new Size(82, 28);
            this.buttonClearAll.TabIndex = 5;
            this.buttonClearAll.Text = "Clear all";
            this.buttonClearAll.UseVisualStyleBackColor = true;
            this.buttonClearAll.Click += new EventHandler(this.buttonClearAll_Click);
            // 
            // labelApplicationsAndPackages
            // 
            this.labelApplicationsAndPackages.Dock = DockStyle.Fill;
            this.labelApplicationsAndPackages.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.labelApplicationsAndPackages.Location = new Point(0, 0);
            this.labelApplicationsAndPackages.Margin = new Padding(4, 0, 4, 0);
            this.labelApplicationsAndPackages.Name = "labelApplicationsAndPackages";
            this.labelApplicationsAndPackages.Size = new Size(299, 280);
            this.labelApplicationsAndPackages.TabIndex = 19;
            this.labelApplicationsAndPackages.Text = "Applications and packages";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pictureBox2.Image = Resources.IsDialogBannerOBBEBEX;
            this.pictureBox2.Location = new Point(434, 0);
            this.pictureBox2.Margin = new Padding(4, 5, 4, 5);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new Size(490, 58);
            this.pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 21;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new Point(0, 0);
            this.pictureBox1.Margin = new Padding(4, 5, 4, 5);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(499, 58);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // listBoxDescription
            // 
            this.listBoxDescription.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listBoxDescription.ContextMenuStrip = this.contextMenuStripApplicationsSelections;
            this.listBoxDescription.DrawMode = DrawMode.OwnerDrawVariable;
            this.listBoxDescription.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.listBoxDescription.FormattingEnabled = true;
            this.listBoxDescription.HorizontalScrollbar = true;
            this.listBoxDescription.ItemHeight = 18;
            this.listBoxDescription.Location = new Point(3, 17);
            this.listBoxDescription.Margin = new Padding(4, 5, 4, 5);
            this.listBoxDescription.Name = "listBoxDescription";
            this.listBoxDescription.Size = new Size(593, 263);
            this.listBoxDescription.TabIndex = 23;
            this.listBoxDescription.DrawItem += new DrawItemEventHandler(this.listBoxDescription_DrawItem);
            // 
            // contextMenuStripApplicationsSelections
            // 
            this.contextMenuStripApplicationsSelections.ImageScalingSize = new Size(20, 20);
            this.contextMenuStripApplicationsSelections.Items.AddRange(new ToolStripItem[] {
                this.copyDescriptionToClipboardToolStripMenuItem});
            this.contextMenuStripApplicationsSelections.Name = "contextMenuStripApplicationsSelections";
            this.contextMenuStripApplicationsSelections.RenderMode = ToolStripRenderMode.System;
            this.contextMenuStripApplicationsSelections.ShowImageMargin = false;
            this.contextMenuStripApplicationsSelections.Size = new Size(223, 26);
            this.contextMenuStripApplicationsSelections.Opening += new CancelEventHandler(this.contextMenuStripApplicationsSelections_Opening);
            this.contextMenuStripApplicationsSelections.Click += new EventHandler(this.contextMenuStripApplicationsSelections_Click);
            // 
            // copyDescriptionToClipboardToolStripMenuItem
            // 
            this.copyDescriptionToClipboardToolStripMenuItem.Name = "copyDescriptionToClipboardToolStripMenuItem";
            this.copyDescriptionToClipboardToolStripMenuItem.ShowShortcutKeys = false;
            this.copyDescriptionToClipboardToolStripMenuItem.Size = new Size(222, 22);
            this.copyDescriptionToClipboardToolStripMenuItem.Text = "Copy description text to clipboard";
            // 
            // checkBoxShowAllAvailableMelvenixSoftwareGroups
            // 
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Location = new Point(189, 406);
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Margin = new Padding(4, 5, 4, 5);
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Name = "checkBoxShowAllAvailableMelvenixSoftwareGroups";
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Size = new Size(562, 25);
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.TabIndex = 25;
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.Text = "Display all available MELVENIX applications and packages on this computer";
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.UseVisualStyleBackColor = true;
            this.checkBoxShowAllAvailableMelvenixSoftwareGroups.CheckedChanged += new EventHandler(this.checkBoxShowAllAvailableMelvenixSoftwareApplications_CheckedChanged);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonSelectAll.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonSelectAll.Location = new Point(11, 403);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new Size(82, 28);
            this.buttonSelectAll.TabIndex = 4;
            this.buttonSelectAll.Text = "Select all";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new EventHandler(this.buttonSelectAll_Click);
            this.buttonSelectAll.KeyDown += new KeyEventHandler(this.buttonSelectAll_KeyDown);
            this.buttonSelectAll.KeyPress += new KeyPressEventHandler(this.buttonSelectAll_KeyPress);
            // 
            // buttonShowPackageContents
            // 
            this.buttonShowPackageContents.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.buttonShowPackageContents.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonShowPackageContents.Location = new Point(11, 439);
            this.buttonShowPackageContents.Name = "buttonShowPackageContents";
            this.buttonShowPackageContents.Size = new Size(188, 28);
            this.buttonShowPackageContents.TabIndex = 26;
            this.buttonShowPackageContents.Text = "View package contents";
            this.buttonShowPackageContents.UseVisualStyleBackColor = true;
            this.buttonShowPackageContents.Click += new EventHandler(this.buttonShowPackageContents_Click);
            // 
            // textBoxPackageInfo
            // 
            this.textBoxPackageInfo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxPackageInfo.BackColor = SystemColors.Control;
            this.textBoxPackageInfo.BorderStyle = BorderStyle.None;
            this.textBoxPackageInfo.Enabled = false;
            this.textBoxPackageInfo.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.textBoxPackageInfo.Location = new Point(209, 443);
            this.textBoxPackageInfo.Name = "textBoxPackageInfo";
            this.textBoxPackageInfo.Size = new Size(461, 14);
            this.textBoxPackageInfo.TabIndex = 27;
            this.textBoxPackageInfo.Text = "...";
            this.textBoxPackageInfo.TextChanged += new EventHandler(this.textBoxPackageInfo_TextChanged);
            // 
            // buttonShowIconAnnotations
            // 
            this.buttonShowIconAnnotations.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonShowIconAnnotations.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonShowIconAnnotations.Location = new Point(754, 403);
            this.buttonShowIconAnnotations.Name = "buttonShowIconAnnotations";
            this.buttonShowIconAnnotations.Size = new Size(167, 28);
            this.buttonShowIconAnnotations.TabIndex = 28;
            this.buttonShowIconAnnotations.Text = "Icon descriptions";
            this.buttonShowIconAnnotations.UseVisualStyleBackColor = true;
            this.buttonShowIconAnnotations.Click += new EventHandler(this.buttonShowIconAnnotations_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.splitContainer1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.splitContainer1.Location = new Point(13, 78);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.folderTreeD1);
            this.splitContainer1.Panel1.Controls.Add(this.labelApplicationsAndPackages);
            this.splitContainer1.Panel1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listBoxDescription);
            this.splitContainer1.Panel2.Controls.Add(this.labelDescription);
            this.splitContainer1.Panel2.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.splitContainer1.Size = new Size(899, 280);
            this.splitContainer1.SplitterDistance = 299;
            this.splitContainer1.TabIndex = 29;
            // 
            // folderTreeD1
            // 
            this.folderTreeD1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.folderTreeD1.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.folderTreeD1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.folderTreeD1.ItemHeight = 18;
            this.folderTreeD1.Location = new Point(0, 17);
            this.folderTreeD1.Margin = new Padding(4, 5, 4, 5);
            this.folderTreeD1.Name = "folderTreeD1";
            this.folderTreeD1.ShowNodeToolTips = true;
            this.folderTreeD1.Size = new Size(299, 263);
            this.folderTreeD1.Sorted = true;
            this.folderTreeD1.StateImageList = this.imageList1;
            this.folderTreeD1.TabIndex = 22;
            this.folderTreeD1.DrawNode += new DrawTreeNodeEventHandler(this.folderTreeD1_DrawNode);
            this.folderTreeD1.BeforeSelect += new TreeViewCancelEventHandler(this.folderTreeD1_BeforeSelect);
            this.folderTreeD1.AfterSelect += new TreeViewEventHandler(this.folderTreeD1_AfterSelect);
            this.folderTreeD1.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.folderTreeD1_NodeMouseClick);
            this.folderTreeD1.KeyPress += new KeyPressEventHandler(this.folderTreeD1_KeyPress);
            this.folderTreeD1.MouseMove += new MouseEventHandler(this.folderTreeD1_MouseMove);
            // 
            // FormApplicationsSelections
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.ClientSize = new Size(924, 485);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonShowIconAnnotations);
            this.Controls.Add(this.textBoxPackageInfo);
            this.Controls.Add(this.buttonShowPackageContents);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.checkBoxShowAllAvailableMelvenixSoftwareGroups);
            this.Controls.Add(this.SelectProductDialogDescription);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.buttonClearAll);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4, 5, 4, 5);
            this.MaximumSize = new Size(946, 1489);
            this.MinimumSize = new Size(768, 523);
            this.Name = "FormApplicationsSelections";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MELVENIX - Software Installer";
            this.Load += new EventHandler(this.treeViewProductList_Load);
            this.KeyDown += new KeyEventHandler(this.FormApplicationsSelections_KeyDown);
            this.KeyPress += new KeyPressEventHandler(this.FormApplicationsSelections_KeyPress);
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStripApplicationsSelections.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((ISupportInitialize)(this.folderTreeD1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
