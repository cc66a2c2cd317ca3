/*
 * Gallery page code-behind that keeps the injected ImageViewModel and lets its markup bind through
 * the page's ViewModel property.
 */
using Wpf.Ui.Controls;
using Wpf.Ui.Gallery.ViewModels.Pages.Media;

namespace Wpf.Ui.Gallery.Views.Pages.Media
{
    [ControlsLookup.GalleryPage("Image presenter.", SymbolRegular.Image24)]
    public partial class ImagePage : INavigableView<ImageViewModel>
    {
        public ImageViewModel ViewModel { get; }

        public ImagePage(ImageViewModel viewModel)
        {
            ViewModel = viewModel;
            // The page, not the view model, is the data context, so binding paths start at
            // ViewModel.
            DataContext = this;

            InitializeComponent();
        }
    }
}
