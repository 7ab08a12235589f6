// Stand-in for OxyPlot.Avalonia (not served): a control that draws its PlotModel through OxyPlot.SkiaSharp.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using OxyPlot.SkiaSharp;
using SkiaSharp;

namespace OxyPlot.Avalonia;

public class PlotView : Control
{
    public static readonly StyledProperty<PlotModel?> ModelProperty =
        AvaloniaProperty.Register<PlotView, PlotModel?>(nameof(Model));

    private WriteableBitmap? _image;

    static PlotView() => AffectsRender<PlotView>(ModelProperty);

    public PlotModel? Model
    {
        get => GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }

    // The model is drawn afresh at each render, at the control's size and the screen's scaling,
    // into the pixels of a bitmap that is then drawn over the control.
    public override void Render(DrawingContext context)
    {
        IPlotModel? model = Model;
        var scale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1;
        var pixels = new PixelSize((int)Math.Ceiling(Bounds.Width * scale), (int)Math.Ceiling(Bounds.Height * scale));
        if (model is null || pixels.Width < 1 || pixels.Height < 1)
            return;

        _image?.Dispose();
        _image = new WriteableBitmap(pixels, new global::Avalonia.Vector(96 * scale, 96 * scale), PixelFormat.Bgra8888, AlphaFormat.Premul);
        using (var buffer = _image.Lock())
        using (var surface = SKSurface.Create(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul), buffer.Address, buffer.RowBytes))
        using (var target = new SkiaRenderContext { SkCanvas = surface.Canvas, RenderTarget = RenderTarget.PixelGraphic, DpiScale = (float)scale })
        {
            surface.Canvas.Clear(model.Background.IsVisible() ? model.Background.ToSKColor() : SKColors.Transparent);
            model.Update(true);
            model.Render(target, new OxyRect(0, 0, Bounds.Width, Bounds.Height));
        }
        context.DrawImage(_image, new Rect(Bounds.Size));
    }
}
