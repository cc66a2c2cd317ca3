/*
 * Code-behind for a WPF page that lists the current store's STORE rows in a grid and binds one
 * selected row to the form for editing. It also hosts store administration actions. The
 * constructor sizes the grid from the main window height and shows the owner-only controls, then
 * calls SetSearchGrid before OpenFormData, because the form query reads the ID of the grid's
 * current row. Selecting a grid row reloads the form row by that ID through the shared
 * dataCollection, and Save and Delete write through it and then rebuild the grid. Other handlers
 * copy sample or remote data into the current store, create a local database from script files,
 * load dBASE route records, send a test email and run a speed test. Several of them ask for a
 * password in a QuestionWindow and read the answers back from Application.Current.Properties.
 */
namespace Wpf.Ui.Gallery.Views.Pages
{
    using Windows;
    using System;
    using System.Net.Mail;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Wpf.Ui;
    using Wpf.Ui.Appearance;
    using Wpf.Ui.Controls;
    using Wpf.Ui.Gallery.Services;
    using Wpf.Ui.Gallery.ViewModels.Pages;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;
    using Wpf.Ui.Gallery.Views.Pages;
    using Wpf.Ui.Gallery.Views.Windows;
    using System.Data.Odbc;
    using System.Data;
    using SendGrid.Helpers.Mail;
    using SendGrid;
    using Microsoft.Win32;
    using System.Net.Http;
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using MessageBoxResult = System.Windows.MessageBoxResult;

    /// <summary>
    /// Interaction logic for StorePage.xaml
    /// </summary>
    public partial class StorePage : Page, INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Holds the single row behind the form, which is the page's DataContext; its Parameter2
        /// carries the ID of the row the form shows, and Save, Delete, Add and Import all issue
        /// their SQL through it.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Holds the rows listed in dgGrid; ImportTable also uses it to run its DELETE and INSERT
        /// statements on the logged-on server.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollectionGrid;
        private TableDataAccessSQLServerPage dataCollectionRoute;
        /// <summary>
        /// Built in the constructor on a Windows-authenticated connection to the master database of
        /// this machine's SQLEXPRESS instance; Button_Click_CreateDB runs its statements through
        /// it.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollectionLocal;     
        private Utility utility;
        /// <summary>
        /// Its OnCardClick("Dashboard") call is how the Cancel and Close buttons leave the page.
        /// </summary>
        public DashboardViewModel ViewModel { get; }

        private bool adding = false;

        /// <summary>
        /// Pixels subtracted from the main window height to get the grid height; 130 more are
        /// subtracted while the on-screen keyboard is visible.
        /// </summary>
        private int gridoffset = 450;   // used to control bottom of the grid

        public StorePage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "StorePage";

            // The local host name replaces the [HOSTNAME] token, so a machine named POS1 gets
            // Server=POS1\SQLEXPRESS with trusted (Windows) authentication against the master
            // database.
            string hostname = System.Net.Dns.GetHostName();

            string newconnection = @"Server=[HOSTNAME]\SQLEXPRESS;Database=MASTER;Trusted_Connection=True;";
            newconnection = newconnection.Replace("[HOSTNAME]", hostname);
            
            dataCollectionLocal = new TableDataAccessSQLServerPage(newconnection);


            // Must run before any named control such as KeyboardGrid, dgGrid or STORE is touched
            // below.
            InitializeComponent();


            // Keeps the grid height tracking later window resizes with the same rule applied just
            // below.
            this.SizeChanged += OnWindowSizeChanged;
            Background = Globals.PageBackgroundBrush;
            ViewModel = viewModel;

            // Example with a 900-pixel main window: keyboard visible gives 900 - 580 = 320, hidden
            // gives 900 - 450 = 450; if the result is 100 or less the XAML height is kept.
            if (this.KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if ((Application.Current.MainWindow.Height - (gridoffset)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }

            // The comparison lowercases Globals.Email, so any letter case of the owner address
            // enables the STORE field and shows the Add and Delete buttons; other users keep the
            // XAML defaults.
            if (Globals.Email.ToLower() == "owner@store.example")
            {
                STORE.IsEnabled = true;
                ADD.Visibility = Visibility.Visible;
                DELETE.Visibility = Visibility.Visible;
            }

            // SetSearchGrid must come first because OpenFormData reads the ID from
            // dataCollectionGrid; both do nothing while Globals.StoreNo is null.
            SetSearchGrid();
            OpenFormData();
    
        }
        /// <summary>
        /// Rebuilds dataCollectionGrid from scratch on each call and binds the grid to its
        /// DefaultView, so the grid shows only the STORE rows whose STORE equals Globals.StoreNo.
        /// </summary>
        public void SetSearchGrid()
        {
            if (Globals.StoreNo != null)
            {
                string sql;
                dataCollectionGrid = new TableDataAccessSQLServerPage("STORE", "ID", this);

                 sql = "SELECT ID,STORE,NAME,ADDRESS1,ADDRESS2,CITY,STATE,ZIP,PHONE,GUID,LOGIN,ORDERNO FROM STORE WHERE STORE = @Parameter1  ORDER BY STORE";

                // Globals.StoreNo fills @Parameter1; the three empty strings are the unused
                // parameter slots.
                dataCollectionGrid.LoadDataTableFromSQL(sql, Globals.StoreNo, "", "", "");
                this.dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
            }
        }
        /// <summary>
        /// Loads at most one row (TOP 1) matching both the store number and the ID of the grid's
        /// current row, including columns the grid does not list such as the ticket comments,
        /// ENTERPRISE and SERVICEZIPCODES, and makes that DataTable the form's DataContext.
        /// </summary>
        public void OpenFormData()
        {
            if (Globals.StoreNo != null)
            {
                string sql;
                dataCollection = new TableDataAccessSQLServerPage("STORE", "ID", this);
                // Storing the ID in Parameter2 lets the selection handler later change only
                // Parameter2 and call RefreshTable to rerun the same query for another row.
                dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");

                sql = "SELECT TOP 1 ID,STORE,NAME,ADDRESS1,ADDRESS2,CITY,STATE,ZIP,PHONE,GUID,LOGIN,ORDERNO,  TICKETCOMMENT, TICKETCOMMENT2, ENTERPRISE,SERVICEZIPCODES  FROM STORE WHERE STORE = @Parameter1 AND ID = @Parameter2";

                dataCollection.LoadDataTableFromSQL(sql, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue, "", "");
                this.DataContext = dataCollection.dt;

            }
        }

        /// <summary>
        /// Applies the same height rule as the constructor whenever the page size changes, e.g. a
        /// 700-pixel window with the keyboard hidden gives a 250-pixel grid.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
        if (this.KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if ((Application.Current.MainWindow.Height - (gridoffset)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
        }


        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // The key's Tag is appended to the focused box, the one the Del key works on.
            IInputElement cntrl = System.Windows.Input.FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            // Focus is handed back to the element that held it in the first application window, so
            // typing continues there after the key press; a focused element that is not a TextBox
            // is left unchanged.
            System.Windows.Input.Keyboard.Focus(cntrl);
            if (sender is Border border && cntrl is System.Windows.Controls.TextBox text)
                text.Text = text.Text + border.Tag.ToString();
        }

        /// <summary>
        /// Leaves for the dashboard without saving, so unsaved edits in dataCollection are dropped.
        /// </summary>
        private void Button_Click_Cancel(object sender, EventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");

        }
        /// <summary>
        /// Saves only when CheckForChanges reports pending edits, then shows a confirmation; the
        /// dashboard is opened in both branches.
        /// </summary>
        private void Button_Click_Close(object sender, EventArgs e)
        {
            if (dataCollection.CheckForChanges())
            {
                dataCollection.Save();
                Utility.ShowMessage("Changes Updated and Saved");
                ViewModel.OnCardClick("Dashboard");
            }
            else
            {
                ViewModel.OnCardClick("Dashboard");
            }
        }

        /// <summary>
        /// Moves the form to the row picked in the grid.
        /// </summary>
        private void dgGridSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
            {
                DataGridCellInfo value = dgGrid.SelectedCells[0];
                if (value.IsValid)
                {

                    // ItemArray[0] is the ID because the grid query lists ID first; changing that
                    // SELECT order would make this pick the wrong column.
                    dataCollection.Parameter2 = ((System.Data.DataRowView)value.Item).Row.ItemArray[0].ToString();
                    dataCollection.RefreshTable();
                    // DataContext is set again after the refresh so the form's bindings read the
                    // reloaded table.
                    this.DataContext = dataCollection.dt;
                }
            }
        }

        /// <summary>
        /// Toggles the on-screen keyboard and then resizes the grid so the keyboard's 130 pixels
        /// are given back or taken away, e.g. 320 and 450 in a 900-pixel window.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (this.KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                this.KeyboardGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.KeyboardGrid.Visibility = System.Windows.Visibility.Visible;
            }

            if (this.KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if ((Application.Current.MainWindow.Height - (gridoffset)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
        }

        /// <summary>
        /// Saving is refused unless Globals.EnableManager is set; otherwise the Boolean result of
        /// Save chooses between the success message and the error alert.
        /// </summary>
        private void Button_Click_Save(object sender, EventArgs e)
        {
           if (!Globals.EnableManager) // if no manager - put in no change mode
            {

                Utility.ShowMessage("Only Managers can Access this Function!");
            }

            else if (dataCollection.Save())
            {
                // The grid is reloaded after a successful save so edited values such as NAME show
                // in the list.
                dataCollectionGrid.RefreshTable();
                SetSearchGrid();
                Utility.ShowMessage("Changes Saved");
            }
            else
            {

                Utility.ShowAlert("Error: Changes Not Saved");
            }

        }

        /// <summary>
        /// Deletes the form's current row without a confirmation prompt, then rebuilds the grid so
        /// the row disappears from the list.
        /// </summary>
        private void Button_Click_Delete(object sender, EventArgs e)
        {

            dataCollection.DeleteRow();
            dataCollectionGrid.RefreshTable();
            SetSearchGrid();
        }
        /// <summary>
        /// On-screen backspace: removes the last character of the focused TextBox; an empty box or
        /// a focused element that is not a TextBox is left unchanged.
        /// </summary>
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            IInputElement cntrl = System.Windows.Input.FocusManager.GetFocusedElement(Application.Current.Windows[0]);
          
            System.Windows.Input.Keyboard.Focus(cntrl);
            var text = cntrl as System.Windows.Controls.TextBox;
            if (text != null && text.Text.Length > 0)
            {
                text.Text = text.Text.Substring(0, text.Text.Length - 1);
            }
        }

        /// <summary>
        /// Creates a new store and its first manager user from an email address (answer 1) and a
        /// store name (answer 2) entered in a QuestionWindow; an empty email answer ends the
        /// handler without changes.
        /// </summary>
        private void Button_Click_Add(object sender, EventArgs e)
        {

            QuestionWindow w = new QuestionWindow();
            w.Owner = null;


            w.Label2.Visibility = Visibility.Visible;
            w.tbLabel2.Visibility = Visibility.Visible;
            w.Label1.Visibility = Visibility.Visible;

            w.Label1.Content = "Email Address for new Store:";
            w.Label2.Content = "Store Name:";

            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.Question.Content = "Enter Store Info before Creating";
           w.ShowDialog();

            // The dialog leaves its answers in Application.Current.Properties under
            // QUESTIONANSWER1 and QUESTIONANSWER2, which are read after ShowDialog returns.
            if (Application.Current.Properties["QUESTIONANSWER1"].ToString() != "")
            {
                string sql;

                TableDataAccessSQLServerPage scratchpad = new TableDataAccessSQLServerPage("STORE", "ID",null);

                // The new store number is the highest existing STORE plus one, e.g. stores 1 to 12
                // give 13.
                sql = "SELECT max(store)+1 STORE from store ";
                scratchpad.LoadDataTableFromSQL(sql);
                if (!scratchpad.FoundRows())
                {
                    dataCollection.SetColumnByName("STORE", scratchpad.GetColumnByName("STORE"));
                }

                // Name and login have each apostrophe doubled for the SQL literal, so Joe's
                // becomes 'Joe''s'; the new number is written both as STORE and as ENTERPRISE,
                // together with a fixed GUID value.
                sql = "insert into store (name,login,store,enterprise,GUID) values ('"+Application.Current.Properties["QUESTIONANSWER2"]?.ToString().Replace("'", "''")+"','"+ Application.Current.Properties["QUESTIONANSWER1"]?.ToString().Replace("'", "''") + "'," + scratchpad.GetColumnByName("STORE") + ",'" + scratchpad.GetColumnByName("STORE") + "','83838383')";
                dataCollection.ExecuteSQL(sql);



                // Adds a user named Manager for the new store whose EMAIL is the login entered
                // above, with the menu, store and enterprise flags set to 1 and the initial
                // password that the following message reports.
                sql = "INSERT INTO USERS (NAME,USERID,PASSWORD,EMAIL,ENABLEMENU,STORE,ENABLESTORE,GUID,ENABLEENTERPRISE) VALUES ('Manager',1,'1234','" + Application.Current.Properties["QUESTIONANSWER1"]?.ToString().Replace("'", "''") + "',1,'" + scratchpad.GetColumnByName("STORE") + "',1,'8382947382',1)";
                       dataCollection.ExecuteSQL(sql);
           
                Utility.ShowMessage("New store added ,  log out and back in as this new email address. " + Application.Current.Properties["QUESTIONANSWER1"]?.ToString() + " Store " + scratchpad.GetColumnByName("STORE") + " Your initial password is: 1234");
                Utility.ShowMessage("After Logging in to new account, go to Staff Manager and add accesss.");
                // Records that a store was added and puts the cursor in the STORE field.
                this.adding = true;

                this.STORE.Focus();


            }
        }

        /// <summary>
        /// Replaces the current store's classes, items, sub-items, upcharges and coupons with
        /// copies of store 1's rows, after a support password and two confirmations.
        /// </summary>
        private void Button_Click_Import(object sender, EventArgs e)
        {

            QuestionWindow w = new QuestionWindow();
            w.Owner = null;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.Label1.Content = "Super User Password:";
            w.Label2.Visibility = Visibility.Hidden;
            w.ShowDialog();

            // Any answer other than the expected support password shows a message and stops before
            // any data changes.
            if (Application.Current.Properties["QUESTIONANSWER1"].ToString() != "<SUPER_USER_PASSWORD>") // question & answer check
            {

                Utility.ShowMessage("You must use a Super User Support Password!");
            }
            else
            { 

            MessageBoxResult result = Utility.MessageBoxQuestion("Danger! Danger! This will Import sample Items,Class,coupons,prices from a Sample Store and Remove your existing Items, Prices, classes and coupons!");

                if (result == MessageBoxResult.Yes)
                {
                    result = Utility.MessageBoxQuestion("Danger! Danger! Are you sure?  This will erase all the Items,classes,prices,coupons, upcharges and replace them with Sample data from our store.");

                    if (result == MessageBoxResult.Yes)
                    {
                        string sql;

                        // Each batch first deletes this store's rows and then copies store 1's
                        // rows with the store column replaced; with StoreNo 7 this gives DELETE
                        // FROM CLASS WHERE STORE = 7 followed by INSERT ... SELECT ..., 7, ...
                        // FROM CLASS WHERE STORE = 1.
                        sql =  "DELETE FROM CLASS WHERE STORE = " + Globals.StoreNo.ToString() + ";"+
                        "INSERT INTO CLASS (CLASS,CODE,TAX,MAXITEM,STORE,ENVIRONMENTAL,AUTOPOPUPSCANCODE,NORECEIPT,NOTAGS) "+
                        "SELECT CLASS,CODE,TAX,MAXITEM,"+ Globals.StoreNo.ToString() + ",ENVIRONMENTAL,AUTOPOPUPSCANCODE,NORECEIPT,NOTAGS FROM CLASS WHERE STORE = 1; ";

                        dataCollection.ExecuteSQL(sql);

                        // DCITEM, SUBDCITEM, UPCHARGE and COUPON key the store by STORENO rather
                        // than STORE, so their batches filter and write that column instead.
                        sql = "DELETE FROM DCITEM WHERE STORENO = "+ Globals.StoreNo.ToString()+";"+
                        "INSERT INTO DCITEM (CODE, ITEM, ITEMDETAIL, AMT, TAX, STORENO, CLASS, PIECES, STOCKNUMBER, POPUPQTY, POPUPLABEL, POPUPTYPE, ALTERATION, POPUPDESCRIPTION, DCLASS) " +
                        "SELECT CODE, ITEM, ITEMDETAIL, AMT, TAX,"+ Globals.StoreNo.ToString() + ", CLASS, PIECES, STOCKNUMBER, POPUPQTY, POPUPLABEL, POPUPTYPE, ALTERATION, POPUPDESCRIPTION, DCLASS FROM DCITEM WHERE STORENO = 1";

                        dataCollection.ExecuteSQL(sql);


                        sql = "DELETE FROM SUBDCITEM WHERE STORENO = " + Globals.StoreNo.ToString() + ";"+
                              "INSERT INTO SUBDCITEM "+
                              "(CLASS,ITEMCODE,STORENO,CODE,ITEM,ITEMDETAIL,AMT,TAX,PIECES,STOCKNUMBER,POPUPQTY,POPUPLABEL,ALTERATION,POPUPDESCRIPTION) "+
                              "SELECT CLASS,ITEMCODE,"+ Globals.StoreNo.ToString() + ",CODE,ITEM,ITEMDETAIL,AMT,TAX,PIECES,STOCKNUMBER,POPUPQTY,POPUPLABEL,ALTERATION,POPUPDESCRIPTION FROM SUBDCITEM WHERE STORENO = 1";

                        dataCollection.ExecuteSQL(sql);

                        sql = "DELETE FROM UPCHARGE WHERE STORENO = " + Globals.StoreNo.ToString() + ";" +
                              "INSERT INTO UPCHARGE "+
                              "(CLASS,ITEMCODE,STORENO,CODE,ITEM,ITEMDETAIL,AMT,TAX) "+
                              "SELECT CLASS,ITEMCODE,"+ Globals.StoreNo.ToString() + ",CODE,ITEM,ITEMDETAIL,AMT,TAX FROM UPCHARGE WHERE STORENO = 1;";

                        dataCollection.ExecuteSQL(sql);

                        sql = "DELETE FROM COUPON WHERE STORENO = " + Globals.StoreNo.ToString() + ";"+
                        "INSERT INTO COUPON (COUPON,COUPONPERCENT,COUPONAMT,MAX,STORENO,CCLASS) "+
                        "SELECT COUPON,COUPONPERCENT,COUPONAMT,MAX,"+ Globals.StoreNo.ToString() + ",CCLASS FROM COUPON WHERE STORENO = 1; ";

                        dataCollection.ExecuteSQL(sql);

                            // The message is shown once all five batches have been issued.
                            Utility.ShowMessage("Classes, Items, Upcharges and Coupon Imported Successfully");


                    }
                }
          }
        }

        /// <summary>
        /// Opens the Windows printer settings page by passing the ms-settings:printers URI to
        /// explorer.exe; Close only releases this Process object and leaves the settings window
        /// open.
        /// </summary>
        private void ClickPrinter(object sender, RoutedEventArgs e)
        {
            Process process = new Process();
            process.StartInfo.FileName = "explorer.exe";
            process.StartInfo.Arguments = "ms-settings:printers";
            process.Start();
            process.Close();
        }
        /// <summary>
        /// Copies the checked groups of tables from the store typed in fromstore, read over the
        /// replicate connection, into the current store on the logged-on server, after a numeric
        /// store check, a support password and two confirmations.
        /// </summary>
        private void Button_Click_ImportAll(object sender, EventArgs e)
        {
            // Only checks that the text parses as an integer; ImportTable later reads
            // fromstore.Text again as the source store.
            if (!int.TryParse(this.fromstore.Text.ToString(), out _))
            {

                Utility.ShowMessage("You must enter a Store number to import from!");
            }
            else
            {
                QuestionWindow w = new QuestionWindow();
                w.Owner = null;
                w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                w.Label1.Content = "Super User Password:";
                w.Label2.Visibility = Visibility.Hidden;
                w.ShowDialog();

                if (Application.Current.Properties["QUESTIONANSWER1"].ToString() != "<SUPER_USER_PASSWORD>") // question & answer check
                {

                    Utility.ShowMessage("You must use a Super User Support Password!");
                }
                else
                {

                MessageBoxResult result2 = Utility.MessageBoxQuestion("Danger! Danger! This will Import All the Server data for the selected option and Remove your existing data on this local drive!");

                if (result2 == MessageBoxResult.Yes)
                {
                    result2 = Utility.MessageBoxQuestion("Danger! Danger! Are you sure?");

                    if (result2 == MessageBoxResult.Yes)
                    {
                            // The PleaseWait window is opened with Show, not ShowDialog, so the
                            // imports below run while it is open, and it is closed after the last
                            // table.
                            PleaseWait p = new PleaseWait();
                            p.Owner = null;
                            p.Show();


                            // Each checked box imports its tables in the listed order, and the
                            // checks are independent, e.g. ITEMS alone imports nine tables from
                            // CLASS through STARCH.
                            if (this.ITEMS.IsChecked.Value)
                            {
                                ImportTable("CLASS");
                                ImportTable("UPCHARGE");
                                ImportTable("DCITEM");
                                ImportTable("SUBDCITEM");
                                ImportTable("COUPON");
                                ImportTable("DCPRICE");
                                ImportTable("GANDL");
                                ImportTable("GIFTCARDS");
                                ImportTable("STARCH");

                            }
                            if (this.CUSTOMERS.IsChecked.Value)
                            {
                                ImportTable("ISSUES");
                                ImportTable("CUSTOMER");
                                ImportTable("CUSTTAG");
                            }
                            if (this.STOREIMPORT.IsChecked.Value)
                            {

                                ImportTable("STORE");
                                ImportTable("USERS");
                            }
                            if (this.TICKETS.IsChecked.Value)
                            {
                                ImportTable("INVOICE");
                                ImportTable("ORDERS");
                                ImportTable("TAGS");
                            }
                            if (this.AR.IsChecked.Value)
                            {
                                ImportTable("AR");
                            }
                            if (this.CASHBOX.IsChecked.Value)
                            {
                                ImportTable("CASHBOX");
                            }
                            if (this.TICKETHISTORY.IsChecked.Value)
                            {
                                ImportTable("INVOICEHISTORY");
                            }
                            if (this.ROUTE.IsChecked.Value)
                            {
                                ImportTable("HOTELRTE");
                            }
                            p.Close();
                            Utility.ShowMessage("Importing Done. Make sure Replication is turned on!");
                        }
                    }
                }
            }
        
        }
        /// <summary>
        /// Only shows an alert naming the table; no data is read or written.
        /// </summary>
        void ImportTabledbase(string tableName)
        {

            Utility.ShowAlert("Importing: " + tableName);
  
        }
        /// <summary>
        /// Replaces the current store's rows in one table with the source store's rows: it reads
        /// them over Globals.DBReplicateConnection, deletes the local rows for this store, and
        /// inserts one row per source row with the store column set to Globals.StoreNo.
        /// </summary>
        void ImportTable(string tableName)
        {
            Utility.ShowAlert("Importing: " + tableName+" Importing from: "+Globals.DBReplicateConnection + " To the Logged on Server");

            TableDataAccessSQLServerClass tableclass = new TableDataAccessSQLServerClass(tableName, "ID",Globals.DBReplicateConnection,null);  //uses the replicate connection to grab this stores data
            // The condition built from fromstore selects the source store's rows, and ORDER BY ID
            // makes the inserts follow the source ID order.
            tableclass.LoadDataTableImport(tableclass.getStoreCondition(fromstore.Text.ToString()), " ORDER BY ID");
            // When the source has no rows the local rows are left as they are, so an empty source
            // never empties the local table.
            if(tableclass.FoundRows())
            {
                string sql = "DELETE FROM " + tableclass.TableName + " WHERE " + tableclass.getStoreCondition();
                dataCollectionGrid.ExecuteSQLNoTransaction(sql); // removes the local entries that belong just to this store - as this client might have been used for all stores
               
                for (int k = 0; k < tableclass.dt.Rows.Count; k++)
                {
                    string fieldnames = "";
                    string fieldvalues = "";

                    // Selects row k so that the GetColumnByIndex calls below read its values.
                    tableclass.SetCurrentRecord(k);
                   
                    for (int i = 0; i < tableclass.dt.Columns.Count; i++)
                    {

                        if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() != "ID") // never insert or update an ID key, this is internal to the database.  Process must avoid.
                        {
                            // Columns whose value is an empty string are left out of the INSERT,
                            // so the database fills them; GUID is always kept so it can be given a
                            // value.
                            if (tableclass.GetColumnByIndex(i) != "" || tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "GUID")
                            {
                                // The first column kept starts both lists without a leading comma
                                // and the else branch appends with one; e.g. ID, NAME = A's, STORE
                                // = 3 and an empty GUID with StoreNo 5 give (NAME,[STORE],GUID)
                                // and ('A''s' ,'5' ,'<new guid>' ).
                                if (fieldnames == "")
                                {
                                    if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "GUID")
                                    {
                                        string guid = tableclass.GetColumnByIndex(i);
                                        if (tableclass.GetColumnByIndex(i) == "")
                                        {
                                            // A source row with an empty GUID gets a freshly
                                            // generated one, so each inserted row carries a GUID
                                            // value.
                                            guid = System.Guid.NewGuid().ToString();
                                        }
                                        fieldnames = tableclass.dt.Columns[i].ColumnName.ToString();
                                        fieldvalues = "'" + guid + "' ";

                                    }
                                    else if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "USER")
                                    {
                                        string fixname = tableclass.GetColumnByIndex(i).Replace("'", "''");
                                        // USER is a reserved word in SQL Server, so the column
                                        // name is bracketed, and apostrophes in its value are
                                        // doubled.
                                        fieldnames = "[" + tableclass.dt.Columns[i].ColumnName.ToString() + "]";
                                        fieldvalues = "'" + fixname + "' "; // need to fix apostrophes
                                    }
                                    else if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "STORE" || tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "STORENO")
                                    {
                                        // STORE and STORENO values are replaced by the logged-on
                                        // store number, so the copied rows belong to this store
                                        // instead of the source store.
                                        string fixstore = Globals.StoreNo;
                                        fieldnames = "[" + tableclass.dt.Columns[i].ColumnName.ToString() + "]";
                                        fieldvalues = "'" + fixstore + "' ";
                                    }
                                    else
                                    {
                                        string fixname = tableclass.GetColumnByIndex(i).Replace("'", "''");
                                        fieldnames = tableclass.dt.Columns[i].ColumnName.ToString();
                                        fieldvalues = "'" + fixname + "' "; // need to fix apostrophes
                                     }
                                }
                                else
                                {
                                    if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "GUID")
                                    {
                                        string guid = tableclass.GetColumnByIndex(i);
                                        if (tableclass.GetColumnByIndex(i) == "")
                                        {
                                            guid = System.Guid.NewGuid().ToString();
                                        }
                                        fieldnames = fieldnames + "," + tableclass.dt.Columns[i].ColumnName.ToString();
                                        fieldvalues = fieldvalues + ",'" + guid + "' "; 
                                    }
                                    else if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "USER")
                                    {
                                        string fixname = tableclass.GetColumnByIndex(i).Replace("'", "''");
                                        fieldnames = fieldnames + ",["+tableclass.dt.Columns[i].ColumnName.ToString()+"]";
                                        fieldvalues = fieldvalues + ",'" + fixname + "' "; // need to fix apostrophes
                                    }
                                    else if (tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "STORE" || tableclass.dt.Columns[i].ColumnName.ToString().ToUpper() == "STORENO")
                                    {
                                        string fixstore = Globals.StoreNo;
                                        fieldnames = fieldnames + ",[" + tableclass.dt.Columns[i].ColumnName.ToString() + "]";
                                        fieldvalues = fieldvalues + ",'" + fixstore + "' ";
                                    }
                                    else
                                    {
                                        string fixname = tableclass.GetColumnByIndex(i).Replace("'", "''");
                                        fieldnames = fieldnames+ "," + tableclass.dt.Columns[i].ColumnName.ToString();
                                        fieldvalues = fieldvalues+",'" + fixname + "' "; // need to fix apostrophes
                                    }

                                }
                            }
                        }
                    }

                     // Each source row is sent as its own INSERT statement.
                     string sqlinsert = "INSERT INTO " + tableclass.TableName + " (" + fieldnames + ") values (" + fieldvalues + ")";

                    dataCollectionGrid.ExecuteSQLNoTransaction(sqlinsert);
                }
            }

        }


        /// <summary>
        /// Creates the local database and its login and user through the master connection, then
        /// runs the table script and the view script from fixed paths, after a support password and
        /// one confirmation.
        /// </summary>
        private void Button_Click_CreateDB(object sender, EventArgs e)
        {

            QuestionWindow w = new QuestionWindow();
            w.Owner = null;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            w.Label1.Content = "Super User Password:";
            w.Label2.Visibility = Visibility.Hidden;
            w.ShowDialog();

            if (Application.Current.Properties["QUESTIONANSWER1"].ToString() != "<SUPER_USER_PASSWORD>") // question & answer check
            {

                Utility.ShowMessage("You must use a Super User Support Password!");
            }
            else
            {
                // The PleaseWait window is shown before the confirmation question and closed only
                // at the end of the Yes branch.
                PleaseWait p = new PleaseWait();
                p.Owner = null;
                p.Show();

                MessageBoxResult result = Utility.MessageBoxQuestion("Danger! Danger! This will attempt to create the Local Database. Are you sure?");

                if (result == MessageBoxResult.Yes)
                {
                    // 1. Create Database
                    string query = @"USE master;           
            CREATE DATABASE DALTENIA;
            CREATE LOGIN dalteniauser
                WITH PASSWORD = '<SQL_LOGIN_PASSWORD>',
                CHECK_POLICY = OFF,
                CHECK_EXPIRATION = OFF;";

                    string query2 = @"USE DALTENIA;
              CREATE USER dalteniauser3 FOR LOGIN dalteniauser;
              ALTER ROLE db_owner ADD MEMBER dalteniauser3;";

                    // The first batch runs in master and creates the database and login; the
                    // second switches to the new database with USE and adds the user with the
                    // db_owner role. The code waits two seconds after each.
                    dataCollectionLocal.ExecuteSQLNoTransaction(query, dataCollectionLocal.connection.ConnectionString);

                    System.Threading.Thread.Sleep(2000);

                    dataCollectionLocal.ExecuteSQLNoTransaction(query2, dataCollectionLocal.connection.ConnectionString);

                    System.Threading.Thread.Sleep(2000);


                    // 2. Load and run tables script

                    string scriptFilePath = "C:\\FOLLOW2\\FOLLOW2Tables.SQL";

                    // A missing script file throws FileNotFoundException out of the handler before
                    // anything from that file runs.
                    if (!System.IO.File.Exists(scriptFilePath))
                        throw new System.IO.FileNotFoundException($"The script file '{scriptFilePath}' was not found.");

                    string scriptContent = System.IO.File.ReadAllText(scriptFilePath);

                    try
                    {
                        // Any failure inside the script is rethrown as InvalidOperationException
                        // with the original exception kept as the inner exception.
                        ExecuteSqlScript(scriptContent, dataCollectionLocal.connection.ConnectionString);

                        System.Threading.Thread.Sleep(3000);
                    }
                    catch (Exception exin)
                    {
                        throw new InvalidOperationException("An error occurred while running the script.", exin);
                    }

                    // The view script runs only after the table script has completed without an
                    // exception.
                    scriptFilePath = "C:\\FOLLOW2\\FOLLOW2Views.SQL";

                    if (!System.IO.File.Exists(scriptFilePath))
                        throw new System.IO.FileNotFoundException($"The script file '{scriptFilePath}' was not found.");

                    scriptContent = System.IO.File.ReadAllText(scriptFilePath);

                    try
                    {
                        ExecuteSqlScript(scriptContent, dataCollectionLocal.connection.ConnectionString);
                    }
                    catch (Exception exin)
                    {
                        throw new InvalidOperationException("An error occurred while running the script.", exin);
                    }




                    p.Close();


                    Utility.ShowAlert("Now Make sure you Import the data from the Server");
                }

            }
        }

        /// <summary>
        /// Runs a multi-batch SQL script on one open connection: the text is split on lines that
        /// contain only GO, which SqlCommand does not accept, and each non-blank batch is executed
        /// in order.
        /// </summary>
        private static void ExecuteSqlScript(string scriptContent, string connectionString)
        {
            
                // Split the script into individual commands (useful for multiple queries separated by 'GO')

                var commands = Regex.Split(scriptContent, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

                // One connection serves every batch and is disposed when the using block ends,
                // even if a batch throws.
                using (var connection = new System.Data.SqlClient.SqlConnection(connectionString))
           
                {
                    connection.Open();




                // Batches run in script order, and the first batch that throws stops the rest,
                // e.g. CREATE TABLE A, then GO, then CREATE VIEW V gives two commands, and if the
                // first fails the view is never created.
                foreach (var command in commands)
                {
                    if (string.IsNullOrWhiteSpace(command))
                        continue; // skip empty blocks

                    using (var cmd = new System.Data.SqlClient.SqlCommand(command, connection))
                    {
                            cmd.ExecuteNonQuery();
                    }
                    
                }

            }
               
        }

      /// <summary>
      /// After two confirmations, loads dBASE route records and inserts them into HOTELRTE for the
      /// current store when the ROUTE box is checked; with ROUTE unchecked only the wait window and
      /// the final message appear.
      /// </summary>
      private void Button_Click_DBase(object sender, EventArgs e)
        {


            MessageBoxResult result = Utility.MessageBoxQuestion("Danger! Danger! This will Import DBASE data to the Server data");

            if (result == MessageBoxResult.Yes)
            {
                result = Utility.MessageBoxQuestion("Danger! Danger! Are you sure?");

                if (result == MessageBoxResult.Yes)
                {
                    PleaseWait p = new PleaseWait();
                    p.Owner = null;
                    p.Show();



                    if (this.ROUTE.IsChecked.Value)
                    {
                        // Load data and display
                        var records = DbaseLoader.LoadDbaseData();
                        using SqlConnection connection = new SqlConnection(Globals.DBSQLLocalConnection);
                        // A single connection to Globals.DBSQLLocalConnection is opened for all
                        // records, and the using declaration disposes it when the if block ends.
                        connection.Open();
                        foreach (var record in records)
                        {
                            // Writes each record's route and name to the console output.
                            Console.WriteLine($"ID: {record.Route}, Name: {record.Name}");
                            // Each dBASE route becomes a HOTELRTE row of this store; empty amounts stay NULL.
                            using SqlCommand insert = new SqlCommand("INSERT INTO HOTELRTE (GUID,STORENO,ROUTE,NAME,AROFF,COMPLIMIT,COMPDISCOUNT,EMAIL,ADDRESS,PHONE) " +
                                "VALUES (@guid,@store,@route,@name,NULLIF(@aroff,''),NULLIF(@complimit,''),NULLIF(@compdisc,''),@email,@address,@phone)", connection);
                            // Every inserted row gets a new GUID and is tagged with
                            // Globals.StoreNo as STORENO.
                            insert.Parameters.AddWithValue("@guid", Guid.NewGuid().ToString());
                            insert.Parameters.AddWithValue("@store", Globals.StoreNo);
                            insert.Parameters.AddWithValue("@route", record.Route);
                            insert.Parameters.AddWithValue("@name", record.Name);
                            insert.Parameters.AddWithValue("@aroff", record.AROff);
                            insert.Parameters.AddWithValue("@complimit", record.CompLimit);
                            insert.Parameters.AddWithValue("@compdisc", record.CompDisc);
                            insert.Parameters.AddWithValue("@email", record.Email);
                            insert.Parameters.AddWithValue("@address", record.Address);
                            insert.Parameters.AddWithValue("@phone", record.Phone);
                            insert.ExecuteNonQuery();
                        }
                    }

                    p.Close();
                    Utility.ShowMessage("Importing Done.");
                }
            }
        }

        /// <summary>
        /// Sends one fixed test message through the SendGrid client; the handler is async void, so
        /// the UI thread is not blocked while SendEmailAsync is awaited.
        /// </summary>
        private async void Button_Click_Email(object sender, EventArgs e)
        {
            string apiKey = "<SENDGRID_API_KEY>";
            SendGridClient client = new SendGridClient(apiKey);
            EmailAddress from = new EmailAddress("admin@store.example", "Email Manager");
            EmailAddress to = new EmailAddress("owner@store.example", "Store Owner");
            string subject = "Test Email from C#";
            string plainTextContent = "Test Email from Follow 2";
            string htmlContent = "<strong>Email Body Test</strong>";
            SendGridMessage msg = MailHelper.CreateSingleEmail(from, to, subject, plainTextContent, htmlContent);
            // The success message is shown once the awaited send call completes.
            Response response = await client.SendEmailAsync(msg);
            Utility.ShowMessage("Email Sent! Check your inbox!");
           
        }

        /// <summary>
        /// Hands the whole test to InternetSpeedTester.TestSpeedAsync and awaits it, so the UI
        /// stays responsive during the test.
        /// </summary>
        private async void Button_Click_Speed(object sender, EventArgs e)
        {
            await InternetSpeedTester.TestSpeedAsync();
        }
    }
 }
