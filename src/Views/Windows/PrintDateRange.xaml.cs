/*
 * Dialog that takes a from date and a to date for the current report and passes them on through
 * Globals fields and the STORE row for the current store number. Both pickers default to today.
 * Print and email write the two dates in yyyy-MM-dd form into DATEINPARAM and DATEOUTPARAM, set
 * WindowStatus true and close, while cancel and close leave it false. Unlike the single-date
 * window, it sets no printtype property and has no preview, back or selection handler. Backup and
 * restore copy the report file between the open-report and backup folders after a prompt.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.Services.Contracts;



namespace Wpf.Ui.Gallery.Views.Windows;

/// <summary>
/// Interaction logic for PrintDateRange.xaml
/// </summary>
public partial class PrintDateRange : IWindow
{


    /// <summary>
    /// Built in the constructor; it runs the STORE query and later the date update.
    /// </summary>
    private TableDataAccessSQLServerPage storeCollection;
    public PrintDateRange()
    {

        InitializeComponent();
        // Starts false, so only print or email leaves it true.
        Globals.WindowStatus = false;
        this.dpDate.SelectedDate = System.DateTime.Now;
        this.dpDateto.SelectedDate = System.DateTime.Now;

        // Bound to USERS and ID, but here it only runs raw SQL against STORE.
        storeCollection = new TableDataAccessSQLServerPage("USERS", "ID", null!);
        string sQuery = "SELECT TOP 1 STORE,DATEINPARAM,DATEOUTPARAM FROM STORE " +
            " WHERE STORE = '" + Globals.StoreNo + "'";

        storeCollection.LoadDataTableFromSQL(sQuery);

        ReportTextBlock.Text = "Report: " + Globals.currentReport;
        Globals.emailit = false;

    }

 

    private void CloseButton(object sender, RoutedEventArgs e)
    {

        Close();
    }

    private void Button_ClickCancel(object sender, RoutedEventArgs e)
    {
        Globals.WindowStatus = false;
        Close();
    }

    private void Button_ClickPrint(object sender, RoutedEventArgs e)
    {
        // Both pickers must hold a date, or nothing happens. The order of the dates is not
        // checked, so a from date later than the to date is written as it stands.
        if (this.dpDate.SelectedDate == null || this.dpDateto.SelectedDate == null) return;

        Globals.DateTo = this.dpDateto.SelectedDate.Value.ToString("yyyy-MM-dd");
        Globals.DateFrom = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");

        // A single update writes both dates, matched on the quoted store number. There is no
        // second DATEOUTPARAM update here.
        string sqlupdateDates = "UPDATE STORE SET DATEINPARAM = '" + Globals.DateFrom + "',DATEOUTPARAM = '" + Globals.DateTo + "' WHERE STORE = '" + Globals.StoreNo + "'";
        storeCollection.ExecuteNonQuery(sqlupdateDates);

        Globals.WindowStatus = true;
        Close();
    }
    private void Button_ClickEdit(object sender, RoutedEventArgs e)
    {
        // Opens the current report for editing and leaves this window open.
        Utility.EditReport(Globals.currentReport);
        return;
    }

    private void Button_ClickEmail(object sender, RoutedEventArgs e)
    {
        if (this.dpDate.SelectedDate == null || this.dpDateto.SelectedDate == null) return;
        // Same steps as print, with emailit set true. The constructor had cleared it.
        Globals.emailit = true;
        Globals.DateTo = this.dpDateto.SelectedDate.Value.ToString("yyyy-MM-dd");
        Globals.DateFrom = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");

        string sqlupdateDates = "UPDATE STORE SET DATEINPARAM = '" + Globals.DateFrom + "',DATEOUTPARAM = '" + Globals.DateTo + "' WHERE STORE = '" + Globals.StoreNo + "'";
        storeCollection.ExecuteNonQuery(sqlupdateDates);

        Globals.WindowStatus = true;
        Close();
    }


    private void Button_ClickBackup(object sender, RoutedEventArgs e)
    {

        // Any answer other than Yes copies nothing.
        MessageBoxResult answer = Utility.MessageBoxQuestion(" Would you like to Backup this Report?  " + Globals.currentReport);
        if (answer == MessageBoxResult.Yes)

        {


            // Copies the current report into the backup folder and overwrites any existing backup
            // with the same name.
            string sourceFile = "C:\\Follow2\\OpenReport\\" + Globals.currentReport;
            string destinationFile = "C:\\Follow2Backup\\" + Globals.currentReport;

            try
            {
                // Check if the source file exists
                if (System.IO.File.Exists(sourceFile))
                {
                    // Copy the file
                    System.IO.File.Copy(sourceFile, destinationFile, true);
                    Console.WriteLine("BackupFollow2.ini successfully copied to C:\\Follow2.");
                }
                else
                {
                    // A missing source ends the handler before the success alert.
                    Utility.ShowAlert("Report not found: " + sourceFile);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Copy errors are shown, and the success alert is skipped.
                Utility.ShowAlert("Error copying the file: " + ex.Message);
                return;
            }

            Utility.ShowAlert("Report successfully copied to C:\\Follow2Backup.");
            return;
        }
    }
    private void Button_ClickRestore(object sender, RoutedEventArgs e)
    {

        MessageBoxResult answer = Utility.MessageBoxQuestion(" Would you like to Restore this Report from Backup? " + Globals.currentReport);
        if (answer == MessageBoxResult.Yes)

        {


            // Reverse of backup: the backup copy overwrites the open report of the same name.
            string sourceFile = "C:\\Follow2Backup\\" + Globals.currentReport;
            string destinationFile = "C:\\Follow2\\OpenReport\\" + Globals.currentReport;

            try
            {
                // Check if the source file exists
                if (System.IO.File.Exists(sourceFile))
                {
                    // Copy the file
                    System.IO.File.Copy(sourceFile, destinationFile, true);
                    Console.WriteLine("BackupFollow2.ini successfully copied to C:\\Follow2.");
                }
                else
                {
                    Utility.ShowAlert("Report not found: " + sourceFile);
                    return;
                }
            }
            catch (Exception ex)
            {
                Utility.ShowAlert("Error copying the file: " + ex.Message);
                return;
            }

            Utility.ShowAlert("Report successfully copied to C:\\Follow2\\OpenReport from Backup.");
            return;
        }
    }
    /// <summary>
    /// These explicit IWindow members forward to the window's own Loaded event and Show method.
    /// </summary>
    event RoutedEventHandler IWindow.Loaded

    {
        add => base.Loaded += value;
        remove => base.Loaded -= value;
    }

    void IWindow.Show() => base.Show();
}
