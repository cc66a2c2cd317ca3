/*
 * Wraps one SQL Server table for WPF pages: a shared SqlConnection plus an in-memory DataTable
 * (dt) whose columns are all strings, with CurrentRow selecting the row that the typed getters and
 * setters read and write. Loading runs either LoadDataTable (SELECT * scoped by getStoreCondition)
 * or LoadDataTableFromSQL (any query with @Parameter1..4), and both rebuild columntypes, the type
 * list that UpdateRow and InsertRow index by column position. A row's original text is snapshotted
 * into prevcolumnvalue by SetCurrentRecord or SetCurrentRow. UpdateRow compares the row with that
 * snapshot and writes only the changed cells, or hands off to InsertRow when PrimeKeyValue is
 * null, empty or "-1". When Globals.Replicate is set, the writing helpers also insert a quoted
 * copy of each statement into TRANSACTION_CHANGES, which SyncData later reads back and replays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// Each instance is bound to one table name, one key column and at most one page. Most
    /// row-level members assume a load method has filled dt and that CurrentRow is a valid index
    /// into it, and they throw or fall back to empty values when it is not.
    /// </summary>
    public class TableDataAccessSQLServerPage
    {
        /// <summary>
        /// Initialised before any constructor body runs, so it holds Globals.DBSQLLocalConnection
        /// as it was before the constructors' Replace call. InsertRow, ExecuteSQL, ExecuteNonQuery,
        /// DeleteRow, the report methods and the double and string scalar helpers each open their
        /// own connection from this value, while the shared connection field is built from the
        /// rewritten string.
        /// </summary>
        private string connectionString = Globals.DBSQLLocalConnection;
        /// <summary>
        /// Shared connection used by LoadTable, GetColumnsFromTable, LoadDataTable and
        /// LoadDataTableFromSQL. The first three close it when they finish; LoadDataTableFromSQL
        /// leaves it open, and each user reopens it on demand by checking State.
        /// </summary>
        public SqlConnection connection = null;
        public SqlConnection connectionTransaction = null;
        public ObservableCollection<DataTable> dataCollection = null;
        /// <summary>
        /// Current result set. The load methods create every column as typeof(string), so cells
        /// hold the text form of the database value and DBNull becomes an empty string; a row added
        /// with Rows.Add() has DBNull cells until they are set.
        /// </summary>
        public DataTable dt = null;
        /// <summary>
        /// Data type name for each result column, in the same order as columns and dt.Columns.
        /// UpdateRow, InsertRow and the AddNewRecord methods index it with the dt column index, so
        /// it must come from the same load that built dt, or the type checks land on the wrong
        /// columns.
        /// </summary>
        public List<string> columntypes = new List<string>();
        /// <summary>
        /// Column names of the table. GetColumnsFromTable fills it from the schema at construction,
        /// LoadDataTable uses it to shape dt, and LoadDataTableFromSQL replaces it with the
        /// reader's column names.
        /// </summary>
        public List<string> columns = new List<string>();
        /// <summary>
        /// Snapshot of the current row, keyed by column name. A cell counts as changed when its
        /// text differs from this entry; entries set to an empty string by ClearPreviousColumnValue
        /// make every non-empty cell count as changed.
        /// </summary>
        public Dictionary<string, string> prevcolumnvalue = new Dictionary<string, string>();
        /// <summary>
        /// Last query given to LoadDataTableFromSQL; calling that method again with a null
        /// argument, as RefreshTable does, reruns this text.
        /// </summary>
        public string query = "";
        public string Parameter1 = "";
        public string Parameter2 = "";
        public string Parameter3 = "";
        public string Parameter4 = "";
        /// <summary>
        /// Index into dt.Rows for the per-row getters and setters. SetPreviousColumnValue and
        /// FoundRows handle -1; other out-of-range values make most getters throw or return their
        /// fallback.
        /// </summary>
        public int CurrentRow = 0;
        /// <summary>
        /// May be schema-qualified as schema.table. It is spliced into generated SQL as given, and
        /// getStoreCondition compares the whole string, so a qualified name falls through to that
        /// method's default branch.
        /// </summary>
        public string TableName = null;
        public string PrimeKey = "ID";
        /// <summary>
        /// Key of the current row as text. UpdateRow treats null, empty or "-1" as a row not yet in
        /// the database and calls InsertRow.
        /// </summary>
        public string PrimeKeyValue = null;
        /// <summary>
        /// SET clause that UpdateRow assembles from the changed cells, for example
        /// NAME='Ann',QTY=3.
        /// </summary>
        public string UpdateSet = null;
        /// <summary>
        /// LoadTable fills this from a two-part TableName. An empty SchemaName makes
        /// GetColumnsFromTable match the table name in any schema.
        /// </summary>
        public string SchemaName = "";
        public string Table = "";
        /// <summary>
        /// True once a SqlConnection object has been built. No connection is opened at that point,
        /// so an unreachable server still leaves this true.
        /// </summary>
        public bool Connected = false;

        /// <summary>
        /// Page passed to Utility.Validate before UpdateRow saves; it is null when the second
        /// constructor is called without one.
        /// </summary>
        private Page window = null;
        IniFile MyIni = null;
        /// <summary>
        /// Builds the shared connection from a caller-supplied string after replacing a fixed
        /// substring in both the argument and Globals.DBSQLLocalConnection. The local tablename
        /// stays null, so LoadTable is not reached here, and TableName, columns and dt stay unset
        /// until the caller loads a table. An invalid connection string throws inside the try and
        /// leaves Connected false.
        /// </summary>
        public TableDataAccessSQLServerPage(string strConnection)
        {
            string tablename = null;

            strConnection = strConnection.Replace("login_a100", "login_b100");
            Globals.DBSQLLocalConnection = Globals.DBSQLLocalConnection.Replace("login_a100", "login_b100");

            try
            {
                connection = new SqlConnection(strConnection);
                if (connection == null)
                {
                    Connected = false;
                    return;
                }

                Connected = true;

                if (tablename != null)
                {
                    LoadTable(tablename);
                }
            }
            catch
            {
                Connected = false;
            }
        }
        /// <summary>
        /// Writes one INVOICEHISTORY row through a separate instance bound to that table, so the
        /// insert passes through ExecuteNonQuery and is logged to TRANSACTION_CHANGES when
        /// replication is on. Single quotes in acct, orderno and comment are doubled, and nulls
        /// become empty strings. EVENTDATE is the local time in yyyy-MM-ddTHH:mm:ss with the
        /// invariant culture, and each event stores a new GUID. The change argument fills TYPE and
        /// defaults to CHANGE.
        /// </summary>
        public void TransactionChanges(string comment, string acct = "",string orderno="", string change="CHANGE")
        {
            TableDataAccessSQLServerPage oTHist = new TableDataAccessSQLServerPage("INVOICEHISTORY", "ID");

            Guid g = Guid.NewGuid();
            string insertDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            string query = "INSERT INTO INVOICEHISTORY (STORENO,ACCT,ORDERNO,EVENTDATE,DESCRIPTION,USERID,SLAVE,GUID,TYPE) " +
            "VALUES (" + Globals.StoreNo.ToString() + ",'" + (acct ?? "").Replace("'", "''") + "','" + (orderno ?? "").Replace("'", "''") + "','" + insertDate + "','" + (comment ?? "").Replace("'", "''") + "','" + Globals.UserID.ToString() + "','1','" + g.ToString() + "','" + change + "')";
            oTHist.ExecuteNonQuery(query);
        }
        /// <summary>
        /// Main constructor. It records the key column and page and builds the shared connection
        /// from the rewritten global connection string. LoadTable then opens the connection, reads
        /// the table's column names from the schema and closes it. Connected is set true before
        /// LoadTable runs, so any exception there, including a failed open, is caught and flips it
        /// back to false.
        /// </summary>
        public TableDataAccessSQLServerPage(string tablename, string primekey, Page w =null)
        {   
            PrimeKey = primekey;
            window = w;
            SchemaName = "";
            Table = "";
            try
            {
                Globals.DBSQLLocalConnection = Globals.DBSQLLocalConnection.Replace("login_a100", "login_b100");

                connection = new SqlConnection(Globals.DBSQLLocalConnection);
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
        /// Closes the shared connection only if it is open, and reports true in every case; a null
        /// connection throws.
        /// </summary>
        public bool CloseConnection()
        {
            if (connection.State == System.Data.ConnectionState.Open)
                connection.Close();
            return true;
        }

        public bool OpenConnection(SqlConnection argConnection)
        {
            if (argConnection.State == ConnectionState.Open)
                return true;

            if(argConnection.State == System.Data.ConnectionState.Closed)
                connection.Open();
            else
                connection.Open();
            return true;
        }

        /// <summary>
        /// Opens the shared connection unless it is already open, and returns true; failures from
        /// Open propagate to the caller.
        /// </summary>
        public bool OpenConnection()
        {
            if (connection.State == System.Data.ConnectionState.Open)
                return true;
            else
                connection.Open();
            return true;
        }

        /// <summary>
        /// Sets TableName and Table, splits a two-part name on the dot, then reads the column list.
        /// Example: "dbo.CUSTOMER" gives SchemaName dbo and Table CUSTOMER, while "CUSTOMER" keeps
        /// Table as the whole name and leaves SchemaName unchanged. A name with three parts is not
        /// split. The shared connection is left closed afterwards.
        /// </summary>
        public bool LoadTable(string tablename)
        {
            TableName = tablename;

            if (connection.State == System.Data.ConnectionState.Closed)
                connection.Open();
            Table = tablename;
            string[] names = TableName.Split('.');

            if (names.Length == 2)
            {
                SchemaName = names[0].Trim();
                Table = names[1].Trim();
            }
            GetColumnsFromTable();

            if (connection.State == System.Data.ConnectionState.Open)
                connection.Close();

            return true;
        }

        /// <summary>
        /// Runs a scalar query and casts the result to int. It returns 0 without touching the
        /// database when Globals.Loggedin is false. An ini value of TRUE under DATABASE/REPLICATE
        /// selects the local connection string, and any other value selects the SA one. A NULL
        /// result, no rows, or a value that is not a boxed int (bigint or decimal, for instance)
        /// throws inside the try and yields 0; a failed Open is not caught.
        /// </summary>
        public int GetDataExecuteSQL(string SQL)
        {
            int value = 0;
            if (Globals.Loggedin == false)
            {
                return 0;
            }

            string useConnection = "";
            IniFile ini = new IniFile("c:\\\\follow2\\follow2.ini");
            if (ini.GetValue("DATABASE", "REPLICATE", "") == "TRUE")
            {
                useConnection = Globals.DBSQLLocalConnection;
            }
            else
            {
                useConnection = Globals.DBSQLSAConnection;
            }

            using (SqlConnection connection = new SqlConnection(useConnection))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                using (SqlCommand command = new SqlCommand(SQL, connection))
                {
                    try
                    {
                        // MAX over no rows returns DBNull, which the cast rejects, so an empty
                        // table gives 0 here.
                        value = (int)command.ExecuteScalar();
                    }
                    catch
                    {
                        value = 0;
                    }
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }
            return value;
        }

        /// <summary>
        /// Runs a scalar query on connectionString and parses its text as a double using the
        /// current culture. A DBNull result turns into empty text and leaves the result at 0. When
        /// no row comes back, ExecuteScalar returns null and the ToString call throws; neither that
        /// nor a parse failure is caught.
        /// </summary>
        public double GetDataDoubleExecuteSQL(string SQL)
        {
            double value = 0;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                using (SqlCommand command = new SqlCommand(SQL, connection))
                {
                    string strVal = command.ExecuteScalar().ToString();
                    if (strVal == "")
                    {
                        strVal = "0";
                    }
                    else
                    {
                        value = double.Parse(strVal);
                    }
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }
            return value;
        }

        /// <summary>
        /// Returns the first column of the first row, cast to string. No rows gives null; a DBNull
        /// value or a non-text column throws an InvalidCastException, which propagates.
        /// </summary>
        public string GetDataStringExecuteSQL(string SQL)
        {
            string value = "";
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                using (SqlCommand command = new SqlCommand(SQL, connection))
                {
                    value = (string)command.ExecuteScalar();
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }
            return value;
        }

        /// <summary>
        /// Hands out order numbers from a counter kept in the ini file under TICKETS/ORDERNO;
        /// strField is not read. A missing or zero counter is seeded with Globals.StationNo
        /// followed by six zeros, read back and incremented. Example: StationNo 3 seeds 3000000 and
        /// returns 3000001; the next call reads 3000001, returns 3000002 and saves it. Each call
        /// saves the new value before returning, and the numbers come from this file rather than
        /// from the database.
        /// </summary>
        public int GetNextValue(string strField)
        {
            int value = 0;
            MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
            value = MyIni.GetIntegerValue("TICKETS", "ORDERNO", 0);

            if (value == 0)
            {
                MyIni.SetValue("TICKETS", "ORDERNO", Globals.StationNo + "000000");
                MyIni.Save();
                value = MyIni.GetIntegerValue("TICKETS", "ORDERNO", 0);
                value++;
                MyIni.SetValue("TICKETS", "ORDERNO", value.ToString());
                MyIni.Save();

            }
            else
            {
                value++;
                MyIni.SetValue("TICKETS", "ORDERNO", value.ToString());
                MyIni.Save();
            }
            return value;
        }
        /// <summary>
        /// Builds SELECT MAX(strField) over rows of TableName that have a non-empty ORDERNO and
        /// belong to the current store, and runs it through GetDataExecuteSQL. A logged-out
        /// session, an empty result and a non-int result all give 0.
        /// </summary>
        public int GetMaxValue(string strField)
        {
            int value = 0;
            string query = "SELECT MAX(" + strField + ") FROM " + TableName + " WHERE ORDERNO IS NOT NULL AND ORDERNO != '' AND " + getStoreCondition();
            value = GetDataExecuteSQL(query);
            return value;
        }

        /// <summary>
        /// Adds a blank record through AddNewRecord2 and points CurrentRow at it; AddNewRecord2
        /// already sets the same index.
        /// </summary>
        public void AddNewRecord()
        {
            AddNewRecord2();
            CurrentRow = dt.Rows.Count - 1;
        }
        /// <summary>
        /// Reloads the last query, then appends an empty row for a new record. PrimeKeyValue "-1"
        /// routes the next UpdateRow to InsertRow. Bit and boolean columns get false as both the
        /// column default and the new cell's value; in a string column that is the text False,
        /// which InsertRow writes as 0. The parameters are reset after RefreshTable, so the reload
        /// still uses the previous values. ClearPreviousColumnValue then empties every snapshot
        /// entry, so each cell the user fills in counts as a change.
        /// </summary>
        public void AddNewRecord2()
        {
            RefreshTable();
            PrimeKeyValue = "-1";
            Parameter2 = " -1";
            Parameter3 = "";
            Parameter4 = "";
            dt.Rows.Add();
            CurrentRow = dt.Rows.Count - 1;

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (columntypes[i].ToLower() == "boolean" ||
                    columntypes[i].ToLower() == "bit")
                {
                    dt.Columns[i].DefaultValue = false;
                    dt.Rows[CurrentRow][i] = false;

                }
            }
            ClearPreviousColumnValue();
        }

        /// <summary>
        /// Prepares a new record for grid entry without appending a row. The parameters, including
        /// Parameter2 " -1", are set before RefreshTable, so the reload binds them. CurrentRow then
        /// points at the last row, which is the blank row LoadDataTableFromSQL adds when the query
        /// returns nothing. As in AddNewRecord2, the bit and boolean cells of that row are set to
        /// false and the snapshot is cleared.
        /// </summary>
        public void AddNewRecordGrid()
        {
            PrimeKeyValue = "-1";
            Parameter2 = " -1";
            Parameter3 = "";
            Parameter4 = "";

            RefreshTable();
            CurrentRow = dt.Rows.Count - 1;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (columntypes[i].ToLower() == "boolean" ||
                    columntypes[i].ToLower() == "bit")
                {
                    dt.Columns[i].DefaultValue = false;
                    dt.Rows[CurrentRow][i] = false;
                }
            }
            ClearPreviousColumnValue();
        }
        public void GetColumnsFromSQL()
        {
            columns.Clear();
        }
        /// <summary>
        /// Fills columns from the connection's Columns schema collection, which lists columns of
        /// every table in the database. It keeps rows whose TABLE_NAME matches Table
        /// case-insensitively and, when SchemaName is set, whose TABLE_SCHEMA matches as well.
        /// Without a schema, same-named tables in different schemas all contribute their columns.
        /// The shared connection is opened first and closed at the end.
        /// </summary>
        public void GetColumnsFromTable()
        {
            columns.Clear();
            OpenConnection();

            DataTable dtSchema = connection.GetSchema("Columns");
            foreach (DataRow dr in dtSchema.Rows)
            {
                if (SchemaName == "")
                {
                    if (dr["TABLE_NAME"].ToString().ToLower() == Table.ToLower())
                    {
                        columns.Add(dr["COLUMN_NAME"].ToString());
                    }
                }
                else
                {
                    if (dr["TABLE_NAME"].ToString().ToLower() == Table.ToLower() && dr["TABLE_SCHEMA"].ToString().ToLower() == SchemaName.ToLower())
                    {
                        columns.Add(dr["COLUMN_NAME"].ToString());
                    }
                }
            }

            if (connection.State == System.Data.ConnectionState.Open)
                connection.Close();
        }

        /// <summary>
        /// Finds rows with DataTable.Select using the filter PrimeKey = id, and returns columnName
        /// from the first match, or an empty string when none match. The id goes into the filter
        /// unquoted, and a DBNull cell makes the string cast throw.
        /// </summary>
        public string GetColumnByRowID(string id, string columnName)
        {
            var result = dt.Select(PrimeKey + " = " + id);
            if (result.Length != 0)
            {
                DataRow row = result[0];

                return (string)row[columnName];
            }
            return "";
        }

        /// <summary>
        /// Defines grid columns only when the grid has none, so repeated calls leave an existing
        /// layout alone. Column i takes header argHeaders[i], binds to the field argColumns[i] and
        /// gets width argWidths[i], so the other two arrays must be at least as long as argColumns.
        /// The first column is collapsed, which keeps it bound but hidden.
        /// </summary>
        public void LoadDataGrid(DataGrid dgCustomerSearch, string[] argColumns, int[] argWidths, string[] argHeaders)
        {
            if (dgCustomerSearch.Columns.Count == 0)
            {
                // Declare column

                DataGridTextColumn column;
                for (int i = 0; i < argColumns.Length; i++)
                {
                    //Initalize Column
                    column = new DataGridTextColumn() { Header = argHeaders[i], Binding = new Binding(argColumns[i]), Width = argWidths[i] };
                    if (i == 0) column.Visibility = Visibility.Collapsed;
                    //Add Column
                    dgCustomerSearch.Columns.Add(column);
                }

                // With AutoGenerateColumns off, the grid does not add a column for every DataTable
                // field when ItemsSource is set.
                dgCustomerSearch.AutoGenerateColumns = false;
            }

        }

        /// <summary>
        /// Resets the snapshot to an empty string for every column of dt, so any non-empty cell
        /// later reads as changed. With dt null the snapshot stays empty, which makes UpdateRow
        /// take the insert path.
        /// </summary>
        public void ClearPreviousColumnValue()
        {
            prevcolumnvalue.Clear();
            if (dt != null)
            {
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    prevcolumnvalue.Add(dt.Columns[i].ColumnName.ToString(), "");
                }
            }
        }

        /// <summary>
        /// Selects the first row whose first column's text equals strID, then snapshots that row
        /// and reads its key. The first column is not necessarily the PrimeKey column. When nothing
        /// matches, row 0 is selected. Example: rows with IDs 7, 9 and 12 and a strID of "9" select
        /// index 1.
        /// </summary>
        public void SetCurrentRow(string strID)
        {
            int iCur = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i].ItemArray[0].ToString() == strID)
                {
                    iCur = i;
                    break;
                }
            }
            CurrentRow = iCur;
            SetPreviousColumnValue();
            PrimeKeyValue = GetColumnByName(PrimeKey);
        }

        /// <summary>
        /// Moves to a row by index, snapshots its values and refreshes PrimeKeyValue. The index is
        /// not checked: -1 gives an empty snapshot and an empty key, and other out-of-range values
        /// throw from SetPreviousColumnValue.
        /// </summary>
        public void SetCurrentRecord(int iCurrent)
        {
            CurrentRow = iCurrent;
            SetPreviousColumnValue();
            PrimeKeyValue = GetColumnByName(PrimeKey);
        }

        /// <summary>
        /// Rebuilds prevcolumnvalue from the current row's text, or with empty strings when
        /// CurrentRow is -1. CheckForChanges and UpdateRow compare against this baseline.
        /// </summary>
        public void SetPreviousColumnValue()
        {
            prevcolumnvalue.Clear();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (CurrentRow == -1)
                    prevcolumnvalue.Add(dt.Columns[i].ColumnName.ToString(), "");
                else
                    prevcolumnvalue.Add(dt.Columns[i].ColumnName.ToString(), dt.Rows[CurrentRow].ItemArray[i].ToString());
            }
        }
        /// <summary>
        /// Compares the current row with the snapshot and asks whether to save when any cell
        /// differs. It returns true only when the user answers Yes and UpdateRow succeeds; a No, a
        /// failed save or an unchanged row all return false. Example: a NAME snapshot of "Ann" and
        /// a cell of "Anne" counts as a change and prompts. Columns missing from the snapshot are
        /// ignored.
        /// </summary>
        public bool CheckForChanges()
        {
            bool Change = false;

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                {
                    string x = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();
                    if (x.ToString() != dt.Rows[CurrentRow].ItemArray[i].ToString())
                    {
                        Change = true;
                    }
                }
            }

            if (Change)
            {
                MessageBoxResult messageBoxResult = Utility.MessageBoxQuestion("Changes have been made.  Would you like to Save?");
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    if (!UpdateRow())
                    {
                        return false;
                    }
                    else
                        return true;
                }
                else
                    return false;
            }

            return Change;
        }

        public bool Commit()
        {
            return UpdateRow();
        }

        public bool Save()
        {
            return UpdateRow();
        }

        /// <summary>
        /// Saves the current row. Once page validation passes, a missing snapshot or a key that is
        /// null, empty or "-1" sends the row to InsertRow. Otherwise each column whose text differs
        /// from its snapshot is added to UpdateSet in a form chosen by its columntypes entry, the
        /// snapshot takes the new text, and one UPDATE runs for the key and store. Errors from
        /// building or running the statements are shown and return false; a row with no effective
        /// change returns true without writing.
        /// </summary>
        public bool UpdateRow()
        {
            try
            {
                if(!Utility.Validate(window))
                {
                    Utility.ShowMessage("Fields are Missing Data.  Please Correct before Saving.");
                    return false;
                }

                // SetCurrentRecord, SetCurrentRow and the loads set PrimeKeyValue; AddNewRecord2
                // and AddNewRecordGrid set it to "-1", so new rows land here.
                if (prevcolumnvalue.Count == 0 || PrimeKeyValue == null || PrimeKeyValue == "-1" || PrimeKeyValue == "")
                {
                    InsertRow();
                    return true;
                }
                bool Change = false;
                UpdateSet = "";
                string guid = "";

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                    {
                        string x = prevcolumnvalue[dt.Columns[i].ColumnName.ToString()].ToString();

                        if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid")
                        {
                            guid = dt.Rows[CurrentRow][i].ToString();
                        }
                        // Changes are detected by text, so "5" against "5.0" counts as a change
                        // even though the numeric branches below may then add nothing to
                        // UpdateSet. The snapshot is updated at once, before the statement runs,
                        // so a failed UPDATE leaves the snapshot matching the unsaved row.
                        if (x.ToString() != dt.Rows[CurrentRow].ItemArray[i].ToString())
                        {
                            //save current value
                            prevcolumnvalue[dt.Columns[i].ColumnName.ToString()] = dt.Rows[CurrentRow].ItemArray[i].ToString();
                            //prepare update syntax
                            string cellvalue = dt.Rows[CurrentRow].ItemArray[i].ToString();
                            // A tilde in a cell becomes a single quote, and then every single
                            // quote is doubled so it survives inside a quoted SQL literal.
                            // Example: O~Neil becomes O'Neil and then O''Neil.
                            if (cellvalue.IndexOf("~") > -1)
                            {
                                cellvalue = cellvalue.Replace("~", "'");
                            }
                            if (cellvalue.IndexOf("'") > -1)
                            {
                                cellvalue = cellvalue.Replace("'", "''");

                            }

                            // The id column is never put into the SET clause, but a change to it
                            // still sets Change to true below.
                            if (dt.Columns[i].ColumnName.ToString().ToLower() != "id")
                            {
                                // The first changed column starts UpdateSet without a leading
                                // comma; the else branch further down prefixes every later column
                                // with a comma. The two branches mirror each other, except that
                                // NUMERIC is recognised only here, so a NUMERIC column that is not
                                // the first change goes through the quoted-text default.
                                if (UpdateSet == "")
                                {
                                    // Integer columns compare by value after treating empty as 0.
                                    // So "05" against "5" is equal and adds nothing, while a
                                    // snapshot of "3" and an emptied cell adds QTY=0. Unparsable
                                    // text is skipped silently in this first branch but shows an
                                    // error in the comma branch.
                                    if (columntypes[i].ToUpper() == "INTEGER" ||
                                        columntypes[i].ToUpper() == "INT")
                                    {
                                        if (cellvalue == "") cellvalue = "0";
                                        if (x == "") x = "0";
                                        try
                                        {
                                            if (!(int.Parse(x.ToString()) == int.Parse(cellvalue)))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName.ToString() + "=" + cellvalue;
                                            }
                                        }
                                        catch
                                        { }
                                    }
                                    else if (columntypes[i].ToUpper() == "NUMERIC")
                                    {
                                        if (cellvalue == "") cellvalue = "0";
                                        if (x == "") x = "0";

                                        try
                                        {
                                            if (!(double.Parse(x.ToString()) == double.Parse(cellvalue)))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName.ToString() + "=" + cellvalue;
                                            }
                                        }
                                        catch
                                        {
                                            Utility.ShowMessage("Error Saving " + dt.Columns[i].ColumnName.ToString());
                                        }
                                    }
                                    else if (columntypes[i].ToUpper() == "DATETIME")
                                    {
                                        // The cell holds the reader's ToString text of the date,
                                        // so several layouts are tried in turn and the first that
                                        // parses wins. Text matching none of them adds nothing to
                                        // UpdateSet. The output format is applied with the current
                                        // culture, so the AM/PM designator follows the machine's
                                        // settings, and a date-only yyyy-MM-dd cell is written
                                        // without a time.
                                        try
                                        {
                                            DateTime outDate;
                                            if (DateTime.TryParseExact(cellvalue, "M/d/yyyy h:mm:ss tt",
                                               CultureInfo.InvariantCulture,
                                               DateTimeStyles.None, out outDate))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName + "='" + outDate.ToString("yyyy-MM-dd h:mm:ss tt") + "'";
                                            }
                                            else if (DateTime.TryParseExact(cellvalue, "MM/dd/yyyy h:mm:ss tt",
                                                                       CultureInfo.InvariantCulture,
                                                                       DateTimeStyles.None, out outDate))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName + "='" + outDate.ToString("yyyy-MM-dd h:mm:ss tt") + "'";
                                            }
                                            else if (DateTime.TryParseExact(cellvalue, "yyyy-MM-dd h:mm:ss tt",
                                                                            CultureInfo.InvariantCulture,
                                                                            DateTimeStyles.None, out outDate))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName + "='" + outDate.ToString("yyyy-MM-dd h:mm:ss tt") + "'";
                                            }
                                            else if (DateTime.TryParseExact(cellvalue, "yyyy-MM-dd",
                                                                          CultureInfo.InvariantCulture,
                                                                          DateTimeStyles.None, out outDate))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName + "='" + outDate.ToString("yyyy-MM-dd") + "'";
                                            }

                                        }
                                        catch
                                        {
                                            Utility.ShowMessage("Error Saving " + dt.Columns[i].ColumnName.ToString());
                                        }

                               
                                    }
                                    else if (columntypes[i].ToUpper() == "DECIMAL" ||
                                             columntypes[i].ToUpper() == "DECIMAL(18, 2)" ||
                                             columntypes[i].ToUpper() == "FLOAT")
                                    {
                                        if (cellvalue == "") cellvalue = "0";
                                        if (x == "") x = "0";

                                        try
                                        {
                                            if (!(double.Parse(x.ToString()) == double.Parse(cellvalue)))
                                            {
                                                UpdateSet = dt.Columns[i].ColumnName.ToString() + "=" + cellvalue;
                                            }
                                        }
                                        catch
                                        {
                                            Utility.ShowMessage("Error Saving " + dt.Columns[i].ColumnName.ToString());
                                        }
                                    }
                                    else if (columntypes[i].ToLower() == "boolean" ||
                                        columntypes[i].ToLower() == "bit")
                                    {
                                        // Bit and boolean cells are written as 1 for true or 1 in
                                        // any letter case, and as 0 for empty or anything else, so
                                        // the text True from a loaded bit column becomes 1.
                                        if (cellvalue == "")
                                            UpdateSet = dt.Columns[i].ColumnName.ToString() + "= 0";
                                        else if (cellvalue.ToLower() == "true" || cellvalue.ToLower() == "1")
                                            UpdateSet = dt.Columns[i].ColumnName.ToString() + "= 1";
                                        else
                                            UpdateSet = dt.Columns[i].ColumnName.ToString() + "= 0";
                                    }
                                    else
                                    {
                                        // USER is a reserved word in T-SQL, so that column name is
                                        // bracketed. All other columns fall back to a quoted
                                        // string literal holding the quote-doubled text.
                                        if (dt.Columns[i].ColumnName.ToString().ToLower() == "user")
                                        {
                                            UpdateSet = "[USER] = '" + cellvalue + "'";
                                        }
                                        else
                                        {
                                            UpdateSet = dt.Columns[i].ColumnName.ToString() + "='" + cellvalue + "'";
                                        }
                                    }
                                }
                                else
                                {
                                    // Later changed columns follow the same type rules as above,
                                    // each appended with a leading comma, so the finished clause
                                    // reads like A=1,B='x'.
                                    if (columntypes[i].ToUpper() == "INTEGER" ||
                                        columntypes[i].ToUpper() == "INT")
                                    {
                                        if (cellvalue == "") cellvalue = "0";
                                        if (x == "") x = "0";

                                        try
                                        {
                                            if (!(int.Parse(x.ToString()) == int.Parse(cellvalue)))
                                            {
                                                UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "=" + cellvalue;
                                            }
                                        }
                                        catch
                                        {
                                            Utility.ShowMessage("Error Saving " + dt.Columns[i].ColumnName.ToString());
                                        }
                                    }
                                    else if (columntypes[i].ToUpper() == "DATETIME")
                                    {
                                        try
                                        {
                                            DateTime outDate;
                                            // Here all four layouts are tried in one call, and the
                                            // result always carries a time part, even for a
                                            // date-only cell.
                                            if (DateTime.TryParseExact(cellvalue, new[] { "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy h:mm:ss tt", "yyyy-MM-dd h:mm:ss tt", "yyyy-MM-dd" },
                                                                              CultureInfo.InvariantCulture,
                                                                              DateTimeStyles.None, out outDate))
                                            {
                                                UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName + "='" + outDate.ToString("yyyy-MM-dd h:mm:ss tt") + "'";
                                            }
                                        }
                                        catch
                                        {
                                            Utility.ShowMessage("Error Saving " + dt.Columns[i].ColumnName.ToString());
                                        }
                                    }
                                    else if (columntypes[i].ToUpper() == "DECIMAL(18, 2)" ||
                                             columntypes[i].ToUpper() == "DECIMAL" ||
                                             columntypes[i].ToUpper() == "FLOAT")
                                    {
                                        if (cellvalue == "") cellvalue = "0";
                                        if (x == "") x = "0";
                                        try
                                        {
                                            if (!(double.Parse(x.ToString()) == double.Parse(cellvalue)))
                                            {
                                                UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "=" + cellvalue;
                                            }
                                        }
                                        catch
                                        {
                                            Utility.ShowMessage("Error Saving " + dt.Columns[i].ColumnName.ToString());
                                        }
                                    }
                                    else if (columntypes[i].ToLower() == "boolean" ||
                                        columntypes[i].ToLower() == "bit")
                                    {
                                        if (cellvalue == "")
                                            UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "= 0";
                                        else if (cellvalue.ToLower() == "true" || cellvalue.ToLower() == "1")
                                            UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "= 1";
                                        else
                                            UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "= 0";
                                    }
                                    else
                                    {
                                        if (dt.Columns[i].ColumnName.ToString().ToLower() == "user")
                                        {
                                            UpdateSet = UpdateSet + ", [USER] = '" + cellvalue + "'";

                                        }
                                        else
                                        {
                                            UpdateSet = UpdateSet + "," + dt.Columns[i].ColumnName.ToString() + "='" + cellvalue + "'";
                                        }
                                    }
                                }
                            }
                            Change = true;
                        }
                    }
                }
                // Change can be true while UpdateSet is empty, for example when only the id column
                // or numerically equal text changed; nothing is written then.
                if (Change && UpdateSet != "")
                {
                    PrimeKeyValue = GetColumnByName(PrimeKey);
                    // Two forms of the same UPDATE are built. t2 finds the row by its key and is
                    // the one run here; t1 finds it by the GUID column and is the text recorded in
                    // TRANSACTION_CHANGES when replication is on, so replaying sites find the row
                    // by GUID rather than by a key value. Both add the store condition.
                    string t1 = "UPDATE " + TableName + " SET " + UpdateSet + " WHERE GUID = '" + GetColumnByName("GUID") + "' AND " + getStoreCondition();
                    string t2 = "UPDATE " + TableName + " SET " + UpdateSet + " WHERE " + PrimeKey + " = '" + PrimeKeyValue + "' AND " + getStoreCondition();
                    ExecuteNonQuery(t2, t1);
                }
                return true;
            }
            catch (Exception se)
            {
                Utility.ShowAlert("Error updating row: " + se.Message);
                return false;
            }
        }
        /// <summary>
        /// Sets the query parameters, then loads. Parameter1, 3 and 4 are overwritten only by
        /// non-empty arguments, so earlier values carry over, and Parameter2 becomes "-1" when its
        /// argument is empty or null. The final one-argument call binds to the single-parameter
        /// overload, because C# prefers the candidate that needs no default-filled arguments, so
        /// this method does not call itself.
        /// </summary>
        public bool LoadDataTableFromSQL(string argSQL = null,
                                        string argParameter1 = "",
                                        string argParameter2 = "",
                                        string argParameter3 = "",
                                        string argParameter4 = "")
        {
            if (argParameter1 != "")
                Parameter1 = argParameter1;
            if (argParameter2 == "" || argParameter2 == null)
                argParameter2 = "-1";
            if (argParameter2 != "")
                Parameter2 = argParameter2;
            if (argParameter3 != "")
                Parameter3 = argParameter3;
            if (argParameter4 != "")
                Parameter4 = argParameter4;

            return LoadDataTableFromSQL(argSQL);
        }
        /// <summary>
        /// Reruns the last query, selects the last row and snapshots it. A successful load always
        /// leaves at least one row, since an empty result gets a blank row. A failed load leaves dt
        /// either as it was or partly rebuilt.
        /// </summary>
        public void RefreshTable()
        {
            LoadDataTableFromSQL();
            CurrentRow = dt.Rows.Count - 1;
            SetCurrentRecord(CurrentRow);
        }

    
        /// <summary>
        /// Runs a statement on a new connection built from the current
        /// Globals.DBSQLLocalConnection, with no TRANSACTION_CHANGES entry. Errors, including a
        /// failed open, are shown as an alert and not rethrown, and the affected-row count is not
        /// used.
        /// </summary>
        public void ExecuteSQLNoTransaction(string sql)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(Globals.DBSQLLocalConnection))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        int rows = command.ExecuteNonQuery();

                    }
                    if (connection.State == System.Data.ConnectionState.Open)
                        connection.Close();
                }
            }
            catch (Exception ex)
            {

                Utility.ShowAlert("Error message: " + ex.Message);
            }
        }
        /// <summary>
        /// Same as above on a connection string the caller chooses; on error, the SQL text is shown
        /// first and then the message.
        /// </summary>
        public void ExecuteSQLNoTransaction(string sql, string strConnection)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(strConnection))
                {
                    connection.Open();
                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        int rows = command.ExecuteNonQuery();
                    }
                    if (connection.State == System.Data.ConnectionState.Open)
                        connection.Close();
                }
            }
            catch (Exception ex)
            {
                Utility.ShowMessage(sql ?? "");
                Utility.ShowAlert("Error message: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads a cell of the current row as text. A null dt gives an empty string, and an unknown
        /// column or an out-of-range CurrentRow is caught and also gives an empty string. A call
        /// with one argument binds here rather than to the overload that has a default value.
        /// </summary>
        public string GetColumnByName(string columnName)
        {
            string value = "";
            try
            {
                if (dt != null)
                {
                    value = dt.Rows[CurrentRow][columnName].ToString();
                }
                else
                {
                    value = "";
                }
            }
            catch
            {
                value = "";
            }

            return value;
        }

        /// <summary>
        /// After a confirmation, rewrites every row of tablename for the current store as a new
        /// INSERT through dts, a second TableDataAccessSQLServerClass on the same table name. Each
        /// INSERT covers every non-id column and sends all values as quoted text with quotes
        /// doubled. The GUID column gets a fresh GUID unless it is the first column. After each
        /// insert, the source row, found by its ID, is updated through dt to carry that same new
        /// GUID.
        /// </summary>
        public static void SyncDataFromServer(string tablename)
        {
            bool Updated = false;
            MessageBoxResult messageBoxResult = Utility.MessageBoxQuestion("Are you sure you want to Import all the Customer Records from the Server?");

            if (messageBoxResult == MessageBoxResult.No)
            {
                return;
            }

            TableDataAccessSQLServerClass dt = new TableDataAccessSQLServerClass(tablename, "ID");
            dt.LoadDataTable("");

            TableDataAccessSQLServerClass dts = new TableDataAccessSQLServerClass(tablename, "ID");
            dts.LoadDataTable();

            string columns = "";
            string values = "";
            string query = "";
            string Guid = "";
            string id = "";

            for (var i = 0; i < dt.dt.Rows.Count; i++)
            {
                columns = "";
                values = "";
                for (var x = 0; x < dt.dt.Columns.Count; x++)
                {
                    string value = dt.dt.Rows[i][dt.dt.Columns[x].ColumnName.ToString()].ToString();

                    if (dt.dt.Columns[x].ColumnName.ToString().ToLower() != "id")
                    {
                        if (value.Contains("'"))
                        {
                            value = value.Replace("'", "''");
                        }

                        if (columns == "")
                        {
                            columns = dt.dt.Columns[x].ColumnName.ToString();
                            values = "'" + value.ToString() + "'";
                        }
                        else
                        {
                            columns = columns + "," + dt.dt.Columns[x].ColumnName.ToString();
                            if (dt.dt.Columns[x].ColumnName.ToString().ToLower() == "guid")
                            {
                                // The new GUID is kept in Guid so that the matching source row can
                                // be stamped with the same value after the insert.
                                Guid = System.Guid.NewGuid().ToString();
                                values = values + ",'" + Guid + "'";
                            }
                            else
                            {
                                values = values + ",'" + value + "'";
                            }
                        }
                    }
                    else
                    {
                        id = value;
                    }
                }

                query = "INSERT INTO " + tablename + " (" + columns + ") values (" + values + ")";
                dts.ExecuteSQL(query);

                string query2 = "UPDATE " + tablename + " SET GUID = '" + Guid + "' WHERE ID = " + id;
                dt.ExecuteSQL(query2);
            }
            Utility.ShowMessage(tablename + " Copied from the Server to the Local SQL Lite Database");
        }

        /// <summary>
        /// Two-phase replication. First, every TRANSACTION_CHANGES row for this store is read in ID
        /// order; with Globals.Replicate set, each is copied through
        /// dts.ExecuteSQLNoTransactionServer, then its SQLSTATEMENT is run through
        /// dts.ExecuteSQLNoTransaction, and the row is deleted through
        /// dt.ExecuteSQLNoTransactionLocal. Second, rows for this store with an ID above the one
        /// saved in the ini file and a SYSTEMID other than the current Windows user's SID are
        /// replayed through ExecuteSQLNoTransactionLocal. The last ID read is then saved as the new
        /// mark.
        /// </summary>
        public bool SyncData()
        {
            IniFile ini = new IniFile("c:\\\\follow2\\follow2.ini");
            string strTransactionID = ini.GetValue("DATABASE", "TRANSACTIONID", "0");

            WindowsIdentity loggedInUser = WindowsIdentity.GetCurrent();
            // This SID is the SYSTEMID that InsertRow, ExecuteSQL and the other logging methods
            // write, so filtering on it skips statements recorded by this same user.
            string sUserName = loggedInUser.User.Value;

            TableDataAccessSQLServerClass dts = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID", Globals.DBReplicateConnection);
            dts = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID");
            TableDataAccessSQLServerClass dt = null;

            string query = "SELECT ID,STORE,TABLENAME,FIELDNAME,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE,SQLSTATEMENT " +
                            " FROM TRANSACTION_CHANGES where STORE = '" + Globals.StoreNo + "' order by ID";

            dt = new TableDataAccessSQLServerClass("TRANSACTION_CHANGES", "ID");
            dt.LoadDataTableFromSQL(query);

            string lastsynid = "0";
            string query2 = "";
            if (dt.FoundRows())
            {
                if(!dts.Connected)
                    return false;

                for (int i = 0; i < dt.dt.Rows.Count; i++)
                {
                    string SQLSTATEMENT = dt.dt.Rows[i]["SQLSTATEMENT"].ToString();

                    if (SQLSTATEMENT != "" && Globals.Replicate)
                    {
                        // Quotes in the stored statement are doubled so that it fits inside the
                        // SQLSTATEMENT literal of the copy, and the first GUID-shaped text in it
                        // is taken as the row's GUID.
                        string sqlformattedText = SQLSTATEMENT.Replace("'", "''");
                        string GUID = Regex.Match(sqlformattedText, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                        string insertquery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) " +
                                             "VALUES (" +dt.dt.Rows[i]["STORE"].ToString() + ",'" +
                                                        dt.dt.Rows[i]["TABLENAME"].ToString() + "','" +
                                                        dt.dt.Rows[i]["FIELDNAME"].ToString() + "','" +
                                                        sqlformattedText + "','" +
                                                        GUID + "','" +
                                                        dt.dt.Rows[i]["FIELDVALUE"].ToString() + "','" +
                                                        dt.dt.Rows[i]["DATETIMESTAMP"].ToString() + "','" +
                                                        dt.dt.Rows[i]["SYSTEMID"].ToString() + "','" +
                                                        dt.dt.Rows[i]["TRANSACTIONTYPE"].ToString() + "')";

                       dts.ExecuteSQLNoTransactionServer(insertquery);
                    }

                    lastsynid = dt.dt.Rows[i]["ID"].ToString();

                    if (SQLSTATEMENT != "")
                    {
                        dts.ExecuteSQLNoTransaction(SQLSTATEMENT);
                    }

                    query2 = "DELETE FROM TRANSACTION_CHANGES WHERE id = '" + lastsynid + "' ";
                    dt.ExecuteSQLNoTransactionLocal(query2);
                }
            }
            // Example: with a saved TRANSACTIONID of 40 and rows 41 and 43 from other users
            // returned in that order, both are replayed and 43 is saved, so the next run reads
            // only IDs above 43.
            dt.LoadDataTable("SYSTEMID != '" + sUserName + "' AND ID > " + strTransactionID + " AND STORE = " + Globals.StoreNo);

            if(!dt.Connected)
                return false;

            for (int i = 0; i < dt.dt.Rows.Count; i++)
            {
                string SQLSTATEMENT = dt.dt.Rows[i]["SQLSTATEMENT"].ToString();

                if (SQLSTATEMENT != "")
                {
                    dts.ExecuteSQLNoTransactionLocal(SQLSTATEMENT);
                }

                strTransactionID = dt.dt.Rows[i]["ID"].ToString();
            }
            ini.SetValue("DATABASE", "TRANSACTIONID", strTransactionID);
            ini.Save();

            return true;
        }
        /// <summary>
        /// Returns the index of the first row whose column named ID (not PrimeKey) equals id. An
        /// empty id gives the last index, and no match gives 0. Example: with IDs 4, 8 and 15, an
        /// id of "15" gives 2, and an id of "" also gives 2.
        /// </summary>
        public int GetRowNumberbyID(string id)
        {
            if (id == "")
            {
                return dt.Rows.Count-1;
            }
            else
            {
                int x = 0;
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i]["ID"].ToString() == id)
                    {
                        x = i;
                        break;
                    }
                }
                return x;
            }
        }

        /// <summary>
        /// Stores 1 or 0 in the current row. The loaders make every column a string, so the cell
        /// holds the text 1 or 0, which the bit handling in UpdateRow and InsertRow reads as true
        /// or false.
        /// </summary>
        public void SetColumnBooleanByName(string columnName, bool value)
        {
            if (value)
                dt.Rows[CurrentRow][columnName] = 1;
            else
                dt.Rows[CurrentRow][columnName] = 0;
        }

        /// <summary>
        /// Sets a cell of the current row. A missing column, a bad row index or a rejected value is
        /// reported in a message instead of being thrown.
        /// </summary>
        public void SetColumnByName(string columnName, string value)
        {
            try
            {
                dt.Rows[CurrentRow][columnName] = value;
            }
            catch
            {
                Utility.ShowMessage("Error: Saving column " + columnName + " with Value " + value + ". Column Missing or Misspelled or Formatting");
            }
        }

        /// <summary>
        /// Adds value to the number already in the cell and stores the sum as text with two
        /// decimals; an empty cell counts as 0. Example: "12.5" plus 2.25 stores "14.75". Parsing
        /// and formatting follow the current culture.
        /// </summary>
        public void SetColumnDoubleByNameAdd(string columnName, double value)
        {
            try
            {
                if (dt.Rows[CurrentRow][columnName].ToString() == "")
                {
                    dt.Rows[CurrentRow][columnName] = 0;
                }
                var orign = double.Parse(dt.Rows[CurrentRow][columnName].ToString());
                dt.Rows[CurrentRow][columnName] = (orign + value).ToString("F2");
            }
            catch
            {
                Utility.ShowMessage("Error: Saving column " + columnName + " with Value " + value.ToString() + ". Column Missing or Misspelled or Formatting");
            }
        }
        /// <summary>
        /// Stores the value as text with two decimals: 3 becomes "3.00" and 2.456 becomes "2.46".
        /// </summary>
        public void SetColumnDoubleByName(string columnName, double value)
        {
            try
            {
                dt.Rows[CurrentRow][columnName] = value.ToString("F2");
            }
            catch
            {
                Utility.ShowMessage("Error: Saving column " + columnName + " with Value " + value.ToString() + ". Column Missing or Misspelled or Formatting");
            }
        }
        /// <summary>
        /// When DoNotSaveChange is true the snapshot is updated too, so the cell no longer differs
        /// from it, and UpdateRow and CheckForChanges leave it out of the write.
        /// </summary>
        public void SetColumnByName(string columnName, string value, bool DoNotSaveChange)
        {
            try
            {
                dt.Rows[CurrentRow][columnName] = value;
                if (DoNotSaveChange)
                    prevcolumnvalue[columnName] = value;
            }
            catch
            {
                Utility.ShowMessage("Error: Saving column " + columnName + " with Value " + value + ". Column Missing or Misspelled or Formatting");
            }
        }
        /// <summary>
        /// Sets columnName on the first row whose fieldname matches value case-insensitively,
        /// without moving CurrentRow. It returns value, the lookup key, not savevalue. No match
        /// changes nothing, and errors such as an unknown column are swallowed.
        /// </summary>
        public string SetColumnByName(string columnName, string savevalue, string fieldname, string value, bool DoNotSaveChange = false)
        {
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        dt.Rows[i][columnName] = savevalue;
                        if (DoNotSaveChange)
                            prevcolumnvalue[columnName] = savevalue;
                        break;
                    }
                }
            }
            catch
            {
            }
            return value;
        }
        /// <summary>
        /// Returns columnName from the first row whose FilterColumnName text equals
        /// FilterColumnValue, or an empty string when the value is empty or nothing matches. Quotes
        /// in the value are doubled for the filter, so O'Brien becomes O''Brien. For ORDERNO only
        /// values that parse as an int are searched, so "A12" returns empty. A DBNull cell in the
        /// matching row throws on the string cast.
        /// </summary>
        public string GetColumnByNameWithFilter(string columnName, string FilterColumnName, string FilterColumnValue)
        {
            if (FilterColumnValue != "")
            {
                DataRow[] result;
                if (FilterColumnName.ToLower() == "orderno")
                {
                    int order = -1;
                    if (int.TryParse(FilterColumnValue, out order))
                    {
                        result = dt.Select(FilterColumnName + " = '" + FilterColumnValue.Replace("'", "''") + "'");
                    }
                    else
                    { 
                        // Handle other cases such as invalid input, null, or non-integer values.
                        result = new DataRow[0];
                    }
                }
                else
                {
                    result = dt.Select(FilterColumnName + " = '" + FilterColumnValue.Replace("'", "''") + "'");
                }

                if (result.Length != 0)
                {
                    DataRow row = result[0];

                    return (string)row[columnName];
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the current row's cell as a double: 0 for an empty table or an empty cell,
        /// otherwise a current-culture parse whose failures propagate.
        /// </summary>
        public double GetColumnDoubleByName(string columnName)
        {
            if (dt.Rows.Count == 0)
                return 0;
            if (dt.Rows[CurrentRow][columnName].ToString() == "")
                return 0;
            else
                return double.Parse(dt.Rows[CurrentRow][columnName].ToString());
        }
        /// <summary>
        /// Same as above for an explicit row index, which is not range-checked.
        /// </summary>
        public double GetColumnDoubleByName(string columnName, int iRow)
        {
            if (dt.Rows.Count == 0)
                return 0;
            if (dt.Rows[iRow][columnName].ToString() == "")
                return 0;
            else
                return double.Parse(dt.Rows[iRow][columnName].ToString());
        }

        /// <summary>
        /// Returns def when the cell is empty. An unknown column or a bad row is caught and returns
        /// an empty string rather than def. This overload is chosen for calls with two string
        /// arguments; calls with one go to the overload above.
        /// </summary>
        public string GetColumnByName(string columnName, string def="")
        {
            string value = "";
            try
            {
                value = dt.Rows[CurrentRow][columnName].ToString();
                if(value == "" )
                {
                    value = def;
                }
            }
            catch
            {

            }
            return value;
        }
        /// <summary>
        /// Returns the cell of row iRow as text, with an empty cell returned as "0"; errors return
        /// an empty string.
        /// </summary>
        public string GetColumnByName(string columnName, int iRow)
        {
            string value = "";
            try
            {
                value = dt.Rows[iRow][columnName].ToString();
                if(value == "" )
                {
                    value = "0";
                }
            }
            catch
            {

            }
            return value;
        }

        /// <summary>
        /// Parses the current row's cell as a double. An empty table gives 0, and an empty or
        /// non-numeric cell or an unknown column is caught and also gives 0.
        /// </summary>
        public double GetDoubleColumnByName(string columnName)
        {
            double value = 0;
            try
            {
                if (dt == null || dt.Rows.Count == 0)
                {
                    value = 0;
                }
                else
                {
                    value = double.Parse(dt.Rows[CurrentRow][columnName].ToString());
                }
            }
            catch
            {

            }
            return value;
        }
        /// <summary>
        /// Finds the first row whose fieldname matches value, ignoring case, and parses columnName
        /// there. An empty cell, no match, or any parse or lookup error gives 0 without a message.
        /// </summary>
        public double GetColumnDoubleByName(string columnName, string fieldname, string value)
        {
            double newValue = 0;
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        if (dt.Rows[i][columnName].ToString() == "")
                            newValue = 0;
                        else
                            newValue = double.Parse(dt.Rows[i][columnName].ToString());

                        break;
                    }
                }
            }
            catch
            {
            }
            return newValue;
        }

        /// <summary>
        /// Performs the same lookup as the three-argument GetColumnDoubleByName.
        /// </summary>
        public double GetDoubleColumnByName(string columnName, string fieldname, string value)
        {
            double newValue = 0;
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        if (dt.Rows[i][columnName].ToString() == "")
                            newValue = 0;
                        else
                            newValue = double.Parse(dt.Rows[i][columnName].ToString());

                        break;
                    }
                }
            }
            catch
            {
            }
            return newValue;
        }

        /// <summary>
        /// Any failure, including an empty cell or text such as "12.5", returns 0.
        /// </summary>
        public int GetColumnIntegerByName(string columnName)
        {
            int value = 0;

            try
            {
                value = int.Parse(dt.Rows[CurrentRow][columnName].ToString());
            }
            catch
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Gives the same result as GetColumnIntegerByName, handling the empty case before parsing.
        /// </summary>
        public int GetIntegerColumnByName(string columnName)
        {
            int value = 0;

            try
            {
                if (dt.Rows[CurrentRow][columnName].ToString() == "")
                {
                    value = 0;
                }
                else
                {
                    value = int.Parse(dt.Rows[CurrentRow][columnName].ToString());
                }
            }
            catch
            {
                value = 0;
            }
            return value;
        }
        /// <summary>
        /// Lookup form: uses the first row whose fieldname matches value case-insensitively. An
        /// empty cell gives 0, and a parse or column error shows a message and returns 0.
        /// </summary>
        public int GetIntegerColumnByName(string columnName, string fieldname, string value)
        {
            int newValue = 0;
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        if (dt.Rows[i][columnName].ToString() == "")
                        {
                            newValue = 0;
                        }
                        else
                        {
                            newValue = int.Parse(dt.Rows[i][columnName].ToString());
                        }
                        break;
                    }
                }
            }
            catch
            {
                Utility.ShowMessage("Error - " + TableName + " Column:" + columnName + " GetIntegerColumnByName");
            }
            return newValue;
        }
        /// <summary>
        /// True when the matching row's cell reads true or 1 in any letter case. No match gives
        /// false, and errors show a message and give false.
        /// </summary>
        public bool GetColumnBooleanByName(string columnName, string fieldname, string value)
        {
            bool newValue = false;
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        if (dt.Rows[i][columnName].ToString().ToLower() == "true" || dt.Rows[i][columnName].ToString().ToLower() == "1")
                        {
                            newValue = true;
                        }
                        else
                        {
                            newValue = false;
                        }
                        break;
                    }
                }
            }
            catch
            {
                Utility.ShowMessage("Error - " + TableName + " Column:" + columnName + " GetColumnBooleanByName");
            }
            return newValue;
        }

        /// <summary>
        /// Gives the same result as GetColumnBooleanByName above, returning as soon as the first
        /// match is found.
        /// </summary>
        public bool GetBooleanColumnByName(string columnName, string fieldname, string value)
        {
            string newValue = "";
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        if (dt.Rows[i][columnName].ToString().ToLower() == "true" || dt.Rows[i][columnName].ToString().ToLower() == "1")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                Utility.ShowMessage("Error - " + TableName + " Column:" + columnName + " GetBooleanColumnByName");
            }
            return false;
        }
        /// <summary>
        /// Returns the text of columnName on the first row whose fieldname matches value, ignoring
        /// case; no match gives an empty string.
        /// </summary>
        public string GetColumnByName(string columnName, string fieldname, string value)
        {
            string newValue = "";
            try
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][fieldname].ToString().ToLower() == value.ToLower())
                    {
                        newValue = dt.Rows[i][columnName].ToString();
                        break;
                    }
                }
            }
            catch
            {
                Utility.ShowMessage("Error - " + TableName + " Column:" + columnName + " GetColumnByName");
            }
            return newValue;
        }
        /// <summary>
        /// Maps true or 1, in any letter case, to "1" and everything else to "0"; a null value
        /// throws.
        /// </summary>
        public string ConvertBoolean(string value)
        {
            if (value.ToLower() == "true" || value.ToLower() == "1")
            {
                return "1";
            }
            else
                return "0";
        }
        /// <summary>
        /// Reads the current row's cell as a boolean by the same true-or-1 rule; an unknown column
        /// or an invalid CurrentRow throws.
        /// </summary>
        public bool GetBooleanColumnByName(string columnName)
        {
            if (dt.Rows[CurrentRow][columnName].ToString().ToLower() == "true" || dt.Rows[CurrentRow][columnName].ToString().ToLower() == "1")
            {
                return true;
            }
            else
                return false;
        }
        public bool GetColumnBooleanByName(string columnName)
        {
            if (dt.Rows[CurrentRow][columnName].ToString().ToLower() == "true" || dt.Rows[CurrentRow][columnName].ToString().ToLower() == "1")
            {
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Reports whether the current row holds real data. LoadDataTableFromSQL adds a blank row
        /// when a query returns nothing, and that row's empty first cell makes this false, as do a
        /// null or empty dt and a CurrentRow of -1. A CurrentRow past the end throws.
        /// </summary>
        public bool FoundRows()
        {
            if (dt == null || dt.Rows.Count == 0)
                return false;
            else if (CurrentRow == -1)
                return false;
            else if (dt.Rows[CurrentRow][0] == null)
                return false;
            else if (dt.Rows[CurrentRow][0].ToString() == "")
                return false;
            else
                return true;

        }

        /// <summary>
        /// Returns a cell of the current row by position, with no range checks.
        /// </summary>
        public string GetColumnByIndex(int columnNumber)
        {
            return dt.Rows[CurrentRow][columnNumber].ToString();
        }


        /// <summary>
        /// Inserts the current row. The snapshot is cleared so every column is considered, and the
        /// key column is skipped. A GUID column receives a new GUID, and an empty STORE or STORENO
        /// cell is filled with Globals.StoreNo. After the first column, columns with empty text are
        /// left out, except bit columns, which are sent as 0 or 1. Example: NAME "Ann", ACTIVE ""
        /// and a GUID column give columns NAME,ACTIVE,GUID and values 'Ann',0,'&lt;new guid&gt;'.
        /// SELECT SCOPE_IDENTITY() is appended so the generated key can be written back to the row.
        /// </summary>
        public bool InsertRow()
        {
            bool Change = false;
            string columns = "";
            string values = "";
            string guid = "";

            ClearPreviousColumnValue();

            bool skipfields = false;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // ClearPreviousColumnValue has just filled the snapshot from dt's columns, so this
                // check only filters out names missing from it.
                if (prevcolumnvalue.ContainsKey(dt.Columns[i].ColumnName.ToString()))
                {
                    if (dt.Columns[i].ColumnName.ToString().ToLower() != PrimeKey.ToLower())
                    {
                        // A new GUID is generated for every insert, replacing any value already in
                        // the cell, and is written into dt so the row keeps it.
                        if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid")
                        {
                            Guid g = Guid.NewGuid();
                            guid = g.ToString();
                            dt.Rows[CurrentRow][i] = g.ToString();
                        }

                        if ((dt.Columns[i].ColumnName.ToString().ToLower() == "store" || dt.Columns[i].ColumnName.ToString().ToLower() == "storeno")
                            && dt.Rows[CurrentRow].ItemArray[i].ToString() == "")
                        {
                            dt.Rows[CurrentRow][i] = Globals.StoreNo;
                        }

                        // The snapshot takes the value being inserted, so after the insert the row
                        // compares as unchanged.
                        prevcolumnvalue[dt.Columns[i].ColumnName.ToString()] = dt.Rows[CurrentRow].ItemArray[i].ToString();

                        string cellvalue = dt.Rows[CurrentRow].ItemArray[i].ToString();
                        // Only quotes are doubled here; unlike in UpdateRow, a tilde is not turned
                        // into a quote.
                        if (cellvalue.IndexOf("'") > -1)
                        {
                            cellvalue = cellvalue.Replace("'", "''");
                        }

                        if (columns == "")
                        {
                            if (columntypes[i].ToLower() == "integer" ||
                                columntypes[i] == "int")
                            {
                                values = cellvalue;
                            }
                            else if (columntypes[i].ToLower() == "boolean" ||
                                     columntypes[i].ToLower() == "bit")
                            {
                                if (cellvalue == "")
                                    values = "0";
                                else if (cellvalue.ToLower() == "true" || cellvalue.ToLower() == "1")
                                    values = "1";
                                else
                                    values = "0";
                            }
                            else if (cellvalue.Trim() != "")
                            {
                                values = "'" + cellvalue + "'";
                            }
                            if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid")
                            {
                                dt.Rows[CurrentRow][i] = guid;
                            }

                            if (dt.Columns[i].ColumnName.ToString().ToLower() == "user" && cellvalue.Trim() != "")
                            {
                                columns = "[USER]";

                            }
                            else if (cellvalue.Trim() != "")
                            {
                                columns = dt.Columns[i].ColumnName.ToString();
                            }

                        }
                        else
                        {
                            if ((columntypes[i].ToLower() == "integer" ||
                                columntypes[i] == "int") && cellvalue.Trim() != "")
                            {
                                values = values + "," + cellvalue;
                            }
                            else if (columntypes[i].ToLower() == "boolean" ||
                                     columntypes[i].ToLower() == "bit")
                            {
                                if (cellvalue == "")
                                    values += ",0";
                                else if (cellvalue.ToLower() == "true" || cellvalue.ToLower() == "1")
                                    values += ",1";
                                else
                                    values += ",0";
                            }
                            else if (cellvalue.Trim() != "")
                            {
                                values = values + ",'" + cellvalue + "'";
                            }

                            if (dt.Columns[i].ColumnName.ToString().ToLower() == "user" && cellvalue.Trim() != "")
                            {
                                columns += ",[USER]";

                            }
                            else if (dt.Columns[i].ColumnName.ToString().ToLower() == "guid")
                            {
                                // After the first position, the GUID column name is always added.
                                // Its value came through the text branch above, because cellvalue
                                // already holds the new GUID.
                                columns += ",GUID";
                                dt.Rows[CurrentRow][i] = guid;
                            }
                            else if (columntypes[i].ToLower() == "bit")
                            {
                                columns = columns + "," + dt.Columns[i].ColumnName.ToString();
                            }
                            else if (cellvalue.Trim() != "")
                            {
                                columns = columns + "," + dt.Columns[i].ColumnName.ToString();
                            }
                        }
                        Change = true;
                    }
                }
            }

            if (Change)
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    string query = "INSERT INTO " + TableName + " (" + columns + ") VALUES (" + values + ")";
                    if (connection.State == System.Data.ConnectionState.Closed)
                        connection.Open();
                    using (SqlCommand command = new SqlCommand(query + "; SELECT SCOPE_IDENTITY();", connection))
                    {
                        // SCOPE_IDENTITY returns the identity created by this INSERT in the same
                        // batch, or NULL when the table has no identity column. Only a non-null
                        // value is copied into the PrimeKey column, and only if dt has that
                        // column.
                        object newId = command.ExecuteScalar();
                        if (newId != null && newId != DBNull.Value && dt.Columns.Contains(PrimeKey))
                            dt.Rows[CurrentRow][PrimeKey] = newId.ToString();
                        if (Globals.Replicate && query != "")
                        {
                            string sqlformattedText = query.Replace("'", "''");
                            WindowsIdentity loggedInUser = WindowsIdentity.GetCurrent();
                            string sUserName = loggedInUser.User.Value;
                            // The GUID recorded in TRANSACTION_CHANGES is the first GUID-shaped
                            // text in the statement. That is the new GUID column value whenever it
                            // comes before any other GUID-like text.
                            guid = Regex.Match(sqlformattedText, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                            string insertquery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) " +
                                                 "VALUES (" + Globals.StoreNo + ",'" +
                                                              TableName + "',null,'" +
                                                              sqlformattedText + "','" +
                                                              guid + "',null,'" +
                                                              DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "','" +
                                                              sUserName + "','INSERT')";

                            using (SqlCommand command2 = new SqlCommand(insertquery, connection))
                            {
                                command2.ExecuteNonQuery();
                            }
                        }
                    }
                    if (connection.State == System.Data.ConnectionState.Open)
                        connection.Close();
                    // CurrentRow moves to the last row before the snapshot is retaken. After
                    // AddNewRecord the new row is the last one, so the snapshot and PrimeKeyValue
                    // then reflect the inserted row and its new key.
                    CurrentRow = dt.Rows.Count - 1;
                    SetCurrentRecord(CurrentRow);

                }
            }

            // Returns true whether or not an INSERT ran; database errors propagate to UpdateRow,
            // which shows them.
            return true;
        }

        /// <summary>
        /// Runs the dbo.tcreport stored procedure and returns the first column of its first row as
        /// text, or an empty string when there is no result. All four arguments must be non-empty;
        /// otherwise an alert is shown and an empty string is returned without touching the
        /// database. The date arguments are strings handed to Date parameters, so the provider
        /// converts them when the command runs, and an unconvertible value throws.
        /// </summary>
        public string ExecuteTCReport(string storeNo, string userId, string startDate, string endDate)
        {
            string query = "";
            try
            {
                if (!(!string.IsNullOrEmpty(storeNo) &&
                     !string.IsNullOrEmpty(userId) &&
                     !string.IsNullOrEmpty(startDate) &&
                     !string.IsNullOrEmpty(endDate)))
                {
                    // One or more parameters are null or empty, handle the error accordingly
                    throw new ArgumentException("One or more parameters are null or empty.");
                }
            }
            catch (ArgumentException ex)
            {
                Utility.ShowAlert("Error: " + ex.Message);
                return query;
            }

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                using (SqlCommand cmd = new SqlCommand("dbo.tcreport", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@StoreNo", SqlDbType.VarChar, 10).Value = storeNo;
                    cmd.Parameters.Add("@UserID", SqlDbType.VarChar, 10).Value = userId;
                    cmd.Parameters.Add("@StartDate", SqlDbType.Date).Value = startDate;
                    cmd.Parameters.Add("@EndDate", SqlDbType.Date).Value = endDate;

                    object res = cmd.ExecuteScalar();
                    if (res != null && res != DBNull.Value)
                        query = res.ToString();
                }

                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }

            return query;
        }

        /// <summary>
        /// Store-wide variant that calls dbo.tcallreport without checking its arguments; empty or
        /// invalid dates fail when the command runs.
        /// </summary>
        public string ExecuteTCAllReport(string storeNo,  string startDate, string endDate)
        {
            string query = "";
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                using (SqlCommand cmd = new SqlCommand("dbo.tcallreport", connection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("@StoreNo", SqlDbType.VarChar, 10).Value = storeNo;
                    cmd.Parameters.Add("@StartDate", SqlDbType.Date).Value = startDate;
                    cmd.Parameters.Add("@EndDate", SqlDbType.Date).Value = endDate;

                    object res = cmd.ExecuteScalar();
                    if (res != null && res != DBNull.Value)
                        query = res.ToString();
                }

                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }

            return query;
        }


        /// <summary>
        /// Runs a statement on a new connection. When Globals.Replicate is set, it records the
        /// statement in TRANSACTION_CHANGES with type UPDATE, whatever kind of statement it was.
        /// Quotes in the stored copy are doubled so it fits in a string literal. GUID is the first
        /// GUID-shaped text in the statement, SYSTEMID is the Windows user's SID, and DATETIMESTAMP
        /// is the local time in invariant yyyy-MM-ddTHH:mm:ss. Errors propagate.
        /// </summary>
        public void ExecuteSQL(string sql)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    int rows = command.ExecuteNonQuery();

                    if (Globals.Replicate && sql != "")
                    {
                        string sqlformattedText = sql.Replace("'", "''");


                        WindowsIdentity loggedInUser = WindowsIdentity.GetCurrent();
                        string sUserName = loggedInUser.User.Value;
                        string guid = Regex.Match(sqlformattedText, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                        string insertquery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) " +
                                             "VALUES (" + Globals.StoreNo + ",'" +
                                                          TableName + "',null,'" +
                                                          sqlformattedText + "','" +
                                                          guid + "',null,'" +
                                                          DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "','" +
                                                          sUserName + "','UPDATE')";

                        using (SqlCommand command2 = new SqlCommand(insertquery, connection))
                        {
                            command2.ExecuteNonQuery();
                        }
                    }
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }
        }

        /// <summary>
        /// Deletes by key and store on a new connection, comparing the key as quoted text. Nothing
        /// is logged to TRANSACTION_CHANGES, dt is not touched, and true is returned whatever the
        /// affected-row count.
        /// </summary>
        public bool DeleteRow(string strID)
        {
            bool retValue = false;

            string query = "DELETE FROM " + TableName + " WHERE " + PrimeKey + " = '" + strID + "' AND " + getStoreCondition();
            int rows = 0;

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    rows = command.ExecuteNonQuery();
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }

            return true;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the current row by key and store when the answer is
        /// Yes and the key is non-empty. With replication on, the recorded statement is the
        /// GUID-based delete (query2), so replaying sites match by GUID. The GUID field of that
        /// record comes from the key-based statement, so it is filled only when the key text itself
        /// looks like a GUID. dt keeps the row, a No answer also returns true, and only exceptions
        /// return false.
        /// </summary>
        public bool DeleteRow()
        {
            int rows = 0;
            bool retValue = false;
            try
            {
                MessageBoxResult messageBoxResult = Utility.MessageBoxQuestion("Are you sure you want to Remove this Record?");

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    retValue = true;
                }

                PrimeKeyValue = GetColumnByName(PrimeKey);
                if (retValue && !string.IsNullOrEmpty(PrimeKeyValue))
                {
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        string query = "DELETE FROM " + TableName + " WHERE " + PrimeKey + " = '" + PrimeKeyValue + "' AND " + getStoreCondition() + " ";
                        string query2 = "DELETE FROM " + TableName + " WHERE GUID = '" + GetColumnByName("GUID") + "' AND " + getStoreCondition() + " ";
                        if (connection.State == System.Data.ConnectionState.Closed)
                            connection.Open();
                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            rows = command.ExecuteNonQuery();
                            if (Globals.Replicate && !string.IsNullOrEmpty(query))
                            {
                                string sqlformattedText = query.Replace("'", "''");
                                WindowsIdentity loggedInUser = WindowsIdentity.GetCurrent();
                                string sUserName = loggedInUser.User.Value;
                                string guid = Regex.Match(sqlformattedText, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                                string insertquery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) " +
                                                     "VALUES (" + Globals.StoreNo + ",'" +
                                                                  TableName + "',null,'" +
                                                                  query2.Replace("'", "''") + "','" +
                                                                  guid + "',null,'" +
                                                                  DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "','" +
                                                                  sUserName + "','DELETE')";

                                using (SqlCommand command2 = new SqlCommand(insertquery, connection))
                                {
                                    command2.ExecuteNonQuery();
                                }
                            }
                        }
                        if (connection.State == System.Data.ConnectionState.Open)
                            connection.Close();
                    }
                }
                return true;
            }
            catch (Exception se)
            {
                Utility.ShowAlert("Error deleting record: " + se.Message);
                return false;
            }

        }

        /// <summary>
        /// Because this is async void, the caller does not wait and cannot await its exceptions.
        /// The continuation after Task.Delay resumes on the captured UI context, so the TextBlock
        /// is cleared on its own thread. Overlapping calls each clear the text after their own five
        /// seconds, so an earlier call can blank a newer message.
        /// </summary>
        public async void ShowMessageForFiveSeconds(string message, TextBlock textBlock)
        {
            // Set the message in the TextBlock
            textBlock.Text = message;

            // Wait for 5 seconds
            await Task.Delay(TimeSpan.FromSeconds(5));

            // Clear the message
            textBlock.Text = string.Empty;
        }

        /// <summary>
        /// Runs sql, then, with replication on, records querytrans rather than sql, with the GUID
        /// field taken from sql. UpdateRow passes its key-based UPDATE as sql and the GUID-based
        /// one as querytrans. Errors from sql propagate, and the lock wait loop ends at once
        /// because IsTableLocked returns false.
        /// </summary>
        public void ExecuteNonQuery(string sql, string querytrans)
        {
            int rows = 0;
            while(IsTableLocked(TableName))
            {
                Utility.ShowMessage("Table is Locked.  Waiting for Table to be Unlocked. Press OK to Try Again");
            }
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    rows = command.ExecuteNonQuery();
                    if (Globals.Replicate && sql != "")
                    {
                        string sqlformattedText = sql.Replace("'", "''");
                        querytrans = querytrans.Replace("'", "''");
                        
                        WindowsIdentity loggedInUser = WindowsIdentity.GetCurrent();
                        string sUserName = loggedInUser.User.Value;
                        string guid = Regex.Match(sqlformattedText, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                        string insertquery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) " +
                                             "VALUES (" + Globals.StoreNo + ",'" +
                                                          TableName + "',null,'" +
                                                          querytrans + "','" +
                                                          guid + "',null,'" +
                                                          DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "','" +
                                                          sUserName + "','UPDATE')";

                        using (SqlCommand command2 = new SqlCommand(insertquery, connection))
                        {
                            command2.ExecuteNonQuery();
                        }
                    }
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }
        }
        /// <summary>
        /// Single-statement form. A failure of sql is swallowed, and with replication on the
        /// statement is still recorded in TRANSACTION_CHANGES as type UPDATE.
        /// </summary>
        public void ExecuteNonQuery(string sql)
        {
            int rows = 0;
            while (IsTableLocked(TableName))
            {
                Utility.ShowMessage("Table is Locked.  Waiting for Table to be Unlocked. Press OK to Try Again");
            }
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();
                using (SqlCommand command = new SqlCommand(sql, connection))
                {
                    try
                    {
                        rows = command.ExecuteNonQuery();
                    }
                    catch { }
                    if (Globals.Replicate && sql != "")
                    {
                        string sqlformattedText = sql.Replace("'", "''");

                        WindowsIdentity loggedInUser = WindowsIdentity.GetCurrent();
                        string sUserName = loggedInUser.User.Value;
                        string guid = Regex.Match(sqlformattedText, @"\b[a-fA-F0-9]{8}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{4}-[a-fA-F0-9]{12}\b").ToString();

                        string insertquery = "INSERT INTO TRANSACTION_CHANGES (STORE,TABLENAME,FIELDNAME,SQLSTATEMENT,GUID,FIELDVALUE,DATETIMESTAMP,SYSTEMID,TRANSACTIONTYPE) " +
                                             "VALUES (" + Globals.StoreNo + ",'" +
                                                          TableName + "',null,'" +
                                                          sqlformattedText + "','" +
                                                          guid + "',null,'" +
                                                          DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "','" +
                                                          sUserName + "','UPDATE')";

                        using (SqlCommand command2 = new SqlCommand(insertquery, connection))
                        {
                            command2.ExecuteNonQuery();
                        }
                    }
                }
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }
        }

        /// <summary>
        /// Reports false for every table name, so the wait loops in ExecuteNonQuery continue
        /// straight away.
        /// </summary>
        public bool IsTableLocked(string tableName)
        {
            return false;
        }


        /// <summary>
        /// Returns the WHERE fragment that scopes a statement to Globals.StoreNo, choosing STORENO
        /// or STORE by table name. The comparison uses the whole lower-cased TableName, so "orders"
        /// and "ORDERS" both match, but "dbo.ar" falls to the STORE default. The store number is
        /// written as a quoted literal, for example STORENO = '12'.
        /// </summary>
        public string getStoreCondition()
        {
            //Have to test because StoreNo is in the Query and other times STORE is in the query
            if (TableName.ToLower() == "ar")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "cashbox")
                return " STORENO = '" + Globals.StoreNo + "' ";
            else if (TableName.ToLower() == "usertimecard")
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
        /// Reruns the remembered query; the null argument binds to the single-parameter overload.
        /// </summary>
        public bool LoadDataTableFromSQL()
        {
            return LoadDataTableFromSQL(null);
        }

        /// <summary>
        /// Fills dt from an already-loaded table without querying. The cache is copied, a RowFilter
        /// keeps rows where argColumn equals argValue as text, and ToTable leaves dt holding only
        /// those rows; argValue is not quote-escaped here. A null cache clears the rows of the
        /// existing dt instead. CurrentRow becomes 0 even when nothing matched, and columns,
        /// columntypes and the snapshot are left as they were.
        /// </summary>
        public void LoadDataTableFromSQLCache(string argColumn, string argValue, DataTable dtCache)
        {
            if (dtCache != null)
            {
                dt = dtCache.Copy();
                dt.DefaultView.RowFilter = " (" + argColumn + " = '" + argValue + "' )";
                dt = dt.DefaultView.ToTable();
            }
            else
            {
                dt.Rows.Clear();
            }
            CurrentRow = 0;

        }

        /// <summary>
        /// Cache filter that keeps rows where each column either contains its value (LIKE with % on
        /// both sides) or is empty. Example: an argValue1 of "an" keeps rows whose argColumn1 is
        /// "Ann", "Dan" or "", provided argColumn2 also passes. Quotes in the values are doubled,
        /// and null values are treated as empty strings.
        /// </summary>
        public void LoadDataTableFromSQLCacheIn(string argColumn1, string argValue1, string argColumn2, string argValue2,
                                                DataTable dtCache)
        {
            if (dtCache != null)
            {
                dt = dtCache.Copy();
                dt.DefaultView.RowFilter = "( (" + argColumn1 + " LIKE '%" + (argValue1 ?? "").Replace("'", "''") + "%' OR " + argColumn1 + " = '' ) AND (" + argColumn2 + " LIKE '%" + (argValue2 ?? "").Replace("'", "''") + "%' OR " + argColumn2 + " = '' ))";
                dt = dt.DefaultView.ToTable();
            }
            else
            {
                dt.Rows.Clear();
            }
            CurrentRow = 0;

        }
        /// <summary>
        /// Filters the cache on two columns for equality, comparing both values as text with no
        /// quote-escaping.
        /// </summary>
        public void LoadDataTableFromSQLCache(string argColumn1, string argValue1, string argColumn2, string argValue2, DataTable dtCache)
        {
            if (dtCache != null)
            {
                dt = dtCache.Copy();
                dt.DefaultView.RowFilter = argColumn1 + " = '" + argValue1 + "'  AND " + argColumn2 + " = '" + argValue2 + "'";
                dt = dt.DefaultView.ToTable();
            }
            else
            {
                dt.Rows.Clear();
            }
            CurrentRow = 0;

        }

        public bool LoadDataTableFromSQL(string argSQL = null)
        {
            string columnname = "";
            if(argSQL != null && argSQL.IndexOf("~") > -1)
            {
                argSQL = argSQL.Replace("~","'");
            }
            try
            {                
                if (connection.State == System.Data.ConnectionState.Closed)
                    connection.Open();

                if (argSQL != null)
                {
                    query = argSQL;
                }

                if (query != null)
                {
                    dt = new DataTable(TableName);
                    dataCollection = new ObservableCollection<DataTable>();
                    // With Parameter1 empty, the literal @Parameter1 in the query text is replaced
                    // by the store number before binding, so WHERE STORE = @Parameter1 becomes
                    // WHERE STORE = 12, unquoted unless the query itself quotes it. The empty
                    // parameter is still added but is no longer referenced.
                    if (Parameter1 == "")
                    {
                        query = query.Replace("@Parameter1", Globals.StoreNo);
                    }

                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        if (connection.State == System.Data.ConnectionState.Closed)
                            connection.Open();
            
                        command.Parameters.AddWithValue("@Parameter1", Parameter1);
                        command.Parameters.AddWithValue("@Parameter2", Parameter2);
                        command.Parameters.AddWithValue("@Parameter3", Parameter3);
                        command.Parameters.AddWithValue("@Parameter4", Parameter4);

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            columns.Clear();
                            columntypes.Clear();
                           
                 
                            int fieldCount = reader.FieldCount;
                            for (int i = 0; i < fieldCount; i++)
                            {
                                columns.Add(reader.GetName(i));
                                int ordinal = reader.GetOrdinal(reader.GetName(i));
                                string datatype = reader.GetDataTypeName(ordinal);
                                // Named date columns are typed DATETIME whatever the server
                                // reports, so UpdateRow reformats them as dates; a blank type name
                                // is recorded as TEXT.
                                if (datatype.ToLower() == "")
                                    columntypes.Add("TEXT");
                                else if (reader.GetName(i).ToLower() == "eventdate" ||
                                        reader.GetName(i).ToLower() == "datein" ||
                                        reader.GetName(i).ToLower() == "dateout" ||
                                        reader.GetName(i).ToLower() == "inventorydate" ||
                                        reader.GetName(i).ToLower() == "slotteddate" ||
                                        reader.GetName(i).ToLower() == "paiddate" ||
                                        reader.GetName(i).ToLower() == "opendate")
                                    columntypes.Add("DATETIME");
                                else
                                    columntypes.Add(datatype);
                            }

                            for (int i = 0; i < columns.Count; i++)
                            {
                                // All columns are strings, so columntypes rather than dt carries
                                // the database type. Duplicate names in the result, such as two
                                // columns both named ID, throw here and the load fails.
                                dt.Columns.Add(columns[i], typeof(string));
                            }

                            bool found = false;
                            while (reader.Read())
                            {
                                found = true;
                                DataRow dr = dt.NewRow();

                                // The snapshot is cleared for every row read, so after the loop it
                                // and PrimeKeyValue describe the last row, while CurrentRow is
                                // reset to 0 below. Callers that edit row 0 of a multi-row result
                                // take a new snapshot with SetCurrentRecord.
                                prevcolumnvalue.Clear();
                                for (int i = 0; i < columns.Count; i++)
                                {
                                    columnname = columns[i];

                                    if (PrimeKey.ToLower() == columns[i].ToLower())
                                    {
                                        PrimeKeyValue = reader[columns[i]].ToString();
                                    }
                                    if (columntypes[i].ToLower() == "boolean" ||
                                        columntypes[i].ToLower() == "bit")
                                    {
                                        // An empty bit value is stored and snapshotted as "0"; a
                                        // non-empty bit keeps the reader's text, such as True or
                                        // False.
                                        if (reader[columns[i]].ToString() == "")
                                        {
                                            dr[columns[i]] = "0";
                                            prevcolumnvalue.Add(columns[i], "0");
                                        }
                                        else
                                        {
                                            dr[columns[i]] = reader[columns[i]].ToString();
                                            prevcolumnvalue.Add(columns[i], dr[columns[i]].ToString());
                                        }
                                    }
                                    else if ("datetime" == columntypes[i].ToLower())
                                    {
                                        dr[columns[i]] = reader[columns[i]].ToString();
                                        prevcolumnvalue.Add(columns[i], dr[columns[i]].ToString());
                                    }
                                    else
                                    {
                                        dr[columns[i]] = reader[columns[i]].ToString();
                                        prevcolumnvalue.Add(columns[i], dr[columns[i]].ToString());
                                    }
                                }
                                dt.Rows.Add(dr);
                            }
                            // An empty result still yields one row of DBNull cells with an empty
                            // snapshot, which FoundRows treats as no data.
                            if (!found)
                            {
                                DataRow dr = dt.NewRow();
                                prevcolumnvalue.Clear();
                                for (int i = 0; i < columns.Count; i++)
                                {
                                    prevcolumnvalue.Add(columns[i], dr[columns[i]].ToString());
                                }
                                dt.Rows.Add(dr);
                            }
                            if (dt.Rows.Count == 0)
                            {
                                DataRow dr = dt.NewRow();
                                dt.Rows.Add(dr);
                            }
                            if (connection.State == System.Data.ConnectionState.Closed)
                                connection.Open();
                        }
                    }
                }
                CurrentRow = 0;
            }
            catch (Exception ex)
            {
                Utility.ShowAlert(columnname +  " " + ex.Message);
                return false;
            } 
            finally
            { }
            return true;
        }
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

        /// <summary>
        /// Fixed STORENO form of the store scope, independent of TableName.
        /// </summary>
        public string getStoreNoCondition()
        {
            return " STORENO = '" + Globals.StoreNo + "' ";
        }

        /// <summary>
        /// Loads the whole store's rows, ordered by ID.
        /// </summary>
        public bool LoadDataTable()
        {
            return LoadDataTable("", " ORDER BY ID");
        }
        /// <summary>
        /// Loads SELECT * for the current store, with an optional extra WHERE condition placed
        /// before the store scope, and the given ORDER BY. dt's columns come from the columns list
        /// read at construction, and each row is read by those names, so a name missing from the
        /// result throws; the exception is swallowed and dt is left partly filled. columntypes is
        /// rebuilt in the reader's order. Unlike LoadDataTableFromSQL, it adds no blank row on an
        /// empty result and leaves CurrentRow, the snapshot and PrimeKeyValue alone. It reports
        /// true even when the load failed and closes the shared connection.
        /// </summary>
        public bool LoadDataTable(string argFilter, string orderby = " ORDER BY ID")
        {
            try
            {
                string query = "";
                // Example: an argFilter of "ACTIVE = 1" on customer gives SELECT * FROM customer
                // WHERE ACTIVE = 1 AND  STORE = '12'  ORDER BY ID.
                if (argFilter == "")
                    query = "SELECT * FROM " + TableName + " WHERE " + getStoreCondition() + orderby;
                else
                    query = "SELECT * FROM " + TableName + " WHERE " + argFilter + " AND " + getStoreCondition() + orderby;
                dt = new DataTable(TableName);

                for (int i = 0; i < columns.Count; i++)
                {
                    dt.Columns.Add(columns[i], typeof(string));
                }

                dataCollection = new ObservableCollection<DataTable>();
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    if (connection.State == System.Data.ConnectionState.Closed)
                        connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        columntypes.Clear();
                        int fieldCount = reader.FieldCount;
                        for (int i = 0; i < fieldCount; i++)
                        {
                            int ordinal = reader.GetOrdinal(reader.GetName(i));
                            string datatype = reader.GetDataTypeName(ordinal);
                            if (datatype.ToLower() == "")
                                columntypes.Add("TEXT");
                            else if (reader.GetName(i).ToLower() == "eventdate" ||
                                    reader.GetName(i).ToLower() == "datein" ||
                                    reader.GetName(i).ToLower() == "dateout" ||
                                    reader.GetName(i).ToLower() == "inventorydate" ||
                                    reader.GetName(i).ToLower() == "slotteddate" ||
                                    reader.GetName(i).ToLower() == "paiddate" ||
                                    reader.GetName(i).ToLower() == "opendate")
                                columntypes.Add("DATETIME");
                            else
                                columntypes.Add(datatype);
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
            catch (Exception)
            {
            }
            finally
            {
                if (connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
            }

            return true;
        }
    }
}
