/*
 * A WPF page for finding delivery route rows in the HOTELRTE table for the current store and
 * handing the chosen row on to other pages. The constructor fills the header, sizes the grid for
 * the on-screen keyboard state, and reuses the view model's data table if one is already loaded.
 * refreshSearch builds a SQL query from the search box and rebinds the grid. Selecting a row
 * writes its ID and ROUTE to Application.Current.Properties, and the card buttons then pass a page
 * name to ViewModel.OnCardClick. Static fields and Globals carry state from one page instance to
 * the next.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.ViewModels.Windows;
using Wpf.Ui.Appearance;
using Newtonsoft.Json;
using System.Windows.Ink;
using System.Numerics;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for DeliverySearchPage.xaml
    /// </summary>
    public partial class DeliverySearchPage : Page ,INavigableView<DashboardViewModel>
    {
        public static string Status = "";
        /// <summary>
        /// Static, so it holds the SyncStatus label of the most recently constructed page instance.
        /// </summary>
        private static Label statusLabel;
        /// <summary>
        /// Static flag that lets the first visibility change go by without a search; once set, it
        /// stays true for every later instance too.
        /// </summary>
        private static bool firsttimevisibility = false;
        public DashboardViewModel ViewModel
        {
            get;
        }
        /// <summary>
        /// The page height last seen by OnWindowSizeChanged.
        /// </summary>
        double currentHeight = 0;

        private ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;

        public DeliverySearchPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "DeliverySearchPage";
            this.Background = Globals.PageBackgroundBrush;

            ViewModel = viewModel;

            // Clears any route chosen on an earlier visit, so card actions see no route until a
            // row is selected.
            Application.Current.Properties["route"] = "";
            // Makes OnWindowSizeChanged ignore the first size change after construction.
            Globals.FirstTime = true;

            InitializeComponent();
            KeyboardGrid.Visibility = Visibility.Collapsed;

            this.SizeChanged += OnWindowSizeChanged;

            if (Globals.Keyboard == false)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                // The grid height is the main window height less the space taken by the other
                // controls, clamped at zero. With an 800-high window this gives 430 without the
                // keyboard and 330 with it.
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 470);
            }

            statusLabel = SyncStatus;

            UserName.Text = Globals.UserName;
            StoreName.Text = "Delivery Manager";
            Location.Text = Globals.StoreName + " (" + Globals.StoreNo + ")";
            this.IsVisibleChanged += YourPage_IsVisibleChanged;

            // Reuses a table that is already loaded. Otherwise it creates a new accessor for
            // HOTELRTE keyed by ID, and the grid stays unbound until a search runs.
            if (ViewModel.deliveryCustomerCollection != null && ViewModel.deliveryCustomerCollection.columns != null && ViewModel.deliveryCustomerCollection.dt != null)
            {
                dgCustomerSearch.ItemsSource = ViewModel.deliveryCustomerCollection.dt.DefaultView;
                dgCustomerSearch.SelectedIndex = 0;
            }
            else
            {
                ViewModel.deliveryCustomerCollection = new TableDataAccessSQLServerPage("HOTELRTE", "ID", null);
            }

            tbCustomerSearch.Focus();
        }
        private void YourPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Searches again each time the page becomes visible, except on the first change. The
            // else branch also runs when the page is hidden, which sets the flag.
            if (this.IsVisible == true && firsttimevisibility == true)
            {
                refreshSearch();
            }
            else
                firsttimevisibility = true;
        }

        private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Pickup");
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first size change only clears FirstTime. Later changes size the grid from the
            // new page height: a 700 height gives 330 with the keyboard shown and 430 without it.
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
            else
                Globals.FirstTime = false;
        }

        public void refreshSearch()//FIND CUSTOMER SEARCH INFO
        {
            // Text that Utility.IsDigit accepts is matched against ROUTE; any other text is
            // matched against NAME.
            string search_option = "NAME";
            if (Utility.IsDigit(tbCustomerSearch.Text))
                search_option = "ROUTE";

            // Doubles single quotes so the text can sit inside a SQL string literal, so O'Brien
            // becomes O''Brien.
            string search_text = tbCustomerSearch.Text.Replace("'", "''");

            // The card stays hidden until the row selection that follows the rebind shows it
            // again.
            Card1Card.Visibility = Visibility.Hidden;
            if (tbCustomerSearch.Text.Length > 0)
            {
                // Wild search wraps the text in % for a LIKE substring match; otherwise the match
                // is exact. An empty box lists every row for the store. All three queries sort by
                // ROUTE.
                if (WildSearch.IsChecked == true)
                {
                    ViewModel.deliveryCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION  FROM HOTELRTE WHERE   " + search_option +" like '%"+search_text+"%' AND STORENO = "+Globals.StoreNo+" ORDER BY ROUTE");
                }
                else
                {
                    ViewModel.deliveryCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION   FROM HOTELRTE WHERE   " + search_option + " = '" + search_text + "' AND STORENO = " + Globals.StoreNo + " ORDER BY ROUTE");
                }
            }
            else
            {
                ViewModel.deliveryCustomerCollection.LoadDataTableFromSQL("SELECT ID,STORENO,NAME,ROUTE,AROFF,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,DRIVERNAME,TIMERANGE,DESCRIPTION   FROM HOTELRTE WHERE  STORENO = "+Globals.StoreNo+" ORDER BY ROUTE");
            }

            // Rebinding and selecting the first row raises SelectionChanged, which refreshes the
            // stored route and the card's visibility.
            dgCustomerSearch.ItemsSource = ViewModel.deliveryCustomerCollection.dt.DefaultView;
            dgCustomerSearch.SelectedIndex = 0;
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove();
        }

        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Columns exist only once the grid is bound to a table.
            if (dgCustomerSearch.Columns.Count > 0)
            {
                // A default DataGridCellInfo is not valid, so an empty selection takes the else
                // branch below.
                DataGridCellInfo cell = dgCustomerSearch.SelectedCells.Count > 0 ? dgCustomerSearch.SelectedCells[0] : new DataGridCellInfo();
                if (cell.IsValid == true)
                {
                    // Index 0 is ID and index 3 is ROUTE, following the select-list order in
                    // refreshSearch, so reordering those columns changes what gets stored.
                    string column_value = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[0].ToString();
                    Application.Current.Properties["route_id"] = column_value;
                    Application.Current.Properties["route"] = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[3].ToString();
                }
                else
                {
                    Application.Current.Properties["route_id"] = "";
                    Application.Current.Properties["route"] = "";
                }

                // The card is shown only when the table has rows and a route was stored.
                if (ViewModel.deliveryCustomerCollection.dt.Rows.Count == 0 || Application.Current.Properties["route"] == "")
                {
                    Card1Card.Visibility = Visibility.Hidden;
                }
                else
                {
                    Card1Card.Visibility = Visibility.Visible;
                }
            }
            else
            {
                Card1Card.Visibility = Visibility.Hidden;
                Application.Current.Properties["route_id"] = "";
                Application.Current.Properties["route"] = "";
            }
        }
        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
            refreshSearch();
        }
        private void tbCustomerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            // Persists the choice in Globals.Keyboard, so new page instances start with the same
            // layout. With an 800-high window, hiding the keyboard gives 530 and showing it gives
            // 430.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                Globals.Keyboard = false;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 270);

            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                Globals.Keyboard = true;
                dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);

            }
            // Returns focus to the search box so typing continues there.
            tbCustomerSearch.Focus();
        }
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // Get which button mouse down occurred on and append its label's content
            Border border = sender as Border;
            // Appends the label text of the clicked key border; any other sender or child is
            // ignored.
            if (border != null)
            {
                if (border.Child is Label child)
                    tbCustomerSearch.Text = tbCustomerSearch.Text + child.Content.ToString();
            }
        }

        private void deletebuttontosearch(object sender, MouseButtonEventArgs e)
        {
            // Removes the last character and does nothing when the box is empty.
            if (tbCustomerSearch.Text.Length > 0)
                tbCustomerSearch.Text = tbCustomerSearch.Text.Substring(0, tbCustomerSearch.Text.Length - 1);
        }
        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            // Clearing the box does not rerun the search; the grid keeps its last results.
            tbCustomerSearch.Text = "";
            tbCustomerSearch.Focus();

        }
        private void CustomerEditButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the customer page only when customer_acct or customer_id has been set in
            // Application.Current.Properties. This page sets neither key.
            if (Application.Current.Properties["customer_acct"] != "" || Application.Current.Properties["customer_id"] != "")
            {
                ViewModel.OnCardClick("Customer");
            }
            else
                Utility.ShowMessage("You need to select a Customer First");
        }

        private void AccountEditButton_Click(object sender, RoutedEventArgs e)
        {
            // Each card button passes a fixed page name to OnCardClick, which handles the
            // navigation.
            ViewModel.OnCardClick("AccountEdit");
        }

        private void Card1Button_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("DeliveryEdit");
        }

        private void Card3Button_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Button_ClickEditRoute(object sender, RoutedEventArgs e)
        {
            // The route pages can read the selection from the route and route_id properties set in
            // dgCustomerSearch_SelectionChanged.
            ViewModel.OnCardClick("RouteEdit");

        }

        private void Card2Button_Click(object sender, RoutedEventArgs e)
        {
            // Requests the delivery report page by name.
            ViewModel.OnCardClick("ReportDelivery");
        }


    }

}
