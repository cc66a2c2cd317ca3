/*
 * Finishes an invoice in a ticket window. The opener hands over shared data-access objects for the
 * invoice, its order lines, the classes, the customer and, optionally, the cash box and
 * receivables, and every handler edits rows through them. Window_Loaded settles the pickup date,
 * applies any customer discount, offers the customer's deposit and loads coupon lists whose
 * selection handlers rebuild COUPONAMOUNT, AMT and DUE. The print handlers pick a ticket layout
 * and print it, then write tag files of printer control characters with one tag per VALLINE unit
 * and run a batch file. The prepayment and deposit handlers trade values with dialogs through
 * Application.Current.Properties and add cash box and receivable rows, storing amounts as text
 * with two decimals.
 */
using Wpf.Ui.Gallery.Services.Contracts;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Wpf.Ui;
using static Wpf.Ui.Gallery.Globals;
using System.Printing;
using System.Windows.Media.TextFormatting;
using Wpf.Ui.Gallery.Views.Pages;

namespace Wpf.Ui.Gallery.Views.Windows
{
    /// <summary>
    /// Interaction logic for TicketPrint.xaml
    /// </summary>
    public partial class TicketPrint : Wpf.Ui.Controls.FluentWindow, IWindow
    {
        /// <summary>
        /// The opener sets this before the window loads. Window_Loaded reads the invoice row
        /// without a null check, and most handlers edit its current row and then call Save.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionInvoice;
        /// <summary>
        /// Order lines of this ticket. The coupon loops and the tag writers move its current row by
        /// index, so after they run the current row is wherever the last loop stopped.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionOrders;
        /// <summary>
        /// Looked up by class CODE for its NOTAGS flag, which decides whether a tag gets its text
        /// line.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionClass;
        /// <summary>
        /// Created in Window_Loaded when the opener leaves it null. ButtonDeposit and
        /// Button_Prepayment add new cash box rows to it.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCashBox;
        /// <summary>
        /// Receivable rows, created the same way as the cash box when null. Only the placed on
        /// account path of Button_Prepayment adds a row here.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionAR;
        /// <summary>
        /// Customer of the ticket. It supplies DISCOUNT, DEPOSIT, the loyalty columns, EMAIL,
        /// TICKETNAME, AROFF and ACCT, and its DEPOSIT and loyalty columns are rewritten and saved
        /// here.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCustomer;
        /// <summary>
        /// Rebuilt on every load from the store's coupons with a nonzero COUPONAMT. Its table backs
        /// CouponDollarsView.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCouponsDollar;
        /// <summary>
        /// Rebuilt on every load from the percent coupons. Window_Loaded also searches it by
        /// COUPONPERCENT for a customer discount.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCouponsPercent;
        /// <summary>
        /// Both views are set as ItemsSource of the two coupon list boxes. The selection handlers
        /// read the selected row's columns by position in the coupon SELECT.
        /// </summary>
        public System.Data.DataView CouponDollarsView { get; set; }
        public System.Data.DataView CouponPercentView { get; set; }
        /// <summary>
        /// Sum of VALLINE over this order's lines, filled at the end of Window_Loaded and printed
        /// in parentheses on every tag. For example, lines with VALLINE 2 and 3 give (5) on all
        /// five tags.
        /// </summary>
        public int totalvalline = 0;


        private Utility utility;
        /// <summary>
        /// Settings reader. Button_Print replaces it before it reads ticket layout names from the
        /// TICKETS section.
        /// </summary>
        private IniFile MyIni = null;



        /// <summary>
        /// InitializeComponent must run first so that named controls such as EnvFeeLabel exist. The
        /// data collections are not set yet at this point, so nothing here touches them.
        /// </summary>
        public TicketPrint()
        {
            InitializeComponent();
            MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
            // The label text comes from a global setting, not from the invoice row.
            EnvFeeLabel.Content = Globals.EnvironmentalLabel;
        }


        /// <summary>
        /// Prints tags without a ticket. With a separate cash drawer, lines are split by class L
        /// into two tag files; otherwise PrintTags writes one file in the chosen layout. No date is
        /// passed, so both writers fall back to the invoice DATEOUT.
        /// </summary>
        private void Button_PrintTag(object sender, RoutedEventArgs e)
        {

            if (Globals.PrintTags == true)
            {
                if (Globals.UseCashdrawerSeperate == true)
                {
                    PrintTagsMultiple2(sender, e);
                }
                else
                {
                    PrintTags(sender, e);
                }
            }
            else
            {
                // Tag printing depends only on Globals.PrintTags. When it is off, the user is told
                // and no file is touched.
                Utility.ShowAlert("Tag Printing is not enabled in Settings.");
            }
                
        }

        /// <summary>
        /// Saves the chosen pickup date, picks a ticket layout and prints it. It then prints tags
        /// and emails the ticket when those are enabled, and closes. If Globals.cancelprint is true
        /// after the print call, tags, email and the close are all skipped.
        /// </summary>
        private void Button_Print(object sender, RoutedEventArgs e)
        {
            // .Value throws when SelectedDate is null; Window_Loaded sets it, but the user can clear
            // the box, and then nothing is printed.
            if (dpDate.SelectedDate == null) return;
            // The date goes to three places: the app-wide dateout property, the invoice DATEOUT
            // column (saved at once), and Globals.OldDateFrom, which the separate-dates tag path
            // below uses.
            Application.Current.Properties["dateout"] = dpDate.SelectedDate.Value.ToString();
            dataCollectionInvoice.SetColumnByName("DATEOUT", dpDate.SelectedDate.Value.ToString());
            dataCollectionInvoice.Save();
            Globals.OldDateFrom = dpDate.SelectedDate.Value.ToString();

            // Layout choice, where the first match wins. Status Q uses the quick ticket; otherwise
            // a hotel customer uses the hotel ticket; otherwise a ROUTE other than empty or 0 uses
            // the delivery ticket. Each default file name is replaced by its TICKETS setting when
            // that setting is not empty. For example, status R, not hotel and ROUTE 3 give the
            // delivery ticket.
            string ticket = Globals.TicketName;
            if (dataCollectionInvoice.GetColumnByName("STATUS") == "Q")
            {
                ticket = "TicketQuick.xml";
                MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
                if (MyIni.GetValue("TICKETS", "TICKETQUICK", "") != "")
                {
                    ticket = MyIni.GetValue("TICKETS", "TICKETQUICK", "");
                }
            }
            else if (dataCollectionCustomer.GetColumnBooleanByName("CLHOTEL") == true)
            {
                ticket = "TicketHotel.xml";
                MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
                if (MyIni.GetValue("TICKETS", "TICKETHOTEL", "") != "")
                {
                    ticket = MyIni.GetValue("TICKETS", "TICKETHOTEL", "");
                }
            }
            else if (dataCollectionInvoice.GetColumnByName("ROUTE") != "" && dataCollectionInvoice.GetColumnByName("ROUTE") != "0")
            {
                ticket = "TicketDelivery.xml";
                MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
                if (MyIni.GetValue("TICKETS", "TICKETDELIVERY", "") != "")
                {
                    ticket = MyIni.GetValue("TICKETS", "TICKETDELIVERY", "");
                }
            }

            //Custom Ticket, should go after Route or Hotel
            if (dataCollectionCustomer.GetColumnByName("TICKETNAME") != "")
            {
                // A non-empty customer TICKETNAME overrides every choice above, including the
                // quick ticket for status Q.
                ticket = dataCollectionCustomer.GetColumnByName("TICKETNAME");
            }

            // Reset before printing so that only a cancel raised during this print call is seen
            // below. Button_Back is one handler that sets it true.
            Globals.cancelprint = false;
            // When the box is checked, tags use the date saved above in OldDateFrom instead of
            // Globals.DateFrom. The flag is global, so it is cleared again on both the cancel path
            // and after the tag step.
            if (cbdontsavedate.IsChecked == true)
            {
                Globals.SeperateTagDates = true;
            }
            
            // Prints the chosen layout for this ORDERNO with two true flags. The email call below
            // passes false, false, then true and the address.
            Utility.PrintDateRangeTicketByDate(ticket, true, true, dataCollectionInvoice.GetColumnByName("ORDERNO"));
            if (Globals.cancelprint == true)
            {
                Globals.SeperateTagDates = false;
                return;
            }
            // Tags are skipped when tag printing is off or the no-tag box is checked. When the
            // date passed is an empty string, PrintTags and PrintTagsMultiple2 fall back to the
            // invoice DATEOUT.
            if (Globals.PrintTags == true && cbNoTag.IsChecked == false)
            {
                if (Globals.SeperateTagDates == true)
                {
                    if (Globals.UseCashdrawerSeperate == true)
                    {
                        PrintTagsMultiple2(sender, e, Globals.OldDateFrom);
                    }
                    else
                    {
                        PrintTags(sender, e, Globals.OldDateFrom);
                    }
                }
                else
                {
                    if (Globals.UseCashdrawerSeperate == true)
                    {
                        PrintTagsMultiple2(sender, e, Globals.DateFrom);
                    }
                    else
                    {
                        PrintTags(sender, e, Globals.DateFrom);
                    }
                }
            }
            Globals.SeperateTagDates = false;

            // Email goes out only when emailing is enabled and the customer has an address. An
            // empty EMAIL skips it without a message.
            if (Globals.EmailTicket == true)
            {
                if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                Utility.PrintDateRangeTicketByDate(ticket, false, false, dataCollectionInvoice.GetColumnByName("ORDERNO"),true,dataCollectionCustomer.GetColumnByName("EMAIL"));
            }

            // Globals.DateFrom is cleared once the tags have used it, so the next print starts
            // without it.
            Globals.DateFrom = "";
            this.Close();
        }


        /// <summary>
        /// Closes without printing and without a Save of its own. Edits that other handlers already
        /// saved stay.
        /// </summary>
        private void Button_PrintPickup(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs the prepayment flow first, then sets STATUS to P, saves, prints the default ticket
        /// and emails it when enabled. Button_Prepayment returns early when AMTPAID is already
        /// above zero or its dialog is cancelled, and this method carries on after either case.
        /// Unlike Button_Print, it always uses Globals.TicketName and prints no tags.
        /// </summary>
        private void Button_DirectSale(object sender, RoutedEventArgs e)
        {
            // Stops before any change when the date box is empty, because the .Value reads below
            // would throw.
            if (dpDate.SelectedDate == null) return;
            Button_Prepayment(sender, e);
            Application.Current.Properties["dateout"] = dpDate.SelectedDate.Value.ToString();
            dataCollectionInvoice.SetColumnByName("DATEOUT", dpDate.SelectedDate.Value.ToString());
            dataCollectionInvoice.SetColumnByName("STATUS", "P");
            dataCollectionInvoice.Save();
            Utility.PrintDateRangeTicketByDate(Globals.TicketName, true, true, dataCollectionInvoice.GetColumnByName("ORDERNO"));

            if (Globals.EmailTicket == true)
            {
                if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                    Utility.PrintDateRangeTicketByDate(Globals.TicketName, false, false, dataCollectionInvoice.GetColumnByName("ORDERNO"), true, dataCollectionCustomer.GetColumnByName("EMAIL"));
            }
            this.Close();
        }

        /// <summary>
        /// Calls Save on the invoice row, so pending column edits are kept, then closes without
        /// printing.
        /// </summary>
        private void Button_SaveClose(object sender, RoutedEventArgs e)
        {
            dataCollectionInvoice.Save();
            this.Close();
        }

        /// <summary>
        /// Closes the same way as Button_PrintPickup. STATUS is not changed and nothing is deleted.
        /// </summary>
        private void Button_Void(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Calls Save on every date change but does not copy the new date into DATEOUT, so it only
        /// stores edits that are already pending. The null check covers calls made while the
        /// invoice collection is still unset.
        /// </summary>
        private void dpDate_Click(object sender, SelectionChangedEventArgs e)
        {
            if (dataCollectionInvoice != null)
            {
                dataCollectionInvoice.Save();
            }
            
        }

        /// <summary>
        /// Removes the coupon and rebuilds AMT as SUBTOTAL + TAX + ENVFEE, then DUE as AMT -
        /// AMTPAID. For example, subtotal 20.00, tax 1.60 and fee 0.50 give AMT 22.10; with 10.00
        /// paid, DUE is 12.10.
        /// </summary>
        private void Button_ClearCoupon(object sender, RoutedEventArgs e)
        {
            dataCollectionInvoice.SetColumnByName("COUPONAMOUNT", "0.00");
            double subtotal = dataCollectionInvoice.GetColumnDoubleByName("SUBTOTAL");
            double tax = dataCollectionInvoice.GetColumnDoubleByName("TAX");
            double fee = dataCollectionInvoice.GetColumnDoubleByName("ENVFEE");
            // AMT is stored as text rounded to two decimals and then read back for DUE, so DUE is
            // built from the rounded value.
            dataCollectionInvoice.SetColumnByName("AMT", (subtotal + tax + fee).ToString("F2"));
            dataCollectionInvoice.Save();
            dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
        }

        /// <summary>
        /// Same rebuild as Button_ClearCoupon, with TAX set to zero: AMT = SUBTOTAL - COUPONAMOUNT
        /// + ENVFEE, for example 20.00 - 2.00 + 0.50 = 18.50. Here DUE is written before Save
        /// instead of after.
        /// </summary>
        private void Button_ClearTax(object sender, RoutedEventArgs e)
        {
            dataCollectionInvoice.SetColumnByName("TAX", "0.00");
            double subtotal = dataCollectionInvoice.GetColumnDoubleByName("SUBTOTAL");
            double coupon = dataCollectionInvoice.GetColumnDoubleByName("COUPONAMOUNT");
            double fee = dataCollectionInvoice.GetColumnDoubleByName("ENVFEE");
            dataCollectionInvoice.SetColumnByName("AMT", (subtotal - coupon + fee).ToString("F2"));
            dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
            dataCollectionInvoice.Save();
        }

        /// <summary>
        /// Sets ENVFEE to zero and rebuilds AMT = SUBTOTAL - COUPONAMOUNT + TAX, for example 20.00
        /// - 2.00 + 1.60 = 19.60. Unlike the other clear handlers it is public, so code outside
        /// this window can call it.
        /// </summary>
        public void Button_ClearFee(object sender, RoutedEventArgs e)
        {
            dataCollectionInvoice.SetColumnByName("ENVFEE", "0.00");
            double subtotal = dataCollectionInvoice.GetColumnDoubleByName("SUBTOTAL");
            double coupon = dataCollectionInvoice.GetColumnDoubleByName("COUPONAMOUNT");
            double tax = dataCollectionInvoice.GetColumnDoubleByName("TAX");
            dataCollectionInvoice.SetColumnByName("AMT", (subtotal - coupon + tax).ToString("F2"));
            dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
            dataCollectionInvoice.Save();
        }



        /// <summary>
        /// Applies the selected fixed-amount coupon. Column 3 of the row is COUPONAMT because of
        /// the column order in the Window_Loaded SELECT; changing that list shifts these indexes.
        /// AMT = SUBTOTAL + TAX + ENVFEE - coupon, for example 30.00 + 2.40 + 0.00 - 5.00 = 27.40.
        /// </summary>
        private void DollarCouponEvent(object sender, SelectionChangedEventArgs e)
        {
            ListBox cb = (ListBox)sender;
            // double.Parse uses the current culture and throws on empty or non-numeric text.
            double thiscoupon = double.Parse(((System.Data.DataRowView)(((System.Windows.Controls.ListBox)sender).SelectedValue)).Row.ItemArray[3].ToString());
            dataCollectionInvoice.SetColumnByName("COUPONAMOUNT", thiscoupon.ToString("F2"));
            double subtotal = dataCollectionInvoice.GetColumnDoubleByName("SUBTOTAL");
            double tax = dataCollectionInvoice.GetColumnDoubleByName("TAX");
            double fee = dataCollectionInvoice.GetColumnDoubleByName("ENVFEE");
            dataCollectionInvoice.SetColumnByName("AMT", (subtotal + tax + fee - thiscoupon).ToString("F2"));
            dataCollectionInvoice.Save();
            dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
        }

        /// <summary>
        /// Applies the selected percent coupon only to order lines whose CLASS appears in the
        /// coupon's CCLASS text, capped by its MAX column. Columns are read by position: 2 is
        /// COUPONPERCENT, 4 is CCLASS and 5 is MAX, following the Window_Loaded SELECT.
        /// </summary>
        private void PercentCouponEvent(object sender, SelectionChangedEventArgs e)
        {
            ListBox cb = (ListBox)sender;
            double thiscoupon = 0.00;
            // The cap stays at 9999 when no row is selected or MAX is null. double.TryParse sets
            // maxcoupon to 0 when the text does not parse, and below a cap of 0 means no cap, the
            // same as a stored MAX of 0.
            double maxcoupon = 9999;
            var selectedItem = ((System.Windows.Controls.ListBox)sender).SelectedValue as System.Data.DataRowView;
            if (selectedItem != null)
            {
                var item = selectedItem.Row.ItemArray[5];
                if (item != null && item != DBNull.Value)
                {
                    double.TryParse(item.ToString(), out maxcoupon);
                }
            }
            double percentcoupon= double.Parse(((System.Data.DataRowView)(((System.Windows.Controls.ListBox)sender).SelectedValue)).Row.ItemArray[2].ToString());
            string classlist = ((System.Data.DataRowView)(((System.Windows.Controls.ListBox)sender).SelectedValue)).Row.ItemArray[4].ToString();
            double orderamount = 0;
            // CCLASS is tested with string Contains, which is a substring match: a list of DS
            // takes lines of class D, S and DS. The loop moves the order collection's current row
            // and leaves it on the last line.
            for (int i = 0; i < dataCollectionOrders.dt.Rows.Count; i++)
            {
                dataCollectionOrders.CurrentRow = i;
                if (classlist.Contains(dataCollectionOrders.GetColumnByName("CLASS")))
                {
                    orderamount += dataCollectionOrders.GetColumnDoubleByName("AMT");
                }
            }

            // Example: lines D 40.00, S 20.00 and L 10.00 with CCLASS DS and 10 percent give 60.00
            // * 0.10 = 6.00. A MAX of 5 lowers this to 5.00, while a MAX of 0 leaves 6.00.
            thiscoupon = orderamount * (percentcoupon / 100);
            if (thiscoupon > maxcoupon && maxcoupon != 0)
                thiscoupon = maxcoupon;

            dataCollectionInvoice.SetColumnByName("COUPONAMOUNT", thiscoupon.ToString("F2"));
            double subtotal = dataCollectionInvoice.GetColumnDoubleByName("SUBTOTAL");
            double tax = dataCollectionInvoice.GetColumnDoubleByName("TAX");
            double fee = dataCollectionInvoice.GetColumnDoubleByName("ENVFEE");
            dataCollectionInvoice.SetColumnByName("AMT", (subtotal + tax + fee - thiscoupon).ToString("F2"));
            dataCollectionInvoice.Save();
            dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
        }

        /// <summary>
        /// After a Yes, only the invoice DEPOSIT is set to zero. The customer's DEPOSIT, any cash
        /// box deposit row and DUE are left as they are.
        /// </summary>
        private void Button_ClearDeposit(object sender, RoutedEventArgs e)
        {
            MessageBoxResult resultfrompopup = Utility.MessageBoxQuestion("Would you like to clear the Deposit?");
            if (resultfrompopup == MessageBoxResult.Yes)
            {
                dataCollectionInvoice.SetColumnByName("DEPOSIT", "0.00");
                dataCollectionInvoice.Save();
            }
        }

        /// <summary>
        /// Prepares the window from the collections the opener set. It ensures the cash box and
        /// receivable tables exist, loads the coupon lists, settles DATEOUT and the date picker,
        /// applies any customer discount and offers the deposit. It then recomputes DUE, flags
        /// tickets ready for pickup and totals VALLINE for the tags. The discount runs before the
        /// deposit test because it changes AMT, and that test reads AMT - AMTPAID.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            int result;
            string sql;

            if (dataCollectionAR == null)
            {
                // The ID = -1 filter loads the AR column set so that AddNewRecord in
                // Button_Prepayment has the columns it writes. USER is bracketed because it is a
                // reserved word in SQL Server.
                sql = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,[USER],REFERENCE,CREDITS FROM AR WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                dataCollectionAR = new TableDataAccessSQLServerPage("AR", "ID", null);
                dataCollectionAR.LoadDataTableFromSQL(sql);
            }

            if (dataCollectionCashBox == null)
            {
                dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX", "ID", null);
                // Same column-set load for CASHBOX. Its user column is USERID, where AR uses USER.
                sql = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE FROM CASHBOX WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                dataCollectionCashBox.LoadDataTableFromSQL(sql);
            }

            // Dollar coupons are the store's COUPON rows with a nonzero COUPONAMT. Null amounts
            // count as 0 through coalesce and are left out.
            sql = "SELECT ID,COUPON,COUPONPERCENT,COUPONAMT,CCLASS,MAX FROM COUPON WHERE coalesce(COUPONAMT,0) != 0  and STORENO = " + Globals.StoreNo;
            dataCollectionCouponsDollar = new TableDataAccessSQLServerPage("COUPON", "ID", null);
            dataCollectionCouponsDollar.LoadDataTableFromSQL(sql);
            CouponDollarsView = new System.Data.DataView(dataCollectionCouponsDollar.dt);
            listCouponDollar.ItemsSource = CouponDollarsView;

            // Percent coupons need COUPONPERCENT to be both nonzero and not an empty string.
            sql = "SELECT ID,COUPON,COUPONPERCENT,COUPONAMT,CCLASS,MAX FROM COUPON WHERE coalesce(COUPONPERCENT,0) != 0  AND COUPONPERCENT != '' and STORENO = " + Globals.StoreNo;
            dataCollectionCouponsPercent = new TableDataAccessSQLServerPage("COUPON", "ID", null);
            dataCollectionCouponsPercent.LoadDataTableFromSQL(sql);
            CouponPercentView = new System.Data.DataView(dataCollectionCouponsPercent.dt);
            listCouponPercent.ItemsSource = CouponPercentView;

            DateTime now = DateTime.Now;
            // DefaultDaysToPickup must be an integer string, or int.Parse throws. The default date
            // is today plus that many days, keeping the current time of day; the column gets only
            // yyyy-MM-dd.
            DateTime plus5 = now.AddDays(int.Parse(Globals.DefaultDaysToPickup));
            // An empty DATEOUT and one that does not parse are handled alike: the default date is
            // written to the column and shown in the picker.
            if (dataCollectionInvoice.GetColumnByName("DATEOUT") == "")
            {
                dataCollectionInvoice.SetColumnByName("DATEOUT", plus5.ToString("yyyy-MM-dd"));
                dpDate.SelectedDate = plus5;
            }
            else
            {
                string dateout = dataCollectionInvoice.GetColumnByName("DATEOUT");
                DateTime d;

                if (DateTime.TryParse(dateout, out d))
                {
                    dpDate.SelectedDate = d;
                    if (dpDate.SelectedDate != null)
                    {
                        // DisplayDate moves the calendar view to the selected month, so the stored
                        // date is in view when the picker opens.
                        dpDate.DisplayDate = (DateTime)dpDate.SelectedDate;
                    }

                }
                else
                {
                    dataCollectionInvoice.SetColumnByName("DATEOUT", plus5.ToString("yyyy-MM-dd"));
                    dpDate.SelectedDate = plus5;
                }
            }
            // A customer DISCOUNT works as an automatic percent coupon. The CCLASS list comes from
            // the percent coupon found by the discount's text in COUPONPERCENT, and only lines of
            // those classes count. For example, discount 15 with CCLASS D and D lines totalling
            // 80.00 gives a coupon of 12.00.
            if (dataCollectionCustomer.GetDoubleColumnByName("DISCOUNT") > 0)
            {
                double coupon = 0;
                double couponpercent = dataCollectionCustomer.GetDoubleColumnByName("DISCOUNT");

                string classlist = dataCollectionCouponsPercent.GetColumnByName("CCLASS", "COUPONPERCENT", couponpercent.ToString());

                double orderamount = 0;
                for (int i = 0; i < dataCollectionOrders.dt.Rows.Count; i++)
                {
                    dataCollectionOrders.CurrentRow = i;
                    if (classlist.Contains(dataCollectionOrders.GetColumnByName("CLASS")))
                    {
                        orderamount = orderamount + dataCollectionOrders.GetColumnDoubleByName("AMT");
                    }
                }
                coupon = orderamount * (couponpercent / 100);


                // Both the percent and the resulting amount are stored on the invoice before AMT
                // is rebuilt as SUBTOTAL + TAX + ENVFEE - coupon.
                dataCollectionInvoice.SetColumnByName("COUPONPERCENT", couponpercent.ToString());
                dataCollectionInvoice.SetColumnByName("COUPONAMOUNT", coupon.ToString("F2"));
                double subtotal = dataCollectionInvoice.GetColumnDoubleByName("SUBTOTAL");
                double tax = dataCollectionInvoice.GetColumnDoubleByName("TAX");
                double fee = dataCollectionInvoice.GetColumnDoubleByName("ENVFEE");
                dataCollectionInvoice.SetColumnByName("AMT", (subtotal + tax + fee - coupon).ToString("F2"));
                dataCollectionInvoice.Save();
                dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
            }

            // The deposit offer appears only when the customer has a nonzero DEPOSIT and the
            // ticket still has a positive balance. Answering Yes disables both coupon lists, so
            // their handlers cannot rebuild AMT after the deposit has been counted against it.
            if (dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT") != 0 && dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID") > 0)
            {
                bool bALLtoDEPOSIT = false;
                MessageBoxResult resultfrompopup = Utility.MessageBoxQuestion("Customer has a Deposit of " + dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT").ToString("F2") + " on Account. Would you like to apply the Deposit to this Ticket?");
                if (resultfrompopup == MessageBoxResult.Yes)
                {
                    listCouponDollar.IsEnabled = false;
                    listCouponPercent.IsEnabled = false;
                    double toapply = 0;
                    // If the deposit covers the balance, AMTPAID becomes the full AMT and the
                    // balance is taken from the deposit, e.g. AMT 50, already paid 10, deposit 60
                    // gives toapply 40 and leaves the deposit at 20.
                    if (dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT") >= dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID"))
                    {
                        toapply = dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID");
                        dataCollectionInvoice.SetColumnByName("AMTPAID", dataCollectionInvoice.GetColumnDoubleByName("AMT").ToString("F2"));
                    }
                    else if (dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT") < dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID"))
                    {
                        // Partial cover: the whole deposit is added to AMTPAID. For example, AMT
                        // 50, paid 10 and deposit 25 give AMTPAID 35 and DUE 15, and the customer
                        // deposit drops to 0.
                        toapply = dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT");
                        dataCollectionInvoice.SetColumnByName("AMTPAID", (toapply + dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"));
                    }
                    dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
                    dataCollectionInvoice.Save();
                    // The logged text uses the customer DEPOSIT as read before the deduction
                    // below, so it shows the amount on account at this point, not toapply.
                    dataCollectionInvoice.TransactionChanges("Deposit Used $" + dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT").ToString("F2"), dataCollectionCustomer.GetColumnByName("ACCT"), dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");

                    // Deducted only after the invoice has been saved. olddeposit - toapply never
                    // goes below 0, because toapply is at most the deposit in both branches.
                    double olddeposit = dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT");
                    dataCollectionCustomer.SetColumnByName("DEPOSIT", (olddeposit - toapply).ToString("F2"));
                    dataCollectionCustomer.Save();


                }

                else
                    dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
            }
            else if (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID") == 0)
            {
                // A ticket with nothing left to pay also has both coupon lists disabled, so no
                // coupon can be applied to a settled balance.
                dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
                listCouponDollar.IsEnabled = false;
                listCouponPercent.IsEnabled = false;
            }
            else
                dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);

            // Counts this customer's tickets in the store with STATUS R. ACCT passes through
            // EscapeSql, which doubles single quotes. A count above 0 shows the ready-for-pickup
            // banner; 0 clears it.
            sql = "SELECT COUNT(ORDERNO) FROM INVOICE WHERE STORE = " + Globals.StoreNo  + " AND ACCT = '" + EscapeSql(dataCollectionCustomer.GetColumnByName("ACCT")) + "' AND STATUS = 'R'";
            result = dataCollectionInvoice.GetDataExecuteSQL(sql);
            if (result > 0)
            {
                lbComment.Text = "CUSTOMER HAS TICKETS READY TO PICKUP";
            }
            else
            {
                lbComment.Text = "";
            }
            // The sum feeds totalvalline, which is printed in parentheses on each tag. COALESCE
            // makes null VALLINE values count as 0.
            sql = "SELECT SUM(COALESCE(VALLINE,0)) FROM ORDERS WHERE STORE = " + Globals.StoreNo + " AND ORDERNO = '" + dataCollectionInvoice.GetColumnDoubleByName("ORDERNO").ToString() + "'";
            totalvalline = dataCollectionInvoice.GetDataExecuteSQL(sql);
        }

        /// <summary>
        /// Takes a payment up front through PaymentWindow, which reports back through the
        /// Application.Current.Properties keys closetype, paymentamount, paymenttype, reference and
        /// lastapprovalcode. A nonzero amount updates AMTPAID, PAIDTYPE, PAYMENTTYPE and DUE.
        /// Loyalty is then handled and a cash box row is written, plus a receivable row when the
        /// payment is placed on account.
        /// </summary>
        private void Button_Prepayment(object sender, RoutedEventArgs e)
        {
            // Refused when anything is already paid, so existing below is at most 0 when the
            // dialog opens.
            if (dataCollectionInvoice.GetDoubleColumnByName("AMTPAID") > 0)
            {
                Utility.ShowAlert("This Ticket has a Loyalty Credit or Payment Already and cannot be Prepaid. You can make a payment or partial payment on the Pickup module.  Do a Paid no Pickup!");
                return;
            }

           
                // reference and lastapprovalcode are blanked first because the cash box REFERENCE
                // below reads them for check and card payments. A value left over from an earlier
                // payment could otherwise be reused.
                Application.Current.Properties["reference"] = "";
            Application.Current.Properties["lastapprovalcode"] = "";
            PaymentWindow paymentPopup = new PaymentWindow();
            paymentPopup.Owner = null;
            paymentPopup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            paymentPopup.dataCollectionCustomer = dataCollectionCustomer;
            // The dialog is offered the current DUE, not AMT.
            paymentPopup.dTotal = dataCollectionInvoice.GetColumnDoubleByName("DUE");
            double existing = dataCollectionInvoice.GetDoubleColumnByName("AMTPAID") ;
            paymentPopup.ShowDialog();
       
            if (Application.Current.Properties["closetype"] == "cancel")
            {
                return;
            }
            // An empty or zero amount leaves the invoice unchanged, but the loyalty and cash box
            // steps below still run.
            if (Application.Current.Properties["paymentamount"] != "" && double.Parse(Application.Current.Properties["paymentamount"].ToString()) != 0)
            {
                dataCollectionInvoice.SetColumnByName("PAIDDATE", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                // Placed on account replaces AMTPAID with the amount; other types add the amount
                // to what was paid before the dialog. For example, existing 0 and 45.00 entered
                // give AMTPAID 45.00 and, with AMT 45.00, DUE 0.00.
                if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                {
                    dataCollectionInvoice.SetColumnByName("AMTPAID", Application.Current.Properties["paymentamount"].ToString());
                }
                else
                {
                    dataCollectionInvoice.SetColumnByName("AMTPAID", (existing + double.Parse(Application.Current.Properties["paymentamount"].ToString())).ToString("F2"));
                }
                dataCollectionInvoice.SetColumnByName("PAIDTYPE", Application.Current.Properties["paymenttype"].ToString());
                dataCollectionInvoice.SetColumnByName("PAYMENTTYPE", "PREPAID");
                dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetDoubleColumnByName("AMT") - dataCollectionInvoice.GetDoubleColumnByName("AMTPAID")).ToString("F2"));
                dataCollectionInvoice.Save();
            }

            // Loyalty counts dollars paid toward Globals.LOYALTYLEVEL. Reaching it adds
            // Globals.REWARD to LOYALTYDOLLARS and carries the excess forward. For example, with
            // level 100, a stored 80 and a payment of 30, the total of 110 reaches the level, the
            // reward is added and 10 is kept; a payment of 10 would store 90. One payment earns at
            // most one reward, so 250 against 100 stores 150.
            if (Globals.LOYALTY == true)
                if (dataCollectionCustomer.GetColumnBooleanByName("LOYALTY") == true)
                {
                    if (Globals.BYDOLLARS == true)
                    {
                        double tselevel = double.Parse(Application.Current.Properties["paymentamount"].ToString()) + dataCollectionCustomer.GetColumnDoubleByName("LOYALTYLEVEL");
                        if (tselevel >= int.Parse(Globals.LOYALTYLEVEL.ToString()))
                        {
                            double old = dataCollectionCustomer.GetColumnDoubleByName("LOYALTYLEVEL");
                            dataCollectionCustomer.SetColumnDoubleByNameAdd("LOYALTYDOLLARS", Globals.REWARD);
                            dataCollectionCustomer.SetColumnByName("LOYALTYLEVEL", (tselevel - int.Parse(Globals.LOYALTYLEVEL.ToString())).ToString());
                            dataCollectionCustomer.Save();
                            dataCollectionInvoice.TransactionChanges("Loyalty Credit Received $" + Globals.REWARD.ToString("F2"), dataCollectionCustomer.GetColumnByName("ACCT"), dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");

                            Utility.ShowMessage("Congrats! Customer just recieved Loyalty Dollars of " + Globals.REWARD.ToString());
                        }
                        else if (tselevel < int.Parse(Globals.LOYALTYLEVEL.ToString()))
                        {
                            dataCollectionCustomer.SetColumnDoubleByName("LOYALTYLEVEL", tselevel);
                            dataCollectionCustomer.Save();
                        }
                    }
                }



            {
                // A cash box row is written even when the payment amount is zero, which the
                // No Money Due branch below records with nothing paid.
                dataCollectionCashBox.AddNewRecord();
                // The new row's customer and ticket columns come from the current customer and
                // invoice rows. AMT is the ticket AMT, not the amount paid.
                dataCollectionCashBox.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("ACCT").ToString());
                dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                dataCollectionCashBox.SetColumnByName("NAME", dataCollectionCustomer.GetColumnByName("NAME").ToString());
                dataCollectionCashBox.SetColumnByName("ROUTE", dataCollectionCustomer.GetColumnByName("ROUTE").ToString());
                dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                dataCollectionCashBox.SetColumnByName("CLASS", dataCollectionInvoice.GetColumnByName("CLASS").ToString());
                dataCollectionCashBox.SetColumnByName("ORDERNO", dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                // REFERENCE depends on the lowercased payment type: check adds the check number,
                // creditcard adds the approval code, and anything else gets a fixed prepaid text.
                // Placed on account may overwrite it below.
                if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "check")
                {
                    dataCollectionCashBox.SetColumnByName("REFERENCE", "PP CHECK #: " + Application.Current.Properties["reference"].ToString());
                }
                else if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "creditcard")
                {
                    dataCollectionCashBox.SetColumnByName("REFERENCE", "PP Card " + Application.Current.Properties["lastapprovalcode"].ToString());
                }
                else
                {
                    dataCollectionCashBox.SetColumnByName("REFERENCE", "PP Prepaid ");
                }
                dataCollectionCashBox.SetColumnByName("AMT", dataCollectionInvoice.GetColumnByName("AMT").ToString());
                dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                dataCollectionCashBox.SetColumnByName("DISCOUNT", dataCollectionInvoice.GetColumnByName("DISCOUNT").ToString());
                dataCollectionCashBox.SetColumnByName("TAX", dataCollectionInvoice.GetColumnByName("TAX").ToString());
                dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                // Working copy of the payment. Only the placed on account branch discounts it.
                double tselecthispaymentamount = double.Parse(Application.Current.Properties["paymentamount"].ToString());
                if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                {
                    // AROFF is a percentage taken off account charges. For example, 100.00 with
                    // AROFF 10 becomes 90.00, recorded as paid with DUE 0 and a reference naming
                    // the percent.
                    if (dataCollectionCustomer.GetColumnDoubleByName("AROFF") != 0)
                    {
                        double aroff = dataCollectionCustomer.GetColumnDoubleByName("AROFF");
                        tselecthispaymentamount -= tselecthispaymentamount * (aroff / 100);
                        dataCollectionCashBox.SetColumnByName("REFERENCE", "AR % OFF " + dataCollectionCustomer.GetColumnByName("AROFF") + "%");
                    }
                    dataCollectionCashBox.SetColumnByName("DUE", "0.00");
                    dataCollectionCashBox.SetColumnByName("AMTPAID", tselecthispaymentamount.ToString("F2"));



                }
                else if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "no money due")
                {
                    // No money due records nothing paid and a DUE of AMT minus the payment and the
                    // earlier amount. For example, AMT 30 with 0 and 0 gives 30.00.
                    dataCollectionCashBox.SetColumnByName("DUE", (dataCollectionInvoice.GetDoubleColumnByName("AMT") - (tselecthispaymentamount + existing)).ToString("F2"));
                    dataCollectionCashBox.SetColumnByName("AMTPAID", "0.00");
                }
                else
                {
                    // Other types record the payment plus existing as paid. For example, AMT 50,
                    // existing 0 and payment 50 give AMTPAID 50.00 and DUE 0.00.
                    dataCollectionCashBox.SetColumnByName("DUE", (dataCollectionInvoice.GetDoubleColumnByName("AMT") - (tselecthispaymentamount + existing)).ToString("F2"));
                    dataCollectionCashBox.SetColumnByName("AMTPAID", (tselecthispaymentamount + existing).ToString("F2"));
                }
                dataCollectionCashBox.Save();

                // The receivable row for an account charge owes the discounted amount, with
                // AMTPAID starting at 0. The amount is parsed again from the dialog value so that
                // the AROFF discount is applied once, not a second time on top of the cash box
                // figure.
                if (Application.Current.Properties["paymenttype"].ToString().ToLower() == "placed on account")
                {
                    dataCollectionAR.AddNewRecord();
                    dataCollectionAR.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("ACCT").ToString());
                    dataCollectionAR.SetColumnByName("STORENO", Globals.StoreNo);
                    dataCollectionAR.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                    dataCollectionAR.SetColumnByName("NAME", dataCollectionCustomer.GetColumnByName("NAME").ToString());
                    dataCollectionAR.SetColumnByName("ROUTE", dataCollectionCustomer.GetColumnByName("ROUTE").ToString());
                    dataCollectionAR.SetColumnByName("USER", Globals.UserID);
                    dataCollectionAR.SetColumnByName("CLASS", dataCollectionInvoice.GetColumnByName("CLASS").ToString());
                    dataCollectionAR.SetColumnByName("ORDERNO", dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                    dataCollectionAR.SetColumnByName("ORDERNO", dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                    dataCollectionAR.SetColumnByName("AMT", dataCollectionInvoice.GetColumnDoubleByName("AMT").ToString("F2"));
                    tselecthispaymentamount = double.Parse(Application.Current.Properties["paymentamount"].ToString());
                    if (dataCollectionCustomer.GetColumnDoubleByName("AROFF") != 0)
                    {
                        double aroff = dataCollectionCustomer.GetColumnDoubleByName("AROFF");
                        tselecthispaymentamount -= tselecthispaymentamount * (aroff / 100);
                    }
                    dataCollectionAR.SetColumnByName("DUE", tselecthispaymentamount.ToString("F2"));
                    dataCollectionAR.SetColumnByName("AMTPAID", "0.00");
                    dataCollectionAR.SetColumnByName("PAYMENTTYPE", Application.Current.Properties["paymenttype"].ToString().ToUpper());
                    dataCollectionAR.SetColumnByName("SLAVE", Globals.Slave);
                    dataCollectionAR.SetColumnByName("DISCOUNT", dataCollectionInvoice.GetColumnByName("DISCOUNT").ToString());
                    dataCollectionAR.SetColumnByName("TAX", dataCollectionInvoice.GetColumnByName("TAX").ToString());
                    dataCollectionAR.SetColumnByName("STATUS", "OPEN");
                    // Here REFERENCE holds the invoice NAME.
                    dataCollectionAR.SetColumnByName("REFERENCE", dataCollectionInvoice.GetColumnByName("NAME").ToString());
                    dataCollectionAR.SetColumnByName("CREDITS", "0.00");
                    dataCollectionAR.Save();
                }


                // Dialog keys are blanked after use so that a later dialog or handler does not
                // read this payment's type, amount or close type.
                Application.Current.Properties["tendered"] = "";
                Application.Current.Properties["paymenttype"] = "";
                Application.Current.Properties["closetype"] = "";
                Application.Current.Properties["cashdate"] = "";
                Application.Current.Properties["paymentamount"] = "";
            }

        }

        private void Button_Deliver(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Takes a deposit typed into QuestionWindow, adds it to the invoice DEPOSIT and records it
        /// as a cash box row with PAYMENTTYPE DEPOSIT. For example, an existing 5.00 and an answer
        /// of 20 give DEPOSIT 25.00 and a cash box AMT holding the typed text 20.
        /// </summary>
        private void ButtonDeposit(object sender, RoutedEventArgs e)
        {
            QuestionWindow questionWindow = new QuestionWindow();
            questionWindow.Owner = null;
            questionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            questionWindow.Question.Content = "Enter the Deposit Amount:";
            questionWindow.ShowDialog();
            // An empty answer skips everything; any other text must parse as a number.
            if (Application.Current.Properties["QUESTIONANSWER1"].ToString() != "")
            {
                string sDeposit = (double.Parse(Application.Current.Properties["QUESTIONANSWER1"].ToString()) + dataCollectionInvoice.GetColumnDoubleByName("DEPOSIT")).ToString("F2");
                dataCollectionInvoice.SetColumnByName("DEPOSIT", sDeposit);
                dataCollectionInvoice.Save();

                // These rows carry the ticket's ORDERNO and ACCT, so the cleanup in
                // Button_ClearPrepayment deletes them along with the prepayment rows.
                dataCollectionCashBox.AddNewRecord();
                dataCollectionCashBox.SetColumnByName("ACCT", dataCollectionCustomer.GetColumnByName("ACCT").ToString());
                dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                dataCollectionCashBox.SetColumnByName("DATEOUT", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                dataCollectionCashBox.SetColumnByName("NAME", "DEPOSIT");
                dataCollectionCashBox.SetColumnByName("ROUTE", dataCollectionCustomer.GetColumnByName("ROUTE").ToString());
                dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                dataCollectionCashBox.SetColumnByName("CLASS", dataCollectionInvoice.GetColumnByName("CLASS").ToString());
                dataCollectionCashBox.SetColumnByName("ORDERNO", dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                dataCollectionCashBox.SetColumnByName("AMT", Application.Current.Properties["QUESTIONANSWER1"].ToString());
                dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", "DEPOSIT");
                dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                dataCollectionCashBox.Save();
            }

        }

        /// <summary>
        /// Emails the default layout to the customer's EMAIL without printing. Unlike Button_Print,
        /// it does not check the email setting or whether the address is empty.
        /// </summary>
        private void EmailTicket(object sender, RoutedEventArgs e)
        {

            Utility.PrintDateRangeTicketByDate(Globals.TicketName, false, false, dataCollectionInvoice.GetColumnByName("ORDERNO"), true, dataCollectionCustomer.GetColumnByName("EMAIL"));
        }
      

        /// <summary>
        /// Prints the fixed rush layout for this order. The last flag is false where Button_Print
        /// passes true.
        /// </summary>
        private void PrintRush(object sender, RoutedEventArgs e)
        {
            Utility.PrintDateRangeTicketByDate("TicketRush.xml", true, false, dataCollectionInvoice.GetColumnByName("ORDERNO"));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The whole deposit is added to any amount already paid.
            dataCollectionInvoice.SetColumnDoubleByNameAdd("AMTPAID", dataCollectionInvoice.GetColumnDoubleByName("DEPOSIT"));
            // Setting DEPOSIT to zero after the add stops the same money from being counted twice
            // if this is clicked again. For example, AMT 40, paid 10 and deposit 25 give AMTPAID
            // 35 and DUE 5.00; a deposit of 50 would give DUE -20.00. The customer DEPOSIT is not
            // touched.
            dataCollectionInvoice.SetColumnByName("DEPOSIT", "0.00");
            dataCollectionInvoice.SetColumnByName("DUE", (dataCollectionInvoice.GetColumnDoubleByName("AMT") - dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")).ToString("F2"), true);
            dataCollectionInvoice.Save();
        }
        /// <summary>
        /// Writes one tag file for the whole order and runs the tag batch file. Each order line
        /// yields VALLINE tags, and each tag starts with the same run of control characters. Unless
        /// the line's class has NOTAGS set, the tag also carries CLASS, ORDERNO, weekday,
        /// month/day, (totalvalline) and the line STATUS. The layout comes from Globals.TagType, or
        /// from the invoice CLASS when the cash drawer is separate.
        /// </summary>
        private void PrintTags(object sender, RoutedEventArgs e, string dateout = "")
        {

            string file_path = "C:\\FOLLOW2\\TAGSAMPLE.TXT";

            // The old file is removed first, so a run that writes nothing leaves no file behind.
            if (File.Exists(file_path))
            {
                File.Delete(file_path);
            }



            DayOfWeek dayofweek;
            string dayofdate = "";
            // An empty dateout means the invoice DATEOUT is used.
            if (dateout == "")
            {
                dateout = dataCollectionInvoice.GetColumnByName("DATEOUT");
            }
            DateTime newdate;
            // The weekday is the first three letters of its enum name, so Wednesday gives Wed. A
            // date that does not parse leaves it empty.
            if (DateTime.TryParse(dateout, out newdate))
            {
                dayofweek = newdate.DayOfWeek;
                dayofdate = dayofweek.ToString().Substring(0,3);
            }

            string tagType = Globals.TagType;
            // With a separate cash drawer, invoice class L forces layout 0 and every other class
            // forces layout 1, whatever TagType holds.
            if (Globals.UseCashdrawerSeperate == true)
            {
                if (dataCollectionInvoice.GetColumnByName("CLASS") == "L")
                {
                    tagType = "0";
                }
                else
                {
                    tagType = "1";
                }
            }

            // HasTags becomes true if any line with VALLINE above 0 has a class whose NOTAGS flag
            // is false. Lines with VALLINE of 0 or less are never checked. When HasTags stays
            // false, no file is written.
            bool HasTags = false;
            for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
            {
                dataCollectionOrders.SetCurrentRecord(j);
                for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                {
                    dataCollectionOrders.SetCurrentRecord(j);
                    if(dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE",dataCollectionOrders.GetColumnByName("CLASS")) == false)
                    {
                        HasTags = true;
                    }


                }
            }




            // Layout 0: the tag text follows the control prefix directly, and four prefix blocks,
            // each followed by a space, end the file. TagType values other than 0, 1 and 2 match
            // no branch, so no file is written but the batch below still runs.
            if (tagType == "0")
            {
                if (HasTags == true)
                {
                    using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT" ))
                    {
                        for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                        {
                            dataCollectionOrders.SetCurrentRecord(j);

                            for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                            {
                                // The prefix is written before the NOTAGS test, so a NOTAGS line
                                // still produces VALLINE prefixes, just without text.
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('W'); // Font width(0 ~ 1)
                                stream.Write('1');
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('h'); // Font height(0 ~ 1)
                                stream.Write('1');
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('E'); //полужирный шрифт
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                                stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)


                                dataCollectionOrders.SetCurrentRecord(j);
                                if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                                {

                                    DateTime oDate = Convert.ToDateTime(dateout);
                                    string newdate1 = oDate.ToString("M/d");
                                    // For example, class D, order 1234, a Wednesday and
                                    // totalvalline 5 give D1234 Wed, then the month/day, then (5)
                                    // and the line STATUS, with no separator before STATUS. The
                                    // M/d format drops leading zeros.
                                    stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                }
                            }
                        }
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('W'); // Font width(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('h'); // Font height(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('E'); //полужирный шрифт
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                        stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                        stream.Write(" ");





                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('W'); // Font width(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('h'); // Font height(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('E'); //полужирный шрифт
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                        stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                        stream.Write(" ");

                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('W'); // Font width(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('h'); // Font height(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('E'); //полужирный шрифт
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                        stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                        stream.Write(" ");

                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('W'); // Font width(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('h'); // Font height(0 ~ 1)
                        stream.Write('1');
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write('E'); //полужирный шрифт
                        stream.Write(HexToAscii('1', 'b'));
                        stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                        stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                        stream.Write(" ");

                        // Close flushes and releases the file. The loop after it spins until
                        // IsFileReadable can open the file, and the using block's Dispose then has
                        // nothing left to do.
                        stream.Flush();
                        stream.Close();
                        while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE.TXT")) { };
                    }
                }
            }
            else if (tagType == "2")
            {
                // Layout 2 is like layout 0, except that each tag's prefix also ends with the 'J'
                // and (char)8 pair.
                if (HasTags == true)
                {
                    using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT"))
                    {
                        for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                        {
                            dataCollectionOrders.SetCurrentRecord(j);

                            for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                            {
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('W'); // Font width(0 ~ 1)
                                stream.Write('1');
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('h'); // Font height(0 ~ 1)
                                stream.Write('1');
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('E'); //полужирный шрифт
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                                stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                                stream.Write(HexToAscii('1', 'b')); //Skip lines
                                stream.Write('J'); //Skip lines
                                stream.Write((char)8); //Skip lines

                                dataCollectionOrders.SetCurrentRecord(j);
                                if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                                {

                                    DateTime oDate = Convert.ToDateTime(dateout);
                                    string newdate1 = oDate.ToString("M/d");

                                    stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                }
                            }
                        }
                        // Four trailing blocks, each with the 'J' pair and a space.
                        for (int i = 0; i < 4; i++)
                        {
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('W'); // Font width(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('h'); // Font height(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('E'); //полужирный шрифт
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                            stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                            stream.Write(HexToAscii('1', 'b')); //Skip lines
                            stream.Write('J'); //Skip lines
                            stream.Write((char)8); //Skip lines
                            stream.Write(" ");
                        }
                        stream.Flush();
                        stream.Close();
                        while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE.TXT")) { };
                    }
                }
            }
            else if (tagType == "1" && HasTags == true)
            {   // Cash
                // Layout 1: each tag adds a newline and the invoice NAME after its text, and two
                // blocks ending in a space and a newline close the file. A NOTAGS line still
                // writes its prefixes without text.
                using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT"))
                {


                    for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                    {
                        dataCollectionOrders.SetCurrentRecord(j);

                        for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                        {

                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('W'); // Font width(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('h'); // Font height(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('E'); //полужирный шрифт
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                            stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                            if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                            {

                                DateTime oDate = Convert.ToDateTime(dateout);
                                string newdate1 = oDate.ToString("M/d");
                                stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                stream.Write("\n");
                                stream.Write(dataCollectionInvoice.GetColumnByName("NAME"));
                            }

                        }
                    }
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" \n");
                    stream.Write(" ");


                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" \n");
                    stream.Write(" ");


                    stream.Flush();
                    stream.Close();
                    while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE.TXT")) { };
                }
            }


            // Runs after whichever branch, if any, wrote the file.
            Utility.CallBatch("C:\\Follow2\\prttag2.bat");


        }
        /// <summary>
        /// Splits the order by line class for a separate cash drawer. Lines of class L go to the
        /// first tag file and the first batch; every other class goes to the second file and a
        /// second batch. Each side runs its batch only if it has at least one line, after its file
        /// is closed and readable. Here HasTags depends on class rather than NOTAGS, so a side
        /// holding only NOTAGS lines still prints tags that carry just the prefix.
        /// </summary>
        private void PrintTagsMultiple2(object sender, RoutedEventArgs e, string dateout = "")
        {

            string file_path = "C:\\FOLLOW2\\TAGSAMPLE.TXT";

            if (File.Exists(file_path))
            {
                File.Delete(file_path);
            }



            DayOfWeek dayofweek;
            string dayofdate = "";
            if (dateout == "")
            {
                dateout = dataCollectionInvoice.GetColumnByName("DATEOUT");
            }

            DateTime d;
            if (DateTime.TryParse(dateout, out d))
            {
                dayofweek = d.DayOfWeek;
                dayofdate = dayofweek.ToString().Substring(0, 3);
            }

            

            string tagType = Globals.TagType;
           
                
                    // The L file is created even when no L line exists, because the writer opens
                    // before the scan. In that case it is left empty and its batch does not run.
                    using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT"))
                    {
                        bool HasTags = false;
                        dataCollectionOrders.SetCurrentRecord(0);
                        for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                        {
                            dataCollectionOrders.SetCurrentRecord(j);
                            // Only class L lines. Each writes VALLINE tags in the layout 2 style,
                            // with the 'J' and (char)8 pair after the prefix, and four such blocks
                            // close the file.
                            if (dataCollectionOrders.GetColumnByName("CLASS") == "L")
                            {
                                HasTags = true;
                                dataCollectionOrders.SetCurrentRecord(j);

                                for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                                {
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write('W'); // Font width(0 ~ 1)
                                    stream.Write('1');
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write('h'); // Font height(0 ~ 1)
                                    stream.Write('1');
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write('E'); //полужирный шрифт
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                                    stream.Write(HexToAscii('1', 'b')); //Skip lines
                                    stream.Write('J'); //Skip lines
                                    stream.Write((char)8); //Skip lines


                                    dataCollectionOrders.SetCurrentRecord(j);
                                    if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                                    {
                                        DateTime oDate = Convert.ToDateTime(dateout);
                                        string newdate1 = oDate.ToString("M/d");

                                        stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                    }
                                }

                            }
                        }
                        if (HasTags == true)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('W'); // Font width(0 ~ 1)
                                stream.Write('1');
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('h'); // Font height(0 ~ 1)
                                stream.Write('1');
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write('E'); //полужирный шрифт
                                stream.Write(HexToAscii('1', 'b'));
                                stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                                stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                                stream.Write(HexToAscii('1', 'b')); //Skip lines
                                stream.Write('J'); //Skip lines
                                stream.Write((char)8); //Skip lines
                                stream.Write(" ");
                            }

                            stream.Flush();
                            stream.Close();
                            while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE.TXT")) { };

                            // The batch starts inside the using block but after Close, so the file
                            // is complete when it runs.
                            Utility.CallBatch("C:\\Follow2\\prttag2.bat");
                        }
                    }
               
                
            
     
            // The second file is not deleted first; the StreamWriter constructor without an append
            // flag truncates any earlier content.
            using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE2.TXT"))
            {


                bool HasTags = false;
                dataCollectionOrders.SetCurrentRecord(0);
                for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                {
                    dataCollectionOrders.SetCurrentRecord(j);
                    // Every class except L, in the layout 1 style: text, a newline and the invoice
                    // NAME for each tag, then two trailing blocks.
                    if (dataCollectionOrders.GetColumnByName("CLASS") != "L")
                    {
                        HasTags = true;
                        for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                        {

                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('W'); // Font width(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('h'); // Font height(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('E'); //полужирный шрифт
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                            stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                            if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                            {

                                DateTime oDate = Convert.ToDateTime(dateout);
                                string newdate1 = oDate.ToString("M/d");

                                stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                stream.Write("\n");
                                stream.Write(dataCollectionInvoice.GetColumnByName("NAME"));
                            }

                        }
                    }
                }

                if (HasTags == true)
                {
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" \n");
                    stream.Write(" ");


                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" \n");
                    stream.Write(" ");


                    stream.Flush();
                    stream.Close();
                    while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE2.TXT")) { };

                    // The second side uses its own batch file.
                    Utility.CallBatch("C:\\Follow2\\prttag22.bat");
                }
            }

        }
        /// <summary>
        /// Splits lines by class L in the same way as PrintTagsMultiple2, with three differences.
        /// An empty dateout is not replaced before the weekday is computed, so the weekday is then
        /// empty. L tags use the layout 0 prefix. Other classes fall back to today's date.
        /// </summary>
        private void PrintTagsMultiple(object sender, RoutedEventArgs e, string dateout = "")
        {

            string file_path = "C:\\FOLLOW2\\TAGSAMPLE.TXT";

            if (File.Exists(file_path))
            {
                File.Delete(file_path);
            }



            DayOfWeek dayofweek;
            string dayofdate = "";
            DateTime d;
            if (DateTime.TryParse(dateout, out d))
            {
                dayofweek = d.DayOfWeek;
                dayofdate = dayofweek.ToString().Substring(0, 3);
            }

            string tagType = Globals.TagType;
            using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE.TXT"))
                    {
                        bool HasTags = false;
                dataCollectionOrders.SetCurrentRecord(0);
                for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                        {
                    dataCollectionOrders.SetCurrentRecord(j);
                    if (dataCollectionOrders.GetColumnByName("CLASS") == "L")
                            {
                                HasTags = true;
                                dataCollectionOrders.SetCurrentRecord(j);

                                for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                                {
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write('W'); // Font width(0 ~ 1)
                                    stream.Write('1');
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write('h'); // Font height(0 ~ 1)
                                    stream.Write('1');
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write('E'); //полужирный шрифт
                                    stream.Write(HexToAscii('1', 'b'));
                                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)


                                    dataCollectionOrders.SetCurrentRecord(j);
                                    if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                                    {

                                        // L tags here take the date from the invoice DATEOUT
                                        // whatever dateout holds, and put a dash between CLASS and
                                        // ORDERNO.
                                        DateTime oDate = Convert.ToDateTime(dataCollectionInvoice.GetColumnByName("DATEOUT"));
                                        string newdate1 = oDate.ToString("M/d");
                                        stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + "-" + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                    }
                                }

                            }
                        }
                if (HasTags == true)
                {
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" ");

                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                    stream.Write(" ");

                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                    stream.Write(" ");

                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                    stream.Write(" ");


                    stream.Flush();
                            stream.Close();
                            while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE.TXT")) { };

                            Utility.CallBatch("C:\\Follow2\\prttag2.bat");
                        }
                    }



            using (StreamWriter stream = new StreamWriter("C:\\FOLLOW2\\TAGSAMPLE2.TXT"))
            {
                bool HasTags = false;
                dataCollectionOrders.SetCurrentRecord(0);
                for (int j = 0; j < dataCollectionOrders.dt.Rows.Count; j++)
                {
                    dataCollectionOrders.SetCurrentRecord(j);
                    if (dataCollectionOrders.GetColumnByName("CLASS") != "L")
                    {
                        HasTags = true;
                        for (int i = 0; i < dataCollectionOrders.GetColumnIntegerByName("VALLINE"); i++)
                        {

                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('W'); // Font width(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('h'); // Font height(0 ~ 1)
                            stream.Write('1');
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write('E'); //полужирный шрифт
                            stream.Write(HexToAscii('1', 'b'));
                            stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                            stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)

                            if (dataCollectionClass.GetColumnBooleanByName("NOTAGS", "CODE", dataCollectionOrders.GetColumnByName("CLASS")) == false)
                            {
                                // Only this side replaces an empty dateout, with today as
                                // MM/dd/yyyy. The new value stays for the remaining tags.
                                if(dateout == "")
                                {
                                    dateout = DateTime.Now.ToString("MM/dd/yyyy");
                                }
                                DateTime oDate = Convert.ToDateTime(dateout);
                                string newdate1 = oDate.ToString("M/d");

                                stream.Write(dataCollectionOrders.GetColumnByName("CLASS") + dataCollectionInvoice.GetColumnByName("ORDERNO") + " " + dayofdate + " " + newdate1 + "(" + totalvalline.ToString() + ")" + dataCollectionOrders.GetColumnByName("STATUS"));
                                stream.Write("\n");
                                stream.Write(dataCollectionInvoice.GetColumnByName("NAME"));
                            }

                        }
                    }
                }
                if (HasTags == true)
                {
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" \n");
                    stream.Write(" ");


                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('W'); // Font width(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('h'); // Font height(0 ~ 1)
                    stream.Write('1');
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write('E'); //полужирный шрифт
                    stream.Write(HexToAscii('1', 'b'));
                    stream.Write(HexToAscii('6', '4')); //Very important! When specifying how many rows many to skip, add HexToAscii( '6', '4' )!
                    stream.Write(HexToAscii('3', '1')); //Skip 49(31) to 255(FF)
                    stream.Write(" \n");
                    stream.Write(" ");


                    stream.Flush();
                    stream.Close();
                    while (!IsFileReadable("C:\\FOLLOW2\\TAGSAMPLE2.TXT")) { };

                    Utility.CallBatch("C:\\Follow2\\prttag22.bat");
                }
            }

        }
        /// <summary>
        /// Returns true when the file can be opened for reading, and false on any exception,
        /// including a missing file. This File.Open overload asks for no sharing, so it also fails
        /// while any other handle has the file open.
        /// </summary>
        public static bool IsFileReadable(string filePath)
        {
            try
            {
                using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Reads its two characters as a hex number and returns the char with that code. For
        /// example, '4' and '1' give 0x41 = 65, the letter A. A non-hex digit throws
        /// FormatException.
        /// </summary>
        char HexToAscii(char first, char second)
        {
            string hexValue = new string(new char[] { first, second });
            return (char)Convert.ToInt32(hexValue, 16);
        }

        /// <summary>
        /// Writes the same three-character feed sequence that the tag writers write inline, with
        /// dots as a raw char code. StreamWriter's default UTF-8 encoding writes codes 0 to 127 as
        /// one byte each; higher codes take two or more bytes.
        /// </summary>
        void FeedDots(StreamWriter stream, int dots)
        {
            stream.Write(HexToAscii('1', 'b'));  //Skip lines
            stream.Write('J');                    //Skip lines
            stream.Write((char)dots);             //Skip lines
        }

        /// <summary>
        /// Doubles every single quote so the value fits inside a quoted SQL literal; for example,
        /// it's becomes it''s. Null gives an empty string. No other characters are changed.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Undoes a prepayment: AMTPAID becomes 0.00, PAIDTYPE becomes empty and DUE goes back to
        /// AMT, saved at once. A second Yes deletes every CASHBOX and AR row with this store,
        /// ORDERNO and ACCT, logs the change and, when a manager address is set, emails it. Deposit
        /// rows from ButtonDeposit share those keys and are deleted too. PAYMENTTYPE and PAIDDATE
        /// stay as they were.
        /// </summary>
        private void Button_ClearPrepayment(object sender, RoutedEventArgs e)
        {
            bool deleted = false;
            MessageBoxResult resultfrompopup = Utility.MessageBoxQuestion("Would you like to clear the Prepayment? (If it was placed on account you will need to remove the account invoice.)");
            if (resultfrompopup == MessageBoxResult.Yes)
            {
                // The old values are captured before clearing because the log and email below
                // report them.
                string amt = dataCollectionInvoice.GetColumnByName("AMTPAID");
                string paidtype = dataCollectionInvoice.GetColumnByName("PAIDTYPE");
                string acct = dataCollectionInvoice.GetColumnByName("ACCT");
                string orderno = dataCollectionInvoice.GetColumnByName("ORDERNO");
                dataCollectionInvoice.SetColumnByName("AMTPAID", "0.00");
                dataCollectionInvoice.SetColumnByName("PAIDTYPE", "");
                dataCollectionInvoice.SetColumnByName("DUE", dataCollectionInvoice.GetColumnDoubleByName("AMT").ToString("F2"), true);
                dataCollectionInvoice.Save();

                {
                    resultfrompopup = Utility.MessageBoxQuestion("Would you like to remove any Cashbox and AR Transactions for this Ticket");
                    if (resultfrompopup == MessageBoxResult.Yes)
                    {
                        // An empty or 0 ORDERNO skips deletion entirely, since that filter could
                        // match rows of other tickets for the account that share the same blank
                        // number.
                        if (orderno != "" && orderno != "0")
                        {
                            dataCollectionInvoice.TransactionChanges("Cash Drawer Prepayment Deleted - Type: " + paidtype + " Paid Amount: " + amt, acct, dataCollectionInvoice.GetColumnByName("ORDERNO"), "CD DELETED");
                            // Store number, order and account each pass through EscapeSql. AR rows
                            // are removed even when the prepayment was not placed on account.
                            dataCollectionInvoice.ExecuteNonQuery("DELETE FROM CASHBOX WHERE STORENO = '" + EscapeSql(Globals.StoreNo) + "' AND ORDERNO = '" + EscapeSql(orderno) + "' and ACCT = '" + EscapeSql(acct) + "'");
                            dataCollectionInvoice.ExecuteNonQuery("DELETE FROM AR WHERE STORENO = '" + EscapeSql(Globals.StoreNo) + "' AND ORDERNO = '" + EscapeSql(orderno) + "' and ACCT = '" + EscapeSql(acct) + "'");
                            if (Globals.ManagersEmail != "")
                            {
                                string emailmessage = "Cashdrawer Record Prepayment Deleted: " + acct + " Ticket #: " + orderno + " Amount: " + amt;
                                Utility.SendEmailTwilio(Globals.ManagersEmail, "Cashdrawer Record Prepayment Deleted - " + Globals.StoreName, emailmessage, false, "", "");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets Globals.cancelprint before closing. Button_Print reads it after its print call and
        /// then skips tags, email and its own close.
        /// </summary>
        private void Button_Back(object sender, RoutedEventArgs e)
        {
            Globals.cancelprint = true;
            this.Close();
        }
    }
}
