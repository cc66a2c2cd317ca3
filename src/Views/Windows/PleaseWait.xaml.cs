/*
 * Shows a waiting window whose status text is set and laid out at construction, exposing the base
 * Loaded event and Show explicitly through IWindow.
 */
using Wpf.Ui.Gallery.Services.Contracts;
using System.Windows;


namespace Wpf.Ui.Gallery.Views.Windows;

/// <summary>
/// Interaction logic for PleaseWait.xaml
/// </summary>
public partial class PleaseWait : IWindow
{

    public PleaseWait()
    {
        InitializeComponent();
        StatusTextBlock.Text = "Processing. Please wait...";
        StatusTextBlock.UpdateLayout();
    }

    event RoutedEventHandler IWindow.Loaded
    {
        add => base.Loaded += value;
        remove => base.Loaded -= value;
    }

    void IWindow.Show() => base.Show();
}
