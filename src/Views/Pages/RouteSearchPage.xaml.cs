/*
 * Backs a page that searches route records in the HOTELRTE table for the current store, shows them
 * in a data grid and passes the selected row on to other screens. refreshSearch builds the query
 * from the search box and the WildSearch checkbox, then rebinds the grid. Each selection change
 * copies the row's ID and ROUTE into Application.Current.Properties and the static route field,
 * which the card buttons read before they call ViewModel.OnCardClick. Showing or hiding the
 * on-screen keyboard resizes the grid and is remembered in Globals.Keyboard. A separate button
 * emails a date-range report for each route that has an EMAIL value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Appearance;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages {
    public partial class RouteSearchPage : Page, Wpf.Ui.Controls.INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }

        private double currentHeight = 0;
        static public string Status = "";
        /// <summary>
        /// Static, so it holds the SyncStatus label of the most recently constructed page.
        /// </summary>
        private static Label? statusLabel=null;
        private ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;
        /// <summary>
        /// Static, so once set it stays true for later instances too, and those refresh on their
        /// first visibility change as well.
        /// </summary>
        private static bool firsttimevisibility = false;
        /// <summary>
        /// Mirrors the ROUTE column of the selected grid row, or "" when no row is selected;
        /// Card1Button_Click checks it before opening the editor.
        /// </summary>
        public static string route = "";

        public RouteSearchPage(DashboardViewModel viewModel) {
            Globals.currentwindow = "RouteSearchPage";
            Background = Globals.PageBackgroundBrush;
            ViewModel = viewModel;
            // Clears any route left in the shared properties from an earlier screen, so no stale
            // selection is passed on.
            Application.Current.Properties["route"] = "";
            // OnWindowSizeChanged skips the first size change while this is true and then resets
            // it.
            Globals.FirstTime = true;
            InitializeComponent();
            KeyboardGrid.Visibility = Visibility.Hidden;
            this.SizeChanged += OnWindowSizeChanged;
            if (Globals.Keyboard == false)
            {
                KeyboardGrid.Visibility = Visibility.Hidden;
                // With a main window 800 high, the grid gets 430 here and 330 with the keyboard
                // shown; Math.Max keeps the height from going below 0.
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 470);
            }
            statusLabel = this.SyncStatus;
            this.UserName.Text = Globals.UserName;
            this.StoreName.Text = "Route Manager";
            this.Location.Text = Globals.StoreName + " (" + Globals.StoreNo + ")";
            this.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(this.YourPage_IsVisibleChanged);
            // Reuses data the view model already loaded and shows it at once; otherwise it creates
            // a new collection with no owner, and the grid stays empty until refreshSearch runs.
            if (ViewModel.routeCustomerCollection == null
                || ViewModel.routeCustomerCollection.columns == null
                || ViewModel.routeCustomerCollection.dt == null)
            {
                    ViewModel.routeCustomerCollection = new TableDataAccessSQLServerPage("HOTELRTE", "ID", null);
            }
            else
            {
                dgCustomerSearch.ItemsSource = ViewModel.routeCustomerCollection.dt.DefaultView;
                dgCustomerSearch.SelectedIndex = 0;
            }
            tbCustomerSearch.Focus();
        }
        private void YourPage_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The first visibility change after load only sets the flag; later returns to this
            // page reload the search.
            if (this.IsVisible && firsttimevisibility)
            {
                refreshSearch();
            }
            else
                firsttimevisibility = true;
        }
        private void PickupTicketButton_Click(object sender,RoutedEventArgs e) {
            this.ViewModel.OnCardClick("Pickup");
        }
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!Globals.FirstTime)
            {
                // These offsets differ from the constructor's: a page 900 high gives a grid of 530
                // with the keyboard and 630 without it, and no Math.Max clamp is applied here.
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
            else
                Globals.FirstTime = false;
        }
        /// <summary>
        /// Chooses the column to match: digits search ROUTE exactly, any other text searches NAME
        /// by prefix, or by substring when WildSearch is checked. For example "12" gives ROUTE =
        /// '12', while "Ma" gives NAME like 'Ma%', or '%Ma%' when wild.
        /// </summary>
        public void refreshSearch()
        {
            string searchtype = "NAME";
            if (Utility.IsDigit(tbCustomerSearch.Text))
            {
                searchtype = "ROUTE";
            }
            // Doubles single quotes so they stay inside the SQL string literal: O'Neil becomes
            // O''Neil.
            string searchtext = tbCustomerSearch.Text.Replace("'", "''");
            if (tbCustomerSearch.Text.Length > 0)
            {
                if (searchtype == "ROUTE")
                {
                    ViewModel.routeCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,COMPDISCOUNT,COMPLIMIT,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION   FROM HOTELRTE WHERE   " + searchtype + " = '" + searchtext + "' AND STORENO = " + Globals.StoreNo + " ORDER BY ROUTE");
                }
                else if (WildSearch.IsChecked == true)
                {
                    ViewModel.routeCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,COMPDISCOUNT,COMPLIMIT,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION  FROM HOTELRTE WHERE   " + searchtype + " like '%" + searchtext + "%' AND STORENO = " + Globals.StoreNo + " ORDER BY ROUTE");
                }
                else
                {
                    ViewModel.routeCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,COMPDISCOUNT,COMPLIMIT,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION   FROM HOTELRTE WHERE   " + searchtype + " like '" + searchtext + "%' AND STORENO = " + Globals.StoreNo + " ORDER BY ROUTE");
                }
            }
            else
            {
                // An empty search box loads every route for the store.
                ViewModel.routeCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,COMPDISCOUNT,COMPLIMIT,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION   FROM HOTELRTE WHERE  STORENO = " + Globals.StoreNo + " ORDER BY ROUTE");
            }
            // Rebinds after every load and selects the first row, which raises SelectionChanged
            // and so updates route and the card visibility.
            dgCustomerSearch.ItemsSource = ViewModel.routeCustomerCollection.dt.DefaultView;
            dgCustomerSearch.SelectedIndex = 0;
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove();
        }
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgCustomerSearch.Columns.Count > 0)
            {
                bool hascell = dgCustomerSearch.SelectedCells.Count > 0;
                DataGridCellInfo cell = hascell ? dgCustomerSearch.SelectedCells[0] : default(DataGridCellInfo);
                if (hascell && cell.IsValid)
                {
                    // The indexes rely on the SELECT column order in refreshSearch: 0 is ID and 3
                    // is ROUTE.
                    string id = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[0].ToString();
                    Application.Current.Properties["route_id"] = id;
                    route = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[3].ToString();
                    Application.Current.Properties["route"] = route;
                    // The card is shown only while a valid row is selected, and it is collapsed
                    // again when the selection is lost.
                    Card4Card.Visibility = Visibility.Visible;
                }
                else
                {
                    Application.Current.Properties["route_id"] = "";
                    route = "";
                    Card4Card.Visibility = Visibility.Collapsed;
                }

            }
        }
        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
            refreshSearch();
        }
        private void tbCustomerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        /// <summary>
        /// Toggles the on-screen keyboard and stores the choice in Globals.Keyboard, so the
        /// constructor of the next page uses the matching layout.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Hidden;
                Globals.Keyboard = false;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 270);
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                Globals.Keyboard = true;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);
            }
            tbCustomerSearch.Focus();
        }   
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is Label label)
            {
                // Each on-screen key is a Label, and its Content is appended to the search text.
                this.tbCustomerSearch.Text = this.tbCustomerSearch.Text + label.Content.ToString();
            }
        }     
        private void deletebuttontosearch(object sender, MouseButtonEventArgs e)
        {
            // Acts as backspace: it removes the last character and does nothing when the box is
            // empty.
            if (this.tbCustomerSearch.Text.Length > 0)
                this.tbCustomerSearch.Text = this.tbCustomerSearch.Text.Substring(0, this.tbCustomerSearch.Text.Length - 1);
        }
        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            this.tbCustomerSearch.Text = "";
            tbCustomerSearch.Focus();
        }
        private void CustomerEditButton_Click(object sender,RoutedEventArgs e) {
            ViewModel.OnCardClick("DeliveryEdit");
        }
        private void AccountEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("AccountEdit");
        }
        private void Card1Button_Click(object sender, RoutedEventArgs e) {
            // Opens RouteEdit only when a row is selected; otherwise it clears the shared route
            // and shows an alert.
            if (route != "")
            {
                Application.Current.Properties["route"] = route;
                ViewModel.OnCardClick("RouteEdit");
            }
            else
            {
                Application.Current.Properties["route"] = "";
                Utility.ShowAlert("Please select a route to edit");
            }
        }  
        private void Card3Button_Click(object sender, RoutedEventArgs e) {
        }
        private void DeliveryReportsClick(object sender, RoutedEventArgs e) {
            ViewModel.OnCardClick("ReportDelivery");
        }
        private void HotelEamilButton_Click(object sender,RoutedEventArgs e) {
            PrintDateRange report = new PrintDateRange();
            report.Owner = null;
            report.btnPreview.Visibility = Visibility.Hidden;
            report.ShowDialog();

            // When Globals.WindowStatus is false after the date dialog closes, nothing further
            // runs.
            if (Globals.WindowStatus == false)
                return;
            PleaseWait wait = new PleaseWait();
            wait.Owner = null;
            wait.Show();
            // Reading Result blocks until the user answers, and the answer is compared as the text
            // "false".
            var result = Utility.MessageBoxQuestionAsync("Are you sure you want to run this Report?");
            if (result.Result.ToString().ToLower() == "false")
            {
                wait.Close();
                return;
            }

            TableDataAccessSQLServerPage TicketMasterCollection;
            string sql;
            // Uses its own collection with this page as owner, so the grid's collection and its
            // current rows are left as they are.
            TicketMasterCollection = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
            sql = "SELECT ID, ROUTE, NAME, GUID,EMAIL  FROM HOTELRTE WHERE storeno = " + Globals.StoreNo + " ORDER BY ROUTE";
            TicketMasterCollection.LoadDataTableFromSQL(sql);
            for (int i = 0; i < TicketMasterCollection.dt.Rows.Count; i++)
            {
                TicketMasterCollection.SetCurrentRecord(i);
                // Each row's ROUTE is put into Application.Current.Properties["route"] before the
                // report call. After the loop that property holds the last row's route, not the
                // grid selection.
                Application.Current.Properties["route"] = TicketMasterCollection.GetColumnByName("ROUTE");
                string email = TicketMasterCollection.GetColumnByName("EMAIL");
                // Rows whose EMAIL is null or empty are skipped without sending anything.
                if(email!=null && email != "")
                {
                    Utility.PrintDateRangeReportByDateInEmail("HotelGandLTicketListing.xml", "HotelBillingReportByDateIn.xml", false, true, email);
                }
                
            }
            wait.Close();
            Utility.ShowAlert("Email of Hotel Invoices Completed!");

        }
        private void Button_ClickAdd(object sender, RoutedEventArgs e)
        {
            // Passes "-1" as the route instead of a selected one, then opens the RouteEdit card.
            Application.Current.Properties["route"] = "-1";
            ViewModel.OnCardClick("RouteEdit");
        }
    }
}
