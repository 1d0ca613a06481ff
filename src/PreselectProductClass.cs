/*
 * Keeps the list of products chosen ahead of time for install or uninstall, along with message
 * text for names that could not be taken. Entries match by name after InstallPackage's prefix
 * stripping, case-insensitively, so List.Contains on the list finds duplicates and lookups through
 * PreselectProductClass.Equals. Each Add method checks the name against the application's
 * configured product list before adding. Errors and warnings accumulate as newline-prefixed text
 * that GetErrors and GetWarnings return.
 */
using MainProg.Properties;

namespace MainProg {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    [Localizable(false)]
    internal class PreselectProductClass : IEquatable<PreselectProductClass> {
        private bool _selected;
        /// <summary>
        /// Stays true for the one-argument constructor; only the two-argument constructor can turn
        /// it off.
        /// </summary>
        internal readonly bool UseDefaultInheritCheck = true;
        internal PreselectProductClass(string productName, bool useDefaultInheritCheck) {
            UseDefaultInheritCheck = useDefaultInheritCheck;
            ProductName = productName;
        }
        internal PreselectProductClass(string productName) {
            ProductName = productName;
        }

        internal string ProductName { get; set; }

        /// <summary>
        /// Both names pass through GetProductNameExMelvenixSoftware before an ordinal
        /// case-insensitive comparison, so a name with the stripped prefix and the same name
        /// without it count as equal.
        /// </summary>
        internal bool ProductNameEquals(string otherProductName) {
            return string.Compare(InstallPackage.GetProductNameExMelvenixSoftware(ProductName),
                InstallPackage.GetProductNameExMelvenixSoftware(otherProductName), StringComparison.OrdinalIgnoreCase) == 0;
        }
        internal bool Selected {
            [Properties.UsedImplicitly]
            private get => _selected;
            set => _selected = value;
        }

        public bool Equals(PreselectProductClass other) {
            // An instance with a null or empty ProductName never equals anything, not even another
            // empty name.
            return !string.IsNullOrEmpty(ProductName) && (ProductNameEquals(other.ProductName));
        }
    }
    [Localizable(false)]
    internal class PreselectProductsClass {
        private string _otherErrors;
        private string _otherWarnings;
        private readonly List<PreselectProductClass> _preselectedProducts;
        internal PreselectProductsClass() {
            _preselectedProducts = new List<PreselectProductClass>();
            _otherErrors = "";
            _otherWarnings = "";
        }

        internal bool Contains(string productName) {
            // Builds a throwaway instance so that the list's Contains applies the name equality
            // above.
            return _preselectedProducts != null && (_preselectedProducts.Contains(new PreselectProductClass(productName)));
        }
        internal bool UseDefaultInheritCheck(string productName) {
            // Falls back to true for a product that is not in the list, matching the field's
            // default.
            return Contains(productName) ? _preselectedProducts.Find(o => o.ProductNameEquals(productName)).UseDefaultInheritCheck : true;
        }

        [Localizable(false)]
        internal bool AddProductUninstall(PreselectProductClass newProduct) {
            // An entry already listed counts as success, and the stored entry is not updated.
            if (_preselectedProducts.Contains(newProduct)) return true;

            InstallPackages existingProduct = Program.AppConfig.MelvenixInstPkgs.Find(o => o.productNameIs(newProduct.ProductName));
            if (existingProduct == null) {
                _otherErrors += "\nProduct does not exist: " + newProduct.ProductName;
                return false;
            } else {
                if (existingProduct.InstalledPackages.Count == 0) {
                    _otherErrors += "\n No version of \"" + newProduct.ProductName + "\" is installed";
                    return false;
                }
                newProduct.Selected = true;
                // Replaces the caller's spelling with the configured name, so later lookups and
                // displays use the configured form.
                newProduct.ProductName = existingProduct.productName;
                _preselectedProducts.Add(newProduct);
            }
            return true;
        }

        internal void AddProduct(PreselectProductClass newProduct) {
            if (_preselectedProducts.Contains(newProduct)) return;

            InstallPackages existingProduct = Program.AppConfig.MelvenixInstPkgs.Find(o => o.productNameIs(newProduct.ProductName));
            // Unlike AddProductUninstall, this returns nothing and keeps the caller's spelling. An
            // unknown product is an error, one with an empty InstnewPackage list is only a
            // warning, and a product whose ProductCanBeInstalled is false is skipped without any
            // message.
            if (existingProduct == null)
                _otherErrors += "\nProduct does not exist: " + newProduct.ProductName;
            else if (existingProduct.InstnewPackage.Count == 0)
                _otherWarnings += "\n product does not exist in setup folder: " + newProduct.ProductName;
            else if (existingProduct.NodeProp.ProductCanBeInstalled()) {
                newProduct.Selected = true;
                _preselectedProducts.Add(newProduct);
            }
        }

        internal string GetErrors() {
            return _otherErrors;
        }

        internal string GetWarnings() {
            return _otherWarnings;
        }
    }
}
