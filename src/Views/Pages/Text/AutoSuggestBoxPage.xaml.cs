/*
 * Code-behind for a page that keeps the view model it is given and makes itself the DataContext,
 * so XAML bindings reach the model through the ViewModel property.
 */
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Text;

namespace Wpf.Ui.Gallery.Views.Pages.Text;

[ControlsLookup.GalleryPage("Control with suggestions.", SymbolRegular.VisualStudioCode20)]
public partial class AutoSuggestBoxPage : Page, INavigableView<AutoSuggestBoxViewModel>
{
    public AutoSuggestBoxViewModel ViewModel { get; }

    public AutoSuggestBoxPage(AutoSuggestBoxViewModel viewModel)
    {
        ViewModel = viewModel;
        DataContext = this;

        InitializeComponent();
    }
}
