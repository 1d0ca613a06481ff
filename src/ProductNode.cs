/*
 * Represents one installable product in the selection tree. The node holds only an index into the
 * loaded package list and reads everything else through it. The selection state lives in the
 * package's NodeProp. SetNewProductNodeState changes that state and then refreshes the state icon
 * and the tooltip derived from it. Two list builders turn the package's setup-folder data and its
 * installed copies into colored text lines for a description list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using MainProg.Properties;
using Microsoft.Win32;

namespace MainProg
{
    [Serializable]
    [Localizable(false)]
    public class ProductNode : TreeNode
    {
        /// <summary>
        /// Index into Program.AppConfig.MelvenixInstPkgs; the node reads all product data through
        /// it rather than holding its own copy.
        /// </summary>
        internal int ProductIndex{get; private set;}
        internal readonly bool BCoreProductInGroup;
        
        /// <summary>
        /// Read from the shared list on every access, so the node's data depends on
        /// MelvenixInstPkgs keeping the same order.
        /// </summary>
        internal InstallPackages Info{
            get{return Program.AppConfig.MelvenixInstPkgs[ProductIndex];}
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, 
SerializationFormatter=true)]
        protected ProductNode(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }

        public bool ProductNodeVisibleForThisOs
        {
            get
            {
                return Utils.ProductIsForThisOs(Info.Product64BitsProp);
            }
            
        }
        

        public ProductNode(int inProductIndex, bool CoreProductInGroup)
        {

            ProductIndex = inProductIndex;
            // Name is copied from the package once, while ProductName reads it again on each call.
            // Text starts equal to Name and is what NodeSorter and SetTooltipText use.
            Name = Program.AppConfig.MelvenixInstPkgs[inProductIndex].productName;

            BCoreProductInGroup = CoreProductInGroup;
            
            Text = Name;
            ForeColor = System.Drawing.Color.DarkBlue;

            refreshIcon();
        }
        public string ProductName
        {
            get { return Program.AppConfig.MelvenixInstPkgs[ProductIndex].productName; }

        }

        /// <summary>
        /// Shared by all product nodes. It records every state image index any product has shown,
        /// each listed once.
        /// </summary>
        internal static readonly List<int> StatusProductsIconsInUse = new List<int>();
        /// <summary>
        /// Write-only: sets the node's state image and records the index in
        /// StatusProductsIconsInUse.
        /// </summary>
        private int SetStateImageIndex
        {
            set
            {
                StateImageIndex = value;
                if (!StatusProductsIconsInUse.Contains(value))
                    StatusProductsIconsInUse.Add(value);
            }
        }
        /// <summary>
        /// Set right icon.
        /// </summary>
        public void refreshIcon()
        {
            SetStateImageIndex = (int)Info.NodeProp.GetProductIconIndex();
        }

        /// <summary>
        /// The icon and tooltip are refreshed after the state change because both are derived from
        /// NodeProp.
        /// </summary>
        internal void SetNewProductNodeState(bool bNewState, bool bUseInheritCheck)
        {
            Info.NodeProp.SetNewState(bNewState, bUseInheritCheck);
            refreshIcon();
            SetTooltipText();
        }
        internal void SetTooltipText()
        {
            // Checks run in order: installed at this setup's version, then checked, then
            // unchecked. The "Sesam Explorer" text is replaced only when
            // Program.SesamExplorerToolTipText is non-empty.
            if (info.SetupVersionInstalled)
            {
                ToolTipText = @"This install media install version of " + Text + @" is already installed.";
                if (Text == "Sesam Explorer" && Program.SesamExplorerToolTipText.Length != 0)
                    ToolTipText = Program.SesamExplorerToolTipText;
            }
            else if (info.Checked)
            {
                if (info.ProductMinorUpgrade)
                {
                    // Same revision is tested first. Otherwise, a missing higher-revision flag
                    // means the installed copy is newer and gives a warning, while a higher
                    // revision gives the upgrade message.
                    if (info.ProductMinorUpgradeSameRevision)
                        ToolTipText = @"The installed product " + Text + @" have the same version";
                    else if(!info.ProductMinorUpgradeHigherRevision)
                        ToolTipText = @"Warning: The installed version of " + Text + @" does have a higher revision number than the appliction you are installing";
                    else
                        ToolTipText = @"The application " + Text + @" will be upgraded, same version";
                }
                else if (info.ThisIsAMajorUpdate && !Info.UniqueProductCodeInEachVersion)
                    ToolTipText = Text + @" will be upgraded.";
                else
                    ToolTipText = Text + @" will be installed.";
            }
            else
            {
                if (info.ProductMinorUpgrade)
                {
                    if (info.ProductMinorUpgradeSameRevision)
                        ToolTipText = @"The installed product " + Text + @" have the same version";
                    else if(!info.ProductMinorUpgradeHigherRevision)
                        ToolTipText = @"Warning: The installed version of " + Text + @" does have a higher revision number than the setup you are installing";
                    else
                        ToolTipText = @"The installed product " + Text + @" should be upgraded, same version";

                }
                else if(Info.InstnewPackage.Count == 0)
                    ToolTipText = @"The setup for " + Text + @" is not available.";
                else if (info.ANewerVersionIsInstalled)
                    ToolTipText = @"A newer version of " + Text + @" is installed.";
                else if (!info.Checked)
                    ToolTipText = Text + @" will not be installed.";
            }
        }
        /// <summary>
        /// info and Info differ: info is the package's NodeProp state, while Info is the
        /// InstallPackages entry itself.
        /// </summary>
        public NodePropProduct info
        {
            get { return Info.NodeProp; }
        }
        public InstallPackages InstallPackagesInfo
        {
            get { return Info; }
        }

        internal List<FormApplicationsSelections.DescriptionListBoxItem> getProductNameAndInstallStatusInCurrentSetupFolder(bool includeProductNameWhenNotExist)
        {
            List<FormApplicationsSelections.DescriptionListBoxItem> retVal =
                new List<FormApplicationsSelections.DescriptionListBoxItem>();

            // When this setup folder has at least one package, the first one's versioned name plus
            // its upgrade status is shown.
            if (InstallPackagesInfo.InstnewPackage.Count > 0)
                retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(Info.NodeColor(), "\t" + InstallPackagesInfo.InstnewPackage[0].ProductNameInThisSetupIncludingVersion + Info.UpgradeStatusValueString(), FontStyle.Regular, FormApplicationsSelections.Fontscale));
            else if (InstallPackagesInfo.InstalledPackages.Count == 1 && InstallPackagesInfo.InstnewPackage.Count > 0)
                retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(Info.NodeColor(), "\t" + InstallPackagesInfo.InstalledPackages[0].ProductNameInThisSetupIncludingVersion, FontStyle.Regular, FormApplicationsSelections.Fontscale));
            else if (includeProductNameWhenNotExist)
            {
                // The text is split on newline characters so each line becomes its own item; only
                // the first line carries the leading tab.
                foreach (string listItemNameWithVersion in ("\t" + InstallPackagesInfo.productName + Info.UpgradeStatusValueString()).Split('\n'))
                    retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(Info.NodeColor(), listItemNameWithVersion, FontStyle.Regular, FormApplicationsSelections.Fontscale));
            }

            else if (!InstallPackagesInfo.NodeProp.ProductIsAvailableIn32Or64Platform)
                retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(Color.Red, "\tSetup files do not exist", FontStyle.Regular, FormApplicationsSelections.Fontscale));
            else
                retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(Info.NodeColor(), "\t" + Info.UpgradeStatusValueString(), FontStyle.Regular, FormApplicationsSelections.Fontscale));
            return retVal;
        }

        internal List<FormApplicationsSelections.DescriptionListBoxItem> getProductInstalledOnThiscomputer()
        {
            List<FormApplicationsSelections.DescriptionListBoxItem> retVal = new List<FormApplicationsSelections.DescriptionListBoxItem>();
            // With nothing installed, one blue line appears only when InstallFileConditionState is
            // true; otherwise the list stays empty.
            if (InstallPackagesInfo.InstalledPackages.Count == 0)
            {
                if(InstallPackagesInfo.InstallFileConditionState)
                    retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(Color.Blue, "\t"+InstallPackagesInfo.productName + InstallPackagesInfo.UpgradeStatusValueString(), FontStyle.Regular, FormApplicationsSelections.Fontscale));
            }
            else
            {
                foreach (InstallPackage prodInSetup in InstallPackagesInfo.InstalledPackages)
                {
                    string nameInstalled = "\t" + prodInSetup.ProductNameInThisSetupIncludingVersion;
                    // A non-empty MSI state error is appended after a comma.
                    if (prodInSetup.MsiInstallStateError.Length > 0)
                        nameInstalled += ", " + prodInSetup.MsiInstallStateError;
                    retVal.Add(new FormApplicationsSelections.DescriptionListBoxItem(prodInSetup.NodeColorInstalledProduct(), nameInstalled, FontStyle.Regular, FormApplicationsSelections.Fontscale));
                }
                // Sort uses DescriptionListBoxItem's own default comparison, so installed lines
                // follow that order rather than package order.
                retVal.Sort();
            }
            return retVal;
        }
    }
}
