/*
 * Runs a PIN-pad login window. Digits typed on the keyboard or clicked on the on-screen buttons
 * build up strpin, which is copied into the pbid password box after each change. Logging in,
 * clocking in and clocking out each read pbid.Password into Globals.Pin and look up the first user
 * in the store given by Globals.StoreNo whose password matches. A successful login copies the
 * user's name, store details and permission flags into Globals, loads the store settings and
 * closes the window. Clock-in first inserts a USERTIMECARD row and clock-out first stamps the open
 * row, and both then run the login path. Every failed check clears strpin and the box and puts
 * focus back on the box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Wpf.Ui;
using Microsoft.VisualBasic;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.Services.Contracts;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Text.Json;
using System.Threading;

namespace Wpf.Ui.Gallery.Views.Windows;

public partial class CounterLoginWindow
{
    /// <summary>
    /// Replaced with a fresh instance by each login or clock action; it holds the matched user row
    /// that the later column reads come from.
    /// </summary>
    private TableDataAccessSQLServerPage storeCollection;
    /// <summary>
    /// Time-card table access, created next to storeCollection in every action but only queried by
    /// the clock-in and clock-out handlers.
    /// </summary>
    private TableDataAccessSQLServerPage storeUserTCCollection;
    /// <summary>
    /// PIN typed so far. The key handler and the digit buttons append to it and then rewrite
    /// pbid.Password from it, while the login path reads pbid.Password and not this field.
    /// </summary>
    private string strpin = "";

    public CounterLoginWindow()
    {
        InitializeComponent();
        // Focus is set in the Loaded handler, after the window's controls have been built.
        this.Loaded += CounterLoginWindow_Loaded;
    }



    private void Window_Deactivated(object sender, EventArgs e)
    {

    }

    private void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
    {

    }

    private void CounterLoginWindow_Loaded(object sender, RoutedEventArgs e)
    {

        // Pauses the UI thread for one second before the password box is enabled and focused.
        Thread.Sleep(1000);
        pbid.IsEnabled = true;
        pbid.Focus();
    }

    /// <summary>
    /// Sees keys before the password box does, so that digits and Backspace change strpin first and
    /// the box is rewritten from it.
    /// </summary>
    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        
        // Digit key names end in the digit on both rows: D7 and NumPad7 both end in '7', which the
        // non-Enter branch takes as the character to append.
        string s = e.Key.ToString();
        if (e.Key == Key.Enter)
        {
            // Enter with an empty strpin shows a prompt and resets. Enter after typing sets
            // Globals.Pin and hands off to the login handler, which reads pbid.Password again
            // itself.
            if (strpin != "")
            {
                 Globals.Pin = strpin;
                 Button_Click_1(sender, e);

                            
            }
            else
            {
                Utility.ShowMessage("Enter a User Pin/Password to Continue!");
                strpin = "";
                pbid.Password = "";
                pbid.Focus();
            }
        }
        else
        {
            // Takes the last character of the key name, which is used only when the key is a
            // digit; for Back it is 'k' and is ignored.
            s = s[s.Length - 1].ToString();

            if (e.Key == Key.Back)
            {
                // Backspace on an empty strpin only clears the box; otherwise it drops the last
                // digit, so "123" becomes "12".
                if (strpin.Length > 0)
                {
                    strpin = strpin.Substring(0, strpin.Length - 1);
                }
                pbid.Password = strpin;
                pbid.Focus();
                // Marked handled so the box does not also delete a character on its own.
                e.Handled = true;
            }
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                // Top-row and keypad digits both land here, so strpin "12" plus NumPad3 gives
                // "123". Keys that are neither digits, Backspace nor Enter are not handled and
                // still reach the box, where they change pbid.Password but not strpin.
                strpin = strpin + s;
                pbid.Password = strpin;
                pbid.Focus();
                // The digit is in the box already; the box must not type it a second time.
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// On-screen digit buttons append their Content to strpin. The sender must be a Button, or the
    /// cast throws.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        System.Windows.Controls.Button button = (System.Windows.Controls.Button)sender;
        strpin = strpin + button.Content;
        pbid.Password = strpin;
        pbid.Focus();
    }

    /// <summary>
    /// Login path: it checks the box, finds the user in the current store by password and fills the
    /// session globals. Enter runs it, and so does a successful clock-in or clock-out, so the user
    /// is queried again each time.
    /// </summary>
    private void Button_Click_1(object sender, RoutedEventArgs e)
    {

        if (pbid.Password != "")
        {
            Globals.Pin = pbid.Password;
        }
        else
        {
            Utility.ShowMessage("Enter a User Pin/Password to Continue!");
            strpin = "";
            pbid.Password = "";
            pbid.Focus();
            return;
        }

        // New access objects are made on every attempt; this path never queries the time-card one.
        storeCollection = new TableDataAccessSQLServerPage("USERS", "ID");
        storeUserTCCollection = new TableDataAccessSQLServerPage("USERTIMECARD", "ID");

        // TOP 1 means that if two users in the store share a password, only one row comes back,
        // and the database decides which one.
        string min = "SELECT TOP 1 U.ID,U.GUID,U.STORE,U.NAME AS USERNAME,U.USERID,S.NAME AS STORENAME,S.CITY,U.ENABLEMENU,U.ENABLEWRITE,U.ENABLEPICKUP,U.ENABLEEDIT,U.ENABLECUSTOMER,U.ENABLEXCHARGE,U.ENABLETIMECARD,U.ENABLEINVENTORY,U.ENABLEACCOUNT,U.ENABLECASHDRAWER,U.ENABLEPRICELIST,U.ENABLEASSIGNLOCATION,U.ENABLEMARKREADY,U.DELIVERYACCESS,U.ENABLEDELIVERY,U.ENABLESTORE,U.ENABLEHOTEL,U.ENABLEROUTE,U.ENABLEENTERPRISE,U.LASTLOGIN,U.ENABLETAG,U.ACCESSLEVEL,U.ENABLEMANAGER FROM [USERS] U ";
        // Both values are wrapped in single quotes after SqlQuote doubles any quote inside them,
        // so O'Neil is sent as 'O''Neil'.
        min = min + " INNER JOIN STORE S ON S.STORE = U.STORE WHERE S.STORE = '" + SqlQuote(Convert.ToString(Globals.StoreNo)) + "' AND U.PASSWORD  = '" + SqlQuote(Globals.Pin) + "'";
        storeCollection.LoadDataTableFromSQL(min);

        // When nothing matches, Globals is left as it was apart from Pin, and the entry is reset.
        if (storeCollection.FoundRows() == false)
        {
            Utility.ShowAlert("User Name / Password are Invalid! Try Again");
            strpin = "";
            pbid.Password = "";
            pbid.Focus();
        }
        else
        {
            // Text values come from the single row that was found; the permission flags below use
            // the boolean reader on the same row.
            Globals.UserName = storeCollection.GetColumnByName("USERNAME");
            Globals.UserID = storeCollection.GetColumnByName("USERID");
            Globals.StoreName = storeCollection.GetColumnByName("STORENAME");
            Globals.StoreCity = storeCollection.GetColumnByName("CITY");

            Globals.ENABLEMENU = storeCollection.GetColumnBooleanByName("ENABLEMENU");
            Globals.ENABLEWRITE = storeCollection.GetColumnBooleanByName("ENABLEWRITE");
            Globals.ENABLEPICKUP = storeCollection.GetColumnBooleanByName("ENABLEPICKUP");
            Globals.ENABLEEDIT = storeCollection.GetColumnBooleanByName("ENABLEEDIT");
            Globals.ENABLECUSTOMER = storeCollection.GetColumnBooleanByName("ENABLECUSTOMER");
            Globals.ENABLEXCHARGE = storeCollection.GetColumnBooleanByName("ENABLEXCHARGE");
            Globals.ENABLEINVENTORY = storeCollection.GetColumnBooleanByName("ENABLEINVENTORY");
            Globals.ENABLETIMECARD = storeCollection.GetColumnBooleanByName("ENABLETIMECARD");
            Globals.EnableManager = storeCollection.GetColumnBooleanByName("ENABLEMANAGER");
            Globals.ENABLEACCOUNT = storeCollection.GetColumnBooleanByName("ENABLEACCOUNT");
            Globals.ENABLECASHDRAWER = storeCollection.GetColumnBooleanByName("ENABLECASHDRAWER");
            Globals.ENABLEPRICELIST = storeCollection.GetColumnBooleanByName("ENABLEPRICELIST");
            Globals.ENABLEASSIGNLOCATION = storeCollection.GetColumnBooleanByName("ENABLEASSIGNLOCATION");
            Globals.ENABLEMARKREADY = storeCollection.GetColumnBooleanByName("ENABLEMARKREADY");
            Globals.DELIVERYACCESS = storeCollection.GetColumnBooleanByName("DELIVERYACCESS");
            Globals.ENABLEDELIVERY = storeCollection.GetColumnBooleanByName("ENABLEDELIVERY");
            Globals.ENABLESTORE = storeCollection.GetColumnBooleanByName("ENABLESTORE");
            Globals.ENABLEHOTEL = storeCollection.GetColumnBooleanByName("ENABLEHOTEL");
            Globals.ENABLEROUTE = storeCollection.GetColumnBooleanByName("ENABLEROUTE");
            Globals.ENABLETAG = storeCollection.GetColumnBooleanByName("ENABLETAG");
            Globals.ENABLEENTERPRISE = storeCollection.GetColumnBooleanByName("ENABLEENTERPRISE");
            // The session flags are set before Settings.LoadStore is called.
            Globals.CounterLogin = false;
            Globals.Loggedin = true;
            Settings.LoadStore();

            storeCollection.CloseConnection();

            Close();
        }
    }

    /// <summary>
    /// Clear button: it empties strpin and the box together so the two stay matched.
    /// </summary>
    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        strpin = "";
        pbid.Password = "";
        pbid.Focus();
    }

    private void setfocus()
    {
    }

    /// <summary>
    /// Focuses the box at once and again on the timer's first tick one second later. The timer
    /// stops itself on that tick, so the delayed focus happens only once.
    /// </summary>
    private void LoadedEvent(object sender, RoutedEventArgs e)
    {
        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(1);
        timer.Tick += (s, args) =>
        {
            timer.Stop(); // Stop the timer after it has ticked

            // Set focus to the control
            this.Focus();
            
            pbid.Focus();
        };

        // Start the timer
        timer.Start();

        // Also set focus immediately
        this.Focus();
        pbid.Focus();
    }

    /// <summary>
    /// Clock-in: the same user lookup as login. If the user already has a time card opened today
    /// with no clock-out, it only shows an alert. Otherwise it inserts a new row stamped with the
    /// local time and then runs the login path.
    /// </summary>
    private void ButtonClockIn_Click(object sender, RoutedEventArgs e)
    {

        if (pbid.Password != "")
        {
            Globals.Pin = pbid.Password;
        }
        else
        {
            Utility.ShowMessage("Enter a User Pin/Password to Continue!");
            strpin = "";
            pbid.Password = "";
            pbid.Focus();
            return;
        }

        storeCollection = new TableDataAccessSQLServerPage("USERS", "ID");
        storeUserTCCollection = new TableDataAccessSQLServerPage("USERTIMECARD", "ID");

        string min = "SELECT TOP 1 U.ID,U.GUID,U.STORE,U.NAME AS USERNAME,U.USERID,S.NAME AS STORENAME,S.CITY,U.ENABLEMENU,U.ENABLEWRITE,U.ENABLEPICKUP,U.ENABLEEDIT,U.ENABLECUSTOMER,U.ENABLEXCHARGE,U.ENABLETIMECARD,U.ENABLEINVENTORY,U.ENABLEACCOUNT,U.ENABLECASHDRAWER,U.ENABLEPRICELIST,U.ENABLEASSIGNLOCATION,U.ENABLEMARKREADY,U.DELIVERYACCESS,U.ENABLEDELIVERY,U.ENABLESTORE,U.ENABLEHOTEL,U.ENABLEROUTE,U.ENABLEENTERPRISE,U.LASTLOGIN,U.ENABLETAG,U.ACCESSLEVEL,U.ENABLEMANAGER FROM [USERS] U ";
        min = min + " INNER JOIN STORE S ON S.STORE = U.STORE WHERE S.STORE = '" + SqlQuote(Convert.ToString(Globals.StoreNo)) + "' AND U.PASSWORD  = '" + SqlQuote(Globals.Pin) + "'";
        storeCollection.LoadDataTableFromSQL(min);

        if (storeCollection.FoundRows() == false)
        {
            Utility.ShowAlert("User Name / Password are Invalid! Try Again");
            strpin = "";
            pbid.Password = "";
            pbid.Focus();
        }
        else
        {


            // Finds the newest row for this store and user whose CLOCKIN falls on the database
            // server's current date and whose CLOCKOUT is still null, which is a shift still open.
            string empID = "SELECT TOP 1 ID,STORENO,USERID,CLOCKIN,CLOCKOUT FROM USERTIMECARD WHERE STORENO = '" + SqlQuote(Convert.ToString(Globals.StoreNo)) + "' AND USERID  = '" + SqlQuote(Convert.ToString(storeCollection.GetColumnByName("USERID"))) + "' AND CAST(CLOCKIN AS DATE) = CAST(GETDATE() AS DATE) AND CLOCKOUT IS NULL ORDER BY ID DESC";
            storeUserTCCollection.LoadDataTableFromSQL(empID);

            if (storeUserTCCollection.FoundRows() == true)
            {
               Utility.ShowAlert("No Clock Out Record Found for Today! Please Clock Out First.");
            }
            else
            {
                // CLOCKIN is sent as DateTime.Now text in the current culture's format, so the
                // server must be able to parse that text as a date. CLOCKOUT is left null, which
                // marks the shift as open.
                string strinsert = "INSERT INTO USERTIMECARD (STORENO,USERID,CLOCKIN) VALUES ('" + SqlQuote(Convert.ToString(Globals.StoreNo)) + "','" + SqlQuote(Convert.ToString(storeCollection.GetColumnByName("USERID"))) + "','" + DateTime.Now.ToString() + "')";
                storeUserTCCollection.ExecuteNonQuery(strinsert);

                // Logs the user in after the insert. That handler makes its own access objects and
                // closes the window on success.
                Button_Click_1(sender, e);


            }
            // After the login path has run, both fields hold the objects it created, so these
            // calls act on those and not on the ones made at the top of this handler.
            storeUserTCCollection.CloseConnection();
            storeCollection.CloseConnection();
        }
    }

    /// <summary>
    /// Clock-out: the same user lookup, then it finds today's open time card, stamps CLOCKOUT with
    /// the local time and runs the login path. With no open row it only shows an alert.
    /// </summary>
    private void ButtonClockOut_Click(object sender, RoutedEventArgs e)
    {
        if (pbid.Password != "")
        {
            Globals.Pin = pbid.Password;
        }
        else
        {
            Utility.ShowMessage("Enter a User Pin/Password to Continue!");
            strpin = "";
            pbid.Password = "";
            pbid.Focus();
            return;
        }

        storeCollection = new TableDataAccessSQLServerPage("USERS", "ID");
        storeUserTCCollection = new TableDataAccessSQLServerPage("USERTIMECARD", "ID");

        string min = "SELECT TOP 1 U.ID,U.GUID,U.STORE,U.NAME AS USERNAME,U.USERID,S.NAME AS STORENAME,S.CITY,U.ENABLEMENU,U.ENABLEWRITE,U.ENABLEPICKUP,U.ENABLEEDIT,U.ENABLECUSTOMER,U.ENABLEXCHARGE,U.ENABLETIMECARD,U.ENABLEINVENTORY,U.ENABLEACCOUNT,U.ENABLECASHDRAWER,U.ENABLEPRICELIST,U.ENABLEASSIGNLOCATION,U.ENABLEMARKREADY,U.DELIVERYACCESS,U.ENABLEDELIVERY,U.ENABLESTORE,U.ENABLEHOTEL,U.ENABLEROUTE,U.ENABLEENTERPRISE,U.LASTLOGIN,U.ENABLETAG,U.ACCESSLEVEL,U.ENABLEMANAGER FROM [USERS] U ";
        min = min + " INNER JOIN STORE S ON S.STORE = U.STORE WHERE S.STORE = '" + SqlQuote(Convert.ToString(Globals.StoreNo)) + "' AND U.PASSWORD  = '" + SqlQuote(Globals.Pin) + "'";
        storeCollection.LoadDataTableFromSQL(min);

        if (storeCollection.FoundRows() == false)
        {
            Utility.ShowAlert("User Name / Password are Invalid! Try Again");
            strpin = "";
            pbid.Password = "";
            pbid.Focus();
        }
        else
        {
            string empID = "SELECT TOP 1 ID,STORENO,USERID,CLOCKIN,CLOCKOUT FROM USERTIMECARD WHERE STORENO = '" + SqlQuote(Convert.ToString(Globals.StoreNo)) + "' AND USERID  = '" + SqlQuote(Convert.ToString(storeCollection.GetColumnByName("USERID"))) + "' AND CAST(CLOCKIN AS DATE) = CAST(GETDATE() AS DATE) AND CLOCKOUT IS NULL ORDER BY ID DESC";
            storeUserTCCollection.LoadDataTableFromSQL(empID);

            if (storeUserTCCollection.FoundRows() == true)
            {
                // The update goes through Save on the row loaded above, not through a separate
                // UPDATE statement.
                storeUserTCCollection.SetColumnByName("CLOCKOUT", DateTime.Now.ToString());
                storeUserTCCollection.Save();
                Button_Click_1(sender, e);

            }
            else
            {
               Utility.ShowAlert("No Clock In Record Found for Today! Please Clock In First.");
            }
            storeUserTCCollection.CloseConnection();
            storeCollection.CloseConnection();
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, turning a'b into a''b.
    /// Null comes back as null, and the string concatenations treat it as empty.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value?.Replace("'", "''");
    }
}
