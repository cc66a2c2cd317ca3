/*
 * Gallery page code-behind that takes a WebViewViewModel in its constructor and exposes it to its
 * markup as ViewModel.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class TaltanoPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public TaltanoPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // The page is its own data context, set before the markup loads, so bindings go
            // through ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
