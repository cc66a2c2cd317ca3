/*
 * Shows and edits one store's ticket settings. Store-wide values are kept in a single STORE row,
 * loaded through a table accessor and used as the page's DataContext. Per-station values are kept
 * in an INI settings file. The constructor loads both sources and fills the controls. After that,
 * each change or click handler writes its one value straight back and saves at once. Most handlers
 * also copy the value into Globals. The constructor must have created storeCollection and MyIni
 * before any handler can run, because every handler uses one of them without a null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;

namespace Wpf.Ui.Gallery.Views.Pages;

public partial class TicketSettingsPage : INavigableView<SettingsViewModel>
{
    /// <summary>
    /// Exposed to satisfy INavigableView; nothing on this page reads it after the constructor
    /// stores it.
    /// </summary>
    public SettingsViewModel ViewModel { get; }

    /// <summary>
    /// Shared by every INI-backed handler, each of which pairs SetValue with an immediate Save.
    /// </summary>
    public IniFile MyIni;

    /// <summary>
    /// Holds the single STORE row; its dt table is the page's DataContext, and handlers read and
    /// write that row's columns by name.
    /// </summary>
    TableDataAccessSQLServerPage storeCollection;

    public TicketSettingsPage(SettingsViewModel viewModel)
    {
        ViewModel = viewModel;
        Globals.currentwindow = "SettingPage";
        InitializeComponent();
        // The escaped literal yields two backslashes after the drive letter, and the file sits at
        // a fixed path rather than one taken from configuration.
        MyIni = new IniFile("c:\\\\follow2\\follow2.ini");

        // TOP 1 limits the result to at most one row. The store number is turned into a string,
        // with null becoming empty, and its single quotes are doubled, so O'Neil is sent as
        // O''Neil inside the quoted literal.
        string theSql = "SELECT TOP 1 " +
                                "ID," +
                                "TAXRATE," +
                                "ENVIRONMENTAL," +
                                "RUSHFEE," +
                                "GUID," +
                                "DSTATUS," +
                                "DCLASS," +
                                "DAYSTOPICKUP," +
                                "TICKETCOPIES," +
                                "USEPRICELEVEL," +
                                "AUTOSTARCH," +
                                "DEFAULTNEWTAXABLE," +
                                "MAXITEMS, PICKUPTIME, INCLUDEPRICE,ORDERNO FROM STORE WHERE STORE = '" + (Globals.StoreNo + "").Replace("'", "''") + "'";

        // The accessor is given the table name and ID as its key column, and ID is also in the
        // select list above.
        storeCollection = new TableDataAccessSQLServerPage("STORE", "ID", this);
        storeCollection.LoadDataTableFromSQL(theSql);
        this.DataContext = storeCollection.dt;

        // Where a key is missing, these defaults apply: ITEMCODE and INCLUDEPRICE are off,
        // SKIPSUNDAY is on, and the printers default to local shares named Ticket and Tag.
        ItemCode.IsChecked = MyIni.GetBooleanValue("DEFAULT", "ITEMCODE", false);
        IncludePrice.IsChecked = MyIni.GetBooleanValue("DEFAULT", "INCLUDEPRICE", false);
        AutoPopupStarch.IsChecked = storeCollection.GetBooleanColumnByName("AUTOSTARCH");
        PriceLevels.IsChecked = storeCollection.GetBooleanColumnByName("USEPRICELEVEL");
        SkipSunday.IsChecked = MyIni.GetBooleanValue("DEFAULT", "SKIPSUNDAY", true);
        DefaultNewTaxable.IsChecked = storeCollection.GetBooleanColumnByName("DEFAULTNEWTAXABLE");

        TicketName.Text = MyIni.GetValue("TICKETS", "TICKETPRINTER", "\\\\localhost\\Ticket");
        TagName.Text = MyIni.GetValue("TICKETS", "TAGPRINTER", "\\\\localhost\\Tag");
        STATIONNO.Text = MyIni.GetValue("TICKETS", "STATIONNO", "1");
        // The comparison is case-sensitive, so only the exact text TRUE takes the order number
        // from the settings file ([TICKETS] ORDERNO, the counter GetNextValue reads) instead of
        // the STORE row.
        if (MyIni.GetValue("DATABASE", "REPLICATE", "") == "TRUE")
            ORDERNO.Text = MyIni.GetValue("TICKETS", "ORDERNO", "");
        else
            ORDERNO.Text = storeCollection.GetColumnByName("ORDERNO");
        TICKETFORM.Text = MyIni.GetValue("TICKETS", "TICKETFORM", "");
        TICKETQUICK.Text = MyIni.GetValue("TICKETS", "TICKETQUICK", "TICKETQUICK.XML");
        TICKETDELIVERY.Text = MyIni.GetValue("TICKETS", "TICKETDELIVERY", "TICKETDELIVERY.XML");
        TICKETHOTEL.Text = MyIni.GetValue("TICKETS", "TICKETHOTEL", "TICKETHOTEL.XML");
        ManagerEmail.Text = MyIni.GetValue("DEFAULT", "MANAGEREMAIL", "");

        TICKETNAMEXML.Text = MyIni.GetValue("TICKETS", "XMLTICKET", "TICKET.XML");
        Drawer.Text = MyIni.GetValue("DEFAULT", "CASHDRAWER", "1");
    }

    private void Click_Transaction(object sender, RoutedEventArgs e)
    {
    }

    private void Click_Maximize(object sender, RoutedEventArgs e)
    {
    }

    private void TaxChangeEvent(object sender, TextChangedEventArgs e)
    {
        try
        {
            // Compares against Globals.TaxRate rather than the row. Empty or non-numeric text
            // makes double.Parse throw, which lands in the catch and shows the message. Typing 8.5
            // stores the text 8.50 because of the F2 format.
            if (Globals.TaxRate == double.Parse(TAXRATE.Text))
                return;
            Globals.TaxRate = double.Parse(TAXRATE.Text);
            storeCollection.SetColumnByName("TAXRATE", Globals.TaxRate.ToString("F2"));
            storeCollection.Save();
        }
        catch
        {
            Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");

        }
    }

    private void DSTATUSEvent(object sender, TextChangedEventArgs e)
    {
        try
        {
            // Like the tax handler, this checks Globals and not the STORE row, so the row is
            // written only when the global value differs.
            if (Globals.DefaultStatus == DSTATUS.Text)
                return;
            Globals.DefaultStatus = DSTATUS.Text;
            storeCollection.SetColumnByName("DSTATUS", Globals.DefaultStatus);
            storeCollection.Save();
        }
        catch
        {
            Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
        }
    }

    private void DCLASSEvent(object sender, TextChangedEventArgs e)
    {
        try
        {
            // When the box text already matches the stored column, the handler returns without
            // setting or saving, so repeated events with no new value write nothing.
            if (storeCollection.GetColumnByName("DCLASS") == DCLASS.Text)
                return;
            Globals.DefaultClass = DCLASS.Text;
            storeCollection.SetColumnByName("DCLASS", Globals.DefaultClass);
            storeCollection.Save();
        }
        catch
        {
            Utility.ShowMessage("You need to enter a number.  ie.  10%  enter a 10.  For 8.5%  enter 8.5");
        }
    }

    private void DAYSTOPICKUPEvent(object sender, TextChangedEventArgs e)
    {
        // There is no try block here, so a failure in SetColumnByName or Save propagates to the
        // caller instead of showing a message.
        if (storeCollection.GetColumnByName("DAYSTOPICKUP") == DAYSTOPICKUP.Text)
            return;
        Globals.DefaultDaysToPickup = DAYSTOPICKUP.Text;
        storeCollection.SetColumnByName("DAYSTOPICKUP", Globals.DefaultDaysToPickup);
        storeCollection.Save();

    }

    private void TICKETCOPIESEvent(object sender, TextChangedEventArgs e)
    {
        try
        {
            // Copies and maximum items are stored as the raw text typed, with no numeric parse;
            // only an exception from the accessor reaches the catch.
            if (storeCollection.GetColumnByName("TICKETCOPIES") == TICKETCOPIES.Text)
                return;
            Globals.DefaultTicketCopies = TICKETCOPIES.Text;
            storeCollection.SetColumnByName("TICKETCOPIES", Globals.DefaultTicketCopies);
            storeCollection.Save();
        }
        catch
        {
            Utility.ShowMessage("You need to enter a Default Number of Ticket Copies");
        }
    }
    private void Click_PriceLevel(object sender, RoutedEventArgs e)
    {
        // The cast from bool? assumes a two-state checkbox; a null IsChecked would throw. The
        // value is written as the text True or False.
        Globals.UsePriceLevel = (bool)PriceLevels.IsChecked;
        storeCollection.SetColumnByName("USEPRICELEVEL", Globals.UsePriceLevel.ToString());
        storeCollection.Save();

    }

    private void Click_AutoPopupStarch(object sender, RoutedEventArgs e)
    {
        Globals.AutoPopupStarch = (bool)AutoPopupStarch.IsChecked;
        storeCollection.SetColumnByName("AUTOSTARCH", Globals.AutoPopupStarch.ToString());
        storeCollection.Save();
    }

    private void Click_DefaultNewTaxable(object sender, RoutedEventArgs e)
    {
        Globals.DefaultNewTaxable = (bool)DefaultNewTaxable.IsChecked;
        // Unlike the two checkbox handlers above, this one writes through the accessor's boolean
        // setter rather than a string.
        storeCollection.SetColumnBooleanByName("DEFAULTNEWTAXABLE",Globals.DefaultNewTaxable);
        storeCollection.Save();

    }

    private void MAXITEMSEvent(object sender, TextChangedEventArgs e)
    {
        try
        {
            if (storeCollection.GetColumnByName("MAXITEMS") == MAXITEMS.Text)
                return;   
            Globals.MaxItems = MAXITEMS.Text; 
            storeCollection.SetColumnByName("MAXITEMS", Globals.MaxItems);
            storeCollection.Save();
        }
        catch
        {
            Utility.ShowMessage("You need to enter a Default Number");
        }

    }

    private void TicketPrinterEvent(object sender, TextChangedEventArgs e)
    {
        // An empty box is skipped, so clearing the field keeps the last saved printer. Each
        // keystroke otherwise saves, so typing a share name stores every partial prefix along the
        // way.
        if (TicketName.Text == "")
            return;
     

        MyIni.SetValue("TICKETS", "TICKETPRINTER", TicketName.Text);
        MyIni.Save();
    }

    private void TicketNameEvent(object sender, TextChangedEventArgs e)
    {
   
    }

    private void DrawerEvent(object sender, TextChangedEventArgs e)
    {
        // The drawer, email, station and XML ticket handlers use the same empty-text guard as the
        // printer handlers.
        if (Drawer.Text == "")
            return;
        MyIni.SetValue("DEFAULT", "CASHDRAWER", Drawer.Text);
        MyIni.Save();
    }

    private void ManagerEmailEvent(object sender, TextChangedEventArgs e)
    {
        if (ManagerEmail.Text == "")
            return;
        MyIni.SetValue("DEFAULT", "MANAGEREMAIL", ManagerEmail.Text);
        MyIni.Save();
    }
    private void PICKUPTIMEEvent(object sender, TextChangedEventArgs e)
    {
        try
        {
            if (storeCollection.GetColumnByName("PICKUPTIME") == PICKUPTIME.Text)
                return;
            Globals.pickuptime = PICKUPTIME.Text;
            storeCollection.SetColumnByName("PICKUPTIME", Globals.pickuptime);
            storeCollection.Save();
        }
        catch
        {
            Utility.ShowMessage("You need to enter a Default Number");
        }
    }

    private void Click_IncludePrice(object sender, RoutedEventArgs e)
    {
        // Include price, skip Sunday and item code are per-station: they go only to the INI file
        // and Globals, not to the STORE row.
        Globals.IncludePrice = (bool)IncludePrice.IsChecked;
        MyIni.SetBooleanValue("DEFAULT", "INCLUDEPRICE", (bool)IncludePrice.IsChecked);
        MyIni.Save();
    }

    private void TagNamePrinterEvent(object sender, TextChangedEventArgs e)
    {
        if (TagName.Text == "")
            return;

        MyIni.SetValue("TICKETS", "TAGPRINTER", TagName.Text);
        MyIni.Save();

    }

    private void Click_SkipSunday(object sender, RoutedEventArgs e)
    {
        Globals.SkipSundays = (bool)SkipSunday.IsChecked;
        MyIni.SetBooleanValue("DEFAULT", "SKIPSUNDAY", (bool)SkipSunday.IsChecked);
        MyIni.Save();
    }

    private void StationNoEvent(object sender, TextChangedEventArgs e)
    {
        if (STATIONNO.Text == "")
            return;
        MyIni.SetValue("TICKETS", "STATIONNO", STATIONNO.Text);
        MyIni.Save();
    }

    private void OrderNoEvent(object sender, TextChangedEventArgs e)
    {
        // REPLICATE is read again on every change, so edits go to the same store the constructor
        // loaded from. There is no empty-text guard, so clearing the box stores an empty order
        // number.
        if (MyIni.GetValue("DATABASE", "REPLICATE", "") == "TRUE")
        {
            MyIni.SetValue("TICKETS", "ORDERNO", ORDERNO.Text);
            MyIni.Save();
        }
        else
        {
            storeCollection.SetColumnByName("ORDERNO", ORDERNO.Text);
            storeCollection.Save();
        }

    }


    private void TicketNamexml(object sender, TextChangedEventArgs e)
    {
        if (TICKETNAMEXML.Text == "")
            return;

        MyIni.SetValue("TICKETS", "XMLTICKET", TICKETNAMEXML.Text);
        MyIni.Save();

    }
    private void Click_ItemCode(object sender, RoutedEventArgs e)
    {
        Globals.ShowItemCode = (bool)ItemCode.IsChecked;
        MyIni.SetBooleanValue("DEFAULT", "ITEMCODE", (bool)ItemCode.IsChecked);
        MyIni.Save();

    }

    private void TicketForm(object sender, TextChangedEventArgs e)
    {
        // The form, quick, delivery and hotel handlers have no empty check, so clearing one of
        // them saves an empty value. The loader will then read that empty value back instead of
        // the XML default.
        MyIni.SetValue("TICKETS", "TICKETFORM", TICKETFORM.Text);
        MyIni.Save();
    }

    private void TicketQuick(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("TICKETS", "TICKETQUICK", TICKETQUICK.Text);
        MyIni.Save();

    }
    private void TicketDelivery(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("TICKETS", "TICKETDELIVERY", TICKETDELIVERY.Text);
        MyIni.Save();

    }

    private void TicketHotel(object sender, TextChangedEventArgs e)
    {
        MyIni.SetValue("TICKETS", "TICKETHOTEL", TICKETHOTEL.Text);
        MyIni.Save();
    }

}
