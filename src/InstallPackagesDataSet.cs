/*
 * Defines a typed DataSet for the product configuration: three tables built on one generic base,
 * each with a typed row class whose properties read columns by name. The constructor registers the
 * tables under the names the accessor properties look up, so the strings in each table constructor
 * and in each property must agree. Required columns refuse nulls, optional ones default to null
 * and have IsNull checks, and the key columns keep product names and group names unique within
 * their tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace MainProg
{
    /// <summary>
    /// The products and product groups of SoftwareProducts.xml: one row per product in
    /// InstallPackages, one per group in ProductGroups, and the products of each group in
    /// ProductGroupPackages.
    /// </summary>
    [Serializable]
    [Localizable(false)]
    public class InstallPackagesDataSet : DataSet
    {
        public InstallPackagesDataSet()
        {
            // The DataSet name is also the root element name when the set is written as XML.
            DataSetName = "InstallPackagesDataSet";
            Tables.Add(new InstallPackagesDataTable());
            Tables.Add(new ProductGroupsDataTable());
            Tables.Add(new ProductGroupPackagesDataTable());
        }

        /// <summary>
        /// Looked up by table name and cast, so a table registered under another name makes this
        /// return null.
        /// </summary>
        public InstallPackagesDataTable InstallPackages => (InstallPackagesDataTable)Tables["InstallPackages"];

        public ProductGroupsDataTable ProductGroups => (ProductGroupsDataTable)Tables["ProductGroups"];

        public ProductGroupPackagesDataTable ProductGroupPackages => (ProductGroupPackagesDataTable)Tables["ProductGroupPackages"];

        /// <summary>
        /// A table of typed rows. Columns are added in the order given; an optional column allows
        /// nulls, and a key column is the primary key.
        /// </summary>
        public abstract class TypedTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
        {
            protected TypedTable(string tableName, string keyColumn, params (string Name, Type Type, bool Optional, object Default)[] columns)
                : base(tableName)
            {
                // A null default becomes DBNull, so an optional column left unset reads as null.
                // Example: ProductGroupNameShort passes a string default, so a group row without
                // that value gets the default instead of breaking the not-null rule.
                foreach (var (name, type, optional, defaultValue) in columns)
                    Columns.Add(new DataColumn(name, type) { AllowDBNull = optional, DefaultValue = defaultValue ?? DBNull.Value });
                // A null key name leaves the table without a primary key, which allows duplicate
                // rows.
                if (keyColumn != null)
                    PrimaryKey = new[] { Columns[keyColumn] };
            }

            public int Count => Rows.Count;

            /// <summary>
            /// The cast works because GetRowType and each NewRowFromBuilder make the table create
            /// TRow rows.
            /// </summary>
            public IEnumerator<TRow> GetEnumerator() => Rows.Cast<TRow>().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

            /// <summary>
            /// Tells DataTable which row class to create, alongside the NewRowFromBuilder
            /// overrides.
            /// </summary>
            protected override Type GetRowType() => typeof(TRow);
        }

        public class InstallPackagesDataTable : TypedTable<InstallPackagesRow>
        {
            /// <summary>
            /// ProductName is the key, so two products with the same name cannot both be loaded;
            /// every column except ProductVersionOverride must hold a value.
            /// </summary>
            public InstallPackagesDataTable() : base("InstallPackages", "ProductName",
                ("UpgradeCode", typeof(string), false, null),
                ("ProductName", typeof(string), false, null),
                ("ProductNamePlatformTwin", typeof(string), false, null),
                ("ProductDescription", typeof(string), false, null),
                ("UniqueProductCodeInEachVersion", typeof(bool), false, null),
                ("ProductNameContainsVersion", typeof(bool), false, null),
                ("Prod64bitsProp", typeof(string), false, null),
                ("DbProductCategory", typeof(string), false, null),
                ("SetupExeFilePath", typeof(string), false, null),
                ("SetupExeFileArguments", typeof(string), false, null),
                ("InstallFileCondition", typeof(string), false, null),
                ("InstallRegistryCondition", typeof(string), false, null),
                ("UsesWorkspaceFolder", typeof(bool), false, null),
                ("IncludeAllFilesInSetupFilesFolder", typeof(bool), false, null),
                ("ProductVersionOverride", typeof(string), true, null))
            {
            }

            /// <summary>
            /// Rows.Find searches the ProductName key and returns null when no row matches.
            /// </summary>
            public InstallPackagesRow FindByProductName(string productName) => (InstallPackagesRow)Rows.Find(productName);

            /// <summary>
            /// Makes NewRow produce InstallPackagesRow objects.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new InstallPackagesRow(builder);
        }

        public class ProductGroupsDataTable : TypedTable<ProductGroupsRow>
        {
            /// <summary>
            /// ProductGroup is the key. ShowAllApplicationsGroup defaults to false, and three
            /// columns may be null.
            /// </summary>
            public ProductGroupsDataTable() : base("ProductGroups", "ProductGroup",
                ("ProductGroup", typeof(string), false, null),
                ("ProductGroupDescription", typeof(string), false, null),
                ("GroupIsMemberOfProductGroup", typeof(string), true, null),
                ("DbProductGroupCategory", typeof(string), true, null),
                ("groupIconFile", typeof(string), true, null),
                ("ProductGroupNameShort", typeof(string), false, "XXX"),
                ("ShowAllApplicationsGroup", typeof(bool), false, false))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ProductGroupsRow(builder);
        }

        public class ProductGroupPackagesDataTable : TypedTable<ProductGroupPackagesRow>
        {
            /// <summary>
            /// No key, because a product may belong to several groups and a pair may repeat.
            /// </summary>
            public ProductGroupPackagesDataTable() : base("ProductGroupPackages", null,
                ("ProductGroup", typeof(string), false, null),
                ("ProductName", typeof(string), false, null),
                ("CoreProductInGroup", typeof(bool), false, null))
            {
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new ProductGroupPackagesRow(builder);
        }

        public class InstallPackagesRow : DataRow
        {
            internal InstallPackagesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each getter casts the stored value. A column holding DBNull makes the cast throw
            /// InvalidCastException, which is why the optional column has an IsNull check.
            /// </summary>
            public string UpgradeCode => (string)this["UpgradeCode"];
            public string ProductName => (string)this["ProductName"];
            public string ProductNamePlatformTwin => (string)this["ProductNamePlatformTwin"];
            public string ProductDescription => (string)this["ProductDescription"];
            public bool UniqueProductCodeInEachVersion => (bool)this["UniqueProductCodeInEachVersion"];
            public bool ProductNameContainsVersion => (bool)this["ProductNameContainsVersion"];
            public string Prod64bitsProp => (string)this["Prod64bitsProp"];
            public string DbProductCategory => (string)this["DbProductCategory"];
            public string SetupExeFilePath => (string)this["SetupExeFilePath"];
            public string SetupExeFileArguments => (string)this["SetupExeFileArguments"];
            public string InstallFileCondition => (string)this["InstallFileCondition"];
            public string InstallRegistryCondition => (string)this["InstallRegistryCondition"];
            public bool UsesWorkspaceFolder => (bool)this["UsesWorkspaceFolder"];
            public bool IncludeAllFilesInSetupFilesFolder => (bool)this["IncludeAllFilesInSetupFilesFolder"];
            /// <summary>
            /// Read only after IsProductVersionOverrideNull returns false, as
            /// InitMelvenixInstallerPackages does.
            /// </summary>
            public string ProductVersionOverride => (string)this["ProductVersionOverride"];
            public bool IsProductVersionOverrideNull() => IsNull("ProductVersionOverride");
        }

        public class ProductGroupsRow : DataRow
        {
            internal ProductGroupsRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ProductGroup => (string)this["ProductGroup"];
            public string ProductGroupDescription => (string)this["ProductGroupDescription"];
            /// <summary>
            /// Null for a top-level group; check IsGroupIsMemberOfProductGroupNull first, as the
            /// group expansion does.
            /// </summary>
            public string GroupIsMemberOfProductGroup => (string)this["GroupIsMemberOfProductGroup"];
            public string DbProductGroupCategory => (string)this["DbProductGroupCategory"];
            public string groupIconFile => (string)this["groupIconFile"];
            public string ProductGroupNameShort => (string)this["ProductGroupNameShort"];
            public bool ShowAllApplicationsGroup => (bool)this["ShowAllApplicationsGroup"];
            public bool IsGroupIsMemberOfProductGroupNull() => IsNull("GroupIsMemberOfProductGroup");
            public bool IsDbProductGroupCategoryNull() => IsNull("DbProductGroupCategory");
            public bool IsgroupIconFileNull() => IsNull("groupIconFile");
        }

        public class ProductGroupPackagesRow : DataRow
        {
            internal ProductGroupPackagesRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ProductGroup => (string)this["ProductGroup"];
            public string ProductName => (string)this["ProductName"];
            public bool CoreProductInGroup => (bool)this["CoreProductInGroup"];
        }
    }
}
