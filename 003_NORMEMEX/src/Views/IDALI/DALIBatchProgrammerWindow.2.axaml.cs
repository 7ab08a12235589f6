using System;
using System.IO;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Avalonia.Svg.Skia;
using Avalonia.Threading;
using NORMEMEX.Models;
using NORMEMEX.Services;
using NORMEMEX.Views;
using ReactiveUI;

namespace NORMEMEX.Views.IDALI;

public partial class DALIBatchProgrammerWindow : Window
{
    /// <summary>
    /// Builds the whole window in code. The name scope is attached to the window and completed only
    /// after BuildBottomArea has registered its named controls, so lookups by name on this window
    /// can find them. Registering a name after Complete is not allowed.
    /// </summary>
    private void InitializeComponent()
    {
        Focusable = true;
        Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://NORMEMEX/Assets/favicon.ico")));
        Title = "DALI Programming";

        var nameScope = new NameScope();

        var workspaceGrid = new Grid
        {
            Margin = new Thickness(0, 8, 0, 0),
            RowDefinitions = new RowDefinitions("108,2,*")
        };
        workspaceGrid.Children.Add(BuildTopArea());
        workspaceGrid.Children.Add(BuildBottomArea(nameScope));

        var tabs = new TabControl { Margin = new Thickness(5, 5, 5, 5) };
        tabs.Items.Add(new TabItem
        {
            Header = new Label { FontSize = 16, Content = "Workspace" },
            Content = workspaceGrid
        });
        Content = tabs;

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    private Control BuildTopArea()
    {
        // The 180-pixel settings column matches the 180-pixel report column in BuildBottomArea, so
        // Settings lines up above Report.
        var topGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,180") };
        Grid.SetRow(topGrid, 0);

        var fileInfo = new StackPanel();
        fileInfo.Children.Add(CreateFileInfoText("ImportFileName"));
        fileInfo.Children.Add(CreateFileInfoText("ImportFilePath"));
        fileInfo.Children.Add(CreateFileInfoText("ImportSummary"));

        var importContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 2
        };
        importContent.Children.Add(CreateSvgImage("/Assets/icons/ic_file_blue.svg", 18, 18));
        importContent.Children.Add(new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontWeight = FontWeight.Bold,
            FontSize = 14,
            Content = "Import"
        });

        var importButton = new Button
        {
            Background = BrushOf(0x330A59F7),
            Height = 40,
            VerticalContentAlignment = VerticalAlignment.Center,
            Foreground = BrushOf(0xFF0A59F7),
            HorizontalAlignment = HorizontalAlignment.Right,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Content = importContent
        };
        // A leading "!" negates the bound boolean. The import button is therefore disabled while
        // programming runs, so the configuration cannot change mid-run.
        importButton.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        importButton.Bind(Button.CommandProperty, new Binding("ImportCommand"));
        Grid.SetColumn(importButton, 1);

        var importGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,200") };
        importGrid.Children.Add(fileInfo);
        importGrid.Children.Add(importButton);

        var importSection = new HeaderedContentControl
        {
            Margin = new Thickness(0, 0, 8, 0),
            Header = "Import File",
            Content = importGrid
        };
        Grid.SetColumn(importSection, 0);
        topGrid.Children.Add(importSection);

        var settingsPanel = new StackPanel();
        settingsPanel.Children.Add(CreateCheckRow("IncludeUnaddressed", new Label
        {
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center,
            Content = "Include Unaddressed"
        }));

        var deleteAddressRow = CreateCheckRow("DeleteAddress", new Label
        {
            Foreground = BrushOf(0xFFFF0000),
            FontWeight = FontWeight.SemiBold,
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center,
            Content = "Delete Address"
        });
        // The info button sits in the same row, directly after the Delete Address label.
        deleteAddressRow.Children.Add(CreateSmallIconButton("ShowDeleteAddressInfoCommand", "/Assets/icons/ic_info.svg"));

        var deleteAddressPanel = new StackPanel();
        deleteAddressPanel.Children.Add(deleteAddressRow);
        settingsPanel.Children.Add(deleteAddressPanel);

        var settingsSection = new HeaderedContentControl
        {
            Header = "Settings",
            Content = settingsPanel
        };
        Grid.SetColumn(settingsSection, 1);
        topGrid.Children.Add(settingsSection);

        return topGrid;
    }

    private Control BuildBottomArea(NameScope nameScope)
    {
        // Columns are 200 for config, the remainder for programming and 180 for the report. Each
        // child section sets its own column (0, 1 or 2) inside its builder.
        var bottomGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("200,*,180") };
        Grid.SetRow(bottomGrid, 2);

        bottomGrid.Children.Add(BuildConfigSection());
        bottomGrid.Children.Add(BuildProgrammingArea(nameScope));
        bottomGrid.Children.Add(BuildReportSection());

        return bottomGrid;
    }

    private Control BuildConfigSection()
    {
        // The template ignores its data argument and builds a fresh item for each element of
        // DaliConfigs.
        var configRepeater = new ItemsRepeater
        {
            Layout = new WrapLayout { Orientation = Orientation.Horizontal },
            ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildDaliConfigItem())
        };
        // Disabling the repeater disables all of its items, which locks config selection during
        // programming.
        configRepeater.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        configRepeater.Bind(ItemsRepeater.ItemsSourceProperty, new Binding("DaliConfigs"));

        var configGrid = new Grid();
        configGrid.Children.Add(new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Visible,
            Content = configRepeater
        });

        var configSection = new HeaderedContentControl
        {
            Margin = new Thickness(0, 8, 0, 0),
            Header = "DALI Config",
            Content = configGrid
        };
        Grid.SetColumn(configSection, 0);
        return configSection;
    }

    private Control BuildProgrammingArea(NameScope nameScope)
    {
        // Rows are 32 for the bus state header, the remainder for status and log, and 72 for the
        // start and cancel buttons.
        var programmingGrid = new Grid { RowDefinitions = new RowDefinitions("32,*,72") };

        // Header row: bus state, settings button and short address option
        var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*") };
        Grid.SetRow(headerGrid, 0);

        var keepAddressPanel = new StackPanel
        {
            Spacing = 2,
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };
        keepAddressPanel.Children.Add(CreateCheckRow("KeepShortAddress", new Label
        {
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center,
            Content = "Keep Short Address"
        }));

        var keepAddressGrid = new Grid { HorizontalAlignment = HorizontalAlignment.Right };
        // The Keep Short Address checkbox is disabled during programming, the same as the other
        // options.
        keepAddressGrid.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        Grid.SetColumn(keepAddressGrid, 1);
        keepAddressGrid.Children.Add(keepAddressPanel);
        headerGrid.Children.Add(keepAddressGrid);

        var busStatePanel = new StackPanel { Orientation = Orientation.Horizontal };

        var onlineLabel = new Label { FontSize = 12, FontWeight = FontWeight.SemiBold };
        // StringFormat wraps the count. For example, an OnlineDeviceCount of 3 shows as
        // "Online(3)".
        onlineLabel.Bind(ContentControl.ContentProperty, new Binding("OnlineDeviceCount") { StringFormat = "Online({0})" });
        // The online and offline panels bind to IsOnline and !IsOnline, so exactly one indicator
        // is visible.
        busStatePanel.Children.Add(CreateBusState("IsOnline", 0xFF52C41A, onlineLabel));

        busStatePanel.Children.Add(CreateBusState("!IsOnline", 0xFFFF0000, new Label
        {
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
            Content = "Offline"
        }));

        var settingsPanel = new StackPanel { Orientation = Orientation.Horizontal };
        settingsPanel.Children.Add(new Label { FontSize = 14, FontWeight = FontWeight.SemiBold });

        var settingsButton = new Button
        {
            Margin = new Thickness(4, 0, 0, 0),
            Height = 32,
            Background = BrushOf(0xFFEEEEEE),
            Content = CreateSvgImage("/Assets/icons/ic_setting_blue.svg", 12, 12)
        };
        settingsButton.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        settingsButton.Bind(Button.CommandProperty, new Binding("OpenSettingsCommand"));
        Grid.SetColumn(settingsButton, 1);
        settingsPanel.Children.Add(settingsButton);
        busStatePanel.Children.Add(settingsPanel);

        var busStateGrid = new Grid();
        Grid.SetColumn(busStateGrid, 0);
        busStateGrid.Children.Add(busStatePanel);
        headerGrid.Children.Add(busStateGrid);

        programmingGrid.Children.Add(headerGrid);

        // Status and log area
        var logAreaGrid = new Grid
        {
            Background = BrushOf(0xFFF1F3F5),
            Margin = new Thickness(8, 8, 0, 0),
            RowDefinitions = new RowDefinitions("80,32,*")
        };
        Grid.SetRow(logAreaGrid, 1);

        var statusText = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 18,
            FontWeight = FontWeight.SemiBold
        };
        // The status text colour and its background both come from the view model, so state
        // changes recolour the banner without any code here.
        statusText.Bind(TextBlock.ForegroundProperty, new Binding("StatusForeground"));
        statusText.Bind(TextBlock.TextProperty, new Binding("StatusMessage"));

        var statusGrid = new Grid();
        Grid.SetRow(statusGrid, 0);
        statusGrid.Bind(Panel.BackgroundProperty, new Binding("StatusBackground"));
        statusGrid.Children.Add(statusText);
        logAreaGrid.Children.Add(statusGrid);

        var logToolbar = new StackPanel
        {
            Margin = new Thickness(8, 4, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 4
        };
        Grid.SetRow(logToolbar, 1);
        logToolbar.Children.Add(new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 14,
            Foreground = BrushOf(0xFF999999),
            FontWeight = FontWeight.SemiBold,
            Content = "Log Messages"
        });
        logToolbar.Children.Add(CreateLogButton("ClearLogCommand", "/Assets/icons/ic_clean.svg"));
        logToolbar.Children.Add(CreateLogButton("SaveLogCommand", "/Assets/icons/ic_save_gray.svg"));
        logAreaGrid.Children.Add(logToolbar);

        // The string passed to Register is the key for looking this control up by name, so it must
        // stay identical to every lookup string. Renaming the Name property alone does not change
        // the registered key.
        var logScrollViewer = new ScrollViewer { Name = "LogScrollViewer" };
        nameScope.Register("LogScrollViewer", logScrollViewer);

        // Registered the same way as LogScrollViewer. The scope must receive this name before
        // Complete runs in InitializeComponent.
        var logSource = new ItemsControl { Name = "LogSource" };
        nameScope.Register("LogSource", logSource);
        logSource.Bind(ItemsControl.ItemsSourceProperty, new Binding("LogMessages"));
        logScrollViewer.Content = logSource;

        var logBorder = new Border
        {
            Padding = new Thickness(8, 8, 8, 8),
            Background = BrushOf(0xFFF1F3F5),
            Child = logScrollViewer
        };
        Grid.SetRow(logBorder, 2);
        logAreaGrid.Children.Add(logBorder);

        programmingGrid.Children.Add(logAreaGrid);

        // Cancel button while programming
        var cancelGrid = new Grid { Margin = new Thickness(16, 0, 16, 0) };
        // The cancel grid and the start grid both sit in row 2. Their visibility is bound to
        // IsProgramming and its negation, so exactly one of them shows at a time.
        cancelGrid.Bind(IsVisibleProperty, new Binding("IsProgramming"));
        Grid.SetRow(cancelGrid, 2);

        var cancelButton = CreateActionButton("CancelCommand", "Cancel",
            CreateSvgImage("/Assets/icons/ic_cancel_blue.svg", 20));
        // Disabled while IsCancelling is true, so a cancel already in progress cannot be triggered
        // again.
        cancelButton.Bind(IsEnabledProperty, new Binding("!IsCancelling"));
        Grid.SetColumn(cancelButton, 0);
        cancelGrid.Children.Add(cancelButton);
        programmingGrid.Children.Add(cancelGrid);

        // Start buttons while idle
        var startGrid = new Grid
        {
            Margin = new Thickness(8, 0, 0, 0),
            ColumnDefinitions = new ColumnDefinitions("*,48,*")
        };
        startGrid.Bind(IsVisibleProperty, new Binding("!IsProgramming"));
        Grid.SetRow(startGrid, 2);

        // Both state images are added to the button. Their visibility is bound to CanProgram and
        // !CanProgram, so only one icon shows, and its colour follows the same flag that enables
        // the button.
        var automaticButton = CreateActionButton("StartProgrammingCommand", "Automatic",
            CreateStateImage("CanProgram", "/Assets/icons/ic_sync_blue.svg"),
            CreateStateImage("!CanProgram", "/Assets/icons/ic_sync_gray.svg"));
        automaticButton.Bind(IsEnabledProperty, new Binding("CanProgram"));
        // The Automatic and One-Time buttons share StartProgrammingCommand. Only this string
        // parameter tells the command which mode to run, so "auto" and "onetime" must match the
        // values the command checks.
        automaticButton.CommandParameter = "auto";
        Grid.SetColumn(automaticButton, 0);
        startGrid.Children.Add(automaticButton);

        var oneTimeButton = CreateActionButton("StartProgrammingCommand", "One-Time",
            CreateStateImage("CanProgram", "/Assets/icons/ic_onetime_blue.svg"),
            CreateStateImage("!CanProgram", "/Assets/icons/ic_onetime_gray.svg"));
        oneTimeButton.Bind(IsEnabledProperty, new Binding("CanProgram"));
        oneTimeButton.CommandParameter = "onetime";
        Grid.SetColumn(oneTimeButton, 2);
        startGrid.Children.Add(oneTimeButton);

        programmingGrid.Children.Add(startGrid);

        var programmingSection = new HeaderedContentControl
        {
            Padding = new Thickness(8, 8, 8, 8),
            Margin = new Thickness(0, 8, 0, 0),
            Header = "Programming",
            Content = programmingGrid
        };
        Grid.SetColumn(programmingSection, 0);

        // The 8-pixel second column keeps a gap between the programming section and the report
        // column.
        var programmingArea = new Grid
        {
            Margin = new Thickness(8, 0, 0, 0),
            ColumnDefinitions = new ColumnDefinitions("*,8")
        };
        Grid.SetColumn(programmingArea, 1);
        programmingArea.Children.Add(programmingSection);

        return programmingArea;
    }

    private Control BuildReportSection()
    {
        var reportGrid = new Grid { RowDefinitions = new RowDefinitions("28,*") };

        var reportToolbar = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Orientation = Orientation.Horizontal,
            Spacing = 2
        };

        var clearReportButton = CreateSmallIconButton("ClearReportCommand", "/Assets/icons/ic_clean_red.svg");
        // Clearing and exporting the report are disabled during programming, so the pass and fail
        // counts cannot be changed mid-run.
        clearReportButton.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        Grid.SetColumn(clearReportButton, 1);
        reportToolbar.Children.Add(clearReportButton);

        var exportReportButton = CreateSmallIconButton("ExportReportCommand", "/Assets/icons/ic_export_icon.svg");
        exportReportButton.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        Grid.SetColumn(exportReportButton, 1);
        reportToolbar.Children.Add(exportReportButton);

        var toolbarGrid = new Grid();
        Grid.SetRow(toolbarGrid, 0);
        toolbarGrid.Children.Add(reportToolbar);
        reportGrid.Children.Add(toolbarGrid);

        // The PASS and FAIL counts go in rows 0 and 2, and row 1 holds the 2-pixel separator
        // between them.
        var countGrid = new Grid { RowDefinitions = new RowDefinitions("*,2,*") };
        Grid.SetRow(countGrid, 1);

        var separator = new Rectangle
        {
            Height = 2,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Fill = BrushOf(0xFFEEEEEE)
        };
        Grid.SetRow(separator, 1);
        countGrid.Children.Add(separator);

        // The row argument must be 0 or 2 so the count does not overlap the separator in row 1.
        countGrid.Children.Add(CreateResultCount(0, "PASS", "PassCount", 0xFF52C41A));
        countGrid.Children.Add(CreateResultCount(2, "FAIL", "FailCount", 0xFFFF0000));
        reportGrid.Children.Add(countGrid);

        var reportSection = new HeaderedContentControl
        {
            Margin = new Thickness(0, 8, 0, 0),
            Header = "Report",
            Content = reportGrid
        };
        Grid.SetColumn(reportSection, 2);
        return reportSection;
    }

    private static TextBlock CreateFileInfoText(string textPath)
    {
        var text = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
            Foreground = BrushOf(0xFF999999),
            VerticalAlignment = VerticalAlignment.Center
        };
        text.Bind(TextBlock.TextProperty, new Binding(textPath));
        return text;
    }

    /// <summary>
    /// Returns the row panel rather than the checkbox so callers can append extra controls, as the
    /// Delete Address row does with its info button.
    /// </summary>
    private static StackPanel CreateCheckRow(string isCheckedPath, Label label)
    {
        var checkBox = new CheckBox { Margin = new Thickness(0, 0, 0, 0) };
        checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath));

        var row = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal
        };
        row.Children.Add(checkBox);
        row.Children.Add(label);
        return row;
    }

    /// <summary>
    /// The colour is a packed ARGB value passed to BrushOf.
    /// </summary>
    private static StackPanel CreateBusState(string isVisiblePath, uint color, Label label)
    {
        var panel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 2
        };
        panel.Bind(IsVisibleProperty, new Binding(isVisiblePath));
        panel.Children.Add(new Ellipse
        {
            VerticalAlignment = VerticalAlignment.Center,
            Fill = BrushOf(color),
            Width = 12,
            Height = 12
        });
        panel.Children.Add(label);
        return panel;
    }

    private static Button CreateSmallIconButton(string commandPath, string iconPath)
    {
        var content = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 2
        };
        content.Children.Add(CreateSvgImage(iconPath, 16, 16));

        var button = new Button
        {
            Padding = new Thickness(4, 4, 4, 4),
            Margin = new Thickness(0, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Background = BrushOf(0x00FFFFFF),
            HorizontalAlignment = HorizontalAlignment.Right,
            Content = content
        };
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    private static Button CreateLogButton(string commandPath, string iconPath)
    {
        var button = new Button
        {
            Padding = new Thickness(4, 4, 4, 4),
            Background = BrushOf(0x00FFFFFF),
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            Content = CreateSvgImage(iconPath, 16, double.NaN, false)
        };
        // Clearing and saving the log are both blocked while programming is running.
        button.Bind(IsEnabledProperty, new Binding("!IsProgramming"));
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// Icons are added in the order given, before the text label. Passing no icons gives a
    /// text-only button.
    /// </summary>
    private static Button CreateActionButton(string commandPath, string text, params Image[] icons)
    {
        var content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Margin = new Thickness(16, 8, 16, 8),
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Spacing = 4
        };
        foreach (var icon in icons)
        {
            content.Children.Add(icon);
        }
        content.Children.Add(new Label
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontSize = 16,
            FontWeight = FontWeight.SemiBold,
            Content = text
        });

        var button = new Button
        {
            Background = BrushOf(0x330A59F7),
            Foreground = BrushOf(0xFF0A59F7),
            Height = 56,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Padding = new Thickness(0, 0, 0, 0),
            Content = content
        };
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// Builds a 20-pixel icon whose visibility follows a bound boolean, so it can be paired with
    /// its negation.
    /// </summary>
    private static Image CreateStateImage(string isVisiblePath, string iconPath)
    {
        var image = CreateSvgImage(iconPath, 20);
        image.Bind(IsVisibleProperty, new Binding(isVisiblePath));
        return image;
    }

    private static StackPanel CreateResultCount(int row, string title, string countPath, uint color)
    {
        var panel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 6
        };
        Grid.SetRow(panel, row);

        panel.Children.Add(new Label
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Content = title,
            FontSize = 20,
            FontWeight = FontWeight.Bold,
            Foreground = BrushOf(color)
        });

        var countLabel = new Label
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            FontSize = 32,
            FontWeight = FontWeight.Bold,
            Foreground = BrushOf(color)
        };
        countLabel.Bind(ContentControl.ContentProperty, new Binding(countPath));
        panel.Children.Add(countLabel);

        return panel;
    }

    private static Image CreateSvgImage(string path, double width, double height = double.NaN, bool centered = true)
    {
        var image = new Image
        {
            Width = width,
            Height = height,
            Source = new SvgImage { Source = SvgSource.Load($"avares://NORMEMEX{path}") }
        };
        if (centered)
        {
            image.VerticalAlignment = VerticalAlignment.Center;
        }
        return image;
    }

    /// <summary>
    /// Takes a packed 0xAARRGGBB value. For example, 0x330A59F7 is colour 0A59F7 at alpha 0x33 (51
    /// of 255, about 20% opacity), and 0x00FFFFFF is fully transparent.
    /// </summary>
    private static IBrush BrushOf(uint argb) => new ImmutableSolidColorBrush(argb);
}
