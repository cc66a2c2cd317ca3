/*
 * Runs email campaigns to a store's active customers who have a non-empty email address, and
 * previews recipient lists in the dgCustomerSearch grid. Each send method asks for confirmation,
 * queries the CUSTOMER table, and takes the body from a text template or a fixed sentence. It then
 * sends one message per row through Utility.SendEmailMarketing, pausing a second between sends and
 * stopping at the first failure. Most button handlers set the shared blnSendTest flag before
 * awaiting a send method, and the methods that read the flag send a single message to
 * Globals.ManagersEmail when it is true. Edit buttons open a template in Notepad, and every query
 * gets the store number from SqlStoreNo.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Wpf.Ui.Gallery.ViewModels.Pages;
using Wpf.Ui.Gallery.Views.Windows;

namespace Wpf.Ui.Gallery.Views.Pages
{
	/// <summary>
	/// Interaction logic for SettingsMarketingPage.xaml
	/// </summary>
	public partial class SettingsMarketingPage : Page, Wpf.Ui.Controls.INavigableView<SettingsViewModel>
	{
		private IniFile MyIni;
		/// <summary>
		/// Holds the data access object behind the preview grid. It stays null until the first
		/// preview, and each preview replaces it with a fresh one.
		/// </summary>
		private TableDataAccessSQLServerPage? dataCollectionCustomerGrid;
		public SettingsViewModel ViewModel { get; }

		/// <summary>
		/// The grid is 500 pixels shorter than the page. For example, a 900-pixel page gives a
		/// 400-pixel grid. On a page under 500 pixels tall the grid height stays at zero, because
		/// WPF rejects a negative Height.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			dgCustomerSearch.MaxHeight = Math.Max(0, this.ActualHeight - 500);
			dgCustomerSearch.Height = Math.Max(0, this.ActualHeight - 500);

		}

		/// <summary>
		/// Applies the same sizing rule on every resize, because the height is set once in code
		/// rather than bound to the page height.
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			dgCustomerSearch.MaxHeight = Math.Max(0, this.ActualHeight - 500);
			dgCustomerSearch.Height = Math.Max(0, this.ActualHeight - 500);
		}

		/// <summary>
		/// Shared test-mode flag. When it is true, the send methods that read it redirect the first
		/// message to the manager's address, then clear the flag and stop. A test that was declined
		/// at the confirmation, or that found no rows, leaves the flag set. This is why the
		/// real-send handlers clear it before starting.
		/// </summary>
		bool blnSendTest = false;
		public SettingsMarketingPage(SettingsViewModel viewModel)
		{
			ViewModel = viewModel;
			// Makes the page itself the binding source, so XAML bindings reach the view model
			// through the ViewModel property.
			DataContext = this;
			Globals.currentwindow = "SettingsMarketingPage";

			InitializeComponent();

			MyIni = new IniFile("c:\\\\follow2\\follow2.ini");
		}

		/// <summary>
		/// Builds the store-number text placed into every query. Globals.StoreNo is converted with
		/// the invariant culture and parsed as a long, so only a parsed integer reaches the SQL.
		/// For example, 7 gives "7" and " 12 " gives "12". A null, empty or non-numeric value gives
		/// "NULL", and "store = NULL" matches no rows under SQL Server's default ANSI_NULLS
		/// setting. The campaigns with a row-count check then report that there are no customers.
		/// </summary>
		private static string SqlStoreNo()
		{
			return long.TryParse(Convert.ToString(Globals.StoreNo, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out long storeNo)
				? storeNo.ToString(CultureInfo.InvariantCulture)
				: "NULL";
		}

		/// <summary>
		/// Lets pending UI work run before a long synchronous step. It pushes a nested dispatcher
		/// frame and queues a Background-priority callback that ends the frame. Background ranks
		/// below Render, so layout and rendering run first, including painting a newly shown wait
		/// window.
		/// </summary>
		private static void DoEvents()
		{
			DispatcherFrame frame = new DispatcherFrame();
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
			System.Windows.Threading.Dispatcher.PushFrame(frame);
		}

		/// <summary>
		/// Real-send entry point for the new-customer campaign. It clears the test flag so the
		/// whole list is mailed.
		/// </summary>
		private async void SendEmailsButtonAsync(object sender, RoutedEventArgs e)
		{
			blnSendTest = false;

			await SendEmailsButton();

		}

		/// <summary>
		/// Emails customers whose accounts opened in the last 30 days, using the new-customer
		/// template. In test mode it sends one message to the manager instead.
		/// </summary>
		private async Task SendEmailsButton()
		{

			// The wait window is shown before the confirmation, and each exit path in the method
			// closes it.
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			// Reading Result waits for the user's answer. Only an answer whose text is "false"
			// cancels the send, so any other result goes ahead.
			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			bool blnstatus;
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}

			// Both sides are cut to whole dates and the comparison is strict. An account opened 29
			// days ago qualifies, but one opened exactly 30 days ago does not. Ordering by ACCT
			// fixes the send order and the progress count.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,OPENDATE FROM CUSTOMER WHERE CAST(OPENDATE AS DATE) > CAST(GETDATE()-30 AS DATE) AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + " and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			string filePath = @"C:\Ellebex\customemailnew.txt";
			// The template is read once and reused as the body for every recipient. It is read at
			// send time, so edits saved from the edit button apply to the next run.
			string fileContents = System.IO.File.ReadAllText(filePath);

			// With no rows, the method closes the wait window and shows an alert instead of the
			// success message.
			if (dataCollectionCustomer.dt.Rows.Count == 0)
			{
				waitWindow.Close();
				Utility.ShowAlert("No Customers to send emails to.");
				return;
			}

			blnstatus = true;
			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				// Test mode keeps the first row's loop pass but swaps in the manager's address and
				// a fixed name. The status line still shows the real total, for example "1 of 40".
				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					// Invoke runs synchronously on the UI thread, so the text shows the current
					// row. The counter is one-based, so the first row shows "1 of N".
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				// Awaiting gives the UI thread back so the new status text can paint. It also
				// spaces the sends: 40 recipients take at least 40 seconds.
				await Task.Delay(1000);

				// The subject is the store name plus a greeting. The body is the store name, " -
				// ", then the template, sent as plain text because the fourth argument is false.
				var results2 = Utility.SendEmailMarketing(email, @Globals.StoreName + "  Welcomes You!", @Globals.StoreName + " - " + fileContents, false, "", "");
				// The first failed send ends the whole run, and the remaining rows are not
				// attempted.
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

				// Clearing the flag and breaking here limits a test run to exactly one message.
				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}


			}
			waitWindow.Close();

			// blnstatus is false only when a send failed, and that case picks the longer alert.
			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}


		}

		/// <summary>
		/// Real-send entry point for the 120-day campaign. It clears the test flag first.
		/// </summary>
		private async void SendEmails120ButtonAsync(object sender, RoutedEventArgs e)
		{

			blnSendTest = false;
			await SendEmails120Button();

		}

		/// <summary>
		/// Emails customers with no transaction in the last 120 days, using the 120-day template
		/// and a "Misses You!" subject. It follows the same confirm, empty-check, test-mode and
		/// stop-on-failure steps as the new-customer campaign.
		/// </summary>
		private async Task SendEmails120Button()
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}
			string filePath = @"C:\Ellebex\customemail120.txt";
			string fileContents = System.IO.File.ReadAllText(filePath);


			// A transaction 121 days ago qualifies, but one exactly 120 days ago does not. A NULL
			// LASTTRAN makes the comparison unknown, so that customer is left out.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-120 AS DATE)  AND EMAIL IS NOT NULL AND EMAIL != '' and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			if (dataCollectionCustomer.dt.Rows.Count == 0)
			{
				waitWindow.Close();
				Utility.ShowAlert("No Customers to send emails to.");
				return;
			}
			bool blnstatus = true;
			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				var results2 = Utility.SendEmailMarketing(email, @Globals.StoreName + "  Misses You!", @Globals.StoreName + " - " + fileContents, false, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}


			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}
		/// <summary>
		/// Real-send entry point for SendEmails6020Button. It clears the test flag first.
		/// </summary>
		private async void SendEmails6020ButtonAsync(object sender, RoutedEventArgs e)
		{
			blnSendTest = false;

			await SendEmails6020Button();

		}

		/// <summary>
		/// Emails customers with no transaction in the last 60 days, using the 60-day template.
		/// SendEmail60testButton also calls it in test mode.
		/// </summary>
		private async Task SendEmails6020Button()
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}
			string filePath = @"C:\Ellebex\customemail60.txt";
			string fileContents = System.IO.File.ReadAllText(filePath);


			// The cutoff here is 60 days. A last transaction 61 days ago qualifies, but one 60
			// days ago does not.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-60 AS DATE)  AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			if (dataCollectionCustomer.dt.Rows.Count == 0)
			{
				waitWindow.Close();
				Utility.ShowAlert("No Customers to send emails to.");
				return;
			}
			bool blnstatus = true;
			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				var results2 = Utility.SendEmailMarketing(email, @Globals.StoreName + " Misses You!", @Globals.StoreName + " - " + fileContents, false, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}



				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}


			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}
		/// <summary>
		/// This handler leaves blnSendTest unchanged, and the method it calls never reads the flag.
		/// </summary>
		private async void SendEmails12020ButtonAsync(object sender, RoutedEventArgs e)
		{

			await SendEmails12020Button();

		}

		/// <summary>
		/// Emails the same 120-day list with a fixed body sentence instead of a template. It has no
		/// test mode and no empty-result check.
		/// </summary>
		private async Task SendEmails12020Button()
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}


			// This filter is the same 120-day filter used by SendEmails120Button.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-120 AS DATE) AND EMAIL IS NOT NULL  AND EMAIL != ''   and store = " + SqlStoreNo() + " and ISACTIVE = 1  ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			// With zero rows the loop body never runs and blnstatus stays true, so the plain
			// success alert is shown.
			bool blnstatus = true;
			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				// The body is built in code from the store name, so no template file is read.
				var results2 = Utility.SendEmailMarketing(email, @Globals.StoreName + " Misses You!", "Thank you for being a Customer at " + Globals.StoreName + ".  We have not seen you in a While.  Bring this Email or Text and Recieve 20% off your Ticket.", false, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}


			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}
		
		/// <summary>
		/// Real-send entry point for the general template as plain text.
		/// </summary>
		private async void SendEmails1cButtonAsync(object sender, RoutedEventArgs e)
		{

			blnSendTest = false;
			await SendEmails1cButton();

		}

		/// <summary>
		/// Same as the plain handler, but passes true so the template is sent with the HTML flag
		/// set.
		/// </summary>
		private async void SendEmailHTMLs1cButtonAsync(object sender, RoutedEventArgs e)
		{
			blnSendTest = false;
			await SendEmails1cButton(true);
		}

		/// <summary>
		/// Sends the general template to the 120-day list. blnhtml is passed unchanged as the
		/// fourth argument of SendEmailMarketing, and the test handlers reach this method with
		/// either value. There is no empty-result check, so zero rows still ends with the success
		/// alert.
		/// </summary>
		private async Task SendEmails1cButton(Boolean blnhtml = false)
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}

			bool blnstatus = true;

			string filePath = @"C:\Ellebex\customemail.txt";
			string fileContents = System.IO.File.ReadAllText(filePath);
			// This is the same 120-day inactivity filter. The selection does not depend on
			// blnhtml.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-120 AS DATE) AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				// Only this call, among these campaign sends, varies the HTML flag; the other
				// campaign methods pass false.
				var results2 = Utility.SendEmailMarketing(email, Globals.StoreName + " Message!", @Globals.StoreName + " - " + fileContents, blnhtml, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}

			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}


		private async Task SendEmailsALLButton(Boolean blnhtml = false)
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}

			bool blnstatus = true;

			string filePath = @"C:\Ellebex\customemail.txt";
			string fileContents = System.IO.File.ReadAllText(filePath);
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE  EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				var results2 = Utility.SendEmailMarketing(email, Globals.StoreName + " Message!", @Globals.StoreName + " - " + fileContents, blnhtml, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}

			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}

		/// <summary>
		/// Opens the general template in Notepad. The send methods read the file at send time, so
		/// saved changes apply to the next run.
		/// </summary>
		private void SendEmailseditButton(object sender, RoutedEventArgs e)
		{
			string filePath = @"C:\Ellebex\customemail.txt";

			Process.Start("notepad.exe", filePath);
		}

		private async void SendEmails60ButtonAsync(object sender, RoutedEventArgs e)
		{

			await SendEmails60Async();

		}

		/// <summary>
		/// Sends a fixed 60-day message with no template and no test mode. The body text is built
		/// from the store name.
		/// </summary>
		private async Task SendEmails60Async()
		{
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}
			bool blnstatus = true;

			// A last transaction 61 days ago qualifies. A NULL LASTTRAN is left out.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-60 AS DATE) AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				// The verbatim interpolated string inserts the store name, and the rest of the
				// body is fixed text.
				var results2 = Utility.SendEmailMarketing(email, Globals.StoreName + " Misses you!", $@"Thank you for being a Customer at {Globals.StoreName}. We have not seen you in a while. Bring this Email or Text and Receive 10% off your ticket.", false, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}

		private void SendEmail120seditButton(object sender, RoutedEventArgs e)
		{
			string filePath = @"C:\Ellebex\customemail120.txt";

			Process.Start("notepad.exe", filePath);
		}
		private void SendEmail60seditButton(object sender, RoutedEventArgs e)
		{
			string filePath = @"C:\Ellebex\customemail60.txt";

			Process.Start("notepad.exe", filePath);
		}

		private void SendEmailNeweditButton(object sender, RoutedEventArgs e)
		{
			string filePath = @"C:\Ellebex\customemailnew.txt";

			Process.Start("notepad.exe", filePath);
		}

		/// <summary>
		/// Test handlers set the flag and then await the campaign. That campaign mails the manager
		/// once and clears the flag, unless the run is declined or finds no rows.
		/// </summary>
		private async void SendEmailNewtestButton(object sender, RoutedEventArgs e)
		{
			blnSendTest = true;
			await SendEmailsButton();
		}
		private async void SendEmail60testButton(object sender, RoutedEventArgs e)
		{
			blnSendTest = true;
			await SendEmails6020Button();
		}

		private async void SendEmail120testButton(object sender, RoutedEventArgs e)
		{
			blnSendTest = true;
			await SendEmails120Button();
		}

		private async void SendEmailcustomertestButton(object sender, RoutedEventArgs e)
		{
			blnSendTest = true;
			await SendEmails1cButton();
		}

		private async void SendEmailcustomertesthtmlButton(object sender, RoutedEventArgs e)
		{
			blnSendTest = true;
			await SendEmails1cButton(true);
		}

		/// <summary>
		/// Shows who the new-customer campaign would mail, without sending anything. The query runs
		/// synchronously on the UI thread while the wait window is shown.
		/// </summary>
		private void SendEmailNewPreviewButton(object sender, RoutedEventArgs e)
		{
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.Show();


			// Without this pump, the wait window would not paint before the blocking query.
			DoEvents();
			// This uses the same 30-day OPENDATE filter as the send. It adds more columns for
			// display.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,OPENDATE,ISACTIVE,VIP,ROUTE,SPENT,TICKETS FROM CUSTOMER WHERE CAST(OPENDATE AS DATE) > CAST(GETDATE()-30 AS DATE) AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			dataCollectionCustomerGrid = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomerGrid.LoadDataTableFromSQL(strSQL);

			// The null check leaves the previous grid contents in place when no table was loaded.
			// Binding DefaultView lets the DataGrid show and sort the rows.
			if (dataCollectionCustomerGrid.dt != null)
			{
				dgCustomerSearch.ItemsSource = dataCollectionCustomerGrid.dt.DefaultView;
			}

			waitWindow.Close();
		}

		private void SendEmail60PreviewButton(object sender, RoutedEventArgs e)
		{
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.Show();


			DoEvents();
			// This filters on LASTTRAN older than 60 days, matching the 60-day send. The column
			// list still shows OPENDATE rather than LASTTRAN.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,OPENDATE,ISACTIVE,VIP,ROUTE,SPENT,TICKETS FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-60 AS DATE)  AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + " AND ISACTIVE = 1 ORDER BY ACCT";
			dataCollectionCustomerGrid = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomerGrid.LoadDataTableFromSQL(strSQL);

			if (dataCollectionCustomerGrid.dt != null)
			{
				dgCustomerSearch.ItemsSource = dataCollectionCustomerGrid.dt.DefaultView;
			}
			waitWindow.Close();

		}

		private void SendEmail120PreviewButton(object sender, RoutedEventArgs e)
		{
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.Show();


			DoEvents();
			// This uses the 120-day LASTTRAN filter with spending and ticket columns for review.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN,SPENT,TICKETS FROM CUSTOMER WHERE CAST(LASTTRAN AS DATE) < CAST(GETDATE()-120 AS DATE)  AND EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + " AND ISACTIVE = 1 ORDER BY ACCT";
			dataCollectionCustomerGrid = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomerGrid.LoadDataTableFromSQL(strSQL);

			if (dataCollectionCustomerGrid.dt != null)
			{
				dgCustomerSearch.ItemsSource = dataCollectionCustomerGrid.dt.DefaultView;
			}
			waitWindow.Close();
		}
		private void SendEmailAllPreviewButton(object sender, RoutedEventArgs e)
		{
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.Show();


			DoEvents();
			// This has no date condition, so it lists every active customer of the store that has
			// an email address.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + " AND ISACTIVE = 1 ORDER BY ACCT";
			dataCollectionCustomerGrid = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomerGrid.LoadDataTableFromSQL(strSQL);

			if (dataCollectionCustomerGrid.dt != null)
			{
				dgCustomerSearch.ItemsSource = dataCollectionCustomerGrid.dt.DefaultView;
			}
			waitWindow.Close();
		}

		/// <summary>
		/// Lists customers that the pickup campaign would mail, using the same query as the send.
		/// </summary>
		private void SendEmail15NotPickedupButtonList(object sender, RoutedEventArgs e)
		{
			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.Show();


			DoEvents();
			// A customer qualifies when the correlated subquery finds at least one of their
			// invoices in this store with status 'I' or 'R' and a DATEOUT strictly between 90 and
			// 15 days ago. An invoice out 20 days qualifies, but one out exactly 15 or 90 days
			// does not.
			string strSQL = "SELECT C.ID,C.ACCT,C.NAME,C.EMAIL,C.LASTTRAN,C.SPENT,C.TICKETS FROM CUSTOMER C WHERE C.EMAIL IS NOT NULL  AND EMAIL != ''  and C.STORE = " + SqlStoreNo() + " AND C.ISACTIVE = 1 AND (SELECT COUNT(I.ORDERNO) FROM INVOICE I WHERE I.ACCT = C.ACCT AND I.STORE = C.STORE AND(I.STATUS = 'I' OR I.STATUS = 'R') AND CAST(I.DATEOUT AS DATE) < CAST(GETDATE() - 15 AS DATE) AND CAST(I.DATEOUT AS DATE) > CAST(GETDATE() - 90 AS DATE)) > 0 ORDER BY C.ACCT";
			dataCollectionCustomerGrid = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomerGrid.LoadDataTableFromSQL(strSQL);

			if (dataCollectionCustomerGrid.dt != null)
			{
				dgCustomerSearch.ItemsSource = dataCollectionCustomerGrid.dt.DefaultView;
			}

			waitWindow.Close();

		}

		/// <summary>
		/// Test entry point for the pickup campaign. One message goes to the manager.
		/// </summary>
		private async void SendEmail15NotPickedupButtonTest(object sender, RoutedEventArgs e)
		{

			blnSendTest = true;
			await SendEmail15NotPickedupButtonAsync();

		}

		private void SendEmail15NotPickedupButtonEdit(object sender, RoutedEventArgs e)
		{
			string filePath = @"C:\Ellebex\pickupticket.txt";

			Process.Start("notepad.exe", filePath);
		}

		private async void SendEmail15NotPickedupButtonSend(object sender, RoutedEventArgs e)
		{

			blnSendTest = false;
			await SendEmail15NotPickedupButtonAsync();

		}

		/// <summary>
		/// Sends the pickup template to customers found by the invoice subquery. It uses the same
		/// confirm, empty-check, test-mode and stop-on-failure steps as the other template
		/// campaigns.
		/// </summary>
		private async Task SendEmail15NotPickedupButtonAsync()
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}

			string filePath = @"C:\Ellebex\pickupticket.txt";
			string fileContents = System.IO.File.ReadAllText(filePath);

			string strSQL = "SELECT C.ID,C.ACCT,C.NAME,C.EMAIL,C.LASTTRAN,C.SPENT,C.TICKETS FROM CUSTOMER C WHERE C.EMAIL IS NOT NULL  AND EMAIL != ''  and C.STORE = " + SqlStoreNo() + " AND C.ISACTIVE = 1 AND (SELECT COUNT(I.ORDERNO) FROM INVOICE I WHERE I.ACCT = C.ACCT AND I.STORE = C.STORE AND(I.STATUS = 'I' OR I.STATUS = 'R') AND CAST(I.DATEOUT AS DATE) < CAST(GETDATE() - 15 AS DATE) AND CAST(I.DATEOUT AS DATE) > CAST(GETDATE() - 90 AS DATE)) > 0 ORDER BY C.ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			// If no invoice matches, the method closes the wait window and alerts instead of
			// sending.
			if (dataCollectionCustomer.dt.Rows.Count == 0)
			{
				waitWindow.Close();
				Utility.ShowAlert("No Customers to send emails to.");
				return;
			}
			bool blnstatus = true;
			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);

				// The subject is the store name with a pickup notice. The body is the pickup
				// template sent as plain text.
				var results2 = Utility.SendEmailMarketing(email, @Globals.StoreName + " Ticket Ready for Pickup!", @Globals.StoreName + " - " + fileContents, false, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}


			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}


		}
		private void SendEmailsALLButton(object sender, RoutedEventArgs e)
		{


		}
		/// <summary>
		/// Real-send entry point for mailing every active customer with an email address. It clears
		/// the test flag first.
		/// </summary>
		private async void SendEmailsALLButtonAsync(object sender, RoutedEventArgs e)
		{
			blnSendTest = false;
			await SendEmailsALLButton2();
		}


		/// <summary>
		/// Sends the general template to every active customer of the store that has an email
		/// address, with no date filter. There is no empty-result check, so zero rows still ends
		/// with the success alert.
		/// </summary>
		private async Task SendEmailsALLButton2(Boolean blnhtml = false)
		{

			PleaseWait waitWindow = new PleaseWait();
			waitWindow.Owner = null;
			waitWindow.StatusTextBlock.FontSize = 12;
			waitWindow.StatusTextBlock.Text = $"Preparing to send emails...";
			waitWindow.Show();


			var results = Utility.MessageBoxQuestionAsync("Are you sure you would like to Send Emails Now?");
			if (results.Result.ToString().ToLower() == "false")
			{
				waitWindow.Close();
				return;
			}

			bool blnstatus = true;

			string filePath = @"C:\Ellebex\customemail.txt";
			string fileContents = System.IO.File.ReadAllText(filePath);
			// This list matches what SendEmailAllPreviewButton shows in the grid.
			string strSQL = "SELECT ID,ACCT,NAME,EMAIL,LASTTRAN FROM CUSTOMER WHERE  EMAIL IS NOT NULL  AND EMAIL != ''  and store = " + SqlStoreNo() + "  and ISACTIVE = 1 ORDER BY ACCT";
			TableDataAccessSQLServerPage dataCollectionCustomer = new TableDataAccessSQLServerPage("CUSTOMER", "ID", null);
			dataCollectionCustomer.LoadDataTableFromSQL(strSQL);

			// Every matching customer is mailed one at a time, so large lists take about one
			// second per recipient.
			for (var i = 0; i < dataCollectionCustomer.dt.Rows.Count; i++)
			{

				dataCollectionCustomer.SetCurrentRecord(i);
				string email = dataCollectionCustomer.GetColumnByName("EMAIL");
				string name = dataCollectionCustomer.GetColumnByName("NAME");

				if (blnSendTest)
				{
					email = Globals.ManagersEmail;
					name = "Manager Test";
				}

				// Update the status of the waitWindow on the UI thread using Dispatcher
				waitWindow.Dispatcher.Invoke(() =>
				{
					waitWindow.StatusTextBlock.Text = $"Sending email to {name} ({email})... ({(i + 1)} of {dataCollectionCustomer.dt.Rows.Count})";
				});

				await Task.Delay(1000);


				var results2 = Utility.SendEmailMarketing(email, Globals.StoreName + " Message!", @Globals.StoreName + " - " + fileContents, blnhtml, "", "");
				if (results2 == false)
				{
					blnstatus = false;
					break;
				}

				if (blnSendTest)
				{
					blnSendTest = false;
					break;
				}

			}
			waitWindow.Close();

			if (blnstatus == false)
			{
				Utility.ShowAlert("Emails have been sent successfully. Some may not have been sent if you have reached the linit of your account.");
			}
			else
			{
				Utility.ShowAlert("Emails have been sent successfully.");
			}

		}
	}
}
