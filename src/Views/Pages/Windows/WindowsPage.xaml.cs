/*
 * Code-behind that keeps its view model, binds XAML to itself and sets a black background before
 * InitializeComponent, so a Background set in the XAML replaces it.
 */
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Windows;

public partial class WindowsPage : Page, INavigableView<WindowsViewModel>
{
    public WindowsViewModel ViewModel { get; }

    public WindowsPage(WindowsViewModel viewModel)
    {
        ViewModel = viewModel;
        DataContext = this;

        Background = Brushes.Black;

        InitializeComponent();
    }
}
