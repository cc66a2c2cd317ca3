/*
 * Lets the user pick one of four starch levels: each button stores its short code under the STARCH
 * application property and closes the window. Closing the window any other way leaves STARCH
 * unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Gallery.Services.Contracts;

namespace Wpf.Ui.Gallery.Views.Windows;


public partial class StarchWindow : IWindow
{

    
    public StarchWindow()
    {


        InitializeComponent();
        
    }
    private void NoStarchClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["STARCH"] = "NO STR";
        this.Close();

    }
    
    private void LtStarchClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["STARCH"] = "LT STR";
        this.Close();
    }
    private void MedStarchClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["STARCH"] = "MD STR";
        this.Close();
    }
    private void HvyStarchClick(object sender, RoutedEventArgs e)
    {
        Application.Current.Properties["STARCH"] = "HVY STR";
        this.Close();
    }

}
