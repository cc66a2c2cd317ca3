/*
 * Gallery page code-behind that holds the WebViewViewModel passed in and makes itself the binding
 * source for its markup.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class TimecardPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public TimecardPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Set before InitializeComponent, so markup bindings reach view-model members through
            // the ViewModel path.
            DataContext = this;

            InitializeComponent();
        }
    }
}
