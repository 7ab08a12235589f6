/*
 * Code-behind for the DALI settings subpage, plus static builders that create controls in code
 * instead of markup. BuildRangeItem lays out a slider with its limit labels, a numeric box and a
 * unit label, all bound to Minimum, Maximum, Value and Unit on the data context. BuildStatusLabel
 * shows a Name, and BuildTabTemplate assembles a tab control template whose named parts the tab
 * control looks up.
 */
using Avalonia.Controls;
using NORMEMEX.ViewModels.Controls.Configs;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Controls.Presenters;
using Avalonia.Markup.Xaml;

namespace NORMEMEX.Views.Configs;

public partial class DALISettingSubpage : UserControl
{
    public DALISettingSubpage()
    {
        // Loads the markup for this control; named elements from the markup exist only after this
        // call.
        InitializeComponent();
    }

    private class ControlBuilders
    {
        public static object BuildRangeItem(IServiceProvider serviceProvider)
        {
            // Three columns: the slider area takes the remaining width, the numeric box 200 px and
            // the unit label 32 px.
            var root = new Grid { Height = 64 };
            root.ColumnDefinitions.Add(new ColumnDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition(200, GridUnitType.Pixel));
            root.ColumnDefinitions.Add(new ColumnDefinition(32, GridUnitType.Pixel));

            var rangePanel = new Grid();
            Grid.SetColumn(rangePanel, 0);
            rangePanel.RowDefinitions.Add(new RowDefinition());
            rangePanel.RowDefinitions.Add(new RowDefinition());
            root.Children.Add(rangePanel);

            // The slider and the numeric box share the Minimum, Maximum and Value bindings, so
            // both show the same range and value.
            var slider = new Slider { Height = 48 };
            Grid.SetRow(slider, 0);
            slider.Bind(RangeBase.MaximumProperty, new Binding("Maximum"));
            slider.Bind(RangeBase.MinimumProperty, new Binding("Minimum"));
            slider.Bind(RangeBase.ValueProperty, new Binding("Value"));
            rangePanel.Children.Add(slider);

            var limitsPanel = new Grid();
            Grid.SetRow(limitsPanel, 1);
            limitsPanel.ColumnDefinitions.Add(new ColumnDefinition());
            limitsPanel.ColumnDefinitions.Add(new ColumnDefinition());
            rangePanel.Children.Add(limitsPanel);

            var minimumLabel = new Label { HorizontalContentAlignment = HorizontalAlignment.Left };
            Grid.SetColumn(minimumLabel, 0);
            // The two labels sit under the slider and show its limits, left and right aligned.
            minimumLabel.Bind(ContentControl.ContentProperty, new Binding("Minimum") { StringFormat = "{0}" });
            limitsPanel.Children.Add(minimumLabel);

            var maximumLabel = new Label { HorizontalContentAlignment = HorizontalAlignment.Right };
            Grid.SetColumn(maximumLabel, 1);
            maximumLabel.Bind(ContentControl.ContentProperty, new Binding("Maximum") { StringFormat = "{0}" });
            limitsPanel.Children.Add(maximumLabel);

            var valueInput = new NumericUpDown
            {
                Height = 42,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 8, 0),
                Increment = 1m,
                FormatString = "0",
                ShowButtonSpinner = false
            };
            Grid.SetColumn(valueInput, 1);
            valueInput.Bind(NumericUpDown.MinimumProperty, new Binding("Minimum"));
            valueInput.Bind(NumericUpDown.MaximumProperty, new Binding("Maximum"));
            // LostFocus holds the typed number back from Value until the box loses focus, so
            // partial input is not pushed while typing.
            valueInput.Bind(NumericUpDown.ValueProperty, new Binding("Value") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            root.Children.Add(valueInput);

            var unitLabel = new Label
            {
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontSize = 14,
                FontWeight = FontWeight.SemiBold
            };
            Grid.SetColumn(unitLabel, 2);
            unitLabel.Bind(ContentControl.ContentProperty, new Binding("Unit"));
            root.Children.Add(unitLabel);

            return root;
        }

        public static object BuildStatusLabel(IServiceProvider serviceProvider)
        {
            var label = new Label();
            label.FontSize = 13d;
            // Shows the data context's Name at font size 13.
            label.Bind(ContentControl.ContentProperty, new Avalonia.Data.Binding("Name") { StringFormat = "{0}" });
            return label;
        }

        public static object BuildTabTemplate(IServiceProvider serviceProvider)
        {
            // The template gets its own name scope, so the PART_ names registered below are
            // resolved within it.
            var nameScope = new NameScope();
            var dockPanel = new DockPanel();
            NameScope.SetNameScope(dockPanel, nameScope);

            var scrollViewer = new ScrollViewer();
            dockPanel.Children.Add(scrollViewer);
            scrollViewer.Bind(DockPanel.DockProperty, new TemplateBinding(TabControl.TabStripPlacementProperty));
            // Set at template priority, so a local value on the control outranks these defaults;
            // the strip's dock side follows TabStripPlacement.
            scrollViewer.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);

            var itemsPresenter = new ItemsPresenter();
            scrollViewer.Content = itemsPresenter;
            itemsPresenter.Name = "PART_ItemsPresenter";
            // TabControl finds its item strip and its content host by these PART_ names.
            nameScope.Register("PART_ItemsPresenter", itemsPresenter);
            itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));

            var contentPresenter = new ContentPresenter();
            // Added last, so with the dock panel's default last-child fill it takes the space left
            // beside the strip.
            dockPanel.Children.Add(contentPresenter);
            contentPresenter.Name = "PART_SelectedContentHost";
            nameScope.Register("PART_SelectedContentHost", contentPresenter);
            contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
            contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(TabControl.HorizontalContentAlignmentProperty));
            contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(TabControl.VerticalContentAlignmentProperty));
            // Shows the selected tab's content with that tab's content template.
            contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(TabControl.SelectedContentProperty));
            contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(TabControl.SelectedContentTemplateProperty));

            return dockPanel;
        }
    }
}
