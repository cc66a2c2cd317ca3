/*
 * Database maintenance actions for the page: each menu action asks the user to confirm, then
 * either renders a PDF report through an external renderer or copies named tables from the server
 * into local data through TableDataAccessSQLServerClass.SyncDataFromServer. A replication flag is
 * kept both in Globals and in an INI file. The INI file opened in the constructor is shared with
 * Click_Replicate, so a setting saved there is read back into the checkbox the next time the page
 * is built. Every import handler runs the same steps in the same order: confirm, show the status
 * ring, show a message, sync, hide the ring, report completion.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.ViewModels.Pages.Layout;
using ComboBox = System.Windows.Controls.ComboBox;
using MenuItem = System.Windows.Controls.MenuItem;

#endregion

namespace Wpf.Ui.Gallery.Views.Pages;

[GalleryPage("Expander control.", SymbolRegular.AppFolder24)]
public partial class DatabaseManagerPage : INavigableView<ExpanderViewModel>
{
    /// <summary>
    /// Settings file used by the constructor to read the replication flag and by Click_Replicate to
    /// store it.
    /// </summary>
    private readonly IniFile MyIni;
    public DatabaseManagerPage(ExpanderViewModel viewModel)
    {
        MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
        InitializeComponent();
        // This runs after InitializeComponent because the Replicatedata checkbox exists only once
        // the XAML has been loaded. A missing key gives false, so the box starts unchecked.
        Replicatedata.IsChecked = MyIni.GetBooleanValue("DATABASE", "REPLICATE", false);
        ViewModel = viewModel;
    }

    public ExpanderViewModel ViewModel { get; }

    private void TicketListReport(object sender, RoutedEventArgs e)
    {
        // The answer is read through Result, so the handler waits here until the question is
        // answered before doing anything else.
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you would like to run this Report?");

        // Only an answer whose text is "false", in any letter case, cancels. Any other result lets
        // the report run.
        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        // Set File Name to open after Prior Reports are Deleted

        var ReportFile = @"C:\Follow2\OpenReport\Report.pdf";


        try
        {
            // The previous PDF is removed first, so the file opened below comes from this run and
            // not an older one. If the delete throws, the message is shown and the report does not
            // run.
            System.IO.File.Delete(ReportFile);
        }

        catch (Exception er)
        {
            System.Windows.MessageBox.Show(er.Message);
            return;
        }



        // The name is stored in Globals, and the same value is used to build the renderer's input
        // path and the error alert below.
        Globals.ReportFileName = "UserListingReport.xml";

        var myRPTRender = @"C:\FOLLOW2\OpenReport\RPTrender.exe";
        // The command line carries the report definition path, the store number as an integer
        // parameter, any extra filter text inserted as is, the ODBC credentials and data source
        // name from Globals, and PDF output options. For example, StoreNo 5 yields
        // "-param=store_param:integer=5". An empty AdditionalFilter only leaves extra spaces
        // between arguments.
        var args = @"C:\FOLLOW2\OpenReport\" + Globals.ReportFileName + " -param=store_param:integer=" + Globals.StoreNo + " " + Globals.AdditionalFilter + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword + "  -pdf -outpdf=Report.pdf  -close -databaseURL=odbc:///" + Globals.ODBCName;

        Process myProcess = new Process();
        myProcess.StartInfo.FileName = myRPTRender; // Specify exe name.
        myProcess.StartInfo.Arguments = args;

        // The output is named only as Report.pdf, so this working directory decides where it is
        // written. It must match the folder of ReportFile deleted above and opened below.
        myProcess.StartInfo.WorkingDirectory = @"C:\FOLLOW2\OpenReport";

        myProcess.Start();
        // Waiting for exit makes sure the renderer has finished writing the PDF before the code
        // tries to open it.
        myProcess.WaitForExit();

        // The exit code is read before Close, because Close releases the process resources it
        // comes from.
        int exitCode = myProcess.ExitCode;

        myProcess.Close();
        try
        {
            // UseShellExecute makes Windows open the PDF with its associated application instead
            // of treating it as an executable. If the file is missing or cannot be opened, the
            // catch below shows an alert naming the report.
            Process.Start(new ProcessStartInfo(@"C:\Follow2\OpenReport\Report.pdf") { UseShellExecute = true });
        }
        catch
        {
            Utility.ShowAlert("Error Running Report - " + Globals.ReportFileName);
        }
    }

    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The "as" casts leave the text unchanged when the sender is not a ComboBox or the
        // selected item is not a ComboBoxItem, for example when items are bound data objects.
        var comboBox = sender as ComboBox;

        if (comboBox != null)
        {
            var selectedItem = comboBox.SelectedItem as ComboBoxItem;

            if (selectedItem != null)
            {
                // This copies the visible content of the chosen item into Text, so Text holds the
                // label the user picked.
                comboBox.Text = selectedItem.Content.ToString();
            }
        }
    }

    private void ImportCustomer(object sender, RoutedEventArgs e)
    {
        // The handler expects to be attached to a MenuItem. Its header appears only in the
        // confirmation question; the table to sync is fixed below.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        // The ring is shown before the sync and hidden after it, so it stays visible for the whole
        // import.
        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        // The CUSTOMER table is synced in this handler, and control returns here once the call
        // finishes, before the completion message.
        TableDataAccessSQLServerClass.SyncDataFromServer("CUSTOMER");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Customer Data into your Local Data Completed.");
    }

    private void ImportTicket(object sender, RoutedEventArgs e)
    {

        // Same confirmation pattern as ImportCustomer. Here the table synced is INVOICE, which the
        // messages call ticket data.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("INVOICE");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Ticket Data into your Local Data Completed.");
    }

    private void ImportClass(object sender, RoutedEventArgs e)
    {
        // Header text is only shown to the user. CLASS is the table actually synced.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("CLASS");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Class Data into your Local Data Completed.");
    }

    private void ImportOrders(object sender, RoutedEventArgs e)
    {
        // The ORDERS table is synced here, and the completion message calls it ticket detail data.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("ORDERS");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Ticket Detail Data into your Local Data Completed.");
    }

    private void ImportItems(object sender, RoutedEventArgs e)
    {


        // This handler syncs three tables instead of one.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        // The three tables are synced one after another in this fixed order. The ring stays up and
        // the completion message waits until all three calls have returned.
        TableDataAccessSQLServerClass.SyncDataFromServer("DCITEM");
        TableDataAccessSQLServerClass.SyncDataFromServer("SUBDCITEM");
        TableDataAccessSQLServerClass.SyncDataFromServer("DCPRICE");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Items, Subitems and Price Lists Data into your Local Data Completed.");
    }

    private void ImportUpcharges(object sender, RoutedEventArgs e)
    {
        // Same confirm, ring and sync pattern, here for the UPCHARGE table.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("UPCHARGE");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Upcharges Lists Data into your Local Data Completed.");
    }

    private void ImportCoupons(object sender, RoutedEventArgs e)
    {


        // Same pattern, for the COUPON table.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("COUPON");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Coupon Lists Data into your Local Data Completed.");
    }

    private void ImportCashbox(object sender, RoutedEventArgs e)
    {
        // Same pattern, for the CASHBOX table.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("CASHBOX");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Cashbox Lists Data into your Local Data Completed.");
    }

    private void ImportAR(object sender, RoutedEventArgs e)
    {
        // Same pattern, for the AR table.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("AR");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of AR Lists Data into your Local Data Completed.");
    }

    private void ImportHistory(object sender, RoutedEventArgs e)
    {
        // Same pattern. INVOICEHISTORY is the table synced, which the completion message calls
        // ticket history.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("INVOICEHISTORY");
        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Ticket History Lists Data into your Local Data Completed.");
    }

    private void ImportRoutes(object sender, RoutedEventArgs e)
    {
        // Same pattern, for the HOTELRTE table. The completion message does not name the table.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("HOTELRTE");

        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Data into your Local Data Completed.");
    }

    private void ImportGandL(object sender, RoutedEventArgs e)
    {
        // Same pattern, for the GANDL table, with the same generic completion message as
        // ImportRoutes.
        MenuItem mnuData = (MenuItem)sender;
        var TableSelected = mnuData.Header.ToString();
        var Confirm = Utility.MessageBoxQuestionAsync("Are you sure you want to Import the Selected Table " + TableSelected);

        if (Confirm.Result.ToString().ToLower() == "false")
        {
            return;
        }

        StatusRing.Visibility = Visibility.Visible;
        Utility.ShowMessage("Running Import .... Please do not Close this Window until the Import indicated it has completed.  Press Close to begin Now.");
        TableDataAccessSQLServerClass.SyncDataFromServer("GANDL");

        StatusRing.Visibility = Visibility.Hidden;
        Utility.ShowMessage("Import of Data into your Local Data Completed.");
    }

    private void Click_Replicate(object sender, RoutedEventArgs e)
    {

        // Globals is updated so the rest of the running program sees the new setting at once.
        Globals.Replicate = Replicatedata.IsChecked.Value;
        // The same value is written under DATABASE/REPLICATE, the key the constructor reads. Save
        // follows so the change persists for the next time the page is opened.
        MyIni.SetBooleanValue("DATABASE", "REPLICATE", Replicatedata.IsChecked.Value);
        MyIni.Save();
    }
}
