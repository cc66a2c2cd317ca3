/*
 * Logoff page that only stores its view model and builds its XAML. The static timer is shared
 * across instances, and nothing here creates or starts it.
 */
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages;
 
namespace Wpf.Ui.Gallery.Views.Pages;

/// <summary>
/// Interaction logic for LogoffPage.xaml
/// </summary>
public partial class LogoffPage : Page, INavigableView<DashboardViewModel>, System.Windows.Markup.IComponentConnector
{
    public static System.Timers.Timer timer;

    public DashboardViewModel ViewModel
    {
        get;
    }

    public LogoffPage(DashboardViewModel viewModel)
    {
        ViewModel = viewModel;
        InitializeComponent();
    }
 
}
