/*
 * Report buttons for a page. Two handlers delete the previous PDF, run an external renderer with a
 * report definition plus store, filter and ODBC login values read from Globals, wait for it to
 * exit, then open the resulting PDF through the shell. ReportTicketDetail2 only opens whatever PDF
 * is already there, and three more handlers pass a definition name to Utility printing helpers.
 * The rendering handlers depend on Globals being filled before a click, and they write
 * Globals.ReportFileName themselves.
 */
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;



namespace Wpf.Ui.Gallery.Views.Pages;

[ControlsLookup.GalleryPageAttribute("Expander control.", SymbolRegular.WindowApps20)]
public partial class UserReportPage : Page, INavigableView<ExpanderViewModel>
{

    public ExpanderViewModel ViewModel { get; }

    public UserReportPage(ExpanderViewModel viewModel)
    {
        InitializeComponent();

        ViewModel = viewModel;
    }
    private void TicketListReport(object sender, RoutedEventArgs e)
    {

        // Reading Result below blocks until the user answers. A declined confirmation gives bool
        // false, which becomes "false" after ToLower, and the handler stops before any file is
        // touched.
        Task<bool> result = Utility.MessageBoxQuestionAsync("Are you sure you would like to run this Report?");

        if (result.Result.ToString().ToLower() == "false")
            return;

        // File.Delete does not throw when the file is absent, so a first run goes ahead. A file
        // that cannot be deleted, for example one held open by a viewer, throws; the message is
        // shown and no report runs.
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
        // Set before the argument string is built because both that string and the alert below
        // read the name back from Globals.
        Globals.ReportFileName = "UserListingReport.xml";
        string openreport = @"C:\FOLLOW2\OpenReport\RPTrender.exe";
        // Arguments in order: the definition path, the store number as an integer parameter,
        // AdditionalFilter passed through verbatim, the ODBC user and password, PDF output named
        // Report.pdf, the close flag, and the ODBC data source name. The output name is relative,
        // so the file lands in the working directory set below.
        string args = @"C:\FOLLOW2\OpenReport\" + Globals.ReportFileName + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword + "  -pdf" + @" -outpdf=Report.pdf " + " -close -databaseURL=odbc:///" + Globals.ODBCName;
        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo.FileName = openreport;
        p.StartInfo.Arguments = args;
        p.StartInfo.WorkingDirectory = @"C:\FOLLOW2\OpenReport";
        p.Start();
        // WaitForExit holds this handler until the renderer ends, so ViewReport runs only after
        // the PDF has been written.
        p.WaitForExit();
        int ExitCode = p.ExitCode;
        p.Close();

        // An exception from opening the PDF, such as when the renderer wrote no file, becomes an
        // alert naming the report definition.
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
    /// Same delete, render and open sequence as TicketListReport, but with no confirmation and no
    /// catch around ViewReport, so a failure to open propagates out of the click handler.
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
        string openreport = @"C:\FOLLOW2\OpenReport\RPTrender.exe";
        string args = @"C:\FOLLOW2\OpenReport\" + Globals.ReportFileName + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword + "  -pdf" + @" -outpdf=Report.pdf " + " -close -databaseURL=odbc:///" + Globals.ODBCName;
        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo.FileName = openreport;
        p.StartInfo.Arguments = args;
        p.StartInfo.WorkingDirectory = @"C:\FOLLOW2\OpenReport";
        p.Start();
        p.WaitForExit();
        int ExitCode = p.ExitCode;
        p.Close();


        ViewReport("Report.pdf");



    }
    private void ReportTicketDetail2(object sender, RoutedEventArgs e)
    {

        // Renders nothing and shows whatever Report.pdf the last run left in the report folder.
        ViewReport("Report.pdf");


    }

    /// <summary>
    /// With UseShellExecute the file opens in the application associated with its extension, and
    /// the relative name is resolved against the report folder given as WorkingDirectory.
    /// </summary>
    private void ViewReport(string reportname)
    {

        Process pDisplay = new Process();
        pDisplay.StartInfo.UseShellExecute = true;
        pDisplay.StartInfo.WorkingDirectory = @"C:\FOLLOW2\OpenReport";
        pDisplay.StartInfo.FileName = reportname;
        pDisplay.Start();
    }

    //All by datein
    private void Report2(object sender, RoutedEventArgs e)
    {
        // Hands the by-date-in definition to the Utility helper, with both of the helper's flags
        // set to false.
        Utility.PrintDateRangeReportByDateIn("TicketByUserAllbyDateIn.xml", false, false);

    }

    //Allcurrent
    private void Report1(object sender, RoutedEventArgs e)
    {

        // Uses the same definition that the rendering handlers above use, but goes through Utility
        // instead of starting the renderer here.
        Utility.PrintReport("UserListingReport.xml");

    }

    //All by dateout
    private void Report3(object sender, RoutedEventArgs e)
    {

        // By-date-out counterpart of Report2, with the same two false flags.
        Utility.PrintDateRangeReportByDateOut("TicketByUserAllbyDateOut.xml", false, false);

    }



}
