// Stand-in for MessageBox.Avalonia 3.x (not served): makes the message boxes NORMEMEX shows, as small Avalonia windows.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;

namespace MsBox.Avalonia;

public static class MessageBoxManager
{
    public static IMsBox<ButtonResult> GetMessageBoxStandard(string title, string text, ButtonEnum @enum = ButtonEnum.Ok,
        Icon icon = Icon.None, WindowStartupLocation windowStartupLocation = WindowStartupLocation.CenterScreen)
    {
        (string, ButtonResult)[] buttons = @enum switch
        {
            ButtonEnum.OkCancel => [("Ok", ButtonResult.Ok), ("Cancel", ButtonResult.Cancel)],
            ButtonEnum.YesNo => [("Yes", ButtonResult.Yes), ("No", ButtonResult.No)],
            _ => [("Ok", ButtonResult.Ok)],
        };
        var look = new MessageBoxCustomParams
        {
            ContentTitle = title, ContentMessage = text, Icon = icon, WindowStartupLocation = windowStartupLocation
        };
        return new MessageBox<ButtonResult>(look, buttons, ButtonResult.None);
    }

    /// <summary>A box whose result is the Name of the button clicked (null when closed without one).</summary>
    public static IMsBox<string> GetMessageBoxCustom(MessageBoxCustomParams @params) =>
        new MessageBox<string>(@params, @params.ButtonDefinitions.Select(b => (b.Name, b.Name)).ToArray(), null!);
}

internal sealed class MessageBox<T>(MessageBoxCustomParams look, (string Label, T Result)[] buttons, T none) : IMsBox<T>
{
    private static readonly string[] IconMarks = ["", "✖", "⚠", "✔", "ℹ", "?", "⚙", "⏱"];

    public Task<T> ShowAsync() => Show(null);

    public Task<T> ShowWindowDialogAsync(Window owner) => Show(owner);

    // Windows can only be made on the UI thread; callers on other threads are handed over to it.
    private Task<T> Show(Window? owner) =>
        Dispatcher.UIThread.CheckAccess() ? Open(owner) : Dispatcher.UIThread.InvokeAsync<T>(() => Open(owner));

    private Task<T> Open(Window? owner)
    {
        T result = none;
        var window = new Window
        {
            Title = look.ContentTitle, WindowStartupLocation = look.WindowStartupLocation, CanResize = look.CanResize,
            MaxWidth = look.MaxWidth, MaxHeight = look.MaxHeight, SizeToContent = look.SizeToContent,
            Topmost = look.Topmost, MinWidth = 240
        };
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 8,
            HorizontalAlignment = look.ShowInCenter ? HorizontalAlignment.Center : HorizontalAlignment.Right
        };
        foreach (var (label, value) in buttons)
        {
            var button = new Button { Content = label, MinWidth = 72, HorizontalContentAlignment = HorizontalAlignment.Center };
            button.Click += (_, _) => { result = value; window.Close(); };
            row.Children.Add(button);
        }
        var message = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        // The icon is a single text character here, whereas MessageBox.Avalonia shows an icon
        // image.
        if (look.Icon != Icon.None)
            message.Children.Add(new TextBlock { Text = IconMarks[(int)look.Icon], FontSize = 24 });
        message.Children.Add(new TextBlock { Text = look.ContentMessage, TextWrapping = TextWrapping.Wrap, MaxWidth = 480 });
        window.Content = new StackPanel { Margin = new Thickness(16), Spacing = 16, Children = { message, row } };

        var done = new TaskCompletionSource<T>();
        window.Closed += (_, _) => done.TrySetResult(result);
        if (owner is null)
            window.Show();
        else
            window.ShowDialog(owner);
        return done.Task;
    }
}
