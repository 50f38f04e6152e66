// Stand-in for the host's AdWindows ribbon (Autodesk.Windows): the ribbon control with its tabs, panels and items.
// Written for this project; not the host's code. Plain stand-in: nothing is drawn; the ribbon holds what the
// add-ins put on it (the UI stand-in adds their tabs, panels and buttons), not the host's own tabs.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows.Media;

[assembly: InternalsVisibleTo("RevitAPIUI")]

namespace Autodesk.Windows;

public static partial class ComponentManager
{
    public static RibbonControl Ribbon { get; } = new RibbonControl();
}

public partial class RibbonControl
{
    public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
}

public partial class RibbonTab
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
}

public partial class RibbonPanel
{
    public RibbonPanelSource Source { get; set; }
}

public partial class RibbonPanelSource
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Name { get; set; }
    public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    public IEnumerator<RibbonItem> GetItemEnumerator() => Items.GetEnumerator();
}

public partial class RibbonItem
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }
    public string Description { get; set; }
    public object ToolTip { get; set; }
    // Images are kept as objects so that the item loads where WPF is missing (Mono); only their users need it.
    internal object image, largeImage;
    public ImageSource Image { get => (ImageSource)image; set => image = value; }
    public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    public bool IsEnabled { get; set; } = true;
    public bool IsVisible { get; set; } = true;
}

public partial class RibbonButton : RibbonItem { }

public partial class RibbonListButton : RibbonButton
{
    public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
}

public partial class RibbonSplitButton : RibbonListButton
{
    public RibbonItem Current { get; set; }
}
