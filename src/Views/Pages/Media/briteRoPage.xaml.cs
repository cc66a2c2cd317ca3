/*
 * Gallery page code-behind that holds the WebViewViewModel given to its constructor and exposes it
 * as ViewModel for binding.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class briteRoPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public briteRoPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Set before the markup loads, so bindings resolve against this page and reach data
            // through ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
