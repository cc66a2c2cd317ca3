using Wpf.Ui.Controls;

namespace Wpf.Ui.Gallery.ControlsLookup;

/// <summary>
/// Marks a page for the page list, with its description and icon.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class GalleryPageAttribute : Attribute
{
    public string Description { get; }
    public SymbolRegular Icon { get; }

    public GalleryPageAttribute(string description, SymbolRegular symbol)
    {
        Description = description;
        Icon = symbol;
    }
}
