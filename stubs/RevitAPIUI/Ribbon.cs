// Stand-in for the Revit 2022 host API: the add-in ribbon (tabs, panels, push, pulldown and split buttons, their
// data and contextual help). Written for this project; not the host's code. Plain stand-in: every tab, panel and
// button an add-in creates is mirrored on ComponentManager.Ribbon (AdWindows), so the ribbon reflects them; ids
// follow the host's pattern for add-in controls (tab id = its name, panel "CustomCtrl_%tab%panel", button
// "CustomCtrl_%CustomCtrl_%tab%panel%button"). Commands are not run from the ribbon.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Adw = Autodesk.Windows;

namespace Autodesk.Revit.UI;

internal static class Ribbon
{
    internal const string AddInsTab = "Add-Ins";
    static readonly List<(string Tab, RibbonPanel Panel)> panels = new List<(string, RibbonPanel)>();

    static Adw.RibbonTab Tab(string name) => Adw.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == name);
    internal static void CreateTab(string name)
    {
        if (string.IsNullOrEmpty(name) || Tab(name) != null) throw new ArgumentException("The tab name is empty or a tab with this name exists: " + name);
        Adw.ComponentManager.Ribbon.Tabs.Add(new Adw.RibbonTab { Id = name, Title = name, Name = name });
    }
    internal static RibbonPanel CreatePanel(string tab, string name)
    {
        if (Tab(tab) == null)
        {
            if (tab != AddInsTab) throw new ArgumentException("There is no tab named " + tab);
            CreateTab(tab);
        }
        if (string.IsNullOrEmpty(name) || panels.Any(p => p.Tab == tab && p.Panel.Name == name)) throw new ArgumentException("The panel name is empty or the tab has a panel with this name: " + name);
        var source = new Adw.RibbonPanelSource { Id = "CustomCtrl_%" + tab + "%" + name, Title = name, Name = name };
        Tab(tab).Panels.Add(new Adw.RibbonPanel { Source = source });
        var panel = new RibbonPanel(name, source);
        panels.Add((tab, panel));
        return panel;
    }
    internal static List<RibbonPanel> Panels(string tab) => Tab(tab) == null && tab != AddInsTab ? throw new ArgumentException("There is no tab named " + tab) : panels.Where(p => p.Tab == tab).Select(p => p.Panel).ToList();
}

public partial class RibbonPanel
{
    readonly Adw.RibbonPanelSource source;
    readonly List<RibbonItem> items = new List<RibbonItem>();
    internal RibbonPanel(string name, Adw.RibbonPanelSource source) { Name = name; this.source = source; }
    public string Name { get; }
    public string Title { get => source.Title; set => source.Title = value; }
    /// <summary>
    /// Visible and Enabled are only stored on this object and never reach the AdWindows panel. In
    /// Revit, setting them hides or greys out the panel on the ribbon.
    /// </summary>
    public bool Visible { get; set; } = true;
    public bool Enabled { get; set; } = true;
    public IList<RibbonItem> GetItems() => items.ToList();
    public RibbonItem AddItem(RibbonItemData itemData)
    {
        if (items.Any(i => i.Name == itemData.Name)) throw new ArgumentException("The panel has an item named " + itemData.Name);
        var item = RibbonItem.Create(itemData, source.Id);
        items.Add(item);
        source.Items.Add(item.Item);
        return item;
    }
}

public enum ContextualHelpType { None = 0, Url = 1, ContextId = 2, ChmFile = 3 }

public partial class ContextualHelp
{
    public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
    public ContextualHelpType HelpType { get; set; }
    public string HelpPath { get; set; }
}

public abstract partial class RibbonItemData
{
    ContextualHelp help;
    protected RibbonItemData(string name) { Name = name; }
    public string Name { get; set; }
    public string Text { get; set; }
    public string ToolTip { get; set; }
    public string LongDescription { get; set; }
    public void SetContextualHelp(ContextualHelp contextualHelp) => help = contextualHelp;
    internal ContextualHelp GetContextualHelp() => help;
}

public abstract partial class ButtonData : RibbonItemData
{
    protected ButtonData(string name, string text) : base(name) { Text = text; }
    // Images are kept as objects so that the data loads where WPF is missing (Mono).
    internal object image, largeImage;
    public ImageSource Image { get => (ImageSource)image; set => image = value; }
    public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
}

public partial class PushButtonData : ButtonData
{
    public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
    public string AssemblyName { get; set; }
    public string ClassName { get; set; }
    public string AvailabilityClassName { get; set; }
}

public partial class PulldownButtonData : ButtonData
{
    public PulldownButtonData(string name, string text) : base(name, text) { }
}

public partial class SplitButtonData : PulldownButtonData
{
    public SplitButtonData(string name, string text) : base(name, text) { }
}

public partial class RibbonItem
{
    ContextualHelp help;
    internal Adw.RibbonItem Item { get; set; }
    public string Name { get; internal set; }
    public string ItemText { get => Item.Text; set => Item.Text = value; }
    public string ToolTip { get => Item.ToolTip as string; set => Item.ToolTip = value; }
    public string LongDescription { get => Item.Description; set => Item.Description = value; }
    public bool Enabled { get => Item.IsEnabled; set => Item.IsEnabled = value; }
    public bool Visible { get => Item.IsVisible; set => Item.IsVisible = value; }
    public void SetContextualHelp(ContextualHelp contextualHelp) => help = contextualHelp;
    public ContextualHelp GetContextualHelp() => help;

    internal static RibbonItem Create(RibbonItemData data, string parentId)
    {
        // Only push, pulldown and split button data are accepted here, and any other data throws.
        // In Revit, AddItem also takes radio button groups, text boxes and combo boxes.
        RibbonItem item = data switch
        {
            PushButtonData p => new PushButton { AssemblyName = p.AssemblyName, ClassName = p.ClassName, AvailabilityClassName = p.AvailabilityClassName },
            SplitButtonData => new SplitButton(),
            PulldownButtonData => new PulldownButton(),
            _ => throw new ArgumentException("This kind of ribbon item is not supported by the stand-in."),
        };
        item.Item = item is SplitButton ? new Adw.RibbonSplitButton() : item is PulldownButton ? new Adw.RibbonListButton() : new Adw.RibbonButton();
        item.Name = data.Name;
        item.Item.Id = "CustomCtrl_%" + parentId + "%" + data.Name;
        item.Item.Name = data.Name;
        item.ItemText = data.Text;
        item.ToolTip = data.ToolTip;
        item.LongDescription = data.LongDescription;
        item.help = data.GetContextualHelp();
        if (data is ButtonData bd) { item.Item.image = bd.image; item.Item.largeImage = bd.largeImage; }
        return item;
    }
}

public partial class RibbonButton : RibbonItem
{
    public ImageSource Image { get => Item.Image; set => Item.Image = value; }
    public ImageSource LargeImage { get => Item.LargeImage; set => Item.LargeImage = value; }
}

public partial class PushButton : RibbonButton
{
    public string AssemblyName { get; set; }
    public string ClassName { get; set; }
    public string AvailabilityClassName { get; set; }
}

public partial class PulldownButton : RibbonButton
{
    readonly List<PushButton> buttons = new List<PushButton>();
    public IList<PushButton> GetItems() => buttons.ToList();
    public PushButton AddPushButton(PushButtonData buttonData)
    {
        if (buttons.Any(b => b.Name == buttonData.Name)) throw new ArgumentException("The button has an item named " + buttonData.Name);
        var button = (PushButton)Create(buttonData, Item.Id);
        buttons.Add(button);
        ((Adw.RibbonListButton)Item).Items.Add(button.Item);
        Added(button);
        return button;
    }
    /// <summary>
    /// Adds nothing in this stub. In Revit it puts a separator line between the buttons of the
    /// pulldown list.
    /// </summary>
    public void AddSeparator() { }
    internal virtual void Added(PushButton button) { }
}

public partial class SplitButton : PulldownButton
{
    PushButton current;
    /// <summary>
    /// The flag is only stored, and nothing here changes CurrentButton when a button is used. In
    /// Revit, when the flag is true, the top button follows the last button the user picked.
    /// </summary>
    public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    public PushButton CurrentButton
    {
        get => current;
        set
        {
            current = GetItems().Contains(value) ? value : throw new ArgumentException("The button is not an item of this split button.");
            ((Adw.RibbonSplitButton)Item).Current = value.Item;
        }
    }
    internal override void Added(PushButton button) { if (current == null) CurrentButton = button; }
}
