/*
 * Shows one delivery route's invoices for a chosen date and status filter, and turns the selected
 * tickets into delivered tickets with matching payment, receivable and history rows. The
 * constructor loads every route of the store into dataCollectionGrid and empty CASHBOX and AR
 * tables, then OpenData picks the route named by Application.Current.Properties["route_id"] and
 * buildGrid fills the invoice grid. The payment handlers walk the invoice rows in order, moving
 * the current record of dataCollectionOrders and reading and writing through it. They either
 * charge the customer's CCARD token or post the balance to AR, and they record each ticket's
 * outcome in its STATUS column. Route paging and the all-routes run move through
 * dataCollectionGrid with irow or a loop index, rebuilding dataCollection and dataCollectionOrders
 * for each route. Values pass to and from other windows through keys of
 * Application.Current.Properties such as route_id, invoice_id, paymenttype, tendered and
 * closetype.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using DataGrid = System.Windows.Controls.DataGrid;
using DatePicker = System.Windows.Controls.DatePicker;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Page = System.Windows.Controls.Page;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using TextBox = System.Windows.Controls.TextBox;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for DeliveryEditPage.xaml
    /// </summary>
    public partial class DeliveryEditPage : Page, INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Holds the single HOTELRTE row (ID, ROUTE, NAME, GUID) of the route being shown and is
        /// bound as the page DataContext; buildGrid reads its ROUTE value, and it is replaced
        /// whenever the route changes.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Every route of the current store with ROUTE above zero, in ROUTE order; next, prev and
        /// the all-routes run index into it, so its row order decides the paging order.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionGrid;
        TableDataAccessSQLServerPage dataCollectionTotals;
        /// <summary>
        /// Invoice rows of the current route, filtered by buildGrid; it stays null until OpenData
        /// finds a route_id, and a new instance is created on each route change, so any row
        /// position set earlier is lost.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionOrders;
        /// <summary>
        /// Starts from a query on ID = -1, which yields the CASHBOX columns with no rows; the
        /// payment handlers append rows with AddNewRecord and save them one at a time.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCashBox;
        /// <summary>
        /// Loaded the same way as the cash box, with no rows but the AR columns, including DUE
        /// computed as AMT minus AMTPAID, so new receivable rows can be appended and saved.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionAR;

        Utility utility;
        public DashboardViewModel ViewModel
        {
            get;
        }

        /// <summary>
        /// Status filter of the last buildGrid call, kept in the form it was passed in (for example
        /// "R,N"), so a date change or a search reruns the same view.
        /// </summary>
        public string laststatus = "R";
        /// <summary>
        /// Index into dataCollectionGrid used by next and prev; it starts at 0 whatever route
        /// OpenData opened, so the first "next" always shows the second route of the list.
        /// </summary>
        public int irow = 0;

        /// <summary>
        /// Pixels of window height kept for the rest of the page; the invoice grid gets the
        /// remainder only when more than 100 is left, for example 900 - 400 = 500, while a 480
        /// window (80 left) keeps the grid's XAML height.
        /// </summary>
        public int gridheight = 400;
        /// <summary>
        /// Runs its steps in an order that matters: controls must exist before the date is set, the
        /// route list and the empty AR and CASHBOX tables are loaded next, and OpenData then builds
        /// the invoice grid, which reads dpDate.
        /// </summary>
        public DeliveryEditPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "DeliveryEditPage";
            Background = Globals.PageBackgroundBrush;
            
            InitializeComponent();
            // buildGrid puts this date into every query, so it has to be set before OpenData; if a
            // date handler fires at this point, buildGrid returns at once because dataCollection
            // is still null.
            dpDate.SelectedDate = DateTime.Now;

            // The same height rule is applied again on each resize so the grid follows the main
            // window.
            SizeChanged += OnWindowSizeChanged;

            ViewModel = viewModel;
            // Uses the main window's height rather than the page's, so the grid is sized to the
            // whole window.
            if (Application.Current.MainWindow.Height - gridheight > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - gridheight);
            }

            // Load Grid 
            string strSQLGrid = @"SELECT ID, ROUTE FROM HOTELRTE WHERE storeno = " + Globals.StoreNo + " AND ROUTE > 0 ORDER BY ROUTE";
            // No route filter is applied beyond ROUTE > 0; routes numbered zero or below never
            // appear in next, prev or the all-routes run.
            dataCollectionGrid = new TableDataAccessSQLServerPage("HOTELRTE", "ID", null);
            dataCollectionGrid.LoadDataTableFromSQL(strSQLGrid);

            //AR Grid
            if (dataCollectionAR == null)
            {
                // The ID = -1 condition matches no row and gives an empty table that still has the
                // full AR column set; DUE here is computed by the query, not stored.
                string strSQL = @"SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,AMT-AMTPAID AS DUE,STATUS,[USER],REFERENCE,CREDITS FROM AR WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID", null);
                dataCollectionAR.LoadDataTableFromSQL(strSQL);
            }

            //Cashbox Grid
            if (dataCollectionCashBox == null)
            {
                dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);
                // Same empty-table trick as AR, but in CASHBOX DUE and USERID are real columns,
                // which is why the payment code sets them directly.
                string strSQL = @"SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE FROM CASHBOX WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                dataCollectionCashBox.LoadDataTableFromSQL(strSQL);
            }
            // OpenData leaves dataCollectionOrders null when no route_id is set, so the next line
            // checks it before selecting rows; when it did load, buildGrid("R") has already
            // selected every row, and this call repeats that.
            OpenData();
            if (dataCollectionOrders != null) selectall();
        }
        /// <summary>
        /// Applies the same height rule as the constructor: grid height is window height minus
        /// gridheight when the difference exceeds 100.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Application.Current.MainWindow.Height - gridheight > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - gridheight);
            }
        }
        /// <summary>
        /// Does nothing when no route_id is stored, which leaves the grid empty and
        /// dataCollectionOrders null; otherwise it loads the route row, binds it and shows its
        /// Ready ("R") invoices.
        /// </summary>
        public void OpenData()
        {
            if (Application.Current.Properties["route_id"] != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                // The route id is quoted and has its apostrophes doubled by EscapeSqlText, so an
                // id containing an apostrophe still forms a valid literal.
                string strSQL = "SELECT ID, ROUTE, NAME, GUID  FROM HOTELRTE WHERE ID = '" + EscapeSqlText(Application.Current.Properties["route_id"].ToString()) + "' and storeno = " + Globals.StoreNo;
                dataCollection.LoadDataTableFromSQL(strSQL);
                this.DataContext = dataCollection.dt;
                // Publishes the route number under "route" for code that reads that application
                // property, such as the route reports.
                Application.Current.Properties["route"] = dataCollection.GetColumnByName("ROUTE");
                
                // A new, empty invoice collection is created for each route; buildGrid fills it
                // with the query for the chosen status.
                dataCollectionOrders = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                buildGrid("R");
            }
        }
        /// <summary>
        /// Builds one invoice query for the current route and store with ISACTIVE = 1, joining
        /// CUSTOMER to get ACCOUNT, CCARD and the customer name. "ALL" and "D" take only tickets
        /// whose DATEOUT day equals the picked date and sort by ORDERNO descending. A comma list
        /// and any other single status take tickets dated on or before that day, so older open
        /// tickets carry forward, and sort by DATEIN descending. It then binds the grid and, for
        /// "R" alone, selects every row.
        /// </summary>
        private void buildGrid(string strStatus)
        {
            // Guard for calls made before a route is loaded, such as a date change during page
            // setup.
            if (dataCollection == null)
            {
                return;
            }
            // Saved before the comma branch rewrites strStatus, so laststatus keeps the caller's
            // original text.
            laststatus = strStatus;
            string strSQL = @"SELECT I.ID, I.SELECTED, I.ORDERNO, I.NAME, I.STATUS , I.ACCT, I.ROUTE,  FORMAT(I.DATEOUT, 'MM/dd/yyyy')   AS DATEOUT,  I.AMT,  I.AMTPAID,I.AMT - I.AMTPAID AS DUE, I.STORE,I.GUID,I.ISACTIVE,C.ACCOUNT,C.CCARD,I.[USER] AS USERID,C.NAME AS CNAME  ";
            
            strSQL += " from INVOICE I INNER JOIN CUSTOMER C ON I.ACCT = C.ACCT AND I.STORE = C.STORE ";
            if (strStatus == "ALL")
                strSQL += " where C.ROUTE = '" + EscapeSqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND I.STORE = '" + Globals.StoreNo + "'  and cast(I.dateout as date) = cast('" + dpDate.SelectedDate.ToString() + "'  as date) AND I.ISACTIVE = 1 order by I.ORDERNO DESC";
            else if (strStatus.Contains(","))
            {
                // Turns a list into quoted SQL items: "R,N" becomes 'R','N' for the IN clause;
                // items are used as given, so a space after a comma becomes part of a status
                // value.
                string[] strstatuses = strStatus.Split(',');
                strStatus = "";
                foreach (string strstatus1 in strstatuses)
                {
                    if (strStatus == "")
                        strStatus = strStatus + "'" + strstatus1 + "'";
                    else
                        strStatus = strStatus + ",'" + strstatus1 + "'";
                }
                // Uses <= on the date, so with "R,N" and a picked day, every active R or N ticket
                // of the route dated that day or earlier is returned.
                strSQL = strSQL + "where C.ROUTE = '" + EscapeSqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND I.STORE = '" + Globals.StoreNo + "' and I.STATUS  in (" + strStatus + ")  and cast(I.dateout as date) <= cast('" + dpDate.SelectedDate.ToString()  + "'  as date)  AND I.ISACTIVE = 1  order by I.DATEIN DESC";
            }
            else
            if (strStatus == "D")
                strSQL += " where C.ROUTE = '" + EscapeSqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND I.STORE = '" + Globals.StoreNo + "'  and cast(I.dateout as date) = cast('" + dpDate.SelectedDate.ToString()  + "'  as date) AND I.ISACTIVE = 1 and I.STATUS = 'D' order by I.ORDERNO DESC";
            else
                strSQL = strSQL + "where C.ROUTE = '" + EscapeSqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND I.STORE = '" + Globals.StoreNo + "' and I.STATUS  = '" + EscapeSqlText(strStatus) + "'  and cast(I.dateout as date) <= cast('" + dpDate.SelectedDate.ToString()  + "'   as date)  AND I.ISACTIVE = 1 order by I.DATEIN DESC";
            // The DataGrid binds to the table's DefaultView, so it has to be rebound after every
            // reload that replaces the table.
            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();
            // strStatus has been rewritten by the list branch, so "R,N" arrives here as 'R','N'
            // and does not trigger selection; only a plain "R" does.
            if (strStatus == "R")
            {
                selectall();
            }

        }
        private void UpdateTotals()
        {
        }

        /// <summary>
        /// Doubles each apostrophe so the text can sit inside a single-quoted SQL literal, for
        /// example O'Neil becomes O''Neil; a null value gives an empty string.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return value?.ToString().Replace("'", "''") ?? "";
        }
       
        /// <summary>
        /// Tracks the invoice under the first selected cell: its ID goes into the invoice_id
        /// property and becomes the current row of dataCollectionOrders, which the edit, delete,
        /// move and mark-ready handlers then act on. With no valid cell, invoice_id is set to an
        /// empty string.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check on Columns keeps the handler inert before buildGrid has bound any data.
            if (dgCustomerOrders.Columns.Count > 0)
            {
                DataGridCellInfo c = dgCustomerOrders.SelectedCells.Count > 0 ? dgCustomerOrders.SelectedCells[0] : new DataGridCellInfo();
                if (c.IsValid)
                {
                    // Calculate Value of Cell
                    string strColumn = ((System.Data.DataRowView)(c.Item)).Row.ItemArray[0].ToString();
                    // The value came from ItemArray[0], which is I.ID because buildGrid lists it
                    // first in its SELECT; reordering that SELECT would change what gets stored
                    // here.
                    Application.Current.Properties["invoice_id"] = strColumn;
                    dataCollectionOrders.SetCurrentRow(strColumn.ToString());

                }
                else
                {
                    Application.Current.Properties["invoice_id"] = "";
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Returns through the view model's navigation service to the previous page.
            ViewModel._navigationService.GoBack();
        }

        private void Button_Click_Account(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_ChangeAccount(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_Map(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Processes every selected ticket of the current route without a confirmation or progress
        /// window. Per ticket: a customer with neither an account flag nor a card token asks
        /// whether to stop. A card charge that fails skips the ticket. A nonzero DUE writes a
        /// CASHBOX row. A card ticket is then marked "D" with AMTPAID set to AMT, and an account
        /// ticket moves its balance into AR. Each path that marks a ticket delivered also writes an
        /// INVOICEHISTORY row. The all-routes run calls this once per route.
        /// </summary>
        private void Button_Click_Payment(object sender, RoutedEventArgs e)
        {
            // Stored under the reference property before the loop, so every ticket processed in
            // this run shares the value.
            Application.Current.Properties["reference"] = "DELIVERED";

            // Each pass moves the current record, and every Get/Set below acts on that row, so the
            // loop body must not change the position before it finishes.
            for (int i = 0; i < dataCollectionOrders.dt.Rows.Count; i++)
            {
                dataCollectionOrders.SetCurrentRecord(i);

                // Only rows that have an order number and are checked in the SELECTED column are
                // processed; everything else is left untouched.
                if ((dataCollectionOrders.GetColumnByName("ORDERNO") != "") && ( dataCollectionOrders.GetColumnBooleanByName("SELECTED")))
                {
                    // Pre Checks
                    if ((dataCollectionOrders.GetColumnBooleanByName("ACCOUNT") == false)&& (dataCollectionOrders.GetColumnByName("CCARD") == ""))
                    {
                        // Answering Yes ends the whole run at once, so tickets already handled
                        // keep their saved changes but the grid is not reloaded; any other answer
                        // skips just this ticket.
                        MessageBoxResult result = Utility.MessageBoxQuestion(dataCollectionOrders.GetColumnByName("ACCT").ToString() + " Customer is not marked as an Account and does not have a Credit Card Token on File.  Would you like to Stop the Processing to Fix this Customer.  If Not this Ticket will be skipped!");
                        if (result == MessageBoxResult.Yes)
                        {
                            return;
                        }
                        continue;
                    }


                    //Declarations
                    bool applyseperate = false;
                    // Becomes true only when a card charge reports success; it decides the cash
                    // box amounts and reference text and the card ticket's new STATUS.
                    bool statuscc = false;

                    // Proceed to Apply Payment
                    Application.Current.Properties["paymenttype"] = "NO PAYMENT";
                    // Reset for each ticket because ChargedCreditCard overwrites paymenttype and
                    // the lastapprovalcode value may be left over from the ticket before.
                    Application.Current.Properties["lastapprovalcode"] = "";
                    // The account flag wins over a stored card: an account customer is never
                    // charged, even when CCARD is filled.
                    if (dataCollectionOrders.GetColumnBooleanByName("ACCOUNT"))
                    {
                        Application.Current.Properties["paymenttype"] = "PLACED ON ACCOUNT";
                    }
                    else
                  if (dataCollectionOrders.GetColumnByName("CCARD") != "")
                    {
                        // A charge of zero or less returns false without contacting a processor,
                        // so a card ticket whose DUE is 0 is also skipped here; a skipped ticket
                        // keeps its status and gets no cash box or history row.
                        Application.Current.Properties["paymenttype"] = "CREDIT";
                        statuscc = ChargedCreditCard(dataCollectionOrders.GetColumnByName("DUE").ToString() );
                if (statuscc == false)
                            continue;
                    }

                    // A cash box row is written only when a balance remains; for AMT 50, AMTPAID
                    // 20 and DUE 30 it records AMT 30, and AMTPAID 30 if the card was charged.
                    if (dataCollectionOrders.GetColumnDoubleByName("DUE") != 0)
                    {
                        dataCollectionCashBox.AddNewRecord();
                        dataCollectionCashBox.SetColumnByName("ORDERNO", dataCollectionOrders.GetColumnByName("ORDERNO").ToString());
                        dataCollectionCashBox.SetColumnByName("ACCT", dataCollectionOrders.GetColumnByName("ACCT").ToString());
                        dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                        // CASHBOX and INVOICE dates use a 12-hour clock text with AM/PM, while
                        // INVOICEHISTORY uses an invariant ISO-style text.
                        dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionCashBox.SetColumnByName("NAME", dataCollectionOrders.GetColumnByName("NAME").ToString());
                        dataCollectionCashBox.SetColumnByName("ROUTE", dataCollectionOrders.GetColumnByName("ROUTE").ToString());
                        dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                        dataCollectionCashBox.SetColumnByName("AMT", dataCollectionOrders.GetColumnByName("DUE").ToString());
                        if (statuscc)
                        {
                            dataCollectionCashBox.SetColumnByName("AMTPAID", dataCollectionOrders.GetColumnByName("DUE").ToString());
                            // Gives text such as "DELIVERED CREDITCARD " followed by the approval
                            // code; the code is the empty string set above unless the payment code
                            // stored one.
                            dataCollectionCashBox.SetColumnByName("REFERENCE", "DELIVERED " + Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());
                        }
                        else
                        {
                            dataCollectionCashBox.SetColumnByName("REFERENCE", "DELIVERED");
                            dataCollectionCashBox.SetColumnByName("AMTPAID", "0.00");
                        }
                        // By now paymenttype is "PLACED ON ACCOUNT", "CREDITCARD" (written by
                        // ChargedCreditCard) or "NO PAYMENT".
                        dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString());
                        dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                        // The cash box entry is stored as settled with DUE 0.00, whatever amount
                        // was actually collected.
                        dataCollectionCashBox.SetColumnByName("DUE", "0.00");
                        dataCollectionCashBox.Save();
                    }

                    //Getting Customer
                    TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                    // Looks up the customer by account and store for the BACCT billing account and
                    // the AROFF percentage used in the AR branch.
                    string strSQL = "SELECT ID,GUID,CCARD,EXPDATE,NAME,BACCT,AROFF,STORE,ACCT FROM CUSTOMER WHERE ACCT = '" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ACCT").ToString()) + "' and store = " + Globals.StoreNo;
                    dataCollectionCustomer.LoadDataTableFromSQL(strSQL);
                  
                    bool breturn = false;
                    // Card customers without the account flag; in this handler only successful
                    // charges get this far, so they are marked delivered and paid in full.
                    if (dataCollectionOrders.GetColumnByName("CCARD") != "" && (dataCollectionOrders.GetColumnBooleanByName("ACCOUNT") == false) )
                    {
                        // DATEOUT becomes the moment of processing, which moves the ticket off the
                        // date-filtered views for the day it was due.
                        dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        if (statuscc)
                        {
                            dataCollectionOrders.SetColumnByName("STATUS", "D");
                            dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetColumnByName("AMT").ToString());
                            dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        }
                        else
                        {
                            dataCollectionOrders.SetColumnByName("STATUS", "N");
                        }
                     
                        // The invoice is saved before the history insert, so the status change
                        // persists even if the insert fails.
                        dataCollectionOrders.Save();
                        Guid myGuid = Guid.NewGuid();
                        // Invariant culture keeps the ISO-style event date text the same whatever
                        // the machine's regional settings.
                        string strDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        // Each history row gets a new GUID and fixed DESCRIPTION, SLAVE and TYPE
                        // values; the account, order number and user ID are escaped.
                        var query = "INSERT INTO INVOICEHISTORY (STORENO,ACCT,ORDERNO,EVENTDATE,DESCRIPTION,USERID,SLAVE,GUID,TYPE) VALUES (" + Globals.StoreNo.ToString() + ",'" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ACCT").ToString()) + "','" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ORDERNO").ToString()) + "','" + strDate + "','MARKED DELIVERED','" + EscapeSqlText(Globals.UserID.ToString()) + "','1','" + myGuid.ToString() + "','DELIVERY')";
                        dataCollectionOrders.ExecuteNonQuery(query);

                       
                    }
                    else
                    if ((dataCollectionOrders.GetColumnBooleanByName("ACCOUNT")) && (dataCollectionOrders.GetColumnDoubleByName("DUE") != 0))
                    {
                        // BACCT
                        // AROFF
                        dataCollectionAR.AddNewRecord();
                        // Account customers with a balance get a new AR row carrying the ticket
                        // total and the remaining DUE, and the invoice itself is then closed as
                        // paid.
                        dataCollectionAR.SetColumnByName("ORDERNO", dataCollectionOrders.GetColumnByName("ORDERNO").ToString());
                        // A filled BACCT sends the receivable to that billing account instead of
                        // the customer's own ACCT.
                        if (dataCollectionCustomer.GetColumnByName("BACCT").ToString() != "")
                        {
                            dataCollectionAR.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("BACCT").ToString());
                        }
                        else
                        {
                            dataCollectionAR.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("ACCT").ToString());
                        }
                        dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionAR.SetColumnByName("NAME", dataCollectionOrders.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("ROUTE", dataCollectionOrders.GetColumnByName("ROUTE").ToString());
                        dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                        dataCollectionAR.SetColumnByName("AMT", dataCollectionOrders.GetColumnByName("AMT").ToString());
                        dataCollectionAR.SetColumnByName("AMTPAID", "0.00");
                        dataCollectionAR.SetColumnByName("PAYMENTTYPE", "PLACE ON ACCOUNT");
                        dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                        dataCollectionAR.SetColumnByName("REFERENCE", "DELIVERY " +dataCollectionOrders.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                        // This full DUE is overwritten a few lines below by the discounted value;
                        // only the later value is saved.
                        dataCollectionAR.SetColumnByName("DUE", dataCollectionOrders.GetColumnDoubleByName("DUE").ToString("F2"));
                       // AROFF is a percentage off the balance: DUE 200 with AROFF 10 gives 200 -
                       // 200 × 0.10 = 180.00; with AROFF 0 the DUE is kept as is.
                       double adjamt = dataCollectionOrders.GetDoubleColumnByName("DUE");
                    if (dataCollectionCustomer.GetColumnDoubleByName("AROFF") != 0)
                    {
                        double daroff = dataCollectionCustomer.GetColumnDoubleByName("AROFF");
                        adjamt = adjamt - (adjamt * (daroff / 100));
                    }
                    dataCollectionAR.SetColumnByName("DUE", adjamt.ToString("F2"));
                    dataCollectionAR.Save();
                       
                        // The invoice is marked paid in full (AMTPAID = AMT) because the open
                        // balance now lives in AR.
                        dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetColumnByName("AMT").ToString());
                        dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionOrders.SetColumnByName("STATUS", "D");
                        dataCollectionOrders.Save();
                        Guid myGuid = Guid.NewGuid();
                        string strDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        var query = "INSERT INTO INVOICEHISTORY (STORENO,ACCT,ORDERNO,EVENTDATE,DESCRIPTION,USERID,SLAVE,GUID,TYPE) VALUES (" + Globals.StoreNo.ToString() + ",'" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ACCT").ToString()) + "','" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ORDERNO").ToString()) + "','" + strDate + "','MARKED DELIVERED','" + EscapeSqlText(Globals.UserID.ToString()) + "','1','" + myGuid.ToString() + "','DELIVERY')";
                        dataCollectionOrders.ExecuteNonQuery(query);
                    }
                    else
                  if ((dataCollectionOrders.GetColumnDoubleByName("AMT") - dataCollectionOrders.GetColumnDoubleByName("AMTPAID") == 0)
                        )
                    {
                        // Reached by account tickets whose DUE is zero; they are marked delivered
                        // with no payment or AR row and no history row.
                        dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionOrders.SetColumnByName("STATUS", "D");
                        dataCollectionOrders.Save();

                    }
                    else
                    {
                        // The ticket keeps its status and the loop continues with the next row.
                        Utility.ShowMessage("Fix then Processes again: This customer has no billing method.  Error with Customer billing for " + dataCollectionOrders.GetColumnByName("ACCT").ToString() + " Ticket #: " + dataCollectionOrders.GetColumnByName("ORDERNO").ToString());
                    }
                }
                
            }
            // After the loop the table is reloaded and rebound so the grid shows the saved
            // statuses.
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();

        }
        /// <summary>
        /// Charges the current invoice row's CCARD token for strDue. It returns false without
        /// charging when the amount parses to zero or less or CCARD is empty, and double.Parse
        /// throws on text that is not a number in the current culture. Before charging, it stores
        /// the amount, account, tendered value, payment type and close type in application
        /// properties. The USESTRIPE setting then picks the processor.
        /// </summary>
        private  bool ChargedCreditCard(string strDue)
        {
            bool breturn = false;

            if(double.Parse(strDue) > 0 && dataCollectionOrders.GetColumnByName("CCARD") != "")
            {
                Application.Current.Properties["paymentamount"] = strDue;
                Application.Current.Properties["customer_acct"] = dataCollectionOrders.GetColumnByName("ACCT").ToString();
                Application.Current.Properties["tendered"] = strDue;
                // Changes paymenttype from the caller's "CREDIT" to "CREDITCARD", which is the
                // value the caller then writes to PAYMENTTYPE and REFERENCE.
                Application.Current.Properties["paymenttype"] = "CREDITCARD";
                Application.Current.Properties["closetype"] = "close";
                Application.Current.Properties["cashdate"] = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
                Application.Current.Properties["paymentamount"] = strDue;

                // The settings come from an ini file opened through IniFileHidden; its USESTRIPE
                // flag and key decide how the charge is made.
                IniFileHidden ini = new IniFileHidden("c:\\\\follow2\\cc");
                // USESTRIPE defaults to false when missing, which sends the charge down the GP
                // path.
                bool bstripe = ini.GetBooleanValue("DEFAULT", "USESTRIPE", false);
                if (bstripe)
                {
                    string secretKey = ini.GetValue("DEFAULT", "StripeKey", "");
                    // The processor gets the secret key and a description made of the account and
                    // customer name joined by a hyphen.
                    StripeCreditCardProcessor stripeProcessor = new StripeCreditCardProcessor(secretKey,dataCollectionOrders.GetColumnByName("ACCT")+ "-"+ dataCollectionOrders.GetColumnByName("NAME"));
                    if (dataCollectionOrders.GetColumnByName("CCARD") != "")
                    {
                         // The CCARD value is passed as the customer identifier, and strDue is
                         // parsed again as a decimal for the charge in US dollars.
                         breturn = stripeProcessor.ChargeCustomerByCustomerId(dataCollectionOrders.GetColumnByName("CCARD"), decimal.Parse(strDue), "usd");
                        
                    }
                    else
                    {
                        breturn = false;
                        Utility.ShowAlert("This card is not setup for one click stripe processing.  Please process this card manually and update the customer record to use the token for future payments.");
                    }
                }
                else
                {
                    // Otherwise the result comes from GP.ProcessTokenPayment with a fixed
                    // description and the CCARD value; strDue is not passed in this call.
                    GP gp = new GP();
                    breturn = gp.ProcessTokenPayment("token payment" , dataCollectionOrders.GetColumnByName("CCARD"));
                }
            }
            return breturn;
        }
        /// <summary>
        /// Opens the payment window modally for the current route record and, unless it closed with
        /// closetype "cancel", adds an AR row with AMT 0 whose DUE is the tendered amount the
        /// window left in application properties.
        /// </summary>
        private void Button_Click_Invoice(object sender, RoutedEventArgs e)
        {
            PaymentWindow mySettingsWindow = new PaymentWindow();
            mySettingsWindow.Owner = null;
            mySettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            mySettingsWindow.dataCollectionCustomer = dataCollection;
            mySettingsWindow.dTotal = 0;
            // Show the settings window
            mySettingsWindow.ShowDialog();
            // The null-conditional call keeps a missing closetype from throwing; only the exact
            // text "cancel" stops the AR entry.
            if (Application.Current.Properties["closetype"]?.ToString() == "cancel")
            {
                return;
            }
            dataCollectionAR.AddNewRecord();
            dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
            dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
            dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
            dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
            dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
            dataCollectionAR.SetColumnByName("USER", Globals.UserID);
            dataCollectionAR.SetColumnByName("AMT", "0.00");
           
            dataCollectionAR.SetColumnByName("AMTPAID", "0.00");
            dataCollectionAR.SetColumnByName("PAYMENTTYPE", "ON ACCOUNT");
            dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
            dataCollectionAR.SetColumnByName("STATUS", "OPEN");
            dataCollectionAR.SetColumnByName("REFERENCE", "TICKET");
            // Relies on the payment window having stored "tendered"; its text is copied into DUE
            // unchanged.
            dataCollectionAR.SetColumnByName("DUE", Application.Current.Properties["tendered"].ToString());
            dataCollectionAR.SetColumnByName("CREDITS", "0.00");
            dataCollectionAR.Save();
            // RefreshTable and rebinding refresh the grid; UpdateTotals is called for the totals
            // display.
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();
        }

        private void Button_Click_CC(object sender, RoutedEventArgs e)
        {
            // Customer For Pickup Report
            Utility.PrintDateRangeRouteReportByDate("CustomerForRoutePickupReport.xml", false);

        }

        private void Button_Click_PrintStatement(object sender, RoutedEventArgs e)
        {
            // Prints the delivery manifest by route through Utility.
            Utility.PrintDateRangeRouteReportByDate("DeliveryManifestByRoute.xml", false);

        }

        private void Button_Click_PrintInvoice(object sender, RoutedEventArgs e)
        {
            // Prints the AR invoice report through Utility.
            Utility.PrintDateRangeReportByDate("ARInvoiceReport.xml", false);

        }


        /// <summary>
        /// Moves the current invoice row's DATEOUT to the day after the picked date (a picked 3rd
        /// becomes the 4th; with no date, today is used). Because the Ready view keeps only tickets
        /// dated on or before the picked day, rebuilding it drops the moved ticket.
        /// </summary>
        private void Button_Click_All(object sender, RoutedEventArgs e)
        {
            // The date picker can be cleared, so a null date falls back to today.
            DateTime dtSelected = dpDate.SelectedDate ?? DateTime.Today;
            DateTime dtNext = dtSelected.Date.AddDays(1);
            // The row changed is whichever row is current: the last grid click, a ButtonSelected
            // toggle or the last row a loop left it on.
            dataCollectionOrders.SetColumnByName("DATEOUT", dtNext.ToString("yyyy-MM-dd"));
            dataCollectionOrders.Save();
            buildGrid("R");
            ButtonMarkReady.IsEnabled = true;
            ButtonManifest.IsEnabled = true;
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }
        /// <summary>
        /// Shows the Ready view; buildGrid("R") already selects every row, so the selectall call
        /// repeats that.
        /// </summary>
        private void Button_Click_Open(object sender, RoutedEventArgs e)
        {
            buildGrid("R");
            ButtonManifest.IsEnabled = true;
            ButtonMarkReady.IsEnabled = false;
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            selectall();
            

        }
        /// <summary>
        /// Always clears ISACTIVE and sets STATUS "V" only when the user answers Yes. Every
        /// buildGrid query requires ISACTIVE = 1, so the ticket is excluded the next time the grid
        /// is built.
        /// </summary>
        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = Utility.MessageBoxQuestion("Would you like to also Mark this Ticket Voided?");
            if (result == MessageBoxResult.Yes)
            {
                dataCollectionOrders.SetColumnByName("STATUS", "V");
            }
            dataCollectionOrders.SetColumnBooleanByName("ISACTIVE", false);
            dataCollectionOrders.Save();
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();
            Utility.ShowMessage("This Ticket has been marked inactive and will now show up on any Manifest!");
        }
        /// <summary>
        /// Opens the two-field question window prefilled with the current invoice's CREDITS and
        /// DUE. Afterwards it reads account_id and the answers QUESTIONANSWER1 and QUESTIONANSWER2
        /// from application properties, and each non-empty answer runs its own UPDATE on that AR
        /// row with apostrophes doubled.
        /// </summary>
        private void Button_Click_Edit(object sender, RoutedEventArgs e)
        {
            //  Fix Payment Amount
            QuestionWindow mySettingsWindow = new QuestionWindow();
            mySettingsWindow.Owner = null;
            mySettingsWindow.Label2.Visibility = Visibility.Visible;
            mySettingsWindow.tbLabel2.Visibility = Visibility.Visible;
            mySettingsWindow.Label1.Visibility = Visibility.Visible;
            mySettingsWindow.Label1.Content = "Edit Credit Amount:";
            mySettingsWindow.Label2.Content = "Edit Due Amount:";
            mySettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            mySettingsWindow.tbLabel1.Text = dataCollectionOrders.GetColumnByName("CREDITS");
            mySettingsWindow.tbLabel2.Text = dataCollectionOrders.GetColumnByName("DUE");
            mySettingsWindow.Question.Content = "Edit Current Record";

            // Show the settings window
            mySettingsWindow.ShowDialog();
            // The answers and the target row id come back only through application properties set
            // by the question window.
            if (Application.Current.Properties["account_id"] != "")
            {
                if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                {
                    dataCollectionAR.ExecuteSQL("UPDATE AR SET CREDITS = '" + Application.Current.Properties["QUESTIONANSWER1"]?.ToString().Replace("'", "''") + "' WHERE ID = '" + EscapeSqlText(Application.Current.Properties["account_id"]) + "'");
                    dataCollectionOrders.RefreshTable();
                    dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
                    UpdateTotals();
                }
                if (Application.Current.Properties["QUESTIONANSWER2"] != "")
                {
                    dataCollectionAR.ExecuteSQL("UPDATE AR SET DUE = '" + Application.Current.Properties["QUESTIONANSWER2"]?.ToString().Replace("'", "''") + "' WHERE ID = '" + EscapeSqlText(Application.Current.Properties["account_id"]) + "'");
                    dataCollectionOrders.RefreshTable();
                    dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
                    UpdateTotals();
                }
            }
            else
            {
                Utility.ShowMessage("Select a Record to Edit First");
            }
        }


        /// <summary>
        /// Shows only tickets delivered on the picked day, with Mark Ready enabled so one can be
        /// reopened.
        /// </summary>
        private void Button_Click_Closed(object sender, RoutedEventArgs e)
        {
            buildGrid("D");
            ButtonMarkReady.IsEnabled = true;
            ButtonManifest.IsEnabled = false;
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            // Shows status "I" tickets dated on or before the picked day.
            buildGrid("I");
            ButtonManifest.IsEnabled = false;
            ButtonMarkReady.IsEnabled = true;
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_CustomerListing(object sender, RoutedEventArgs e)
        {
            // Prints the customer listing report through Utility by DATEOUT range.
            Utility.PrintDateRangeReportByDateOut("ARCustomerListingReport.xml", false, false);
        }

        private void dpDate_Click(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds with the last status so changing the date keeps the current view.
            buildGrid(laststatus);
        }

        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
            // Same rebuild as a date change; it reruns the last status filter without changing
            // anything else.
            buildGrid(laststatus);
        }

        private void Button_Click_PrintReports(object sender, RoutedEventArgs e)
        {
            // Navigates through the view model to the delivery reports page.
            ViewModel.OnCardClick("ReportDelivery");
        }

        private void Button_Click_Declined(object sender, RoutedEventArgs e)
        {
            // Declined Invoices - No Payment Taken
            buildGrid("N");
            ButtonManifest.IsEnabled = false;
            ButtonMarkReady.IsEnabled = true;
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        /// <summary>
        /// Toggles the SELECTED flag of one invoice. The button's Tag holds the row id and makes
        /// that row current first; with no Tag, the current row is toggled.
        /// </summary>
        private void ButtonSelected(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // The instance of Button got from sender could now be used.
            String strTag = button?.Tag?.ToString();
            if (!String.IsNullOrEmpty(strTag))
            {
                dataCollectionOrders.SetCurrentRow(strTag);
            }

            // Logic
            if (dataCollectionOrders.GetColumnByName("SELECTED") == "True")
            {
                dataCollectionOrders.SetColumnByName("SELECTED", "False");
            }
            else
            {
                dataCollectionOrders.SetColumnByName("SELECTED", "True");
            }
        }

        /// <summary>
        /// Marks every loaded row as selected, moving the current record to the last row, then
        /// rebinds the grid so the checkboxes redraw.
        /// </summary>
        private void selectall()
        {
            for (int i = 0; i < dataCollectionOrders.dt.Rows.Count; i++)
            {
                dataCollectionOrders.SetCurrentRecord(i);
                dataCollectionOrders.SetColumnByName("SELECTED", "True");
            }
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }
        /// <summary>
        /// Clears SELECTED on every row, leaving the last row current, then rebinds the grid.
        /// </summary>
        private void unselectall()
        {
            for (int i = 0; i < dataCollectionOrders.dt.Rows.Count; i++)
            {
                dataCollectionOrders.SetCurrentRecord(i);
                dataCollectionOrders.SetColumnByName("SELECTED", "False");
            }
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }
        private void Button_Click_selectall(object sender, RoutedEventArgs e)
        {
            selectall();
        
        }
        private void Button_Click_unselect(object sender, RoutedEventArgs e)
        {
            unselectall();
        }
        /// <summary>
        /// Sets the ticket chosen in the grid back to Ready ("R"); invoice_id is null until a grid
        /// selection has been made, which this guard catches.
        /// </summary>
        private void Button_Click_MarkReady(object sender, RoutedEventArgs e)
        {
            if (Application.Current.Properties["invoice_id"] == null)
            {
                Utility.ShowAlert("Please Select a Ticket to Mark Ready");
                return;
            }
            // Positions on the stored invoice id, so the change goes to the ticket chosen in the
            // grid whatever row a loop last left current.
            dataCollectionOrders.SetCurrentRow(Application.Current.Properties["invoice_id"].ToString());
            dataCollectionOrders.SetColumnByName("STATUS", "R");
            dataCollectionOrders.Save();
            dataCollectionOrders.RefreshTable();

        }
        /// <summary>
        /// Steps to the next route of dataCollectionGrid and reloads its Ready view. With 5 routes
        /// the indices run 0 to 4, so at irow 4 it alerts instead of moving.
        /// </summary>
        private void Button_Click_next(object sender, RoutedEventArgs e)
        {

            if (irow >= dataCollectionGrid.dt.Rows.Count - 1)
            {
                Utility.ShowAlert("End of Records");
                return;
            }
            irow = irow + 1;

            dataCollectionGrid.SetCurrentRecord(irow);

            if (dataCollectionGrid.GetColumnByName("ID") != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                // The route ID is concatenated as read from the route list, without escaping.
                string strSQL = "SELECT ID, ROUTE, NAME, GUID  FROM HOTELRTE WHERE ID = '" + dataCollectionGrid.GetColumnByName("ID") + "' and storeno = " + Globals.StoreNo;
                dataCollection.LoadDataTableFromSQL(strSQL);
                this.DataContext = dataCollection.dt;
                Application.Current.Properties["route"] = dataCollection.GetColumnByName("ROUTE");

                dataCollectionOrders = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                buildGrid("R");
            }

        }

        /// <summary>
        /// Steps back one route; at index 0 it alerts, so the first route is the lower bound.
        /// </summary>
        private void Button_Click_prev(object sender, RoutedEventArgs e)
        {
            if (irow < 1)
            {
                Utility.ShowAlert("End of Records");
                return;
            }
            irow = irow - 1;

            dataCollectionGrid.SetCurrentRecord(irow);

            if (dataCollectionGrid.GetColumnByName("ID") != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                string strSQL = "SELECT ID, ROUTE, NAME, GUID  FROM HOTELRTE WHERE ID = '" + dataCollectionGrid.GetColumnByName("ID") + "' and storeno = " + Globals.StoreNo;
                dataCollection.LoadDataTableFromSQL(strSQL);
                this.DataContext = dataCollection.dt;
                Application.Current.Properties["route"] = dataCollection.GetColumnByName("ROUTE");

                dataCollectionOrders = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                buildGrid("R");
            }
        }
        /// <summary>
        /// Runs the no-prompt processing for every route of the store. After one confirmation it
        /// loads each route, shows its Ready tickets (all selected by buildGrid) and calls
        /// Button_Click_Payment. A Yes answer to a customer check inside that call ends only that
        /// route's processing, and the loop continues with the next route.
        /// </summary>
        private async Task Button_Click_Paymentall(object sender, RoutedEventArgs e)
        
        {
            // Load PleaseWait window
     
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
            waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Processing Delivery Manifests";
            // The wait window is shown before the confirmation question, so a No answer has to
            // close it.
            waitWindow.Show();


            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Process all the Manifests for All The Routes?");
            if (result == MessageBoxResult.No)
            {
                waitWindow.Close();
                return;
            }
            // Each pass repositions dataCollectionGrid and replaces dataCollection and
            // dataCollectionOrders, so the page is left showing the last route when the run ends.
            for (int ir = 0; ir < dataCollectionGrid.dt.Rows.Count; ir++)
            {
                dataCollectionGrid.SetCurrentRecord(ir);
                string strroute = dataCollectionGrid.GetColumnByName("ROUTE");
                // Update the waiting window status
                waitWindow.Dispatcher.Invoke(() =>
                {
                    // Code to update the UI
                    
                    waitWindow.StatusTextBlock.Text = $"Processing Route {strroute} ... ({ir + 1} of {dataCollectionGrid.dt.Rows.Count})";
                });

                // Wait 1s
                await Task.Delay(1000);
                // Do the actual work
                if (dataCollectionGrid.GetColumnByName("ID") != null)
                {
                    // Here the collection is created with the table name "HOTELRTE", while
                    // OpenData and the paging handlers pass "CUSTOMER" for the same query.
                    dataCollection = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
                    string strSQL = "SELECT ID, ROUTE, NAME, GUID  FROM HOTELRTE WHERE ID = '" + dataCollectionGrid.GetColumnByName("ID") + "' and storeno = " + Globals.StoreNo;
                    dataCollection.LoadDataTableFromSQL(strSQL);
                    this.DataContext = dataCollection.dt;
                    Application.Current.Properties["route"] = dataCollection.GetColumnByName("ROUTE");

                    dataCollectionOrders = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                    buildGrid("R");
                    Button_Click_Payment(sender, e);
                }
            }


            // Close the waiting window
            waitWindow.Close();
            Utility.ShowMessage("Done Processing All Routes");
        }

        /// <summary>
        /// An event handler has to return void, so this wrapper awaits the Task version.
        /// </summary>
        private async void  Button_Click_Payment2Async(object sender, RoutedEventArgs e)
        {
            await Button_Click_Payment2();
        }

        /// <summary>
        /// Processes the selected tickets of the current route after a confirmation, with a
        /// progress window and a one-second pause per ticket. It differs from Button_Click_Payment:
        /// a failed card charge still continues and marks the ticket "N", and the cash box and AR
        /// checks test AMT instead of DUE. For AMT 50, AMTPAID 20 and DUE 30 charged by card, the
        /// cash box row gets AMT 50 and AMTPAID 30.
        /// </summary>
        private async Task Button_Click_Payment2()   // Order by Order 
        {
            // Load PleaseWait window
            PleaseWait waitWindow = new PleaseWait();
            waitWindow.Owner = null;
           waitWindow.StatusTextBlock.FontSize = 12;
            waitWindow.StatusTextBlock.Text = "Processing Delivery Manifests";
            waitWindow.Show();

            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Mark the Selected Tickets Delivered and Process the Changes on the Selected Tickets for this Route?");
            if (result == MessageBoxResult.No)
            {
                waitWindow.Close();
                return;
            }

            Application.Current.Properties["reference"] = "DELIVERED";

            for (int i = 0; i < dataCollectionOrders.dt.Rows.Count; i++)
            {
                dataCollectionOrders.SetCurrentRecord(i);
                // Despite their names, email holds the account and name holds the order number;
                // both are used only in the progress text.
                string email = dataCollectionOrders.GetColumnByName("ACCT");
                string name = dataCollectionOrders.GetColumnByName("ORDERNO");

                if ((dataCollectionOrders.GetColumnByName("ORDERNO") != "") && (dataCollectionOrders.GetColumnBooleanByName("SELECTED")))
                {
                    // Update the waiting window status
                    waitWindow.Dispatcher.Invoke(() =>
                    {
                        // Code to update the UI
                        
                        waitWindow.StatusTextBlock.Text = $"Processing to {name} ({email})... ({i + 1} of {dataCollectionOrders.dt.Rows.Count})";
                    });
                    // Wait 1s
                    await Task.Delay(1000);



                    // Pre Checks
                    if ((dataCollectionOrders.GetColumnBooleanByName("ACCOUNT") == false) && (dataCollectionOrders.GetColumnByName("CCARD") == ""))
                    {
                        // Yes closes the wait window and ends the run without reloading the grid;
                        // any other answer skips this ticket.
                        MessageBoxResult result2 = Utility.MessageBoxQuestion(dataCollectionOrders.GetColumnByName("ACCT").ToString() + " Customer is not marked as an Account and does not have a Credit Card Token on File.  Would you like to Stop the Processing to Fix this Customer.  If Not this Ticket will be skipped!");
                        if (result2 == MessageBoxResult.Yes)
                        {
                            waitWindow.Close();
                            return;
                        }
                        continue;
                    }


                    //Declarations
                    bool applyseperate = false;
                    bool statuscc = false;

                    // Proceed to Apply Payment
                    Application.Current.Properties["paymenttype"] = "NO PAYMENT";
                    Application.Current.Properties["lastapprovalcode"] = "";
                    if (dataCollectionOrders.GetColumnBooleanByName("ACCOUNT"))
                    {
                        Application.Current.Properties["paymenttype"] = "PLACED ON ACCOUNT";
                    }
                    else
                  if (dataCollectionOrders.GetColumnByName("CCARD") != "")
                    {
                        Application.Current.Properties["paymenttype"] = "CREDIT";
                        // A failed charge does not skip the ticket here: it falls through to a
                        // cash box row with AMTPAID 0.00 and a status of "N".
                        statuscc = ChargedCreditCard(dataCollectionOrders.GetColumnByName("DUE").ToString());
                    }

                    // Tested on AMT, so a ticket already paid in full still gets a cash box row
                    // whose AMT is the whole ticket total.
                    if (dataCollectionOrders.GetColumnDoubleByName("AMT") != 0)
                    {
                        dataCollectionCashBox.AddNewRecord();
                        dataCollectionCashBox.SetColumnByName("ORDERNO", dataCollectionOrders.GetColumnByName("ORDERNO").ToString());
                        dataCollectionCashBox.SetColumnByName("ACCT", dataCollectionOrders.GetColumnByName("ACCT").ToString());
                        dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionCashBox.SetColumnByName("NAME", dataCollectionOrders.GetColumnByName("NAME").ToString());
                        dataCollectionCashBox.SetColumnByName("ROUTE", dataCollectionOrders.GetColumnByName("ROUTE").ToString());
                        dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                        dataCollectionCashBox.SetColumnByName("AMT", dataCollectionOrders.GetColumnByName("AMT").ToString());
                        if (statuscc)
                        {
                            dataCollectionCashBox.SetColumnByName("AMTPAID", dataCollectionOrders.GetColumnByName("DUE").ToString());
                            dataCollectionCashBox.SetColumnByName("REFERENCE", "DELIVERED " + Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());
                        }
                        else
                        {
                            dataCollectionCashBox.SetColumnByName("REFERENCE", "DELIVERED");
                            dataCollectionCashBox.SetColumnByName("AMTPAID", "0.00");
                        }
                        dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString());
                        dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                        dataCollectionCashBox.SetColumnByName("DUE", "0.00");
                        dataCollectionCashBox.Save();
                    }

                    //Getting Customer
                    TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                    string strSQL = "SELECT ID,GUID,CCARD,EXPDATE,NAME,BACCT,AROFF,STORE,ACCT FROM CUSTOMER WHERE ACCT = '" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ACCT").ToString()) + "' and store = " + Globals.StoreNo;
                    dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

                    bool breturn = false;
                    if (dataCollectionOrders.GetColumnByName("CCARD") != "" && (dataCollectionOrders.GetColumnBooleanByName("ACCOUNT") == false))
                    {
                        dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        if (statuscc)
                        {
                            dataCollectionOrders.SetColumnByName("STATUS", "D");
                            dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetColumnByName("AMT").ToString());
                            dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        }
                        else
                        {
                            // "N" puts the ticket into the Declined view so the payment can be
                            // retried.
                            dataCollectionOrders.SetColumnByName("STATUS", "N");
                        }

                        dataCollectionOrders.Save();
                        Guid myGuid = Guid.NewGuid();
                        string strDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        var query = "INSERT INTO INVOICEHISTORY (STORENO,ACCT,ORDERNO,EVENTDATE,DESCRIPTION,USERID,SLAVE,GUID,TYPE) VALUES (" + Globals.StoreNo.ToString() + ",'" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ACCT").ToString()) + "','" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ORDERNO").ToString()) + "','" + strDate + "','MARKED DELIVERED','" + EscapeSqlText(Globals.UserID.ToString()) + "','1','" + myGuid.ToString() + "','DELIVERY')";
                        dataCollectionOrders.ExecuteNonQuery(query);


                    }
                    else
                    if ((dataCollectionOrders.GetColumnBooleanByName("ACCOUNT")) && (dataCollectionOrders.GetColumnDoubleByName("AMT") != 0))
                    {
                        // BACCT
                        // AROFF
                        dataCollectionAR.AddNewRecord();
                        // As in the single-route handler, the AR row goes to BACCT when it is
                        // filled, and the saved DUE is reduced by the AROFF percentage.
                        dataCollectionAR.SetColumnByName("ORDERNO", dataCollectionOrders.GetColumnByName("ORDERNO").ToString());
                        if (dataCollectionCustomer.GetColumnByName("BACCT").ToString() != "")
                        {
                            dataCollectionAR.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("BACCT").ToString());
                        }
                        else
                        {
                            dataCollectionAR.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("ACCT").ToString());
                        }
                        dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionAR.SetColumnByName("NAME", dataCollectionOrders.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("ROUTE", dataCollectionOrders.GetColumnByName("ROUTE").ToString());
                        dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                        dataCollectionAR.SetColumnByName("AMT", dataCollectionOrders.GetColumnByName("AMT").ToString());
                        dataCollectionAR.SetColumnByName("AMTPAID", "0.00");
                        dataCollectionAR.SetColumnByName("PAYMENTTYPE", "PLACE ON ACCOUNT");
                        dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                        dataCollectionAR.SetColumnByName("REFERENCE", "DELIVERY " + dataCollectionOrders.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                        dataCollectionAR.SetColumnByName("DUE", dataCollectionOrders.GetColumnDoubleByName("DUE").ToString("F2"));
                        double adjamt = dataCollectionOrders.GetDoubleColumnByName("DUE");
                        if (dataCollectionCustomer.GetColumnDoubleByName("AROFF") != 0)
                        {
                            double daroff = dataCollectionCustomer.GetColumnDoubleByName("AROFF");
                            adjamt = adjamt - (adjamt * (daroff / 100));
                        }
                        dataCollectionAR.SetColumnByName("DUE", adjamt.ToString("F2"));
                        dataCollectionAR.Save();

                        dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetColumnByName("AMT").ToString());
                        dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionOrders.SetColumnByName("STATUS", "D");
                        dataCollectionOrders.Save();
                        Guid myGuid = Guid.NewGuid();
                        string strDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        var query = "INSERT INTO INVOICEHISTORY (STORENO,ACCT,ORDERNO,EVENTDATE,DESCRIPTION,USERID,SLAVE,GUID,TYPE) VALUES (" + Globals.StoreNo.ToString() + ",'" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ACCT").ToString()) + "','" + EscapeSqlText(dataCollectionOrders.GetColumnByName("ORDERNO").ToString()) + "','" + strDate + "','MARKED DELIVERED','" + EscapeSqlText(Globals.UserID.ToString()) + "','1','" + myGuid.ToString() + "','DELIVERY')";
                        dataCollectionOrders.ExecuteNonQuery(query);
                    }
                    else
                  if ((dataCollectionOrders.GetColumnDoubleByName("AMT") - dataCollectionOrders.GetColumnDoubleByName("AMTPAID") == 0)
                        )
                    {
                        dataCollectionOrders.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionOrders.SetColumnByName("STATUS", "D");
                        dataCollectionOrders.Save();

                    }
                    else
                    {
                        Utility.ShowMessage("Fix then Processes again: This customer has no billing method.  Error with Customer billing for " + dataCollectionOrders.GetColumnByName("ACCT").ToString() + " Ticket #: " + dataCollectionOrders.GetColumnByName("ORDERNO").ToString());
                    }
                }

            }

            // Close the waiting window
            waitWindow.Close();

            // The grid is reloaded only after all rows are done, so it shows the final statuses in
            // one refresh.
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();
            Utility.ShowMessage("Done Processing All Selected Tickets for this Route");

        }

        /// <summary>
        /// Awaits the all-routes run from an event handler that has to return void.
        /// </summary>
        private async void Button_Click_PaymentallAsync(object sender, RoutedEventArgs e)
        {
            await Button_Click_Paymentall(sender, e);

        }
    }
}
