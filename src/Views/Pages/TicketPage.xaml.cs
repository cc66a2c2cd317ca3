/*
 * Runs the ticket-entry page. On construction it loads the chosen customer, the store's classes,
 * items, forced upcharges and optional upcharges. It then opens the existing invoice or creates a
 * new one with a fresh order number. The operator sets a quantity (keypad, quantity buttons,
 * dialog or keyboard), picks a class and then an item. Each item adds an ORDERS row through
 * SaveItem or SaveItemNoPieces, and forced-upcharge, upcharge and note buttons then amend the
 * current row's AMT and UPCHARGE text. Almost every change ends in updatetotals, which recomputes
 * per-line TAX and ENVFEE and writes subtotal, tax, fee, amount, piece count and status back to
 * the invoice. State passes between handlers through fields such as currentclass, currentdcitem,
 * currentquantity, currentitemprice, tempqty, tempdescription, currentupcharge and currentstarch,
 * and dialogs return their answers through Application.Current.Properties keys.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for TicketPage.xaml
    /// </summary>
    public partial class TicketPage : Wpf.Ui.Controls.INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Holds every table collection this page reads and writes. The constructor creates only
        /// those that are still null or have no columns, so a collection may arrive here already
        /// loaded by another page.
        /// </summary>
        public DashboardViewModel ViewModel { get; }
        /// <summary>
        /// Running piece count. The keypad, quantity buttons and the two-digit dialog add to it,
        /// but updatetotals resets it to 0 and re-sums QTY over all order rows, so those additions
        /// last only until the next recalculation.
        /// </summary>
        public double totalquantity = 0;
        /// <summary>
        /// Running subtotal. The item handlers add to it, and the popup-quantity path assigns the
        /// line amount to it before saving. updatetotals always rebuilds it from the AMT column, so
        /// the value shown on screen comes from the rows.
        /// </summary>
        public double totalsubtotal = 0;
        /// <summary>
        /// Starch choice from the starch dialog. SaveItem and SaveItemNoPieces put it at the front
        /// of the new row's UPCHARGE, store its first letter in STATUS for class L, and then clear
        /// it so it applies to one row only.
        /// </summary>
        public string currentstarch = "";
        /// <summary>
        /// Set when a picked upcharge's text starts with "box" in any letter case. Button_SavePrint
        /// then marks the invoice BOX column true before printing; nothing in this page sets it
        /// back to false after construction.
        /// </summary>
        public bool bboxed = false;
        /// <summary>
        /// Switched to LightGray while a forced-upcharge choice is pending and back to Black once
        /// one is picked or the item panel is rebuilt.
        /// </summary>
        public System.Windows.Media.SolidColorBrush TextColor { get; set; } = Brushes.Black;

        /// <summary>
        /// Extra text for the next saved row's UPCHARGE, such as "On &lt;previous item&gt;" for an
        /// attached alteration or " label (count)" from a popup-quantity item. It is cleared at the
        /// start of every item click.
        /// </summary>
        private string currentupcharge = "";

        private Utility utility;
        /// <summary>
        /// Which end the class strip jumps to on the next ScrollClassButton press; the press flips
        /// it.
        /// </summary>
        private bool scrollclassright = false;
        /// <summary>
        /// Class code that filters which items, forced upcharges and upcharges are shown, and that
        /// is written to each saved row. The value "Q" marks a quick drop-off: QTY and VALLINE are
        /// left unset on new rows, ITEMDESC gets a quantity prefix, and the invoice keeps status Q
        /// with QTY 0.
        /// </summary>
        public string currentclass = "D";
        public string currentclassname = "DRYCLEANING";
        /// <summary>
        /// CODE of the last picked item. Every DCITEM lookup in the save methods matches on it, and
        /// ReloadSubDCItem and ReloadUpcharges use it as ITEMCODE. ClassClickHandler empties it,
        /// and Button_DescandPrice sets it to "0".
        /// </summary>
        public string currentdcitem = "";
        private string currentsubdcitem = "";
        /// <summary>
        /// Quantity for the next item. SaveItem, SaveItemNoPieces and updatetotals all set it back
        /// to 1, so a quantity entered before an item applies to that one item only.
        /// </summary>
        private int currentquantity = 0;
        /// <summary>
        /// Free-text description from a description dialog. When non-empty, it replaces the catalog
        /// item name in ITEMDESC. It is cleared on each item click.
        /// </summary>
        private string tempdescription = "";
        /// <summary>
        /// Unit price for the item being saved. The save methods multiply it by a non-zero
        /// overrideqty in place, and updatetotals resets it to 0.
        /// </summary>
        private double currentitemprice = 0;
        /// <summary>
        /// Tax flag of the selected class, refreshed by ReloadDCItem whenever the class changes.
        /// </summary>
        private bool currentclasstaxable = false;
        /// <summary>
        /// Brush text of the last clicked item or upcharge button, for example "#FF90EE90" for
        /// LightGreen. ReloadSubDCItem converts it back to a color so the forced-upcharge buttons
        /// match the item that opened them.
        /// </summary>
        private string lastcolor = "";
        private int offsetheight = 500;
        /// <summary>
        /// Pieces per unit of the current item, taken from DCITEM PIECES. VALLINE is quantity times
        /// this value. It is set to 0 for an alteration attached to a previous item, so that row
        /// adds no pieces.
        /// </summary>
        private int currentitemquantity = 0;
        /// <summary>
        /// Count entered in a popup-quantity dialog. SubDCItemClickHandler uses it to scale a
        /// forced upcharge's price when no price level applies, and then resets it to 0.
        /// </summary>
        private double tempqty = 0;
        /// <summary>
        /// Order number of the open ticket. AddInvoice or OpenData sets it. VoidInvoice acts only
        /// when it is above 0, and the status change uses it in its UPDATE.
        /// </summary>
        public int newticket = 0;

        /// <summary>
        /// Read by AddInvoice, whose DATABASE/REPLICATE value decides how the next order number is
        /// drawn.
        /// </summary>
        private IniFile MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
        /// <summary>
        /// Customer's PRICEGROUP. When non-empty, PopulateClass shows only the classes of that
        /// group.
        /// </summary>
        public string pricegroup;
        /// <summary>
        /// Customer's PRICELEVEL. It is matched against DCPRICE.LEVEL when Globals.UsePriceLevel is
        /// on.
        /// </summary>
        public string pricelist = "";
        /// <summary>
        /// ITEMDESC of the orders collection's current row, captured at the start of each item
        /// click. It is used as the target text when an alteration is attached to the last item.
        /// </summary>
        public string previousitemdescription = "";

        /// <summary>
        /// The steps run in a required order. The wait window is shown and DoEvents lets it paint
        /// before the slow queries. The collections must exist before the customer query. The
        /// customer row must be loaded before pricegroup, pricelist and currentclass are read.
        /// PopulateClass and ReloadDCItem need the class. OpenData runs last because it creates or
        /// loads the invoice and order rows that every item handler writes to.
        /// </summary>
        public TicketPage(ViewModels.Pages.DashboardViewModel viewModel)
        {

            Background = Globals.PageBackgroundBrush;

            InitializeComponent();
            // Shown without an owner and non-modally. It is closed both on the early return for a
            // blank customer and at the end of normal loading.
            PleaseWait window = new PleaseWait();
            window.Owner = null;
            window.StatusTextBlock.Text = "Loading Ticket...";
            window.Show();

            // Lets the wait window render before the blocking database loads below hold the UI
            // thread.
            DoEvents();
            Loaded += MainWindow_Loaded;

            viewModel.NavigationCloseClick("Close");

            bboxed = false;
            SubDCItemBoarder.Visibility = Visibility.Collapsed;
            Globals.currentwindow = "TicketPage";
            lbItemSelect.Content = "New Ticket";
            lbItemSelect2.Content = "New Ticket";
            this.previousitemdescription = "";
            TextColor = Brushes.Black;
            DCItemTitle.Visibility = Visibility.Collapsed;
            SizeChanged += OnWindowSizeChanged;
            ViewModel = viewModel;

            // A cashbox collection is built only when missing. Its query filters on ID = -1, which
            // gives the collection its CASHBOX column layout while matching no ordinary cashbox
            // row; Button_SavePrint adds loyalty payment records into it.
            if (ViewModel.dataCollectionCashBox == null || ViewModel.dataCollectionCashBox.columns == null)
            {
                ViewModel.dataCollectionCashBox = new TableDataAccessSQLServerPage("CASHBOX","ID", this);
                String SQLQUery = "SELECT GUID,ID,STORENO,ACCT,NAME,ROUTE,CLASS,ORDERNO,DATEOUT,AMT,AMTPAID,PAYMENTTYPE,SLAVE,DISCOUNT,TAX,STARTINGCASH,DUE,STATUS,USERID,REFERENCE,ZOUTDATE FROM CASHBOX WHERE ID = -1 AND  STORENO = " + Globals.StoreNo;
                ViewModel.dataCollectionCashBox.LoadDataTableFromSQL(SQLQUery);

            }

            // All of these are created together when the class collection has no columns. The two
            // DCPRICE collections are kept separate so item-level prices (loaded in ReloadDCItem)
            // and forced-upcharge prices (loaded in ReloadSubDCItem) can be held at the same time.
            if (ViewModel.dataCollectionClass == null || ViewModel.dataCollectionClass.columns == null)
            {
                ViewModel.dataCollectionStore = new TableDataAccessSQLServerPage("STORE", "ID", this);
                ViewModel.dataCollectionClass = new TableDataAccessSQLServerPage("CLASS","ID",this);
                ViewModel.dataCollectionSubDCItem = new TableDataAccessSQLServerPage("SUBDCITEM", "ID", this);
                ViewModel.dataCollectionUpcharge = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
                ViewModel.dataCollectionDCItem = new TableDataAccessSQLServerPage("DCITEM", "ID", this);

                ViewModel.dataCollectionDCPriceDCItem = new TableDataAccessSQLServerPage("DCPRICE", "ID", this);
                ViewModel.dataCollectionDCPriceSubDCItem = new TableDataAccessSQLServerPage("DCPRICE", "ID", this);

                ViewModel.dataCustomerCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
                ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                ViewModel.dataCollectionOrders = new TableDataAccessSQLServerPage("ORDERS","ID",this);
                ViewModel.dataCollectionInvoiceHistory = new TableDataAccessSQLServerPage("INVOICEHISTORY", "ID", this);
            }

            // Created on their own: the Quick Ticket page creates the collections above but not these.
            if (ViewModel.dataCollectionDCItemCache == null)
            {
                ViewModel.dataCollectionDCItemCache = new TableDataAccessSQLServerPage("DCITEM", "ID", this);
                ViewModel.dataCollectionSubDCItemCache = new TableDataAccessSQLServerPage("SUBDCITEM", "ID", this);
                ViewModel.dataCollectionUpchargeCache = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
            }

            // The store's items, forced upcharges and optional upcharges, read once per ticket; the
            // item and upcharge buttons filter them by class and item code. Filled on every ticket so
            // changes made in the item and upcharge managers show at once.
            ViewModel.dataCollectionDCItemCache.LoadDataTableFromSQL("SELECT ID,STORENO,CLASS,CODE,ITEM,AMT,PIECES,POPUPQTY,POPUPLABEL,POPUPTYPE,ALTERATION,POPUPDESCRIPTION,MINAMOUNT,COST,DCLASS,IMAGE,GUID,SORTORDER,SIZE,COLOR FROM DCITEM WHERE STORENO = @Parameter1 AND ITEM != '' ORDER BY SORTORDER,CODE", Globals.StoreNo);
            ViewModel.dataCollectionSubDCItemCache.LoadDataTableFromSQL("SELECT ID,STORENO,CLASS,CODE,ITEMCODE,ITEM,AMT,GUID,PIECES,POPUPQTY,POPUPLABEL,ALTERATION,POPUPDESCRIPTION,IMAGE,SIZE FROM SUBDCITEM WHERE STORENO = @Parameter1 AND ITEM != '' ORDER BY CODE", Globals.StoreNo);
            ViewModel.dataCollectionUpchargeCache.LoadDataTableFromSQL("SELECT ID,STORENO,CLASS,CODE,ITEMCODE,ITEM,AMT,GUID,SIZE,COLOR FROM UPCHARGE WHERE STORENO = @Parameter1 AND ITEM != '' ORDER BY CODE", Globals.StoreNo);

            // The account comes from the customer_acct application property, with single quotes
            // doubled by SqlText. The COALESCE wrappers turn null flag columns into 0, so the
            // later boolean reads of TAX, CLHOTEL, WHOLESALE, ALERT and similar get a value. Only
            // the customer in the current store is loaded.
            String SQLQuerymy = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, GUID,COALESCE(ISACTIVE,0) ISACTIVE,COALESCE(TAX,0) TAX,PRICELEVEL,DISCOUNT,BACCT,COALESCE(LOYALTY,0) LOYALTY,GANDL,COMMENT,DEPOSIT,LOYALTYDOLLARS,COALESCE(ACCOUNT,0) ACCOUNT,COALESCE(CLHOTEL,0) CLHOTEL,COALESCE(REGULARROUTE,0) REGULARROUTE,COALESCE(ONETIMEPICKUP,0) ONETIMEPICKUP,COALESCE(ONVACATION,0) ONVACATION,CAST(LASTTRAN AS VARCHAR)  AS LASTTRAN,CAST(LASTTRANS AS VARCHAR)  AS LASTTRANS,ROUTE,STOP,NAMEB,ADDRESS1B,ADDRESS2B,CITYB,STATEB,ZIPB,PHONEB,COALESCE(CASH,0) CASH,MINIMUM,CAST(OPENDATE AS VARCHAR) OPENDATE,CARD,SPENT,ITEMS,TICKETS,LARGEST,AROFF,COALESCE(WHOLESALE,0)  WHOLESALE, YTDTOTAL,YTDTICKETS,STARCH,LOYALTYLEVEL,DEFAULTLOYALTY,PASSWORD,VACATIONTILL,ACCOUNTNUMBER,CCARD,EXPDATE,COALESCE(ALERT,0) ALERT,BILLINGCYCLE,DCLASS,NOENVFEE,TICKETNAME,PRICEGROUP FROM CUSTOMER where ACCT = '" + SqlText(Application.Current.Properties["customer_acct"]?.ToString()) + "' and store = " + Globals.StoreNo;
            ViewModel.dataCustomerCollection.LoadDataTableFromSQL(SQLQuerymy);
            // An empty NAME stops loading. The page closes the wait window, warns, navigates to
            // the dashboard and returns before any class, item or invoice work, so no ticket is
            // created for a nameless customer.
            if (ViewModel.dataCustomerCollection.GetColumnByName("NAME") == "")
            {
                window.Close();
                Utility.ShowAlert("You Did not Select a Customer or this Ticket has a blank Customer Name.  Search the Customer again and select Write Ticket.  If you are Editing a Blank Customer Ticket.  Return to the Customer Window and Add a Name");
                ViewModel.OnCardClick("Dashboard");
                return;
            }

            // Lets the page's bindings read the customer row's fields directly.
            this.DataContext = ViewModel.dataCustomerCollection.dt;

            this.pricegroup = ViewModel.dataCustomerCollection.GetColumnByName("PRICEGROUP");
            this.pricelist = ViewModel.dataCustomerCollection.GetColumnByName("PRICELEVEL");
            // Class precedence: the customer's DCLASS when set, else Globals.DefaultClass. A
            // "class" application property of "Q" overrides both and starts a quick drop-off
            // ticket.
            if (ViewModel.dataCustomerCollection.GetColumnByName("DCLASS") != "")
            {
                currentclass = ViewModel.dataCustomerCollection.GetColumnByName("DCLASS");
            }
            else
            {
                currentclass = Globals.DefaultClass;
            }

            if ((string)Application.Current.Properties["class"] == "Q")
            {
                currentclass = "Q";
            }

            this.PopulateClass();

            this.ReloadDCItem();

            this.OpenData();

            window.Close();
            TMessage.Text = "Enter Quantity";
            MainGrid.Focus();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, and turns
        /// null into an empty string. Example: AB'C becomes AB''C.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends when a Background-priority callback runs. All
        /// queued work of higher priority, such as layout and rendering, is therefore processed
        /// before control returns.
        /// </summary>
        internal static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Sizes the item panel from the page's height once loaded. Example: a height of 900 gives
        /// MinHeight 350 and MaxHeight 400, and a height of 1200 gives 725 for both.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var height = ActualHeight;
            if (height < 1000)
            {
                ItemPanel.MinHeight = height - 550;
                ItemPanel.MaxHeight = height - 500;
            }
            else
            {
                ItemPanel.MinHeight = height - 475;
                ItemPanel.MaxHeight = height - 475;
            }

        }
        /// <summary>
        /// Builds one button per CLASS row, with the uppercased class name as text and CODE as Tag,
        /// which ClassClickHandler reads. Buttons are appended to spClass without clearing it
        /// first; the constructor is the only caller here.
        /// </summary>
        private void PopulateClass()
        {
            String SQLStatement = "";
            if (this.pricegroup == "")
            {
                 SQLStatement = "SELECT ID,STORE,CLASS,CODE,TAX,ENVIRONMENTAL,AUTOPOPUPSCANCODE,NOTAGS,GUID FROM CLASS where store = " + Globals.StoreNo + " ORDER BY CODE";
            } else
            {
                SQLStatement = "SELECT ID,STORE,CLASS,CODE,TAX,ENVIRONMENTAL,AUTOPOPUPSCANCODE,NOTAGS,GUID FROM CLASS where store = " + Globals.StoreNo + " and PRICEGROUP = '" + SqlText(this.pricegroup) + "' ORDER BY CODE";
            }
            ViewModel.dataCollectionClass.LoadDataTableFromSQL(SQLStatement);
            for (var i = 0; i < ViewModel.dataCollectionClass.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionClass.CurrentRow = i;
                Button curButton = new Button();
                curButton.Content = ViewModel.dataCollectionClass.GetColumnByName("CLASS").ToUpper();
                curButton.Tag = ViewModel.dataCollectionClass.GetColumnByName("CODE");
                curButton.Background = Brushes.LightGreen;
                Thickness curThickness = new Thickness(3);
                curButton.Margin = curThickness;
                curButton.Foreground = Brushes.Black;
                curButton.Height = 32;
                curButton.MinWidth = 80;
                curButton.Click += ClassClickHandler;
                spClass.Children.Add(curButton);
            }
        }


        /// <summary>
        /// Keyboard entry works as a two-state machine keyed on TMessage.Text. In the "Enter
        /// Quantity" state a digit sets the quantity and switches to "Enter Item Code"; in that
        /// state a single-character key is taken as an item code and the state switches back. F10
        /// saves and prints. Everything ends by refocusing MainGrid so the next key arrives here.
        /// </summary>
        private void MainGrid_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Alt combinations report Key.System, and NumLock only toggles the keypad, so both are
            // ignored.
            if ((e.Key.ToString().ToLower() == "system") || (e.Key.ToString().ToLower() == "numlock"))
            {
                return;
            }
            String key = e.Key.ToString();
            if (key == "F10")
            {
                Button_SavePrint(sender, e);
                return;
            }

            // Keypad digits are named like NumPad7, which is longer than six characters; the
            // seventh character is the digit.
            if (key.Length > 6)
            {
                if (key.Substring(0, 3).ToLower() == "num")
                {
                    key = key.Substring(6, 1);
                }
            }
            // Top-row digits are named D0 to D9; the second character is the digit.
            if (key.Length > 1)
            {
                if (key.Substring(0, 1).ToLower() == "d")
                {
                    key = key.Substring(1, 1);
                }
            }


            if (TMessage.Text == "Enter Quantity")
            {

                // Tests the original key name, so a plain letter key (one character long) is
                // ignored while a quantity is expected. Only names that became digits above get
                // through TryParse; anything else returns without changing state.
                if (e.Key.ToString().Length > 1)
                {
                    int thenumber;
                    if (int.TryParse(key, out thenumber))
                    {
                        key = thenumber.ToString();
                    }
                    else
                    {
                        return;
                    }
                    // The string parsed here was just produced from an int, so the parse cannot
                    // fail. Example: NumPad3 gives quantity 3, adds 3 to totalquantity and shows
                    // "3".
                    currentquantity = int.Parse(key);
                    totalquantity = totalquantity + currentquantity;
                    lbQuantity.Content = key;
                    TMessage.Text = "Enter Item Code";

                }
            } else
            {
                // A one-character key is treated as an item code. A throwaway button carrying that
                // code in Tag is passed to DCItemClickHandler. Its LightSalmon background matters,
                // because the handler records it as lastcolor for the forced-upcharge buttons.
                if (key.Length == 1)
                {
                    TMessage.Text = "Enter Quantity";
                    Button newbutton = new Button();
                    newbutton.Tag = key;
                    newbutton.Content = key;
                    newbutton.Background = Brushes.LightSalmon;
                    DCItemClickHandler(newbutton, new RoutedEventArgs());
                }
            }
            MainGrid.Focus();
        }

        /// <summary>
        /// Keeps the item panel 300 pixels shorter than the new height. Example: a height of 900
        /// sets both MinHeight and MaxHeight to 600. Nothing changes when the height already
        /// matches.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double totalWidth = e.NewSize.Width;
            double totalHeight = e.NewSize.Height;

            double height = ItemPanel.MinHeight;
            double newheight = totalHeight;
            height = newheight - 300;
            if (ItemPanel.MinHeight != height)
            {
                ItemPanel.MinHeight = height;
                ItemPanel.MaxHeight = height;
            }
            System.Diagnostics.Debug.WriteLine($"********{totalHeight} Panel {height}");
        }


        /// <summary>
        /// Switches class: stores the button's CODE, clears the selected item and forced upcharge,
        /// and rebuilds the item buttons and price-level rows for the new class. Class buttons
        /// already made bold are not set back.
        /// </summary>
        private void ClassClickHandler(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                // Retrieve the clicked button's attached data
                currentclass = button.Tag.ToString();
                button.FontWeight = FontWeights.Bold;
                currentdcitem = "";
                currentsubdcitem = "";
            }
            ReloadDCItem();
            MainGrid.Focus();

        }
        /// <summary>
        /// The button's text must be an integer, because int.Parse throws otherwise. The quantity
        /// replaces currentquantity and is added to totalquantity.
        /// </summary>
        private void Button_Qty_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {

                currentquantity = int.Parse(button.Content.ToString());
                totalquantity = totalquantity + currentquantity;
                lbQuantity.Content = button.Content.ToString();

            }
            MainGrid.Focus();

        }
        /// <summary>
        /// Adds an optional upcharge to the orders collection's current row, or to the last row
        /// when none is current. The upcharge is found by ID, which ReloadUpcharges puts in Tag.
        /// The first character of its ITEM text sets the pricing: "%" charges a percent of the
        /// line's AMT, "#" asks for a multiplier, and anything else uses AMT as a flat amount. The
        /// result, times currentquantity, is added to the line's AMT, and the text is appended to
        /// UPCHARGE.
        /// </summary>
        private void UpchargeClickHandler(object sender, RoutedEventArgs e)
        {

            var button = sender as Button;
            if (button != null)
            {
                // Retrieve the clicked button's attached data
                string clickedValue = (string)button.Tag.ToString();
                // Marks the button as picked by turning it black. The previous colour is kept in
                // lastcolor.
                lastcolor = button.Background.ToString();
                button.Background = Brushes.Black;
                button.Foreground = Brushes.White;
                if (ViewModel.dataCollectionOrders.CurrentRow == -1)
                {
                    ViewModel.dataCollectionOrders.CurrentRow = (ViewModel.dataCollectionOrders.dt.Rows.Count - 1);
                }
                string upchage = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");

                double upchageamount = ViewModel.dataCollectionUpcharge.GetDoubleColumnByName("AMT", "ID", clickedValue);
                double linetotal = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT");
                double priceamount = upchageamount;
                string starttext = ViewModel.dataCollectionUpcharge.GetColumnByName("ITEM", "ID", clickedValue).ToString();
                // An upcharge with empty ITEM text changes nothing. The check also keeps the
                // Substring calls below from running on an empty string.
                if (starttext.Length == 0)
                {
                    Utility.ShowAlert("This Upcharge has no Code!  Will not work,  Fix in Upcharge Manager");
                }
                else
                {
                    // The "box" test needs at least three characters, so it runs only when the
                    // text is longer than two.
                    if (starttext.Length > 2)
                    {
                        if (starttext.Substring(0, 3).ToLower() == "box")
                        {
                            bboxed = true;
                        }

                    }
                    if (starttext.Substring(0, 1) == "%")
                    {
                        // Percent upcharge. Example: a line AMT of 10.00 and an upcharge AMT of 15
                        // give 1.50, which is then multiplied by currentquantity.
                        priceamount = linetotal * (upchageamount / 100);
                    }
                    else if (starttext.Substring(0, 1) == "#")
                    {
                        // The answer replaces currentquantity and does not go into tempqty. A
                        // non-number shows a message and leaves currentquantity as it was, so the
                        // flat price is still multiplied by the earlier quantity.
                        tempqty = 0;
                        var window = new QuestionWindow();
                        window.Owner = null;
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        window.Label1.Content = "Enter Qty Number:";
                        window.Question.Content = "Upcharge Price will be multiplied by:";
                        window.ShowDialog();
                        if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                        {
                            try
                            {
                                currentquantity = int.Parse(Application.Current.Properties["QUESTIONANSWER1"].ToString());
                            }
                            catch
                            {
                                Utility.ShowMessage("You need to Enter a number");
                                tempqty = 0;
                            }
                        }

                    }

                    // New line total = old AMT + price × quantity. Example: AMT 10.00, flat
                    // upcharge 2.00, quantity 3 give 16.00.
                    ViewModel.dataCollectionOrders.SetColumnByName("AMT", (linetotal + (priceamount * currentquantity)).ToString("F2"));
                    // The quantity is shown in brackets only when above 1. For example, "Starch"
                    // with quantity 3 appends " Starch(3)".
                    if (currentquantity > 1)
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upchage + " " + starttext + "(" + currentquantity.ToString() + ")");
                    }
                    else
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upchage + " " + starttext);
                    }
                    ViewModel.dataCollectionOrders.Save();
                    // Recomputes line tax and fee from the new AMT, rewrites the invoice totals
                    // and resets currentquantity to 1.
                    updatetotals();
                }
            }

        }


        /// <summary>
        /// Applies the picked forced upcharge to the orders collection's current row. It appends
        /// the upcharge's name with the quantity in brackets, adds its pieces to VALLINE and adds
        /// its price to AMT. It then restores the controls that ReloadSubDCItem locked while the
        /// choice was pending. Lookups go by CODE in the sub-item rows loaded for the current item.
        /// </summary>
        private void SubDCItemClickHandler(object sender, RoutedEventArgs e)
        {

            var button = sender as Button;
            if (button != null)
            {
                SubDCItemBoarder.BorderBrush = Brushes.White;
                DCItemBoarder.BorderBrush = Brushes.LightGreen;
                DCItemBoarder.Visibility = Visibility.Visible;
                SubDCItemBoarder.Visibility = Visibility.Collapsed;
                // Retrieve the clicked button's attached data
                button.Background = Brushes.Black;
                button.Foreground = Brushes.White;
                currentsubdcitem = button.Tag.ToString();
                string upchage = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upchage + " " +
                    ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM", "CODE", currentsubdcitem).ToString() +
                    "(" + currentquantity.ToString() + ")");

                // VALLINE gains the forced upcharge's PIECES times the row's QTY. Example: QTY 3,
                // VALLINE 3 and PIECES 2 give 3 + 2 × 3 = 9.
                int originalvalcounter = ViewModel.dataCollectionOrders.GetIntegerColumnByName("QTY");
                int valcounter = ViewModel.dataCollectionOrders.GetIntegerColumnByName("VALLINE");
                String newuppieces = ViewModel.dataCollectionSubDCItem.GetColumnByName("PIECES", "CODE", currentsubdcitem).ToString();
                // An empty PIECES counts as 0, so int.Parse always gets a number.
                if (newuppieces == "")
                {
                    newuppieces = "0";
                }
                var uppieces = int.Parse(newuppieces);

                ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", string.Format("{0}", valcounter + (uppieces * originalvalcounter)));
                double originalamount = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT");

                // Price is chosen in this order: with price levels on, the price-level amount when
                // one exists above 0, else the upcharge AMT, times QTY; else the upcharge AMT times
                // the popup count times QTY, else times QTY, else times currentquantity.
                if (Globals.UsePriceLevel && ViewModel.dataCollectionDCPriceSubDCItem.FoundRows())
                {
                    double subpriceleveltemp = ViewModel.dataCollectionDCPriceSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem);
                    if (subpriceleveltemp > 0)
                    {
                        originalamount += subpriceleveltemp * originalvalcounter;
                    }
                    else
                        originalamount += ViewModel.dataCollectionSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem) * originalvalcounter;
                }
                else if (tempqty > 0)
                {
                    // Example for this branch: AMT 4.00, tempqty 2 and QTY 3 add 4.00 × (2 × 3) =
                    // 24.00. Without a popup count, the next branch adds 4.00 × 3 = 12.00.
                    originalamount += ViewModel.dataCollectionSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem) * (tempqty * originalvalcounter);
                }
                else if (originalvalcounter > 0)
                {
                    originalamount += ViewModel.dataCollectionSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem) * originalvalcounter;
                }
                else
                {
                    originalamount += ViewModel.dataCollectionSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem) * currentquantity;
                }
                // The popup count applies to one forced upcharge only.
                tempqty = 0;
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", originalamount.ToString("F2"));
                ViewModel.dataCollectionOrders.Save();
            }

            // Re-enables Save/Print, the item and upcharge grids and the class strip, which
            // ReloadSubDCItem disabled while the forced upcharge was pending.
            this.SavePrintButton.IsEnabled = true;
            this.SavePrint.IsEnabled = true;

            DCItemTitle.Visibility = Visibility.Collapsed;
            DCItemGridPael.Visibility = Visibility.Collapsed;

            UpchargeGrid.IsEnabled = true;
            DCItemGrid.IsEnabled = true; ;
            ScrollClass.IsEnabled = true;
            TextColor = Brushes.Black;
            // Only the first two rows of forced-upcharge buttons are emptied here; the next
            // ReloadSubDCItem empties all five.
            spSubDCItem1.Children.RemoveRange(0, spSubDCItem1.Children.Count);
            spSubDCItem2.Children.RemoveRange(0, spSubDCItem2.Children.Count);
            updatetotals();
            TMessage.Text = "Enter Quantity";
        }


        /// <summary>
        /// Handles a picked item, from a button or from the keyboard. An alteration may first be
        /// attached to the last item, which makes newItem false. The item then goes down one of
        /// four paths: a description-and-price dialog, a count dialog, a repeat of the same item,
        /// or normal pricing with an optional starch prompt. Each path ends in SaveItem or
        /// SaveItemNoPieces followed by updatetotals. Last, the forced upcharges and upcharges for
        /// the new item are reloaded.
        /// </summary>
        private void DCItemClickHandler(object sender, RoutedEventArgs e)
        {

            currentupcharge = "";
            var button = sender as Button;
            bool newItem = true;
            currentstarch = "";
            // An unset or zero quantity means one item.
            if (lbQuantity.Content == null || (lbQuantity.Content as string) == "0")
            {
                lbQuantity.Content = "1";
                currentquantity = 1;
            }
            if (button != null)
            {
                // Read before anything changes, so it names the row an alteration would attach to.
                previousitemdescription = ViewModel.dataCollectionOrders.GetColumnByName("ITEMDESC");

                // These flags are read from the clicked button's item.
                if (ViewModel.dataCollectionDCItem.GetBooleanColumnByName("ALTERATION", "CODE", button.Tag.ToString()) || ViewModel.dataCollectionDCItem.GetColumnByName("CLASS", "CODE", button.Tag.ToString()) == "A")
                {

                    // Yes with no current row or an empty description falls back to a normal item.
                    // Yes with a previous item sets currentupcharge to "On <description>" and
                    // newItem to false. In the normal-pricing path this sends the save through
                    // SaveItemNoPieces with zero pieces.
                    MessageBoxResult result = Utility.MessageBoxQuestion("Alteration: Would you like this attached to the Last Item?");
                    if (result == MessageBoxResult.Yes)
                    {
                        if (ViewModel.dataCollectionOrders.CurrentRow == -1 || previousitemdescription == "")
                        {
                            Utility.ShowMessage("There is no Cleaning Iten to attach this Alteration to.");
                            currentupcharge = "";
                            newItem = true;
                        }
                        else
                        {

                            currentupcharge = "On " + previousitemdescription;
                            newItem = false;
                        }

                    }
                }


                // Kept so the forced-upcharge buttons built next take this button's colour.
                lastcolor = button.Background.ToString();
                button.FontWeight = FontWeights.Bold;
                button.FontSize = 18;
                currentsubdcitem = "";
                tempqty = 0;
                tempdescription = "";
                // The previous code is kept so a second click on the same item can be recognised.
                string previouscodeitem = currentdcitem;
                currentdcitem = button.Tag.ToString();
                if (ViewModel.dataCollectionDCItem.GetColumnBooleanByName("POPUPDESCRIPTION", "CODE", currentdcitem))
                {
                    var window = new QuestionWindow();
                    window.Owner = null;
                    window.Label2.Visibility = Visibility.Visible;
                    window.tbLabel2.Visibility = Visibility.Visible;
                    window.Label1.Visibility = Visibility.Visible;
                    window.Label1.Content = "Description:";
                    window.Label2.Content = "New Item Price:";
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.Question.Content = "Enter the Item Description and Price";
                    // An empty description cancels without saving. A blank price uses the item's
                    // AMT. A price that does not parse shows a message and sets currentquantity to
                    // 0, so the row's AMT becomes currentitemprice × 0.
                    window.ShowDialog(); if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                    {
                        tempdescription= Application.Current.Properties["QUESTIONANSWER1"].ToString();
                        try
                        {
                            if (Application.Current.Properties["QUESTIONANSWER2"].ToString() != "")
                            {
                                currentitemprice = double.Parse(Application.Current.Properties["QUESTIONANSWER2"].ToString());
                            }
                            else
                                currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                        }
                        catch
                        {
                            Utility.ShowMessage("You need to Enter a Price as a Number");
                            currentquantity = 0;
                        }
                        totalsubtotal += currentitemprice * currentquantity;
                        currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
                        if (currentquantity > 0 && currentclass != "Q")
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                            ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                        }
                        else
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "1");
                            ViewModel.dataCollectionOrders.SetColumnByName("QTY", "1");
                        }
                        SaveItem(0, 0, 1);
                        updatetotals();
                    }
                } else if (ViewModel.dataCollectionDCItem.GetColumnBooleanByName("POPUPQTY", "CODE", currentdcitem))
                {
                    // Popup-quantity item: the dialog shows the item's POPUPLABEL and asks for a
                    // count. The count is appended as " label (count)" to currentupcharge.
                    tempqty = 0;
                    var window = new QuestionWindow();
                    window.Owner = null;
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    window.Label1.Content = "Number of:";
                    window.Question.Content = ViewModel.dataCollectionDCItem.GetColumnByName("POPUPLABEL", "CODE", currentdcitem);
                    string labeltemp = window.Question.Content.ToString();
                    window.ShowDialog();
                    if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                    {
                        try
                        {
                            tempqty = double.Parse(Application.Current.Properties["QUESTIONANSWER1"].ToString());
                            currentupcharge = currentupcharge + " " + labeltemp + " (" + tempqty.ToString() + ")";
                        }
                        catch
                        {
                            Utility.ShowMessage("You need to Enter a number");
                            tempqty = 0;
                        }
                        currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                        if (tempqty == 0)
                        {
                            currentquantity = 1;
                            lbQuantity.Content = currentquantity.ToString();
                        }
                        if (currentquantity == 0)
                        {
                            currentquantity = 1;
                        }
                        // The line amount is the unit AMT times the count, raised to MINAMOUNT
                        // when lower. Example: AMT 2.50 and count 6 give 15.00; with MINAMOUNT 20
                        // the line becomes 20.00.
                        totalsubtotal = currentitemprice * tempqty;
                        double minimum = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("MINAMOUNT", "CODE", currentdcitem);
                        if (minimum > totalsubtotal)
                        {
                            totalsubtotal = minimum;
                        }

                        // Passes currentquantity as overrideqty and the line amount as
                        // overrideamt, so SaveItem stores AMT = line amount × quantity and adds
                        // "(quantity)" to the description. Example: 20.00 × 1 = 20.00.
                        SaveItem(currentquantity, totalsubtotal, tempqty);
                        updatetotals();
                    } else return;

                } else if ((lbQuantity.Content as string) == "1" && currentdcitem == previouscodeitem && ViewModel.dataCollectionOrders.GetColumnByName("CLASS") == currentclass && ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE") == "")
                {
                    currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                    lbQuantity.Content = currentquantity.ToString();
                    totalsubtotal += currentitemprice * currentquantity;
                    // Unit price is recovered from the current row. Example: AMT 12.00 with QTY 2
                    // gives 6.00.
                    double unitprice = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT") / ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY");
                    if (currentclass != "Q")
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                    }
                    ViewModel.dataCollectionOrders.SetColumnByName("AMT", (unitprice * currentquantity).ToString("F2"));
                    currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
                    if (currentquantity > 0 && currentclass != "Q")
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                        ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                    } else
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "1");
                        ViewModel.dataCollectionOrders.SetColumnByName("QTY", "1");
                    }
                    SaveItem();
                    updatetotals();
                } else 
                {
                    // With price levels on and DCPRICE rows loaded for this class and level, a
                    // level price above 0 wins. Otherwise the item's own AMT is used. Example: a
                    // level price of 7.00 is used over a base of 6.00, and a level price of 0
                    // leaves 6.00.
                    if (Globals.UsePriceLevel && ViewModel.dataCollectionDCPriceDCItem.FoundRows())
                    {
                        double priceleveltemp = ViewModel.dataCollectionDCPriceDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                        if (priceleveltemp > 0)
                        {
                            currentitemprice = priceleveltemp;
                        }
                        else
                            currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                    } else
                        currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                    if (currentquantity == 0)
                    {
                        currentquantity = 1;
                        lbQuantity.Content = currentquantity.ToString();
                    }
                    // With no current row, the last row becomes current. A one-row table always
                    // gives row 0.
                    if (ViewModel.dataCollectionOrders.dt.Rows.Count == 1 && ViewModel.dataCollectionOrders.CurrentRow == -1)
                    {
                        ViewModel.dataCollectionOrders.CurrentRow = 0;
                    } else if (ViewModel.dataCollectionOrders.CurrentRow == -1)
                    {
                        ViewModel.dataCollectionOrders.CurrentRow = (ViewModel.dataCollectionOrders.dt.Rows.Count - 1);
                    }
                    if (newItem)
                    {
                        currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
                        if (currentquantity > 0 && currentclass != "Q")
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                            ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                        }
                        else
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "1");
                            ViewModel.dataCollectionOrders.SetColumnByName("QTY", "1");
                        }
                    }
                    else
                    {
                        // An attached alteration carries no pieces. With currentitemquantity at 0,
                        // SaveItemNoPieces writes VALLINE 0 for it.
                        currentitemquantity = 0;
                        if (currentquantity > 0 && currentclass != "Q")
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                            ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                        }
                        else
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "0");
                            ViewModel.dataCollectionOrders.SetColumnByName("QTY", "1");
                        }
                    }
                    totalsubtotal += currentitemprice * currentquantity;

                    // For class L with auto-popup starch on, the dialog shows the customer's
                    // STARCH preference. "NO STR" is preset, so closing the dialog without a
                    // choice still records it. The value becomes currentstarch for the row saved
                    // next.
                    if (currentclass == "L" && Globals.AutoPopupStarch)
                    {
                        var window = new StarchWindow();
                        window.Owner = null;
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        window.CustomerStarch.Content = ("Prefers: " + ViewModel.dataCustomerCollection.GetColumnByName("STARCH"));
                        Application.Current.Properties["STARCH"] = "NO STR";
                        window.ShowDialog();
                        if (Application.Current.Properties["STARCH"] != "")
                        {
                            currentstarch = Application.Current.Properties["STARCH"].ToString();
                        }
                    }
                    if (newItem)
                    {
                        SaveItem();
                    } else
                        SaveItemNoPieces();
                    updatetotals();
                }
            }

            // Runs after every item path except a cancelled count dialog. If forced upcharges
            // exist for the new item, their panel appears and the other controls lock until one is
            // picked.
            ReloadSubDCItem();
            ReloadUpcharges();
        }
        /// <summary>
        /// Appends one ORDERS row like SaveItem, except that it does not re-read PIECES. VALLINE
        /// uses currentitemquantity exactly as the caller left it, which is 0 for an alteration
        /// attached to the previous item.
        /// </summary>
        private void SaveItemNoPieces(double overrideqty = 0, double overrideamt = 0, double overridetempqty = 1)
        {
            // An ORDERNO of "0" on the invoice means no ticket exists, so nothing is added.
            if (ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString() == "0")
            {
                Utility.ShowMessage("Ticket Not Created.  Can not save Items");
                return;
            }

            string overridetext = "";

            // An item code whose ITEM is empty in the current class's item rows adds no row.
            if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() == "")
            {
                return;
            }
            // A non-zero override multiplies the unit price in place and adds "(n)" to the
            // description. Example: a price of 2.50 with override 2 becomes 5.00, and tax below
            // uses 5.00 × quantity.
            if (overrideqty != 0)
            {
                overridetext = "(" + overrideqty.ToString() + ")";
                currentitemprice *= overrideqty;

            }


            ViewModel.dataCollectionOrders.AddNewRecord();
            ViewModel.dataCollectionOrders.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
            ViewModel.dataCollectionOrders.SetColumnByName("STORE", Globals.StoreNo);
            ViewModel.dataCollectionOrders.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
            if (currentclass != "Q")
            {
                ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
            }
            // TAXABLE copies the class's TAX flag in the form returned by ConvertBoolean.
            ViewModel.dataCollectionOrders.SetColumnByName("TAXABLE", ViewModel.dataCollectionClass.ConvertBoolean(ViewModel.dataCollectionClass.GetColumnByName("TAX", "CODE", currentclass)));
            double currenttax = 0;
            double currentenv = 0;
            // Tax applies only when the store rate is above 0 and both the customer and the class
            // are taxable. Example: 5.00 × 2 at 8 percent gives 0.80. updatetotals later
            // recomputes TAX from the row's AMT.
            if (Globals.TaxRate > 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("TAX") && ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", currentclass))
            {
                currenttax = currentitemprice * currentquantity * (Globals.TaxRate / 100);
                ViewModel.dataCollectionOrders.SetColumnByName("TAX", currenttax.ToString("F2"));
            }
            else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("TAX", "0.00");
            }
            // The environmental fee is a percent of price × quantity for classes flagged
            // ENVIRONMENTAL. Example: 10.00 × 1 at 2 percent gives 0.20.
            if (ViewModel.dataCollectionClass.GetBooleanColumnByName("ENVIRONMENTAL", "CODE", currentclass.ToUpper()))
            {
                currentenv = currentitemprice * currentquantity * (Globals.Environmental / 100);
                ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", currentenv.ToString("F2"));
            }
            else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", "0.00");
            }

            ViewModel.dataCollectionOrders.SetColumnByName("ITEM", currentdcitem);
            if (currentclass != "Q")
            {
                ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
            }
            ViewModel.dataCollectionOrders.SetColumnByName("DATEIN", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
            ViewModel.dataCollectionOrders.SetColumnByName("CLASS", currentclass);
            // Callers here use the default overridetempqty of 1, so UPCHARGE ends with a trailing
            // space, and the starch goes in front of the extra text.
            if (overridetempqty > 0)
            {
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", currentstarch + " " + currentupcharge + " ");
            } else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", currentstarch + " " + currentupcharge);
            }
            
            // For class L the first letter of the starch choice also goes into the row's STATUS.
            // Example: "NO STR" stores "N".
            if (currentstarch.ToString().Length > 0 && currentclass == "L")
            {
                ViewModel.dataCollectionOrders.SetColumnByName("STATUS", currentstarch.Substring(0, 1));
            }
            // Cleared so the starch applies to this row only.
            currentstarch = "";
            ViewModel.dataCollectionOrders.SetColumnBooleanByName("COUPONLINE", false);

            // Outside class Q, ITEMDESC is "ITEM(override) (class)", or the free-text description
            // when one was given. In class Q the quantity is prefixed. Example: quantity 3 and
            // item Shirt in class Q give "3-Shirt (Q)".
            if (currentclass != "Q")
            {
                if (tempdescription == "")
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")");
                    lbItem.Content = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")";
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", tempdescription);
                    lbItem.Content = currentquantity.ToString() + "-" + tempdescription;
                }
            }
            else
            {
                if (tempdescription == "")
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", currentquantity.ToString() + "-" + ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")");
                    lbItem.Content = currentquantity.ToString() + "-" + ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")";
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", currentquantity.ToString() + "-" + tempdescription);
                    lbItem.Content = currentquantity.ToString() + "-" + tempdescription;
                }
            }
            // An override amount is multiplied by overrideqty; otherwise AMT is price × quantity.
            // Example: 6.00 × 2 gives 12.00.
            if (overrideamt > 0)
            {
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (overrideamt * overrideqty).ToString("F2"));
            }
            else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (currentitemprice * currentquantity).ToString("F2"));
            }
            ViewModel.dataCollectionOrders.Save();
            // Resets to one so the next item starts from a quantity of 1.
            currentquantity = 1;
            lbQuantity.Content = currentquantity.ToString();

            // Re-reads the orders, rebinds the grid and selects its last row so the new line is
            // visible.
            ViewModel.dataCollectionOrders.RefreshTable();
            dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
            if (dgItems.Items.Count > 0)
            {
                dgItems.SelectedIndex = dgItems.Items.Count - 1;
                dgItems.ScrollIntoView(dgItems.SelectedItem);
            }
            updatetotals();
            return;

        }
        /// <summary>
        /// Appends one ORDERS row for currentdcitem to the open ticket. The row gets account,
        /// store, order number, QTY, tax, environmental fee, pieces, date, class, UPCHARGE text,
        /// description and amount. The row is saved, the grid is rebound with its last line
        /// selected, and the totals are recomputed. Callers set currentdcitem, currentquantity,
        /// currentitemprice, tempdescription, currentupcharge and currentstarch before calling.
        /// </summary>
        private void SaveItem(double overrideqty = 0, double overrideamt = 0, double overridetempqty = 1)
        {
            if (ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString() == "0")
            {
                Utility.ShowMessage("Ticket Not Created.  Can not save Items");
                return;
            }

            string overridetext = "";

            if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() == "")
            {
                return;
            }
            if (overrideqty != 0)
            {
                overridetext = "(" + overrideqty.ToString() + ")";
                currentitemprice *= overrideqty;

            }


            ViewModel.dataCollectionOrders.AddNewRecord();
            ViewModel.dataCollectionOrders.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
            ViewModel.dataCollectionOrders.SetColumnByName("STORE", Globals.StoreNo);
            ViewModel.dataCollectionOrders.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
            if (currentclass != "Q")
            {
                ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
            }
            ViewModel.dataCollectionOrders.SetColumnByName("TAXABLE", ViewModel.dataCollectionClass.ConvertBoolean(ViewModel.dataCollectionClass.GetColumnByName("TAX", "CODE", currentclass)));
            double currenttax = 0;
            double currentenv = 0;
            if (Globals.TaxRate > 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("TAX") && ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", currentclass))
            {
                currenttax = currentitemprice * currentquantity * (Globals.TaxRate / 100);
                ViewModel.dataCollectionOrders.SetColumnByName("TAX", currenttax.ToString("F2"));
            } else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("TAX", "0.00");
            }
            if (ViewModel.dataCollectionClass.GetBooleanColumnByName("ENVIRONMENTAL", "CODE", currentclass.ToUpper()))
            {
                currentenv = currentitemprice * currentquantity * (Globals.Environmental / 100);
                ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", currentenv.ToString("F2"));
            }
            else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", "0.00");
            }

            ViewModel.dataCollectionOrders.SetColumnByName("ITEM", currentdcitem);
            // Pieces are read from the item, and VALLINE is quantity × PIECES. Example: two items
            // of 2 pieces give 4. Class Q leaves QTY and VALLINE unset.
            currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
            if (currentclass != "Q")
            {
                ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
            }
            ViewModel.dataCollectionOrders.SetColumnByName("DATEIN", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
            ViewModel.dataCollectionOrders.SetColumnByName("CLASS", currentclass);
            if (overridetempqty > 0)
            {
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", currentstarch + " " + currentupcharge + " ");
            }
            else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", currentstarch + " " + currentupcharge);
            }

            if (currentstarch.ToString().Length > 0 && currentclass == "L")
            {
                ViewModel.dataCollectionOrders.SetColumnByName("STATUS", currentstarch.Substring(0, 1));
            }
            currentstarch = "";
            ViewModel.dataCollectionOrders.SetColumnBooleanByName("COUPONLINE", false);

            if (currentclass != "Q")
            {
                if (tempdescription == "")
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")");
                    lbItem.Content = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")";
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", tempdescription);
                    lbItem.Content = currentquantity.ToString() + "-" + tempdescription;
                }
            }
            else
            {
                if (tempdescription == "")
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", currentquantity.ToString() + "-" + ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")");
                    lbItem.Content = currentquantity.ToString() + "-" + ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + overridetext + " (" + currentclass + ")";
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", currentquantity.ToString() + "-" + tempdescription);
                    lbItem.Content = currentquantity.ToString() + "-" + tempdescription;
                }
            }
            if (overrideamt > 0)
            {
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (overrideamt * overrideqty).ToString("F2"));
            }
            else
            {
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (currentitemprice * currentquantity).ToString("F2"));
            }
            ViewModel.dataCollectionOrders.Save();
            currentquantity = 1;
            lbQuantity.Content = currentquantity.ToString();

            ViewModel.dataCollectionOrders.RefreshTable();
            dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
            if (dgItems.Items.Count > 0)
            {
                dgItems.SelectedIndex = dgItems.Items.Count - 1;
                dgItems.ScrollIntoView(dgItems.SelectedItem);
            }
            updatetotals();
            return;
        }

        /// <summary>
        /// Rebuilds the item buttons for currentclass from the cached DCITEM rows. Buttons get
        /// their colour and width from COLOR, SIZE, name length and image, and are wrapped into the
        /// spDCItem1..10 rows by accumulated width. An item that would fall past the tenth row gets
        /// no panel. It also loads the class-level DCPRICE rows and refreshes the class name and
        /// tax flag.
        /// </summary>
        private void ReloadDCItem()
        {
            if (Globals.UsePriceLevel)
            {
                // Class-level prices only: ITEMCODE empty and LEVEL equal to the customer's price
                // level. Whether any row is found decides if DCItemClickHandler uses price levels
                // at all.
                String SQLDCPrice = "SELECT ID,STORENO,GUID,LEVEL,CODE,CLASS,ITEMCODE,AMT FROM DCPRICE WHERE STORENO = " + Globals.StoreNo + "  AND  CLASS = '" + SqlText(currentclass) + "' AND COALESCE(ITEMCODE,'') = '' AND LEVEL = '" + SqlText(pricelist) + "'";
                ViewModel.dataCollectionDCPriceDCItem.LoadDataTableFromSQL(SQLDCPrice);
            }
            currentclasstaxable = ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", currentclass);
            currentclassname = ViewModel.dataCollectionClass.GetColumnByName("CLASS", "CODE", currentclass);
            lbClass.Content = currentclassname;

            // Takes the cached rows with CLASS equal to currentclass, so item lookups elsewhere
            // see only the selected class's items.
            ViewModel.dataCollectionDCItem.LoadDataTableFromSQLCache("CLASS", currentclass, ViewModel.dataCollectionDCItemCache.dt);
            var vertcounter = 1;
            double currentlinecounter = 0;
            double currentwidthused = 0;
            DCItemGridPael.Visibility = Visibility.Hidden;
            spDCItem1.Children.RemoveRange(0, spDCItem1.Children.Count);
            spDCItem2.Children.RemoveRange(0, spDCItem2.Children.Count);
            spDCItem3.Children.RemoveRange(0, spDCItem3.Children.Count);
            spDCItem4.Children.RemoveRange(0, spDCItem4.Children.Count);
            spDCItem5.Children.RemoveRange(0, spDCItem5.Children.Count);
            spDCItem6.Children.RemoveRange(0, spDCItem6.Children.Count);
            spDCItem7.Children.RemoveRange(0, spDCItem7.Children.Count);
            spDCItem8.Children.RemoveRange(0, spDCItem8.Children.Count);
            spDCItem9.Children.RemoveRange(0, spDCItem9.Children.Count);
            spDCItem10.Children.RemoveRange(0, spDCItem10.Children.Count);
            // The width budget comes from the main window and grows by 300 when the navigation
            // panel is hidden.
            double scrollwidth = Application.Current.MainWindow.Width;
            if (!Globals.NavPanel)
            {
                scrollwidth = scrollwidth + 300;
            }
            for (var i = 0; i < ViewModel.dataCollectionDCItem.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionDCItem.CurrentRow = i;
                if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM") == "")
                {
                    continue;
                }
                Button curButton = new Button();
                double itemprice = 0;
                if (ViewModel.dataCollectionDCItem.GetColumnByName("AMT") != "")
                    itemprice = double.Parse(ViewModel.dataCollectionDCItem.GetColumnByName("AMT"));
                curButton.Height = 32;
                if (Globals.ShowItemCode)
                    curButton.Content = ViewModel.dataCollectionDCItem.GetColumnByName("CODE") + "-";
                curButton.Content += ViewModel.dataCollectionDCItem.GetColumnByName("ITEM");
                if (Globals.IncludePrice)
                {
                    curButton.Content += "\n" + itemprice.ToString("C");
                    curButton.Height = 50;
                }
                curButton.Tag = ViewModel.dataCollectionDCItem.GetColumnByName("CODE");
                curButton.Background = Brushes.LightGreen;
                curButton.Foreground = Brushes.Black;
                curButton.MinWidth = 100;
                curButton.Width = 100;
                curButton.FontSize = Globals.TicketFontSize;
                curButton.Click += DCItemClickHandler;
                // COLOR names map to brushes; YELLOW and CYAN both give LightSalmon. Any other
                // value keeps the LightGreen set above.
                if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "LIGHTGREEN")
                {
                    curButton.Background = Brushes.LightGreen;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "LIGHTBLUE")
                {
                    curButton.Background = Brushes.LightBlue;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "YELLOW")
                {
                    curButton.Background = Brushes.LightSalmon;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "CYAN")
                {
                    curButton.Background = Brushes.LightSalmon;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "PINK")
                {
                    curButton.Background = Brushes.Pink;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "AQUA")
                {
                    curButton.Background = Brushes.Aqua;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "WHITE")
                {
                    curButton.Background = Brushes.White;
                }

                // SMALL, MEDIUM, LARGE and X-LARGE set fixed widths. Otherwise the width follows
                // the name length. Example: an 18-character name gives 175, and an image adds 40
                // for 215.
                if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "SMALL")
                {
                    curButton.MinWidth = 60;
                    curButton.Width = 60;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter++;
                } else if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "MEDIUM")
                {
                    curButton.MinWidth = 130;
                    curButton.Width = 130;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 2;
                }
                else if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "LARGE")
                {
                    curButton.MinWidth = 200;
                    curButton.Width = 200;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 3.5;
                } else if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "X-LARGE")
                {
                    curButton.MinWidth = 225;
                    curButton.Width = 225;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 4.5;
                }
                else
                {
                    curButton.MinWidth = 120;
                    curButton.Width = 120;
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").Length > 35)
                    {
                        curButton.MinWidth = 270;
                        curButton.Width = 270;
                    }
                    else if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").Length > 30)
                    {
                        curButton.MinWidth = 240;
                        curButton.Width = 240;
                    }
                    else if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").Length > 25)
                    {
                        curButton.MinWidth = 215;
                        curButton.Width = 215;
                    }
                    else if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").Length > 20)
                    {
                        curButton.MinWidth = 195;
                        curButton.Width = 195;
                    }
                    else if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").Length > 15)
                    {
                        curButton.MinWidth = 175;
                        curButton.Width = 175;
                    }
                    else if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").Length > 10)
                    {
                        curButton.MinWidth = 150;
                        curButton.Width = 150;
                    }
                    else
                    {
                        curButton.MinWidth = 110;
                        curButton.Width = 110;
                    }
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                    {
                        curButton.MinWidth += 40;
                        curButton.Width += 40;
                    }

                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 2;
                }

                // With an image, the button shows a 53×53 picture from the image folder beside the
                // title. A fallback picture is used when the named file does not exist.
                if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                {
                    StackPanel myStack = new StackPanel();
                    myStack.Width = curButton.Width;
                    myStack.Height = 55;
                    myStack.Orientation = Orientation.Horizontal;
                    myStack.VerticalAlignment = VerticalAlignment.Center;
                    myStack.HorizontalAlignment = HorizontalAlignment.Stretch;
                    Image myImage = new Image();
                    myImage.Width = 53;
                    myImage.Height = 53;
                    myImage.HorizontalAlignment = HorizontalAlignment.Left;
                    myImage.Stretch = Stretch.Fill;
                    var tempimagelocation = "c://Follow2/IMAGES/" + ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE");
                    if (!File.Exists(tempimagelocation))
                    {
                        tempimagelocation = @"c://Follow2/IMAGES/ResaleOther.bmp";
                    }
                    myImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tempimagelocation, UriKind.Absolute));
                    myStack.Children.Add(myImage);

                    var newtitle = new TextBlock();
                    if (Globals.ShowItemCode)
                        newtitle.Text = ViewModel.dataCollectionDCItem.GetColumnByName("CODE") + "-";
                    newtitle.Text += ViewModel.dataCollectionDCItem.GetColumnByName("ITEM");
                    if (Globals.IncludePrice)
                    {
                        newtitle.Text += "\n" + itemprice.ToString("C");
                        if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                        {
                            curButton.Height = 60;
                        }
                        else
                        {
                            curButton.Height = 50;
                        }
                    }
                    else
                    {
                        if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                        {
                            curButton.Height = 60;
                        }
                    }

                    newtitle.Margin = new Thickness(2);
                    newtitle.FontSize = Globals.TicketFontSize;
                    newtitle.VerticalAlignment = VerticalAlignment.Center;
                    newtitle.Foreground = curButton.Foreground;
                    myStack.Children.Add(newtitle);

                    curButton.Content = myStack;
                }
                else
                {
                    TextColor = Brushes.Black;
                    var newtitle = new TextBlock();
                    if (Globals.ShowItemCode)
                        newtitle.Text = ViewModel.dataCollectionDCItem.GetColumnByName("CODE") + "-";
                    newtitle.Text += ViewModel.dataCollectionDCItem.GetColumnByName("ITEM");
                    if (Globals.IncludePrice)
                    {
                        newtitle.Text += "\n" + itemprice.ToString("C");
                        if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                        {
                            curButton.Height = 60;
                        }
                        else
                        {
                            curButton.Height = 50;
                        }
                    }
                    else
                    {
                        if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                        {
                            curButton.Height = 60;
                        }
                    }

                    newtitle.Margin = new Thickness(3);
                    newtitle.FontSize = Globals.TicketFontSize;
                    newtitle.VerticalAlignment = VerticalAlignment.Center;
                    newtitle.Style = new Style(typeof(TextBlock));
                    newtitle.Foreground = curButton.Foreground;
                    curButton.Content = newtitle;

                }


                // Each button uses its width plus 6 for its 3-pixel margins. A row wraps when the
                // running width exceeds scrollwidth minus a reserve of 740, 600, 500, 400 or 700
                // pixels, chosen by window width. Example: at a width of 1400 the limit is 660, so
                // five 120-wide buttons fit (630) and the sixth starts a new row at 126.
                currentwidthused = currentwidthused + curButton.Width + 6;
                double offsetwidth = 700;
                if (scrollwidth > 1300) offsetwidth = 740;
                else if (scrollwidth > 1100) offsetwidth = 600;
                else if (scrollwidth > 900) offsetwidth = 500;
                else if (scrollwidth > 700) offsetwidth = 400;
                if (currentwidthused > scrollwidth - (offsetwidth))
                {
                    vertcounter++;
                    currentlinecounter = 0;
                    currentwidthused = curButton.Width + 6;
                }
                if (vertcounter == 1) spDCItem1.Children.Add(curButton);
                if (vertcounter == 2) spDCItem2.Children.Add(curButton);
                if (vertcounter == 3) spDCItem3.Children.Add(curButton);
                if (vertcounter == 4) spDCItem4.Children.Add(curButton);
                if (vertcounter == 5) spDCItem5.Children.Add(curButton);
                if (vertcounter == 6) spDCItem6.Children.Add(curButton);
                if (vertcounter == 7) spDCItem7.Children.Add(curButton);
                if (vertcounter == 8) spDCItem8.Children.Add(curButton);
                if (vertcounter == 9) spDCItem9.Children.Add(curButton);
                if (vertcounter == 10) spDCItem10.Children.Add(curButton);
            }

            TMessage.Text = "Enter Quantity";
        }
        /// <summary>
        /// Shows the forced upcharges for currentclass and currentdcitem. When any exist, it locks
        /// the item grid, upcharge grid, class strip and Save/Print and swaps in the
        /// forced-upcharge panel until SubDCItemClickHandler is called. When none exist, it shows
        /// the item panel and returns. Buttons wrap into at most five rows; any that would need a
        /// sixth row are not shown.
        /// </summary>
        private void ReloadSubDCItem()
        {
            spSubDCItem1.Children.RemoveRange(0, spSubDCItem1.Children.Count);
            spSubDCItem2.Children.RemoveRange(0, spSubDCItem2.Children.Count);
            spSubDCItem3.Children.RemoveRange(0, spSubDCItem3.Children.Count);
            spSubDCItem4.Children.RemoveRange(0, spSubDCItem4.Children.Count);
            spSubDCItem5.Children.RemoveRange(0, spSubDCItem5.Children.Count);
            if (Globals.UsePriceLevel)
            {
                // Item-specific prices at the customer's level. SubDCItemClickHandler uses them
                // for the forced-upcharge price when price levels are on.
                String SQLDCPrice = "SELECT ID,STORENO,GUID,LEVEL,CODE,CLASS,ITEMCODE,AMT FROM DCPRICE WHERE STORENO = " + Globals.StoreNo + "  AND  CLASS = '" + SqlText(currentclass) + "' AND COALESCE(ITEMCODE,'') = '" + SqlText(currentdcitem) + "' AND LEVEL = '" + SqlText(pricelist) + "'";
                ViewModel.dataCollectionDCPriceSubDCItem.LoadDataTableFromSQL(SQLDCPrice);
            }
            ViewModel.dataCollectionSubDCItem.LoadDataTableFromSQLCache("CLASS", currentclass, "ITEMCODE", currentdcitem, ViewModel.dataCollectionSubDCItemCache.dt);
            var vertcounter = 1;
            double currentlinecounter = 0;
            double currentwidthused = 0;
            if (ViewModel.dataCollectionSubDCItem.FoundRows())
            {
                DCItemGrid.IsEnabled = false;
                UpchargeGrid.IsEnabled = false;
                ScrollClass.IsEnabled = false;
                this.TextColor = Brushes.LightGray;
                SavePrintButton.IsEnabled = false;
                this.SavePrint.IsEnabled = false;
                this.SubDCItemBoarder.BorderBrush = Brushes.LightGreen;
                this.DCItemBoarder.BorderBrush = Brushes.White;
                this.SubDCItemBoarder.Visibility = Visibility.Visible;
                this.DCItemBoarder.Visibility = Visibility.Collapsed;
            } else
            {
                this.SavePrint.IsEnabled = true;
                this.SubDCItemBoarder.BorderBrush = Brushes.White;
                this.DCItemBoarder.BorderBrush = Brushes.LightGreen;
                this.DCItemBoarder.Visibility = Visibility.Visible;
                this.SubDCItemBoarder.Visibility = Visibility.Collapsed;
                return;
            }
            double scrollwidth = Application.Current.MainWindow.Width;
            if (!Globals.NavPanel)
            {
                scrollwidth = scrollwidth + 300;
            }
            for (var i = 0; i < ViewModel.dataCollectionSubDCItem.dt.Rows.Count; i++)
            {
                TMessage.Text = "Enter Forced Upcharge";
                ViewModel.dataCollectionSubDCItem.CurrentRow = i;
                if (ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM") == "")
                {
                    continue;
                }
                Button curButton = new Button();
                double itemprice = 0;
                if (ViewModel.dataCollectionSubDCItem.GetColumnByName("AMT") != "")
                    itemprice = double.Parse(ViewModel.dataCollectionSubDCItem.GetColumnByName("AMT"));
                // The price is shown beside the name. With IncludePrice on, it moves to a second
                // line on a taller button.
                curButton.Content = ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM") + " " + itemprice.ToString("C");
                curButton.Tag = ViewModel.dataCollectionSubDCItem.GetColumnByName("CODE");
                curButton.Background = Brushes.LightSalmon;
                curButton.Foreground = Brushes.Black;
                curButton.Height = 33;
                curButton.FontSize = Globals.TicketFontSize;
                curButton.Click += SubDCItemClickHandler;
                if (Globals.IncludePrice)
                {
                    curButton.Content = ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM") + "\n" + itemprice.ToString("C");
                    curButton.Height = 50;
                }
                // The LightSalmon set above is replaced by the colour of the item button that
                // opened this panel.
                Color color = (Color)ColorConverter.ConvertFromString(lastcolor);
                curButton.Background = new SolidColorBrush(color);
                if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "SMALL")
                {
                    curButton.MinWidth = 75;
                    curButton.Width = 75;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter++;
                } else if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "MEDIUM")
                {
                    curButton.MinWidth = 150;
                    curButton.Width = 150;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 2;
                }
                else if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "LARGE")
                {
                    curButton.MinWidth = 225;
                    curButton.Width = 225;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 3.5;
                } else if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "X-LARGE")
                {
                    curButton.MinWidth = 225;
                    curButton.Width = 225;
                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 4.5;
                }
                else
                {
                    if (ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM").Length > 30)
                    {
                        curButton.MinWidth = 250;
                        curButton.Width = 250;
                    } else if (ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM").Length > 20)
                    {
                        curButton.MinWidth = 200;
                        curButton.Width = 200;
                    } else if (ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM").Length > 15)
                    {
                        curButton.MinWidth = 150;
                        curButton.Width = 150;
                    } else
                    {
                        curButton.MinWidth = 100;
                        curButton.Width = 100;
                    }

                    Thickness curThickness = new Thickness(3);
                    curButton.Margin = curThickness;
                    currentlinecounter = currentlinecounter + 2;
                }
                // Running width grows by the bare button width; a wrap restarts it at width plus
                // 6.
                currentwidthused = currentwidthused + curButton.Width;
                double offsetwidth = 750;
                if (scrollwidth > 1300) offsetwidth = 740;
                else if (scrollwidth > 1100) offsetwidth = 600;
                else if (scrollwidth > 900) offsetwidth = 500;
                else if (scrollwidth > 700) offsetwidth = 400;
                if (currentwidthused > scrollwidth - (offsetwidth))
                {
                    vertcounter++;
                    currentlinecounter = 0;
                    currentwidthused = curButton.Width + 6;
                }
                if (vertcounter == 1) spSubDCItem1.Children.Add(curButton);
                else if (vertcounter == 2) spSubDCItem2.Children.Add(curButton);
                else if (vertcounter == 3) spSubDCItem3.Children.Add(curButton);
                else if (vertcounter == 4) spSubDCItem4.Children.Add(curButton);
                else if (vertcounter == 5) spSubDCItem5.Children.Add(curButton);
            }
        }
        /// <summary>
        /// Shows the optional upcharges from the cache for currentclass and currentdcitem, with the
        /// ID in each button's Tag for UpchargeClickHandler. While no item is selected, every row
        /// is skipped, so no upcharge buttons appear. They wrap into at most four rows.
        /// </summary>
        private void ReloadUpcharges()
        {
            ViewModel.dataCollectionUpcharge.LoadDataTableFromSQLCacheIn("CLASS", currentclass, "ITEMCODE", currentdcitem, ViewModel.dataCollectionUpchargeCache.dt);
            var vertcounter = 1;
            double currentlinecounter = 0;
            double currentwidthused = 0;
            spUpcharge1.Children.RemoveRange(0, spUpcharge1.Children.Count);
            spUpcharge2.Children.RemoveRange(0, spUpcharge2.Children.Count);
            spUpcharge3.Children.RemoveRange(0, spUpcharge3.Children.Count);
            spUpcharge4.Children.RemoveRange(0, spUpcharge4.Children.Count);
            double scrollwidth = Application.Current.MainWindow.Width;
            if (!Globals.NavPanel)
            {
                scrollwidth = scrollwidth + 300;
            }
            for (var i = 0; i < ViewModel.dataCollectionUpcharge.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionUpcharge.CurrentRow = i;
                if (currentdcitem == "")
                {
                    continue;
                }
                Button curButton = new Button();
                double itemprice = 0;
                if (ViewModel.dataCollectionUpcharge.GetColumnByName("AMT") != "")
                    itemprice = double.Parse(ViewModel.dataCollectionUpcharge.GetColumnByName("AMT"));
                curButton.Content = ViewModel.dataCollectionUpcharge.GetColumnByName("ITEM") + " " + itemprice.ToString("F2");
                curButton.Tag = ViewModel.dataCollectionUpcharge.GetColumnByName("ID");
                if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "LIGHTGREEN")
                {
                    curButton.Background = Brushes.LightGreen;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "LIGHTBLUE")
                {
                    curButton.Background = Brushes.LightBlue;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "YELLOW")
                {
                    curButton.Background = Brushes.LightSalmon;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "CYAN")
                {
                    curButton.Background = Brushes.LightSalmon;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "PINK")
                {
                    curButton.Background = Brushes.Pink;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "AQUA")
                {
                    curButton.Background = Brushes.Aqua;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("COLOR") == "WHITE")
                {
                    curButton.Background = Brushes.White;
                }
                else
                {
                    curButton.Background = Brushes.LightSalmon;
                }
                if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "SMALL")
                {
                    curButton.MinWidth = 40;
                    curButton.Width = 40;
                    currentlinecounter++;
                } else if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "MEDIUM")
                {
                    curButton.MinWidth = 60;
                    curButton.Width = 60;
                    currentlinecounter = currentlinecounter + 2;
                }
                else if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "LARGE")
                {
                    curButton.MinWidth = 120;
                    curButton.Width = 120;
                    currentlinecounter = currentlinecounter + 3.5;
                } else if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "X-LARGE")
                {
                    curButton.MinWidth = 160;
                    curButton.Width = 160;
                    currentlinecounter = currentlinecounter + 4.5;
                }
                else
                {
                    curButton.MinWidth = 100;
                    curButton.Width = 100;
                    currentlinecounter = currentlinecounter + 2;
                }
                curButton.Foreground = Brushes.Black;
                curButton.Height = 30;
                curButton.FontSize = Globals.TicketFontSize;
                curButton.Click += UpchargeClickHandler;

                Thickness newthickness = new Thickness(3);
                curButton.Margin = newthickness;

                currentwidthused = currentwidthused + curButton.Width + 6;
                double offsetwidth = 750;
                if (scrollwidth > 1300) offsetwidth = 740;
                else if (scrollwidth > 1100) offsetwidth = 600;
                else if (scrollwidth > 900) offsetwidth = 500;
                else if (scrollwidth > 700) offsetwidth = 400;
                if (currentwidthused > scrollwidth - (offsetwidth))
                {
                    vertcounter++;
                    currentlinecounter = 0;
                    currentwidthused = curButton.Width + 6;
                }
                if (vertcounter == 1) spUpcharge1.Children.Add(curButton);
                if (vertcounter == 2) spUpcharge2.Children.Add(curButton);
                if (vertcounter == 3) spUpcharge3.Children.Add(curButton);
                if (vertcounter == 4) spUpcharge4.Children.Add(curButton);
            }
        }
        /// <summary>
        /// Sizes the item scroller and order grid from the main window's height. Example: a height
        /// of 1000 gives a scroller MinHeight of 725 and a grid height of 575. At 425 or less, the
        /// grid is left as it was.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DCItemScrollViewer.MinHeight = Math.Max(0, Application.Current.MainWindow.Height - 275);
            if (Application.Current.MainWindow.Height - 425 > 0)
            {
                dgItems.Height = Math.Max(0, Application.Current.MainWindow.Height - 425);
                dgItems.MinHeight = Math.Max(0, Application.Current.MainWindow.Height - 425);
                dgItems.MaxHeight = Math.Max(0, Application.Current.MainWindow.Height - 425);
            }
            System.Diagnostics.Debug.WriteLine($"********{DCItemScrollViewer.MinHeight} Grid {dgItems.Height}");
        }

        /// <summary>
        /// Draws an order number not yet used by any invoice in this store, then creates and saves
        /// the invoice row from the customer's data. It reloads the row by order number to get its
        /// ID, which goes into the invoice_id application property. With REPLICATE set to TRUE the
        /// number comes from GetNextValue; otherwise one statement increments STORE.ORDERNO and
        /// reads it back.
        /// </summary>
        private void AddInvoice()
        {

            var codeunique = true;
            while (true)
            {
                if (MyIni.GetValue("DATABASE", "REPLICATE", "") == "TRUE")
                {
                    newticket = ViewModel.dataCollectionStore.GetNextValue("ORDERNO");
                } else
                {
                    newticket = ViewModel.dataCollectionStore.GetDataExecuteSQL("Update STORE SET ORDERNO = ORDERNO + 1 WHERE  STORE = '" + Globals.StoreNo + "';SELECT ORDERNO FROM STORE WHERE STORE = '" + Globals.StoreNo + "'");
                }
                int counter = ViewModel.dataCollectionStore.GetDataExecuteSQL("SELECT COUNT(*) FROM INVOICE WHERE STORE = '" + Globals.StoreNo + "' AND ORDERNO = '" + newticket.ToString() + "'");
                if (counter == 0)
                {
                    break;
                }
                // A taken number sends the loop round for the next one. The alert shows the free
                // number finally used.
                codeunique = false;
            }
            if (!codeunique)
            {
                Utility.ShowAlert(newticket.ToString() + " - This Ticket Number is duplicated. We will reset the Ticket Nunber for you.");
            }

            String timetemp = DateTime.Now.ToString("HH:mm:ss");
            ViewModel.dataCollectionInvoice.AddNewRecord();
            ViewModel.dataCollectionInvoice.SetColumnBooleanByName("ISACTIVE", true);
            ViewModel.dataCollectionInvoice.SetColumnByName("CUSTOMERID", ViewModel.dataCustomerCollection.GetColumnByName("ID").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("USER", Globals.UserID);
            ViewModel.dataCollectionInvoice.SetColumnByName("TIMEIN", timetemp);
            ViewModel.dataCollectionInvoice.SetColumnByName("ROUTE", ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("BACCT", ViewModel.dataCustomerCollection.GetColumnByName("BACCT").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("GANDL", ViewModel.dataCustomerCollection.GetColumnByName("GANDL").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("STOP", ViewModel.dataCustomerCollection.GetColumnByName("STOP").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("ACTCD", ViewModel.dataCustomerCollection.GetColumnByName("AROFF").ToString());
            // Delivery is on when the customer's ROUTE is neither empty nor "0".
            if (ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString() != "" && ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString() != "0")
                ViewModel.dataCollectionInvoice.SetColumnBooleanByName("DELIVERY", true);
            else
                ViewModel.dataCollectionInvoice.SetColumnBooleanByName("DELIVERY", false);
            ViewModel.dataCollectionInvoice.SetColumnByName("NAME", ViewModel.dataCustomerCollection.GetColumnByName("NAME").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("STORE", Globals.StoreNo);
            if (currentclass != "Q")
            {
                ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", Globals.DefaultStatus);
            }
            else
            {
                ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "Q");
            }
            ViewModel.dataCollectionInvoice.SetColumnByName("ORDERNO", newticket.ToString());
            if (currentclass != "Q")
            {
                ViewModel.dataCollectionInvoice.SetColumnByName("QTY", currentquantity.ToString());
            }
            else
            {
                ViewModel.dataCollectionInvoice.SetColumnByName("QTY", "0");
            }
            ViewModel.dataCollectionInvoice.SetColumnByName("DATEIN", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
            DateTime date = DateTime.Now;
            // The pickup date is DefaultDaysToPickup days ahead. With SkipSundays on, a Sunday
            // moves to Monday. Example: Friday plus 2 days is Sunday, so the date becomes Monday.
            DateTime tempdate = date.AddDays(int.Parse(Globals.DefaultDaysToPickup));
            if (Globals.SkipSundays)
            {
                if (tempdate.DayOfWeek == DayOfWeek.Sunday)
                {
                    tempdate = date.AddDays(int.Parse(Globals.DefaultDaysToPickup) + 1);
                }
            } else
            {
                tempdate = date.AddDays(int.Parse(Globals.DefaultDaysToPickup));
            }
            // DATEOUT is filled only when the new row has none.
            if (ViewModel.dataCollectionInvoice.GetColumnByName("DATEOUT") == "")
            {
                ViewModel.dataCollectionInvoice.SetColumnByName("DATEOUT", tempdate.ToString("yyyy-MM-dd h:mm:ss tt"));
            }
            ViewModel.dataCollectionInvoice.SetColumnByName("CLASS", currentclass);
            ViewModel.dataCollectionInvoice.SetColumnByName("AMTPAID", "0");
            ViewModel.dataCollectionInvoice.SetColumnByName("TAX", "0");
            ViewModel.dataCollectionInvoice.SetColumnByName("GST", "0");
            ViewModel.dataCollectionInvoice.SetColumnByName("PST", "0");
            // On the constructor path currentitemprice is still 0, so this starts at 0.
            // updatetotals rewrites AMT once rows exist.
            ViewModel.dataCollectionInvoice.SetColumnByName("AMT", (currentitemprice * currentquantity).ToString());



            ViewModel.dataCollectionInvoice.Save();
            // Re-reads the saved invoice by order number so the collection holds its ID and the
            // computed DUE column.
            string invoicesql = "SELECT ID,GUID,STORE,NAME,ORDERNO,ACCT,QTY,AMT,AMTPAID,CLASS,DATEIN,DATEOUT,STATUS,DELIVERY,TAX,PST,GST,ROUTE,STOP,TIMEIN,ENVFEE,COUPONPERCENT,COUPONAMOUNT,SUBTOTAL,CASH,GANDL,BACCT,AMT-AMTPAID AS DUE,CUSTOMERID,PAIDTYPE,PAIDDATE,PAYMENTTYPE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7,ISACTIVE,DEPOSIT,ACTCD,[USER],BOX,HANG,CREDITAPPLIED FROM INVOICE WHERE ORDERNO = '" + newticket.ToString() + "' and STORE = " + Globals.StoreNo;
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(invoicesql);
            Application.Current.Properties["invoice_id"] = ViewModel.dataCollectionInvoice.GetColumnByName("ID");
        }


        /// <summary>
        /// Finds or creates the ticket. A set invoice_id is looked up first, and its ACCT replaces
        /// customer_acct. With an account known, an existing invoice shows its status and loads its
        /// rows; otherwise AddInvoice creates one. SURCHARGE and COUPON lines are then deleted for
        /// that order number before the rows are loaded. Last, the totals are recomputed and the
        /// grid is bound.
        /// </summary>
        public void OpenData()
        {

            if (Application.Current.Properties["invoice_id"] != null && Application.Current.Properties["invoice_id"].ToString() != "")
            {
                String SQLQuery = "SELECT ID,GUID,STORE,ACCT FROM INVOICE WHERE id = '" + SqlText(Application.Current.Properties["invoice_id"]?.ToString()) + "' and STORE = " + Globals.StoreNo;
                ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(SQLQuery);

                if (ViewModel.dataCollectionInvoice.FoundRows())
                {
                    Application.Current.Properties["customer_acct"] = ViewModel.dataCollectionInvoice.GetColumnByName("ACCT");
                }

            }
            if (Application.Current.Properties["customer_acct"] != null)
            {
                // An empty invoice_id becomes "-1", an id that sends the lookup below to the
                // new-invoice branch unless some invoice has that id.
                if ((string)Application.Current.Properties["invoice_id"] == "")
                {
                    Application.Current.Properties["invoice_id"] = "-1";
                }
                string SQLQuery = "SELECT ID,GUID,STORE,NAME,ORDERNO,ACCT,QTY,AMT,AMTPAID,CLASS,cast(datein as date)   AS DATEIN, cast(dateout as date)   AS DATEOUT,STATUS,DELIVERY,TAX,PST,GST,ROUTE,STOP,TIMEIN,ENVFEE,COUPONPERCENT,COUPONAMOUNT,SUBTOTAL,CASH,GANDL,BACCT,AMT-AMTPAID AS DUE,CUSTOMERID,PAIDTYPE,cast(paiddate as date) as PAIDDATE,PAYMENTTYPE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7,ISACTIVE,DEPOSIT,ACTCD,[USER],BOX,HANG,CREDITAPPLIED      FROM INVOICE WHERE id = '" + SqlText(Application.Current.Properties["invoice_id"]?.ToString()) + "' and STORE = " + Globals.StoreNo;
                ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(SQLQuery);

                if (ViewModel.dataCollectionInvoice.FoundRows())
                {
                    string status = ViewModel.dataCollectionInvoice.GetColumnByName("STATUS");
                    // Status letters map to label text. Voided tickets show red, all others green,
                    // and an unknown letter shows "STATUS ERROR".
                    if (status == "V")
                    {
                        lbStatus.Foreground = Brushes.Red;
                        lbItemSelect.Background = Brushes.Red;
                    }
                    else
                    {
                        lbStatus.Foreground = Brushes.Green;
                        lbItemSelect.Background = Brushes.Green;
                    }



                    lbStatus.Content = status;

                    string laststatus = "";
                    if (status == "V")
                        laststatus = "VOIDED";
                    else if (status == "I")
                        laststatus = "IN PROCESS";
                    else if (status == "P")
                        laststatus = "PICKED UP";
                    else if (status == "D")
                        laststatus = "DELIVERED";
                    else if (status == "R")
                        laststatus = "READ TO PICKUP";
                    else if (status == "Q")
                        laststatus = "QUICK DROP OFF";
                    else
                        laststatus = "STATUS ERROR";
                    lbItemSelect.Content = "#: " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO") + " (" + laststatus + ")";
                    lbItemSelect2.Content = lbItemSelect.Content;
                    newticket = ViewModel.dataCollectionInvoice.GetIntegerColumnByName("ORDERNO");

                    // Records the reopening in the change log.
                    ViewModel.TransactionChanges("Ticket Edited", ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
                    SQLQuery = "SELECT ID,ORDERNO,STORE,ACCT,QTY,ITEMDESC,UPCHARGE,AMT,ITEM,CLASS,VALLINE,GUID,DATEIN,TAXABLE,TAX,ENVFEE,COUPONLINE,ITEMUPCHARGE,INVOICEID,CUSTOMERID,STATUS FROM ORDERS WHERE ORDERNO = '" + SqlText(ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO")) + "' and STORE = " + Globals.StoreNo + " ORDER BY ID";
                }
                else
                {
                    AddInvoice();
                    ViewModel.TransactionChanges("Ticket Added", ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
                    lbItemSelect.Content = "New # " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO");
                    lbItemSelect2.Content = lbItemSelect.Content;

                    SQLQuery = "SELECT ID,ORDERNO,STORE,ACCT,QTY,ITEMDESC,UPCHARGE,AMT,ITEM,CLASS,VALLINE,GUID,DATEIN,TAXABLE,TAX,ENVFEE,COUPONLINE,ITEMUPCHARGE,INVOICEID,CUSTOMERID,STATUS FROM ORDERS WHERE ORDERNO = '" + SqlText(ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO")) + "' and STORE = " + Globals.StoreNo + " ORDER BY ID";

                }
                lbItemSelect.UpdateLayout();

                // Surcharge and coupon lines are dropped on every open, so the loaded rows and the
                // totals computed next leave them out.
                ViewModel.dataCollectionOrders.ExecuteSQL("DELETE FROM ORDERS WHERE STORE =  " + Globals.StoreNo + "  AND ORDERNO =  '" + SqlText(ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO")) + "'  AND ( CLASS = 'SURCHARGE' OR CLASS = 'COUPON') ");
                ViewModel.dataCollectionOrders.LoadDataTableFromSQL(SQLQuery);

                updatetotals();

                dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
            }

        }



        private void dgCustomerSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Closing a ticket that has no order rows goes through VoidInvoice, which asks for
        /// confirmation. The page then returns to the dashboard whatever the answer.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.dataCollectionOrders.FoundRows())
            {
                VoidInvoice();

            }
            ViewModel.OnCardClick("Dashboard");
        }

        /// <summary>
        /// On-screen keypad: the clicked label's text is appended to the focused TextBox of the
        /// first application window. Nothing happens when the focused element is not a TextBox.
        /// </summary>
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            Label button = e.Source as Label;
            if (button != null)
            {
                // Focus is read from the main window, the program's only open window.
                IInputElement focusedControl = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
                Keyboard.Focus(focusedControl);
                TextBox textBox = focusedControl as TextBox;
                if (textBox != null)
                {
                    textBox.Text = textBox.Text + button.Content;
                }
            }


        }
        private void makebutton()
        {
        }

        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Saves pending order changes, reports success or failure, and rebinds the grid.
        /// </summary>
        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.Save())
            {
                MessageBox.Show("Changes Saved");
            }
            else
            {
                MessageBox.Show("Error: Changes Not Saved");
            }
            dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
        }

        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keypad backspace: removes the last character of the focused TextBox when it has any
        /// text.
        /// </summary>
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            IInputElement focusedControl = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            Keyboard.Focus(focusedControl);
            TextBox textBox = focusedControl as TextBox;
            if (textBox != null && textBox.Text.Length > 0)
            {
                textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
            }


        }

        /// <summary>
        /// Adds an empty order row to the collection; nothing here fills or saves it.
        /// </summary>
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            ViewModel.dataCollectionOrders.AddNewRecord();
        }

        /// <summary>
        /// Voids the open ticket after confirmation, and only when newticket is above 0. It asks
        /// for a reason and logs it. It then sets STATUS to V on every ORDERS and INVOICE row with
        /// this order number in the store and updates the labels. Optionally it deletes the
        /// ticket's CASHBOX and AR records for the account and emails the manager.
        /// </summary>
        public void VoidInvoice()
        {

            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Void this Ticket?");
            if (result == MessageBoxResult.No)
            {
                return;
            }

            if (this.newticket > 0)
            {
                var window = new QuestionWindow();
                window.Owner = null;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Label1.Content = "Reason";
                window.Question.Content = "Enter Reason for Void:";
                window.ShowDialog();
                ViewModel.TransactionChanges("Ticket Void - " + Application.Current.Properties["QUESTIONANSWER1"].ToString(), ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "VOID");

                string tempaccount = ViewModel.dataCollectionInvoice.GetColumnByName("ACCT");
                string temporderno = ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO");

                String SQLQuery = "UPDATE ORDERS SET STATUS = 'V' WHERE ORDERNO = " + this.newticket.ToString() + " AND " + ViewModel.dataCollectionOrders.getStoreCondition();
                ViewModel.dataCollectionOrders.ExecuteNonQuery(SQLQuery);
                SQLQuery = "UPDATE INVOICE SET STATUS = 'V' WHERE ORDERNO = " + this.newticket.ToString() + " AND " + ViewModel.dataCollectionInvoice.getStoreCondition();
                ViewModel.dataCollectionOrders.ExecuteNonQuery(SQLQuery);


                // The status is always V at this point, so the label turns red.
                string tempstatus = "V";
                if (tempstatus == "V")
                    lbStatus.Foreground = Brushes.Red;
                else
                    lbStatus.Foreground = Brushes.Green;



                lbStatus.Content = tempstatus;

                string laststatus = tempstatus;
                laststatus = "VOIDED";
                lbItemSelect.Content = "#: " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO") + " (" + laststatus + ")";
                lbItemSelect.Background = Brushes.Red;
                lbItemSelect2.Content = lbItemSelect.Content;

                MessageBoxResult result2 = Utility.MessageBoxQuestion("Would you like to remove any Cashbox and AR Transactions for this Ticket");
                if (result2 == MessageBoxResult.Yes)
                {
                    // Deletion needs a real order number. The log entry is written before the rows
                    // are removed, and records the paid type and AMTPAID from the loaded invoice.
                    if (temporderno != "" && temporderno != "0")
                    {
                        ViewModel.TransactionChanges("Cash Drawer Record Deleted - Type: " + ViewModel.dataCollectionInvoice.GetColumnByName("PAIDTYPE") + " Amount: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2"), tempaccount, temporderno, "CD DELETED");

                        ViewModel.dataCollectionInvoice.ExecuteNonQuery("DELETE FROM CASHBOX WHERE STORENO = '" + Globals.StoreNo + "' AND ORDERNO = '" + SqlText(temporderno) + "' and ACCT = '" + SqlText(tempaccount) + "'");
                        ViewModel.dataCollectionInvoice.ExecuteNonQuery("DELETE FROM AR WHERE STORENO = '" + Globals.StoreNo + "' AND ORDERNO = '" + SqlText(temporderno) + "' and ACCT = '" + SqlText(tempaccount) + "'");

                        // The manager is emailed only when a manager address is configured.
                        if (Globals.ManagersEmail != "")
                        {
                            string Subject = "Cashdrawer Record Deleted When Voiding Account: " + tempaccount + " Ticket #: " + temporderno + " Amount: " + ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMTPAID").ToString("F2");
                            Utility.SendEmailTwilio(Globals.ManagersEmail, "Cashdrawer Record Deleted When Voiding - " + Globals.StoreName, Subject, false, "", "");



                        }
                    }
                }
            }
            return;

        }

        private void Button_Click_Void(object sender, RoutedEventArgs e)
        {
            VoidInvoice();

        }



        private void Button_Click_Edit(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_Quick(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }
        /// <summary>
        /// Alternates between the right end and the left end of the class strip on each press.
        /// </summary>
        private void ScrollClassButton(object sender, RoutedEventArgs e)
        {

            if (!scrollclassright)
            {
                ScrollClass.ScrollToHorizontalOffset(ScrollClass.ScrollableWidth);
            }
            else
            {
                ScrollClass.ScrollToHorizontalOffset(0);
            }
            scrollclassright = !scrollclassright;
        }
        /// <summary>
        /// Recomputes everything from the order rows. For each row with an order number it sums
        /// QTY, AMT and VALLINE, rewrites that row's TAX and ENVFEE from its AMT, and saves the
        /// row. When any row counted, it writes the invoice's class, subtotal, tax, fee, status,
        /// amount and piece count. Example: two taxable rows of 10.00 and 5.00 at 8 percent, with a
        /// 2 percent fee on the first, give tax 1.20, fee 0.20 and AMT 16.40 before coupons.
        /// </summary>
        private void updatetotals()
        {
            CurrentPrice.Text = "PCs: 0  Sub Total: $0.00";
            // The current row is saved here and restored at the end, because the loop moves the
            // cursor across every row.
            int orderrow = ViewModel.dataCollectionOrders.CurrentRow;
            totalquantity = 0;
            totalsubtotal = 0;
            double taxrate = 0;
            double totalenvfee = 0;
            string lastclasstype = "";
            int totalvallines = 0;
            bool gotclass = false;
            for (var i = 0; i < ViewModel.dataCollectionOrders.dt.Rows.Count; i++)
            {
                // This test reads row i itself, whichever row is current on entry.
                if (ViewModel.dataCollectionOrders.dt.Rows[i]["ORDERNO"].ToString() != "")
                {


                    ViewModel.dataCollectionOrders.SetCurrentRecord(i);
                    lastclasstype = ViewModel.dataCollectionOrders.GetColumnByName("CLASS").ToUpper();
                    totalquantity = totalquantity + ViewModel.dataCollectionOrders.GetColumnDoubleByName("QTY");
                    totalsubtotal = totalsubtotal + ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT");
                    totalvallines = totalvallines + ViewModel.dataCollectionOrders.GetIntegerColumnByName("VALLINE");

                    double currenttax = 0;
                    double currentenv = 0;
                    double currentamt = ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT");
                    // Per-row tax is AMT × rate, since AMT is already the line total. The class
                    // flag is looked up with the row's uppercased CLASS.
                    if (Globals.TaxRate > 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("TAX") && ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", lastclasstype))
                    {
                        currenttax = currentamt * (Globals.TaxRate / 100);
                        ViewModel.dataCollectionOrders.SetColumnByName("TAX", currenttax.ToString("F2"));
                    }
                    else
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("TAX", "0.00");
                    }
                    if (ViewModel.dataCollectionClass.GetBooleanColumnByName("ENVIRONMENTAL", "CODE", lastclasstype))
                    {
                        currentenv = currentamt * (Globals.Environmental / 100);
                        ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", currentenv.ToString("F2"));
                    }
                    else
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", "0.00");
                    }
                    ViewModel.dataCollectionOrders.Save();
                    taxrate += currenttax;
                    totalenvfee += currentenv;
                    gotclass = true;
                }
            }
            // lastclasstype holds the class of the last counted row; it becomes the invoice CLASS
            // below.
            if (gotclass && lastclasstype != "SURCHARE")
            {
                CurrentPrice.Text = "PCs: " + totalvallines.ToString() + "  Sub Total: " + totalsubtotal.ToString("C");

                // Warns on every recalculation once the piece count reaches MaxItems. Example:
                // with MaxItems "20", 20 or more pieces warn.
                if (double.Parse(Globals.MaxItems) <= totalvallines)
                {
                    Utility.ShowAlert("You have reached the Max Number of Items Per Ticket " + Globals.MaxItems);
                }
                ViewModel.dataCollectionInvoice.SetColumnByName("CLASS", lastclasstype);
                ViewModel.dataCollectionInvoice.SetColumnByName("SUBTOTAL", totalsubtotal.ToString("F2"));
                ViewModel.dataCollectionInvoice.SetColumnByName("TAX", taxrate.ToString("F2"));
                ViewModel.dataCollectionInvoice.SetColumnByName("ENVFEE", totalenvfee.ToString("F2"));
                // Voided, picked-up and delivered tickets keep their status. Otherwise a quick
                // drop-off (class Q) ticket keeps status Q, and any other ticket is set back to
                // the store default status on every recalculation.
                string invoicestatus = ViewModel.dataCollectionInvoice.GetColumnByName("STATUS");
                if (invoicestatus == "V" || invoicestatus == "P" || invoicestatus == "D")
                {
                }
                else if (currentclass != "Q")
                {
                    ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", Globals.DefaultStatus);
                }
                else
                {
                    ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "Q");
                }
                // Fee and tax are rounded to cents before the invoice amount = subtotal + fee +
                // tax − coupon.
                totalenvfee = Math.Round(totalenvfee, 2);
                taxrate = Math.Round(taxrate, 2);
                double couponamt = Math.Round(ViewModel.dataCollectionInvoice.GetColumnDoubleByName("COUPONAMOUNT"), 2);
                ViewModel.dataCollectionInvoice.SetColumnByName("AMT", (totalsubtotal + totalenvfee + taxrate - couponamt).ToString("F2"));
                if (currentclass != "Q")
                {
                    ViewModel.dataCollectionInvoice.SetColumnByName("QTY", totalvallines.ToString());
                }
                else
                {
                    ViewModel.dataCollectionInvoice.SetColumnByName("QTY", "0");
                }
                ViewModel.dataCollectionInvoice.Save();
            }
            ViewModel.dataCollectionOrders.SetCurrentRecord(orderrow);
            // Every recalculation resets the pending quantity to 1 and the unit price to 0.
            currentquantity = 1;
            currentitemprice = 0;
            lbQuantity.Content = currentquantity.ToString();
            MainGrid.Focus();
        }
        /// <summary>
        /// Clearing asks once here and again inside VoidInvoice. It leaves for the dashboard once
        /// this first question is answered Yes.
        /// </summary>
        private void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Clear this Ticket and Start Over?");
            if (result == MessageBoxResult.Yes)
            {
                VoidInvoice();
                ViewModel.OnCardClick("Dashboard");
            }
        }
        /// <summary>
        /// Logs the current row's description, deletes that row, re-reads the rows and recomputes
        /// the invoice totals.
        /// </summary>
        private void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            ViewModel.TransactionChanges("Ticket Removed Item " + ViewModel.dataCollectionOrders.GetColumnByName(("ITEMDESC")), ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
            ViewModel.dataCollectionOrders.DeleteRow();
            ViewModel.dataCollectionOrders.RefreshTable();
            updatetotals();
            dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;

        }

        /// <summary>
        /// Keeps the collection's current row and key in step with the grid selection. The key is
        /// the first column of the row, which is ID in the orders query.
        /// </summary>
        private void dgOrdersSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgItems.Columns.Count > 0 && dgItems.SelectedCells.Count > 0)
            {
                DataGridCellInfo cell = dgItems.SelectedCells[0];
                if (cell.IsValid)
                {
                    ViewModel.dataCollectionOrders.CurrentRow = dgItems.SelectedIndex;
                    ViewModel.dataCollectionOrders.PrimeKeyValue = ((DataRowView)cell.Item).Row.ItemArray[0].ToString();
                    ViewModel.dataCollectionOrders.SetPreviousColumnValue();
                }
            }
        }

        /// <summary>
        /// Appends the button's Tag text to the current row's UPCHARGE without changing the price.
        /// "(n)" is added only when a quantity above 1 was picked since the last recalculation.
        /// </summary>
        private void Button_ColorClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow == -1)
            {
                Utility.ShowAlert("Please Select the Item Row To Edit");
                return;
            }
            var button = sender as Button;
            if (button != null)
            {
                // Retrieve the clicked button's attached data
                string clickedValue = (string)button.Tag.ToString();
                string upchage = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                if (currentquantity > 1)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upchage + " " + clickedValue + "(" + currentquantity.ToString() + ")");
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upchage + " " + clickedValue);
                }
                ViewModel.dataCollectionOrders.Save();
            }
        }

        /// <summary>
        /// Sets a new price for the selected row. The answer is the line total, or with Yes a unit
        /// price multiplied by QTY. Example: answer 4 with QTY 3 gives 12.00 on Yes and 4.00 on No.
        /// A value that does not parse ends in the alert.
        /// </summary>
        private void Button_ClickChangePrice(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow < 0)
            {
                Utility.ShowAlert("Please Select a Row First");
            }
            else
            {
                var window = new QuestionWindow();
                window.Owner = null;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Label1.Content = "Enter Number:";
                window.Question.Content = "Enter the New Line Total Price!";

                window.ShowDialog();
                try
                {
                    if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                    {
                        MessageBoxResult result = Utility.MessageBoxQuestion("Would you like to Change the Unit Price?");
                        if (result == MessageBoxResult.Yes)
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("AMT", (double.Parse((string)Application.Current.Properties["QUESTIONANSWER1"].ToString()) * ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY")).ToString("F2"));
                        }
                        else
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("AMT", (string)Application.Current.Properties["QUESTIONANSWER1"].ToString());
                        }


                        // The tax written here is AMT × QTY × rate, and ENVFEE is zeroed.
                        // updatetotals right after recomputes both from AMT for every row.
                        double currenttax = 0;

                        if (Globals.TaxRate > 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("TAX") && ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", ViewModel.dataCollectionOrders.GetColumnByName("CLASS")))
                        {
                            currenttax = ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT") * ViewModel.dataCollectionOrders.GetColumnDoubleByName("QTY") * (Globals.TaxRate / 100);
                            ViewModel.dataCollectionOrders.SetColumnByName("TAX", currenttax.ToString("F2"));
                        }
                        else
                        {
                            ViewModel.dataCollectionOrders.SetColumnByName("TAX", "0.00");
                        }

                        ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", "0.00");
                        ViewModel.dataCollectionOrders.Save();
                        updatetotals();
                    }
                }
                catch
                {
                    Utility.ShowAlert("Please Enter a Valid Number");
                }
            }
        }


        /// <summary>
        /// Changes the selected row's quantity while keeping its unit price and pieces per unit.
        /// Example: AMT 9.00, QTY 3 and VALLINE 6 give 3.00 and 2 per unit; a new QTY of 5 gives
        /// AMT 15.00 and VALLINE 10.
        /// </summary>
        private void Button_ClickQuantity(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow < 0)
            {
                Utility.ShowAlert("Please Select a Row First");
            }
            else
            {
                var window = new QuestionWindow();
                window.Owner = null;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Label1.Content = "Enter Number:";
                window.Question.Content = "Enter the New Line Quantity!";

                window.ShowDialog();
                if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                {
                    try
                    {
                        double unitprice = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT") / ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY");
                        double unitvalline = ViewModel.dataCollectionOrders.GetDoubleColumnByName("VALLINE") / ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY");
                        ViewModel.dataCollectionOrders.SetColumnByName("QTY", (string)Application.Current.Properties["QUESTIONANSWER1"].ToString());
                        ViewModel.dataCollectionOrders.SetColumnByName("AMT", (unitprice * ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY")).ToString("F2"));
                        currentitemquantity = int.Parse((string)Application.Current.Properties["QUESTIONANSWER1"].ToString());

                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentitemquantity * unitvalline).ToString());
                        ViewModel.dataCollectionOrders.Save();
                        updatetotals();
                    }
                    catch
                    {
                        Utility.ShowAlert("Please Enter a Valid Number");
                    }
                }
            }
        }


        /// <summary>
        /// Adds a free-form line. The description dialog's text becomes ITEMDESC, and the price
        /// comes from the dialog or from the AMT of item code "0". SaveItem, ReloadSubDCItem and
        /// ReloadUpcharges then run with currentdcitem set to "0". A price that does not parse
        /// gives an alert and a price of 0.
        /// </summary>
        private void Button_DescandPrice(object sender, RoutedEventArgs e)
        {
            currentsubdcitem = "";
            tempqty = 0;
            tempdescription = "";
            currentdcitem = "0";
            var window = new QuestionWindow();
            window.Owner = null;
            window.Label2.Visibility = Visibility.Visible;
            window.tbLabel2.Visibility = Visibility.Visible;
            window.Label1.Visibility = Visibility.Visible;
            window.Label1.Content = "Description:";
            window.Label2.Content = "New Item Price:";
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Question.Content = "Enter the Item Description and Price";
            window.ShowDialog();
            if (Application.Current.Properties["QUESTIONANSWER1"] != "")
            {
                tempdescription = Application.Current.Properties["QUESTIONANSWER1"].ToString();
                try
                {
                    if (Application.Current.Properties["QUESTIONANSWER2"].ToString() != "")
                        currentitemprice = double.Parse(Application.Current.Properties["QUESTIONANSWER2"].ToString());
                    else
                        currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                }
                catch
                {
                    Utility.ShowAlert("Please Enter a Valid Price");
                    currentitemprice = 0;
                }
                totalsubtotal += currentitemprice * currentquantity;
                SaveItem();
                ReloadSubDCItem();
                ReloadUpcharges();
            }
        }
        /// <summary>
        /// Prepares and shows the print window. The page's collections are handed over, the invoice
        /// is marked boxed when needed, and the customer's last-transaction time is stamped.
        /// Loyalty credit is applied when offered and accepted, and the fee is cleared for NOENVFEE
        /// customers. After the window closes, Globals.cancelprint keeps this page open; otherwise
        /// the page returns to the dashboard.
        /// </summary>
        private void Button_SavePrint(object sender, RoutedEventArgs e)
        {

            var window = new TicketPrint();
            window.Owner = null;

            window.DataContext = this.ViewModel.dataCollectionInvoice.dt;

            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.dataCollectionOrders = ViewModel.dataCollectionOrders;
            window.dataCollectionClass = ViewModel.dataCollectionClass;
            window.dataCollectionCustomer = ViewModel.dataCustomerCollection;
            window.dataCollectionAR = ViewModel.dataCollectionAR;
            window.dataCollectionCashBox = ViewModel.dataCollectionCashBox;
            window.dataCollectionInvoice = ViewModel.dataCollectionInvoice;
            if (bboxed)
            {
                ViewModel.dataCollectionInvoice.SetColumnBooleanByName("BOX", true);
                ViewModel.dataCollectionInvoice.Save();
            }
            string lasttrans = DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt");
            ViewModel.dataCustomerCollection.SetColumnByName("LASTTRANS", lasttrans);
            ViewModel.dataCustomerCollection.SetColumnByName("LASTTRAN", lasttrans);
            ViewModel.dataCustomerCollection.Save();
            if (Globals.LOYALTY && ViewModel.dataCustomerCollection.GetColumnBooleanByName("LOYALTY") && ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS") > 0)
            {
                MessageBoxResult result = Utility.MessageBoxQuestion("You have Loyalty Credit on File.  Would you like to use that credit on this Ticket?");
                if (result == MessageBoxResult.Yes)
                {
                    double loyaltytobecredit = 0;
                    // When the credit covers part of the balance, all of it is used and added to
                    // what is already paid. Example: credit 5.00 on a 20.00 balance gives
                    // CREDITAPPLIED 5.00, AMTPAID 5.00 more and credit 0.
                    if (ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS") <= (ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMT") - ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")))
                    {
                        ViewModel.dataCollectionInvoice.SetColumnDoubleByName("CREDITAPPLIED", ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS"));
                        ViewModel.dataCollectionInvoice.SetColumnDoubleByNameAdd("AMTPAID", ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS"));
                        ViewModel.dataCollectionInvoice.Save();
                        loyaltytobecredit = ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS");
                        ViewModel.dataCustomerCollection.SetColumnDoubleByName("LOYALTYDOLLARS", 0);
                        ViewModel.dataCustomerCollection.Save();
                    }
                    else if (ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS") > (ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMT") - ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMTPAID")))
                    {
                        loyaltytobecredit = ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMT") - ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMTPAID");
                        ViewModel.dataCollectionInvoice.SetColumnDoubleByName("CREDITAPPLIED", loyaltytobecredit);
                        ViewModel.dataCollectionInvoice.SetColumnDoubleByName("AMTPAID", ViewModel.dataCollectionInvoice.GetColumnDoubleByName("AMT"));
                        ViewModel.dataCollectionInvoice.Save();
                        ViewModel.dataCustomerCollection.SetColumnDoubleByName("LOYALTYDOLLARS", ViewModel.dataCustomerCollection.GetColumnDoubleByName("LOYALTYDOLLARS") - loyaltytobecredit);
                        ViewModel.dataCustomerCollection.Save();
                    }
                    ViewModel.dataCollectionInvoice.TransactionChanges("Loyalty Credit Used $" + loyaltytobecredit.ToString("F2"), ViewModel.dataCustomerCollection.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
                    // In both cases the amount used is recorded as a LOYALTY payment in the cash
                    // box, with status OPEN and the same timestamp as LASTTRANS.
                    ViewModel.dataCollectionCashBox.AddNewRecord();
                    ViewModel.dataCollectionCashBox.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
                    ViewModel.dataCollectionCashBox.SetColumnByName("STORENO", Globals.StoreNo);
                    ViewModel.dataCollectionCashBox.SetColumnByName("DATEOUT", lasttrans);
                    ViewModel.dataCollectionCashBox.SetColumnByName("NAME", ViewModel.dataCustomerCollection.GetColumnByName("NAME").ToString());
                    ViewModel.dataCollectionCashBox.SetColumnByName("USERID", Globals.UserID);
                    ViewModel.dataCollectionCashBox.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                    ViewModel.dataCollectionCashBox.SetColumnByName("AMTPAID", loyaltytobecredit.ToString("F2"));
                    ViewModel.dataCollectionCashBox.SetColumnByName("PAYMENTTYPE", "LOYALTY");
                    ViewModel.dataCollectionCashBox.SetColumnByName("SLAVE", Globals.Slave);
                    ViewModel.dataCollectionCashBox.SetColumnByName("STATUS", "OPEN");
                    ViewModel.dataCollectionCashBox.Save();
                }
            }
            // Customers flagged NOENVFEE have the fee cleared in the print window before it opens.
            if (ViewModel.dataCustomerCollection.GetBooleanColumnByName("NOENVFEE"))
            {
                window.Button_ClearFee(sender, e);
            }
            window.ShowDialog();
            if (Globals.cancelprint)
            {
                return;
            }
            else
                ViewModel.OnCardClick("Dashboard");
        }
        /// <summary>
        /// On load, a hotel customer's ticket with zero amount asks for a room number or name,
        /// which replaces the invoice NAME. A wholesale customer reaches the second branch and is
        /// asked for a ticket number or name. The customer's alert COMMENT is then shown if
        /// flagged. The name area shows the invoice name, plus the account name for hotel and
        /// wholesale customers.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") == 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("CLHOTEL"))
            {
                var window = new QuestionWindow();
                window.Owner = null;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Label1.Content = "Room #/Name:";
                window.Question.Content = "Enter Hotel Customer:";
                window.ShowDialog();
                if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                {
                    ViewModel.dataCollectionInvoice.SetColumnByName("NAME", Application.Current.Properties["QUESTIONANSWER1"].ToString());
                    ViewModel.dataCollectionInvoice.Save();
                }

            } else if (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") == 0 && (ViewModel.dataCustomerCollection.GetBooleanColumnByName("CLHOTEL") || ViewModel.dataCustomerCollection.GetBooleanColumnByName("WHOLESALE")))
            {
                var window = new QuestionWindow();
                window.Owner = null;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Label1.Content = "Ticket #/Name:";
                window.Question.Content = "Wholesale Customer:";
                window.ShowDialog();
                if (Application.Current.Properties["QUESTIONANSWER1"] != "")
                {
                    ViewModel.dataCollectionInvoice.SetColumnByName("NAME", Application.Current.Properties["QUESTIONANSWER1"].ToString());
                    ViewModel.dataCollectionInvoice.Save();
                }
            }
            if(ViewModel.dataCustomerCollection.GetBooleanColumnByName("ALERT"))
            {
                Utility.ShowAlert(ViewModel.dataCustomerCollection.GetColumnByName("COMMENT"));
            }
            CustomerName.Text = ViewModel.dataCollectionInvoice.GetColumnByName("NAME");
            if (ViewModel.dataCustomerCollection.GetBooleanColumnByName("CLHOTEL") || ViewModel.dataCustomerCollection.GetBooleanColumnByName("WHOLESALE"))
            {
                CustomerName.Text += "\n" + ViewModel.dataCustomerCollection.GetColumnByName("NAME");
            }
        }
        private void Button_Click_Changestatus(object sender, RoutedEventArgs e)
        {
            if (!Globals.EnableManager)
            {
                Utility.ShowMessage("Only Managers can Access this Function!");
                return;
            }
            string tempstatus = ViewModel.dataCollectionInvoice.GetColumnByName("STATUS");

            if (tempstatus == "P")
                tempstatus = "R";
            else if (tempstatus == "D")
                tempstatus = "R";
            else if (tempstatus == "R")
                tempstatus = "I";
            else if (tempstatus == "V")
                tempstatus = "I";
            else if (tempstatus == "I")
                tempstatus = "R";

            string laststatus = tempstatus;



            if (tempstatus == "V")
                laststatus = "VOIDED";
            else if (tempstatus == "I")
                laststatus = "IN PROCESS";
            else if (tempstatus == "P")
                laststatus = "PICKED UP";
            else if (tempstatus == "D")
                laststatus = "DELIVERED";
            else if (tempstatus == "R")
                laststatus = "READ TO PICKUP";
            else if (tempstatus == "Q")
                laststatus = "QUICK DROP OFF";
            else
                laststatus = "STATUS ERROR";

            String SQLStatement = "UPDATE INVOICE SET STATUS = '" + SqlText(tempstatus) + "' WHERE ORDERNO = " + this.newticket.ToString() + " AND " + ViewModel.dataCollectionInvoice.getStoreCondition();
            ViewModel.dataCollectionOrders.ExecuteNonQuery(SQLStatement);
            ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", tempstatus, true);
            lbStatus.Content = tempstatus;
            lbItemSelect.Content = "#: " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO") + " (" + laststatus + ")";
            lbItemSelect2.Content = lbItemSelect.Content;
        }
        private void RushEvent(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Asks for a quantity of any size. An integer replaces currentquantity and is added to
        /// totalquantity; anything else shows a message and changes nothing.
        /// </summary>
        private void Button2Digits(object sender, RoutedEventArgs e)
        {
            var window = new QuestionWindow();
            window.Owner = null;
            window.Label2.Visibility = Visibility.Hidden;
            window.tbLabel2.Visibility = Visibility.Hidden;
            window.Label1.Visibility = Visibility.Visible;
            window.Label1.Content = "Enter Quantity:";
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Question.Content = "Enter the multi-digit number here";
            window.ShowDialog();
            if (Application.Current.Properties["QUESTIONANSWER1"] != "")
            {
                int enteredquantity;
                if (!int.TryParse(Application.Current.Properties["QUESTIONANSWER1"].ToString(), out enteredquantity))
                {
                    Utility.ShowMessage("You need to Enter a number");
                    return;
                }
                currentquantity = enteredquantity;
                totalquantity = totalquantity + currentquantity;
                lbQuantity.Content = Application.Current.Properties["QUESTIONANSWER1"].ToString();
            }
        }

        /// <summary>
        /// Appends the clicked image's Tag text to the selected row's UPCHARGE with no price
        /// change. It asks for a row first when none is selected.
        /// </summary>
        private void checkbutton(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow == -1)
            {
                Utility.ShowAlert("Please Select the Item Row To Edit");
                return;
            }
            var upcharge = sender as Image;
            if (upcharge != null)
            {
                // Retrieve the clicked button's attached data
                string clickedValue = (string)upcharge.Tag.ToString();
                string curupcharge = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                if (currentquantity > 1)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", curupcharge + " " + clickedValue + "(" + currentquantity.ToString() + ")");
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", curupcharge + " " + clickedValue);
                }
                ViewModel.dataCollectionOrders.Save();
            }
        }
        /// <summary>
        /// Appends free-text upcharge wording to the current row and, when a price is given, adds
        /// it to AMT. Example: 10.00 + 2.50 gives 12.50. No recalculation runs here, so the invoice
        /// totals change on the next updatetotals.
        /// </summary>
        private void checkbuttonother(object sender, MouseButtonEventArgs e)
        {
            var window = new QuestionWindow();
            window.Owner = null;
            window.Label2.Visibility = Visibility.Visible;
            window.tbLabel2.Visibility = Visibility.Visible;
            window.Label1.Visibility = Visibility.Visible;
            window.Label1.Content = "Description:";
            window.Label2.Content = "Upcharge Price: (Optional)";
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Question.Content = "Enter the Upcharge Description and Price";
            window.ShowDialog();
            if (Application.Current.Properties["QUESTIONANSWER1"] != "")
            {
                string description = Application.Current.Properties["QUESTIONANSWER1"].ToString();
                string upcharge = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                if (currentquantity > 1)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upcharge + " " + description + "(" + currentquantity.ToString() + ")");
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upcharge + " " + description);
                }
                if (Application.Current.Properties["QUESTIONANSWER2"] != "")
                {
                    try
                    {
                        double currentamt = ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT");
                        double currentadd = double.Parse(Application.Current.Properties["QUESTIONANSWER2"].ToString());
                        ViewModel.dataCollectionOrders.SetColumnByName("AMT", (currentamt + currentadd).ToString("F2"));
                    }
                    catch
                    {
                        Utility.ShowAlert("You need to enter a number in the additional Price Field");
                    }
                }
                ViewModel.dataCollectionOrders.Save();
            }
        }
        /// <summary>
        /// Appends a damage notice with a signature line built from the image's Tag text. Example:
        /// "a tear" gives "This Item has a tear.  We are not responsible for this a tear. Sign: …".
        /// </summary>
        private void checkbuttondamage(object sender, MouseButtonEventArgs e)
        {
            var damage = sender as Image;
            if (damage != null)
            {
                // Retrieve the clicked button's attached data
                string clickedValue = (string)damage.Tag.ToString();
                clickedValue = " This Item has " + clickedValue + ".  We are not responsible for this " + clickedValue + ". Sign: _______________ ";
                string upcharge = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                if (currentquantity > 1)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upcharge + " " + clickedValue + "(" + currentquantity.ToString() + ")");
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", upcharge + " " + clickedValue);
                }
                ViewModel.dataCollectionOrders.Save();
            }
        }

        /// <summary>
        /// Hides the first two item rows so the later rows move into view; ScrollPrevButton shows
        /// them again.
        /// </summary>
        private void ScrollNextButton(object sender, RoutedEventArgs e)
        {
            ScrollDCItem1.Visibility = Visibility.Collapsed;
            ScrollDCItem2.Visibility = Visibility.Collapsed;

        }
        private void ScrollPrevButton(object sender, RoutedEventArgs e)
        {
            ScrollDCItem1.Visibility = Visibility.Visible;
            ScrollDCItem2.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Puts the keyboard state machine back to expecting a quantity and refocuses the grid that
        /// receives the keys.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            TMessage.Text = "Enter Quantity";
            MainGrid.Focus();
        }

        /// <summary>
        /// After confirmation, prefixes "REDO: " to the selected row's description, zeroes its
        /// price and recomputes the totals.
        /// </summary>
        private void Button_Redo(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow < 0)
            {
                Utility.ShowAlert("Please Select a Row First");
            }
            else
            {
                MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Redo this Item? This will remove the Price!");

                if (result == MessageBoxResult.No)
                {
                    return;
                }
                ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", "REDO: " + ViewModel.dataCollectionOrders.GetColumnByName("ITEMDESC"));
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", "0.00");
                ViewModel.dataCollectionOrders.Save();
                updatetotals();
            }

        }
        /// <summary>
        /// Raises the selected row's AMT by RushFee percent and prefixes "** RUSH: " to its
        /// description; the prefix is added even when the fee is 0. Example: 10.00 with a 25
        /// percent fee becomes 12.50.
        /// </summary>
        private void Button_Rush(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow < 0)
            {
                Utility.ShowAlert("Please Select a Row First");
            }
            else
            {
                if (Globals.RushFee != 0)
                {
                    double currentprice = ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT") + ((ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT")) * (Globals.RushFee / 100));
                    ViewModel.dataCollectionOrders.SetColumnDoubleByName("AMT", currentprice);
                }
                ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", "** RUSH: " + ViewModel.dataCollectionOrders.GetColumnByName("ITEMDESC"));
                ViewModel.dataCollectionOrders.Save();
                updatetotals();
            }
        }
    }
}
