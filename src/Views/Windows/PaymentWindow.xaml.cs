/*
 * Runs a modal payment dialog that takes a tendered amount and reports the outcome through
 * Application.Current.Properties keys such as tendered, paymenttype, closetype, cashdate,
 * paymentamount, payonly and reference, which the opener reads after the window closes. The opener
 * must set dataCollectionCustomer and dTotal before the window loads, because LoadedEvent reads
 * both to fill the due box and enable buttons. Each tender handler records its keys, compares the
 * tendered text with the due text to work out change, optionally prints or emails a receipt and
 * closes the window. Card payments pick one of three routes from Globals.UseCreditCard and flags
 * in a separate cc settings file. A serial display pole, if configured, shows the total on load
 * and is blanked on every close.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System.ComponentModel;
using Wpf.Ui.Gallery.ViewModels.Windows;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;
using System.Net.Mail;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Net.Http;
using Wpf.Ui.Gallery.Views.Pages;
using Wpf.Ui.Gallery.Services.Contracts;
using System.Security.Cryptography;
using Button = System.Windows.Controls.Button;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Wpf.Ui.Gallery.Views.Windows
{
    /// <summary>
    /// Interaction logic for PaymentWindow.xaml
    /// </summary>
    /// 
    public partial class PaymentWindow : FluentWindow, IWindow
    {
        /// <summary>
        /// Main settings, loaded once in the constructor and read again on load, by the check
        /// handler and on closing; MyInicc is only created inside the card handler, on each card
        /// click.
        /// </summary>
        IniFile? MyIni;
        IniFileHidden? MyInicc;
        /// <summary>
        /// Customer record supplied by the opener; every tender path reads columns from it, so it
        /// must be set before the window is shown or LoadedEvent throws on the null reference.
        /// </summary>
        public TableDataAccessSQLServerPage dataCollectionCustomer;
        /// <summary>
        /// When true, the "Paid!" and underpaying messages are suppressed; the card path also
        /// suppresses its change message, while cash, check and EFT still show "Change:"
        /// regardless.
        /// </summary>
        public bool NoShowChange = false;
        /// <summary>
        /// Amount due, written to tbDue as two decimals on load; for example 12.5 becomes "12.50",
        /// and that text, not this field, is what the change calculations parse.
        /// </summary>
        public double dTotal = 0.0;
        /// <summary>
        /// Cached application object whose Properties dictionary carries the dialog's results back
        /// to the opener.
        /// </summary>
        System.Windows.Application app = System.Windows.Application.Current;
        public PaymentWindow()
        {
            InitializeComponent();
            // Every result key is reset when the dialog is built, so the caller never sees values
            // left from an earlier payment. If the window is closed without a completed tender
            // (by the title bar, or after a declined card), "closetype" stays "cancel".
            System.Windows.Application.Current.Properties["tendered"] = "";
            System.Windows.Application.Current.Properties["paymenttype"] = "";
            System.Windows.Application.Current.Properties["closetype"] = "cancel";
            System.Windows.Application.Current.Properties["cashdate"] = "";
            System.Windows.Application.Current.Properties["paymentamount"] = "0";
            System.Windows.Application.Current.Properties["payonly"] =  "False";
            // Defaults the payment date to today; every tender handler records this picker's value
            // as cashdate.
            dpDate.SelectedDate = DateTime.Now;
            MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
            // With ApplyTransfer on, the check button is relabelled and Button_Check records the
            // payment as a transfer instead of a check.
            if (MyIni.GetBooleanValue("DEFAULT", "ApplyTransfer", false) == true)
            {
                ButtonCheck.Content = "Transfer";
            }
            // Seeds the shared account date with the current time in this format; picking a date
            // later replaces it through dpDate_Click.
            Globals.strAccountDate = System.DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
        }

        /// <summary>
        /// Keypad handler: appends the clicked button's caption to the tendered text, so pressing
        /// "1", "." and "5" builds "1.5"; a button with no content appends nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            tbTendered.Text = tbTendered.Text + b.Content?.ToString();
            tbTendered.Focus();
        }
        /// <summary>
        /// Clears the tendered text and returns focus so keypad input can start again.
        /// </summary>
        private void Button_Click_Del(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "";
            tbTendered.Focus();
        }
        /// <summary>
        /// Closes without touching the result keys, so closetype stays "cancel" unless a tender
        /// handler already set it.
        /// </summary>
        private void LoginClick(object sender, RoutedEventArgs e)
        {
            this.Close();

        }
        /// <summary>
        /// Same as LoginClick: a plain close that leaves the result keys as they are.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();

        }
        /// <summary>
        /// Nullable DateTime formats as an empty string when no date is selected, so the account
        /// date becomes "" in that case.
        /// </summary>
        private void dpDate_Click(object sender, SelectionChangedEventArgs e)
        {
            Globals.strAccountDate = dpDate.SelectedDate.ToString();
        }

        /// <summary>
        /// Runs once the window is shown, after the opener has set the customer record and dTotal.
        /// </summary>
        private void LoadedEvent(object sender, RoutedEventArgs e)
        {

            // Customers flagged CASH cannot pay by check or card; both buttons are disabled for
            // them.
            if (dataCollectionCustomer.GetColumnBooleanByName("CASH"))
            {
                ButtonCheck.IsEnabled = false;
                ButtonCard.IsEnabled = false;
            }
            else
            {
                ButtonCheck.IsEnabled = true;
                ButtonCard.IsEnabled = true;
            }
            tbDue.Text = dTotal.ToString("F2");
            // An empty COMMPORT setting means there is no display pole, and the serial write is
            // skipped.
            string strComPort = MyIni.GetValue("DEFAULT", "COMMPORT", "");
            if (strComPort != "")
            {
                try
                {
                    // Opens the port at 9600 baud, 8 data bits, no parity, one stop bit; the using
                    // block closes it as soon as the total is written, so the port is not held
                    // while the dialog is open.
                    using (SerialPort _serialPort = new SerialPort(strComPort, 9600, Parity.None, 8, StopBits.One))
                    {
                        _serialPort.Encoding = System.Text.Encoding.ASCII; // Set the encoding (adjust as needed)
                        _serialPort.NewLine = "\r\n"; // Set the newline characters (adjust as needed)
                        _serialPort.Open();
                        _serialPort.Write(new byte[] { 0x0C }, 0, 1); // clear screen of vfd
                        _serialPort.Write("Total Due:");
                        _serialPort.Write("\r\n");
                        // The amount line is written after the label line, so the pole shows
                        // "Total Due:" above the figure.
                        if (!String.IsNullOrEmpty(tbDue.Text))
                            _serialPort.Write(tbDue.Text);
                    }
                }
                catch
                {
                    // Any failure to open or write the port only raises this alert; the rest of
                    // the load still runs.
                    Utility.ShowAlert("Your setting shows a Comm Port that Does not exist for a Display Pole.  Remove that Port.");
                }
            }
            // The no-money-due button is usable only when the total is exactly zero.
            if(dTotal == 0)
            {
                ButtonNoMoneyDue.IsEnabled = true;
            }
            else
            {
                ButtonNoMoneyDue.IsEnabled = false;
            }
            // Loyalty level is shown to two decimals for reference only; no tender path reads it
            // back from this label.
            tbloyaltylevel.Text = "Loyalty Level: " + dataCollectionCustomer.GetDoubleColumnByName("LOYALTYLEVEL").ToString("F2");
            // Only customers with the ACCOUNT flag may place a payment on account.
            if (dataCollectionCustomer.GetBooleanColumnByName("ACCOUNT") == true)
            {
                ButtonAccount.IsEnabled = true;
            }
            else
            {
                ButtonAccount.IsEnabled = false;
            }
        }

        /// <summary>
        /// Records an on-account charge: the tendered text becomes paymentamount, the change passed
        /// to the receipt is zero and the tendered key is left empty.
        /// </summary>
        private void Button_OnAccount(object sender, RoutedEventArgs e)
        {
            // Rejects blank or non-numeric tender text, so later parses of tbTendered in this
            // handler cannot fail.
            if (!double.TryParse(tbTendered.Text, out _))
            {
                Utility.ShowAlert("You need to enter a Tendered amount to Pay!");
                return;
            }

            app.Properties["paymentamount"] = "0";
            app.Properties["paymenttype"] = "PLACED ON ACCOUNT";
            app.Properties["closetype"] = "close";
            app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
            app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
            app.Properties["paymentamount"] = tbTendered.Text;
            Utility.ShowMessage(tbTendered.Text + " has been placed on Account!");
            // paymenttype is set above before this call because PrintReceipt reads it from the
            // properties for the receipt text.
            PrintReceipt(0); 
            this.Close();
        }
        /// <summary>
        /// Card tender: validates the amount, opens the drawer, runs one of three processing routes
        /// and, only on approval, reports the payment and works out change.
        /// </summary>
        private void Button_Card(object sender, RoutedEventArgs e)
        {
        
            // The same check as the other tender handlers; without it the double.Parse calls below
            // would throw.
            if (!double.TryParse(tbTendered.Text, out _))
            {
                Utility.ShowAlert("You need to enter a Tendered amount to Pay!");
                return;
            }

            // The drawer is opened before the card is processed, so it opens even when the card is
            // later declined.
            Utility.OpenDrawer();
            // Card options (integrated processors, fee percent, processor keys) are reread from
            // this file on every click.
            MyInicc = new IniFileHidden("c:\\\\follow2\\cc");
            // Card payments always print a receipt, whatever the operator chose beforehand.
            cbPrintReceipt.IsChecked = true; // Default to on for CC Receipts
            MessageBoxResult result;

            // Manual route, taken when no integrated processor is enabled: the operator runs the
            // card elsewhere and confirms approval here.
            if (Globals.UseCreditCard == false && !(MyInicc.GetBooleanValue("DEFAULT", "USESTRIPE", false) == true) && !(MyInicc.GetBooleanValue("DEFAULT", "USEXPLORPAY", false) == true))
            {
                double _dFinalTotal = 0.0;
                double _dCCFee = MyInicc.GetDoubleValue("DEFAULT", "CCFee", 0);
                if (_dCCFee > 0)
                {
                   
                    // Fee is a percentage of the tendered amount: 100 tendered with a fee of 3
                    // gives 100 + 0.03 × 100 = 103.00 in the question.
                    _dFinalTotal = double.Parse(tbTendered.Text);
                    _dFinalTotal += (_dCCFee/100) * _dFinalTotal;
                    // ask whether they want to use the credit card fee
                    result = Utility.MessageBoxQuestion("Add a Credit Card Fee of " + _dCCFee.ToString() + "%. Total " + _dFinalTotal.ToString("F2") + "? ");
                    // The fee only changes the total shown in the approval question; the recorded
                    // paymentamount below stays the tendered text.
                    double _dPayment = double.Parse(tbTendered.Text);
                    if (result == MessageBoxResult.Yes)
                    {
                        _dPayment = _dFinalTotal;
                    }
                    result = Utility.MessageBoxQuestion("Was the Credit Card Approved?  Total is " + _dPayment.ToString("F2"));
                }
                else
                    result = Utility.MessageBoxQuestion("Was the Credit Card Approved?");
                // A decline returns with closetype still "cancel" and the window left open for
                // another tender.
                if (result == MessageBoxResult.No)
                {
                    Utility.ShowAlert("Use a Different Card or Payment Type");
                    return;
                }
                else
                {
                    // Approval recorded: every key the opener reads is set from the current
                    // controls.
                    app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
                    app.Properties["tendered"] = tbTendered.Text;
                    app.Properties["paymenttype"] = "CREDITCARD";
                    app.Properties["closetype"] = "close";
                    app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
                    app.Properties["paymentamount"] = tbTendered.Text;
                }
            }
            else if (MyInicc.GetBooleanValue("DEFAULT", "USEXPLORPAY", false) == true)
            {
                // Integrated route for USEXPLORPAY; it is tested before the final branch, so if
                // both integrated flags are set this one wins.
                app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
                app.Properties["tendered"] = tbTendered.Text;
                app.Properties["paymenttype"] = "CREDITCARD";
                app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
                // A fee raises _dCredit by its percentage, e.g. 50 with a fee of 4 becomes 50 +
                // 0.04 × 50 = 52, while paymentamount keeps the pre-fee 50.00.
                double _dCredit = double.Parse(tbTendered.Text);
                double _dCCFee = MyInicc.GetDoubleValue("DEFAULT", "CCFee", 0);
                app.Properties["paymentamount"] = _dCredit.ToString("F2");
                if(_dCCFee > 0)
                {
                    result = Utility.MessageBoxQuestion("Add a Credit Card Fee of " + _dCCFee.ToString() + "? ");
                    double _dPayment = double.Parse(tbTendered.Text);
                    if (result == MessageBoxResult.Yes)
                    {
                        app.Properties["paymentamount"] = _dCredit.ToString("F2");
                        _dCredit = _dCredit + (_dCCFee / 100) * _dCredit;
                    }
                }
                bool _bPayment = false;
                // An empty CCARD column means no stored card token, so only a card-present sale on
                // the machine is offered.
                if (dataCollectionCustomer.GetColumnByName("CCARD") == "")
                {
                    bool _bPaymentContinue = false;
                    result = Utility.MessageBoxQuestion("Would you like to Use the Credit Card Machine to Process the Card? Go to the Machine after pressing Yes!");                   
                    try
                    {
                        bool _bContinue = false;
                        // Declining the machine ends the handler without charging; the operator
                        // must store a token first or choose another tender.
                        if (result == MessageBoxResult.No)
                        {
                                Utility.ShowAlert("You need to enter the credit card in customer edit and get a token or use another form of payment");
                            return;
                        }
                        else
                        {
                            XP xPaySystem = new XP();
                            // The boolean returned by ProcessMachinePayment alone decides success;
                            // false returns with closetype still "cancel".
                            _bContinue = xPaySystem.ProcessMachinePayment("card present sale");
                            if(_bContinue)
                            {
                                Utility.ShowAlert("Payment successful: ");
                            }
                            else
                            {
                                Utility.ShowAlert("Payment failed: ");
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.ShowAlert("Payment failed: " + ex.Message);
                        return;
                    }
                    
                }
                else
                {
                    bool _bContinue = false;
                    bool _bPaymentContinue = false;
                    // With a token stored, Yes charges the token and No falls back to a
                    // card-present sale on the machine.
                    result = Utility.MessageBoxQuestion("Would you like to charge the Credit Card TOKEN on File?");
                    if (result == MessageBoxResult.Yes)
                    {
                        _bPaymentContinue = true;
                    }
                    try
                    {
                        if (_bPaymentContinue == true)
                        {

                            XP xPaySystem = new XP();
                            // The stored CCARD value is passed as the token for the charge.
                            _bPayment = xPaySystem.ProcessTokenPayment("token payment", dataCollectionCustomer.GetColumnByName("CCARD"));
                        }
                        else
                        {
                            try
                            {
                                _bPayment = false;
                                XP xPaySystem = new XP();
                                _bPayment = xPaySystem.ProcessMachinePayment("card present sale");
                            }
                            catch (Exception ex)
                            {
                                Utility.ShowAlert("Payment failed: " + ex.Message);
                                return;
                            }
                        }

                        // Both the token and machine results land in _bPayment, so one check
                        // reports either outcome.
                        if (_bPayment == true)
                        {
                            Utility.ShowAlert("Payment Successful");
                        }
                        else
                        {
                            // The failure alert appends Globals.paymentresponse to the message.
                            Utility.ShowAlert("Payment Failed (" + Globals.paymentresponse + ")");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.ShowAlert("Payment Failed: " + ex.Message);
                        return;
                    }

                }
            }
            else
            {
                // Final route, taken when UseCreditCard or USESTRIPE is on and USEXPLORPAY is off;
                // fee handling matches the previous route.
                app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
                app.Properties["tendered"] = tbTendered.Text;
                app.Properties["paymenttype"] = "CREDITCARD";
                app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
                double _dCredit = double.Parse(tbTendered.Text);
                double _dCCFee = MyInicc.GetDoubleValue("DEFAULT", "CCFee", 0);
                app.Properties["paymentamount"] = _dCredit.ToString("F2");
                if (_dCCFee > 0)
                {
                    result = Utility.MessageBoxQuestion("Add a Credit Card Fee of " + _dCCFee.ToString() + "? ");
                    double _dPayment = double.Parse(tbTendered.Text);
                    if (result == MessageBoxResult.Yes)
                    {
                        app.Properties["paymentamount"] = _dCredit.ToString("F2");
                        _dCredit = _dCredit + (_dCCFee / 100) * _dCredit;
                    }
                }
                bool _bPayment = false;
                // The machine prompt is offered only when no token is stored and USESTRIPE is off;
                // otherwise control goes to the else branch below.
                if (dataCollectionCustomer.GetColumnByName("CCARD") == "" && !(MyInicc.GetBooleanValue("DEFAULT", "USESTRIPE", false)))
                {
                    bool _bPaymentContinue = false;
                    result = Utility.MessageBoxQuestion("Would you like to Use the Credit Card Machine to Process the Card? Go to the Machine after pressing Yes!");
                    try
                    {
                        bool _bContinue = false;
                        if ((MyInicc.GetBooleanValue("DEFAULT", "USESTRIPE", false)) == true)
                        {
                            string strStripeKey = MyInicc.GetValue("DEFAULT", "StripeKey", "");
                            StripeCreditCardProcessor stripep = new StripeCreditCardProcessor(strStripeKey, dataCollectionCustomer.GetColumnByName("ACCT") + "-" + dataCollectionCustomer.GetColumnByName("NAME"));
                            _bContinue = stripep.SendCreditCardCharge(_dCredit, MyInicc.GetValue("DEFAULT", "StripePublishableKey", ""));
                        }
                        else
                        {
                            if (result == MessageBoxResult.No)
                            {
                                Utility.ShowAlert("You need to enter the credit card in customer edit and get a token or use another form of payment");
                                return;
                            }
                            else
                            {
                                // Card-present sale through a GP instance; its boolean result is
                                // checked below.
                                GP gPaySystem = new GP();
                                _bContinue = gPaySystem.ProcessMachinePayment("card present sale");
                            }
                        }
                        if (_bContinue)
                        {
                            Utility.ShowAlert("Payment successful: ");
                        }
                        else
                        {
                            Utility.ShowAlert("Payment failed: ");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        Utility.ShowAlert("Payment failed: " + ex.Message);
                        return;
                    }
                }

                else
                {
                    bool _bContinue = false;
                    // With USESTRIPE on, a StripeCreditCardProcessor is built from the secret key
                    // and an "ACCT-NAME" label taken from the customer record.
                    if ((MyInicc.GetBooleanValue("DEFAULT", "USESTRIPE", false)) == true)
                    {
                        string strStripeKey = MyInicc.GetValue("DEFAULT", "StripeKey", "");
                        if(dataCollectionCustomer.GetColumnByName("CCARD") != "")
                        {
                            // With a stored CCARD value the operator can charge it as a customer
                            // id, in US dollars, with the amount converted to decimal.
                            result = Utility.MessageBoxQuestion("Would you like the Card charged on file.");
                            if (result == MessageBoxResult.Yes)
                            {
                                StripeCreditCardProcessor stripep = new StripeCreditCardProcessor(strStripeKey, dataCollectionCustomer.GetColumnByName("ACCT")+ "-" + dataCollectionCustomer.GetColumnByName("NAME"));
                                _bContinue = stripep.ChargeCustomerByCustomerId(dataCollectionCustomer.GetColumnByName("CCARD"), (decimal)_dCredit, "usd");
                            }
                            else
                            {
                                StripeCreditCardProcessor stripep = new StripeCreditCardProcessor(strStripeKey, dataCollectionCustomer.GetColumnByName("ACCT") + "-" + dataCollectionCustomer.GetColumnByName("NAME"));
                                // Declining the stored card falls back to SendCreditCardCharge
                                // with the publishable key, the same call used when nothing is
                                // stored.
                                _bContinue = stripep.SendCreditCardCharge(_dCredit, MyInicc.GetValue("DEFAULT", "StripePublishableKey", ""));
                            }
                        }
                        else
                        {
                            StripeCreditCardProcessor stripep = new StripeCreditCardProcessor(strStripeKey, dataCollectionCustomer.GetColumnByName("ACCT") + "-" + dataCollectionCustomer.GetColumnByName("NAME"));
                            _bContinue = stripep.SendCreditCardCharge(_dCredit, MyInicc.GetValue("DEFAULT", "StripePublishableKey", ""));
                        }

                        // A false result returns before closetype is set, leaving the dialog open.
                        if (_bContinue == true)
                        {
                            Utility.ShowAlert("Payment Successful");
                        }
                        else
                        {
                            Utility.ShowAlert("Payment Failed (" + Globals.paymentresponse + ")");
                            return;
                        }
                    }
                    else
                    {
                        // Non-Stripe path with a token on file: Yes charges the token through GP,
                        // No runs a machine sale.
                        bool _bPaymentContinue = false;
                        result = Utility.MessageBoxQuestion("Would you like to charge the Credit Card TOKEN on File?");
                        if (result == MessageBoxResult.Yes)
                        {
                            _bPaymentContinue = true;
                        }
                        try
                        {
                            if (_bPaymentContinue == true)
                            {

                                GP gPaySystem = new GP();
                                _bPayment = gPaySystem.ProcessTokenPayment("token payment", dataCollectionCustomer.GetColumnByName("CCARD"));
                                // _bContinue mirrors _bPayment so the shared check below decides
                                // the outcome.
                                _bContinue = _bPayment;
                            }
                            else
                            {
                                try
                                {
                                    _bPayment = false;
                                    GP gPaySystem = new GP();
                                    _bPayment = gPaySystem.ProcessMachinePayment("card present sale");
                                    _bContinue = _bPayment;
                                }
                                catch (Exception ex)
                                {
                                    Utility.ShowAlert("Payment failed: " + ex.Message);
                                    return;
                                }
                            }

                            if (_bContinue == true)
                            {
                                Utility.ShowAlert("Payment Successful");
                            }
                            else
                            {
                                Utility.ShowAlert("Payment Failed (" + Globals.paymentresponse + ")");
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            Utility.ShowAlert("Payment Failed: " + ex.Message);
                            return;
                        }
                    }
                }
            }
            // Only an approved card gets here, so only then is the payment reported as done.
            app.Properties["closetype"] = "close";

            // Change is computed only when no card fee is configured; with a fee, iChange stays 0
            // and paymentamount keeps the value set in the chosen route.
            double iChange = 0;
            try
            {

                double _dCCFee = MyInicc.GetDoubleValue("DEFAULT", "CCFee", 0);
                if (_dCCFee == 0 )
                {
                    // Overpaid: with due "40.00" and tendered "50", paymentamount becomes "40.00"
                    // and change 10.00.
                    if (double.Parse(tbDue.Text) < double.Parse(tbTendered.Text))
                    {
                        app.Properties["paymentamount"] = tbDue.Text;
                        iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                        if(!NoShowChange) Utility.ShowMessage("Change: " + iChange.ToString("F2"));
                    }
                    else if (double.Parse(tbDue.Text) == double.Parse(tbTendered.Text))
                    {
                        // Exact payment: paymentamount is the due text and change is 0.
                        app.Properties["paymentamount"] = tbDue.Text;
                        iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                        if (!NoShowChange) Utility.ShowMessage("Paid!  No Change Due.");
                    }
                    else
                    {
                        // Underpaid: with due 40.00 and tendered 30, paymentamount is "30" and
                        // iChange is -10, shown as "-10.00".
                        app.Properties["paymentamount"] = tbTendered.Text;
                        iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                        if (!NoShowChange) Utility.ShowMessage("Customer is Underpaying by: " + iChange.ToString("F2"));
                    }
                }
                PrintReceipt(iChange);
                this.Close();
            }
            catch (Exception ex)
            {
                // Any error here is reported and the window still closes, with closetype already
                // "close".
                Utility.ShowMessage("Error Accepting Payment.\n\n" + ex.Message);
                this.Close();
            }

        }

        /// <summary>
        /// Check or transfer tender: asks for a reference number, then records the payment and
        /// change like the cash path.
        /// </summary>
        private void Button_Check(object sender, RoutedEventArgs e)
        {
            if (!double.TryParse(tbTendered.Text, out _))
            {
                Utility.ShowAlert("You need to enter a Tendered amount to Pay!");
                return;
            }

            QuestionWindow questionWindow = new QuestionWindow();

            // No owner and centred on screen, so the question window stands apart from this
            // dialog.
            questionWindow.Owner = null;
            questionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Reset first so an earlier payment's reference is not reported when the operator
            // leaves the number blank.
            app.Properties["reference"] = ""; // Default to blank
            // If question specified, set up Window's controls:
            if (MyIni.GetBooleanValue("DEFAULT", "ApplyTransfer", false) == true)
            {
                // Prompt wording follows the same ApplyTransfer setting that relabelled the button
                // in the constructor.
                questionWindow.Question.Content = "Transfer Number:";
            }
            else
            {
                questionWindow.Question.Content = "Check Number:";
            }
            questionWindow.Label1.Content = "Check #:";

            // Show modal Window:
            questionWindow.ShowDialog();
            // The drawer opens after the question closes, whatever was entered.
            Utility.OpenDrawer();
            cbPrintReceipt.IsChecked = true; // Default to on for Check Receipts
            // A non-empty answer left by the question window becomes the reference.
            if (app.Properties["QUESTIONANSWER1"].ToString() != "")
            {
                app.Properties["reference"] = app.Properties["QUESTIONANSWER1"].ToString();
            }
            app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
            app.Properties["tendered"] = tbTendered.Text;
            // The recorded type follows ApplyTransfer: "TRANSFER" or "CHECK".
            if(MyIni.GetBooleanValue("DEFAULT", "ApplyTransfer", false) == true)
            {
                app.Properties["paymenttype"] = "TRANSFER";
            }
            else
            {
                app.Properties["paymenttype"] = "CHECK";
            }
            app.Properties["closetype"] = "close";
            app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
            // Starts as the tendered text; the comparison below lowers it to the due text when the
            // customer overpays.
            app.Properties["paymentamount"] = tbTendered.Text;
            double iChange = 0;
            try
            {
                if (double.Parse(tbDue.Text) < double.Parse(tbTendered.Text))
                {
                    app.Properties["paymentamount"] = tbDue.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    // Unlike the other two cases, the change message here ignores NoShowChange.
                    Utility.ShowMessage("Change: " + iChange.ToString("F2"));
                }
                else if (double.Parse(tbDue.Text) == double.Parse(tbTendered.Text))
                {
                    app.Properties["paymentamount"] = tbDue.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    if (!NoShowChange) Utility.ShowMessage("Paid!  No Change Due.");
                }
                else
                {
                    app.Properties["paymentamount"] = tbTendered.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    if (!NoShowChange) Utility.ShowMessage("Customer is Underpaying by: " + iChange.ToString("F2"));
                }
                PrintReceipt(iChange); 
            }
            catch (Exception ex)
            {
                Utility.ShowMessage("Error Accepting Payment.\n\n" + ex.Message);
            }
            // The dialog closes even when parsing fails, with the result
            // keys already set from the raw tendered text.
            this.Close();
        }
        /// <summary>
        /// Cash tender: records the keys, opens the drawer, works out change, saves the customer
        /// record and prints.
        /// </summary>
        private void Button_Cash(object sender, RoutedEventArgs e)
        {
            if (!double.TryParse(tbTendered.Text, out _))
            {
                Utility.ShowAlert("You need to enter a Tendered amount to Pay!");
                return;
            }

            app.Properties["tendered"] = tbTendered.Text; 
            // Recorded in lower case, unlike the other payment types, so the opener must compare
            // with the same case.
            app.Properties["paymenttype"] = "cash";
            app.Properties["closetype"] = "close";
            app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
            app.Properties["paymentamount"] = tbTendered.Text;
            app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
            // The drawer opens only after all result keys are written.
            Utility.OpenDrawer();

            double iChange = 0;
            try
            {
                // Same three-way comparison as the other tenders: overpay caps paymentamount at
                // the due text, underpay keeps the tendered text.
                if (double.Parse(tbDue.Text) < double.Parse(tbTendered.Text))
                {
                    app.Properties["paymentamount"] = tbDue.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);

                    Utility.ShowMessage("Change: " + iChange.ToString("F2"));
                }
                else if (double.Parse(tbDue.Text) == double.Parse(tbTendered.Text))
                {
                    app.Properties["paymentamount"] = tbDue.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    if (!NoShowChange) Utility.ShowMessage("Paid!  No Change Due.");
                }
                else
                {
                    app.Properties["paymentamount"] = tbTendered.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    if (!NoShowChange) Utility.ShowMessage("Customer is Underpaying by: " + iChange.ToString("F2"));
                }
              
                    // Reads the year-to-date total and parses the final paymentamount, then
                    // persists the customer record; a non-numeric paymentamount would throw here
                    // into the catch below.
                    double _ytd = (double)dataCollectionCustomer.GetColumnDoubleByName("YTDTOTAL");
                    double paymentamountvar = double.Parse(app.Properties["paymentamount"].ToString());
                    dataCollectionCustomer.Save();
                
                PrintReceipt(iChange);
            }
            catch(Exception ex)
            {
                Utility.ShowMessage("Error Accepting Payment.\n\n" + ex.Message);
            }
            this.Close();
        }
        /// <summary>
        /// Runs only when the print box is ticked; writes a receipt file with printer control
        /// codes, prints it through a batch file and emails a plain-text copy if the customer has
        /// an email address.
        /// </summary>
        private void PrintReceipt(double change)
        {
            if (cbPrintReceipt.IsChecked == true)
            {
                // Collects the same visible lines as the file without control codes, for the email
                // body.
                string strReceipt = "";
                using (StreamWriter sw = new StreamWriter("C:\\FOLLOW2\\ccreceipt.txt"))
                {


                    // Control characters are built from hex digit pairs via HexToAscii, followed
                    // by literal command letters.
                    sw.Write(HexToAscii('1', 'b'));
                    sw.Write('W');
                    sw.Write('1');

                    sw.Write(HexToAscii('1', 'b'));
                    sw.Write('h');
                    sw.Write('1');

                    sw.Write(HexToAscii('1', 'b'));
                    sw.Write('E');
                    sw.Write(HexToAscii('1', 'b'));
                    sw.Write(HexToAscii('6', '4'));
                    sw.Write(HexToAscii('3', '1'));
                    sw.Write("Receipt for Payment\n");
                    strReceipt += "Receipt for Payment\n";
                    sw.Write(Globals.StoreName + "\n");
                    strReceipt += Globals.StoreName + "\n";
                    sw.Write("Customer    " + dataCollectionCustomer.GetColumnByName("NAME") + "\n");
                    strReceipt += "Customer    " + dataCollectionCustomer.GetColumnByName("NAME") + "\n";
                    sw.Write("Due Amount: " + tbDue.Text + "\n");
                    strReceipt += "Due Amount: " + tbDue.Text + "\n";
                    sw.Write("Paid:       " + tbTendered.Text + "\n");
                    strReceipt += "Paid:       " + tbTendered.Text + "\n";
                    sw.Write("Change:     " + change.ToString("F2") + "\n");
                    strReceipt += "Change:     " + change.ToString("F2") + "\n";
                    // paymenttype must already be in the properties before this call, or the
                    // receipt shows a stale or empty type.
                    sw.Write("Payment Type: " + app.Properties["paymenttype"].ToString() + "\n");
                    strReceipt += "Payment Type: " + app.Properties["paymenttype"].ToString() + "\n";
                    // Trailing blank lines feed the paper past the printed text.
                    sw.Write("\n");
                    sw.Write("\n");
                    sw.Write("\n");
                    sw.Write(" \n");
                    sw.Write(" ");
                    // The writer is closed before the batch runs so the file is complete on disk
                    // when the batch reads it.
                    sw.Close();
                    Utility.CallBatch("C:\\Follow2\\prtreceipt.bat");
                    // An empty EMAIL column skips the email; the printed receipt is not affected.
                    if (dataCollectionCustomer.GetColumnByName("EMAIL") != "")
                    {
                        Utility.SendEmailTwilio(dataCollectionCustomer.GetColumnByName("EMAIL"), "Receipt for " + Globals.StoreName, strReceipt, false, "", "");
                    }
                }
            }
        }


        /// <summary>
        /// Turns two hex digit characters into one char: '4' and '1' make "41", which parses base
        /// 16 to 65, giving 'A'; non-hex digits throw a FormatException.
        /// </summary>
        char HexToAscii(char first, char second)
        {
            string hex = new string(new[] { first, second });
            return (char)Convert.ToInt32(hex, 16);
        }

        /// <summary>
        /// Explicit cancel sets closetype to "cancel" even if a tender handler had already set it.
        /// </summary>
        private void Button_Cancel(object sender, RoutedEventArgs e)
        {
            app.Properties["closetype"] = "cancel";
            this.Close();
        }

        /// <summary>
        /// Fills the tendered box with the exact due text, so the later comparisons find no change.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = tbDue.Text;
        }
        /// <summary>
        /// Clears the tendered text without moving focus, unlike the keypad clear buttons.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "";
        }

        /// <summary>
        /// Reports a zero payment with closetype "nomoney"; tendered and cashdate stay as the
        /// constructor set them.
        /// </summary>
        private void Button_NoMoney(object sender, RoutedEventArgs e)
        {
            app.Properties["closetype"] = "nomoney";
            app.Properties["paymentamount"] = "0";
            app.Properties["paymenttype"] = "NO MONEY DUE";
            this.Close();
        }

        /// <summary>
        /// Preset amounts replace the tendered text rather than adding to it; the four handlers
        /// below do the same with larger notes.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "5";
        }
        private void Button_Click10(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "10";
        }
        private void Button_Click20(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "20";
        }

        private void Button_Click50(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "50";
        }

        private void Button_Click100(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "100";
        }

        /// <summary>
        /// Pays from the customer's loyalty balance, saving the reduced balance before the window
        /// closes.
        /// </summary>
        private void ButtonPayCredit(object sender, RoutedEventArgs e)
        {
            double _dCredit = dataCollectionCustomer.GetDoubleColumnByName("LOYALTYDOLLARS");
            // A zero or negative balance only shows an alert; nothing is recorded.
            if (_dCredit <= 0)
            {
                Utility.ShowAlert("Customer has no Loyalty/Credit Dollars to use!");
            }
            else
            {
                MessageBoxResult result = Utility.MessageBoxQuestion("Customer has a Credit of " + _dCredit.ToString("F2") + " on Account. Would you like to apply the Credit to Pay for this Payment?");
                if (result == MessageBoxResult.Yes)
                {
                    // Cancel is disabled once the balance is about to be changed, so the dialog
                    // cannot be cancelled after the save.
                    ButtonCancel.IsEnabled = false;
                    // Balance covers the total: with 30.00 and a total of 20.00, 10.00 remains and
                    // 20.00 is tendered.
                    if (_dCredit >= dTotal)
                    {
                        dataCollectionCustomer.SetColumnByName("LOYALTYDOLLARS", (_dCredit - dTotal).ToString("F2"));
                        dataCollectionCustomer.Save();
                        tbTendered.Text = dTotal.ToString("F2");
                        tbTendered.IsEnabled = false;
                    }
                    else if (_dCredit > 0)
                    {
                        // Balance short of the total: with 15.00 against 20.00, the balance goes
                        // to 0.00 and 15.00 is tendered.
                        dataCollectionCustomer.SetColumnByName("LOYALTYDOLLARS", "0.00");
                        tbTendered.Text = _dCredit.ToString("F2");
                        dataCollectionCustomer.Save();
                        tbTendered.IsEnabled = false;
                    }
                    // Marks the reference so the opener can tell this payment came from credit.
                    app.Properties["reference"] = "PAID WITH CREDIT";
                    app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
                    app.Properties["tendered"] = tbTendered.Text;
                    app.Properties["paymenttype"] = "LOYALTY";
                    app.Properties["closetype"] = "close";
                    app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
                    app.Properties["paymentamount"] = tbTendered.Text;
                    Utility.ShowMessage("Paid with Loyalty/Credit");
                    this.Close();
                }
            }
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Same flow as the loyalty payment but draws on the DEPOSIT column and records the type as
        /// "DEPOSIT".
        /// </summary>
        private void ButtonDeposit(object sender, RoutedEventArgs e)
        {
            double _dCredit = dataCollectionCustomer.GetDoubleColumnByName("DEPOSIT");
            if (_dCredit <= 0)
            {
                Utility.ShowAlert("Customer has no Deposit Dollars to use!");
            }
            else
            {
                MessageBoxResult result = Utility.MessageBoxQuestion("Customer has a Deposit of " + _dCredit.ToString("F2") + " on Account. Would you like to apply the Deposit to Pay for this Payment?");
                if (result == MessageBoxResult.Yes)
                {
                    ButtonCancel.IsEnabled = false;
                    // Covers the total: the remaining deposit is saved and the tendered amount
                    // equals dTotal.
                    if (_dCredit >= dTotal)
                    {
                        dataCollectionCustomer.SetColumnByName("DEPOSIT", (_dCredit - dTotal).ToString("F2"));
                        dataCollectionCustomer.Save();
                        tbTendered.Text = dTotal.ToString("F2");
                        tbTendered.IsEnabled = false;
                    }
                    else if (_dCredit > 0)
                    {
                        // Short of the total: the whole deposit is used and the deposit is set to
                        // 0.00.
                        dataCollectionCustomer.SetColumnByName("DEPOSIT", "0.00");
                        tbTendered.Text = _dCredit.ToString("F2");
                        dataCollectionCustomer.Save();
                        tbTendered.IsEnabled = false;
                    }
                    app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
                    app.Properties["tendered"] = tbTendered.Text;
                    app.Properties["paymenttype"] = "DEPOSIT";
                    app.Properties["closetype"] = "close";
                    app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
                    app.Properties["paymentamount"] = tbTendered.Text;
                    Utility.ShowMessage("Paid with Credit");
                    this.Close();
                }
            }

        }

        /// <summary>
        /// EFT tender: asks for an EFT reference, then records the payment and change the same way
        /// as the check path.
        /// </summary>
        private void Button_Oneft(object sender, RoutedEventArgs e)
        {
            if (!double.TryParse(tbTendered.Text, out _))
            {
                Utility.ShowAlert("You need to enter a Tendered amount to Pay!");
                return;
            }

            QuestionWindow questionWindow = new QuestionWindow();

            questionWindow.Owner = null;
            questionWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Reset first so a blank answer leaves no earlier reference behind.
            app.Properties["reference"] = ""; // Default to blank
            // If question specified, set up Window's controls:
            questionWindow.Question.Content = "Enter EFT Numbe:";
            questionWindow.Label1.Content = "EFT #:";

            // Show modal Window:
            questionWindow.ShowDialog();
            Utility.OpenDrawer();
            cbPrintReceipt.IsChecked = true; // Default to on for EFT Receipts
            // A non-empty answer becomes the reference.
            if (app.Properties["QUESTIONANSWER1"].ToString() != "")
            {
                app.Properties["reference"] = app.Properties["QUESTIONANSWER1"].ToString();
            }
            app.Properties["payonly"] = cbPayOnly.IsChecked.ToString();
            app.Properties["tendered"] = tbTendered.Text;
            app.Properties["paymenttype"] = "EFT";

            app.Properties["closetype"] = "close";
            app.Properties["cashdate"] = dpDate.SelectedDate.ToString();
            app.Properties["paymentamount"] = tbTendered.Text;
            double iChange = 0;
            try
            {
                if (double.Parse(tbDue.Text) < double.Parse(tbTendered.Text))
                {
                    app.Properties["paymentamount"] = tbDue.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    // As in the check path, this change message ignores NoShowChange.
                    Utility.ShowMessage("Change: " + iChange.ToString("F2"));
                }
                else if (double.Parse(tbDue.Text) == double.Parse(tbTendered.Text))
                {
                    app.Properties["paymentamount"] = tbDue.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    if (!NoShowChange) Utility.ShowMessage("Paid!  No Change Due.");
                }
                else
                {
                    app.Properties["paymentamount"] = tbTendered.Text;
                    iChange = double.Parse(tbTendered.Text) - double.Parse(tbDue.Text);
                    if (!NoShowChange) Utility.ShowMessage("Customer is Underpaying by: " + iChange.ToString("F2"));
                }
                PrintReceipt(iChange);
            }
            catch (Exception ex)
            {
                Utility.ShowMessage("Error Accepting Payment.\n\n" + ex.Message);
            }
            this.Close();

        }
        /// <summary>
        /// Same as Button_Click_Del: clears the tendered text and refocuses it.
        /// </summary>
        private void Button_Click_clear(object sender, RoutedEventArgs e)
        {
            tbTendered.Text = "";
            tbTendered.Focus();
        }

        /// <summary>
        /// Runs on every close path, whether tendered, cancelled or closed by the title bar, and
        /// blanks the display pole.
        /// </summary>
        private void ClosingEvent(object sender, CancelEventArgs e)
        {
            string strComPort = MyIni.GetValue("DEFAULT", "COMMPORT", "");
            if (strComPort != "")
            {
                try
                {
                    // Same port settings as LoadedEvent; the port is opened only long enough to
                    // clear the display.
                    using (SerialPort _serialPort = new SerialPort(strComPort, 9600, Parity.None, 8, StopBits.One))
                    {
                        _serialPort.Encoding = System.Text.Encoding.ASCII; // Set the encoding (adjust as needed)
                        _serialPort.NewLine = "\r\n"; // Set the newline characters (adjust as needed)
                        _serialPort.Open();
                        _serialPort.Write(new byte[] { 0x0C }, 0, 1); // clear screen of vfd
                        _serialPort.Write("");
                        _serialPort.Write("\r\n");
                        _serialPort.Write("");
                    }
                }
                catch
                {
                    // A port failure only shows an alert; e.Cancel is not set, so the window still
                    // closes.
                    Utility.ShowAlert("Your Setting has a Comm Port for a Display Pole.  Please Remove that Setting or install the VM Comm Driver");
                }
            }
        }
    }
}
