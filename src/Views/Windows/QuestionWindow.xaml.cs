/*
 * Collects up to two typed answers and passes them back through Application.Current.Properties
 * under QUESTIONANSWER1 and QUESTIONANSWER2. The constructor blanks both keys, so after the window
 * closes a caller reads empty strings unless the user confirmed. On-screen buttons append their
 * Content to the first box, and key handling moves focus or confirms.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Wpf.Ui.Gallery.Services.Contracts;
using Wpf.Ui.Gallery.Views.Pages;

namespace Wpf.Ui.Gallery.Views.Windows;


public partial class QuestionWindow : IWindow
{



    public QuestionWindow()
    {
        InitializeComponent();

        
        // Blanking here keeps a previous dialog's answers from surviving if this window is closed
        // without confirming.
        Application.Current.Properties["QUESTIONANSWER1"] = "";
        Label2.Visibility = Visibility.Collapsed;


        Application.Current.Properties["QUESTIONANSWER2"] = "";
        tbLabel1.Focus();

    }



    private void Button_Click(object sender, RoutedEventArgs e)
    {
        var button = (Button)sender;
        // Appends the clicked button's Content, so Content 7 after text 12 gives 127; focus
        // returns to the box so typing continues.
        tbLabel1.Text = tbLabel1.Text + button.Content;
        tbLabel1.Focus();
    }
    private void Button_Click_Del(object sender, RoutedEventArgs e)
    {
        tbLabel1.Text = "";
        tbLabel1.Focus();
    }

    private void LoginClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
        Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;

        this.Close();
    }


    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        // Cancel stores empty answers before closing, the same values a caller sees when nothing
        // was confirmed.
        Application.Current.Properties["QUESTIONANSWER1"] = "";
        Application.Current.Properties["QUESTIONANSWER2"] = "";
        this.Close();
    }

    private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Tab or Enter in the first box moves to the second only while it is Visible; Handled
        // stops default tab navigation.
        if ((e.Key == Key.Tab) && tbLabel1.IsFocused && (tbLabel2.Visibility == Visibility.Visible))
        {
            tbLabel2.Focus();
            e.Handled = true;
        }
        else if ((e.Key == Key.Enter) && (tbLabel1.IsFocused) && (tbLabel2.Visibility == Visibility.Visible))
        {
            tbLabel2.Focus();
            e.Handled = true;
        }
        else if ((e.Key == Key.Enter) && (tbLabel2.IsFocused) && (tbLabel2.Visibility == Visibility.Visible))
        {
            Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
            Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
            this.Close();
            e.Handled = true;
        }
        else if ((e.Key == Key.Enter) && (tbLabel1.IsFocused) && (tbLabel2.Visibility == Visibility.Hidden))
        {
            // With the second box Hidden, Enter in the first box confirms; the second box's text
            // is still stored.
            Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;
            Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
            this.Close();
            e.Handled = true;
        }
    }
}
