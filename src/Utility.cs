using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SendGrid;
using SendGrid.Helpers.Mail;
using Twilio;
using Twilio.Rest.Api.V2010.Account;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// Shared helpers: messages, input checks, reports, e-mail and texts, the cash drawer and the
    /// site's batch files. Every member is static; pages still hold a Utility field.
    /// </summary>
    /// <remarks>
    /// Reports are run by RPTrender.exe in <see cref="ReportFolder"/>, where the report files are
    /// too. Every run gets store_param (integer, Globals.StoreNo) and Globals.AdditionalFilter;
    /// the members add, as strings: datefrom_param and dateto_param (yyyy-MM-dd, the dates the
    /// PrintDateRange / PrintDate / PrintDateTicket window chose; the window also writes them to
    /// STORE.DATEINPARAM and DATEOUTPARAM), route_param (the chosen route, application property
    /// "route", with every dated report while one is chosen), acct_param (an account),
    /// customerid_param (CUSTOMER.ID), cashdrawer_param ("0" is every drawer) and orderno_param
    /// (the ticket).
    /// </remarks>
    public class Utility
    {
        /// <summary>
        /// The renderer, the report designer, the report files and the PDFs they write.
        /// </summary>
        private const string ReportFolder = @"C:\FOLLOW2\OpenReport\";
        private const string BatchFolder = @"C:\FOLLOW2\";
        private const string IniPath = @"c:\follow2\follow2.ini";

        #region Messages

        public static void ShowMessage(string message)
        {
            System.Windows.MessageBox.Show(message, "Message", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowAlert(string message)
        {
            System.Windows.MessageBox.Show(message, "Alert", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static MessageBoxResult MessageBoxQuestion(string message)
        {
            return System.Windows.MessageBox.Show(message, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Callers read .Result on the UI thread, so the box is shown here and the task is already
        /// complete when it is returned. True means Yes.
        /// </summary>
        public static Task<bool> MessageBoxQuestionAsync(string message)
        {
            return Task.FromResult(MessageBoxQuestion(message) == MessageBoxResult.Yes);
        }

        #endregion

        #region Input and checks

        /// <summary>
        /// True when the text is not empty and holds only digits and decimal points: search boxes
        /// pass their first character, and the cash drawer passes amounts such as 12.50 before it
        /// parses them.
        /// </summary>
        public static bool IsDigit(string text)
        {
            return !string.IsNullOrEmpty(text) && text.All(c => char.IsDigit(c) || c == '.');
        }

        public static bool IsNumber(string text)
        {
            return double.TryParse(text, out _);
        }

        /// <summary>
        /// The data classes call this before every save with the form they are bound to (none
        /// means nothing to check). A form is complete when no control in it has a WPF validation
        /// error left by its bindings.
        /// </summary>
        public static bool Validate(Window window)
        {
            return window == null || IsComplete(window);
        }

        public static bool Validate(Page page)
        {
            return page == null || IsComplete(page);
        }

        private static bool IsComplete(DependencyObject element)
        {
            if (Validation.GetHasError(element))
                return false;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject d && !IsComplete(d))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the box's digits laid into Globals.FormatAcct, where each "#" takes one digit
        /// and other characters are copied between digits: with "###-###-####", 5551234 gives
        /// 555-123-4 and 5551234567 gives 555-123-4567. Digits beyond the pattern are added at the
        /// end. The box gets the text with the caret at its end, so typing goes on after it.
        /// </summary>
        public static string TextBoxTextAccountFormatChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            string digits = new string(box.Text.Where(char.IsDigit).ToArray());
            StringBuilder formatted = new StringBuilder();
            int next = 0;
            foreach (char c in Globals.FormatAcct)
            {
                if (next >= digits.Length)
                    break;
                formatted.Append(c == '#' ? digits[next++] : c);
            }
            formatted.Append(digits.Substring(next));
            string result = formatted.ToString();
            if (box.Text != result)
            {
                box.Text = result;
                box.CaretIndex = result.Length;
            }
            return result;
        }

        public static string TextBoxTextUpperCaseChanged(object sender, RoutedEventArgs e)
        {
            return ((TextBox)sender).Text.ToUpper();
        }

        /// <summary>
        /// Decodes the ODBC password kept in follow2.ini. It is stored with every character moved
        /// up by <paramref name="key"/> code points (the login uses 3): "abc" is stored as "def",
        /// "pass1" as "sdvv4". Decrypt moves each character back down by the key.
        /// </summary>
        public static string Decrypt(string text, int key)
        {
            return new string(text.Select(c => (char)(c - key)).ToArray());
        }

        #endregion

        #region Reports

        /// <summary>
        /// Asks, then renders the report for the store and opens the PDF.
        /// </summary>
        public static void PrintReport(string reportname)
        {
            if (MessageBoxQuestion("Are you sure you would like to run this Report? (" + reportname + ")") != MessageBoxResult.Yes)
                return;
            RunReport(reportname, "", false, false);
        }

        /// <summary>
        /// Renders the report for one customer account (acct_param) and opens the PDF.
        /// </summary>
        public static void PrintCustomerReport(string reportname, string acct)
        {
            RunReport(reportname, Param("acct_param", acct), false, false);
        }

        // In all the date members below, print true sends the report straight to the printer
        // instead of opening it, and email true (or the window's Email button) sends it by e-mail.

        public static void PrintDateRangeReportByDateIn(string reportname, bool print)
        {
            PrintDateRangeReportByDateIn(reportname, print, false);
        }

        /// <summary>
        /// A range of dates in (the day tickets came in).
        /// </summary>
        public static void PrintDateRangeReportByDateIn(string reportname, bool print, bool email)
        {
            DateRangeReport(reportname, "Select Date In Range", "", print, email);
        }

        public static void PrintDateRangeReportByDateOut(string reportname, bool print)
        {
            PrintDateRangeReportByDateOut(reportname, print, false);
        }

        /// <summary>
        /// A range of dates out (the day tickets are due or went out).
        /// </summary>
        public static void PrintDateRangeReportByDateOut(string reportname, bool print, bool email)
        {
            DateRangeReport(reportname, "Select Date Out Range", "", print, email);
        }

        public static void PrintDateRangeReportByDate(string reportname, bool print)
        {
            DateRangeReport(reportname, "Select Date Range", "", print, false);
        }

        public static void PrintDateRangeRouteReportByDate(string reportname, bool print)
        {
            DateRangeReport(reportname, "Select Date Range for the Route", "", print, false);
        }

        /// <summary>
        /// Dates in for the customer the page has chosen (application property "customer_acct").
        /// </summary>
        public static void PrintDateRangeReportByCustomerDateIn(string reportname, bool print, bool email)
        {
            string acct = System.Windows.Application.Current.Properties["customer_acct"]?.ToString() ?? "";
            DateRangeReport(reportname, "Select Date In Range", Param("acct_param", acct), print, email);
        }

        public static void PrintDateRangeReportByDateAcct(string reportname, string acct, bool print)
        {
            DateRangeReport(reportname, "Select Date Range", Param("acct_param", acct), print, false);
        }

        /// <summary>
        /// Dates out for one cash drawer; "0" takes every drawer.
        /// </summary>
        public static void PrintDateRangeReportByDateOutCashBox(string reportname, string cashdrawer, bool print, bool email)
        {
            DateRangeReport(reportname, "Select Date Out Range", Param("cashdrawer_param", cashdrawer), print, email);
        }

        /// <summary>
        /// One day, chosen in the PrintDate window, whose Print, Preview and Email buttons choose
        /// what is done with the report.
        /// </summary>
        public static void PrintDateReportByDate(string reportname, bool print)
        {
            Globals.currentReport = reportname;
            PrintDate window = new PrintDate();
            window.Owner = null;
            window.ShowDialog();
            if (Globals.WindowStatus == false)
                return;
            string printtype = System.Windows.Application.Current.Properties["printtype"]?.ToString();
            RunReport(reportname, DateParams(), print || printtype == "print", printtype == "email" || Globals.emailit);
        }

        /// <summary>
        /// Sends two reports in one e-mail for the dates the caller has already chosen (and the
        /// chosen route): used for each hotel route's listing and billing.
        /// </summary>
        public static void PrintDateRangeReportByDateInEmail(string reportname, string reportname2, bool print, bool email, string emailaddress)
        {
            string parameters = DateParams();
            if (print)
            {
                Render(reportname, parameters, "", true, "");
                Render(reportname2, parameters, "", true, "");
            }
            if (email)
            {
                if (Render(reportname, parameters, "Report.pdf", false, "") && Render(reportname2, parameters, "Report2.pdf", false, ""))
                {
                    MailDocuments(emailaddress, Globals.StoreName + " - " + Path.GetFileNameWithoutExtension(reportname2),
                        new[] { (ReportFolder + "Report.pdf", Path.GetFileNameWithoutExtension(reportname) + ".pdf"),
                                (ReportFolder + "Report2.pdf", Path.GetFileNameWithoutExtension(reportname2) + ".pdf") },
                        Globals.SendWithTwilioInvoice);
                }
            }
        }

        /// <summary>
        /// Renders the report for the account in application property "customer_acct" and the
        /// customer's ID, for the dates the caller has already chosen, and sends the PDF through
        /// SendGrid. False when it could not be rendered or sent.
        /// </summary>
        public static bool PrintDateRangeReportByDateEmailSendGrid(string reportname, string emailaddress, string customerid)
        {
            string acct = System.Windows.Application.Current.Properties["customer_acct"]?.ToString() ?? "";
            string parameters = DateParams() + Param("acct_param", acct) + Param("customerid_param", customerid);
            if (!Render(reportname, parameters, "Report.pdf", false, ""))
                return false;
            return SendGridMail(emailaddress, Globals.StoreName + " - " + Path.GetFileNameWithoutExtension(reportname), DocumentMessage(), false,
                new[] { (ReportFolder + "Report.pdf", Path.GetFileNameWithoutExtension(reportname) + ".pdf") });
        }

        /// <summary>
        /// Opens the report in the report designer, OpenRpt.exe, beside the renderer.
        /// </summary>
        public static void EditReport(string reportname)
        {
            try
            {
                Process designer = new Process();
                designer.StartInfo.UseShellExecute = true;
                designer.StartInfo.WorkingDirectory = ReportFolder;
                designer.StartInfo.FileName = ReportFolder + "OpenRpt.exe";
                designer.StartInfo.Arguments = "\"" + ReportFolder + reportname + "\" -username=" + Globals.ODBCUser
                    + " -passwd=" + Globals.ODBCPassword + " -databaseURL=odbc:///" + Globals.ODBCName;
                designer.Start();
            }
            catch (Exception ex)
            {
                ShowAlert("Error Opening Report - " + reportname + " " + ex.Message);
            }
        }

        // The ticket members print the ticket form (a report file) of one order. print true
        // prints it to Globals.TicketPrinter, false opens it; askDate true first shows the
        // PrintDateTicket window (its date, copies and Print / Preview / Email buttons; Back or
        // Cancel sets Globals.cancelprint); email true sends it to emailaddress. Where
        // Globals.UseCashdrawerServer is set, printing is a request in the TICKETSERVER queue.

        public static void PrintDateRangeTicketByDate(string ticketname, bool print, bool askDate, string orderno)
        {
            TicketJob(ticketname, print, askDate, orderno, false, "", 0, true);
        }

        public static void PrintDateRangeTicketByDate(string ticketname, bool print, bool askDate, string orderno, bool email, string emailaddress)
        {
            TicketJob(ticketname, print, askDate, orderno, email, emailaddress, 0, true);
        }

        /// <summary>
        /// Like PrintDateRangeTicketByDate, one copy.
        /// </summary>
        public static void PrintDateRangeTicketByDate1Copy(string ticketname, bool print, bool askDate, string orderno, bool email, string emailaddress)
        {
            TicketJob(ticketname, print, askDate, orderno, email, emailaddress, 1, true);
        }

        /// <summary>
        /// The print server's own run for a queued ticket: it always prints here.
        /// </summary>
        public static void PrintDateRangeTicketByDateAuto(string ticketname, bool print, bool askDate, string orderno, bool email, string emailaddress)
        {
            TicketJob(ticketname, print, askDate, orderno, email, emailaddress, 0, false);
        }

        private static void TicketJob(string ticketname, bool print, bool askDate, string orderno, bool email, string emailaddress, int copies, bool allowServer)
        {
            Globals.currentReport = ticketname;
            string printtype = print ? "print" : "preview";
            if (askDate)
            {
                PrintDateTicket window = new PrintDateTicket();
                window.Owner = null;
                window.ShowDialog();
                if (Globals.WindowStatus == false)
                {
                    Globals.cancelprint = true;
                    return;
                }
                printtype = System.Windows.Application.Current.Properties["printtype"]?.ToString();
                if (printtype == "print" && copies == 0)
                    int.TryParse(System.Windows.Application.Current.Properties["printcopies"]?.ToString(), out copies);
            }
            if (copies < 1 && !int.TryParse(Globals.DefaultTicketCopies, out copies))
                copies = 1;
            if (printtype == "email")
                email = true;

            string parameters = Param("orderno_param", orderno) + (askDate ? DateParams() : "");
            if (printtype == "print")
            {
                if (allowServer && Globals.UseCashdrawerServer)
                {
                    QueueTicketServer(orderno);
                }
                else
                {
                    for (int i = 0; i < copies; i++)
                        Render(ticketname, parameters, "", true, Globals.TicketPrinter);
                }
            }
            else if (!email)
            {
                if (Render(ticketname, parameters, "Ticket.pdf", false, ""))
                    ViewPdf(ticketname, "Ticket.pdf");
            }
            if (email)
            {
                if (string.IsNullOrEmpty(emailaddress))
                    emailaddress = TicketCustomerEmail(orderno);
                if (emailaddress != "" && Render(ticketname, parameters, "Ticket.pdf", false, ""))
                {
                    MailDocuments(emailaddress, "Ticket # " + orderno + " - " + Globals.StoreName,
                        new[] { (ReportFolder + "Ticket.pdf", "Ticket " + orderno + ".pdf") }, Globals.SendWithTwilioInvoice);
                }
            }
        }

        /// <summary>
        /// The e-mail address of the customer on the order; "" (and a message) when it has none.
        /// </summary>
        private static string TicketCustomerEmail(string orderno)
        {
            string email = "";
            try
            {
                using (SqlConnection connection = new SqlConnection(Globals.DBSQLLocalConnection))
                using (SqlCommand command = new SqlCommand("SELECT TOP 1 C.EMAIL FROM INVOICE I INNER JOIN CUSTOMER C ON C.ACCT = I.ACCT AND C.STORE = I.STORE WHERE I.STORE = @store AND I.ORDERNO = @orderno", connection))
                {
                    command.Parameters.AddWithValue("@store", Globals.StoreNo);
                    command.Parameters.AddWithValue("@orderno", orderno);
                    connection.Open();
                    email = Convert.ToString(command.ExecuteScalar()) ?? "";
                }
            }
            catch (Exception ex)
            {
                ShowAlert("Ticket # " + orderno + " not sent: " + ex.Message);
                return "";
            }
            if (email == "")
                ShowAlert("The customer on Ticket # " + orderno + " has no e-mail address.");
            return email;
        }

        /// <summary>
        /// Shows the PrintDateRange window (its heading says which dates), then runs the report
        /// for the chosen dates.
        /// </summary>
        private static void DateRangeReport(string reportname, string heading, string parameters, bool print, bool email)
        {
            Globals.currentReport = reportname;
            PrintDateRange window = new PrintDateRange();
            window.Owner = null;
            window.StatusTextBlock.Text = heading;
            window.ShowDialog();
            if (Globals.WindowStatus == false)
                return;
            RunReport(reportname, DateParams() + parameters, print, email || Globals.emailit);
        }

        /// <summary>
        /// Prints, e-mails to the manager (Globals.ManagersEmail) or, when neither, opens the
        /// report.
        /// </summary>
        private static void RunReport(string reportname, string parameters, bool print, bool email)
        {
            PleaseWait wait = new PleaseWait();
            wait.Owner = null;
            wait.Show();
            if (print)
                Render(reportname, parameters, "", true, "");
            if (email && Render(reportname, parameters, "Report.pdf", false, ""))
            {
                MailDocuments(Globals.ManagersEmail, Globals.StoreName + " - " + Path.GetFileNameWithoutExtension(reportname),
                    new[] { (ReportFolder + "Report.pdf", Path.GetFileNameWithoutExtension(reportname) + ".pdf") }, Globals.SendWithTwilioInvoice);
            }
            bool view = !print && !email && Render(reportname, parameters, "Report.pdf", false, "");
            wait.Close();
            if (view)
                ViewPdf(reportname, "Report.pdf");
        }

        /// <summary>
        /// Runs RPTrender.exe on the report and waits for it: to the printer (the given one, or
        /// the default when empty) when print is true, otherwise to pdffile in the report folder,
        /// which is deleted first. True when the printout was sent or the PDF was written.
        /// </summary>
        private static bool Render(string reportname, string parameters, string pdffile, bool print, string printer)
        {
            Globals.ReportFileName = reportname;
            if (!print)
            {
                try
                {
                    File.Delete(ReportFolder + pdffile);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                    return false;
                }
            }

            string args = "\"" + ReportFolder + reportname + "\" -param=store_param:integer=" + Globals.StoreNo + parameters + " " + Globals.AdditionalFilter
                + " -username=" + Globals.ODBCUser + " -passwd=" + Globals.ODBCPassword;
            if (print)
                args += " -print" + (string.IsNullOrEmpty(printer) ? "" : " \"-printerName=" + printer + "\"");
            else
                args += "  -pdf -outpdf=" + pdffile;
            args += "  -close -databaseURL=odbc:///" + Globals.ODBCName;

            try
            {
                Process renderer = new Process();
                renderer.StartInfo.FileName = ReportFolder + "RPTrender.exe";
                renderer.StartInfo.Arguments = args;
                renderer.StartInfo.WorkingDirectory = ReportFolder;
                renderer.Start();
                renderer.WaitForExit();
                renderer.Close();
            }
            catch
            {
                ShowAlert("Error Running Report - " + reportname);
                return false;
            }
            if (!print && !File.Exists(ReportFolder + pdffile))
            {
                ShowAlert("Error Running Report - " + reportname);
                return false;
            }
            return true;
        }

        private static void ViewPdf(string reportname, string pdffile)
        {
            try
            {
                Process.Start(new ProcessStartInfo(ReportFolder + pdffile) { UseShellExecute = true, WorkingDirectory = ReportFolder });
            }
            catch
            {
                ShowAlert("Error Running Report - " + reportname);
            }
        }

        private static string DateParams()
        {
            string parameters = Param("datefrom_param", Globals.DateFrom) + Param("dateto_param", Globals.DateTo);
            string route = System.Windows.Application.Current.Properties["route"]?.ToString() ?? "";
            if (route != "")
                parameters += Param("route_param", route);
            return parameters;
        }

        private static string Param(string name, string value)
        {
            return " \"-param=" + name + ":string=" + value + "\"";
        }

        #endregion

        #region E-mail and texts

        // The 6-argument senders take (to, subject, body, html, attachment file, attachment name):
        // html true sends the body as HTML; an empty file sends no attachment. A recipient with no
        // "@" is a phone number and gets a text (subject and body) through Twilio, with the
        // TWILIOACCOUNTID, TWILIOTOKEN and TWILIOPHONENUMBER keys of follow2.ini [DEFAULT].

        public static void SendEmail(string to, string subject, string body)
        {
            SendEmail(to, subject, body, false, "", "");
        }

        /// <summary>
        /// Sends through the store's SMTP server (Globals.SmtpServer, EmailPort, EmailFrom and
        /// EmailPassword).
        /// </summary>
        public static void SendEmail(string to, string subject, string body, bool html, string attachment, string attachmentname)
        {
            Deliver(to, subject, body, html, Attachments(attachment, attachmentname), false);
        }

        public static void SendEmailTwilio(string to, string subject, string body)
        {
            SendEmailTwilio(to, subject, body, false, "", "");
        }

        /// <summary>
        /// Sends through Twilio SendGrid where the e-mail settings have "Send with Twilio"
        /// (Globals.SendWithTwilio), otherwise through the SMTP server.
        /// </summary>
        public static void SendEmailTwilio(string to, string subject, string body, bool html, string attachment, string attachmentname)
        {
            Deliver(to, subject, body, html, Attachments(attachment, attachmentname), Globals.SendWithTwilio);
        }

        /// <summary>
        /// Marketing goes through Twilio SendGrid (or a text). False when it was not sent, for
        /// example when the account's sending limit is reached.
        /// </summary>
        public static bool SendEmailMarketing(string to, string subject, string body, bool html, string attachment, string attachmentname)
        {
            return Deliver(to, subject, body, html, Attachments(attachment, attachmentname), true);
        }

        /// <summary>
        /// Sends the notice with the amount due (in cents, as the mark-ready page passes it) and a
        /// card payment link for it, through the SMTP server (or a text).
        /// </summary>
        public static Task SendEmailBillAsync(string to, string subject, string body, string amountcents, string orderno, bool html)
        {
            return SendBillAsync(to, subject, body, amountcents, orderno, html, false);
        }

        /// <summary>
        /// As SendEmailBillAsync, through Twilio SendGrid where "Send with Twilio" is set.
        /// </summary>
        public static Task SendEmailBillTwilioAsync(string to, string subject, string body, string amountcents, string orderno, bool html)
        {
            return SendBillAsync(to, subject, body, amountcents, orderno, html, Globals.SendWithTwilio);
        }

        /// <summary>
        /// The link is a Stripe payment for the amount (keys StripeKey and StripePublishableKey
        /// of cc.ini) on the same checkout page the payment window uses.
        /// </summary>
        private static async Task SendBillAsync(string to, string subject, string body, string amountcents, string orderno, bool html, bool viaSendGrid)
        {
            if (!long.TryParse(amountcents, out long cents))
            {
                ShowAlert("Bill not sent for Ticket # " + orderno + ": the amount due " + amountcents + " is not a number.");
                return;
            }
            string link;
            try
            {
                IniFileHidden cc = new IniFileHidden("c:\\follow2\\cc");
                string secretKey = cc.GetValue("DEFAULT", "StripeKey", "");
                string publishableKey = cc.GetValue("DEFAULT", "StripePublishableKey", "");
                StripePaymentIntentResult intent = await Task.Run(() => new StripeCreditCardProcessor(secretKey, orderno).CreatePaymentIntent(cents, "usd", orderno));
                link = "https://www.checkout.example/stripcharge.html" +
                    "?publishable_key=" + Uri.EscapeDataString(publishableKey) +
                    "&clientSecret=" + Uri.EscapeDataString(intent.ClientSecret);
            }
            catch (Exception ex)
            {
                ShowAlert("Bill not sent for Ticket # " + orderno + ": " + ex.Message);
                return;
            }
            string amount = (cents / 100m).ToString("F2");
            string bill = html
                ? body + "<p>Amount due: $" + amount + " for Ticket # " + orderno + "</p><p><a href=\"" + link + "\">Pay now</a></p>"
                : body + "\n\nAmount due: $" + amount + " for Ticket # " + orderno + "\nPay now: " + link;
            Deliver(to, subject, bill, html, Attachments("", ""), viaSendGrid);
        }

        /// <summary>
        /// Sends documents (the PDFs of reports and tickets) with the e-mail message of the
        /// e-mail settings (EMAILMESSAGE in follow2.ini [DEFAULT]).
        /// </summary>
        private static void MailDocuments(string to, string subject, (string File, string Name)[] files, bool viaSendGrid)
        {
            if (string.IsNullOrEmpty(to))
            {
                ShowAlert("There is no e-mail address to send " + subject + " to.");
                return;
            }
            Deliver(to, subject, DocumentMessage(), false, files, viaSendGrid);
        }

        private static string DocumentMessage()
        {
            string message = new IniFile(IniPath).GetValue("DEFAULT", "EMAILMESSAGE", "");
            return message != "" ? message : "Attached from " + Globals.StoreName + ".";
        }

        private static (string File, string Name)[] Attachments(string file, string name)
        {
            if (string.IsNullOrEmpty(file))
                return new (string, string)[0];
            return new[] { (file, string.IsNullOrEmpty(name) ? Path.GetFileName(file) : name) };
        }

        private static bool Deliver(string to, string subject, string body, bool html, (string File, string Name)[] files, bool viaSendGrid)
        {
            if (string.IsNullOrWhiteSpace(to))
                return false;
            if (!to.Contains("@"))
                return SendText(to, subject + "\n" + body);
            return viaSendGrid ? SendGridMail(to, subject, body, html, files) : SendSmtp(to, subject, body, html, files);
        }

        private static bool SendSmtp(string to, string subject, string body, bool html, (string File, string Name)[] files)
        {
            try
            {
                using (MailMessage mail = new MailMessage(Globals.EmailFrom, to, subject, body))
                using (SmtpClient smtp = new SmtpClient(Globals.SmtpServer, int.Parse(Globals.EmailPort)))
                {
                    mail.IsBodyHtml = html;
                    foreach (var file in files)
                        mail.Attachments.Add(new System.Net.Mail.Attachment(file.File) { Name = file.Name });
                    smtp.EnableSsl = true;
                    smtp.Credentials = new NetworkCredential(Globals.EmailFrom, Globals.EmailPassword);
                    smtp.Send(mail);
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowAlert("E-mail to " + to + " not sent: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Twilio SendGrid, with the API key in SENDGRIDKEY of follow2.ini [DEFAULT], from
        /// Globals.EmailFrom.
        /// </summary>
        private static bool SendGridMail(string to, string subject, string body, bool html, (string File, string Name)[] files)
        {
            try
            {
                string apiKey = new IniFile(IniPath).GetValue("DEFAULT", "SENDGRIDKEY", "");
                SendGridMessage mail = MailHelper.CreateSingleEmail(new EmailAddress(Globals.EmailFrom, Globals.StoreName), new EmailAddress(to), subject,
                    html ? null : body, html ? body : null);
                foreach (var file in files)
                    mail.AddAttachment(file.Name, Convert.ToBase64String(File.ReadAllBytes(file.File)), "application/pdf");
                SendGridClient client = new SendGridClient(apiKey);
                Response response = Task.Run(() => client.SendEmailAsync(mail)).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    string reason = Task.Run(() => response.Body.ReadAsStringAsync()).GetAwaiter().GetResult();
                    ShowAlert("E-mail to " + to + " not sent: " + response.StatusCode + " " + reason);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowAlert("E-mail to " + to + " not sent: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A text through Twilio. A number without "+" is taken as a US number when it has ten
        /// digits (555-123-4567 goes to +15551234567).
        /// </summary>
        private static bool SendText(string to, string text)
        {
            try
            {
                IniFile ini = new IniFile(IniPath);
                string digits = new string(to.Where(char.IsDigit).ToArray());
                string number = !to.Trim().StartsWith("+") && digits.Length == 10 ? "+1" + digits : "+" + digits;
                TwilioClient.Init(ini.GetValue("DEFAULT", "TWILIOACCOUNTID", ""), ini.GetValue("DEFAULT", "TWILIOTOKEN", ""));
                MessageResource.Create(
                    to: new Twilio.Types.PhoneNumber(number),
                    from: new Twilio.Types.PhoneNumber(ini.GetValue("DEFAULT", "TWILIOPHONENUMBER", "")),
                    body: text);
                return true;
            }
            catch (Exception ex)
            {
                ShowAlert("Text to " + to + " not sent: " + ex.Message);
                return false;
            }
        }

        #endregion

        #region Cash drawer and batch files

        /// <summary>
        /// Opens the drawer: where this station uses the print server (Globals.UseCashdrawerServer)
        /// the request "-999" goes to the TICKETSERVER queue; otherwise, where the station has a
        /// drawer (Globals.UseCashdrawer), cashdrawer.bat runs here.
        /// </summary>
        public static void OpenDrawer()
        {
            if (Globals.UseCashdrawerServer)
                QueueTicketServer("-999");
            else if (Globals.UseCashdrawer)
                CallBatch(BatchFolder + "cashdrawer.bat");
        }

        /// <summary>
        /// Runs the batch file without a window and waits for it to end.
        /// </summary>
        public static void CallBatch(string batchfile)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(batchfile)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                using (Process process = Process.Start(psi))
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                ShowAlert(batchfile + ": " + ex.Message);
            }
        }

        /// <summary>
        /// A request for the print server's poll (MainWindowViewModel.TimerCallback): an order
        /// number to print its ticket, or "-999" to open the drawer.
        /// </summary>
        private static void QueueTicketServer(string orderno)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(Globals.DBSQLLocalConnection))
                using (SqlCommand command = new SqlCommand("INSERT INTO TICKETSERVER (STORENO, ORDERNO, STATUS) VALUES (@store, @orderno, 'OPEN')", connection))
                {
                    command.Parameters.AddWithValue("@store", Globals.StoreNo);
                    command.Parameters.AddWithValue("@orderno", orderno);
                    connection.Open();
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ShowAlert("The print server did not get the request: " + ex.Message);
            }
        }

        #endregion
    }
}
