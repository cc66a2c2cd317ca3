/*
 * Collects up to three text answers in a small dialog and returns them through
 * Application.Current.Properties under QUESTIONANSWER1 to QUESTIONANSWER3. The constructor blanks
 * the first two keys, and the on-screen buttons append to or clear the first box. Submitting by
 * button or Enter copies all three boxes into the keys and closes; cancelling blanks the first two
 * keys and closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Wpf.Ui.Gallery.Services.Contracts;

namespace Wpf.Ui.Gallery.Views.Windows;
public partial class CreditCard : Wpf.Ui.Controls.FluentWindow, IWindow
{
    public CreditCard()
    {
        InitializeComponent();
        // The first two keys are blanked when the dialog opens, so a caller reading them after a
        // close without submit gets empty text and not an earlier answer.
        Application.Current.Properties["QUESTIONANSWER1"] = "";
        Label2.Visibility = Visibility.Collapsed;
        Application.Current.Properties["QUESTIONANSWER2"] = "";
        tbLabel1.Focus();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Button button = (Button)sender;
        tbLabel1.Text = tbLabel1.Text + button.Content;
        tbLabel1.Focus();
    }
    private void Button_Click_Del(object sender, RoutedEventArgs e)
    {
        // Clears the whole first box, not just its last character.
        tbLabel1.Text = "";
        tbLabel1.Focus();
    }

    private void LoginClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
        Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
        Application.Current.Properties["QUESTIONANSWER3"] = tbLabel3.Text;
        Close();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["QUESTIONANSWER1"] = "";
        Application.Current.Properties["QUESTIONANSWER2"] = "";
        Close();
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Tab and Enter in the first box move to the second box only while it is Visible; Enter in
        // the second box submits.
        if (e.Key == Key.Tab &&  tbLabel1.IsFocused == true && tbLabel2.Visibility == Visibility.Visible)
        {
            tbLabel2.Focus();
            e.Handled = true;
        }

        if (e.Key == Key.Enter && tbLabel1.IsFocused == true && tbLabel2.Visibility == Visibility.Visible)
        {
            tbLabel2.Focus();
            e.Handled = true;
        }
        else if (e.Key == Key.Enter && tbLabel2.IsFocused == true && tbLabel2.Visibility == Visibility.Visible)
        {
            Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
            Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
            Application.Current.Properties["QUESTIONANSWER3"] = tbLabel3.Text;
            Close();
            e.Handled = true;
        }
        else if (e.Key == Key.Enter && tbLabel1.IsFocused == true && tbLabel2.Visibility == Visibility.Hidden)
        {
            // Enter in the first box submits at once when the second box is Hidden. A Collapsed
            // second box matches none of these branches.
            Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
            Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
            Application.Current.Properties["QUESTIONANSWER3"] = tbLabel3.Text;
            Close();
            e.Handled = true;

        }

    }

}
