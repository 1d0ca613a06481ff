/*
 * Loads, checks, saves and exports the product configuration held in the typed
 * InstallPackagesDataSet stored in productConfigDs. Reading uses a schema-validating XmlReader
 * whose problems ValidationCallBack collects, and loads into a scratch dataset with constraints
 * off. verifyConstraints then reports broken rows and nulls and asks the user whether to continue,
 * after which the data is merged into a fresh productConfigDs and constraints are turned on.
 * Writing serializes productConfigDs with XmlSerializer. Results are reported through the
 * LogEventMethod delegate given to the constructor, through message boxes and on the console.
 */
namespace MainProg
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Data;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using System.IO;
    using System.Reflection;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml.Schema;
    using System.Windows.Forms;

    [Localizable(false)]
    public sealed class ProdDataFileApp : IDisposable {
        private bool _disposed;
        /// <summary>
        /// Supplied by the owner; WriteConfigrationDstoXmlFile reports success and failure through
        /// it, with an event-log entry type.
        /// </summary>
        private readonly LogEventMethod _logEventMethod;

        public delegate void LogEventMethod(string logText, System.Diagnostics.EventLogEntryType logType);

        // Dispose() calls Dispose(true) 
        public void Dispose() {
            Dispose(true); //false: appl does not work if one of the disposable class objects is destroyed          
        }

        // The bulk of the clean-up code is implemented in Dispose(bool)  
        private void Dispose(bool disposing) {
            // The flag makes every Dispose call after the first do nothing.
            if (!_disposed) {
                if (disposing) {
                    if (productConfigDs != null)
                        productConfigDs.Dispose();
                }

                // Indicate that the instance has been disposed.
                _disposed = true;
            }
        }
#pragma warning disable CA1805

        /// <summary>
        /// Replaced by every read, set to null when a read fails with an exception, and disposed
        /// together with this object.
        /// </summary>
        public InstallPackagesDataSet productConfigDs;
#pragma warning restore CA1805

        /// <summary>
        /// Collects schema-validation and merge-failure text for one read; it is cleared at the
        /// start of each ReadConfigrationDsFromXmlFile.
        /// </summary>
        private readonly StringBuilder _importvalidationErrors = new StringBuilder();
        public ProdDataFileApp(LogEventMethod logEventMethod) {
            _logEventMethod = logEventMethod;
        }

        public StringBuilder ImportvalidationErrors => _importvalidationErrors;

        [Properties.UsedImplicitly]
        public bool WriteConfigrationDstoXmlFile(string saveFileName) {
            // the Dataset generator has made it a serializable attribute all ready !!!

            XmlSerializer dsSerializer = new XmlSerializer(typeof(InstallPackagesDataSet));
            // Indented with one attribute per line and UTF-8 encoded; CloseOutput makes disposing
            // the writer also close the file it opened.
            XmlWriterSettings saveSettings = new XmlWriterSettings { NewLineOnAttributes = true, Indent = true, ConformanceLevel = ConformanceLevel.Auto, CloseOutput = true, CheckCharacters = true, Encoding = Encoding.UTF8 };
            try {
                // XmlWriter.Create overwrites any existing file at the path.
                using (XmlWriter writer = XmlWriter.Create(saveFileName, saveSettings)) {
                    dsSerializer.Serialize(writer, productConfigDs);
                    Console.WriteLine("Successfully created config file: \n\t" + saveFileName);
                    // Logs the row counts of the InstallPackages and ProductGroups tables as
                    // products and packages.
                    _logEventMethod("Successfully saved configuration for:" + "\n\t" + productConfigDs.InstallPackages.Count + " products, included in" + "\n\t" + productConfigDs.ProductGroups.Count + " packages", System.Diagnostics.EventLogEntryType.Information);
                }
                return true;
            } catch (UnauthorizedAccessException e) {
                _logEventMethod(e.Message + "\n" + e.InnerException, System.Diagnostics.EventLogEntryType.Error);
                return false;
            } catch (Exception e) {
                Console.WriteLine(e.Message);
                _logEventMethod(e.Message + "\n" + e.InnerException, System.Diagnostics.EventLogEntryType.Error);
                return false;
            }
        }

        internal void ValidationCallBack(object sender, ValidationEventArgs args) {
            // Called for each schema warning or error the reader raises; the read carries on, and
            // the collected text is shown in one message box afterwards.
            _importvalidationErrors.Append(args.Exception + "\n");
        }

        internal void DataSMergeFailed(object sender, MergeFailedEventArgs args) {
            // The conflict is printed and also appended to the same log that is shown after the
            // read.
            Console.WriteLine("Merge failed for table " + args.Table.TableName);
            Console.WriteLine("Conflict = " + args.Conflict);
            _importvalidationErrors.Append(args + "\n");
        }

        //reference: http://msdn.microsoft.com/en-us/library/0c898ad2%28v=vs.110%29.aspx
        [Properties.UsedImplicitly]
        public bool ReadConfigrationDsFromXmlFile(string readFileName, bool showImportWarnings) {
            // Returns false when the file cannot be read or parsed, or when the user cancels a
            // verifyConstraints dialog. Otherwise it returns the result of a last
            // verifyConstraints pass over the merged data, which shows a dialog only if
            // constraints still fail.
            try {
                _importvalidationErrors.Clear();
                XmlReaderSettings readSettings = new XmlReaderSettings {
                    ConformanceLevel = ConformanceLevel.Auto,
                    CheckCharacters = true,
                    ValidationType = ValidationType.Schema
                };
                readSettings.ValidationEventHandler += ValidationCallBack;
                // ProcessSchemaLocation lets the reader validate against a schema location given
                // inside the XML file itself.
                readSettings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;

                using (InstallPackagesDataSet reloadedDs = new InstallPackagesDataSet()) {
                    // A fresh dataset is assigned before reading, so if verifyConstraints refuses
                    // below, productConfigDs is left empty rather than holding the previous
                    // configuration.
                    productConfigDs = new InstallPackagesDataSet();
                    using (XmlReader reader = XmlReader.Create(readFileName, readSettings)) {
                        productConfigDs.MergeFailed += DataSMergeFailed;
                        using (InstallPackagesDataSet ds = new InstallPackagesDataSet()) {
                            ds.MergeFailed += DataSMergeFailed;
                            // Constraints stay off while loading, so rows that break keys or
                            // not-null rules still load and can be listed by verifyConstraints
                            // instead of failing the read at the first bad row.
                            ds.EnforceConstraints = false;
                            // IgnoreSchema ignores any inline schema in the file and reads only
                            // data that fits the typed dataset's built-in tables.
                            ds.ReadXml(reader, XmlReadMode.IgnoreSchema);
                            // Passing showImportWarnings asks verifyConstraints to list every null
                            // cell as well; a Cancel from the user ends the read with false.
                            if (!verifyConstraints(ds, showImportWarnings))
                                return false;
                            productConfigDs.Merge(ds);
                            productConfigDs.AcceptChanges();
                            // Turning constraints back on checks the merged rows and throws a
                            // ConstraintException if any still break them, which the first catch
                            // below handles.
                            productConfigDs.EnforceConstraints = true;
                        }
                    }
                    // Schema problems do not stop the import; they are shown together once loading
                    // has finished.
                    if (_importvalidationErrors.Length > 0)
                        MessageBox.Show("Data import validation errors:" + "\n" + _importvalidationErrors);
                    bool bDataIsComplete = true;
                    string dataErrorMessage = "";
                    // Rows flagged with errors after the merge are listed per table, with each
                    // column error, as a warning only; the read still goes on to the final check.
                    foreach (DataTable table in productConfigDs.Tables) {
                        if (table.HasErrors) {
                            bDataIsComplete = false;
                            DataRow[] rowsInError = table.GetErrors();
                            dataErrorMessage += "\n -- table " + table.TableName + " has " + rowsInError.Length + " error(s)";
                            foreach (DataRow dr in rowsInError) {
                                dataErrorMessage = dr.GetColumnsInError().Aggregate(dataErrorMessage, (current, dc) => current + "\n" + dr.GetColumnError(dc));
                            }
                        }
                    }
                    if (!bDataIsComplete) //rows with nulls can no longer be accepted (January 2021)
                        MessageBox.Show(dataErrorMessage);
                }
            } catch (ConstraintException e) {
                // A constraint failure is shown, but productConfigDs is kept and control falls
                // through to the final check. This catch must stay ahead of the DataException one,
                // because ConstraintException derives from DataException.
                MessageBox.Show(e.Message);
            } catch (DataException e) {
                string completeMessage = e.Message;
                if (e.InnerException != null) {
                    completeMessage += "\n" + e.InnerException;
                }
                MessageBox.Show(completeMessage);
                Console.WriteLine(completeMessage + " (" + MethodBase.GetCurrentMethod()?.Name + ")");
                // A failed read leaves no configuration at all, so callers must check the result
                // before using productConfigDs.
                productConfigDs = null;
                return false;
            } catch (Exception e) {
                MessageBox.Show(e.Message + "\n" + e.InnerException);
                productConfigDs = null;
                return false;
            }
            return verifyConstraints(productConfigDs, false);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal static bool verifyConstraints(DataSet ds, bool bShowAllNullValues) {
            DataSet dsCopy = ds.Copy();
            bool bDataIsComplete = true;
            string dataErrorMessage = " == Checking dataset constraints: " + ds.DataSetName + " containing " + ds.Tables.Count + " tables";
            try {
                // Enabling constraints on the copy throws when any row breaks a key or relation;
                // the catch then gathers every row error, table by table, into the report.
                dsCopy.EnforceConstraints = true;
            } catch {
                foreach (DataTable table in dsCopy.Tables) {
                    if (table.HasErrors) {
                        bDataIsComplete = false;
                        DataRow[] rowsInError = table.GetErrors();
                        dataErrorMessage += "\n -- table " + table.TableName + " has " + rowsInError.Length + " error(s)";
                        foreach (DataRow dr in rowsInError) {
                            foreach (DataColumn dc in dr.GetColumnsInError()) {
                                dataErrorMessage += "\n" + dr.GetColumnError(dc);
                            }
                        }
                    }
                }
            }
            // Optional scan that lists every row with a null cell, as one tab-separated line per
            // row with <NULL> in the empty cells.
            if (bShowAllNullValues)
                foreach (DataTable table in dsCopy.Tables) {
                    string strData = "";
                    int nRows = 0;
                    foreach (DataRow row in table.Rows) {
                        row.BeginEdit();
                        string strRow = "";
                        bool aNullValueFound = false;
                        for (int n = 0; n < table.Columns.Count; n++) {
                            if (row[n] is DBNull) {
                                bool convertDbNull = false;
                                // In ProductGroups, nulls at column positions 5 and 6 are filled
                                // with "XXX" and false and are not counted as missing; every other
                                // null marks the data incomplete. Example: a ProductGroups row
                                // that is null only at position 6 shows false there and is not
                                // listed.
                                if (table.TableName.Equals("ProductGroups")) {
                                    switch (n) {
                                        case 5:
                                            row[n] = "XXX";
                                            convertDbNull = true;
                                            break;
                                        case 6:
                                            row[n] = false;
                                            convertDbNull = true;
                                            break;
                                    }
                                }
                                if (convertDbNull)
                                    strRow += "\t" + row[n];
                                else {
                                    bDataIsComplete = false;
                                    aNullValueFound = true;
                                    strRow += "\t<NULL>";
                                }
                            } else
                                strRow += "\t" + row[n];
                        }
                        if (aNullValueFound) {
                            strData += "\n # " + strRow;
                            nRows++;
                        }
                        row.EndEdit();
                        row.AcceptChanges(); // must accept changes before IntegerConstraints below

                    }
                    if (!string.IsNullOrEmpty(strData))
                        dataErrorMessage += "\n ==== table " + table.TableName + " has errors in " + nRows + " rows, of total " + table.Rows.Count + strData + " rows";
                }
            bool bAllowImport = true;
            // No dialog appears when no problem was found, so in that case the method always
            // returns true.
            if (false == bDataIsComplete && MessageBox.Show(dataErrorMessage, "", MessageBoxButtons.OKCancel) != DialogResult.OK) {
                bAllowImport = false;
            }
            return bAllowImport;
        }

        internal void exportPackagesToCSVfile(string fileNameCSV) {
            // Writes one tab-separated line per InstallPackages row, UpgradeCode then ProductName;
            // an existing file at the path is overwritten.
            using (StreamWriter writer = new StreamWriter(fileNameCSV)) {
                foreach (InstallPackagesDataSet.InstallPackagesRow row in productConfigDs.InstallPackages.Rows)
                    writer.WriteLine(row.UpgradeCode + "\t" + row.ProductName);
                writer.Flush();
            }
        }
    }
}
