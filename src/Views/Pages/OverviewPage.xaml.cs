/*
 * Code-behind for a WPF dashboard page that shows per-store ticket totals, lists matching invoices
 * in a text box, and sends card clicks to other pages through the view model. The constructor
 * hides each card whose Globals feature flag is false, and ClickTotals runs eight scalar SQL
 * queries filtered by Globals.StoreNo, writing each result to a TextBlock. Each list button shows
 * a PleaseWait window, pumps the dispatcher once so that window can render, replaces
 * ViewModel.dataCollectionInvoice with a fresh INVOICE accessor, loads a table from a SQL string,
 * and rebuilds TicketStatusTextBox row by row before closing the window. Export buttons write that
 * text box to a file and open it in an external program, and the exit button offers an .ini backup
 * before shutting the application down. Queries run on the UI thread, so the page stops responding
 * until each one returns.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class OverviewPage : INavigableView<ViewModels.Pages.DashboardViewModel>
    {
        /// <summary>
        /// Set once in the constructor. Every list handler replaces its dataCollectionInvoice and
        /// then reads rows back through it, so that member is shared, short-lived state.
        /// </summary>
        public ViewModels.Pages.DashboardViewModel ViewModel
        {
            get;
        }

        /// <summary>
        /// Reads ActualHeight, which holds the laid-out height of the page, so the result depends
        /// on layout having run.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The list box takes the page height minus a fixed 400 for the tile rows and buttons;
            // on a page 900 high it gets 500. Below 400 the result is held at 0, since WPF rejects a
            // negative Height.
            TicketStatusTextBox.MaxHeight = Math.Max(0, ActualHeight - 400);
            // Setting Height to the same value as MaxHeight fixes the box at that size, so it does
            // not shrink to fit short text.
            TicketStatusTextBox.Height = Math.Max(0, ActualHeight - 400);
        }

        /// <summary>
        /// Repeats the Loaded formula so the box follows resizing. When the page grows from 900 to
        /// 1000, the box grows from 500 to 600. The 400 must stay the same as in Window_Loaded or
        /// the two events will disagree.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the page's ActualHeight rather than e.NewSize. Both give the same value when
            // this handler is attached to the page itself.
            TicketStatusTextBox.MaxHeight = Math.Max(0, ActualHeight - 400);
            TicketStatusTextBox.Height = Math.Max(0, ActualHeight - 400);
        }


        public OverviewPage(ViewModels.Pages.DashboardViewModel viewModel)
        {
            // This is assigned before InitializeComponent, so a Background set in the XAML markup
            // would replace it.
            Background = Globals.PageBackgroundBrush;
            // The named cards below exist only after InitializeComponent, so every visibility
            // check must follow this call.
            InitializeComponent();
            ViewModel = viewModel;

            // Collapsed removes a card from layout, so the remaining cards close the gap; Hidden
            // would keep its space. A card whose flag is true keeps whatever Visibility the markup
            // gives it.
            if (Globals.ENABLEACCOUNT == false)
            {
                AccountsCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLECASHDRAWER == false)
            {
                CashboxCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEDELIVERY == false)
            {
                DeliveryCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLECUSTOMER == false)
            {
                CustomerTicketCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEEDIT == false)
            {
                EditTicketCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEWRITE == false)
            {
                WriteTicketCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEPICKUP == false)
            {
                PickupTicketCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEINVENTORY == false)
            {
                InventoryCard.Visibility = Visibility.Collapsed;
            }
            // The flag name differs from the card name here. ENABLETAG controls GarmentCard, whose
            // button opens the "GarmentTag" page.
            if (Globals.ENABLETAG == false)
            {
                GarmentCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLETIMECARD == false)
            {
                TimecardCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEMARKREADY == false)
            {
                MarkTicketCard.Visibility = Visibility.Collapsed;
            }
            if (Globals.ENABLEASSIGNLOCATION == false)
            {
                AssignTicketCard.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Nothing in the constructor calls this method, so the totals keep their markup values
        /// until Button_ClickRefresh runs it. Each query gets a new accessor, and each scalar comes
        /// back as a double that is formatted per field. The sales sum uses F2, so 1234.5 shows as
        /// "1234.50". The counts use F0, so 7.0 shows as "7".
        /// </summary>
        private void ClickTotals()
        {

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // CAST to DATE drops the time part, so a ticket taken in at any time today matches.
            // StoreNo is joined into the SQL text without quotes, so it must hold text that SQL
            // Server parses as a literal, such as a number.
            double xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select sum(AMT) from INVOICE where CAST(DATEIN AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " AND STATUS != 'V' ");
            totalsales.Text = xX.ToString("F2");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // Counts today's STATUS 'V' rows, the same set that Button_ClickVoid lists.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from INVOICE where CAST(DATEIN AS DATE) = CAST(GETDATE() AS DATE)  AND STATUS = 'V' AND store = " + Globals.StoreNo + " ");
            totalvoids.Text = xX.ToString("F0");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // Has no date filter, so the count covers every STATUS 'Q' invoice the store holds.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from INVOICE where STATUS = 'Q' AND store = " + Globals.StoreNo + " ");
            totalquick.Text = xX.ToString("F0");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // Also has no date filter. It counts every STATUS 'I' invoice for the store.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from INVOICE where STATUS = 'I'  and store = " + Globals.StoreNo + " ");
            totalinprocess.Text = xX.ToString("F0");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // The comparison is strict. A STATUS 'I' ticket whose DATEOUT is today is not counted;
            // one whose DATEOUT was yesterday is.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from INVOICE where STATUS ='I' AND CAST(DATEOUT AS DATE) < CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " ");
            totaloverdue.Text = xX.ToString("F0");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // Reads the CUSTOMER table even though the accessor was built for INVOICE, because the
            // SQL text alone picks the table. GETDATE() - 30 subtracts 30 days, and the strict >
            // means a customer opened exactly 30 days ago is left out.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from CUSTOMER where CAST(OPENDATE AS DATE) > CAST(GETDATE() - 30 AS DATE) and store = " + Globals.StoreNo + " ");
            totalnewcust.Text = xX.ToString("F0");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // Zero-amount tickets taken in today, excluding STATUS 'V'. This matches the filter in
            // Button_ClickZero.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from INVOICE where AMT = 0 AND CAST(DATEIN AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + "  AND STATUS != 'V'");
            totalzero.Text = xX.ToString("F0");

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");
            // Matches on DATESLOTTED, not DATEIN, so a ticket taken in earlier but given STATUS
            // 'R' today is counted.
            xX = ViewModel.dataCollectionInvoice.GetDataDoubleExecuteSQL("select COUNT(*) from INVOICE where STATUS = 'R' AND CAST(DATESLOTTED AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " ");
            totalready.Text = xX.ToString("F0");

        }


        /// <summary>
        /// Passes a page key string to ViewModel.OnCardClick. The write, pickup and customer cards
        /// all pass "Dashboard", so those three buttons lead to the same target.
        /// </summary>
        private void WriteTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void PickupTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }
        /// <summary>
        /// The key must match one the view model recognises. This handler and the ones after it
        /// each pass a different key.
        /// </summary>
        private void EditTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("TicketSearch");
        }

        private void AssignTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("AssignLocation");
        }

        private void MarkTicketButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("MarkReady");
        }
        private void CustomerButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void AccountButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("AccountSearch");
        }
        private void CashboxButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("CashDrawerSearch");
        }

        private void DeliveryButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("DeliverySearch");
        }

        private void InventoryButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Inventory");
        }

        private void GarmentButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("GarmentTag");
        }


        /// <summary>
        /// ShowDialog blocks until the login window closes. With Owner null the window has no
        /// parent, so CenterScreen centres it on the screen rather than over the main window.
        /// </summary>
        private void TimecardButton_Click(object sender, RoutedEventArgs e)
        {
            var window = new CounterLoginWindow();
            window.Owner = null;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();

            // Read only after ShowDialog returns, so this sees whatever the login window left in
            // Globals.UserID. When that value is empty, the main window is closed.
            if (Globals.UserID == "")
            {
                Utility.ShowMessage("Closing Follow 2");
                Application.Current.MainWindow.Close();
            }
        }

        private void Button_ClickRefresh(object sender, RoutedEventArgs e)
        {
            ClickTotals();
        }

        /// <summary>
        /// This is the pattern for every list handler on this page: show a waiting window, let it
        /// render, query, rebuild the text box, then close the window.
        /// </summary>
        private void Button_Clicksales(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            // Show is non-modal, so execution continues. DoEvents then lets the dispatcher render
            // the window before the blocking query starts.
            PW.Show();
            DoEvents();

            // A new accessor replaces the one left by the previous click, so rows from an earlier
            // query cannot leak into this list.
            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            // convert style 101 turns DATEIN into mm/dd/yyyy text and drops the time. The selected
            // column names must match the names passed to GetColumnByName below.
            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN from INVOICE where CAST(DATEIN AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " AND STATUS != 'V'  ORDER BY ORDERNO  ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            // Assigning Text replaces whatever the previous list left. The timestamp uses a
            // 12-hour clock with AM/PM from the tt specifier.
            TicketStatusTextBox.Text = "Todays's Sales - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            // The accessor reads from CurrentRow, so it is set before each group of getters. Zero
            // rows leaves only the header line.
            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                // Builds one line per row in the form ORDERNO  DATEIN  STATUS - NAME  LOCATION
                // Total: x Paid: y. An AMT of 12.5 with AMTPAID 0 gives "Total: 12.50 Paid: 0.00".
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                // The newline goes before each row, so the header stays on the first line and no
                // empty line trails the list.
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        /// <summary>
        /// Same as the sales list, restricted to today's STATUS 'V' rows.
        /// </summary>
        private void Button_ClickVoid(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents2();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN from INVOICE where CAST(DATEIN AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " AND STATUS = 'V'  ORDER BY ORDERNO ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Todays's Voids - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        /// <summary>
        /// No date filter is applied, so every STATUS 'Q' invoice for the store is listed.
        /// </summary>
        private void Button_ClickQuick(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents3();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN from INVOICE where store = " + Globals.StoreNo + " AND STATUS = 'Q'  ORDER BY ORDERNO  ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Total QuickTickets - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        /// <summary>
        /// Lists every STATUS 'I' invoice for the store with no date filter. This is the same set
        /// that the in-process total counts.
        /// </summary>
        private void Button_ClickInprocess(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents4();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN from INVOICE where store = " + Globals.StoreNo + " AND STATUS = 'I'  ORDER BY ORDERNO ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Todays's In Process - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        /// <summary>
        /// Hands a report definition file name to Utility.PrintReport and does not touch the text
        /// box.
        /// </summary>
        private void Button_ClickNew(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerNewThisWeekReport.xml");
        }

        /// <summary>
        /// Same filter as the zero-value total: today, AMT = 0, STATUS not 'V'.
        /// </summary>
        private void Button_ClickZero(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents5();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN from INVOICE where CAST(DATEIN AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " AND STATUS != 'V' AND AMT = 0 ORDER BY ORDERNO ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Todays's Zero Value Tickets - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        /// <summary>
        /// Selects CLASS and DATESLOTTED instead of DATEIN, so the row format below differs from
        /// the other lists.
        /// </summary>
        private void Button_ClickReady(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents6();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            string strSEARCH = "select ORDERNO,CLASS,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATESLOTTED,101) AS DATESLOTTED from INVOICE where CAST(DATESLOTTED AS DATE) = CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " AND STATUS = 'R' ORDER BY ORDERNO ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Todays's Ready Tickets - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                // DATESLOTTED comes back as mm/dd/yyyy text from style 101.
                tempString += "  READY ON: " + ViewModel.dataCollectionInvoice.GetColumnByName("DATESLOTTED").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                // CLASS is read as a double and printed with two decimals, so a class of 3 shows
                // as "Class: 3.00".
                tempString += " Class: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("CLASS").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        /// <summary>
        /// Uses the same overdue filter as ClickTotals. ORDER BY ORDERNO DESC puts the highest
        /// order number first.
        /// </summary>
        private void Button_ClickOverdue(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents7();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN from INVOICE where CAST(DATEOUT AS DATE) < CAST(GETDATE() AS DATE) and store = " + Globals.StoreNo + " AND STATUS = 'I'  ORDER BY ORDERNO DESC";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Overdue Tickets in Production - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();

        }

        private void Button_ClickReport(object sender, RoutedEventArgs e)
        {
            // Writes to a fixed path. File.WriteAllText does not create folders, so the folder
            // must already exist or the call throws, and the error is caught inside
            // SaveAndOpenTextFile.
            SaveAndOpenTextFile(TicketStatusTextBox, @"C:\Follow2\TicketStatus.txt");
        }

        /// <summary>
        /// Static and takes any TextBox, so it depends on no page state. It overwrites the file
        /// each time it runs.
        /// </summary>
        public static void SaveAndOpenTextFile(System.Windows.Controls.TextBox textBox, string filePath)
        {
            try
            {
                // Extract the text from the textBox
                string textToWrite = textBox.Text;

                // Write the text to the specified file
                File.WriteAllText(filePath, textToWrite);

                // Open the file in Notepad
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "notepad.exe",
                    Arguments = filePath,
                    UseShellExecute = false,
                    CreateNoWindow = false      // Allow Notepad to open a new window
                };

                // With UseShellExecute false, notepad.exe is located by the normal executable
                // search. Any failure is only written to Console output, while the desktop export
                // handlers below show Utility.ShowAlert instead.
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                // Handle any errors
                Console.WriteLine("Error: " + ex.Message);
            }
        }


        private void Button_ClickExit(object sender, RoutedEventArgs e)
        {
            // Only an explicit No cancels. Any other result from the question box continues to the
            // exit path.
            System.Windows.MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you Want to Exit Follow?");

            if (result == System.Windows.MessageBoxResult.No)
            {
            }
            else
            {
                // Paths for source and destination files
                string destinationDirectory = @"C:\Follow2Backup";
                // Each backup goes to the same file name, so a new backup replaces the previous
                // one.
                string destinationFile = @"C:\Follow2Backup\BackupFollow2.ini";
                string sourceFile = @"C:\Follow2\Follow2.ini";

                try
                {
                    // Check if the destination directory exists, and create it if it doesn't
                    if (!Directory.Exists(destinationDirectory))
                    {
                        // The backup folder is created even when the user later declines the
                        // backup.
                        Directory.CreateDirectory(destinationDirectory);
                        Console.WriteLine($"Created directory: {destinationDirectory}");
                    }

                    // Check if the source file "Follow2.ini" exists
                    if (File.Exists(sourceFile))
                    {
                        // The backup question is asked only when the source .ini exists. Without
                        // that file the page exits without asking.
                        System.Windows.MessageBoxResult result2 = Utility.MessageBoxQuestion("Would you like to Backup the System?");

                        if (result2 == System.Windows.MessageBoxResult.Yes)
                        {
                            // overwrite: true lets File.Copy replace an earlier backup instead of
                            // throwing.
                            File.Copy(sourceFile, destinationFile, overwrite: true);
                        }
                        Console.WriteLine("BackupFollow2.ini successfully copied to C:\\Follow2.");
                    }
                    else
                    {
                        Console.WriteLine("BackupFollow2.ini not found in C:\\Follow2Backup.");
                    }
                }
                catch (Exception ex)
                {
                    // Copy or folder errors are logged, and control falls through to Shutdown.
                    Console.WriteLine($"Error copying the file: {ex.Message}");
                }
                
                    
                // Sits outside the try/catch, so the application shuts down whether or not the
                // backup succeeded.
                Application.Current.Shutdown();
            }
        }

        

        /// <summary>
        /// Summarises the cashbox table rather than INVOICE, even though the accessor is built with
        /// "INVOICE"; the SQL text decides the table.
        /// </summary>
        private void Button_ClickCash(object sender, RoutedEventArgs e)
        {
            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents8();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            // Groups CASH rows by mm/dd/yyyy text for the current year only. Because every row
            // shares one year, descending string order matches date order: "12/01/..." sorts
            // before "02/15/...". SUM is cast to VARCHAR so the total is read back as text.
            string strSEARCH = "select CONVERT(VARCHAR(10), DATEOUT, 101) AS DATEOUT, CAST(SUM(AMTPAID) AS VARCHAR) AS TOTAL from cashbox where storeno = " + Globals.StoreNo + " AND PAYMENTTYPE = 'CASH' AND YEAR(DATEOUT) = YEAR(GETDATE()) GROUP BY CONVERT(VARCHAR(10), DATEOUT, 101) ORDER BY CONVERT(VARCHAR(10), DATEOUT, 101) DESC";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Prepaid Tickets (Daily Summary) - " + System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");

            // The title ends with a newline and each row starts with one, so a blank line
            // separates the column header from the first row.
            TicketStatusTextBox.Text  += Environment.NewLine;
            TicketStatusTextBox.Text += "Date Out,Total,User";
            TicketStatusTextBox.Text += Environment.NewLine;

            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("DATEOUT").ToUpper();
                // Rows are comma-separated, so the .csv export below splits them into date and
                // total cells.
                tempString += "," + ViewModel.dataCollectionInvoice.GetColumnByName("TOTAL").ToUpper();
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();
        }

        /// <summary>
        /// Writes TicketStatus.txt on the current user's desktop, replacing any earlier file, and
        /// opens it through the shell.
        /// </summary>
        private void Button_ClickNotepad(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set the file path to the desktop
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string filePath = System.IO.Path.Combine(desktopPath, "TicketStatus.txt");

                // Write the text from TicketStatusTextBox to the file
                System.IO.File.WriteAllText(filePath, TicketStatusTextBox.Text);

                // Launch Notepad to open the file
                Process.Start(new ProcessStartInfo
                {
                    FileName = "notepad.exe",
                    Arguments = filePath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // Write or launch failures are shown to the user here instead of going to Console
                // output.
                Utility.ShowAlert("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Saves the same text with a .csv extension. Only lines containing commas, such as the
        /// cash summary rows, split into more than one cell.
        /// </summary>
        private void Button_ClickExcel(object sender, RoutedEventArgs e)
        {
            try
            {
                // Set the file path to the desktop
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string filePath = System.IO.Path.Combine(desktopPath, "TicketStatus.csv");

                // Write the text from TicketStatusTextBox to the file
                System.IO.File.WriteAllText(filePath, TicketStatusTextBox.Text);

                // Launch Excel to open the file
                Process.Start(new ProcessStartInfo
                {
                    FileName = "excel.exe",
                    Arguments = $"\"{filePath}\"",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Utility.ShowAlert("Error: " + ex.Message);
            }
        }



        private void Button_ClickPromiseDate(object sender, RoutedEventArgs e)
        {
            // With no date chosen, the handler leaves the text box and total unchanged.
            if (!dpDatePromised.SelectedDate.HasValue)
            {
                return;
            }
            if ((dpDatePromised.SelectedDate == null))
            {
                return;
            }
            // The old total is cleared before the query so it is not shown while the new list
            // loads.
            totaliPromiseDate.Text = "0";

            var PW = new PleaseWait();
            PW.Owner = null;
            PW.Show();
            DoEvents9();

            ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID");

            // The date is formatted as yyyy-MM-dd text and quoted inside the SQL. CAST(... AS
            // DATE) reads that form the same way whatever the server's language setting.
            string orderdate = dpDatePromised.SelectedDate.Value.ToString("yyyy-MM-dd");

            // Matches STATUS 'I' tickets whose DATEOUT falls on the chosen day. QTY is selected so
            // the loop can total it.
            string strSEARCH = "select ORDERNO,STATUS,NAME,LOCATION,AMT,AMTPAID,convert(varchar,DATEIN,101) AS DATEIN,QTY from INVOICE where store = " + Globals.StoreNo + " AND STATUS = 'I'  AND CAST(DATEOUT AS DATE) = CAST('" + orderdate + "' AS DATE) ORDER BY ORDERNO ";
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSEARCH);

            TicketStatusTextBox.Text = "Promised - " + orderdate;

            int intTEMP = 0;
            for (int i = 0; i < ViewModel.dataCollectionInvoice.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = i;
                // Sums QTY across the listed rows. Three tickets with QTY 2, 5 and 1 give 8.
                intTEMP = intTEMP + ViewModel.dataCollectionInvoice.GetColumnIntegerByName("QTY");

                string tempString = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("DATEIN").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("STATUS").ToUpper();
                tempString += " - " + ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToUpper();
                tempString += "  " + ViewModel.dataCollectionInvoice.GetColumnByName("LOCATION").ToUpper();
                tempString += " Total: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2");
                tempString += " Paid: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                TicketStatusTextBox.Text += Environment.NewLine + tempString;
            }

            PW.Close();
            // Written after the loop, so the total always matches the rows just listed.
            totaliPromiseDate.Text = intTEMP.ToString();
        }



        /// <summary>
        /// Clearing the picker does nothing. Picking a date runs the same query as the promise-date
        /// button, so a selection alone refreshes the list.
        /// </summary>
        private void dpDatePromised_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpDatePromised.SelectedDate.HasValue)
            {
                Button_ClickPromiseDate(sender, e);
            }
        }



        /// <summary>
        /// Pushes a nested dispatcher frame and queues a Background-priority callback that ends it.
        /// Render and input work run at higher priority, so they are processed first and the
        /// waiting window gets drawn. Dispatcher.CurrentDispatcher makes this valid only on the UI
        /// thread.
        /// </summary>
        private static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            // Blocks until the queued callback sets Continue to false. Other handlers on this
            // page, including a second click, can run inside this frame.
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Used by the void list. Its body matches DoEvents, so changing one copy does not change
        /// the others.
        /// </summary>
        private static void DoEvents2()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Used by the quick-ticket list and identical to DoEvents.
        /// </summary>
        private static void DoEvents3()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Used by the in-process list and identical to DoEvents.
        /// </summary>
        private static void DoEvents4()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Used by the zero-value list and identical to DoEvents.
        /// </summary>
        private static void DoEvents5()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Used by the ready list and identical to DoEvents.
        /// </summary>
        private static void DoEvents6()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Used by the overdue list and identical to DoEvents.
        /// </summary>
        private static void DoEvents7()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Used by the cash summary and identical to DoEvents.
        /// </summary>
        private static void DoEvents8()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Used by the promised-date query, including when it runs from a picker selection. Its
        /// body matches DoEvents.
        /// </summary>
        private static void DoEvents9()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new System.Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

    }
}
