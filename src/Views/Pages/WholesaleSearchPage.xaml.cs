/*
 * Wholesale customer search page. It builds a SQL query against the CUSTOMER table and binds the
 * resulting DataTable view to the grid whenever the page is built, becomes visible again, or the
 * search button is pressed. The query keeps only wholesale rows of the current store and matches
 * ACCT or NAME, depending on whether the search text starts with a digit. Selecting a row stores
 * the customer's ID and ACCT in application-wide properties, and the card buttons pass navigation
 * to the view model. An on-screen keyboard appends to or trims the search text, and showing or
 * hiding it resizes the grid and saves the choice in Globals.Keyboard.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using System.Data;
using System.Windows;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Gallery;
using System.Windows.Controls;
using System.Windows.Input;
using static Wpf.Ui.Controls.TitleBar;
using System.Windows.Threading;
using System.Security.AccessControl;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;
using Newtonsoft.Json;
using Wpf.Ui.Gallery.Views.Pages.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Color = System.Windows.Media.Color;
using Microsoft.Win32;

namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// Interaction logic for WholesaleSearchPage.xaml
/// </summary>
public partial class WholesaleSearchPage : Page, INavigableView<DashboardViewModel>
{

   
    public static string Status = "";
    /// <summary>
    /// Static, so it holds the SyncStatus label of the most recently built instance; each
    /// constructor overwrites it.
    /// </summary>
    private static Label statusLabel;
    public DashboardViewModel ViewModel { get; }

    private Wpf.Ui.Appearance.ApplicationTheme _currentApplicationThemeDash = Wpf.Ui.Appearance.ApplicationTheme.Unknown;

     /// <summary>
     /// Static, so once set it stays true for later instances too. The first visibility change only
     /// sets it, because the constructor has already searched, and every later change that makes
     /// the page visible reruns the search.
     /// </summary>
     private static bool  firsttimevisibility=false;
    public WholesaleSearchPage(DashboardViewModel viewModel)
    {

        Globals.currentwindow = "DashboardPage";

        ViewModel = viewModel;
        Background = Globals.PageBackgroundBrush;
        // Set true so that OnWindowSizeChanged ignores its first call and keeps the height chosen
        // here.
        Globals.FirstTime = true;
        InitializeComponent();
        KeyboardGrid.Visibility = Visibility.Collapsed;
       
        this.SizeChanged += OnWindowSizeChanged;


        if (Globals.Keyboard == false)
        {
            KeyboardGrid.Visibility = Visibility.Collapsed;
            // The height is the main window height minus a fixed offset, clamped at zero. An
            // 800-high window gives 430 with the keyboard hidden and 330 with it shown.
            dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);



        }
        else
        {
            KeyboardGrid.Visibility = Visibility.Visible;
            dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 470);

        }

        statusLabel = SyncStatus;
        UserName.Text = Globals.UserName;
        StoreName.Text = "Wholesale Manager";

        Location.Text = Globals.StoreName + " (" + Globals.StoreNo + ")";

        this.IsVisibleChanged += YourPage_IsVisibleChanged;
      
        //if tblcustomer object is nil, reload
        if (ViewModel.wholesaleCusotmerCollection == null || ViewModel.wholesaleCusotmerCollection.columns == null || ViewModel.wholesaleCusotmerCollection.dt == null)
            ViewModel.wholesaleCusotmerCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
        else
        {

            // Rebinds the view model's existing table so the grid shows the earlier rows until
            // refreshSearch reloads them.
            dgCustomerSearch.ItemsSource = ViewModel.wholesaleCusotmerCollection.dt.DefaultView;
            dgCustomerSearch.SelectedIndex = 0;

        }



        // refreshSearch runs on both paths, so the grid holds fresh query results by the end of
        // construction.
        tbCustomerSearch.Focus();
        refreshSearch();



    }
    void YourPage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        //this is some weird page load crashh
        if (IsVisible && firsttimevisibility)
        {
            // Re-querying on re-show reloads the table from the database, so the grid reflects
            // current rows.
            refreshSearch();
        }

        else

        firsttimevisibility = true;
    }
    private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.OnCardClick("Pickup");

    }
    private double currentHeight = 0; // Declare the variable at the class level
    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {

        // The first size change after construction is skipped and FirstTime is reset. Later
        // changes size the grid from the page's new height, not the main window's: a 700-high page
        // gives 330 with the keyboard shown and 430 with it hidden.
        if (Globals.FirstTime == false)
        {
            currentHeight = e.NewSize.Height; // Update the class-level variable with the new height
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                dgCustomerSearch.Height = currentHeight-370;
            }
            else
            {
                dgCustomerSearch.Height = currentHeight-270;
            }


        }
        else
            Globals.FirstTime = false;






    }

    public void refreshSearch()
    {
        string searchtype = "";
        // Text whose first character Utility.IsDigit accepts searches ACCT; anything else,
        // including empty text, searches NAME. "12" goes to ACCT and "Smith" to NAME.
        if (tbCustomerSearch.Text != "" && Utility.IsDigit(tbCustomerSearch.Text.Substring(0, 1)))
        {
            searchtype = "ACCT";

        }
        else
        {
            searchtype = "NAME";
        }

        // Single quotes are doubled so the text stays one SQL string literal: O'Neil becomes
        // O''Neil.
        string searchtext = tbCustomerSearch.Text.Replace("'", "''");

        if (tbCustomerSearch.Text.Length > 0)
        {
            // Wild search puts % on both sides, giving a contains match. Otherwise only a trailing
            // % is added, giving a starts-with match, so "ann" finds "Joanne" only in wild mode.
            if (WildSearch.IsChecked == true)
            {
                ViewModel.wholesaleCusotmerCollection.LoadDataTableFromSQL("SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL FROM CUSTOMER WHERE WHOLESALE = 1 AND  " + searchtype + " like '%" + searchtext + "%' AND STORE = " + Globals.StoreNo + " order by name");

            }
            else
            {
                ViewModel.wholesaleCusotmerCollection.LoadDataTableFromSQL("SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP ,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL   FROM CUSTOMER WHERE  WHOLESALE = 1 AND  " + searchtype + "  like '" + searchtext + "%' AND STORE = " + Globals.StoreNo + " order by name");

            }
        }
        else
        {
            // Empty search text lists every wholesale customer of the store, ordered by name.
            ViewModel.wholesaleCusotmerCollection.LoadDataTableFromSQL("SELECT ID,STORE,NAME,ACCT,ADDRESS1,CITY,PHONE,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP ,SPENT,TICKETS,LOYALTY,VIP,cast(BDATE as date)  AS BDATETEMP,EMAIL,ACCOUNT,WHOLESALE,TAX,CLHOTEL  FROM CUSTOMER WHERE WHOLESALE = 1 AND  STORE = " + Globals.StoreNo + " order by name");
        }

        // Rebound after each load, with the first row selected, so a customer is current after
        // every search.
        dgCustomerSearch.ItemsSource = ViewModel.wholesaleCusotmerCollection.dt.DefaultView;
        dgCustomerSearch.SelectedIndex = 0;
    }
    // Event handler for dragging the window
    private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        {
            // Drag logic
            if (e.ChangedButton == MouseButton.Left)
                Application.Current.MainWindow.DragMove();
        }
    }
    // Event What happens when you select a row?
    private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)


    {
        //If a blank customer grid
        if (dgCustomerSearch.Columns.Count > 0)
        {
            // Uses the first selected cell. With none, the default DataGridCellInfo is not valid,
            // which leads to clearing both properties.
            var selectedcell = dgCustomerSearch.SelectedCells.Count > 0 ? dgCustomerSearch.SelectedCells[0] : new DataGridCellInfo();
            if (selectedcell.IsValid == true)
            {


                // ItemArray positions follow the SELECT column order, so index 0 is ID and index 3
                // is ACCT.
                string cell = ((System.Data.DataRowView)selectedcell.Item).Row.ItemArray[0].ToString();


                Application.Current.Properties["customer_id"] = cell;
                Application.Current.Properties["customer_acct"] = ((System.Data.DataRowView)selectedcell.Item).Row.ItemArray[3].ToString();

            }
            else
            {

                Application.Current.Properties["customer_id"] = "";
                Application.Current.Properties["customer_acct"] = "";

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

    private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
    {
        if (KeyboardGrid.Visibility == Visibility.Visible)
        {
            KeyboardGrid.Visibility = Visibility.Collapsed;
            Globals.Keyboard = false;
            // With an 800-high main window the grid becomes 530 when the keyboard is hidden and
            // 430 when it is shown.
            dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 270);

        }
        else
        {
            KeyboardGrid.Visibility = Visibility.Visible;
            Globals.Keyboard = true;
            dgCustomerSearch.Height = Math.Max(0, Application.Current.MainWindow.Height - 370);

        }
        // Returns focus to the search box so physical typing keeps going into it.
        tbCustomerSearch.Focus();

    }
    private void Label_MouseDown(object sender, MouseButtonEventArgs e)
    {
    }
    private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
    {
        var border = sender as Border;


        // Access the Label inside the border
        var label = border?.Child as Label;

        if (label != null)
        {

            // Each key is a Border whose Label content is appended to the text; other senders do
            // nothing. Changing the text does not search, because the TextChanged handler is empty
            // and only the search button reruns the query.
            this.tbCustomerSearch.Text = this.tbCustomerSearch.Text + label.Content.ToString();





        }
    }
    private void deletebuttontosearch(object sender, MouseButtonEventArgs e)


    {

        // The length check keeps Substring from getting a negative length on an empty box;
        // otherwise the last character is dropped.
        if (tbCustomerSearch.Text.Length > 0)
            this.tbCustomerSearch.Text = tbCustomerSearch.Text.Substring(0, (tbCustomerSearch.Text.Length - 1));



    }


    private void Button_ClickClear(object sender, RoutedEventArgs e)
    {
        // Only the box is emptied; the grid keeps its previous results until the next search.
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

}
