/*
 * Hosts an editor window whose XAML bindings reach EditorWindowViewModel through the ViewModel
 * property, because the window is its own data context.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Windows;

namespace Wpf.Ui.Gallery.Views.Windows;
/// <summary>
/// Interaction logic for EditorWindow.xaml
/// </summary>
public partial class EditorWindow : FluentWindow
{
    public EditorWindowViewModel ViewModel { get; init; }

    public EditorWindow(EditorWindowViewModel viewModel)
    {
        ViewModel = viewModel;
        DataContext = this;

        InitializeComponent();
    }
}
