/*
 * Shows one customer's account, chosen through the customer_id application property, with that
 * customer's tickets in a grid and the balance still due, and posts payments, charges and edits
 * against it. The constructor first prepares the AR and CASHBOX tables. OpenData then loads the
 * customer row, which sets the DataContext and the route, and buildGrid and the filter buttons
 * load INVOICE rows for that route and store into dataCollectionOrders. UpdateTotals recomputes
 * the figure shown in totaldue. The payment handlers read tendered, paymenttype, reference,
 * closetype and lastapprovalcode from Application.Current.Properties, write AR rows as one lump
 * record or spread over open tickets, add a CASHBOX row linked to the newest AR ID, and refresh
 * the grid and totals. Row selection stores the chosen ID in account_id, which the Edit and Pay
 * buttons use to update AR directly.
 */
using System;
using System.Data;
using Wpf.Ui.Controls;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Configuration;
using Wpf.Ui.Gallery.ViewModels.Pages;
using System.Resources;
using System.Data.SqlClient;
using Wpf.Ui.Gallery.Models;
using Microsoft.Win32;
using Wpf.Ui.Gallery.Views.Windows;
using Wpf.Ui.Appearance;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for HotelEditPage.xaml
    /// </summary>
    public partial class HotelEditPage : Page, INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Holds the single customer row loaded by OpenData. It is the page's DataContext and
        /// supplies ACCT, NAME, ROUTE and CCARD to every query and posting, so it must be loaded
        /// before any handler that reads it runs.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Recreated on each UpdateTotals call. Button_Click_Edit and Button_Click_Pay also use it
        /// to run their UPDATE statements, so they depend on UpdateTotals having run at least once,
        /// which OpenData does through buildGrid.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionTotals;
        /// <summary>
        /// Backs the ticket grid. buildGrid and the filter buttons reload it from INVOICE, while
        /// the per-ticket payment paths reload it from AR and step through its rows.
        /// Button_Click_Edit prefills its fields from this object's current row.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionOrders;

        /// <summary>
        /// Gets one new CASHBOX row for each completed payment, appended with AddNewRecord and
        /// written with Save. It starts from the ID = -1 query run in the constructor.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCashBox;
        /// <summary>
        /// Gets the AR rows for lump-sum payments, overpayment remainders and invoice charges,
        /// appended the same way. It also runs the query that reads back the newest AR ID for the
        /// cash box link.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionAR;
        public DashboardViewModel ViewModel { get; }

        Utility utility;

        /// <summary>
        /// Vertical space, in device-independent units, kept for the rest of the page; the grid
        /// gets the main window height minus this value. With a window 650 high the grid is set to
        /// 250. At 480 the difference of 80 is not above 100, so the grid keeps its previous
        /// height.
        /// </summary>
        public int gridheight = 400;
      
        /// <summary>
        /// The order matters. InitializeComponent must run before dgCustomerOrders is touched, and
        /// the AR and CASHBOX tables are prepared before OpenData so that every posting handler has
        /// a table to append to.
        /// </summary>
        public HotelEditPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "AccountEditPage";
            Background = Globals.PageBackgroundBrush;
            InitializeComponent();

            SizeChanged += OnWindowSizeChanged;

            ViewModel = viewModel;

            // Sizes the grid once at construction, using the same rule that OnWindowSizeChanged
            // applies on later size changes.
            if (Application.Current.MainWindow.Height - gridheight > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - gridheight);
            }

            string strSQL;
            if (dataCollectionAR == null)
            {
                // The ID = -1 filter with the store number fetches the AR column set. The columns
                // listed here, including [USER] and CREDITS, are the names the payment and invoice
                // handlers later set on new rows.
                strSQL = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DUE,STATUS,[USER],REFERENCE,CREDITS FROM AR WHERE ID = -1 AND  STORENO = " + Globals.StoreNo ;
                dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID", null);
                dataCollectionAR.LoadDataTableFromSQL(strSQL);
            }

            if (dataCollectionCashBox == null)
            {
                 dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);
                // Same pattern for CASHBOX. The listed columns, such as USERID and ORDERNO, are
                // the ones the payment handlers fill on each new cash box row.
                strSQL = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE FROM CASHBOX WHERE ID = -1 AND  STORENO = " + Globals.StoreNo + "";
                dataCollectionCashBox.LoadDataTableFromSQL(strSQL);
            }
            OpenData();
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This method is called when the page's size changes
            if (Application.Current.MainWindow.Height - gridheight > 100)
            {
                // Runs on every page resize but reads the main window's height, not the page's.
                // The > 100 test leaves the grid unchanged when 100 units or fewer would remain,
                // so a small window does not shrink it further.
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - gridheight);
            }
        }

        /// <summary>
        /// Loads the customer named by the customer_id application property and, from that
        /// customer's route, the ticket grid and totals. When customer_id is unset nothing is
        /// loaded, and dataCollection and dataCollectionOrders stay null.
        /// </summary>
        public void OpenData()
        {


            if (Application.Current.Properties["customer_id"] != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
                // The customer ID is quoted and escaped with SqlText. The store column here is
                // STORE, while the AR and CASHBOX queries use STORENO.
                string strSQL = "SELECT ID,ROUTE, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, GUID,ISACTIVE,COALESCE(ACCOUNT,0) ACCOUNT,YTDTICKETS,YTDTOTAL,SPENT,TICKETS,CASH,CCARD,EXPDATE,LOYALTYDOLLARS,DEPOSIT,GANDL FROM CUSTOMER WHERE ID = '" + SqlText(Application.Current.Properties["customer_id"]?.ToString()) + "' and store = " + Globals.StoreNo +"";
                dataCollection.LoadDataTableFromSQL(strSQL);
                // Sets the customer DataTable as the page's DataContext, so bindings on the page
                // resolve against this table.
                DataContext = dataCollection.dt;

                // Publishes the customer's route. Button_Click_PrintHotelInvoice refuses to print
                // while this property is empty, and row selection later overwrites it.
                Application.Current.Properties["route"] = dataCollection.GetColumnByName("ROUTE");

                // Created before buildGrid because buildGrid and every filter button load into
                // this existing object rather than creating a new one.
                dataCollectionOrders = new TableDataAccessSQLServerPage("AR", "ID", this);

                // ALL gives the 30-day view ordered by DATEIN. buildGrid also calls UpdateTotals,
                // which is what first creates dataCollectionTotals.
                buildGrid("ALL");
            }

        }

        /// <summary>
        /// Builds an INVOICE query for the customer's route and store, loads it into the grid, then
        /// refreshes the total due. strStatus chooses the filter: ALL keeps tickets whose DATEOUT
        /// is within the last 30 days, a comma list becomes an IN list, and any other value matches
        /// one STATUS. The last two filter the 30 days on DATEIN instead. Here only OpenData calls
        /// it, with ALL.
        /// </summary>
        private void buildGrid(string strStatus)

        {
           

            // Column order matters. Row selection reads ID at index 0 and ROUTE at index 5 of each
            // grid row, so new columns belong after ROUTE.
            string strSQL = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEIN, 'MM/dd/yyyy')   AS DATEINtext, FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORE,PAYMENTTYPE,GUID,[USER] ";
            strSQL += " from INVOICE "; 
            if (strStatus == "ALL")
                    strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "'  and cast(dateout as date) > cast(getdate() - 30 as date)  order by DATEIN DESC";
            else if ( strStatus.Contains(",") )
                {
                    // Each status is escaped and quoted on its own and joined with commas. For
                    // example "R,D" becomes 'R','D', giving status in ('R','D'). A trailing comma,
                    // as in "R,", adds an empty '' entry.
                    string[] strStatuses = strStatus.Split(',');
                    strStatus = "";
                    foreach ( string s in strStatuses )
                    {
                        if ( strStatus == "")
                            strStatus = strStatus + "'" + SqlText(s) + "'";
                        else
                        strStatus = strStatus + ",'" + SqlText(s) + "'";
                    }
                    strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "' and status  in (" + strStatus + ")  and cast(datein as date) > cast(getdate() - 30 as date)  order by DATEIN DESC";
                }
            else
                strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "' and status  = '" + SqlText(strStatus) + "'  and cast(datein as date) > cast(getdate() - 30 as date)  order by DATEIN DESC";

            // ItemsSource is set again after every load, as in all the handlers here, so the grid
            // shows the table just loaded.
            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

            // The total does not follow the status or date filter, because UpdateTotals sums the
            // route's INVOICE rows with no status or date condition.
            UpdateTotals();


        }

        /// <summary>
        /// Recomputes the balance in totaldue as the sum of DUE minus the sum of AMTPAID over all
        /// INVOICE rows for the customer's route and store. With DUE summing to 500 and AMTPAID to
        /// 120, totaldue shows 380.00. The payment and card handlers parse this F2 text back with
        /// double.Parse as the amount to collect.
        /// </summary>
        private void UpdateTotals()
        {

            // A new object is made on each call and stored in the field, so Edit and Pay use the
            // one from the latest refresh.
            dataCollectionTotals = new TableDataAccessSQLServerPage("AR", "ID", this);
            string strSQL = "SELECT SUM(DUE) AS DUE, SUM(AMTPAID) AS AMTPAID FROM INVOICE where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' and store = " + Globals.StoreNo + "";

            dataCollectionTotals.LoadDataTableFromSQL(strSQL);

            double dPaid = dataCollectionTotals.GetDoubleColumnByName("AMTPAID");
            totaldue.Text = (dataCollectionTotals.GetDoubleColumnByName("DUE") - dPaid).ToString("F2");

        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, and turns null
        /// into an empty string; A'B becomes A''B. It does not add the surrounding quotes, which
        /// each caller writes itself.
        /// </summary>
        private static string SqlText(string? value)
        {
            return value?.Replace("'", "''") ?? "";
        }

        /// <summary>
        /// Tracks the selected grid row in application properties: account_id gets the row's ID and
        /// route gets its ROUTE. Both are cleared to empty when no valid cell is selected. Route is
        /// cleared before the cell is read, so an empty selection leaves no earlier route behind.
        /// Nothing changes while the grid has no columns.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dgCustomerOrders.Columns.Count > 0)
            {
                Application.Current.Properties["route"] = "";
                DataGridCellInfo cellinfo;
                // Only the first selected cell counts. With no selection a default
                // DataGridCellInfo is used, whose IsValid is false, so control goes to the
                // clearing branch.
                cellinfo = this.dgCustomerOrders.SelectedCells.Count > 0 ? this.dgCustomerOrders.SelectedCells[0] : new DataGridCellInfo();
                if (cellinfo.IsValid)
                {
                    var ss = (System.Data.DataRowView)(cellinfo.Item);
                    // Index 0 is ID in every grid query on this page, so account_id holds the ID
                    // of the clicked row from whichever table last filled the grid.
                    string? strCostID = ss.Row.ItemArray[0].ToString();

                    Application.Current.Properties["account_id"] = strCostID;
                    // Moves dataCollectionOrders to the selected ID. Button_Click_Edit reads
                    // AMTPAID and DUE from this object for its prefilled fields.
                    dataCollectionOrders.SetCurrentRow(strCostID.ToString());


                    // Takes the sixth column, which is ROUTE in the grid queries, and stores it
                    // under the route key.
                    Application.Current.Properties["route"] = ((System.Data.DataRowView)(cellinfo.Item)).Row.ItemArray[5].ToString();
                }
                else
                {
                    Application.Current.Properties["account_id"] = "";
                    Application.Current.Properties["route"] = "";
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous page through the view model's navigation service.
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
        /// Takes a cash or check payment for the whole account through PaymentWindow, then posts
        /// it. Unless closetype is cancel, the user chooses between one lump AR record and
        /// spreading the tendered amount over open AR tickets. In both cases one CASHBOX row is
        /// written, linked to the newest AR ID, and then the grid and totals are refreshed.
        /// </summary>
        private void Button_Click_Payment(object sender, RoutedEventArgs e)
        {

            // Cleared first, so a reference left from an earlier payment is not written into this
            // payment's REFERENCE columns if none is set this time.
            Application.Current.Properties["reference"] = "";

            PaymentWindow id = new PaymentWindow();

            id.Owner = null;
            id.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            id.dataCollectionCustomer = dataCollection;
            // The dialog gets the balance parsed from the F2 text that UpdateTotals wrote into
            // totaldue. NoShowChange is set only here, not in the invoice dialog.
            id.dTotal = double.Parse(totaldue.Text);
            id.NoShowChange = true;
            // ShowDialog blocks until the window closes. The code after it reads closetype,
            // tendered, paymenttype and reference from Application.Current.Properties.
            id.ShowDialog();

            if (Application.Current.Properties["closetype"] == "cancel")
            {

            }
            else
            {


                bool boApplyToEach = false;
                MessageBoxResult messageBoxResult = Utility.MessageBoxQuestion("Would you like this payment to be applied to each Ticket Individually?");
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    boApplyToEach = true;
                }

                // arRowSaved starts true for the lump-sum path, which saves an AR row
                // unconditionally, and false for the per-ticket path, which saves one only when
                // money is left over. It decides whether the newest AR ID is looked up for the
                // cash box link.
                bool arRowSaved = !boApplyToEach;
                if (boApplyToEach)
                {
                    // Reloads the grid's table from AR with only the tickets still owing (AMT >
                    // AMTPAID) for this account and store, newest DATEOUT first. The payment
                    // therefore goes to the most recent tickets before older ones.
                    string strSQLStations = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,GUID ";
                    strSQLStations += " from AR ";
                    strSQLStations += "where ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' AND AMT > AMTPAID  order by DATEOUT DESC";

                    dataCollectionOrders.LoadDataTableFromSQL(strSQLStations);
                    dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

                    // The amount still to distribute. Each ticket's open balance is AMT minus
                    // AMTPAID.
                    double dtendered = double.Parse(Application.Current.Properties["tendered"].ToString());

                    // Each ticket takes what it can. With 50 tendered and open balances of 30 then
                    // 40, the first ticket is paid in full and CLOSED, leaving 20. The second has
                    // AMTPAID raised by 20 and keeps its status. The next pass finds nothing left
                    // and stops. Only tickets that were touched are saved.
                    for (int x = 0; x < dataCollectionOrders.dt.Rows.Count; x++)
                    {

                        dataCollectionOrders.SetCurrentRecord(x);
                        if (dtendered > 0)
                        {
                            // The three cases cover a balance below, equal to and above the
                            // remainder. The first two pay the ticket up to AMT and mark it
                            // CLOSED; the third only adds the remainder to AMTPAID.
                            if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") < dtendered)
                            {
                                dtendered = dtendered - (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID"));

                                dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));
                                dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");
                            }
                            else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") == dtendered)
                            {
                                dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));
                                dtendered = 0;
                                dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");

                            }
                            else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") > dtendered)
                            {
                                dataCollectionOrders.SetColumnByName("AMTPAID", (dataCollectionOrders.GetDoubleColumnByName("AMTPAID") + dtendered).ToString("F2"));
                                dtendered = 0;
                            }

                            // Check payments carry the check number in REFERENCE, as CHECK #
                            // followed by the reference property. Other types store only the
                            // uppercased payment type.
                            if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                            {
                                dataCollectionOrders.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " # " + Application.Current.Properties["reference"].ToString());
                            }
                            else
                            {
                                dataCollectionOrders.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                            }


                            // Each ticket is saved as soon as it is updated, inside the loop.
                            dataCollectionOrders.Save();

                        }
                        else
                        {
                            break;

                        }

                    }

                    // Any money left after every open ticket is paid becomes a separate account
                    // record, paid with zero due, so the overpayment shows as a credit to the
                    // customer.
                    if (dtendered > 0)
                    {

                        // Uses strAccountDate as DATEOUT, as the lump-sum branch does; the card
                        // handler uses the current time instead.
                        dataCollectionAR.AddNewRecord();

                        dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                        dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionAR.SetColumnByName("DATEOUT", Globals.strAccountDate);
                        dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                        dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                        dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                        dataCollectionAR.SetColumnByName("AMT", "0.00");
                        dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                        dataCollectionAR.SetColumnByName("AMTPAID", dtendered.ToString("F2"));
                        dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                        dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                        dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                        if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                        {
                            dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " # " + Application.Current.Properties["reference"].ToString());
                        }
                        else
                        {
                            dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                        }

                        dataCollectionAR.SetColumnByName("DUE", "0.00");

                        dataCollectionAR.Save();
                        arRowSaved = true;

                    }
                }
                else
                {

                    // Lump-sum branch: the whole tendered amount becomes one AR record with AMT
                    // and DUE at 0 and AMTPAID set to the tendered text as the dialog left it.
                    // Individual tickets are left untouched.
                    dataCollectionAR.AddNewRecord();

                    dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                    dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                    dataCollectionAR.SetColumnByName("DATEOUT", Globals.strAccountDate);
                    dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                    dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                    dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                    dataCollectionAR.SetColumnByName("AMT", "0.00");
                    dataCollectionAR.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                    dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                    dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                    dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                    if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                    {
                        dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " # " + Application.Current.Properties["reference"].ToString());
                    }
                    else
                    {
                        dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                    }
                    dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                    dataCollectionAR.SetColumnByName("DUE", "0.00");

                    dataCollectionAR.Save();

                }

                // Reads back the highest record ID for this account and store so the cash box row
                // can point at it through ORDERNO. This relies on the record just saved having the
                // highest ID, which holds only if no other record for the account is saved in
                // between. When no record was saved in this call, ORDERNO is 0 and links to none.
                double arid = arRowSaved ? dataCollectionAR.GetDataDoubleExecuteSQL("select TOP 1 ID from AR where storeno = " + Globals.StoreNo + " AND ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT").ToString()) + "' ORDER BY ID DESC") : 0;

                dataCollectionCashBox.AddNewRecord();
                dataCollectionCashBox.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                // The cash box time is the current local time in a 12-hour format with an AM/PM
                // marker, while the AR rows above take strAccountDate.
                dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                dataCollectionCashBox.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                dataCollectionCashBox.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                dataCollectionCashBox.SetColumnByName("AMT", "0.00");
                dataCollectionCashBox.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                // Unlike the AR rows, PAYMENTTYPE is stored as the dialog gave it, without
                // uppercasing.
                dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString());
                dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                {
                    // REFERENCE here uses its own prefixes, CHECK #: or PAYMENT, before the
                    // reference text, which differ from the AR formats above.
                    dataCollectionCashBox.SetColumnByName("REFERENCE", "CHECK #: " + Application.Current.Properties["reference"].ToString());
                }
                else
                {
                    dataCollectionCashBox.SetColumnByName("REFERENCE", "PAYMENT " + Application.Current.Properties["reference"].ToString());
                }
                // F0 writes the ID with no decimals, so an ID read back as the double 1234 is
                // stored as 1234.
                dataCollectionCashBox.SetColumnByName("ORDERNO", arid.ToString("F0"));
                dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                dataCollectionCashBox.SetColumnByName("DUE", "0.00");
                dataCollectionCashBox.Save();


                // Rebinds the grid after the refresh, then recomputes the totals from INVOICE.
                dataCollectionOrders.RefreshTable();
                dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

                UpdateTotals();

                // Cleared after posting. Button_Click_Invoice also reads strAccountDate for
                // DATEOUT but leaves it unchanged.
                Globals.strAccountDate = "";



            }
        }

        /// <summary>
        /// Records a charge on the account. PaymentWindow opens with a total of 0, and unless
        /// closetype comes back as cancel, an AR row is added with DUE set to the tendered value,
        /// AMT and AMTPAID at 0, payment type ON ACCOUNT and reference INVOICE CHARGE. No CASHBOX
        /// row is written here.
        /// </summary>
        private void Button_Click_Invoice(object sender, RoutedEventArgs e)
        {

            PaymentWindow id = new PaymentWindow();

            id.Owner = null;
            id.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            id.dataCollectionCustomer = dataCollection;
            id.dTotal = 0;
            id.ShowDialog();

            // The comparison goes through ToString, so a missing closetype gives null, is not
            // treated as cancel, and the charge is posted.
            if (Application.Current.Properties["closetype"]?.ToString() == "cancel")
            {
                return;
            }

            // The charge is posted unless the payment window was cancelled, with the tendered
            // property used as the amount due.
            dataCollectionAR.AddNewRecord();

            dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
            dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
            dataCollectionAR.SetColumnByName("DATEOUT", Globals.strAccountDate);
            dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
            dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
            dataCollectionAR.SetColumnByName("USER", Globals.UserID);
            dataCollectionAR.SetColumnByName("AMT", "0.00");
            dataCollectionAR.SetColumnByName("AMTPAID", "0.00");
            dataCollectionAR.SetColumnByName("PAYMENTTYPE", "ON ACCOUNT");
            dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
            dataCollectionAR.SetColumnByName("STATUS", "OPEN");
            dataCollectionAR.SetColumnByName("REFERENCE", "INVOICE CHARGE");
            dataCollectionAR.SetColumnByName("DUE", Application.Current.Properties["tendered"].ToString());
            dataCollectionAR.SetColumnByName("CREDITS", "0.00");

            dataCollectionAR.Save();

            // The grid and totals are then refreshed the same way as after a payment.
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

            UpdateTotals();


        }

        /// <summary>
        /// Charges the whole balance in totaldue to the customer's stored card token, after a
        /// confirmation and a check that CCARD is not empty. On success it posts AR and CASHBOX
        /// rows like Button_Click_Payment, except that the tendered amount is the full balance,
        /// DATEOUT is the current time, and REFERENCE carries CREDITCARD plus the lastapprovalcode
        /// property. When the charge returns false nothing is posted and an alert is shown.
        /// </summary>
        private void Button_Click_CC(object sender, RoutedEventArgs e)
        {

            // Reset so that the approval code written into REFERENCE comes from this charge; if
            // none is set during the charge, an empty code is written.
            Application.Current.Properties["lastapprovalcode"] = "";

            MessageBoxResult messageBoxResult = Utility.MessageBoxQuestion("Are you sure you want to Change the Total Due for this Customer to their Credit Card on Files??");
            // No leaves the handler with nothing changed; any other answer continues.
            if (messageBoxResult == MessageBoxResult.No)
            {
            }
            else if (dataCollection.GetColumnByName("CCARD") == "" )
            {
                Utility.ShowAlert("This Customer does not have a Credit Card Token on File! Add the Card in the Customer Edit using the Get Token Button");
            }
            else
            {

                // The amount comes from the totaldue text, so it is only as current as the last
                // UpdateTotals call. Zero or a negative balance is refused below.
                double dPaid = double.Parse(totaldue.Text);

                if (dPaid > 0 && dataCollection.GetColumnByName("CCARD") != "" )
                {

                    // Sets the same properties that the cash and check path reads after its
                    // dialog, so the posting steps below read tendered and paymenttype from
                    // Application.Current.Properties. Uppercasing leaves CREDITCARD unchanged.
                    Application.Current.Properties["paymentamount"] = dPaid.ToString("F2");
                    Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT").ToString();
                    Application.Current.Properties["tendered"] = dPaid.ToString("F2");
                    Application.Current.Properties["paymenttype"] = "CREDITCARD";
                    Application.Current.Properties["closetype"] = "close";
                    Application.Current.Properties["cashdate"] = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
                    Application.Current.Properties["paymentamount"] = dPaid.ToString("F2");


                    GP payment = new GP();
                    // Only a true result from ProcessTokenPayment, called with the CCARD value,
                    // leads to any AR or CASHBOX posting.
                    bool boPayed = payment.ProcessTokenPayment("token payment",dataCollection.GetColumnByName("CCARD"));

                    if (boPayed)
                    {


                        bool boApplyToEach = false;
                        messageBoxResult = Utility.MessageBoxQuestion("Would you like this payment to be applied to each Ticket Individually?");
                        if (messageBoxResult == MessageBoxResult.Yes)
                        {
                            boApplyToEach = true;
                        }

                        // Same rule as in Button_Click_Payment: the newest AR ID is looked up only
                        // when this call saved an AR row.
                        bool arRowSaved = !boApplyToEach;
                        if (boApplyToEach)
                        {
                            // This AR query also lists CREDITS, unlike the one in
                            // Button_Click_Payment; otherwise it selects the same open tickets,
                            // newest first.
                            string strSQLStations = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
                            strSQLStations += " from AR ";
                            strSQLStations += "where ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' AND AMT > AMTPAID  order by DATEOUT DESC";

                            dataCollectionOrders.LoadDataTableFromSQL(strSQLStations);
                            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;



                            // Because tendered is the whole balance, the loop can close every open
                            // ticket when the AR balances add up to it. For example, 100 over
                            // balances of 60 and 40 closes the first and leaves 40, which then
                            // equals the second balance and closes it, leaving 0.
                            double dtendered = double.Parse(Application.Current.Properties["tendered"].ToString());



                            for (int x = 0; x < dataCollectionOrders.dt.Rows.Count; x++)
                            {

                                dataCollectionOrders.SetCurrentRecord(x);
                                if (dtendered > 0)
                                {
                                    if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") < dtendered)
                                    {
                                        dtendered = dtendered - (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID"));

                                        dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));
                                        dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");
                                    }
                                    else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") == dtendered)
                                    {
                                        dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));
                                        dtendered = 0;
                                        dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");

                                    }
                                    else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") > dtendered)
                                    {
                                        dataCollectionOrders.SetColumnByName("AMTPAID", (dataCollectionOrders.GetDoubleColumnByName("AMTPAID") + dtendered).ToString("F2"));
                                        dtendered = 0;
                                    }

                                    dataCollectionOrders.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());
                                    // Each ticket is saved right after its AMTPAID, STATUS and
                                    // REFERENCE are set.
                                    dataCollectionOrders.Save();

                                }
                                else
                                {
                                    break;

                                }

                            }
                            // Card money left after the open tickets are covered is kept as a
                            // paid-only record with zero due, as for
                            // cash and check.
                            if (dtendered > 0)
                            {

                                dataCollectionAR.AddNewRecord();

                                dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                                dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                                // DATEOUT is the current time here, not strAccountDate, and this
                                // handler does not clear strAccountDate.
                                dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                                dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                                dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                                dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                                dataCollectionAR.SetColumnByName("AMT", "0.00");
                                dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                                dataCollectionAR.SetColumnByName("AMTPAID", dtendered.ToString("F2"));
                                dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                                dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                                dataCollectionAR.SetColumnByName("STATUS", "OPEN");

                                dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());

                                dataCollectionAR.SetColumnByName("DUE", "0.00");

                                dataCollectionAR.Save();
                                arRowSaved = true;

                            }
                        }
                        else
                        {

                            // Lump-sum branch: one AR record for the whole charged amount, with
                            // AMT and DUE at 0.
                            dataCollectionAR.AddNewRecord();

                            dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                            dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                            dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                            dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                            dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                            dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                            dataCollectionAR.SetColumnByName("AMT", "0.00");
                            dataCollectionAR.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                            dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                            dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                            dataCollectionAR.SetColumnByName("STATUS", "OPEN");

                            dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());



                            dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                            dataCollectionAR.SetColumnByName("DUE", "0.00");

                            dataCollectionAR.Save();

                        }

                        // Gives 0 when the charged amount was used up on tickets with nothing left
                        // over, as in the 100 over 60 and 40 case.
                        double arid = arRowSaved ? dataCollectionAR.GetDataDoubleExecuteSQL("select TOP 1 ID from AR where storeno = " + Globals.StoreNo + " AND ACCT = '" + SqlText(dataCollection.GetColumnByName("ACCT").ToString()) + "' ORDER BY ID DESC") : 0;

                        dataCollectionCashBox.AddNewRecord();
                        dataCollectionCashBox.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                        dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                        dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        dataCollectionCashBox.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                        dataCollectionCashBox.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                        dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                        dataCollectionCashBox.SetColumnByName("AMT", "0.00");
                        dataCollectionCashBox.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                        dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString());
                        dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                        // The cash box REFERENCE is PAYMENT plus the approval code; PAYMENTTYPE
                        // stays CREDITCARD as set above.
                        dataCollectionCashBox.SetColumnByName("REFERENCE", "PAYMENT " + Application.Current.Properties["lastapprovalcode"].ToString());
                        
                        dataCollectionCashBox.SetColumnByName("ORDERNO", arid.ToString("F0"));
                        dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                        dataCollectionCashBox.SetColumnByName("DUE", "0.00");
                        dataCollectionCashBox.Save();


                        dataCollectionOrders.RefreshTable();
                        dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

                        UpdateTotals();

                        Utility.ShowAlert("Payment successful: ");
                    }
                    else
                    {
                        Utility.ShowAlert("Payment failed: ");
                    }

                }
                else
                {
                    // Reached when totaldue is zero or negative, so nothing is charged.
                    Utility.ShowAlert("You can not charge a 0 Balance!");
                }
            }
        }

        private void Button_Click_PrintStatement(object sender, RoutedEventArgs e)
        {
            // Both print buttons pass the customer's ACCT to the same report helper and differ
            // only in the report file.
            Utility.PrintDateRangeReportByDateAcct("ARStatement.xml", dataCollection.GetColumnByName("ACCT"), false);
        }

        private void Button_Click_PrintInvoice(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateAcct("ARInvoice.xml", dataCollection.GetColumnByName("ACCT"), false);
        }

        private void Button_Click_All(object sender, RoutedEventArgs e)
        {
            // Shows every INVOICE ticket for the route and store with no date or status filter,
            // newest DATEIN first. Unlike buildGrid it does not refresh totaldue, which does not
            // depend on the filter.
            string strSQL = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE, FORMAT(DATEIN, 'MM/dd/yyyy')   AS DATEINtext, FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORE,PAYMENTTYPE,GUID ";
            strSQL += " from INVOICE ";
            strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "'  order by DATEIN DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_Open(object sender, RoutedEventArgs e)
        {
            string strSQL = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE, FORMAT(DATEIN, 'MM/dd/yyyy')   AS DATEINtext, FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORE,PAYMENTTYPE,GUID ";
            strSQL += " from INVOICE ";
            // Same query as the All view, limited to rows with STATUS I, newest DATEIN first.
            strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "' AND (STATUS = 'I' )  order by DATEIN DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Lets the user overwrite the paid amount and the due amount of the selected ticket
        /// through QuestionWindow. Both boxes are prefilled from dataCollectionOrders' current row.
        /// Afterwards each non-empty answer runs its own UPDATE on AR for the ID in account_id,
        /// followed by a refresh of the grid and totals. Answer 1 sets AMTPAID; answer 2 sets both
        /// DUE and AMT to the same value.
        /// </summary>
        private void Button_Click_Edit(object sender, RoutedEventArgs e)
        {
            QuestionWindow id = new QuestionWindow();
            
            id.Owner = null;
            id.Label2.Visibility = Visibility.Visible;
            id.tbLabel2.Visibility = Visibility.Visible;
            id.Label1.Visibility = Visibility.Visible;

            id.Label1.Content = "Edit Credit:";
            id.Label2.Content = "Edit Due:";
            id.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Label1 reads Edit Credit, but its box holds AMTPAID, which answer 1 writes back.
            id.tbLabel1.Text = dataCollectionOrders.GetColumnByName("AMTPAID");
            id.tbLabel2.Text = dataCollectionOrders.GetColumnByName("DUE");
            id.Question.Content = "Edit Current Record";
            id.ShowDialog();

            // account_id is written by the selection handler and is empty when no valid row is
            // selected. In that case nothing is updated and a message is shown.
            if (Application.Current.Properties["account_id"] != "" )
            {
                if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                {
                    // The answer text is quoted and escaped, and SQL Server converts it to the
                    // column's type; an answer of 25.00 sets AMTPAID to 25.00 on the row with that
                    // ID.
                    dataCollectionTotals.ExecuteSQL("UPDATE AR SET AMTPAID = '" + SqlText(Application.Current.Properties["QUESTIONANSWER1"]?.ToString()) + "' WHERE ID = '" + SqlText(Application.Current.Properties["account_id"]?.ToString()) + "'" );
                    dataCollectionOrders.RefreshTable();
                    dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
                    UpdateTotals();
                }

                if (Application.Current.Properties["QUESTIONANSWER2"] != "")
                {
                    // Because AMT changes too, the per-ticket payment paths, which pick rows with
                    // AMT > AMTPAID, treat this ticket as open exactly when the new value exceeds
                    // AMTPAID.
                    dataCollectionTotals.ExecuteSQL("UPDATE AR SET DUE = '" + SqlText(Application.Current.Properties["QUESTIONANSWER2"]?.ToString()) + "' ,  AMT = '" + SqlText(Application.Current.Properties["QUESTIONANSWER2"]?.ToString()) + "' WHERE ID = '" + SqlText(Application.Current.Properties["account_id"]?.ToString()) + "'");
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
    
        private void Button_Click_Closed(object sender, RoutedEventArgs e)
        {
            string strSQL = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE, FORMAT(DATEIN, 'MM/dd/yyyy')   AS DATEINtext, FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORE,PAYMENTTYPE,GUID ";
            strSQL += " from INVOICE ";
            // Shows tickets with STATUS D or P, newest DATEIN first.
            strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "' AND (STATUS = 'D' OR STATUS = 'P' ) order by DATEIN DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }
        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            string strSQL = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE, FORMAT(DATEIN, 'MM/dd/yyyy')   AS DATEINtext, FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORE,PAYMENTTYPE,GUID ";
            strSQL += " from INVOICE ";
            // Same 30-day DATEOUT window as buildGrid's ALL view, but sorted by DATEOUT and
            // without [USER]. cast(getdate() - 30 as date) goes back 30 days and drops the time,
            // and the > test leaves out the day exactly 30 days back.
            strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "' and cast(dateout as date) > cast(getdate() - 30 as date)  order by DATEOUT DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_CustomerListing(object sender, RoutedEventArgs e)
        {
            // Prints the customer listing report; unlike the statement buttons, it passes no
            // account.
            Utility.PrintDateRangeReportByDateOut("ARCustomerListingReport.xml", false, false);
        }

        private void Button_Click_Reports(object sender, RoutedEventArgs e)
        {
            // Passes the ReportHotel key to the view model's OnCardClick.
            ViewModel.OnCardClick("ReportHotel");
        }

        /// <summary>
        /// After a confirmation, marks the AR row with the selected ID as fully paid in one UPDATE:
        /// DUE becomes 0, STATUS becomes CLOSED and AMTPAID is copied from AMT on the server. The
        /// grid and totals are then refreshed.
        /// </summary>
        private void Button_Click_Pay(object sender, RoutedEventArgs e)
        {

            MessageBoxResult messageBoxResult = Utility.MessageBoxQuestion("Are you sure you want to Pay the Selected Ticket?");
            if (messageBoxResult == MessageBoxResult.No)
            {
            }
            else
            {
                dataCollectionTotals.ExecuteSQL("UPDATE AR SET DUE = 0, STATUS = 'CLOSED', AMTPAID = AMT WHERE ID = '" + SqlText(Application.Current.Properties["account_id"]?.ToString()) + "'");
                dataCollectionOrders.RefreshTable();
                dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
                UpdateTotals();
            }
        }

        private void Button_Click_PrintHotelInvoice(object sender, RoutedEventArgs e)
        {
            // route is set by OpenData from the customer, set again on row selection, and cleared
            // when a selection has no valid cell. The report is printed only while route holds a
            // value.
            if (Application.Current.Properties["route"] == null || Application.Current.Properties["route"].ToString() == "")
            {
                Utility.ShowAlert("You must set the Route for this Customer before printing the Invoice. Click a Hotel"  );
            }
            else
                Utility.PrintDateRangeReportByDateIn("HotelBillingReportByDateIn.xml", false, false);
        }
        private void Button_Click_Ready(object sender, RoutedEventArgs e)
        {
            string strSQL = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE, FORMAT(DATEIN, 'MM/dd/yyyy')   AS DATEINtext, FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORE,PAYMENTTYPE,GUID ";
            strSQL += " from INVOICE ";
            // Shows tickets with STATUS R, newest DATEIN first.
            strSQL += "where ROUTE = '" + SqlText(dataCollection.GetColumnByName("ROUTE")) + "' AND STORE = '" + Globals.StoreNo + "' AND (STATUS = 'R' )  order by DATEIN DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strSQL);
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_DetaillInvoice(object sender, RoutedEventArgs e)
        {
            // Prints the hotel listing report with the same flags as the hotel invoice, but
            // without the route check.
            Utility.PrintDateRangeReportByDateIn("HotelListingReportByMark.xml", false, false);
        }
    }
}
