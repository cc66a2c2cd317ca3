/*
 * Code-behind for the customer report page. Most buttons call the page's own PrintReport, which
 * shows a wait window and asks for confirmation. It then deletes the previous Report.pdf, runs
 * RPTrender.exe synchronously to render the chosen definition to that PDF, and opens the PDF with
 * the shell's associated viewer through ViewReport. Store number, filter, ODBC credentials and
 * data source name come from Globals, and Globals.ReportFileName is overwritten on each run. The
 * date-range ticket reports and ReportnewSummary go through Utility helpers instead of this
 * pipeline.
 */
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using Wpf.Ui.Controls;
using System.Windows;
using System.Threading.Tasks;
using System;
using System.Diagnostics;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.ExpandUp20)]
    public partial class ReportCustomerPage : INavigableView<ExpanderViewModel>
    {
        public ReportCustomerPage(ExpanderViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public ExpanderViewModel ViewModel { get; }

        /// <summary>
        /// Awaiting this takes about five seconds; the sleep runs on a thread-pool thread through
        /// Task.Run, so the awaiting caller's thread is not blocked meanwhile.
        /// </summary>
        async Task LongRunningProcessAsync()
        {
            await Task.Run(() =>
            {
                // simulate a long running process
                System.Threading.Thread.Sleep(5000);
            });
        }
        /// <summary>
        /// Renders the same Customer.xml definition as ReportCustomer.
        /// </summary>
        private void TicketListReport(object sender, RoutedEventArgs e)
        {
            PrintReport("Customer.xml");
        }

        

        /// <summary>
        /// The steps run in a fixed order on the calling thread, with confirmation, delete, render
        /// and view each finishing before the next starts. The wait window is closed on the cancel
        /// and delete-failure returns, and after the render, before the PDF is opened.
        /// </summary>
        private void PrintReport(string reportname)
        {
            // Shown with no owner, so it is an independent top-level window rather than one tied
            // to another window.
            PleaseWait PleaseWait = new PleaseWait();
            PleaseWait.Owner = null;
            PleaseWait.Show();

            // The answer is read through its Result and compared, lower-cased, with the text
            // "false": only an answer whose text is false cancels, and any other value goes on to
            // render.
            var rresult = Utility.MessageBoxQuestionAsync("Are you sure you would like to run this Report? (" + reportname + ")");
            if (rresult.Result.ToString().ToLower() == "false")
            {
                PleaseWait.Close();
                return;
            }

            const string reportfile = @"C:\Follow2\OpenReport\Report.pdf";

            // The previous output is deleted first, so a failed render cannot leave an older
            // report that then gets opened. File.Delete does not throw when the file is absent. A
            // locked file shows the message and stops the run.
            try
            {
                System.IO.File.Delete(reportfile);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                PleaseWait.Close();
                return;
            }
            // The name is written to Globals before the arguments are built and is read again for
            // the error alert below, so afterwards Globals holds this run's report name.
            Globals.ReportFileName = reportname;
 
            const string targetPath = @"C:\FOLLOW2\OpenReport\RPTrender.exe";

            string arg = @"C:\FOLLOW2\OpenReport\" + Globals.ReportFileName 
                + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser 
                + " -passwd=" + Globals.ODBCPassword + "  -pdf -outpdf=Report.pdf  -close -databaseURL=odbc:///" + Globals.ODBCName;

            Process pReport = new Process();
            pReport.StartInfo.FileName = targetPath;
            pReport.StartInfo.Arguments = arg;
            pReport.StartInfo.WorkingDirectory = @"C:\FOLLOW2\OpenReport";
            pReport.Start();
            // WaitForExit blocks this thread until the renderer exits, so ViewReport runs only
            // after the render has finished and the page does not respond meanwhile.
            pReport.WaitForExit();
            int ExitCode = pReport.ExitCode;
            pReport.Close();

            PleaseWait.Close();

            // If the shell cannot open Report.pdf, for example because no file was produced,
            // Process.Start throws and the failure is shown as an alert naming the report.
            try
            {
                ViewReport("Report.pdf");
            }
            catch
            {
                Utility.ShowAlert("Error Running Report - " + Globals.ReportFileName);
            }
           

        }
        /// <summary>
        /// Runs the same render steps for UserListingReport.xml without the wait window or
        /// confirmation, and calls ViewReport outside any try, so a failure to open the PDF
        /// propagates out of this handler.
        /// </summary>
        private void ReportTicketDetail(object sender, RoutedEventArgs e)
        {
            const string reportfile = @"C:\Follow2\OpenReport\Report.pdf";

            try
            {
                System.IO.File.Delete(reportfile);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            Globals.ReportFileName = "UserListingReport.xml";

            const string targetPath = @"C:\FOLLOW2\OpenReport\RPTrender.exe";

            string arg = @"C:\FOLLOW2\OpenReport\" + Globals.ReportFileName + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword + "  -pdf -outpdf=Report.pdf  -close -databaseURL=odbc:///" + Globals.ODBCName;

            Process pReport = new Process();
            pReport.StartInfo.FileName = targetPath;
            pReport.StartInfo.Arguments = arg;
            pReport.StartInfo.WorkingDirectory = @"C:\FOLLOW2\OpenReport";
            pReport.Start();
            pReport.WaitForExit();
            int ExitCode = pReport.ExitCode;
            pReport.Close();

            ViewReport("Report.pdf");


        }
        /// <summary>
        /// Opens whatever Report.pdf the last render left, without rendering again.
        /// </summary>
        private void ReportTicketDetail2(object sender, RoutedEventArgs e)
        {
            ViewReport("Report.pdf");
        }
        /// <summary>
        /// With UseShellExecute the file opens in the viewer associated with its extension, and the
        /// relative name is looked up in the working directory. Start returns once the viewer is
        /// launched, without waiting for it to close.
        /// </summary>
        private void ViewReport(string reportname)
        {
            Process pDisplay = new Process();
            pDisplay.StartInfo.UseShellExecute = true;
            pDisplay.StartInfo.WorkingDirectory = @"C:\Follow2\OpenReport";
            pDisplay.StartInfo.FileName = reportname;
            pDisplay.Start();

        }
        private void ReportCustomer(object sender, RoutedEventArgs e)
        {
            PrintReport("Customer.xml");
        }
        private void ReportCustomerAccount(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAccountReport.xml");
        }

        private void ReportAddressCustomer(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAddressReport.xml");
        }

        private void ReportEmailCustomer(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomeremailReport.xml");
        }
        private void ReportInActiveCustomer(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerInActiveReport.xml");
        }
        private void ReportCustomerVIP(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerVIPReport.xml");
        }

        private void ReportCustomerSummary(object sender, RoutedEventArgs e)
        {

            PrintReport("CustomerSummaryReport.xml");
        }

        private void ReportCustomer30(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAbsent30Report.xml");
        }

        private void ReportCustomer60(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAbsent60Report.xml");
            
        }
        private void ReportCustomer120(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAbsent120Report.xml");
            
        }
        private void ReportCustomer180(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAbsent180Report.xml");
        }
        private void ReportCustomerLoyalty(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerLoyaltyReport.xml");
           
        }
        private void ReportCustomerAgedAccount(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerAgedAccountReport.xml");
           
        }
        private void ReportCustomerCredit(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerCreditReport.xml");
        }

        private void ReportCustomerDiscount(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerDiscountReport.xml");
        }
        private void ReportCustomerRankedSales(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerRankedBySalesReport.xml");
        }

        private void ReportCustomerYTD500Sales(object sender, RoutedEventArgs e)
        {
            PrintReport("CustomerYTDSales500Report.xml");
        }
        /// <summary>
        /// These ticket reports by date use the shared Utility date helpers with both flags false,
        /// instead of this page's PrintReport.
        /// </summary>
        private void CustomerTicketInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("CustomerTicketReportbyDateIn.xml",false, false);
        }
        private void CustomerTicketOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CustomerTicketReportbyDateOut.xml", false, false);
        }
        private void CustomerTicketLocationInReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateIn("CustomerTicketLoacationReportbyDateIn.xml",  false, false);
        }
        private void CustomerTicketLocationOutReport(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOut("CustomerTicketLoacationReportbyDateOut.xml",  false, false);
        }

        private void ReportDiscountCustomer(object sender, RoutedEventArgs e)
        {
           
        }
        /// <summary>
        /// Calls Utility.PrintReport, not this page's PrintReport, so its behaviour comes from that
        /// shared helper and not from the steps above.
        /// </summary>
        private void ReportnewSummary(object sender, RoutedEventArgs e)
        {
            Utility.PrintReport("CustomerNewThisWeekReport.xml");

        }
    }
}
