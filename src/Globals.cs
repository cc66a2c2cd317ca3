/*
 * Holds the application's shared state as static fields on one static class: store and user
 * identity, permission switches, payment, printing, email, ticket and database settings, plus a
 * helper that turns a permission flag into a visibility. Any code in the process reads and assigns
 * these fields directly, with no locking or change notification, so a reader sees whatever value
 * was last written. Fields with initializers start at those defaults when the class is first used.
 * The rest start as null, false or zero until something assigns them.
 */
using Braintree;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static System.Net.Mime.MediaTypeNames;

namespace Wpf.Ui.Gallery
{
    public static class Globals
    {
        public static string TagPrinter;
        public static string MerchantID;
        public static string PubicKey;
        public static string PrivateKey;
        public static string token;
        public static string issueacct;
        public static bool SendWithTwilio = false;
        public static bool SendWithTwilioInvoice = false;
        public static bool cancelprint = false;
        public static bool UseCreditCard = false;
        public static bool UseCreditCardPayPal = false;
        public static bool SeperateTagDates = false;
        public static bool PrintTags = false;
        public static bool ShowItemCode = false;
        public static string XWebID;
        public static int iTheme;
        public static bool EmailTicket = false;
        public static bool AutoAssignAcct = false;
        public static bool ARPreProcess = false;
        /// <summary>
        /// CashdrawerServer starts true, while the separate fields UseCashdrawerServer and
        /// UseCashdrawerSeperate start false because they have no initializer.
        /// </summary>
        public static bool CashdrawerServer = true;
        public static string DateFrom = "";
        public static string OldDateFrom = "";
        public static string DateTo = "";
        /// <summary>
        /// Several numeric-looking settings, such as this one, DefaultDaysToPickup,
        /// DefaultTicketCopies and MaxItems, are kept as strings, so readers must parse them before
        /// doing arithmetic.
        /// </summary>
        public static string TagType = "0";
        public static string OrderNo = "";
        public static string TicketNumber = "";
        public static string DefaultClass = "D";
        public static string DefaultDaysToPickup = "2";
        public static string DefaultTicketCopies = "2";
        public static string EnvironmentalLabel = "EPA";
        /// <summary>
        /// RushFee, Environmental and TaxRate are doubles that start at 0 until assigned.
        /// </summary>
        public static double RushFee = 0;
        public static bool SendEmailReady = false;
        public static double Environmental = 0;
        public static bool UsePriceLevel = false;
        /// <summary>
        /// Unlike most flags here, this one starts true, as do DefaultNewTaxable, IncludePrice,
        /// NavPanel and CounterLogin.
        /// </summary>
        public static bool EnableManager = true;
        public static bool DefaultNewTaxable = true;
        public static bool AutoPopupStarch = false;
        /// <summary>
        /// Starts null and must be assigned before use; being static, the one instance is shared by
        /// every caller in the process.
        /// </summary>
        public static System.Net.Http.HttpClient clientcc;
        public static string paymentresponse;
        public static string AuthKey;
        public static string EnvironmentalClasses = "";
        public static string StationNo;
        public static string pickuptime;
        public static string strAccountDate;
        public static bool LOYALTY;
        public static bool BYTICKETS;
        public static bool BYDOLLARS;
        public static double LOYALTYLEVEL;
        public static double REWARD;
        public static bool DEFAULTLOYALTY;
        public static string MaxItems = "99";
        public static bool WindowStatus = false;
        public static bool IncludePrice = true;
        public static int TicketFontSize = 0;
        public static bool UseCashdrawerSeperate;
        public static bool UseCashdrawerServer;
        public static string TerminalID;
        public static string DeviceID;
        public static double TaxRate = 0;
        public static bool NavPanel = true;
        public static string DBReplicateConnection = "";
        public static string DBSQLLocalConnection = "";
        public static string DBSQLSAConnection = "";
        /// <summary>
        /// Starts null until a collection is assigned, so readers must not enumerate it before
        /// then.
        /// </summary>
        public static ICollection<object> MenuItems;
        public static bool clicked = false; //Helps track which menus are opened
        public static string currentwindow = ""; //Used to track if a page is instanatiated or wether we need to reload it
        public static string cashdawer = "1";
        public static bool UseCashdrawer = false;
        /// <summary>
        /// Starts as "-1" rather than empty until a store number is set.
        /// </summary>
        public static string StoreNo = "-1";
        /// <summary>
        /// Read as a .NET custom numeric format, this pattern would render 5551234567 as
        /// 555-123-4567.
        /// </summary>
        public static string FormatAcct = "###-###-####";
        public static bool UppercaseName = false;
        public static string StoreName = "";
        public static string StoreCity = "";
        public static string UserName = "";
        public static string UserID = "";
        public static string Slave = "1";
        public static bool Loggedin = false;
        public static string Email = "";
        public static string Pin = "";
        /// <summary>
        /// Unlike the string-typed counts above, this is an int, defaulting to 4.
        /// </summary>
        public static int PinLength = 4;
        public static bool emailit = false;
        public static bool EditTicket = false;
        public static string currentReport = "";
        public static string SmtpServer; // your SMTP server hostname or IP address
        public static string EmailFrom; // the email address of the sender
        public static string EmailPassword; // the email password of the sender
        public static string EmailPort; // the email port of the sender
        public static string ManagersEmail;
        public static string DefaultStatus;
        public static string ODBCUser = "";
        public static string ODBCPassword = "";
        public static string ODBCName = "";
        public static string Database = "";
        public static string ODBCDatabase = "";
        public static string TicketPrinter = "";
        public static string TicketName = "";
        public static string TicketNamexml;
        public static string ReportFileName = "";
        public static string AdditionalFilter = "";
        public static bool MaximizeWindow = false;
        public static bool FirstTime = false;
        public static bool TransactionLogin = false;
        public static bool SkipSundays = false;
        public static bool TransactionOnce = false;
        public static bool OpenEditWindow = false;
        /// <summary>
        /// These permission flags all start false, so each feature stays off until code sets it;
        /// MenuSecurity turns any one of them into a visibility.
        /// </summary>
        public static bool ENABLECUSTOMER = false;
        public static bool ENABLEMENU = false;
        public static bool ENABLEWRITE = false;
        public static bool ENABLEPICKUP = false;
        public static bool ENABLEEDIT = false;
        public static bool ENABLEXCHARGE = false;
        public static bool ENABLETIMECARD = false;
        public static bool CounterLogin = true;
        public static bool ENABLEINVENTORY = false;
        public static bool ENABLEACCOUNT = false;
        public static bool ENABLECASHDRAWER = false;
        public static bool ENABLEPRICELIST = false;
        public static bool ENABLEASSIGNLOCATION = false;
        public static bool ENABLEMARKREADY = false;
        public static bool DELIVERYACCESS = false;
        public static bool ENABLEISSUES = false;
        public static bool ENABLEDELIVERY = false;
        public static bool ENABLESTORE = false;
        public static bool ENABLEHOTEL = false;
        public static bool ENABLEROUTE = false;
        public static bool ENABLEENTERPRISE = false;
        public static bool LASTLOGIN = false;
        public static bool ENABLETAG = false;
        public static bool Keyboard = false;
        public static bool Logoff = false;
        public static bool Replicate = false;
        public static bool ApplyPayment = false;
        public static bool LoggingIn = false;
        /// <summary>
        /// Maps a permission flag to a WPF visibility: true gives Visible and false gives Hidden.
        /// Hidden still reserves the element's layout space, unlike Collapsed.
        /// </summary>
        public static Visibility MenuSecurity(bool blnSecurityCode)
        {
            if (blnSecurityCode)
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Brushes.Navy is a frozen, shared WPF brush, so it can be read from any thread; assigning
        /// a different brush affects only code that reads the field afterwards.
        /// </summary>
        public static System.Windows.Media.Brush PageBackgroundBrush = System.Windows.Media.Brushes.Navy;
    }
}
