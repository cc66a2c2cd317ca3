/*
 * Backs the dashboard page. A card click navigates by page name; when transaction login is on,
 * opening a different page first asks for a login in a modal window. After a login,
 * SetMenuVisibility walks the shared Globals.MenuItems list and shows or hides each entry by its
 * position and the permission flags in Globals, so the menu order and these checks must stay in
 * step. TransactionChanges writes one history row into INVOICEHISTORY through a table access
 * object. State is shared through Globals: the current window name, user ID and name, store number
 * and the ENABLE flags.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.Helpers;
using Wpf.Ui.Gallery.Services.Contracts;

namespace Wpf.Ui.Gallery.ViewModels.Pages;

public partial class DashboardViewModel : ObservableObject
{
    /// <summary>
    /// Used by OnCardClick to show the page that a card names.
    /// </summary>
    public readonly INavigationService _navigationService;
	public TableDataAccessSQLServerPage dataCollectionStore;
	public TableDataAccessSQLServerPage customerCollection;
	public TableDataAccessSQLServerPage customerAccountCollection;
	public TableDataAccessSQLServerPage wholesaleCusotmerCollection;
	public TableDataAccessSQLServerPage hotelCustomerCollection;
	public TableDataAccessSQLServerPage routeCustomerCollection;
	public TableDataAccessSQLServerPage deliveryCustomerCollection;
	public TableDataAccessSQLServerPage TicketSearchCollection;
	public TableDataAccessSQLServerPage CashdrawerCollection;
	public TableDataAccessSQLServerPage dataCollectionDCPriceDCItem;
	public TableDataAccessSQLServerPage dataCollectionDCPriceSubDCItem;
	public TableDataAccessSQLServerPage dataCustomerCollection;
	public TableDataAccessSQLServerPage dataCollectionDCItem;
	public TableDataAccessSQLServerPage dataCollectionDCItemCache;
	public TableDataAccessSQLServerPage dataCollectionSubDCItem;
	public TableDataAccessSQLServerPage dataCollectionSubDCItemCache;
	public TableDataAccessSQLServerPage dataCollectionUpcharge;
	public TableDataAccessSQLServerPage dataCollectionUpchargeCache;
	public TableDataAccessSQLServerPage dataCollectionClass;
	public TableDataAccessSQLServerPage dataCollectionInvoice;
	public TableDataAccessSQLServerPage dataCollectionAR;
	public TableDataAccessSQLServerPage dataCollectionCashBox;
	public TableDataAccessSQLServerPage dataCollectionInvoiceHistory;
	public TableDataAccessSQLServerPage dataCollectionTransactionHistory;
	public TableDataAccessSQLServerPage dataCollectionOrders;

	/// <summary>
	/// Opened in the constructor from a fixed INI file path.
	/// </summary>
	public IniFile MyIni;


	public DashboardViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
		MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
	}


	/// <summary>
	/// Appends one history row describing a change. acct and orderno default to empty and the row
	/// type defaults to CHANGE. Each row also gets a fresh GUID, the current local time, the store
	/// number and the logged-in user ID, and SLAVE is written as '1'. For example,
	/// TransactionChanges("Price edited", "1001") stores ACCT 1001, an empty ORDERNO and TYPE
	/// CHANGE.
	/// </summary>
	public void TransactionChanges(string comment, string acct = "", string orderno = "", string change = "CHANGE")
    {
		TableDataAccessSQLServerPage dataC = new TableDataAccessSQLServerPage("INVOICEHISTORY", "ID");
		// A new GUID on each call, so two rows with the same text and time still differ in GUID.
		Guid guid = System.Guid.NewGuid();
		// Local time in an ISO 8601 format, so the text reads the same whatever the machine's
		// regional settings.
		string todayDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		// Text values pass through SqlText and sit inside quotes; the store number goes in
		// unquoted, as its ToString() text.
		string _SQLString = "INSERT INTO INVOICEHISTORY (STORENO,ACCT,ORDERNO,EVENTDATE,DESCRIPTION,USERID,SLAVE,GUID,TYPE) VALUES (" + Globals.StoreNo.ToString() + ",'" + SqlText(acct) + "','" + SqlText(orderno) + "','" + todayDate + "','" + SqlText(comment) + "','" + SqlText(Globals.UserID.ToString()) + "','1','" + guid.ToString() + "','" + SqlText(change) + "')";
		dataC.ExecuteNonQuery(_SQLString);

	}

	/// <summary>
	/// Doubles each single quote so the value stays one SQL string literal: it's becomes it''s.
	/// Null becomes an empty string.
	/// </summary>
	private static string SqlText(string? value)
	{
		return (value ?? string.Empty).Replace("'", "''");
	}

	/// <summary>
	/// Forces typed text to upper case each time it changes.
	/// </summary>
	public void TextBox_TextChanged(object sender, TextChangedEventArgs e)
	{
		TextBox textBox = sender as TextBox;
		if (textBox != null)
		{
			textBox.Text = textBox.Text.ToUpper();
			// Replacing Text moves the caret, so it is put back at the end and typing continues
			// after the last character.
			textBox.CaretIndex = textBox.Text.Length;
		}
	}

	[RelayCommand]
    public void NavigationCloseClick(string parameter)
    {
        if (string.IsNullOrWhiteSpace(parameter))
        {
        }
    }

    /// <summary>
    /// A blank parameter does nothing; otherwise the parameter is the name of the page to show.
    /// </summary>
    [RelayCommand]
    public void OnCardClick(string parameter)
    {
        if (string.IsNullOrWhiteSpace(parameter))
        {
        }
        else
        {
			// A login is asked for only when transaction login is on and the target is neither the
			// dashboard nor the current window, ignoring case. For example, a current window of
			// Pickup and a parameter of pickup skip the login.
			if (Globals.TransactionLogin && (parameter.ToLower() != Globals.currentwindow.ToLower()) && (parameter.ToLower()!="dashboard"))
            {
				Globals.currentwindow = parameter; // save this to globals as last window to ensure we only open this once
				ShowLogin();
			}

			Globals.currentwindow = parameter; // save this to globals as last window to ensure we only open this once
            // An unknown name ends the click without navigating, though currentwindow has already
            // been set to it.
            Type? pageType = Gallery.Helpers.NameToPageTypeConverter.Convert(parameter);

			if (pageType == null)
			{
                return;
            }

			
			_navigationService.Navigate(pageType);

		}
    }

	/// <summary>
	/// Asks for a login; with nobody logged in the program closes. The menu then shows what the
	/// user may use.
	/// </summary>
	public void ShowLogin()
	{
				Wpf.Ui.Gallery.Views.Windows.CounterLoginWindow counterLoginWindow = new Wpf.Ui.Gallery.Views.Windows.CounterLoginWindow();
				// The window has no owner, opens centred on screen and shows its login button.
				counterLoginWindow.Owner = null;
				counterLoginWindow.LoginButton.Visibility = Visibility.Visible;
				counterLoginWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				// ShowDialog blocks until the window closes, so UserID is checked only after the
				// login attempt.
				counterLoginWindow.ShowDialog();
				if (Globals.UserID == "") // no login then quit
				{
					Utility.ShowMessage("Closing Follow 2");
					System.Windows.Application.Current.MainWindow.Close();
				}
				// Runs after the check so the menu matches the user who just logged in.
				SetMenuVisibility();
	}

	/// <summary>
	/// Shows or hides the menu entries (Globals.MenuItems) by the logged-in user's permissions.
	/// </summary>
	public void SetMenuVisibility()
	{
				// index counts top-level menu entries and idx counts sub-entries within the
				// current group. Both are positions, so which flag controls an entry depends on
				// the menu's order.
				int index = 0;
				int idx = 0;
				foreach (Wpf.Ui.Controls.NavigationViewItem x in Globals.MenuItems)
				{
					// The first entry's label is rewritten with the current user name on every
					// call.
					if (index == 0) { x.Content = "Home - User: " + Globals.UserName; }
					// Each check sets both Visible and Collapsed, so calling this again after
					// another login restores entries the previous user could not see.
					if (index == 1 && Globals.ENABLEENTERPRISE == false) { x.Visibility = Visibility.Collapsed; } else if (index == 1 && Globals.ENABLEENTERPRISE == true) { x.Visibility = Visibility.Visible; }
					if (index == 2 && Globals.ENABLETIMECARD == false) { x.Visibility = Visibility.Collapsed; } else if (index == 2 && Globals.ENABLETIMECARD == true) { x.Visibility = Visibility.Visible; }

					// Groups are found by their label text. as string gives null for non-string
					// content, and null matches no group.
					if ((x.Content as string) == "Counter Duties")
					{
						idx = 0;
						
						
						// Counter Duties sub-entries are mapped by position: 0 write, 1 pickup, 2
						// and 5 edit, 3 assign location, 4 mark ready, 6 customer, 7 issues, 8
						// cash drawer, 9 inventory, 10 tag. Entries past 10 keep their visibility.
						foreach (Wpf.Ui.Controls.NavigationViewItem menu in x.MenuItems)
						{
							if (idx == 0 && Globals.ENABLEWRITE == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 0 && Globals.ENABLEWRITE == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 1 && Globals.ENABLEPICKUP == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 1 && Globals.ENABLEPICKUP == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 2 && Globals.ENABLEEDIT == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 2 && Globals.ENABLEEDIT == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 3 && Globals.ENABLEASSIGNLOCATION == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 3 && Globals.ENABLEASSIGNLOCATION == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 4 && Globals.ENABLEMARKREADY == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 4 && Globals.ENABLEMARKREADY == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 5 && Globals.ENABLEEDIT == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 5 && Globals.ENABLEEDIT == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 6 && Globals.ENABLECUSTOMER == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 6 && Globals.ENABLECUSTOMER == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 7 && Globals.ENABLEISSUES == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 7 && Globals.ENABLEISSUES == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 8 && Globals.ENABLECASHDRAWER == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 8 && Globals.ENABLECASHDRAWER == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 9 && Globals.ENABLEINVENTORY == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 9 && Globals.ENABLEINVENTORY == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 10 && Globals.ENABLETAG == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 10 && Globals.ENABLETAG == true) { menu.Visibility = Visibility.Visible; }
							idx++;
							}
					}

					if ((x.Content as string) == "Back Office")
					{
						idx = 0;
						// Back Office positions use the customer, enterprise, issues, account,
						// delivery, hotel and route flags, some flags covering several positions.
						// Entries past 11 keep their visibility.
						foreach (Wpf.Ui.Controls.NavigationViewItem menu in x.MenuItems)
						{
							if (idx == 0 && Globals.ENABLECUSTOMER == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 0 && Globals.ENABLECUSTOMER == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 1 && Globals.ENABLEENTERPRISE == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 1 && Globals.ENABLEENTERPRISE == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 2 && Globals.ENABLEISSUES == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 2 && Globals.ENABLEISSUES == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 3 && Globals.ENABLEENTERPRISE == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 3 && Globals.ENABLEENTERPRISE == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 4 && Globals.ENABLEACCOUNT == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 4 && Globals.ENABLEACCOUNT == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 5 && Globals.ENABLEACCOUNT == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 5 && Globals.ENABLEACCOUNT == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 6 && Globals.ENABLEDELIVERY == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 6 && Globals.ENABLEDELIVERY == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 7 && Globals.ENABLEHOTEL == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 7 && Globals.ENABLEHOTEL == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 8 && Globals.ENABLEROUTE == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 8 && Globals.ENABLEROUTE == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 9 && Globals.ENABLEHOTEL == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 9 && Globals.ENABLEHOTEL == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 10 && Globals.ENABLEACCOUNT == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 10 && Globals.ENABLEACCOUNT == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 11 && Globals.ENABLEENTERPRISE == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 11 && Globals.ENABLEENTERPRISE == true) { menu.Visibility = Visibility.Visible; }

							idx++;
						}
					}


					if ((x.Content as string) == "Utilities")
					{
						idx = 0;

						// Utilities positions 0 to 3 all follow the price list flag; later entries
						// keep their visibility.
						foreach (Wpf.Ui.Controls.NavigationViewItem menu in x.MenuItems)
						{
							if (idx == 0 && Globals.ENABLEPRICELIST == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 0 && Globals.ENABLEPRICELIST == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 1 && Globals.ENABLEPRICELIST == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 1 && Globals.ENABLEPRICELIST == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 2 && Globals.ENABLEPRICELIST == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 2 && Globals.ENABLEPRICELIST == true) { menu.Visibility = Visibility.Visible; }
							if (idx == 3 && Globals.ENABLEPRICELIST == false) { menu.Visibility = Visibility.Collapsed; } else if (idx == 3 && Globals.ENABLEPRICELIST == true) { menu.Visibility = Visibility.Visible; }
							idx++;
						}
					}


					// Top-level positions 7 and 8 follow the enterprise flag, as position 1 does.
					if (index==7 && Globals.ENABLEENTERPRISE == false) { x.Visibility = Visibility.Collapsed; } else if (index == 7 && Globals.ENABLEENTERPRISE == true) { x.Visibility = Visibility.Visible; }
					if (index==8 && Globals.ENABLEENTERPRISE == false) { x.Visibility = Visibility.Collapsed; } else if (index == 8 && Globals.ENABLEENTERPRISE == true) { x.Visibility = Visibility.Visible; }

					// Checked last, so a false ENABLEMENU collapses every top-level entry and
					// overrides the visibility set above, while sub-entries keep theirs.
					if (Globals.ENABLEMENU == false)
					{
						x.Visibility = Visibility.Collapsed;
					}
					index++;
				}
	}
}
