/*
 * Loads one store's row from the STORE table into a table wrapper and shows its email fields and
 * flags, with the message text and Twilio settings read from an ini file. Each edit is written
 * back at once. Database-backed fields update the row and call Save. Ini-backed fields set a key
 * and save the file. Most handlers also copy the value into Globals. DataContext first points at
 * the page, then is replaced by the loaded DataTable.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using static System.Net.WebRequestMethods;

using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Data.SQLite;

namespace Wpf.Ui.Gallery.Views.Pages;

public partial class EmailSettingsPage : Page, INavigableView<SettingsViewModel>
{
    public SettingsViewModel ViewModel { get; }
    /// <summary>
    /// Holds the single store row. Every database-backed handler writes through it and then calls
    /// Save.
    /// </summary>
    private TableDataAccessSQLServerPage storeCollection;
    /// <summary>
    /// InitializeComponent runs before this is assigned, and TextChanged can fire during it. That
    /// is why the ini handlers test it for null first.
    /// </summary>
    IniFile MyIni;

    public EmailSettingsPage(SettingsViewModel viewModel)
    {
        ViewModel = viewModel;
        DataContext = this;

        Globals.currentwindow = "EmailSettingsPage";

        InitializeComponent();
        //Init other fields
        MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
        // Single quotes in the store number are doubled so the value stays inside the SQL literal;
        // a'b becomes 'a''b'. TOP 1 keeps only the first matching row.
        string ssql = "SELECT TOP 1 ID,SMTPSERVER,SENDEREMAIL,SENDERPASSWORD,EMAILPORT,GUID,SENDEMAILREADY,SENDEMAILTICKET,TWILIOCOUNT,TWILIOLIMIT FROM STORE WHERE STORE = '" + Convert.ToString(Globals.StoreNo)?.Replace("'", "''") + "'";

        // STORE is the table and ID the key column. ID is also in the SELECT list above.
        storeCollection = new TableDataAccessSQLServerPage("STORE", "ID", this);

        storeCollection.LoadDataTableFromSQL(ssql);
        // Replaces the page as DataContext with the loaded table, so bindings see the store
        // columns rather than the page.
        DataContext = storeCollection.dt;

        // Missing ini keys give an empty string here and false for the boolean keys below.
        EmailMessage.Text = MyIni.GetValue("DEFAULT", "EMAILMESSAGE", "");
        TWILIOACCOUNTID.Text = MyIni.GetValue("DEFAULT", "TWILIOACCOUNTID", "");
        TWILIOTOKEN.Text = MyIni.GetValue("DEFAULT", "TWILIOTOKEN", "");
        TWILIOPHONENUMBER.Text = MyIni.GetValue("DEFAULT", "TWILIOPHONENUMBER", "");
        // The two email checkboxes come from the database row, while the two Twilio checkboxes
        // come from the ini file.
        SendEmailReady.IsChecked = storeCollection.GetBooleanColumnByName("SENDEMAILREADY");
        SendEmailTicket.IsChecked = storeCollection.GetBooleanColumnByName("SENDEMAILTICKET");
        SendWithTwilio.IsChecked = MyIni.GetBooleanValue("DEFAULT", "USETWILIO", false);
        SendWithTwilioInvoice.IsChecked = MyIni.GetBooleanValue("DEFAULT", "USETWILIOINVOICE", false);

    }

    private void Click_Maximize(object sender, RoutedEventArgs e)
    {
        // Stores the current Globals.MaximizeWindow value without toggling it, then applies it to
        // the main window.
        MyIni.SetBooleanValue("DEFAULT", "MAXIMIZE", Globals.MaximizeWindow);
        MyIni.Save();
        if (Globals.MaximizeWindow)
        {
            Application.Current.MainWindow.WindowState = WindowState.Maximized;
        }
        else
        {
            Application.Current.MainWindow.WindowState = WindowState.Normal;
        }
    }
    private void Click_smtp(object sender, RoutedEventArgs e) { }

    private void Click_EmailReady(object sender, RoutedEventArgs e)
    {
        // The cast needs IsChecked to be true or false; a null third state would throw.
        Globals.SendEmailReady = (bool)SendEmailReady.IsChecked;
        storeCollection.SetColumnBooleanByName("SENDEMAILREADY", Globals.SendEmailReady);
        storeCollection.Save();
        // Reads the flag back from the row after saving, so the checkbox shows what was stored.
        SendEmailReady.IsChecked = storeCollection.GetBooleanColumnByName("SENDEMAILREADY");
    }
    private void EmailFromEvent(object sender, TextChangedEventArgs e) { }

    private void EmailFromport(object sender, TextChangedEventArgs e)
    {
        // Only a value that differs from the global is written. Text matching Globals.EmailPort
        // causes no save.
        if (Globals.EmailPort != Emailport.Text)
        {
            Globals.EmailPort = Emailport.Text;
            storeCollection.SetColumnByName("EMAILPORT", Globals.EmailPort);
            storeCollection.Save();
        }
    }

    private void EmailAddressClick(object sender, TextChangedEventArgs e)
    {
        // Same compare-then-save pattern as the port, for the SENDEREMAIL column.
        if (Globals.EmailFrom != EmailAddress.Text)
        {
            Globals.EmailFrom = EmailAddress.Text;
            storeCollection.SetColumnByName("SENDEREMAIL", Globals.EmailFrom);
            storeCollection.Save();
        }
    }

    private void EmailpasswordClick(object sender, TextChangedEventArgs e)
    {
        // Same compare-then-save pattern, for the SENDERPASSWORD column.
        if (Globals.EmailPassword != Emailpassword.Text)
        {
            Globals.EmailPassword = Emailpassword.Text;
            storeCollection.SetColumnByName("SENDERPASSWORD", Globals.EmailPassword);
            storeCollection.Save();
        }
    }

    private void Emailsmtpclick(object sender, TextChangedEventArgs e)
    {
        // Same compare-then-save pattern, for the SMTPSERVER column.
        if (Globals.SmtpServer != Emailsmtp.Text)
        {
            Globals.SmtpServer = Emailsmtp.Text;
            storeCollection.SetColumnByName("SMTPSERVER", Globals.SmtpServer);
            storeCollection.Save();
        }
    }

    private void Click_EmailTicket(object sender, RoutedEventArgs e)
    {
        // Same write, save and read-back sequence as Click_EmailReady, for SENDEMAILTICKET.
        Globals.EmailTicket = (bool)SendEmailTicket.IsChecked;
        storeCollection.SetColumnBooleanByName("SENDEMAILTICKET", Globals.EmailTicket);
        storeCollection.Save();
        SendEmailTicket.IsChecked = storeCollection.GetBooleanColumnByName("SENDEMAILTICKET");
    }

    private void EmailMessageClick(object sender, TextChangedEventArgs e)
    {
        if (MyIni != null)
        {
            // Every keystroke rewrites the key and saves the whole ini file.
            MyIni.SetValue("DEFAULT", "EMAILMESSAGE", EmailMessage.Text);
            MyIni.Save();
        }
    }

    private void EmailLoginButton(object sender, RoutedEventArgs e)
    {
        ViewModel.OnCardClick("Taltano");
    }

    private void Click_SendWithTwilioInvoice(object sender, RoutedEventArgs e)
    {
        if (MyIni != null)
        {
            // Updates the global before the ini, so the running app follows the checkbox even
            // before the file is read again.
            Globals.SendWithTwilioInvoice = (bool)SendWithTwilioInvoice.IsChecked;
            MyIni.SetBooleanValue("DEFAULT", "USETWILIOINVOICE", Globals.SendWithTwilioInvoice);
            MyIni.Save();
        }
    }

    private void Click_SendWithTwilio(object sender, RoutedEventArgs e)
    {
        if (MyIni != null)
        {
            Globals.SendWithTwilio = (bool)SendWithTwilio.IsChecked;
            MyIni.SetBooleanValue("DEFAULT", "USETWILIO", Globals.SendWithTwilio);
            MyIni.Save();
        }
    }

    private void TWILIOACCOUNTIDClick(object sender, TextChangedEventArgs e)
    {
        if (MyIni != null)
        {
            // Each Twilio text field maps to an ini key of the same name under DEFAULT.
            MyIni.SetValue("DEFAULT", "TWILIOACCOUNTID", TWILIOACCOUNTID.Text);
            MyIni.Save();
        }
    }

    private void TWILIOTOKENClick(object sender, TextChangedEventArgs e)
    {
        if (MyIni != null)
        {
            MyIni.SetValue("DEFAULT", "TWILIOTOKEN", TWILIOTOKEN.Text);
            MyIni.Save();
        }
    }

    private void TWILIOPHONENUMBERClick(object sender, TextChangedEventArgs e)
    {
        if (MyIni != null)
        {
            MyIni.SetValue("DEFAULT", "TWILIOPHONENUMBER", TWILIOPHONENUMBER.Text);
            MyIni.Save();
        }
    }

    private void TWILIOCOUNTClick(object sender, TextChangedEventArgs e)
    {
        // Unlike the email fields, there is no comparison here. Every change writes the raw text
        // to the row and saves.
        storeCollection.SetColumnByName("TWILIOCOUNT", TWILIOCOUNT.Text);
        storeCollection.Save();
    }

    private void TWILIOLIMITClick(object sender, TextChangedEventArgs e)
    {
        // Same unconditional write and save as TWILIOCOUNT.
        storeCollection.SetColumnByName("TWILIOLIMIT", TWILIOLIMIT.Text);
        storeCollection.Save();
    }
}
