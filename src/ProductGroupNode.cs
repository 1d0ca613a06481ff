/*
 * Represents one product group in the selection tree and keeps summary flags about the products
 * below it. The constructor reads the group's package rows. It adds products of the group's own
 * category as children, keeps the others in OtherProductsIncludedInPackage, and then builds
 * subgroups recursively, each running the same steps. GetGroupIconIndex recomputes every flag from
 * the direct children, refreshing subgroups first, and picks the state icon. Callers read
 * BCoreProductExistsOrIsInstalled and BAllProductsInGroupIsAvailable, which are only current after
 * a RefreshIcon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using Microsoft.Win32;
using MainProg.Properties;

namespace MainProg
{
    [Serializable]
    [Localizable(false)]
    public class ProductGroupNode : TreeNode
    {
        /// <summary>
        /// Products listed in this group whose category differs from the group's. They are not
        /// child nodes, so walks over Nodes do not reach them unless they are handled separately.
        /// </summary>
        internal readonly List<ProductNode> OtherProductsIncludedInPackage;

        internal readonly string ProductGroupName;
        internal string ProductGroupShortName;
        internal readonly string ProductGroupDescription;

        [CanBeNull] private readonly string _productGroupIcon;
        private bool _bAnyProductsInstalledOrSelected;
        private bool _bAnyProductIsSelectedForInstall;
        private bool _bAnyProductsInstalledOrSelectedExceptGaldalorCommon;
        private bool _bAnyProductsDisabled;
        private bool _bAnyProductsMinorUpgrades;
        private bool _bAllProductsInstalledOrSelected;
        private bool _bAllProductsInstalled;
        /// <summary>
        /// Set only by GetGroupIconIndex, so it holds the value from the last RefreshIcon.
        /// </summary>
        internal bool BCoreProductExistsOrIsInstalled;

        private bool _bEnableToChangeStateForAnyProduct;
        internal readonly Utils.EnumProductCategory ProdCategory;
        /// <summary>
        /// Also set only by GetGroupIconIndex. With subgroups present, it additionally needs at
        /// least one fully available subgroup.
        /// </summary>
        internal bool BAllProductsInGroupIsAvailable;
        private bool _bAllProductsInGroupIsAvailableOrIsInstalled;
        private bool _bOneSubGroupHaveAllProductsAvailable;
        private bool _bAnySubGroupsExists;
        internal readonly bool ShowAllApplicationsGroup;


        internal void Showgroupflags()
        {
        }

        /// <summary>
        /// Starts as true and is assigned by SetProductGroupNodeState.
        /// </summary>
        internal bool _checked = true;

        /// <summary>
        /// Restores only the base TreeNode data; none of this class's own fields are assigned here.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        protected ProductGroupNode(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        /// <summary>
        /// Looks the name up in the invariant-culture resource set and returns it only when the
        /// resource is an Icon. A missing or non-Icon resource, or any exception, shows a message
        /// box and returns null. A null or empty name returns null with no message.
        /// </summary>
        internal Icon ProductGroupIcon
        {
            get
            {
                if (string.IsNullOrEmpty(_productGroupIcon)) return null;
                try
                {
                    var resources = Resources.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
                    // ReSharper disable once AssignNullToNotNullAttribute
                    if (_productGroupIcon != null)
                    {
                        if(resources.GetObject(_productGroupIcon) is Icon icon)
                            return icon;
                    }
                    
                    MessageBox.Show(@"Resource " + _productGroupIcon + @" does not exist!");
                }

                catch (Exception ee)
                {
                    MessageBox.Show(@"Using icon resource """ + _productGroupIcon + @""" failed!" + "\n" + ee.Message);
                }
                return null;

            }
        }

        /// <summary>
        /// Text must be set before GetNodeChilds, because its data query filters on Text.
        /// RefreshIcon runs last so the flags reflect the children just added.
        /// </summary>
        internal ProductGroupNode(
            string   productGroupName, 
            string   productGroupShortName,
            string   productGroupDescription,
            Utils.EnumProductCategory prodCat,
            string  groupIconFile,
            bool showAllApplicationsGroup)
        {
            OtherProductsIncludedInPackage = new List<ProductNode>();
            ProductGroupDescription = productGroupDescription;
            ProductGroupShortName = productGroupShortName;
            ProdCategory = prodCat;
            ProductGroupName = productGroupName;
            _productGroupIcon = groupIconFile;
            ShowAllApplicationsGroup = showAllApplicationsGroup;

            Text = ProductGroupName;
            ForeColor = System.Drawing.Color.Black;
            BackColor = System.Drawing.Color.LightBlue;
            GetNodeChilds();

            RefreshIcon();
        }

        /// <summary>
        /// First adds this group's products, then its subgroups. Products that are missing from
        /// MelvenixInstPkgs, or not visible on this OS, are skipped silently.
        /// </summary>
        private void GetNodeChilds()
        {
            // The filter is a DataTable expression, so a single quote in the name is doubled. For
            // example, a group named Tools 'X' becomes ProductGroup='Tools ''X'''.
            foreach (System.Data.DataRow productGroupRow in
                Program.AppConfig.ProdDataFile.productConfigDs.ProductGroupPackages.Select("ProductGroup='" + Text.Replace("'", "''") + @"'"))
            {
                InstallPackagesDataSet.
                ProductGroupPackagesRow productPackRow =  (InstallPackagesDataSet.ProductGroupPackagesRow) productGroupRow;

                InstallPackagesDataSet.InstallPackagesRow installPackagesRow =
                    Program.AppConfig.ProdDataFile.productConfigDs.InstallPackages.FindByProductName(productPackRow.ProductName);
                if (installPackagesRow != null)
                {
                    // Matches the product name exactly and case-sensitively against the loaded
                    // packages. The new node stores this index and reads all its data through it.
                    // Products with no match, or not visible on this OS, are not added anywhere.
                    var prodIndex = Program.AppConfig.MelvenixInstPkgs.FindIndex(
                            delegate(InstallPackages o)
                            {
                                return o.productName.Equals(productPackRow.ProductName);
                            });
                    if(prodIndex >= 0)
                    {
                        var prodNode = new ProductNode(prodIndex, productPackRow.CoreProductInGroup);
                        if (prodNode.ProductNodeVisibleForThisOs)
                        {
                            Utils.EnumProductCategory prdCat;
// ReSharper disable once AssignNullToNotNullAttribute
                            Enum.TryParse(installPackagesRow.DbProductCategory, true, out prdCat);
                            if (ProdCategory == prdCat)
                                Nodes.Add(prodNode);
                            else
                                OtherProductsIncludedInPackage.Add(prodNode);
                        }
                    }
                }
            }
            // Subgroups are rows naming this group as their parent, compared case-sensitively.
            // Each new ProductGroupNode builds its own branch in its constructor, so membership
            // rows must form a tree. A group that is directly or indirectly its own member would
            // recurse without end.
            foreach (var rw in Program.AppConfig.ProdDataFile.productConfigDs.ProductGroups)
            {
                if (!rw.IsGroupIsMemberOfProductGroupNull() && ProductGroupName.Equals(rw.GroupIsMemberOfProductGroup))
                {
                    var iconFile = rw.IsgroupIconFileNull() ? "" : rw.groupIconFile;
                    Utils.EnumProductCategory prd;
                    if (rw.IsDbProductGroupCategoryNull())
                    {
                        // For compatibility with version of setup.mdb before introduction of ProductGroup category.
                        prd = Utils.EnumProductCategory.GaldalorApp;
                    }
                    else
                        prd = Utils.GetprodCategory(rw.DbProductGroupCategory);
                    var productGroup = new ProductGroupNode(
                                rw.ProductGroup,
                                rw.ProductGroupNameShort, 
                                rw.ProductGroupDescription,
                                prd,
                                iconFile,
                                rw.ShowAllApplicationsGroup);
                    Nodes.Add(productGroup);
                }
            }

        }
        /// <summary>
        /// Shared by all groups. It records each state image index any group has shown, each listed
        /// once, and entries are only ever added here.
        /// </summary>
        internal static readonly List<int> StatusGroupIconsInUse = new List<int>();

        public void RefreshIcon()
        {
            StateImageIndex = (int)GetGroupIconIndex();
            if (!StatusGroupIconsInUse.Contains(StateImageIndex))
                StatusGroupIconsInUse.Add(StateImageIndex);
        }

        /// <summary>
        /// Turning a group on also selects its other-category products through their NodeProp.
        /// Turning it off leaves those products unchanged and only clears _checked.
        /// </summary>
        public void SetProductGroupNodeState(bool newState)
        {
            if (newState)
            {
                foreach (var prodNode in OtherProductsIncludedInPackage)
                    prodNode.info.SetNewState(true, true);
            }
            _checked = newState;
        }

        /// <summary>
        /// Only GaldalorApp products that are installable or already installed are listed.
        /// Subgroups are not walked.
        /// </summary>
        internal ProductGroupSelections GetAvailableGroupSelections()
        {
            // Walks direct children only. Entries are node Names, which are copied from the
            // product names when the nodes are created.
            var groupSelection = new ProductGroupSelections {GroupName = ProductGroupName};
            foreach (var treeNode in Nodes)
            {
                var node = treeNode as ProductNode;
                if (node != null)
                {
                    if (node.info.ProductCanBeInstalled() || node.info.OneVersionIsInstalled3264)
                    {
                        if(node.Info.ProdCategory == Utils.EnumProductCategory.GaldalorApp)
                            groupSelection.ExistingOrAvailableApplications.Add(node.Name);
                    }
                }

            }
            return groupSelection;
        }

        /// <summary>
        /// Every flag is reset, then set from the direct children. Product children set the "any"
        /// flags to true or the "all" flags to false. Subgroup children are refreshed first and
        /// merged in the same direction, so the result covers the whole branch. An empty group
        /// keeps its "all" flags true and ends with CheckedBluePartly.
        /// </summary>
        private NodeiconIndex GetGroupIconIndex()
        {
            _bAllProductsInstalledOrSelected = true;
            _bAnyProductsDisabled = false;
            _bAnyProductsInstalledOrSelected = false;
            _bAnyProductsInstalledOrSelectedExceptGaldalorCommon = false;
            _bAnyProductIsSelectedForInstall = false;
            _bAnyProductsMinorUpgrades = false;
            _bAllProductsInstalled = true;
            _bEnableToChangeStateForAnyProduct = false;
            BCoreProductExistsOrIsInstalled = false;
            BAllProductsInGroupIsAvailable = true;
            _bAllProductsInGroupIsAvailableOrIsInstalled = true;
            _bOneSubGroupHaveAllProductsAvailable = false;
            _bAnySubGroupsExists = false;

            foreach (TreeNode treeNode in Nodes)
            {
                var node = treeNode as ProductNode;
                if (node != null)
                {

                    if (!node.info.ProductIsAvailableInSetupFolder && !node.info.ProductIsAvailableIn32Or64Platform)
                        _bAnyProductsDisabled = true;
                    if (node.info.Checked && node.info.ProductCanBeInstalled())
                        _bAnyProductIsSelectedForInstall = true;
                    if (node.info.ProductMinorUpgrade && node.info.ProductIsSelected3264)
                        _bAnyProductsMinorUpgrades = true;
                    if (node.info.OneVersionIsInstalled3264 || node.info.ProductIsSelected3264)
                        _bAnyProductsInstalledOrSelected = true;
                    if (node.info.OneVersionIsInstalled3264 || node.info.ProductIsSelected3264)
                    {
                        if (node.Info.ProdCategory == Utils.EnumProductCategory.GaldalorApp)
                            _bAnyProductsInstalledOrSelectedExceptGaldalorCommon = true;
                    }
                    if (node.info.OneVersionIsInstalled3264 || node.info.ProductIsSelected3264 || node.info.ProductCanBeInstalled())
                    {
                        if (node.BCoreProductInGroup)
                            BCoreProductExistsOrIsInstalled = true;
                    }

                    // A product breaks "all installed or selected" if it is neither installed nor
                    // selected. It also breaks it if an older version is installed, it is not
                    // selected, and this setup carries a newer one.
                    if (((!node.info.OneVersionIsInstalled3264 && !node.info.ProductIsSelected3264)
                        || (!node.info.SetupVersionInstalled && node.info.OneVersionIsInstalled3264 && !node.info.ProductIsSelected3264 && node.info.ThisIsANewerVersion3264)))
                        _bAllProductsInstalledOrSelected = false;
                    // A product breaks "all installed" if no version is installed and no newer one
                    // exists on either platform, or if an older version is installed that this
                    // setup's newer one would replace. So a newer installed version counts as
                    // installed.
                    if (((!node.info.OneVersionIsInstalled3264
                        && !node.info.ANewerVersionIsInstalled && !node.info.ANewerVersionIsInstalledOtherPlatform)
                        || (!node.info.SetupVersionInstalled && node.info.OneVersionIsInstalled3264 && node.info.ThisIsANewerVersion3264)))
                        _bAllProductsInstalled = false;
                    if (node.info.ProductCanBeInstalled())
                        _bEnableToChangeStateForAnyProduct = true;
                    // A product unavailable on both platforms clears group availability even when
                    // it is installed. The "OrIsInstalled" flag clears only when the product is
                    // also not installed.
                    if(!node.info.ProductIsAvailableIn32Or64Platform)
                    {
                        BAllProductsInGroupIsAvailable = false;
                        if(!node.info.OneVersionIsInstalled3264)
                            _bAllProductsInGroupIsAvailableOrIsInstalled = false;
                    }
                }

                var prodGrp = treeNode as ProductGroupNode;
                if (prodGrp != null)
                {
                    _bAnySubGroupsExists = true;
                    prodGrp.RefreshIcon();
                    if (!prodGrp._bAllProductsInstalled)
                        _bAllProductsInstalled = false;
                    if (!prodGrp._bAllProductsInstalledOrSelected)
                        _bAllProductsInstalledOrSelected = false;
                    if (prodGrp._bAnyProductIsSelectedForInstall)
                        _bAnyProductIsSelectedForInstall = true;
                    if (prodGrp._bAnyProductsDisabled)
                        _bAnyProductsDisabled = true;
                    if (prodGrp._bAnyProductsInstalledOrSelected)
                        _bAnyProductsInstalledOrSelected = true;
                    if (prodGrp.BCoreProductExistsOrIsInstalled)
                        BCoreProductExistsOrIsInstalled = true;
                    if (prodGrp.BAllProductsInGroupIsAvailable)
                        _bOneSubGroupHaveAllProductsAvailable = true;
                }
            }
            // With subgroups, the group stays available only if its own products are all available
            // and at least one subgroup is fully available. Example: own products complete,
            // subgroup S1 missing a product and S2 complete gives available; if S2 is also
            // incomplete, the group is not available.
            if (_bAnySubGroupsExists && !_bOneSubGroupHaveAllProductsAvailable)
                BAllProductsInGroupIsAvailable = false;
            // Only a group with children but no subgroups, fully available and not Redist, sets
            // this shared flag. Nothing here sets it back to false.
            if(Nodes.Count > 0 && !_bAnySubGroupsExists && BAllProductsInGroupIsAvailable
                && ProdCategory != Utils.EnumProductCategory.Redist)
                Program.AppConfig.AnyCompletePackagesIsAvailable = true;
            NodeiconIndex iconIndex;
            // Priority runs: all installed, then all installed or selected, then any installed or
            // selected, then none. Example: one product installed and one neither installed,
            // selected nor superseded by a newer version gives CheckedBlue. It gives CheckPartly
            // if some product is also checked and installable.
            if (_bAllProductsInstalled)
            {
                if(BAllProductsInGroupIsAvailable)
                    iconIndex = _bAnyProductIsSelectedForInstall ? NodeiconIndex.CheckedBlack : NodeiconIndex.CheckedBluePartly;
                else
                    iconIndex = NodeiconIndex.CheckedBluePartly;
            }
            else if (_bAllProductsInstalledOrSelected)
                iconIndex = _bAnyProductsDisabled ? NodeiconIndex.UncheckedRed : NodeiconIndex.CheckedBlack;
            else if (_bAnyProductsInstalledOrSelected)
                iconIndex = _bAnyProductIsSelectedForInstall ? NodeiconIndex.CheckPartly : NodeiconIndex.CheckedBlue;
            else if (_bAnyProductsInstalledOrSelected)
                iconIndex = _checked ? NodeiconIndex.CheckedBlack : NodeiconIndex.UncheckPartly;
            else
                iconIndex = NodeiconIndex.Unchecked;
            // Any disabled product swaps the icon for its red variant. Values with no case fall to
            // Disabled. For example, UncheckedRed, chosen above when everything is installed or
            // selected but one product is disabled, ends as Disabled.
            if (_bAnyProductsDisabled)
            {

switch (iconIndex)
{
    case NodeiconIndex.CheckedBlack:
        return NodeiconIndex.CheckedRed;
    case NodeiconIndex.CheckedBlue:
    case NodeiconIndex.CheckedBlueViolet:
        return NodeiconIndex.CheckedBlueRed;
    case NodeiconIndex.CheckedBluePartly:
        return NodeiconIndex.CheckedBluePartlyRed;
    case NodeiconIndex.CheckPartly:
        return NodeiconIndex.CheckPartlyRed;
    case NodeiconIndex.Unchecked:
        return NodeiconIndex.UncheckedRed;
    case NodeiconIndex.UncheckPartly:
        return NodeiconIndex.UncheckPartlyRed;
    case NodeiconIndex.CheckedRed:
        return NodeiconIndex.CheckedRed;
    default:
        return NodeiconIndex.Disabled;
}
            }
            return iconIndex;
        }

        /// <summary>
        /// Holds a group's name and the names of its installable or installed GaldalorApp products,
        /// as built by GetAvailableGroupSelections.
        /// </summary>
        internal class ProductGroupSelections
        {
            internal string GroupName;
            internal readonly List<string> ExistingOrAvailableApplications = new List<string>();

            /// <summary>
            /// True only when both lists are non-empty and every name in otherGroup is also in this
            /// group. For example, {A,B,C} contains {A,C} but not {A,D}, and no group contains an
            /// empty list. Names are compared with case-sensitive string equality.
            /// </summary>
            internal bool ContainsApps(ProductGroupSelections otherGroup)
            {
                return ExistingOrAvailableApplications.Count == 0 ? false : 
                    otherGroup.ExistingOrAvailableApplications.Count == 0 ? false : 
                    otherGroup.ExistingOrAvailableApplications.All(grpName => ExistingOrAvailableApplications.Contains(grpName));
            }
        }
    }
}
