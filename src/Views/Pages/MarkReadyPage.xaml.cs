/*
 * Marks a laundry ticket as ready: the clerk enters an order number, and the page looks up that
 * invoice for the current store, stamps it with the slot time, location, status and costs, and
 * saves it through a table-access helper. It can then send the customer a ready or pay-invoice
 * email. Every lookup adds a line to the History rich text box. An on-screen keyboard writes into
 * whichever text box has focus. Opening or closing that keyboard, or resizing the page, changes
 * the grid height, which is worked out from the main window height.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows.Controls;
using System.Windows.Documents;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Image = System.Windows.Controls.Image;
using Button = System.Windows.Controls.Button;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for MarkReadyPage.xaml
    /// </summary>
    public partial class MarkReadyPage : Page, INavigableView<DashboardViewModel>
    {

        /// <summary>
        /// Table-access helper bound to the INVOICE table with key column ID. SetSearchGrid loads
        /// one invoice row into it, edits that row, saves it, and then binds its table to the grid.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionGrid;
        Utility utility;

        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// Vertical space in pixels kept free of the grid. When the on-screen keyboard is shown, a
        /// further 130 pixels are kept free.
        /// </summary>
        int gridoffset = 350;
        public MarkReadyPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "MarkReadyPage";
            this.Background = Globals.PageBackgroundBrush;
            // Created before InitializeComponent and given this page. It is ready before any
            // search can run.
            dataCollectionGrid = new TableDataAccessSQLServerPage(@"INVOICE", "ID", this);

            InitializeComponent();

            this.SizeChanged += OnWindowSizeChanged;
            ViewModel = viewModel;

            // Example: with a main window 800 high and the keyboard visible, 800 - 480 = 320,
            // which is more than 100, so the grid is 320 high. If the result is 100 or less, the
            // grid keeps its XAML height.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - (gridoffset) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset);
            }

            // The email checkbox starts from the global setting. The clerk can still change it per
            // ticket.
            if (Globals.SendEmailReady)
            {
                email.IsChecked = true;

            }
            // Focus goes to the order box so the first keystrokes go there.
            tbOrderNoSearch.Focus();

        }
        /// <summary>
        /// Does nothing if there is no store number or the order box is empty. On a match it saves
        /// the ticket as ready and may email the customer. On no match it logs a red line and
        /// beeps. In both cases it rebinds the grid and clears the box for the next ticket.
        /// </summary>
        public void SetSearchGrid()
        {
            if (Globals.StoreNo != null)
            {
                if (tbOrderNoSearch.Text.Length > 0)
                {

                    string orderno = tbOrderNoSearch.Text;
                    long ordernoValue;
                    // If the text is not an integer, TryParse leaves ordernoValue at 0 and the
                    // query looks up order 0. The raw text, not the parsed number, is used in the
                    // log lines and passed to the bill senders.
                    long.TryParse(orderno, NumberStyles.Integer, CultureInfo.InvariantCulture, out ordernoValue);
                    // Joins each invoice to its customer on store and account to get the EMAIL and
                    // ROUTE columns. TOTALDUE is worked out as AMT - AMTPAID. The store number is
                    // bound as @Parameter1.
                    string str = "SELECT I.ID,I.ORDERNO,I.ACCT,I.NAME,cast(I.datein as date) AS DATEIN,I.DATESLOTTED,I.STATUS,I.LOCATION,I.GUID,I.STORE,C.EMAIL,I.WASHCOST,I.DRYCOST,I.QTY,C.ROUTE , I.AMT - I.AMTPAID TOTALDUE FROM INVOICE I INNER JOIN CUSTOMER C ON C.STORE = I.STORE AND C.ACCT = I.ACCT WHERE I.STORE = @Parameter1 and I.ORDERNO = " + ordernoValue.ToString(CultureInfo.InvariantCulture) + "  ORDER BY I.ORDERNO";
                    dataCollectionGrid.LoadDataTableFromSQL(str, Globals.StoreNo, "", "", "");
                    string Totaldue = "";
                    if (dataCollectionGrid.FoundRows())
                    {

                        // The change is recorded in the transaction log with the user ID, account
                        // and order number before any column is edited.
                        ViewModel.TransactionChanges("Marked Ready by " + Globals.UserID, dataCollectionGrid.GetColumnByName("ACCT"), dataCollectionGrid.GetColumnByName("ORDERNO"), "CHANGE");
                        Pieces.Text = dataCollectionGrid.GetColumnByName("QTY");
                        // Any ROUTE other than empty or "0" counts as a delivery customer. This
                        // choice later picks the delivery wording for the email.
                        if (dataCollectionGrid.GetColumnByName("ROUTE") != "" && dataCollectionGrid.GetColumnByName("ROUTE") != "0")
                            delivery.IsChecked = true;
                        else
                            delivery.IsChecked = false;
                        
                        // Example: 3:05:09 PM on 2 March gives "yyyy-03-02 3:05:09 PM" in the
                        // stated pattern. The hour has no leading zero and AM or PM is added.
                        dataCollectionGrid.SetColumnByName("DATESLOTTED", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionGrid.SetColumnByName("LOCATION", LOCATION.Text.ToString());
                        // PLANT and ALTERATION only record where the ticket is. Any other location
                        // text, including empty, also sets STATUS to R.
                        if (LOCATION.Text.ToString() != "PLANT" && LOCATION.Text.ToString() != "ALTERATION")
                        {
                            dataCollectionGrid.SetColumnByName("STATUS", "R");
                        }
                        Totaldue = dataCollectionGrid.GetColumnByName("TOTALDUE");
                        // Removes the currency sign, the thousands separators and the decimal
                        // point. For example, "$1,234.50" becomes "123450", which is passed to the
                        // bill senders as Totaldue.
                        Totaldue = Totaldue.Replace("$", "");
                        Totaldue = Totaldue.Replace(",", "");
                        Totaldue = Totaldue.Replace(".", "");
                        dataCollectionGrid.SetColumnByName("DRYCOST", tbDryCost.Text);
                        dataCollectionGrid.SetColumnByName("WASHCOST", tbWashCost.Text);
                        // Saved once, after all five columns are set. A failed Save call stops the
                        // method before any email is sent.
                        dataCollectionGrid.Save();
                        AddLineToRichTextBoxGreen("Ticket # " + orderno + " Marked Ready!\n ", 8);

                        
                        // A message is sent only when the email box is ticked and the customer row
                        // has an address. The stripe-bill box picks a plain notice or a
                        // pay-invoice bill. The delivery box picks the wording.
                        if (email.IsChecked == true && dataCollectionGrid.GetColumnByName("EMAIL") != "")
                        {
                            string strTo = dataCollectionGrid.GetColumnByName("EMAIL");
                            // Addresses containing "@" go through the Twilio senders. The bill
                            // variants also get the stripped total and the order number as typed.
                            if (Globals.SendWithTwilio && strTo.IndexOf("@") > -1)
                            {
                                if (stripebill.IsChecked == false)
                                {
                                    if (delivery.IsChecked == true)
                                    {
                                        Utility.SendEmailTwilio(strTo, "Delivery Ticket Ready to be Delivered " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready for Delivery. " + Globals.StoreCity, false, "", "");
                                        AddLineToRichTextBoxGreen("   Email Sent to " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
                                    }
                                    else
                                    {
                                        Utility.SendEmailTwilio(strTo, "Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready to Pickup at the Store. " + Globals.StoreCity, false, "", "");
                                        AddLineToRichTextBoxGreen("   Email Sent to " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
                                    }

                                }
                                else
                                {
                                    if (delivery.IsChecked == true)
                                    {
                                        Utility.SendEmailBillTwilioAsync(strTo, "Pay Invoice - Delivery Ticket Ready to be Delivered " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready for Delivery. " + Globals.StoreCity, Totaldue, orderno, false);
                                        AddLineToRichTextBoxGreen("   Email Bill Sent to " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
                                    }
                                    else
                                    {
                                        Utility.SendEmailBillTwilioAsync(strTo, "Pay Invoice - Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready to Pickup at the Store. " + Globals.StoreCity, Totaldue, orderno, false);
                                        AddLineToRichTextBoxGreen("   Email Bill Sent to " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
                                    }

                                }
                            }
                            else if (Globals.SendWithTwilio && strTo != "")
                            {
                                if (stripebill.IsChecked == false)
                                {
                                    if (delivery.IsChecked == true)
                                    {
                                        Utility.SendEmail(strTo, "Delivery Ticket Ready to be Delivered " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready for Delivery. " + Globals.StoreCity, false, "", "");
                                    }
                                    else
                                    {
                                        Utility.SendEmail(strTo, "Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready to Pickup at the Store. " + Globals.StoreCity, false, "", "");
                                    }
                                }
                                else
                                {
                                    if (delivery.IsChecked == true)
                                    {
                                        Utility.SendEmailBillAsync(strTo, "Pay Invoice - Delivery Ticket Ready to be Delivered " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready for Delivery. " + Globals.StoreCity, Totaldue, orderno, false);
                                    }
                                    else
                                    {
                                        Utility.SendEmailBillAsync(strTo, "Pay Invoice - Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready to Pickup at the Store. " + Globals.StoreCity, Totaldue, orderno, false);
                                    }
                                }
                                AddLineToRichTextBoxGreen("   Email Bill Sent to " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
                            }
                        }
                    }
                    else
                    {
                        // Nothing is saved or sent for an unmatched ticket. The beep signals the
                        // miss to the clerk.
                        AddLineToRichTextBoxRed("Ticket # " + orderno + " Not Found!\n ", 8);
                        System.Media.SystemSounds.Beep.Play();
                    }
                    // Runs whether or not a row was found, so the grid always shows the latest
                    // lookup result, which may be empty. The box is then cleared and focused for
                    // the next order number.
                    dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
                    tbOrderNoSearch.Text = "";
                    tbOrderNoSearch.Focus();

                }
            }
        }
        /// <summary>
        /// Adds one paragraph to the end of the History document.
        /// LineStackingStrategy.BlockLineHeight makes each entry use the given line height, 8 at
        /// every call site, whatever the font size.
        /// </summary>
        private void AddLineToRichTextBoxGreen(string text, double lineHeight)
        {
            Paragraph newParagraph = new Paragraph(new Run(text))
            {
                LineHeight = lineHeight, // Set the line height as needed

                Foreground = new SolidColorBrush(Colors.Black), // Set the foreground color
                Background = new SolidColorBrush(Colors.White), // Set the background color

                LineStackingStrategy = LineStackingStrategy.BlockLineHeight // Ensure the line height is applied
            };
            History.Document.Blocks.Add(newParagraph);


        }
        /// <summary>
        /// Used for the not-found message. It adds its paragraph in the same way as the helper
        /// above.
        /// </summary>
        private void AddLineToRichTextBoxRed(string text, double lineHeight)
        {
            Paragraph newParagraph = new Paragraph(new Run(text))
            {
                LineHeight = lineHeight, // Set the line height as needed

                Foreground = new SolidColorBrush(Colors.Black), // Set the foreground color
                Background = new SolidColorBrush(Colors.White), // Set the background color 

                LineStackingStrategy = LineStackingStrategy.BlockLineHeight // Ensure the line height is applied
            };
            History.Document.Blocks.Add(newParagraph);


        }
        /// <summary>
        /// Applies the same sizing rule as the constructor each time the page size changes, so the
        /// grid follows the main window height.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - (gridoffset) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset);
            }
        }
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // The key's Tag is appended to the focused text box, the one the Del key works on.
            IInputElement currentFocus = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            // Focus is first found in the first open window and then given back to that element.
            // The key's text goes into the box the clerk was typing in.
            Keyboard.Focus(currentFocus);
            if (sender is Border border && currentFocus is System.Windows.Controls.TextBox txtbox)
                txtbox.Text = txtbox.Text + border.Tag.ToString();
        }
        /// <summary>
        /// Leaves the page by asking the view model to open the Dashboard card. Close does the
        /// same.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");

        }
        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
                ViewModel.OnCardClick("Dashboard");
        }

        /// <summary>
        /// Handler with an empty body. Changing the selection has no effect.
        /// </summary>
        private void dgGridSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Shows or hides the keyboard. The first height set is clamped at zero. The second set
        /// replaces it only when the result is more than 100. Example: with a window 400 high and
        /// the keyboard shown, 400 - 480 clamps to 0 and the grid stays at 0.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                dgGrid.Height = Math.Max(0.0, Application.Current.MainWindow.Height - (gridoffset));
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                dgGrid.Height = Math.Max(0.0, Application.Current.MainWindow.Height - (gridoffset + 130));
            }
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - (gridoffset) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset);
            }
        }
        /// <summary>
        /// Save, Delete and Add have empty handlers. Saving happens only inside SetSearchGrid.
        /// </summary>
        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
        }
        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Backspace for the on-screen keyboard. It removes the last character of the focused text
        /// box. It does nothing if focus is not on a text box or the box is empty.
        /// </summary>
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            IInputElement currentFocus = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            Keyboard.Focus(currentFocus);
            System.Windows.Controls.TextBox txtbox = currentFocus as System.Windows.Controls.TextBox;
            if (txtbox != null && txtbox.Text.Length > 0)
            {
                txtbox.Text = txtbox.Text.Substring(0, txtbox.Text.Length - 1);
            }

        }
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Runs the same lookup-and-mark flow that the search button triggers.
        /// </summary>
        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
           SetSearchGrid();
        }
        /// <summary>
        /// Clears both the order number and the location, so the next ticket is set to status R
        /// unless a location is picked again.
        /// </summary>
        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            tbOrderNoSearch.Text = "";
            LOCATION.Text = "";
            tbOrderNoSearch.Focus();
        }
        /// <summary>
        /// SetSearchGrid reads this location. Choosing PLANT or ALTERATION stops the ticket's
        /// status from being set to R.
        /// </summary>
        private void CheckBox_plant(object sender, RoutedEventArgs e)
        {
            LOCATION.Text = "PLANT";
        }
        private void CheckBox_alteration(object sender, RoutedEventArgs e)
        {
            LOCATION.Text = "ALTERATION";
        }
        /// <summary>
        /// Prints the report defined by TicketMarkedToday.xml.
        /// </summary>
        private void Button_ClickReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("TicketMarkedToday.xml");
        }

        /// <summary>
        /// Opens textmessage.txt from the user's desktop in Notepad through the shell. Any error,
        /// such as Notepad failing to start, is shown in an alert instead of being thrown.
        /// </summary>
        private void CheckBox_note(object sender, RoutedEventArgs e)
        {
            try
            {
                string filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "textmessage.txt");

                // Open the file in Notepad using Process.Start
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = "notepad.exe",
                    Arguments = filePath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Utility.ShowAlert($"Error: {ex.Message}");
            }
        }


    }
}
