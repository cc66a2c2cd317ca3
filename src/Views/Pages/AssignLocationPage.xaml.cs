/*
 * Lets an operator look up one ticket by number for the configured store, record a rack location
 * on it, log the outcome in the History box and, when configured, notify the customer. Search runs
 * a parameterised INVOICE/CUSTOMER query through dataCollectionGrid and remembers the number it
 * found in loadedOrderNo. Assign and the plant and alteration handlers write to that loaded row
 * only while the search box still shows the same number. After a save the page clears the search
 * box and makes Search the default button again, so Enter alternates between searching and
 * assigning. The grid height follows the main window height minus a fixed offset, with 130 more
 * held back while the on-screen keyboard is shown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Gallery.ViewModels.Pages;

namespace Wpf.Ui.Gallery.Views.Pages
{
  public partial class AssignLocationPage : Page, Wpf.Ui.Controls.INavigableView<DashboardViewModel>
  {
    /// <summary>
    /// Used to navigate back to the dashboard and to record the transaction line written on assign.
    /// </summary>
    public DashboardViewModel ViewModel { get; }

    /// <summary>
    /// One instance serves every search, assign and save on this page; the column getters and
    /// setters below act on the rows of its last load.
    /// </summary>
    private TableDataAccessSQLServerPage dataCollectionGrid;
    private Utility utility;

    /// <summary>
    /// Space subtracted from the main window height to size dgGrid, plus 130 while KeyboardGrid is
    /// visible: a 900-high window gives 550 with the keyboard hidden and 420 with it shown.
    /// </summary>
    private int gridoffset = 350;

    /// <summary>
    /// Stays null until a search finds rows and is reset after Assign, so an assign only goes
    /// through for the ticket number that was actually loaded.
    /// </summary>
    private string loadedOrderNo = null;

    public AssignLocationPage(DashboardViewModel viewModel)
    {
      Globals.currentwindow = "AssignLocationPage";
      this.Background = Globals.PageBackgroundBrush;

      InitializeComponent();
      this.SizeChanged += OnWindowSizeChanged;
      ViewModel = viewModel;

      // The height is set only when the result exceeds 100; otherwise the XAML height stays, e.g.
      // a 500-high window with the keyboard shown gives 20 and leaves dgGrid unchanged.
      if (KeyboardGrid.Visibility == Visibility.Visible)
      {
        if ((Application.Current.MainWindow.Height - (this.gridoffset + 130)) > 100)
          dgGrid.Height = Application.Current.MainWindow.Height - (this.gridoffset + 130);
      }
      else
      {
        if ((Application.Current.MainWindow.Height - this.gridoffset) > 100)
          dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
      }
      dataCollectionGrid = new TableDataAccessSQLServerPage("INVOICE", "ID", this);
      if (Globals.SendEmailReady)
      {
        email.IsChecked = true;
      }

      tbOrderNoSearch.Focus();
    }

    /// <summary>
    /// Appends one paragraph to History; BlockLineHeight makes every line of it exactly lineHeight
    /// high, which keeps log entries compact at the 8 used by callers.
    /// </summary>
    private void AddLineToRichTextBoxGreen(string text, double lineHeight)
    {
      // Create a new Paragraph
      Paragraph paragraph = new Paragraph(new Run(text));

      // Set the line height
      paragraph.LineHeight = lineHeight;

      paragraph.Foreground = new SolidColorBrush(Colors.Black); // Set black color

      paragraph.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;

      // Add the Paragraph to the RichTextBox's Document
      History.Document.Blocks.Add(paragraph);
    }
    /// <summary>
    /// Used for the not-found entries; it builds its paragraph the same way as the success entries.
    /// </summary>
    private void AddLineToRichTextBoxRed(string text, double lineHeight)
    {
      // Create a new Paragraph
      Paragraph paragraph = new Paragraph(new Run(text));

      // Set the line height
      paragraph.LineHeight = lineHeight;

      paragraph.Foreground = new SolidColorBrush(Colors.Black); // Set black color

      paragraph.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;

      // Add the Paragraph to the RichTextBox's Document
      History.Document.Blocks.Add(paragraph);
    }
    /// <summary>
    /// Reapplies the constructor's height rule each time the page is resized.
    /// </summary>
    private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Handle the resize event here
      if (KeyboardGrid.Visibility == Visibility.Visible)
      {
        if ((Application.Current.MainWindow.Height - (this.gridoffset + 130)) > 100)
          dgGrid.Height = Application.Current.MainWindow.Height - (this.gridoffset + 130);
      }
      else
      {
        if ((Application.Current.MainWindow.Height - this.gridoffset) > 100)
          dgGrid.Height = Application.Current.MainWindow.Height - this.gridoffset;
      }
    }

    /// <summary>
    /// On-screen keypad key: appends the clicked Border's Label content to the search box; nothing
    /// happens unless the sender is a Border whose child is a Label.
    /// </summary>
    private void assignbuttontosearh(object sender, MouseButtonEventArgs e)
    {
      var border = sender as Border;
      if (border != null)
      {
        // Access the Label inside the Border (assuming it's set as the Child of the Border)
        var label = border.Child as Label;
        if (label != null)
        {
          tbOrderNoSearch.Text = tbOrderNoSearch.Text + label.Content.ToString();
        }
      }
    }
    private void Button_Click_Cancel(object sender, RoutedEventArgs e)
    {
      ViewModel.OnCardClick("Dashboard");
    }
    private void Button_Click_Close(object sender, RoutedEventArgs e)
    {
      ViewModel.OnCardClick("Dashboard");
    }
    private void dgGridSearch_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
    }
    /// <summary>
    /// Toggles the keyboard, then sizes the grid in two passes: the first clamps at zero and the
    /// second overrides it only above 100. Example: a 400-high window showing the keyboard gives
    /// max(0, -80) = 0, the second pass skips, and the grid ends at 0.
    /// </summary>
    private void Button_ClickKeyboard(object sender, RoutedEventArgs e)
    {
      if (KeyboardGrid.Visibility == Visibility.Visible)
      {
        KeyboardGrid.Visibility = Visibility.Hidden;
        dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - gridoffset);
      }
      else
      {
        KeyboardGrid.Visibility = Visibility.Visible;
        dgGrid.Height = Math.Max(0, Application.Current.MainWindow.Height - (this.gridoffset + 130));
      }
      if (KeyboardGrid.Visibility == Visibility.Visible)
      {
        if ((Application.Current.MainWindow.Height - (this.gridoffset + 130)) > 100)
          dgGrid.Height = Application.Current.MainWindow.Height - (this.gridoffset + 130);
      }
      else
      {
        if ((Application.Current.MainWindow.Height - this.gridoffset) > 100)
          dgGrid.Height = Application.Current.MainWindow.Height - gridoffset;
      }
    }
    private void Button_Click_Save(object sender, RoutedEventArgs e)
    {
    }
    private void Button_Click_Delete(object sender, RoutedEventArgs e)
    {
    }
    /// <summary>
    /// Keypad backspace: clicking the key would move focus, so the element focused in the first
    /// application window is looked up and refocused before its last character is removed; an empty
    /// text box is left as is.
    /// </summary>
    private void deletebuttontosearh(object sender, MouseButtonEventArgs e)
    {
      // Get the currently focused element
      IInputElement focusedElement = FocusManager.GetFocusedElement(Application.Current.Windows[0]);

      // Keep the element focused
      Keyboard.Focus(focusedElement);

      // Remove the last character of the focused text box
      if (focusedElement is TextBox textBox && textBox.Text.Length > 0)
      {
        textBox.Text = textBox.Text.Substring(0, textBox.Text.Length - 1);
      }
    }
    private void Button_Click_Add(object sender, RoutedEventArgs e)
    {
    }
    /// <summary>
    /// Does nothing unless a store number is set and the box holds text; the store and ticket
    /// number are passed as query parameters rather than joined into the SQL text.
    /// </summary>
    private void Button_ClickSearch(object sender, RoutedEventArgs e)
    {
      if (Globals.StoreNo != null && tbOrderNoSearch.Text.Length > 0)
      {
        string OrderNo = tbOrderNoSearch.Text;

        string query = "SELECT I.ID,I.ORDERNO,I.ACCT,I.NAME,cast(I.datein as date) AS DATEIN,I.DATESLOTTED,I.STATUS,I.LOCATION,I.GUID,I.STORE,C.EMAIL,I.QTY,C.ROUTE "
                     + "FROM INVOICE I "
                     + "INNER JOIN CUSTOMER C ON C.STORE = I.STORE AND C.ACCT = I.ACCT "
                     + "WHERE I.STORE = @Parameter1 and I.ORDERNO = @Parameter2" + "  ORDER BY I.ORDERNO";

        dataCollectionGrid.LoadDataTableFromSQL(query, Globals.StoreNo, OrderNo, "", "");

        if (dataCollectionGrid.FoundRows())
        {
          loadedOrderNo = OrderNo;
          Pieces.Text = dataCollectionGrid.GetColumnByName("QTY");
          // With sendplant ticked the location keeps "PLANT" so the automatic assign below uses
          // it.
          if (sendplant.IsChecked != true)
          {
            tbLOCATION.Text = "";
          }
          // Swapping the default button makes Enter trigger Assign next, while focus moves to the
          // location box.
          btnSearch.IsDefault = false;
          btnAssign.IsDefault = true;
          tbLOCATION.Focus();

          // A route other than empty or "0" marks the ticket for delivery, which selects the
          // delivery wording of the notification.
          if (dataCollectionGrid.GetColumnByName("ROUTE") != "" && dataCollectionGrid.GetColumnByName("ROUTE") != "0")
          {
            delivery.IsChecked = true;
          }
        }
        else
        {
          AddLineToRichTextBoxRed("Ticket # " + OrderNo + " Not Found!\n ", 8);
          SystemSounds.Beep.Play();
          SystemSounds.Beep.Play();
          tbOrderNoSearch.Text = "";
          tbOrderNoSearch.Focus();
        }


        // Bound in both branches, so a not-found search shows the empty result.
        dgGrid.ItemsSource = dataCollectionGrid.dt.DefaultView;
        // With sendplant ticked a search assigns at once; Button_ClickAssign still checks for
        // found rows and a matching ticket number itself.
        if (bool.Equals(sendplant.IsChecked, true))
        {
          Button_ClickAssign(sender, e);
        }

      }
    }
    private void Button_ClickClear(object sender, RoutedEventArgs e)
    {
      tbOrderNoSearch.Text = "";
      tbOrderNoSearch.Focus();
    }
    /// <summary>
    /// Writes the location onto the row loaded by the last search, saves it, logs it and may notify
    /// the customer, then resets the page for the next ticket.
    /// </summary>
    private void Button_ClickAssign(object sender, RoutedEventArgs e)
    {
      string OrderNo = tbOrderNoSearch.Text;

      // Assign works on the row the last search loaded, only while the box still holds that ticket
      // number; otherwise it logs "Not Found" and beeps instead of saving.
      if (dataCollectionGrid.FoundRows() && OrderNo == loadedOrderNo)
      {
        // The transaction is recorded before the row is changed and carries the location and the
        // current user.
        ViewModel.TransactionChanges("Assigned Location to " + tbLOCATION.Text.ToString() + " by " + Globals.UserID, dataCollectionGrid.GetColumnByName("ACCT"), dataCollectionGrid.GetColumnByName("ORDERNO"), "CHANGE");
        // Stored as text in a 12-hour form with AM/PM, e.g. 14:05:09 becomes "2:05:09 PM" after
        // the date part.
        dataCollectionGrid.SetColumnByName("DATESLOTTED", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
        dataCollectionGrid.SetColumnByName("LOCATION", tbLOCATION.Text.ToString());
        // PLANT and ALTERATION leave STATUS untouched; any other location sets it to "R".
        if (tbLOCATION.Text.ToString() != "PLANT" && tbLOCATION.Text.ToString() != "ALTERATION")
        {
          dataCollectionGrid.SetColumnByName("STATUS", "R");
        }

        // Saved once, after all three columns are set.
        dataCollectionGrid.Save();
        AddLineToRichTextBoxGreen("Ticket # " + OrderNo + " Assigned to " + tbLOCATION.Text.ToString() + "\n ", 8);

        string email = dataCollectionGrid.GetColumnByName("EMAIL");
        // Only with SendWithTwilio set: an address containing "@" goes through SendEmailTwilio,
        // any other non-empty value through SendEmail; with the flag off nothing is sent. The
        // delivery checkbox picks the message wording in both branches.
        if (Globals.SendWithTwilio && email.IndexOf("@") > -1)
        {
          if (delivery.IsChecked == true)
          {
            Utility.SendEmailTwilio(dataCollectionGrid.GetColumnByName("EMAIL"), "Delivery Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready for Delivery. " + Globals.StoreCity);
            AddLineToRichTextBoxGreen(" >> " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
          }
          else
          {
            Utility.SendEmailTwilio(dataCollectionGrid.GetColumnByName("EMAIL"), "Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready to Pickup at the Store. " + Globals.StoreCity);
            AddLineToRichTextBoxGreen(" >> " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
          }
        }
        else if (Globals.SendWithTwilio && email != "")
        {
          if (delivery.IsChecked == true)
          {
            Utility.SendEmail(dataCollectionGrid.GetColumnByName("EMAIL"), "Delivery Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready for Delivery. " + Globals.StoreCity);
            AddLineToRichTextBoxGreen(" >> " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
          }
          else
          {
            Utility.SendEmail(dataCollectionGrid.GetColumnByName("EMAIL"), "Ticket Ready at " + Globals.StoreName, "Your Ticket at " + Globals.StoreName + " is Ready to Pickup at the Store. " + Globals.StoreCity);
            AddLineToRichTextBoxGreen(" >> " + dataCollectionGrid.GetColumnByName("EMAIL") + " \n ", 8);
          }
        }

        tbOrderNoSearch.Text = "";
        // Cleared so a second Assign without a new search falls into the not-found branch.
        loadedOrderNo = null;
        // With sendplant ticked "PLANT" stays in the box for the next ticket.
        if (sendplant.IsChecked != true)
        {
          tbLOCATION.Text = "";
        }
        btnSearch.IsDefault = true;
        btnAssign.IsDefault = false;
        tbOrderNoSearch.Focus();
      }
      else
      {
        AddLineToRichTextBoxRed("Ticket # " + OrderNo + " Not Found!\n ", 8);
        SystemSounds.Beep.Play();
        SystemSounds.Beep.Play();
        tbOrderNoSearch.Text = "";
        tbOrderNoSearch.Focus();
      }
    }
    /// <summary>
    /// Sets the location to PLANT and saves it on the loaded row without a transaction record or
    /// notification; because the location is PLANT, the status check below leaves STATUS unchanged.
    /// </summary>
    private void CheckBox_plant(object sender, RoutedEventArgs e)
    {
      tbLOCATION.Text = "PLANT";

      string OrderNo = tbOrderNoSearch.Text;

      if (dataCollectionGrid.FoundRows() && OrderNo == loadedOrderNo)
      {
        dataCollectionGrid.SetColumnByName("DATESLOTTED", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
        dataCollectionGrid.SetColumnByName("LOCATION", tbLOCATION.Text.ToString());
        if (tbLOCATION.Text.ToString() != "PLANT" && tbLOCATION.Text.ToString() != "ALTERATION")
        {
          dataCollectionGrid.SetColumnByName("STATUS", "R");
        }

        dataCollectionGrid.Save();
        AddLineToRichTextBoxGreen("Ticket # " + OrderNo + " Assigned to " + tbLOCATION.Text.ToString() + "\n ", 8);

        tbOrderNoSearch.Text = "";
        if (sendplant.IsChecked != true)
        {
          tbLOCATION.Text = "";
        }
        btnSearch.IsDefault = true;
        btnAssign.IsDefault = false;
        tbOrderNoSearch.Focus();
      }
      else
      {
        AddLineToRichTextBoxRed("Ticket # " + OrderNo + " Not Found!\n ", 8);
        SystemSounds.Beep.Play();
        SystemSounds.Beep.Play();
        tbOrderNoSearch.Text = "";
        tbOrderNoSearch.Focus();
      }
    }
    /// <summary>
    /// Same as the plant handler but with ALTERATION, which likewise leaves STATUS unchanged.
    /// </summary>
    private void CheckBox_alteration(object sender, RoutedEventArgs e)
    {
      tbLOCATION.Text = "ALTERATION";

      string OrderNo = tbOrderNoSearch.Text;

      if (dataCollectionGrid.FoundRows() && OrderNo == loadedOrderNo)
      {
        dataCollectionGrid.SetColumnByName("DATESLOTTED", DateTime.Now.ToString("yyyy-MM-dd h:mm:ss tt"));
        dataCollectionGrid.SetColumnByName("LOCATION", tbLOCATION.Text.ToString());
        if (tbLOCATION.Text.ToString() != "PLANT" && tbLOCATION.Text.ToString() != "ALTERATION")
        {
          dataCollectionGrid.SetColumnByName("STATUS", "R");
        }

        dataCollectionGrid.Save();
        AddLineToRichTextBoxGreen("Ticket # " + OrderNo + " Assigned to " + tbLOCATION.Text.ToString() + "\n ", 8);

        tbOrderNoSearch.Text = "";
        if (sendplant.IsChecked != true)
        {
          tbLOCATION.Text = "";
        }
        btnSearch.IsDefault = true;
        btnAssign.IsDefault = false;
        tbOrderNoSearch.Focus();
      }
      else
      {
        AddLineToRichTextBoxRed("Ticket # " + OrderNo + " Not Found!\n ", 8);
        SystemSounds.Beep.Play();
        tbOrderNoSearch.Text = "";
        tbOrderNoSearch.Focus();
      }
    }
    /// <summary>
    /// Hands the report definition file name to Utility.PrintReport.
    /// </summary>
    private void Button_ClickReport(object sender, RoutedEventArgs e)
    {
      Utility.PrintReport("TicketMarkedToday.xml");

    }
    /// <summary>
    /// The PDF is opened with whatever application the shell associates with it; UseShellExecute is
    /// needed to start a document rather than an executable. A missing file shows an alert and
    /// beeps instead.
    /// </summary>
    private void Button_ClickLabel(object sender, RoutedEventArgs e)
    {
      string filePath = @"C:\Follow2\RackLabels.pdf";
      if (File.Exists(filePath))
      {
        var pdfViewerProcess = new ProcessStartInfo
        {
          FileName = filePath,
          UseShellExecute = true // Ensures the shell opens the file with its associated application
        };

        Process.Start(pdfViewerProcess);
      }
      else
      {
        Utility.ShowAlert("File not found: " + filePath);
        SystemSounds.Beep.Play();
        SystemSounds.Beep.Play();
      }

    }
    /// <summary>
    /// Keeps the location box in step with the sendplant checkbox and returns focus to the search
    /// box, ready for the next ticket.
    /// </summary>
    private void ButtonClickPlant(object sender, RoutedEventArgs e)
    {
      if (sendplant.IsChecked == true)
      {
        tbLOCATION.Text = "PLANT";
      }
      else
      {
        tbLOCATION.Text = "";
      }
      this.tbOrderNoSearch.Focus();

    }
  }
}
