using CommunityToolkit.Mvvm.ComponentModel;

namespace Wpf.Ui.Gallery.ViewModels.Pages.Media;

public partial class ImageViewModel : ObservableObject
{
}
