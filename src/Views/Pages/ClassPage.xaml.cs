/*
 * A WPF page for editing CLASS table rows that belong to the store in Globals.StoreNo. Three
 * TableDataAccessSQLServerPage instances split the work: one fills the search grid, one holds the
 * store's codes for picking the next free code, and one holds the single record bound as the
 * DataContext for editing. Selecting a grid row reloads the edit record by its ID, and saving or
 * deleting refreshes the code list and rebuilds the grid. The grid's height follows the main
 * window's height, reduced by a larger offset while the on-screen keyboard is shown.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Controls;
using TextBox = System.Windows.Controls.TextBox;
using Wpf.Ui.Gallery.ViewModels.Pages;

namespace Wpf.Ui.Gallery.Views.Pages;

public partial class ClassPage : Page, INavigableView<DashboardViewModel>
{


	/// <summary>
	/// The single record bound as DataContext; its Parameter2 holds the ID of the row being edited.
	/// </summary>
	private TableDataAccessSQLServerPage dataCollection;
	/// <summary>
	/// Backs dgGrid and is recreated by SetSearchGrid after each save or delete.
	/// </summary>
	private TableDataAccessSQLServerPage dataCollectionGrid;
	/// <summary>
	/// The codes already used in this store, which Button_Click_Assign scans for a free code.
	/// </summary>
	private TableDataAccessSQLServerPage dataCollectionCodes;
	private Utility utility;


	public DashboardViewModel ViewModel { get; }

	/// <summary>
	/// Height kept free around the grid, with 130 more while the keyboard shows. For a window 800
	/// high, the grid is 400 with the keyboard hidden and 270 with it shown.
	/// </summary>
	int gridoffset = 400;
	public ClassPage(DashboardViewModel viewModel)
	{
		Globals.currentwindow = "ClassPage";
		InitializeComponent();
		this.Background = Globals.PageBackgroundBrush;
		this.SizeChanged += OnWindowSizeChanged; // Subscribe to size change event
		ViewModel = viewModel;
		// A height is only applied when the result exceeds 100; otherwise dgGrid keeps its current
		// height.
		if (KeyboardGrid.Visibility == Visibility.Visible)
		{
			if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
		}
		else
		{
			if (Application.Current.MainWindow.Height - gridoffset > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
		}
		// SetSearchGrid must run first, because OpenFormData reads dataCollectionGrid.
		SetSearchGrid();
		OpenFormData();
		SetLightTheme();
	}
	private void ApplyTheme(System.Windows.Media.Color background, System.Windows.Media.Color foreground)
	{
		// Each call replaces both page-level brush resources with new solid brushes.
		this.Resources["PageBackgroundBrush"] = new SolidColorBrush(background);
		this.Resources["PageForegroundBrush"] = new SolidColorBrush(foreground);
	}

	public void SetLightTheme()
	{
		ApplyTheme(System.Windows.Media.Colors.White, System.Windows.Media.Colors.Black);
	}

	// Call this method to switch to the dark theme
	public void SetDarkTheme()
	{
		ApplyTheme(System.Windows.Media.Color.FromRgb(32, 32, 32), System.Windows.Media.Colors.White);
	}
	#region SEARCH
	public void SetSearchGrid()
	{
		// When StoreNo is null, nothing loads and dgGrid keeps whatever source it had.
		if (Globals.StoreNo != null)
		{
			dataCollectionGrid = new TableDataAccessSQLServerPage("CLASS", "ID", this);
			string query2 = "SELECT ID,CODE,CLASS,TAX,NORECEIPT,NOTAGS,STORE,ENVIRONMENTAL,PRICEGROUP FROM CLASS WHERE STORE = @Parameter1  ORDER BY CODE";
			dataCollectionGrid.LoadDataTableFromSQL(query2, Globals.StoreNo, "", "", "");
			this.dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
		}
	}


	#endregion
	#region OPEN FORM
	public void OpenFormData()
	{
		// The same null check as SetSearchGrid keeps this method from reading a dataCollectionGrid
		// that was never created.
		if (Globals.StoreNo != null)
		{
			dataCollectionCodes = new TableDataAccessSQLServerPage("CLASS", "ID", this);
			string query6 = "SELECT ID,CODE,CLASS,STORE,PRICEGROUP FROM CLASS WHERE STORE = @Parameter1  ORDER BY CODE";
			dataCollectionCodes.LoadDataTableFromSQL(query6, Globals.StoreNo, "", "", "");

			dataCollection = new TableDataAccessSQLServerPage("CLASS", "ID", this);
			dataCollection.Parameter2 = dataCollectionGrid.GetColumnByName("ID");
			string query1 = "SELECT TOP 1 ID,CODE,CLASS,TAX,MAXITEM,NORECEIPT,NOTAGS,STORE,AUTOPOPUPSCANCODE,PRODUCTIONCOST,GUID,ENVIRONMENTAL,PRICEGROUP FROM CLASS  WHERE STORE = @Parameter1 AND ID = @Parameter2 ";
			// A missing key becomes "-1" so that @Parameter2 always receives a value.
			if (dataCollectionGrid.PrimeKeyValue == null) dataCollectionGrid.PrimeKeyValue = "-1";
			dataCollection.LoadDataTableFromSQL(query1, Globals.StoreNo, dataCollectionGrid.PrimeKeyValue, "", "");
			this.DataContext = dataCollection.dt;
		}
	}
	#endregion

	private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
	{
		if (KeyboardGrid.Visibility == Visibility.Visible)
		{
			if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
		}
		else
		{
			if (Application.Current.MainWindow.Height - gridoffset > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
		}

	}
	private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
	{

	}
	private void Button_Click_Cancel(object sender, RoutedEventArgs e)
	{
		ViewModel.OnCardClick("Dashboard");
	}

	private void Button_Click_Close(object sender, RoutedEventArgs e)
	{
		// Saves only when changes are pending and ignores Save's result; it navigates to Dashboard
		// in either case.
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
	private void dgStaffSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{

		// Skips the event when the grid has no columns or the selection was cleared.
		if (dgGrid.Columns.Count > 0 && dgGrid.SelectedCells.Count > 0)
		{
			DataGridCellInfo SelectedCell = (DataGridCellInfo)dgGrid.SelectedCells[0];
			if (SelectedCell.IsValid)
			{
				// Item 0 is the ID, because the grid query lists ID first.
				dataCollection.Parameter2 = ((System.Data.DataRowView)SelectedCell.Item).Row.ItemArray[0].ToString();
				// Reloads the edit record for the new ID and rebinds the page to it.
				dataCollection.RefreshTable();
				this.DataContext = (DataTable)dataCollection.dt;
			}
		}
	}
	private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
	{
		// Toggles the keyboard, then resizes the grid with the same rule the constructor uses.
		if (KeyboardGrid.Visibility == Visibility.Visible) KeyboardGrid.Visibility = Visibility.Collapsed;
		else KeyboardGrid.Visibility = Visibility.Visible;
		if (KeyboardGrid.Visibility == Visibility.Visible)
		{
			if (Application.Current.MainWindow.Height - (gridoffset + 130) > 100) dgGrid.Height = Application.Current.MainWindow.Height - (gridoffset + 130);
		}
		else
		{
			if (Application.Current.MainWindow.Height - gridoffset > 100) dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
		}
	}
	private void Button_Click_Save(object sender, RoutedEventArgs e)
	{
		if (dataCollection.Save())
		{
			// The code list is refreshed so that Assign sees any code just saved.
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
		// The result of DeleteRow is not checked; the code list and grid are refreshed regardless.
		dataCollection.DeleteRow();
		dataCollectionCodes.RefreshTable();
		SetSearchGrid();
	}
	private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
	{

		// Takes focus from the main window, Windows[0], and removes the last character of a focused TextBox. Empty
		// text is left as is, and other controls are ignored.
		IInputElement focusedControl = System.Windows.Input.FocusManager.GetFocusedElement(System.Windows.Application.Current.Windows[0]);
		System.Windows.Input.Keyboard.Focus(focusedControl);
		if (focusedControl is TextBox)
		{
			TextBox val = focusedControl as TextBox;
			if (val.Text.Length > 0) val.Text = val.Text.Substring(0, val.Text.Length - 1);
		}
	}

	private void Button_Click_Add(object sender, RoutedEventArgs e)
	{
		dataCollection.AddNewRecordGrid();
		this.DataContext = (DataTable)dataCollection.dt;
		// Moves focus to the CLASS field so the new record can be typed in.
		CLASS.Focus();
	}
	private void Button_Click_Assign(object sender, RoutedEventArgs e)
	{
		// SEARCH FOR NEXT AVAILABLE CODE
		string chars = "1,2,3,4,5,6,7,8,9,A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z";
		// There are 35 candidates, 1 to 9 followed by A to Z, and the first one unused in the
		// store is chosen.
		string[] charArray = chars.Split(',');
		string returnvalue = "";
		bool found = false;
		foreach (string ch in charArray)
		{
			found = false;
			for (int i = 0; i < dataCollectionCodes.dt.Rows.Count; i++)
			{
				// The match is case-insensitive. With codes 1 through 9 and "a" stored, "A" counts
				// as taken, so "B" is assigned.
				if (dataCollectionCodes.dt.Rows[i]["CODE"].ToString().ToLower() == ch.ToLower())
				{
					found = true;
				}
			}
			// When all 35 candidates are taken, no code is set and CODE keeps its current value.
			if (found == false)
			{
				dataCollection.SetColumnByName("CODE", ch);
				break;
			}
		}
	}
}
