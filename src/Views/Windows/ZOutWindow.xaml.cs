/*
 * Collects four answers into the app-wide Application.Current.Properties keys QUESTIONANSWER1 to
 * QUESTIONANSWER4, which the constructor seeds with "0". Keypad buttons type only into tbLabel1.
 * LoginClick stores all four boxes and closes the window, while Button_Click_1 sets every key to
 * an empty string before closing, so the two exits leave different values behind.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.Services.Contracts;
using Wpf.Ui.Controls;
using Button = System.Windows.Controls.Button;

namespace Wpf.Ui.Gallery.Views.Windows;

public partial class ZOutWindow : FluentWindow, IWindow
{
    
    public ZOutWindow()
    {
        InitializeComponent();
        Application.Current.Properties["QUESTIONANSWER1"]="0";
        Application.Current.Properties["QUESTIONANSWER2"] = "0";
        Application.Current.Properties["QUESTIONANSWER3"] = "0";
        Application.Current.Properties["QUESTIONANSWER4"] = "0";
        
        tbLabel1.Text = "";
        tbLabel2.Text = "";
        tbLabel3.Text = "";
        tbLabel4.Text = "";
       
        tbLabel1.Focus();
       
        
    }
  
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Button btn = (Button)sender;
        // The clicked button's caption is appended as typed text; a button with null Content
        // appends nothing.
        tbLabel1.Text += btn.Content?.ToString();
        // Focus returns to the first box because clicking a keypad button moves focus onto that
        // button.
        tbLabel1.Focus();
    }

    private void Button_Click_Del(object sender, RoutedEventArgs e)
    {
     

        // Only tbLabel1 is cleared; the other three boxes keep their text.
        tbLabel1.Text = "";
        tbLabel1.Focus();


    }
    private void LoginClick(object sender, RoutedEventArgs e)
    {

                // An empty box becomes "0" before storing, so a submitted answer matches the
                // constructor's default rather than an empty string.
                if (tbLabel1.Text=="")
                {
                    tbLabel1.Text = "0";
                }

                Application.Current.Properties["QUESTIONANSWER1"] = tbLabel1.Text;

                if (tbLabel2.Text == "")
                {
                    tbLabel2.Text = "0";
                }

                Application.Current.Properties["QUESTIONANSWER2"] = tbLabel2.Text;
                if (tbLabel3.Text == "")
                {
                    tbLabel3.Text = "0";
                }

                Application.Current.Properties["QUESTIONANSWER3"] = tbLabel3.Text;
                if (tbLabel4.Text == "")
                {
                    tbLabel4.Text = "0";
                }

                Application.Current.Properties["QUESTIONANSWER4"] = tbLabel4.Text;

                if (Application.Current.Properties["QUESTIONANSWER1"] == "" || Application.Current.Properties["QUESTIONANSWER2"] == "")
                {
                
                    Utility.ShowMessage("All Fields can not be empty!  Please enter a Cash and Check Total before Continueing");
                    return ;
                }


                this.Close();
    }

    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        // Empty strings here differ from the "0" defaults, marking the window as left without
        // submitting.
        Application.Current.Properties["QUESTIONANSWER1"] = "";
        Application.Current.Properties["QUESTIONANSWER2"] = "";
        Application.Current.Properties["QUESTIONANSWER3"] = "";
        Application.Current.Properties["QUESTIONANSWER4"] = "";
        this.Close();
    }

 

  
}
