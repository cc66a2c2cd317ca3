/*
 * Runs an inventory scan screen: each ticket number typed or keyed in is looked up in the INVOICE
 * table for the current store and stamped with the scan time. Rows with status I, R or Q are
 * marked OK, and P, D or V are recorded as errors. A green or red line for each scan goes into the
 * History box. Other buttons reset the scan marks for the store, print inventory reports, email
 * customers with old uncollected orders, and toggle an on-screen keyboard whose visibility decides
 * how tall the results grid is.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Pages;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for InventoryPage.xaml
    /// </summary>
    public partial class InventoryPage : Page, Wpf.Ui.Controls.INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Made once in the constructor for the INVOICE table keyed on ID, then reused by every
        /// scan and by the inventory reset.
        /// </summary>
        private TableDataAccessSQLServerPage? dataCollectionGrid;
        /// <summary>
        /// Stays null until an email run is confirmed, and is then replaced by a new INVOICE
        /// accessor keyed on ACCT for each run.
        /// </summary>
        private TableDataAccessSQLServerPage? dataCollectionEmail;
        public DashboardViewModel ViewModel { get; }
        private Utility utility = new Utility();
        /// <summary>
        /// Pixels subtracted from the main window height to size the grid, with 130 more taken off
        /// while the keyboard shows: an 800 window gives 450 with the keyboard hidden and 320 with
        /// it shown.
        /// </summary>
        private int gridoffset = 350; //Default Grid Height Set - 350
        public InventoryPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "InventoryPage";
            // Created before InitializeComponent, so the accessor exists before any XAML-wired
            // handler can run a search.
            this.dataCollectionGrid = new TableDataAccessSQLServerPage("INVOICE","ID",null);
            this.Background = Globals.PageBackgroundBrush;
            this.InitializeComponent();
            // Resizes the grid again each time the page size changes, using the same rule as the
            // constructor.
            this.SizeChanged += OnWindowSizeChanged; // Event Handler - Screen Size Changed

            //Here you can set your datacontext or an instance of your ViewModel on the ViewModel property
            this.ViewModel = viewModel;

            //Hide Keyboard and adjust grid display - Default keyboard to hide at startup
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                //Adjust grid fixed size
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                //Adjust grid fixed size
                if ((Application.Current.MainWindow.Height - gridoffset) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
            // Puts the cursor in the ticket box so the first scan or keypress lands there.
            tbOrderNoSearch.Focus();
        }

        /// <summary>
        /// Does nothing unless a store number is set and the ticket box has text, so pressing
        /// Search with an empty box has no effect.
        /// </summary>
        public void SetSearchGrid()
        {
            if (Globals.StoreNo != null && tbOrderNoSearch.Text.Length > 0)
            {
                string ticketno = tbOrderNoSearch.Text;
                string? sqlCommand;
                // Single quotes in the ticket text are doubled so the text stays one SQL string
                // literal, and style 101 turns the date columns into plain date strings.
                sqlCommand = "SELECT ID," +
                              "ORDERNO," +
                              "ACCT," +
                              "NAME," +
                              "CONVERT(VARCHAR, DATEIN, 101)  AS DATEIN," +
                              "CONVERT(VARCHAR, DATESLOTTED, 101)  AS DATESLOTTED," +
                              "STATUS," +
                              "LOCATION," +
                              "GUID," +
                              "STORE," +
                              "INVENTORYERROR," +
                              "CONVERT(VARCHAR, INVENTORYDATE, 101)  AS INVENTORYDATE" +
                              " FROM INVOICE WHERE STORE = " + Globals.StoreNo + " and ORDERNO = '" + ticketno.Replace("'", "''") + "'" +
                              "  ORDER BY ORDERNO";
                dataCollectionGrid.LoadDataTableFromSQL(sqlCommand, Globals.StoreNo, "", "", "");
                if (dataCollectionGrid.FoundRows())
                {
                    // The scan time is stamped on every row that is found, whatever its status. A
                    // status outside the three branches below keeps its old INVENTORYERROR but
                    // still gets the new date.
                    dataCollectionGrid.SetColumnByName("INVENTORYDATE", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                    // I, R and Q count as a good scan.
                    if (dataCollectionGrid.GetColumnByName("STATUS") == "I" || dataCollectionGrid.GetColumnByName("STATUS") == "R" || dataCollectionGrid.GetColumnByName("STATUS") == "Q")
                    {
                        dataCollectionGrid.SetColumnByName("INVENTORYERROR", "OK");
                        AddLineToRichTextBoxGreen("OK - Ticket # " + ticketno + " \n ", 8);
                    }
                    else if (dataCollectionGrid.GetColumnByName("STATUS") == "P" || dataCollectionGrid.GetColumnByName("STATUS") == "D")
                    {
                        AddLineToRichTextBoxRed("ERROR - Ticket # " + ticketno + " PICKED UP" + "\n ", 8);
                        dataCollectionGrid.SetColumnByName("INVENTORYERROR", "ERROR: TICKET PICKED UP");
                    }
                    else if (dataCollectionGrid.GetColumnByName("STATUS") == "V")
                    {
                        AddLineToRichTextBoxRed("ERROR - Ticket # " + ticketno + " VOIDED" + "\n ", 8);
                        dataCollectionGrid.SetColumnByName("INVENTORYERROR", "ERROR: TICKET VOIDED");
                    }
                    // Save runs for every found row, so the date stamp is written even when no
                    // status branch matched.
                    dataCollectionGrid.Save();
                }
                else
                {
                    // Only a history line is written when the ticket is missing, and nothing is
                    // saved.
                    AddLineToRichTextBoxRed("Ticket # " + ticketno + " Not Found!" + "\n ", 8);
                
                }
                // The grid is rebound to the table after every search, found or not.
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
                // Clearing the box and refocusing it readies the page for the next scan with no
                // extra click.
                tbOrderNoSearch.Text = "";
                tbOrderNoSearch.Focus();
            }
        }

        /// <summary>
        /// The fixed LineHeight together with BlockLineHeight keeps each history entry at the
        /// height given (8 from every caller here), whatever the font.
        /// </summary>
        private void AddLineToRichTextBoxGreen(string text, double lineHeight)
        {
            // Create a new Paragraph with the given text and set its line height
            Paragraph paragraph = new Paragraph(new Run(text))
            {
                LineHeight = lineHeight,
                Foreground = new SolidColorBrush(Colors.Green),  // Set text color to Green
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight
            };

            // Append the paragraph to the RichTextBox's document
            History.Document.Blocks.Add(paragraph);
        }

        /// <summary>
        /// Same as the green version except for the red brush. It is used for not-found, picked-up
        /// and voided tickets.
        /// </summary>
        private void AddLineToRichTextBoxRed(string text, double lineHeight)
        {
            // Create a new Paragraph with the given text and set its line height
            Paragraph paragraph = new Paragraph(new Run(text))
            {
                LineHeight = lineHeight,
                Foreground = new SolidColorBrush(Colors.Red),  // Set text color to Red
                LineStackingStrategy = LineStackingStrategy.BlockLineHeight
            };

            // Append the paragraph to the RichTextBox's document
            History.Document.Blocks.Add(paragraph);
        }


        /// <summary>
        /// Keeps the grid height rule when the window is resized. If the result would be 100 or
        /// less, the height is left unchanged.
        /// </summary>
        void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //Adjust keyboard and gird display 
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                //Adjust grid fixed size
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                //Adjust grid fixed size
                if ((Application.Current.MainWindow.Height - gridoffset) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
        }

        /// <summary>
        /// Handler for on-screen keyboard keys: only a Border whose child is a Label adds anything,
        /// and it appends that label's text to the ticket box.
        /// </summary>
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                if (border.Child is Label label)
                {
                    tbOrderNoSearch.Text = tbOrderNoSearch.Text + label.Content.ToString();
                }
            }
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            // Cancel and Close both navigate back to the Dashboard card.
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void dgGridSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Flips the keyboard's visibility, then sets the grid height twice. The first value is
        /// clamped at zero, and the second replaces it only when the room left is over 100. For
        /// example, a 400 window showing the keyboard gives max(0, -80) = 0, and the second step is
        /// skipped, so the grid is 0 high.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {

            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
                dgGrid.Height = Math.Max(0.0, Application.Current.MainWindow.Height - gridoffset);
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
                dgGrid.Height = Math.Max(0.0, Application.Current.MainWindow.Height - (gridoffset + 130));
            }

            //Adjust keyboard and gird display 
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                //Adjust grid fixed size
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                //Adjust grid fixed size
                if ((Application.Current.MainWindow.Height - gridoffset) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }

        }

        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Backspace key: it acts on whatever has focus in the first application window, and only a
        /// TextBox with at least one character loses its last character.
        /// </summary>
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // Get the currently focused element
            var focusedElement = FocusManager.GetFocusedElement(Application.Current.Windows[0]);

            // Set focus back to the control if needed
            Keyboard.Focus(focusedElement);

            // Remove the last letter from the focused text box
            if (focusedElement is TextBox textBox && textBox.Text.Length > 0)
            {
                textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
            }
        }

        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {


        }

        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
            // Searching runs the same lookup, stamp and save as a scan.
            SetSearchGrid();
        }

        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            // Only the box is cleared; the grid and history keep their contents.
            tbOrderNoSearch.Text = "";
            tbOrderNoSearch.Focus();
        }

        private void Button_ClickInventoryStart(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer continues; any other result leaves the stored scan data as it is.
            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Start a New Inventory? This will remove previous Scan Ticket.");
            if (result == MessageBoxResult.Yes)
            {
                // Sets INVENTORYDATE and INVENTORYERROR back to NULL on every invoice of the
                // store, so a new pass starts with no ticket marked as scanned.
                string sqlQuery = "UPDATE INVOICE SET INVENTORYDATE = NULL, INVENTORYERROR = NULL WHERE STORE =  " + Globals.StoreNo;
                dataCollectionGrid.ExecuteNonQuery(sqlQuery);
                Utility.ShowMessage("Previous Inventory has been Cleared.  Start Scanning Tickets!");
                tbOrderNoSearch.Text = "";
                tbOrderNoSearch.Focus();
            }
        }

        private void Button_ClickInventoryReport(object sender, RoutedEventArgs e)
        {
            // Printing is passed to Utility by report file name; this one and the missing report
            // use different definitions.
            Utility.PrintReport("InventoryIssues.xml");        
        }

        private void Button_Click_Reports(object sender, RoutedEventArgs e)
        {
            // Opens the ReportInventory card through the view model rather than printing here.
            ViewModel.OnCardClick("ReportInventory");
        }

        private void Button_ClickInventoryMissing(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("InventoryMissing.xml");
        }

        private void Button_ClickEmail(object sender, RoutedEventArgs e)
        {
            // Nothing is queried or sent unless the user confirms.
            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to send email/sms reminders to pickup orders that are over 30 days?");
            if (result == MessageBoxResult.Yes)
            {
                dataCollectionEmail = new TableDataAccessSQLServerPage("INVOICE", "ACCT", null);
                dataCollectionEmail.LoadDataTableFromSQL("SELECT Distinct C.NAME, C.EMAIL, I.ACCT FROM INVOICE I INNER JOIN CUSTOMER C " +
                                                                        " ON I.ACCT = C.ACCT " +
                                                                        " AND I.STORE = C.STORE WHERE I.STORE = " + Globals.StoreNo +
                                                                        " AND I.STATUS IN ('I','R')" +
                                                                        " AND CAST(I.DATEOUT AS DATE) < CAST(GETDATE()-30 AS DATE)" +
                                                                        " AND C.EMAIL != ''" +
                                                                        " ORDER BY I.ACCT");
                // Counts only the emails actually handed to SendEmail, for the closing message.
                int emailcnt = 0;
                for (int i = 0; i < dataCollectionEmail.dt.Rows.Count; i++)
                {
                    // Rows are visited by index, and each must be made current before
                    // GetColumnByName reads from it.
                    dataCollectionEmail.SetCurrentRecord(i);
                    // A second check for an empty email, so a blank address is never counted or
                    // sent.
                    if (dataCollectionEmail.GetColumnByName("EMAIL") != "")
                    {
                        emailcnt++;
                        string body = "Pickup Reminder for " + dataCollectionEmail.GetColumnByName("NAME") +
                            " Account #: " + dataCollectionEmail.GetColumnByName("ACCT") + " \n" +
                            " Please Come by and Pickup your Items at the Store.";

                        // One email goes to each selected row, with the store name in the subject
                        // and the customer's name and account in the body.
                        Utility.SendEmail(dataCollectionEmail.GetColumnByName("EMAIL"), "Pickup Reminder from " + Globals.StoreName , body, false, "", "");
                    }
                }
                // Reports how many emails were handed off; it is 0 when no rows qualified.
                Utility.ShowMessage("Email Reminders have all been Sent. We sent " + emailcnt.ToString() + " Emails.");
            }
        }
    }
}
