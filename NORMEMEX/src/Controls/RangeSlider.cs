/*
 * Draws a two-thumb range selector on a Canvas and keeps two values, SelectionStart and
 * SelectionEnd, between Minimum and Maximum. The code-built template creates named parts, and
 * OnApplyTemplate looks them up and hooks the thumbs' drag events. UpdateLayout maps values to
 * pixel offsets and then calls DrawTicks. It runs when orientation, selection or limits change and
 * on every arrange. Dragging works the other way: OnThumbDragDelta turns the pixel delta into a
 * value change, optionally snaps it through SnapIfNeeded, and writes the property back, which
 * triggers UpdateLayout again.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace NORMEMEX.Controls;

/// <summary>
/// Lays out its parts itself in UpdateLayout rather than through panels, so the part names below
/// must match those the template registers.
/// </summary>
public class RangeSlider : ContentControl
{
    /// <summary>
    /// Both limits reuse the RangeBase properties through AddOwner rather than registering new
    /// ones.
    /// </summary>
    public static readonly StyledProperty<double> MinimumProperty = RangeBase.MinimumProperty.AddOwner<RangeSlider>();
    public static readonly StyledProperty<double> MaximumProperty = RangeBase.MaximumProperty.AddOwner<RangeSlider>();

    /// <summary>
    /// TwoWay by default, so a plain binding receives the values written back while a thumb is
    /// dragged.
    /// </summary>
    public static readonly StyledProperty<double> SelectionStartProperty = AvaloniaProperty.Register<RangeSlider, double>(
        nameof(SelectionStart), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

    public static readonly StyledProperty<double> SelectionEndProperty = AvaloniaProperty.Register<RangeSlider, double>(
        nameof(SelectionEnd), defaultBindingMode: Avalonia.Data.BindingMode.TwoWay);

    public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<RangeSlider, Orientation>(nameof(Orientation), Orientation.Horizontal);

    public static readonly StyledProperty<IBrush> SelectionFillProperty =
        AvaloniaProperty.Register<RangeSlider, IBrush>(nameof(SelectionFill), Brushes.DodgerBlue);

    public static readonly StyledProperty<IBrush> TrackFillProperty =
        AvaloniaProperty.Register<RangeSlider, IBrush>(nameof(TrackFill), Brushes.LightGray);

    public static readonly StyledProperty<double> ThumbSizeProperty =
        AvaloniaProperty.Register<RangeSlider, double>(nameof(ThumbSize), 14);

    /// <summary>
    /// Explicit tick values, merged with the stepped ticks from TickFrequency. DrawTicks ignores
    /// values outside Minimum..Maximum.
    /// </summary>
    public static readonly StyledProperty<double[]> TicksProperty =
        AvaloniaProperty.Register<RangeSlider, double[]>(nameof(Ticks), Array.Empty<double>());

    /// <summary>
    /// A value of 0 or less turns off stepped ticks; only Ticks is then used.
    /// </summary>
    public static readonly StyledProperty<double> TickFrequencyProperty =
        AvaloniaProperty.Register<RangeSlider, double>(nameof(TickFrequency), 0);

    public static readonly StyledProperty<TickPlacement> TickPlacementProperty =
        AvaloniaProperty.Register<RangeSlider, TickPlacement>(nameof(TickPlacement), TickPlacement.None);

    public static readonly StyledProperty<bool> IsSnapToTickEnabledProperty =
        AvaloniaProperty.Register<RangeSlider, bool>(nameof(IsSnapToTickEnabled), false);

    public static readonly StyledProperty<double> TickLengthProperty =
        AvaloniaProperty.Register<RangeSlider, double>(nameof(TickLength), 7);

    public double Minimum
    {
        get => GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public double Maximum
    {
        get => GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public double SelectionStart
    {
        get => GetValue(SelectionStartProperty);
        set => SetValue(SelectionStartProperty, value);
    }

    public double SelectionEnd
    {
        get => GetValue(SelectionEndProperty);
        set => SetValue(SelectionEndProperty, value);
    }

    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    public IBrush SelectionFill
    {
        get => GetValue(SelectionFillProperty);
        set => SetValue(SelectionFillProperty, value);
    }

    public IBrush TrackFill
    {
        get => GetValue(TrackFillProperty);
        set => SetValue(TrackFillProperty, value);
    }

    public double ThumbSize
    {
        get => GetValue(ThumbSizeProperty);
        set => SetValue(ThumbSizeProperty, value);
    }

    public double[] Ticks
    {
        get => GetValue(TicksProperty);
        set => SetValue(TicksProperty, value);
    }

    public double TickFrequency
    {
        get => GetValue(TickFrequencyProperty);
        set => SetValue(TickFrequencyProperty, value);
    }

    public TickPlacement TickPlacement
    {
        get => GetValue(TickPlacementProperty);
        set => SetValue(TickPlacementProperty, value);
    }

    public bool IsSnapToTickEnabled
    {
        get => GetValue(IsSnapToTickEnabledProperty);
        set => SetValue(IsSnapToTickEnabledProperty, value);
    }

    public double TickLength
    {
        get => GetValue(TickLengthProperty);
        set => SetValue(TickLengthProperty, value);
    }

    /// <summary>
    /// Template parts, null until OnApplyTemplate runs. UpdateLayout does nothing while any of the
    /// first five is null.
    /// </summary>
    private Canvas? layoutCanvas;
    private Border? trackBackground;
    private Border? selectionRange;
    private Thumb? startThumb;
    private Thumb? endThumb;
    private Canvas? tickCanvas;

    /// <summary>
    /// Tell the shared OnThumbDragDelta handler which thumb is moving; each is set on DragStarted
    /// and cleared on DragCompleted of its own thumb.
    /// </summary>
    private bool isDraggingStart;
    private bool isDraggingEnd;

    /// <summary>
    /// Sets the code-built template as the default, so the control renders without any style
    /// supplying a template.
    /// </summary>
    static RangeSlider()
    {
        TemplateProperty.OverrideDefaultValue<RangeSlider>(CreateControlTemplate());
    }

    /// <summary>
    /// GetObservable also emits the current value on subscription, so these first calls reach
    /// UpdateLayout before the template exists and return early. Changes to ThumbSize, Ticks,
    /// TickFrequency or TickPlacement are not subscribed here; they show only once one of these
    /// five properties changes or an arrange runs UpdateLayout.
    /// </summary>
    public RangeSlider()
    {
        this.GetObservable(OrientationProperty).Subscribe(_ => UpdateLayout());
        this.GetObservable(SelectionStartProperty).Subscribe(_ => UpdateLayout());
        this.GetObservable(SelectionEndProperty).Subscribe(_ => UpdateLayout());
        this.GetObservable(MinimumProperty).Subscribe(_ => UpdateLayout());
        this.GetObservable(MaximumProperty).Subscribe(_ => UpdateLayout());
    }

    /// <summary>
    /// Parts are found by name, so a missing part leaves its field null instead of throwing.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        layoutCanvas = e.NameScope.Find<Canvas>("PART_LayoutCanvas");
        trackBackground = e.NameScope.Find<Border>("PART_TrackBackground");
        selectionRange = e.NameScope.Find<Border>("PART_SelectionRange");
        startThumb = e.NameScope.Find<Thumb>("PART_StartThumb");
        endThumb = e.NameScope.Find<Thumb>("PART_EndThumb");
        tickCanvas = e.NameScope.Find<Canvas>("PART_TickCanvas");

        // The handlers are attached to the part instances, so each newly applied template hooks
        // only its own thumbs.
        if (startThumb != null)
        {
            startThumb.DragStarted += (_, _) => isDraggingStart = true;
            startThumb.DragDelta += OnThumbDragDelta;
            startThumb.DragCompleted += (_, _) => isDraggingStart = false;
        }

        if (endThumb != null)
        {
            endThumb.DragStarted += (_, _) => isDraggingEnd = true;
            endThumb.DragDelta += OnThumbDragDelta;
            endThumb.DragCompleted += (_, _) => isDraggingEnd = false;
        }

        // Positions the newly found parts immediately instead of waiting for the next property
        // change.
        UpdateLayout();
    }

    /// <summary>
    /// Thumb-thick across the track and stretched along it. With unbounded space along the track it
    /// uses 100; for example, horizontal with infinite width and ThumbSize 14 gives 100 x 14.
    /// Neither side drops below ThumbSize.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        var Unit = ThumbSize;
        var width = Orientation == Orientation.Horizontal
            ? (double.IsInfinity(availableSize.Width) ? 100 : availableSize.Width)
            : Unit;

        var height = Orientation == Orientation.Horizontal
            ? Unit
            : (double.IsInfinity(availableSize.Height) ? 100 : availableSize.Height);

        width = Math.Max(width, Unit);
        height = Math.Max(height, Unit);

        return new Size(width, height);
    }


    /// <summary>
    /// The base arrange sizes the template first, so UpdateLayout reads the canvas bounds that were
    /// just assigned.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
        var result = base.ArrangeOverride(finalSize);
        UpdateLayout();
        return result;
    }

    /// <summary>
    /// Thumb offsets use usable = canvas length - ThumbSize, so a thumb at Maximum ends flush with
    /// the far edge. The selection bar spans between the two thumb centres, and the track is half a
    /// thumb thick and centred on the thumbs.
    /// </summary>
    private void UpdateLayout()
    {
        if (layoutCanvas == null || trackBackground == null || selectionRange == null ||
            startThumb == null || endThumb == null)
            return;

        double min = Minimum;
        double max = Maximum;
        // Clamps to the limits for drawing only; for example, with 0..100 a SelectionStart of -5
        // is drawn at 0, but the property keeps -5.
        double clampedStart = Math.Max(Math.Min(SelectionStart, max), min);
        double clampedEnd = Math.Max(Math.Min(SelectionEnd, max), min);

        // Ensure start <= end
        if (clampedStart > clampedEnd)
        {
            // The swap is local to drawing, so reversed properties still show a forward bar; the
            // properties themselves are not reordered.
            var tmp = clampedEnd;
            clampedEnd = clampedStart;
            clampedStart = tmp;
        }

        double range = max - min;
        // A zero or negative range would divide by zero below; 1 keeps the fractions finite.
        if (range <= 0) range = 1;

        double thumbSize = ThumbSize;
        double half = thumbSize / 2.0;

        if (Orientation == Orientation.Horizontal)
        {
            double canvasWidth = layoutCanvas.Bounds.Width;
            double usableWidth = canvasWidth - thumbSize;

            // Example: 0..100, canvas width 214, ThumbSize 14 gives usable 200; start 25 maps to
            // 50 and end 75 maps to 150.
            double startPos = ((clampedStart - min) / range) * usableWidth;
            double endPos = ((clampedEnd - min) / range) * usableWidth;

            // Position thumbs — note: Canvas.SetLeft uses the left coordinate of the Thumb
            Canvas.SetLeft(startThumb, startPos);
            Canvas.SetLeft(endThumb, endPos);

            // Selection range sits between the centers of the thumbs:
            // center of a thumb = thumbLeft + half
            Canvas.SetLeft(selectionRange, startPos + half);
            // Continuing the example, the bar starts at 57 (50 + 7) and is 100 wide. The floor at
            // 0 is a guard, since the swap above already keeps endPos >= startPos.
            selectionRange.Width = Math.Max(0, endPos - startPos);

            // Track vertical placement
            trackBackground.Height = thumbSize / 2.0;
            selectionRange.Height = thumbSize / 2.0;
            // A quarter-thumb offset with half-thumb thickness puts the track from 3.5 to 10.5 for
            // ThumbSize 14, centred on the 14-pixel thumbs.
            Canvas.SetTop(selectionRange, thumbSize / 4.0);
            Canvas.SetTop(trackBackground, thumbSize / 4.0);
        }
        else
        {
            double canvasHeight = layoutCanvas.Bounds.Height;
            double usableHeight = canvasHeight - thumbSize;

            // For vertical orientation, Y = max - value mapping (top = max)
            double startPos = usableHeight - ((clampedStart - min) / range) * usableHeight;
            // Example: height 214, ThumbSize 14, 0..100; start 25 gives top 150 and end 75 gives
            // top 50, so larger values sit higher.
            double endPos = usableHeight - ((clampedEnd - min) / range) * usableHeight;

            Canvas.SetTop(startThumb, startPos);
            Canvas.SetTop(endThumb, endPos);

            // selection between centers: the end thumb lies above the start thumb
            Canvas.SetTop(selectionRange, endPos + half);
            // Because the end thumb is the upper one, the bar begins at the end thumb's centre (57
            // in the example) and is startPos - endPos (100) tall.
            selectionRange.Height = Math.Max(0, startPos - endPos);

            // Track horizontal placement
            trackBackground.Width = thumbSize / 2.0;
            selectionRange.Width = thumbSize / 2.0;
            Canvas.SetLeft(selectionRange, thumbSize / 4.0);
            Canvas.SetLeft(trackBackground, thumbSize / 4.0);
        }

        // Ticks are redrawn on every layout pass.
        DrawTicks();
    }

    /// <summary>
    /// Shared by both thumbs. The flags, not the sender, choose which value moves, and the start
    /// thumb wins if both flags are set.
    /// </summary>
    private void OnThumbDragDelta(object? sender, VectorEventArgs e)
    {
        double min = Minimum;
        double max = Maximum;
        double range = max - min;
        if (range <= 0) return;

        double deltaValue;
        double usableLength;

        double thumbSize = ThumbSize;

        if (Orientation == Orientation.Horizontal)
        {
            deltaValue = e.Vector.X;
            usableLength = layoutCanvas!.Bounds.Width - thumbSize;
        }
        else
        {
            deltaValue = -e.Vector.Y; // invert
            usableLength = layoutCanvas!.Bounds.Height - thumbSize;
        }

        // Converts pixels into value units using the same usable length as UpdateLayout; for
        // example, 20 px of a 200 px usable length over a range of 100 gives 10.
        double valueChange = (deltaValue / usableLength) * range;

        if (isDraggingStart)
        {
            // The step is rounded to two decimals before being added to the current value, and
            // snapping is applied to the sum.
            double newStart = SelectionStart + Math.Round(valueChange, 2);
            newStart = SnapIfNeeded(newStart);
            // The start may not pass the current end, so the thumbs cannot cross while dragging.
            newStart = Math.Min(Math.Max(newStart, min), SelectionEnd);
            SelectionStart = newStart;
        }
        else if (isDraggingEnd)
        {
            double newEnd = SelectionEnd + Math.Round(valueChange, 2);
            newEnd = SnapIfNeeded(newEnd);
            // The mirror rule: the end stays between the current start and Maximum.
            newEnd = Math.Clamp(newEnd, SelectionStart, max);
            SelectionEnd = newEnd;
        }
    }

    /// <summary>
    /// Returns the candidate nearest to value. Candidates are every entry of Ticks, without range
    /// filtering, plus Minimum, Minimum + TickFrequency and so on up to Maximum. With no
    /// candidates, value is returned unchanged.
    /// </summary>
    private double SnapIfNeeded(double value)
    {
        if (!IsSnapToTickEnabled) return value;

        var possible = new List<double>();
        if (Ticks?.Length > 0)
            possible.AddRange(Ticks);

        if (TickFrequency > 0)
        {
            // Example: 0..100 with frequency 10 adds 0, 10, ... 100, so 23.4 snaps to 20.
            for (double t = Minimum; t <= Maximum; t += TickFrequency)
                possible.Add(t);
        }

        if (possible.Count == 0) return value;

        // OrderBy is stable, so on a tie the earlier candidate wins, and explicit Ticks come
        // before stepped ones.
        return possible.OrderBy(t => Math.Abs(t - value)).First();
    }

    /// <summary>
    /// Rebuilds every tick as a fresh 1-pixel Border inside the tick canvas. Minor marks sit just
    /// past the top or left edge of the track band, and major marks sit at the bottom or right.
    /// </summary>
    private void DrawTicks()
    {
        if (tickCanvas == null || TickPlacement == TickPlacement.None)
            return;

        if (layoutCanvas == null)
            return;

        // Cleared on each call because DrawTicks runs on every layout pass; otherwise the marks
        // would pile up.
        tickCanvas.Children.Clear();

        double min = Minimum;
        double max = Maximum;
        double range = max - min;
        if (range <= 0) return;

        double canvasLength = Orientation == Orientation.Horizontal
            ? layoutCanvas.Bounds.Width
            : layoutCanvas.Bounds.Height;

        // Before the first arrange the canvas has zero size, so no ticks are built yet.
        if (canvasLength <= 0) return;

        // tick geometry (use canvas pixels)
        double minorLen = TickLength;           // in px

        // Collect tick positions
        var tickPositions = new List<double>();

        // Out-of-range explicit ticks are dropped here, unlike in SnapIfNeeded.
        if (Ticks != null && Ticks.Length > 0)
            tickPositions.AddRange(Ticks.Where(t => t >= min && t <= max));

        if (TickFrequency > 0)
        {
            for (double t = min; t <= max; t += TickFrequency)
            {
                // Duplicates are found by exact double equality, so a stepped value that differs
                // from an explicit tick by rounding error is drawn twice.
                if (!tickPositions.Contains(t))
                    tickPositions.Add(t);
            }
        }

        // Sorting does not change the drawing; it only puts the list in ascending order.
        tickPositions.Sort();

        foreach (var val in tickPositions)
        {
            double normalized = (val - min) / range;
            // A guard only, since values outside the limits were already excluded.
            if (normalized < 0) normalized = 0;
            if (normalized > 1) normalized = 1;

            if (Orientation == Orientation.Horizontal)
            {
                // horizontal positions
                // use canvasWidth - 1 so that pos = max lies within the canvas (e.g. 199 for width 200)
                double canvasWidth = canvasLength;
                // Example: width 200 and a tick at the midpoint give 0.5 * 199 = 99.5. The full
                // width is used here, not the thumb-reduced width that UpdateLayout uses.
                double posX = normalized * (canvasWidth - 1);

                double minorTotal = minorLen;
                // Bottom/right marks are 4 px shorter than TickLength, with a floor of 0; with the
                // default 7 they are 3 px long.
                double majorTotal = minorLen - 4;
                if (majorTotal < 0) majorTotal = 0;

                // create lines; width is thickness (1) and height is total size
                var minorLine = new Border
                {
                    Background = Brushes.Black,
                    Width = 1,
                    Height = minorTotal
                };
                Canvas.SetLeft(minorLine, posX);

                var majorLine = new Border
                {
                    Background = Brushes.Black,
                    Width = 1,
                    Height = majorTotal
                };
                Canvas.SetLeft(majorLine, posX);

                switch (TickPlacement)
                {
                    // With TickLength 7 the mark runs from -4 to 3, so it begins 4 px above the
                    // canvas top.
                    case TickPlacement.TopLeft:
                        // minor tick with a small overhang above the track
                        Canvas.SetTop(minorLine, -4);
                        tickCanvas.Children.Add(minorLine);
                        break;

                    case TickPlacement.BottomRight:
                        // shorter tick ending at the bottom edge
                        Canvas.SetTop(majorLine, ThumbSize - majorTotal);
                        // The mark's bottom is at ThumbSize; with ThumbSize 14 and length 3 it
                        // covers 11..14.
                        tickCanvas.Children.Add(majorLine);
                        break;

                    // Outside draws both marks for each tick value.
                    case TickPlacement.Outside:
                        Canvas.SetTop(minorLine, -4);
                        Canvas.SetTop(majorLine, ThumbSize - majorTotal);

                        tickCanvas.Children.Add(minorLine);
                        tickCanvas.Children.Add(majorLine);
                        break;
                }
            }
            else
            {
                // Vertical orientation
                double canvasHeight = canvasLength;

                // top = max, positions are [0 .. canvasHeight-1]
                double yPos = (canvasHeight - 1) - normalized * (canvasHeight - 1);
                // Mirrors the horizontal mapping with the maximum at the top. For example, height
                // 200 and normalized 1 give 0, and normalized 0 gives 199.
                if (yPos < 0) yPos = 0;

                // The overhang is fixed at -4, so the branch below always runs and shortens the
                // major mark by 4 px (7 becomes 3).
                double overhang = -4;
                double majorLen = minorLen;
                if (overhang < 0)
                {
                    majorLen += overhang;
                    if (majorLen < 0) majorLen = 0;
                }

                var minorRect = new Border
                {
                    Background = Brushes.Black,
                    Width = minorLen,
                    Height = 1
                };
                Canvas.SetTop(minorRect, yPos);

                var majorRect = new Border
                {
                    Background = Brushes.Black,
                    Width = majorLen,
                    Height = 1
                };
                Canvas.SetTop(majorRect, yPos);

                switch (TickPlacement)
                {
                    case TickPlacement.TopLeft:
                        Canvas.SetLeft(minorRect, overhang);   // small overhang to the left
                        tickCanvas.Children.Add(minorRect);
                        break;

                    case TickPlacement.BottomRight:
                        // Example: ThumbSize 14 and length 3 give left 13, so the mark runs from
                        // 13 to 16, 2 px past the thumb band.
                        Canvas.SetLeft(majorRect, ThumbSize - majorLen + 2); // near the right side with 2px offset
                        tickCanvas.Children.Add(majorRect);
                        break;

                    case TickPlacement.Outside:
                        // minor on left overhang, major positioned near right side offset by 2
                        Canvas.SetLeft(minorRect, overhang);
                        Canvas.SetLeft(majorRect, ThumbSize - majorLen + 2);

                        tickCanvas.Children.Add(minorRect);
                        tickCanvas.Children.Add(majorRect);
                        break;
                }
            }
        }
    }


    /// <summary>
    /// Builds the part tree in z-order: track, selection bar, tick canvas, then the two thumbs, so
    /// the thumbs are drawn over the ticks and the bar. Brushes and thumb size are read once, when
    /// the template is built.
    /// </summary>
    private static IControlTemplate CreateControlTemplate()
    {
        return new FuncControlTemplate<RangeSlider>((control, scope) =>
        {
            // Layout Canvas
            var layoutCanvas = new Canvas
            {
                Name = "PART_LayoutCanvas",
                Background = Brushes.Transparent
            };
            // The transparent background makes the whole canvas area hit-testable, not just its
            // children.
            scope.Register("PART_LayoutCanvas", layoutCanvas);

            // Track background
            var trackBackground = new Border
            {
                Name = "PART_TrackBackground",
                Background = control.TrackFill,
                CornerRadius = new CornerRadius(3)
            };
            scope.Register("PART_TrackBackground", trackBackground);
            // Added first so it sits beneath the selection bar.
            layoutCanvas.Children.Add(trackBackground);

            // Selection fill range
            var selectionRange = new Border
            {
                Name = "PART_SelectionRange",
                Background = control.SelectionFill,
                CornerRadius = new CornerRadius(3)
            };
            scope.Register("PART_SelectionRange", selectionRange);
            layoutCanvas.Children.Add(selectionRange);

            // Tick Canvas
            var tickCanvas = new Canvas
            {
                Name = "PART_TickCanvas",
                IsHitTestVisible = false
            };
            scope.Register("PART_TickCanvas", tickCanvas);
            // IsHitTestVisible = false lets pointer presses pass through tick marks to the thumbs
            // and canvas.
            layoutCanvas.Children.Add(tickCanvas);

            // Thumbs
            var startThumb = CreateThumbTemplate("PART_StartThumb",
                Brushes.White, new SolidColorBrush(Color.Parse("#FF0058F4")), control);
            var endThumb = CreateThumbTemplate("PART_EndThumb",
                Brushes.White, new SolidColorBrush(Color.Parse("#FF0058F4")), control);

            scope.Register("PART_StartThumb", startThumb);
            scope.Register("PART_EndThumb", endThumb);

            // Added last, so the thumbs are on top and receive pointer input where they overlap
            // other parts.
            layoutCanvas.Children.Add(startThumb);
            layoutCanvas.Children.Add(endThumb);

            // Resize background rect with canvas
            trackBackground.Bind(Layoutable.WidthProperty,
                layoutCanvas.GetObservable(Visual.BoundsProperty).Select(b => b.Width));
            // The track follows the canvas size through these bindings, while UpdateLayout sets
            // its thickness and offset.
            trackBackground.Bind(Layoutable.HeightProperty,
                layoutCanvas.GetObservable(Visual.BoundsProperty).Select(b => b.Height));

            // The Border root gives the template a single child that hosts the canvas.
            var root = new Border
            {
                Background = Brushes.Transparent,
                Child = layoutCanvas
            };

            return root;
        });
    }

    /// <summary>
    /// Makes a fixed-size round thumb: a bordered circle of diameter ThumbSize with the given fill
    /// and border brush.
    /// </summary>
    private static Thumb CreateThumbTemplate(string name, IBrush background, IBrush borderBrush, RangeSlider control)
    {
        // The size is taken from ThumbSize at template build time; UpdateLayout, however, reads
        // the current ThumbSize on each pass.
        var thumb = new Thumb { Name = name, Width = control.ThumbSize, Height = control.ThumbSize };

        thumb.Template = new FuncControlTemplate<Thumb>((thumb, scope) =>
        {
            var rect = new Border
            {
                Background = background,
                BorderBrush = borderBrush,
                BorderThickness = new Thickness(2),
                Width = control.ThumbSize,
                Height = control.ThumbSize,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                CornerRadius = new CornerRadius(control.ThumbSize / 2.0) // circle
            };

            // With a corner radius of half its side, the square Border draws as a circle.
            return rect;
        });

        return thumb;
    }
}
