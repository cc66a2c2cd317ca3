/*
 * Gallery page code-behind that stores the WebViewViewModel from its constructor as ViewModel for
 * the markup's bindings.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class MailChimp : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public MailChimp(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // Assigned before InitializeComponent so bindings created while loading the markup
            // resolve through this page's ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
