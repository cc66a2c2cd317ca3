/*
 * Wraps one table of a local SQLite database file for a WPF form. It reads the table's column
 * names from the schema, loads rows into a DataTable whose columns are all strings, and writes
 * edits back as INSERT, UPDATE or DELETE statements built as text. A dictionary snapshot of each
 * column's last loaded or saved value drives change detection and decides whether a save inserts
 * or updates. Row accessors read row 0 of dt, so a load must come before reads or saves. When
 * Globals.Replicate is set, each write also records its SQL text in TRANSACTION_CHANGES, and the
 * two sync methods replay such logged statements between two TableDataAccessSQLServerClass
 * instances.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Data.SQLite;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// State lives in public fields that later calls depend on, so call order matters: the
    /// constructor fills the column list, a load method fills dt and the snapshot, and the save
    /// methods compare row 0 against that snapshot.
    /// </summary>
    public class TableDataAccessSQLLiteClass
    {
        private string connectionString = Globals.DBSQLLocalConnection;
        /// <summary>
        /// Shared by LoadTable, GetColumnsFromTable, UpdateRow and the two load methods, which each
        /// open it and close it again when done, so it is closed between calls. InsertRow,
        /// ExecuteSQL and both DeleteRow overloads open their own short-lived connections instead.
        /// </summary>
        private SQLiteConnection connection;
        private SqlConnection connectionTransaction;
        /// <summary>
        /// Replaced with a new empty collection on each load; nothing in this class adds items to
        /// it.
        /// </summary>
        public ObservableCollection<DataTable> dataCollection;
        /// <summary>
        /// Database type names of the result columns from the last load. LoadDataTable clears the
        /// list before filling it, while LoadDataTableFromSQL appends to whatever it already holds.
        /// </summary>
        public List<string> columntypes = new List<string>();
        /// <summary>
        /// Every column is typed string, and the single-row accessors always read row 0.
        /// </summary>
        public DataTable dt;
        /// <summary>
        /// Column names either come from the schema through GetColumnsFromTable or are replaced by
        /// the result names in LoadDataTableFromSQL. LoadDataTable builds dt from this list, so the
        /// list must already be filled when it runs.
        /// </summary>
        public List<string> columns = new List<string>();
        /// <summary>
        /// Full name exactly as passed, possibly in "schema.table" form; it is what goes into the
        /// SQL text, while Table and SchemaName hold the split parts used for the schema lookup.
        /// </summary>
        public string TableName;
        /// <summary>
        /// Key column name, left out of INSERT column lists and used in the WHERE clause of updates
        /// and deletes.
        /// </summary>
        public string PrimeKey;
        /// <summary>
        /// Set from the key column of a loaded row, from LastInsertRowId after an insert, or to
        /// "-1" by AddNewRecord.
        /// </summary>
        public string PrimeKeyValue;
        /// <summary>
        /// SET clause text that each UpdateRow call rebuilds from scratch.
        /// </summary>
        public string UpdateSet;
        public string SchemaName;
        public string Table;
        /// <summary>
        /// An empty snapshot marks the row as new, so UpdateRow sends it to InsertRow.
        /// LoadDataTableFromSQL and InsertRow fill it; AddNewRecord clears it.
        /// </summary>
        public Dictionary<string, string> prevcolumnvalue = new Dictionary<string, string>();
        /// <summary>
        /// Optional at construction; AddNewRecord assigns its DataContext and UpdateRow passes it
        /// to Utility.Validate.
        /// </summary>
        private System.Windows.Window window;
        /// <summary>
        /// SQL text from the last LoadDataTableFromSQL call that passed one; RefreshTable reruns it
        /// with the current Parameter1 and Parameter2.
        /// </summary>
        public string query = "";
        public string Parameter1 = "";
        public string Parameter2 = "";

        /// <summary>
        /// PrimeKey is set before LoadTable runs. If the database file is absent, the method shows
        /// a message and asks the application to exit, and connection is never created.
        /// </summary>
        public TableDataAccessSQLLiteClass(string tablename, string primekey, System.Windows.Window w = null)
        {
            PrimeKey = primekey;
            window = w;
            SchemaName = "";
            Table = "";
            // Globals.DBSQLLocalConnection is used as a file path, both here and inside every
            // "Data Source=" string.
            if (System.IO.File.Exists(Globals.DBSQLLocalConnection))
            {
                connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";");
                LoadTable(tablename);
                connectionTransaction = new SqlConnection();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Globals.DBSQLLocalConnection + " (Database is Missing... Call Support)");
                // The WinForms exit request does not stop the constructor itself; it still returns
                // normally.
                System.Windows.Forms.Application.Exit();
            }
        }
        /// <summary>
        /// Splits a two-part name, e.g. "main.customer" gives SchemaName "main" and Table
        /// "customer", while "customer" sets only Table. A name with more than one dot keeps the
        /// whole string as Table. The method returns true whenever it completes, since exceptions
        /// are not caught.
        /// </summary>
        public bool LoadTable(string tablename)
        {
            TableName = tablename;
            // GetColumnsFromTable opens only when the connection is closed and closes it itself,
            // so the check that follows covers the case where it is already closed.
            connection.Open();
            Table = tablename;
            string[] arrtablename = TableName.Split('.');
            if (arrtablename.Length == 2)
            {
                SchemaName = arrtablename[0].Trim();
                Table = arrtablename[1].Trim();
            }
            GetColumnsFromTable();
            if (connection.State == ConnectionState.Open) connection.Close();
            return true;
        }
        public void AddNewRecord()
        {
            Parameter2 = " -1";
            PrimeKeyValue = "-1";
            RefreshTable();
            //Get New Record
            dt.Rows.Add();
            //Clear out Previous Value if
            //This form was used for Insert.
            //Reset Window dataContext
            prevcolumnvalue.Clear();
            window.DataContext = dt;
        }
        /// <summary>
        /// Only empties the column list.
        /// </summary>
        public void GetColumnsFromSQL()
        {
            //Clear out 
            columns.Clear();
        }
        /// <summary>
        /// Matches TABLE_NAME without regard to case, and also TABLE_SCHEMA when a schema part was
        /// given. Names are appended in the order the schema collection lists them, and that order
        /// becomes dt's column order in LoadDataTable and the index order for GetColumnByIndex.
        /// </summary>
        public void GetColumnsFromTable()
        {
            //Clear out 
            columns.Clear();
            //Open Connection
            if (!(connection.State == ConnectionState.Open)) connection.Open();
            // Called without restrictions, the "Columns" collection returns rows for every table,
            // which is why the loop filters by name.
            DataTable dtSchema = connection.GetSchema("Columns");
            foreach (DataRow row in dtSchema.Rows)
            {
                if (SchemaName == "")
                {
                    if (row["TABLE_NAME"].ToString().ToLower() == Table.ToLower())
                    {
                        columns.Add(row["COLUMN_NAME"].ToString());
                    }
                }
                else
                {
                    if (row["TABLE_NAME"].ToString().ToLower() == Table.ToLower() && row["TABLE_SCHEMA"].ToString().ToLower() == SchemaName.ToLower())
                    {
                        columns.Add(row["COLUMN_NAME"].ToString());
                    }

                }
            }
            if (connection.State == ConnectionState.Open) connection.Close();
        }

        /// <summary>
        /// Builds a DataTable.Select filter such as "ID = 5" from PrimeKey "ID" and id "5". It
        /// returns the named column of the first matching row, or "" when none match.
        /// </summary>
        public string GetColumnByRowID(string id, string columnName)
        {
            DataRow[] dr = dt.Select(PrimeKey + " = " + id);
            if (dr.Length > 0)
            {
                DataRow drcustomer = dr[0];
                return (string)drcustomer[columnName];
            }
            return "";
        }


        /// <summary>
        /// The three arrays are read by the same index, so argWidths and argHeaders must be at
        /// least as long as argColumns. Columns are created only when the grid has none, so
        /// repeated calls do not add duplicates. The method does not set ItemsSource.
        /// </summary>
        public void LoadDataGrid(System.Windows.Controls.DataGrid dgCustomerSearch, string[] argColumns, int[] argWidths, string[] argHeaders)
        {
            //Set DataGrid Columns
            if (dgCustomerSearch.Columns.Count == 0)
            {
                for (int nColumn = 0; nColumn < argColumns.Length; nColumn++)
                {
                    System.Windows.Controls.DataGridTextColumn gCustomerColumn = new System.Windows.Controls.DataGridTextColumn()
                    {
                        Header = argHeaders[nColumn],
                        Binding = new System.Windows.Data.Binding(argColumns[nColumn]),
                        Width = argWidths[nColumn],
                    };
                    // The first column stays bound but is collapsed, so it is hidden from view.
                    if (nColumn == 0) gCustomerColumn.Visibility = System.Windows.Visibility.Collapsed;
                    dgCustomerSearch.Columns.Add(gCustomerColumn);
                }
                // Turns off auto-generation so that only the columns built above are shown.
                dgCustomerSearch.AutoGenerateColumns = false;
            }
        }
        /// <summary>
        /// Returns true only when a change was found and the user saved it successfully. It returns
        /// false when nothing changed, when the user declines, or when UpdateRow fails. Columns
        /// missing from the snapshot are never compared.
        /// </summary>
        public bool CheckForChanges()
        {
            bool bFound = false;
            //Check for Changes

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                {
                    string value = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();
                    // Index i addresses both dt.Columns and row 0's ItemArray, and the comparison
                    // is on string form.
                    if (value.ToString() != dt.Rows[0].ItemArray[i].ToString())
                    {
                        bFound = true;
                    }
                }
            }
            //If Found let Prompt User
            if (bFound)
            {
                System.Windows.MessageBoxResult responseid = Wpf.Ui.Gallery.Utility.MessageBoxQuestion("Changes have been made.  Would you like to Save?");
                if (responseid == System.Windows.MessageBoxResult.Yes)
                {
                    if (!UpdateRow())
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            return bFound;
        }
        /// <summary>
        /// Commit and Save both just return UpdateRow's result.
        /// </summary>
        public bool Commit()
        {
            return UpdateRow();
        }
        public bool Save()
        {
            return UpdateRow();
        }
        /// <summary>
        /// Validation runs first. An empty snapshot means a new row, which goes to InsertRow and
        /// returns true. Otherwise only columns whose text differs from the snapshot enter the SET
        /// clause. When nothing differs, no SQL runs and the result is still true.
        /// </summary>
        public bool UpdateRow()
        {
            //Update DataTable
            if (!Utility.Validate(window))
            {
                //Show Required Information Message
                Utility.ShowMessage("You are missing Required Information.  Please Correct before Saving.");
                return false;
            }
            if (prevcolumnvalue.Count == 0)
            {
                InsertRow();
                return true;
            }
            //If Required Validated go on to Save
            bool bFound = false;
            UpdateSet = "";
            string storeGUID = "";

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                //if Row contain Field
                if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                {
                    //Get Previous Value
                    string value = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();

                    // A blank GUID column gets a new Guid written into the row before the
                    // comparison, so the new value differs from the blank snapshot value and is
                    // included in the SET clause. storeGUID keeps the row's GUID for the
                    // replication text. This happens only when GUID is in the snapshot.
                    if ((dt.Columns[i].ColumnName.ToString().ToLower() == "guid") && (dt.Rows[0].ItemArray[i].ToString() == ""))
                    {
                        Guid newGuid = Guid.NewGuid();
                        dt.Rows[0][i] = newGuid.ToString();
                        storeGUID = dt.Rows[0][i].ToString();
                    }
                    else
                    if ((dt.Columns[i].ColumnName.ToString().ToLower() == "guid") && (dt.Rows[0].ItemArray[i].ToString() != ""))
                    {
                        storeGUID = dt.Rows[0][i].ToString();
                    }
                    //Compare it against New Value
                    if (value.ToString() != dt.Rows[0].ItemArray[i].ToString())
                    {
                        // The snapshot takes the new value while the clause is being built, before
                        // the UPDATE runs, so a second save without edits finds nothing to send.
                        prevcolumnvalue[dt.Columns[i].ColumnName.ToString()] = dt.Rows[0].ItemArray[i].ToString();
                        //Add To Update Statement
                        string newvalue = dt.Rows[0].ItemArray[i].ToString();
                        if (newvalue.IndexOf("'") > -1)
                        {
                            // Doubles single quotes for the SQL literal, e.g. O'Brien becomes
                            // O''Brien.
                            newvalue = newvalue.Replace("'", "''");
                        }
                        // For example, if NAME changed to Ann and CITY changed to Rome, UpdateSet
                        // becomes "NAME='Ann',CITY='Rome'". Every value is written as a quoted
                        // literal.
                        if (UpdateSet == "")
                            UpdateSet = dt.Columns[i].ColumnName.ToString() + "='" + newvalue + "'";
                        else
                            UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "='" + newvalue + "'";
                        bFound = true;
                    }
                }
            }
            //SQL Statement
            if (bFound)
            {

                // With TableName "customer", PrimeKey "ID" and PrimeKeyValue "12", sqlLocal reads
                // "UPDATE customer SET … WHERE ID = '12' AND  STORE = '7' " for store 7. sqlGUID
                // names the row by GUID instead, and it is used only as the text stored in the
                // replication log.
                string sqlLocal = "UPDATE " + TableName + " SET " + UpdateSet + " WHERE " + PrimeKey + " = '" + PrimeKeyValue + "' AND " + getStoreCondition();
                string sqlGUID = "UPDATE " + TableName + " SET " + UpdateSet + " WHERE GUID = '" + storeGUID + "'";

                connection.Open();
                using (SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sqlLocal, connection))
                {
                    int RowsAffected = 0;
                    // Any exception shows an alert that includes the SQL text and returns false
                    // after closing the connection. RowsAffected is not checked, so an update that
                    // matches no rows still counts as success.
                    try
                    {
                        RowsAffected = cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        Utility.ShowAlert("Query was not able to run on " + TableName + ".  Table might be locked with another application or Corrupt. (" + sqlLocal + ")");
                        if (connection.State == ConnectionState.Open) connection.Close();
                        return false;
                    }
                    if (Globals.Replicate)
                    {
                        // Doubles every quote so that the whole statement can sit inside one
                        // quoted literal of the log INSERT, e.g. NAME='Ann' becomes NAME=''Ann''.
                        string quoteSql = sqlGUID.Replace("'", "''");


                        // Takes the first substring in 8-4-4-4-12 hex form, or "" when there is
                        // none. The SET part comes before the WHERE part, so a GUID-shaped value
                        // being set is found ahead of the row's own GUID.
                        string guidStr = Regex.Match(quoteSql,
                            @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                        // The current Windows user's SID tags the log row, and SyncData filters on
                        // SYSTEMID equal or not equal to this value.
                        WindowsIdentity user = WindowsIdentity.GetCurrent();
                        string sid = user.User.Value;

                        // FIELDNAME and FIELDVALUE are stored as null. DATETIMESTAMP is
                        // DateTime.Now written in the current culture's format, and
                        // TRANSACTIONTYPE is UPDATE.
                        string sql2 =
                            "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                            + Globals.StoreNo.ToString() + ",'"
                            + TableName + "',null,'"
                            + quoteSql + "','"
                            + guidStr + "',null,'"
                            + DateTime.Now.ToString() + "','"
                            + sid + "','"
                            + "UPDATE"
                            + "')";
                        // Runs on the same open connection, only after the UPDATE has succeeded;
                        // the two statements are not wrapped in one transaction.
                        using (System.Data.SQLite.SQLiteCommand cmd3 = new System.Data.SQLite.SQLiteCommand(sql2, connection))
                        {
                            cmd3.ExecuteNonQuery();
                        }
                    }
                }
                if (connection.State == ConnectionState.Open) connection.Close();
            }
            return true;
        }

        /// <summary>
        /// Picks the store column, STORENO or STORE, by the whole lower-cased TableName, so
        /// schema-qualified names fall through to STORE. For example, "ar" with store 7 yields "
        /// STORENO = '7' ". The padding spaces let the result be appended directly after WHERE or
        /// AND.
        /// </summary>
        public string getStoreCondition()
        {
            if (TableName.ToLower() == "ar")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "cashbox")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "class")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "coupon")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "customer")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "custtag")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "dcitem")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "dcprice")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "hotelrte")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "invoice")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "invoicehistory")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "issues")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "orders")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "paramtable")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "store")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "subdcitem")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "ticketserver")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "transaction_changes")
                return " STORE = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "upcharge")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "users")
                return " STORE = '" + Globals.StoreNo + "' ";
            else
                return " STORE = '" + Globals.StoreNo + "' ";
        }
        /// <summary>
        /// Both instances are TableDataAccessSQLServerClass on the same table with key "ID": app
        /// loads with an empty filter and server with the default load. For each app row, it
        /// inserts every non-ID column through server.ExecuteSQL, then writes the GUID back to the
        /// app row by ID. Column names come from server.dt by index while the loop runs to app.dt's
        /// column count, so both tables must have the same columns in the same order.
        /// </summary>
        public static void SyncDataFromServer(string tablename)
        {
            TableDataAccessSQLServerClass app = new TableDataAccessSQLServerClass(tablename, "ID");
            app.LoadDataTable("");

            TableDataAccessSQLServerClass server = new TableDataAccessSQLServerClass(tablename, "ID");
            server.LoadDataTable();
            string colString = "";
            string valString = "";
            string FullSQL = "";
            string guidstr = "";
            string id = "";
            for (int i = 0; i < app.dt.Rows.Count; i++)
            {
                colString = "";
                valString = "";
                guidstr = "";
                for (int a = 0; a < app.dt.Columns.Count; a++)
                {
                    string val = "";
                    val = app.dt.Rows[i][server.dt.Columns[a].ColumnName.ToString()].ToString();
                    // The ID column is left out of the insert, and its value is kept for the
                    // write-back UPDATE.
                    if (server.dt.Columns[a].ColumnName.ToString().ToLower() != "id")
                    {
                        if (server.dt.Columns[a].ColumnName.ToString().ToLower() == "guid") guidstr = val;
                        if (val.Contains("'"))
                        {
                            val = val.Replace("'", "''");
                        }
                        // The first included column starts both lists without a comma, and the
                        // GUID, datetime and boolean handling below applies only from the second
                        // included column onward.
                        if (colString == "")
                        {
                            colString = server.dt.Columns[a].ColumnName.ToString();
                            valString = "'" + val.ToString() + "'";
                        }
                        else
                        {

                            colString = colString + "," + server.dt.Columns[a].ColumnName.ToString();
                            // guidstr keeps the generated value so that the write-back stores the
                            // same GUID that was inserted.
                            if ((server.dt.Columns[a].ColumnName.ToString().ToLower() == "guid") && (val == ""))
                            {
                                guidstr = System.Guid.NewGuid().ToString();
                                valString = valString + ",'" + guidstr + "'";
                            }
                            else if (("datetime" == (server.columntypes[a]).ToLower()))
                            {
                                if (val != "")
                                {
                                    DateTime dt;
                                    if (DateTime.TryParseExact(val, "MM/dd/yyyy h:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
                                    {
                                        valString = valString + ",'" + dt.ToString("yyyy-MM-dd h:mm:ss tt") + "'";
                                    }
                                    else
                                    {
                                        valString = valString + ",'" + val + "'";
                                    }
                                }
                                else
                                {
                                    valString += ",''";
                                }
                            }
                            else if (("boolean" == (server.columntypes[a]).ToLower()))
                            {
                                if (val == "")
                                {
                                    valString += ",'False'";
                                }
                                else
                                {
                                    valString = valString + ",'" + val + "'";
                                }
                            }
                            else
                            {
                                valString = valString + ",'" + val + "'";
                            }
                        }
                    }
                    else
                    {
                        id = val;
                    }
                }
                // For example, columns NAME and CITY give "INSERT INTO customer (NAME,CITY) values
                // ('Ann','Rome')".
                FullSQL = "INSERT INTO " + tablename + " (" + colString + ") values (" + valString + ")";
                server.ExecuteSQL(FullSQL);

                // The ID is appended without quotes, and the write-back runs for every row even
                // when the GUID was not newly generated.
                string FullSQLTrans = "UPDATE " + tablename + " SET GUID = '" + guidstr + "' WHERE ID = " + id;
                app.ExecuteSQL(FullSQLTrans);

            }
        }
        /// <summary>
        /// Reads the last applied ID from an ini file, defaulting to "0". First, each server log
        /// row for this SID and store is copied into app's TRANSACTION_CHANGES, its statement is
        /// run on app, and the row is deleted from the server. Then app log rows from other SIDs
        /// with a higher ID have their statements run on server, and the highest ID reached is
        /// saved. It returns false when app is not connected or the server table is null.
        /// </summary>
        public bool SyncData()
        {
            IniFile MyIni = new IniFile(@"c:\\follow2\follow2.ini");
            string lastid = MyIni.GetValue("DATABASE", "TRANSACTIONID", "0");

            WindowsIdentity user = WindowsIdentity.GetCurrent();
            string sid = user.User.Value;
            TableDataAccessSQLServerClass server = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID");
            // Selects log rows tagged with this machine's SID and store, in ID order.
            server.LoadDataTable("SYSTEMID = '" + sid + "' AND STORE = " + Globals.StoreNo, " ORDER BY ID");
            TableDataAccessSQLServerClass app = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID");

            string serverid = "0";
            string serverGUID = "";
            //FROM THE SERVER TO THE APP
            if (server.FoundRows())
            {
                if ((!app.Connected) || (server.dt == null))
                {
                    return false;
                }
                for (int i = 0; i < server.dt.Rows.Count; i++)
                {
                    string sqlcmd = server.dt.Rows[i]["SQLSTATEMENT"].ToString();
                    // Doubles quotes so the statement can be stored inside a quoted literal.
                    string quoteSql = sqlcmd.Replace("'", "''");


                    string guidStr = Regex.Match(quoteSql,
            @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();


                    // Every copied field passes through QuoteValue. STORE is written as this
                    // machine's store number rather than the value from the source row.
                    string fullSQL =
                        "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                        + Globals.StoreNo.ToString() + ",'"
                        + QuoteValue(server.dt.Rows[i]["TABLENAME"].ToString()) + "','"
                        + QuoteValue(server.dt.Rows[i]["FIELDNAME"].ToString()) + "','"
                        + quoteSql + "','"
                        + QuoteValue(guidStr) + "','"
                        + QuoteValue(server.dt.Rows[i]["FIELDVALUE"].ToString()) + "','"
                        + QuoteValue(server.dt.Rows[i]["DATETIMESTAMP"].ToString()) + "','"
                        + QuoteValue(server.dt.Rows[i]["SYSTEMID"].ToString()) + "','"
                        + QuoteValue(server.dt.Rows[i]["TRANSACTIONTYPE"].ToString())
                        + "')";
                    //From server to App
                    app.ExecuteSQL(fullSQL);
                    //From server to app
                    serverid = server.dt.Rows[i]["ID"].ToString();
                    //Do on app server.
                    using (SQLiteConnection localConnection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";"))
                    {
                        // An empty SQLSTATEMENT is skipped, but the log row is still copied and
                        // the server row still deleted.
                        if (sqlcmd != "")
                        {
                            app.ExecuteSQL(sqlcmd);
                        }

                        // Removes the processed row from the server log so that a later call does
                        // not replay it.
                        string sql = "DELETE FROM TRANSACTION_CHANGES WHERE id = '" + serverid + "' ";
                        server.ExecuteSQL(sql);
                    }
                }
            }
            //FROM THE APP TO THE SERVER
            app.LoadDataTable("SYSTEMID != '" + sid + "' AND ID > " + lastid + " AND STORE = " + Globals.StoreNo);
            if (!app.Connected)
            {
                return false;
            }
            for (int i = 0; i < app.dt.Rows.Count; i++)
            {
                string sqlcmd = app.dt.Rows[i]["SQLSTATEMENT"].ToString();
                if (sqlcmd != "")
                {
                    server.ExecuteSQL(sqlcmd);
                }
                //From app to server, do on server database and only send sql.  no insert id into server.
                lastid = app.dt.Rows[i]["ID"].ToString();
            }
            // This line is reached only after the loop finishes, so an exception during the loop
            // leaves the stored ID unchanged.
            MyIni.SetValue("DATABASE", "TRANSACTIONID", lastid);
            MyIni.Save();
            return true;
        }

        /// <summary>
        /// Null becomes "", and quotes are doubled, e.g. it's becomes it''s.
        /// </summary>
        private static string QuoteValue(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Writes to row 0 without checking that a row exists.
        /// </summary>
        public void SetColumnByName(string columnName, string value)
        {
            dt.Rows[0][columnName] = value;
        }
        /// <summary>
        /// Returns 0 for an empty table or empty text; otherwise double.Parse reads the text using
        /// the current culture and throws FormatException on text that is not a number.
        /// </summary>
        public double GetColumnDoubleByName(string columnName)
        {
            if (dt.Rows.Count == 0) return 0;
            if (dt.Rows[0][columnName].ToString() == "") return 0;
            return double.Parse(dt.Rows[0][columnName].ToString());
        }
        public string GetColumnByName(string columnName)
        {
            if (dt.Rows.Count == 0) return "";
            return dt.Rows[0][columnName].ToString();
        }
        /// <summary>
        /// The default is returned both when there is no row and when the value is empty text.
        /// </summary>
        public string GetColumnByName(string columnName, string defaultvalue)
        {
            if (dt.Rows.Count == 0) return defaultvalue;
            if (dt.Rows[0][columnName].ToString() == "") return defaultvalue;
            return dt.Rows[0][columnName].ToString();
        }
        /// <summary>
        /// Returns true only for "true" in any letter case or for "1"; anything else, including
        /// empty text, gives false. Row 0 is read without checking the row count.
        /// </summary>
        public bool GetColumnBooleanByName(string columnName)
        {
            {
                if ((dt.Rows[0][columnName].ToString().ToLower() == "true") || (dt.Rows[0][columnName].ToString().ToLower() == "1"))
                {
                    return true;
                }
                else return false;
            }
        }
        public bool FoundRows()
        {
            if ((dt == null) || (dt.Rows.Count == 0)) return false;

            return true;

        }
        /// <summary>
        /// Position follows dt's column order, which is the order of the columns list.
        /// </summary>
        public string GetColumnByIndex(int columnNumber)
        {
            return dt.Rows[0][columnNumber].ToString();
        }
        /// <summary>
        /// Runs in two modes. With an empty snapshot, every non-key column is inserted, a blank
        /// GUID gets a new Guid, blank STORE or STORENO gets Globals.StoreNo, and the snapshot is
        /// filled with every column including the key. With a filled snapshot, only changed non-key
        /// columns go into the INSERT. It always returns true, and exceptions propagate to the
        /// caller.
        /// </summary>
        public bool InsertRow()
        {
            //Update SQLite
            bool bFound = false;
            string sqlstr = "";
            string sqlfieldname = "";
            if (prevcolumnvalue.Count == 0)
            {
                bFound = true;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (dt.Columns[i].ColumnName.ToString().ToLower() != PrimeKey.ToLower())
                    {
                        //Add in Guid of none found
                        if ((dt.Columns[i].ColumnName.ToString().ToLower() == "guid") && (dt.Rows[0].ItemArray[i].ToString() == ""))
                        {
                            Guid newGuid = Guid.NewGuid();
                            dt.Rows[0][i] = newGuid.ToString();
                        }
                        //Add in Store
                        if (((dt.Columns[i].ColumnName.ToString().ToLower() == "store") || (dt.Columns[i].ColumnName.ToString().ToLower() == "storeno")) && (dt.Rows[0].ItemArray[i].ToString() == ""))
                        {
                            dt.Rows[0][i] = Globals.StoreNo;
                        }
                        string newvalue = dt.Rows[0].ItemArray[i].ToString();
                        if (newvalue.IndexOf("'") > -1)
                        {
                            newvalue = newvalue.Replace("'", "''");
                        }
                        if (sqlstr == "")
                        {
                            sqlstr = "'" + newvalue + "'";
                            sqlfieldname = dt.Columns[i].ColumnName.ToString();
                        }
                        else
                        {
                            sqlstr = sqlstr + ",'" + newvalue + "'";
                            sqlfieldname = sqlfieldname + "," + dt.Columns[i].ColumnName.ToString();
                        }
                        bFound = true;
                    }

                    // Add would throw on a repeated key, but the snapshot is empty when this
                    // branch starts and DataTable column names are unique, so each name is added
                    // once.
                    prevcolumnvalue.Add(dt.Columns[i].ColumnName.ToString(), dt.Rows[0].ItemArray[i].ToString());
                }
            }
            else
            //Check for Changes
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                    {
                        string value = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();
                        // Unlike the first branch, this path fills GUID or store only for columns
                        // whose value has already changed.
                        if (value.ToString() != dt.Rows[0].ItemArray[i].ToString() && (dt.Columns[i].ColumnName.ToString().ToLower() != PrimeKey.ToLower()))
                        {
                            //Add in Guid of none found
                            if ((dt.Columns[i].ColumnName.ToString().ToLower() == "guid") && (dt.Rows[0].ItemArray[i].ToString() == ""))
                            {
                                Guid newGuid = Guid.NewGuid();
                                dt.Rows[0][i] = newGuid.ToString();
                            }
                            //Add in Store
                            if (((dt.Columns[i].ColumnName.ToString().ToLower() == "store") || (dt.Columns[i].ColumnName.ToString().ToLower() == "storeno")) && (dt.Rows[0].ItemArray[i].ToString() == ""))
                            {
                                dt.Rows[0][i] = Globals.StoreNo;
                            }
                            prevcolumnvalue[dt.Columns[i].ColumnName.ToString()] = dt.Rows[0].ItemArray[i].ToString();
                            string newvalue = dt.Rows[0].ItemArray[i].ToString();
                            if (newvalue.IndexOf("'") > -1)
                            {
                                newvalue = newvalue.Replace("'", "''");
                            }
                            if (sqlstr == "")
                            {
                                sqlstr = "'" + newvalue + "'";
                                sqlfieldname = dt.Columns[i].ColumnName.ToString();
                            }
                            else
                            {
                                sqlstr = sqlstr + ",'" + newvalue + "'";
                                sqlfieldname = sqlfieldname + "," + dt.Columns[i].ColumnName.ToString();
                            }
                            bFound = true;
                        }
                    }
                }
            }
            //SQL Statement else Setup Append
            if (bFound)
            {
                // A dedicated connection is used so that LastInsertRowId is read from the same
                // connection that ran the INSERT.
                using (SQLiteConnection localConnection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";"))
                {
                    // For example, NAME Ann and a blank STORE with store 7 give "INSERT INTO
                    // customer (NAME,STORE) VALUES ('Ann','7')". The statement runs whenever this
                    // block is reached, even if no column was collected.
                    string sql = "INSERT INTO " + TableName + " (" + sqlfieldname + ") VALUES (" + sqlstr + ")";
                    localConnection.Open();
                    using (SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sql, localConnection))
                    {
                        int RowsAffected = cmd.ExecuteNonQuery();
                    }
                    // LastInsertRowId is the rowid of the latest insert on this connection, and it
                    // becomes the key that later UpdateRow and DeleteRow calls use.
                    PrimeKeyValue = localConnection.LastInsertRowId.ToString();
                    if (Globals.Replicate)
                    {
                        // guidStr is the first GUID-shaped text in the INSERT, normally the row's
                        // GUID value.
                        string quoteSql = sql.Replace("'", "''");
                        WindowsIdentity user = WindowsIdentity.GetCurrent();
                        string sid = user.User.Value;

                        string guidStr = Regex.Match(quoteSql,
                @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                        string sql2 =
                            "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                            + Globals.StoreNo.ToString() + ",'"
                            + TableName + "',"
                            + "null" + ",'"
                            + quoteSql + "','"
                            + guidStr + "',"
                            + "null" + ",'"
                            + DateTime.Now.ToString() + "','"
                            + sid + "','"
                            + "INSERT"
                            + "')";
                        using (System.Data.SQLite.SQLiteCommand cmd3 = new System.Data.SQLite.SQLiteCommand(sql2, localConnection))
                        {
                            cmd3.ExecuteNonQuery();
                        }
                    }
                    if (localConnection.State == ConnectionState.Open) localConnection.Close();

                }
            }

            return true;
        }

        /// <summary>
        /// Opens a fresh connection for each call, runs a single statement and discards the row
        /// count. Nothing is written to the replication log.
        /// </summary>
        public void ExecuteSQL(string sql)
        {
            using (SQLiteConnection localConnection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";"))
            {
                localConnection.Open();
                using (SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sql, localConnection))
                {
                    int RowsAffected = cmd.ExecuteNonQuery();
                }
                if (localConnection.State == ConnectionState.Open) localConnection.Close();
            }
        }
        /// <summary>
        /// Deletes by the given key plus the store condition, without a prompt, with the key bound
        /// as a parameter and null treated as "". It always returns true.
        /// </summary>
        public bool DeleteRow(string strID)
        {
            //Update SQLite
            using (SQLiteConnection localConnection = new SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";"))
            {
                string sql = "DELETE FROM " + TableName + " WHERE " + PrimeKey + " = @PrimeKeyValue AND " + getStoreCondition();
                string rowGUID = "";
                localConnection.Open();
                if (Globals.Replicate)
                {
                    // The GUID has to be read before the DELETE, because afterwards the row is
                    // gone. When no row matches, rowGUID stays "", and the logged text and guidStr
                    // end up with an empty GUID.
                    using (SQLiteCommand cmdGUID = new System.Data.SQLite.SQLiteCommand("SELECT GUID FROM " + TableName + " WHERE " + PrimeKey + " = @PrimeKeyValue AND " + getStoreCondition(), localConnection))
                    {
                        cmdGUID.Parameters.AddWithValue("@PrimeKeyValue", strID ?? "");
                        object guidValue = cmdGUID.ExecuteScalar();
                        if (guidValue != null) rowGUID = guidValue.ToString();
                    }
                }
                // Built even when replication is off, but used only as the text stored in the log.
                string sqlGUID = "DELETE FROM " + TableName + " WHERE GUID = '" + rowGUID + "'";
                using (SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sql, localConnection))
                {
                    cmd.Parameters.AddWithValue("@PrimeKeyValue", strID ?? "");
                    int RowsAffected = cmd.ExecuteNonQuery();
                }
                if (Globals.Replicate)
                {
                    string quoteSql = sqlGUID.Replace("'", "''");
                    WindowsIdentity user = WindowsIdentity.GetCurrent();
                    string sid = user.User.Value;
                    string guidStr = Regex.Match(quoteSql,
                            @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                    string sql3 =
                            "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                            + Globals.StoreNo.ToString() + ",'"
                            + TableName + "',"
                            + "null" + ",'"
                            + quoteSql + "','"
                            + guidStr + "',"
                            + "null" + ",'"
                            + DateTime.Now.ToString() + "','"
                            + sid + "','"
                            + "DELETE"
                            + "')";
                    using (System.Data.SQLite.SQLiteCommand cmd3 = new System.Data.SQLite.SQLiteCommand(sql3, localConnection))
                    {
                        cmd3.ExecuteNonQuery();
                    }
                }
                if (localConnection.State == ConnectionState.Open) localConnection.Close();
            }
            return true;

        }
        /// <summary>
        /// Deletes only when the user answers Yes and PrimeKeyValue is not empty. The GUID for the
        /// log comes from row 0 of dt. It returns true whether or not anything was deleted.
        /// </summary>
        public bool DeleteRow()
        {
            bool bFound = false;
            //Prompt User
            System.Windows.MessageBoxResult responseid = Wpf.Ui.Gallery.Utility.MessageBoxQuestion("Are you sure you want to Remove this Record?");
            if (responseid == System.Windows.MessageBoxResult.Yes)
            {
                bFound = true;
            }
            //Update SQLite
            if (bFound && PrimeKeyValue != "")
            {
                using (SQLiteConnection localConnection = new System.Data.SQLite.SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";"))
                {
                    string sql = "DELETE FROM " + TableName + " WHERE " + PrimeKey + " = @PrimeKeyValue AND " + getStoreCondition();
                    string sqlGUID = "DELETE FROM " + TableName + " WHERE GUID = '" + GetColumnByName("GUID") + "'";
                    localConnection.Open();
                    using (SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sql, localConnection))
                    {
                        cmd.Parameters.AddWithValue("@PrimeKeyValue", PrimeKeyValue ?? "");
                        int RowsAffected = cmd.ExecuteNonQuery();
                    }
                    if (Globals.Replicate)
                    {
                        string quoteSql = sqlGUID.Replace("'", "''");
                        WindowsIdentity user = WindowsIdentity.GetCurrent();
                        string sid = user.User.Value;
                        string guidStr = Regex.Match(quoteSql,
                                @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                        string sql3 =
                                "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                                + Globals.StoreNo.ToString() + ",'"
                                + TableName + "',"
                                + "null" + ",'"
                                + quoteSql + "','"
                                + guidStr + "',"
                                + "null" + ",'"
                                + DateTime.Now.ToString() + "','"
                                + sid + "','"
                                + "DELETE"
                                + "')";
                        using (System.Data.SQLite.SQLiteCommand cmd3 = new System.Data.SQLite.SQLiteCommand(sql3, localConnection))
                        {
                            cmd3.ExecuteNonQuery();
                        }
                    }
                    if (localConnection.State == ConnectionState.Open) localConnection.Close();

                }
            }
            return true;

        }
        public bool LoadDataTableFromSQL()
        {
            // Passing null keeps the stored query, so this reruns the last SQL.
            return LoadDataTableFromSQL(null);
        }
        /// <summary>
        /// The parameters are stored on the instance, so later reloads through RefreshTable reuse
        /// them.
        /// </summary>
        public bool LoadDataTableFromSQL(string argSQL = null, string argParameter1 = "", string argParameter2 = "")
        {
            Parameter1 = argParameter1;
            Parameter2 = argParameter2;
            return LoadDataTableFromSQL(argSQL);
        }
        /// <summary>
        /// Replaces dt with the reader's result and replaces columns with the result's column
        /// names. For each row read, the snapshot is cleared and refilled, and PrimeKeyValue is
        /// updated, so after a multi-row result both reflect the last row while the accessors read
        /// row 0. Any exception returns false, and the finally block closes the connection.
        /// </summary>
        public bool LoadDataTableFromSQL(string argSQL = null)
        {
            try
            {
                connection.Open();
                if (argSQL != null)
                {
                    query = argSQL;
                }
                dt = new System.Data.DataTable(TableName);
                dataCollection = new ObservableCollection<DataTable>();
                using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(query, connection))
                {
                    if (Parameter1 != "")
                    {
                        cmd.Parameters.AddWithValue("@Parameter1", Parameter1);
                    }
                    if (Parameter2 != "")
                    {
                        cmd.Parameters.AddWithValue("@Parameter2", Parameter2);
                    }
                    using (System.Data.SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        columns.Clear();
                        int columnCount = reader.FieldCount;

                        for (int i = 0; i < columnCount; i++)
                        {
                            columns.Add(reader.GetName(i));
                            //Add Type from SQL.
                            int ordinalcolumn = reader.GetOrdinal(reader.GetName(i));
                            string datatype = reader.GetDataTypeName(ordinalcolumn);
                            columntypes.Add(datatype);
                        }
                        //Get Columns of DataReader
                        for (int i = 0; i < columns.Count; i++)
                        {
                            dt.Columns.Add(columns[i], typeof(string));
                        }

                        //Get Data from Database and Add it to "system DataTable"
                        while (reader.Read())
                        {
                            DataRow dr = dt.NewRow();
                            prevcolumnvalue.Clear();
                            for (int i = 0; i < columns.Count; i++)
                            {
                                if (PrimeKey.ToLower() == columns[i].ToLower())
                                {
                                    PrimeKeyValue = reader[columns[i]].ToString();
                                }
                                // Values are stored as text, so a database NULL, read as DBNull,
                                // becomes "".
                                dr[columns[i]] = reader[columns[i]].ToString();
                                prevcolumnvalue.Add(columns[i], dr[columns[i]].ToString());
                            }
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open) connection.Close();
            }
            return true;
        }
        /// <summary>
        /// Compares each ColumnName in the reader's schema table with exact, case-sensitive
        /// matching.
        /// </summary>
        private bool ColumnExists(SQLiteDataReader reader, string columnName)
        {
            DataTable schemaTable = reader.GetSchemaTable();

            foreach (DataRow row in schemaTable.Rows)
            {
                if (row["ColumnName"].ToString() == columnName)
                {
                    return true;
                }
            }

            return false;
        }
        public void RefreshTable()
        {
            // Reruns the stored query and parameters, which also rebuilds the snapshot.
            LoadDataTableFromSQL();
        }
        public bool LoadDataTable()
        {
            return LoadDataTable("", " ORDER BY ID");
        }

        /// <summary>
        /// Builds SELECT * with the optional filter and the store condition, e.g. "SELECT * FROM
        /// customer WHERE NAME = 'Ann' AND  STORE = '7'  ORDER BY ID". dt's columns come from the
        /// schema list rather than the reader, and values are read by those names, so each listed
        /// column must appear in the result. The snapshot and PrimeKeyValue are left unchanged
        /// here, and any exception returns false.
        /// </summary>
        public bool LoadDataTable(string argFilter, string orderby = " ORDER BY ID")
        {
            try
            {
                string sql = "";
                connection.Open();
                if (argFilter == "")
                    sql = "SELECT * FROM " + TableName + " WHERE " + getStoreCondition() + orderby;
                else
                    sql = "SELECT * FROM " + TableName + " WHERE " + argFilter + " AND " + getStoreCondition() + orderby;
                dt = new System.Data.DataTable(TableName);
                for (int i = 0; i < columns.Count; i++)
                {
                    dt.Columns.Add(columns[i], typeof(string));
                }
                dataCollection = new ObservableCollection<DataTable>();
                using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(sql, connection))
                {
                    using (System.Data.SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        columntypes.Clear();
                        int columnCount = reader.FieldCount;

                        for (int i = 0; i < columnCount; i++)
                        {
                            int ordinalcolumn = reader.GetOrdinal(reader.GetName(i));
                            string datatype = reader.GetDataTypeName(ordinalcolumn);
                            columntypes.Add(datatype);
                        }
                        //Get Data from Database and Add it to "system DataTable"
                        while (reader.Read())
                        {
                            DataRow dr = dt.NewRow();
                            for (int i = 0; i < columns.Count; i++)
                            {
                                dr[columns[i]] = reader[columns[i]].ToString();
                            }
                            dt.Rows.Add(dr);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open) connection.Close();
            }
            return true;
        }
    }
}
