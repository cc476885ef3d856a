/*
 * Builds a one-shot scrolling announcement. The text is measured, optionally turned into a
 * clickable link, and then scrolled left across a canvas by a single Storyboard. The same
 * Storyboard fades the content canvas in by moving two gradient stops and raising its opacity, and
 * fades it out after the last pass. SetAnnouncement drives everything and takes its pixel width
 * from CalculateStringWidth. All timings are in milliseconds, and every scroll lasts its distance
 * in pixels times displayDuration.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

/// <summary>
/// AnimatedLinkControl.xaml 的交互逻辑
/// </summary>
public partial class AnimatedLinkControl
{
    public AnimatedLinkControl()
    {
        InitializeComponent();
    }
    
    //生成滚动公告
    public void SetAnnouncement(string text, uint fadeInDuration, uint displayDuration, uint betweenDuration, bool useLink, string testLink)
    {
        double annWidth;
        DoubleAnimation animationLeft;
        // An empty string returns here, so any running animation and the current label content
        // stay as they are.
        if (text == "")
        {
            return;
        }

        LinkLabel.Content = text;
        // The width comes from the plain text before it may become a Hyperlink, and it sets both
        // the travel distance and the duration of every pass.
        double stringWidth = CalculateStringWidth(LinkLabel.Content.ToString() ?? "",
            LinkLabel.FontSize,
            LinkLabel.FontFamily);
        // ActualWidth is the laid-out width, so before layout it is 0 and the later passes start
        // at the left edge.
        annWidth = MeasureCanvas.ActualWidth;
        //销毁所有动画
        LinkLabel.BeginAnimation(Canvas.LeftProperty, null);
        // Removing the animation on Canvas.Left just above lets this local value take effect
        // again, so each call starts the text at x = 0.
        Canvas.SetLeft(LinkLabel, 0);
        //检测内容是否有超链接
        if (useLink)
        {
            var link = new Hyperlink(new Run(LinkLabel.Content.ToString()));
            link.Foreground = LinkLabel.Foreground;
            try
            {
                // The Uri constructor throws on a relative or malformed string, and the label then
                // keeps its plain text.
                link.NavigateUri = new Uri(testLink);
                link.RequestNavigate += (_, e) =>
                {
                    // Opens the link's absolute URI in a new process and marks the event handled.
                    var psi = new ProcessStartInfo(e.Uri.AbsoluteUri);
                    Process.Start(psi);
                    e.Handled = true;
                };
				
                link.MouseEnter += (s, e) => {
	                ((Hyperlink)e.OriginalSource).Foreground = (Brush)LinkLabel.Foreground;
                };
				
                link.MouseLeave += (s, e) => {
	                ((Hyperlink)e.OriginalSource).Foreground = (Brush)LinkLabel.Foreground;
                };
				
                LinkLabel.Content = link;
            }
            catch (Exception ex)
            {
                
            }
        }

        var ann = new Storyboard();
        //首次滚动动画
        animationLeft = new DoubleAnimation();
        animationLeft.From = 0;
        animationLeft.To = -stringWidth;
        animationLeft.BeginTime = TimeSpan.FromMilliseconds(fadeInDuration);
        // The first pass waits fadeInDuration and then moves from 0 to -stringWidth. For example,
        // with a width of 200 px, displayDuration 10 and fadeInDuration 800, it starts at 800 ms
        // and lasts 2000 ms.
        animationLeft.Duration = TimeSpan.FromMilliseconds(stringWidth * displayDuration);
        animationLeft.SetValue(Storyboard.TargetProperty, LinkLabel); //设置动画目标
        animationLeft.SetValue(Storyboard.TargetPropertyProperty,
            new PropertyPath(Canvas.LeftProperty)); //设置动画目标属性
        ann.Children.Add(animationLeft); //添加动画组
        //滚动动画
        for (uint i = 0; i < betweenDuration; i++)
        {
            animationLeft = new DoubleAnimation();
            animationLeft.From = annWidth;
            animationLeft.To = -stringWidth;
            // Each later pass enters from the right edge after the first pass and i full passes.
            // With a canvas width of 400, a full pass is 600 px or 6000 ms, so i = 0 starts at
            // 2800 ms and i = 1 at 8800 ms.
            animationLeft.BeginTime = TimeSpan.FromMilliseconds(fadeInDuration + stringWidth * displayDuration + (i == 0 ? 0 : (stringWidth + annWidth) * displayDuration * i));
            animationLeft.Duration = TimeSpan.FromMilliseconds((stringWidth + annWidth) * displayDuration);
            animationLeft.SetValue(Storyboard.TargetProperty, LinkLabel); //设置动画目标
            animationLeft.SetValue(Storyboard.TargetPropertyProperty,
                new PropertyPath(Canvas.LeftProperty)); //设置动画目标属性
            ann.Children.Add(animationLeft); //添加动画组
        }
        //渐变初始位置
        EndGradientStop.Offset = 0.43;
        // The gradient stops are reset here so the fade-in starts from the same gradient on every
        // call.
        MiddleGradientStop.Offset = 0.08;
        var gradientPath = new DependencyProperty[]
        {
            Border.BackgroundProperty,
            GradientBrush.GradientStopsProperty,
            GradientStop.OffsetProperty
        };
        //渐入外部动画参数
        animationLeft = new DoubleAnimation();
        animationLeft.From = 0.43;
        animationLeft.To = 1.0;
        animationLeft.BeginTime = TimeSpan.FromMilliseconds(0);
        // The three fade-in animations run together from time 0 and last an eighth of
        // fadeInDuration (800 gives 100 ms) while the text is still waiting.
        animationLeft.Duration = TimeSpan.FromMilliseconds((uint)(fadeInDuration / 8));
        animationLeft.SetValue(Storyboard.TargetProperty, ContentCanvas); //选择渐变对象
        // The path goes from the Background brush to its GradientStops, then to index 2 and its
        // Offset, which moves that stop from 0.43 to 1.0.
        animationLeft.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("(0).(1)[2].(2)", gradientPath)); //渐变位置
        ann.Children.Add(animationLeft);
        //渐入内部动画参数
        animationLeft = new DoubleAnimation();
        animationLeft.From = 0.08;
        animationLeft.To = 0.5;
        animationLeft.BeginTime = TimeSpan.FromMilliseconds(0);
        animationLeft.Duration = TimeSpan.FromMilliseconds((uint)(fadeInDuration / 8));
        animationLeft.SetValue(Storyboard.TargetProperty, ContentCanvas); //选择渐变对象
        // Index 1 is MiddleGradientStop, whose offset was just set to 0.08.
        animationLeft.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("(0).(1)[1].(2)", gradientPath)); //渐变位置
        ann.Children.Add(animationLeft);
        //渐入透明度动画参数
        animationLeft = new DoubleAnimation();
        animationLeft.From = 0.5;
        animationLeft.To = 1.0;
        animationLeft.BeginTime = TimeSpan.FromMilliseconds(0);
        animationLeft.Duration = TimeSpan.FromMilliseconds((uint)(fadeInDuration / 8));
        animationLeft.SetValue(Storyboard.TargetProperty, ContentCanvas);
        animationLeft.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(UIElement.OpacityProperty)); //渲染透明度
        ann.Children.Add(animationLeft);
        //渐出透明度动画参数
        animationLeft = new DoubleAnimation();
        animationLeft.From = 1.0;
        animationLeft.To = 0;
        // The fade-out begins 300 ms after the last pass ends. With the numbers above and two
        // passes, it starts at 800 + 2000 + 12000 + 300 = 15100 ms and lasts 100 ms.
        animationLeft.BeginTime = TimeSpan.FromMilliseconds(300 + fadeInDuration + stringWidth * displayDuration +
                                                            betweenDuration * (stringWidth + annWidth) * displayDuration);
        animationLeft.Duration = TimeSpan.FromMilliseconds(100);
        animationLeft.SetValue(Storyboard.TargetProperty, ContentCanvas);
        animationLeft.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(UIElement.OpacityProperty)); //渲染透明度
        ann.Children.Add(animationLeft);
        ann.Begin();
    }
    //测量字符串尺寸
    private double CalculateStringWidth(string text, double fontSize, FontFamily fontFamily)
    {
        // The text is measured with the invariant culture and the family's default typeface. The
        // brush does not change the width.
        var formattedText = new FormattedText(
            text,
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            new Typeface(fontFamily.Source),
            fontSize, Brushes.Black);
        // Trailing spaces are included, so they lengthen both the scroll distance and its
        // duration.
        return formattedText.WidthIncludingTrailingWhitespace;
    }
}
