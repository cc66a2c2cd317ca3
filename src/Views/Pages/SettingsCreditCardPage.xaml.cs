/*
 * Loads and edits card payment settings for the current store. One flag is read from and written
 * back to the STORE table, and every other setting is a DEFAULT-section value in an INI file. The
 * constructor fills all controls once. After that, each text box's TextChanged handler or check
 * box's click handler writes its one value back and saves at once. Every INI key is built with
 * nameof on its control, so renaming a control also renames its stored key.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;

namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// Interaction logic for SettingsCreditCardPage.xaml
/// </summary>
public partial class SettingsCreditCardPage : Page, INavigableView<SettingsViewModel>
{
    public SettingsViewModel ViewModel { get; }
    TableDataAccessSQLServerPage storeCollection;
    /// <summary>
    /// Opened once in the constructor and shared by every handler below; each handler calls Save
    /// right after SetValue, so no edit waits for a later write.
    /// </summary>
    IniFileHidden MyIni;
    public SettingsCreditCardPage(SettingsViewModel viewModel)
    {
        ViewModel = viewModel;
        DataContext = this;
        // Records this page as the current window in the shared Globals state.
        Globals.currentwindow = "SettingsCreditCardPage";

        InitializeComponent();

        // Single quotes in the store number are doubled so the value stays inside the SQL string
        // literal, for example O'K becomes 'O''K'; TOP 1 limits the result to one row.
        string myQuery = "SELECT TOP 1 ID,USECREDITCARD FROM STORE WHERE STORE = '" + $"{Globals.StoreNo}".Replace("'", "''") + "'";
        storeCollection = new TableDataAccessSQLServerPage("STORE", "ID", this);
        storeCollection.LoadDataTableFromSQL(myQuery);
        // Replaces the DataContext set above, so XAML bindings resolve against the loaded
        // DataTable rather than the page.
        DataContext = storeCollection.dt;
        MyIni = new IniFileHidden("c:\\\\follow2\\cc");


        USECREDITCARD.IsChecked = storeCollection.GetColumnBooleanByName("USECREDITCARD");
        XPLOR_ACCESSKEY.Text = MyIni.GetValue("DEFAULT", nameof(XPLOR_ACCESSKEY), "");
        XPLOR_TERMINALID.Text = MyIni.GetValue("DEFAULT", nameof(XPLOR_TERMINALID), "");
        OEXWEBID.Text = MyIni.GetValue("DEFAULT", nameof(OEXWEBID), "");
        OEAUTHKEY.Text = MyIni.GetValue("DEFAULT", nameof(OEAUTHKEY), "");
        CNPOEAUTHKEY.Text = MyIni.GetValue("DEFAULT", nameof(CNPOEAUTHKEY), "");
        OETERMINALID.Text = MyIni.GetValue("DEFAULT", nameof(OETERMINALID), "");
        CNPOETERMINALID.Text = MyIni.GetValue("DEFAULT", nameof(CNPOETERMINALID), "");
        DEVICEID.Text = MyIni.GetValue("DEFAULT", nameof(DEVICEID), "");
        MERCHANTID.Text = MyIni.GetValue("DEFAULT", nameof(MERCHANTID), "");
        XGPApiKey.Text = MyIni.GetValue("DEFAULT", nameof(XGPApiKey), "");
        // Boolean keys fall back to false when absent, leaving these check boxes unchecked; text
        // keys fall back to an empty string.
        USETESTCC.IsChecked = MyIni.GetBooleanValue("DEFAULT", nameof(USETESTCC), false);
        USESTRIPE.IsChecked = MyIni.GetBooleanValue("DEFAULT", nameof(USESTRIPE), false);
        USEXPLORPAY.IsChecked = MyIni.GetBooleanValue("DEFAULT", nameof(USEXPLORPAY), false);
        CCFee.Text = MyIni.GetValue("DEFAULT",  nameof(CCFee), "");
        StripeKey.Text = MyIni.GetValue("DEFAULT", nameof(StripeKey), "");
        StripePublishableKey.Text = MyIni.GetValue("DEFAULT", nameof(StripePublishableKey), "");

    }
    private void EnvironmentalOEXWEBID(object sender, TextChangedEventArgs e)
    {
        // Runs on every TextChanged, so the INI file is rewritten once per character typed.
        MyIni.SetValue("DEFAULT", nameof(OEXWEBID), OEXWEBID.Text);
        MyIni.Save();
    }

    private void EnvironmentalOEAUTHKEY(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT", nameof(OEAUTHKEY), OEAUTHKEY.Text);
        MyIni.Save();
    }

    private void EnvironmentalOETERMINALID(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT", nameof(OETERMINALID), OETERMINALID.Text);
        MyIni.Save();
    }
    private void Click_CreditCardProcessing(object sender, RoutedEventArgs e)
    {
        // IsChecked is nullable, so comparing with true treats an indeterminate (null) state as
        // false.
        if (USECREDITCARD.IsChecked == true)
            storeCollection.SetColumnBooleanByName("USECREDITCARD", true);
        else
            storeCollection.SetColumnBooleanByName("USECREDITCARD", false);
        // The changed flag reaches the database only through this Save on the collection loaded in
        // the constructor.
        storeCollection.Save();

    }
    private void Click_StripeKey(object sender, RoutedEventArgs e)
    {
        MyIni.SetBooleanValue("DEFAULT", nameof(USESTRIPE), USESTRIPE.IsChecked.Value);
        MyIni.Save();
    }


    private void EnvironmentalPRIVATEKEY(object sender, TextChangedEventArgs e)
    {
        // Stores the CNPOETERMINALID box; the next handler stores CNPOEAUTHKEY, and the XAML
        // decides which box raises which handler.
        MyIni.SetValue("DEFAULT", nameof(CNPOETERMINALID), CNPOETERMINALID.Text);
        MyIni.Save();
    }

    private void EnvironmentalPUBLICKEY(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT", nameof(CNPOEAUTHKEY), CNPOEAUTHKEY.Text);
        MyIni.Save();
    }

    private void EnvironmentalMERCHANTID(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT",  nameof(MERCHANTID), MERCHANTID.Text);
        MyIni.Save();
    }
    private void DEVICEIDBUTTON(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT",  nameof(DEVICEID), DEVICEID.Text);
        MyIni.Save();
    }
    private void EnvironmentalXGPApiKey(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT",  nameof(XGPApiKey), XGPApiKey.Text);
        MyIni.Save();
    }
    /// <summary>
    /// Named like a click handler but takes TextChangedEventArgs, so StripeKey is saved after each
    /// keystroke like the other text fields.
    /// </summary>
    private void StripeKeyClick(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT",  nameof(StripeKey), StripeKey.Text);
        MyIni.Save();
    }
    private void CCFeeClick(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT",  nameof(CCFee), CCFee.Text);
        MyIni.Save();
    }
    private void Click_TestSystemProcessing(object sender, RoutedEventArgs e)
    {
        MyIni.SetBooleanValue("DEFAULT", nameof(USETESTCC), USETESTCC.IsChecked.Value);
        MyIni.Save();
    }
    private void StripePublishableKeyClick(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT", nameof(StripePublishableKey), StripePublishableKey.Text);
        MyIni.Save();
    }
    private void Click_XplorPayKey(object sender, RoutedEventArgs e)
    {
        // Stores the check box state as a boolean key that the constructor reads back with
        // GetBooleanValue.
        MyIni.SetBooleanValue("DEFAULT", nameof(USEXPLORPAY), USEXPLORPAY.IsChecked.Value);
        MyIni.Save();
    }
    private void XplorPayKeyClick(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT", nameof(XPLOR_ACCESSKEY), XPLOR_ACCESSKEY.Text);
        MyIni.Save();
    }
    private void XplorPayTerminalIDClick(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("DEFAULT", nameof(XPLOR_TERMINALID), XPLOR_TERMINALID.Text);
        MyIni.Save();
    }

}
