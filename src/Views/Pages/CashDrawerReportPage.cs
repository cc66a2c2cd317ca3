/*
 * WPF page code-behind whose button handlers produce and open reports. Two handlers delete the
 * previous PDF in the report folder, run an external renderer with the report definition, store
 * number, extra filter and ODBC login built from Globals, wait for it to exit, then open the PDF
 * through ViewReport. Another handler only reopens the last PDF, and two more pass a definition
 * name to Utility's date-range report routine. Globals.ReportFileName is set just before the
 * argument string reads it, so that order must stay.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Wpf.Ui.Gallery.ControlsLookup;
using System.IO;
using System.Diagnostics;
using Wpf.Ui.Controls;
using System.Windows;



namespace Wpf.Ui.Gallery.Views.Pages
{
    [GalleryPage("Expander control.", SymbolRegular.Tv24)]
    public partial class CashDrawerReportPage : INavigableView<ViewModels.Pages.Layout.ExpanderViewModel>
    {


        /// <summary>
        /// Set once from the injected view model so the page satisfies INavigableView.
        /// </summary>
        public ViewModels.Pages.Layout.ExpanderViewModel ViewModel { get; }


        public CashDrawerReportPage(ViewModels.Pages.Layout.ExpanderViewModel viewModel)
        {
            InitializeComponent();

            ViewModel = viewModel;
        }

        private void TicketListReport(object sender, RoutedEventArgs e)
        {
            Task<bool> Ans = Utility.MessageBoxQuestionAsync("Are you sure you would like to run this Report?");
            // Reading Result waits for the dialog's answer; only a literal false ends the run, so
            // a yes goes on to render.
            if (Ans.Result.ToString().ToLower() == "false")
                return;

            // The old PDF is removed first so a failed render cannot leave a stale report to be
            // opened; a missing file does not throw, a locked one shows its message and stops
            // the run.
            try
            {
                // Deleting the old PDF first means a failed render leaves no earlier report to be
                // opened. A missing file does not throw, but a locked one shows its message and
                // stops the run.
                File.Delete("C:\\FOLLOW2\\OpenReport\\Report.pdf");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }

            Globals.ReportFileName = "UserListingReport.xml";

            string programPath = "C:\\FOLLOW2\\OpenReport\\RPTrender.exe";
            // With StoreNo 3 the parameter reads -param=store_param:integer=3. AdditionalFilter is
            // inserted unquoted and may be empty, and the output name Report.pdf is relative.
            string fileName = "C:\\FOLLOW2\\OpenReport\\" + Globals.ReportFileName + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword + "  -pdf -outpdf=Report.pdf  -close -databaseURL=odbc:///" + Globals.ODBCName;

            Process myProcess = new Process();
            myProcess.StartInfo.FileName = programPath;
            myProcess.StartInfo.Arguments = fileName;
            // Makes the relative -outpdf=Report.pdf land in the folder that ViewReport also uses
            // as its working directory.
            myProcess.StartInfo.WorkingDirectory = "C:\\FOLLOW2\\OpenReport";
            myProcess.Start();
            // The wait ensures the renderer has finished before the PDF is opened. The exit code
            // is read but does not change what happens next.
            myProcess.WaitForExit();
            int Number = myProcess.ExitCode;
            myProcess.Close();
            try
            {
                ViewReport("Report.pdf");
            }
            catch
            {
                // Reached when opening the PDF throws, and names the definition that was run.
                Utility.ShowAlert("Error Running Report - " + Globals.ReportFileName);
            }

        }
        /// <summary>
        /// Same steps as TicketListReport, but with no confirmation and no catch around opening the
        /// result.
        /// </summary>
        private void ReportTicketDetail(object sender, RoutedEventArgs e)
        {
            string reportname = "C:\\FOLLOW2\\OpenReport\\Report.pdf";
            try
            {
                File.Delete(reportname);
            }
            catch (Exception ex)
            {
               System.Windows.MessageBox.Show(ex.Message);
               return;
            }

            Globals.ReportFileName = "UserListingReport.xml";

            string programPath = "C:\\FOLLOW2\\OpenReport\\RPTrender.exe";
            string fileName = "C:\\FOLLOW2\\OpenReport\\" + Globals.ReportFileName + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword + "  -pdf -outpdf=Report.pdf  -close -databaseURL=odbc:///" + Globals.ODBCName;

            Process myProcess = new Process();
            myProcess.StartInfo.FileName = programPath;
            myProcess.StartInfo.Arguments = fileName;
            myProcess.StartInfo.WorkingDirectory = "C:\\FOLLOW2\\OpenReport";
            myProcess.Start();
            myProcess.WaitForExit();
            int Number = myProcess.ExitCode;
            myProcess.Close();

            ViewReport("Report.pdf");
        }

        private void ReportTicketDetail2(object sender, RoutedEventArgs e)
        {
            // Opens the most recently rendered PDF without running the renderer again.
            ViewReport("Report.pdf");
        }


        private void ViewReport(string reportname)
        {
            Process Report = new Process();
            // Shell execution opens the PDF with whatever program the system has registered for
            // that file type.
            Report.StartInfo.UseShellExecute = true;

            Report.StartInfo.WorkingDirectory = "C:\\FOLLOW2\\OpenReport";
            Report.StartInfo.FileName = reportname;
            Report.Start();
           
        }



        private void EndofDayReport(object sender, RoutedEventArgs e)
        {           
            // The definition name is passed on with the fixed arguments "0", false and false, and
            // Utility does the rest.
            Utility.PrintDateRangeReportByDateOutCashBox("EndOfDayReport.xml", "0",   false, false);
        }

        private void ReportCashdrawerDeleted(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateOutCashBox("CashdrawerDeletedReport.xml", "0",   false,  false);
        }

    }
}
