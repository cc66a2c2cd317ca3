/*
 * Gallery page code-behind that stores its injected WebViewViewModel and exposes it as the
 * read-only ViewModel property.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class TormeDorPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public TormeDorPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Making the page the data context before the markup loads means bindings start from
            // ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
