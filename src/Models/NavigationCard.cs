/*
 * Holds a card's name, icon, description and page type; the init-only setters fix them when the
 * card is created.
 */
using Wpf.Ui.Controls;

namespace Wpf.Ui.Gallery.Models;

public record NavigationCard
{
    public string Name { get; init; }
    public SymbolRegular Icon { get; init; }
    public string Description { get; init; }
    public Type PageType { get; init; }
}
