using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using NORMEMEX.Views.Configs;

namespace NORMEMEX.Views.Configs
{
    public partial class DALISettingSubpage : UserControl
    {
        private class ControlBuilders
        {
            public static object BuildStatusLabel(IServiceProvider serviceProvider)
            {
                var label = new Label();
                label.FontSize = 13d;
                label.Bind(ContentControl.ContentProperty, new Avalonia.Data.Binding("Name") { StringFormat = "{0}" });
                return label;
            }

            public static object BuildTabTemplate(IServiceProvider serviceProvider)
            {
                var nameScope = new NameScope();
                var dockPanel = new DockPanel();
                // The name scope sits on the root so the tab control can find the named parts
                // below when the template is applied.
                NameScope.SetNameScope(dockPanel, nameScope);

                var scrollViewer = new ScrollViewer();
                // Added before the content presenter, which as the DockPanel's last child fills
                // whatever space the strip leaves.
                dockPanel.Children.Add(scrollViewer);
                // Docks the strip on the side set by the tab control's TabStripPlacement.
                scrollViewer.Bind(DockPanel.DockProperty, new TemplateBinding(TabControl.TabStripPlacementProperty));
                // Template priority lets styles and local values override these defaults.
                scrollViewer.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);

                var itemsPresenter = new ItemsPresenter();
                scrollViewer.Content = itemsPresenter;
                // The tab control finds this part only by this exact name, as with the content
                // host below.
                itemsPresenter.Name = "PART_ItemsPresenter";
                nameScope.Register("PART_ItemsPresenter", itemsPresenter);
                itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));

                var contentPresenter = new ContentPresenter();
                dockPanel.Children.Add(contentPresenter);
                contentPresenter.Name = "PART_SelectedContentHost";
                nameScope.Register("PART_SelectedContentHost", contentPresenter);
                // The control's Padding spaces only the selected page, not the strip.
                contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(TabControl.HorizontalContentAlignmentProperty));
                contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(TabControl.VerticalContentAlignmentProperty));
                contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TabControl.SelectedContentProperty));
                contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(TabControl.SelectedContentTemplateProperty));

                return dockPanel;
            }
        }
    }
}
