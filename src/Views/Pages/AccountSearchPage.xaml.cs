/*
 * Lets a user search the current store's customer accounts, pick one, and open related pages, and
 * can also charge every account's outstanding balance to its card token in one batch. The
 * constructor reuses the view model's cached customer table when it has one. Later showings of the
 * page rerun refreshSearch. Grid selection writes customer_id and customer_acct into
 * Application.Current.Properties, and the navigation buttons read them from there.
 * Globals.Keyboard keeps the on-screen keyboard state between page instances and sets the grid
 * height. The batch handler sums open AR per account, calls GP.ProcessTokenPayment, and writes AR
 * and CASHBOX rows for the result.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wpf.Ui.Controls;
using Wpf.Ui.Appearance;
using System.Windows;
using System.Windows.Media.Animation;
using Wpf.Ui.Gallery.ViewModels.Pages;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Wpf.Ui.Gallery.Views.Windows;
using Path = System.IO.Path;
using CardAction = Wpf.Ui.Controls.CardAction;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class AccountSearchPage : System.Windows.Controls.Page, INavigableView<DashboardViewModel>
    {
        public static string Status = "";
        /// <summary>
        /// Static, so every instance of the page shares it. While false, the next visibility change
        /// only sets it to true instead of searching. The constructor clears it when cached rows
        /// exist, so the first showing keeps those rows and a later showing refreshes them.
        /// </summary>
        private static bool firsttimevisibility = false;
        /// <summary>
        /// Holds the window height from the last SizeChanged that was not skipped; the grid height
        /// is derived from it.
        /// </summary>
        private double currentHeight = 0;
        private ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;
        /// <summary>
        /// Static handle on this page's SyncStatus label, set in the constructor; each new instance
        /// replaces the previous reference.
        /// </summary>
        private static System.Windows.Controls.Label statusLabel;
        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// Builds the page, binds the grid to cached results if the view model has them, sizes the
        /// grid for the keyboard state, and publishes the first row's customer keys.
        /// </summary>
        public AccountSearchPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "DashboardPage";
            Background = Globals.PageBackgroundBrush;
            ViewModel = viewModel;
            // Makes the first SizeChanged after construction skip the resize; OnWindowSizeChanged
            // clears the flag afterwards.
            Globals.FirstTime = true;


            InitializeComponent();
            // When the global option is on, typed text is forced to uppercase; keyboard-key text
            // goes through Text and is left as is.
            if (Globals.UppercaseName == true)
            {
                tbCustomerSearch.CharacterCasing = System.Windows.Controls.CharacterCasing.Upper;
            }
           


            // Starts collapsed, then the branch below restores the state saved in
            // Globals.Keyboard.
            KeyboardGrid.Visibility = Visibility.Collapsed;
            this.SizeChanged += OnWindowSizeChanged;
            if (Globals.Keyboard == false)
            {
                // Hide the keyboard grid (your UI logic)
                KeyboardGrid.Visibility = Visibility.Collapsed;
                // Math.Max keeps the height at zero or above; for example, an 800-high main window
                // gives 430 here, or 330 in the keyboard branch.
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);

            }
            else
            {
                // Show the keyboard grid (your UI logic)
                KeyboardGrid.Visibility = Visibility.Visible;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 470);
            }
            statusLabel = SyncStatus;
  

             UserName.Text = Globals.UserName;
            StoreName.Text = "Account's Receivable Manager";
            Location.Text = Globals.StoreName + " (" + Globals.StoreNo + ")";

             this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(YourPage_IsVisibleChanged);
            // All three parts must exist before the cached DataTable is reused, so returning to
            // the page shows the earlier results without a new query.
            if (this.ViewModel.customerAccountCollection != null && this.ViewModel.customerAccountCollection.columns != null && this.ViewModel.customerAccountCollection.dt != null)
            {
                dgCustomerSearch.ItemsSource = this.ViewModel.customerAccountCollection.dt.DefaultView;
                dgCustomerSearch.SelectedIndex = 0;
                firsttimevisibility = false;
            }
            else
            {
                // With no cached table, an empty CUSTOMER collection keyed on ID is created, so
                // refreshSearch has an object to load into.
                this.ViewModel.customerAccountCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
            }



            // Column 0 is ID and column 3 is ACCT, following the SELECT order ID, STORE, NAME,
            // ACCT used in refreshSearch; changing that order changes which values are published.
            if (dgCustomerSearch.Columns.Count > 0)
            {
                if (dgCustomerSearch.SelectedCells.Count > 0)
                {
                    var value = dgCustomerSearch.SelectedCells[0];
                    if (value.Item != null && value.IsValid)
                    {
                        var id = ((System.Data.DataRowView)value.Item).Row.ItemArray[0].ToString();
                        Application.Current.Properties["customer_id"] = id;
                        Application.Current.Properties["customer_acct"] = ((System.Data.DataRowView)value.Item).Row.ItemArray[3].ToString();
 
                        PickupCard.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Application.Current.Properties["customer_id"] = "";
                        Application.Current.Properties["customer_acct"] = "";
 
                        PickupCard.Visibility = Visibility.Hidden;
                    }
                }

            }
            tbCustomerSearch.Focus();
        }

        /// <summary>
        /// Searches only when the page becomes visible and the flag is already armed; any other
        /// change, including hiding, just arms it.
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
        /// Goes to the Customer page only when a non-empty, non-null account number was published;
        /// an empty id and account together give the message instead.
        /// </summary>
        private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
        {
            if ((Application.Current.Properties["customer_acct"] != "" || Application.Current.Properties["customer_id"] != "")) 
            {
                if (Application.Current.Properties["customer_acct"] != "" && Application.Current.Properties["customer_acct"] != null)
                {
                    ViewModel.OnCardClick("Customer");
                }
               

            }
            else Utility.ShowMessage("You need to select a Customer First");
        }

        /// <summary>
        /// Subtracts a fixed space for the surrounding controls from the new height; for example,
        /// 900 gives 530 with the keyboard shown and 630 without it.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // if window height changed
            if (!Globals.FirstTime)
            {
                currentHeight = e.NewSize.Height;
               
                if (KeyboardGrid.Visibility == Visibility.Visible)
                {
                    dgCustomerSearch.Height = currentHeight - 370;
                }
                else
                {
                    dgCustomerSearch.Height = currentHeight - 270;
                }
            }

            // Cleared after every call, so only the first SizeChanged after construction is
            // skipped.
            Globals.FirstTime = false;
        }

        /// <summary>
        /// Rebuilds the customer query from the search text and the two check boxes, loads it into
        /// the view model's collection, and rebinds the grid.
        /// </summary>
        public void refreshSearch()
        {
            string search = "";
            // Text starting with a digit searches ACCT, otherwise NAME; for example, "12" searches
            // ACCT and "Smith" searches NAME. With empty text, search stays empty and is not used,
            // because those branches have no text condition.
            if (tbCustomerSearch.Text != "")
            {
                if (Utility.IsDigit(tbCustomerSearch.Text.Substring(0, 1)))
                {
                    search = "ACCT";
                }
                else
                {
                    search = "NAME";
                }
            }
 
            // Checked LinkedSearch includes accounts whatever their BACCT holds; unchecked, the
            // queries further down add COALESCE(BACCT,'') = '' so only rows with a null or empty
            // BACCT remain.
            if (LinkedSearch.IsChecked == true)
            {
                if (tbCustomerSearch.Text.Length > 0)
                {
                    // Wild search puts % on both sides to match anywhere ('%MI%'); otherwise only
                    // a prefix matches ('MI%'). Single quotes are doubled, so O'Brien becomes
                    // 'O''Brien%'.
                    if (WildSearch.IsChecked == true)
                    {
                        // LASTTRANS and BDATE are cast to date and renamed LASTTRANSTEMP and
                        // BDATETEMP; all six queries keep the same column order, so ItemArray[0]
                        // stays ID and ItemArray[3] stays ACCT.
                        ViewModel.customerAccountCollection.LoadDataTableFromSQL(
                        "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL,ISACTIVE,YTDTICKETS,YTDTOTAL, BACCT FROM CUSTOMER " +
                        "WHERE ACCOUNT = 1 AND " + search + " like '%" + tbCustomerSearch.Text.Replace("'", "''") + "%' AND STORE = " + Globals.StoreNo + "  order by name");

                    }
                    else
                    {
                        ViewModel.customerAccountCollection.LoadDataTableFromSQL(
                       "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP ,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL,ISACTIVE,YTDTICKETS,YTDTOTAL, BACCT   FROM CUSTOMER " +
                       "WHERE  ACCOUNT = 1 AND " + search + "  like '" + tbCustomerSearch.Text.Replace("'", "''") + "%' AND STORE = " + Globals.StoreNo + " order by name");

                    }
                }
                else
                {
                    // With no search text, every account row of the store is loaded, sorted by
                    // name.
                    ViewModel.customerAccountCollection.LoadDataTableFromSQL(
                    "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL,ISACTIVE,YTDTICKETS,YTDTOTAL, BACCT FROM CUSTOMER " +
                    "WHERE ACCOUNT = 1 AND STORE = " + Globals.StoreNo + " order by name");
                }
            }
            else
            {
                if (tbCustomerSearch.Text.Length > 0)
                {
                    if (WildSearch.IsChecked == true)
                    {
                        ViewModel.customerAccountCollection.LoadDataTableFromSQL(
                        "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL,ISACTIVE,YTDTICKETS,YTDTOTAL, BACCT FROM CUSTOMER " +
                        "WHERE ACCOUNT = 1 AND " + search + " like '%" + tbCustomerSearch.Text.Replace("'", "''") + "%' AND STORE = " + Globals.StoreNo + " AND COALESCE(BACCT,'') = ''   order by name");

                    }
                    else
                    {
                        ViewModel.customerAccountCollection.LoadDataTableFromSQL(
                       "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP ,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL,ISACTIVE,YTDTICKETS,YTDTOTAL, BACCT   FROM CUSTOMER " +
                       "WHERE  ACCOUNT = 1 AND " + search + "  like '" + tbCustomerSearch.Text.Replace("'", "''") + "%' AND STORE = " + Globals.StoreNo + "  AND COALESCE(BACCT,'') = ''  order by name");

                    }
                }
                else
                {
                    ViewModel.customerAccountCollection.LoadDataTableFromSQL(
                    "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL,ISACTIVE,YTDTICKETS,YTDTOTAL, BACCT  FROM CUSTOMER " +
                    "WHERE ACCOUNT = 1 AND STORE = " + Globals.StoreNo + "  AND COALESCE(BACCT,'') = ''  order by name");
  
                }
            }



            // Rebinding replaces the old view; selecting row 0 lets
            // dgCustomerSearch_SelectionChanged publish that row's keys and show PickupCard.
            dgCustomerSearch.ItemsSource = this.ViewModel.customerAccountCollection.dt.DefaultView;
             
                dgCustomerSearch.SelectedIndex = 0;
            
        }

        /// <summary>
        /// Lets a left-button drag on the page move the main window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove();
        }

        /// <summary>
        /// Publishes the first selected cell's row as the current customer, or clears both keys and
        /// hides PickupCard.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dgCustomerSearch.Columns.Count > 0)
            {
                // With nothing selected, a default DataGridCellInfo is used; it is not valid, so
                // the else branch clears the keys.
                var value = dgCustomerSearch.SelectedCells.Count > 0 ? dgCustomerSearch.SelectedCells[0] : new System.Windows.Controls.DataGridCellInfo();
                if (value.IsValid)
                {
                    var id = ((System.Data.DataRowView)value.Item).Row.ItemArray[0].ToString();
                    Application.Current.Properties["customer_id"] = id;
                    Application.Current.Properties["customer_acct"] = ((System.Data.DataRowView)value.Item).Row.ItemArray[3].ToString();
                    PickupCard.Visibility = Visibility.Visible;
                }
                else
                {
                    Application.Current.Properties["customer_id"] = "";
                    Application.Current.Properties["customer_acct"] = "";
   
                    PickupCard.Visibility = Visibility.Hidden;
                }
            }
        }

        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
            this.refreshSearch();
        }

        private void tbCustomerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles the on-screen keyboard and stores the choice in Globals.Keyboard, so the next
        /// page constructed starts the same way.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                Globals.Keyboard = false;
                // For example, an 800-high window gives a 530-high grid without the keyboard and
                // 430 with it.
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 270); //370 with Keyboard 270 without
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                Globals.Keyboard = true;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);
            }


            // Puts focus back in the search box so typing can continue after the toggle.
            tbCustomerSearch.Focus();
        }

        private void Label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)

        {


        }
        /// <summary>
        /// Each on-screen key is a Border wrapping a Label, and the label's content is appended to
        /// the search text; for example, "SM" plus key "I" gives "SMI". No search runs until
        /// refreshSearch is called.
        /// </summary>
        private void assignbuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Get the sender of the event
            var label = sender as System.Windows.Controls.Border;
            // A sender that is not a Border, or a Border whose Child is not a Label, adds nothing.
            if (label != null)
            {
               var label2 = label.Child as System.Windows.Controls.Label;
                var labelValue = label2?.Content;

                if (labelValue != null)
                {
                    tbCustomerSearch.Text = tbCustomerSearch.Text+ labelValue;
                }
            }
        }
        /// <summary>
        /// Acts as backspace by removing the last character, so "SMI" becomes "SM"; empty text is
        /// left unchanged.
        /// </summary>
        private void deletebuttontosearch(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
 
                    if (tbCustomerSearch.Text.Length > 0)
                    tbCustomerSearch.Text =   tbCustomerSearch.Text.Substring(0, tbCustomerSearch.Text.Length - 1);
 
        }
        /// <summary>
        /// Clears the text only; the grid keeps its rows until the next search.
        /// </summary>
        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
 
            tbCustomerSearch.Text = "";

            tbCustomerSearch.Focus();

        }
     

        /// <summary>
        /// Charges each store account whose BACCT is null or empty for its open AR balance through
        /// its stored card token, and records the outcome in AR, plus CASHBOX when the charge
        /// succeeds.
        /// </summary>
        private async Task CustomerEditButton_Click(object sender, RoutedEventArgs e)
        {
            PleaseWaitPayment waitWindow;
            // Create window first
            waitWindow = new PleaseWaitPayment();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing Credit Cards...";
            // The wait window is shown before the question, so the No branch must close it before
            // returning.
            waitWindow.Show();

            var resultQuestion = Utility.MessageBoxQuestion("Are you sure you want to Charge the Totals of all AR Customer to the Cards on file?");

            if (resultQuestion == System.Windows.MessageBoxResult.No)
            {

                waitWindow.Close();

                return;

            }

            string strSQL = "";
            TableDataAccessSQLServerPage dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
            // Accounts are processed in ACCT order; CCARD holds the token passed to the payment
            // call.
            strSQL = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, GUID,ISACTIVE,COALESCE(ACCOUNT,0) ACCOUNT,YTDTICKETS,YTDTOTAL,SPENT,TICKETS,CASH,CCARD,EXPDATE,LOYALTYDOLLARS,DEPOSIT,ROUTE FROM CUSTOMER WHERE Account = 1 and (BACCT IS NULL OR BACCT = '') and store = " + Globals.StoreNo + " order by ACCT";
            dataCollection.LoadDataTableFromSQL(strSQL);

            // AR and CASHBOX are loaded with the filter ID = -1, and both collections are then
            // used only to add and save new rows for this batch.
            strSQL = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH, DUE,STATUS,[USER],REFERENCE,CREDITS FROM AR WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
            TableDataAccessSQLServerPage dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID", null);
            dataCollectionAR.LoadDataTableFromSQL(strSQL);

            TableDataAccessSQLServerPage dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);
            strSQL = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE FROM CASHBOX WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
            dataCollectionCashBox.LoadDataTableFromSQL(strSQL);

            for (int i = 0; i < dataCollection.dt.Rows.Count; i++)
            {
                dataCollection.SetCurrentRecord(i);
                // Open balance is the sum of DUE - AMTPAID over the account's AR rows; for
                // example, rows 50/20 and 30/0 give 60.
                strSQL = "SELECT SUM(DUE-AMTPAID) FROM AR WHERE  STORENO = " + Globals.StoreNo + " AND ACCT = '" + dataCollection.GetColumnByName("ACCT")?.Replace("'", "''") + "'";
                var dtotalDue = dataCollection.GetDataDoubleExecuteSQL(strSQL);
                var dDue = dtotalDue;
                // The value shown in parentheses in the status text is the ACCT column.
                var email = dataCollection.GetColumnByName("ACCT");
                var name = dataCollection.GetColumnByName("NAME");
                waitWindow.Dispatcher.Invoke(() =>
                {
                    waitWindow.StatusTextBlock.Text = ($"Processing to {name} ({email} )... ({i + 1} of {dataCollection.dt.Rows.Count})");
                });
                // The one-second await per account yields to the UI, so the wait window can
                // repaint and register a cancel.
                await Task.Delay(1000);
                // Cancel on the wait window stops the batch before the next account is charged.
                if (waitWindow.IsCanceled) break;
                // Only a positive balance with a non-empty token is charged; other accounts are
                // passed over with no rows written.
                if (dDue > 0 && dataCollection.GetColumnByName("CCARD") != "")
                {

                    // These shared application properties are overwritten for each charge, so when
                    // the batch ends customer_acct holds the last charged account rather than the
                    // grid selection.
                    Application.Current.Properties["paymentamount"] = dDue.ToString("F2");
                    Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT").ToString();
                    Application.Current.Properties["tendered"] = dDue.ToString("F2");
                    Application.Current.Properties["paymenttype"] = "CREDITCARD";
                    Application.Current.Properties["closetype"] = "close";
                    // The date string uses a 12-hour clock with AM/PM, the same format the rows
                    // below use for DATEOUT.
                    Application.Current.Properties["cashdate"] = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
                    Application.Current.Properties["paymentamount"] = dDue.ToString("F2");


                    GP gP = new GP();
                    // The result decides which AR row is written: a payment when true, a FAILED
                    // entry when false.
                    var testResult = gP.ProcessTokenPayment("token payment", dataCollection.GetColumnByName("CCARD"));

                    if (testResult == true)
                    {
                        // The success row records a payment only: AMT, DUE and CREDITS are 0.00,
                        // and AMTPAID is the tendered amount, e.g. "60.00".
                        dataCollectionAR.AddNewRecord();
                        dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                        dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                        dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                        dataCollectionAR.SetColumnByName("AMT", "0.00");
                        dataCollectionAR.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                        dataCollectionAR.SetColumnByName("PAYMENTTYPE", (Application.Current.Properties["paymenttype"]).ToString().ToUpper());
                        dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                        // The reference joins the uppercase payment type with whatever
                        // lastapprovalcode holds in the application properties at this point.
                        dataCollectionAR.SetColumnByName("REFERENCE", (Application.Current.Properties["paymenttype"]).ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"]);
                        dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                        dataCollectionAR.SetColumnByName("DUE", "0.00");
                        dataCollectionAR.Save();


                        // After the save, the newest AR ID for the account is looked up and used
                        // as the CASHBOX ORDERNO; F0 turns 1234.0 into "1234".
                        double arid = dataCollectionAR.GetDataDoubleExecuteSQL("select TOP 1 ID from AR where storeno = " + Globals.StoreNo + " AND ACCT = '" + dataCollection.GetColumnByName("ACCT").ToString().Replace("'", "''") + "' ORDER BY ID DESC");


                        dataCollectionCashBox.AddNewRecord();

                        dataCollectionCashBox.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                        dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionCashBox.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                        dataCollectionCashBox.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                        dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                        dataCollectionCashBox.SetColumnByName("AMT", "0.00");
                        dataCollectionCashBox.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                        dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", (Application.Current.Properties["paymenttype"]).ToString());
                        dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionCashBox.SetColumnByName("REFERENCE", "PAYMENT " + Application.Current.Properties["lastapprovalcode"]);
                        dataCollectionCashBox.SetColumnByName("ORDERNO", arid.ToString("F0"));
                        dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                        dataCollectionCashBox.SetColumnByName("DUE", "0.00");

                        dataCollectionCashBox.Save();
                    }
                    else
                    {
                        // A failed charge writes an AR row with AMTPAID 0.00 and a reference
                        // starting with FAILED, and no CASHBOX row.
                        dataCollectionAR.AddNewRecord();
                        dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                        dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                        dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                        dataCollectionAR.SetColumnByName("AMT", "0.00");
                        dataCollectionAR.SetColumnByName("AMTPAID", "0.00");
                        dataCollectionAR.SetColumnByName("PAYMENTTYPE", (Application.Current.Properties["paymenttype"]).ToString().ToUpper());
                        dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                        dataCollectionAR.SetColumnByName("REFERENCE", "FAILED " + (Application.Current.Properties["paymenttype"]).ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"]);
                        dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                        dataCollectionAR.SetColumnByName("DUE", "0.00");
                        dataCollectionAR.Save();

                    }
                }


              }
            // Reached both after the last account and after a cancel, so the same completion alert
            // shows in either case.
            waitWindow.Close();
            Utility.ShowAlert("All Customer Accounts with Credit Card Tokens have been Charged");
        }

        /// <summary>
        /// Opens the account edit page only when a non-empty, non-null account number was
        /// published.
        /// </summary>
        private void AccountEditButton_Click(object sender, RoutedEventArgs e)
        {
            if (Application.Current.Properties["customer_acct"] != "" && Application.Current.Properties["customer_acct"] != null)
            {
                ViewModel.OnCardClick("AccountEdit");
            }
        }

        /// <summary>
        /// Opens the account report whatever is selected.
        /// </summary>
        private void AccountButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("ReportAccount");
        }

        /// <summary>
        /// The event needs a void handler; this wrapper awaits the Task-returning batch so its
        /// steps run in order on the UI thread.
        /// </summary>
        private async void CustomerEditButton_ClickAsync(object sender, RoutedEventArgs e)
        {

            await this.CustomerEditButton_Click(sender, e);
        }
    }

}
