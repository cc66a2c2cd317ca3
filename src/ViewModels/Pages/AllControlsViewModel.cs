/*
 * Exposes, for binding, one navigation card per control page, each copying that page's name, icon,
 * description and page type.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Wpf.Ui.Gallery.ControlsLookup;
using Wpf.Ui.Gallery.Models;

namespace Wpf.Ui.Gallery.ViewModels.Pages;

public partial class AllControlsViewModel : ObservableObject
{
    [ObservableProperty]
    private ICollection<NavigationCard> _navigationCards =
        new ObservableCollection<NavigationCard>(
            ControlPages.All()
                .Select(x => new NavigationCard
                {
                    Name = x.Name,
                    Icon = x.Icon,
                    Description = x.Description,
                    PageType = x.PageType,
                })
                .OrderBy(x => x.Name)
        );
}
