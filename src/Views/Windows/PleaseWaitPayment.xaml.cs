using Wpf.Ui.Gallery.Services.Contracts;
using System.Windows;


namespace Wpf.Ui.Gallery.Views.Windows;

/// <summary>
/// Interaction logic for PleaseWaitPayment.xaml
/// </summary>
public partial class PleaseWaitPayment : IWindow
{
    /// <summary>
    /// Stays false unless the Cancel button was pressed; callers read it after the window closes.
    /// </summary>
    public bool IsCanceled { get; private set; } = false; // Flag to track cancellation

    public PleaseWaitPayment()
    {
        InitializeComponent();
        StatusTextBlock.Text = "Processing On CC Machine...";
        StatusTextBlock.UpdateLayout();
    }

    /// <summary>
    /// The flag is set before the await, so it is already true while the cancel request runs, and
    /// the window closes only after that request completes.
    /// </summary>
    private async void Button_Click_CancelAsync(object sender, RoutedEventArgs e)
    {
        IsCanceled = true; // Set the flag to true
        var oGP = new GP();
        await oGP.CancelPaymentAsync();
        this.Close(); // Close the window
    }

    event RoutedEventHandler IWindow.Loaded
    {
        add => base.Loaded += value;
        remove => base.Loaded -= value;
    }

    void IWindow.Show() => base.Show();
}
