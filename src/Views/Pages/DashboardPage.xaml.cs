using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// Home: the counter's customer lookup over all customers of the store. The chosen customer is
/// handed on through the customer_id, customer_acct and customer_name application properties,
/// which Ticket, Pickup and Customer read.
/// </summary>
public partial class DashboardPage : Page, INavigableView<DashboardViewModel>
{
    public DashboardViewModel ViewModel { get; }

    public DashboardPage(DashboardViewModel viewModel)
    {
        Globals.currentwindow = "Dashboard";
        ViewModel = viewModel;
        Background = Globals.PageBackgroundBrush;
        InitializeComponent();

        KeyboardGrid.Visibility = Globals.Keyboard ? Visibility.Visible : Visibility.Collapsed;
        if (Globals.ENABLEWRITE == false) { WriteTicketCard.Visibility = Visibility.Collapsed; QuickTicketCard.Visibility = Visibility.Collapsed; }
        if (Globals.ENABLEPICKUP == false) { PickupCard.Visibility = Visibility.Collapsed; }
        if (Globals.ENABLECUSTOMER == false)
        {
            CustomerCard.Visibility = Visibility.Collapsed;
            AddCustomerCard.Visibility = Visibility.Collapsed;
        }

        if (ViewModel.customerCollection == null)
        {
            ViewModel.customerCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
        }

        Loaded += DashboardPage_Loaded;
        tbCustomerSearch.Focus();
    }

    /// <summary>
    /// Searches again each time the page is shown, so added, edited or deleted customers show.
    /// CustomerPage sets customersearchclear after deleting a customer: the search starts over.
    /// </summary>
    private void DashboardPage_Loaded(object sender, RoutedEventArgs e)
    {
        if (Application.Current.Properties["customersearchclear"] as string == "clear")
        {
            Application.Current.Properties["customersearchclear"] = "";
            tbCustomerSearch.Text = "";
        }
        refreshSearch();
    }

    /// <summary>
    /// A leading digit searches account and phone numbers, anything else the name; the text
    /// matches from the start, or anywhere with Contains. An empty box lists every customer.
    /// </summary>
    public void refreshSearch()
    {
        string searchtext = tbCustomerSearch.Text.Trim();
        string condition = "NAME LIKE @Parameter2";
        if (searchtext != "" && Utility.IsDigit(searchtext.Substring(0, 1)))
        {
            condition = "(ACCT LIKE @Parameter2 OR PHONE LIKE @Parameter2)";
        }
        string pattern = (WildSearch.IsChecked == true ? "%" : "") + searchtext + "%";

        ViewModel.customerCollection.LoadDataTableFromSQL("SELECT ID,STORE,NAME,ACCT,PHONE,ADDRESS1,CITY,ROUTE,cast(LASTTRANS as date) AS LASTTRANSTEMP,SPENT,TICKETS,LOYALTY,VIP,EMAIL,ACCOUNT,WHOLESALE,CLHOTEL FROM CUSTOMER WHERE STORE = @Parameter1 AND " + condition + " ORDER BY NAME", Globals.StoreNo, pattern);
        dgCustomerSearch.ItemsSource = ViewModel.customerCollection.dt.DefaultView;
        dgCustomerSearch.SelectedIndex = 0;
    }

    /// <summary>
    /// Hands the selected customer on the way the other search pages do. False, with a message,
    /// when no customer is selected.
    /// </summary>
    private bool SelectCustomer()
    {
        // A search that finds nobody leaves one blank row, which has no ID.
        if (dgCustomerSearch.SelectedItem is not DataRowView row || row["ID"].ToString() == "")
        {
            Utility.ShowMessage("You need to select a Customer First");
            return false;
        }
        Application.Current.Properties["customer_id"] = row["ID"].ToString();
        Application.Current.Properties["customer_acct"] = row["ACCT"].ToString();
        Application.Current.Properties["customer_name"] = row["NAME"].ToString();
        return true;
    }

    private void WriteTicketButton_Click(object sender, RoutedEventArgs e)
    {
        if (!SelectCustomer())
        {
            return;
        }
        // invoice_id and orderno "-1" make the Ticket page start a new ticket, as the Customer
        // page's Write Ticket does.
        Application.Current.Properties["orderno"] = "-1";
        Application.Current.Properties["invoice_id"] = "-1";
        Application.Current.Properties["class"] = Globals.DefaultClass;
        ViewModel.OnCardClick("Ticket");
    }

    /// <summary>
    /// A new quick ticket for the selected customer: invoice_id "-1" makes the page start one.
    /// </summary>
    private void QuickTicketButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectCustomer())
        {
            Application.Current.Properties["invoice_id"] = "-1";
            ViewModel.OnCardClick("QuickTicket");
        }
    }

    private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectCustomer())
        {
            ViewModel.OnCardClick("Pickup");
        }
    }

    private void CustomerEditButton_Click(object sender, RoutedEventArgs e)
    {
        if (SelectCustomer())
        {
            ViewModel.OnCardClick("Customer");
        }
    }

    /// <summary>
    /// Asks for the new account/phone number and name; customer_id "-1" makes the Customer page
    /// create and save the new record, as its own Add button does.
    /// </summary>
    private void CustomerAddButton_Click(object sender, RoutedEventArgs e)
    {
        CustomerAddWindow cw = new CustomerAddWindow();
        cw.Owner = null;
        cw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        cw.Question.Content = "Enter New Customer Information:";
        cw.Label1.Content = "Account #/Phone #:";
        cw.Label2.Content = "Customer Name:";
        cw.Label2.Visibility = Visibility.Visible;
        cw.tbLabel2.Visibility = Visibility.Visible;
        cw.ShowDialog();

        string acct = Application.Current.Properties["QUESTIONANSWER1"] as string;
        string name = Application.Current.Properties["QUESTIONANSWER2"] as string;
        if (!string.IsNullOrEmpty(acct) && !string.IsNullOrEmpty(name))
        {
            Application.Current.Properties["customer_acct"] = acct;
            Application.Current.Properties["customer_id"] = "-1";
            Application.Current.Properties["customer_name"] = name;
            ViewModel.OnCardClick("Customer");
        }
    }

    private void Button_ClickSearch(object sender, RoutedEventArgs e)
    {
        refreshSearch();
    }

    private void Button_ClickClear(object sender, RoutedEventArgs e)
    {
        tbCustomerSearch.Text = "";
        tbCustomerSearch.Focus();
    }

    private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
    {
        Globals.Keyboard = KeyboardGrid.Visibility != Visibility.Visible;
        KeyboardGrid.Visibility = Globals.Keyboard ? Visibility.Visible : Visibility.Collapsed;
        tbCustomerSearch.Focus();
    }

    private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
    {
        if (sender is Border border && border.Child is Label label)
        {
            tbCustomerSearch.Text = tbCustomerSearch.Text + label.Content.ToString();
        }
    }

    private void deletebuttontosearch(object sender, MouseButtonEventArgs e)
    {
        if (tbCustomerSearch.Text.Length > 0)
        {
            tbCustomerSearch.Text = tbCustomerSearch.Text.Substring(0, tbCustomerSearch.Text.Length - 1);
        }
    }
}
