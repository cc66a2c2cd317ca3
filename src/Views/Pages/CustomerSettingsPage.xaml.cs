/*
 * Shows and edits customer settings for the current store: two options live in an ini file and the
 * loyalty options live in one STORE row. The constructor loads both sources into the controls.
 * Each handler writes its change back at once: the ini handlers also update Globals and save the
 * file, and the loyalty handlers set a column and call Save on the row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;


namespace Wpf.Ui.Gallery.Views.Pages
{

    public partial class CustomerSettingsPage : INavigableView<SettingsViewModel>
    {
        public SettingsViewModel ViewModel { get; }
        private IniFile MyIni;
        private TableDataAccessSQLServerPage storeCollection;

        public CustomerSettingsPage(SettingsViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = this;
            Globals.currentwindow = "CustomerSettingsPage";
            InitializeComponent();
            // Single quotes in the store number are doubled so it stays one SQL string literal,
            // and TOP 1 keeps the page to a single row.
            string query = "SELECT TOP 1 ID,GUID,LOYALTY,BYTICKETS,BYDOLLARS,LOYALTYLEVEL,REWARD,DEFAULTLOYALTY FROM STORE WHERE STORE = '" + Convert.ToString(Globals.StoreNo)?.Replace("'", "''") + "'";
            storeCollection = new TableDataAccessSQLServerPage("STORE", "ID", this);
            storeCollection.LoadDataTableFromSQL(query);
            // This replaces the earlier DataContext of this, so XAML bindings resolve against the
            // loaded STORE table instead of the page.
            DataContext = storeCollection.dt;
            MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
            Uppercasename.IsChecked = MyIni.GetBooleanValue("DEFAULT", "UPPERCASENAME", false);
            // When the ini has no ACCOUNTPICTURE key, the box shows ###-###-#### as the account
            // format.
            FormatPhone.Text = MyIni.GetValue("DEFAULT", "ACCOUNTPICTURE", "###-###-####");

            // loyalty options

            Loyalty.IsChecked = storeCollection.GetColumnBooleanByName("LOYALTY");
            ByTickets.IsChecked = storeCollection.GetColumnBooleanByName("BYTICKETS");
            ByDollars.IsChecked = storeCollection.GetColumnBooleanByName("BYDOLLARS");
            DefaultLoyalty.IsChecked = storeCollection.GetColumnBooleanByName("DEFAULTLOYALTY");

        }


        private void Click_Uppercase(object sender, RoutedEventArgs e)
        {
            // Ini work is skipped while MyIni is still null, for example if the event fires during
            // InitializeComponent before the file is opened.
            if (MyIni == null) { } else
            {
                // Globals is updated too, so other code sees the new setting without reading the
                // ini again.
                Globals.UppercaseName = Uppercasename!.IsChecked!.Value;
                MyIni!.SetBooleanValue("DEFAULT", "UPPERCASENAME", Uppercasename!.IsChecked!.Value);
                MyIni.Save();
            }
        }

        private void FormatPhoneEvent(object sender, TextChangedEventArgs e)
        {
            if (MyIni == null) { } else
            {
                // Every keystroke stores the whole current text in Globals and rewrites the ini,
                // so a half-typed pattern is saved until the edit is finished.
                Globals.FormatAcct = FormatPhone.Text.ToString();
                MyIni!.SetValue("DEFAULT", "ACCOUNTPICTURE", Globals.FormatAcct);
                MyIni.Save();
            }
        }

        #region loyalty
        private void RewardClick(object sender, TextChangedEventArgs e)
        {
            // Each text change writes and saves the full Reward text, so typing 12 saves 1 and
            // then 12.
            storeCollection.SetColumnByName("REWARD", Reward.Text);
            storeCollection.Save();
        }
        private void Click_byTicket(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) checkbox is stored as false, since GetValueOrDefault returns
            // false for null.
            if (ByTickets!.IsChecked.GetValueOrDefault())
                storeCollection.SetColumnBooleanByName("BYTICKETS", true);
            else
                storeCollection.SetColumnBooleanByName("BYTICKETS", false);
            storeCollection.Save();

        }

        private void Click_byDollars(object sender, RoutedEventArgs e)
        {
            if (ByDollars!.IsChecked.GetValueOrDefault())
                storeCollection.SetColumnBooleanByName("BYDOLLARS", true);
            else
                storeCollection.SetColumnBooleanByName("BYDOLLARS", false);
            storeCollection.Save();
        }
        private void Click_DefaultLoyalty(object sender, RoutedEventArgs e)
        {
            if (DefaultLoyalty!.IsChecked.GetValueOrDefault())
                storeCollection.SetColumnBooleanByName("DEFAULTLOYALTY", true);
            else
                storeCollection.SetColumnBooleanByName("DEFAULTLOYALTY", false);
            storeCollection.Save();
        }

        private void LoyaltyLevelEvent(object sender, TextChangedEventArgs e)
        {
            // As with Reward, each keystroke saves the current LoyaltyLevel text as it stands.
            storeCollection.SetColumnByName("LOYALTYLEVEL", LoyaltyLevel.Text);
            storeCollection.Save();
        }
        private void Click_Loyalty(object sender, RoutedEventArgs e)
        {
            if (Loyalty!.IsChecked.GetValueOrDefault())
                storeCollection.SetColumnBooleanByName("LOYALTY", true);
            else
                storeCollection.SetColumnBooleanByName("LOYALTY", false);
            storeCollection.Save();
        }

        #endregion
    }
}
