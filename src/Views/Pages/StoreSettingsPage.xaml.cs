/*
 * Loads and edits store settings. The constructor reads one STORE row for the current store number
 * into a table, which becomes the page's data context, and reads further options from a local INI
 * file. Each change handler copies the control's value into a matching Globals field and writes it
 * back: store columns go through SetColumnByName or SetColumnBooleanByName followed by Save, and
 * INI keys go through SetValue or SetBooleanValue followed by Save. The rest of the program
 * therefore sees new values in Globals at once, while the database row or INI file keeps them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Wpf.Ui;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Controls;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class StoreSettingsPage : Page, INavigableView<SettingsViewModel>
    {

        /// <summary>
        /// INI file holding the tag type and the cash drawer and port options, written back by the
        /// handlers for those controls.
        /// </summary>
        IniFile MyIni;
        /// <summary>
        /// Wraps the single STORE row keyed by ID; every database-backed handler edits this row and
        /// saves it.
        /// </summary>
        private TableDataAccessSQLServerPage storeCollection;
        public SettingsViewModel ViewModel { get; }

        public StoreSettingsPage(SettingsViewModel viewModel)
        {
            ViewModel = viewModel;
            // Records this page as the current window in shared global state.
            Globals.currentwindow = "SettingPage";
            // Must run before any named control is touched, because it creates those controls.
            InitializeComponent();
            MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
            // Single quotes in the store number are doubled so the value stays inside the SQL
            // string literal. TOP 1 keeps only the first matching row.
            string SQLString = "SELECT TOP 1 ID,TAXRATE,ENVIRONMENTAL,SURCHARGELABEL,RUSHFEE,GUID,DSTATUS,DCLASS,DAYSTOPICKUP,TICKETCOPIES,USEPRICELEVEL,ARPREPROCESS,USECREDITCARD,PRINTTAGS FROM STORE WHERE STORE = '" + (Globals.StoreNo + "").Replace("'", "''") + "'";
            storeCollection = new TableDataAccessSQLServerPage("STORE", "ID",this);
            storeCollection.LoadDataTableFromSQL(SQLString);
            // Text boxes bound to the row's columns show the loaded values through this context.
            DataContext = this.storeCollection.dt;
            // The check boxes are filled in code from the row rather than through the data
            // context.
            PriceLevels.IsChecked = this.storeCollection.GetBooleanColumnByName("USEPRICELEVEL");
            ARPREPROCESS.IsChecked = this.storeCollection.GetBooleanColumnByName("ARPREPROCESS");
            PrintTags.IsChecked = this.storeCollection.GetBooleanColumnByName("PRINTTAGS");
            // Falls back to index 0, the first tag type, when the INI key is missing.
            TagType.SelectedIndex = MyIni.GetIntegerValue("TICKETS", "TAGTYPE", 0);
            AUTOCASHBOX.IsChecked = MyIni.GetBooleanValue("DEFAULT", "USECASHDRAWER",false);
            USECASHDRAWERSERVER.IsChecked = MyIni.GetBooleanValue("DEFAULT", "USECASHDRAWERSERVER", false);
            CASHDRAWERSERVER.IsChecked = MyIni.GetBooleanValue("DEFAULT", "CASHDRAWERSERVER", false);
            COMMPORT.Text = MyIni.GetValue("DEFAULT", "COMMPORT", "");
            PrintTagsSeperate.IsChecked = MyIni.GetBooleanValue("DEFAULT", "USESEPERATETAGS", false);
        }

        /// <summary>
        /// Parses the text twice: once to compare and once to store. Text that is not a number
        /// makes double.Parse throw, and the catch shows the hint instead of saving.
        /// </summary>
        private void TaxChangeEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Skips the write when the parsed value already equals Globals, so retyping the
                // same number does not save.
                if (Globals.TaxRate != double.Parse(TAXRATE.Text))
                {
                    Globals.TaxRate = double.Parse(TAXRATE.Text);
                    // The row gets two decimals while Globals keeps the full value. For example,
                    // "8.567" stores "8.57" in TAXRATE, but Globals.TaxRate stays 8.567.
                    this.storeCollection.SetColumnByName("TAXRATE", Globals.TaxRate.ToString("F2"));
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
            }
        }
        /// <summary>
        /// Same parse, compare and save pattern as the tax rate, applied to ENVIRONMENTAL.
        /// </summary>
        private void EnvironmentalEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Globals.Environmental != double.Parse(ENVIRONMENTAL.Text))
                {
                    Globals.Environmental = double.Parse(ENVIRONMENTAL.Text);
                    this.storeCollection.SetColumnByName("ENVIRONMENTAL", Globals.Environmental.ToString("F2"));
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
            }
        }

        /// <summary>
        /// Same pattern again, applied to RUSHFEE.
        /// </summary>
        private void RushFeeEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Globals.RushFee != double.Parse(RUSHFEE.Text))
                {
                    Globals.RushFee = double.Parse(RUSHFEE.Text);
                    this.storeCollection.SetColumnByName("RUSHFEE", Globals.RushFee.ToString("F2"));
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
            }
        }
        /// <summary>
        /// Plain text value, so there is no parsing. The change check compares against Globals
        /// rather than the row.
        /// </summary>
        private void DSTATUSEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Globals.DefaultStatus != DSTATUS.Text)
                {
                    Globals.DefaultStatus = DSTATUS.Text;
                    this.storeCollection.SetColumnByName("DSTATUS", Globals.DefaultStatus);
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
            }
        }
        private void DCLASSEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Unlike the status handler, this compares with the value stored in the row, so a
                // save happens only when the text differs from DCLASS.
                if (this.storeCollection.GetColumnByName("DCLASS") != DCLASS.Text)
                {
                    Globals.DefaultClass = DCLASS.Text;
                    this.storeCollection.SetColumnByName("DCLASS", Globals.DefaultClass);
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
            }
        }
        private void DAYSTOPICKUPEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The days value is kept as text in both Globals and the row. Any non-matching
                // text is saved without a numeric check.
                if (this.storeCollection.GetColumnByName("DAYSTOPICKUP") != DAYSTOPICKUP.Text)
                {
                    Globals.DefaultDaysToPickup = DAYSTOPICKUP.Text;
                    this.storeCollection.SetColumnByName("DAYSTOPICKUP", Globals.DefaultDaysToPickup);
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a Default Days to Pickup");
            }
        }
        private void TICKETCOPIESEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Ticket copies are also stored as raw text, compared against the row before
                // saving.
                if (this.storeCollection.GetColumnByName("TICKETCOPIES") != TICKETCOPIES.Text)
                {
                    Globals.DefaultTicketCopies = TICKETCOPIES.Text;
                    this.storeCollection.SetColumnByName("TICKETCOPIES", Globals.DefaultTicketCopies);
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a Default Number of Ticket Copies");
            }
        }

        private void Click_PriceLevel(object sender, RoutedEventArgs e)
        {
            // Reading .Value requires IsChecked to be true or false, not null.
            Globals.UsePriceLevel = PriceLevels.IsChecked.Value;
            this.storeCollection.SetColumnBooleanByName("USEPRICELEVEL", Globals.UsePriceLevel);
            this.storeCollection.Save();
        }

        private void EnvironmentalClassesEvent(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The surcharge label goes into Globals.EnvironmentalLabel and the SURCHARGELABEL
                // column.
                if (this.storeCollection.GetColumnByName("SURCHARGELABEL") != SURCHARGELABEL.Text)
                {
                    Globals.EnvironmentalLabel = SURCHARGELABEL.Text;
                    this.storeCollection.SetColumnByName("SURCHARGELABEL", Globals.EnvironmentalLabel);
                    this.storeCollection.Save();
                }
            }
            catch
            {
                Utility.ShowMessage("You need to enter a Default Number of Ticket Copies");
            }
        }


        /// <summary>
        /// Writes the AR pre-process flag to Globals and to the row in one step.
        /// </summary>
        private void Click_ARPreProcess(object sender, RoutedEventArgs e)
        {
            Globals.ARPreProcess = ARPREPROCESS.IsChecked.Value;
            this.storeCollection.SetColumnBooleanByName("ARPREPROCESS", Globals.ARPreProcess);
            this.storeCollection.Save();
        }
        private void Click_CreditCardProcess(object sender, RoutedEventArgs e)
        {
           
        }
                
        private void Click_PrintTags(object sender, RoutedEventArgs e)
        {
            // Setting and saving follow the same order as the other check boxes: Globals first,
            // then the column, then Save.
            Globals.PrintTags = PrintTags.IsChecked.Value;
            this.storeCollection.SetColumnBooleanByName("PRINTTAGS", Globals.PrintTags);
            this.storeCollection.Save();
        }

        private void TagSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Globals keeps the tag type as the index in string form. For example, the second item
            // becomes "1".
            Globals.TagType= TagType.SelectedIndex.ToString();
            // The INI value is the same index string, so the constructor's GetIntegerValue can
            // restore the selection.
            MyIni.SetValue("TICKETS", "TAGTYPE", TagType.SelectedIndex.ToString());
            MyIni.Save();
        }

        private void Click_AutoCashbox(object sender, RoutedEventArgs e)
        {
            // INI-backed flags are saved to the file immediately on each click.
            Globals.UseCashdrawer = AUTOCASHBOX.IsChecked.Value;
            MyIni.SetBooleanValue("DEFAULT", "USECASHDRAWER", Globals.UseCashdrawer);
            MyIni.Save();
        }

        private void Click_CashdrawerServer(object sender, RoutedEventArgs e)
        {
            Globals.CashdrawerServer = CASHDRAWERSERVER.IsChecked.Value;
            MyIni.SetBooleanValue("DEFAULT", "CASHDRAWERSERVER", Globals.CashdrawerServer);
            MyIni.Save();
        }

        private void Click_UseCashdrawerServer(object sender, RoutedEventArgs e)
        {
            Globals.UseCashdrawerServer = USECASHDRAWERSERVER.IsChecked.Value;
            MyIni.SetBooleanValue("DEFAULT", "USECASHDRAWERSERVER", Globals.UseCashdrawerServer);
            MyIni.Save();
        }

        private void Click_PrintTagsSeperate(object sender, RoutedEventArgs e)
        {
            // The separate-tags box writes Globals.UseCashdrawerSeperate and the USESEPERATETAGS
            // key.
            Globals.UseCashdrawerSeperate = PrintTagsSeperate.IsChecked.Value;
            MyIni.SetBooleanValue("DEFAULT", "USESEPERATETAGS", Globals.UseCashdrawerSeperate);
            MyIni.Save();
        }

        private void CommPortEvent(object sender, TextChangedEventArgs e)
        {
            // Saves on every text change with no comparison, so each keystroke rewrites the INI
            // file with the text exactly as typed.
            MyIni.SetValue("DEFAULT", "COMMPORT", COMMPORT.Text.ToString());
            MyIni.Save();
        }
    }
}
