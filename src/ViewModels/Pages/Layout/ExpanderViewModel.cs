using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Gallery.ViewModels.Pages.Layout;

public partial class ExpanderViewModel : ObservableObject
{
}
