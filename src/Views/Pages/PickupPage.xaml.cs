/*
 * Runs the pickup screen for one customer: it loads the customer whose ID is in the customer_id
 * application property, lists that customer's open invoices in dgCustomerOrders, shows the lines
 * of the clicked invoice in dgTicket, and lets the clerk select tickets and take payment. The
 * customer and invoice collections live on the shared DashboardViewModel, so they are created once
 * and reloaded here, while a per-page collection holds the order lines. Filter buttons reload the
 * invoice list through buildOrdersSQL, and UpdateTotals rebuilds the footer after each change. On
 * pickup, a PaymentWindow dialog reports the tender through application properties. The code then
 * spreads that tender across the selected invoices in list order, writes CASHBOX rows and, for
 * account charges, AR rows, updates the customer's totals and loyalty, and returns to the
 * Dashboard.
 */
using System;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography.X509Certificates;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;
using Wpf.Ui.Controls;



namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for PickupPage.xaml
    /// </summary>

    public partial class PickupPage : INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Order-line collection for the ORDERS table. OpenData creates it, so selecting an invoice
        /// row relies on OpenData having run with customer_id set.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionOrdersDetails;
        public DashboardViewModel ViewModel { get; }
        private Utility utility;

        /// <summary>
        /// Footer totals that UpdateTotals rebuilds from zero. totalselected is also handed to the
        /// payment dialog as the amount to collect.
        /// </summary>
        double totalselected = 0;
        double totaltickets = 0;
        int totalqty = 0;
        /// <summary>
        /// Stays true until a pickup payment is processed. While it is true, leaving the page logs
        /// a PICKUPEXIT transaction in Page_Unloaded.
        /// </summary>
        bool blnexited = true;

        /// <summary>
        /// ID, order number and account of the last clicked invoice row.
        /// dgCustomerSearch_SelectionChanged reads them from the grid and ButtonEditTicket passes
        /// them on. They stay empty until a row is clicked.
        /// </summary>
        string sid = "";
        string sorderno = "";
        string sacct = "";

        /// <summary>
        /// Sizes the grids, makes sure the shared customer and invoice collections exist, and loads
        /// the data. When the customer has no invoices under the default filter, it shows a message
        /// and navigates back to the Dashboard.
        /// </summary>
        public PickupPage(DashboardViewModel viewModel)
        {

            Background = Globals.PageBackgroundBrush;
            InitializeComponent();
            this.SizeChanged += OnWindowSizeChanged;

            ViewModel = viewModel;
            // Grids are resized only when the main window leaves more than 100 units for the
            // ticket grid. For example, a height of 800 gives 500 for the orders grid and 325 for
            // the ticket grid, while a height of 500 leaves both at their current heights.
            if (Application.Current.MainWindow.Height - 475 > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - 300);
                dgTicket.Height = Math.Max(0, Application.Current.MainWindow.Height - 475);
            }

            dgCustomerOrders.Items.Clear();
            TicketTotal.Text = "";
            totalselected = 0;

            // The collections are kept on the view model and reused across visits, so only the
            // first visit creates them, with this page passed to their constructor.
            if (ViewModel.dataCustomerCollection == null)
            {
                ViewModel.dataCustomerCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);
            }

            if (ViewModel.dataCollectionInvoice == null)
            {
                ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
            }

            OpenData();

            // Checks the invoice rows OpenData just loaded with the ALL filter. No rows means
            // nothing to pick up, so the user is sent back to the Dashboard.
            if (!ViewModel.dataCollectionInvoice.FoundRows())
            {
                Utility.ShowMessage("Customer has no Tickets Available to Pickup");
                ViewModel.OnCardClick("Dashboard");
            }

            return;
        }


        /// <summary>
        /// Logs the exit only while blnexited is still true. ButtonPickupClick clears it once a
        /// payment is processed, so a completed pickup does not also record a PICKUPEXIT.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (blnexited)
            {
                ViewModel.TransactionChanges("Pickup Exited " + ViewModel.dataCustomerCollection.GetColumnByName("NAME"), ViewModel.dataCustomerCollection.GetColumnByName("ACCT"), "9999", "PICKUPEXIT");
            }
        
    }

        /// <summary>
        /// Reapplies the constructor's sizing rule whenever the page size changes. It uses the main
        /// window height rather than the page's own size.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {

            if (Application.Current.MainWindow.Height - 475 > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - 300);
                dgTicket.Height = Math.Max(0, Application.Current.MainWindow.Height - 475);
            }

        }

        /// <summary>
        /// Doubles each single quote so a value such as O'Brien stays inside the quoted SQL literal
        /// it is joined into. A null input returns null, which string concatenation turns into an
        /// empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Reloads the customer named by the customer_id application property and that customer's
        /// invoices, binds them to the page, and creates the order-line collection. With no
        /// customer_id it does nothing. ButtonPickupClick calls it again after saving so the list
        /// shows the new statuses.
        /// </summary>
        public void OpenData()
        {
            if (Application.Current.Properties["customer_id"] != null)
            {
                string strSelectCommandText;

                // The customer ID is quoted and escaped, while the store number is appended
                // unquoted. COALESCE turns a null CASH into 0.
                strSelectCommandText = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, " +
                                       "STATE, ZIP, STORE, PHONE, GUID,COMMENT,LOYALTY,LOYALTYLEVEL,DEFAULTLOYALTY,DEPOSIT,SPENT,LASTTRAN," +
                                       "ACCOUNT,AROFF,YTDTICKETS,YTDTOTAL,TICKETS,CCARD,EXPDATE,BACCT,LOYALTYDOLLARS,COALESCE(CASH,0) CASH,ROUTE " +
                                       "FROM CUSTOMER " +
                                       "WHERE ID = '" + EscapeSql(Application.Current.Properties["customer_id"]?.ToString()) + "' and store = " + Globals.StoreNo;

                ViewModel.dataCustomerCollection.LoadDataTableFromSQL(strSelectCommandText);

                // XAML bindings on this page resolve against the loaded customer DataTable.
                DataContext = ViewModel.dataCustomerCollection.dt;


                // LASTTRAN is cut to its first 10 characters for the status line, which keeps the
                // date part of a date-time string. Shorter or null values are shown as they are.
                var dt = ViewModel.dataCustomerCollection.GetColumnByName("LASTTRAN");
                if (dt != null && dt.Length > 10)
                {
                    dt = (ViewModel.dataCustomerCollection.GetColumnByName("LASTTRAN")).Substring(0, 10);
                }
                CustomerStatus.Message = "Last In: " + dt +
                                           "   Spent: " + ViewModel.dataCustomerCollection.GetColumnByName("SPENT") +
                                           "   Deposit: " + ViewModel.dataCustomerCollection.GetColumnByName("DEPOSIT") +
                                           "    Loyalty: " + ViewModel.dataCustomerCollection.GetColumnByName("LOYALTYDOLLARS") + " ";


                strSelectCommandText = buildOrdersSQL("ALL");
                ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSelectCommandText);

                // Totals are computed from the SELECTED flags the query produced, so Ready tickets
                // start out counted as selected.
                UpdateTotals(0);

                dgCustomerOrders.ItemsSource = ViewModel.dataCollectionInvoice.dt.DefaultView;

                dataCollectionOrdersDetails = new TableDataAccessSQLServerPage("ORDERS", "ID", this);


                
              
            }
        }

        /// <summary>
        /// Walks every invoice row, summing DUE and QTY for selected rows and DUE for all rows,
        /// then writes the footer. Moving CurrentRow leaves the shared invoice collection
        /// positioned on the last row. addamount is added once per row to the Tickets total, so a
        /// value of 1 with 3 rows would add 3. Every call in this page passes 0.
        /// </summary>
        private void UpdateTotals(double addamount = 0)
        {
            totalselected = 0;
            totaltickets = 0;
            totalqty = 0;

            for (int row = 0; row < ViewModel.dataCollectionInvoice.dt.Rows.Count; row++)
            {
                ViewModel.dataCollectionInvoice.CurrentRow = row;

                // Example: rows with DUE 20 (selected, QTY 2), DUE 15 (not selected) and DUE 5
                // (selected, QTY 1) give Selected Qty 3.00, Selected Total 25.00 and Tickets
                // 40.00.
                if (ViewModel.dataCollectionInvoice.GetColumnBooleanByName("SELECTED"))
                {
                    totalselected = totalselected + ViewModel.dataCollectionInvoice.GetColumnDoubleByName("DUE");
                    totalqty = totalqty + ViewModel.dataCollectionInvoice.GetColumnIntegerByName("QTY");
                }
                totaltickets = totaltickets + ViewModel.dataCollectionInvoice.GetColumnDoubleByName("DUE") + addamount;


            }
            // QTY is summed as an integer but shown with the F2 format, so 3 appears as 3.00.
            SelectedTotal.Text = "Selected Qty: " + (totalqty).ToString("F2") + "           Selected Total: " + (totalselected).ToString("F2") + "             Tickets: " + (totaltickets).ToString("F2");

            return;
        }


        /// <summary>
        /// Builds the invoice query for one customer and store. The grid handler's ItemArray
        /// indices depend on this column order (0 ID, 2 ORDERNO, 5 ACCT, 9 QTY, 10 AMT, 11 AMTPAID,
        /// 12 DUE), so adding or moving columns shifts them. SELECTED is the text True only for
        /// status R.
        /// </summary>
        string buildOrdersSQL(string strStatus)
        {
            string strSelectCommandText;

            strSelectCommandText = "SELECT ID, " +
                                    "CASE WHEN STATUS = 'R' THEN 'True' ELSE 'False' END AS SELECTED, ORDERNO, NAME, STATUS, ACCT, ROUTE," +
                                    "CONVERT(VARCHAR, DATEIN, 101)   AS DATEIN, CONVERT(VARCHAR, DATEOUT, 101)  AS DATEOUT, QTY, " +
                                    " AMT,  AMTPAID,AMT-AMTPAID  AS DUE, LOCATION, STORE,CONVERT(VARCHAR, PAIDDATE, 101)  as PAIDDATE,PAIDTYPE,CLASS,DISCOUNT,TAX,GUID from INVOICE ";
            if (strStatus == "30")
            {
                strSelectCommandText = strSelectCommandText + " where ACCT = '" + EscapeSql(ViewModel.dataCustomerCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "'  and cast(datein as date) > cast(getdate() - 30 as date)  order by ORDERNO ";
            }
            else if(strStatus == "ALL")
            {
                strSelectCommandText = strSelectCommandText + " where ACCT = '" + EscapeSql(ViewModel.dataCustomerCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "'  and (status in ('I','R') or (AMT - AMTPAID > 0 AND STATUS = 'P')) order by ORDERNO ";
            }
            else if (strStatus.Contains(","))
            {
                // A comma-separated status list becomes a quoted IN list, so I,R turns into
                // 'I','R'. Any other value is matched as a single status.
                var parts = strStatus.Split(',');
                strStatus = "";
                foreach (var part in parts)
                {
                    strStatus = strStatus + "'" + EscapeSql(part) + "',";
                }
                strStatus = strStatus.TrimEnd(',');
                strSelectCommandText = strSelectCommandText + "where ACCT = '" + EscapeSql(ViewModel.dataCustomerCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "' and status  in (" + strStatus + ")  order by ORDERNO ";
            }
            else
                strSelectCommandText = strSelectCommandText + "where ACCT = '" + EscapeSql(ViewModel.dataCustomerCollection.GetColumnByName("ACCT")) + "' AND STORE = '" + Globals.StoreNo + "' and status  = '" + EscapeSql(strStatus) + "'  order by ORDERNO ";

            return strSelectCommandText;

        }


        /// <summary>
        /// When a cell of dgCustomerOrders is selected, records the row's ID, order number and
        /// account for ButtonEditTicket. It also loads that order's lines into dgTicket and shows
        /// the row's quantity, total, paid and due amounts. Row values are read by position,
        /// matching the column order in buildOrdersSQL.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (dgCustomerOrders.Columns.Count > 0 && dgCustomerOrders.SelectedCells.Count > 0)
            {
                DataGridCellInfo cell = dgCustomerOrders.SelectedCells[0];

                if (cell.IsValid)
                {
                    sid = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[0].ToString();
                    sorderno = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[2].ToString();
                    sacct = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[5].ToString();

                    // Order lines are matched by ORDERNO and store, not by invoice ID, and listed
                    // in ID order.
                    string strSelectCommandText = "SELECT ID,ORDERNO,STORE,ACCT,QTY,ITEMDESC,UPCHARGE,AMT,ITEM,CLASS,VALLINE,GUID,DATEIN,TAXABLE,TAX,ENVFEE,COUPONLINE,ITEMUPCHARGE,INVOICEID,CUSTOMERID " +
                        "FROM ORDERS " +
                        "WHERE ORDERNO = '" + EscapeSql(sorderno) + "' and STORE = " + Globals.StoreNo + " ORDER BY ID";
                    dataCollectionOrdersDetails.LoadDataTableFromSQL(strSelectCommandText);
                    dgTicket.ItemsSource = dataCollectionOrdersDetails.dt.DefaultView;

                    string strQty = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[9].ToString();
                    string strTotal = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[10].ToString();
                    string strDue = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[12].ToString();
                    string strPaid = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[11].ToString();
                    TicketTotal.Text = " Qty: " + strQty.ToString() + "  Total: " + strTotal + "  Paid: " + strPaid + "  Due: " + strDue;
                }
                // Totals are recomputed whenever cells are selected, even when the first cell is
                // not valid.
                UpdateTotals();
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // blnexited is left true here, so Page_Unloaded logs the exit.
            ViewModel.OnCardClick("Dashboard");
        }

        private void TicketSelected(object sender, SelectionChangedEventArgs e)
        {
        }

        //Pickup Selected Tickets
        private void ButtonPickupClick(object sender, RoutedEventArgs e)
        {

            // Clears the approval code and reference before the dialog opens, so values from an
            // earlier payment are not written into this pickup's CASHBOX rows.
            Application.Current.Properties["lastapprovalcode"] = "";
            Application.Current.Properties["reference"] = "";

            // The dialog receives the customer collection, the loyalty credit and deposit, and
            // totalselected as the amount to collect. The footer totals must therefore be current
            // when Pickup is clicked.
            PaymentWindow dlg = new PaymentWindow();
            dlg.Owner = null;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dlg.tbCredit.Text = ViewModel.dataCustomerCollection.GetColumnByName("LOYALTYDOLLARS");
            dlg.dataCollectionCustomer = ViewModel.dataCustomerCollection;
            dlg.tbDeposit.Text = ViewModel.dataCustomerCollection.GetColumnByName("DEPOSIT"); ;

            dlg.dTotal = totalselected;


            bool blnLoyalty = false;       //LOYALTY
            double dReward = 0;            //LOYALTY


            // ShowDialog blocks until the payment window closes. The window reports its result
            // through the closetype, paymentamount, paymenttype, payonly, lastapprovalcode and
            // reference application properties, which the rest of this method reads.
            dlg.ShowDialog();

            double amtdue = 0;
            double totalpayment = 0;
            int quantitypaid = 0;
            double amtpaid = 0;

            if (Application.Current.Properties["closetype"] != "cancel")
            {

                double totaltendered = 0;

                // Once payment processing starts, the unload handler no longer logs an exit.
                blnexited = false;

                // An empty paymentamount leaves totaltendered at 0, so no tender is spread over
                // the tickets.
                if (Application.Current.Properties["paymentamount"].ToString() != "")
                {
                    totaltendered = double.Parse(Application.Current.Properties["paymentamount"].ToString());
                }  
               
                // Tickets are visited in grid row order, which is ORDERNO from the query, and the
                // tender is used up from the first selected ticket onward. Example: 50 tendered
                // over selected tickets due 30 and 40 pays the first in full, leaves 20 for the
                // second, and leaves nothing for any later ones.
                for (int row = 0; row < ViewModel.dataCollectionInvoice.dt.Rows.Count; row++)
                {
                    double amtdueonly = 0;

                    ViewModel.dataCollectionInvoice.SetCurrentRecord(row);

                    //this is where invoice is saved for a pickup
                    if (ViewModel.dataCollectionInvoice.GetColumnBooleanByName("SELECTED"))
                    {
                        double amountpaid = 0;

                        // Counts selected tickets, not garment quantities. This count later feeds
                        // TICKETS, YTDTICKETS and loyalty by tickets.
                        quantitypaid = quantitypaid + 1;

                        ViewModel.TransactionChanges("Ticket Picked Up by " + Globals.UserID, ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");

                        if (Application.Current.Properties["paymentamount"] != "" && totaltendered != 0)
                        {
                            amountpaid = 0;
                            amtpaid = 0;

                            amtdueonly = 0;

                            // Account charges take nothing from the tender here. The ticket's
                            // remaining balance is settled further down by setting AMTPAID to AMT.
                            if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                            {
                                //Does not Handle Partial Payments if on account
                                amtpaid = 0;
                            }
                            else if (Math.Round(totaltendered, 2) > Math.Round((ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID")), 2))
                            {
                                // Tender exceeds this ticket's balance, so the balance is paid and
                                // the rest carries to the next selected ticket. Both sides are
                                // rounded to 2 decimals before comparing, so tiny floating-point
                                // differences count as equal.
                                amtpaid = ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID");
                                totaltendered = totaltendered - amtpaid;
                                amountpaid = amtpaid;
                            }
                            else if (Math.Round(totaltendered, 2) < Math.Round((ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID")), 2))
                            {
                                // Tender falls short, so all of it goes to this ticket, leaving a
                                // balance that triggers the underpaid prompt below.
                                amtpaid = totaltendered;
                                amountpaid = amtpaid;
                                totaltendered = 0;
                            }
                            else
                            {
                                // Exact match: the tender clears this ticket and nothing remains
                                // for later ones.
                                amtpaid = totaltendered;
                                amountpaid = amtpaid;
                                totaltendered = 0;
                            }
                            // AMTPAID is read before it is updated, so amtdueonly holds what was
                            // paid on earlier visits. The difference after the update is what this
                            // pickup applied.
                            amtdueonly = ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID");

                            // DATEOUT and PAIDDATE are written as local time text in yyyy-MM-dd
                            // h:mm:ss tt form.
                            ViewModel.dataCollectionInvoice.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                            ViewModel.dataCollectionInvoice.SetColumnByName("PAIDDATE", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));


                            if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                            {
                                // For account charges the ticket is paid in full: the balance
                                // left after earlier payments is booked to the account below.
                                ViewModel.dataCollectionInvoice.SetColumnByName("AMTPAID", ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT").ToString("F2"));
                            }
                            else
                            {
                                // Example: an AMTPAID of 10 plus 20 paid now is stored as 30.00.
                                ViewModel.dataCollectionInvoice.SetColumnByName("AMTPAID", (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID") + amountpaid).ToString("F2"));
                            }

                            // Adds what this pickup paid or charged on the ticket, not amounts
                            // paid on earlier visits. This sum feeds SPENT, YTDTOTAL and loyalty
                            // by dollars.
                            totalpayment = totalpayment + ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMTPAID") - amtdueonly;

                            ViewModel.dataCollectionInvoice.SetColumnByName("PAIDTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());


                            // Checked after AMTPAID was updated. A remaining balance on a
                            // non-account payment asks the clerk whether to mark the ticket picked
                            // up anyway. Yes sets STATUS P and LOCATION PNP; no leaves the status
                            // alone.
                            if (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID") < ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT"))
                            {

                                if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account" && ViewModel.dataCustomerCollection.GetBooleanColumnByName("ACCOUNT"))
                                {
                                    //mark as picked up since account order
                                    if (Application.Current.Properties["payonly"].ToString().ToLower() != "true")
                                    {
                                        ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "P");
                                    }
                                }
                                else
                                {

                                    bool blnPickedUp = false;
                                    System.Windows.MessageBoxResult result = Utility.MessageBoxQuestion("This is underpaid! Would you like to Mark the Ticket Picked Up??");
                                    if (result == System.Windows.MessageBoxResult.Yes)
                                    {
                                        ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "P");
                                        ViewModel.dataCollectionInvoice.SetColumnByName("LOCATION", "PNP");
                                    }

                                }
                            }
                            else
                            {
                                //Fully Paid
                                if (Application.Current.Properties["payonly"].ToString().ToLower() != "true")
                                {   
                                    ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "P");
                                }
                            }


                            // DUE is recomputed from the updated amounts so the saved row and the
                            // grid agree. For example, AMT 40 and AMTPAID 30 store 10.00.
                            ViewModel.dataCollectionInvoice.SetColumnByName("DUE", (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID")).ToString("F2"));

                            ViewModel.dataCollectionInvoice.Save();

                        }
                        else if (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("DUE") == 0 && (ViewModel.dataCollectionInvoice.GetColumnByName("STATUS") == "I" || ViewModel.dataCollectionInvoice.GetColumnByName("STATUS") == "R"))
                        {
                            ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "P");
                            ViewModel.dataCollectionInvoice.Save();
                        }

                        // A CASHBOX row is written for every selected ticket, whether or not money
                        // was applied to it. The query filters on ID = -1, and AddNewRecord
                        // appends the row that is then filled in and saved.
                        TableDataAccessSQLServerPage CashStorerecord = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);

                        string strSelectCommandText = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE FROM CASHBOX " +
                                                       "WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;

                        CashStorerecord.LoadDataTableFromSQL(strSelectCommandText);
                        CashStorerecord.AddNewRecord();

                        CashStorerecord.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
                        CashStorerecord.SetColumnByName("STORENO", Globals.StoreNo);
                        CashStorerecord.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                        CashStorerecord.SetColumnByName("NAME", ViewModel.dataCustomerCollection.GetColumnByName("NAME").ToString());
                        CashStorerecord.SetColumnByName("ROUTE", ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString());
                        CashStorerecord.SetColumnByName("USERID", Globals.UserID);
                        CashStorerecord.SetColumnByName("CLASS", ViewModel.dataCollectionInvoice.GetColumnByName("CLASS").ToString());
                        CashStorerecord.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                        CashStorerecord.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                        CashStorerecord.SetColumnByName("AMT", ViewModel.dataCollectionInvoice.GetColumnByName("AMT").ToString());
                        // This DUE is a default; each payment-type branch below overwrites it.
                        CashStorerecord.SetColumnByName("DUE", (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID")).ToString("F2"));


                        if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                        {
                            // For account charges, the CASHBOX amount is the balance left before
                            // this pickup, less any AROFF percentage. Example: AMT 40, earlier
                            // payments of 10 and AROFF 10 give 30 minus 3, stored as 27.00 with
                            // DUE 0.00.
                            amountpaid = ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - amtdueonly;
                            //adjust for cash total
                            
                            if (ViewModel.dataCustomerCollection.GetColumnDoubleByName("AROFF") != 0)
                            {
                                double discountpercent = ViewModel.dataCustomerCollection.GetColumnDoubleByName("AROFF");
                                amountpaid -= (amountpaid * (discountpercent / 100));

                                CashStorerecord.SetColumnByName("REFERENCE", "AR % OFF " + ViewModel.dataCustomerCollection.GetColumnByName("AROFF") + "%");
                            }
                            

                            CashStorerecord.SetColumnByName("DUE","0.00");
                            CashStorerecord.SetColumnByName("AMTPAID", amountpaid.ToString("F2"));
                        }
                        else if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "no money due")
                        {
                            // No money due records zero paid and zero due.
                            CashStorerecord.SetColumnByName("DUE", ("0.00"));
                            CashStorerecord.SetColumnByName("AMTPAID", "0.00");
                        }
                        else
                        {
                            // For other types, DUE is what remains after earlier and current
                            // payments. With no tender applied, amountpaid and amtdueonly are 0,
                            // so DUE equals AMT and REFERENCE is NO MONEY DUE.
                            CashStorerecord.SetColumnByName("DUE", (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - (amountpaid + amtdueonly)).ToString("F2"));
                            CashStorerecord.SetColumnByName("AMTPAID", amountpaid.ToString("F2"));

                            if (amountpaid == 0)
                            {
                                CashStorerecord.SetColumnByName("REFERENCE", "NO MONEY DUE");
                            }
                            else
                            {
                                // A nonzero payment stores the approval code the payment window
                                // left in lastapprovalcode.
                                CashStorerecord.SetColumnByName("REFERENCE", Application.Current.Properties["lastapprovalcode"].ToString());
                            }

                        }

                        CashStorerecord.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                        CashStorerecord.SetColumnByName("SLAVE", Globals.Slave);
                        CashStorerecord.SetColumnByName("DISCOUNT", ViewModel.dataCollectionInvoice.GetColumnByName("DISCOUNT").ToString());
                        CashStorerecord.SetColumnByName("TAX", ViewModel.dataCollectionInvoice.GetColumnByName("TAX").ToString());
                        CashStorerecord.SetColumnByName("STATUS", "OPEN");

                        // For checks, the REFERENCE set above is replaced by the check number from
                        // the reference property.
                        if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                        {
                            CashStorerecord.SetColumnByName("REFERENCE", "CHECK #: " + Application.Current.Properties["reference"].ToString());
                        }


                        CashStorerecord.Save();


                        // Account charges also add an open AR row, charged to BACCT when it is set
                        // and otherwise to the customer's own ACCT. Its DUE carries the charged
                        // amount and its AMTPAID stays 0.00.
                        if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                        {
                            strSelectCommandText = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,[USER],REFERENCE,CREDITS FROM AR " +
                                                         "WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;

                            TableDataAccessSQLServerPage ARsaverecord = new TableDataAccessSQLServerPage("AR", "ID", null);

                            ARsaverecord.LoadDataTableFromSQL(strSelectCommandText);
                            ARsaverecord.AddNewRecord();

                            if (ViewModel.dataCustomerCollection.GetColumnByName("BACCT").ToString() != "")
                            {
                                ARsaverecord.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("BACCT").ToString());
                            }
                            else
                            {
                                ARsaverecord.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
                            }

                            ARsaverecord.SetColumnByName("STORENO", Globals.StoreNo);
                            ARsaverecord.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                            ARsaverecord.SetColumnByName("NAME", ViewModel.dataCustomerCollection.GetColumnByName("NAME").ToString());
                            ARsaverecord.SetColumnByName("ROUTE", ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString());
                            ARsaverecord.SetColumnByName("USER", Globals.UserID);
                            ARsaverecord.SetColumnByName("CLASS", ViewModel.dataCollectionInvoice.GetColumnByName("CLASS").ToString());
                            ARsaverecord.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                            ARsaverecord.SetColumnByName("AMT", ViewModel.dataCollectionInvoice.GetColumnByName("AMT").ToString());
                            ARsaverecord.SetColumnByName("AMTPAID", "0.00");
                            ARsaverecord.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                            ARsaverecord.SetColumnByName("SLAVE", Globals.Slave);
                            ARsaverecord.SetColumnByName("DISCOUNT", ViewModel.dataCollectionInvoice.GetColumnByName("DISCOUNT").ToString());
                            ARsaverecord.SetColumnByName("TAX", ViewModel.dataCollectionInvoice.GetColumnByName("TAX").ToString());
                            ARsaverecord.SetColumnByName("STATUS", "OPEN");
                            ARsaverecord.SetColumnByName("REFERENCE", ViewModel.dataCollectionInvoice.GetColumnByName("NAME").ToString());
                            ARsaverecord.SetColumnByName("CREDITS", "0");
                            if (ViewModel.dataCustomerCollection.GetColumnDoubleByName("AROFF") != 0)
                            {
                                // Recomputes the AROFF-discounted amount. With no AROFF, DUE uses
                                // amountpaid as set for the CASHBOX row: AMT minus the earlier
                                // payments.
                                amountpaid = ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") - amtdueonly;
                                double discountpercent = ViewModel.dataCustomerCollection.GetColumnDoubleByName("AROFF");
                                amountpaid -= (amountpaid * (discountpercent / 100));

                                ARsaverecord.SetColumnByName("REFERENCE", "AR % OFF " + ViewModel.dataCustomerCollection.GetColumnByName("AROFF") + "%");
                            }

                            ARsaverecord.SetColumnByName("DUE", amountpaid.ToString("F2"));
                            

                            ARsaverecord.Save();
                        }
                    }
                }

                //Update Customer with YTD and Spent

                int intTmp = ViewModel.dataCustomerCollection.GetColumnIntegerByName("YTDTICKETS");
                // Customer counters grow by the number of selected tickets, and SPENT and YTDTOTAL
                // grow by totalpayment, the amount paid or charged in this pickup. The customer is
                // saved before loyalty is applied.
                ViewModel.dataCustomerCollection.SetColumnByName("YTDTICKETS", (intTmp + quantitypaid).ToString());

                intTmp = ViewModel.dataCustomerCollection.GetColumnIntegerByName("TICKETS");
                ViewModel.dataCustomerCollection.SetColumnByName("TICKETS", (intTmp + quantitypaid).ToString());
               
                double dTmp = ViewModel.dataCustomerCollection.GetColumnDoubleByName("SPENT");
                ViewModel.dataCustomerCollection.SetColumnByName("SPENT", (dTmp + totalpayment).ToString("F2"));

                dTmp = ViewModel.dataCustomerCollection.GetColumnDoubleByName("YTDTOTAL");
                ViewModel.dataCustomerCollection.SetColumnByName("YTDTOTAL", (dTmp + totalpayment).ToString("F2"));

                ViewModel.dataCustomerCollection.Save();
            
                //UPDATE LOYALTY HERE SINCE IT HAS BEEN PAID

                if (Globals.LOYALTY == true && ViewModel.dataCustomerCollection.GetColumnBooleanByName("LOYALTY") == true)
                {
                    // Loyalty runs only when it is on both globally and for this customer. By
                    // tickets, the customer's LOYALTYLEVEL counter plus the tickets picked up
                    // earns one REWARD per full Globals.LOYALTYLEVEL, and the remainder is kept.
                    // Example: threshold 10, counter 8 and 5 tickets give 13, one reward and a
                    // counter of 3; 25 tickets give 33, three rewards and a counter of 3.
                    if (Globals.BYTICKETS == true)
                    {
                        double dTmpLoyalty = quantitypaid + ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYLEVEL");
                        if (dTmpLoyalty >= int.Parse(Globals.LOYALTYLEVEL.ToString()))
                        {
                            // Each pass credits REWARD to LOYALTYDOLLARS, stores the reduced
                            // counter and saves, so the customer record is saved once per reward
                            // earned. quantitypaid is reduced too, after the customer totals were
                            // already saved.
                            while ((dTmpLoyalty >= int.Parse(Globals.LOYALTYLEVEL.ToString())))
                            {
                                ViewModel.dataCustomerCollection.SetColumnDoubleByNameAdd("LOYALTYDOLLARS", Globals.REWARD);
                                dTmpLoyalty = dTmpLoyalty - int.Parse(Globals.LOYALTYLEVEL.ToString());
                                ViewModel.dataCustomerCollection.SetColumnDoubleByName("LOYALTYLEVEL", dTmpLoyalty);
                                ViewModel.dataCustomerCollection.Save();
                                dReward = dReward + Globals.REWARD;
                                blnLoyalty = true;
                                quantitypaid = quantitypaid - int.Parse(Globals.LOYALTYLEVEL.ToString("F0"));
                            }
                        }
                        else
                        {
                            // Below the threshold, the tickets are simply added to the counter.
                            ViewModel.dataCustomerCollection.SetColumnDoubleByNameAdd("LOYALTYLEVEL", quantitypaid);
                            ViewModel.dataCustomerCollection.Save();
                        }

                    }
                    else if (Globals.BYDOLLARS == true)
                    {
                        // By dollars works the same way using totalpayment. Example: threshold
                        // 100, counter 70 and 45 paid give 115, one reward and a counter of 15.
                        double dTmpLoyalty = totalpayment + ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYLEVEL");
                        if (dTmpLoyalty >= int.Parse(Globals.LOYALTYLEVEL.ToString()))
                        {
                            while ((dTmpLoyalty >= int.Parse(Globals.LOYALTYLEVEL.ToString())))
                            {
                                ViewModel.dataCustomerCollection.SetColumnDoubleByNameAdd("LOYALTYDOLLARS", Globals.REWARD);
                                dTmpLoyalty = dTmpLoyalty - int.Parse(Globals.LOYALTYLEVEL.ToString());
                                ViewModel.dataCustomerCollection.SetColumnDoubleByName("LOYALTYLEVEL", dTmpLoyalty);
                                ViewModel.dataCustomerCollection.Save();
                                dReward = dReward + Globals.REWARD;
                                blnLoyalty = true;
                                totalpayment = totalpayment - Globals.LOYALTYLEVEL;
                            }
                        }
                        else
                        {
                            ViewModel.dataCustomerCollection.SetColumnDoubleByNameAdd("LOYALTYLEVEL", totalpayment);
                            ViewModel.dataCustomerCollection.Save();
                        }

                    }
                }


                // Reloads the customer and the ALL invoice list so the saved statuses and balances
                // show before leaving.
                OpenData();
                dgCustomerOrders.ItemsSource = ViewModel.dataCollectionInvoice.dt.DefaultView;


            }


            // Reports the summed rewards. blnLoyalty and dReward keep their initial false and 0
            // when the payment block did not run.
            if (blnLoyalty == true)
            {
                Utility.ShowMessage("Congrats! Customer just recieved Loyalty Dollars of " + dReward.ToString());
            }

            //clear properites for next customer on balanced screen
            Application.Current.Properties["tendered"] = "";
            // These properties are cleared whether or not the payment went through, so the next
            // customer's payment starts without them.
            Application.Current.Properties["paymenttype"] = "";
            Application.Current.Properties["closetype"] = "";
            Application.Current.Properties["cashdate"] = "";
            Application.Current.Properties["reference"] = "";


            // Refreshes the shared invoice collection before returning to the Dashboard.
            ViewModel.dataCollectionInvoice.RefreshTable();
            ViewModel.OnCardClick("Dashboard");
        }

        /// <summary>
        /// Toggles the SELECTED flag of the clicked invoice, found by its ORDERNO, then rebinds the
        /// grid and recomputes the totals. The flag is compared as lower-case text, so True and
        /// true both count as selected.
        /// </summary>
        private void ButtonSelected(object sender, RoutedEventArgs e)
        {
            if (dgCustomerOrders.Columns.Count > 0 && dgCustomerOrders.SelectedCells.Count > 0)
            {
                DataGridCellInfo cell = dgCustomerOrders.SelectedCells[0];

                if (cell.IsValid)
                {
                    var ordernumber = ((System.Data.DataRowView)(cell.Item)).Row.ItemArray[2].ToString();

                    string strSelected = ViewModel.dataCollectionInvoice.GetColumnByNameWithFilter("SELECTED", "ORDERNO", ordernumber);

                    if (strSelected.ToLower() == "true")
                    {
                        ViewModel.dataCollectionInvoice.SetColumnByName("SELECTED", "False", "ORDERNO", ordernumber, true);
                    }
                    else
                    {
                        ViewModel.dataCollectionInvoice.SetColumnByName("SELECTED", "True", "ORDERNO", ordernumber, true);
                    }

                    dgCustomerOrders.ItemsSource = ViewModel.dataCollectionInvoice.dt.DefaultView;

                    UpdateTotals();
                }

            }

        }

        private void ButtonEditTicket(object sender, RoutedEventArgs e)
        {
            // Hands the last clicked invoice to the Ticket page through application properties. If
            // no row was clicked yet, all three are empty strings.
            Application.Current.Properties["invoice_id"] = sid;
            Application.Current.Properties["customer_acct"] = sacct;
            Application.Current.Properties["orderno"] = sorderno;

            ViewModel.OnCardClick("Ticket");
        }

        private void PickupListClick(object sender, RoutedEventArgs e)
        {
            Utility.PrintCustomerReport("CustomerTicketListing.xml", ViewModel.dataCustomerCollection.GetColumnByName("ACCT"));
        }

        private void MakeAccountPayment(object sender, RoutedEventArgs e)
        {
            
            // Only customers with ACCOUNT set can open the account payment page; their ACCT is
            // passed through the customer_acct property.
            if (ViewModel.dataCustomerCollection.GetColumnBooleanByName("ACCOUNT"))
            {
                Application.Current.Properties["customer_acct"] = ViewModel.dataCustomerCollection.GetColumnByName("ACCT");

                if (Application.Current.Properties["customer_acct"] != "" && Application.Current.Properties["customer_acct"] != null)
                {
                    ViewModel.OnCardClick("AccountEdit");
                }
            }
            else
            {
                Utility.ShowMessage("This Customer is not An Account Customer");
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            string strSelectCommandText;

            strSelectCommandText = buildOrdersSQL("I");
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSelectCommandText);

            UpdateTotals(0);

            PickupButton.IsEnabled = true;
            dgCustomerOrders.ItemsSource = ViewModel.dataCollectionInvoice.dt.DefaultView;



        }


        private void ButtonReady(object sender, RoutedEventArgs e)
        {
            string strSelectCommandText;

            // Shows only status R tickets. Since SELECTED is true for R, all of them start
            // selected.
            strSelectCommandText = buildOrdersSQL("R");
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSelectCommandText);
            PickupButton.IsEnabled = true;
            UpdateTotals(0);
            dgCustomerOrders.ItemsSource = ViewModel.dataCollectionInvoice.dt.DefaultView;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The 30-day view includes tickets of any status, so Pickup is disabled while it is
            // shown.
            PickupButton.IsEnabled = false;
            string strSelectCommandText;

            strSelectCommandText = buildOrdersSQL("30");
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(strSelectCommandText);

            UpdateTotals(0);

            dgCustomerOrders.ItemsSource = ViewModel.dataCollectionInvoice.dt.DefaultView;
        }

        private void Couponbutton(object sender, RoutedEventArgs e)
        {
            Utility.ShowMessage("To Apply coupon, Edit the Ticket and Add the Coupon in the Print Window");
        }


        private void ButtonUnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Clears SELECTED on every loaded row directly in the DataTable, then refreshes the
            // grid items and recomputes the totals.
            foreach (System.Data.DataRow myrow in ViewModel.dataCollectionInvoice.dt.Rows)
            {
                myrow["SELECTED"] = false;

            }

            dgCustomerOrders.Items.Refresh();

            UpdateTotals(0);
        }

        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            // Selects every loaded row, so Pickup then processes all tickets in the current view.
            foreach (System.Data.DataRow myrow in ViewModel.dataCollectionInvoice.dt.Rows)
            {
                myrow["SELECTED"] = true;

            }

            dgCustomerOrders.Items.Refresh();

            UpdateTotals(0);
        }
    }


}
