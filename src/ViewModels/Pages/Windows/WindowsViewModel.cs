using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Gallery.ViewModels.Pages.Windows;

public partial class WindowsViewModel : ObservableObject
{
}
