/*
 * Lists a store's cash-drawer (CASHBOX) rows for one drawer, totals them by payment type, and runs
 * the drawer's cash operations: starting cash, adjustments, refunds, deleting a row with an
 * optional ticket void, the end-of-day report, the Z-out and its undo. refreshSearch is the hub.
 * It queries ViewModel.CashdrawerCollection using selecteddrawer, the date range and the
 * DateFilter box, sums the result into the total fields and rebinds dgGridSearch. Each handler
 * that writes to CASHBOX calls it afterwards. Selecting a row copies its fields into
 * Application.Current.Properties under cashbox_* keys, which the delete handler later reads, and
 * dialogs hand their answers back through QUESTIONANSWER1 to QUESTIONANSWER4 in the same store.
 */
using Wpf.Ui.Gallery.Views.Windows;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Appearance;
using System.Data;
using System.IO;
using System.IO.Ports;
using MessageBoxResult = System.Windows.MessageBoxResult;




namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for CashDrawerSearchPage.xaml
    /// </summary>
    public partial class CashDrawerSearchPage : Page, INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// When its CashdrawerCollection already holds columns and a table, the constructor rebinds
        /// that data instead of creating a new accessor.
        /// </summary>
        public DashboardViewModel ViewModel { get; }
        /// <summary>
        /// Accessor the starting-cash, adjustment and refund handlers use to insert CASHBOX rows,
        /// kept apart from ViewModel.CashdrawerCollection, which refreshSearch reloads on every
        /// query.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCashBox;

        public static string Status = "";
        /// <summary>
        /// Static, so every instance of this page shares it. False makes the next IsVisibleChanged
        /// only set it; true makes each later change to visible rerun refreshSearch.
        /// </summary>
        private static bool firsttimevisibility = false;
        /// <summary>
        /// Drawer label inserted into every CASHBOX query and update. It stays "1" until the Drawer
        /// list matches Globals.cashdawer or the user picks another drawer, and DrawerChangeEvent
        /// stores it with single quotes doubled.
        /// </summary>
        private string selecteddrawer = "1";
        /// <summary>
        /// Inclusive ZOUTDATE range, used only when DateFilter is checked. The constructor seeds
        /// both from the first ten characters of the current culture's date-time text, and
        /// dpDate_Click rewrites them as yyyy-MM-dd.
        /// </summary>
        private static string selecteddate = "";
        private static string selecteddateto = "";
        private static Label statusLabel;

        /// <summary>
        /// Last page height seen by OnWindowSizeChanged, from which the grid height is derived.
        /// </summary>
        private double currentHeight = 0;


        private ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;
        /// <summary>
        /// Order matters here. Globals.FirstTime is raised before the SizeChanged subscription so
        /// the first resize event keeps the grid height computed from the main window, and the
        /// cashbox_* keys are blanked before any row is selected.
        /// </summary>
        public CashDrawerSearchPage(DashboardViewModel viewModel)
        {

            Globals.currentwindow = "CashDrawerSearchPage";
            ViewModel = viewModel;
            this.Background = Globals.PageBackgroundBrush;


            // OnWindowSizeChanged ignores one event while this is true and then clears it.
            Globals.FirstTime = true;
            InitializeComponent();

            // Blank values make Button_ClickClear report that no record is selected until the grid
            // selection handler fills them.
            System.Windows.Application.Current.Properties["cashbox_id"] = "";
             System.Windows.Application.Current.Properties["cashbox_acct"] = "";
             System.Windows.Application.Current.Properties["cashbox_orderno"] = "";

            KeyboardGrid.Visibility = Visibility.Hidden;
            this.SizeChanged += OnWindowSizeChanged;


                // The on-screen keyboard stays hidden: this page has no box for its keys to type
                // into. The grid height leaves 400 px for the rest of the page.
                KeyboardGrid.Visibility = Visibility.Hidden;
                dgGridSearch.Height = ((Window)Application.Current.MainWindow).Height-400;

            statusLabel = SyncStatus;

            // The station's drawer (Globals.cashdawer) is picked from the list; DrawerChangeEvent
            // skips this early change on a first visit, so selecteddrawer is set here too.
            ComboBoxItem typeItem1 = Drawer.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Content.ToString() == Globals.cashdawer);
            // When no list item's text equals Globals.cashdawer, the combo keeps its XAML
            // selection and selecteddrawer stays "1".
            if (typeItem1 != null) { Drawer.SelectedItem = typeItem1; selecteddrawer = Globals.cashdawer; }


            UserName.Text = Globals.UserName;
            StoreName.Text = "Cashdrawer Manager";
            Location.Text = Globals.StoreName + " (" + Globals.StoreNo + ")";

            // Lets a return to this page reload the grid; see YourPage_IsVisibleChanged.
            this.IsVisibleChanged += YourPage_IsVisibleChanged;


            // A collection that already has columns and a table is rebound at once, and
            // firsttimevisibility is cleared so the first visibility change only sets the flag.
            // refreshSearch at the end of the constructor reloads it either way.
            if ((ViewModel.CashdrawerCollection != null && ViewModel.CashdrawerCollection.columns != null && ViewModel.CashdrawerCollection.dt != null))
            {
                dgGridSearch.ItemsSource = ViewModel.CashdrawerCollection.dt.DefaultView;
                dgGridSearch.SelectedIndex = 0;
                firsttimevisibility = false;
            }
            else
            {
                // Fresh accessor for CASHBOX keyed on ID. It holds no rows until refreshSearch
                // runs its query at the end of the constructor.
                ViewModel.CashdrawerCollection = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);

            }


            // Starting unchecked makes the first refreshSearch show the drawer's rows that are
            // neither Z-ed out nor CLOSED, whatever dates the pickers hold.
            DateFilter.IsChecked = false;
            selecteddate = DateTime.Now.ToString().Substring(0,10);
            selecteddateto = DateTime.Now.ToString().Substring(0, 10);
            dpDate.SelectedDate = DateTime.Now;
            dpDateto.SelectedDate = DateTime.Now;
            // Loaded once here with a query on ID = -1 and this store, before any insert handler
            // calls AddNewRecord on it. refreshSearch never reloads it.
            dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);
            string statement = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE,ZOUTDATE FROM CASHBOX WHERE ID = -1 AND  STORENO = "
                + Globals.StoreNo;

            dataCollectionCashBox.LoadDataTableFromSQL(statement);
            // Runs after both accessors exist and the filter is unchecked, filling the grid and
            // the five totals for the first view.
            refreshSearch();
        }


        /// <summary>
        /// Refreshes only when the page becomes visible while firsttimevisibility is true. Any
        /// other change, including hiding, sets the flag, so after one hide the next show reloads
        /// the grid. Because the flag is static, a value left by an earlier instance carries over
        /// unless the constructor clears it.
        /// </summary>
        private void YourPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (this.IsVisible && firsttimevisibility)
            {
                refreshSearch();
            }
            else
            {
                firsttimevisibility = true;
            }

        }

        /// <summary>
        /// Navigation goes through the view model's OnCardClick with a key name; the customer,
        /// account and cash-box report buttons follow the same pattern.
        /// </summary>
        private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Pickup");

        }

        /// <summary>
        /// Skips one event while Globals.FirstTime is set. After that it sizes the grid to the new
        /// height minus 400, or minus 500 while the keyboard grid shows. A 900-pixel page gives a
        /// 500-pixel grid, or 400 with the keyboard.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!Globals.FirstTime)
            {
                currentHeight = e.NewSize.Height;

                // Apply the new height to the DataGrid
                if (KeyboardGrid.Visibility == Visibility.Visible)
                {
                    dgGridSearch.Height = currentHeight - 500;
                }
                else
                {
                    dgGridSearch.Height = currentHeight - 400;
                }
            }
            else
                Globals.FirstTime = false;
        }




        /// <summary>
        /// Reloads ViewModel.CashdrawerCollection for selecteddrawer and the store, at most 500
        /// rows. With DateFilter checked it takes rows whose ZOUTDATE date lies between
        /// selecteddate and selecteddateto inclusive, so only Z-ed out rows. Otherwise it takes
        /// rows with no ZOUTDATE and a STATUS other than CLOSED, which is the open drawer. Both
        /// queries return the same column order and give DATEOUT and ZOUTDATE as MM/dd/yyyy
        /// HH:mm:ss text.
        /// </summary>
        public void refreshSearch()
        {

            if (DateFilter.IsChecked == true)
            {
                // This query sorts on DATEOUT's date only, so rows from one day have no set time
                // order, unlike the unfiltered query that sorts on the full date-time.
                ViewModel.CashdrawerCollection.LoadDataTableFromSQL("SELECT TOP 500 ID,ORDERNO,STORENO,NAME,ACCT,ROUTE,FORMAT(DATEOUT, 'MM/dd/yyyy HH:mm:ss')  AS DATEOUT,AMT,AMTPAID,coalesce(DUE,0) DUE,SLAVE,PAYMENTTYPE,STATUS,GUID,REFERENCE,FORMAT(ZOUTDATE, 'MM/dd/yyyy HH:mm:ss')  AS ZOUTDATE,STARTINGCASH FROM CASHBOX WHERE  SLAVE = '" + selecteddrawer + "' AND cast(ZOUTDATE as date)  >= '" + selecteddate + "'  AND cast(ZOUTDATE as date)   <= '" + selecteddateto + "' " +
    "AND STORENO = " + Globals.StoreNo + "  ORDER BY CAST(DATEOUT AS DATE)");
            }
            else
            {
                ViewModel.CashdrawerCollection.LoadDataTableFromSQL("SELECT TOP 500 ID,ORDERNO,STORENO,NAME,ACCT,ROUTE,FORMAT(DATEOUT, 'MM/dd/yyyy HH:mm:ss')  AS DATEOUT,AMT,AMTPAID,coalesce(DUE,0) DUE,SLAVE,PAYMENTTYPE,STATUS,GUID,REFERENCE,FORMAT(ZOUTDATE, 'MM/dd/yyyy HH:mm:ss')  AS ZOUTDATE,STARTINGCASH  " +
      "FROM CASHBOX WHERE ZOUTDATE IS NULL AND SLAVE = '" + selecteddrawer + "' AND STORENO = " + Globals.StoreNo + " AND STATUS != 'CLOSED' ORDER BY CAST(DATEOUT AS DATETIME)");
            }
            // Only CASH, CREDITCARD, CHECK and PLACED ON ACCOUNT payment types feed these totals,
            // compared in lower case so any casing matches. STARTINGCASH, ADJUSTMENT, REFUND and
            // other rows add nothing to them but still add their DUE.
            double total_cash = 0;
            double total_card = 0;
            double total_check = 0;
            double total_account = 0;
            double total_due = 0;

            foreach (DataRow drow in ViewModel.CashdrawerCollection.dt.Rows)
            {
                // By the select list, position 0 is ID, 8 is AMTPAID, 9 is DUE (null read as 0)
                // and 11 is PAYMENTTYPE; rows with an empty ID are skipped. Example: CASH 20.00,
                // CREDITCARD 15.50 and CASH 5.00 give TotalCash 25.00 and TotalCard 15.50.
                if (drow[0].ToString() != "")
                {
                    if (drow[11].ToString().ToLower() == "cash")
                    {
                        total_cash += Double.Parse(drow[8].ToString());
                    }
                    if (drow[11].ToString().ToLower() == "creditcard")
                    {
                        total_card += Double.Parse(drow[8].ToString());
                    }
                    if (drow[11].ToString().ToLower() == "check")
                    {
                        total_check += Double.Parse(drow[8].ToString());
                    }
                    if (drow[11].ToString().ToLower() == "placed on account")
                    {
                        total_account += Double.Parse(drow[8].ToString());
                    }
                    total_due += Double.Parse(drow[9].ToString());
                }
            }

            // F2 gives two decimals in the current culture, so 25 shows as 25.00.
            TotalCash.Text = total_cash.ToString("F2");
            TotalCard.Text = total_card.ToString("F2");
            TotalCheck.Text = total_check.ToString("F2");
            TotalAccount.Text = total_account.ToString("F2");
            TotalDue.Text = total_due.ToString("F2");

            // Rebinding to the reloaded table's view and selecting the first row gives the
            // selection handler a row to copy into the cashbox_* keys.
            dgGridSearch.ItemsSource = ViewModel.CashdrawerCollection.dt.DefaultView;
            dgGridSearch.SelectedIndex = 0;

        }
         /// <summary>
         /// DragMove only works while the left button is held down, which is why the button is
         /// checked first. It moves the whole main window, not just this page.
         /// </summary>
         private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            if(e.ChangedButton == MouseButton.Left)
            Application.Current.MainWindow.DragMove();
        }

        /* Search Page Functions */
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against a grid with no columns yet. Only the first selected cell is read.
            // With none, a default DataGridCellInfo is used; its IsValid is false, so the else
            // branch clears the keys.
            if (dgGridSearch.Columns.Count > 0)
            {

                DataGridCellInfo cellInfo;

                // get the list of selected cells (should only be one)

                cellInfo = dgGridSearch.SelectedCells.Count > 0 ? dgGridSearch.SelectedCells[0] : new DataGridCellInfo();

                // get the data record for the selected cell

                if (cellInfo.IsValid)
                {
                    // Get the item under selected cell.
                    string selectedstring = ((DataRowView)cellInfo.Item).Row.ItemArray[0].ToString();

                    // Positions follow refreshSearch's select list: 0 ID, 4 ACCT, 1 ORDERNO, 11
                    // PAYMENTTYPE, 8 AMTPAID. Reordering that list changes what the delete, its
                    // email and its log entries report.
                    System.Windows.Application.Current.Properties["cashbox_id"] = selectedstring;
                    System.Windows.Application.Current.Properties["cashbox_acct"] = ((DataRowView)cellInfo.Item).Row.ItemArray[4].ToString();
                    System.Windows.Application.Current.Properties["cashbox_orderno"] = ((DataRowView)cellInfo.Item).Row.ItemArray[1].ToString();
                    System.Windows.Application.Current.Properties["cashbox_type"] = ((DataRowView)cellInfo.Item).Row.ItemArray[11].ToString();
                    System.Windows.Application.Current.Properties["cashbox_amtpaid"] = ((DataRowView)cellInfo.Item).Row.ItemArray[8].ToString();

                }
                else
                {
                        // Clearing every key makes a later delete stop at the selection check
                        // instead of acting on a row that is no longer selected.
                        System.Windows.Application.Current.Properties["cashbox_id"] = "";
                    System.Windows.Application.Current.Properties["cashbox_acct"] = "";
                    System.Windows.Application.Current.Properties["cashbox_orderno"] = "";
                    System.Windows.Application.Current.Properties["cashbox_type"] = "";
                    System.Windows.Application.Current.Properties["cashbox_amtpaid"] = "";

                }

            }
        }

        /// <summary>
        /// Reruns the query with the current drawer, date range and DateFilter state.
        /// </summary>
        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {

            refreshSearch();
        }
        private void tbCustomerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Besides flipping KeyboardGrid, it records the state in Globals.Keyboard and resizes the
        /// grid from the main window's height. It uses the same 400 and 500 pixel offsets as
        /// OnWindowSizeChanged.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            // Toggle the on-screen keyboard

            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Hidden;
                Globals.Keyboard = false;
                dgGridSearch.Height = ((Window)Application.Current.MainWindow).Height - 400;
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                Globals.Keyboard = true;
                dgGridSearch.Height = ((Window)Application.Current.MainWindow).Height - 500;
            }
        }



        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {


        }


        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {

        }

        private void deletebuttontosearch(object sender, MouseButtonEventArgs e)
        {



        }

        /// <summary>
        /// Deletes the selected CASHBOX row, for managers only. The steps run in this order:
        /// selection check, confirmation, optional manager email, TransactionChanges log, DeleteRow
        /// by the stored ID, an optional ticket void, then refreshSearch. The email and log texts
        /// are built from the cashbox_* keys, which still describe the deleted row while these
        /// steps run.
        /// </summary>
        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
             if (!Globals.EnableManager)
            {
                Utility.ShowMessage("Only Managers have access to this function!");
                return;
            }
            // The constructor sets cashbox_id to an empty string, so this lookup has a value to
            // convert even before any selection.
            if (System.Windows.Application.Current.Properties["cashbox_id"].ToString() == "")
            {
                Utility.ShowAlert("Please Select a Record first then press Delete Row!");
                return;
            }
            MessageBoxResult messageResult =  Utility.MessageBoxQuestion("Are you sure you want to Delete the Selected Record?");
            if (messageResult == MessageBoxResult.Yes)
            {

                // An empty Globals.ManagersEmail skips the notice; the delete and the log still
                // happen.
                if (Globals.ManagersEmail != "")
                {

                    string message = "Cashdrawer Record Deleted - Type: " + System.Windows.Application.Current.Properties["cashbox_type"].ToString() + " Account: " + System.Windows.Application.Current.Properties["cashbox_acct"].ToString() + " Ticket #: " + System.Windows.Application.Current.Properties["cashbox_orderno"].ToString() + " Amount: " + System.Windows.Application.Current.Properties["cashbox_amtpaid"].ToString();
                    Utility.SendEmailTwilio(Globals.ManagersEmail, "Cashdrawer Record Deleted  " + Globals.StoreName, message, false, "", "");



                }
                // Logged before DeleteRow and tagged CD DELETED. Type and amount go in the text,
                // while account and ticket number are passed as separate arguments.
                ViewModel.TransactionChanges(
                    "Cash Drawer Record Deleted - Type: " + System.Windows.Application.Current.Properties["cashbox_type"].ToString() + " Amount: " + System.Windows.Application.Current.Properties["cashbox_amtpaid"].ToString(),
                    System.Windows.Application.Current.Properties["cashbox_acct"].ToString(), System.Windows.Application.Current.Properties["cashbox_orderno"].ToString(), "CD DELETED");
                // delete 
                ViewModel.CashdrawerCollection.DeleteRow(System.Windows.Application.Current.Properties["cashbox_id"].ToString());

                // Asked only after the cash-box row is gone, so answering No removes the row but
                // leaves the ticket itself untouched.
                MessageBoxResult messageResult1 =  Utility.MessageBoxQuestion("Would you like to Void this Ticket?");
                if (messageResult1 == MessageBoxResult.Yes)
                {
                    // ShowDialog blocks until the window closes. The reason typed there comes back
                    // in QUESTIONANSWER1, which the void log entry reads next.
                    QuestionWindow dlg = new QuestionWindow();
                    dlg.Owner = null;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dlg.Label1.Content = "Reason";
                    dlg.Question.Content = "Enter Reason for Void:";
                    dlg.ShowDialog();
                    ViewModel.TransactionChanges("Ticket Void - " + System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString(), System.Windows.Application.Current.Properties["cashbox_acct"].ToString(), (string)(string)System.Windows.Application.Current.Properties["cashbox_orderno"].ToString(), "VOID");

                    // if they do void it also voids out invoice

                    if (long.TryParse(System.Windows.Application.Current.Properties["cashbox_orderno"].ToString(), out long voidOrderNo))
                    {
                        // The ticket page's ORDERS accessor exists only once a ticket was opened,
                        // so the void uses its own INVOICE accessor.
                        TableDataAccessSQLServerPage invoiceCollection = new TableDataAccessSQLServerPage("INVOICE", "ID", null);
                        // Only a ticket number that parses as a long reaches this update. Rows
                        // without a numeric ORDERNO, such as starting cash, log the void but
                        // change no invoice. The update sets STATUS V on INVOICE rows with that
                        // ORDERNO that also meet invoiceCollection.getStoreCondition().
                        string statementInv = "UPDATE INVOICE SET STATUS = 'V' WHERE ORDERNO = " + voidOrderNo + " AND " + invoiceCollection.getStoreCondition();
                        invoiceCollection.ExecuteNonQuery(statementInv);
                    }




                }
                // Runs whether or not the ticket was voided, dropping the deleted row from the
                // grid and the totals.
                refreshSearch();
            
            }
        }

        private void CustomerEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Customer");
        }

        private void AccountEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("AccountEdit");

        }

        /// <summary>
        /// Pads or cuts a label to exactly 22 characters so the report's amounts start in one
        /// column. Example: "AR Payments:    " (16 characters) gets 6 spaces, "Total
        /// Loyalty/Credits:    " (26) is cut to "Total Loyalty/Credits:", and null becomes 22
        /// spaces.
        /// </summary>
        private string Format(string text)
        {
            int width = 22;
            if (text == null)
                text = string.Empty;

            return text.Length >= width ? text.Substring(0, width) : text.PadRight(width, ' ');
        }

        
        /// <summary>
        /// Builds, emails, writes and prints the end-of-day report for selecteddrawer. ZOutWindow
        /// returns the counted cash, check, card and EFT amounts in QUESTIONANSWER1 to
        /// QUESTIONANSWER4. Every CASHBOX sum here covers rows with no ZOUTDATE, STATUS OPEN, this
        /// store and this drawer, so the report spans the drawer's activity since its last Z-out.
        /// Nothing here changes CASHBOX; Card3Button_Click does the Z-out.
        /// </summary>
        private void Card1Button_Click(object sender, RoutedEventArgs e)
        {
            if (Globals.UseCashdrawer)
            {
                try
                {

                    // Runs the drawer batch file with no console window and waits for it to exit,
                    // so the report dialog opens only after the drawer command finishes. A failure
                    // only shows an alert and the report continues.
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(@"C:\follow2\cashdrawer.bat");
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo);
                    proc.WaitForExit();
                }
                catch (Exception ex)
                {
                    Utility.ShowAlert("Error opening cash drawer: " + ex.Message);
                }
            }
            ZOutWindow dlg = new ZOutWindow();
            dlg.Owner = null;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.ShowDialog();
            // Leaving either of the first two answers empty is treated as cancelling the report.
            if (Application.Current.Properties["QUESTIONANSWER1"] == "" || Application.Current.Properties["QUESTIONANSWER2"] == "")
            {
                Utility.ShowMessage("Z Out Report Cancelled");

            }
            else
            {


                // The header names Globals.Slave, while every sum below uses selecteddrawer from
                // the Drawer list.
                string nametag = Globals.StoreName + "\n";

                nametag = nametag + "Slave: " + Globals.Slave + "\n";

                 nametag = nametag + DateTime.Now.ToString() + "\n\n";
                nametag += "Cash Transaction Summary\n";


                double ARPayments = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                   + Globals.StoreNo + "  AND SLAVE = '" + selecteddrawer + "'  and status = 'OPEN' and paymenttype = 'PLACED ON ACCOUNT'");

                nametag = nametag + Format("AR Payments:    ") + ARPayments.ToString("F2")+ "\n";


                // ARPayments is reused below to hold each short/over figure, so the on-account
                // total is kept here for the payment-type summary.
                double totalAR = ARPayments;

                // Coupon amounts come from INVOICE rows joined on store and ticket number to open,
                // un-zeroed drawer rows that have an ORDERNO. They are printed but not added to
                // any later total.
                double coupons = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(i.couponamount) from cashbox c inner join invoice i on i.store = c.storeno and i.orderno = c.orderno  where c.zoutdate is null and c.storeno = "
                    + Globals.StoreNo + "  AND SLAVE = '" + selecteddrawer + "'  and c.status = 'OPEN' and c.orderno is not null");

                nametag = nametag + Format("Coupons:        ") + coupons.ToString("F2")+ "\n";

                nametag += " \n";

              // Starting cash is summed from the STARTINGCASH column, which is where
              // Card4Button_Click stores it, not from AMTPAID.
              double startingCash = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(STARTINGCASH) from cashbox where zoutdate is null and storeno = "
                  + Globals.StoreNo + " and paymenttype = 'STARTINGCASH'  AND SLAVE = '" + selecteddrawer + "'   and status = 'OPEN'");

                nametag = nametag + Format("Starting Cash:  ") + startingCash.ToString("F2")+ "\n";

                // Adjustment rows carry their amount in AMTPAID, the column Button_ClickAdjustment
                // fills.
                double adjustments = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                        + Globals.StoreNo + " and paymenttype = 'ADJUSTMENT'  AND SLAVE = '" + selecteddrawer + "'  and status = 'OPEN'");

                nametag = nametag + Format("Adjustments:    ") + adjustments.ToString("F2")+ "\n";


                double totalCash = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                        + Globals.StoreNo + " and paymenttype = 'CASH'  AND SLAVE = '" + selecteddrawer + "'  and status = 'OPEN'");

                // Expected cash is starting cash plus adjustments plus cash sales: 100.00 + 10.00
                // + 250.00 prints 360.00. The count line prints QUESTIONANSWER1 exactly as typed.
                nametag = nametag + Format("Total Cash:     ") + (startingCash+adjustments+totalCash).ToString("F2") + "\n";
                nametag = nametag + Format("Cash Count:     ") + Application.Current.Properties["QUESTIONANSWER1"] + "\n";

                nametag += "----------------------\n";

                double actualCash = startingCash + adjustments + totalCash;
                // Short/over is the count minus expected cash: a count of 355.00 against 360.00
                // prints -5.00.
                double cashCount = Double.Parse(Application.Current.Properties["QUESTIONANSWER1"].ToString());

                ARPayments = cashCount - (startingCash + adjustments + totalCash);
                nametag = nametag + Format("Short/Over:     ") + ARPayments.ToString("F2") + "\n";
                nametag += " \n";

                double totalCheck = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                                     + Globals.StoreNo + " and paymenttype = 'CHECK' AND SLAVE = '" + selecteddrawer + "' and status = 'OPEN'");

                nametag = nametag + Format("Total Check:    ") + totalCheck.ToString("F2") + "\n";
                nametag = nametag + Format("Check Count:    ") + Application.Current.Properties["QUESTIONANSWER2"] + "\n";
                nametag += "----------------------\n";


                // Checks follow the same rule: counted checks from QUESTIONANSWER2 minus the CHECK
                // total.
                ARPayments = Double.Parse(Application.Current.Properties["QUESTIONANSWER2"].ToString()) -totalCheck ;
                nametag = nametag + Format("Short/Over:     ") + ARPayments.ToString("F2") + "\n";
                nametag += " \n";

                // Now Start print Deposits 
                nametag += "Deposit         \n";
                // The deposit removes starting cash from expected cash. With 360.00 expected and
                // 100.00 starting, the cash deposit is 260.00, and 60.00 in checks makes a total
                // deposit of 320.00.
                nametag = nametag + Format("Total Cash:     ") + actualCash.ToString("F2") + "\n";
                nametag = nametag + Format("-Starting Cash: ") + startingCash.ToString("F2") + "\n";
                nametag = nametag + Format("=Cash Deposit:  ") + (actualCash - startingCash).ToString("F2") + "\n";
                nametag = nametag + Format("+Checks:        ") + totalCheck.ToString("F2") + "\n";
                nametag += "----------------------\n";
                nametag = nametag + Format("Total Deposit:  ") + (actualCash - startingCash + totalCheck).ToString("F2") + "\n";

                nametag += " \n";
                nametag += "Credit Card Total     \n";
                nametag += "----------------------\n";

                double totalCC = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                        + Globals.StoreNo + " and paymenttype = 'CREDITCARD'  AND SLAVE = '" + selecteddrawer + "'  and status = 'OPEN'");

                nametag = nametag + Format("CC Total:        ") + totalCC.ToString("F2") + "\n";
                // QUESTIONANSWER3 holds the counted card amount; the short/over below is that
                // count minus the CREDITCARD total.
                nametag = nametag + Format("CC Count:    ") + Application.Current.Properties["QUESTIONANSWER3"] + "\n";

                nametag += "----------------------\n";


                ARPayments = Double.Parse(Application.Current.Properties["QUESTIONANSWER3"].ToString()) - totalCC;
                nametag = nametag + Format("Short/Over:     ") + ARPayments.ToString("F2") + "\n";
                nametag += " \n";


                double totalEFT = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                        + Globals.StoreNo + " and paymenttype = 'EFT'  AND SLAVE = '" + selecteddrawer + "'  and status = 'OPEN'");

                // EFT follows the same pattern, with the count from QUESTIONANSWER4 and the total
                // from EFT rows.
                nametag = nametag + Format("Total EFT:    ") + totalEFT.ToString("F2") + "\n";
                nametag = nametag + Format("EFT Count:    ") + Application.Current.Properties["QUESTIONANSWER4"] + "\n";

                nametag += "----------------------\n";


                ARPayments = Double.Parse(Application.Current.Properties["QUESTIONANSWER4"].ToString()) - totalEFT;
                nametag = nametag + Format("Short/Over:     ") + ARPayments.ToString("F2") + "\n";
                nametag += " \n";



                // Loyalty and credit payments are listed on their own and left out of the deposit
                // and the payment-type totals.
                double totalLoyalty = ViewModel.CashdrawerCollection.GetDataDoubleExecuteSQL("select sum(AMTPAID) from cashbox where zoutdate is null and storeno = "
                        + Globals.StoreNo + " and paymenttype = 'LOYALTY'  AND SLAVE = '" + selecteddrawer + "'  and status = 'OPEN'");

                nametag = nametag + Format("Total Loyalty/Credits:    ") + totalLoyalty.ToString("F2") + "\n";

                nametag += "----------------------\n";
                nametag += " \n";

                nametag += "Daily Payment Types   \n";
                nametag += "----------------------\n";
                // This cash line includes starting cash and adjustments. Total adds cash, check,
                // card, on-account and EFT, and Total w/o Acct drops on-account. Example: 360 + 60
                // + 200 + 40 + 0 gives 660.00, and 620.00 without the 40 on account.
                nametag = nametag + Format("Cash:(W Starting ") + actualCash.ToString("F2") + "\n";
                nametag = nametag + Format("Check:           ") + totalCheck.ToString("F2") + "\n";
                nametag = nametag + Format("Card:            ") + totalCC.ToString("F2") + "\n";
                nametag = nametag + Format("On Account:      ") + totalAR.ToString("F2") + "\n";
                nametag = nametag + Format("EFTs:      ") + totalEFT.ToString("F2") + "\n";
                nametag += "----------------------\n";
                nametag = nametag + Format("Total:           ") + (actualCash + totalCheck + totalCC + totalAR + totalEFT).ToString("F2") + "\n";
                nametag = nametag + Format("Total w/o Acct   ") + (actualCash + totalCheck + totalCC + totalEFT).ToString("F2") + "\n";
                nametag += " \n";

                nametag += "Daily Class Sales   \n";
                nametag += "----------------------\n";

                // Class sales come from ORDERS joined to CLASS on code and store, for rows whose
                // DATEIN date is the database server's current date. Unlike the cash sums, neither
                // this query nor the pieces query is limited to a drawer or to un-zeroed rows.
                TableDataAccessSQLServerPage dataCollectionClass = new TableDataAccessSQLServerPage("CLASS", "ID", null);
                string statement = "select c.class , sum(o.amt) as total from orders o " +
                   "  inner join class c on c.code = o.class and o.store = c.store " +
                   "  where o.store = " + Globals.StoreNo + 
                   " and cast(o.datein as date) = cast(getdate() as date)  " +
                   " group by c.class";


                double totalSales = 0;
                dataCollectionClass.LoadDataTableFromSQL(statement);
                for (int i = 0; i < dataCollectionClass.dt.Rows.Count; i++)
                {
                    totalSales += dataCollectionClass.GetColumnDoubleByName("total", i);
                    // Per-class lines are not padded and print the amount with default double
                    // formatting, so 12.5 shows as 12.5; only the total uses F2.
                    nametag = nametag + dataCollectionClass.GetColumnByName("class", i) + ":    " + dataCollectionClass.GetColumnDoubleByName("total", i) + "\n";
                  
                }

                nametag += "----------------------\n";
                nametag = nametag + Format("Total:       ") + totalSales.ToString("F2") + "\n";

                nametag += " \n";

                nametag += "Daily Class Pieces   \n";
                nametag += "----------------------\n";

                // Uses the same grouping but sums VALLINE, with nulls as 0. totalSales is reset
                // and reused for the piece count, and the class accessor is reloaded with this
                // statement before the loop reads it.
                statement = "select c.class , sum(coalesce(o.valline,0)) as total from orders o " +
                   "  inner join class c on c.code = o.class and o.store = c.store " +
                   "  where o.store = " + Globals.StoreNo +
                   " and cast(o.datein as date) = cast(getdate() as date)  " +
                   " group by c.class";


                totalSales = 0;
                dataCollectionClass.LoadDataTableFromSQL(statement);
                for (int i = 0; i < dataCollectionClass.dt.Rows.Count; i++)
                {
                    totalSales += dataCollectionClass.GetColumnDoubleByName("total", i);
                    nametag = nametag + dataCollectionClass.GetColumnByName("class", i) + ":    " + dataCollectionClass.GetColumnDoubleByName("total", i) + "\n";

                }

                nametag += "----------------------\n";
                nametag = nametag + Format("Total:      ") + totalSales.ToString("F2") + "\n";

                nametag += "\n";
                nametag += "\n";
                nametag += "\n";


                // Mailed only when a manager address is set; the file copy is written either way.
                if (Globals.ManagersEmail != "")
                {

                    Utility.SendEmailTwilio(Globals.ManagersEmail, "End of Day Report from " + Globals.StoreName, nametag, false, "", "");

                }




                // The report goes to a text file that a second batch file prints. StreamWriter's
                // path constructor overwrites the file on each run.
                string tempPath1 = "C:\\FOLLOW2" + "\\" + "ENDOFDAY.TXT";

                using (StreamWriter passfile = new StreamWriter(tempPath1))
                {
                    // Control characters built by HexToAscii and literal char values are written
                    // before and after the report text, in this fixed order.
                    passfile.Write(HexToAscii('1', 'b'));
                    passfile.Write(HexToAscii('4', '0'));
                    passfile.Write(HexToAscii('1', 'b'));
                    passfile.Write((char)'M');
                    passfile.Write((char)0);
                    passfile.Write(HexToAscii('1', 'b'));
                    passfile.Write((char)'W');
                    passfile.Write((char)0);

                    passfile.Write(HexToAscii('1', 'b'));
                    passfile.Write((char)'h');
                    passfile.Write((char)0);
                    passfile.Write(HexToAscii('1', 'b'));
                    passfile.Write((char)'E');
                    passfile.Write((char)0);
                    passfile.Write(nametag);
                    passfile.Write("\n");
                    passfile.Write(HexToAscii('1', 'b'));
                    passfile.Write(HexToAscii('6', '4'));
                    passfile.Write(HexToAscii('3', '1'));
                    passfile.Flush();
                    passfile.Close();
                }

                while (!IsFileReadable(tempPath1)) ;
                // The print batch file starts only once the wait loop before it can open the
                // report file for reading.
                Utility.CallBatch("C:\\FOLLOW2\\prtendofday.bat");
                Utility.ShowMessage("Z Out Report Sent and Printed");
            }
        }

        /// <summary>
        /// Returns true when the file can be opened for reading at that moment. Any exception, such
        /// as a missing file or one still locked for writing, yields false. The using block
        /// releases the handle at once.
        /// </summary>
        public static bool IsFileReadable(string filePath)
        {
            try
            {
                using (File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Turns two hex digit characters into the char with that code: ('7','a') becomes "7a",
        /// then 122, which is 'z'. A character outside 0-9, a-f and A-F makes Convert.ToInt32 throw
        /// a FormatException.
        /// </summary>
        private char HexToAscii(char first, char second)
        {
            string hex = new string(new[] { first, second });
            return (char)Convert.ToInt32(hex, 16);
        }

        /// <summary>
        /// Opens the drawer on demand through the same batch file the report and Z-out buttons run.
        /// It shows an alert instead when Globals.UseCashdrawer is off, and the UI waits for the
        /// batch file to exit.
        /// </summary>
        private void Button_ClickOpenDrawer(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Globals.UseCashdrawer)
                {
                    Utility.ShowAlert("Cashdrawer is not enabled in settings");
                    return ;

                }
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(@"C:\follow2\cashdrawer.bat");
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo);
                proc.WaitForExit();
            }
            catch (Exception ex)
            {
                // Any failure to start the batch file, such as a missing file, is reported with
                // the exception message.
                Utility.ShowAlert("Error Opening Cashdrawer: " + ex.Message);

            }
        }

        private void Card2Button_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("ReportCashBox");

        }

        /// <summary>
        /// Performs the Z-out for selecteddrawer. The drawer opens before any check, so it opens
        /// even when the Z-out is refused. The Z-out stops when DateFilter is checked. It then asks
        /// whether the end-of-day report was printed, where only No stops it, and finally asks for
        /// confirmation.
        /// </summary>
        private void Card3Button_Click(object sender, RoutedEventArgs e)
        {

            if (Globals.UseCashdrawer)
            {
                try
                {

                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(@"C:\follow2\cashdrawer.bat");
                    startInfo.CreateNoWindow = true;
                    startInfo.UseShellExecute = false;
                    System.Diagnostics.Process proc = System.Diagnostics.Process.Start(startInfo);
                    proc.WaitForExit();
                }
                catch (Exception ex)
                {
                    Utility.ShowAlert("Error opening cash drawer: " + ex.Message);
                }
            }

            if (DateFilter.IsChecked == true)
            {
                Utility.ShowAlert("You can not Z out if the Show all for Date is on");
                return;
            }

            MessageBoxResult messageResult =  Utility.MessageBoxQuestion("Did you print the End of Day Report? (End of Day must be printed before you Z out) ");
            if (messageResult == MessageBoxResult.No) return;


            MessageBoxResult messageResult1 =  Utility.MessageBoxQuestion("Are you sure you want to Z out the Drawer for Drawer # '" + selecteddrawer + "'?");

            if (messageResult1 == MessageBoxResult.Yes)
            {
                // Closes every OPEN row of this drawer and store and stamps ZOUTDATE with the
                // local time, using a 12-hour clock with AM/PM. The unfiltered refresh then drops
                // these rows because it needs ZOUTDATE null and STATUS not CLOSED.
                // Button_ClickUndo reverses this for rows stamped today.
                string statement = "UPDATE CASHBOX SET STATUS = 'CLOSED', ZOUTDATE = '" + DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt") + "' WHERE STATUS = 'OPEN' AND SLAVE = '" + selecteddrawer + "' AND STORENO = " + Globals.StoreNo + " ";
                ViewModel.CashdrawerCollection.ExecuteSQL(statement);
                refreshSearch();
            }

        }

        /// <summary>
        /// Records the drawer's starting cash. Yes stamps DATEOUT with the current time; No stamps
        /// it one day later and moves dpDate there too. The amount is entered in QuestionWindow and
        /// returned in QUESTIONANSWER1; an empty answer inserts nothing.
        /// </summary>
        private void Card4Button_Click(object sender, RoutedEventArgs e)
        {


            MessageBoxResult messageResult =  Utility.MessageBoxQuestion("Is this Starting Cash for Today? (Answer No will Assign for Next Day)");

            String Date = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
            if (messageResult == MessageBoxResult.Yes)
            {
                DateTime dt = DateTime.Now;
                DateTime newDate = dt.AddDays(0);
                // You can use this as a DateTime
                dpDate.SelectedDate = newDate;
                Date = newDate.ToString("yyyy-MM-dd h:mm:ss tt");
            }
            else
            {
                DateTime dt = DateTime.Now;
                DateTime newDate = dt.AddDays(1);
                // You can use this as a DateTime
                dpDate.SelectedDate = newDate;
                Date = newDate.ToString("yyyy-MM-dd h:mm:ss tt");
            }

            QuestionWindow dlg = new QuestionWindow();
            dlg.Owner = null;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.Question.Content = "Enter Starting Cash:";
            dlg.Label1.Content = "Amount:";
            dlg.ShowDialog();
            // QUESTIONANSWER1 holds answer

            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString() != "")
            {

                // The row stores the amount in STARTINGCASH rather than AMTPAID, the column the
                // end-of-day report sums for it. It is filed under Globals.Slave, so it shows in
                // this list only when the selected drawer has that label.
                dataCollectionCashBox.AddNewRecord();
                dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                dataCollectionCashBox.SetColumnByName("DATEOUT", Date);
                dataCollectionCashBox.SetColumnByName("NAME", "STARTINGCASH");
                dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                dataCollectionCashBox.SetColumnByName("STARTINGCASH", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", "STARTINGCASH");
                dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                dataCollectionCashBox.Save();


                refreshSearch();

            }

        }


        /// <summary>
        /// Acts only when both pickers have a date, storing them as yyyy-MM-dd for the ZOUTDATE
        /// comparison. It refreshes even with DateFilter unchecked, where the dates do not change
        /// the query.
        /// </summary>
        private void dpDate_Click(object sender, SelectionChangedEventArgs e)
        {
            {
                if (dpDate.SelectedDate.HasValue && dpDateto.SelectedDate.HasValue)
                {
                    // Handle the selected date as needed

                    selecteddate = dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
                    selecteddateto = dpDateto.SelectedDate.Value.ToString("yyyy-MM-dd");

                    refreshSearch();
                }
            }
        }

        /// <summary>
        /// The null checks matter because the list can raise this event before the grid or the
        /// collection exists. Doubling single quotes keeps a label such as A'1 inside its SQL
        /// string literal as A''1.
        /// </summary>
        private void DrawerChangeEvent(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel.CashdrawerCollection != null && dgGridSearch != null)
            {

                ComboBoxItem temp = (ComboBoxItem)Drawer.SelectedItem; ;
                selecteddrawer = temp.Content.ToString().Replace("'", "''");
                refreshSearch();


            }


        }

        /// <summary>
        /// Manager-only. The dialog's second field is preset to ADJUSTMENT; that description comes
        /// back in QUESTIONANSWER2 and is saved as NAME. The amount must pass Utility.IsDigit and
        /// double.Parse and is then rewritten with two decimals, so 5 is stored as 5.00. Any
        /// failure shows an alert and saves nothing.
        /// </summary>
        private void Button_ClickAdjustment(object sender, RoutedEventArgs e)
        {
            if (!Globals.EnableManager)
            {
                Utility.ShowMessage("Only Managers can Make Adjustments!");
            }
            else
            {
                QuestionWindow dlg = new QuestionWindow();
                dlg.Owner = null;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dlg.Label2.Visibility = Visibility.Visible;
                dlg.tbLabel2.Visibility = Visibility.Visible;
                dlg.tbLabel2.Text = "ADJUSTMENT";
                dlg.Label2.Content = "Enter Adjustment Description";
                dlg.Question.Content = "Enter Adjustment Amount:";
                dlg.Label1.Content = "Enter Amount";
                dlg.ShowDialog();

                if (Utility.IsDigit(System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString()))
                    try
                    {
                        double amount = double.Parse(System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                        System.Windows.Application.Current.Properties["QUESTIONANSWER1"] = amount.ToString("F2");
                    }
                    catch
                    {
                        Utility.ShowAlert("You need to enter a valid Number");

                        return;
                    }
                else
                {
                    Utility.ShowAlert("You need to enter a valid Number");
                    return;
                }

                // After the two-decimal rewrite this text is never empty, so reaching this point
                // always inserts the row.
                if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString() != "")
                {
                    // Uses yyyy-MM-dd with a 12-hour time and AM/PM, the same form as the Z-out
                    // stamp.
                    String Date = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

                    dataCollectionCashBox.AddNewRecord();
                    dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                    dataCollectionCashBox.SetColumnByName("DATEOUT", Date);
                    dataCollectionCashBox.SetColumnByName("NAME", System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString());
                    dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                    dataCollectionCashBox.SetColumnByName("AMTPAID", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                    dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", "ADJUSTMENT");
                    dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                    dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                    dataCollectionCashBox.Save();


                    refreshSearch();

                }
            }

        }

        /// <summary>
        /// Manager-only and like the adjustment, except that an empty amount silently cancels and
        /// the amount is negated before saving. Entering 25 stores -25.00 in AMTPAID with
        /// PAYMENTTYPE REFUND, filed under Globals.Slave.
        /// </summary>
        private void Button_ClickRefund(object sender, RoutedEventArgs e)
        {
            if (!Globals.EnableManager)
            {
                Utility.ShowMessage("Only Managers have access to this function!");
                return;
            }


            QuestionWindow dlg = new QuestionWindow();
            dlg.Owner = null;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.Label2.Visibility = Visibility.Visible;
            dlg.tbLabel2.Visibility = Visibility.Visible;
            dlg.tbLabel2.Text = "REFUND";
            dlg.Label2.Content = "Enter Refund Description";
            dlg.Question.Content = "Enter Refund Amount:";
            dlg.Label1.Content = "Enter Amount";
            dlg.ShowDialog();
            // QUESTIONANSWER1 holds answer

            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString() != "")
            {
                if (Utility.IsDigit(System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString()))
                  try
                    {
                        double amount = (double.Parse(System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString()) ) *-1;
                        System.Windows.Application.Current.Properties["QUESTIONANSWER1"] = amount.ToString("F2");
                    }
                catch
                {
                    Utility.ShowAlert("You need to enter a valid Number");
                    return;
                }
                else
                {
                    Utility.ShowAlert("You need to enter a valid Number");
                    return;
                }

                String Date = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

                dataCollectionCashBox.AddNewRecord();
                dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                dataCollectionCashBox.SetColumnByName("DATEOUT", Date);
                dataCollectionCashBox.SetColumnByName("NAME", System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString());
                dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                dataCollectionCashBox.SetColumnByName("AMTPAID", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", "REFUND");
                dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                dataCollectionCashBox.Save();
                refreshSearch();

            }
        }

        /// <summary>
        /// Manager-only. Reopens rows of selecteddrawer and this store that were CLOSED with a
        /// ZOUTDATE on today's local date. It sets STATUS back to OPEN and clears ZOUTDATE, so they
        /// reappear in the unfiltered list and in the next end-of-day sums. Z-outs from earlier
        /// days stay closed.
        /// </summary>
        private void Button_ClickUndo(object sender, RoutedEventArgs e)
        {
            if (!Globals.EnableManager)
            {
                Utility.ShowMessage("Only Managers have access to this function!");
                return;
            }

            MessageBoxResult messageResult = Utility.MessageBoxQuestion("Are you sure you want to Undo the Z out for Today?");

            if (messageResult == MessageBoxResult.Yes)
            {
                string statement = "UPDATE CASHBOX SET STATUS = 'OPEN', ZOUTDATE = NULL WHERE STATUS = 'CLOSED' AND SLAVE = '" + selecteddrawer + "' AND STORENO = " + Globals.StoreNo + " " +
                    " AND CAST(ZOUTDATE AS DATE) = CAST('" + DateTime.Now.ToString("yyyy-MM-dd") +"' AS DATE)";
                ViewModel.CashdrawerCollection.ExecuteSQL(statement);
                refreshSearch();

            }

        }
    }
}
