/*
 * Code-behind for a touch-oriented page that lists a store's coupons in a grid and edits one
 * coupon in a form bound to a single-row table. Three table accessors share the work: one fills
 * the class lookup, one fills the search grid, and one holds the record under edit. Grid
 * selection, Add, Save and Delete all work on that record accessor and then rebind the page's
 * DataContext or reload the grid. An on-screen keyboard writes into whichever TextBox has focus,
 * and showing or hiding it changes the grid's height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Controls;
using TextBox = System.Windows.Controls.TextBox;


namespace Wpf.Ui.Gallery.Views.Pages;

public partial class CouponPage: INavigableView<DashboardViewModel>
{
    /// <summary>
    /// dataCollection holds the coupon shown in the form, dataCollectionGrid holds every coupon row
    /// for the store, and dataCollectionClass holds the class codes offered in the lookup.
    /// </summary>
    private TableDataAccessSQLServerPage dataCollection, dataCollectionGrid, dataCollectionClass;

    private Utility utility;

    public DashboardViewModel ViewModel { get; }

    /// <summary>
    /// Pixels taken from the main window height to size the grid, with 130 more taken while the
    /// keyboard shows; a 900-high window gives a 550-high grid, or 420 with the keyboard.
    /// </summary>
    private int gridoffset = 350;

    public CouponPage(DashboardViewModel viewModel)
    {
        // Shared global that records which page is current.
        Globals.currentwindow = "CouponPage";
        this.Background = Globals.PageBackgroundBrush;
        InitializeComponent();
        this.Background = Globals.PageBackgroundBrush;
        this.SizeChanged += OnWindowSizeChanged;
        ViewModel = viewModel;
        if (this.KeyboardGrid.Visibility == Visibility.Visible)
        {
            // A height is applied only if at least 100 would remain; otherwise the grid keeps the
            // height from its markup.
            if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100) this.dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        else
        {
            if (Application.Current.MainWindow.Height - gridoffset > 100) this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
        }
        // The class lookup is loaded before the grid and form so the combo box has its items when
        // the first record binds.
        dataCollectionClass = new TableDataAccessSQLServerPage("CLASS", "ID", this);
        string SQL1 = "select ID,CODE,CLASS +' (' + CODE + ')'  AS DESCRIPTION,STORE from CLASS where store = @Parameter1 order by CLASS";
        dataCollectionClass.LoadDataTableFromSQL(SQL1, Globals.StoreNo);
        this.ITEMCLASSLOOKUP.ItemsSource = dataCollectionClass.dt.DefaultView;
        SetSearchGrid();
        // Must follow SetSearchGrid, because OpenFormData reads its key from dataCollectionGrid.
        OpenFormData();
    }

    public void SetSearchGrid()
    {
        // When StoreNo is null, nothing is loaded and dataCollectionGrid stays unassigned.
        if (Globals.StoreNo != null)
        {
            dataCollectionGrid = new TableDataAccessSQLServerPage("COUPON", "ID", this);

            string SQL1 = "SELECT ID,COUPON,COUPONPERCENT,COUPONAMT,MAX,STORENO,CCLASS FROM COUPON WHERE STORENO = @Parameter1  ORDER BY COUPON";

            dataCollectionGrid.LoadDataTableFromSQL(SQL1, Globals.StoreNo);

            dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
        }

    }
    public void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        TextBox textBox = sender as TextBox;
        if (textBox != null)
        {
            // Assigning Text moves the caret to the start, so it is put back at the end to let
            // typing continue.
            textBox.Text = textBox.Text.ToUpper();
            textBox.CaretIndex = textBox.Text.Length;
        }

    }

    public void OpenFormData()
    {
        if (Globals.StoreNo != null)
        {
            dataCollection = new TableDataAccessSQLServerPage("COUPON", "ID", this);

            // The record's key is taken from the grid table, so the form opens on the grid's
            // current row.
            dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");

            string SQL1 = "SELECT TOP 1 ID,COUPON,COUPONPERCENT,COUPONAMT,MAX,STORENO,CCLASS,GUID,IMAGE FROM COUPON  WHERE STORENO = @Parameter1 AND ID = @Parameter2 ";

            dataCollection.LoadDataTableFromSQL(SQL1, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue);

            // The form binds to the whole DataTable, and the single row it holds supplies the
            // field values.
            this.DataContext = dataCollection.dt;
        }

    }


    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (this.KeyboardGrid.Visibility == Visibility.Visible)
        {
            if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100) this.dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        else
        {
            if (Application.Current.MainWindow.Height - gridoffset > 100) this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
        }

    }
    #region Button Editing
   

    private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
    {
        // The key's text is appended to the focused box, the one the Del key works on.
        IInputElement selectedControl = FocusManager.GetFocusedElement(System.Windows.Application.Current.Windows[0]);
        // Focus is given back to the box so that it is not lost when the key border is clicked.
        Keyboard.Focus(selectedControl);
        if (sender is Border border && border.Child is System.Windows.Controls.TextBlock key && selectedControl is TextBox textBox)
        {
            // The key labelled "Space" inserts a blank, and any other key inserts its own caption.
            textBox.Text = textBox.Text + (key.Text == "Space" ? " " : key.Text);
        }
    }

    private void Button_Click_Cancel(object sender, RoutedEventArgs e)
    {
        ViewModel.OnCardClick("Dashboard");
    }
    private void Button_Click_Close(object sender, RoutedEventArgs e)
    {
        // Pending edits are saved before leaving, while Cancel leaves without saving.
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

    #endregion

    #region DataGrid section

    private void dgStaffSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
        {
            DataGridCellInfo x = dgGrid.SelectedCells[0];
            if (x.IsValid)
            {

                // ItemArray[0] is the ID column, because ID comes first in the grid query.
                dataCollection.Parameter2 = ((System.Data.DataRowView)x.Item).Row.ItemArray[0].ToString();
                // The record is reloaded by the new ID, and the DataContext is set again so the
                // form shows it.
                dataCollection.RefreshTable();
                this.DataContext = dataCollection.dt;
            }
        }
    }
    #endregion

    private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
    {

        if (this.KeyboardGrid.Visibility == Visibility.Visible)
        {
            // Hidden keeps the keyboard's layout space, unlike Collapsed.
            this.KeyboardGrid.Visibility = Visibility.Hidden;
            if (Application.Current.MainWindow.Height - gridoffset >= 0) this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
        }
        else
        {
            this.KeyboardGrid.Visibility = Visibility.Visible;
            if (Application.Current.MainWindow.Height - (gridoffset + 130) >= 0) this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        // A second pass applies the same 100-pixel minimum as the resize handler after the looser
        // check above.
        if (this.KeyboardGrid.Visibility == Visibility.Visible)
        {
            if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100) this.dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        else
        {
            if (Application.Current.MainWindow.Height - gridoffset > 100) this.dgGrid.Height = System.Windows.Application.Current.MainWindow.Height - gridoffset;
        }
    }

    private void Button_Click_Save(object sender, RoutedEventArgs e)
    {
        if (dataCollection.Save())
        {
            // The lookup and grid are reloaded so the list shows the saved values.
            dataCollectionClass.RefreshTable();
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
        // Deletes the record currently in the form, then reloads the lookup and grid in the same
        // order as Save.
        dataCollection.DeleteRow();
        dataCollectionClass.RefreshTable();
        SetSearchGrid();
    }
    private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
    {
        // The focused control is read from the main window.
        IInputElement selectedControl = FocusManager.GetFocusedElement(System.Windows.Application.Current.Windows[0]);
        Keyboard.Focus(selectedControl);
        if (selectedControl is TextBox textBox && textBox.Text.Length > 0)
        {
            // Removes the last character; an empty box is left unchanged.
            textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
        }
    }
    private void Button_Click_Add(object sender, RoutedEventArgs e)
    {

        dataCollection.AddNewRecordGrid();

        this.DataContext = dataCollection.dt;

        // Focus goes to the coupon code box so the keyboard types into it first.
        this.COUPON.Focus();

    }

    private void Button_Click_select_image(object sender, RoutedEventArgs e)
    {

        var openFileDialog = new System.Windows.Forms.OpenFileDialog();
        openFileDialog.InitialDirectory = @"C:\Follow2\Images";
        openFileDialog.Filter = "Images (*.bmp)|*.bmp";

        System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
        if (result == System.Windows.Forms.DialogResult.OK)
        {
            // SafeFileName holds only the file name without its folder, and that name is what the
            // IMAGE column stores.
            string filePath = openFileDialog.SafeFileName;

            dataCollection.SetColumnByName("IMAGE", filePath);
        }
    }

    private void cbitemclass(object sender, SelectionChangedEventArgs e)
    {
        string s = "";
        s = dataCollection.GetColumnByName("CCLASS");
        // CCLASS is one string of class codes joined with no separator; CCLASS "A1" with "B2"
        // selected becomes "A1B2". The check is a substring search, so a code inside the string
        // counts as present.
        if(!s.Contains(this.ITEMCLASSLOOKUP.SelectedValue.ToString()))
        {
            s = s + this.ITEMCLASSLOOKUP.SelectedValue.ToString();
            dataCollection.SetColumnByName("CCLASS", s);
        }
        else
        {
            Utility.ShowMessage("That Class Code is already in the List of Classes showing this Upcharge!");
        }
    }


}
