/*
 * Shows a store's customer issues in a grid and edits the selected issue in a form bound to a
 * separate one-row table. The grid is filtered to one account when Globals.issueacct held a value
 * before the page was built. The constructor reads and clears that account, loads the grid, then
 * loads the form from the grid's current ID, and selecting a row repeats that last step. Save
 * writes the form record, reloads the grid and may email the manager. An on-screen keyboard can be
 * shown, which shrinks the grid by 130 pixels. Neither load runs unless Globals.StoreNo is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;

using Application = System.Windows.Application;

namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// Interaction logic for IssuesPage.xaml
/// </summary>
public partial class IssuesPage : Page, INavigableView<DashboardViewModel>, System.Windows.Markup.IComponentConnector
{
    /// <summary>
    /// Holds the single issue record the form is bound to and that Save, Delete and Add act on.
    /// </summary>
    TableDataAccessSQLServerPage dataCollection;
    /// <summary>
    /// Holds the issue list shown in dgGrid. OpenFormData reads its current row's ID, so
    /// SetSearchGrid must run first.
    /// </summary>
    TableDataAccessSQLServerPage dataCollectionGrid;
    TableDataAccessSQLServerPage dataCollectionItems;
    TableDataAccessSQLServerPage dataCollectionCodes;
    TableDataAccessSQLServerPage dataCollectionClass;
    Utility utility;
    /// <summary>
    /// ID of the issue shown in the form, set from the grid's current row or from the clicked row.
    /// </summary>
    string strID;
    string tempacct = "";
    /// <summary>
    /// Pixels of window height kept for everything except the grid. A visible keyboard takes
    /// another 130.
    /// </summary>
    int gridoffset = 520;
    public DashboardViewModel ViewModel
    {
        get;
    }
 
    public IssuesPage(DashboardViewModel viewModel)
    {
         
        Background = Globals.PageBackgroundBrush;
     
        Globals.currentwindow = "UpchargePage";
        InitializeComponent();
        SizeChanged += OnWindowSizeChanged;
        ViewModel = viewModel;
        // Example: a window 800 high gives a grid of 800-650=150 with the keyboard shown and
        // 800-520=280 without it. Below 100 the XAML height is kept.
        if (KeyboardGrid.Visibility == Visibility.Visible)
        {
            if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100)
                dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        else
        {


            if ((Application.Current.MainWindow.Height - gridoffset) > 100)
                dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
        }
        // With no account the grid lists every issue in the store, and Add is disabled because a
        // new issue would have no account.
        if (Globals.issueacct == "" || Globals.issueacct == null)
        {
            tempacct = "";
            AddButton.IsEnabled = false;
        }
        else
        {
            tempacct = Globals.issueacct;
            
            AddButton.IsEnabled = true;
        }
        // Cleared after reading, so a later visit that sets no account starts unfiltered.
        Globals.issueacct = "";
        // The customer's account is taken first, so the grid opens on that customer's issues.
        SetSearchGrid();
        OpenFormData();
    }


    public void SetSearchGrid()
    {

        if (Globals.StoreNo != null)
        {
            dataCollectionGrid = new TableDataAccessSQLServerPage("UPCHARGE", "ID", this);
            string sqlquery;
            // Single quotes in the account are doubled so the value stays inside the SQL string
            // literal.
            if (tempacct != "")
                sqlquery = "SELECT ID,STORENO,ACCT,cast(ISSUEDATE AS VARCHAR) AS ISSUEDATE,ISSUE,RESOLUTION,GUID FROM ISSUES WHERE STORENO = " + Globals.StoreNo + " and acct = '"+ tempacct.Replace("'", "''") +"'  ORDER BY ISSUEDATE DESC";
            else sqlquery = "SELECT ID,STORENO,ACCT,cast(ISSUEDATE AS VARCHAR) AS ISSUEDATE,ISSUE,RESOLUTION,GUID FROM ISSUES WHERE STORENO = " + Globals.StoreNo + "  ORDER BY ISSUEDATE DESC";

            dataCollectionGrid.LoadDataTableFromSQL(
                     sqlquery, Globals.StoreNo, "", "", ""
            );
            // The DataTable's DefaultView is bound, so the grid shows the rows as loaded, newest
            // first.
            dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
        }
    }
    // Convert all text to upper case.
    public void TextBox_TextChanged(Object sender, TextChangedEventArgs e)
    {
        System.Windows.Controls.TextBox box = sender as System.Windows.Controls.TextBox;
        if (box != null)
        {
            // Setting Text moves the caret, so it is put back at the end and typing carries on
            // after the last character.
            box.Text = box.Text.ToUpper();
            box.CaretIndex = box.Text.Length;
        }
    }
    public void OpenFormData()
    {
        if (Globals.StoreNo != null)
        {
            dataCollection = new TableDataAccessSQLServerPage("ISSUES", "ID", this);


            // An empty or null ID, as when the filtered list has no rows, falls through to the ID
            // = -1 query, which yields an empty table to bind.
            strID = dataCollectionGrid.GetColumnByName("ID");
            if (strID != null && strID.Length > 0)
            {

                // The ID is a parameter, so Add (which sets Parameter2 to -1) starts an empty
                // record instead of reloading this one.
                string sqlquery = "SELECT TOP 1 ID,STORENO,ACCT,cast(ISSUEDATE AS VARCHAR)  as ISSUEDATE,ISSUE,RESOLUTION,GUID FROM ISSUES WHERE STORENO = " + Globals.StoreNo + "  AND ID = @Parameter2";


                dataCollection.LoadDataTableFromSQL(
                    sqlquery, Globals.StoreNo, strID
                );
                DataContext = dataCollection.dt;
            }
            else
            {
                // no record selected: load an empty record
                string sqlquery = "SELECT TOP 1 ID,STORENO,ACCT,cast(ISSUEDATE AS VARCHAR)  as ISSUEDATE,ISSUE,RESOLUTION,GUID FROM ISSUES WHERE STORENO = " + Globals.StoreNo + "  AND ID = -1";
                dataCollection.LoadDataTableFromSQL(sqlquery);
                DataContext = dataCollection.dt;
            }
        }
    }

    void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (KeyboardGrid.Visibility == Visibility.Visible)
        {
            if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100)
                dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        else
        {
            if ((Application.Current.MainWindow.Height - gridoffset) > 100)
                dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
        }
    }
    private void assignbuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The key's Tag is appended to the focused box, the one the Del key works on.
        IInputElement element = System.Windows.Input.FocusManager.GetFocusedElement(Application.Current.Windows[0]);
        // Focus is handed back to the text box, since clicking the key Border would otherwise
        // leave the caret elsewhere. Nothing is typed unless the focused element is a TextBox.
        System.Windows.Input.Keyboard.Focus(element);
        if (sender is Border border && element is System.Windows.Controls.TextBox textBox)
            textBox.Text = textBox.Text + border.Tag.ToString();
    }
    private void Button_Click_Cancel(object sender, RoutedEventArgs e)
    {
        ViewModel.OnCardClick("Dashboard");
    }
    private void Button_Click_Close(object sender, RoutedEventArgs e)
    {

        // With unsaved edits, closing saves them before returning to the dashboard. Otherwise it
        // just navigates back.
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
    private void dgStaffSearch_SelectionChanged(Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
        {
            DataGridCellInfo cell = ((System.Windows.Controls.DataGrid)dgGrid).SelectedCells[0];
            if (cell.IsValid)
            {
                // Column 0 is ID because both grid queries select ID first.
                strID = ((System.Data.DataRowView)cell.Item).Row.ItemArray[0].ToString();
                // The picked row becomes the grid's current row, and OpenFormData loads it.
                dataCollectionGrid.SetCurrentRow(strID);
                OpenFormData();



            }
        }
    }
    private void Button_ClickKeyboard(Object sender, RoutedEventArgs e)
    {


        if (KeyboardGrid.Visibility == Visibility.Visible)
        {
            KeyboardGrid.Visibility = Visibility.Hidden;
           
            // Math.Max keeps the height from going negative. The block below then overrides it
            // whenever more than 100 pixels would remain.
            dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - (gridoffset));
        }
        else
        {
            KeyboardGrid.Visibility = Visibility.Visible;
          
            dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - (gridoffset + 130));
        }
        if (KeyboardGrid.Visibility == Visibility.Visible)
        {
            if ((Application.Current.MainWindow.Height - (gridoffset + 130)) > 100)
                dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
        }
        else
        {
            if ((Application.Current.MainWindow.Height - gridoffset) > 100)
                dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
        }
    }
    private void Button_Click_Save(object sender, RoutedEventArgs e)
    {
        // Save reports success as a bool. Only on success is the list reloaded so the new or
        // changed issue appears.
        if (dataCollection.Save())
        {
            SetSearchGrid();
            // email the manager about the saved issue
            if (Globals.ManagersEmail != "")
            {

                string message = "";
                // The body lists the account and issue date on separate lines, followed by lines
                // starting " Issue:" and " Resolution:", all taken from the saved record.
                message = dataCollection.GetColumnByName("ACCT") + "\n" + dataCollection.GetColumnByName("ISSUEDATE") + "\n Issue: " + dataCollection.GetColumnByName("ISSUE") + "\n Resolution: " + dataCollection.GetColumnByName("RESOLUTION");


                Utility.SendEmail(Globals.ManagersEmail, "Customer Issue Added for " + Globals.StoreName, message, false, "", "");
            }
            Utility.ShowMessage("Changes Saved");
        }
        else
        {
            Utility.ShowAlert("Error: Changes Not Saved");
        }
    }
    private void Button_Click_Delete(object sender, RoutedEventArgs e)
    {
        // The list is reloaded right after the delete so the removed issue disappears from it.
        dataCollection.DeleteRow();
        SetSearchGrid();
    }

    private void deletebuttontosearh(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        IInputElement element = System.Windows.Input.FocusManager.GetFocusedElement(Application.Current.Windows[0]);


        System.Windows.Input.Keyboard.Focus(element);
        // Deletes the last character of the focused text box. An empty box or a focused element
        // that is not a TextBox is left unchanged.
        System.Windows.Controls.TextBox textBox = element as System.Windows.Controls.TextBox;
        if (textBox != null && textBox.Text.Length > 0)
        {
            textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
        }
    }
    void Button_Click_Add(Object sender, RoutedEventArgs e)
    {
        // The new row is stamped with the page's account. DataContext is set again so the form
        // rebinds to the table holding the new row.
        dataCollection.AddNewRecordGrid();
        dataCollection.SetColumnByName("ACCT", tempacct.ToString());
        DataContext = dataCollection.dt;
        // The ACCT box is filled directly as well, so it shows the account straight away.
        ACCT.Text = tempacct;
    }
    
    void Button_Click_select_image(Object sender, RoutedEventArgs e)
    {
        // A Windows Forms dialog that lists only .bmp files. A cancelled dialog changes nothing.
        OpenFileDialog op = new OpenFileDialog();
        op.InitialDirectory = @"C:\Follow2\Images";
        op.Filter = "Images (*.bmp)|*.bmp";
        Nullable<DialogResult> result = op.ShowDialog();

        if (result == DialogResult.OK)
        { // Test result.
            // SafeFileName gives the bare file name without its folder, and only that is stored in
            // the IMAGE column.
            string file = op.SafeFileName;
            dataCollection.SetColumnByName("IMAGE", file);

        }
    }

   

}
