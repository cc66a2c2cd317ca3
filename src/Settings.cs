/*
 * Copies the settings into Globals in two steps. Load runs at start-up, before the login window.
 * LoadStore runs later and picks its row by Globals.StoreNo, which Load sets from STORENO. Keys
 * missing from the ini file fall back to the defaults given here.
 */
using System.Windows.Media;
using Wpf.Ui.Appearance;

namespace Wpf.Ui.Gallery
{
    /// <summary>
    /// Fills Globals from the settings: Load at start from follow2.ini, LoadStore after
    /// login from the store's STORE row. The keys and columns are the ones the settings pages write.
    /// </summary>
    public static class Settings
    {
        public static void Load()
        {
            // The IniFile constructor reads the file at once; Load only reads values and never
            // calls Save.
            IniFile MyIni = new IniFile("c:\\\\follow2\\follow2.ini");

            // STORENO falls back to the value Globals.StoreNo already holds, not to a fixed value.
            Globals.StoreNo = MyIni.GetValue("DATABASE", "STORENO", Globals.StoreNo);
            Globals.DBSQLLocalConnection = MyIni.GetValue("DATABASE", "DBSQLLOCALCONNECTION", "");
            Globals.DBSQLSAConnection = MyIni.GetValue("DATABASE", "DBSQLSACONNECTION", "");
            Globals.DBReplicateConnection = MyIni.GetValue("DATABASE", "DBREPLICATECONNECTION", "");
            Globals.ODBCUser = MyIni.GetValue("DATABASE", "ODBCUSER", "");
            // Stored encrypted; decrypted here once, so every query uses the plain one.
            Globals.ODBCPassword = MyIni.GetValue("DATABASE", "ODBCPASSWORD", "<ODBC_DEFAULT_PASSWORD>");
            // Only a password actually read from the file is decrypted. The encrypted text inside
            // the local connection string is then swapped for the plain one, so that swap takes
            // effect only where the string holds the encrypted password exactly.
            if (Globals.ODBCPassword != "<ODBC_DEFAULT_PASSWORD>")
            {
                // With key 3 each character moves down three code points: "def" becomes "abc".
                int ibaseencrypt = 3;
                string tpass = Globals.ODBCPassword;
                Globals.ODBCPassword = Utility.Decrypt(tpass, ibaseencrypt);
                Globals.DBSQLLocalConnection = Globals.DBSQLLocalConnection.Replace(tpass, Globals.ODBCPassword);
            }
            Globals.ODBCName = MyIni.GetValue("DATABASE", "ODBCNAME", "");
            Globals.Replicate = MyIni.GetBooleanValue("DATABASE", "REPLICATE", false);

            Globals.TicketName = MyIni.GetValue("TICKETS", "XMLTICKET", "TICKET.XML");
            Globals.TicketPrinter = MyIni.GetValue("TICKETS", "TICKETPRINTER", "\\\\localhost\\Ticket");
            Globals.StationNo = MyIni.GetValue("TICKETS", "STATIONNO", "1");
            Globals.TagType = MyIni.GetValue("TICKETS", "TAGTYPE", "0");
            // The item buttons take this size; WPF accepts no font size of 0.
            Globals.TicketFontSize = MyIni.GetIntegerValue("TICKETS", "TICKETFONTSIZE", 12);

            // These flags use GetBooleanValue, so any text other than true reads as false. In this
            // block only SKIPSUNDAY defaults to true when its key is missing.
            Globals.ShowItemCode = MyIni.GetBooleanValue("DEFAULT", "ITEMCODE", false);
            Globals.IncludePrice = MyIni.GetBooleanValue("DEFAULT", "INCLUDEPRICE", false);
            Globals.SkipSundays = MyIni.GetBooleanValue("DEFAULT", "SKIPSUNDAY", true);
            Globals.cashdawer = MyIni.GetValue("DEFAULT", "CASHDRAWER", "1");
            // CASHBOX and AR rows are filed under Globals.Slave, the drawer the cash drawer page filters by.
            Globals.Slave = Globals.cashdawer;
            Globals.ManagersEmail = MyIni.GetValue("DEFAULT", "MANAGEREMAIL", "");
            Globals.UseCashdrawer = MyIni.GetBooleanValue("DEFAULT", "USECASHDRAWER", false);
            Globals.UseCashdrawerServer = MyIni.GetBooleanValue("DEFAULT", "USECASHDRAWERSERVER", false);
            Globals.CashdrawerServer = MyIni.GetBooleanValue("DEFAULT", "CASHDRAWERSERVER", false);
            Globals.UseCashdrawerSeperate = MyIni.GetBooleanValue("DEFAULT", "USESEPERATETAGS", false);
            Globals.UppercaseName = MyIni.GetBooleanValue("DEFAULT", "UPPERCASENAME", false);
            // ACCOUNTPICTURE is the pattern that Utility.TextBoxTextAccountFormatChanged lays
            // digits into, one digit per "#".
            Globals.FormatAcct = MyIni.GetValue("DEFAULT", "ACCOUNTPICTURE", "###-###-####");
            Globals.SendWithTwilio = MyIni.GetBooleanValue("DEFAULT", "USETWILIO", false);
            Globals.SendWithTwilioInvoice = MyIni.GetBooleanValue("DEFAULT", "USETWILIOINVOICE", false);
            Globals.TransactionLogin = MyIni.GetBooleanValue("DEFAULT", "LOGINONCEONLY", false);
            Globals.MaximizeWindow = MyIni.GetBooleanValue("DEFAULT", "MAXIMIZE", false);
            // APPLYPAYMENT is read from the [AR] section, not from [DEFAULT] like the lines above
            // it.
            Globals.ApplyPayment = MyIni.GetBooleanValue("AR", "APPLYPAYMENT", false);
            // The same names and brushes as SettingsPage.SaveColor.
            Globals.PageBackgroundBrush = MyIni.GetValue("DEFAULT", "BACKGROUND", "") switch
            {
                "BLACK" => Brushes.Black,
                "NAVY" => Brushes.Navy,
                "GREEN" => Brushes.DarkOliveGreen,
                "BROWN" => Brushes.Chocolate,
                "MAGENTA" => Brushes.DarkMagenta,
                "GRAY" => Brushes.DarkSlateGray,
                "BLUE" => Brushes.DarkSlateBlue,
                "DARKGRAY" => Brushes.DarkGray,
                _ => Globals.PageBackgroundBrush
            };
            // THEME is matched to an ApplicationTheme name without regard to case; an unknown or
            // missing value leaves the theme as it is. BACKGROUND above is matched exactly, so
            // "black" keeps the current brush.
            if (Enum.TryParse(MyIni.GetValue("DEFAULT", "THEME", ""), true, out ApplicationTheme theme))
                ApplicationThemeManager.Apply(theme);
        }

        /// <summary>
        /// Reads the store's STORE row; a store with no row keeps the values it has.
        /// </summary>
        public static void LoadStore()
        {
            // The access object is built for table STORE keyed on ID. Its connection is closed
            // after the read, whether or not a row was found.
            TableDataAccessSQLServerPage storeCollection = new TableDataAccessSQLServerPage("STORE", "ID");
            // TOP 1 keeps a single row even where several rows share the store number.
            string sql = "SELECT TOP 1 ID,TAXRATE,ENVIRONMENTAL,SURCHARGELABEL,RUSHFEE,DSTATUS,DCLASS,DAYSTOPICKUP,TICKETCOPIES,USEPRICELEVEL,AUTOSTARCH,DEFAULTNEWTAXABLE,MAXITEMS," +
                "ARPREPROCESS,USECREDITCARD,PRINTTAGS,SMTPSERVER,SENDEREMAIL,SENDERPASSWORD,EMAILPORT,SENDEMAILREADY,SENDEMAILTICKET," +
                "LOYALTY,BYTICKETS,BYDOLLARS,LOYALTYLEVEL,REWARD,DEFAULTLOYALTY FROM STORE WHERE STORE = @Parameter1";
            storeCollection.LoadDataTableFromSQL(sql, Globals.StoreNo, "", "", "");
            if (storeCollection.FoundRows())
            {
                // The rates and amounts TAXRATE, ENVIRONMENTAL, RUSHFEE, LOYALTYLEVEL and REWARD
                // are read as doubles.
                Globals.TaxRate = storeCollection.GetColumnDoubleByName("TAXRATE");
                Globals.Environmental = storeCollection.GetColumnDoubleByName("ENVIRONMENTAL");
                Globals.EnvironmentalLabel = storeCollection.GetColumnByName("SURCHARGELABEL", Globals.EnvironmentalLabel);
                Globals.RushFee = storeCollection.GetColumnDoubleByName("RUSHFEE");
                Globals.DefaultStatus = storeCollection.GetColumnByName("DSTATUS");
                Globals.DefaultClass = storeCollection.GetColumnByName("DCLASS", Globals.DefaultClass);
                Globals.DefaultDaysToPickup = storeCollection.GetColumnByName("DAYSTOPICKUP", Globals.DefaultDaysToPickup);
                // TICKETCOPIES stays text. Utility.TicketJob parses it when a print asks for no
                // count, and prints one copy when it is not a number.
                Globals.DefaultTicketCopies = storeCollection.GetColumnByName("TICKETCOPIES", Globals.DefaultTicketCopies);
                Globals.UsePriceLevel = storeCollection.GetColumnBooleanByName("USEPRICELEVEL");
                Globals.AutoPopupStarch = storeCollection.GetColumnBooleanByName("AUTOSTARCH");
                Globals.DefaultNewTaxable = storeCollection.GetColumnBooleanByName("DEFAULTNEWTAXABLE");
                Globals.MaxItems = storeCollection.GetColumnByName("MAXITEMS", Globals.MaxItems);
                Globals.ARPreProcess = storeCollection.GetColumnBooleanByName("ARPREPROCESS");
                Globals.UseCreditCard = storeCollection.GetColumnBooleanByName("USECREDITCARD");
                Globals.PrintTags = storeCollection.GetColumnBooleanByName("PRINTTAGS");
                // These are the mail settings Utility.SendSmtp uses. EMAILPORT stays text here and
                // is parsed only when a message is sent.
                Globals.SmtpServer = storeCollection.GetColumnByName("SMTPSERVER");
                Globals.EmailFrom = storeCollection.GetColumnByName("SENDEREMAIL");
                Globals.EmailPassword = storeCollection.GetColumnByName("SENDERPASSWORD");
                Globals.EmailPort = storeCollection.GetColumnByName("EMAILPORT");
                Globals.SendEmailReady = storeCollection.GetColumnBooleanByName("SENDEMAILREADY");
                Globals.EmailTicket = storeCollection.GetColumnBooleanByName("SENDEMAILTICKET");
                // The loyalty flags and levels are copied as read; no rule is applied to them
                // here.
                Globals.LOYALTY = storeCollection.GetColumnBooleanByName("LOYALTY");
                Globals.BYTICKETS = storeCollection.GetColumnBooleanByName("BYTICKETS");
                Globals.BYDOLLARS = storeCollection.GetColumnBooleanByName("BYDOLLARS");
                Globals.LOYALTYLEVEL = storeCollection.GetColumnDoubleByName("LOYALTYLEVEL");
                Globals.REWARD = storeCollection.GetColumnDoubleByName("REWARD");
                Globals.DEFAULTLOYALTY = storeCollection.GetColumnBooleanByName("DEFAULTLOYALTY");
            }
            storeCollection.CloseConnection();
        }
    }
}
