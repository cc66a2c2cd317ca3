/*
 * Gallery page code-behind that holds the WebViewViewModel given to its constructor and serves as
 * the binding source for its markup.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class FollowUpdatePage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public FollowUpdatePage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Set ahead of InitializeComponent so markup bindings resolve immediately against this
            // page and its ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
