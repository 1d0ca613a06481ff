// Stand-in for the Windows Installer automation object (ProgId "WindowsInstaller.Installer"):
// packages are read with libmsi, installed products are kept in the registry. See README, "Stand-ins".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using WindowsInstaller;

namespace StandIn
{
    [ProgId("WindowsInstaller.Installer")]
    public class InstallerStandIn : Installer
    {
        internal const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public MsiUILevel UILevel { get; set; } = MsiUILevel.msiUILevelBasic;

        /// <summary>
        /// Fields are numbered from 1 and index 0 is out of range here. A Windows Installer record
        /// also has a field 0. An unset field reads as an empty string, as it does on Windows.
        /// </summary>
        public Record CreateRecord(int Count) => new RecordStandIn(new string[Count]);

        /// <summary>
        /// OpenMode is ignored and the package is always opened read-only, whereas Windows
        /// Installer opens it in the mode given.
        /// </summary>
        public Database OpenDatabase(string DatabasePath, object OpenMode) => new DatabaseStandIn(DatabasePath);

        /// <summary>
        /// Options is ignored here.
        /// </summary>
        public Session OpenPackage(object PackagePath, int Options = 0) =>
            new SessionStandIn(PackagePath as DatabaseStandIn ?? new DatabaseStandIn((string)PackagePath));

        public MsiInstallState this[string Product] =>
            ProductKey(Product) != null ? MsiInstallState.msiInstallStateDefault : MsiInstallState.msiInstallStateUnknown;

        /// <summary>
        /// PackageCode, ProductName, VersionString, InstallLocation and LocalPackage of an installed
        /// product; an unknown product or attribute fails, as on Windows.
        /// </summary>
        public string get_ProductInfo(string Product, string Attribute)
        {
            string valueName = Attribute == "ProductName" ? "DisplayName" : Attribute == "VersionString" ? "DisplayVersion" : Attribute;
            string value = ProductKey(Product)?.GetValue(valueName) as string;
            if (value == null)
                throw new COMException("ProductInfo,Product,Attribute");
            return value;
        }

        public StringList get_RelatedProducts(string UpgradeCode)
        {
            List<string> productCodes = new List<string>();
            using (RegistryKey uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey))
                foreach (string productCode in uninstall?.GetSubKeyNames() ?? new string[0])
                    if (string.Equals(ProductKey(productCode)?.GetValue("UpgradeCode") as string, UpgradeCode, StringComparison.OrdinalIgnoreCase))
                        productCodes.Add(productCode.ToUpperInvariant());
            return new StringListStandIn(productCodes);
        }

        internal static RegistryKey ProductKey(string productCode) => Registry.LocalMachine.OpenSubKey(UninstallKey + "\\" + productCode);
    }

    public class StringListStandIn : StringList
    {
        private readonly List<string> _items;

        internal StringListStandIn(List<string> items) => _items = items;

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class RecordStandIn : Record
    {
        private readonly string[] _fields;

        internal RecordStandIn(string[] fields) => _fields = fields;

        public string this[int Field]
        {
            get => _fields[Field - 1] ?? "";
            set => _fields[Field - 1] = value;
        }

        public int FieldCount => _fields.Length;
    }

    /// <summary>
    /// A package opened read-only with libmsi.
    /// </summary>
    public class DatabaseStandIn : Database
    {
        internal readonly IntPtr Handle;

        public DatabaseStandIn(string path)
        {
            Handle = LibMsi.libmsi_database_new(path, 1, null, out IntPtr error);
            if (Handle == IntPtr.Zero)
                throw new COMException("OpenDatabase,DatabasePath,OpenMode");
        }

        /// <summary>
        /// UpdateCount is ignored: the summary information is always read-only and its setter
        /// always throws. Windows Installer allows writes when UpdateCount is above zero. Every
        /// property also comes back as a string, including those that Windows Installer returns as
        /// numbers or dates.
        /// </summary>
        public SummaryInfo this[int UpdateCount = 0] => new SummaryInfoStandIn(this);

        public View OpenView(string Sql) => new ViewStandIn(this, Sql);

        /// <summary>
        /// The rows of a query, each as its fields' strings.
        /// </summary>
        internal List<string[]> Query(string sql, params string[] parameters)
        {
            ViewStandIn view = new ViewStandIn(this, sql);
            view.Execute(parameters.Length > 0 ? new RecordStandIn(parameters) : null);
            List<string[]> rows = new List<string[]>();
            for (Record row = view.Fetch(); row != null; row = view.Fetch())
                rows.Add(Enumerable.Range(1, row.FieldCount).Select(n => row[n]).ToArray());
            view.Close();
            return rows;
        }

        /// <summary>
        /// A property of the Property table, or null.
        /// </summary>
        internal string Property(string name) => Query("SELECT `Value` FROM `Property` WHERE `Property` = ?", name).FirstOrDefault()?[0];
    }

    public class ViewStandIn : View
    {
        private readonly IntPtr _query;

        internal ViewStandIn(DatabaseStandIn database, string sql)
        {
            _query = LibMsi.libmsi_query_new(database.Handle, sql, out IntPtr error);
            if (_query == IntPtr.Zero)
                throw new COMException("OpenView,Sql");
        }

        public void Execute(Record Params = null)
        {
            IntPtr parameters = IntPtr.Zero;
            if (Params != null)
            {
                parameters = LibMsi.libmsi_record_new((uint)Params.FieldCount);
                for (int n = 1; n <= Params.FieldCount; n++)
                    LibMsi.libmsi_record_set_string(parameters, (uint)n, Params[n]);
            }
            if (!LibMsi.libmsi_query_execute(_query, parameters, out IntPtr error))
                throw new COMException("Execute,Params");
        }

        public Record Fetch()
        {
            IntPtr record = LibMsi.libmsi_query_fetch(_query, out IntPtr error);
            if (record == IntPtr.Zero)
                return null;
            string[] fields = new string[LibMsi.libmsi_record_get_field_count(record)];
            for (int n = 0; n < fields.Length; n++)
                fields[n] = LibMsi.Utf8(LibMsi.libmsi_record_get_string(record, (uint)n + 1));
            LibMsi.g_object_unref(record);
            return new RecordStandIn(fields);
        }

        public void Close() => LibMsi.libmsi_query_close(_query, out IntPtr error);
    }

    public class SummaryInfoStandIn : SummaryInfo
    {
        private readonly IntPtr _summaryInfo;

        internal SummaryInfoStandIn(DatabaseStandIn database) => _summaryInfo = LibMsi.libmsi_summary_info_new(database.Handle, 0, out IntPtr error);

        public object this[int Pid]
        {
            get => LibMsi.Utf8(LibMsi.libmsi_summary_info_get_string(_summaryInfo, Pid, out IntPtr error));
            set => throw new COMException("Property,Pid");
        }
    }

    /// <summary>
    /// A session of a package: its properties, the costing actions, and whether the files of the
    /// package fit in the free space where INSTALLDIR lies.
    /// </summary>
    public class SessionStandIn : Session
    {
        private readonly DatabaseStandIn _database;
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        internal SessionStandIn(DatabaseStandIn database) => _database = database;

        public string this[string Name]
        {
            get => _properties.TryGetValue(Name, out string value) ? value : _database.Property(Name) ?? "";
            set => _properties[Name] = value;
        }

        /// <summary>
        /// No action runs and every action name reports success. Windows Installer runs the named
        /// action and returns its outcome.
        /// </summary>
        public MsiDoActionStatus DoAction(string Action) => MsiDoActionStatus.msiDoActionStatusSuccess;

        public bool VerifyDiskSpace
        {
            get
            {
                long neededBytes = _database.Query("SELECT `FileSize` FROM `File`").Sum(row => long.Parse(row[0]));
                DirectoryInfo folder = new DirectoryInfo(Path.GetFullPath(this["INSTALLDIR"].Replace('\\', '/') + "/"));
                while (!folder.Exists)
                    folder = folder.Parent;
                return new DriveInfo(folder.FullName).AvailableFreeSpace >= neededBytes;
            }
        }
    }

    internal static class LibMsi
    {
        private const string Library = "libmsi.so.0";

        [DllImport(Library)] internal static extern IntPtr libmsi_database_new(string path, uint flags, string persist, out IntPtr error);
        [DllImport(Library)] internal static extern IntPtr libmsi_query_new(IntPtr database, string query, out IntPtr error);
        [DllImport(Library)] internal static extern bool libmsi_query_execute(IntPtr query, IntPtr record, out IntPtr error);
        [DllImport(Library)] internal static extern IntPtr libmsi_query_fetch(IntPtr query, out IntPtr error);
        [DllImport(Library)] internal static extern bool libmsi_query_close(IntPtr query, out IntPtr error);
        [DllImport(Library)] internal static extern IntPtr libmsi_record_new(uint count);
        [DllImport(Library)] internal static extern uint libmsi_record_get_field_count(IntPtr record);
        [DllImport(Library)] internal static extern IntPtr libmsi_record_get_string(IntPtr record, uint field);
        [DllImport(Library)] internal static extern bool libmsi_record_set_string(IntPtr record, uint field, byte[] value);
        [DllImport(Library)] internal static extern IntPtr libmsi_summary_info_new(IntPtr database, uint updateCount, out IntPtr error);
        [DllImport(Library)] internal static extern IntPtr libmsi_summary_info_get_string(IntPtr summaryInfo, int property, out IntPtr error);
        [DllImport("libgobject-2.0.so.0")] internal static extern void g_object_unref(IntPtr gObject);

        internal static bool libmsi_record_set_string(IntPtr record, uint field, string value) =>
            libmsi_record_set_string(record, field, Encoding.UTF8.GetBytes((value ?? "") + "\0"));

        internal static string Utf8(IntPtr text)
        {
            if (text == IntPtr.Zero)
                return "";
            int length = 0;
            while (Marshal.ReadByte(text, length) != 0)
                length++;
            byte[] bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
