/*
 * Shows the upcharge records of the current store in a grid, with a form for one record and an
 * on-screen keyboard. The constructor shows a wait window and loads four tables: item and class
 * lookups for the combo boxes, the grid's list, and the codes already used. It then loads the form
 * record. Selecting a grid row reloads the single-row form table for that ID and rebinds
 * DataContext, and cbBold always mirrors whether ITEMDETAIL is "*". The filter combos narrow the
 * grid through a RowFilter on its DefaultView. Saving, adding or deleting refreshes the code list
 * and rebuilds the grid, so that newly used codes are seen.
 */
using System.Windows.Controls;
using System.Windows;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;
using Wpf.Ui.Gallery.ViewModels.Windows;
using Wpf.Ui.Gallery;
using System;
using System.Windows.Media.TextFormatting;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Data;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using System.Xml.Linq;
using System.Drawing;
using System.Windows.Controls.Primitives;
using Point = System.Windows.Point;

namespace Wpf.Ui.Gallery.Views.Pages
{
    /// <summary>
    /// Interaction logic for UpchargePage.xaml
    /// </summary>
    public partial class UpchargePage : Page, Wpf.Ui.Controls.INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }
        /// <summary>
        /// Single-row table behind the form, selected by store and by the ID held in Parameter2.
        /// </summary>
        TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Grid list of every upcharge in the store. Rebuilt by SetSearchGrid, which also drops any
        /// row filter set before.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionGrid;
        TableDataAccessSQLServerPage dataCollectionItems;
        /// <summary>
        /// The CODE values already used in the store; Button_Click_Assign checks new codes against
        /// it.
        /// </summary>
        TableDataAccessSQLServerPage dataCollectionCodes;
        TableDataAccessSQLServerPage dataCollectionClass;
        Utility utility;

        /// <summary>
        /// Pixels subtracted from the main window height to size dgGrid; 130 more are taken while
        /// the keyboard is shown.
        /// </summary>
        int gridoffset = 520;

        public UpchargePage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "UpchargePage";
            Background = Globals.PageBackgroundBrush;
            InitializeComponent();
            // The wait window is shown and HandlerWait lets it paint before the SQL loads below
            // block the UI thread.
            PleaseWait pleaseWait = new PleaseWait();
            pleaseWait.Owner = null;
            pleaseWait.StatusTextBlock.Text = "Loading ...";
            pleaseWait.Show();
            HandlerWait();
            Background = Globals.PageBackgroundBrush;
            SizeChanged += OnWindowSizeChanged;
            ViewModel = viewModel;

            // Same sizing rule as OnWindowSizeChanged: the height is applied only if it would
            // exceed 100, otherwise dgGrid keeps its height.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if ((Application.Current.MainWindow.Height - gridoffset) > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }



            dataCollectionItems = new TableDataAccessSQLServerPage("DCITEM", "ID", this);
            string sqlqry = "select ID,CODE,CLASS + '-' + ITEM +' (' +CODE + ')'  AS DESCRIPTION,STORENO from DCITEM where storeno = @Parameter1 order by CLASS,ITEM";
            dataCollectionItems.LoadDataTableFromSQL(sqlqry, Globals.StoreNo);
            // The edit combo and the filter combo share one DataView, so they always list the same
            // rows.
            ITEMCODELOOKUP.ItemsSource = dataCollectionItems.dt.DefaultView;
            ITEMCODELOOKUPFILTER.ItemsSource = dataCollectionItems.dt.DefaultView;

            dataCollectionClass = new TableDataAccessSQLServerPage("CLASS", "ID", this);
            sqlqry = "select ID,CODE,CLASS +' (' +CODE + ')'  AS DESCRIPTION,STORE from CLASS where store = @Parameter1 order by CLASS";
            dataCollectionClass.LoadDataTableFromSQL(sqlqry, Globals.StoreNo);
            ITEMCLASSLOOKUP.ItemsSource = dataCollectionClass.dt.DefaultView;
            ITEMCLASSLOOKUPFILTER.ItemsSource = dataCollectionClass.dt.DefaultView;

            // Order matters: OpenFormData reads the grid table, so SetSearchGrid must run first.
            SetSearchGrid();
            OpenFormData();
            pleaseWait.Close();
        }
        public void SetSearchGrid()
        {
            // With no store number, no grid table is created; OpenFormData checks the same
            // condition, so it never reads the missing table.
            if (Globals.StoreNo != null)
            {
                //Grids
                // search
                dataCollectionGrid = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
                string sqlqry = "SELECT ID,CODE,CLASS,ITEMCODE,STORENO,ITEM,AMT FROM UPCHARGE WHERE STORENO = @Parameter1  ORDER BY ITEM";
                dataCollectionGrid.LoadDataTableFromSQL(sqlqry, Globals.StoreNo);
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
            }
        }

        public void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                // Setting Text moves the caret to the start, so it is put back at the end. The
                // nested TextChanged sees text already in upper case and makes no further change.
                textBox.Text = textBox.Text.ToUpper();

                textBox.CaretIndex = textBox.Text.Length;
            }
        }

        public void OpenFormData()
        {
            if (Globals.StoreNo != null)
            {
                dataCollectionCodes = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
                string sqlqry = "SELECT ID,CODE,CLASS,STORENO FROM UPCHARGE WHERE STORENO = @Parameter1  ORDER BY CODE";
                dataCollectionCodes.LoadDataTableFromSQL(sqlqry, Globals.StoreNo);
                // form

                dataCollection = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
                // The first form record is taken from the grid table's key value, so the form
                // opens on a row of the grid list.
                dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");
                sqlqry = "SELECT TOP 1 ID,CODE,CLASS,ITEMCODE,STORENO,ITEM,AMT,TAX,BLANKFIELD,IMAGE,LEVEL1,LEVEL2,LEVEL3,GUID,ITEMDETAIL,SIZE,COLOR FROM UPCHARGE " +
                                " WHERE STORENO = @Parameter1 AND ID = @Parameter2 ";
                dataCollection.LoadDataTableFromSQL(sqlqry, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue);
                DataContext = dataCollection.dt;
                // ITEMDETAIL "*" is shown as a checked bold box; any other value leaves it
                // unchecked.
                if (dataCollection.GetColumnByName("ITEMDETAIL") == "*") cbBold.IsChecked = true; else cbBold.IsChecked = false;
            }
        
        }

        internal static void HandlerWait()
        {
            // The nested frame runs until work queued at Background priority executes, so
            // rendering and other higher-priority work is processed first.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        #region EVENTS

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: main window height 800 with the keyboard shown gives 800 - 650 = 150, so
            // the grid is 150 high. With the keyboard hidden it is 800 - 520 = 280. Below 621
            // (shown) or 621 (hidden) the grid keeps its height.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if ((Application.Current.MainWindow.Height - gridoffset) > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }
            // Adjust the positions or sizes of UI elements as needed
        }


        private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
        {
            // The key's text is appended to the focused box, the one the Del key works on.
            IInputElement controlfocus = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
            // Focus is handed back to the text box the key acts on, as if the on-screen key had
            // taken it.
            Keyboard.Focus(controlfocus);
            // The "Space" key inserts a blank; every other key inserts its caption as shown.
            if (sender is Border border && border.Child is TextBlock key && controlfocus is TextBox textBox)
                textBox.Text = textBox.Text + (key.Text == "Space" ? " " : key.Text);
        }

        #endregion

        #region BUTTONS

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            //Close
            if (dataCollection.CheckForChanges())
            {
                dataCollection.Save();
                Utility.ShowMessage("Changes Updated and Saved");
                ViewModel.OnCardClick("Dashboard");
            }
            else
            {
                ViewModel.OnCardClick("Dashboard");
            }
        }

        private void dgStaffSearch_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
            {
                // Only the first selected cell counts. Column 0 of the row is ID, the first field
                // in the grid query.
                DataGridCellInfo cellInfo = dgGrid.SelectedCells[0];
                if (cellInfo.IsValid)
                {
                    dataCollection.Parameter2 = ((DataRowView)cellInfo.Item).Row.ItemArray[0].ToString();
                    // RefreshTable reloads the form table, whose query matches ID against the new
                    // Parameter2; DataContext and the bold box are then reset for the new row.
                    dataCollection.RefreshTable();
                    DataContext = dataCollection.dt;
                    if (dataCollection.GetColumnByName("ITEMDETAIL") == "*") cbBold.IsChecked = true; else cbBold.IsChecked = false;
                }
            }

        }

        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            // Toggles the keyboard; the check below then sizes the grid under the over-100 rule.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                KeyboardGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                KeyboardGrid.Visibility = Visibility.Visible;
            }

            // Example: main window height 900 gives 900 - 650 = 250 with the keyboard shown and
            // 900 - 520 = 380 with it hidden.
            if (KeyboardGrid.Visibility == Visibility.Visible)
            {
                if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if ((Application.Current.MainWindow.Height - gridoffset) > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
            }

        }


        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            
            if (dataCollection.Save())
            {
                // The codes table is refreshed so the next Assign sees the code just saved, and
                // the grid is rebuilt to show the change.
                dataCollectionCodes.RefreshTable();
                SetSearchGrid();
                Utility.ShowMessage("Changes Saved"); 
            }
            else
            {
                Utility.ShowAlert("Error: Changes Not Saved");
            }
        }

        private void Button_Click_Delete(object sender, RoutedEventArgs e)
        {
            // The code list and grid are reloaded after the delete so the removed code can be
            // given out again.
            dataCollection.DeleteRow();
            dataCollectionCodes.RefreshTable();
            SetSearchGrid();
        }
        private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
        {     
                IInputElement controlfocus = FocusManager.GetFocusedElement(Application.Current.Windows[0]);
                Keyboard.Focus(controlfocus);
                var textBox = controlfocus as TextBox;
                // An empty box is left as it is; otherwise the last character is removed, wherever
                // the caret sits.
                if (textBox != null && textBox.Text.Length > 0)
                {
                    textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
                }         
        }
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            // The new row is bound and the bold box synced before a free code is filled in; focus
            // then goes to the CLASS field.
            dataCollection.AddNewRecordGrid();
            DataContext = dataCollection.dt;

            if (dataCollection.GetColumnByName("ITEMDETAIL") == "*") cbBold.IsChecked = true; else cbBold.IsChecked = false;

            Button_Click_Assign(sender, e);
            CLASS.Focus();

        }

        private void Button_Click_Assign(object sender, RoutedEventArgs e)
        {
            // Candidates are tried in list order, and the first one that no row of the codes table
            // holds, ignoring case, is written to CODE. Example: if 1, 2 and A are used, 3 is
            // assigned. If every candidate is used, CODE is left unchanged.
            string codelist = "1,2,3,4,5,6,7,8,9,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z,AA,BB,CC,DD,EE,FF,GG,HH,II,JJ,KK,LL,MM,NN,OO,PP,QQ,RR,SS,TT,UU,VV,WW,XX,ZZ,ZZ,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30,31,32,33,44,55,66,77,88,99";
            string[] words = codelist.Split(',');
            bool exists = false;
            foreach (string word in words)
            {
                exists = false;
                // The inner loop checks every row without stopping early; only whether any row
                // matched affects the result.
                for (int i = 0; i < dataCollectionCodes.dt.Rows.Count; i++)
                {
                    if (dataCollectionCodes.dt.Rows[i]["CODE"].ToString().ToLower() == word.ToLower()) exists = true;
                }
                if (!exists)
                {
                    dataCollection.SetColumnByName("CODE", word);
                    break;
                }
            }
        }

        private void ClickBold(object sender, RoutedEventArgs e)
        {
            // Toggles ITEMDETAIL between "*" and "", the two values the bold box is synced from.
            if (dataCollection.GetColumnByName("ITEMDETAIL") == "*") dataCollection.SetColumnByName("ITEMDETAIL", "");
            else dataCollection.SetColumnByName("ITEMDETAIL", "*");
        }

        private void cbitemcode(object sender, SelectionChangedEventArgs e)
        {
            // Before the form table exists, selections made while the combos load are ignored.
            if (dataCollection != null)
            {
                    string text = dataCollection.GetColumnByName("ITEMCODE");
                    // The check is a substring test on the whole ITEMCODE text, and values are
                    // appended with no separator. Example: "12" is counted as present in "A12B".
                    if (!text.Contains(ITEMCODELOOKUP.SelectedValue.ToString()))
                    {
                        text = text + ITEMCODELOOKUP.SelectedValue.ToString();
                        dataCollection.SetColumnByName("ITEMCODE", text);
                    }
                    else
                    {
                        Utility.ShowMessage("That Item Code is already in the List of Items showing this Upcharge!");
                    }
            }
        }
        private void cbitemclass(object sender, SelectionChangedEventArgs e)
        {
            // Works like cbitemcode, but on the CLASS column, using the class lookup's selected
            // value.
            string text = dataCollection.GetColumnByName("CLASS");
            if (!text.Contains(ITEMCLASSLOOKUP.SelectedValue.ToString()))
            {
                text = text + ITEMCLASSLOOKUP.SelectedValue.ToString();
                dataCollection.SetColumnByName("CLASS", text);
            }
            else
            {
                Utility.ShowMessage("That Class Code is already in the List of Classes showing this Upcharge!");
            }
        }
        private void cbitemclassfilter(object sender, SelectionChangedEventArgs e)
        {

            string itemcodetext = "";
            string itemclasstext = "";


            // A filter combo with nothing selected counts as an empty filter.
            if (ITEMCODELOOKUPFILTER.SelectedValue == null) { itemcodetext = ""; }
            else { itemcodetext = ITEMCODELOOKUPFILTER.SelectedValue.ToString(); }

            if (ITEMCLASSLOOKUPFILTER.SelectedValue == null) { itemclasstext = ""; }
            else { itemclasstext = ITEMCLASSLOOKUPFILTER.SelectedValue.ToString(); }


            // Code only: rows whose ITEMCODE holds the code, or is empty. Class only: rows whose
            // CLASS holds the class. Both: the class test AND the code test. Neither: all rows.
            // Example: class "05" and no code gives "CLASS LIKE '%05%'".
            if (itemclasstext == "" && itemcodetext != "")
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "ITEMCODE LIKE '%" + itemcodetext + "%' OR ITEMCODE = ''";
            }
            else if (itemclasstext != "" && itemcodetext == "")
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "CLASS LIKE '%" + itemclasstext + "%'";
            }
            else if (itemclasstext != "" && itemcodetext != "")
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "CLASS LIKE '%" + itemclasstext + "%' AND (ITEMCODE LIKE '%" + itemcodetext + "%' OR ITEMCODE = '')";
            }
            else
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "";
            }
            // The view is assigned again so the grid shows the new filter.
            dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
        }
        /// <summary>
        /// Same logic as cbitemclassfilter, so either filter combo gives the same result from the
        /// pair of selections.
        /// </summary>
        private void cbitemcodefilter(object sender, SelectionChangedEventArgs e)
        {
            string itemcodetext = "";
            string itemclasstext = "";


            if (ITEMCODELOOKUPFILTER.SelectedValue == null){ itemcodetext = "";}
            else{ itemcodetext = ITEMCODELOOKUPFILTER.SelectedValue.ToString(); }

            if (ITEMCLASSLOOKUPFILTER.SelectedValue == null){ itemclasstext = "";}
            else { itemclasstext = ITEMCLASSLOOKUPFILTER.SelectedValue.ToString(); }


            if (itemclasstext == "" && itemcodetext != "")
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "ITEMCODE LIKE '%" + itemcodetext + "%' OR ITEMCODE = ''";
            }
            else if (itemclasstext != "" && itemcodetext == "")
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "CLASS LIKE '%" + itemclasstext + "%'";
            }
            else if (itemclasstext != "" && itemcodetext != "")
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "CLASS LIKE '%" + itemclasstext + "%' AND (ITEMCODE LIKE '%" + itemcodetext + "%' OR ITEMCODE = '')";
            }
            else
            {
                dataCollectionGrid.dt.DefaultView.RowFilter = "";
            }
            dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
        }

        private void Button_Click_ClearFilter(object sender, RoutedEventArgs e)
        {
            // Setting both filter selections to "" leaves no item chosen. The row filter is also
            // cleared directly, so the grid shows every row.
            ITEMCLASSLOOKUPFILTER.SelectedValue = "";
            ITEMCODELOOKUPFILTER.SelectedValue = "";
            dataCollectionGrid.dt.DefaultView.RowFilter = "";
            dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
        }
        #endregion
    }
}
