/*
 * Holds the main window's navigation, footer and tray menus, and runs a background poll of a
 * TICKETSERVER table that prints queued tickets and garment tags. The constructor starts a
 * System.Threading.Timer. Its callback moves onto the UI thread, reads one open order number for
 * the current store, and, depending on that value and on global settings, runs a batch file,
 * prints the ticket and calls PrintTags. PrintTags builds a text file of label records from
 * INVOICE, ORDERS and CLASS rows and hands it to a second batch file. All ticks share one lazily
 * created table accessor, and logoff disposes the timer before closing the window.
 */
namespace Wpf.Ui.Gallery.ViewModels.Windows;

using CommunityToolkit.Mvvm.ComponentModel;
using System.IO;
using Wpf.Ui.Controls;
using System.Collections;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Views.Pages;
using Brushes = System.Windows.Media.Brushes;
using TextBox = Wpf.Ui.Controls.TextBox;

public partial class MainWindowViewModel : ObservableObject
{
    /// <summary>
    /// [ObservableProperty] generates an ApplicationTitle property that raises change notification,
    /// so a binding to it updates whenever it is set.
    /// </summary>
    [ObservableProperty]
    private string _applicationTitle = "Follow 2 Enterprise";
    /// <summary>
    /// The single polling timer, created by StartTimer, re-timed by TimerCallback and disposed by
    /// logoff.
    /// </summary>
    private System.Threading.Timer _timer;
    /// <summary>
    /// Accessor for TICKETSERVER. Null means no connection has been made yet, or the last poll
    /// failed; TimerCallback recreates it on the next tick.
    /// </summary>
    TableDataAccessSQLServerPage ticketserverCollection;
    /// <summary>
    /// The first polling period in seconds. StartTimer reads it once, so changing it later has no
    /// effect until StartTimer runs again.
    /// </summary>
    int ITimer = 60;

    /// <summary>
    /// Generates a MenuItems property from this field. Entries with TargetPageType navigate
    /// directly, and entries with MenuItems form expandable groups whose children use the (label,
    /// page type) constructor. The leading spaces in each child label indent it under its group.
    /// Several labels share one page type; for example, Write Ticket, Pickup Ticket and Customer
    /// Manager all open DashboardPage.
    /// </summary>
    [ObservableProperty]
    public ICollection<object> _menuItems = new ObservableCollection<object>
    {
        new NavigationViewItem()
        {
            Content = "Home",
            Icon = new SymbolIcon { Symbol = SymbolRegular.HomeArrowDown24 },
            TargetPageType = typeof(Views.Pages.DashboardPage)
        },
        new NavigationViewItem()
        {
            Content = "Dashboard",
            Icon = new SymbolIcon { Symbol = SymbolRegular.ViewDesktop24 },
            TargetPageType = typeof(Views.Pages.OverviewPage)
        },
        new NavigationViewItem()
        {
            Content = "Timecard",
            Icon = new SymbolIcon { Symbol = SymbolRegular.Clock24 },
            TargetPageType = typeof(Views.Pages.Media.TimecardPage)
        },
        new NavigationViewItem()
        {
            Content = "Counter Duties",
            Icon = new SymbolIcon { Symbol = SymbolRegular.Apps24 },
            MenuItems = new object[]
            {
                new NavigationViewItem("      Write Ticket", typeof(DashboardPage)),
                new NavigationViewItem("      Pickup Ticket", typeof(DashboardPage)),
                new NavigationViewItem("      Edit Ticket", typeof(TicketSearchPage)),
                new NavigationViewItem("      Assign Location", typeof(AssignLocationPage)),
                new NavigationViewItem("      Mark Ready", typeof(MarkReadyPage)),
                new NavigationViewItem("      Ticket Search", typeof(TicketSearchPage)),                
                new NavigationViewItem("      Customer Manager", typeof(DashboardPage)),
                new NavigationViewItem("      Customer Issues", typeof(IssuesPage)),
                new NavigationViewItem("      Cash Drawer", typeof(CashDrawerSearchPage)),
                new NavigationViewItem("      Inventory", typeof(InventoryPage)),
                new NavigationViewItem("      Garment Tag Search ", typeof(GarmentTagPage))
            }
        },
        new NavigationViewItem()
        {
            Content = "Back Office",
            Icon = new SymbolIcon { Symbol = SymbolRegular.Cog24 },
            MenuItems = new object[]
            {
                new NavigationViewItem("      Customer Manager", typeof(DashboardPage)),
                new NavigationViewItem("      Ticket Search", typeof(TicketSearchPage)),
                new NavigationViewItem("      Customer Issue Manager", typeof(IssuesPage)),
                new NavigationViewItem("      Staff Manager", typeof(StaffPage)),
                new NavigationViewItem("      Credit Card Manager", typeof(Views.Pages.Media.CreditCardPage)),
                new NavigationViewItem("      Account Manager", typeof(AccountSearchPage), false),
                new NavigationViewItem("      Delivery Manager", typeof(DeliverySearchPage)),
                new NavigationViewItem("      Wholesale Manager", typeof(WholesaleSearchPage)),
                new NavigationViewItem("      Route Manager", typeof(RouteSearchPage)),
                new NavigationViewItem("      Hotel Manager", typeof(HotelSearchPage)),
                new NavigationViewItem("      General Ledger", typeof(GandLPage)),   
                new NavigationViewItem("      Store Manager", typeof(StorePage))
            }
        },
        new NavigationViewItem()
        {
            Content = "Utilities",
            Icon = new SymbolIcon { Symbol = SymbolRegular.Cog24 },
            MenuItems = new object[]
            {                
                new NavigationViewItem("      Class Manager", typeof(ClassPage)),
                new NavigationViewItem("      Item/Price Manager", typeof(DCItemPage)),
                new NavigationViewItem("      Optional Upcharge Manager", typeof(UpchargePage)),
                new NavigationViewItem("      Coupon/Discount Manager", typeof(CouponPage))
            }
        },
        new NavigationViewItem()
        {
            Content = "Help",
            Icon = new SymbolIcon { Symbol = SymbolRegular.Cog24 },
            MenuItems = new object[]
            {
                new NavigationViewItem("      Schedule Appointment", typeof(Views.Pages.Media.FollowSupportPage)),
                new NavigationViewItem("      Training Videos", typeof(Views.Pages.Media.WebViewPage)),
                new NavigationViewItem("      Follow 2 Website", typeof(Views.Pages.Media.TormeDorPage)),
                new NavigationViewItem("      briteRo Website", typeof(Views.Pages.Media.briteRoPage)),
                new NavigationViewItem("      MailChimp Marketing", typeof(Views.Pages.Media.MailChimp)),
                new NavigationViewItem("      Online Store", typeof(Views.Pages.Media.FollowOnlinePage)),
                new NavigationViewItem("      Credit Card Website", typeof(Views.Pages.Media.CreditCardPage)),
                new NavigationViewItem("      Remote Control Support", typeof(RemoteControlPage)),
                new NavigationViewItem("      Support Chat", typeof(Views.Pages.Media.FollowChatPage)),
                new NavigationViewItem("      Program Updates", typeof(Views.Pages.Media.FollowUpdatePage)),
            }
        },
        new NavigationViewItem()
        {
            Content = "Tools",
            Icon = new SymbolIcon { Symbol = SymbolRegular.MultiselectLtr24 },
            MenuItems = new object[]
            {
                new NavigationViewItem("      Report Writer", typeof(ReportWriterPage)),
                new NavigationViewItem("      Ticket Settings", typeof(TicketSettingsPage)),
                new NavigationViewItem("      General Settings", typeof(SettingsPage)),                
                new NavigationViewItem("      Customer Settings", typeof(CustomerSettingsPage)),
                new NavigationViewItem("      Store Settings", typeof(StoreSettingsPage)),
                new NavigationViewItem("      Credit Card Settings", typeof(SettingsCreditCardPage)),
                new NavigationViewItem("      Email Settings", typeof(EmailSettingsPage)),                
                new NavigationViewItem("      Report Form Editor", typeof(ReportFormPage))
            }
        },
        new NavigationViewItem()
        {
            Content = "Reports",
            Icon = new SymbolIcon { Symbol = SymbolRegular.TabDesktopMultiple24 },
            MenuItems = new object[]
            {
                new NavigationViewItem("      Ticket Reports", typeof (ReportPage)),
                new NavigationViewItem("      Customer Reports", typeof (ReportCustomerPage)),
                new NavigationViewItem("      Customer Account Reports", typeof (ReportAccountPage)),
                new NavigationViewItem("      Sales Summary Reports", typeof (ReportSalesSummaryPage)),
                new NavigationViewItem("      Cashbox Reports", typeof (ReportCashBoxPage)),                
                new NavigationViewItem("      Cash Drawer Reports", typeof (CashDrawerReportPage)),
                new NavigationViewItem("      User Reports", typeof (UserReportPage)),
                new NavigationViewItem("      Marketing Emails", typeof (SettingsMarketingPage)),
                new NavigationViewItem("      Item Management Reports", typeof (ReportItemPage)),                
                new NavigationViewItem("      Marketing Reports", typeof (ReportMarketingPage)),
                new NavigationViewItem("      Inventory Reports", typeof (ReportInventoryPage)),
                new NavigationViewItem("      Hotel Valet Reports", typeof (ReportHotelPage)),
                new NavigationViewItem("      Database Manager", typeof (DatabaseManagerPage))
            }
        }
    };

    /// <summary>
    /// Footer entries sit below the main menu. Log Off/On navigates to DashboardPage, and Exit
    /// navigates to LogoffPage.
    /// </summary>
    [ObservableProperty]
    private ICollection<object> _footerMenuItems = new ObservableCollection<object>
    {
        new NavigationViewItem()
        {
            Content = "Log Off/On",
            Icon = new SymbolIcon { Symbol = SymbolRegular.ArrowExit20 },
            TargetPageType = typeof(Views.Pages.DashboardPage)
        },
        new NavigationViewItem()
        {
            Content = "Exit",
            Icon = new SymbolIcon { Symbol = SymbolRegular.Signin20 },
            TargetPageType = typeof(LogoffPage)
        }            
    };

    /// <summary>
    /// Tray menu entries carry a Tag string, so a click can be identified by comparing the Tag
    /// rather than the Header text.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<Wpf.Ui.Controls.MenuItem> _trayMenuItems = new()
    {
        new Wpf.Ui.Controls.MenuItem { Header = "Home", Tag = "tray_home" },
        new Wpf.Ui.Controls.MenuItem { Header = "Close", Tag = "tray_close" }
    };

    /// <summary>
    /// Creating the view model starts polling at once. No separate start call is needed.
    /// </summary>
    public MainWindowViewModel()
    {
        StartTimer();
    }

    public void logoff()
    {
        // The timer is disposed first, so no further ticks are scheduled while the message shows
        // and the window closes.
        _timer?.Dispose();
        Utility.ShowMessage("Follow 2 Shutting Down");
        System.Windows.Application.Current.MainWindow.Close();
    }

    /// <summary>
    /// The first poll runs at once and then every ITimer seconds, until TimerCallback reaches the
    /// queue and sets the five-second period.
    /// </summary>
    public void StartTimer()
    {
        // A due time of zero makes the first callback run on a thread-pool thread right after
        // creation, not on the UI thread.
        _timer = new System.Threading.Timer(TimerCallback, null, TimeSpan.Zero, TimeSpan.FromSeconds(ITimer));
    }

    /// <summary>
    /// Runs on a thread-pool thread for every tick, and a tick can arrive while an earlier one is
    /// still waiting for the UI thread.
    /// </summary>
    private void TimerCallback(object? state)
    {
        // When this machine is not the cash drawer server the tick ends here, but the timer keeps
        // firing at its current period, so the check runs again on every tick.
        if (!Globals.CashdrawerServer)return;
        // Dispatcher.Invoke is synchronous. The pool thread waits until the lambda finishes, and
        // the work below, including any batch file wait and printing, runs on the UI thread. Ticks
        // that arrive in the meantime queue behind it there instead of running alongside it.
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Polling needs both a non-empty local connection string and Replicate. Otherwise the
            // tick does nothing.
            if (Globals.DBSQLLocalConnection != "" && Globals.Replicate)
            {
                try
                {
                    // This branch runs on the first working tick and after any failure. Change
                    // with a zero due time queues another callback at once, then repeats every 5
                    // seconds.
                    if (ticketserverCollection == null)
                    {
                        // Reset the timer with the new interval
                        _timer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(5));
                        ticketserverCollection = new TableDataAccessSQLServerPage("TICKETSERVER", "ID", null);
                    }
                    // SqlText doubles any single quote in StoreNo, so the store number stays
                    // inside its string literal. Only rows with STATUS 'OPEN' are read.
                    string SQLExecuteString = "SELECT ORDERNO FROM TICKETSERVER WHERE STORENO = '" + SqlText(Globals.StoreNo) + "' and STATUS = 'OPEN'";
                    string orderno = ticketserverCollection.GetDataExecuteSQL(SQLExecuteString).ToString();
                    // An empty queue comes back as "0" and skips the drawer, ticket and tag steps.
                    // The trace below still runs.
                    if (orderno != "0")
                    {
                        // With UseCashdrawer on, "-999" runs cashdrawer.bat and prints no ticket.
                        // With UseCashdrawer off, "-999" also skips the else-if below, because
                        // that branch excludes it, so only the tag step can act on it.
                        if (Globals.UseCashdrawer && orderno == "-999")
                        {
                            // UseShellExecute false together with CreateNoWindow runs the batch
                            // file without a console window. WaitForExit then holds the UI thread
                            // until the batch ends.
                            ProcessStartInfo psi = new ProcessStartInfo("C:\\FOLLOW2\\cashdrawer.bat")
                            {
                                CreateNoWindow = true,
                                UseShellExecute = false 
                            };

                            // Start the process
                            Process process = Process.Start(psi);

                            // Wait for the process to exit
                            process.WaitForExit();
                        }
                        else if (orderno != "0" && Globals.ODBCPassword == "<ODBC_PASSWORD>" && orderno != "-999")
                        {
                            // The ticket prints only for a real order number and only when
                            // ODBCPassword equals the literal in the condition. The name of the
                            // ticket layout comes from Globals.TicketName.
                            string tickettype = Globals.TicketName;
                            // Any exception thrown while printing goes to the outer catch. That
                            // skips the tag step, the trace and the delete, so the row stays OPEN
                            // and is tried again on the next tick.
                            Utility.PrintDateRangeTicketByDateAuto(tickettype, true, false, orderno,false,"");
                        }
                        // Tags print for any queued value, whichever branch above ran, including
                        // "-999". A failed tag print is traced and the request is still deleted
                        // below, as the ticket has already printed.
                        if (Globals.PrintTags == true)
                        {
                            try
                            {
                                PrintTags(orderno);
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Tags not printed: " + ex.Message + " Ticket: " + orderno);
                            }
                        }
                    }
                    // The trace runs for every value read, including "0", and marks each poll that
                    // reached the queue.
                    Trace.WriteLine("Task executed at " + DateTime.Now.ToString() + " Ticket: " + orderno);
                    // Every value except "0" is deleted from the queue after handling, including
                    // "-999", so the same request is not processed again on the next tick. A "0"
                    // row stays in the table.
                    if (orderno != "0")
                    {
                        // The delete matches on store and order number only, so it removes every
                        // TICKETSERVER row for that order in this store, not just the OPEN one
                        // that was read.
                        SQLExecuteString = "DELETE FROM TICKETSERVER WHERE STORENO = '" + SqlText(Globals.StoreNo) + "' AND ORDERNO = '" + SqlText(orderno) + "'";
                        // If this delete throws, the outer catch drops the connection. The same
                        // order can then be read and processed again on a later tick.
                        ticketserverCollection.ExecuteNonQuery(SQLExecuteString);
                    }

                    
                }
                catch (Exception ex)
                {
                    // Clearing the accessor makes the next tick build a new one and call Change
                    // again, which triggers an immediate retry and sets the period back to 5
                    // seconds.
                    ticketserverCollection = null;
                    Trace.WriteLine("No Connected");
                }
            }
        });
    }
    private void PrintTags(string orderno)
    {
        string garmentTag = "";
        // The join ties ORDERS to INVOICE only through store and order number, so each invoice row
        // pairs with each order line. One invoice row and two order lines give two result rows.
        TableDataAccessSQLServerPage ticketsCollection = new TableDataAccessSQLServerPage("INVOICE", "ID", null);
        // TOTVALLINE sums VALLINE over all of the order's lines and is the same on every result
        // row. For example, lines with VALLINE 2 and 3 give 5.
        string SQLExecuteString = "SELECT I.ID, I.ORDERNO, I.DATEOUT, O.VALLINE,O.CLASS,I.NAME,I.CLASS AS INVOICECLASS, " +
            "(SELECT SUM(O2.VALLINE) FROM ORDERS O2 WHERE O2.STORE = '" + SqlText(Globals.StoreNo) + "' AND O2.ORDERNO = '" + SqlText(orderno) + "') AS TOTVALLINE, I.STORE " +
            "FROM INVOICE I INNER JOIN ORDERS O ON O.STORE = '" + SqlText(Globals.StoreNo) + "' AND O.ORDERNO = '" + SqlText(orderno) + "' " +
            "WHERE I.STORE = '" + SqlText(Globals.StoreNo) + "' AND I.ORDERNO = '" + SqlText(orderno) + "' ORDER BY I.ID";
        ticketsCollection.LoadDataTableFromSQL(SQLExecuteString);
        TableDataAccessSQLServerPage classCollection = new TableDataAccessSQLServerPage("CLASS", "ID", null);
        // All CLASS rows for the store are loaded once, so the NOTAGS lookup inside the loops
        // needs no further queries.
        SQLExecuteString = "SELECT ID,GUID,NOTAGS,CLASS,CODE FROM CLASS WHERE STORE = '" + SqlText(Globals.StoreNo) + "'";
        classCollection.LoadDataTableFromSQL(SQLExecuteString);

        // MAXLINE is read before any SetCurrentRecord call. Because TOTVALLINE is the same on
        // every row, it is the total count shown on every label.
        int MAXLINE = ticketsCollection.GetColumnIntegerByName("TOTVALLINE");
        // Get the day of the week
        if (DateTime.TryParse(ticketsCollection.GetColumnByName("DATEOUT"), out DateTime date))
        {
            // DayOfWeek.ToString gives the English enum name, so a Monday becomes "Monday".
            DayOfWeek dayOfWeek = date.DayOfWeek;
            // Only the first three letters are kept, such as "Mon". If DATEOUT does not parse,
            // garmentTag stays empty and the label simply has no day.
            garmentTag = dayOfWeek.ToString().Substring(0, 3);
        }

        string TagType = Globals.TagType;
        // With UseCashdrawerSeperate on, the invoice class decides the layout: "L" uses layout "0"
        // and every other class uses layout "1". With the setting off, Globals.TagType decides.
        // Any other TagType value writes no file.
        if (Globals.UseCashdrawerSeperate == true && ticketsCollection.GetColumnByName("INVOICECLASS") != "L")
        {
            TagType = "1";
        }
        else if(Globals.UseCashdrawerSeperate == true && ticketsCollection.GetColumnByName("INVOICECLASS") == "L")
        {
            TagType = "0";
        }
        if (TagType == "0")
        {
            using StreamWriter writer = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT");
            // The StreamWriter above overwrites TAGSAMPLE.TXT, so the file holds only this order's
            // labels. Each result row adds VALLINE labels.
            for (int i = 0; i < ticketsCollection.dt.Rows.Count; i++)
            {
                ticketsCollection.SetCurrentRecord(i);
                // VALLINE is read from the current row on every pass. A row with VALLINE 0 or less
                // adds no labels.
                for (int x = 0; x < ticketsCollection.GetColumnIntegerByName("VALLINE"); x++)
                {
                    // Every label starts with the same fixed control sequence of characters.
                    // HexToAscii builds some of them from two hex digits, and the casts write the
                    // others directly.
                    writer.Write(HexToAscii('1', 'b'));
                    writer.Write((char)0x57);
                    writer.Write((char)0x31);
                    writer.Write(HexToAscii('1', 'b'));
                    writer.Write((char)0x68);
                    writer.Write((char)0x31);
                    writer.Write(HexToAscii('1', 'b'));
                    writer.Write((char)0x45);
                    writer.Write(HexToAscii('1', 'b'));
                    writer.Write(HexToAscii('6', '4'));
                    writer.Write(HexToAscii('3', '1'));
                    // A label's text is skipped when the class table reports NOTAGS true for the
                    // CODE that matches this row's CLASS. A false or missing flag keeps the text,
                    // but the control sequence is still written.
                    if (classCollection.GetColumnBooleanByName("NOTAGS", "CODE", ticketsCollection.GetColumnByName("CLASS")) != true)
                    {
                        // The label text has the form CLASS-ORDERNO, the day, the first four
                        // characters of DATEOUT, and the total in brackets, such as "SH-1234 Mon
                        // xxxx(5)". A DATEOUT shorter than four characters makes Substring throw,
                        // and PrintTags' caller traces that.
                        writer.Write(ticketsCollection.GetColumnByName("CLASS") + "-" + ticketsCollection.GetColumnByName("ORDERNO") + " " + garmentTag + " " + ticketsCollection.GetColumnByName("DATEOUT").Substring(0, 4) + "(" + MAXLINE.ToString() + ")");
                    }
                }
            }
            // After the labels come four more copies of the control sequence, each followed by a
            // single space.
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x57);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x68);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x45);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write(HexToAscii('6', '4'));
            writer.Write(HexToAscii('3', '1'));
            writer.Write(" ");
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x57);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x68);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x45);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write(HexToAscii('6', '4'));
            writer.Write(HexToAscii('3', '1'));
            writer.Write(" ");
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x57);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x68);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x45);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write(HexToAscii('6', '4'));
            writer.Write(HexToAscii('3', '1'));
            writer.Write(" ");
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x57);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x68);
            writer.Write((char)0x31);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write((char)0x45);
            writer.Write(HexToAscii('1', 'b'));
            writer.Write(HexToAscii('6', '4'));
            writer.Write(HexToAscii('3', '1'));
            writer.Write(" ");
            // Close flushes the file before the batch call below reads it. The using declaration
            // disposes the writer again afterwards, which has no further effect.
            writer.Close();
        }
        else if (TagType == "1")
        {
            using StreamWriter wr = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT");
            // Layout "1" repeats layout "0" per row and per VALLINE, but each printed label also
            // gets a line break and the customer NAME.
            for (int i = 0; i < ticketsCollection.dt.Rows.Count; i++)
            {
                ticketsCollection.SetCurrentRecord(i);
                for (int x = 0; x < ticketsCollection.GetColumnIntegerByName("VALLINE"); x++)
                {
                    wr.Write(HexToAscii('1', 'b'));
                    wr.Write((char)0x57);
                    wr.Write((char)0x31);
                    wr.Write(HexToAscii('1', 'b'));
                    wr.Write((char)0x68);
                    wr.Write((char)0x31);
                    wr.Write(HexToAscii('1', 'b'));
                    wr.Write((char)0x45);
                    wr.Write(HexToAscii('1', 'b'));
                    wr.Write(HexToAscii('6', '4'));
                    wr.Write(HexToAscii('3', '1'));
                    if (classCollection.GetColumnBooleanByName("NOTAGS", "CODE", ticketsCollection.GetColumnByName("CLASS")) != true)
                    {
                        wr.Write(ticketsCollection.GetColumnByName("CLASS") + "-" + ticketsCollection.GetColumnByName("ORDERNO") + " " + garmentTag + " " + ticketsCollection.GetColumnByName("DATEOUT").Substring(0, 4) + "(" + MAXLINE.ToString() + ")");
                        // Layout "1" splits the label onto a second line that carries the NAME
                        // column.
                        wr.Write(" \n");
                        wr.Write(ticketsCollection.GetColumnByName("NAME"));
                    }
                }
            }
            // The layout "1" trailer has two copies of the control sequence, each followed by "
            // \n" and then a space.
            wr.Write(HexToAscii('1', 'b'));
            wr.Write((char)0x57);
            wr.Write((char)0x31);
            wr.Write(HexToAscii('1', 'b'));
            wr.Write((char)0x68);
            wr.Write((char)0x31);
            wr.Write(HexToAscii('1', 'b'));
            wr.Write((char)0x45);
            wr.Write(HexToAscii('1', 'b'));
            wr.Write(HexToAscii('6', '4'));
            wr.Write(HexToAscii('3', '1'));
            wr.Write(" \n");
            wr.Write(" ");
            wr.Write(HexToAscii('1', 'b'));
            wr.Write((char)0x57);
            wr.Write((char)0x31);
            wr.Write(HexToAscii('1', 'b'));
            wr.Write((char)0x68);
            wr.Write((char)0x31);
            wr.Write(HexToAscii('1', 'b'));
            wr.Write((char)0x45);
            wr.Write(HexToAscii('1', 'b'));
            wr.Write(HexToAscii('6', '4'));
            wr.Write(HexToAscii('3', '1'));
            wr.Write(" \n");
            wr.Write(" ");
            wr.Close();
        }
        // The batch runs for every TagType, even when no file was written in this call. In that
        // case it finds whatever TAGSAMPLE.TXT an earlier call left behind.
        Utility.CallBatch("C:\\FOLLOW2\\prttag2.bat");
    }
    /// <summary>
    /// Joins two hex digit characters and parses them in base 16, so ('4','1') becomes "41", which
    /// is 65, or 'A'. A digit outside 0-9 and a-f makes Convert.ToInt32 throw a FormatException.
    /// </summary>
    private char HexToAscii(char first, char second)
    {
        string hex = new string(new char[] { first, second });
        return (char)Convert.ToInt32(hex, 16);
    }
    private static string SqlText(object? value)
    {
        // Doubles single quotes for use inside a SQL string literal, so O'Neil becomes O''Neil. A
        // null value becomes an empty string.
        return Convert.ToString(value)?.Replace("'", "''") ?? "";
    }
}
