/*
 * Code-behind for the customer detail page: it loads one customer row into a table wrapper bound
 * as the DataContext, lets the user edit and save it, and lists that customer's invoices by status
 * in a grid. Which customer loads comes from the Application.Current.Properties keys customer_id
 * and customer_acct, and a customer_id of "-1" makes OpenData add and save a new row first.
 * Buttons pass state to other pages by writing these and other property keys before asking the
 * view model to navigate by card name. Account renumbering and ticket removal run raw SQL through
 * the customer wrapper, with text values passed through SqlText. buildGrid uses
 * dataCollectionOrders, which only OpenData creates, so the constructor's OpenData call must come
 * before any grid button is used.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class CustomerPage : Wpf.Ui.Controls.INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Re-entry guard for TextChangeEvent: it is true only while the account formatter runs, so
        /// a TextChanged raised during formatting is ignored instead of formatting again.
        /// </summary>
        bool bFormat = false;
        /// <summary>
        /// Re-entry guard for TextChangeUpperName, working the same way as bFormat but for the NAME
        /// column.
        /// </summary>
        bool bUpper = false;

        /// <summary>
        /// Get-only, so it can be assigned only in the constructor. Its navigation calls and the
        /// invoice history wrapper are used throughout the page.
        /// </summary>
        public DashboardViewModel ViewModel
        {
            get;
        }

        /// <summary>
        /// Wrapper around the single CUSTOMER row this page edits. Its dt is the page's
        /// DataContext, and its GetColumnByName/SetColumnByName calls read and write that row.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Holds the INVOICE rows shown in dgCustomerOrders. It is created only in OpenData's load
        /// branch, and buildGrid reloads it on every status button.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionOrders;
        Utility utility;
        /// <summary>
        /// Routes for the current store, loaded once in the constructor and used as the ROUTE combo
        /// box's item source.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionRoute;
        /// <summary>
        /// Set to true when OpenData creates a new customer. TextChangeEvent then applies account
        /// formatting for the rest of this page's life.
        /// </summary>
        bool justadded = false;

        public CustomerPage(DashboardViewModel viewModel)
        {
            // Globals.currentwindow is set before InitializeComponent, so the page is already
            // recorded as current while its controls are being built.
            Globals.currentwindow = "CustomerPage";
            this.Background = Globals.PageBackgroundBrush;

            InitializeComponent();
            // NAME exists only after InitializeComponent, so this casing switch must follow it.
            // CharacterCasing.Upper changes typed letters as they are entered.
            if (Globals.UppercaseName) { NAME.CharacterCasing = CharacterCasing.Upper; }
            this.SizeChanged += OnWindowSizeChanged;
            bUpper = false;
            bFormat = false;
            justadded = false;
            ViewModel = viewModel;
            // The grid takes the main window height less 600, but only when the result exceeds
            // 100. For example, 900 gives 300, while 650 gives 50 and leaves the XAML height in
            // place.
            if (System.Windows.Application.Current.MainWindow.Height - 600 > 100) { dgCustomerOrders.Height = System.Windows.Application.Current.MainWindow.Height - 600; }
            // The invoice history wrapper is stored on the view model rather than the page, so
            // other code that holds the view model can reach it.
            ViewModel.dataCollectionInvoiceHistory = new TableDataAccessSQLServerPage("INVOICEHISTORY", "ID", this);
            // OpenData must run before the checks below, because FoundRows and GetColumnByName
            // read the dataCollection it fills.
            OpenData();
            IniFileHidden objIniFile = new IniFileHidden(@"c:\\follow2\\cc");
            // A boolean read from the DEFAULT section of the hidden INI file. It defaults to false
            // when absent, which keeps the token button enabled.
            bool bUsesStripe = objIniFile.GetBooleanValue("DEFAULT", "USESTRIPE", false);
            if (bUsesStripe)
            {
                cctoken.Content = "Customer ID";
                GetToken.IsEnabled = false;
            }
            else
            {
                cctoken.Content = "Get Token";
                GetToken.IsEnabled = true;
            }

            // When the load found no customer row, the user is told and sent back to the
            // dashboard.
            if (!dataCollection.FoundRows())
            {
                Utility.ShowMessage("Customer has been Removed!");
                ViewModel.OnCardClick("Dashboard");
            }
            dataCollectionRoute = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
            // Routes are limited to the current store and sorted by name. NAME is aliased as
            // DESCRIPTION, which is the column name the combo box sees.
            string sSQL = "select ID,ROUTE,NAME AS DESCRIPTION,STORENO from HOTELRTE where storeno = '" + Globals.StoreNo + "' order by NAME";
            dataCollectionRoute.LoadDataTableFromSQL(sSQL);
            ROUTE.ItemsSource = dataCollectionRoute.dt.DefaultView;

            // Preselects the customer's saved route in the combo box by matching the row's ROUTE
            // value against the combo's selected-value column.
            ROUTE.SelectedValue = dataCollection.GetColumnByName("ROUTE");
        }

        private static string SqlText(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, so ab'c
            // becomes ab''c. A null value returns null.
            return value?.ToString().Replace("'", "''");
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The resize handler uses a 550 offset, unlike the constructor's 600. For example, a
            // 900-high main window gives a 350-high grid.
            if (System.Windows.Application.Current.MainWindow.Height - 550 > 100) { dgCustomerOrders.Height = System.Windows.Application.Current.MainWindow.Height - 550; }
        }
        /// <summary>
        /// Loads the customer row in up to two phases. The first adds a new customer when
        /// customer_id is "-1", and the second reloads a row by account when customer_acct is set,
        /// otherwise by ID. The second phase replaces dataCollection, updates the shared properties
        /// from the loaded row, and creates the orders wrapper.
        /// </summary>
        public void OpenData()
        {
            if (System.Windows.Application.Current.Properties["customer_id"] == "-1")
            {
                // The wrapper is created only when none exists yet. It loads with an id of '-1' so
                // the table gets the full column set before AddNewRecord adds a blank row.
                if (dataCollection == null)
                {
                    dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                    String sSQL = "";

                    // Unlike the two load queries below, this one casts OPENDATE to VARCHAR, to
                    // match the string written to it by SetColumnByName.
                    sSQL = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, TICKETNAME, GUID,ISACTIVE,TAX,PRICELEVEL,DISCOUNT,BACCT,LOYALTY,GANDL,COMMENT,DEPOSIT,LOYALTYDOLLARS,ACCOUNT, CLHOTEL,REGULARROUTE, ONETIMEPICKUP, ONVACATION,CAST(LASTTRAN AS VARCHAR)  AS LASTTRAN,ROUTE,STOP,NAMEB,ADDRESS1B,ADDRESS2B,CITYB,STATEB,ZIPB,PHONEB,CASH,MINIMUM,CAST(OPENDATE AS VARCHAR) OPENDATE,CARD,SPENT,ITEMS,TICKETS,LARGEST,AROFF, WHOLESALE, YTDTOTAL,YTDTICKETS,STARCH,LOYALTYLEVEL,DEFAULTLOYALTY,PASSWORD,VACATIONTILL,ACCOUNTNUMBER,CCARD,EXPDATE,ALERT,BILLINGCYCLE,VIP,DCLASS,NOENVFEE,PRICEGROUP  FROM CUSTOMER where id = '-1' and store = " + Globals.StoreNo;
                    dataCollection.LoadDataTableFromSQL(sSQL);
                }
                // Marks the page as holding a new customer, so TextChangeEvent applies account
                // formatting.
                justadded = true;
                dataCollection.AddNewRecord();
                // Both timestamps are written as year-month-day followed by 12-hour time with an
                // AM/PM marker, as strings.
                dataCollection.SetColumnByName("LASTTRAN", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                dataCollection.SetColumnByName("OPENDATE", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                string firstcharacter = System.Windows.Application.Current.Properties["customer_acct"].ToString();
                // Takes only the first character, and only when the account is non-empty, so
                // Substring never runs on an empty string.
                if (firstcharacter.Length > 0) { firstcharacter = firstcharacter.Substring(0, 1); }
                if (Utility.IsDigit(firstcharacter) == true)
                {
                    dataCollection.SetColumnByName("NAME", System.Windows.Application.Current.Properties["customer_name"].ToString());
                    dataCollection.SetColumnByName("ACCT", System.Windows.Application.Current.Properties["customer_acct"].ToString());
                }
                else
                {
                    dataCollection.SetColumnByName("NAME", System.Windows.Application.Current.Properties["customer_name"].ToString());
                    dataCollection.SetColumnByName("ACCT", System.Windows.Application.Current.Properties["customer_acct"].ToString());
                }
                // New-customer defaults: loyalty depends on a global flag, the record is always
                // marked active, and the tax flag is set only when the global default is true.
                if (Globals.DEFAULTLOYALTY) { dataCollection.SetColumnBooleanByName("LOYALTY", true); }
                dataCollection.SetColumnBooleanByName("ISACTIVE", true);
                if (Globals.DefaultNewTaxable) { dataCollection.SetColumnBooleanByName("TAX", Globals.DefaultNewTaxable); }
                // Saves the new row before the reload phase below, so that phase can find it in
                // the database.
                dataCollection.Save();

                // Binds the page to the new table right away. The load branch below rebinds it if
                // it runs.
                this.DataContext = dataCollection.dt;
            }

            if (System.Windows.Application.Current.Properties["customer_id"] != null || System.Windows.Application.Current.Properties["customer_acct"] != "")
            {
                // A fresh wrapper replaces any earlier one, including the one that held the
                // just-added row.
                dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                String sSQL = "";

                // Account lookup takes priority over ID. Both values go through SqlText, but the
                // store number is added unquoted.
                if (System.Windows.Application.Current.Properties["customer_acct"] != "")
                    sSQL = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE,TICKETNAME, GUID, ISACTIVE, TAX,PRICELEVEL,DISCOUNT,BACCT, LOYALTY,GANDL,COMMENT,DEPOSIT,LOYALTYDOLLARS, ACCOUNT, CLHOTEL,REGULARROUTE,ONETIMEPICKUP, ONVACATION,CAST(LASTTRAN AS VARCHAR)  AS LASTTRAN,ROUTE,STOP,NAMEB,ADDRESS1B,ADDRESS2B,CITYB,STATEB,ZIPB,PHONEB,CASH,MINIMUM,OPENDATE,CARD,SPENT,ITEMS,TICKETS,LARGEST,AROFF,WHOLESALE, YTDTOTAL,YTDTICKETS,STARCH,LOYALTYLEVEL,DEFAULTLOYALTY,PASSWORD,VACATIONTILL,ACCOUNTNUMBER,CCARD,EXPDATE,ALERT,BILLINGCYCLE,VIP,DCLASS,NOENVFEE,PRICEGROUP FROM CUSTOMER where ACCT = '" + SqlText(System.Windows.Application.Current.Properties["customer_acct"]) + "' and store = " + Globals.StoreNo;
                else
                    sSQL = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, TICKETNAME,GUID, ISACTIVE, TAX,PRICELEVEL,DISCOUNT,BACCT, LOYALTY,GANDL,COMMENT,DEPOSIT,LOYALTYDOLLARS,ACCOUNT,CLHOTEL,REGULARROUTE,ONETIMEPICKUP, ONVACATION,CAST(LASTTRAN AS VARCHAR)  AS LASTTRAN,ROUTE,STOP,NAMEB,ADDRESS1B,ADDRESS2B,CITYB,STATEB,ZIPB,PHONEB,CASH,MINIMUM,OPENDATE,CARD,SPENT,ITEMS,TICKETS,LARGEST,AROFF,WHOLESALE, YTDTOTAL,YTDTICKETS,STARCH,LOYALTYLEVEL,DEFAULTLOYALTY,PASSWORD,VACATIONTILL,ACCOUNTNUMBER,CCARD,EXPDATE,ALERT,BILLINGCYCLE,VIP,DCLASS,NOENVFEE,PRICEGROUP FROM CUSTOMER where ID = '" + SqlText(System.Windows.Application.Current.Properties["customer_id"]) + "' and store = " + Globals.StoreNo;

                dataCollection.LoadDataTableFromSQL(sSQL);

                // Overwrites the shared account with the value actually stored in the loaded row.
                System.Windows.Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT");
                // Records a "Customer Edited" change entry for this account each time the page
                // loads a customer this way.
                ViewModel.TransactionChanges("Customer Edited", System.Windows.Application.Current.Properties["customer_acct"].ToString(), "", "CHANGE");
                this.DataContext = dataCollection.dt;

                if (System.Windows.Application.Current.Properties["customer_acct"] != "")
                {
                    // Syncs the shared ID and account with the loaded row. Later pages such as
                    // Ticket and Pickup read these keys.
                    System.Windows.Application.Current.Properties["customer_id"] = dataCollection.GetColumnByName("id");
                    System.Windows.Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("acct");
                }
                // This is the only place dataCollectionOrders is created. buildGrid uses it and
                // would have no wrapper if this branch were skipped.
                dataCollectionOrders = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
            }
        }

        /// <summary>
        /// Fills the orders grid with this customer's invoices at the current store, newest first.
        /// The query adds a computed DUE (AMT minus AMTPAID) and date-only DATEIN/DATEOUT text
        /// columns. The status argument is "ALL" for no status filter, a comma list for an IN
        /// filter, or a single status.
        /// </summary>
        private void buildGrid(string strStatus)
        {
            // The column order matters: dgCustomerSearch_SelectionChanged reads ID at index 0 and
            // ACCT at index 5 of each row.
            string query = "SELECT ID, SELECTED, ORDERNO, NAME, STATUS , ACCT, ROUTE,  cast(datein as date)   AS DATEINtext, cast(dateout as date)   AS DATEOUTtext, QTY,  AMT, AMTPAID, AMT-AMTPAID AS DUE, LOCATION, STORE ";
            query += " from INVOICE ";
            if (strStatus == "ALL")
                query = query + " where ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "' order by DATEIN DESC";
            else
            if (strStatus.Contains(","))
            {
                // Builds a quoted IN list. For example, "P,D" becomes 'P','D', with each value
                // passed through SqlText.
                string[] values = strStatus.Split(',');
                strStatus = "";
                foreach (string s in values)
                {
                    if (strStatus == "")
                        strStatus = strStatus + "'" + SqlText(s) + "'";
                    else
                        strStatus = strStatus + ",'" + SqlText(s) + "'";
                }
                query = query + "where ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "' and status  in (" + strStatus + ")  order by DATEIN DESC";
            }
            else
                query = query + "where ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "' and status  = '" + SqlText(strStatus) + "'  order by DATEIN DESC";
            // Reloads the orders wrapper and rebinds the grid to its new default view.
            dataCollectionOrders.LoadDataTableFromSQL(query);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        /// <summary>
        /// Both shared keys are cleared first, so with no valid selected cell they stay empty and
        /// Button_Click_Edit will not navigate.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Application.Current.Properties["customer_acct"] = "";
            System.Windows.Application.Current.Properties["invoice_id"] = "";
            if (this.dgCustomerOrders.Columns.Count > 0 && this.dgCustomerOrders.SelectedCells.Count > 0)
            {
                DataGridCellInfo cell = dgCustomerOrders.SelectedCells[0];

                if (cell.IsValid)
                {
                    // Index 0 is ID and index 5 is ACCT in buildGrid's column order, so reordering
                    // that SELECT would put the wrong values into these keys.
                    string id = ((System.Data.DataRowView)cell.Item).Row.ItemArray[0].ToString();
                    string acct = ((System.Data.DataRowView)cell.Item).Row.ItemArray[5].ToString();
                    System.Windows.Application.Current.Properties["invoice_id"] = id;
                    System.Windows.Application.Current.Properties["customer_acct"] = acct;
                }
                else
                {
                    System.Windows.Application.Current.Properties["invoice_id"] = "";
                    System.Windows.Application.Current.Properties["customer_acct"] = "";
                }
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ViewModel._navigationService.GoBack();
        }
        private void Button_Click_Open(object sender, RoutedEventArgs e)
        {
            // Each status button calls buildGrid with a fixed status code: "I" here, "R", "P,D"
            // and "V" below, and "Q" in Button_Click_Quick.
            buildGrid("I");
        }

        private void Button_Click_Processing(object sender, RoutedEventArgs e)
        {
            buildGrid("R");
        }

        private void Button_Click_Closed(object sender, RoutedEventArgs e)
        {
            buildGrid("P,D");
        }

        private void Button_Click_Voided(object sender, RoutedEventArgs e)
        {
            buildGrid("V");
        }

        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // Appends the clicked label's text to whichever TextBox has focus in the main
            // window.
            Label label = e.Source as Label;
            if (label != null)
            {
                // Windows[0] is the first window in the application's window collection. Its
                // focused element is looked up and given keyboard focus again before it is edited.
                var Focused_Element = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
                Keyboard.Focus(Focused_Element);
                // Only a focused TextBox is edited. Any other focused element is left alone.
                if (Focused_Element as TextBox != null)
                {
                    ((TextBox)Focused_Element).Text += ((Label)label).Content.ToString();
                }
            }
        }

        private void Button_Click_All(object sender, RoutedEventArgs e)
        {
            buildGrid("ALL");
        }
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
        }
        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            // Save's boolean result selects which message the user sees.
            if (dataCollection.Save())
            {
                Utility.ShowMessage("Changes Updated and Saved");
            }
            else
            {
                Utility.ShowMessage("Error:  Changes Not Saved");
            }
        }

        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
            dataCollection.DeleteRow();
            ViewModel.OnCardClick("Dashboard");
        }

        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            {
                // Removes the last character from the focused TextBox in the main window.
                var Focused_Element = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
                Keyboard.Focus(Focused_Element);
                // The length check keeps Substring from getting a negative length on an empty box.
                // For example, "abc" becomes "ab".
                if (Focused_Element as TextBox != null && ((TextBox)Focused_Element).Text.Length > 0)
                {
                    ((TextBox)Focused_Element).Text = ((TextBox)Focused_Element).Text.Substring(0, ((TextBox)Focused_Element).Text.Length - 1);
                }
            }
        }

        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            CustomerAddWindow cw = new CustomerAddWindow();
            cw.Owner = null;
            cw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            cw.Question.Content = "Enter New Customer Information:";
            cw.Label2.Visibility = System.Windows.Visibility.Visible;
            cw.tbLabel2.Visibility = System.Windows.Visibility.Visible;
            cw.Label1.Content = "Account #/Phone #:";
            cw.Label2.Content = "Customer Name:";
            cw.Label2.Visibility = System.Windows.Visibility.Visible;
            // ShowDialog blocks until the dialog closes. The two answers are then read from the
            // QUESTIONANSWER1 and QUESTIONANSWER2 application properties.
            cw.ShowDialog();

            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "" && System.Windows.Application.Current.Properties["QUESTIONANSWER2"] != "")
            {
                System.Windows.Application.Current.Properties["customer_acct"] = System.Windows.Application.Current.Properties["QUESTIONANSWER1"];
                // "-1" is the customer_id value that OpenData tests to take its new-record branch,
                // using the account and name stored alongside it.
                System.Windows.Application.Current.Properties["customer_id"] = "-1";
                System.Windows.Application.Current.Properties["customer_name"] = System.Windows.Application.Current.Properties["QUESTIONANSWER2"];
                ViewModel.OnCardClick("Customer");
            }
            else
            {
                Utility.ShowMessage("Customer Name and Acct are required to Add");
            }
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Edit(object sender, RoutedEventArgs e)
        {
            // Both keys are set only by a valid grid selection in
            // dgCustomerSearch_SelectionChanged, so this opens the ticket for the selected
            // invoice.
            if (System.Windows.Application.Current.Properties["invoice_id"] != "" && System.Windows.Application.Current.Properties["customer_acct"] != "")
            {
                ViewModel.OnCardClick("Ticket");
            }
        }

        private void Button_Click_Quick(object sender, RoutedEventArgs e)
        {
            buildGrid("Q");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Account(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_ChangeAccount(object sender, RoutedEventArgs e)
        {
            CustomerChangeWindow cw = new CustomerChangeWindow();
            cw.Owner = null;
            cw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            cw.Question.Content = "Change a Customer Account # Globally";
            cw.Label2.Visibility = System.Windows.Visibility.Visible;
            cw.tbLabel2.Visibility = System.Windows.Visibility.Visible;
            cw.Label1.Content = "Current Account #:";
            cw.Label2.Content = "New Account #:";
            // The current account is prefilled and locked, so only the new number can be typed.
            cw.tbLabel1.Text = dataCollection.GetColumnByName("ACCT");
            cw.tbLabel1.IsEnabled = false;
            cw.Label2.Visibility = System.Windows.Visibility.Visible;
            cw.ShowDialog();

            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "" && System.Windows.Application.Current.Properties["QUESTIONANSWER2"] != "")
            {
                // Only the first character of the new account is checked. For example, "2002"
                // passes but "A2002" is rejected.
                if (Utility.IsNumber(System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString().Substring(0, 1)) == false) { Utility.ShowMessage("New Account # must be numbers"); }
                else
                {
                    MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to change this Customers Account Number to this New Number: " + System.Windows.Application.Current.Properties["QUESTIONANSWER2"] + "? ");
                    if (result == MessageBoxResult.Yes)
                    {
                        // Every table that stores the account is renumbered from the old value to
                        // the new one, limited to this store. Some tables filter on STORENO and
                        // others on STORE. CUSTOMER is updated last.
                        string sSQL = "UPDATE CASHBOX SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORENO = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        sSQL = "UPDATE AR SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORENO = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        sSQL = "UPDATE INVOICE SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        sSQL = "UPDATE ORDERS SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        sSQL = "UPDATE ISSUES SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORENO = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        sSQL = "UPDATE INVOICEHISTORY SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORENO = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        sSQL = "UPDATE CUSTOMER SET ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER2"]) + "' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + SqlText(System.Windows.Application.Current.Properties["QUESTIONANSWER1"]) + "'";
                        dataCollection.ExecuteSQL(sSQL);
                        // The in-memory row and the shared customer_acct key are updated too, so a
                        // later Save and buildGrid use the new number. For example, after changing
                        // 1001 to 2002, the grid filters on ACCT = '2002'.
                        dataCollection.SetColumnByName("ACCT", System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString());
                        System.Windows.Application.Current.Properties["customer_acct"] = System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString();
                        Utility.ShowMessage("Account Number for this Customer has changed to the new Account Number!");
                    }
                    else
                    {
                        Utility.ShowMessage("New Phone #/Acct # is Required!");
                    }
                }
            }
        }

        private void Button_Click_Map(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_Reports(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("ReportCustomer");
        }

        private void Button_Click_Token(object sender, RoutedEventArgs e)
        {
            // The answer slot and the global token are cleared before the card dialog opens, so an
            // earlier token is not reused if the dialog leaves none.
            System.Windows.Application.Current.Properties["QUESTIONANSWER1"] = "";
            Globals.token = "";
            CreditCardWindow cw = new CreditCardWindow();
            cw.Owner = null;
            cw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            cw.ShowDialog();
            Utility.ShowAlert("Temporary Token: " + Globals.token);
            // An empty token means the dialog produced none, and the row is left unchanged.
            if (Globals.token != "")
            {
                // The temporary token is saved first, so the row already holds it before
                // GetAuthPermanentToken runs. A second save then replaces it with the returned
                // permanent token.
                dataCollection.SetColumnByName("CCARD", Globals.token);
                dataCollection.Save();

                GP gp = new GP();
                Globals.token = gp.GetAuthPermanentToken("token sale");
                dataCollection.SetColumnByName("CCARD", Globals.token);
                dataCollection.Save();
            }
        }
        private void TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            if (bFormat == false)
            {
                // Formatting applies only to a customer being created: either justadded is set, or
                // customer_id is still "-1".
                if (justadded == true || System.Windows.Application.Current.Properties["customer_id"] == "-1")
                {
                    if (Globals.FormatAcct != "")
                    {
                        bFormat = true;
                        // The formatter's returned text is written into the ACCT column of the
                        // bound row.
                        string strt = Utility.TextBoxTextAccountFormatChanged(sender, e);
                        dataCollection.SetColumnByName("ACCT", strt);
                        bFormat = false;
                    }
                }
            }
        }
        private void Button_Click_Show(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_WriteTicket(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Properties["customer_name"] = dataCollection.GetColumnByName("NAME");
            System.Windows.Application.Current.Properties["customer_id"] = dataCollection.GetColumnByName("ID");
            System.Windows.Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT");
            System.Windows.Application.Current.Properties["orderno"] = "-1";
            System.Windows.Application.Current.Properties["invoice_id"] = "-1";
            System.Windows.Application.Current.Properties["class"] = Globals.DefaultClass;
            Globals.EditTicket = true;
            ViewModel.OnCardClick("Ticket");
        }

        private void Button_Click_PickupTicket(object sender, RoutedEventArgs e)
        {
            System.Windows.Application.Current.Properties["customer_id"] = dataCollection.GetColumnByName("ID");
            System.Windows.Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT");
            ViewModel.OnCardClick("Pickup");
        }
        private void Button_Click_Lookup(object sender, RoutedEventArgs e)
        {
            string strFilePath = @"C:\Ellebex\sms.txt";
            System.Diagnostics.Process.Start("notepad.exe", strFilePath);
        }
        private void Button_Click_SMS(object sender, RoutedEventArgs e)
        {
            Button mybutton = (Button)sender;
            // Dashes are removed from the account text before building the address. For example,
            // "555-0100" becomes "5550100".
            string strAcct = ACCT.Text.Replace("-", "");
            // The button's label, compared in upper case, picks which text-message gateway domain
            // is appended to the account digits. A label that matches none of the cases changes
            // nothing.
            if (((Button)mybutton).Content.ToString().ToUpper() == "ATT")
            {
                EMAIL.Text = strAcct + "@txt.att.net";
                // The address is written both to the EMAIL box and to the row's EMAIL column, so a
                // later Save stores it.
                dataCollection.SetColumnByName("EMAIL", EMAIL.Text);
            }
            else
            if (((Button)mybutton).Content.ToString().ToUpper() == "VERIZON")
            {
                EMAIL.Text = strAcct + "@vtext.com";
                dataCollection.SetColumnByName("EMAIL", EMAIL.Text);
            }
            else
            if (((Button)mybutton).Content.ToString().ToUpper() == "SPRINT")
            {
                EMAIL.Text = strAcct + "@messaging.sprintpcs.com";
                dataCollection.SetColumnByName("EMAIL", EMAIL.Text);
            }
            else
            if (((Button)mybutton).Content.ToString().ToUpper() == "TMOBILE")
            {
                EMAIL.Text = strAcct + "@tmomail.net";
                dataCollection.SetColumnByName("EMAIL", EMAIL.Text);
            }
            else
            if (((Button)mybutton).Content.ToString().ToUpper() == "CELLULAR")
            {
                EMAIL.Text = strAcct + "@mobile.celloneusa.com";
                dataCollection.SetColumnByName("EMAIL", EMAIL.Text);
            }
            else
            if (((Button)mybutton).Content.ToString().ToUpper() == "BOOST")
            {
                EMAIL.Text = strAcct + "@myboostmobile.com";
                dataCollection.SetColumnByName("EMAIL", EMAIL.Text);
            }
        }
        private void TextChangeUpperName(object sender, RoutedEventArgs e)
        {
            if (bUpper == false)
            {
                // Uppercasing runs only when the global setting is on. bUpper is raised around the
                // call so a change made during it is ignored.
                if (Globals.UppercaseName)
                {
                    bUpper = true;
                    string strt = Utility.TextBoxTextUpperCaseChanged(sender, e);
                    dataCollection.SetColumnByName("NAME", strt);
                    bUpper = false; //uppercase the name
                }
            }
        }

        private void Button_Click_Issues(object sender, RoutedEventArgs e)
        {
            // The Issues page gets this customer's account through a global rather than an
            // application property.
            Globals.issueacct = dataCollection.GetColumnByName("ACCT");
            ViewModel.OnCardClick("Issues");
        }

        private void Change_Route(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            // A null selected value, when nothing is selected, leaves the row's ROUTE unchanged.
            if (combo.SelectedValue != null)
            {
                // The selected route value is stored as text in the customer row and is persisted
                // by the next Save.
                dataCollection.SetColumnByName("ROUTE", combo.SelectedValue.ToString());
            }
        }

        private void Change_GandL(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo.SelectedValue != null)
            {
            }
        }
        private async void Button_Click_Test(object sender, RoutedEventArgs e)
        {
            String strUrl = "";
            // A fixed request URL. The response body, or the request error message, is written to
            // the console only.
            strUrl = "http://api.mVaayoo.com/mvaayooapi/MessageCompose?user=Username:Password&senderID=mVaayoo&receipientno=15555550100&msgtxt=This%20is%20aTest&state=4";
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(strUrl);
                    // EnsureSuccessStatusCode throws HttpRequestException for a non-success
                    // status, which the catch below handles. Other exception types are not caught
                    // here.
                    response.EnsureSuccessStatusCode();
                    string dataString = await response.Content.ReadAsStringAsync();
                    Console.WriteLine(dataString);
                }
                catch (HttpRequestException ex)
                {
                    Console.WriteLine("Request error: " + ex.Message);
                }
            }
        }

        private void Button_Click_RemoveCustomer(object sender, RoutedEventArgs e)
        {
            // Only managers may delete, and non-managers get a message before any confirmation is
            // shown.
            if (Globals.EnableManager == false) { Utility.ShowMessage("Only Managers can Delete Record!"); return; }
            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Delete this Customer Permanently?");
            if (result == MessageBoxResult.Yes)
            {
                // Sets the customersearchclear flag before deleting the row by its ID and
                // returning to the dashboard.
                System.Windows.Application.Current.Properties["customersearchclear"] = "clear";
                dataCollection.DeleteRow(dataCollection.GetColumnByName("ID"));
                Utility.ShowAlert("Customer Deleted!");
                ViewModel.OnCardClick("Dashboard");
            }
        }

        private void Button_Click_RemoveTickets(object sender, RoutedEventArgs e)
        {
            if (Globals.EnableManager == false) { Utility.ShowMessage("Only Managers can Delete Record!"); return; }
            // Blocks the deletes when the loaded row has no account, so the DELETE statements
            // never run with an empty account value.
            if (dataCollection.GetColumnByName("ACCT") == "") { Utility.ShowMessage("No Customer Selected!"); return; }
            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Delete All the Tickets for this Customer Permanently?");
            if (result == MessageBoxResult.Yes)
            {
                // INVOICE rows are deleted before ORDERS rows, and both are limited to this
                // account and store.
                string s = "DELETE FROM INVOICE WHERE ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORE = " + Globals.StoreNo;
                dataCollection.ExecuteSQL(s);
                s = "DELETE FROM ORDERS WHERE ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORE = " + Globals.StoreNo;
                dataCollection.ExecuteSQL(s);
                // Reloads the grid with the "I" status so the removed tickets no longer show.
                buildGrid("I");
                Utility.ShowAlert("Ticket's Removed!");
            }
        }
        private void Button_Click_History(object sender, RoutedEventArgs e)
        {
            // Prints the customer ticket history by date-in using the named report layout. The
            // report reads customer_acct, which the ticket grid clears when its selection goes.
            System.Windows.Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT");
            Utility.PrintDateRangeReportByCustomerDateIn("CustomerTicketHistoryReportbyDateIn.xml", false, false);
        }

    }
}
