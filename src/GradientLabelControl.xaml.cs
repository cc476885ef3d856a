/*
 * Scrolls one line of text across a canvas as a marquee, optionally as a clickable link, then
 * fades it out. AnimateLabelText measures the text, resets the label's position and builds one
 * storyboard. The storyboard's scroll and fade animations are timed end to end from delay, speed
 * and the measured widths, while gradient offsets and the opacity of OpacityCanvas ramp up at the
 * start. MeasureTextWidth supplies the width behind every duration.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

/// <summary>
/// Scrolling label with a gradient highlight and fade-out.
/// </summary>
public partial class GradientLabelControl : UserControl
{
    public GradientLabelControl()
    {
        InitializeComponent();
    }

    public void AnimateLabelText(string text, uint delay, uint speed, uint repeatCount, bool isLink, string url)
    {
        if (text == "")
            return;

        TextLabel.Content = text;
        // The width is in pixels and drives every duration below, since speed is milliseconds per
        // pixel.
        double textWidth = MeasureTextWidth(TextLabel.Content.ToString(), TextLabel.FontSize, TextLabel.FontFamily.ToString());
        // ActualWidth is zero before the canvas has been laid out, and then repeat passes start at
        // the left edge.
        double canvasWidth = MeasureCanvas.ActualWidth;

        // Clearing the animation on Canvas.Left lets SetLeft put the label back at 0 even if an
        // earlier storyboard still holds it.
        TextLabel.BeginAnimation(Canvas.LeftProperty, null);
        Canvas.SetLeft(TextLabel, 0d);

        if (isLink)
        {
            Hyperlink hyperlink = new Hyperlink(new Run(TextLabel.Content.ToString()));
            hyperlink.Foreground = TextLabel.Foreground;
            // If url is null or not an absolute URI, the Uri constructor throws, the exception is
            // swallowed and the label keeps the plain string.
            try
            {
                hyperlink.NavigateUri = new Uri(url);
                hyperlink.RequestNavigate += (sender, e) =>
                {
                    // Opens the link's absolute URI through Process.Start and marks the event
                    // handled so it stops routing.
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                    e.Handled = true;
                };
                hyperlink.MouseEnter += Hyperlink_MouseEnter;
                hyperlink.MouseLeave += Hyperlink_MouseLeave;
                TextLabel.Content = hyperlink;
            }
            catch (Exception)
            {
            }
        }

        Storyboard storyboard = new Storyboard();

        // First pass: scroll the text out from its start position
        DoubleAnimation animation = new DoubleAnimation();
        animation.From = 0d;
        animation.To = -textWidth;
        animation.BeginTime = TimeSpan.FromMilliseconds(delay);
        animation.Duration = TimeSpan.FromMilliseconds(textWidth * speed);
        Storyboard.SetTarget(animation, TextLabel);
        Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
        storyboard.Children.Add(animation);

        // Repeated passes: scroll in from the right edge and out to the left
        for (int i = 0; i < repeatCount; i++)
        {
            animation = new DoubleAnimation();
            animation.From = canvasWidth;
            animation.To = -textWidth;
            // Each repeat starts when the previous pass ends: delay 1000, textWidth 100, speed 10
            // and canvasWidth 300 give a first pass at 1000–2000 ms, then repeats at 2000 and 6000
            // ms, each lasting 4000 ms.
            animation.BeginTime = TimeSpan.FromMilliseconds(delay + textWidth * speed + (textWidth + canvasWidth) * speed * i);
            animation.Duration = TimeSpan.FromMilliseconds((textWidth + canvasWidth) * speed);
            Storyboard.SetTarget(animation, TextLabel);
            Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
            storyboard.Children.Add(animation);
        }

        ThirdGradientStop.Offset = 0.43;
        SecondGradientStop.Offset = 0.08;
        DependencyProperty[] gradientPathProperties =
        {
            Border.BackgroundProperty,
            GradientBrush.GradientStopsProperty,
            GradientStop.OffsetProperty
        };

        animation = new DoubleAnimation();
        animation.From = 0.43;
        animation.To = 1d;
        animation.BeginTime = TimeSpan.FromMilliseconds(0d);
        // delay / 8u is integer division, so delay 1000 gives 125 ms and any delay under 8 makes
        // these ramps instant.
        animation.Duration = TimeSpan.FromMilliseconds(delay / 8u);
        Storyboard.SetTarget(animation, OpacityCanvas);
        // The path resolves to the Background of OpacityCanvas, its GradientStops, the stop at
        // index 2 and that stop's Offset, so the background must be a gradient brush with at least
        // three stops.
        Storyboard.SetTargetProperty(animation, new PropertyPath("(0).(1)[2].(2)", gradientPathProperties));
        storyboard.Children.Add(animation);

        animation = new DoubleAnimation();
        animation.From = 0.08;
        animation.To = 0.5;
        animation.BeginTime = TimeSpan.FromMilliseconds(0d);
        animation.Duration = TimeSpan.FromMilliseconds(delay / 8u);
        Storyboard.SetTarget(animation, OpacityCanvas);
        Storyboard.SetTargetProperty(animation, new PropertyPath("(0).(1)[1].(2)", gradientPathProperties));
        storyboard.Children.Add(animation);

        animation = new DoubleAnimation();
        animation.From = 0.5;
        animation.To = 1d;
        animation.BeginTime = TimeSpan.FromMilliseconds(0d);
        animation.Duration = TimeSpan.FromMilliseconds(delay / 8u);
        Storyboard.SetTarget(animation, OpacityCanvas);
        Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
        storyboard.Children.Add(animation);

        // Fade out once all passes are done
        animation = new DoubleAnimation();
        animation.From = 1d;
        animation.To = 0d;
        // The fade starts 300 ms after the last pass ends: with the numbers above and repeatCount
        // 2, 300 + 1000 + 1000 + 2 × 4000 = 10300 ms.
        animation.BeginTime = TimeSpan.FromMilliseconds(300u + delay + textWidth * speed + repeatCount * (textWidth + canvasWidth) * speed);
        animation.Duration = TimeSpan.FromMilliseconds(100d);
        Storyboard.SetTarget(animation, OpacityCanvas);
        Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
        storyboard.Children.Add(animation);

        // Finished animations hold their end values, so the label stays off to the left and the
        // canvas stays transparent until the next call.
        storyboard.Begin();
    }

    /// <summary>
    /// Trailing spaces count toward the width, so padded text scrolls fully out of view.
    /// </summary>
    private double MeasureTextWidth(string text, double fontSize, string fontFamily)
    {
        FormattedText formattedText = new FormattedText(
            text,
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            new Typeface(fontFamily.ToString()),
            fontSize,
            Brushes.Black);
        return formattedText.WidthIncludingTrailingWhitespace;
    }

    /// <summary>
    /// Hovering reapplies the label's foreground, so the link keeps the label's colour.
    /// </summary>
    private void Hyperlink_MouseEnter(object sender, MouseEventArgs e)
    {
        ((Hyperlink)e.OriginalSource).Foreground = TextLabel.Foreground;
    }

    private void Hyperlink_MouseLeave(object sender, MouseEventArgs e)
    {
        ((Hyperlink)e.OriginalSource).Foreground = TextLabel.Foreground;
    }
}
