/*
 * Gallery page code-behind that receives a WebViewViewModel from whoever constructs it and exposes
 * it for data binding in the markup.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class FollowSupportPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public FollowSupportPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Bindings resolve against the page, so markup paths begin with ViewModel; this runs
            // before the markup loads.
            DataContext = this;

            InitializeComponent();
        }
    }
}
