using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Xunit;

// ChartControl is Windows Forms: these tests need a display (xvfb-run under Mono).
public class ChartTests
{
    // Set up as UserControl_Curve sets up the chart of a curve tab.
    private static ChartControl CurveChart(bool autoFitX)
    {
        var chart = new ChartControl();
        chart.Size = new Size(600, 300);
        chart.IsOpen = true;
        chart.IsRealTime = true;
        chart.AutoScrollToEnd = true;
        chart.AutoFitY = true;
        chart.AutoFitX = autoFitX;
        chart.UseInputAsX = true;
        chart.ShowTopHead = false;
        chart.BackColor = Color.FromArgb(10, 10, 10);
        chart.AxisCount = 1;
        return chart;
    }

    private static List<string> Labels(int count) => Enumerable.Range(0, count).Select(i => i.ToString()).ToList();

    // One series stays at 5, the other climbs from -5 to 5 over 101 points, on the axis's -10..10.
    [Fact]
    public void EachSeriesIsDrawnInItsColourWhereItsValuesPutIt()
    {
        Color levelColor = Color.FromArgb(241, 130, 76), rampColor = Color.FromArgb(75, 176, 126);
        using (ChartControl chart = CurveChart(false))
        using (var bitmap = new Bitmap(600, 300))
        {
            chart.AddSeries("level", levelColor, SeriesStyle.Line, true, 0);
            chart.AddSeries("ramp", rampColor, SeriesStyle.Line, true, 0);
            var rows = new List<List<double>>
            {
                Enumerable.Repeat(5d, 101).ToList(),
                Enumerable.Range(0, 101).Select(i => -5 + i / 10d).ToList(),
            };
            Assert.Equal("", chart.FormatRows(rows, Labels(101)));
            Assert.Equal(10d, chart.Columns[0].UpperLimit);
            Assert.Equal(-10d, chart.Columns[0].LowerLimit);

            chart.DrawToBitmap(bitmap, new Rectangle(0, 0, 600, 300));

            var level = new List<Point>();
            var ramp = new List<Point>();
            var text = new List<Point>();
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    int argb = bitmap.GetPixel(x, y).ToArgb();
                    if (argb == levelColor.ToArgb())
                        level.Add(new Point(x, y));
                    else if (argb == rampColor.ToArgb())
                        ramp.Add(new Point(x, y));
                    else if (argb == Color.White.ToArgb())
                        text.Add(new Point(x, y));
                }
            }

            // One pixel per point (page size 1): the level line is one row from its first point
            // on; the ramp ends on it and covers its last pixel.
            int left = level.Min(p => p.X), top = level[0].Y;
            Assert.All(level, p => Assert.Equal(top, p.Y));
            Assert.Equal(Enumerable.Range(left, 100), level.Select(p => p.X).OrderBy(x => x));
            Assert.Equal(Enumerable.Range(left, 101), ramp.Select(p => p.X).Distinct().OrderBy(x => x));
            double RampY(int x) => ramp.Where(p => p.X == x).Average(p => p.Y);
            Assert.Equal(top, RampY(left + 100));
            // -5 lies twice as far below 5 as 0 does: the band maps values linearly.
            Assert.True(RampY(left) > top + 20);
            Assert.InRange(RampY(left + 50), (top + RampY(left)) / 2 - 1, (top + RampY(left)) / 2 + 1);
            // The Y labels are written left of the plot; 0 has one between 5 and -5.
            Assert.Contains(text, p => p.X < left && p.Y > top && p.Y < RampY(left));
        }
    }

    [Fact]
    public void BatchWithoutOneListPerSeriesIsRefusedAndNothingIsKept()
    {
        using (ChartControl chart = CurveChart(false))
        {
            chart.AddSeries("a", Color.Red, SeriesStyle.Line, true, 0);
            chart.AddSeries("b", Color.Blue, SeriesStyle.Line, true, 0);

            string error = chart.FormatRows(new List<List<double>> { new List<double> { 1, 2 } }, Labels(2));

            Assert.NotEqual("", error);
            Assert.Empty(chart.Rows[0].Ratios);
            Assert.Empty(chart.Labels);
        }
    }

    // With X fitted, more points than the track is wide are condensed: each bucket of raw points
    // becomes its lowest and highest value, in the order they came.
    [Fact]
    public void FittedXCondensesEachBucketToItsExtremesInOrder()
    {
        using (ChartControl chart = CurveChart(true))
        {
            chart.AddSeries("wave", Color.Red, SeriesStyle.Line, true, 0);
            List<double> wave = Enumerable.Range(0, 2000).Select(i => System.Math.Round(100 * System.Math.Sin(i / 30d))).ToList();

            Assert.Equal("", chart.FormatRows(new List<List<double>> { wave }, Labels(2000)));

            List<double> shown = chart.Rows[0].Offsets;
            int bucket = 2000 * 2 / shown.Count;
            Assert.True(bucket > 2);
            Assert.Equal(2000 / bucket * 2, shown.Count);
            for (int k = 0; k < shown.Count / 2; k++)
            {
                List<double> raw = wave.GetRange(k * bucket, bucket);
                double low = raw.Min(), high = raw.Max();
                bool rising = raw.IndexOf(high) > raw.IndexOf(low);
                Assert.Equal(rising ? new[] { low, high } : new[] { high, low }, shown.GetRange(2 * k, 2));
            }
        }
    }

    // New data with X fitted and an axis reset on another thread take the chart's two locks in
    // the same order, so neither waits for the other for ever.
    [Fact]
    public void FittedDataAndAxisResetOnTwoThreadsBothFinish()
    {
        // Not disposed on failure: Dispose would wait for a lock a hung thread holds.
        ChartControl chart = CurveChart(true);
        chart.AddSeries("wave", Color.Red, SeriesStyle.Line, true, 0);
        var data = new Thread(() =>
        {
            for (int i = 0; i < 2000; i++)
                chart.FormatRows(new List<List<double>> { Enumerable.Repeat((double)i, 20).ToList() }, Labels(20));
        }) { IsBackground = true };
        var reset = new Thread(() =>
        {
            for (int i = 0; i < 2000; i++)
                chart.OffsetMarkers();
        }) { IsBackground = true };
        data.Start();
        reset.Start();

        Assert.True(data.Join(30000) && reset.Join(30000));
        chart.Dispose();
    }

    // Removing a series reports that series, whether others follow it or it was the last.
    [Fact]
    public void RemovingASeriesReportsTheRemovedOne()
    {
        using (ChartControl chart = CurveChart(false))
        {
            chart.AddSeries("a", Color.Red, SeriesStyle.Line, true, 0);
            chart.AddSeries("b", Color.Blue, SeriesStyle.Line, true, 0);
            chart.AddSeries("c", Color.Green, SeriesStyle.Line, true, 0);
            var reported = new List<ChartControl.ItemAddedEventArgs>();
            chart.ItemRemoved += (sender, e) => reported.Add(e);

            chart.RemoveSeries(0);
            chart.RemoveSeries(1);

            Assert.Equal(new[] { "a", "c" }, reported.Select(e => e.SeriesLabel));
            Assert.Equal(new[] { Color.Red, Color.Green }, reported.Select(e => e.SeriesColor));
            Assert.Equal("b", chart.Rows.Single().Label);
        }
    }

    [Fact]
    public void AxisScaleTakesTheMinimumBelowAndTheMaximumAbove()
    {
        using (ChartControl chart = CurveChart(false))
        {
            chart.SetMarkerPosition(0, -5, 20);

            Assert.Equal(20d, chart.Columns[0].UpperLimit);
            Assert.Equal(-5d, chart.Columns[0].LowerLimit);
        }
    }
}
