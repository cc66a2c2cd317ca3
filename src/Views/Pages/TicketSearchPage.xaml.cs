/*
 * Provides a ticket search screen that loads invoice rows joined to their customer into a grid and
 * lets the user act on the selected ticket. Searches run through refreshSearch, which builds a
 * query from the customer or ticket-number box, the date-in or date-out range and the status list,
 * then loads it into the view model's TicketSearchCollection. The current row's invoice id, order
 * number and customer account are written into Application.Current.Properties, both after each
 * search and on every grid selection change. The card buttons read those values to navigate,
 * print, or delete. Static fields keep the status list, date range and first-visibility flag
 * across page instances, and the on-screen keyboard toggles the grid height.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Appearance;
using static Wpf.Ui.Appearance.SystemThemeWatcher;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class TicketSearchPage : Page, INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Last height reported by OnWindowSizeChanged; it is stored there but not used to size the
        /// grid, which is sized from the main window height instead.
        /// </summary>
        private double currentHeight = 0.00;

        private ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;
        /// <summary>
        /// Comma-separated status codes that limit every search; refreshSearch replaces it with the
        /// combo box item's Tag and then rewraps it, so it is shared by all instances of the page.
        /// </summary>
        public static string Status = "";

        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// True only while Button_ClickSearch runs refreshSearch, so the "No Records Found" message
        /// appears for an explicit search but not for loads caused by visibility, status or page
        /// load.
        /// </summary>
        private bool blnGiveMessage = false;

        /// <summary>
        /// Static flag that makes YourPage_IsVisibleChanged skip one visibility change before it
        /// starts refreshing on later ones.
        /// </summary>
        private static bool firsttimevisibility = false;
        /// <summary>
        /// Lower bound of the date filter; it holds a yyyy-MM-dd string once Window_Loaded or
        /// dpDate_Click has run, and it is static, so the range survives navigation away and back.
        /// </summary>
        private static string selecteddate = "";
        /// <summary>
        /// Upper bound of the date filter, set alongside selecteddate and compared inclusively
        /// against the cast date in the queries.
        /// </summary>
        private static string  selecteddateto = "";
        private static Label statusLabel;

        public TicketSearchPage(DashboardViewModel viewModel)
        {
            // Background is set before InitializeComponent, so it uses the shared page brush from
            // Globals.
            this.Background = Globals.PageBackgroundBrush;

            Globals.currentwindow = "TicketSearchPage";

            ViewModel = viewModel;

            // Setting FirstTime here makes OnWindowSizeChanged ignore the first size change after
            // construction, while the height set below is still in force.
            Globals.FirstTime = true;
            InitializeComponent();

            // The action cards stay hidden until a search returns rows; refreshSearch shows them
            // again.
            Card1.Visibility = System.Windows.Visibility.Hidden;
            Card2.Visibility = System.Windows.Visibility.Hidden;

            Card5.Visibility = System.Windows.Visibility.Hidden;

            Card5Card.Visibility = System.Windows.Visibility.Hidden;

            // Default status list used when the status combo box has no selected item at search
            // time.
            Status = "I,R,D,P,V,Q";

            KeyboardGrid.Visibility = System.Windows.Visibility.Hidden;
            this.SizeChanged += OnWindowSizeChanged;

            // Globals.Keyboard remembers the last keyboard toggle, so the page reopens in that
            // state; the keyboard takes 100 more pixels, e.g. a 900-pixel main window gives a
            // 630-pixel grid with it and 530 without.
            if (Globals.Keyboard == false)
            {
                KeyboardGrid.Visibility = System.Windows.Visibility.Hidden ;
                dgGridSearch.Height = Math.Max(0.0, Application.Current.MainWindow.Height - 270);
            }
            else
            {
                KeyboardGrid.Visibility = System.Windows.Visibility.Visible;
                dgGridSearch.Height = Math.Max(0.0, Application.Current.MainWindow.Height - 370);
            }
            // Clears the shared selection keys so that card buttons never act on a ticket from an
            // earlier page before a row is loaded.
            Application.Current.Properties["customer_acct"] = "";
            Application.Current.Properties["invoice_id"] = "";
            Application.Current.Properties["orderno"] = "";

            this.IsVisibleChanged += YourPage_IsVisibleChanged;

            // When the view model already holds loaded results, they are rebound and the current
            // row is published without re-querying, and the visibility flag is reset so the next
            // visibility change only re-arms it.
            if (ViewModel.TicketSearchCollection != null && ViewModel.TicketSearchCollection.columns != null && ViewModel.TicketSearchCollection.dt != null)
            {
                dgGridSearch.ItemsSource = ViewModel.TicketSearchCollection.dt.DefaultView;
                dgGridSearch.SelectedIndex = 0;
                Application.Current.Properties["customer_acct"] = ViewModel.TicketSearchCollection.GetColumnByName("acct");
                Application.Current.Properties["orderno"] = ViewModel.TicketSearchCollection.GetColumnByName("orderno");
                Application.Current.Properties["invoice_id"] = ViewModel.TicketSearchCollection.GetColumnByName("id");
               
                firsttimevisibility = false;
            }
            else
            {
                // With no prior results, a fresh collection is created for the INVOICE table keyed
                // on ID; it is filled by the search that Window_Loaded runs.
                ViewModel.TicketSearchCollection = new TableDataAccessSQLServerPage("INVOICE", "ID", null);
               
            }

            // Date-in filtering is the default, and both bounds start at today; Window_Loaded
            // rewrites them as yyyy-MM-dd before the first query.
            DateFilter.IsChecked = true;
            selecteddate = DateTime.Now.ToString().Substring(0,10);
            selecteddateto = DateTime.Now.ToString().Substring(0, 10);
            dpDate.SelectedDate = DateTime.Now;
            dpDateto.SelectedDate = DateTime.Now;

            // Focus goes to the customer box so that typing, or the on-screen keyboard, starts a
            // search straight away.
            tbCustomerSearch.Focus();
            
            return;

        }
        /// <summary>
        /// Refreshes the results each time the page becomes visible, once the flag has been armed;
        /// the first change, and any change while the flag is false, only arms it.
        /// </summary>
        private void YourPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible && firsttimevisibility == true)
            {
                refreshSearch();

            }
            else
            {
                firsttimevisibility = true;
            }
            
            
        }

        private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Pickup");
        }

        /// <summary>
        /// Resizes the grid to the main window height minus 270, or minus 370 when the keyboard
        /// panel is visible; Math.Max keeps the height at zero or more for small windows.
        /// </summary>
        private void OnWindowSizeChanged (object sender, SizeChangedEventArgs e)
        {
            if (Globals.FirstTime == true)
            {
                Globals.FirstTime = false;
            }
            else
            {
                currentHeight = e.NewSize.Height;
                if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
                {
                   
                    dgGridSearch.Height = Math.Max(0.0, Application.Current.MainWindow.Height - 370); 
                }
                else dgGridSearch.Height = Math.Max(0.0, Application.Current.MainWindow.Height - 270);
            }
        }

        /// <summary>
        /// Runs a search from the current inputs and rebinds the grid. Customer text takes priority
        /// over the ticket number, and an empty ticket number with empty customer text lists every
        /// ticket in the store that matches the date and status filters. It then shows or hides the
        /// cards based on whether rows were found, selects the first row and publishes its acct,
        /// orderno and id.
        /// </summary>
        public void refreshSearch()
        {
            if (ViewModel.TicketSearchCollection != null && ViewModel.TicketSearchCollection.dt != null)
            {

                // Clears the "id = -1" filter that the Clear buttons and
                // tbCustomerSearch_TextChanged apply to blank the grid; without this, the new rows
                // would stay hidden.
                ViewModel.TicketSearchCollection.dt.DefaultView.RowFilter = "";
            }
            Card1.Visibility = System.Windows.Visibility.Hidden;
            Card2.Visibility = System.Windows.Visibility.Hidden;
            Card5.Visibility = System.Windows.Visibility.Hidden;
            Card5Card.Visibility = System.Windows.Visibility.Hidden;
            Card4Card.Visibility = System.Windows.Visibility.Hidden;
            // Only the first character is tested, so entered text starting with a digit is
            // remembered as the last account search and anything else as the last name search.
            string strtemp = tbCustomerSearch.Text.ToString();
            if (strtemp.Length > 0)
            {
                strtemp = strtemp.Substring(0, 1);
            }

            if (Utility.IsDigit(strtemp))
            {
                Application.Current.Properties["lastsearchacct"] = tbCustomerSearch.Text.ToString();
            }
            else
            {
                Application.Current.Properties["lastsearchname"] = tbCustomerSearch.Text.ToString();
            }
            string searchtype = "";

            // A leading digit switches the LIKE match from the NAME column to ORDERNO; e.g. "12"
            // searches order numbers and "Sm" searches names.
            if (tbCustomerSearch.Text != "" && Utility.IsDigit(tbCustomerSearch.Text.Substring(0, 1)))
            {
                searchtype = "ORDERNO";
            } else searchtype = "NAME";

            // Single quotes are doubled because the values are concatenated into SQL string
            // literals.
            string searchtext = tbCustomerSearch.Text.Replace("'", "''");
            string ticketnotext = tbTicketNoSearch.Text.Replace("'", "''");

            // The selected status item's Tag overrides Status; with no selection, the previous or
            // default list is kept.
            ComboBoxItem selectedItem = cbStatus.SelectedItem as ComboBoxItem;
            if (selectedItem != null)
            {
                Status = selectedItem.Tag.ToString();
            }
            // Rewraps each code in tildes; e.g. "I,R" becomes "~I~,~R~". Existing tildes are
            // stripped first, so running it again on the stored value gives the same result rather
            // than doubling the tildes.
            Status = "~" + Status.Replace("~", "").Replace(",", "~,~") + "~";

            if (tbCustomerSearch.Text.Length > 0 )
            {
                // Customer-text searches use a contains match within the date-in range, or within
                // the date-out range when DateOutFilter is checked, and fall back to a starts-with
                // match (no leading %) with no date limit when neither filter is checked.
                if (DateFilter.IsChecked == true)
                {
                   
                    ViewModel.TicketSearchCollection.LoadDataTableFromSQL("SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL ,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT WHERE I." + searchtype + " like '%" + searchtext +
                    "%' AND  cast(I.datein as date)   >= '" + selecteddate + "' AND cast(I.datein as date)   <= '" + selecteddateto + "'" +
                    " AND I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" + Status + ") ORDER BY I.ORDERNO");
                }
                else
                {
                    if (DateOutFilter.IsChecked == true)
                    {
                        ViewModel.TicketSearchCollection.LoadDataTableFromSQL("SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL ,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT WHERE I." + searchtype + " like '%" + searchtext +
                    "%' AND  cast(I.dateout as date)   >= '" + selecteddate + "' AND cast(I.dateout as date)   <= '" + selecteddateto + "'" +
                    " AND I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" +Status + ") ORDER BY I.ORDERNO");
                    }
                    else
                    {
                        ViewModel.TicketSearchCollection.LoadDataTableFromSQL("SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT " +
                    " WHERE  I." + searchtype + "  like '" + searchtext +
                    "%' AND I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" + Status + ") ORDER BY I.ORDERNO");
                    }
                }
            }
            else if (tbTicketNoSearch.Text.Length > 0)
            {
                // A ticket-number search matches ORDERNO exactly and ignores both date filters.
                ViewModel.TicketSearchCollection.LoadDataTableFromSQL(
                    "SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT" +
                    " WHERE  I.ORDERNO =  '" + ticketnotext + "' AND I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" + Status
                    + ") ORDER BY I.ORDERNO");
            }
            else
            {
                // With no search text, the date-in or date-out range alone selects tickets; with
                // neither filter checked, every ticket for the store in the status list is
                // returned.
                if (DateFilter.IsChecked == true)
                {
                    ViewModel.TicketSearchCollection.LoadDataTableFromSQL("SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT" +
                    " WHERE cast(I.datein as date)   >= '" + selecteddate + "' AND cast(I.datein as date)   <= '" + selecteddateto + "'" +
                    " AND I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" + Status + ") ORDER BY I.ORDERNO");
                }
                else
                {
                    if (DateOutFilter.IsChecked == true)
                    {
                        ViewModel.TicketSearchCollection.LoadDataTableFromSQL("SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT " +
                    " WHERE cast(I.dateout as date)   >= '" + selecteddate + "' AND cast(I.dateout as date)   <= '" + selecteddateto + "'" +
                    " AND I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" + Status + ") ORDER BY I.ORDERNO");
                    }
                    else
                    {
                        ViewModel.TicketSearchCollection.LoadDataTableFromSQL("SELECT I.ID,I.ORDERNO,I.STORE,I.NAME,I.ACCT,I.ROUTE,CONVERT(VARCHAR, I.DATEIN, 101) AS DATEIN ,CONVERT(VARCHAR, I.DATEOUT, 101)   AS DATEOUT," +
                    "I.QTY,I.AMT,I.AMTPAID,I.AMT-I.AMTPAID  AS DUE,I.STATUS,I.LOCATION, I.TAX, I.ENVFEE,I.CLASS,I.COUPONAMOUNT,COALESCE(C.NAME ,'')  AS CUSTNAME,C.CLHOTEL,C.TICKETNAME" +
                    " FROM INVOICE I INNER JOIN CUSTOMER C  ON C.STORE = I.STORE AND C.ACCT = I.ACCT" +
                    " WHERE I.STORE = " + Globals.StoreNo + " AND I.STATUS IN (" + Status + ") ORDER BY I.ORDERNO");
                    }
                }
            }
            // The "No Records Found" message is shown only when the search came from the Search
            // button; other empty results hide the cards silently.
            if (ViewModel.TicketSearchCollection.FoundRows() == false && blnGiveMessage == true)
            {
                Card1.Visibility = System.Windows.Visibility.Hidden;
                Card2.Visibility = System.Windows.Visibility.Hidden;
                Card5.Visibility = System.Windows.Visibility.Hidden;
                Card5Card.Visibility = System.Windows.Visibility.Hidden;
                Card4Card.Visibility = System.Windows.Visibility.Hidden;
                Utility.ShowMessage("No Records Found");                
            }
            else
            if (ViewModel.TicketSearchCollection.FoundRows() == false )
            {
                Card1.Visibility = System.Windows.Visibility.Hidden;
                Card2.Visibility = System.Windows.Visibility.Hidden;
                Card5.Visibility = System.Windows.Visibility.Hidden;
                Card5Card.Visibility = System.Windows.Visibility.Hidden;
                Card4Card.Visibility = System.Windows.Visibility.Hidden;
            }
            else
                if (ViewModel.TicketSearchCollection.FoundRows() == true)
            {
                Card1.Visibility = System.Windows.Visibility.Visible;
                Card2.Visibility = System.Windows.Visibility.Visible;
                Card5.Visibility = System.Windows.Visibility.Visible;
                Card5Card.Visibility = System.Windows.Visibility.Visible;
                Card4Card.Visibility = System.Windows.Visibility.Visible;
                
            }
            // The grid is rebound even when nothing was found, so old rows never stay on screen,
            // and the first row is selected before its values are published.
            dgGridSearch.ItemsSource = ViewModel.TicketSearchCollection.dt.DefaultView;
            dgGridSearch.SelectedIndex = 0;
            Application.Current.Properties["customer_acct"] = ViewModel.TicketSearchCollection.GetColumnByName("acct");
            Application.Current.Properties["orderno"] = ViewModel.TicketSearchCollection.GetColumnByName("orderno");
            Application.Current.Properties["invoice_id"] = ViewModel.TicketSearchCollection.GetColumnByName("id");
        }

        /// <summary>
        /// Left-button drags on the page move the main window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove();
            
        }

        /// <summary>
        /// Publishes the selected row's keys for the card buttons. The keys are blanked first, so
        /// an invalid or empty selection leaves no stale ticket behind.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Application.Current.Properties["customer_acct"] = "";
            Application.Current.Properties["invoice_id"] = "";
            Application.Current.Properties["orderno"] = "";
            if (dgGridSearch.Columns.Count > 0 && dgGridSearch.SelectedCells.Count > 0)
            {
                DataGridCellInfo cellInfo = dgGridSearch.SelectedCells[0];
                if (cellInfo.IsValid == true)
                {
                    // ItemArray positions follow the SELECT column order in refreshSearch: 0 is
                    // ID, 1 is ORDERNO and 4 is ACCT; reordering those columns would change what
                    // is published here.
                    string strid = ((DataRowView)cellInfo.Item).Row.ItemArray[0].ToString();
                    string strcolumn = ((DataRowView)cellInfo.Item).Row.ItemArray[4].ToString();

                    Application.Current.Properties["invoice_id"] = strid;
                    Application.Current.Properties["customer_acct"] = strcolumn;
                    Application.Current.Properties["orderno"] = ((DataRowView)cellInfo.Item).Row.ItemArray[1].ToString(); ;

                    // Keeps the collection's current record in step with the grid, so
                    // GetColumnByName calls in the print handlers read the selected ticket.
                    ViewModel.TicketSearchCollection.SetCurrentRecord(dgGridSearch.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// The flag is raised only around this call, so only this button reports an empty result.
        /// </summary>
        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
           
            blnGiveMessage = true;
            refreshSearch();
             blnGiveMessage = false;
        }

        /// <summary>
        /// When the customer box drops to or starts from a single character, the cards are hidden
        /// and the "id = -1" row filter blanks the grid, so results from the previous query are not
        /// shown against new text.
        /// </summary>
        private void tbCustomerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbCustomerSearch.Text.Length == 1 && ViewModel.TicketSearchCollection.dt != null)
            {
                Card1.Visibility = System.Windows.Visibility.Hidden;
                Card2.Visibility = System.Windows.Visibility.Hidden;

                Card5.Visibility = System.Windows.Visibility.Hidden;

                Card5Card.Visibility = System.Windows.Visibility.Hidden;
                Card4Card.Visibility = System.Windows.Visibility.Hidden;
                if (ViewModel.TicketSearchCollection.dt != null)
                {
                    ViewModel.TicketSearchCollection.dt.DefaultView.RowFilter = "id = -1";
                    dgGridSearch.ItemsSource = ViewModel.TicketSearchCollection.dt.DefaultView;
                }
            }

        }

        /// <summary>
        /// Toggles the on-screen keyboard, stores the choice in Globals.Keyboard for later page
        /// instances, and gives the grid back or takes away the 100 pixels the panel needs.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                KeyboardGrid.Visibility = System.Windows.Visibility.Hidden;
                Globals.Keyboard = false;
                dgGridSearch.Height = Math.Max(0.0, Application.Current.MainWindow.Height - 270);
            }
            else
            {
                KeyboardGrid.Visibility = System.Windows.Visibility.Visible;
                Globals.Keyboard = true;
                dgGridSearch.Height = Math.Max(0.0, Application.Current.MainWindow.Height - 370);
            }
            tbCustomerSearch.Focus();
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Appends the text of a keyboard key to the customer box; the key is a Border whose child
        /// Label holds the character, and other senders are ignored.
        /// </summary>
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border clickedBorder)
        {
                // Determine which Label was clicked
                if (clickedBorder.Child is Label clickedLabel)
                {
                    tbCustomerSearch.Text = tbCustomerSearch.Text + ((Label)clickedLabel).Content.ToString();
                }
            }
        }
        /// <summary>
        /// Backspace for the on-screen keyboard: it removes the last character and does nothing on
        /// empty text.
        /// </summary>
        private void deletebuttontosearch(object sender, MouseButtonEventArgs e)
        {
            if (tbCustomerSearch.Text.Length > 0)
            {
            tbCustomerSearch.Text = tbCustomerSearch.Text.Substring(0, tbCustomerSearch.Text.Length - 1);
            }
        }

        /// <summary>
        /// Clears the customer search by hiding the cards and blanking the grid through the "id =
        /// -1" row filter rather than reloading, so no query runs until the next search.
        /// </summary>
        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            Card1.Visibility = System.Windows.Visibility.Hidden;
            Card2.Visibility = System.Windows.Visibility.Hidden;
            Card5.Visibility = System.Windows.Visibility.Hidden;
            Card5Card.Visibility = System.Windows.Visibility.Hidden;
            Card4Card.Visibility = System.Windows.Visibility.Hidden;
            if (ViewModel.TicketSearchCollection.dt != null)
            {
                ViewModel.TicketSearchCollection.dt.DefaultView.RowFilter = "id = -1";
                dgGridSearch.ItemsSource = ViewModel.TicketSearchCollection.dt.DefaultView;
            }
            tbCustomerSearch.Text = "";
            tbCustomerSearch.Focus();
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
        /// Navigates to the customer page only when the last search found rows and a customer
        /// account has been published; otherwise it prompts for a selection.
        /// </summary>
        private void Card4Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.TicketSearchCollection.FoundRows() == false)
            {
                return;
            }
            if (Application.Current.Properties["customer_acct"] != "")
            {
                ViewModel.OnCardClick("Customer");
            }
            else Utility.ShowMessage("You need to Select a Customer First");
        }

        private void Card3Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.TicketSearchCollection.FoundRows() == false)
            {
                return;
            }
            ViewModel.OnCardClick("TicketHistorySearch");
        }

        /// <summary>
        /// Opens the selected ticket for editing; EditTicket and the default class are set before
        /// navigating, so the ticket page can read them on arrival.
        /// </summary>
        private void Card1Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.TicketSearchCollection.FoundRows() == true)
            {
                Globals.EditTicket = true;
                Application.Current.Properties["class"] = Globals.DefaultClass;
                ViewModel.OnCardClick("Ticket");
            }
        }

        /// <summary>
        /// Prints the selected ticket with a format chosen in priority order: status Q takes the
        /// quick format, then a CLHOTEL customer the hotel format, then a route other than empty or
        /// "0" the delivery format, and otherwise Globals.TicketName. For each special format, a
        /// non-empty value under the TICKETS section of the ini file replaces the built-in file
        /// name.
        /// </summary>
        private void Card2Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.TicketSearchCollection.FoundRows() == false)
            {
                return;
            }
            string ticketformatname = Globals.TicketName;
            if (ViewModel.TicketSearchCollection.GetColumnByName("STATUS") == "Q")
            {
                ticketformatname = "TicketQuick.xml";
                IniFile ini1 = new IniFile("c:\\\\follow2\\follow2.ini");
                if (ini1.GetValue("TICKETS", "TICKETQUICK", "") != "")
                {
                    ticketformatname = ini1.GetValue("TICKETS", "TICKETQUICK", "");
                }
            }
            else if (ViewModel.TicketSearchCollection.GetColumnBooleanByName("CLHOTEL") == true)
            {
                ticketformatname = "TicketHotel.xml";
                IniFile ini1 = new IniFile("c:\\\\follow2\\follow2.ini");
                if (ini1.GetValue("TICKETS", "TICKETHOTEL", "") != "")
                {
                    ticketformatname = ini1.GetValue("TICKETS", "TICKETHOTEL", "");
                }
            }
            else if (ViewModel.TicketSearchCollection.GetColumnByName("ROUTE") != "" && ViewModel.TicketSearchCollection.GetColumnByName("ROUTE") != "0")
            {
                ticketformatname = "TicketDelivery.xml";
                IniFile ini1 = new IniFile("c:\\\\follow2\\follow2.ini");
                if (ini1.GetValue("TICKETS", "TICKETDELIVERY", "") != "")
                {
                    ticketformatname = ini1.GetValue("TICKETS", "TICKETDELIVERY", "");
                }
            }
            // The order number comes from the shared properties set on selection, not from the
            // collection's current record.
            Utility.PrintDateRangeTicketByDate1Copy(ticketformatname, true, false, Application.Current.Properties["orderno"].ToString(), false, "");

            // The confirmation text depends on whether printing goes through the cash drawer
            // server.
            if (Globals.UseCashdrawerServer)
                Utility.ShowAlert("Ticket Sent to Print Server");
            else
                Utility.ShowAlert("Ticket Sent to Printer");
        }

        /// <summary>
        /// Stores both picker dates as yyyy-MM-dd only when both have a value; the search is not
        /// rerun here, so the new range applies to the next refreshSearch.
        /// </summary>
        private void dpDate_Click(object sender, SelectionChangedEventArgs e)
        {
            if (dpDate.SelectedDate.HasValue && dpDateto.SelectedDate.HasValue)
            {
                selecteddate = dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
                selecteddateto = dpDateto.SelectedDate.Value.ToString("yyyy-MM-dd");
                
            }
        }

        /// <summary>
        /// Same blanking as Button_ClickClear, but it empties and focuses the ticket-number box
        /// instead.
        /// </summary>
        private void Button_ClickClearTicket(object sender, RoutedEventArgs e)
        {
            Card1.Visibility = System.Windows.Visibility.Hidden;
            Card2.Visibility = System.Windows.Visibility.Hidden;
            Card5.Visibility = System.Windows.Visibility.Hidden;
            Card5Card.Visibility = System.Windows.Visibility.Hidden;
            Card4Card.Visibility = System.Windows.Visibility.Hidden;
            if (ViewModel.TicketSearchCollection.dt != null)
            {
                ViewModel.TicketSearchCollection.dt.DefaultView.RowFilter = "id = -1";
                dgGridSearch.ItemsSource = ViewModel.TicketSearchCollection.dt.DefaultView;
            }
            tbTicketNoSearch.Text = "";
            tbTicketNoSearch.Focus();
        }

        /// <summary>
        /// The pickers are set to today in the constructor, so .Value is present here; the initial
        /// load therefore lists today's date-in tickets for the current status list.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            selecteddate = dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
            selecteddateto = dpDateto.SelectedDate.Value.ToString("yyyy-MM-dd");
            refreshSearch();

        }

        private void Button_ClickReports(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Report");
        }

        /// <summary>
        /// Stores the chosen status Tag and reruns the search. The null check on the grid skips
        /// selection changes raised while the XAML is still loading, before the grid field exists.
        /// </summary>
        private void SelectStatus(object sender, SelectionChangedEventArgs e)
        {
            if (dgGridSearch != null)
            {
                string typeStr = "I";
                ComboBox cb = sender as ComboBox;
                if (cb != null)
                {
                    ComboBoxItem selectedItem = cb.SelectedItem as ComboBoxItem;
                    if (selectedItem == null)
                    {
                        return;
                    }
                  
                    typeStr = selectedItem.Tag.ToString();
                    Status = typeStr;

                }
                if (ViewModel.TicketSearchCollection != null)
                {
                    refreshSearch();
                }
            }
         }

        /// <summary>
        /// Uses the same format priority as Card2Button_Click, but a non-empty TICKETNAME on the
        /// customer row overrides all of them. It then calls PrintDateRangeTicketByDate instead of
        /// the 1Copy variant, with its first flag false and no confirmation alert.
        /// </summary>
        private void Card5Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.TicketSearchCollection.FoundRows() == false)
            {
                return;
            }
            string ticketformatname = Globals.TicketName;
            if (ViewModel.TicketSearchCollection.GetColumnByName("STATUS") == "Q" )
            {
                ticketformatname = "TicketQuick.xml";
                IniFile ini1 = new IniFile("c:\\\\follow2\\follow2.ini");
                if (ini1.GetValue("TICKETS", "TICKETQUICK", "") != "")
                {
                    ticketformatname = ini1.GetValue("TICKETS", "TICKETQUICK", "");
                }
            }
            else if (ViewModel.TicketSearchCollection.GetColumnBooleanByName("CLHOTEL") == true)
            {
                ticketformatname = "TicketHotel.xml";
                IniFile ini1 = new IniFile("c:\\\\follow2\\follow2.ini");
                if (ini1.GetValue("TICKETS", "TICKETHOTEL", "") != "")
                {
                    ticketformatname = ini1.GetValue("TICKETS", "TICKETHOTEL", "");
                }
            }
            else if (ViewModel.TicketSearchCollection.GetColumnByName("ROUTE") != "" && ViewModel.TicketSearchCollection.GetColumnByName("ROUTE") != "0")
            {
                ticketformatname = "TicketDelivery.xml";
                IniFile ini1 = new IniFile("c:\\\\follow2\\follow2.ini");
                if (ini1.GetValue("TICKETS", "TICKETDELIVERY", "") != "")
                {
                    ticketformatname = ini1.GetValue("TICKETS", "TICKETDELIVERY", "");
                }
            }
            if (ViewModel.TicketSearchCollection.GetColumnByName("TICKETNAME") != "")
            {
                ticketformatname = ViewModel.TicketSearchCollection.GetColumnByName("TICKETNAME");
            }
            Utility.PrintDateRangeTicketByDate(ticketformatname, false, false, Application.Current.Properties["orderno"].ToString(), false, "");
        }

        /// <summary>
        /// Only managers get the confirmation prompt. The change is logged through
        /// TransactionChanges before the DELETE runs, while the shared id, account and order number
        /// still describe the selected ticket.
        /// </summary>
        private void Button_ClickDelete(object sender, RoutedEventArgs e)
        {
            if (!Globals.EnableManager)
            {
                Utility.ShowMessage("Only Managers can Delete Record!");
            }
            else
            {
                System.Windows.MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Delete the Selected Ticket?");
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    string id = Application.Current.Properties["invoice_id"].ToString();
                    ViewModel.TransactionChanges("Invoice Record Deleted", Application.Current.Properties["customer_acct"].ToString(), Application.Current.Properties["orderno"].ToString(), "TICKET DELETED");

                    // The delete is limited to both the invoice id and the current store, and the
                    // id has its quotes doubled for the literal.
                    string strSQL = "DELETE FROM INVOICE WHERE ID = '" + id.Replace("'", "''") + "' and STORE = '" + Globals.StoreNo + "'";
                    ViewModel.TicketSearchCollection.ExecuteNonQuery(strSQL);

                    // The notification email goes out only when a managers' address is configured.
                    if (Globals.ManagersEmail != "")
                    {
                        string strMessage = "Ticket Deleted: " + Application.Current.Properties["customer_acct"].ToString() + " Ticket #: " + Application.Current.Properties["orderno"].ToString() ;
                        Utility.SendEmailTwilio(Globals.ManagersEmail, "Customer Ticket Deleted - " + Globals.StoreName, strMessage, false, "", "");
                    }

                    // Re-querying removes the deleted row from the grid and republishes the new
                    // first row's keys.
                    refreshSearch();
                }
            }
        }

        private void Button_ClickMenu(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Overview");
        }

    }
}
