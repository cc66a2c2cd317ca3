/*
 * Gallery page code-behind, described in its attribute as obsolete, that keeps the injected
 * WebBrowserViewModel for its markup's bindings.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("(Obsolete) Embedded browser.", SymbolRegular.Globe24)]
    public partial class WebBrowserPage : INavigableView<WebBrowserViewModel>
    {
        public WebBrowserViewModel ViewModel { get; }

        public WebBrowserPage(WebBrowserViewModel viewModel)
        {
            ViewModel = viewModel;
            // Bindings resolve against the page itself, so markup reaches view-model data through
            // the ViewModel path.
            DataContext = this;

            InitializeComponent();
        }
    }
}
