/*
 * Finds by reflection every type that carries GalleryPageAttribute, and yields one GalleryPage per
 * type with the attribute's description and icon.
 */
using System.Reflection;
using Wpf.Ui.Controls;

namespace Wpf.Ui.Gallery.ControlsLookup;

/// <summary>
/// Every page of the program that carries a GalleryPage attribute.
/// </summary>
internal static class ControlPages
{
    public static IEnumerable<GalleryPage> All()
    {
        foreach (Type type in GalleryAssembly.Asssembly.GetTypes())
        {
            GalleryPageAttribute attribute = type.GetCustomAttribute<GalleryPageAttribute>();
            if (attribute != null)
            {
                // Replace removes every "Page" in the type name, not only a trailing one:
                // CustomerPage gives Customer.
                yield return new GalleryPage(type.Name.Replace("Page", ""), attribute.Description, attribute.Icon, type);
            }
        }
    }
}

/// <summary>
/// An immutable record; its positional values are set once by ControlPages.All.
/// </summary>
internal record GalleryPage(string Name, string Description, SymbolRegular Icon, Type PageType);
