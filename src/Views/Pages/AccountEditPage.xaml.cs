/*
 * Shows one customer's accounts-receivable (AR) ledger for the current store and records charges
 * and payments against it. The constructor loads empty AR and CASHBOX tables, which later receive
 * new rows. OpenData then loads the customer whose ID is in
 * Application.Current.Properties["customer_id"] and fills the grid with that account's AR rows
 * from the last 30 days. Payment handlers read what PaymentWindow, or the card code, leaves in
 * Application.Current.Properties (tendered, paymenttype, reference, closetype). They either spread
 * the amount over unpaid tickets or save one credit row, then add a linked CASHBOX row. Filter
 * buttons reload the grid, and every change ends with UpdateTotals recomputing the balance shown
 * in totaldue.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;
using MessageBoxResult = System.Windows.MessageBoxResult;


namespace Wpf.Ui.Gallery.Views.Pages
{
    public partial class AccountEditPage : Page, INavigableView<DashboardViewModel>
    {

        /// <summary>
        /// Holds the single CUSTOMER row loaded by OpenData and serves as the page's DataContext.
        /// Every query and every new AR or CASHBOX row takes ACCT, NAME, ROUTE or CCARD from it, so
        /// handlers that read it need OpenData to have found a customer_id.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Created anew on each UpdateTotals call to hold the summed balance. The Edit and Pay
        /// handlers also run their UPDATE statements through it, so they rely on UpdateTotals
        /// having run at least once; buildGrid does that from OpenData.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionTotals; 
        /// <summary>
        /// Backs the dgCustomerOrders grid and is created in OpenData. The filter buttons,
        /// buildGrid and the ticket-by-ticket payment loop each load their own query into it, so
        /// which rows it holds depends on which of them ran last.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionOrders;

        /// <summary>
        /// Receives the one CASHBOX row that each accepted payment adds; it starts as the table the
        /// constructor loads with the ID = -1 filter.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCashBox;
        /// <summary>
        /// Receives new AR rows: invoice charges, single credits and leftover credits. Like the
        /// cash box table, it starts from the constructor's ID = -1 query.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionAR;

        Utility utility;

        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// Subtracted from the main window's height to size dgCustomerOrders. For example, a
        /// 900-high window gives the grid 500. A window of 500 or less leaves the grid at its XAML
        /// height, because the difference must be more than 100.
        /// </summary>
        public int gridheight = 400;
        public AccountEditPage(DashboardViewModel viewModel)
        {
            // Records this page as the current one in the shared Globals state before anything
            // else runs.
            Globals.currentwindow = "AccountEditPage";
            Background = Globals.PageBackgroundBrush;
            // InitializeComponent creates the named XAML elements, so dgCustomerOrders can only be
            // sized after this call.
            InitializeComponent();


            // Keeps the grid height tied to the main window whenever the page is resized, using
            // the same rule as the constructor.
            SizeChanged += OnWindowSizeChanged;
            ViewModel = viewModel;

            // Resizes only when more than 100 units would remain, so the Math.Max guard against a
            // negative height never takes effect here.
            if (Application.Current.MainWindow.Height - gridheight > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - gridheight);
            }

            string strQuery;

            // On a new page both fields are still null, so both tables are always loaded here. The
            // ID = -1 filter loads the AR column layout listed here, including [USER] and CREDITS,
            // which the payment and invoice code later fill through AddNewRecord and
            // SetColumnByName.
            if (dataCollectionAR == null)
            {
                strQuery = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH, DUE,STATUS,[USER],REFERENCE,CREDITS FROM AR WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID", null);
                dataCollectionAR.LoadDataTableFromSQL(strQuery);
            }
            if (dataCollectionCashBox == null)
            {
                // The CASHBOX column list uses USERID rather than [USER] and has no CREDITS, which
                // matches the columns that the cash box sections set.
                dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);
                strQuery = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE FROM CASHBOX WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                dataCollectionCashBox.LoadDataTableFromSQL(strQuery);
            }

            // Loads the customer and the first grid view; the constructor is the only caller here.
            OpenData();

        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Application.Current.MainWindow.Height - gridheight > 100)
            {
                dgCustomerOrders.Height = Math.Max(0, Application.Current.MainWindow.Height - gridheight);
            }
        }

        /// <summary>
        /// Does nothing when customer_id is absent. In that case dataCollection and
        /// dataCollectionOrders stay null, and every button that reads them needs a customer to
        /// have been chosen first.
        /// </summary>
        public void OpenData()
        {
            if (Application.Current.Properties["customer_id"] != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", this);

                // The customer ID is escaped with SqlEscape and quoted, and COALESCE turns a null
                // ACCOUNT into 0, so the field always shows a number.
                string strQuery = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, GUID,ISACTIVE,COALESCE(ACCOUNT,0) ACCOUNT,YTDTICKETS,YTDTOTAL,SPENT,TICKETS,CASH,CCARD,EXPDATE,LOYALTYDOLLARS,DEPOSIT,ROUTE FROM CUSTOMER WHERE ID = '" + SqlEscape(Application.Current.Properties["customer_id"]?.ToString()) + "' and store = " + Globals.StoreNo;
                dataCollection.LoadDataTableFromSQL(strQuery);

                // Binding the DataContext to the DataTable lets the XAML bindings show the
                // customer fields from this row.
                DataContext = dataCollection.dt;


                // Created empty here; buildGrid loads its first query just below.
                dataCollectionOrders = new TableDataAccessSQLServerPage("AR", "ID", this);

                //Now Load the Orders
                string tstate = "ALL";

                // In buildGrid, ALL means every status, still limited to rows dated within the
                // last 30 days.
                buildGrid(tstate);
            }
        }

        /// <summary>
        /// Reads the row of the first selected cell and takes column 0, which is ID in every grid
        /// query on this page, then stores it as account_id. Edit and Pay use account_id as the AR
        /// ID in their UPDATE statements. SetCurrentRow receives the same ID, and Delete and Edit
        /// then read ID, AMTPAID and DUE from dataCollectionOrders.
        /// </summary>
        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // With no columns, nothing has been bound to the grid yet, so there is no row to read.
            if (dgCustomerOrders.Columns.Count > 0)
            {
                // default(DataGridCellInfo) is not valid, so an empty selection goes to the else
                // branch and clears account_id.
                DataGridCellInfo cell_info = dgCustomerOrders.SelectedCells.Count > 0 ? dgCustomerOrders.SelectedCells[0] : default(DataGridCellInfo);

                if (cell_info.IsValid)
                {
                    // Get the cell value.
                    string strItemID =  ((System.Data.DataRowView)(cell_info.Item)).Row.ItemArray[0].ToString() ;

                    Application.Current.Properties["account_id"] = strItemID;
                    dataCollectionOrders.SetCurrentRow(strItemID.ToString());
                }
                else
                {
                    // Edit checks for this empty value and refuses to edit.
                    Application.Current.Properties["account_id"] = "";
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
        /// Records a cash or check payment. PaymentWindow opens with the balance from totaldue and
        /// leaves its results in Application.Current.Properties. After the user confirms the AR
        /// mode that Globals.ApplyPayment selects, the amount is either spread over unpaid tickets
        /// or saved as one credit row. One CASHBOX row is then added, and the grid and balance are
        /// reloaded.
        /// </summary>
        private void Button_Click_Payment(object sender, RoutedEventArgs e)
        {
            // Cleared first, so a reference left from an earlier payment cannot be copied into
            // these rows unless the window sets a new one.
            Application.Current.Properties["reference"] = "";

            PaymentWindow window = new PaymentWindow();
            window.Owner = null;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.dataCollectionCustomer = dataCollection;
            // totaldue holds the text written by UpdateTotals, for example 125.50. double.Parse
            // throws if the text is not a number.
            window.dTotal = double.Parse(totaldue.Text);
            window.NoShowChange = true; //dont show the change window 
            window.ShowDialog();

            // PaymentWindow sets closetype; cancel leaves before any row is written.
            if (Application.Current.Properties["closetype"] == "cancel")
            {
                window.Close();
                return;
            }

            // Globals.ApplyPayment selects the mode: true spreads the payment over individual
            // tickets, and false writes one credit row.
            bool CloseAcountWhenPaid = false;
            CloseAcountWhenPaid = Globals.ApplyPayment;
            // arRowSaved starts as true in the single credit mode, because that branch always
            // saves an AR row. In the ticket mode it becomes true only if a leftover credit row is
            // saved.
            bool arRowSaved = !CloseAcountWhenPaid;

            if (CloseAcountWhenPaid)
            {
                {
                    // Answering No closes the window and returns with the database untouched.
                    MessageBoxResult ans = Utility.MessageBoxQuestion("AR Settings will apply payment across each Ticket Individually. Do you want to continue?");

                    if (ans == MessageBoxResult.No)
                    {
                        window.Close();
                        return;
                    }
                }
            }
            else
            {
                {
                    // The same confirmation for the single credit mode; No returns before anything
                    // is saved.
                    MessageBoxResult ans = Utility.MessageBoxQuestion("AR Settings will not apply payment across each Ticket Individually but a single Credit. Do you want to continue?");

                    if (ans == MessageBoxResult.No)
                    {
                        window.Close();
                        return;
                    }
                }
            }

            if (CloseAcountWhenPaid)
            {
                // Loads only tickets with AMT > AMTPAID, newest DATEOUT first, so the payment goes
                // to the most recent unpaid tickets before older ones.
                string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
                strQuery += " from AR ";
                strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' AND AMT > AMTPAID  order by DATEOUT DESC";          
                dataCollectionOrders.LoadDataTableFromSQL(strQuery);

                // Shows the unpaid list in the grid, which is the list the loop below pays.
                dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

                // tendered is the amount taken in the payment window, held as text; it must be
                // present and numeric or this line throws.
                double amttobepaid = double.Parse(Application.Current.Properties["tendered"].ToString());

                // Each unpaid ticket takes as much of the remaining amount as it owes. For
                // example, 100 tendered against tickets owing 60 and 70: the first owes 60 < 100,
                // so it is paid in full and closed, leaving 40. The second owes 70 > 40, so its
                // AMTPAID rises by 40, it stays open, and nothing remains.
                for (int ictr = 0; ictr < dataCollectionOrders.dt.Rows.Count; ictr++)
                {
                    dataCollectionOrders.SetCurrentRecord(ictr);

                    if (amttobepaid>0)
                    {
                        // The ticket owes less than the remainder, so it is paid in full and
                        // closed, and the rest carries to the next ticket.
                        if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") < amttobepaid)
                        {
                            amttobepaid = amttobepaid - (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID"));

                            dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));

                            dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");
                        }
                        else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") == amttobepaid)
                        {
                            // An exact match closes the ticket and uses up the whole payment.
                            dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));
                            amttobepaid = 0;
                            dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");
                        }
                        else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") > amttobepaid)
                        {
                            // The ticket owes more than the remainder, so the remainder is added
                            // to AMTPAID and STATUS is left as it was. The next pass then breaks.
                            dataCollectionOrders.SetColumnByName("AMTPAID", (dataCollectionOrders.GetDoubleColumnByName("AMTPAID") + amttobepaid).ToString("F2"));
                            amttobepaid = 0;
                        }
                        // For checks, REFERENCE is CHECK # followed by the reference from the
                        // window; for other types it is just the uppercased type.
                        if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                        {
                            dataCollectionOrders.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " # " + Application.Current.Properties["reference"].ToString());
                        }
                        else
                        {
                            dataCollectionOrders.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() );
                        }

                        // Each ticket is saved as soon as it changes, before the loop moves to the
                        // next row.
                        dataCollectionOrders.Save();
                       
                    }
                    else //nothing left to apply to the AR - breake;
                    {
                        // Once the remainder reaches 0, the remaining rows are left untouched.
                        break;
                    }
                }

                //If payment amount not taken from current AR then create a record to take
                if  (amttobepaid > 0)
                {
                    // An amount left after every unpaid ticket is paid becomes a new AR credit row
                    // with AMT 0 and AMTPAID equal to the remainder. UpdateTotals subtracts this
                    // from the balance.
                    dataCollectionAR.AddNewRecord();
                    dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                    dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                    // In this path DATEOUT comes from Globals.strAccountDate, which the handler
                    // clears at its end.
                    dataCollectionAR.SetColumnByName("DATEOUT", Globals.strAccountDate);
                    dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                    dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                    dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                    dataCollectionAR.SetColumnByName("AMT", "0.00");
                    dataCollectionAR.SetColumnByName("CREDITS", "0.00");

                    dataCollectionAR.SetColumnByName("AMTPAID", amttobepaid.ToString("F2"));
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

                    // For example, 15 left over after all tickets are closed stores AMTPAID 15.00
                    // and DUE 0.00.
                    dataCollectionAR.SetColumnByName("DUE", "0.00");
                    dataCollectionAR.Save();
                    arRowSaved = true;
                }

            }
            else
            {
                // Single credit mode: the whole tendered amount goes on one new AR row with AMT 0,
                // DUE 0 and STATUS OPEN, and no ticket is changed.
                dataCollectionAR.AddNewRecord();
                dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                dataCollectionAR.SetColumnByName("DATEOUT", Globals.strAccountDate);
                dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                dataCollectionAR.SetColumnByName("AMT", "0.00");
                // Copies the tendered text as it is, without parsing it.
                dataCollectionAR.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
                dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                if (Application.Current.Properties["paymenttype"].ToString().ToLower()== "check")
                {
                    dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " # " + Application.Current.Properties["reference"].ToString());
                }
                else
                {
                    dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() );
                }
                dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                dataCollectionAR.SetColumnByName("DUE", "0.00");
                dataCollectionAR.Save(); 



            }


            // Reads the highest AR ID for this account and store and writes it into the cash box
            // row's ORDERNO. Delete relies on this link to remove the cash box row that goes with
            // an AR row. When no AR row was saved in this call, ORDERNO is 0 and links to no AR
            // row.
            double newid = arRowSaved ? dataCollectionAR.GetDataDoubleExecuteSQL("select TOP 1 ID from AR where storeno = " + Globals.StoreNo + " AND ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT").ToString()) + "' ORDER BY ID DESC") : 0;



            //Add one to the Cashbox
            dataCollectionCashBox.AddNewRecord();
            // Every accepted payment adds exactly one CASHBOX row with the full tendered amount,
            // whichever AR mode was used.
            dataCollectionCashBox.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
            dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
            // The cash box DATEOUT is the current time, while the AR rows above take
            // Globals.strAccountDate.
            dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
            dataCollectionCashBox.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
            dataCollectionCashBox.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
            dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
            dataCollectionCashBox.SetColumnByName("AMT", "0.00");
            dataCollectionCashBox.SetColumnByName("AMTPAID", Application.Current.Properties["tendered"].ToString());
            // PAYMENTTYPE keeps the casing from the payment window here; the AR rows store it
            // uppercased.
            dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString());
            dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
            // The cash box REFERENCE has its own format: CHECK #: followed by the reference, or
            // PAYMENT followed by the reference.
            if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
            {
                dataCollectionCashBox.SetColumnByName("REFERENCE", "CHECK #: " + Application.Current.Properties["reference"].ToString());

            }
            else
            {
                dataCollectionCashBox.SetColumnByName("REFERENCE", "PAYMENT " + Application.Current.Properties["reference"].ToString());
            }
            // F0 writes the ID as a whole number, for example 42 rather than 42.00.
            dataCollectionCashBox.SetColumnByName("ORDERNO", newid.ToString("F0"));
            dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
            dataCollectionCashBox.SetColumnByName("DUE", "0.00");
            dataCollectionCashBox.Save(); 

            // Reloads the grid after the saves. UpdateTotals then recomputes the balance from all
            // of the account's AR rows.
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();


            // Cleared so the next payment or invoice does not pick up this date.
            Globals.strAccountDate = "";
        }
        /// <summary>
        /// Adds a charge to the account. PaymentWindow opens with a zero total and its four payment
        /// buttons hidden, and the charged amount is read from paymentamount. A cancel closetype
        /// stops before any row is saved.
        /// </summary>
        private void Button_Click_Invoice(object sender, RoutedEventArgs e)
        {
            //ADD an amount

            PaymentWindow window = new PaymentWindow();
            window.Owner = null;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.dataCollectionCustomer = dataCollection;
            window.dTotal = 0;
            window.ButtonCash.Visibility = Visibility.Hidden;
            window.ButtonCheck.Visibility = Visibility.Hidden;
            window.ButtonCard.Visibility = Visibility.Hidden;
            window.ButtonNoMoneyDue.Visibility = Visibility.Hidden;
            window.ShowDialog();

            // ?.ToString() compares the text, and also handles a missing closetype.
            if (Application.Current.Properties["closetype"]?.ToString() == "cancel")
            {
                window.Close();
                return;
            }

            //now save a record
            dataCollectionAR.AddNewRecord();
            // The charge row keeps AMT and AMTPAID at 0 and puts the amount only in DUE.
            // UpdateTotals, which computes SUM(DUE) - SUM(AMTPAID), therefore adds it to the
            // balance.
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


            // paymentamount must be set; its text is stored as it is.
            dataCollectionAR.SetColumnByName("DUE", Application.Current.Properties["paymentamount"].ToString());
            dataCollectionAR.SetColumnByName("CREDITS", "0.00");
            dataCollectionAR.Save();

            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();

            // Closes the dialog once the charge row is saved and the balance is updated.
            window.Close();
        }

        /// <summary>
        /// Charges the customer's stored card for the balance. Card processing must be turned on by
        /// Globals.UseCreditCard or by USESTRIPE in the hidden INI file, the customer needs a CCARD
        /// token, and the balance must be above 0. The charge goes through Stripe when USESTRIPE is
        /// true and through GP otherwise. After a success, the AR and cash box rows are written as
        /// in the cash path.
        /// </summary>
        private void Button_Click_CC(object sender, RoutedEventArgs e)
        {

            // The USESTRIPE, StripeKey and CCFee settings are all read from the DEFAULT section of
            // this IniFileHidden.
            IniFileHidden iH = new IniFileHidden("c:\\\\follow2\\cc");
            // Refuses only when both switches are off; either one is enough to continue.
            if (Globals.UseCreditCard == false && iH.GetBooleanValue("DEFAULT", "USESTRIPE", false) == false)
            {
                Utility.ShowAlert("Credit Card Processing is not Enabled. Please enable in Settings. You will want to Automate CC Processing. Call OpenEdge.");
                return;
            }

            // Cleared before the charge. The REFERENCE values written below append whatever this
            // holds afterwards.
            Application.Current.Properties["lastapprovalcode"] = "";

            MessageBoxResult answer;
            answer = Utility.MessageBoxQuestion("Are you sure you want to Charge the Total Due for this Customer to their Credit Card on Files?");
            if (answer == MessageBoxResult.No)
            {
                return;
            }


            // An empty token stops the handler before any charge is attempted.
            if (dataCollection.GetColumnByName("CCARD") == "")
            {
                Utility.ShowAlert("This Customer does not have a Credit Card Token on File! Add the Card in the Customer Edit using the Get Token Button");
                return;
            }
            else
            {
                // The amount to charge starts as the displayed balance.
                double dtobepaid = double.Parse(totaldue.Text);

                // CCFee is a percentage. For example, a fee of 3 on a 100.00 balance gives 100 +
                // 3/100 * 100 = 103.00. That amount replaces the balance only if the user answers
                // Yes.
                double CreditCardFee = iH.GetDoubleValue("DEFAULT", "CCFee", 0);
                if (CreditCardFee > 0)
                {
                    double dtotal = double.Parse(totaldue.Text);
                    dtotal = dtotal + (CreditCardFee/100 * dtotal);
                    MessageBoxResult ans = Utility.MessageBoxQuestion("Add a Credit Card Fee of " + CreditCardFee.ToString() + "%. Total " + dtotal.ToString("F2") + "? ");


                    if (ans == MessageBoxResult.Yes)
                    {
                        dtobepaid = dtotal;
                    }
                }

                // A zero or negative amount is not charged; the CCARD test repeats the one above.
                if (dtobepaid > 0 && dataCollection.GetColumnByName("CCARD") != "")
                {

                    // These properties take the place of what PaymentWindow sets in the cash path,
                    // so the AR and cash box code below reads tendered and paymenttype in the same
                    // way.
                    Application.Current.Properties["paymentamount"] = dtobepaid.ToString("F2");
                    Application.Current.Properties["customer_acct"] = dataCollection.GetColumnByName("ACCT").ToString();
                    Application.Current.Properties["tendered"] = dtobepaid.ToString("F2");
                    Application.Current.Properties["paymenttype"] = "CREDITCARD";
                    Application.Current.Properties["closetype"] = "close";
                    Application.Current.Properties["cashdate"] = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
                    Application.Current.Properties["paymentamount"] = dtobepaid.ToString("F2");

                    bool apaid = false;
                    if (iH.GetBooleanValue("DEFAULT", "USESTRIPE", false) == true)
                    {
                        string strStripeKey = iH.GetValue("DEFAULT", "StripeKey", "");
                        StripeCreditCardProcessor stripeCreditCardProcessor = new StripeCreditCardProcessor(strStripeKey, dataCollection.GetColumnByName("ACCT") + "-" + dataCollection.GetColumnByName("NAME"));
                        // The amount is cast to decimal and charged in usd, and the CCARD column
                        // supplies the customer ID.
                        apaid = stripeCreditCardProcessor.ChargeCustomerByCustomerId(dataCollection.GetColumnByName("CCARD"), (decimal)dtobepaid, "usd");
                    }
                    else
                    {
                        GP gp = new GP();
                        apaid = gp.ProcessTokenPayment("token payment", dataCollection.GetColumnByName("CCARD"));
                    }
                    // AR and cash box rows are written only after the processor reports success.
                    // If the user answers No to the mode question, the card has already been
                    // charged, so the payment is still recorded using the AR settings.
                    if (apaid)
                    {

                        bool CloseAcountWhenPaid = false;
                        CloseAcountWhenPaid = Globals.ApplyPayment;
                        // As in the cash path, arRowSaved starts as true only in the single credit
                        // mode.
                        bool arRowSaved = !CloseAcountWhenPaid;

                        if (CloseAcountWhenPaid)
                        {
                            MessageBoxResult ans = Utility.MessageBoxQuestion("AR Settings will apply payment across each Ticket Individually. Do you want to continue?");

                            if (ans == MessageBoxResult.No)
                            {
                                Utility.ShowAlert("The card has already been charged, so the payment is recorded using the current AR Settings.");
                            }
                        }
                        else
                        {
                            MessageBoxResult ans = Utility.MessageBoxQuestion("AR Settings will not apply payment across each Ticket Individually but a single Credit. Do you want to continue?");

                            if (ans == MessageBoxResult.No)
                            {
                                Utility.ShowAlert("The card has already been charged, so the payment is recorded using the current AR Settings.");
                            }
                        }


                        if (CloseAcountWhenPaid)
                        {
                            // The same ticket-by-ticket spread as the cash path, over unpaid
                            // tickets with the newest first.
                            string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
                            strQuery += " from AR ";
                            strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' AND AMT > AMTPAID  order by DATEOUT DESC";
                            dataCollectionOrders.LoadDataTableFromSQL(strQuery);

                            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

                            double amttobepaid = double.Parse(Application.Current.Properties["tendered"].ToString());

                            for (int ictr = 0; ictr < dataCollectionOrders.dt.Rows.Count; ictr++)
                            {
                                dataCollectionOrders.SetCurrentRecord(ictr);

                                if (amttobepaid > 0)
                                {
                                    if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") < amttobepaid)
                                    {
                                        amttobepaid = amttobepaid - (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID"));

                                        dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));

                                        dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");
                                    }
                                    else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") == amttobepaid)
                                    {
                                        dataCollectionOrders.SetColumnByName("AMTPAID", dataCollectionOrders.GetDoubleColumnByName("AMT").ToString("F2"));
                                        amttobepaid = 0;
                                        dataCollectionOrders.SetColumnByName("STATUS", "CLOSED");
                                    }
                                    else if (dataCollectionOrders.GetDoubleColumnByName("AMT") - dataCollectionOrders.GetDoubleColumnByName("AMTPAID") > amttobepaid)
                                    {
                                        dataCollectionOrders.SetColumnByName("AMTPAID", (dataCollectionOrders.GetDoubleColumnByName("AMTPAID") + amttobepaid).ToString("F2"));
                                        amttobepaid = 0;
                                    }


                                    // REFERENCE is the uppercased type, CREDITCARD here, followed
                                    // by the approval code, with no check case.
                                    dataCollectionOrders.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());
                                    dataCollectionOrders.Save();

                                }
                                else //nothing left to apply to the AR - breake;
                                {
                                    break;
                                }
                            }

                            //If payment amount not taken from current AR then create a record to take
                            if (amttobepaid > 0)
                            {
                                dataCollectionAR.AddNewRecord();
                                dataCollectionAR.SetColumnByName("ACCT", dataCollection.GetColumnByName("ACCT").ToString());
                                dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                                // Unlike the cash path, card rows take DATEOUT from the current
                                // time instead of Globals.strAccountDate.
                                dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                                dataCollectionAR.SetColumnByName("NAME", dataCollection.GetColumnByName("NAME").ToString());
                                dataCollectionAR.SetColumnByName("ROUTE", dataCollection.GetColumnByName("ROUTE").ToString());
                                dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                                dataCollectionAR.SetColumnByName("AMT", "0.00");
                                dataCollectionAR.SetColumnByName("CREDITS", "0.00");

                                dataCollectionAR.SetColumnByName("AMTPAID", amttobepaid.ToString("F2"));
                                dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                                dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                                dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                                dataCollectionAR.SetColumnByName("REFERENCE", Application.Current.Properties["paymenttype"].ToString().ToUpper() + " " + Application.Current.Properties["lastapprovalcode"].ToString());


                                // As in the cash or check path, the leftover credit row keeps
                                // DUE at 0.00.
                                dataCollectionAR.SetColumnByName("DUE", "0.00");
                                dataCollectionAR.Save();
                                arRowSaved = true;
                            }

                        }
                        else
                        {
                            // Single credit mode: one AR row holds the whole charged amount, dated
                            // now.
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

                        // This works the same way as the cash path: the highest AR ID for the
                        // account becomes the cash box ORDERNO, or 0 when no AR row was saved.
                        double newid = arRowSaved ? dataCollectionAR.GetDataDoubleExecuteSQL("select TOP 1 ID from AR where storeno = " + Globals.StoreNo + " AND ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT").ToString()) + "' ORDER BY ID DESC") : 0;





                        //Add one to the Cashbox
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
                        // The cash box REFERENCE is PAYMENT followed by the approval code.
                        dataCollectionCashBox.SetColumnByName("REFERENCE", "PAYMENT " + Application.Current.Properties["lastapprovalcode"].ToString());
                        
                        dataCollectionCashBox.SetColumnByName("ORDERNO", newid.ToString("F0"));
                        dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                        dataCollectionCashBox.SetColumnByName("DUE", "0.00");
                        dataCollectionCashBox.Save(); 

                        dataCollectionOrders.RefreshTable();
                        dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
                        UpdateTotals();


                        // Shown only after the AR rows, the cash box row and the refresh are done.
                        Utility.ShowAlert("Payment successful: ");
                    }
                    else
                    {
                        // On a failed charge, no AR or cash box row is written.
                        Utility.ShowAlert("Payment failed: ");
                    }
                }
                else
                {
                    // Reached when the amount is 0 or less; nothing is charged.
                    Utility.ShowAlert("You can not charge a 0 Balance!");
                }

            }
        }

        /// <summary>
        /// Prints the ARStatement report filtered by this customer's ACCT; the report is chosen by
        /// its file name.
        /// </summary>
        private void Button_Click_PrintStatement(object sender, RoutedEventArgs e)
        {
            //daterange and only OPEN on top
            Utility.PrintDateRangeReportByDateAcct("ARStatement.xml", dataCollection.GetColumnByName("ACCT"), true);
        }
        private void Button_Click_PrintInvoice(object sender, RoutedEventArgs e)
        {
            //daterange and only OPEN on top
            Utility.PrintDateRangeReportByDateAcct("ARInvoice.xml", dataCollection.GetColumnByName("ACCT"), true);
        }
        /// <summary>
        /// Shows every AR row for the account and store with no date limit, newest first. The total
        /// is not recomputed, because UpdateTotals already covers every row whatever the filter.
        /// </summary>
        private void Button_Click_All(object sender, RoutedEventArgs e)
        {
            string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
            strQuery += " from AR ";

            strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "'  order by DATEOUT DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strQuery);

            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }
        /// <summary>
        /// Open tickets include rows whose STATUS is OPEN, null or empty.
        /// </summary>
        private void Button_Click_Open(object sender, RoutedEventArgs e)
        {
            string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
            strQuery += " from AR ";

            strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' AND (STATUS = 'OPEN' or COALESCE(STATUS,'' ) = '')  order by DATEOUT DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strQuery);

            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }
        /// <summary>
        /// Deletes the current AR row and its cash box rows. The payment handlers link the two by
        /// writing the AR ID into CASHBOX.ORDERNO. The ID check skips the cash box delete when no
        /// ID is current (empty) or the ID is 0, so cash box rows saved with ORDERNO 0 are never
        /// removed here.
        /// </summary>
        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {

            string strSelectedID =  dataCollectionOrders.GetColumnByName("ID");

            if (strSelectedID != "" && strSelectedID != "0")
            {
                // The CASHBOX delete runs before DeleteRow removes the AR row.
                dataCollectionOrders.ExecuteNonQuery("DELETE FROM CASHBOX WHERE STORENO = '" + Globals.StoreNo + "' AND ORDERNO = '" + SqlEscape(strSelectedID) + "' ");
            }

            dataCollectionOrders.DeleteRow();

            // Reloads the grid and the balance, which no longer includes the deleted row's DUE and
            // AMTPAID.
            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();
        }

        /// <summary>
        /// Lets the user change AMTPAID and DUE of the selected AR row through QuestionWindow. The
        /// two boxes start with the current row's values. The answers come back in QUESTIONANSWER1
        /// and QUESTIONANSWER2, and an empty answer leaves that field unchanged.
        /// </summary>
        private void Button_Click_Edit(object sender, RoutedEventArgs e)
        {
            QuestionWindow window = new QuestionWindow();
            window.Owner = null;
            window.Label2.Visibility = Visibility.Visible;
            window.tbLabel2.Visibility = Visibility.Visible;
            window.Label1.Visibility = Visibility.Visible;
            window.Label1.Content = "Edit Credit:";
            window.Label2.Content = "Edit Due:";
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.tbLabel1.Text = dataCollectionOrders.GetColumnByName("AMTPAID");
            window.tbLabel2.Text = dataCollectionOrders.GetColumnByName("DUE");
            window.Question.Content = "Edit Current Record";

            window.ShowDialog();
            // account_id is set by the grid selection handler; an empty value means nothing is
            // selected.
            if (Application.Current.Properties["account_id"] != "")
            {
                if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                {
                    // The update runs through dataCollectionTotals, which exists once UpdateTotals
                    // has run. The AR ID comes from account_id.
                    dataCollectionTotals.ExecuteSQL("UPDATE AR SET AMTPAID = '" + SqlEscape(Application.Current.Properties["QUESTIONANSWER1"]?.ToString()) + "' WHERE ID = " + Application.Current.Properties["account_id"]?.ToString());

                    dataCollectionOrders.RefreshTable();
                    dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
                    UpdateTotals();
                }
                if (Application.Current.Properties["QUESTIONANSWER2"] != "")
                {
                    // DUE and AMT both take the new value. For example, entering 80 sets DUE to 80
                    // and AMT to 80.
                    dataCollectionTotals.ExecuteSQL("UPDATE AR SET DUE = '" + SqlEscape(Application.Current.Properties["QUESTIONANSWER2"]?.ToString()) + "' ,  AMT = '" + SqlEscape(Application.Current.Properties["QUESTIONANSWER2"]?.ToString()) + "' WHERE ID = " + Application.Current.Properties["account_id"]?.ToString());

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
        /// Shows only rows whose STATUS is CLOSED, with no date limit, newest first.
        /// </summary>
        private void Button_Click_Closed(object sender, RoutedEventArgs e)
        {
            string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
            strQuery += " from AR ";
            strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' AND STATUS = 'CLOSED'  order by DATEOUT DESC";
            dataCollectionOrders.LoadDataTableFromSQL(strQuery);

            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        /// <summary>
        /// Compares dates only: casting to date drops the time, and the &gt; test leaves out the
        /// day exactly 30 days back. For example, run on the 31st of a month, rows dated the 1st
        /// are left out and rows from the 2nd on are kept.
        /// </summary>
        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID ";
            strQuery += " from AR ";
            strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' and cast(dateout as date) > cast(getdate() - 30 as date)  order by DATEOUT DESC";

            dataCollectionOrders.LoadDataTableFromSQL(strQuery);

            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
        }

        /// <summary>
        /// Loads the grid for a status filter and recomputes the total. ALL means any status. A
        /// comma list such as OPEN,CLOSED becomes status in ('OPEN','CLOSED'), and any other text
        /// is matched as a single status. Every form keeps the 30-day limit.
        /// </summary>
        private void buildGrid(string strStatus)
        {
            string strQuery = "SELECT ID, ORDERNO, NAME, STATUS , ACCT, ROUTE,  FORMAT(DATEOUT, 'MM/dd/yyyy')   AS DATEOUTtext,  AMT,  AMTPAID,DUE, STORENO, REFERENCE,PAYMENTTYPE,CREDITS,GUID,[USER] ";
            strQuery += " from AR ";
            if (strStatus == "ALL")
                strQuery += " where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "'  and cast(dateout as date) > cast(getdate() - 30 as date)  order by DATEOUT DESC";
            else if (strStatus.Contains(","))
            {
                // Each part is escaped and quoted; only the first part has no leading comma.
                string[] ssplit = strStatus.Split(',');
                strStatus = "";
                foreach (string s1 in ssplit)
                {
                    if (strStatus == "")
                        strStatus = strStatus + "'" + SqlEscape(s1) + "'";
                    else
                        strStatus = strStatus + ",'" + SqlEscape(s1) + "'";
                }
                strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' and status  in (" + strStatus + ")  and cast(dateout as date) > cast(getdate() - 30 as date)  order by DATEIN DESC";
            }
            else
                strQuery += "where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' AND STORENO = '" + Globals.StoreNo + "' and status  = '" + SqlEscape(strStatus) + "'  and cast(dateout as date) > cast(getdate() - 30 as date)  order by DATEIN DESC";
            // Replaces the grid's table with the filtered rows before the total is recomputed.
            dataCollectionOrders.LoadDataTableFromSQL(strQuery);

            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;

            UpdateTotals();
        }

        /// <summary>
        /// Balance = SUM(DUE) - SUM(AMTPAID) over every AR row for the account and store, whatever
        /// the grid is showing. For example, a charge row with DUE 200 and a credit row with
        /// AMTPAID 150 give 50.00. Each call builds a new dataCollectionTotals, which the Edit and
        /// Pay handlers reuse for their UPDATE statements.
        /// </summary>
        private void UpdateTotals()
        {
            //Now talk about AR
            dataCollectionTotals = new TableDataAccessSQLServerPage("AR", "ID", this);

            string strQuery = "SELECT SUM(DUE) AS DUE, SUM(AMTPAID) AS AMTPAID FROM AR where ACCT = '" + SqlEscape(dataCollection.GetColumnByName("ACCT")) + "' and storeno = " + Globals.StoreNo;

            dataCollectionTotals.LoadDataTableFromSQL(strQuery);
            double amtpaid = dataCollectionTotals.GetDoubleColumnByName("AMTPAID");

            // F2 gives two decimals; the payment and card handlers parse this text back as the
            // balance.
            totaldue.Text = (dataCollectionTotals.GetDoubleColumnByName("DUE") - amtpaid).ToString("F2");



        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; a null value
        /// stays null.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        private void Button_Click_CustomerListing(object sender, RoutedEventArgs e)
        {
            // Unlike the other print buttons, this one passes no customer ACCT.
            Utility.PrintDateRangeReportByDateOut("ARCustomerListingReport.xml", false, false);
        }

       

        private void Button_Click_Reports(object sender, RoutedEventArgs e)
        {
            // Hands the ReportAccount key to the view model's OnCardClick.
            ViewModel.OnCardClick("ReportAccount");
        }
        /// <summary>
        /// Marks the selected AR row as paid in one UPDATE: DUE becomes 0, STATUS becomes CLOSED
        /// and AMTPAID becomes AMT. No cash box row is written. For example, a ticket with AMT 45
        /// ends with AMTPAID 45.
        /// </summary>
        private void Button_Click_Pay(object sender, RoutedEventArgs e)
        {

            MessageBoxResult answer;
            answer = Utility.MessageBoxQuestion("Are you sure you want to Pay the Selected Ticket?");
            if (answer == MessageBoxResult.No)
            {
                return;
            }

            // The row is chosen by account_id from the grid selection, and the statement runs
            // through dataCollectionTotals.
            dataCollectionTotals.ExecuteSQL("UPDATE AR SET DUE = 0, STATUS = 'CLOSED', AMTPAID = AMT WHERE ID = " + Application.Current.Properties["account_id"]?.ToString());

            dataCollectionOrders.RefreshTable();
            dgCustomerOrders.ItemsSource = dataCollectionOrders.dt.DefaultView;
            UpdateTotals();
        }

        /// <summary>
        /// Prints the ARInvoicePreDHotel report for this customer's ACCT with true as the last
        /// argument.
        /// </summary>
        private void Button_Click_PrintDInvoice(object sender, RoutedEventArgs e)
        {
            //daterange and only OPEN on top
            Utility.PrintDateRangeReportByDateAcct("ARInvoicePreDHotel.xml", dataCollection.GetColumnByName("ACCT"), true);
        }
        /// <summary>
        /// Prints the daily form of the same invoice, passing false as the last argument where the
        /// other invoice prints pass true.
        /// </summary>
        private void Button_Click_PrintDailyInvoice(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeReportByDateAcct("ARInvoicePreDHotelDaily.xml", dataCollection.GetColumnByName("ACCT"), false);
        }
    }
}
