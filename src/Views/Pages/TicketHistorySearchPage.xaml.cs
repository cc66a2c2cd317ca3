/*
 * Shows the invoice history rows for one order and store in a data grid, and sends the page's
 * buttons to other pages through the view model's OnCardClick. The constructor reuses the view
 * model's history table when it is already loaded, or creates a new one, and then always calls
 * refreshSearch, which queries SQL Server again and rebinds the grid. Later refreshes come from
 * the search button and from IsVisibleChanged, which a static flag gates. The grid height follows
 * the window height and gives up 100 more pixels while the on-screen keyboard is shown. A
 * string-to-brush value converter for bindings sits in the same file.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;



namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for TicketHistorySearchPage.xaml
    /// </summary>
    public partial class TicketHistorySearchPage : INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Static, so it is shared by every instance of the page. The constructor clears it only
        /// when it reuses an already loaded table.
        /// </summary>
        private static bool firsttimevisibility = false;
        /// <summary>
        /// The last page height seen by the size handler. Nothing else sets it.
        /// </summary>
        private double currentHeight = 0;

        private static string selecteddate = "";
        private static string selecteddateto = "";

        private static Label statusLabel;

        public static string Status = "";

        public DashboardViewModel ViewModel
        {
            get;
        }

        private Wpf.Ui.Appearance.ApplicationTheme _currentApplicationThemeDash = ApplicationTheme.Unknown;

        public TicketHistorySearchPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "TicketHistorySearchPage";
            ViewModel = viewModel;
            this.Background = Globals.PageBackgroundBrush;
            // Set so that OnWindowSizeChanged ignores the first size change after construction.
            Globals.FirstTime = true;
            InitializeComponent();

            KeyboardGrid.Visibility = Visibility.Hidden;

            SizeChanged += OnWindowSizeChanged;
                // The on-screen keyboard stays hidden: this page has no box for its keys to type into.
                KeyboardGrid.Visibility = Visibility.Hidden;
                dgGridSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);

            IsVisibleChanged += YourPage_IsVisibleChanged;
            // Counts as loaded only when the collection, its columns and its DataTable all exist.
            // Only then is the grid bound and the first row selected before the refresh.
            if (ViewModel.dataCollectionInvoiceHistory != null && ViewModel.dataCollectionInvoiceHistory.columns != null && ViewModel.dataCollectionInvoiceHistory.dt != null)
            {
                dgGridSearch.ItemsSource = ViewModel.dataCollectionInvoiceHistory.dt.DefaultView;
                // Select the first row
                dgGridSearch.SelectedIndex = 0;
                firsttimevisibility = false;
            }
            else
            {
                // Creates a fresh access object for INVOICEHISTORY keyed on ID. The refreshSearch
                // call below fills it.
                ViewModel.dataCollectionInvoiceHistory = new TableDataAccessSQLServerPage("INVOICEHISTORY", "ID", null);
            }
            refreshSearch();
        }

        /// <summary>
        /// Refreshes only when the page becomes visible while the static flag is set. Any other
        /// change, including becoming hidden or the first call after the flag was cleared, just
        /// sets the flag. So when a loaded table was reused, the first show does not repeat the
        /// constructor's query, but every later show queries again.
        /// </summary>
        private void YourPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Check if the page is now visible
            if (IsVisible && firsttimevisibility)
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

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first call after the constructor only clears Globals.FirstTime. After that the
            // grid gets the page's new height minus 370 with the keyboard visible, or minus 270
            // without it. For a height of 1000 that gives 630 or 730.
            if (!Globals.FirstTime)
            {
                currentHeight = e.NewSize.Height;
                if (KeyboardGrid.Visibility == Visibility.Visible)
                {
                    dgGridSearch.Height = currentHeight - 370;
                }
                else
                {
                    dgGridSearch.Height = currentHeight - 270;
                }
            }
            else
                Globals.FirstTime = false;
        }

        public void refreshSearch()
        {
            // The order number comes from the application properties, so it must be set before
            // this runs, or ToString on null throws. Single quotes in it are doubled to keep it
            // inside the SQL literal, while StoreNo is appended as it is. EVENTDATE is cast to
            // text, and rows are ordered by ID.
            ViewModel.dataCollectionInvoiceHistory.LoadDataTableFromSQL("SELECT ID,ORDERNO,STORENO,ACCT,CAST(EVENTDATE AS VARCHAR) AS EVENTDATE,AMT,DESCRIPTION,USERID,SLAVE,TYPE FROM INVOICEHISTORY WHERE ORDERNO = '" + Application.Current.Properties["orderno"].ToString().Replace("'", "''") + "' AND STORENO = " + Globals.StoreNo + " ORDER BY ID");
            dgGridSearch.ItemsSource = ViewModel.dataCollectionInvoiceHistory.dt.DefaultView;
            // Select the first row
            dgGridSearch.SelectedIndex = 0;
            // Stores back into the shared "orderno" property whatever GetColumnByName returns for
            // that column, so code that reads the property afterwards sees that value.
            Application.Current.Properties["orderno"] = ViewModel.dataCollectionInvoiceHistory.GetColumnByName("orderno");
        }

        // handle mouse drag
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove();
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
            // Toggles the keyboard, mirrors its state in Globals.Keyboard, and sizes the grid from
            // the main window height, clamped at zero. For a 900 pixel window the grid becomes 630
            // with the keyboard hidden or 530 with it shown.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Hidden;
                Globals.Keyboard = false;
                dgGridSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 270);
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                Globals.Keyboard = true;
                dgGridSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);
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

        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
        }

        private void CustomerEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Customer");
        }

        private void AccountEditButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("AccountEdit");
        }

        private void Card4Button_Click(object sender, RoutedEventArgs e)
        {
            // The account property is compared as an object with the empty string literal. When
            // they differ the customer page opens; otherwise a prompt asks for a customer.
            if (Application.Current.Properties["customer_acct"] != (object)"")
            {
                ViewModel.OnCardClick("Customer");
            }
            else
                Utility.ShowMessage("You need to Select a Customer First");
        }

        private void Card3Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Card1Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Card2Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_TicketEdit(object sender, RoutedEventArgs e)
        {
            // Ticket editing opens only when FoundRows on the history table returns true.
            // Button_CustomerEdit applies the same check.
            if (ViewModel.dataCollectionInvoiceHistory.FoundRows())
            {
                ViewModel.OnCardClick("Ticket");
            }
        }

        private void Button_TicketSearch(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("TicketSearch");
        }

        private void Button_CustomerEdit(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionInvoiceHistory.FoundRows())
            {
                ViewModel.OnCardClick("Customer");
            }
        }

        private void Button_ReportClick(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Report");
        }
    }

    /// <summary>
    /// Turns a color string from a binding into a brush with WPF's BrushConverter. Any value that
    /// is not a string yields null.
    /// </summary>
    public class SolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string colorHex)
            {
                return (SolidColorBrush)new BrushConverter().ConvertFrom(colorHex);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so the converter only works for one-way bindings.
            throw new NotSupportedException();
        }
    }
}
