/*
 * Builds the firmware burning window and replaces parts of its XAML-loaded layout with templates
 * built in code. The constructor sizes and centres the window, runs InitializeComponent, then
 * swaps the status tab control's template and the cell templates of the report grid's fifth and
 * sixth columns. The cell templates bind each row's Result, Success and Reason properties, so any
 * row object shown in that grid needs those members.
 */
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using NORMEMEX.ViewModels.Common;

namespace NORMEMEX.Views.Tools
{
    public partial class FirmwareBurningWindow : Window
    {
        public FirmwareBurningWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Width = 1024;
            Height = 560;

            // This must run before the lines below, because it loads the XAML that creates
            // BurnStatusTabControl and BurnReportDataGrid.
            InitializeComponent();

            // Status pages without a visible tab strip; report cells for the result and the reason.
            BurnStatusTabControl.Template = CreateTabControlTemplate();
            ((DataGridTemplateColumn)BurnReportDataGrid.Columns[4]).CellTemplate = CreateResultTemplate();
            ((DataGridTemplateColumn)BurnReportDataGrid.Columns[5]).CellTemplate = CreateMessageTemplate();
        }

        /// <summary>
        /// Each call returns a new converter instance, with no shared state between callers.
        /// </summary>
        private static NumberElemConverter CreateNumberElemConverter()
        {
            return new NumberElemConverter();
        }

        // Tab strip in a scroll viewer docked by placement, selected tab content below it
        private static FuncControlTemplate<TabControl> CreateTabControlTemplate()
        {
            return new FuncControlTemplate<TabControl>((tabControl, scope) =>
            {
                var dockPanel = new DockPanel();

                var scrollViewer = new ScrollViewer();
                // The scroll viewer's Dock follows TabStripPlacement, so a Top placement docks the
                // strip at the top and leaves the remaining space to the content host.
                scrollViewer[!DockPanel.DockProperty] = tabControl[!TabControl.TabStripPlacementProperty];
                scrollViewer.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
                scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto, BindingPriority.Template);

                // TabControl finds this presenter by the PART_ItemsPresenter name in the template
                // scope, which is why it is registered there.
                var itemsPresenter = new ItemsPresenter { Name = "PART_ItemsPresenter" };
                itemsPresenter.RegisterInNameScope(scope);
                // A height of 0 collapses the tab headers. Because it is set at template priority,
                // a local value on the presenter would take precedence over it.
                itemsPresenter.SetValue(Layoutable.HeightProperty, 0d, BindingPriority.Template);
                itemsPresenter[!ItemsPresenter.ItemsPanelProperty] = tabControl[!ItemsControl.ItemsPanelProperty];
                scrollViewer.Content = itemsPresenter;
                dockPanel.Children.Add(scrollViewer);

                // PART_SelectedContentHost is the name TabControl looks up to display the selected
                // page, so it is also registered in the scope.
                var contentHost = new ContentPresenter { Name = "PART_SelectedContentHost" };
                contentHost.RegisterInNameScope(scope);
                // The TabControl's Padding is applied as this host's Margin, which insets the page
                // content.
                contentHost[!Layoutable.MarginProperty] = tabControl[!TemplatedControl.PaddingProperty];
                contentHost[!ContentPresenter.HorizontalContentAlignmentProperty] = tabControl[!TabControl.HorizontalContentAlignmentProperty];
                contentHost[!ContentPresenter.VerticalContentAlignmentProperty] = tabControl[!TabControl.VerticalContentAlignmentProperty];
                contentHost[!ContentPresenter.ContentProperty] = tabControl[!TabControl.SelectedContentProperty];
                contentHost[!ContentPresenter.ContentTemplateProperty] = tabControl[!TabControl.SelectedContentTemplateProperty];
                dockPanel.Children.Add(contentHost);

                return dockPanel;
            });
        }

        // Read-only, wrapping text centred in its cell
        private static FuncDataTemplate<object> CreateMessageTemplate()
        {
            return new FuncDataTemplate<object>((_, _) =>
            {
                var grid = new Grid();

                // The text box is read-only, so users can select and copy the text but not edit
                // it.
                var textBox = new TextBox
                {
                    IsReadOnly = true,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    BorderThickness = new Avalonia.Thickness(0)
                };
                // The binding resolves against the row item that the DataGrid assigns as
                // DataContext.
                textBox.Bind(TextBox.TextProperty, new Binding("Reason"));
                grid.Children.Add(textBox);

                return grid;
            });
        }

        // Green label on success, red label otherwise
        private static FuncDataTemplate<object> CreateResultTemplate()
        {
            return new FuncDataTemplate<object>((_, _) =>
            {
                var grid = new Grid();

                var successLabel = CreateResultLabel(0xFF2ECD76);
                // Both labels fill the same cell and bind the same Result text; the two opposite
                // visibility bindings mean only one shows at a time.
                successLabel.Bind(Avalonia.Visual.IsVisibleProperty, new Binding("Success"));
                grid.Children.Add(successLabel);

                var failureLabel = CreateResultLabel(0xFFE84026);
                // The leading "!" negates Success, so a false value shows the red label.
                failureLabel.Bind(Avalonia.Visual.IsVisibleProperty, new Binding("!Success"));
                grid.Children.Add(failureLabel);

                return grid;
            });
        }

        /// <summary>
        /// The colour is packed ARGB, so 0xFF2ECD76 has alpha FF (opaque) and RGB 2E, CD, 76. Each
        /// label gets its own brush.
        /// </summary>
        private static Label CreateResultLabel(uint color)
        {
            var label = new Label
            {
                Foreground = new ImmutableSolidColorBrush(color),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 12,
                FontWeight = FontWeight.SemiBold
            };
            label.Bind(ContentControl.ContentProperty, new Binding("Result"));
            return label;
        }
    }
}
