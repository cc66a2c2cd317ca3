/*
 * Shows a searchable grid of the current store's hotel customers, loaded through the view model's
 * hotelCustomerCollection, and hands card button clicks to the view model by name. The constructor
 * sizes the grid from Globals.Keyboard, binds an already loaded table or creates a new collection,
 * and subscribes to size and visibility changes. refreshSearch builds one of three queries from
 * the search box text and rebinds the grid. It runs from the search button and each time the page
 * becomes visible again after its first showing. Selecting a row writes its ID and ACCT values
 * into Application.Current.Properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Appearance;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Controls;
using System.Data;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for HotelSearchPage.xaml
    /// </summary>
    public partial class HotelSearchPage : INavigableView<DashboardViewModel>
    {

        public DashboardViewModel ViewModel
        {
            get;
        }


        private double currentHeight = 0;

        private ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;

        public static string Status = "";

        /// <summary>
        /// Static, so each new page instance overwrites it with its own SyncStatus label.
        /// </summary>
        private static Label statusLabel;
        /// <summary>
        /// Static, so it is shared by all instances: the first visibility event only sets it, and
        /// after that every instance refreshes each time it is shown, including on its own first
        /// showing.
        /// </summary>
        private static bool firsttimevisibility = false;
   
        public HotelSearchPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "HotelSearchPage";
            ViewModel = viewModel;
            Background = Globals.PageBackgroundBrush;
            // Makes OnWindowSizeChanged ignore the next size change, so the heights set below are
            // not replaced at once.
            Globals.FirstTime = true;

            InitializeComponent();
            KeyboardGrid.Visibility = Visibility.Collapsed;

            this.SizeChanged += OnWindowSizeChanged;

            if (Globals.Keyboard == false)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                // A 900-high main window gives a 530-high grid here, or 430 with the keyboard
                // shown.
                dgCustomerSearch.Height = (System.Windows.Application.Current.MainWindow.Height) - 370;
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                dgCustomerSearch.Height = (System.Windows.Application.Current.MainWindow.Height) - 470;
            }

            statusLabel = SyncStatus;


      

            UserName.Text = Globals.UserName;

            StoreName.Text = "Hotel Manager";
       
                Location.Text =  Globals.StoreName+" ("+ Globals.StoreNo+")";
            

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(YourPage_IsVisibleChanged);

            // The existing table is reused only when the collection, its columns and dt all exist.
            // Otherwise a new collection is created for CUSTOMER keyed on ID, and the grid stays
            // unbound until refreshSearch runs.
            if ((ViewModel.hotelCustomerCollection != null && ViewModel.hotelCustomerCollection.columns != null) && ViewModel.hotelCustomerCollection.dt!=null)
            {
                dgCustomerSearch.ItemsSource = ViewModel.hotelCustomerCollection.dt.DefaultView;
                dgCustomerSearch.SelectedIndex = 0;
            }
            else
            {
                ViewModel.hotelCustomerCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
            }


            tbCustomerSearch.Focus();
        }
        /// <summary>
        /// Skips the first visibility event of the process and reloads the results on later
        /// showings, so returning to this page shows current data.
        /// </summary>
        private void YourPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible && firsttimevisibility)
            {
                refreshSearch();
            }
            else firsttimevisibility = true;
        }
        private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Pickup");
        }

        /// <summary>
        /// Recomputes the grid height from the page's new height, except for the one change skipped
        /// after construction.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        { 
            if (Globals.FirstTime==false)
            {
                // A new height of 800 gives a 430-high grid with the keyboard visible and 530
                // without it.
                currentHeight = e.NewSize.Height; // Capture the current height dynamically

                if (KeyboardGrid.Visibility == Visibility.Visible)
                {
                    dgCustomerSearch.Height = currentHeight - 370;

                }
                else { dgCustomerSearch.Height = currentHeight - 270; }
            }
            else
            {
                Globals.FirstTime = false;
            }
        
        }
        /// <summary>
        /// Queries hotel customers (CLHOTEL = 1) of Globals.StoreNo, sorted by name, then rebinds
        /// the grid to the reloaded table.
        /// </summary>
        public void refreshSearch()
        {
            string search = "";
            // Doubles single quotes so the text stays inside the SQL string literal, e.g. O'Brien
            // becomes O''Brien.
            string searchText = tbCustomerSearch.Text.Replace("'", "''");
            // A leading digit searches the ACCT column, and anything else searches NAME. For
            // example, "12" matches accounts like '12%' and "Sm" matches names like 'Sm%'. Empty
            // text picks NAME, but the filter is not used in that case.
            if (tbCustomerSearch.Text != "" && Utility.IsDigit(tbCustomerSearch.Text.Substring(0, 1)))
            {
                search = "ACCT";
            }
            else
            {
                search = "NAME";
            }

            if (tbCustomerSearch.Text.Length > 0)
            {
                // IsChecked is nullable, so an indeterminate box counts as unchecked and falls
                // through to the starts-with match.
                if (WildSearch.IsChecked == true)//contains
                {
                    ViewModel.hotelCustomerCollection.LoadDataTableFromSQL(
         "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL FROM CUSTOMER WHERE CLHOTEL = 1 AND " + search + " like '%" + searchText + "%' AND STORE = " + Globals.StoreNo + " order by name");

                }
                else //starts with
                {
                    ViewModel.hotelCustomerCollection.LoadDataTableFromSQL(
         "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP ,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL   FROM CUSTOMER WHERE CLHOTEL = 1 AND  " + search + "  like '" + searchText + "%' AND STORE = " + Globals.StoreNo + " order by name");
                }

            }
            else
            {
                // With an empty box, every hotel customer of the store is listed.
                ViewModel.hotelCustomerCollection.LoadDataTableFromSQL(
               "SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL  FROM CUSTOMER WHERE CLHOTEL = 1 AND STORE = " + Globals.StoreNo + " order by name");


            }


            // Selecting the first row raises SelectionChanged, which stores that row's ID and ACCT
            // values and shows the pickup card.
            dgCustomerSearch.ItemsSource = ViewModel.hotelCustomerCollection.dt.DefaultView;
            dgCustomerSearch.SelectedIndex = 0;
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                System.Windows.Application.Current.MainWindow.DragMove();
        }

       

        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (dgCustomerSearch.Columns.Count > 0)
            {
                // A default DataGridCellInfo is not valid, so having no selection leads to the
                // clearing branch below.
                DataGridCellInfo cell2 = dgCustomerSearch.SelectedCells.Count > 0
                    ? dgCustomerSearch.SelectedCells[0]
                    : new DataGridCellInfo();
       
                if (cell2.IsValid == true)
                {
                   // Indexes 0 and 3 rely on the SELECT column order, where ID comes first and
                   // ACCT fourth. A change to that order would store the wrong values.
                   var cust_id = ((System.Data.DataRowView)cell2.Item).Row.ItemArray[0].ToString();
                    var cust_acct = ((System.Data.DataRowView)cell2.Item).Row.ItemArray[3].ToString();
                    System.Windows.Application.Current.Properties["customer_id"] = cust_id;
                    System.Windows.Application.Current.Properties["customer_acct"] = cust_acct;
                    PickupCard.Visibility = Visibility.Visible;
               
                }
                else
                {
                    // Also clears account_id, so no account value is left over from an earlier
                    // selection.
                    System.Windows.Application.Current.Properties["customer_acct"] = "";
                    System.Windows.Application.Current.Properties["customer_id"] = "";
                    System.Windows.Application.Current.Properties["account_id"] = "";
                    PickupCard.Visibility = Visibility.Hidden;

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
        /// Toggles the on-screen keyboard, saves the choice in Globals.Keyboard for the next page
        /// construction, and resizes the grid from the main window height.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                Globals.Keyboard = false;
                dgCustomerSearch.Height = (System.Windows.Application.Current.MainWindow.Height) - 270;
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                Globals.Keyboard = true;
                dgCustomerSearch.Height = (System.Windows.Application.Current.MainWindow.Height) - 370;
            }

            // Returns focus to the search box, which the button click would otherwise keep.
            tbCustomerSearch.Focus();
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
         
        }
        /// <summary>
        /// Each keyboard key is a Border holding a Label. The label's content is appended to the
        /// search box, and other senders are ignored.
        /// </summary>
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {

            if (sender is System.Windows.Controls.Border border)
            {
                if (border != null && border.Child is Label textBlock)
                {
                    tbCustomerSearch.Text = tbCustomerSearch.Text + textBlock.Content.ToString();
                }
            }
        }
        /// <summary>
        /// Acts as backspace, and an empty box stays unchanged.
        /// </summary>
        private void deletebuttontosearch(object sender, MouseButtonEventArgs e)
        {
            if (tbCustomerSearch.Text.Length > 0)
                tbCustomerSearch.Text = tbCustomerSearch.Text.Substring(0, tbCustomerSearch.Text.Length - 1);
        }

        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            // Clearing only empties the box. The grid keeps its rows until the next search.
            tbCustomerSearch.Text = "";
            tbCustomerSearch.Focus();
        }

        private void CustomerEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Customer");
        }

        private void AccountEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("HotelEdit");
        }

        private void Statement_Click(object sender, RoutedEventArgs e)
        {
            // Prints the statement report from its definition file, passing false as the second
            // argument.
            Utility.PrintDateRangeReportByDate(
                "ARStatement.xml",
                false);
        }

        private void InvoiceButton_Click(object sender, RoutedEventArgs e)
        {
  
            Utility.PrintDateRangeReportByDate(
                "ARInvoice.xml",
                false);
        }

    }
}
