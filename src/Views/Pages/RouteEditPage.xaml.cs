/*
 * Edits the HOTELRTE records of the current store: a grid lists every route of the store, and a
 * form is bound to the one record picked by route. The constructor reads the route from the
 * application properties, where "-1" opens an empty add form instead of an existing record.
 * Picking a row writes the route back to those properties and reloads the form, and the report
 * buttons depend on that value. Save, delete and add go through the two
 * TableDataAccessSQLServerPage instances and then rebuild the grid, while the on-screen keyboard
 * toggle trades 130 units of grid height for the keyboard panel.
 */
using System;
using System.Runtime.CompilerServices;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Input;
using System.Security.Cryptography;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for RouteEditPage.xaml
    /// </summary>
    public partial class RouteEditPage : System.Windows.Controls.Page, INavigableView<DashboardViewModel>
    {

        private int _currentPage = 1;
        private int _itemsPerPage = 10;

        /// <summary>
        /// dataCollection backs the single-record form and dataCollectionGrid backs the list; the
        /// form loaders read the grid instance, so it has to exist first.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollection;
        private TableDataAccessSQLServerPage dataCollectionGrid;

        private string route = "";
        /// <summary>
        /// Subtracted from the main window height to size the grid, plus 130 more while the
        /// keyboard is shown: a window 800 tall gives 450, or 320 with the keyboard.
        /// </summary>
        private int gridoffset = 350;


        private Utility utility;


        /// <summary>
        /// Used only for navigation, through OnCardClick("Dashboard").
        /// </summary>
        public DashboardViewModel ViewModel { get; }

        public RouteEditPage(DashboardViewModel viewModel)
        {

            Globals.currentwindow = "CouponPage";
            this.Background = Globals.PageBackgroundBrush;
            // The caller must store a value under "route" before navigating here; a missing key
            // yields null and the ToString call throws.
            this.route = Application.Current.Properties["route"].ToString();

            InitializeComponent();
            this.SizeChanged += OnWindowSizeChanged;
            ViewModel = viewModel;
            // A height of 100 or less is never applied here, so for a window 430 tall with the
            // keyboard hidden (430 - 350 = 80) the grid keeps its XAML height.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - gridoffset > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }

            // "-1" marks add mode; it is cleared so it never ends up in the route-based query of
            // OpenFormData.
            if (this.route == "-1")
            {
                this.route = "";
                // SetSearchGrid runs before either form loader in both branches because both read
                // dataCollectionGrid.
                SetSearchGrid();
                OpenFormDataAdd();
                ROUTE.Focus();
            }
            else
            {
                SetSearchGrid();
                OpenFormData();
            }

        }

        public void SetSearchGrid()
        {
            if (Globals.StoreNo != null)
            {
                dataCollectionGrid = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
                // The grid query returns fewer columns than the form query, ordered by ROUTE; ID
                // and ROUTE come first, which the selection handlers rely on.
                string sql = "SELECT ID,ROUTE,NAME,AROFF,COMPLIMIT,COMPDISCOUNT,EMAIL,ADDRESS,PHONE,DRIVERNAME,VEHICLEINFO,TIMERANGE,STORENO FROM HOTELRTE WHERE STORENO = "
                + Globals.StoreNo + " ORDER BY ROUTE";

                dataCollectionGrid.LoadDataTableFromSQL(sql, Globals.StoreNo, "", "", "");
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
            }
        }

        public void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                // Replacing Text moves the caret, so it is set back to the end; a character typed
                // mid-word still leaves the caret at the end.
                textBox.Text = textBox.Text.ToUpper();
                textBox.CaretIndex = textBox.Text.Length;
            }
        }
        public void OpenFormData()
        {
            if (Globals.StoreNo != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
                // Parameter2 is set from the grid's ID column before the load below.
                dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");

                string sql = "SELECT TOP 1 ID,ROUTE,NAME,MINCHARGE,AROFF,COMPLIMIT,COMPDISCOUNT,EMAIL,ADDRESS,PHONE,SALESMAN,DESCRIPTION,VEHICLEINFO," +
                    "TIMERANGE,DRIVERNAME,GUID,STORENO,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,COMMISSIONRATE  " +
                    " FROM HOTELRTE " +
                    " WHERE STORENO = " + Globals.StoreNo +
                    " AND ROUTE = '" + route.Replace("'", "''") + "'";


                // A null or empty key from the grid is replaced with "-1" before being passed to
                // the load.
                if (dataCollectionGrid.PrimeKeyValue == null || dataCollectionGrid.PrimeKeyValue == "")
                {
                    dataCollectionGrid.PrimeKeyValue = "-1";
                }
                dataCollection.LoadDataTableFromSQL(sql, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue, "", "");

                // Form bindings resolve against this table, so each loader resets DataContext
                // after replacing dataCollection.
                this.DataContext = dataCollection.dt;

            }
        }

        public void OpenFormDataAdd()
        {
            if (Globals.StoreNo != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
                dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");

                string sql = "SELECT TOP 1 ID,ROUTE,NAME,MINCHARGE,AROFF,COMPLIMIT,COMPDISCOUNT,EMAIL,ADDRESS,PHONE,SALESMAN,DESCRIPTION,VEHICLEINFO," +
                    "TIMERANGE,DRIVERNAME,GUID,STORENO,MONDAY,TUESDAY,WEDNESDAY,THURSDAY,FRIDAY,SATURDAY,SUNDAY,COMMISSIONRATE  " +
                    " FROM HOTELRTE " +
                    " WHERE STORENO = " + Globals.StoreNo +
                    " AND id = -1";

                dataCollectionGrid.PrimeKeyValue = "-1";


                dataCollection.LoadDataTableFromSQL(sql, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue, "", "");

                this.DataContext = dataCollection.dt;
                ROUTE.Focus();

            }
        }



        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reset some values
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                // Math.Max is redundant here because the branch only runs when the difference is
                // above 100.
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)

                    dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - (gridoffset + 130));
            }
            else
            {
                if (Application.Current.MainWindow.Height - gridoffset > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }

        }


        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // The key's Tag is appended to the focused box of the main window, as the Back key
            // does; the Enter key types nothing.
            IInputElement textboxcontrol = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            Keyboard.Focus(textboxcontrol);
            // Only a Border sender with a Tag and a focused TextBox target are handled; other
            // focused elements receive nothing.
            if (sender is Border border && border.Tag.ToString() != "Enter" && textboxcontrol is System.Windows.Controls.TextBox add_box)
                add_box.Text = add_box.Text + border.Tag.ToString();
        }
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            // This will save any changes and then return to the Dashboard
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
        private void dgStaffSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
            {
                // Check valid id and is selected cell
                DataGridCellInfo index = dgGrid.SelectedCells[0];
                if (index.IsValid)
                {
                    // Column positions follow the SELECT in SetSearchGrid: index 0 is ID and index
                    // 1 is ROUTE, so reordering that list changes what is read here.
                    dataCollection.Parameter2 = ((DataRowView)index.Item).Row.ItemArray[0].ToString();
                    route = ((DataRowView)index.Item).Row.ItemArray[1].ToString();
                    // The hotel reports read the route from the application properties.
                    Application.Current.Properties["route"] = route;
                    // route is assigned before this call because OpenFormData builds its WHERE
                    // clause from it.
                    OpenFormData();

                }
            }

        }

        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {

            // The first block sets the height with no lower limit, then the second overrides it
            // only above 100; for a window 430 tall, showing the keyboard leaves the grid at
            // Math.Max(0, -50) = 0.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Hidden;
                dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - gridoffset);
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - (gridoffset + 130));
            }
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - gridoffset > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }



        }




        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            // On success the grid is rebuilt before the form so OpenFormData reads the fresh grid
            // instance; the form reloads by the current route field.
            if (dataCollection.Save())
            {
                SetSearchGrid();
                OpenFormData();
                Utility.ShowMessage("Changes Saved");
            }
            else
            {
                Utility.ShowAlert("Error: Changes Not Saved");
            }

        }

        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
            // Only the grid is reloaded; the form keeps its current DataContext.
            dataCollection.DeleteRow();
            SetSearchGrid();

        }
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            IInputElement textboxcontrol;
            // This takes the focused element of the first open window, the main window.
            textboxcontrol = FocusManager.GetFocusedElement(Application.Current.Windows[0]);

            Keyboard.Focus(textboxcontrol);
            System.Windows.Controls.TextBox delete_box;
            delete_box = textboxcontrol as System.Windows.Controls.TextBox;

            if (delete_box != null && delete_box.Text.Length > 0)
            {
                // Removes the last character, so "AB" becomes "A"; an empty box is left unchanged.
                delete_box.Text = delete_box.Text.Substring(0, delete_box.Text.Length - 1);

            }

        }
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            // Clearing route keeps a later Save from reloading the previously shown record by
            // name.
            this.route = "";
            OpenFormDataAdd();
            // OpenFormDataAdd already focuses ROUTE, but only when Globals.StoreNo is set; this
            // call focuses it in either case.
            ROUTE.Focus();
        }



        private void dgGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
            {
                // Check valid id and is selected cell
                DataGridCellInfo index = dgGrid.SelectedCells[0];
                if (index.IsValid)
                {
                    // Unlike a selection change, this reloads through RefreshTable and updates
                    // neither route nor the application property.
                    dataCollection.Parameter2 = ((DataRowView)index.Item).Row.ItemArray[0].ToString();
                    dataCollection.RefreshTable();
                    this.DataContext = dataCollection.dt;
                }
            }

        }


        private void Button_Click_PrintHotelInvoice(object sender, RoutedEventArgs e)
        {

            // The reports read the route stored in the application properties, which picking a
            // hotel in this grid sets, so they are blocked until that value is set.
            if (Application.Current.Properties["route"] == null ||
                Application.Current.Properties["route"].ToString() == "")
            {
                Utility.ShowAlert("You must set the Route for this Customer before " +
                     "printing the Invoice. Click a Hotel");
               
                return;
            }
                
            // Runs only after the guard, so the report always finds a non-empty route in the
            // application properties.
            Utility.PrintDateRangeReportByDateIn("HotelBillingReportByDateIn.xml",false,false);

        }
        private void Button_Click_DetaillInvoice(object sender, RoutedEventArgs e)
        {

            // Same guard as the billing report, with the same message.
            if (Application.Current.Properties["route"] == null ||
             Application.Current.Properties["route"].ToString() == "")
            {
                Utility.ShowAlert("You must set the Route for this Customer before " +
                     "printing the Invoice. Click a Hotel");

                return;
            }

            // Same date-range call as the billing button, with the listing-by-mark report file.
            Utility.PrintDateRangeReportByDateIn("HotelListingReportByMark.xml",false,false);
        }
        private void Button_Click_DetaillGLInvoice(object sender, RoutedEventArgs e)
        {

            if (Application.Current.Properties["route"] == null ||
            Application.Current.Properties["route"].ToString() == "")
            {
                Utility.ShowAlert("You must set the Route for this Customer before " +
                     "printing the Invoice. Click a Hotel");

                return;
            }

            // Same date-range call again, with the ticket-listing report file.
            Utility.PrintDateRangeReportByDateIn("HotelGandLTicketListing.xml",false, false);
        }

    }
}
