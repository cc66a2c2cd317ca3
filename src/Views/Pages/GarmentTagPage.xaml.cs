/*
 * Looks up invoices of the current store by order number or by a garment tag, and lets the user
 * edit the tags of one invoice. Each search fills dgGrid from dataCollectionGrid, then reloads the
 * matching invoice by ID into dataCollectionEdit, whose table becomes the page's DataContext;
 * selecting a grid row reloads that collection the same way. The chosen invoice's ID and account
 * are kept in Application.Current.Properties, which Edit Ticket checks before opening the ticket
 * page. Saving writes dataCollectionEdit and then refreshes the grid. An on-screen keyboard types
 * into whichever TextBox has focus, and showing it shrinks the grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Wpf.Ui.Gallery.Globals;
using System.Data;
using Wpf.Ui.Gallery.ViewModels.Pages;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for GarmentTagPage.xaml
    /// </summary>
    public partial class GarmentTagPage : Page, Wpf.Ui.Controls.INavigableView<ViewModels.Pages.DashboardViewModel>
    {
        /// <summary>
        /// Holds the latest search results shown in dgGrid; it stays null until a search with text
        /// has run, which the save handler checks.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        TableDataAccessSQLServerPage dataCollectionGrid;
        /// <summary>
        /// Holds the single invoice being edited, reloaded by every search and every grid
        /// selection.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionEdit;
        Utility utility;
        /// <summary>
        /// Vertical space kept free outside the grid; 130 more is kept while the keyboard is shown.
        /// </summary>
        int gridoffset = 350;

        public ViewModels.Pages.DashboardViewModel ViewModel
        {
            get;
        }

        public GarmentTagPage(ViewModels.Pages.DashboardViewModel viewModel)
        {
            Globals.currentwindow = "GarmentTagPage";
            this.Background = Globals.PageBackgroundBrush;

            // Created once here, not per search, so saving and every reload act on the same
            // collection.
            dataCollectionEdit = new TableDataAccessSQLServerPage("INVOICE", "ID", this);

            InitializeComponent();

            SizeChanged += OnWindowSizeChanged;

            ViewModel = viewModel;

            // With a main window 800 high, the grid gets 800 - 480 = 320 with the keyboard shown,
            // or 800 - 350 = 450 without; at 500 high with the keyboard, 20 is not above 100, so
            // the grid keeps its height from the XAML.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - gridoffset > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }

            tbOrderNoSearch.Focus();
        }

        public void SetSearchGrid()
        {
            // Does nothing without a store number or order text, so the grid and DataContext keep
            // their previous contents.
            if (Globals.StoreNo != null && tbOrderNoSearch.Text.Length > 0)
            {
                string num = tbOrderNoSearch.Text;
                dataCollectionGrid = new TableDataAccessSQLServerPage("GANDL", "ID", this);
                string sql = "SELECT ID,ACCT,ORDERNO,NAME,cast(datein as date)   AS DATEIN,STATUS,LOCATION,GUID,STORE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7  FROM INVOICE " +
                             "WHERE STORE = @Parameter1 and ORDERNO = @Parameter2  ORDER BY ORDERNO";

                // Store number and order number fill @Parameter1 and @Parameter2; the two empty
                // strings are passed for the further arguments.
                dataCollectionGrid.LoadDataTableFromSQL(sql, Globals.StoreNo, num, "", "");
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;

                // Only when rows were found is the invoice reloaded by the ID that
                // dataCollectionGrid reports, so the fields bound to DataContext show that one
                // invoice.
                if (dataCollectionGrid.FoundRows())
                {
                    sql = "SELECT ID,ORDERNO,ACCT,NAME,cast(datein as date)   AS DATEIN,STATUS,LOCATION,GUID,STORE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7 FROM INVOICE " +
                          "WHERE STORE = @Parameter1 and ID = @Parameter2 ";
                    dataCollectionEdit.LoadDataTableFromSQL(sql, Globals.StoreNo, Convert.ToString(dataCollectionGrid.GetColumnByName("ID")), "", "");
                    DataContext = dataCollectionEdit.dt;
                    // Stored for the ticket page, which is opened through "Edit Ticket" and needs
                    // an invoice and its customer's account.
                    Application.Current.Properties["invoice_id"] = dataCollectionEdit.GetColumnByName("ID");
                    Application.Current.Properties["customer_acct"] = dataCollectionEdit.GetColumnByName("ACCT");
                }
                else
                {
                    // No match clears the bound edit fields.
                    DataContext = null;
                }
            }
        }

        /// <summary>
        /// Same sizing rule as the constructor, reapplied whenever the page changes size; it reads
        /// the main window's height, not the page's.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - gridoffset > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
        }

        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // The key's Tag is appended to the focused box of the main window, as the Del key does.
            IInputElement x = FocusManager.GetFocusedElement((App.Current).Windows[0]);
            System.Windows.Input.Keyboard.Focus(x);
            // Keyboard.Focus gives focus back to that element; the Tag text is added only when the
            // sender is a Border and the focused element is a TextBox.
            if (sender is Border border && x is TextBox)
                ((TextBox)x).Text = ((TextBox)x).Text + border.Tag.ToString();
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {

            // Cancel and Close both return through the view model to the Dashboard page, without
            // saving.
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {

            ViewModel.OnCardClick("Dashboard");
        }

        private void dgGridSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped while the grid has no columns, before any search has filled it.
            if (dgGrid.Columns.Count > 0)
            {
                // default(DataGridCellInfo) is not valid, so an empty selection falls to the else
                // branch.
                var cell = dgGrid.SelectedCells.Count > 0 ? dgGrid.SelectedCells[0] : default(DataGridCellInfo);

                if (cell.IsValid)
                {
                    // Index 0 is ID in both grid queries; ACCT is read by name, since it is the
                    // second column of the order-number search and the third of the tag search.
                    var id = ((System.Data.DataRowView)cell.Item).Row.ItemArray[0].ToString();
                    // The ID and account come from the selected grid row before that invoice is
                    // reloaded for editing.
                    Application.Current.Properties["invoice_id"] = id;
                    Application.Current.Properties["customer_acct"] = ((System.Data.DataRowView)cell.Item).Row["ACCT"].ToString();

                    string sql = "SELECT ID,ORDERNO,ACCT,NAME,cast(datein as date)   AS DATEIN,STATUS,LOCATION,GUID,STORE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7  FROM INVOICE " +
                                 "WHERE STORE = @Parameter1 and ID = @Parameter2 ";
                    dataCollectionEdit.LoadDataTableFromSQL(sql, Globals.StoreNo, id, "", "");
                    DataContext = dataCollectionEdit.dt;
                }
                else
                {
                    // Empty strings make Edit Ticket refuse until a row is selected again.
                    Application.Current.Properties["invoice_id"] = "";
                    Application.Current.Properties["customer_acct"] = "";
                    DataContext = null;
                }
            }
        }

        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
            }

            // After the toggle, the grid is resized with the same rule as OnWindowSizeChanged.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (Application.Current.MainWindow.Height - gridoffset > 100)
                    dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
        }

        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // Uses the focused element of the main window, the program's only open window.
            IInputElement x = FocusManager.GetFocusedElement((App.Current).Windows[0]);
            System.Windows.Input.Keyboard.Focus(x);
            // The length check keeps Substring from getting -1 on an empty box; a focused element
            // that is not a TextBox is ignored.
            if (x is TextBox && ((TextBox)x).Text.Length > 0)
            {
                ((TextBox)x).Text = ((TextBox)x).Text.Substring(0, ((TextBox)x).Text.Length - 1);
            }
        }

        private void Button_ClickSearch(object sender, RoutedEventArgs e)
        {
            SetSearchGrid();

        }

        private void Button_ClickClear(object sender, RoutedEventArgs e)
        {
            tbOrderNoSearch.Text = "";
            tbOrderNoSearch.Focus();
        }

        private void Button_ClickTagSearch(object sender, RoutedEventArgs e)
        {
            // Same guard as SetSearchGrid: nothing runs without a store number or tag text.
            if (Globals.StoreNo != null && tbTagSearch.Text.Length > 0)
            {
                string tag = tbTagSearch.Text;
                dataCollectionGrid = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
                string sql = "SELECT ID,ORDERNO,ACCT,NAME,cast(datein as date)   AS DATEIN,STATUS,LOCATION,GUID,STORE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7 FROM INVOICE " +
                             "WHERE STORE = @Parameter1 and (GARMARK like @Parameter2  OR GARMARK1 like @Parameter2 OR GARMARK2 like @Parameter2 OR GARMARK3 like @Parameter2 OR GARMARK4 like @Parameter2 OR GARMARK5 like @Parameter2 OR GARMARK6 like @Parameter2 OR GARMARK7 like @Parameter2) ORDER BY ORDERNO";

                // Wrapping the text in % makes LIKE match it anywhere in any of the eight GARMARK
                // columns, so tag 12 finds A123.
                dataCollectionGrid.LoadDataTableFromSQL(sql, Globals.StoreNo, "%" + tag + "%", "", "");
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;

                if (dataCollectionGrid.FoundRows())
                {
                    sql = "SELECT ID,ORDERNO,ACCT,NAME,cast(datein as date)   AS DATEIN,STATUS,LOCATION,GUID,STORE,GARMARK,GARMARK1,GARMARK2,GARMARK3,GARMARK4,GARMARK5,GARMARK6,GARMARK7  FROM INVOICE " +
                          "WHERE STORE = @Parameter1 and ID = @Parameter2 ";
                    dataCollectionEdit.LoadDataTableFromSQL(sql, Globals.StoreNo, Convert.ToString(dataCollectionGrid.GetColumnByName("ID")), "", "");
                    DataContext = dataCollectionEdit.dt;
                    Application.Current.Properties["invoice_id"] = dataCollectionEdit.GetColumnByName("ID");
                    Application.Current.Properties["customer_acct"] = dataCollectionEdit.GetColumnByName("ACCT");
                }
                else
                {
                    DataContext = null;
                }
            }
        }

        private void Button_ClickEditTicket(object sender, RoutedEventArgs e)
        {
            // A search with results or a grid selection must have set invoice_id first; a null or
            // empty value shows a message instead.
            if (Application.Current.Properties["invoice_id"] != null && Application.Current.Properties["invoice_id"].ToString() != "")
            {

                ViewModel.OnCardClick("Ticket");

            }
            else
            {
                Utility.ShowMessage("Select a Ticket First");
            }

        }

        private void Button_ClickTagClear(object sender, RoutedEventArgs e)
        {
            tbTagSearch.Text = "";
            tbTagSearch.Focus();
        }

        private void Button_ClickSaveTags(object sender, RoutedEventArgs e)
        {
            // Writes the edit collection; the grid collection is refreshed afterwards so the grid
            // shows the saved tags, but only once a search has created it.
            dataCollectionEdit.Save();
            if (dataCollectionGrid != null)
            {
                dataCollectionGrid.RefreshTable();
                // ItemsSource is set again after the refresh so the grid shows the refreshed
                // table's view.
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
            }
            tbOrderNoSearch.Focus();
        }

        private void Keyordersearch(object sender, KeyEventArgs e)
        {
            // Enter in the order box runs the order search; other keys pass through unchanged.
            if (e.Key == Key.Enter)
                Button_ClickSearch(sender, e);
        }
        private void KeyTagSearch(object sender, KeyEventArgs e)
        {
            // Enter in the tag box runs the tag search.
            if (e.Key == Key.Enter)
                Button_ClickTagSearch(sender, e);
        }

    }
}
