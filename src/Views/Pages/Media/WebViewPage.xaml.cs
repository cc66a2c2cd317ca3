/*
 * Gallery page code-behind that stores its injected WebViewViewModel, binds its markup to the
 * page, and starts with a black background.
 */
using System.Windows.Media;
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class WebViewPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public WebViewPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = this;
            // Assigned before InitializeComponent, so a Background set on the page in its markup
            // would replace this black brush.
            Background = Brushes.Black;

            InitializeComponent();
        }
    }
}
