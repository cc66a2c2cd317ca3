/*
 * Gallery page code-behind whose constructor takes a WebViewViewModel, the same view-model type
 * several other pages in this folder use.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Embedded browser window.", SymbolRegular.Video28)]
    public partial class CreditCardPage : INavigableView<WebViewViewModel>
    {
        public WebViewViewModel ViewModel { get; }

        public CreditCardPage(WebViewViewModel viewModel)
        {
            ViewModel = viewModel;
            // The page is its own data context, so markup bindings reach view-model members
            // through ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
