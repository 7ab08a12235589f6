using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using NORMEMEX.ViewModels.INFC;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace NORMEMEX.Views.INFC;

public partial class ConfigControlView : UserControl
{
    public ConfigControlView()
    {
        InitializeComponent();
        FunctionTabs.Template = TabTemplate;
    }

    /// <summary>
    /// One shared template; the builder runs on each application and creates a fresh tree for
    /// every TabControl that uses it.
    /// </summary>
    private static readonly FuncControlTemplate<TabControl> TabTemplate = new FuncControlTemplate<TabControl>(BuildRoot);

    private static Control BuildRoot(TabControl tabControl, INameScope scope)
    {
        var root = new Grid();
        // Tab strip column is fixed at 200 pixels; the page column takes all remaining width.
        root.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(200d, GridUnitType.Pixel)));
        root.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1d, GridUnitType.Star)));

        var scrollViewer = new ScrollViewer();
        root.Children.Add(scrollViewer);
        // Template priority, as values from a XAML template get, so local values on these
        // parts still win.
        scrollViewer.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
        scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);

        var itemsPresenter = new ItemsPresenter();
        scrollViewer.Content = itemsPresenter;
        itemsPresenter.Name = "PART_ItemsPresenter";
        // Name must match the part name the TabControl looks up in the template name scope.
        scope.Register("PART_ItemsPresenter", itemsPresenter);
        itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty), BindingPriority.Template);
        itemsPresenter.Bind(DockPanel.DockProperty, new TemplateBinding(TabControl.TabStripPlacementProperty), BindingPriority.Template);

        var contentGrid = new Grid();
        root.Children.Add(contentGrid);
        contentGrid.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
        contentGrid.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);

        var contentHost = new ContentPresenter();
        contentGrid.Children.Add(contentHost);
        contentHost.Name = "PART_SelectedContentHost";
        scope.Register("PART_SelectedContentHost", contentHost);
        // The control's Padding becomes space around the selected page.
        contentHost.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty), BindingPriority.Template);
        contentHost.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(TabControl.HorizontalContentAlignmentProperty), BindingPriority.Template);
        contentHost.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(TabControl.VerticalContentAlignmentProperty), BindingPriority.Template);
        // Only the selected tab's content is shown.
        contentHost.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TabControl.SelectedContentProperty), BindingPriority.Template);
        contentHost.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(TabControl.SelectedContentTemplateProperty), BindingPriority.Template);

        return root;
    }
}
