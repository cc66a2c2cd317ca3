using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Gallery.ViewModels.Windows;

public partial class EditorWindowViewModel : ObservableObject
{
}
