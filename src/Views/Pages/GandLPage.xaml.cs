/*
 * Edits GANDL rows for the current store. A search grid lists every row for the store, and a form
 * is bound to one record. The constructor loads the HOTELRTE routes into the ROUTE combo box,
 * fills the grid, then opens the form record using an ID read from the grid's loader, so
 * SetSearchGrid must run before OpenFormData. Selecting a grid row swaps the form record, and Save
 * and Delete act on the form record and then reload the grid. An on-screen keyboard panel types
 * into whichever TextBox has focus, and the grid's height follows the main window, shrinking by a
 * further 130 while that panel is visible.
 */
namespace Wpf.Ui.Gallery.Views.Pages
{
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Wpf.Ui.Appearance;
    using Wpf.Ui.Controls;
    using Wpf.Ui.Gallery.ViewModels.Pages;
    using Wpf.Ui.Markup;
    using Application = System.Windows.Application;
    using DataGrid = System.Windows.Controls.DataGrid;
    using KeyEventArgs = System.Windows.Input.KeyEventArgs;

    /// <summary>
    /// GandLPage.xaml 的交互逻辑
    /// </summary>
    public partial class GandLPage : Page, INavigableView<DashboardViewModel>
    {
        /// <summary>
        /// Holds the single record shown in the form. DataContext is its dt, and Save, DeleteRow
        /// and AddNewRecordGrid all act on it.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollection;
        /// <summary>
        /// Backs the search grid and is replaced with a new instance on each SetSearchGrid call.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollectionGrid;
        /// <summary>
        /// Supplies the ROUTE combo box items.
        /// </summary>
        private TableDataAccessSQLServerPage dataCollectionRoute;
        private Utility utility;

        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// Space kept for the rest of the page when sizing dgGrid. With a main window 800 high, the
        /// grid gets 800 - 350 = 450, or 800 - 480 = 320 while the keyboard panel is visible.
        /// </summary>
        private int gridoffset = 350;
        public GandLPage(DashboardViewModel viewModel)
        {
            Globals.currentwindow = "GandLPage";
            this.Background = Globals.PageBackgroundBrush;
            InitializeComponent();

            // The block below repeats OnWindowSizeChanged's sizing so the grid starts with a
            // height taken from the current main window.
            SizeChanged += OnWindowSizeChanged;

            ViewModel = viewModel;

            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if (System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130) > 100.0)
                    dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (System.Windows.Application.Current.MainWindow.Height - gridoffset > 100.0)
                    dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
            }

            // Loaded first so ROUTE already has items when OpenFormData sets its SelectedValue.
            dataCollectionRoute = new TableDataAccessSQLServerPage("HOTELRTE", "ID", this);
            string query = "select ID,ROUTE,NAME AS DESCRIPTION,STORENO from HOTELRTE where storeno = @Parameter1 order by ROUTE";
            dataCollectionRoute.LoadDataTableFromSQL(query, Globals.StoreNo);
            ROUTE.ItemsSource = dataCollectionRoute.dt.DefaultView;

            // Must precede OpenFormData, which reads the ID to open from dataCollectionGrid.
            SetSearchGrid();

            OpenFormData();
        }

        /// <summary>
        /// When StoreNo is null nothing is loaded, and the grid keeps whatever source it had.
        /// </summary>
        public void SetSearchGrid()
        {
            if (Globals.StoreNo != null)
            {
                dataCollectionGrid = new TableDataAccessSQLServerPage("GANDL", "ID", this);
                string query = "SELECT ID,GANDL,DESCRIPTION,ROUTE,GUID,STORE FROM GANDL WHERE STORE = @Parameter1  ORDER BY GANDL";
                dataCollectionGrid.LoadDataTableFromSQL(query, Globals.StoreNo);
                dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
            }
        }

        public void OpenFormData()
        {
            if (Globals.StoreNo != null)
            {
                dataCollection = new TableDataAccessSQLServerPage("GANDL", "ID", this);
                // The ID comes from the grid's loader, which ties the query's @Parameter2 to one
                // of the grid's rows.
                dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");
                string query = $"SELECT TOP 1 ID,GANDL,DESCRIPTION,ROUTE,GUID,STORE FROM GANDL WHERE STORE = @Parameter1 AND ID = @Parameter2";
                dataCollection.LoadDataTableFromSQL(query);
                this.DataContext = dataCollection.dt;
                // The combo box is set from the record's ROUTE so it shows the stored route.
                ROUTE.SelectedValue = dataCollection.GetColumnByName("ROUTE");
            }
        }

        /// <summary>
        /// For example, with the main window 500 high and the keyboard shown, 500 - 480 = 20 is not
        /// above 100, so dgGrid keeps its current height.
        /// </summary>
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if (System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130) > 100.0)
                    dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (System.Windows.Application.Current.MainWindow.Height - gridoffset > 100.0)
                    dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
            }
        }

        /// <summary>
        /// Handler for a key Border of the on-screen keyboard. Focus is read from Windows[0] and
        /// then set again, so the text box stays focused after the Border is clicked.
        /// </summary>
        private void assignbuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The key's Tag is appended to the focused box, the one the Del key works on.
            System.Windows.IInputElement focused_element = System.Windows.Input.FocusManager.GetFocusedElement(System.Windows.Application.Current.Windows[0]);
            System.Windows.Input.Keyboard.Focus(focused_element);
            // Nothing is typed if the focused element is not a TextBox.
            if (sender is System.Windows.Controls.Border border && focused_element is System.Windows.Controls.TextBox tb)
                tb.Text = tb.Text + border.Tag.ToString();
        }

        /// <summary>
        /// Returns to the dashboard without saving.
        /// </summary>
        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.OnCardClick("Dashboard");
        }

        private void Button_Click_Close(object sender, RoutedEventArgs e)
        {
            // Saves only when CheckForChanges reports edits, and navigates to the dashboard in
            // both cases.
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

        private void dgGridSearch_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // An empty grid or a cleared selection, as after a reload, is ignored.
            if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
            {
                System.Windows.Controls.DataGridCellInfo dataitem = dgGrid.SelectedCells[0];
                if (dataitem.IsValid)
                {
                    // Indexes 0 and 3 are ID and ROUTE by the column order of SetSearchGrid's
                    // SELECT, so reordering that query changes what these read.
                    dataCollection.Parameter2 = ((System.Data.DataRowView)(object)dataitem.Item).Row.ItemArray[0].ToString();
                    // Re-runs the form query with the new ID. DataContext is set again so the
                    // bindings pick up the table.
                    dataCollection.RefreshTable();
                    this.DataContext = dataCollection.dt;
                    ROUTE.SelectedValue = ((System.Data.DataRowView)(object)dataitem.Item).Row.ItemArray[3];
                }
            }
        }

        /// <summary>
        /// Shows or hides the keyboard panel, then resizes the grid to match.
        /// </summary>
        private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
        {
            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                KeyboardGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                KeyboardGrid.Visibility = System.Windows.Visibility.Visible;
            }
            // The height is set only within the 100 limit, so a small window keeps its earlier
            // height.
            if (KeyboardGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if (System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130) > 100.0)
                    dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130);
            }
            else
            {
                if (System.Windows.Application.Current.MainWindow.Height - gridoffset > 100.0)
                    dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
            }

        }

        private void Button_Click_Save(object sender, RoutedEventArgs e)
        {
            // Covers a record whose ROUTE is still empty while the combo box shows a route, for
            // instance after Add with no new selection, so Change_Route never wrote it.
            if (ROUTE.SelectedValue != null && dataCollection.GetColumnByName("ROUTE") == "")
            {
                dataCollection.SetColumnByName("ROUTE", ROUTE.SelectedValue.ToString());
            }

            if (dataCollection.Save())
            {
                // On success the grid is reloaded, and SetSearchGrid then queries again through a
                // new loader so saved edits appear.
                dataCollectionGrid.RefreshTable();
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
            // Removes the form's current record, then reloads the grid so the row disappears from
            // the list.
            dataCollection.DeleteRow();
            dataCollectionGrid.RefreshTable();
            SetSearchGrid();
        }

        /// <summary>
        /// Backspace key of the on-screen keyboard. An empty box or a focused element that is not a
        /// TextBox is left unchanged.
        /// </summary>
        private void deletebuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.IInputElement focused_element = System.Windows.Input.FocusManager.GetFocusedElement(System.Windows.Application.Current.Windows[0]);

            System.Windows.Input.Keyboard.Focus(focused_element);

            System.Windows.Controls.TextBox tb = focused_element as System.Windows.Controls.TextBox;

            if (tb != null && tb.Text.Length > 0)
            {
                tb.Text = tb.Text.Substring(0, tb.Text.Length - 1);
            }
        }

        /// <summary>
        /// Focus goes to GANDL so on-screen keys, which type into the focused box, fill the new
        /// record.
        /// </summary>
        private void Button_Click_Add(object sender, RoutedEventArgs e)
        {
            dataCollection.AddNewRecordGrid();
            this.DataContext = dataCollection.dt;
            GANDL.Focus();
        }

        /// <summary>
        /// Also fires when code sets ROUTE.SelectedValue, so those assignments write the same value
        /// back into the record.
        /// </summary>
        private void Change_Route(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cmb = sender as System.Windows.Controls.ComboBox;
            if (cmb.SelectedValue != null)
            {
                dataCollection.SetColumnByName("ROUTE", cmb.SelectedValue.ToString());
            }
        }

    }
}
