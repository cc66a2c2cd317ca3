/*
 * Builds a quick drop-off ticket for one customer. The constructor loads the customer named by the
 * application's customer_acct property, draws one button per class and per item of the current
 * class, and then opens that customer's invoice or creates a new one through OpenData. Clicking an
 * item adds an order line through SaveItem, or raises the quantity of the line it repeats, and
 * then shows option and upcharge buttons for that item; clicks on those buttons change the current
 * order line. After each change, updatetotals recalculates every line's tax and environmental fee
 * and rolls the totals into the invoice row. The handlers share currentclass, currentdcitem,
 * currentquantity, currentitemprice and lastcolor, plus the current row of each table-access
 * object, and many calls move that row.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Data.SqlClient;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using System.Xml.Linq;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;
using System.Windows.Media.TextFormatting;
using System.ComponentModel;
using System.Data.Common;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for QuickTicketPage.xaml
    /// </summary>
    public partial class QuickTicketPage : INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Backing field for TextColor. ReloadSubDCItem sets it to LightGray while the option panel
        /// is open, and SubDCItemClickHandler and ReloadDCItem set it back to Black.
        /// </summary>
        private SolidColorBrush _textColor = Brushes.Black;
        private Utility utility;
        public SolidColorBrush TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }

        /// <summary>
        /// Holds the table-access objects. They live on the view model, so they outlast this page,
        /// and the constructor creates them only when the class collection or its columns are
        /// missing.
        /// </summary>
        public DashboardViewModel ViewModel { get; }
        /// <summary>
        /// Running totals. Button_Qty_Click, Button_Clear_Click and the item handlers add to them
        /// between recalculations, but updatetotals resets both to 0 and rebuilds them from the
        /// saved order rows.
        /// </summary>
        public double totalquantity = 0;
        public double totalsubtotal = 0;
        /// <summary>
        /// Tracks which end ScrollClassButton jumps to next: false scrolls the class strip to its
        /// right end, true scrolls it back to the start.
        /// </summary>
        private bool scrollclassright = false;
        /// <summary>
        /// Class code that filters the item, option, upcharge and item-level price queries. It
        /// starts at "Q" and takes the Tag, which is CODE, of each clicked class button.
        /// </summary>
        public string currentclass = "Q";
        /// <summary>
        /// CODE of the last clicked item button. Button_DescandPrice sets it to "0", and a class
        /// change clears it so that the upcharge query falls back to its wildcard form.
        /// </summary>
        public string currentdcitem = "";
        private string currentsubdcitem = "";
        /// <summary>
        /// Quantity for the next line. The field starts at 0, which the item handler turns into 1;
        /// SaveItem and updatetotals set it back to 1 after each change, so a quantity button
        /// affects only the next action.
        /// </summary>
        private int currentquantity = 0;
        /// <summary>
        /// Description typed in the description-and-price popup. When it is not empty, SaveItem
        /// stores it as ITEMDESC in place of the generated "item (class)" text.
        /// </summary>
        private string tempdescription = "";
        /// <summary>
        /// Unit price of the line being added. SaveItem multiplies it by the popup quantity when
        /// one is given, and updatetotals resets it to 0.
        /// </summary>
        private double currentitemprice = 0;
        private bool currentclasstaxable = false;
        /// <summary>
        /// Background string of the last clicked item, option or upcharge button, read before that
        /// button turns black. ReloadSubDCItem and ReloadUpcharges parse it back into a colour for
        /// their own buttons.
        /// </summary>
        private string lastcolor = "#FF90EE90";
        /// <summary>
        /// Pixels kept for the rest of the layout when the order grid is sized. A main window 800
        /// high gives a 300-high grid; at 550 the 50 left over is not above 100, so the grid keeps
        /// its height.
        /// </summary>
        private int offsetheight = 500;
        /// <summary>
        /// PIECES of the current item. VALLINE on a line is its quantity times this count.
        /// </summary>
        private int currentitemquantity = 0;
        /// <summary>
        /// Number typed in the quantity popup. The item handler passes it to SaveItem as the
        /// override quantity.
        /// </summary>
        private double tempqty = 0;
        /// <summary>
        /// Order number of the open ticket. AddInvoice sets it to the store's next value plus one,
        /// and OpenData reads it from a loaded invoice; VoidInvoice does nothing while it is 0.
        /// </summary>
        public int newticket = 0;
        /// <summary>
        /// Customer's PRICELEVEL. It picks which DCPRICE rows apply when Globals.UsePriceLevel is
        /// on.
        /// </summary>
        public string pricelist = "";
        /// <summary>
        /// ITEMDESC of the order row that is current when an item is clicked. An alteration
        /// answered Yes writes it as "On &lt;description&gt;".
        /// </summary>
        public string previousitemdescription = "";
        /// <summary>
        /// Runs in a set order: the table objects, then the customer row, then the class and item
        /// buttons, then the invoice and its lines. OpenData and AddInvoice need the customer row
        /// already loaded.
        /// </summary>
        public QuickTicketPage(DashboardViewModel viewModel)
        {
            this.Background = Globals.PageBackgroundBrush;
            InitializeComponent();
            // Records this page as the current window in the shared globals.
            Globals.currentwindow = "QuickTicketPage";
            lbItemSelect.Content = "Select Quantity and Class Below - New Quick Ticket";
            previousitemdescription = "";
            TextColor = Brushes.Black;
            DCItemTitle.Visibility = Visibility.Hidden;
            // Keeps the order grid's height tied to the main window's height while the window is
            // resized.
            SizeChanged += OnWindowSizeChanged;
            ViewModel = viewModel;
            // Creates the table objects only on the first visit or after they are lost, so the
            // price and order tables stay shared with other pages that use the same view model.
            if (ViewModel.dataCollectionClass == null ||
                ViewModel.dataCollectionClass.columns == null)
            {
                ViewModel.dataCollectionStore = new TableDataAccessSQLServerPage("STORE", "ID", this);
                ViewModel.dataCollectionClass = new TableDataAccessSQLServerPage("CLASS", "ID", this);
                ViewModel.dataCollectionSubDCItem = new TableDataAccessSQLServerPage("SUBDCITEM", "ID", this);
                ViewModel.dataCollectionUpcharge = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
                ViewModel.dataCollectionDCItem = new TableDataAccessSQLServerPage("DCITEM", "ID", this);
                ViewModel.dataCollectionDCPriceDCItem = new TableDataAccessSQLServerPage("DCPRICE", "ID", this);
                // Two separate DCPRICE objects: one holds item-level prices (empty ITEMCODE) and
                // the other holds option prices for the current item, so loading one does not
                // replace the other's rows.
                ViewModel.dataCollectionDCPriceSubDCItem = new TableDataAccessSQLServerPage("DCPRICE", "ID", this);
                // The customer table is given null where the other tables are given this page.
                ViewModel.dataCustomerCollection = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
                ViewModel.dataCollectionInvoice = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                ViewModel.dataCollectionOrders = new TableDataAccessSQLServerPage("ORDERS", "ID", this);
                ViewModel.dataCollectionInvoiceHistory = new TableDataAccessSQLServerPage("INVOICEHISTORY", "ID", this);

            }
            // Selects the customer by account and store. COALESCE turns missing flags into 0 so
            // that the boolean reads below see false, dates are cast to text, and the account
            // value has its quotes doubled by SqlEscape.
            string CustomerSelect = "SELECT ID, NAME, ACCT, EMAIL, BUILDINGNAME, ADDRESS1, ADDRESS2, CITY, STATE, ZIP, STORE, PHONE, GUID," +
                                    "COALESCE(ISACTIVE,0) ISACTIVE," +
                                    "COALESCE(TAX,0) TAX," +
                                     "PRICELEVEL,DISCOUNT,BACCT,COALESCE(LOYALTY,0) LOYALTY,GANDL,COMMENT,DEPOSIT,LOYALTYDOLLARS,COALESCE(ACCOUNT,0) ACCOUNT,COALESCE(CLHOTEL,0) CLHOTEL,COALESCE(REGULARROUTE,0) REGULARROUTE,COALESCE(ONETIMEPICKUP,0) ONETIMEPICKUP,COALESCE(ONVACATION,0) ONVACATION,CAST(LASTTRAN AS VARCHAR)  AS LASTTRAN,ROUTE,STOP,NAMEB,ADDRESS1B,ADDRESS2B,CITYB,STATEB,ZIPB,PHONEB,COALESCE(CASH,0) CASH,MINIMUM,CAST(OPENDATE AS VARCHAR) OPENDATE," +
                                     "CARD,SPENT,ITEMS,TICKETS,LARGEST,AROFF," +
                                     "COALESCE(WHOLESALE,0)  WHOLESALE, YTDTOTAL,YTDTICKETS,STARCH,LOYALTYLEVEL,DEFAULTLOYALTY,PASSWORD,VACATIONTILL,ACCOUNTNUMBER,CCARD,EXPDATE,COALESCE(ALERT,0) ALERT,BILLINGCYCLE" +
                                     " FROM CUSTOMER where ACCT = '" + SqlEscape(System.Windows.Application.Current.Properties["customer_acct"]?.ToString()) + "' and store = " + Globals.StoreNo;

            // Loads the customer row and makes its table the page's DataContext, so bindings in
            // the page's markup read that customer's columns.
            ViewModel.dataCustomerCollection.LoadDataTableFromSQL(CustomerSelect);
            DataContext = ViewModel.dataCustomerCollection.dt;
            pricelist = ViewModel.dataCustomerCollection.GetColumnByName("PRICELEVEL");
            if (ViewModel.dataCustomerCollection.GetColumnByName("DCLASS") != "")
            {
                currentclass = "Q";
            }

            // Class buttons come first and item buttons second; ReloadDCItem uses pricelist, so it
            // has to run after the customer load. OpenData then loads or creates the invoice.
            PopulateClass();
            ReloadDCItem();
            OpenData();

            // Applies the same height rule as OnWindowSizeChanged once at start-up, so the grid is
            // sized before any resize happens.
            if (System.Windows.Application.Current.MainWindow.Height - offsetheight > 100)
            {
                dgItems.Height = Math.Max(0, System.Windows.Application.Current.MainWindow.Height - offsetheight);
            }
        }

        /// <summary>
        /// Builds one button per class row of this store, ordered by CODE. The loop moves the class
        /// table's current row, so the table is left on its last class.
        /// </summary>
        private void PopulateClass()
        {
            // The class table loaded here also answers the per-class TAX and ENVIRONMENTAL lookups
            // made later by SaveItem, updatetotals and Button_ClickChangePrice.
            string CustomerSelect = "SELECT ID,STORE,CLASS,CODE,TAX,ENVIRONMENTAL,AUTOPOPUPSCANCODE,NOTAGS,GUID FROM CLASS where store = " + Globals.StoreNo + " ORDER BY CODE ";
            ViewModel.dataCollectionClass.LoadDataTableFromSQL(CustomerSelect);


            for (int i = 0; i < ViewModel.dataCollectionClass.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionClass.CurrentRow = i;

                Button Class = new Button();
                // The label shows the upper-cased class name, while the Tag keeps CODE for
                // ClassClickHandler to read.
                Class.Content = ViewModel.dataCollectionClass.GetColumnByName("CLASS").ToUpper();
                Class.Tag = ViewModel.dataCollectionClass.GetColumnByName("CODE");
                currentclasstaxable = ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", currentclass);
                Class.Background = Brushes.LightGreen;
                Class.Margin = new Thickness(3);
                Class.Foreground = Brushes.Black;
                Class.Height = 32;
                Class.MinWidth = 80;
                Class.Click += new RoutedEventHandler(ClassClickHandler);
                spClass.Children.Add(Class);

            }

        }


        /// <summary>
        /// Switches to the clicked class. Item and option choices are cleared so the next queries
        /// are not filtered by an item from the old class, and the item grid is rebuilt even when
        /// the sender is not a button.
        /// </summary>
        private void ClassClickHandler(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;
            if (button != null)
            {
                currentclass = button.Tag.ToString();
                currentdcitem = "";
                currentsubdcitem = "";
            }

            ReloadDCItem();
        }

        /// <summary>
        /// Sets the quantity for the next item from the button's own text, so a quantity button
        /// must show digits only: Int32.Parse throws on anything else. A button showing "3" sets
        /// currentquantity to 3.
        /// </summary>
        private void Button_Qty_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                currentquantity = Int32.Parse(button.Content.ToString());
                // Only the running total is raised here; updatetotals later rebuilds totalquantity
                // from the rows.
                totalquantity += currentquantity;
                lbQuantity.Content = button.Content.ToString();
            }
        }
        /// <summary>
        /// Applies an upcharge to the current order line: it adds the upcharge's AMT times
        /// currentquantity to the line's AMT and appends the upcharge name to UPCHARGE, then saves
        /// and recalculates totals.
        /// </summary>
        private void UpchargeClickHandler(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;
            if (button != null)
            {
                string currentupcharge = button.Tag.ToString();
                // The colour is saved before the button turns black, so lastcolor keeps the colour
                // the button had before it was marked.
                lastcolor = button.Background.ToString();
                button.Background = Brushes.Black;
                button.Foreground = Brushes.White;
                // With no row selected (-1), the last order row is used, which is normally the
                // line just added.
                if (ViewModel.dataCollectionOrders.CurrentRow == -1)
                {
                    ViewModel.dataCollectionOrders.CurrentRow = ViewModel.dataCollectionOrders.dt.Rows.Count - 1;
                }
                string tempupcharge = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                // Looks up the upcharge's AMT by its CODE in the upcharge rows loaded for the
                // current class and item.
                double tempitemprice = ViewModel.dataCollectionUpcharge.GetDoubleColumnByName("AMT", "CODE", currentupcharge);
                double tempamount = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT");
                // For example, AMT 10.00 plus a 2.50 upcharge at quantity 2 gives 15.00. Tax, the
                // fee and the invoice totals are then recalculated by updatetotals.
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (tempamount + (tempitemprice * currentquantity)).ToString("F2"));
                // Adds "(n)" only for quantities above 1. An empty UPCHARGE plus "Starch" at
                // quantity 2 becomes " Starch(2)", and at quantity 1 it becomes " Starch".
                if (currentquantity > 1)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", tempupcharge + " " + ViewModel.dataCollectionUpcharge.GetColumnByName("ITEM", "CODE", currentupcharge).ToString() + "(" + currentquantity.ToString() + ")");
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", tempupcharge + " " + ViewModel.dataCollectionUpcharge.GetColumnByName("ITEM", "CODE", currentupcharge).ToString());
                }
                ViewModel.dataCollectionOrders.Save();
                // updatetotals sets currentquantity back to 1, so a second upcharge click counts
                // once unless a quantity button is pressed again.
                updatetotals();

            }

        }

        /// <summary>
        /// Applies the chosen option to the current order line, then closes the option panel and
        /// unlocks the item, upcharge and class areas that ReloadSubDCItem locked.
        /// </summary>
        private void SubDCItemClickHandler(object sender, RoutedEventArgs e)
        {

            Button button = sender as Button;
            if (button != null)
            {
                lastcolor = button.Background.ToString();
                button.Background = Brushes.Black;
                button.Foreground = Brushes.White;
                currentsubdcitem = button.Tag.ToString();
                string tempupcharge = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                // The option name is always appended with "(n)", even when n is 1, unlike
                // upcharges.
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", tempupcharge + " " + ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM", "CODE", currentsubdcitem).ToString() + "(" + currentquantity.ToString() + ")");
                int linequantity = ViewModel.dataCollectionOrders.GetIntegerColumnByName("VALLINE");
                // Adds the option's pieces: a line with VALLINE 2, for an option with PIECES 2
                // taken at quantity 1, becomes 4.
                linequantity += ViewModel.dataCollectionSubDCItem.GetIntegerColumnByName("PIECES", "CODE", currentsubdcitem) * currentquantity;
                ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", linequantity.ToString());
                double tempamount = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT");
                // The price-level amount for the option wins when it is above 0; otherwise the
                // option's own AMT is used. A DCPRICE AMT of 3.00 at quantity 2 adds 6.00, and a
                // DCPRICE AMT of 0 falls back to the SUBDCITEM AMT.
                if (Globals.UsePriceLevel && ViewModel.dataCollectionDCPriceSubDCItem.FoundRows())
                {
                    double checkamt = ViewModel.dataCollectionDCPriceSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem);
                    if (checkamt > 0)
                    {
                        tempamount += checkamt * currentquantity;
                    }
                    else
                        tempamount += ViewModel.dataCollectionSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem) * currentquantity;
                }
                else
                {
                    tempamount += ViewModel.dataCollectionSubDCItem.GetDoubleColumnByName("AMT", "CODE", currentsubdcitem) * currentquantity;
                }
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", tempamount.ToString("F2"));
                ViewModel.dataCollectionOrders.Save();
            }
            // This teardown runs whether or not the sender was a button, so the panel always
            // closes and the other grids are enabled again.
            DCItemTitle.Visibility = Visibility.Hidden;
            DCItemGridPael.Visibility = Visibility.Hidden;
            UpchargeGrid.IsEnabled = true;
            DCItemGrid.IsEnabled = true;
            ScrollClass.IsEnabled = true;
            TextColor = Brushes.Black;
            // Clears both option stacks so that a later item shows only its own options.
            spSubDCItem1.Children.RemoveRange(0, spSubDCItem1.Children.Count);
            spSubDCItem2.Children.RemoveRange(0, spSubDCItem2.Children.Count);
            updatetotals();
        }
        /// <summary>
        /// Handles an item click along one of four paths: a description-and-price popup
        /// (POPUPDESCRIPTION set, or code "0"), a quantity popup (POPUPQTY set), raising the
        /// quantity of the current line when the same item is clicked again, or a new line priced
        /// from the item table or the price level. All paths except an empty quantity answer then
        /// reload options and upcharges.
        /// </summary>
        private void DCItemClickHandler(object sender, RoutedEventArgs e)
        {
            int line = ViewModel.dataCollectionOrders.CurrentRow;
            Button button = sender as Button;
            bool linevaliditon = true;
            if (button != null)
            {
                // Captured before any change, from the row that is current at the click.
                previousitemdescription = ViewModel.dataCollectionOrders.GetColumnByName("ITEMDESC");

                // The flag is read from the clicked button's item.
                if (ViewModel.dataCollectionDCItem.GetBooleanColumnByName("ALTERATION", "CODE", button.Tag.ToString()))
                {
                    // Yes writes "On <previous description>" into the current row's UPCHARGE and
                    // sets the VALLINE writes below to "0".
                    MessageBoxResult ItemResult = Utility.MessageBoxQuestion("Alteration: Would you like this attached to the Last Item?");
                    if (ItemResult == MessageBoxResult.Yes)
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", "On " + previousitemdescription);
                        linevaliditon = false;
                    }
                }

                // The colour is captured before the option and upcharge buttons are built, because
                // they take it from lastcolor. Bold 18pt marks the chosen item until ReloadDCItem
                // rebuilds the buttons.
                lastcolor = button.Background.ToString();
                button.FontWeight = System.Windows.FontWeights.Bold;
                button.FontSize = 18;
                currentsubdcitem = "";
                tempqty = 0;
                tempdescription = "";
                // The previous item code is kept so that a repeated click on the same item can
                // raise the current line's quantity instead of adding a line.
                string currentdcitem_to_Compare = currentdcitem;
                currentdcitem = button.Tag.ToString();
                // QuestionWindow returns its answers through the application properties
                // QUESTIONANSWER1 (description) and QUESTIONANSWER2 (price). An empty description
                // adds no line.
                if (ViewModel.dataCollectionDCItem.GetColumnBooleanByName("POPUPDESCRIPTION", "CODE", currentdcitem) || currentdcitem == "0")
                {
                    QuestionWindow customQuestionItem = new QuestionWindow();
                    customQuestionItem.Owner = null;
                    customQuestionItem.Label2.Visibility = Visibility.Visible;
                    customQuestionItem.tbLabel2.Visibility = Visibility.Visible;
                    customQuestionItem.Label1.Visibility = Visibility.Visible;
                    customQuestionItem.Label1.Content = "Description:";
                    customQuestionItem.Label2.Content = "New Item Price:";
                    customQuestionItem.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    customQuestionItem.Question.Content = "Enter the Item Description and Price";
                    customQuestionItem.ShowDialog();
                    if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "")
                    {
                        tempdescription = System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString();
                        // An empty price answer uses the item's own AMT for this code.
                        if (System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString() != "")
                        {
                            // A price that is not a number brings an alert and prices the line at 0.
                            if (!Double.TryParse(System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString(), out currentitemprice)) Utility.ShowAlert("Please Enter a Valid Price");
                        }
                        else
                            currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);

                        // This running addition is replaced when SaveItem calls updatetotals.
                        totalsubtotal += currentitemprice * currentquantity;
                        // These VALLINE writes run before SaveItem adds its row, so they land on
                        // the row that is current at this point; SaveItem sets the new row's
                        // VALLINE itself.
                        if (linevaliditon)
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                        else
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "0");
                        SaveItem();
                    }
                }
                else
                if (ViewModel.dataCollectionDCItem.GetColumnBooleanByName("POPUPQTY", "CODE", currentdcitem))
                {
                    // The popup's question text is the item's POPUPLABEL. The typed number becomes
                    // the override quantity passed to SaveItem.
                    QuestionWindow customQuestion = new QuestionWindow();
                    customQuestion.Owner = null;
                    customQuestion.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    customQuestion.Question.Content = ViewModel.dataCollectionDCItem.GetColumnByName("POPUPLABEL", "CODE", currentdcitem);
                    customQuestion.ShowDialog();

                    if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "")
                    {

                        try
                        {
                            // Double.Parse reads the answer with the current culture; any failure
                            // shows a message and falls back to 0.
                            tempqty = Double.Parse(System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                        }
                        catch
                        {
                            Utility.ShowMessage("You need to Enter a number");
                            tempqty = 0;
                        }

                        currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                        // A count of 0 makes the line quantity 1; SaveItem(0) then applies no
                        // override and prices one item at AMT.
                        if (tempqty == 0)
                        {
                            currentquantity = 1;
                            lbQuantity.Content = currentquantity.ToString();
                        }
                        totalsubtotal += currentitemprice * tempqty;
                        if (linevaliditon)
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                        else
                            ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "0");
                        // With AMT 1.50 and an answer of 4, SaveItem gets 4: the price becomes
                        // 6.00, the description ends "(4)", and AMT is 6.00 times currentquantity.
                        SaveItem(tempqty);
                    }
                    else
                        return;
                }
                else if (currentdcitem == currentdcitem_to_Compare && ViewModel.dataCollectionOrders.GetColumnByName("CLASS") == currentclass && ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE") == "") //same and no complex conditions
                {
                    // Repeat path, taken only for the same item and class on a line with no
                    // upcharge text. QTY goes up by one, and the unit price comes from the line
                    // itself, so a changed price is kept: QTY 2 with AMT 7.00 gives 3.50 each, so
                    // QTY 3 and AMT 10.50.
                    currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);

                    currentquantity = ViewModel.dataCollectionOrders.GetIntegerColumnByName("QTY") + 1;
                    lbQuantity.Content = currentquantity.ToString();
                    totalsubtotal += currentitemprice * (currentquantity);
                    double currentitemprice2 = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT") / ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY");
                    ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                    ViewModel.dataCollectionOrders.SetColumnByName("AMT", (currentitemprice2 * currentquantity).ToString("F2"));
                    // VALLINE follows the new quantity: QTY 3 with PIECES 2 gives 6.
                    currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
                    if (linevaliditon)
                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                    else
                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "0");

                    // The line is saved directly here, with no new row; updatetotals then rolls
                    // the change into the invoice.
                    ViewModel.dataCollectionOrders.Save();
                    updatetotals();
                }
                else
                {

                    // Price-level rows for the class and the customer's level win when their AMT
                    // for this code is above 0; otherwise the item's AMT is used. A level price of
                    // 9.00 beats a base of 10.00, and a level price of 0 falls back to 10.00.
                    if (Globals.UsePriceLevel && ViewModel.dataCollectionDCPriceDCItem.FoundRows())
                    {
                        double checkamt = ViewModel.dataCollectionDCPriceDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                        if (checkamt > 0)
                        {
                            currentitemprice = checkamt;
                        }
                        else
                            currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);
                    }
                    else
                        currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);

                    // The first item clicked before any quantity button or recalculation still
                    // counts as one.
                    if (currentquantity == 0)
                    {
                        currentquantity = 1;
                        lbQuantity.Content = currentquantity.ToString();
                    }
                    currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
                    if (linevaliditon)
                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                    else
                        ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", "0");
                    totalsubtotal += currentitemprice * currentquantity;
                    SaveItem();
                }

            }
            // Options are loaded for the new currentdcitem; when any exist they lock the item grid
            // until one is picked. Upcharges then follow for the same item.
            ReloadSubDCItem();
            ReloadUpcharges();
        }
        /// <summary>
        /// Adds one order line for currentdcitem at currentitemprice and currentquantity, then
        /// reloads the lines, rebinds the grid and recalculates totals. An order number of "0"
        /// means the ticket was not created, and only a message is shown.
        /// </summary>
        private void SaveItem(double overrideqty = 0)
        {
            if (ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString() == "0")
            {
                Utility.ShowMessage("Ticket Not Created.  Can not save Items");
            }
            else
            {
                string qtyoption = "";
                // A popup quantity turns the unit price into a total: 1.50 with an override of 4
                // becomes 6.00, and "(4)" is added to the description.
                if (overrideqty != 0)
                {
                    qtyoption = "(" + overrideqty.ToString() + ")";
                    currentitemprice = currentitemprice * overrideqty;
                }
                ViewModel.dataCollectionOrders.AddNewRecord();
                ViewModel.dataCollectionOrders.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
                ViewModel.dataCollectionOrders.SetColumnByName("STORE", Globals.StoreNo.ToString());
                ViewModel.dataCollectionOrders.SetColumnByName("ORDERNO", ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO").ToString());
                ViewModel.dataCollectionOrders.SetColumnByName("QTY", currentquantity.ToString());
                // TAXABLE records the class's TAX flag for the current class.
                ViewModel.dataCollectionOrders.SetColumnByName("TAXABLE", ViewModel.dataCollectionClass.ConvertBoolean(ViewModel.dataCollectionClass.GetColumnByName("TAX", "CODE", currentclass)));
                double currenttax = 0;
                double currentenv = 0;
                // Tax applies only when the rate is positive, the customer's TAX flag is set and
                // the class is taxable. A price of 12.00 at quantity 2 with a rate of 8 gives
                // 1.92.
                if (Globals.TaxRate > 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("TAX") && ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", currentclass))
                {
                    currenttax = currentitemprice * currentquantity * (Globals.TaxRate / 100);
                    ViewModel.dataCollectionOrders.SetColumnByName("TAX", currenttax.ToString("F2"));
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("TAX", "0.00");
                }
                // The environmental fee follows the class flag alone. 12.00 at quantity 2 with
                // Globals.Environmental at 2 gives 0.48.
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
                currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", currentdcitem);
                ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (currentquantity * currentitemquantity).ToString());
                // Twelve-hour time with an AM/PM marker, matching the format AddInvoice uses.
                ViewModel.dataCollectionOrders.SetColumnByName("DATEIN", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
                ViewModel.dataCollectionOrders.SetColumnByName("CLASS", currentclass);
                // The new line starts with empty UPCHARGE, which lets a repeat click on the same
                // item take the quantity path.
                ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", "");
                ViewModel.dataCollectionOrders.SetColumnBooleanByName("COUPONLINE", false);
                // Without a typed description, ITEMDESC is ITEM, then the override "(n)" if there
                // is one, then the class code in brackets, for example "Shirt(4) (Q)".
                if (tempdescription == "")
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", ViewModel.dataCollectionDCItem.GetColumnByName("ITEM", "CODE", currentdcitem).ToString() + qtyoption + " (" + currentclass + ")");
                else
                    ViewModel.dataCollectionOrders.SetColumnByName("ITEMDESC", tempdescription);
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (currentitemprice * currentquantity).ToString("F2"));
                ViewModel.dataCollectionOrders.Save();
                // The quantity is reset and the table reloaded before updatetotals recalculates
                // every line.
                currentquantity = 1;
                lbQuantity.Content = currentquantity.ToString();
                ViewModel.dataCollectionOrders.RefreshTable();
                dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
                updatetotals();
            }

        }
        /// <summary>
        /// Rebuilds the item buttons for currentclass, spreading them over six stack panels by
        /// width. With price levels on, the item-level DCPRICE rows, those with an empty ITEMCODE,
        /// are loaded first for DCItemClickHandler to use.
        /// </summary>
        private void ReloadDCItem()
        {
            string CustomerSelect;
            if (Globals.UsePriceLevel)
            {
                CustomerSelect = "SELECT ID,STORENO,GUID,LEVEL,CODE,CLASS,ITEMCODE,AMT FROM DCPRICE WHERE STORENO = " + Globals.StoreNo + "  AND  CLASS = '" + SqlEscape(currentclass) + "' AND COALESCE(ITEMCODE,'') = '' AND LEVEL = '" + SqlEscape(pricelist) + "'";
                ViewModel.dataCollectionDCPriceDCItem.LoadDataTableFromSQL(CustomerSelect);
            }
            // Items of the current class with a non-empty ITEM, ordered by SORTORDER and then
            // CODE.
            CustomerSelect = "SELECT ID,STORENO,CLASS,CODE,ITEM,AMT,PIECES,POPUPQTY,POPUPLABEL,POPUPTYPE,ALTERATION,POPUPDESCRIPTION,COST,DCLASS,IMAGE,GUID,SORTORDER,SIZE,COLOR FROM DCITEM WHERE STORENO = " + Globals.StoreNo + " AND CLASS = '" + SqlEscape(currentclass) + "' AND ITEM != '' ORDER BY SORTORDER,CODE ";

            ViewModel.dataCollectionDCItem.LoadDataTableFromSQL(CustomerSelect);

            int currentcolumnNumber = 1;
            double currentcolumnlength = 0;
            int buttonheight = 10;

            double s = 0;
            double currentrowwidth = 0;
            // Hiding the option overlay here means a class change never leaves an old option panel
            // covering the new items.
            DCItemGridPael.Visibility = Visibility.Hidden;
            spDCItem1.Children.RemoveRange(0, spDCItem1.Children.Count);
            spDCItem2.Children.RemoveRange(0, spDCItem2.Children.Count);
            spDCItem3.Children.RemoveRange(0, spDCItem3.Children.Count);
            spDCItem4.Children.RemoveRange(0, spDCItem4.Children.Count);
            spDCItem5.Children.RemoveRange(0, spDCItem5.Children.Count);
            spDCItem6.Children.RemoveRange(0, spDCItem6.Children.Count);

            // Available width is the main window's width, plus 300 when the navigation panel is
            // hidden.
            s = System.Windows.Application.Current.MainWindow.Width;
            if (!Globals.NavPanel)
            {
                s += 300;
            }
            for (int i = 0; i < ViewModel.dataCollectionDCItem.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionDCItem.CurrentRow = i;

                if (ViewModel.dataCollectionDCItem.GetColumnByName("ITEM") == "")
                {
                }
                else
                {
                    Button DCItem = new Button();
                    double curr = 0;
                    // AMT is parsed with the current culture; an empty AMT shows as 0.
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("AMT") != "")
                        curr = Double.Parse(ViewModel.dataCollectionDCItem.GetColumnByName("AMT"));
                    if (Globals.IncludePrice)
                        DCItem.Content = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM") + "\n" + curr.ToString("C");
                    else
                        DCItem.Content = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM");
                    DCItem.Content = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM").ToUpper() + "\n" + curr.ToString("C");
                    DCItem.Tag = ViewModel.dataCollectionDCItem.GetColumnByName("CODE");
                    DCItem.Background = Brushes.LightGreen;
                    DCItem.Foreground = Brushes.Black;
                    DCItem.Height = 60;
                    DCItem.MinWidth = 100;
                    DCItem.Width = 100;
                    DCItem.FontSize = Globals.TicketFontSize;
                    DCItem.Click += new RoutedEventHandler(DCItemClickHandler);
                    // Known COLOR names choose the background; any other value keeps LightGreen.
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "LIGHTGREEN")
                    {
                        DCItem.Background = Brushes.LightGreen;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "LIGHTBLUE")
                    {
                        DCItem.Background = Brushes.LightBlue;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "YELLOW")
                    {
                        DCItem.Background = Brushes.Yellow;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "CYAN")
                    {
                        DCItem.Background = Brushes.Cyan;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "PINK")
                    {
                        DCItem.Background = Brushes.Pink;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("COLOR") == "AQUA")
                    {
                        DCItem.Background = Brushes.Aqua;
                    }

                    // Widths by SIZE: SMALL 75, MEDIUM 150, LARGE and X-LARGE 225; any other value
                    // is 150.
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "SMALL")
                    {
                        DCItem.MinWidth = 75;
                        DCItem.Width = 75;
                        DCItem.Margin = new Thickness(3);
                        currentcolumnlength += 1;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "MEDIUM")
                    {
                        DCItem.MinWidth = 150;
                        DCItem.Width = 150;
                        DCItem.Margin = new Thickness(3);
                        currentcolumnlength += 2;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "LARGE")
                    {
                        DCItem.MinWidth = 225;
                        DCItem.Width = 225;
                        DCItem.Margin = new Thickness(3);
                        currentcolumnlength += 3.5;
                    }
                    else
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("SIZE") == "X-LARGE")
                    {
                        DCItem.MinWidth = 225;
                        DCItem.Width = 225;
                        DCItem.Margin = new Thickness(3);
                        currentcolumnlength += 4.5;
                    }
                    else
                    {
                        DCItem.MinWidth = 150;
                        DCItem.Width = 150;
                        DCItem.Margin = new Thickness(3);
                        currentcolumnlength += 2;
                    }



                    // With an IMAGE value, the button shows a 45x45 picture loaded from a fixed
                    // folder followed by the text. Otherwise it shows text only; with
                    // IncludePrice, the price appears on a second line.
                    if (ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE") != "")
                    {
                        StackPanel stackPanelItem = new StackPanel();

                        stackPanelItem.Width = DCItem.Width;
                        stackPanelItem.Height = 60;
                        stackPanelItem.Orientation = Orientation.Horizontal;
                        stackPanelItem.VerticalAlignment = VerticalAlignment.Center;
                        stackPanelItem.HorizontalAlignment = HorizontalAlignment.Stretch;

                        Image DCIIamge = new Image();
                        DCIIamge.Width = 45;
                        DCIIamge.Height = 45;

                        DCIIamge.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        DCIIamge.Stretch = System.Windows.Media.Stretch.Fill;
                        DCIIamge.Source = new BitmapImage(new Uri(@"c://Follow2/IMAGES/" + ViewModel.dataCollectionDCItem.GetColumnByName("IMAGE"), UriKind.Absolute));
                        stackPanelItem.Children.Add(DCIIamge);

                        TextBlock DCItemLetterTXT = new TextBlock();
                        if (Globals.IncludePrice)
                            DCItemLetterTXT.Text = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM") + "\n" + curr.ToString("C");
                        else
                            DCItemLetterTXT.Text = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM");
                        DCItemLetterTXT.Margin = new Thickness(3);
                        DCItemLetterTXT.FontSize = Globals.TicketFontSize;
                        DCItemLetterTXT.VerticalAlignment = VerticalAlignment.Center;
                        DCItemLetterTXT.Foreground = DCItem.Foreground;
                        stackPanelItem.Children.Add(DCItemLetterTXT);
                        DCItem.Content = stackPanelItem;

                    }
                    else
                    {
                        TextColor = Brushes.Black;
                        TextBlock DCItemLetterTXT = new TextBlock();
                        if (Globals.IncludePrice)
                            DCItemLetterTXT.Text = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM") + "\n" + curr.ToString("C");
                        else
                            DCItemLetterTXT.Text = ViewModel.dataCollectionDCItem.GetColumnByName("ITEM");
                        DCItemLetterTXT.Margin = new Thickness(3);
                        DCItemLetterTXT.FontSize = Globals.TicketFontSize;
                        DCItemLetterTXT.VerticalAlignment = VerticalAlignment.Center;

                        // Setting an explicit Style, even an empty one, stops any implicit
                        // application TextBlock style from applying to this label.
                        Style style = new Style(typeof(TextBlock));
                        DCItemLetterTXT.Style = style;
                        DCItemLetterTXT.Foreground = DCItem.Foreground;
                        DCItem.Content = DCItemLetterTXT;
                    }

                    // Each button takes its width plus 6 for its 3-pixel margins. Once the running
                    // width passes s - 800, the button starts the next panel. At s = 1400 the
                    // limit is 600, so 150-wide buttons run 156, 312, 468, then 624, and three fit
                    // per panel.
                    currentrowwidth += DCItem.Width + 6;
                    if (currentrowwidth > s - 800)
                    {
                        currentcolumnNumber++;
                        currentcolumnlength = 0;
                        currentrowwidth = DCItem.Width + 6;
                    }
                    // The panel counter only goes up, and buttons past the sixth panel are not
                    // placed anywhere.
                    if (currentcolumnNumber == 1)
                        spDCItem1.Children.Add(DCItem);
                    if (currentcolumnNumber == 2)
                        spDCItem2.Children.Add(DCItem);
                    if (currentcolumnNumber == 3)
                        spDCItem3.Children.Add(DCItem);
                    if (currentcolumnNumber == 4)
                        spDCItem4.Children.Add(DCItem);
                    if (currentcolumnNumber == 5)
                        spDCItem5.Children.Add(DCItem);
                    if (currentcolumnNumber == 6)
                        spDCItem6.Children.Add(DCItem);
                }
            }
        }

        /// <summary>
        /// Loads the options for currentdcitem. When there are any, it draws them in two panels and
        /// locks the rest of the page until SubDCItemClickHandler runs; when there are none, it
        /// returns with nothing locked.
        /// </summary>
        private void ReloadSubDCItem()
        {
            spSubDCItem1.Children.RemoveRange(0, spSubDCItem1.Children.Count);
            spSubDCItem2.Children.RemoveRange(0, spSubDCItem2.Children.Count);
            string CustomerSelect;
            if (Globals.UsePriceLevel)
            {
                // These price rows are for options: ITEMCODE must equal the current item, for the
                // class and the customer's level.
                CustomerSelect = "SELECT ID,STORENO,GUID,LEVEL,CODE,CLASS,ITEMCODE,AMT FROM DCPRICE WHERE STORENO = " + Globals.StoreNo + "  AND  CLASS = '" + SqlEscape(currentclass) + "' AND COALESCE(ITEMCODE,'') = '" + SqlEscape(currentdcitem) + "' AND LEVEL = '" + SqlEscape(pricelist) + "'";
                ViewModel.dataCollectionDCPriceSubDCItem.LoadDataTableFromSQL(CustomerSelect);
            }
            CustomerSelect = "SELECT ID,STORENO,CLASS,CODE,ITEMCODE,ITEM,AMT,GUID,PIECES,POPUPQTY,POPUPLABEL,ALTERATION,POPUPDESCRIPTION,IMAGE FROM SUBDCITEM where STORENO = " + Globals.StoreNo + " AND CLASS = '" + SqlEscape(currentclass) + "' AND COALESCE(ITEMCODE,'') = '" + SqlEscape(currentdcitem) + "' AND ITEM != '' ORDER BY CODE ";
            ViewModel.dataCollectionSubDCItem.LoadDataTableFromSQL(CustomerSelect);

            int currentcolumnNumber = 1;
            double currentcolumnlength = 0;
            int buttonheight = 10;
            double s = 0;
            double currentrowwidth = 0;
            // The overlay is given the item grid's rendered size so that it covers the whole grid
            // while the options are shown.
            if (ViewModel.dataCollectionSubDCItem.FoundRows())
            {
                DCItemGrid.IsEnabled = false;
                UpchargeGrid.IsEnabled = false;
                ScrollClass.IsEnabled = false;
                TextColor = Brushes.LightGray;
                DCItemTitle.Visibility = Visibility.Visible;
                DCItemGridPael.Width = DCItemGrid.ActualWidth;
                DCItemGridPael.Height = DCItemGrid.ActualHeight;
                DCItemGridPael.Visibility = Visibility.Visible;
            }
            else
            {
                // No options for this item: the panels stay cleared and the item grid stays
                // usable.
                return;
            }

            s = System.Windows.Application.Current.MainWindow.Width;
            if (!Globals.NavPanel)
            {
                s += 300;
            }
            for (int i = 0; i < ViewModel.dataCollectionSubDCItem.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionSubDCItem.CurrentRow = i;

                if (ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM") == "")
                {
                }
                else
                {
                    Button SubDCItem = new Button();
                    double curr = 0;
                    if (ViewModel.dataCollectionSubDCItem.GetColumnByName("AMT") != "")
                        curr = Double.Parse(ViewModel.dataCollectionSubDCItem.GetColumnByName("AMT"));
                    // Options show their name and price on one line, in 30-high buttons.
                    SubDCItem.Content = ViewModel.dataCollectionSubDCItem.GetColumnByName("ITEM") + " " + curr.ToString("C");
                    SubDCItem.Tag = ViewModel.dataCollectionSubDCItem.GetColumnByName("CODE");
                    SubDCItem.Background = Brushes.LightGreen;
                    SubDCItem.Foreground = Brushes.Black;
                    SubDCItem.Height = 30;
                    SubDCItem.MinWidth = 100;
                    SubDCItem.Width = 100;
                    SubDCItem.FontSize = Globals.TicketFontSize;
                    SubDCItem.Click += new RoutedEventHandler(SubDCItemClickHandler);
                    // The buttons take the colour of the item button that was clicked; lastcolor
                    // holds a brush string such as #FF90EE90, which ColorConverter parses back, and
                    // is LightGreen until an item button is clicked.
                    Color c = (Color)ColorConverter.ConvertFromString(lastcolor);
                    // Options take the chosen item's colour so that they read as belonging to it.
                    SubDCItem.Background = new SolidColorBrush(c);
                    if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "SMALL")
                    {
                        SubDCItem.MinWidth = 75;
                        SubDCItem.Width = 75;
                        SubDCItem.Margin = new Thickness(3);
                        currentcolumnlength += 1;
                    }
                    else
                    if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "MEDIUM")
                    {
                        SubDCItem.MinWidth = 150;
                        SubDCItem.Width = 150;
                        SubDCItem.Margin = new Thickness(3);
                        currentcolumnlength += 2;
                    }
                    else
                    if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "LARGE")
                    {
                        SubDCItem.MinWidth = 225;
                        SubDCItem.Width = 225;
                        SubDCItem.Margin = new Thickness(3);
                        currentcolumnlength += 3.5;
                    }
                    else
                    if (ViewModel.dataCollectionSubDCItem.GetColumnByName("SIZE") == "X-LARGE")
                    {
                        SubDCItem.MinWidth = 225;
                        SubDCItem.Width = 225;
                        SubDCItem.Margin = new Thickness(3);
                        currentcolumnlength += 4.5;
                    }
                    else
                    {
                        SubDCItem.MinWidth = 150;
                        SubDCItem.Width = 150;
                        SubDCItem.Margin = new Thickness(3);
                        currentcolumnlength += 2;
                    }
                    // Same width rule as the item buttons, but there are only two panels, so
                    // options past the second are not shown.
                    currentrowwidth += SubDCItem.Width + 6;
                    if (currentrowwidth > s - 800)
                    {
                        currentcolumnNumber++;
                        currentcolumnlength = 0;
                        currentrowwidth = SubDCItem.Width + 6;
                    }
                    if (currentcolumnNumber == 1)
                        spSubDCItem1.Children.Add(SubDCItem);
                    if (currentcolumnNumber == 2)
                        spSubDCItem2.Children.Add(SubDCItem);
                }
            }
        }

        private void ReloadUpcharges()
        {
            // LIKE matches the class and item codes as substrings: class Q takes any upcharge
            // whose CLASS contains Q. Rows with an empty ITEMCODE apply to every item, and with no
            // item chosen, '%%' matches any non-null ITEMCODE.
            string CustomerSelect = "SELECT ID,STORENO,CLASS,CODE,ITEM,AMT,GUID FROM UPCHARGE where STORENO = " + Globals.StoreNo + " AND CLASS LIKE '%" + SqlEscape(currentclass) + "%' AND (ITEMCODE LIKE '%" + SqlEscape(currentdcitem) + "%' OR COALESCE(ITEMCODE,'') = '' ) AND ITEM != '' ORDER BY CODE ";
            ViewModel.dataCollectionUpcharge.LoadDataTableFromSQL(CustomerSelect);

            int currentcolumnNumber = 1;
            double currentcolumnlength = 0;
            int buttonheight = 10;
            double currentrowwidth = 0;

            // All four upcharge panels are cleared before the rebuild, so upcharges from the
            // previous item do not remain.
            spUpcharge1.Children.RemoveRange(0, spUpcharge1.Children.Count);
            spUpcharge2.Children.RemoveRange(0, spUpcharge2.Children.Count);
            spUpcharge3.Children.RemoveRange(0, spUpcharge3.Children.Count);
            spUpcharge4.Children.RemoveRange(0, spUpcharge4.Children.Count);

            // Same available-width rule as ReloadDCItem.
            double s = System.Windows.Application.Current.MainWindow.Width;
            if (!Globals.NavPanel)
            {
                s += 300;
            }
            for (int i = 0; i < ViewModel.dataCollectionUpcharge.dt.Rows.Count; i++)
            {
                ViewModel.dataCollectionUpcharge.CurrentRow = i;

                if (ViewModel.dataCollectionUpcharge.GetColumnByName("ITEM") == "")
                {
                }
                else
                {
                    Button Upcharge = new Button();
                    double curr = 0;
                    if (ViewModel.dataCollectionUpcharge.GetColumnByName("AMT") != "")
                        curr = Double.Parse(ViewModel.dataCollectionUpcharge.GetColumnByName("AMT"));
                    Upcharge.Content = ViewModel.dataCollectionUpcharge.GetColumnByName("ITEM") + " " + curr.ToString("C");
                    Upcharge.Tag = ViewModel.dataCollectionUpcharge.GetColumnByName("CODE");
                    Upcharge.Background = Brushes.LightGreen;
                    Upcharge.Foreground = Brushes.Black;
                    Upcharge.Height = 30;
                    Upcharge.MinWidth = 100;
                    Upcharge.Width = 100;
                    Upcharge.FontSize = Globals.TicketFontSize;
                    // Each click runs UpchargeClickHandler, which reads this button's CODE from
                    // its Tag.
                    Upcharge.Click += new RoutedEventHandler(UpchargeClickHandler);
                    // Like the option buttons, these are coloured from lastcolor.
                    Color c = (Color)ColorConverter.ConvertFromString(lastcolor);
                    Upcharge.Background = new SolidColorBrush(c);
                    if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "SMALL")
                    {
                        Upcharge.MinWidth = 75;
                        Upcharge.Width = 75;
                        Upcharge.Margin = new Thickness(3);
                        currentcolumnlength += 1;
                    }
                    else
                    if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "MEDIUM")
                    {
                        Upcharge.MinWidth = 150;
                        Upcharge.Width = 150;
                        Upcharge.Margin = new Thickness(3);
                        currentcolumnlength += 2;
                    }
                    else
                    if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "LARGE")
                    {
                        Upcharge.MinWidth = 225;
                        Upcharge.Width = 225;
                        Upcharge.Margin = new Thickness(3);
                        currentcolumnlength += 3.5;
                    }
                    else
                    if (ViewModel.dataCollectionUpcharge.GetColumnByName("SIZE") == "X-LARGE")
                    {
                        Upcharge.MinWidth = 225;
                        Upcharge.Width = 225;
                        Upcharge.Margin = new Thickness(3);
                        currentcolumnlength += 4.5;
                    }
                    else
                    {
                        Upcharge.MinWidth = 150;
                        Upcharge.Width = 150;
                        Upcharge.Margin = new Thickness(3);
                        currentcolumnlength += 2;
                    }
                    // Same wrap rule as the items, over four panels; upcharges past the fourth are
                    // not shown.
                    currentrowwidth += Upcharge.Width + 6;
                    if (currentrowwidth > s - 800)
                    {
                        currentcolumnNumber++;
                        currentcolumnlength = 0;
                        currentrowwidth = Upcharge.Width + 6;
                    }
                    if (currentcolumnNumber == 1)
                        spUpcharge1.Children.Add(Upcharge);
                    if (currentcolumnNumber == 2)
                        spUpcharge2.Children.Add(Upcharge);
                    if (currentcolumnNumber == 3)
                        spUpcharge3.Children.Add(Upcharge);
                    if (currentcolumnNumber == 4)
                        spUpcharge4.Children.Add(Upcharge);
                }
            }
        }
        /// <summary>
        /// Reads the main window's height, not the page's. The grid is resized only while more than
        /// 100 pixels remain after offsetheight.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {

            if (System.Windows.Application.Current.MainWindow.Height - offsetheight > 100)
            {
                dgItems.Height = Math.Max(0, System.Windows.Application.Current.MainWindow.Height - offsetheight);
            }
        }

        /// <summary>
        /// Creates and saves an invoice row with status Q for the loaded customer, then reloads it
        /// by order number and store to get its database ID, which it stores as the invoice_id
        /// property.
        /// </summary>
        private void AddInvoice()
        {

            // The new order number is the store's next value plus one.
            newticket = ViewModel.dataCollectionStore.GetNextValue("ORDERNO");
            newticket++;
            ViewModel.dataCollectionInvoice.AddNewRecord();
            ViewModel.dataCollectionInvoice.SetColumnBooleanByName("ISACTIVE", true);
            ViewModel.dataCollectionInvoice.SetColumnByName("CUSTOMERID", ViewModel.dataCustomerCollection.GetColumnByName("ID").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("ACCT", ViewModel.dataCustomerCollection.GetColumnByName("ACCT").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("ROUTE", ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("BACCT", ViewModel.dataCustomerCollection.GetColumnByName("BACCT").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("GANDL", ViewModel.dataCustomerCollection.GetColumnByName("GANDL").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("STOP", ViewModel.dataCustomerCollection.GetColumnByName("STOP").ToString());
            //DELIVERY
            if (ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString() != "" && ViewModel.dataCustomerCollection.GetColumnByName("ROUTE").ToString() != "0")
                ViewModel.dataCollectionInvoice.SetColumnBooleanByName("DELIVERY", true);
            else
                ViewModel.dataCollectionInvoice.SetColumnBooleanByName("DELIVERY", false);
            ViewModel.dataCollectionInvoice.SetColumnByName("NAME", ViewModel.dataCustomerCollection.GetColumnByName("NAME").ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("STORE", Globals.StoreNo.ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("STATUS", "Q");
            ViewModel.dataCollectionInvoice.SetColumnByName("ORDERNO", newticket.ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("QTY", currentquantity.ToString());
            ViewModel.dataCollectionInvoice.SetColumnByName("DATEIN", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
            DateTime d = DateTime.Now;
            // DefaultDaysToPickup must be an integer string, or int.Parse throws. With "3",
            // DATEOUT is three days after now, at the same time of day.
            DateTime newd = d.AddDays(int.Parse(Globals.DefaultDaysToPickup));
            ViewModel.dataCollectionInvoice.SetColumnByName("DATEOUT", newd.ToString("yyyy-MM-dd h:mm:ss tt"));
            ViewModel.dataCollectionInvoice.SetColumnByName("CLASS", currentclass);
            ViewModel.dataCollectionInvoice.SetColumnByName("AMTPAID", "0");
            ViewModel.dataCollectionInvoice.SetColumnByName("TAX", "0");
            ViewModel.dataCollectionInvoice.SetColumnByName("GST", "0");
            ViewModel.dataCollectionInvoice.SetColumnByName("PST", "0");
            // Called from OpenData before any line exists, so this is normally 0; updatetotals
            // sets the real amount later.
            ViewModel.dataCollectionInvoice.SetColumnByName("AMT", (currentitemprice * currentquantity).ToString());
            ViewModel.dataCollectionInvoice.Save();
            string invoiceSelect = "SELECT ID,GUID,STORE,NAME,ORDERNO,ACCT,QTY,AMT,AMTPAID,CLASS,DATEIN,DATEOUT,STATUS,DELIVERY,TAX,PST,GST,ROUTE,STOP,TIMEIN,ENVFEE,COUPONPERCENT,COUPONAMOUNT,SUBTOTAL,CASH,GANDL,BACCT,AMT-AMTPAID AS DUE,CUSTOMERID,PAIDTYPE,PAIDDATE,PAYMENTTYPE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7,ISACTIVE,DEPOSIT " +
       " FROM INVOICE WHERE ORDERNO = '" + newticket.ToString() + "' and STORE = " + Globals.StoreNo;

            // The reload replaces the added row with the saved row, including its database ID.
            ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(invoiceSelect);
            System.Windows.Application.Current.Properties["invoice_id"] = ViewModel.dataCollectionInvoice.GetColumnByName("ID");
        }
        /// <summary>
        /// Opens the invoice named by the invoice_id property, or creates one, then loads its order
        /// lines, recalculates totals and binds the grid. It runs only when a customer account is
        /// set.
        /// </summary>
        public void OpenData()
        {
            if (System.Windows.Application.Current.Properties["customer_acct"] != null)
            {
                // An empty ID becomes "-1" so that the query has a value to match; when no invoice
                // has that ID, the else branch creates a new ticket.
                if (System.Windows.Application.Current.Properties["invoice_id"] == "")
                {
                    System.Windows.Application.Current.Properties["invoice_id"] = "-1";
                }

                // Dates are cast to date so the grid shows no time part, and DUE is computed as
                // AMT minus AMTPAID.
                string invoiceSelect = "SELECT ID,GUID,STORE,NAME,ORDERNO,ACCT,QTY,AMT,AMTPAID,CLASS,cast(datein as date)   AS DATEIN, cast(dateout as date)   AS DATEOUT,STATUS,DELIVERY,TAX,PST,GST,ROUTE,STOP,TIMEIN,ENVFEE,COUPONPERCENT,COUPONAMOUNT,SUBTOTAL,CASH,GANDL,BACCT,AMT-AMTPAID AS DUE,CUSTOMERID,PAIDTYPE,cast(paiddate as date) as PAIDDATE,PAYMENTTYPE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7,ISACTIVE,DEPOSIT " +
                    " FROM INVOICE WHERE id = '" + SqlEscape(System.Windows.Application.Current.Properties["invoice_id"]?.ToString()) + "' and STORE = " + Globals.StoreNo;
                ViewModel.dataCollectionInvoice.LoadDataTableFromSQL(invoiceSelect);
                string currentstatus = "";
                if (ViewModel.dataCollectionInvoice.FoundRows())
                {
                    // Status codes become text for the header. V shows red; every other status
                    // shows green, with white header text.
                    string status = ViewModel.dataCollectionInvoice.GetColumnByName("STATUS");
                    if (status == "V")
                    {
                        lbStatus.Foreground = Brushes.Red;
                        lbItemSelect.Foreground = Brushes.Red;
                    }
                    else
                    {
                        lbStatus.Foreground = Brushes.Green;
                        lbItemSelect.Foreground = Brushes.White;
                    }
                    lbStatus.Content = status;
                    if (status == "V") currentstatus = "VOIDED";
                    else
                    if (status == "I") currentstatus = "IN PROCESS";
                    else
                    if (status == "P") currentstatus = "PICKED UP";
                    else
                    if (status == "D") currentstatus = "DELIVERED";
                    else
                    if (status == "R") currentstatus = "READ TO PICKUP";
                    else
                    if (status == "Q") currentstatus = "QUICK DROP OFF";
                    else currentstatus = "STATUS ERROR";
                    lbItemSelect.Content = "Select Item Below - Ticket #: " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO") + " (" + currentstatus + ")";
                    // newticket takes the loaded order number, so VoidInvoice can act on an
                    // existing ticket.
                    newticket = ViewModel.dataCollectionInvoice.GetIntegerColumnByName("ORDERNO");
                    // Logs the opening of an existing ticket as an edit; the else branch logs a
                    // new ticket as an addition.
                    ViewModel.TransactionChanges("Ticket Edited", ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
                    invoiceSelect = "SELECT ID,ORDERNO,STORE,ACCT,QTY,ITEMDESC,UPCHARGE,AMT,ITEM,CLASS,VALLINE,GUID,DATEIN,TAXABLE,TAX,ENVFEE,COUPONLINE,ITEMUPCHARGE,INVOICEID,CUSTOMERID" +
                        " FROM ORDERS WHERE ORDERNO = '" + SqlEscape(ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO")) + "' and STORE = " + Globals.StoreNo + " ORDER BY ID";
                }
                else
                {

                    AddInvoice();
                    ViewModel.TransactionChanges("Ticket Added", ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
                    lbItemSelect.Content = "Select Item Below - New Ticket # " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO");
                    invoiceSelect = "SELECT ID,ORDERNO,STORE,ACCT,QTY,ITEMDESC,UPCHARGE,AMT,ITEM,CLASS,VALLINE,GUID,DATEIN,TAXABLE,TAX,ENVFEE,COUPONLINE,ITEMUPCHARGE,INVOICEID,CUSTOMERID" +
                                         " FROM ORDERS WHERE ORDERNO = '" + SqlEscape(ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO")) + "' and STORE = " + Globals.StoreNo + " ORDER BY ID";
                }
                lbItemSelect.UpdateLayout();
                // Order lines for the ticket's order number and store, in ID order, which is the
                // order in which they were added.
                ViewModel.dataCollectionOrders.LoadDataTableFromSQL(invoiceSelect);
                updatetotals();
                dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
            }

        }
        private void dgCustomerSearch_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Returns to the dashboard page.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        /// <summary>
        /// On-screen keyboard key: appends the clicked label's text to whichever TextBox has focus,
        /// and does nothing when focus is not on a TextBox.
        /// </summary>
        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {

            Label lb = e.Source as Label;
            if (lb != null)
            {
                // Focus is read from the main window, the program's only open window.
                var focused = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
                // Gives keyboard focus back to the focused element so that typing continues there
                // after the label click.
                Keyboard.Focus(focused);
                TextBox tb = focused as TextBox;
                if (tb != null)
                {
                    tb.Text = tb.Text + lb.Content.ToString();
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
        /// Saves the order table on request, reports the result in a message box, and rebinds the
        /// grid either way.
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
        /// On-screen backspace: drops the last character of the focused TextBox when it has any
        /// text.
        /// </summary>
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            var focused = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            Keyboard.Focus(focused);
            TextBox tb = focused as TextBox;
            if (tb != null && tb.Text.Length > 0)
            {
                tb.Text = tb.Text.Substring(0, tb.Text.Length - 1);
            }
        }

        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {


            ViewModel.dataCollectionOrders.AddNewRecord();

        }
        /// <summary>
        /// Voids the open ticket after a confirmation; any answer other than No continues. Both
        /// statements go through the order table's ExecuteNonQuery, each with its own table's store
        /// condition, and set STATUS to 'V' on the ticket's order lines and invoice.
        /// </summary>
        public void VoidInvoice()
        {
            bool error = false;
            System.Windows.MessageBoxResult result = Utility.MessageBoxQuestion("Are you sure you want to Void this Ticket?");
            if (result == MessageBoxResult.No) return;
            // A ticket number of 0 means there is nothing to void, so nothing is logged or
            // changed.
            if (newticket > 0)
            {
                ViewModel.TransactionChanges("Ticket Void", ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
                error = false;
                string sqlset = "UPDATE ORDERS SET STATUS = 'V' WHERE ORDERNO = " + newticket + " AND " + ViewModel.dataCollectionOrders.getStoreCondition();

                ViewModel.dataCollectionOrders.ExecuteNonQuery(sqlset);

                sqlset = "UPDATE INVOICE SET STATUS = 'V' WHERE ORDERNO = " + newticket + " AND " + ViewModel.dataCollectionInvoice.getStoreCondition();

                ViewModel.dataCollectionOrders.ExecuteNonQuery(sqlset);
                // The status is fixed at V here, so the header always turns red and shows VOIDED.
                string status = "V";
                if (status == "V") lbStatus.Foreground = Brushes.Red;
                else
                    lbStatus.Foreground = Brushes.Green;

                lbStatus.Content = status;
                string currentstatus = status;
                if (status == "V") currentstatus = "VOIDED";
                else
                if (status == "I") currentstatus = "IN PROCESS";
                else
                if (status == "P") currentstatus = "PICKED UP";
                else
                if (status == "D") currentstatus = "DELIVERED";
                else
                if (status == "R") currentstatus = "READ TO PICKUP";
                else
                if (status == "Q") currentstatus = "QUICK DROP OFF";
                else currentstatus = "STATUS ERROR";
                lbItemSelect.Content = "Select Item Below - Ticket #: " + ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO") + " (" + currentstatus + ")";

            }
        }

        /// <summary>
        /// Void button; the confirmation and the guard on the ticket number are inside VoidInvoice.
        /// </summary>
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
        /// <summary>
        /// Closes the ticket screen by returning to the dashboard, with no further save.
        /// </summary>
        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {

            ViewModel.OnCardClick("Dashboard");
        }
        /// <summary>
        /// Each press jumps the class strip to the opposite end: first to the far right, then back
        /// to the start.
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
        /// Recalculates every order line's TAX and ENVFEE from its AMT and saves each line, then
        /// writes SUBTOTAL, TAX, ENVFEE, CLASS, AMT and QTY to the invoice. When no line qualifies,
        /// the invoice keeps its earlier figures and the label shows zeros.
        /// </summary>
        private void updatetotals()
        {
            CurrentPrice.Text = "Qty: 0  Sub Total: $0.00";
            // The current row is saved because the loop moves it; it is restored at the end so
            // that later edits still apply to the same line.
            int currentrecord = ViewModel.dataCollectionOrders.CurrentRow;
            totalquantity = 0;
            totalsubtotal = 0;
            double totaltax = 0;
            double totalenv = 0;
            string lineclass = "";
            int totalvalline = 0;
            bool foundlines = false;
            for (int i = 0; i < ViewModel.dataCollectionOrders.dt.Rows.Count; i++)
            {
                // This test reads row i itself, whichever row is current on entry.
                if (ViewModel.dataCollectionOrders.dt.Rows[i]["ORDERNO"].ToString() != "")
                {
                    ViewModel.dataCollectionOrders.SetCurrentRecord(i);
                    lineclass = ViewModel.dataCollectionOrders.GetColumnByName("CLASS").ToUpper();
                    // totalquantity sums QTY, but the label and the invoice's QTY use total pieces
                    // (VALLINE).
                    totalquantity += ViewModel.dataCollectionOrders.GetColumnDoubleByName("QTY");
                    totalsubtotal += ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT");
                    totalvalline += ViewModel.dataCollectionOrders.GetIntegerColumnByName("VALLINE");
                    double linetax = 0;
                    double lineenv = 0;
                    double lineamount = ViewModel.dataCollectionOrders.GetColumnDoubleByName("AMT");
                    // Tax uses the line's AMT, which already includes the quantity: AMT 20.00 at a
                    // rate of 8 gives 1.60. The customer and class TAX flags must both be set.
                    if (Globals.TaxRate > 0 && ViewModel.dataCustomerCollection.GetBooleanColumnByName("TAX") && ViewModel.dataCollectionClass.GetColumnBooleanByName("TAX", "CODE", lineclass))
                    {
                        linetax = lineamount * (Globals.TaxRate / 100);
                        ViewModel.dataCollectionOrders.SetColumnByName("TAX", linetax.ToString("F2"));
                    }
                    else
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("TAX", "0.00");
                    }
                    // ENVFEE follows the line's class flag: AMT 20.00 with Environmental at 2
                    // gives 0.40.
                    if (ViewModel.dataCollectionClass.GetBooleanColumnByName("ENVIRONMENTAL", "CODE", lineclass))
                    {
                        lineenv = lineamount * (Globals.Environmental / 100);
                        ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", lineenv.ToString("F2"));
                    }
                    else
                    {
                        ViewModel.dataCollectionOrders.SetColumnByName("ENVFEE", "0.00");
                    }
                    ViewModel.dataCollectionOrders.Save();
                    totaltax += linetax;
                    totalenv += lineenv;
                    foundlines = true;
                }
            }
            if (foundlines)
            {
                CurrentPrice.Text = "PCs: " + totalvalline.ToString() + "  Sub Total: " + totalsubtotal.ToString("C");
                ViewModel.dataCollectionInvoice.SetColumnByName("SUBTOTAL", totalsubtotal.ToString("F2"));
                ViewModel.dataCollectionInvoice.SetColumnByName("TAX", totaltax.ToString("F2"));
                ViewModel.dataCollectionInvoice.SetColumnByName("ENVFEE", totalenv.ToString("F2"));
                ViewModel.dataCollectionInvoice.SetColumnByName("CLASS", currentclass);
                // Invoice AMT is subtotal plus tax plus fee, minus any COUPONAMOUNT: 20.00 + 1.60
                // + 0.40 - 2.00 gives 20.00.
                ViewModel.dataCollectionInvoice.SetColumnByName("AMT", (totalsubtotal + totaltax + totalenv - ViewModel.dataCollectionInvoice.GetColumnDoubleByName("COUPONAMOUNT")).ToString("F2"));
                ViewModel.dataCollectionInvoice.SetColumnByName("QTY", totalvalline.ToString());
                ViewModel.dataCollectionInvoice.Save();
            }
            ViewModel.dataCollectionOrders.SetCurrentRecord(currentrecord);
            // Every recalculation leaves the next line at quantity 1 and price 0.
            currentquantity = 1;
            currentitemprice = 0;
            lbQuantity.Content = currentquantity.ToString();
        }

        /// <summary>
        /// Clears the chosen quantity: the running total is lowered by it and the next line returns
        /// to 1.
        /// </summary>
        private void Button_Clear_Click(object sender, RoutedEventArgs e)
        {
            totalquantity -= currentquantity;
            currentquantity = 1;
            lbQuantity.Content = currentquantity.ToString();
        }

        /// <summary>
        /// Removes the selected line. The log records its description before the delete, then the
        /// table is reloaded, totals are recalculated and the grid rebound.
        /// </summary>
        private void Button_Click_Remove(object sender, RoutedEventArgs e)
        {
            ViewModel.TransactionChanges("Ticket Removed Item " + ViewModel.dataCollectionOrders.GetColumnByName("ITEMDESC"), ViewModel.dataCollectionInvoice.GetColumnByName("ACCT"), ViewModel.dataCollectionInvoice.GetColumnByName("ORDERNO"), "CHANGE");
            ViewModel.dataCollectionOrders.DeleteRow();
            ViewModel.dataCollectionOrders.RefreshTable();
            updatetotals();
            dgItems.ItemsSource = ViewModel.dataCollectionOrders.dt.DefaultView;
        }
        /// <summary>
        /// Makes the clicked grid row the table's current row. The grid's SelectedIndex is used as
        /// the table row index, and the row's first column (ID in the ORDERS query) becomes the key
        /// value.
        /// </summary>
        private void dgOrdersSearch_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (dgItems.Columns.Count > 0 && dgItems.SelectedCells.Count > 0)
            {
                DataGridCellInfo dtgrid = (DataGridCellInfo)dgItems.SelectedCells[0];
                if (dtgrid.IsValid)
                {
                    ViewModel.dataCollectionOrders.CurrentRow = dgItems.SelectedIndex;
                    ViewModel.dataCollectionOrders.PrimeKeyValue = ((DataRowView)dtgrid.Item).Row.ItemArray[0].ToString();
                    ViewModel.dataCollectionOrders.SetPreviousColumnValue();
                }
            }
        }

        /// <summary>
        /// Appends the button's Tag text to the current line's UPCHARGE, with "(n)" above quantity
        /// 1. The price is not changed and totals are not recalculated.
        /// </summary>
        private void Button_ColorClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                string currentupcharge = button.Tag.ToString();
                string tempupcharge = ViewModel.dataCollectionOrders.GetColumnByName("UPCHARGE");
                if (currentquantity > 1)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", tempupcharge + " " + currentupcharge + "(" + currentquantity.ToString() + ")");
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("UPCHARGE", tempupcharge + " " + currentupcharge);
                }
                ViewModel.dataCollectionOrders.Save();

            }

        }
        /// <summary>
        /// A Yes answer treats the entry as a unit price and multiplies it by QTY; a No answer
        /// stores it as the line total as entered.
        /// </summary>
        private void Button_ClickChangePrice(object sender, RoutedEventArgs e)
        {
            // The price dialog works only on a selected line.
            if (ViewModel.dataCollectionOrders.CurrentRow < 0)
            {
                Utility.ShowAlert("Please Select a Row First");
                return;
            }
            QuestionWindow customPopup = new QuestionWindow();
            customPopup.Owner = null;
            customPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            customPopup.Question.Content = "Enter the New Line Total Price!";
            customPopup.ShowDialog();
            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "")
            {
                string theclass = ViewModel.dataCollectionOrders.GetColumnByName("CLASS");
                bool currentclasstaxable = false;
                MessageBoxResult result = Utility.MessageBoxQuestion("Would you like to Change the Unit Price?");
                if (result == MessageBoxResult.Yes)
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("AMT", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                    // Yes path: the entry is multiplied by the line's QTY, so 4.00 at QTY 3
                    // becomes AMT 12.00. With No, the entry is stored as AMT unchanged.
                    ViewModel.dataCollectionOrders.SetColumnByName("AMT", (ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT") * ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY")).ToString("F2"));
                    ViewModel.dataCollectionOrders.Save();
                }
                else
                {
                    ViewModel.dataCollectionOrders.SetColumnByName("AMT", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                }
                // The TAX and ENVFEE written here are replaced when updatetotals recalculates
                // every line from AMT and the class flags.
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
        /// <summary>
        /// Changes the selected line's quantity and keeps its unit price: AMT 9.00 at QTY 3 is 3.00
        /// each, so a new QTY of 5 gives AMT 15.00. With PIECES 2, VALLINE becomes 10.
        /// </summary>
        private void Button_ClickQuantity(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionOrders.CurrentRow < 0)
            {
                Utility.ShowAlert("Please Select a Row First");
                return;
            }
            QuestionWindow customPopup = new QuestionWindow();
            customPopup.Owner = null;
            customPopup.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            customPopup.Question.Content = "Enter the New Line Quantity!";
            customPopup.ShowDialog();
            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "")
            {
                double currentitemprice = ViewModel.dataCollectionOrders.GetDoubleColumnByName("AMT") / ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY");
                ViewModel.dataCollectionOrders.SetColumnByName("QTY", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                ViewModel.dataCollectionOrders.SetColumnByName("AMT", (currentitemprice * ViewModel.dataCollectionOrders.GetDoubleColumnByName("QTY")).ToString("F2"));
                // PIECES is looked up by the line's ITEM among the items loaded for the current
                // class.
                currentitemquantity = ViewModel.dataCollectionDCItem.GetIntegerColumnByName("PIECES", "CODE", ViewModel.dataCollectionOrders.GetColumnByName("ITEM"));
                ViewModel.dataCollectionOrders.SetColumnByName("VALLINE", (ViewModel.dataCollectionOrders.GetIntegerColumnByName("QTY") * currentitemquantity).ToString());
                ViewModel.dataCollectionOrders.Save();
                updatetotals();
            }
        }
        /// <summary>
        /// Adds a free-text line with the same popup as an item whose description is prompted,
        /// using item code "0". An empty price answer takes the AMT of the code "0" item in the
        /// loaded class, and options and upcharges are then reloaded for code "0".
        /// </summary>
        private void Button_DescandPrice(object sender, RoutedEventArgs e)
        {
            int line = ViewModel.dataCollectionOrders.CurrentRow;
            currentsubdcitem = "";
            tempqty = 0;
            tempdescription = "";
            string currentdcitem_to_Compare = currentdcitem;
            currentdcitem = "0";
            QuestionWindow customQuestionItem = new QuestionWindow();
            customQuestionItem.Owner = null;
            customQuestionItem.Label2.Visibility = Visibility.Visible;
            customQuestionItem.tbLabel2.Visibility = Visibility.Visible;
            customQuestionItem.Label1.Visibility = Visibility.Visible;
            customQuestionItem.Label1.Content = "Description:";
            customQuestionItem.Label2.Content = "New Item Price:";
            customQuestionItem.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            customQuestionItem.Question.Content = "Enter the Item Description and Price";
            customQuestionItem.ShowDialog();
            if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "")
            {
                tempdescription = System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString();
                if (System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString() != "")
                {
                    if (!Double.TryParse(System.Windows.Application.Current.Properties["QUESTIONANSWER2"].ToString(), out currentitemprice)) Utility.ShowAlert("Please Enter a Valid Price");
                }
                else
                    currentitemprice = ViewModel.dataCollectionDCItem.GetColumnDoubleByName("AMT", "CODE", currentdcitem);

                totalsubtotal += currentitemprice * currentquantity;
                // tempdescription is not empty here, so SaveItem stores the typed text as
                // ITEMDESC.
                SaveItem();
                ReloadSubDCItem();
                ReloadUpcharges();
            }
        }
        /// <summary>
        /// Hands the shared invoice, order, class, customer, receivables and cash-box tables to the
        /// print window, shows it modally, then returns to the dashboard whatever happens in the
        /// print window.
        /// </summary>
        private void Button_SavePrint(object sender, RoutedEventArgs e)
        {

            TicketPrint customprint = new TicketPrint();
            customprint.Owner = null;
            customprint.DataContext = ViewModel.dataCollectionInvoice.dt;
            customprint.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            customprint.dataCollectionOrders = ViewModel.dataCollectionOrders;
            customprint.dataCollectionClass = ViewModel.dataCollectionClass;
            customprint.dataCollectionCustomer = ViewModel.dataCustomerCollection;
            customprint.dataCollectionAR = ViewModel.dataCollectionAR;
            customprint.dataCollectionCashBox = ViewModel.dataCollectionCashBox;
            customprint.dataCollectionInvoice = ViewModel.dataCollectionInvoice;
            string test = ViewModel.dataCollectionInvoice.GetColumnByName("DATEOUT");
            customprint.ShowDialog();
            ViewModel.OnCardClick("Dashboard");
        }

        /// <summary>
        /// On load, an invoice with AMT 0 for a hotel or wholesale customer asks for a room or
        /// ticket number and a name, which is saved as the invoice NAME. It then shows the
        /// customer's COMMENT when ALERT is set and fills the name header.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.dataCollectionInvoice.GetDoubleColumnByName("AMT") == 0)
            {
                if ((ViewModel.dataCustomerCollection.GetBooleanColumnByName("CLHOTEL") || ViewModel.dataCustomerCollection.GetBooleanColumnByName("WHOLESALE")))
                {
                    QuestionWindow customQuestion = new QuestionWindow();
                    customQuestion.Owner = null;
                    customQuestion.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    customQuestion.Question.Content = "Room Number and Name:";
                    // Wholesale takes precedence over hotel for the question text when a customer
                    // has both flags.
                    if (ViewModel.dataCustomerCollection.GetBooleanColumnByName("WHOLESALE"))
                    {
                        customQuestion.Question.Content = "Ticket # and Name:";
                    }
                    customQuestion.ShowDialog();
                    if (System.Windows.Application.Current.Properties["QUESTIONANSWER1"] != "")
                    {
                        ViewModel.dataCollectionInvoice.SetColumnByName("NAME", System.Windows.Application.Current.Properties["QUESTIONANSWER1"].ToString());
                        ViewModel.dataCollectionInvoice.Save();
                    }
                }
            }

            if (ViewModel.dataCustomerCollection.GetBooleanColumnByName("ALERT"))
            {
                Utility.ShowAlert(ViewModel.dataCustomerCollection.GetColumnByName("COMMENT"));
            }
            CustomerName.Text = ViewModel.dataCollectionInvoice.GetColumnByName("NAME");
            // For hotel and wholesale customers, the header shows the invoice NAME with the
            // customer's own NAME on a second line.
            if (ViewModel.dataCustomerCollection.GetBooleanColumnByName("CLHOTEL") || ViewModel.dataCustomerCollection.GetBooleanColumnByName("WHOLESALE"))
            {
                CustomerName.Text = CustomerName.Text + "\n" + ViewModel.dataCustomerCollection.GetColumnByName("NAME");
            }

        }

        /// <summary>
        /// Doubles each single quote so that a value can sit inside a quoted SQL literal: it's
        /// becomes it''s. Null stays null, which concatenates as an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
