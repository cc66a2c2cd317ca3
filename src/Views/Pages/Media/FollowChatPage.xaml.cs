/*
 * Gallery page code-behind that stores the WebViewViewModel passed to its constructor and exposes
 * it to the page markup.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class FollowChatPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public FollowChatPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Set before InitializeComponent so bindings in the loaded markup resolve against this
            // page and its ViewModel property.
            DataContext = this;

            InitializeComponent();
        }
    }
}
