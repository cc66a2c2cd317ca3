/*
 * Collects a new customer's account or phone number and name, and hands them back through the
 * QUESTIONANSWER1 and QUESTIONANSWER2 application properties when the window closes. The
 * constructor clears both answers and sets customer_mode to ADD. The keypad and Enter key fill the
 * account box, then the name box. Saving counts matching ACCT rows in CUSTOMER for Globals.StoreNo
 * and fills the answers only when that count is zero. The Auto button can instead generate the
 * account from the store's customer count.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;
using Wpf.Ui.Controls;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using System.Data.SqlClient;
using Wpf.Ui.Gallery.Services.Contracts;
using System.Net.Http;

namespace Wpf.Ui.Gallery.Views.Windows
{
    /// <summary>
    /// Interaction logic for CustomerAddWindow.xaml
    /// </summary>
    public partial class CustomerAddWindow : FluentWindow, IWindow
    {
        /// <summary>
        /// Writing tbLabel1.Text inside TextChangeEvent can raise that handler again; while this is
        /// true the nested call does nothing, so formatting cannot recurse.
        /// </summary>
        bool bFormat = false;
        public CustomerAddWindow()
        {
            InitializeComponent();

            // The name box (tbLabel2) is upper-cased, as CustomerPage does with NAME.
            if (Globals.UppercaseName)
            {
                tbLabel2.CharacterCasing = CharacterCasing.Upper;
            }

            // Both answers start empty, so closing the window any way other than a successful save
            // leaves them empty.
            Application.Current.Properties["QUESTIONANSWER1"] = "";
            Label2.Visibility = Visibility.Collapsed;
            Application.Current.Properties["customer_mode"] = "ADD";
            Application.Current.Properties["QUESTIONANSWER2"] = "";
            tbLabel1.Focus();
        }

        /// <summary>
        /// Appends the pressed keypad button's Content to the account box; null content appends
        /// nothing, and refocusing keeps keyboard input in that box.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            tbLabel1.Text += b.Content?.ToString();
            tbLabel1.Focus();
        }

        /// <summary>
        /// Clears the whole account box rather than removing one character.
        /// </summary>
        private void Button_Click_Del(object sender, RoutedEventArgs e)
        {
            tbLabel1.Text = "";
            tbLabel1.Focus();
        }

        private void LoginClick(object sender, RoutedEventArgs e)
        {
            // Only an exactly empty string is rejected here.
            if (tbLabel1.Text == "" || tbLabel2.Text == "")
            {
                Utility.ShowMessage("You are required to enter a Phone #/Acct # and a Name To Save");
                return;
            }

            TableDataAccessSQLServerPage rReader = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
            string sSQL = "";

            // Single quotes are doubled, so an account O'1 becomes the literal 'O''1'. The count
            // covers only the current store, so the same account in another store does not block
            // the save.
            sSQL = "SELECT COUNT(*) AS TOTAL FROM CUSTOMER WHERE ACCT = '" + (tbLabel1.Text ?? "").Replace("'", "''") + "' AND STORE = " + Globals.StoreNo;
            rReader.LoadDataTableFromSQL(sSQL);
            var reportFilename = Globals.ReportFileName;
            // Only the text "0" saves; any other result goes to the duplicate message.
            if (rReader.GetColumnByName("TOTAL") == "0")
            {
                Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
                Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
                
                Close();
            }
            else
            {
                Utility.ShowMessage("That Account # is already in the System.  Check their Phone # Again");
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Application.Current.Properties["QUESTIONANSWER1"] = "";
            Application.Current.Properties["QUESTIONANSWER2"] = "";
            Close();
        }

        /// <summary>
        /// Enter in the account box moves focus to the name box, and Enter in the name box runs the
        /// save; other keys are left untouched.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            string temp = e.Key.ToString();

            if (e.Key == Key.Tab)
            {
            }
            if (e.Key == Key.Return)
            {
                if (tbLabel2.IsFocused)
                {
                    LoginClick(sender, e);
                }
                else
                {
                    if (tbLabel1.IsFocused)
                    {
                        tbLabel2.Focus();
                    }
                }
            }
        }

        private void Button_Click_Auto(object sender, RoutedEventArgs e)
        {
            TableDataAccessSQLServerPage rReader = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
            string sSQL = "";

            // For example, 25 customers in the store gives 1025. The box is disabled so the
            // generated number cannot be edited, and an empty result falls back to "1".
            sSQL = "SELECT COUNT(*)+1000 AS TOTAL FROM CUSTOMER WHERE STORE = " + Globals.StoreNo;

            rReader.LoadDataTableFromSQL(sSQL);
            var reportFilename = Globals.ReportFileName;
            if (rReader.GetColumnByName("TOTAL") != "")
            {
                tbLabel1.Text = rReader.GetColumnByName("TOTAL");
                tbLabel1.IsEnabled = false;
            }
            else
            {
                tbLabel1.Text = "1";
                tbLabel1.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs only when Globals.FormatAcct is set; the formatted text replaces the account box
        /// while the guard flag is raised.
        /// </summary>
        private void TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            if (bFormat == false)
            {
                if (Globals.FormatAcct != "")
                {
                    bFormat = true;

                    string sFormatted = Utility.TextBoxTextAccountFormatChanged(sender, e);

                    tbLabel1.Text = sFormatted;

                    bFormat = false;
                }
            }
        }
    }
}
