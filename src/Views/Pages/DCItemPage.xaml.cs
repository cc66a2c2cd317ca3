/*
 * Edits a store's items one class at a time, together with each item's sub-items and two sets of
 * price levels, all read from and saved to SQL Server through TableDataAccessSQLServerPage
 * collections. Picking a class loads the item list. Picking a row in that list reloads the single
 * item bound as DataContext. That item's CLASS and CODE then key the sub-item, item price and
 * sub-item price queries, and the selected sub-item's CODE also keys the last one. Because each
 * child query reads values from the collection loaded before it, reloads run item, then sub-items,
 * then prices. An on-screen keyboard types into the focused TextBox and shrinks the item list
 * while it is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Wpf.Ui.Gallery.Views.Pages
{

    public partial class DCItemPage : Page, Wpf.Ui.Controls.INavigableView<Wpf.Ui.Gallery.ViewModels.Pages.DashboardViewModel>
    {
        /// <summary>
        /// Holds the one item being edited, loaded by store and ID with TOP 1, and serves as the
        /// page's DataContext. Its CLASS, CODE and ID values feed every child query and every new
        /// child row.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Item list for the selected class, bound to dgGrid. SetSearchGrid replaces it with a new
        /// instance each time it runs.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionGrid;
        /// <summary>
        /// Sub-item rows (SUBDCITEM) whose ITEMCODE matches the current item's CODE.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionSubItemGrid;
        /// <summary>
        /// Item-level price rows: DCPRICE rows with the item's CODE and an empty or null ITEMCODE.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionPriceListGrid;
        /// <summary>
        /// Sub-item price rows: DCPRICE rows whose CODE is the selected sub-item's code and whose
        /// ITEMCODE is the item's code. They share the table with item-level prices and are told
        /// apart from them by ITEMCODE.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionSubItemPriceListGrid;
        /// <summary>
        /// Codes already used in the class, read by Button_Click_Assign to pick a free code. It is
        /// refreshed after item saves and deletes so that newly used or freed codes are seen.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionCodes;
        TableDataAccessSQLServerPage dataCollectionClass;
        Utility utility;
        /// <summary>
        /// Vertical space kept for the rest of the page. dgGrid gets the main window height minus
        /// this, or minus this plus 130 while the keyboard shows. Example: a 900-pixel window gives
        /// 400, or 270 with the keyboard.
        /// </summary>
        int gridoffset = 500;

        public Wpf.Ui.Gallery.ViewModels.Pages.DashboardViewModel ViewModel
        {
            get;
        }


        /// <summary>
        /// Shows a wait window, loads the classes, the item list and the first form, then closes
        /// the wait window; all loading runs here on the UI thread.
        /// </summary>
        public DCItemPage(Wpf.Ui.Gallery.ViewModels.Pages.DashboardViewModel viewModel)
        {
            Globals.currentwindow = "DCItemPage";
            this.Background = Globals.PageBackgroundBrush;
            this.InitializeComponent();

            Wpf.Ui.Gallery.Views.Windows.PleaseWait evaluatePleaseWait = new Wpf.Ui.Gallery.Views.Windows.PleaseWait();
            evaluatePleaseWait.Owner = null;
            evaluatePleaseWait.StatusTextBlock.Text = "Loading ...";
            evaluatePleaseWait.Show();
            // Pending dispatcher work is run first so the wait window is drawn before the blocking
            // database loads below.
            Wpf.Ui.Gallery.Views.Pages.DCItemPage.gx();


            this.Background = Globals.PageBackgroundBrush;
            this.SizeChanged += OnWindowSizeChanged;



            ViewModel = viewModel;
            // The list is only resized when more than 100 pixels would remain. Example: a
            // 550-pixel window leaves 50, so the height from the XAML stays.
            if (System.Windows.Application.Current.MainWindow.Height - gridoffset > 100)
            {
                this.dgGrid.Height = Math.Max(0, System.Windows.Application.Current.MainWindow.Height - gridoffset);
            }

            // Lists the store's classes as "CLASS (CODE)" sorted by class name. The same view
            // feeds both the filter combo and the item's CLASS combo, so both show the same list.
            dataCollectionClass = new TableDataAccessSQLServerPage("CLASS", "ID", this);
            string sql = "select ID,CODE,CLASS +' (' +CODE + ')'  AS DESCRIPTION,STORE from CLASS where store = @Parameter1 order by CLASS";
            dataCollectionClass.LoadDataTableFromSQL(sql, Globals.StoreNo, "", "", "");
            this.CLASSLOOKUP.ItemsSource = dataCollectionClass.dt.DefaultView;
            this.CLASS.ItemsSource = dataCollectionClass.dt.DefaultView;
            // Selects the first class in name order so the item list below opens on it.
            this.CLASSLOOKUP.SelectedIndex = 0;
            // SetSearchGrid must run before OpenFormData, which reads
            // dataCollectionGrid.PrimeKeyValue; if no class is selected the grid collection stays
            // null and the form opens empty.
            SetSearchGrid();
            OpenFormData();


            evaluatePleaseWait.Close();
        }




        private void Checkbox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = (CheckBox)sender;
        }

        private void Checkbox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = (CheckBox)sender;
        }



        /// <summary>
        /// Rebuilds the item list and the code list for the class in CLASSLOOKUP, each as a new
        /// collection. A blank class value shows an error and loads nothing. A null value (nothing
        /// selected) gives null from ?.ToString, so it falls through both branches and the previous
        /// collections stay in place.
        /// </summary>
        public void SetSearchGrid()
        {
            if (CLASSLOOKUP.SelectedValue?.ToString() == "")
            {
                Utility.ShowMessage("Error: You need to remove the blank record in the Class,  Blank classes are not allowed");
            }
            else if (Globals.StoreNo != null && CLASSLOOKUP.SelectedValue != null && CLASSLOOKUP.SelectedValue.ToString() != "")
            {
                string selecctval = CLASSLOOKUP.SelectedValue.ToString();
                dataCollectionGrid = new TableDataAccessSQLServerPage("DCITEM", "ID", this);
                string sql = "SELECT ID,CODE,ITEM,ITEMDETAIL,AMT,CLASS,STORENO,PIECES,STOCKNUMBER,CURRENTSTOCK,SORTORDER FROM DCITEM WHERE STORENO = @Parameter1 and CLASS = @Parameter2  ORDER BY CODE";
                dataCollectionGrid.LoadDataTableFromSQL(sql, Globals.StoreNo, selecctval, "", "");
                this.dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;


                // A narrower second query over the same rows gives Button_Click_Assign the codes
                // already taken in this class.
                dataCollectionCodes = new TableDataAccessSQLServerPage("DCITEM", "ID", this);
                string sql2 = "SELECT ID,CODE,ITEM,STORENO FROM DCITEM WHERE STORENO = @Parameter1  and CLASS = @Parameter2 ORDER BY CODE";
                dataCollectionCodes.LoadDataTableFromSQL(sql2, Globals.StoreNo, selecctval, "", "");
            }
        }

        /// <summary>
        /// Reloads the edit form and its three child grids from scratch with new collections, and
        /// shows each child grid only when its query found rows. The constructor and cbclassselect
        /// both run it right after SetSearchGrid.
        /// </summary>
        public void OpenFormData()
        {
            if (Globals.StoreNo != null)
            {

                dataCollection = new TableDataAccessSQLServerPage("DCITEM", "ID", this);


                // When the ID lookup on the list returns a value, PrimeKeyValue is reset to -1,
                // and -1 is also the fallback below when there is no list. So the form loads by ID
                // -1 until a row in dgGrid is picked.
                if (dataCollectionGrid != null)
                {
                    if (dataCollectionGrid.GetColumnByName("ID") != null || dataCollectionGrid.GetColumnByName("ID") == "")
                    {
                        dataCollectionGrid.PrimeKeyValue = "-1";
                    }
                }
                string sql = "SELECT TOP 1 ID,CODE,ITEM,ITEMDETAIL,AMT,CLASS,STORENO,PIECES,STOCKNUMBER,CURRENTSTOCK,TAX,POPUPQTY,POPUPLABEL,POPUPTYPE,ALTERATION,POPUPDESCRIPTION,REORDERPOINT,COST,IMAGE,MINAMOUNT,INVENTORYITEM,DCLASS,SORTORDER,BLANKFIELD,ORIGID,GUID,COLOR,SIZE,SHOWPRICE  " +
                    "FROM DCITEM " +
                    " WHERE STORENO = @Parameter1 AND " +
                    " ID = @Parameter2 ";
                dataCollection.LoadDataTableFromSQL(sql, Globals.StoreNo, dataCollectionGrid?.PrimeKeyValue ?? "-1", "", "");

                // The form's controls bind through this DataContext, so replacing it is what shows
                // a newly loaded item.
                this.DataContext = dataCollection.dt;






                // The child collections are created and loaded in this order because
                // SetSubItemDCPriceData reads CODE from the sub-item collection.
                dataCollectionSubItemGrid = new TableDataAccessSQLServerPage("SUBDCITEM", "ID", this);
                SetSubItemData();


                dataCollectionPriceListGrid = new TableDataAccessSQLServerPage("DCPRICE", "ID", this);
                SetDCPriceData();

                dataCollectionSubItemPriceListGrid = new TableDataAccessSQLServerPage("DCPRICE", "ID", this);
                SetSubItemDCPriceData();

                // Hidden, unlike Collapsed, keeps an empty grid's space in the layout, so the page
                // does not shift as grids appear and disappear.
                if (dataCollectionSubItemGrid.FoundRows())
                    dgSubItemGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    dgSubItemGrid.Visibility = System.Windows.Visibility.Hidden;

                if (dataCollectionPriceListGrid.FoundRows())
                    dgPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    dgPriceListGrid.Visibility = System.Windows.Visibility.Hidden;

                if (dataCollectionSubItemPriceListGrid.FoundRows())
                    dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Hidden;

            }

        }

        private void SetSubItemDCPriceData()
        {
            dataCollectionSubItemPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
            dataCollectionSubItemPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
            dataCollectionSubItemPriceListGrid.Parameter4 = dataCollectionSubItemGrid.GetColumnByName("CODE");
            string sql4 = "SELECT ID,DCITEMID,LEVEL,AMT,STORENO,GUID,CODE,CLASS,ITEMCODE FROM DCPRICE WHERE STORENO = @Parameter1 and CLASS = @Parameter2 AND CODE = @Parameter4 AND ITEMCODE = @Parameter3 ORDER BY LEVEL";
            dataCollectionSubItemPriceListGrid.LoadDataTableFromSQL(sql4, Globals.StoreNo, "", "", "");
            this.dgSubItemPriceListGrid.ItemsSource = dataCollectionSubItemPriceListGrid.dt.DefaultView;
        }

        /// <summary>
        /// Loads the item's own price levels. The COALESCE test treats a NULL ITEMCODE as empty, so
        /// only rows without an ITEMCODE match and sub-item prices are left out.
        /// </summary>
        private void SetDCPriceData()
        {
            dataCollectionPriceListGrid.Parameter1 = Globals.StoreNo;
            dataCollectionPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
            dataCollectionPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
            string sql4 = "SELECT ID,DCITEMID,LEVEL,AMT,STORENO,GUID,CODE,CLASS,ITEMCODE FROM DCPRICE WHERE STORENO = @Parameter1 and CLASS = @Parameter2 AND CODE = @Parameter3 and COALESCE(ITEMCODE,'') = '' ORDER BY LEVEL";
            dataCollectionPriceListGrid.LoadDataTableFromSQL(sql4, Globals.StoreNo, "", "", "");
            this.dgPriceListGrid.ItemsSource = dataCollectionPriceListGrid.dt.DefaultView;
        }

        /// <summary>
        /// Loads sub-items for the current item. If a row is selected in dgGrid, it then reloads
        /// the item from that row's ID and reloads the sub-items for it, rebinding dgSubItemGrid
        /// and setting its visibility. Without a selection, the collection is loaded but
        /// dgSubItemGrid is not rebound here.
        /// </summary>
        private void SetSubItemData()
        {
            dataCollectionSubItemGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
            dataCollectionSubItemGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
            string sql2 = "SELECT ID,CODE,ITEMCODE,ITEM,AMT,CLASS,STORENO,PIECES,GUID FROM SUBDCITEM WHERE STORENO = @Parameter1 and CLASS = @Parameter2 AND ITEMCODE = @Parameter3 ORDER BY CODE";
            dataCollectionSubItemGrid.LoadDataTableFromSQL(sql2, Globals.StoreNo, "", "", "");

            if (dgGrid.SelectedCells.Count > 0)
            {
                DataGridCellInfo currentCell = (DataGridCellInfo)(dgGrid.SelectedCells[0]);
                if (currentCell.IsValid)
                {

                    // Column 0 of the list row is ID because the list query selects ID first; it
                    // becomes @Parameter2 of the item query.
                    dataCollection.Parameter2 = ((System.Data.DataRowView)currentCell.Item).Row.ItemArray[0].ToString();
                    dataCollection.RefreshTable();
                    this.DataContext = dataCollection.dt;


                    dataCollectionSubItemGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionSubItemGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    dataCollectionSubItemGrid.RefreshTable();
                    this.dgSubItemGrid.ItemsSource = dataCollectionSubItemGrid.dt.DefaultView;

                    if (dataCollectionSubItemGrid.FoundRows())
                        dgSubItemGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgSubItemGrid.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Keeps dgGrid's height in step with the main window, with 130 extra reserved for the
        /// on-screen keyboard. Example: an 800-pixel window gives 300 without the keyboard and 170
        /// with it. At 700 with the keyboard only 70 would remain, so the height is left as it was.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if (System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130);

            }
            else
            {
                if (System.Windows.Application.Current.MainWindow.Height - gridoffset > 100)
                    this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;

            }

        }



        private void assignbuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The key's Tag is appended to the focused box, the one the Del key works on.
            IInputElement wnd = System.Windows.Input.FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            // Keyboard focus goes back to that element. A key whose sender is not a Border, or no
            // focused TextBox, changes nothing, and the Border's Tag must be set.
            System.Windows.Input.Keyboard.Focus(wnd);
            if (sender is Border border && wnd is TextBox o)
                o.Text = o.Text + border.Tag.ToString();
        }

        /// <summary>
        /// Returns to the dashboard without saving and without checking for changes.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            // Close offers to save pending item edits, whereas Cancel returns to the dashboard
            // and leaves them unsaved. An item with an empty code or description stays on the
            // page with Save's message, as Save refuses it.
            if (dataCollection.dt.Rows.Count > 0 && (dataCollection.GetColumnByName("CODE") == "" || dataCollection.GetColumnByName("ITEM") == ""))
            {
                Button_Click_Save(sender, e);
                return;
            }
            if (dataCollection.CheckForChanges())
            {
                dataCollection.Save();
                Utility.ShowMessage("Changes Updated and Saved");
                this.ViewModel.OnCardClick("Dashboard");
            }
            else
            {
                this.ViewModel.OnCardClick("Dashboard");
            }


        }


        private void dgGridSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
            {
                DataGridCellInfo currentCell = (DataGridCellInfo)(dgGrid.SelectedCells[0]);
                if (currentCell.IsValid)
                {

                    dataCollection.Parameter2 = ((System.Data.DataRowView)currentCell.Item).Row.ItemArray[0].ToString();
                    dataCollection.RefreshTable();
                    this.DataContext = dataCollection.dt;
                    dataCollectionSubItemGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionSubItemGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    dataCollectionSubItemGrid.RefreshTable();
                    this.dgSubItemGrid.ItemsSource = dataCollectionSubItemGrid.dt.DefaultView;

                    if (dataCollectionSubItemGrid.FoundRows())
                        dgSubItemGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgSubItemGrid.Visibility = System.Windows.Visibility.Hidden;

                    dataCollectionPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    dataCollectionPriceListGrid.RefreshTable();
                    this.dgPriceListGrid.ItemsSource = dataCollectionPriceListGrid.dt.DefaultView;

                    if (dataCollectionPriceListGrid.FoundRows())
                        dgPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgPriceListGrid.Visibility = System.Windows.Visibility.Hidden;


                    dataCollectionSubItemPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionSubItemPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    // CODE comes from the sub-item collection's current row after the refresh, so
                    // the sub-item prices shown follow whichever sub-item row that collection now
                    // points at.
                    dataCollectionSubItemPriceListGrid.Parameter4 = dataCollectionSubItemGrid.GetColumnByName("CODE");
                    dataCollectionSubItemPriceListGrid.RefreshTable();
                    this.dgSubItemPriceListGrid.ItemsSource = dataCollectionSubItemPriceListGrid.dt.DefaultView;

                    if (dataCollectionSubItemPriceListGrid.FoundRows())
                        dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Hidden;
                }

            }
        }

        /// <summary>
        /// Toggles the keyboard between Visible and Collapsed, then resizes dgGrid by the same rule
        /// as OnWindowSizeChanged, since toggling does not change the window size.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
                KeyboardGrid.Visibility = System.Windows.Visibility.Collapsed;
            else
                KeyboardGrid.Visibility = System.Windows.Visibility.Visible;

            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if (System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130);

            }
            else
            {
                if (System.Windows.Application.Current.MainWindow.Height - gridoffset > 100)
                    this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;

            }
        }



        /// <summary>
        /// Checks CODE, then ITEM, and reports only the first failure. Only a successful Save
        /// refreshes the used-code list and rebuilds the item list, so the saved item and its code
        /// appear there.
        /// </summary>
        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            if (dataCollection.GetColumnByName("CODE") == "")
            {
                Utility.ShowMessage("Code can not be empty. Item is Not Saved. Enter a Unique Code for each Forced Upcharge.");
            }
            else if (dataCollection.GetColumnByName("ITEM") == "")
            {
                Utility.ShowMessage("Item Description can not be empty.  Item is Not Saved. Enter a Unique Description for each Forced Upcharge.");
            }
            else
            {
                if (dataCollection.Save())
                {
                    dataCollectionCodes.RefreshTable();
                    SetSearchGrid();
                    Utility.ShowMessage("Changes Saved. You need to Restart the Program to update the Items");
                }
                else
                {
                    Utility.ShowAlert("Error: Changes Not Saved");
                }
            }
        }

        /// <summary>
        /// Deletes the current item row, then refreshes the code list so its code is free again for
        /// Button_Click_Assign, and rebuilds the item list. The form and child grids are not
        /// reloaded here.
        /// </summary>
        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
            dataCollection.DeleteRow();
            dataCollectionCodes.RefreshTable();
            SetSearchGrid();
        }

        private void deletebuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focus is read from the main window; if it has no focused TextBox nothing is deleted.
            IInputElement wnd = System.Windows.Input.FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            System.Windows.Input.Keyboard.Focus(wnd);
            var o = wnd as TextBox;
            // Empty text is left alone; otherwise the last character is removed. Example: "AB1"
            // becomes "AB".
            if (o != null && o.Text.Length > 0)
            {
                o.Text = o.Text.Substring(0, o.Text.Length - 1);
            }
        }

        /// <summary>
        /// Adds a blank item row and rebinds the form to it, then assigns the first free code. It
        /// fills CLASS and DCLASS from the class filter and PIECES with 1, then focuses the
        /// description box. CLASSLOOKUP must have a selection, since its SelectedValue is converted
        /// to a string.
        /// </summary>
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            dataCollection.AddNewRecordGrid();
            this.DataContext = dataCollection.dt;
            Button_Click_Assign(sender, e);
            dataCollection.SetColumnByName("CLASS", CLASSLOOKUP.SelectedValue.ToString());
            dataCollection.SetColumnByName("PIECES", "1");
            dataCollection.SetColumnByName("DCLASS", CLASSLOOKUP.SelectedValue.ToString());
            ITEM.Focus();
        }

        /// <summary>
        /// Gives the current item the first code, in the order 1 to 9 then A to Z, that no row in
        /// dataCollectionCodes uses, compared without case. Example: with 1, 2 and a taken, it
        /// picks 3; with 1 to 9 taken, it picks A. When all 35 are in use, CODE is left unchanged.
        /// Only codes already loaded from the database count.
        /// </summary>
        private void Button_Click_Assign(object sender, RoutedEventArgs e)
        {
            string s = "1,2,3,4,5,6,7,8,9,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z";
            var mySplitResult = s.Split(',');
            string telltypenow = "";
            Boolean found = false;
            foreach (var item in mySplitResult)
            {
                found = false;
                // Each candidate scans every row. found is reset for each candidate, so only a
                // match on that code counts.
                for (int i = 0; i < dataCollectionCodes.dt.Rows.Count; i++)
                {
                    if (dataCollectionCodes.dt.Rows[i]["CODE"].ToString().ToLower() == item.ToLower())
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    dataCollection.SetColumnByName("CODE", item);
                    break;
                }
            }
        }

        /// <summary>
        /// Changing the class reloads the item list and reopens the form, so the form is reset
        /// instead of staying on an item from the old class.
        /// </summary>
        private void cbclassselect(object sender, SelectionChangedEventArgs e)
        {
            SetSearchGrid();
            OpenFormData();
        }


        /// <summary>
        /// Picks the first unused sub-item code, 1 to 9 then A to Z, among the current item's
        /// loaded sub-item rows. It then adds a row tied to the item's CLASS and CODE, with AMT and
        /// PIECES at 0. If all 35 codes are taken, CODE is set to an empty string, which
        /// Button_Click_SubitemSave then refuses.
        /// </summary>
        private void Button_Click_SubitemAdd(object sender, RoutedEventArgs e)
        {
            string s = "1,2,3,4,5,6,7,8,9,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z";
            var mySplitResult = s.Split(',');
            string telltypenow = "";
            Boolean found = false;
            foreach (var item in mySplitResult)
            {
                found = false;
                for (int i = 0; i < dataCollectionSubItemGrid.dt.Rows.Count; i++)
                {
                    if (dataCollectionSubItemGrid.dt.Rows[i]["CODE"].ToString().ToLower() == item.ToLower())
                    {
                        found = true;
                    }
                }
                if (!found)
                {
                    telltypenow = item;
                    break;
                }
            }

            dataCollectionSubItemGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
            dataCollectionSubItemGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
            dataCollectionSubItemGrid.AddNewRecordGrid();
            dgSubItemGrid.Visibility = System.Windows.Visibility.Visible;
            dataCollectionSubItemGrid.SetColumnByName("CODE", telltypenow);
            dataCollectionSubItemGrid.SetColumnByName("AMT", "0");
            dataCollectionSubItemGrid.SetColumnByName("PIECES", "0");
            dataCollectionSubItemGrid.SetColumnByName("CLASS", dataCollection.GetColumnByName("CLASS"));
            dataCollectionSubItemGrid.SetColumnByName("ITEMCODE", dataCollection.GetColumnByName("CODE"));
            this.dgSubItemGrid.ItemsSource = dataCollectionSubItemGrid.dt.DefaultView;
            dgSubItemGrid.Focus();
        }

        /// <summary>
        /// Deletes the current sub-item, then reloads the list through SetSubItemData, which also
        /// reloads the item when dgGrid has a selection.
        /// </summary>
        private void Button_Click_SubitemDelete(object sender, RoutedEventArgs e)
        {
            dataCollectionSubItemGrid.DeleteRow();
            SetSubItemData();
        }

        /// <summary>
        /// Checks the sub-item's CODE and ITEM as the item save does, then saves and reloads. The
        /// reload reads dgGrid.SelectedCells[0]. With no item row selected that throws, and the
        /// catch shows the restart message instead of "Changes Saved", even though the save has
        /// already gone through.
        /// </summary>
        private void Button_Click_SubitemSave(object sender, RoutedEventArgs e)
        {

            if (dataCollectionSubItemGrid.GetColumnByName("CODE") == "")
            {
                Utility.ShowMessage("Code can not be empty.  Forced Upcharge is Not Saved. Enter a Unique Code for each Forced Upcharge.");
            }
            else if (dataCollectionSubItemGrid.GetColumnByName("ITEM") == "")
            {
                Utility.ShowMessage("Item Description can not be empty.  Forced Upcharge is Not Saved. Enter a Unique Description for each Forced Upcharge.");
            }
            else
            {
                if (dataCollectionSubItemGrid.Save())
                {
                    SetSubItemData();
                    try
                    {
                        DataGridCellInfo currentCell = (DataGridCellInfo)(dgGrid.SelectedCells[0]);
                        if (currentCell.IsValid)
                        {

                            dataCollection.Parameter2 = ((System.Data.DataRowView)currentCell.Item).Row.ItemArray[0].ToString();
                            dataCollection.RefreshTable();
                            this.DataContext = dataCollection.dt;


                            dataCollectionSubItemGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                            dataCollectionSubItemGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                            dataCollectionSubItemGrid.RefreshTable();
                            this.dgSubItemGrid.ItemsSource = dataCollectionSubItemGrid.dt.DefaultView;

                            if (dataCollectionSubItemGrid.FoundRows())
                                dgSubItemGrid.Visibility = System.Windows.Visibility.Visible;
                            else
                                dgSubItemGrid.Visibility = System.Windows.Visibility.Hidden;
                        }
                        Utility.ShowMessage("Changes Saved");
                    }
                    catch
                    {
                        Utility.ShowMessage("Changes Saved. You need to Restart the Program to update the Items");
                    }


                }
                else
                {
                    Utility.ShowAlert("Error: Changes Not Saved");
                }
            }
        }




        /// <summary>
        /// Picking a real sub-item row makes it the collection's current row by ID and reloads that
        /// sub-item's prices. Picking the grid's blank new-item row, whose ToString is
        /// {NewItemPlaceholder}, adds a sub-item with a fresh code instead.
        /// </summary>
        private void dgSubItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            if (dg.Columns.Count > 0 && dg.SelectedCells.Count > 0)
            {
                DataGridCellInfo currentCell = (DataGridCellInfo)(dg.SelectedCells[0]);
                if (currentCell.IsValid && currentCell.Item.ToString() != "{NewItemPlaceholder}")
                {
                    dg.IsEnabled = true;
                    dataCollectionSubItemGrid.PrimeKeyValue = ((System.Data.DataRowView)currentCell.Item).Row.ItemArray[0].ToString();
                    dataCollectionSubItemGrid.CurrentRow = dataCollectionSubItemGrid.GetRowNumberbyID(dataCollectionSubItemGrid.PrimeKeyValue);
                    dataCollectionSubItemGrid.SetPreviousColumnValue();

                    dataCollectionSubItemPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionSubItemPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    dataCollectionSubItemPriceListGrid.Parameter4 = dataCollectionSubItemGrid.GetColumnByName("CODE");
                    dataCollectionSubItemPriceListGrid.RefreshTable();
                    this.dgSubItemPriceListGrid.ItemsSource = dataCollectionSubItemPriceListGrid.dt.DefaultView;

                    if (dataCollectionSubItemPriceListGrid.FoundRows())
                        dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Hidden;

                }
                else if (currentCell.IsValid && currentCell.Item.ToString() == "{NewItemPlaceholder}")
                {
                    Button_Click_SubitemAdd(sender, e);
                }
            }
        }

        /// <summary>
        /// Moves the item price collection's current row to the picked row by its ID, so the
        /// collection follows the grid. Picking the blank new-item row starts a new price row
        /// instead.
        /// </summary>
        private void dgPriceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            if (dg.Columns.Count > 0 && dg.SelectedCells.Count > 0)
            {
                dg.IsEnabled = true;
                DataGridCellInfo currentCell = (DataGridCellInfo)(dg.SelectedCells[0]);
                if (currentCell.IsValid && currentCell.Item.ToString() != "{NewItemPlaceholder}")
                {
                    dataCollectionPriceListGrid.PrimeKeyValue = ((System.Data.DataRowView)currentCell.Item).Row.ItemArray[0].ToString();
                    dataCollectionPriceListGrid.CurrentRow = dataCollectionPriceListGrid.GetRowNumberbyID(dataCollectionPriceListGrid.PrimeKeyValue);
                    dataCollectionPriceListGrid.SetPreviousColumnValue();
                }
                else if (currentCell.IsValid && currentCell.Item.ToString() == "{NewItemPlaceholder}")
                {
                    Button_Click_DCPriceAdd(sender, e);
                }
            }
        }

        /// <summary>
        /// Same pattern as dgPriceList_SelectionChanged, for the sub-item price collection.
        /// </summary>
        private void dgSubItemPriceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            if (dg.Columns.Count > 0 && dg.SelectedCells.Count > 0)
            {
                dg.IsEnabled = true;
                DataGridCellInfo currentCell = (DataGridCellInfo)(dg.SelectedCells[0]);
                if (currentCell.IsValid && currentCell.Item.ToString() != "{NewItemPlaceholder}")
                {
                    dataCollectionSubItemPriceListGrid.PrimeKeyValue = ((System.Data.DataRowView)currentCell.Item).Row.ItemArray[0].ToString();
                    dataCollectionSubItemPriceListGrid.CurrentRow = dataCollectionSubItemPriceListGrid.GetRowNumberbyID(dataCollectionSubItemPriceListGrid.PrimeKeyValue);
                    dataCollectionSubItemPriceListGrid.SetPreviousColumnValue();
                }
                else if (currentCell.IsValid && currentCell.Item.ToString() == "{NewItemPlaceholder}")
                {
                    Button_Click_SubItemDCPriceAdd(sender, e);
                }
            }
        }


        /// <summary>
        /// Deletes the current price row, then reloads the item prices only when an item row is
        /// selected in dgGrid, since the reload keys on the loaded item's CLASS and CODE.
        /// </summary>
        private void Button_Click_DCPriceDelete(object sender, RoutedEventArgs e)
        {
            dataCollectionPriceListGrid.DeleteRow();
            if (dgGrid.SelectedCells.Count > 0 && dgGrid.SelectedCells[0].IsValid)
            {
                dataCollectionPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                dataCollectionPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                dataCollectionPriceListGrid.RefreshTable();
                this.dgPriceListGrid.ItemsSource = dataCollectionPriceListGrid.dt.DefaultView;

                if (dataCollectionPriceListGrid.FoundRows())
                    dgPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    dgPriceListGrid.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Adds an item-level price row: AMT 0, CODE and CLASS from the item, and an empty ITEMCODE
        /// so SetDCPriceData's query finds it. DCITEMID links the row to the item's ID.
        /// </summary>
        private void Button_Click_DCPriceAdd(object sender, RoutedEventArgs e)
        {
            dataCollectionPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
            dataCollectionPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
            dataCollectionPriceListGrid.AddNewRecord();
            dgPriceListGrid.Visibility = System.Windows.Visibility.Visible;
            dataCollectionPriceListGrid.SetColumnByName("AMT", "0");
            dataCollectionPriceListGrid.SetColumnByName("CODE", dataCollection.GetColumnByName("CODE"));
            dataCollectionPriceListGrid.SetColumnByName("CLASS", dataCollection.GetColumnByName("CLASS"));
            dataCollectionPriceListGrid.SetColumnByName("ITEMCODE", "");
            dataCollectionPriceListGrid.SetColumnByName("DCITEMID", dataCollection.GetColumnByName("ID"));
            this.dgPriceListGrid.ItemsSource = dataCollectionPriceListGrid.dt.DefaultView;
            dgPriceListGrid.Focus();
        }

        /// <summary>
        /// Saves the price rows and reloads them when an item is selected. "Changes Saved" shows on
        /// any successful save, whether a reload happened or not.
        /// </summary>
        private void Button_Click_DCPriceSave(object sender, RoutedEventArgs e)
        {

            if (dataCollectionPriceListGrid.Save())
            {
                if (dgGrid.SelectedCells.Count > 0 && dgGrid.SelectedCells[0].IsValid)
                {
                    dataCollectionPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    dataCollectionPriceListGrid.RefreshTable();
                    this.dgPriceListGrid.ItemsSource = dataCollectionPriceListGrid.dt.DefaultView;

                    if (dataCollectionPriceListGrid.FoundRows())
                        dgPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgPriceListGrid.Visibility = System.Windows.Visibility.Hidden;

                }

                Utility.ShowMessage("Changes Saved");
            }
            else
            {
                Utility.ShowAlert("Error: Changes Not Saved");
            }

        }

        /// <summary>
        /// Adds a price row for the selected sub-item, with AMT 0 and with CLASS and DCITEMID taken
        /// from the item.
        /// </summary>
        private void Button_Click_SubItemDCPriceAdd(object sender, RoutedEventArgs e)
        {
            dataCollectionSubItemPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
            dataCollectionSubItemPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
            dataCollectionSubItemPriceListGrid.Parameter4 = dataCollectionSubItemGrid.GetColumnByName("CODE");
            dataCollectionSubItemPriceListGrid.AddNewRecordGrid();
            dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Visible;
            dataCollectionSubItemPriceListGrid.SetColumnByName("AMT", "0");
            dataCollectionSubItemPriceListGrid.SetColumnByName("CODE", dataCollectionSubItemGrid.GetColumnByName("CODE"));
            dataCollectionSubItemPriceListGrid.SetColumnByName("CLASS", dataCollection.GetColumnByName("CLASS"));
            // CODE holds the upcharge code and ITEMCODE the item code, the same pairing the
            // upcharge price query and the ticket pages use.
            dataCollectionSubItemPriceListGrid.SetColumnByName("ITEMCODE", dataCollection.GetColumnByName("CODE"));
            dataCollectionSubItemPriceListGrid.SetColumnByName("DCITEMID", dataCollection.GetColumnByName("ID"));
            this.dgSubItemPriceListGrid.ItemsSource = dataCollectionSubItemPriceListGrid.dt.DefaultView;
            dgSubItemPriceListGrid.Focus();
        }

        private void Button_Click_SubItemDCPriceDelete(object sender, RoutedEventArgs e)
        {
            dataCollectionSubItemPriceListGrid.DeleteRow();
            if (dgGrid.SelectedCells.Count > 0 && dgGrid.SelectedCells[0].IsValid)
            {
                dataCollectionSubItemPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                dataCollectionSubItemPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                dataCollectionSubItemPriceListGrid.Parameter4 = dataCollectionSubItemGrid.GetColumnByName("CODE");
                dataCollectionSubItemPriceListGrid.RefreshTable();
                this.dgSubItemPriceListGrid.ItemsSource = dataCollectionSubItemPriceListGrid.dt.DefaultView;

                if (dataCollectionSubItemPriceListGrid.FoundRows())
                    dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same pattern as Button_Click_DCPriceSave, for the sub-item prices keyed by the
        /// sub-item's CODE.
        /// </summary>
        private void Button_Click_SubItemDCPriceSave(object sender, RoutedEventArgs e)
        {

            if (dataCollectionSubItemPriceListGrid.Save())
            {
                if (dgGrid.SelectedCells.Count > 0 && dgGrid.SelectedCells[0].IsValid)
                {
                    dataCollectionSubItemPriceListGrid.Parameter2 = dataCollection.GetColumnByName("CLASS");
                    dataCollectionSubItemPriceListGrid.Parameter3 = dataCollection.GetColumnByName("CODE");
                    dataCollectionSubItemPriceListGrid.Parameter4 = dataCollectionSubItemGrid.GetColumnByName("CODE");
                    dataCollectionSubItemPriceListGrid.RefreshTable();
                    this.dgSubItemPriceListGrid.ItemsSource = dataCollectionSubItemPriceListGrid.dt.DefaultView;

                    if (dataCollectionSubItemPriceListGrid.FoundRows())
                        dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Visible;
                    else
                        dgSubItemPriceListGrid.Visibility = System.Windows.Visibility.Hidden;

                }

                Utility.ShowMessage("Changes Saved");
            }
            else
            {
                Utility.ShowAlert("Error: Changes Not Saved");
            }

        }



        /// <summary>
        /// Lets the user pick a bitmap and stores only its file name, without the folder, in the
        /// item's IMAGE column. Cancelling the dialog leaves IMAGE unchanged.
        /// </summary>
        private void Button_Click_select_image(object sender, RoutedEventArgs e)
        {
            {
                System.Windows.Forms.OpenFileDialog OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
                OpenFileDialog.InitialDirectory = @"C:\Ellebex\Images";
                OpenFileDialog.Filter = "Images (*.bmp)|*.bmp";
                // Show open file dialog box
                System.Windows.Forms.DialogResult result = OpenFileDialog.ShowDialog();

                // Process open file dialog box results
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string filename = OpenFileDialog.SafeFileName;
                    dataCollection.SetColumnByName("IMAGE", filename);
                }
            }
        }

        /// <summary>
        /// Runs the dispatcher's pending work before returning. The queued callback at Background
        /// priority ends the pushed frame only after higher-priority items, such as layout and
        /// rendering, have been processed.
        /// </summary>
        internal static void gx()
        {
            System.Windows.Threading.DispatcherFrame frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => frame.Continue = false));
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

    }
}
