/*
 * Wraps one SQL Server table for a WPF screen. It reads the table's column names from the schema,
 * loads rows into a DataTable whose columns are all strings, lets callers read and edit values by
 * column name, and writes edits back as generated INSERT, UPDATE and DELETE statements. A snapshot
 * of the loaded values (prevcolumnvalue) decides whether a save becomes an INSERT of every column
 * or an UPDATE of only the changed columns. Statements filter or fill store columns with
 * Globals.StoreNo through getStoreCondition. When Globals.Replicate is set, each write also
 * records its SQL text in TRANSACTION_CHANGES, and SyncData and SyncDataFromServer move recorded
 * statements and table rows between the Globals.DBSQLLocalConnection and
 * Globals.DBReplicateConnection databases. A constructor must leave Connected true, and a load
 * must fill dt, before the row accessors or save methods are used.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using Wpf.Ui.Gallery;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using Binding = System.Windows.Data.Binding;
using System.Security.Principal;


namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// Each instance holds one table's column list, one loaded DataTable and one edit snapshot. Its
    /// methods read and change these shared fields, so an instance serves a single table and record
    /// set at a time.
    /// </summary>
    public class TableDataAccessSQLServerClass
    {
        /// <summary>
        /// Connection string for the shared connection when the first constructor is used. The
        /// write helpers open their own connections to this same Globals.DBSQLLocalConnection
        /// value.
        /// </summary>
        private readonly string connectionString = Globals.DBSQLLocalConnection;
        /// <summary>
        /// Shared connection used by LoadTable, GetColumnsFromTable, LoadDataTableFromSQL and
        /// UpdateRow. Each of them opens it and closes it again before returning, so it is normally
        /// closed between calls.
        /// </summary>
        private SqlConnection connection;
        private SqlConnection connectionTransaction;
        /// <summary>
        /// SQL type names from the last reader, indexed by result ordinal. LoadDataTable and
        /// LoadDataTableImport clear and refill this list, and SyncDataFromServer indexes it in
        /// step with dt's columns.
        /// </summary>
        public List<string> columntypes = new List<string>();
        public ObservableCollection<DataTable> dataCollection;
        /// <summary>
        /// Loaded rows, with every column typed string so that database nulls arrive as empty text
        /// through ToString. Row 0 is the row that UpdateRow, InsertRow, SetColumnByName and
        /// CheckForChanges work on.
        /// </summary>
        public DataTable dt;
        /// <summary>
        /// Column names in dt order. GetColumnsFromTable fills them from the schema,
        /// LoadDataTableFromSQL fills them from its reader, and LoadDataTable uses them to build
        /// dt.
        /// </summary>
        public List<string> columns = new List<string>();
        /// <summary>
        /// Snapshot of the last loaded or saved values, keyed by column name. When it is empty,
        /// UpdateRow inserts instead of updating, which is why AddNewRecord clears it.
        /// </summary>
        public Dictionary<string, string> prevcolumnvalue = new Dictionary<string, string>();
        /// <summary>
        /// Last SQL text run by LoadDataTableFromSQL. Passing null there, as RefreshTable does,
        /// runs the same text again.
        /// </summary>
        public string query = "";
        /// <summary>
        /// Name as given, possibly schema-qualified. It is pasted directly into the generated SQL
        /// and matched whole by getStoreCondition.
        /// </summary>
        public string TableName;
        public string PrimeKey;
        /// <summary>
        /// Key of the record being edited. It is taken from the last row read by
        /// LoadDataTableFromSQL or from SetCurrentRecord, and UpdateRow and DeleteRow() use it in
        /// their WHERE clauses.
        /// </summary>
        public string PrimeKeyValue;
        public string UpdateSet;
        /// <summary>
        /// SchemaName stays empty unless TableName has exactly one dot. When it is set,
        /// GetColumnsFromTable filters the schema rows on both parts.
        /// </summary>
        public string SchemaName;
        public string Table;
        /// <summary>
        /// Row index read by GetColumnByName, GetColumnByIndex and GetColumnBooleanByName. The
        /// write methods and GetColumnDoubleByName always use row 0 regardless of this index.
        /// </summary>
        private int CurrentRow = 0;
        public string Parameter1 = "";
        public string Parameter2 = "";
        /// <summary>
        /// Form passed to Utility.Validate in UpdateRow and used as the binding target in
        /// AddNewRecord.
        /// </summary>
        Window window;
        /// <summary>
        /// True only when the constructor's LoadTable call ran without throwing.
        /// </summary>
        public bool Connected = false;

        /// <summary>
        /// Sets up the shared connection with the default local connection string and reads the
        /// column list. Any exception, such as a failed Open, is swallowed and leaves Connected
        /// false, with columns possibly empty.
        /// </summary>
        public TableDataAccessSQLServerClass(string tablename, string primekey, Window w = null)
        {
            PrimeKey = primekey;
            window = w;
            SchemaName = "";
            Table = "";
            try
            {
                connection = new SqlConnection(connectionString);
                if (connection == null)
                {
                    Connected = false;
                    return;
                }
                // Set before loading so that the catch can reset it if LoadTable throws. Callers
                // must check Connected rather than assume the object works.
                Connected = true;
                LoadTable(tablename);
            }
            catch
            {
                Connected = false;
            }
        }
        /// <summary>
        /// Moves the read index and reloads PrimeKeyValue from that row, so a later UpdateRow or
        /// DeleteRow() targets the chosen record. iCurrent must be a valid index into dt.Rows.
        /// </summary>
        public void SetCurrentRecord(int iCurrent)
        {
            CurrentRow = iCurrent;
            PrimeKeyValue = GetColumnByName(PrimeKey);
        }
        /// <summary>
        /// Same as the first constructor, but with a caller-supplied connection string for the
        /// shared connection. Loads done through LoadDataTable still read from
        /// Globals.DBReplicateConnection.
        /// </summary>
        public TableDataAccessSQLServerClass(string tablename, string primekey, string ConnectionString, Window w = null)
        {
            PrimeKey = primekey;
            window = w;
            SchemaName = "";
            Table = "";
            TableName = tablename;
            PrimeKey = primekey;
            try
            {
                connection = new SqlConnection(ConnectionString);
                if (connection == null)
                {
                    Connected = false;
                    return;
                }
                Connected = true;
                LoadTable(tablename);
            }
            catch
            {
                Connected = false;
            }
        }

        /// <summary>
        /// Sets TableName, splits off an optional schema prefix and fills columns. Open throws when
        /// the server cannot be reached, and both constructors turn that into Connected false.
        /// </summary>
        public bool LoadTable(string tablename)
        {
            TableName = tablename;
            connection.Open();
            Table = tablename;
            // For example, 'dbo.Customer' gives SchemaName 'dbo' and Table 'Customer'. 'Customer'
            // or 'a.b.c' leave Table as the whole name and SchemaName unchanged.
            string[] objects = TableName.Split('.');
            if (objects.Length == 2)
            {
                SchemaName = objects[0].Trim();
                Table = objects[1].Trim();
            }
            GetColumnsFromTable();
            if (connection.State == ConnectionState.Open) connection.Close();
            return true;
        }

        /// <summary>
        /// Prepares a blank record. It runs the stored query again with Parameter2 ' -1' and
        /// PrimeKeyValue '-1', appends an empty row and binds the window to dt. The new row is row
        /// 0, which the save methods use, only if that query returned no rows.
        /// </summary>
        public void AddNewRecord()
        {
            Parameter2 = " -1";
            PrimeKeyValue = "-1";
            RefreshTable();
            dt.Rows.Add();
            // Cleared after RefreshTable because LoadDataTableFromSQL refills the snapshot. An
            // empty snapshot sends the next UpdateRow down the insert path.
            prevcolumnvalue.Clear();
            window.DataContext = dt;
        }

        /// <summary>
        /// Only empties columns. A later LoadDataTableFromSQL rebuilds the list from its reader.
        /// </summary>
        public void GetColumnsFromSQL()
        {
            columns.Clear();
        }

        /// <summary>
        /// Reads the server's Columns schema collection and keeps the names whose table, and schema
        /// when one is set, match without regard to case. The order follows the order of the
        /// returned schema rows.
        /// </summary>
        public void GetColumnsFromTable()
        {
            columns.Clear();
            // Opens the connection only when needed, so this works whether or not LoadTable
            // already opened it. The connection is closed at the end in either case.
            if (connection.State != ConnectionState.Open) connection.Open();
            DataTable schemaTable = connection.GetSchema("Columns");
            foreach (DataRow dtr in schemaTable.Rows)
            {
                if (SchemaName == "")
                {
                    if (dtr["TABLE_NAME"].ToString().ToLower() == Table.ToLower())
                    {
                        columns.Add(dtr["COLUMN_NAME"].ToString());
                    }
                }
                else
                {
                    if ((dtr["TABLE_NAME"].ToString().ToLower() == Table.ToLower()) && (dtr["TABLE_SCHEMA"].ToString().ToLower() == SchemaName.ToLower()))
                    {
                        columns.Add(dtr["COLUMN_NAME"].ToString());
                    }
                }
            }
            if (connection.State == ConnectionState.Open) connection.Close();
        }

        /// <summary>
        /// Finds the first dt row whose key column equals id, using a DataTable.Select expression,
        /// and returns the named column from it. Returns an empty string when no row matches.
        /// </summary>
        public string GetColumnByRowID(string id, string columnName)
        {
            DataRow[] rows = dt.Select(PrimeKey + " = " + id);
            if (rows.Length > 0)
            {
                DataRow dr = rows[0];
                // The cast works because every dt column is typed string.
                return (string)dr[columnName];
            }
            else
                return "";
        }

        /// <summary>
        /// Builds the grid's text columns once; a grid that already has columns is left unchanged.
        /// argColumns, argWidths and argHeaders are read in parallel, so the widths and headers
        /// arrays must be at least as long as argColumns.
        /// </summary>
        public void LoadDataGrid(DataGrid dgCustomerSearch, string[] argColumns, int[] argWidths, string[] argHeaders)
        {
            if (dgCustomerSearch.Columns.Count == 0)
            {
                for (int i = 0; i < argColumns.Length; i++)
                {
                    DataGridTextColumn c1 = new DataGridTextColumn();
                    c1.Header = argHeaders[i];
                    c1.Binding = new Binding(argColumns[i]);
                    c1.Width = argWidths[i];
                    DataGridTextColumn c = c1;
                    // The first column is bound but collapsed, so its value is on the bound row
                    // without being shown.
                    if (i == 0) c.Visibility = System.Windows.Visibility.Collapsed;
                    dgCustomerSearch.Columns.Add(c);

                }
                // Turned off so that the grid shows only these columns and not one column per
                // DataTable column.
                dgCustomerSearch.AutoGenerateColumns = false;
            }
        }

        /// <summary>
        /// Compares row 0 with the snapshot column by column and, if anything differs, asks the
        /// user whether to save. Returns true only when the user answers Yes and UpdateRow
        /// succeeds. A No answer, a failed save and no change all return false.
        /// </summary>
        public bool CheckForChanges()
        {
            bool bChange = false;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Columns missing from the snapshot are never counted as changed. After
                // AddNewRecord clears the snapshot, a new record reports no change here.
                if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                {
                    string key = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();
                    if (key.ToString() != dt.Rows[0].ItemArray[i].ToString())
                    {
                        bChange = true;
                    }
                }
            }
            if (bChange)
            {
                MessageBoxResult result = Utility.MessageBoxQuestion("Changes have been made.  Would you like to Save?");
                if (result == MessageBoxResult.Yes)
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
            return bChange;
        }

        /// <summary>
        /// Commit and Save both just call UpdateRow and return its result.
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
        /// Saves row 0. It validates the window, then inserts when no snapshot exists, or otherwise
        /// builds an UPDATE of only the columns that differ from the snapshot, keyed by
        /// PrimeKeyValue and the store condition. Returns false on failed validation or a failed
        /// UPDATE, and true otherwise, including when nothing changed.
        /// </summary>
        public bool UpdateRow()
        {
            // Runs before any SQL is built, so a failed validation leaves both the snapshot and
            // the database untouched.
            if (Utility.Validate(window) == false)
            {
                Utility.ShowMessage("You are missing Required Information.  Please Correct before Saving.");
                return false;
            }

            //FirstTime Load
            if (prevcolumnvalue.Count == 0)
            {
                // InsertRow's result is ignored and true is returned. Exceptions thrown by
                // InsertRow pass through to the caller.
                InsertRow();
                return true;
            }
            else
            {
                bool bChange = false;
                UpdateSet = "";
                string strGuid = "";
                //CHECK FOR CHANGES
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                    {
                        string key = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();
                        //ENSURE PK AND GUID EXIST
                        if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid" && dt.Rows[0].ItemArray[i].ToString() == "")
                        {
                            // An empty GUID column gets a new value before the comparison below.
                            // The new value then differs from the snapshot, so this same UPDATE
                            // writes it.
                            Guid uuid = Guid.NewGuid();
                            dt.Rows[0][i] = uuid.ToString();
                            strGuid = dt.Rows[0][i].ToString();
                        }
                        else if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid" && dt.Rows[0].ItemArray[i].ToString() != "")
                        {
                            strGuid = dt.Rows[0][i].ToString();
                        }
                        //CHECK FOR ROW CHANGES
                        if (key.ToString() != dt.Rows[0].ItemArray[i].ToString())
                        {
                            // The snapshot moves to the new value as each change is found, so the
                            // next save sends only later edits.
                            prevcolumnvalue[dt.Columns[i].ColumnName.ToString()] = dt.Rows[0].ItemArray[i].ToString();
                            string s = dt.Rows[0].ItemArray[i].ToString();
                            // Single quotes are doubled so the value stays inside its SQL literal;
                            // for example, B'C becomes 'B''C'.
                            if (s.IndexOf("'") > -1)
                            {
                                s = s.Replace("'", "''");
                            }



                            // With NAME changed to B'C and QTY changed to 2, UpdateSet becomes
                            // NAME='B''C',QTY='2'. Every value is quoted, whatever the column's
                            // type.
                            if (UpdateSet == "") UpdateSet = dt.Columns[i].ColumnName.ToString() + "='" + s + "'";
                            else UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "='" + s + "'";
                            bChange = true;
                        }
                    }

                }
                //UPDATE ROW
                if (bChange)
                {

                    // For table customer, key ID 5 and store 3 this gives: UPDATE customer SET
                    // NAME='B''C' WHERE ID = '5' AND  STORE = '3' .
                    string strupdate = "UPDATE " + TableName + " SET " + UpdateSet + " WHERE " + PrimeKey + " = '" + PrimeKeyValue + "' AND " + getStoreCondition();
                    // Uses the shared connection, which the loaders leave closed. It is closed
                    // again on both the success path and the failure path.
                    connection.Open();
                    using (SqlCommand command = new SqlCommand(strupdate, connection))
                    {
                        int recordsAffected = 0;
                        try
                        {
                            recordsAffected = command.ExecuteNonQuery();
                            //INSERT INTO TRANSACTION_CHANGES
                            if (Globals.Replicate)
                            {
                                // The statement is stored inside a string literal, so its own
                                // quotes are doubled once more. The stored text then reads back as
                                // exactly the statement that ran.
                                string r = strupdate.Replace("'", "''");
                                // SYSTEMID holds the Windows account SID. SyncData uses it to
                                // separate this account's logged changes from those of other
                                // systems.
                                WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                                string id = currentUser.User.Value;
                                // The GUID column gets the first GUID-shaped token in the
                                // statement, or an empty string when there is none, because a
                                // failed Match has an empty value.
                                string sid = Regex.Match(r, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                                // The timestamp uses the invariant culture and a fixed
                                // year-month-day T hour:minute:second pattern, so it does not
                                // depend on the machine's regional settings.
                                string query = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                                    + Globals.StoreNo
                                    + ",'"
                                    + TableName
                                    + "',"
                                    + "null,"
                                    + "'" + r + "',"
                                    + "'" + sid + "',"
                                    + "null,"
                                    + "'" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "',"
                                    + "'" + id + "',"
                                    + "'UPDATE')";
                                using (SqlCommand cmd = new SqlCommand(query, connection))
                                {
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                        catch
                        {
                            if (connection.State == ConnectionState.Open) connection.Close();
                            // The alert includes the failing UPDATE text.
                            Utility.ShowAlert("Query was not able to run on " + TableName + ".  Table might be locked with another application or Corrupt. (" + strupdate + ")");
                            return false;

                        }
                    }
                    if (connection.State == ConnectionState.Open) connection.Close();
                }



                // Reached both when the UPDATE ran and when no column had changed.
                return true;
            }
        }





        /// <summary>
        /// Returns the store filter for TableName with the given store value. It uses STORENO for
        /// ar, cashbox, coupon, dcitem, dcprice, hotelrte, invoicehistory, issues, subdcitem,
        /// ticketserver and upcharge, and STORE for every other name and when TableName is null.
        /// The match ignores case but compares the whole name, so 'dbo.coupon' gets STORE. For
        /// example, Coupon with '12' gives " STORENO = '12' ".
        /// </summary>
        public string getStoreCondition(string strstore)
        {
            if (TableName != null)
            {
                // The leading and trailing spaces let callers paste the result directly after
                // WHERE or AND.
                if (TableName.ToLower() == "ar")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "cashbox")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "class")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "coupon")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "customer")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "custtag")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "dcitem")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "dcprice")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "hotelrte")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "invoice")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "invoicehistory")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "issues")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "orders")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "paramtable")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "store")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "subdcitem")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "ticketserver")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "transaction_changes")
                    return " STORE = '" + strstore + "' ";
                else if (TableName.ToLower() == "upcharge")
                    return " STORENO = '" + strstore + "' ";
                else if (TableName.ToLower() == "users")
                    return " STORE = '" + strstore + "' ";
                else
                    return " STORE = '" + strstore + "' ";
            }
            else
            {
                return " STORE = '" + strstore + "' ";
            }
        }

        /// <summary>
        /// Same mapping as the overload above, but with Globals.StoreNo as the store value. It is
        /// used by UpdateRow, both DeleteRow methods and the loaders.
        /// </summary>
        public string getStoreCondition()
        {
            if (TableName != null)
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
            else
            {
                return " STORE = '" + Globals.StoreNo + "' ";
            }
        }

        /// <summary>
        /// Copies every row of a table that LoadDataTable returns into the local database as
        /// INSERTs through ExecuteSQL, leaving out the ID column. Rows with an empty GUID get a new
        /// GUID in the copy. That GUID is then written back to the source row by ID through
        /// ExecuteSQLNoTransactionServer, so both sides hold the same value.
        /// </summary>
        public static void SyncDataFromServer(string tablename)
        {
            // Both instances load through LoadDataTable, which reads from
            // Globals.DBReplicateConnection and filters by the current store. local.dt supplies
            // the column names and local.columntypes supplies the types.
            TableDataAccessSQLServerClass remote = new TableDataAccessSQLServerClass(tablename, "ID", null);
            remote.LoadDataTable("");
            TableDataAccessSQLServerClass local = new TableDataAccessSQLServerClass(tablename, "ID");
            local.LoadDataTable();
            string columns = "";
            string values = "";
            string sql = "";
            string testguid = "";
            string ID = "";
            for (int x = 0; x < remote.dt.Rows.Count; x++)
            {
                columns = "";
                values = "";
                testguid = "";
                // The loop runs over remote's column count but takes each name from local.dt, so
                // both instances need the same column list.
                for (int i = 0; i < remote.dt.Columns.Count; i++)
                {
                    string value = remote.dt.Rows[x][local.dt.Columns[i].ColumnName.ToString()].ToString();
                    // The ID column is not inserted. Its value is kept in ID for the GUID
                    // write-back after the INSERT.
                    if (local.dt.Columns[i].ColumnName.ToString().ToLower() != "id")
                    {
                        if (value.Contains("'"))
                        {
                            value = value.Replace("'", "''");
                        }

                        // The first non-ID column is always written as a plain quoted string. The
                        // type-based rules below apply only from the second column onward.
                        if (columns == "")
                        {
                            columns = local.dt.Columns[i].ColumnName.ToString();
                            values = "'" + value.ToString() + "'";
                        }
                        else
                        {                            
                            columns = columns + "," + local.dt.Columns[i].ColumnName.ToString();
                            // For columns ID, NAME, GUID and a row with 7, A'B and an empty GUID,
                            // this gives columns NAME,GUID and values 'A''B','<new guid>'. It is
                            // followed by UPDATE table SET GUID = '<new guid>' WHERE ID = 7 on the
                            // source.
                            if (local.dt.Columns[i].ColumnName.ToString().ToLower() == "guid" && value == "")
                            {
                                testguid = Guid.NewGuid().ToString();
                                values = values + ",'" + testguid + "'";
                            }
                            else if ("datetime" == local.columntypes[i].ToString().ToLower())
                            {
                                // Dates are parsed with the current culture and rewritten in the
                                // pattern yyyy-MM-dd h:mm:ss tt. An empty date becomes NULL rather
                                // than an empty string.
                                if (value != "")
                                {
                                    if (DateTime.TryParse(value, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime parsedDate))
                                    {
                                        values = values + ",'" + parsedDate.ToString("yyyy-MM-dd h:mm:ss tt") + "'";
                                    }
                                }
                                else
                                {
                                    values += ",NULL";
                                }
                            }
                            else if ("boolean" == local.columntypes[i].ToString().ToLower() || "bit" == local.columntypes[i].ToString().ToLower())
                            {
                                // For bit or boolean columns, an empty value becomes 'False';
                                // otherwise the text read from the source, such as True, is kept.
                                if (value == "")
                                {
                                    values += ",'False'";
                                }
                                else
                                {
                                    values = values + ",'" + value + "'";
                                }
                            }
                            else if (local.columntypes[i].ToString().ToLower() == "guid")
                            {
                                values = Guid.NewGuid().ToString();
                            }
                            else if (value == "" && !local.columntypes[i].ToString().ToLower().Contains("char") && !local.columntypes[i].ToString().ToLower().Contains("text"))
                            {
                                // Any other empty value becomes NULL, unless the type name
                                // contains char or text, in which case the empty string is kept.
                                values += ",NULL";
                            }
                            else
                            {
                                values = values + ",'" + value + "'";
                            }
                        }
                    }
                    else
                    {
                        ID = value;
                    }
                }
                sql = "INSERT INTO " + tablename + " (" + columns + ") values (" + values + ")";
                // ExecuteSQL writes to the local database and, when Globals.Replicate is set, also
                // logs this INSERT in TRANSACTION_CHANGES.
                local.ExecuteSQL(sql);
                if (testguid != "")
                {
                    // Runs only when a GUID was generated for this row. It targets the source row
                    // by its ID, which is pasted in unquoted.
                    string updateId = "UPDATE " + tablename + " SET GUID = '" + testguid + "' WHERE ID = " + ID;
                    remote.ExecuteSQLNoTransactionServer(updateId);
                }
            }




        }

        /// <summary>
        /// Exchanges logged statements in two phases. First it reads this account's
        /// TRANSACTION_CHANGES rows for the store with LoadDataTable. For each row it inserts a
        /// copy through ExecuteSQLNoTransactionServer, runs the stored statement through
        /// ExecuteSQLNoTransaction and deletes the row by id through ExecuteSQLNoTransactionLocal.
        /// Then it replays, on the local database, rows from other system IDs whose ID is above the
        /// one saved in the INI file, and saves the highest ID it saw. Returns false when the
        /// second instance cannot connect, and true otherwise.
        /// </summary>
        public bool SyncData()
        {
            // TRANSACTIONID is the last replayed TRANSACTION_CHANGES ID. When it is missing the
            // default is '0', so a first run replays every row above 0.
            IniFile myIni = new IniFile("c:\\\\follow2\\follow2.ini");
            string ID = myIni.GetValue("DATABASE","TRANSACTIONID","0");
            
            

            WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
            string id = currentUser.User.Value;

            TableDataAccessSQLServerClass tablechange = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID");
            // LoadDataTable also appends the store condition, so STORE is filtered twice. ORDER BY
            // ID keeps the rows in the order they were logged.
            tablechange.LoadDataTable("SYSTEMID = '" + id + "' AND STORE = " + Globals.StoreNo, " ORDER BY ID");
            TableDataAccessSQLServerClass tablechange1 = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID", null);
            string txID = "0";
            string query = "";
            if (tablechange.FoundRows())
            {
                // Checked only when there are rows to push. The pull phase below checks Connected
                // again.
                if (!tablechange1.Connected || tablechange.dt == null)
                {
                    return false;
                }
                for (int x = 0; x < tablechange.dt.Rows.Count; x++)
                {

                    string s = tablechange.dt.Rows[x]["SQLSTATEMENT"].ToString();
                    // The stored text is unescaped, so its quotes are doubled again to embed it in
                    // the new INSERT's literal.
                    string r = s.Replace("'", "''");
                    string sid = Regex.Match(r, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                    // Every copied column except STORE is quoted. Empty text in the loaded row,
                    // including a former database NULL, is copied as ''.
                    query = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                        + tablechange.dt.Rows[x]["STORE"].ToString()
                        + ",'"
                        + tablechange.dt.Rows[x]["TABLENAME"].ToString()
                        + "','"
                        + tablechange.dt.Rows[x]["FIELDNAME"].ToString()
                        + "','"
                        + r + "','"
                        + sid + "','"
                        + tablechange.dt.Rows[x]["FIELDVALUE"].ToString()
                        + "','"
                        + tablechange.dt.Rows[x]["DATETIMESTAMP"].ToString()
                        + "','"
                        + tablechange.dt.Rows[x]["SYSTEMID"].ToString()
                        + "','"
                        + tablechange.dt.Rows[x]["TRANSACTIONTYPE"].ToString()
                        + "')";
                    tablechange1.ExecuteSQLNoTransactionServer(query);
                    // txID tracks the row just pushed, so the delete below removes exactly that
                    // row.
                    txID = tablechange.dt.Rows[x]["ID"].ToString();
                    using (SQLiteConnection con = new SQLiteConnection("Data Source=" + Globals.DBSQLLocalConnection + ";"))
                    {
                        if (s != "")
                        {
                            tablechange1.ExecuteSQLNoTransaction(s);
                        }
                        string del = "DELETE FROM TRANSACTION_CHANGES WHERE id = '" + txID + "' ";
                        tablechange.ExecuteSQLNoTransactionLocal(del);
                    }
                }

            }

            // Loads changes from other system IDs that are newer than the saved ID. The ID is
            // pasted in as a number, so the INI value must be numeric. The default ORDER BY ID
            // makes the last row the highest ID, and that ID is what gets saved.
            tablechange1.LoadDataTable("SYSTEMID != '" + id + "' AND ID > " + ID + " AND STORE = " + Globals.StoreNo);
            if (!tablechange1.Connected)
            {
                return false;
            }
            for (int x = 0; x < tablechange1.dt.Rows.Count; x++)
            {
                string execute = tablechange1.dt.Rows[x]["SQLSTATEMENT"].ToString();
                if (execute != "")
                {
                    // Each statement runs on the local database exactly as stored, without
                    // logging, so replayed changes are not logged again.
                    tablechange.ExecuteSQLNoTransactionLocal(execute);
                }
                ID = tablechange1.dt.Rows[x]["ID"].ToString();
            }
            // When nothing new arrived, ID still holds the value read from the INI file, so the
            // saved position does not move.
            myIni.SetValue("DATABASE", "TRANSACTIONID", ID);
            myIni.Save();
            return true;
        }

        /// <summary>
        /// Always writes to row 0, whatever CurrentRow is, and throws if dt has no rows.
        /// </summary>
        public void SetColumnByName(string columnName, string value)
        {
            dt.Rows[0][columnName] = value;
        }

        /// <summary>
        /// Reads row 0. No rows or an empty value gives 0. Any other value goes through
        /// double.Parse with the current culture, which throws when the text is not numeric.
        /// </summary>
        public double GetColumnDoubleByName(string columnName)
        {
            if (dt.Rows.Count == 0) return 0;
            if (dt.Rows[0][columnName].ToString() == "") return 0;
            return double.Parse(dt.Rows[0][columnName].ToString());
        }
        /// <summary>
        /// Reads CurrentRow and returns an empty string when dt has no rows.
        /// </summary>
        public string GetColumnByName(string columnName)
        {
            if (dt.Rows.Count == 0) return "";
            return dt.Rows[CurrentRow][columnName].ToString();
        }

        /// <summary>
        /// For example, GetColumnByName("QTY", "1") returns "1" when there are no rows or QTY is
        /// empty.
        /// </summary>
        public string GetColumnByName(string columnName, string defaultvalue)
        {
            if (dt.Rows.Count == 0) return defaultvalue;
            if (dt.Rows[CurrentRow][columnName].ToString() == "") return defaultvalue;
            return dt.Rows[CurrentRow][columnName].ToString();
        }

        /// <summary>
        /// Returns true for 'true' in any letter case or for '1'; every other value, including
        /// empty, gives false. dt must have more than CurrentRow rows.
        /// </summary>
        public bool GetColumnBooleanByName(string columnName)
        {
            if (dt.Rows[CurrentRow][columnName].ToString().ToLower() == "true" || dt.Rows[CurrentRow][columnName].ToString().ToLower() == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false both when nothing has been loaded and when the last load returned no rows.
        /// </summary>
        public bool FoundRows()
        {
            if (dt == null || dt.Rows.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// The index follows dt's column order, which is the order of columns.
        /// </summary>
        public string GetColumnByIndex(int columnNumber)
        {
            return dt.Rows[CurrentRow][columnNumber].ToString();
        }



        /// <summary>
        /// Writes row 0 as an INSERT on a new local connection. With an empty snapshot it sends
        /// every column except the primary key and builds the snapshot from the row. With a
        /// snapshot it sends only the changed non-key columns. Always returns true; database errors
        /// are not caught here.
        /// </summary>
        public bool InsertRow()
        {
            bool bchange = false;
            string strcolumns = "";
            string strvalues = "";
            //FirstTime Load
            if (prevcolumnvalue.Count == 0)
            {
                bchange = true;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // The key column is left out of the INSERT but is still recorded in the
                    // snapshot below.
                    if (dt.Columns[i].ColumnName.ToString().ToLower() != PrimeKey.ToLower())
                    {
                        if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid" && dt.Rows[0].ItemArray[i].ToString() == "")
                        {
                            Guid uuid = Guid.NewGuid();
                            dt.Rows[0][i] = uuid.ToString();
                        }
                        // An empty STORE or STORENO column is filled with Globals.StoreNo, so the
                        // new row matches the store filter used by later loads and updates.
                        if ((dt.Columns[i].ColumnName.ToString().ToLower() == "store" || dt.Columns[i].ColumnName.ToString().ToLower() == "storeno") && dt.Rows[0].ItemArray[i].ToString() == "")
                        {
                            Guid uuid = Guid.NewGuid();
                            dt.Rows[0][i] = Globals.StoreNo;
                        }
                        string s = dt.Rows[0].ItemArray[i].ToString();
                        if (s.IndexOf("'") > -1)
                        {
                            s = s.Replace("'", "''");
                        }
                        // For columns ID, NAME, GUID, STORE with NAME set to A'B, the rest empty,
                        // key ID and store 3, this gives INSERT INTO t (NAME,GUID,STORE) VALUES
                        // ('A''B','<new guid>','3').
                        if (strcolumns == "")
                        {
                            strvalues = "'" + s + "'";
                            strcolumns = dt.Columns[i].ColumnName.ToString();
                        }
                        else
                        {
                            strvalues = strvalues + ",'" + s + "'";
                            strcolumns = strcolumns + "," + dt.Columns[i].ColumnName.ToString();
                        }
                        bchange = true;
                    }
                    // The snapshot records the values after the GUID and store were filled in, so
                    // a following UpdateRow sees no change for those columns.
                    prevcolumnvalue.Add(dt.Columns[i].ColumnName.ToString(), dt.Rows[0].ItemArray[i].ToString());
                }
            }
            else
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                    {
                        string key = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();
                        // Only changed non-key columns go into this INSERT. UpdateRow never
                        // reaches this path, because it calls InsertRow only when the snapshot is
                        // empty.
                        if (key.ToString() != dt.Rows[0].ItemArray[i].ToString() && dt.Columns[i].ColumnName.ToString().ToLower() != PrimeKey.ToLower())
                        {
                            if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid" && dt.Rows[0].ItemArray[i].ToString() == "")
                            {
                                Guid uuid = Guid.NewGuid();
                                dt.Rows[0][i] = uuid.ToString();
                            }
                            if ((dt.Columns[i].ColumnName.ToString().ToLower() == "store" || dt.Columns[i].ColumnName.ToString().ToLower() == "storeno") && dt.Rows[0].ItemArray[i].ToString() == "")
                            {
                                Guid uuid = Guid.NewGuid();
                                dt.Rows[0][i] = Globals.StoreNo;
                            }
                            prevcolumnvalue[dt.Columns[i].ColumnName.ToString()] = dt.Rows[0].ItemArray[i].ToString();
                            string s = dt.Rows[0].ItemArray[i].ToString();
                            if (s.IndexOf("'") > -1)
                            {
                                s = s.Replace("'", "''");
                            }
                            if (strcolumns == "")
                            {
                                strvalues = "'" + s + "'";
                                strcolumns = dt.Columns[i].ColumnName.ToString();
                            }
                            else
                            {
                                strvalues = strvalues + ",'" + s + "'";
                                strcolumns = strcolumns + "," + dt.Columns[i].ColumnName.ToString();
                            }
                            bchange = true;
                        }
                    }
                }
            }
            //UPDATE ROW
            if (bchange)
            {
                // Uses a separate connection instead of the shared one. The using block disposes
                // it even if ExecuteNonQuery throws.
                using (SqlConnection con = new SqlConnection(Globals.DBSQLLocalConnection))
                {
                    string strinsert = "INSERT INTO " + TableName + " (" + strcolumns + ") VALUES (" + strvalues + ")";
                    con.Open();
                    using (SqlCommand command = new SqlCommand(strinsert, con))
                    {
                        int recordsAffected = command.ExecuteNonQuery();
                    }
                    //INSERT INTO TRANSACTION_CHANGES
                    if (Globals.Replicate)
                    {
                        // Logged on the same connection with TRANSACTIONTYPE INSERT, using the
                        // same escaping as UpdateRow's log entry.
                        string r = strinsert.Replace("'", "''");
                        WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                        string id = currentUser.User.Value;
                        string sid = Regex.Match(r, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                        string query = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                            + Globals.StoreNo
                            + ",'"
                            + TableName
                            + "',"
                            + "null,"
                            + "'" + r + "',"
                            + "'" + sid + "',"
                            + "null,"
                            + "'" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "',"
                            + "'" + id + "',"
                            + "'INSERT')";
                        using (SqlCommand cmd = new SqlCommand(query, con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    if (con.State == ConnectionState.Open) con.Close();

                }
            }
            return true;
        }


        /// <summary>
        /// Runs any SQL on the local database and, when Globals.Replicate is set, logs it under
        /// this instance's TableName. SyncDataFromServer relies on this to log the rows it copies.
        /// </summary>
        public void ExecuteSQL(string sql)
        {
            using (SqlConnection transactionConnection = new SqlConnection(Globals.DBSQLLocalConnection))
            {
                transactionConnection.Open();
                using (SqlCommand insertCommand = new SqlCommand(sql, transactionConnection))
                {
                    int recordsAffected = insertCommand.ExecuteNonQuery();
                    //INSERT INTO TRANSACTION_CHANGES
                    if (Globals.Replicate)
                    {
                        string r = sql.Replace("'", "''");
                        WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                        string id = currentUser.User.Value;
                        string sid = Regex.Match(r, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                        string changeQuery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                            + Globals.StoreNo
                            + ",'"
                            + TableName
                            + "',"
                            + "null,"
                            + "'" + r + "',"
                            + "'" + sid + "',"
                            + "null,"
                            + "'" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "',"
                            + "'" + id + "',"
                            + "'DELETE')";
                        using (SqlCommand cmd = new SqlCommand(changeQuery, transactionConnection))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                if (transactionConnection.State == ConnectionState.Open) transactionConnection.Close();
            }
        }

        /// <summary>
        /// Runs SQL on the local database without adding a TRANSACTION_CHANGES entry. SyncData uses
        /// it to run statements it has pushed.
        /// </summary>
        public void ExecuteSQLNoTransaction(string sql)
        {
            using (SqlConnection transactionConnection = new SqlConnection(Globals.DBSQLLocalConnection))
            {
                transactionConnection.Open();
                using (SqlCommand insertCommand = new SqlCommand(sql, transactionConnection))
                {
                    int recordsAffected = insertCommand.ExecuteNonQuery();
                }
                if (transactionConnection.State == ConnectionState.Open) transactionConnection.Close();
            }
        }

        /// <summary>
        /// Same as the method above, but on Globals.DBReplicateConnection. It is used to copy log
        /// rows and to write back generated GUIDs.
        /// </summary>
        public void ExecuteSQLNoTransactionServer(string sql)
        {
            using (SqlConnection transactionConnection = new SqlConnection(Globals.DBReplicateConnection))
            {
                transactionConnection.Open();
                using (SqlCommand insertCommand = new SqlCommand(sql, transactionConnection))
                {
                    int recordsAffected = insertCommand.ExecuteNonQuery();
                }
                if (transactionConnection.State == ConnectionState.Open) transactionConnection.Close();
            }
        }

        /// <summary>
        /// Same connection and behaviour as ExecuteSQLNoTransaction. SyncData uses it for its local
        /// deletes and for the statements it pulls.
        /// </summary>
        public void ExecuteSQLNoTransactionLocal(string sql)
        {
            using (SqlConnection transactionConnection = new SqlConnection(Globals.DBSQLLocalConnection))
            {
                transactionConnection.Open();
                using (SqlCommand insertCommand = new SqlCommand(sql, transactionConnection))
                {
                    int recordsAffected = insertCommand.ExecuteNonQuery();
                }
                if (transactionConnection.State == ConnectionState.Open) transactionConnection.Close();
            }
        }

        /// <summary>
        /// Deletes the row whose key equals strID within the current store, binding the key as a
        /// parameter. The logged statement is a GUID-based DELETE built from the GUID in dt's
        /// current row, so that row must be the record being deleted for the logged statement to
        /// match it. Always returns true; errors pass through to the caller.
        /// </summary>
        public bool DeleteRow(string strID)
        {
            bool bchange = false;
            using (SqlConnection con = new SqlConnection(Globals.DBSQLLocalConnection))
            {

                string strinsert = "DELETE FROM " + TableName + " WHERE " + PrimeKey + " = @PrimeKeyValue AND " + getStoreCondition();
                string strinsert2 = "DELETE FROM " + TableName + " WHERE GUID = '" + GetColumnByName("GUID") + "'";
                con.Open();
                using (SqlCommand command = new SqlCommand(strinsert, con))
                {
                    command.Parameters.AddWithValue("@PrimeKeyValue", strID);
                    int recordsAffected = command.ExecuteNonQuery();
                }
                //INSERT INTO TRANSACTION_CHANGES
                if (Globals.Replicate)
                {
                    string r = strinsert2.Replace("'", "''");
                    WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                    string id = currentUser.User.Value;
                    string sid = Regex.Match(r, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                    string query = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                        + Globals.StoreNo
                        + ",'"
                        + TableName
                        + "',"
                        + "null,"
                        + "'" + r + "',"
                        + "'" + sid + "',"
                        + "null,"
                        + "'" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "',"
                        + "'" + id + "',"
                        + "'DELETE')";
                    using (SqlCommand cmd = new SqlCommand(query, con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                if (con.State == ConnectionState.Open) con.Close();
            }

            return true;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the record in PrimeKeyValue the same way as
        /// DeleteRow(string). Returns true even when the user answers No.
        /// </summary>
        public bool DeleteRow()
        {
            bool bchange = false;
            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Remove this Record?");
            if (result == MessageBoxResult.Yes)
            {
                bchange = true;
            }

            // An empty PrimeKeyValue skips the delete even after a Yes answer.
            if (bchange && PrimeKeyValue != "")
            {
                using (SqlConnection con = new SqlConnection(Globals.DBSQLLocalConnection))
                {
                    string strinsert = "DELETE FROM " + TableName + " WHERE " + PrimeKey + " = @PrimeKeyValue AND " + getStoreCondition();
                    string strinsert2 = "DELETE FROM " + TableName + " WHERE GUID = '" + GetColumnByName("GUID") + "'";
                    con.Open();
                    using (SqlCommand command = new SqlCommand(strinsert, con))
                    {
                        command.Parameters.AddWithValue("@PrimeKeyValue", PrimeKeyValue);
                        int recordsAffected = command.ExecuteNonQuery();
                    }
                    //INSERT INTO TRANSACTION_CHANGES

                    if (Globals.Replicate)
                    {
                        string r = strinsert2.Replace("'", "''");
                        WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                        string id = currentUser.User.Value;
                        string sid = Regex.Match(r, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();
                        string query = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) VALUES ("
                            + Globals.StoreNo
                            + ",'"
                            + TableName
                            + "',"
                            + "null,"
                            + "'" + r + "',"
                            + "'" + sid + "',"
                            + "null,"
                            + "'" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + "',"
                            + "'" + id + "',"
                            + "'DELETE')";
                        using (SqlCommand cmd = new SqlCommand(query, con))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }

                    if (con.State == ConnectionState.Open) con.Close();
                }
            }

            return true;

        }



        /// <summary>
        /// Runs the stored query again. The call resolves to the one-argument overload, which keeps
        /// the current Parameter1 and Parameter2.
        /// </summary>
        public bool LoadDataTableFromSQL()
        {
            return LoadDataTableFromSQL(null);
        }
        /// <summary>
        /// Sets both parameters before running. An empty string means that parameter is not bound.
        /// </summary>
        public bool LoadDataTableFromSQL(String argSQL = null, string argParameter1 = "", string argParameter2 = "")
        {
            Parameter1 = argParameter1;
            Parameter2 = argParameter2;
            return LoadDataTableFromSQL(argSQL);
        }


        /// <summary>
        /// Runs query, or argSQL when given (which replaces query), on the shared connection. It
        /// rebuilds columns and dt from the reader with every column typed string, and keeps the
        /// last row read as the edit snapshot and key. Errors show an alert and return false; the
        /// connection is closed in every case.
        /// </summary>
        public bool LoadDataTableFromSQL(String argSQL = null)
        {
            try
            {
                connection.Open();
                if (argSQL != null)
                {
                    query = argSQL;
                }
                dt = new DataTable(TableName);
                dataCollection = new ObservableCollection<DataTable>();
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    if (Parameter1 != "")
                    {
                        command.Parameters.AddWithValue("@Parameter1", Parameter1);
                    }
                    if (Parameter2 != "")
                    {
                        command.Parameters.AddWithValue("@Parameter2", Parameter2);
                    }
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        columns.Clear();
                        int numColumns = reader.FieldCount;
                        // Loop through the columns
                        for (int i = 0; i < numColumns; i++)
                        {
                            string columnName = reader.GetName(i);

                            columns.Add(columnName);
                            int columnOrdinal = reader.GetOrdinal(columnName);
                            string columnType = reader.GetDataTypeName(columnOrdinal);
                            columntypes.Add(columnType);
                        }


                        for (int i = 0; i < columns.Count; i++)
                        {
                            dt.Columns.Add(columns[i], typeof(string));
                        }

                        while (reader.Read())
                        {
                            DataRow dr = dt.NewRow();
                            // The snapshot is cleared for every row, so after the loop it holds
                            // the last row's values. These match row 0 only when the query returns
                            // a single row.
                            prevcolumnvalue.Clear();
                            for (int i = 0; i < columns.Count; i++)
                            {
                                // This blocks only triggers if it is the P.K.
                                if (PrimeKey.ToLower() == columns[i].ToLower())
                                {
                                    // When several rows are read, PrimeKeyValue ends up holding
                                    // the last row's key.
                                    PrimeKeyValue = reader[columns[i]].ToString();
                                }
                                dr[columns[i]] = reader[columns[i]].ToString();
                                //Add Changes
                                prevcolumnvalue.Add(columns[i], dr[columns[i]].ToString());
                            }
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.ShowAlert("Error message: " + ex.Message);
                return false;
            }
            finally
            {
                if (connection.State == ConnectionState.Open) connection.Close();
            }
            return true;
        }


        /// <summary>
        /// Looks for an exact, case-sensitive match against the ColumnName entries of the reader's
        /// schema table.
        /// </summary>
        private bool ColumnExists(SqlDataReader reader, string columnName)
        {
            // Retrieve the schema of the result set
            DataTable schemaTable = reader.GetSchemaTable();

            // Check if the column exists in the schema
            foreach (DataRow row in schemaTable.Rows)
            {
                if (row["ColumnName"].ToString() == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the last query again with the current parameters, which also resets dt, the
        /// snapshot and PrimeKeyValue.
        /// </summary>
        public void RefreshTable()
        {
            LoadDataTableFromSQL();
        }

        /// <summary>
        /// Loads all rows for the current store, ordered by ID.
        /// </summary>
        public bool LoadDataTable()
        {
            return LoadDataTable("", " ORDER BY ID");
        }

        /// <summary>
        /// Builds SELECT * with the optional filter ANDed to the store condition, reads it from
        /// Globals.DBReplicateConnection and fills a new dt using the schema-derived columns.
        /// Unlike LoadDataTableFromSQL, it leaves the snapshot and PrimeKeyValue untouched.
        /// </summary>
        public bool LoadDataTable(string argFilter, string orderby = " ORDER BY ID")
        {
            try
            {
                string strsql = "";
                // For table customer, filter ACTIVE = 1 and store 4 this gives: SELECT * FROM
                // customer WHERE ACTIVE = 1 AND  STORE = '4'  ORDER BY ID.
                if (argFilter == "")
                    strsql = "SELECT * FROM " + TableName + " WHERE " + getStoreCondition() + orderby;
                else
                    strsql = "SELECT * FROM " + TableName + " WHERE " + argFilter + " AND " + getStoreCondition() + orderby;

                dt = new DataTable(TableName);
                // If the constructor failed, columns is empty and dt has no columns even when rows
                // are read.
                for (int i = 0; i < columns.Count; i++)
                {
                    dt.Columns.Add(columns[i], typeof(string));
                }
                dataCollection = new ObservableCollection<DataTable>();
                using (SqlConnection conn = new SqlConnection(Globals.DBReplicateConnection))
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    using (SqlCommand command = new SqlCommand(strsql, conn))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            columntypes.Clear();
                            int numColumns = reader.FieldCount;

                            // Loop through the columns

                            for (int i = 0; i < numColumns; i++)
                            {
                                string columnName = reader.GetName(i);
                                int columnOrdinal = reader.GetOrdinal(columnName);
                                string columnType = reader.GetDataTypeName(columnOrdinal);
                                columntypes.Add(columnType);
                            }
                            while (reader.Read())
                            {
                                DataRow dr = dt.NewRow();
                                for (int i = 0; i < columns.Count; i++)
                                {

                                    // Values are read by name, so every name in columns must exist
                                    // in the result. A missing name throws, and the catch reports
                                    // it.
                                    dr[columns[i]] = reader[columns[i]].ToString();
                                }
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.ShowAlert("Error message: " + ex.Message);
                return false;
            }
            finally
            {
                // The shared connection is not used by this method; this only closes it if another
                // call left it open.
                if (connection != null && connection.State == ConnectionState.Open) connection.Close();
            }
            return true;
        }


        /// <summary>
        /// Same load as LoadDataTable, except that a non-empty filter replaces the store condition
        /// instead of being combined with it. The filter alone then decides which stores' rows are
        /// returned, and no ORDER BY is appended.
        /// </summary>
        public bool LoadDataTableImport(string argFilter, string orderby = " ORDER BY ID")
        {
            try
            {
                string strsql = "";
                if (argFilter == "")
                    strsql = "SELECT * FROM " + TableName + " WHERE " + getStoreCondition();
                else
                    strsql = "SELECT * FROM " + TableName + " WHERE " + argFilter;

                dt = new DataTable(TableName);
                for (int i = 0; i < columns.Count; i++)
                {
                    dt.Columns.Add(columns[i], typeof(string));
                }
                dataCollection = new ObservableCollection<DataTable>();
                using (SqlConnection conn = new SqlConnection(Globals.DBReplicateConnection))
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    using (SqlCommand command = new SqlCommand(strsql, conn))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            columntypes.Clear();
                            int numColumns = reader.FieldCount;

                            // Loop through the columns
                            for (int i = 0; i < numColumns; i++)
                            {
                                string columnName = reader.GetName(i);
                                int columnOrdinal = reader.GetOrdinal(columnName);
                                string columnType = reader.GetDataTypeName(columnOrdinal);
                                columntypes.Add(columnType);
                            }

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
            }
            catch (Exception ex)
            {
                Utility.ShowAlert("Error message: " + ex.Message);
                return false;
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open) connection.Close();
            }
            return true;
        }
    }
}
