global using Wpf.Ui.Gallery.ViewModels.Pages;
global using Wpf.Ui.Gallery.Views.Pages;
