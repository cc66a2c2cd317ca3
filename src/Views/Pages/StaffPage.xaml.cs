/*
 * Lists the store's staff in a grid and edits one user at a time in a form bound to a second,
 * single-row table. The grid table is loaded first, because the form's query takes its ID from it.
 * Picking a grid row reloads the form table for that user's ID. Save and delete go through the
 * form table, then rebuild the grid. Close runs the form table's change check before going back to
 * the dashboard; Cancel goes straight back.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;

namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// Back Office > Staff Manager: the store's USERS rows with the pin and the permission columns
/// that the counter login reads.
/// </summary>
public partial class StaffPage : Page, INavigableView<DashboardViewModel>
{
	private TableDataAccessSQLServerPage dataCollection;
	private TableDataAccessSQLServerPage dataCollectionGrid;

	public DashboardViewModel ViewModel { get; }

	public StaffPage(DashboardViewModel viewModel)
	{
		Globals.currentwindow = "StaffPage";
		InitializeComponent();
		this.Background = Globals.PageBackgroundBrush;
		ViewModel = viewModel;
		// SetSearchGrid must come first: OpenFormData reads dataCollectionGrid and fails if it is
		// still null.
		SetSearchGrid();
		OpenFormData();
	}

	/// <summary>
	/// Rebuilds the grid from the database, so it also serves as the refresh after save and delete.
	/// </summary>
	public void SetSearchGrid()
	{
		dataCollectionGrid = new TableDataAccessSQLServerPage("USERS", "ID", this);
		string query = "SELECT ID,NAME,USERID,ACCESSLEVEL,ENABLEMANAGER,LASTLOGIN,STORE FROM USERS WHERE STORE = @Parameter1 ORDER BY NAME";
		dataCollectionGrid.LoadDataTableFromSQL(query, Globals.StoreNo, "", "", "");
		this.dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
	}

	public void OpenFormData()
	{
		dataCollection = new TableDataAccessSQLServerPage("USERS", "ID", this);
		dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");
		string query = "SELECT TOP 1 ID,GUID,STORE,NAME,USERID,PASSWORD,ENABLEMENU,ENABLEWRITE,ENABLEPICKUP,ENABLEEDIT,ENABLECUSTOMER,ENABLEXCHARGE,ENABLETIMECARD,ENABLEINVENTORY,ENABLEACCOUNT,ENABLECASHDRAWER,ENABLEPRICELIST,ENABLEASSIGNLOCATION,ENABLEMARKREADY,DELIVERYACCESS,ENABLEDELIVERY,ENABLESTORE,ENABLEHOTEL,ENABLEROUTE,ENABLEENTERPRISE,LASTLOGIN,ENABLETAG,ACCESSLEVEL,ENABLEMANAGER FROM USERS WHERE STORE = @Parameter1 AND ID = @Parameter2";
		// With no row selected yet, "-1" is passed as the ID.
		if (dataCollectionGrid.PrimeKeyValue == null) dataCollectionGrid.PrimeKeyValue = "-1";
		dataCollection.LoadDataTableFromSQL(query, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue, "", "");
		// The form's fields bind to this DataTable, so it is reassigned each time the table is
		// reloaded or replaced.
		this.DataContext = dataCollection.dt;
	}

	private void Button_Click_Cancel(object sender, RoutedEventArgs e)
	{
		ViewModel.OnCardClick("Dashboard");
	}

	private void Button_Click_Close(object sender, RoutedEventArgs e)
	{
		if (dataCollection.CheckForChanges())
		{
			Utility.ShowMessage("Changes Updated and Saved");
		}
		ViewModel.OnCardClick("Dashboard");
	}

	private void dgStaffSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// With no columns or no selected cell, the form keeps the user it already shows.
		if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
		{
			DataGridCellInfo SelectedCell = (DataGridCellInfo)dgGrid.SelectedCells[0];
			if (SelectedCell.IsValid)
			{
				// The row's ID becomes Parameter2 before RefreshTable, so the form reloads that
				// user.
				dataCollection.Parameter2 = ((DataRowView)SelectedCell.Item)["ID"].ToString();
				dataCollection.RefreshTable();
				this.DataContext = dataCollection.dt;
			}
		}
	}

	private void Button_Click_Save(object sender, RoutedEventArgs e)
	{
		if (dataCollection.Save())
		{
			// The grid is rebuilt only after a successful save, so new names and access levels
			// show.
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
		dataCollection.DeleteRow();
		SetSearchGrid();
	}

	private void Button_Click_Add(object sender, RoutedEventArgs e)
	{
		dataCollection.AddNewRecordGrid();
		this.DataContext = dataCollection.dt;
		// Puts the cursor in the name field of the new record.
		NAME.Focus();
	}
}
