/*
 * Gallery page code-behind that takes a WebViewViewModel through its constructor and publishes it
 * as the read-only ViewModel property.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class FollowOnlinePage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public FollowOnlinePage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Making the page the data context means markup bindings must start from ViewModel to
            // reach view-model data.
            DataContext = this;

            InitializeComponent();
        }
    }
}
