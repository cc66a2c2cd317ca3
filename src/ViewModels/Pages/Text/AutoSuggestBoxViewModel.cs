using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Gallery.ViewModels.Pages.Text;

public partial class AutoSuggestBoxViewModel : ObservableObject
{
}
