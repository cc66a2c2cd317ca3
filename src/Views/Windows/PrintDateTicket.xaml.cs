/*
 * Lets the user pick one report date and a copy count, then print, preview or email. The
 * constructor loads the store row, fills the date picker from the "dateout" application property
 * and fills the copy box from "printcopies". Print, Preview and Email each set the date as both
 * Globals.DateFrom and DateTo. They write that date to the STORE row, record the action in
 * "printtype", set Globals.WindowStatus to true and close. These shared values then describe the
 * user's choice after the window closes, and Cancel leaves WindowStatus false.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.Services.Contracts;


namespace Wpf.Ui.Gallery.Views.Windows;

/// <summary>
/// Interaction logic for PrintDateTicket.xaml
/// </summary>
public partial class PrintDateTicket : IWindow
{


    /// <summary>
    /// Created once in the constructor and reused by Print, Preview and Email to write the chosen
    /// date to STORE.
    /// </summary>
    private TableDataAccessSQLServerPage storeCollection;
    public PrintDateTicket()
    {

        InitializeComponent();
        // Reset here so that closing by any route other than Print, Preview or Email leaves
        // WindowStatus false.
        Globals.WindowStatus = false;
  

        storeCollection = new TableDataAccessSQLServerPage("USERS", "ID", null!);
        string sQuery = "SELECT TOP 1 STORE,DATEINPARAM,DATEOUTPARAM FROM STORE " +
            " WHERE STORE = '" + Globals.StoreNo + "'";

        storeCollection.LoadDataTableFromSQL(sQuery);

        // "dateout" must be set before this window opens, because a missing key yields null and
        // the ToString call then throws.
        string sData = System.Windows.Application.Current.Properties["dateout"].ToString();

        DateTime dDate;

        if (DateTime.TryParse(sData, out dDate))
        {
            this.dpDate.SelectedDate = dDate;

            // logic to ensure the date displayed is correct

            if (dpDate.SelectedDate != null)
            {
                // DisplayDate picks the month the calendar shows, so matching it to SelectedDate
                // opens the picker on the month of the loaded date.
                dpDate.DisplayDate = (DateTime)dpDate.SelectedDate;
            }
        }
        else
        {
            // Unparsable text leaves no date selected, so Print, Preview and Email return without
            // acting until the user picks one.
            this.dpDate.SelectedDate = null;
        }
        this.dpDate.UpdateLayout();
        // These defaults stand until Print or Email overrides them.
        Globals.emailit = false;
        System.Windows.Application.Current.Properties["printtype"] = "preview"; // or whatever key you want to use

        // copies

        if (System.Windows.Application.Current.Properties.Contains("printcopies"))
        {
            // The value is copied only when the key exists, so a count saved by an earlier Print
            // reappears; otherwise tbCopies is left unchanged.
            string test = System.Windows.Application.Current.Properties["printcopies"]?.ToString();
            this.tbCopies.Text = test;
        }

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
        // With no date, the click does nothing and the window stays open.
        if (this.dpDate.SelectedDate == null) return;
        System.Windows.Application.Current.Properties["printtype"] = "print"; // or whatever key you want to use
        // Both ends get the same day in yyyy-MM-dd form, so the report range covers exactly one
        // date.
        Globals.DateFrom = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
        Globals.DateTo = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");

        string sqlupdateDates = "UPDATE STORE SET DATEINPARAM = '" + Globals.DateFrom + "',DATEOUTPARAM = '" + Globals.DateTo + "' WHERE STORE = '" + Globals.StoreNo + "'";
        storeCollection.ExecuteNonQuery(sqlupdateDates);

        TableDataAccessSQLServerPage storeTable = new TableDataAccessSQLServerPage("STORE", "ID", null!);

        // DATEOUTPARAM is written a second time with the same value as the update above, because
        // DateFrom equals DateTo.
        storeTable.ExecuteNonQuery("UPDATE STORE SET DATEOUTPARAM = '" + Globals.DateFrom + "' WHERE STORE = " + Globals.StoreNo);

        string printcopies = this.tbCopies.Text;
        // Only Print saves the copy count; Preview and Email leave "printcopies" as it was.
        System.Windows.Application.Current.Properties["printcopies"] = printcopies; // or whatever key you want to use


        Globals.WindowStatus = true;
        Close();
    }

    private void Button_ClickEdit(object sender, RoutedEventArgs e)
    {
        // Opens the current report for editing without closing this window or changing any date
        // state.
        Utility.EditReport(Globals.currentReport);
        return;
    }

    private void Calendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.dpDate.SelectedDate == null) return;
        // Keeps the shared date globals in step with the picker before any button is pressed,
        // without writing to the database.
        Globals.DateFrom = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
        Globals.DateTo = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");

    }

    private void Button_ClickPreview(object sender, RoutedEventArgs e)
    {
        if (this.dpDate.SelectedDate == null) return;
        // Unlike Print, this path does not save the copy count.
        System.Windows.Application.Current.Properties["printtype"] = "preview"; // or whatever key you want to use
        Globals.DateFrom = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
        Globals.DateTo = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");

        string sqlupdateDates = "UPDATE STORE SET DATEINPARAM = '" + Globals.DateFrom + "',DATEOUTPARAM = '" + Globals.DateTo + "' WHERE STORE = '" + Globals.StoreNo + "'";
        storeCollection.ExecuteNonQuery(sqlupdateDates);

        TableDataAccessSQLServerPage storeTable = new TableDataAccessSQLServerPage("STORE", "ID", null!);

        storeTable.ExecuteNonQuery("UPDATE STORE SET DATEOUTPARAM = '" + Globals.DateFrom + "' WHERE STORE = " + Globals.StoreNo);

        Globals.WindowStatus = true;
        Close();
    }

    private void Button_ClickEmail(object sender, RoutedEventArgs e)
    {
        if (this.dpDate.SelectedDate == null) return;
        System.Windows.Application.Current.Properties["printtype"] = "email"; // or whatever key you want to use
        // This is the only path that sets emailit to true, and the constructor resets it to false.
        Globals.emailit = true;
        Globals.DateFrom = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");
        Globals.DateTo = this.dpDate.SelectedDate.Value.ToString("yyyy-MM-dd");

        string sqlupdateDates = "UPDATE STORE SET DATEINPARAM = '" + Globals.DateFrom + "',DATEOUTPARAM = '" + Globals.DateTo + "' WHERE STORE = '" + Globals.StoreNo + "'";
        storeCollection.ExecuteNonQuery(sqlupdateDates);

        TableDataAccessSQLServerPage storeTable = new TableDataAccessSQLServerPage("STORE", "ID", null!);

        storeTable.ExecuteNonQuery("UPDATE STORE SET DATEOUTPARAM = '" + Globals.DateFrom + "' WHERE STORE = " + Globals.StoreNo);

        Globals.WindowStatus = true;
        Close();
    }

    private void Button_ClickBack(object sender, RoutedEventArgs e)
    {
        // Back sets cancelprint and leaves WindowStatus as the constructor set it, false.
        Globals.cancelprint = true;
        Close();
    }


    private void Button_Click1Copy(object sender, RoutedEventArgs e)
    {
        // Setting both the property and the text box keeps the count of 1 even if the window
        // closes without Print.
        System.Windows.Application.Current.Properties["printcopies"] = "1";
        this.tbCopies.Text = "1";
    }
    event RoutedEventHandler IWindow.Loaded

    {
        add => base.Loaded += value;
        remove => base.Loaded -= value;
    }

    void IWindow.Show() => base.Show();
}
