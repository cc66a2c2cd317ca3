/*
 * Code-behind for a WPF page whose button handlers print customer account, AR invoice and AR
 * statement reports through Utility helpers, and email statements and invoices one customer at a
 * time. The simple handlers pass a report file name straight to Utility. The heavier ones first
 * run a pass over the CUSTOMER rows of Globals.StoreNo: they compute each account's open AR
 * balance (DUE minus AMTPAID) and write it back with UPDATE statements before printing or
 * emailing. Those passes share one flow: an optional alert, a PleaseWait window, a PrintDateRange
 * dialog whose outcome is read from Globals.WindowStatus, a customer query, a per-account AR
 * query, then the report. Globals.currentReport carries the report name between these steps, and
 * from two click handlers into ARInvoiceEmailfromDateReport, so it must be set before that method
 * runs.
 */
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using Wpf.Ui.Controls;
using System.Windows.Controls;
using System;
using Wpf.Ui.Gallery.Views.Windows;
using System.Windows;
using System.Printing;
using System.Threading.Tasks;

namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.ExpandUp24)]
    public partial class ReportAccountPage : Page, INavigableView<ExpanderViewModel>
    {
        /// <summary>
        /// The view model comes from the caller and is kept only in ViewModel; InitializeComponent
        /// loads the page's XAML before the view model is stored.
        /// </summary>
        public ReportAccountPage(ExpanderViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        /// <summary>
        /// Get-only and assigned once in the constructor, which satisfies
        /// INavigableView&lt;ExpanderViewModel&gt;.
        /// </summary>
        public ExpanderViewModel ViewModel { get; }

        private void TicketListInReport(object sender, RoutedEventArgs e)
        {
            // Hands the ticket listing layout to Utility's date-in range printer; the false flag
            // is passed through unchanged, so whatever it selects is decided inside Utility.
            Utility.PrintDateRangeReportByDateIn("TicketListingSummaryByDateIn.xml", false);
        }

        private void TicketListOutReport(object sender, RoutedEventArgs e)
        {
            // Same call shape as the date-in ticket list, but routed through the date-out range
            // printer with its own layout file.
            Utility.PrintDateRangeReportByDateOut("TicketListingSummaryByDateOut.xml", false);
        }

        private void ReportTicketSummary(object sender, RoutedEventArgs e)
        {
        }
        private void AccountReport1(object sender, RoutedEventArgs e)
        {
            // Prints directly; no date dialog and no balance refresh run on this page first.
            Utility.PrintReport("CustomerAccountReport.xml");
        }
        private void AccountReport2(object sender, RoutedEventArgs e)
        {
            // Reuses the date-out range printer with the AR invoice layout, so the invoice list is
            // chosen by date out rather than date in.
            Utility.PrintDateRangeReportByDateOut("ARInvoiceReport.xml", false);
        }

        /// <summary>
        /// Prints the aged account report. When Globals.ARPreProcess is true, each account
        /// customer's open balance is first recomputed into CUSTOMER.Z. Both branches end with the
        /// same PrintReport call, so the flag only decides whether the refresh runs.
        /// </summary>
        private void AccountReport3(object sender, RoutedEventArgs e)
        {
            
            // When true, the refresh runs synchronously on the UI thread and the print waits until
            // every customer row has been updated.
            if (Globals.ARPreProcess == true)
            {
                // Show PleaseWait window
                var processing_window_2 = new PleaseWait();
                // With no owner the wait window stands on its own; Show is modeless, so the loop
                // below keeps running while it is open.
                processing_window_2.Owner = null;
                processing_window_2.Show();

                // Show processing message
                Utility.ShowMessage("Preprocessing the AR Next.  This will take some Time....");

                // Load customer data
                var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
                // A correlated subquery totals open AR per account customer (ACCOUNT = 1) of the
                // store. Coalesce turns a missing DUE or AMTPAID into 0, so DUE 100 with AMTPAID
                // NULL counts as 100. A customer with no AR rows gets a NULL TOTAL, because SUM
                // over no rows is NULL.
                string tempstrSQL = "SELECT ID,GUID,NAME,ACCOUNT,ACCT,STORE,Z, (SELECT SUM(coalesce(A.DUE,0) - coalesce(A.AMTPAID,0)) AS TOTAL FROM AR A WHERE C.ACCT = A.ACCT AND C.STORE = A.STORENO) AS TOTAL FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo + " AND C.ACCOUNT = 1 ORDER BY C.ACCT";
                dataCollectionCustomer.LoadDataTableFromSQL(tempstrSQL, Globals.StoreNo);

                // Prepare AR data collection
                var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

                // One UPDATE per customer row. Rows arrive ordered by ACCT, so the Title progress
                // advances in ACCT order.
                for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
                {
                    dataCollectionCustomer.SetCurrentRecord(i);
                    // The statement is sent through the AR collection, but its text targets
                    // CUSTOMER. The total goes in as a quoted literal, and the account value
                    // passes through EscapeSql, so an ACCT of AB'1 is written as AB''1 inside the
                    // quotes.
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionCustomer.GetColumnByName("TOTAL") + "' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                    // The Title is reassigned for every customer; after the loop it keeps the last
                    // account processed.
                    this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
                }

                // Close the waiting window
                processing_window_2.Close();

                Utility.PrintReport("CustomerAgedAccountReport.xml");
            }
            else
            {
                // Without preprocessing, CUSTOMER is not updated before this print.
                Utility.PrintReport("CustomerAgedAccountReport.xml");
            }
        }
        
        private void AccountReport4(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerCreditReport.xml");
        }

        private void AccountReport5(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerDiscountReport.xml");
        }

        /// <summary>
        /// Refreshes the stored balances of every account with a nonzero open AR sum, then prints
        /// ARInvoicePreAllAfter.xml. The report name is stored in Globals.currentReport first and
        /// read back for the final PrintReport call, so anything that changes that global while the
        /// dialog is open changes which report prints.
        /// </summary>
        private void InvoiceAllFromaDateReport(object sender, RoutedEventArgs e)
        {
            Globals.currentReport = "ARInvoicePreAllAfter.xml";
            // Show PleaseWait window
            var processing_window  = new PleaseWait();
            // The wait window opens before the date dialog and stays open behind it, so every exit
            // path below has to close it.
            processing_window.Owner = null;
            processing_window.Show();

            // Show PrintDateRange window
            PrintDateRange paymentWindow = new PrintDateRange();
            paymentWindow.Owner = null;
            // ShowDialog blocks this handler until the date dialog closes; only then is
            // Globals.WindowStatus read, and false is treated as a cancel.
            paymentWindow.ShowDialog();

            // If PrintDateRange window was closed with WindowStatus not true, close PleaseWait and return
            if (Globals.WindowStatus == false)
            {
                processing_window.Close();
                return;
            }

            // Load customer data
            var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
            // Picks accounts whose AR sum, taken without coalesce, is nonzero. SUM skips NULL
            // differences, so a row with a NULL DUE or AMTPAID adds nothing here. An account with
            // no AR rows yields NULL, and NULL != 0 is not true, so it is left out. Negative sums
            // (credit balances) are included.
            string tempstrSQL = "SELECT DISTINCT C.ACCT FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo + "  AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 ORDER BY C.ACCT";
            dataCollectionCustomer.LoadDataTableFromSQL(tempstrSQL, Globals.StoreNo);

            // Prepare AR data collection
            var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

            // Each account costs one AR query plus one UPDATE, so N listed accounts mean 2N
            // statements after the customer query.
            for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
            {
                dataCollectionCustomer.SetCurrentRecord(i);
                // Recomputes the balance from only those AR rows whose DATEOUT falls on or before
                // DATEOUTPARAM of this store's STORE row. Both sides are cast to DATE, so times of
                // day are ignored. Example: DUE 100/AMTPAID 40 dated before the cutoff plus DUE 50
                // dated after it gives TOTAL 60. CUSTOMER.ACCOUNT must also be 1.
                string tempstrSQL2 = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                dataCollectionAR.LoadDataTableFromSQL(tempstrSQL2, Globals.StoreNo);
                // There is no row when no AR falls on or before the cutoff, or when the customer
                // is not ACCOUNT = 1. GROUP BY then returns nothing, and the else branch zeros the
                // stored values.
                if (dataCollectionAR.FoundRows() == true)
                {
                    // Writes the cutoff total twice, quoted into Z and unquoted into
                    // ARPREVIOUSBALANCE. The ACCT here comes from the AR result, which equals the
                    // customer's ACCT because the query filters on it.
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionAR.GetColumnByName("ACCT")) + "'");
                }
                else
                {
                    // Resetting both columns to 0 keeps an earlier run's balance from staying on
                    // an account that has nothing up to the cutoff.
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                }
                // Shows the account just handled; the same line ends every per-account loop in
                // this page.
                this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
            }

            // Close the waiting window
            processing_window.Close();
           
            Utility.PrintReport(Globals.currentReport);
        }

        /// <summary>
        /// Runs the same refresh as InvoiceAllFromaDateReport, but first shows an alert about the
        /// From and To dates and then prints ARInvoicePreAll.xml. The SQL text of the two passes is
        /// identical and kept separately, so editing one leaves the other unchanged.
        /// </summary>
        private void InvoiceAllToDateReport(object sender, RoutedEventArgs e)
        {
            Globals.currentReport = "ARInvoicePreAll.xml";
            // The alert is shown before the wait window and date dialog, so the user reads it
            // before choosing dates.
            Utility.ShowAlert("Select the From Date for the Starting Date for the Range and End Date for the To Date");
            // Show PleaseWait window
            var processing_window = new PleaseWait();
            processing_window.Owner = null;
            processing_window.Show();

            // Show PrintDateRange window
            PrintDateRange paymentWindow = new PrintDateRange();
            paymentWindow.Owner = null;
            paymentWindow.ShowDialog();

            // If PrintDateRange window was closed with WindowStatus not true, close PleaseWait and return
            if (Globals.WindowStatus == false)
            {
                processing_window.Close();
                return;
            }

            // Load customer data
            var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
            string tempstrSQL = "SELECT DISTINCT C.ACCT FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo + " AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 ORDER BY C.ACCT";
            dataCollectionCustomer.LoadDataTableFromSQL(tempstrSQL, Globals.StoreNo);

            // Prepare AR data collection
            var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

            for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
            {
                dataCollectionCustomer.SetCurrentRecord(i);
                // The cutoff again comes from STORE.DATEOUTPARAM, not from a date held by this
                // page.
                string tempstrSQL2 = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                dataCollectionAR.LoadDataTableFromSQL(tempstrSQL2, Globals.StoreNo);
                if (dataCollectionAR.FoundRows() == true)
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionAR.GetColumnByName("ACCT")) + "'");
                }
                else
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                }
                this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
            }

            // Close the waiting window
            processing_window.Close();
            // Prints the layout read back from Globals.currentReport, which was set at the top of
            // this handler.
            Utility.PrintReport(Globals.currentReport);
        }

        private void DailyARInvoiceSummaryReport(object sender, RoutedEventArgs e)
        {
            // Uses Utility's single-date printer rather than the range printers used by the other
            // simple handlers.
            Utility.PrintDateReportByDate("InvoiceSummaryReport.xml", false);
        }

        /// <summary>
        /// async void is the event-handler form; awaiting the Task makes exceptions from the worker
        /// method surface on the dispatcher instead of staying in an unobserved Task.
        /// </summary>
        private async void ARStatementfromDateReportAsync(object sender, RoutedEventArgs e)
        {
            await ARStatementfromDateReport();
        }

        /// <summary>
        /// Flow: date dialog, then wait window and confirmation, then a per-account refresh paced
        /// at one second per customer, then ARStatementAll.xml is printed. Only accounts with a
        /// positive AR sum are processed, so credit balances are skipped, unlike the nonzero filter
        /// of the invoice passes.
        /// </summary>
        private async Task ARStatementfromDateReport()
        {
            // Show PrintDateRange window
            PrintDateRange printWindow = new PrintDateRange();
            printWindow.Owner = null;
            printWindow.ShowDialog(); // This window should be modal

            // If the user canceled the print action, return early
            if (Globals.WindowStatus == false)
                return;

            // Show loading window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            // Font size and starting text are set before Show, so the first paint of the wait
            // window already uses them.
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing AR Statements...";
            waitWindow.Show();
            var m = Utility.MessageBoxQuestionAsync("Are you sure you would like to Preview Report Now?");
            // Only a result whose text is "false", in any letter case, cancels; any other value
            // continues to the refresh.
            if (m.Result.ToString().ToLower() == "false")
            {
                // This cancel path closes the wait window opened just above.
                waitWindow.Close();
                return;
            }
            // Retrieve customers and process each one
            var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
            // > 0 keeps only accounts that owe money; a total of -20 (a credit) or a NULL sum is
            // excluded.
            string tempCustomerSQL = "SELECT DISTINCT C.ACCT, C.EMAIL,C.NAME FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo +
                                     "  AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) > 0 ORDER BY C.ACCT";
            dataCollectionCustomer.LoadDataTableFromSQL(tempCustomerSQL, Globals.StoreNo);

            // One AR collection instance serves every account's query and update in the loop.
            var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

            for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
            {
                dataCollectionCustomer.SetCurrentRecord(i);
                string email = dataCollectionCustomer.GetColumnByName("ACCT");

                string name = dataCollectionCustomer.GetColumnByName("NAME");
                // Update status on the UI thread, but the actual delay happens in the background
                waitWindow.Dispatcher.Invoke(() =>
                {
                    // Invoke called from the UI thread runs the lambda at once, so the captured i
                    // is the current index; for i = 2 with 40 rows the text ends "(3 of 40)".
                    waitWindow.StatusTextBlock.Text = $"Processing to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                });
                // Simulate a processing delay
                await Task.Delay(1000);

                // Unlike the other passes, this AR query has no ACCOUNT = 1 condition, so a
                // customer whose ACCOUNT is not 1 but who has AR up to the cutoff still gets a
                // total.
                string tempARSQL = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE)  WHERE A.STORENO = " + Globals.StoreNo + " AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                dataCollectionAR.LoadDataTableFromSQL(tempARSQL, Globals.StoreNo);

                if (dataCollectionAR.FoundRows())
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionAR.GetColumnByName("ACCT")) + "'");
                }
                else
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                }

                this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
            }

            waitWindow.Close();
            // PrintReport runs only after every account's UPDATE has been issued.
            Utility.PrintReport("ARStatementAll.xml");
        }
        private async void ARStatementtoDateReportAsync(object sender, RoutedEventArgs e)
        {
            await ARStatementtoDateReport();
        }
        /// <summary>
        /// Same flow as ARStatementfromDateReport, but with an explanatory alert, the nonzero
        /// account filter, ACCOUNT = 1 in the per-account query, and Globals.currentReport set to
        /// ARStatementPreAll.xml for the final print.
        /// </summary>
        private async Task ARStatementtoDateReport()
        {
            // Set before the dialog opens; the PrintReport call at the end reads it back from the
            // global.
            Globals.currentReport = "ARStatementPreAll.xml";
            Utility.ShowAlert("Select the From Date for the Starting Date for the Range and End Date for the To Date");

            // Show PrintDateRange window
            PrintDateRange printWindow = new PrintDateRange();
            printWindow.Owner = null;
            printWindow.ShowDialog(); // This window should be modal

            // If the user canceled the print action, return early
            if (Globals.WindowStatus == false)
                return;

            // Show loading window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing AR Statement Report...";
            waitWindow.Show();
            var m = Utility.MessageBoxQuestionAsync("Are you sure you would like to Preview Report Now?");
            if (m.Result.ToString().ToLower() == "false")
            {
                waitWindow.Close();
                return;
            }
            // Retrieve customers and process each one
            var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
            // != 0 includes credit balances, so an account at -20 is refreshed and printed here
            // but not in the from-date statement pass.
            string tempCustomerSQL = "SELECT DISTINCT C.ACCT,C.NAME,C.EMAIL FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo +
                                     " AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 ORDER BY C.ACCT";
            dataCollectionCustomer.LoadDataTableFromSQL(tempCustomerSQL, Globals.StoreNo);

            var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

            for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
            {
                dataCollectionCustomer.SetCurrentRecord(i);
                string email = dataCollectionCustomer.GetColumnByName("ACCT");

                string name = dataCollectionCustomer.GetColumnByName("NAME");
                // Update status on the UI thread, but the actual delay happens in the background
                waitWindow.Dispatcher.Invoke(() =>
                {
                    waitWindow.StatusTextBlock.Text = $"Processing to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                });
                // Simulate a processing delay
                await Task.Delay(1000);

                string tempARSQL = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                dataCollectionAR.LoadDataTableFromSQL(tempARSQL, Globals.StoreNo);

                if (dataCollectionAR.FoundRows())
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionAR.GetColumnByName("ACCT")) + "'");
                }
                else
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                }

                this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
            }

            waitWindow.Close();
            // The report name comes from the global set at the start of this method.
            Utility.PrintReport(Globals.currentReport);
        }

        private async void ARStatementEmailfromDateReportAsync(object sender, RoutedEventArgs e)
        {
            await ARStatementEmailfromDateReport();
        }

        /// <summary>
        /// Emails ARStatement.xml to each account customer (ACCOUNT = 1) with a nonzero AR sum and
        /// a non-empty EMAIL. The confirmation comes before the date dialog, whose preview button
        /// is hidden. For each such customer the stored balance is refreshed, the account is placed
        /// in Application.Current.Properties, and Utility's email call runs. Customers with no
        /// email are passed over without an update.
        /// </summary>
        private async Task ARStatementEmailfromDateReport()
        {
            // Show loading window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing to send emails...";
            waitWindow.Show();

            var m = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
            // Declining closes the wait window before the date dialog is even shown.
            if (m.Result.ToString().ToLower() == "false")
            {
                waitWindow.Close();
                return;
            }

            // Show PrintDateRange window
            PrintDateRange printWindow = new PrintDateRange();
            printWindow.Owner = null;
            // Collapsed takes the preview button out of the dialog's layout for this email flow.
            printWindow.btnPreview.Visibility = Visibility.Collapsed;
            printWindow.ShowDialog();

            // If the user canceled the print action, return early
            if (Globals.WindowStatus == false)
            {
                waitWindow.Close();
                return;
            }

                // Retrieve customers and process each one
                var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
                // ID is selected because the email call takes the customer ID along with the
                // address. ACCOUNT = 1 limits the customer list as well as the AR query.
                string tempCustomerSQL = "SELECT DISTINCT C.ID,C.ACCT, C.EMAIL, C.NAME FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo +
                                         "  AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 AND C.ACCOUNT = 1  ORDER BY C.ACCT";

                int total = 0;
                dataCollectionCustomer.LoadDataTableFromSQL(tempCustomerSQL, Globals.StoreNo);

                var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

                for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
                {
                    dataCollectionCustomer.SetCurrentRecord(i);

                    string tempARSQL = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                    dataCollectionAR.LoadDataTableFromSQL(tempARSQL, Globals.StoreNo);

                    if (dataCollectionAR.FoundRows())
                    {
                        // A customer with an empty EMAIL gets no update, no delay and no send;
                        // only the Title changes.
                        if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                        {
                            // Display email sending message on UI thread
                            string email = dataCollectionCustomer.GetColumnByName("EMAIL");
                            string name = dataCollectionCustomer.GetColumnByName("ACCT");
                            // Update status on the UI thread, but the actual delay happens in the background
                            waitWindow.Dispatcher.Invoke(() =>
                            {
                                waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                            });
                            // Simulate a processing delay
                            await Task.Delay(1000);
                        
                            // The account in the WHERE clause comes from the customer row here,
                            // not from the AR result.
                            dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                            // Written to the application-wide Properties dictionary just before
                            // the send and overwritten for each customer, so it holds the account
                            // currently being emailed.
                            Application.Current.Properties["customer_acct"] = dataCollectionCustomer.GetColumnByName("ACCT");
                            // Sends through Utility with the statement layout, the customer's
                            // EMAIL and ID; the returned flag decides whether the loop goes on.
                            var success = Utility.PrintDateRangeReportByDateEmailSendGrid("ARStatement.xml", dataCollectionCustomer.GetColumnByName("EMAIL"), dataCollectionCustomer.GetColumnByName("ID"));
                            if (success == false)
                            {
                                // A failed send ends the whole loop and later customers are not
                                // processed. The method still closes the wait window and shows
                                // "Emails Completed".
                                break;
                            }
                            else
                            {
                                total++;
                            }

                        }
                    }
                    else
                    {
                        // When no AR falls on or before the cutoff, the customer is still emailed,
                        // after Z is set to '1' and ARPREVIOUSBALANCE to '0'.
                        if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                        {
                            // Display email sending message on UI thread
                            string email = dataCollectionCustomer.GetColumnByName("EMAIL");
                            string name = dataCollectionCustomer.GetColumnByName("ACCT");
                            // Update status on the UI thread, but the actual delay happens in the background
                            waitWindow.Dispatcher.Invoke(() =>
                            {
                                waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                            });
                            // Simulate a processing delay
                            await Task.Delay(1000);
                            dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '1',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                            Application.Current.Properties["customer_acct"] = dataCollectionCustomer.GetColumnByName("ACCT");
                            var success = Utility.PrintDateRangeReportByDateEmailSendGrid("ARStatement.xml", dataCollectionCustomer.GetColumnByName("EMAIL"), dataCollectionCustomer.GetColumnByName("ID"));
                            if (success == false)
                            {
                                break;
                            }
                            else
                            {
                                total++;
                            }
                        }
                    }

                    this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
                
            }



            waitWindow.Close();
            // This alert appears after a full run, after an early break, or when no customer
            // qualified.
            Utility.ShowAlert("Emails Completed");
        }

        private void AccountReportarsummary(object sender, RoutedEventArgs e)
        {
            // Customer AR summary by date out, through the same range printer that the invoice and
            // ticket-out reports use.
            Utility.PrintDateRangeReportByDateOut("CustomerARSummary.xml", false);
        }
        /// <summary>
        /// Chooses the plain AR invoice layout before the shared email pass, which reads
        /// Globals.currentReport when sending.
        /// </summary>
        private async void ARInvoiceEmailfromDateReportAsync(object sender, RoutedEventArgs e)
        {
            Globals.currentReport = "ARInvoice.xml";
            await ARInvoiceEmailfromDateReport();
        }

        /// <summary>
        /// Shared invoice email pass used by two click handlers, each of which sets
        /// Globals.currentReport first; the layout sent is whatever that global holds. The status
        /// text and the delay run for every listed customer, including those with no EMAIL. A
        /// failed send stops the loop as in the statement pass.
        /// </summary>
        private async Task ARInvoiceEmailfromDateReport()
        {
            // Show loading window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing to send emails...";
            waitWindow.Show();

            var m = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
            if (m.Result.ToString().ToLower() == "false")
            {
                waitWindow.Close();
                return;
            }

            // Show PrintDateRange window
            PrintDateRange printWindow = new PrintDateRange();
            printWindow.Owner = null;
            printWindow.btnPreview.Visibility = Visibility.Collapsed;
            printWindow.ShowDialog();

            // If the user canceled the print action, return early
            if (Globals.WindowStatus == false)
            {
                waitWindow.Close();
                return;
            }

                // Retrieve customers and process each one
                var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
                string tempCustomerSQL = "SELECT DISTINCT C.ID,C.ACCT, C.EMAIL, C.NAME FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo +
                                         "  AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 AND C.ACCOUNT = 1 ORDER BY C.ACCT";

                int total = 0;
                dataCollectionCustomer.LoadDataTableFromSQL(tempCustomerSQL, Globals.StoreNo);

                var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

                for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
                {
                    dataCollectionCustomer.SetCurrentRecord(i);
                    string email = dataCollectionCustomer.GetColumnByName("EMAIL");

                    string name = dataCollectionCustomer.GetColumnByName("NAME");
                    // Update status on the UI thread, but the actual delay happens in the background
                    waitWindow.Dispatcher.Invoke(() =>
                    {
                        // Shown for every customer before the EMAIL check, so the counter counts
                        // listed customers, not emails sent.
                        waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                    });
                    // Simulate a processing delay
                    await Task.Delay(1000);

                    // The cutoff column here is DATEINPARAM; the other email passes in this page
                    // compare DATEOUT with DATEOUTPARAM.
                    string tempARSQL = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEINPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                    dataCollectionAR.LoadDataTableFromSQL(tempARSQL, Globals.StoreNo);

                    if (dataCollectionAR.FoundRows())
                    {
                        if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                        {
                            dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                            Application.Current.Properties["customer_acct"] = dataCollectionCustomer.GetColumnByName("ACCT");
                            // Sends the layout held in Globals.currentReport, such as
                            // ARInvoice.xml or ARInvoicePreDHotel.xml, depending on which handler
                            // started the pass.
                            var success = Utility.PrintDateRangeReportByDateEmailSendGrid(Globals.currentReport, dataCollectionCustomer.GetColumnByName("EMAIL"), dataCollectionCustomer.GetColumnByName("ID"));
                            if (success == false)
                            {
                                break;
                            }
                            else
                            {
                                total++;
                            }
                        }
                    }
                    else
                    {
                        if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                        {
                            // A customer with an address but no AR up to the cutoff is zeroed and
                            // counted in total, and no email is sent.
                            dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                            total++;
                        }
                    }

                    this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
                
            }



            waitWindow.Close();
            Utility.ShowAlert("Emails Completed");
        }

        private async void ARInvoiceHotelEmailfromDateReportAsync(object sender, RoutedEventArgs e)
        {
            await ARInvoiceHotelEmailfromDateReport();
        }

        /// <summary>
        /// Emails ARInvoicePreAllAfteracct.xml to each account customer with a nonzero AR sum and
        /// an address, refreshing the stored balance before each send. The confirmation, date
        /// dialog and cancel paths match ARStatementEmailfromDateReport.
        /// </summary>
        private async Task ARInvoiceHotelEmailfromDateReport()
        {
            // Show loading window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing to send emails...";
            waitWindow.Show();

            var m = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
            if (m.Result.ToString().ToLower() == "false")
            {
                waitWindow.Close();
                return;
            }

            // Show PrintDateRange window
            PrintDateRange printWindow = new PrintDateRange();
            printWindow.Owner = null;
            printWindow.btnPreview.Visibility = Visibility.Collapsed;
            printWindow.ShowDialog();

            // If the user canceled the print action, return early
            if (Globals.WindowStatus == false)
            {
                waitWindow.Close();
                return;
            }

                // Retrieve customers and process each one
                var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
                string tempCustomerSQL = "SELECT DISTINCT C.ID,C.ACCT, C.EMAIL FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo +
                                         "  AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 AND C.ACCOUNT = 1 ORDER BY C.ACCT";

                int total = 0;
                dataCollectionCustomer.LoadDataTableFromSQL(tempCustomerSQL, Globals.StoreNo);

                var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

                for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
                {
                    dataCollectionCustomer.SetCurrentRecord(i);
                    string email = dataCollectionCustomer.GetColumnByName("EMAIL");

                    string name = dataCollectionCustomer.GetColumnByName("NAME");
                    // Update status on the UI thread, but the actual delay happens in the background
                    waitWindow.Dispatcher.Invoke(() =>
                    {
                        waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                    });
                    // Simulate a processing delay
                    await Task.Delay(1000);

                    string tempARSQL = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                    dataCollectionAR.LoadDataTableFromSQL(tempARSQL, Globals.StoreNo);

                    if (dataCollectionAR.FoundRows())
                    {
                        if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                        {
                            dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                            Application.Current.Properties["customer_acct"] = dataCollectionCustomer.GetColumnByName("ACCT");
                            // Sends a fixed layout name rather than Globals.currentReport.
                            var success = Utility.PrintDateRangeReportByDateEmailSendGrid("ARInvoicePreAllAfteracct.xml", dataCollectionCustomer.GetColumnByName("EMAIL"), dataCollectionCustomer.GetColumnByName("ID"));
                         
                            if (success == false)
                            {
                                break;
                            }
                            else
                            {
                                total++;
                            }
                        }

                    }
                    else
                    {
                        // This reset runs whatever the EMAIL value, unlike the invoice pass, which
                        // zeros only customers with an address.
                        dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                    }

                    this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
                
            }




            waitWindow.Close();
            Utility.ShowAlert("Emails Completed");
        }

        private async void ARInvoiceHotelEmailtoDateReportAsync(object sender, RoutedEventArgs e)
        {
            await ARInvoiceHotelEmailtoDateReport();
        }

        /// <summary>
        /// Same as the from-date hotel pass, but it sends ARInvoicePreAllacct.xml and does not
        /// rewrite Z or ARPREVIOUSBALANCE before a send. Only accounts with no AR up to the cutoff
        /// are written to, and they are set to zero.
        /// </summary>
        private async Task ARInvoiceHotelEmailtoDateReport()
        {

            // Show loading window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Preparing to send emails...";
            waitWindow.Show();

            var m = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
            if (m.Result.ToString().ToLower() == "false")
            {
                waitWindow.Close();
                return;
            }

            // Show PrintDateRange window
            PrintDateRange printWindow = new PrintDateRange();
            printWindow.Owner = null;
            printWindow.btnPreview.Visibility = Visibility.Collapsed;
            printWindow.ShowDialog();

            // If the user canceled the print action, return early
            if (Globals.WindowStatus == false)
            {
                waitWindow.Close();
                return;
            }

                // Retrieve customers and process each one
                var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
                string tempCustomerSQL = "SELECT DISTINCT C.ID,C.ACCT, C.EMAIL FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo +
                                         "  AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 AND C.ACCOUNT = 1 ORDER BY C.ACCT";

                int total = 0;
                dataCollectionCustomer.LoadDataTableFromSQL(tempCustomerSQL, Globals.StoreNo);

                var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

                for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
                {
                    dataCollectionCustomer.SetCurrentRecord(i);
                    string email = dataCollectionCustomer.GetColumnByName("EMAIL");

                    string name = dataCollectionCustomer.GetColumnByName("NAME");
                    // Update status on the UI thread, but the actual delay happens in the background
                    waitWindow.Dispatcher.Invoke(() =>
                    {
                        waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({i + 1} of {dataCollectionCustomer.dt.Rows.Count})";
                    });
                    // Simulate a processing delay
                    await Task.Delay(1000);

                    string tempARSQL = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEOUTPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                    dataCollectionAR.LoadDataTableFromSQL(tempARSQL, Globals.StoreNo);

                    if (dataCollectionAR.FoundRows())
                    {
                        if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                        {
                            Application.Current.Properties["customer_acct"] = dataCollectionCustomer.GetColumnByName("ACCT");
                            var success = Utility.PrintDateRangeReportByDateEmailSendGrid("ARInvoicePreAllacct.xml", dataCollectionCustomer.GetColumnByName("EMAIL"), dataCollectionCustomer.GetColumnByName("ID"));
                         
                            // As in the other email passes, a false result stops the loop at this
                            // customer.
                            if (success == false)
                            {
                                break;
                            }
                            else
                            {
                                total++;
                            }
                        }

                    }
                    else
                    {
                        // The only UPDATE in this pass; it zeros the stored values whatever the
                        // EMAIL value.
                        dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                    }

                    this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
                
            }

            waitWindow.Close();
            Utility.ShowAlert("Emails Completed");
        }
        /// <summary>
        /// Reuses the invoice email pass with the ARInvoicePreDHotel.xml layout. The assignment
        /// must come before the await, because the pass reads the global when sending.
        /// </summary>
        private async void ARInvoiceDHotelEmailfromDateReportAsync(object sender, RoutedEventArgs e)
        {
            Globals.currentReport = "ARInvoicePreDHotel.xml";
            await ARInvoiceEmailfromDateReport();
        }

        /// <summary>
        /// Refresh-and-print pass like InvoiceAllToDateReport, printing ARInvoicePreAllDHotel.xml,
        /// except that the per-account cutoff reads STORE.DATEINPARAM.
        /// </summary>
        private void InvoiceAllDHotelToDateReport(object sender, RoutedEventArgs e)
        {
            Globals.currentReport = "ARInvoicePreAllDHotel.xml";
            Utility.ShowAlert("Select the From Date for the Starting Date for the Range and End Date for the To Date");
            // Show PleaseWait window
            var processing_window = new PleaseWait();
            processing_window.Owner = null;
            processing_window.Show();

            // Show PrintDateRange window
            PrintDateRange paymentWindow = new PrintDateRange();
            paymentWindow.Owner = null;
            paymentWindow.ShowDialog();

            // If PrintDateRange window was closed with WindowStatus not true, close PleaseWait and return
            if (Globals.WindowStatus == false)
            {
                processing_window.Close();
                return;
            }

            // Load customer data
            var dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID");
            string tempstrSQL = "SELECT DISTINCT C.ACCT FROM CUSTOMER C WHERE C.STORE = " + Globals.StoreNo + " AND(SELECT SUM(AR2.DUE - AR2.AMTPAID) FROM AR AS AR2 WHERE C.ACCT = AR2.ACCT AND C.STORE = AR2.STORENO) != 0 ORDER BY C.ACCT";
            dataCollectionCustomer.LoadDataTableFromSQL(tempstrSQL, Globals.StoreNo);

            // Prepare AR data collection
            var dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID");

            for (int i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
            {
                dataCollectionCustomer.SetCurrentRecord(i);
                // Each AR row's DATEOUT is compared with the store's DATEINPARAM, so a row dated
                // after that stored date is left out of TOTAL.
                string tempstrSQL2 = "SELECT A.ACCT,SUM(coalesce(A.DUE, 0) - coalesce(A.AMTPAID, 0)) AS TOTAL FROM AR AS A INNER JOIN STORE S ON S.STORE = A.STORENO INNER JOIN CUSTOMER C ON C.STORE = A.STORENO AND C.ACCT = A.ACCT AND CAST(A.DATEOUT AS DATE) <= CAST(S.DATEINPARAM AS DATE) WHERE A.STORENO = " + Globals.StoreNo + " AND C.ACCOUNT = 1 AND A.ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' GROUP BY A.ACCT  ORDER BY A.ACCT";
                dataCollectionAR.LoadDataTableFromSQL(tempstrSQL2, Globals.StoreNo);
                if (dataCollectionAR.FoundRows() == true)
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '" + dataCollectionAR.GetColumnByName("TOTAL") + "',ARPREVIOUSBALANCE = " + dataCollectionAR.GetColumnByName("TOTAL") + " WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionAR.GetColumnByName("ACCT")) + "'");
                }
                else
                {
                    dataCollectionAR.ExecuteNonQuery("UPDATE CUSTOMER SET Z = '0',ARPREVIOUSBALANCE = '0' WHERE STORE = " + Globals.StoreNo + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "'");
                }
                this.Title = "Processing Account: " + dataCollectionCustomer.GetColumnByName("ACCT");
            }

            // Close the waiting window
            processing_window.Close();
            // Prints the DHotel layout stored in Globals.currentReport at the start of this
            // handler.
            Utility.PrintReport(Globals.currentReport);
        }

        // Doubles single quotes so a value can sit inside a quoted SQL literal
        private static string EscapeSql(string value)
        {
            // A null value gives null through ?.; for "AB'1" the result is "AB''1", which SQL
            // Server reads back as AB'1 inside quotes.
            return value?.Replace("'", "''");
        }
    }
}
