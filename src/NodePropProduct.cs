using System;

namespace MainProg
{
    /// <summary>
    /// Information and methods that are needed in Setup module in itself
    /// </summary>
    [Serializable]
    public class NodePropProduct
    {
        private string _productName;
        internal bool _defaultInheritCheck;
        internal bool Checked;
        internal bool ProductMinorUpgrade;
        internal bool ProductMinorUpgradeHigherRevision;
        internal bool ProductMinorUpgradeSameRevision;
        internal int ProductMinorUpgradeHigerRevisionCompareValue;
        internal bool ThisIsAMajorUpdate;
        internal bool ThisMajorMinorBuildVersionIsInstalled;
        internal bool ANewerVersionIsInstalled;
        internal bool ANewerVersionIsInstalledOtherPlatform;
        internal bool SetupVersionInstalled;
        internal bool Disabled;
        [NonSerialized]
        internal readonly InstallPackages Product;

        internal bool defaultInheritCheck
        {
            get
            {
                if (_defaultInheritCheck)
                {
                    if(ProductCanBeInstalled())
                        return true;
                }
                // A selected product that cannot be installed itself can still default to checked,
                // but only as a 32-bit build inside 64 bits, and only when its platform twin is
                // neither installed by setup nor installable.
                if (!Product.Product64BitsProp.Equals(InstallPackages.prod64bitsProp._32bitsExistIn64bits))
                    return false;

                var products = Program.AppConfig.MelvenixInstPkgs;
                // The twin is looked up by name in the shared package list; a missing twin counts
                // as not inheriting the check.
                var product = products.Find(o => o.productName == Product.ProductNamePlatformTwin);
                if (product == null)
                    return false;
                if (!product.NodeProp.SetupVersionInstalled && !product.NodeProp.ProductCanBeInstalled())
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Indicate if a product is installed
        /// </summary>
        internal bool OneVersionIsInstalled
        {
            get
            {
                var pk = Program.AppConfig.MelvenixInstPkgs;
                InstallPackages p = pk.Find(o => o.productName == _productName);
                if (p == null)
                    return false;
                // An install-file condition counts as installed even with no installed packages.
                if (p.InstalledPackages.Count > 0 || p.InstallFileConditionState)
                    return true;
                return false;
            }
        }

        internal bool ProductIsAvailableInSetupFolder  // Can be in either the master or equal platform (32-64 bit)
        {
            get
            {
                var pk = Program.AppConfig.MelvenixInstPkgs;
                // Only this product's own name is looked up; the 32/64-bit twin has its own node
                // and answers for itself.
                InstallPackages p = pk.Find(o => o.productName == _productName); // 3264 bit platform twins is handled individually so no need to issue two call for the same product name
                if (p == null)
                    return false;
                if (p.InstnewPackage.Count > 0)
                    return true;
                return false;
            }
        }

        internal bool ProductIsAvailableIn32Or64Platform // May be in either the master or first platform  (32-64 bit) or both
        {
            get
            {
                if(Product.InstnewPackage.Count > 0)
                    return true;
                // The twin only counts on a 64-bit system, where both platforms can be installed.
                if (Environment.Is64BitOperatingSystem)
                {
                    var products = Program.AppConfig.MelvenixInstPkgs;
                    InstallPackages pkProd = products.Find(o => o.productName == Product.ProductNamePlatformTwin);
                    if (pkProd == null)
                        return false;
                    if (pkProd.InstnewPackage.Count > 0)
                        return true;
                }
                return false;
            }
        }
        internal bool OneVersionIsInstalled3264
        {
            get
            {
                // Installed if this product has packages or a setup version, or if its twin has
                // installed packages; the twin's setup-installed flag is not checked.
                if (Product.InstalledPackages.Count > 0 || Product.NodeProp.SetupVersionInstalled)
                    return true;

                if (Product.ProductNamePlatformTwin.Length > 0)
                {
                    var products = Program.AppConfig.MelvenixInstPkgs;
                    InstallPackages p = products.Find(o => o.productName == Product.ProductNamePlatformTwin);

                    if (p != null && p.InstalledPackages.Count > 0)
                        return true;
                }

                return false;
            }
        }
        internal bool ProductIsSelected3264
        {
            get
            {
                // Selected if this product or its twin is checked; an empty twin name skips the
                // lookup.
                if (Product.NodeProp.Checked)
                    return true;

                if (Product.ProductNamePlatformTwin.Length > 0)
                {
                    var products = Program.AppConfig.MelvenixInstPkgs;
                    InstallPackages p = products.Find(o => o.productName == Product.ProductNamePlatformTwin);

                    if (p != null && p.NodeProp.Checked)
                        return true;
                }

                return false;
            }
        }

        internal bool ThisIsANewerVersion3264
        {
            get
            {
                // Minor upgrades count only for this product; for the twin, only a major update
                // counts.
                if (Product.NodeProp.ThisIsAMajorUpdate)
                    return true;

                if (Product.NodeProp.ProductMinorUpgrade)
                {
                    if (Product.NodeProp.ProductMinorUpgradeHigherRevision || Product.NodeProp.ProductMinorUpgradeSameRevision)
                        return true;
                }

                if (Product.ProductNamePlatformTwin.Length > 0)
                {
                    var products = Program.AppConfig.MelvenixInstPkgs;
                    InstallPackages p = products.Find(o => o.productName == Product.ProductNamePlatformTwin);

                    if (p != null && p.NodeProp.ThisIsAMajorUpdate)
                        return true;
                }
                    
                return false;
            }
        }

        internal NodePropProduct(InstallPackages product)
        {
            Product = product;
            InitializeNodeProp(product.productName);
        }

        /// <summary>
        /// Resets the selection and upgrade flags to a fresh state. _defaultInheritCheck,
        /// ThisMajorMinorBuildVersionIsInstalled and the revision compare value are left as they
        /// were.
        /// </summary>
        internal void InitializeNodeProp(string nodeProductName)
        {
            _productName = nodeProductName;
            
            Checked = false;
            ProductMinorUpgrade = false;
            ThisIsAMajorUpdate = false;
            ANewerVersionIsInstalled = false;
            ANewerVersionIsInstalledOtherPlatform = false; //  Usefull when a 32/64-bit platform twin product exist
            ProductMinorUpgradeSameRevision = false;
            ProductMinorUpgradeHigherRevision = false;
            SetupVersionInstalled = false;
            Disabled = false;
        }

        /// <summary>
        /// Set a product to a new state valid for Product.InstallationStates.NewInstallation Installation state
        /// </summary>
        /// <param name="newNodeState">New state of the product</param>
        /// <param name="bUseInheritCheck">Use Inheritance when product is installed</param>
        internal void SetNewState(bool newNodeState, bool bUseInheritCheck)
        {
            // When the node state is false, only Checked is cleared, and only for an installable
            // product; a setup-installed or disabled node keeps its check.
            if (newNodeState) // grey: true are set when you scan the product in the Scan module
            {               
                // Nothing changes for a product that cannot be installed.
                if (ProductCanBeInstalled())
                {
                    if(bUseInheritCheck)
                    {
                        // A newer installed version always wins over inheritance and forces the
                        // node unchecked.
                        if (ANewerVersionIsInstalled)
                        {
                            Checked = false;
                            return;
                        }

                        // A major update takes the inherited default, so an unchecked default
                        // leaves it unchecked; the minor-upgrade test below can still override
                        // this with true.
                        if (!OneVersionIsInstalled || (OneVersionIsInstalled && ThisIsAMajorUpdate))
                        {
                            Checked = defaultInheritCheck;
                        }

                        if (OneVersionIsInstalled && (ProductMinorUpgrade || ProductMinorUpgradeSameRevision || ProductMinorUpgradeHigherRevision))
                        {
                            Checked = true;
                            return;
                        }
                    }
                    else
                    {
                        Checked = true;
                        return;
                    }
                }
            }
            else //false are set when the product is installed
            {
                if (ProductCanBeInstalled())
                {
                    Checked = false;
                }
            }
        }
        /// <summary>
        /// Is the product checked by the user before installation
        /// </summary>
        /// <returns>true if product is checked and will be installed</returns>
        internal bool CheckedForInstallation()
        {
            // A product already installed by setup is never counted for installation, even when
            // Checked is set.
            if (SetupVersionInstalled)
                return false;

            // With a newer version installed, Checked alone decides, and Disabled is not
            // consulted.
            if (ANewerVersionIsInstalled)
            {
                if (Checked)
                    return true;
                else
                    return false;
            }

            // Disabled overrides Checked, so a disabled node is never installed from here.
            if (Disabled)  // Node can not be un(checked) but may be reinstalled in lab or scan module if complete separate _productName\ folder still exist
                return false;
            else if (Checked)
                return true;

            return false;
        }

        /// <summary>
        /// Set the type of icon in the product tree control based on the states InstnewPackage
        /// NB whenever there is states by a child , i.e. the product is installed the parents will be updated for you to update the iconindex when you call this method. See Code Area: IconNumberUpdateByAreaInMELVENIX_Setup
        /// </summary>
        internal NodeiconIndex GetProductIconIndex()
        {
            // The order of these tests sets the icon priority: setup-installed first, then a newer
            // installed version, then disabled, then the user's check, then upgrade states.
            // Reordering changes which icon a product with several flags shows.
            if (SetupVersionInstalled)  // check if node color is 'green' 
                return NodeiconIndex.CheckedBlue;

            if (ANewerVersionIsInstalled)
            {
                if (Checked)
                    return NodeiconIndex.CheckedBlack;
                else
                    return NodeiconIndex.CheckedBlueViolet;
            }
            //Attention the icons are sorted in a prior ord according - changing oder and ord may create havoc at installation
            if (Disabled) // color red - attention when a product is disabled - we are always in the else clause
            {
                // Within a disabled node, an install-file condition takes priority over the
                // installed tests that follow.
                if (Product.InstallFileConditionState)
                    return NodeiconIndex.CheckedBluePartlyRed;
                else if (!OneVersionIsInstalled)// install fix - e.g missing visual studio files - color red unik
                    return NodeiconIndex.UncheckedRed;
                else if (OneVersionIsInstalled3264)
                    return NodeiconIndex.CheckedBluePartlyRed;
                return NodeiconIndex.Disabled; // Maintenance install if a product still are on the setup folder - but no product files are available - such products has been deleted from the machine but still the uninstall files still exist (msi - blueviolet color)
            }

            if (Checked) // color violet  - product is checked and files are available for installation
                return NodeiconIndex.CheckedBlack; // when a product is installed - product must be rescanned (in scan module) to get this color state, but since it is installed - this is not a major case

            if (ThisIsAMajorUpdate)
                return NodeiconIndex.CheckPartly;

            // A same-revision minor upgrade shows partly checked only when no higher revision was
            // found; with a higher revision it falls through to the installed test below.
            if (ProductMinorUpgradeSameRevision && !ProductMinorUpgradeHigherRevision)
                return NodeiconIndex.CheckedBluePartly;

            if (OneVersionIsInstalled) // color blue having an installed version
                return NodeiconIndex.CheckedBluePartly; // partly check - (minor upgrade may exist)

            return NodeiconIndex.Unchecked;
        }
        /// <summary>
        /// Can the product be selected, activated for installation, minor upgrade or major upgrade
        /// if IsSetupVersionInstalled is true a setup version of this product is already installed
        /// in the local disk and the product cannot be selected for installation.
        /// If a product not has been scanned we still don't know what it contains
        /// </summary>
        /// <returns>Is product ready to be installed</returns>
        internal bool ProductCanBeInstalled()
        {            
            // The product cannot be installed when a setup version is present or the node is
            // disabled; in every other case this returns true.
            if (SetupVersionInstalled || Disabled)
                return false;

            return true;
        }
    }
}
