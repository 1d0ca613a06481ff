/*
 * Builds and maintains a tree of product groups and products for choosing what to install, then
 * turns the checked products into install jobs. InitializeTree drives the sequence. It builds the
 * GaldalorApp groups from the product group rows, applies the starting selection and prunes groups
 * that cannot be offered. It then gathers the products each group lists under another category and
 * hangs them under the Common and Redist top groups. SetNewStateOnSubNodes is the shared recursive
 * walk that pushes selection state down and refreshes icons bottom-up, and the group flags read
 * while pruning are the ones set by each group's last RefreshIcon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MainProg.Properties;
namespace MainProg
{
    /// <summary>
    /// Derived from .NET's TreeView control.
    /// Add this control to your ToolBox by right-clicking on the ToolBox,
    /// selecting "Customize ToolBox", and then browse to the DLL .
    ///
    /// </summary>
    [Localizable(false)]
    public class FolderTreeD : TreeView, ISupportInitialize
    {
        /// <summary>
        /// Set between BeginInit and EndInit, so InitializeTree rebuilds the nodes even while
        /// DesignMode is true.
        /// </summary>
        bool _inInit;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FolderTreeD()
        {
            // Selection is shown through StateImageIndex icons rather than check boxes. Assigning
            // the sorter keeps every level ordered by NodeSorter, so nodes appear alphabetically
            // and not in data row order.
            CheckBoxes = false;
            TreeViewNodeSorter=new NodeSorter();
        }
        /// <summary>
        /// Called by the .NET Framework when the control's 
        /// handle is created.
        ///
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Check boxes are turned off again after the base handle setup, so a value assigned
            // after the constructor, for example by designer code, does not stay in effect.
            CheckBoxes = false;
        }

        /// <summary>
        /// Order matters here. Selection runs first, and its refresh passes recompute each group's
        /// availability and core-product flags, which the pruning step then reads. Common and
        /// Redist groups are added only after selection and pruning, so neither step touches them.
        /// </summary>
        internal void InitializeTree()
        {
            //if designer isn't open
            if(!DesignMode || _inInit){
                // Outside the designer, or between BeginInit and EndInit, the tree is rebuilt from
                // scratch; otherwise the existing nodes are kept and only reprocessed.
                Nodes.Clear();
                AddTopNodes(Utils.EnumProductCategory.GaldalorApp);
            }
            SelectProductsAndProductGroupNodesInUse();
            
            removeGroupsToBeDeleted(Nodes);
            // Reset on each run so products from an earlier build are not carried over; it is
            // filled only when at least one top group survived pruning.
            CommonAndRedistsAppsInUse = new List<ProductNode>();
            if (Nodes.Count > 0)
            {
                GetCommonAppsAndRedistsInUse(Nodes);
                var prods = new List<Utils.EnumProductCategory>();
                prods.Add(Utils.EnumProductCategory.Common);
                prods.Add(Utils.EnumProductCategory.Redist);
                foreach (var i in prods)
                {
                    AddTopNodes(i);
                }
                // Each collected product is appended to every top-level group, of any category,
                // whose ProdCategory equals the product's category. For example, a Redist product
                // listed under two GaldalorApp groups was collected once and lands under the
                // Redist group. RefreshIcon then recomputes that group's flags with the new
                // children.
                foreach (var node in Nodes)
                {
                    var node1 = node as ProductGroupNode;
                    if (node1 != null)
                    {
                        foreach (ProductNode productNode in CommonAndRedistsAppsInUse)
                        {
                            if(productNode.Info.ProdCategory.Equals(node1.ProdCategory))
                                node1.Nodes.Add(productNode);
                        }
                        node1.RefreshIcon();
                    }
                }
            }

        }
        /// <summary>
        /// Walks backwards so that removing a node does not shift the indexes still to be visited.
        /// Each group in the collection has its own subtree pruned first and is then removed, while
        /// product nodes in the collection stay in place.
        /// </summary>
        internal static void RemoveNodes(TreeNodeCollection nodesToBeRemoved)
        {
            for (var n = nodesToBeRemoved.Count - 1; n > -1; n--)
            {
                var node = nodesToBeRemoved[n] as ProductGroupNode;
                if(node != null)
                {
                    removeGroupsToBeDeleted(node.Nodes);
                    node.Remove();
                }
            }
        }
        /// <summary>
        /// Remove group node if no core product exists, or if not all its products are available.
        /// </summary>
        private static void removeGroupsToBeDeleted(TreeNodeCollection removeGroupsNotInUseOnThisTreeNodes)
        {
            // Post-order: subgroups are pruned before their parent is tested, and the loop runs
            // backwards for the same index reason as RemoveNodes. Only GaldalorApp groups are
            // candidates, and a group whose text starts with "All applications" in any case
            // survives. The flags tested come from the group's last RefreshIcon and are not
            // recomputed after its subgroups are removed here.
            for (var n = removeGroupsNotInUseOnThisTreeNodes.Count-1  ; n > -1; n--)
            {
                var node = removeGroupsNotInUseOnThisTreeNodes[n] as ProductGroupNode;
                if (node != null)
                {
                    //remove subgroups

                    removeGroupsToBeDeleted(node.Nodes);

                    if(node.ProdCategory == Utils.EnumProductCategory.GaldalorApp)
                    {
                        if ((!node.BCoreProductExistsOrIsInstalled && node.ProdCategory == Utils.EnumProductCategory.GaldalorApp) ||
                            ((!Program.AppConfig.ShowAllInstallingProductGroups && !node.BAllProductsInGroupIsAvailable)))
                        {
                            if (!node.Text.StartsWith("All applications", StringComparison.InvariantCultureIgnoreCase))
                                node.Remove();
                        }
                    }
                }
            }
        }

        private void AddTopNodes(Utils.EnumProductCategory dbProdCat)
        {
            // Only rows with no parent group are top-level. Subgroups are built inside each
            // ProductGroupNode constructor, which creates the whole branch recursively. A null
            // icon column becomes an empty name, which ProductGroupIcon treats as no icon.
            foreach(InstallPackagesDataSet.ProductGroupsRow topGroupRow in 
                Program.AppConfig.ProdDataFile.productConfigDs.ProductGroups)
            {
                if (topGroupRow.IsGroupIsMemberOfProductGroupNull())
                {
                    var iconFile = topGroupRow.IsgroupIconFileNull() ? "" : topGroupRow.groupIconFile;
                    if(Utils.GetprodCategory(
                        topGroupRow.
                        DbProductGroupCategory).Equals(dbProdCat))
                    {
                        var newnode = new ProductGroupNode(
                            topGroupRow.ProductGroup, 
                            topGroupRow.ProductGroupNameShort,
                            topGroupRow.ProductGroupDescription,
                            dbProdCat, iconFile,
                            topGroupRow.ShowAllApplicationsGroup);
                        // LoadTree enables optimized double buffering on the control before the
                        // node is added; it makes no change to the node.
                        LoadTree(newnode);
                        Nodes.Add(newnode);
                    }
                }
            }
        }

        /// <summary>
        /// Recurses through all group levels and collects each group's
        /// OtherProductsIncludedInPackage into CommonAndRedistsAppsInUse, which the caller must
        /// reset first. Duplicates are judged by ProductName, ignoring case in the current culture,
        /// and the first node met wins. If groups A and B both list "Tool", only A's node is kept.
        /// </summary>
        internal void GetCommonAppsAndRedistsInUse(TreeNodeCollection nodes)
        {
            foreach (var node in nodes)
            {
                var item = node as ProductGroupNode;
                if (item != null)
                {
                    foreach (var productNode in item.OtherProductsIncludedInPackage)
                    {
                        var thisnode = productNode;
                        if (CommonAndRedistsAppsInUse.Find(delegate(ProductNode o)
                        {
                            return o.ProductName.Equals(thisnode.ProductName, StringComparison.CurrentCultureIgnoreCase);
                        }) == null)
                        {
                            CommonAndRedistsAppsInUse.Add(thisnode);
                        }
                    }
                    GetCommonAppsAndRedistsInUse(item.Nodes);

                }
            }

        }

        /// <summary>
        /// Picks the starting check states, either from the command line or from jobs already
        /// queued. With a preselection list, a refresh-only pass runs before and after the
        /// preselected states are applied, so icons and tooltips match the final states. Without
        /// one, every product is selected. Passing setNewState false only refreshes icons and
        /// tooltips.
        /// </summary>
        private void SelectProductsAndProductGroupNodesInUse()
        {
            if (!Program.CommandArguments.bInitialSelectionsUsed)
            {
                if (Program.commandArguments.INSTALL_APPLICATION_OR_GROUP)
                {
                    SetNewStateOnSubNodes(Nodes, false, false, true);
                    Program.SetCheckStateFromListOfPreselectedApps();
                    SetNewStateOnSubNodes(Nodes, false, false, true);
                }
                else
                    SetNewStateOnSubNodes(Nodes, true, true, true);    
            }
            else
            {
                Program.GetAllSelectedApplicationsFromJobsInQueue();
                SetNewStateOnSubNodes(Nodes, false, false, true);
            }
            Program.BShowAllApplicationsGroupInSelectionDialog = false;
            // The cast assumes every top-level node is a ProductGroupNode, which holds when only
            // AddTopNodes has filled the tree. BAllProductsInGroupIsAvailable comes from the
            // refresh passes above.
            foreach(ProductGroupNode treeNode in Nodes)
            {
                if(treeNode.BAllProductsInGroupIsAvailable)
                {
                    if (treeNode.ShowAllApplicationsGroup)
                        Program.BShowAllApplicationsGroupInSelectionDialog = true;
                }
            }
            // If no fully available top group asks for it, the "All applications" groups are
            // dropped. This StartsWith is case-sensitive and culture-based.
            if (!Program.BShowAllApplicationsGroupInSelectionDialog)
                for(var i = Nodes.Count - 1; i > -1; i--)
                {
                    if (Nodes[i].Text.StartsWith("All applications"))
                        Nodes[i].Remove();
                }
        }

        private void LoadTree(ProductGroupNode folder)
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Recursive function that set all nodes below tree nodes "nodes" to new state
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="newState"></param>
        internal static void SetNewStateOnSubNodes(TreeNodeCollection nodes, bool setNewState, bool newState, bool bUseInheritCheck)
        {
            // A product's state changes only if it is not installed, or if it is installed with a
            // major update or a minor upgrade pending. Products already installed at this setup's
            // version keep their state, but every product still gets its icon and tooltip
            // refreshed.
            foreach (TreeNode node in nodes)
            {
                var item = node as ProductNode;
                if (item != null)
                {
                    if (!item.info.SetupVersionInstalled ||
                        (item.info.SetupVersionInstalled && item.info.ThisIsAMajorUpdate) ||
                        (item.info.SetupVersionInstalled && item.info.ProductMinorUpgrade))
                    {
                        if(setNewState)
                            item.SetNewProductNodeState(newState, bUseInheritCheck);
                    }
                    item.refreshIcon();
                    item.SetTooltipText();
                }
                var item1 = node as ProductGroupNode;
                if (item1 != null)
                {
                    // A group passes the state to its own flag and to the products it lists under
                    // other categories. Those products are not its children, so the recursion
                    // below would otherwise miss them.
                    if (setNewState)
                    {
                        item1.SetProductGroupNodeState(newState);
                        foreach (var productNode in item1.OtherProductsIncludedInPackage)
                        {
                            productNode.SetNewProductNodeState(newState, bUseInheritCheck);
                        }
                    }
                    // Children are processed before item1.RefreshIcon, so the group's flags and
                    // icon are computed from the updated children.
                    SetNewStateOnSubNodes(node.Nodes, setNewState, newState, bUseInheritCheck);
                    item1.RefreshIcon();
                }

            }
        }
        private static void AddProductInJobList(ProductNode instPkg)
        {
            var job = new Utils.JobInQueue();
            job.ProductIndex = instPkg.ProductIndex;
            job.ProdCategory = instPkg.Info.ProdCategory;
            job.InstallAction = JobItemInWork.InstallAction.Install;
            // A minor upgrade with the same or a higher revision is an Upgrade, one with a lower
            // revision a Downgrade.
            if (instPkg.Info.NodeProp.ProductMinorUpgradeSameRevision || instPkg.Info.NodeProp.ProductMinorUpgradeHigherRevision)
            {
                job.InstallAction = JobItemInWork.InstallAction.Upgrade;
            }
            if (instPkg.Info.NodeProp.ProductMinorUpgrade && !instPkg.Info.NodeProp.ProductMinorUpgradeHigherRevision
                && !instPkg.Info.NodeProp.ProductMinorUpgradeSameRevision)
            {
                job.InstallAction = JobItemInWork.InstallAction.Downgrade;
            }

            // Requires at least one entry in InstnewPackage, since the job's product name is taken
            // from the first one.
            job.ProductNameInThisSetup = InstallPackage.GetProductNameExMelvenixSoftware(instPkg.InstallPackagesInfo.InstnewPackage[0].ProductNameInThisSetup);

            Program.JobsInQueueQ.AddInstallProduct(job);
        }

        /// <summary>
        /// Adds all nodes in list to Product install queue
        /// </summary>
        /// <param name="nodes"></param>
        internal static void AddSelectedApplicationsToJobsQueue(TreeNodeCollection nodes)
        {
            // Product nodes are treated as leaves and never descended into; any other node is
            // walked recursively. When the whole Nodes collection is passed, this also reaches the
            // products that InitializeTree attached under the Common and Redist groups.
            foreach (TreeNode node in nodes)
            {
                var item = node as ProductNode;
                if (item != null)
                {
                    if (item.info.CheckedForInstallation())
                        AddProductInJobList(item);
                }
                else
                    AddSelectedApplicationsToJobsQueue(node.Nodes);
            }
        }
        /// <summary>
        /// Class to sort the nodes alphabetically by text.
        /// </summary>
        public class NodeSorter : System.Collections.IComparer
        {
            /// <summary>
            ///  Compares two nodes by their text.
            /// </summary>
            /// <param name="x">nodes</param>
            /// <param name="y">nodes</param>
            /// <returns></returns>
            public int Compare(object x, object y)
            {
                // Anything other than two TreeNodes compares as equal (0). The ordinal comparison
                // ignores case but not culture, so "apple" and "Apple" tie.
                var compareX = x as TreeNode;
                var compareY = y as TreeNode;

                if (compareX != null && compareY != null)
                    return String.Compare(compareX.Text, compareY.Text, StringComparison.OrdinalIgnoreCase);
                else
                    return 0;
            }
        }

        public void BeginInit()
        {
            _inInit = true;

        }
        /// <summary>
        /// Filled by GetCommonAppsAndRedistsInUse and reset at the start of each InitializeTree
        /// run.
        /// </summary>
        internal List<ProductNode> CommonAndRedistsAppsInUse = new List<ProductNode>(); 

        public void EndInit()
        {
            _inInit = false;
        }
    }
}
