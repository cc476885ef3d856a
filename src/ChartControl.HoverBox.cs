/*
 * Builds and draws a hover box for the chart. BuildItems turns the pointer position into a data
 * index and a snapped x position. It then fills Items with text lines and measures BlockWidth and
 * BlockHeight. PaintItems reads ItemX, AnchorPoint, Items and those block sizes to draw a dashed
 * vertical line, the filled box and one text line per item. BuildItems must run before PaintItems,
 * because painting uses the values it leaves behind.
 */
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BuildItems()
    {
        // Items is cleared before any early return, so a pointer outside the plot leaves nothing
        // to list.
        RowIndex = 0;
        Items.Clear();
        AnchorX2 = AnchorPoint.X;
        // Converts the pointer x into an index by rounding. For example, with PendingDelta 0, a
        // pointer at 130, LeftMargin 50 and pageSize 20, (0+130-50)/20 = 4. Only the upper end is
        // clamped.
        ItemIndex = (int)RoundValue(((double)PendingDelta + (double)AnchorX2 - LeftMargin) / pageSize);
        if (ItemIndex > PageCount - 1L)
            ItemIndex = (int)PageCount - 1;
        // Snaps the marker x to the chosen index, offset by AnchorX and AnchorY. PaintItems
        // repeats the plot-range test against this value.
        ItemX = LeftMargin + (ItemIndex - AnchorX) * pageSize + AnchorY;
        if (ItemX < LeftMargin)
            return;
        if (ItemX >= TrackWidth + LeftMargin)
            return;
        if (!isPointerInPlot)
            return;
        Items.Add(new ColorTag(Module.dm<string>(1772918638), false, TextColor, false));
        // TextWidth is counted in bytes of the default encoding, not pixels. It is later
        // multiplied by half the font size to give an approximate pixel width.
        TextWidth = GetBytes(GetDefaultEncoding(), Items[0].Text).Length;
        RowIndex = 0;

        int enabledCount = 0;
        foreach (CalibrationData row in Rows)
        {
            if (row.IsEnabled)
                enabledCount++;
        }
        // Estimates the box height if every enabled row were listed: one line per row, plus five
        // lines of other text, plus 10 px of padding.
        BlockHeight = (enabledCount + 5) * GetFontHeight(GetControlFont(this));
        BlockHeight += 10;
        // When the full list would not fit above the bottom margin, only rows near the pointer are
        // listed below.
        bool fitsAll = BlockHeight <= GetHeight(this) - BottomMargin;

        foreach (CalibrationData row in Rows)
        {
            if (!row.IsEnabled)
                continue;
            ThresholdSettings limits = Columns[row.Index];
            // Splits the plot height into one band per column, with 8 px gaps. For example, height
            // 400, margins 20 and 30, and 3 columns give (400-20-30-16)/3 = 111 px per band.
            int rowHeight = (GetHeight(this) - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / Columns.Count;
            // Maps the value at ItemIndex into its band, with UpperLimit at the top. With limits 0
            // to 10, a value of 5 in band 1 of the example above gives 20+111+8+ceil(0.5*110) =
            // 194.
            long rowY = TopMargin + row.Index * rowHeight + row.Index * 8
                + (long)CeilingValue(((double)limits.UpperLimit - row.Offsets[ItemIndex]) / (limits.UpperLimit - limits.LowerLimit) * (rowHeight - 1));
            // A row counts as highlighted when its plotted point is within 20 px of the pointer y,
            // in either direction.
            bool highlighted = AbsoluteLong(AnchorPoint.Y - rowY) < 20L;
            if (!(fitsAll | highlighted))
                continue;
            double value = row.Offsets[ItemIndex];
            // Row items carry the row's tint and are marked visible, so PaintItems draws a colour
            // swatch beside them.
            Items.Add(new ColorTag(ConcatFour(Module.dm<string>(1349734895), row.Label, Module.dn<string>(-904823646), value.ToString()), true, row.Tint, highlighted));
            // Items[0] is the first line and RowIndex counts the rows added so far, so
            // Items[RowIndex + 1] is the item just added.
            if (TextWidth < GetBytes(GetDefaultEncoding(), Items[RowIndex + 1].Text).Length)
                TextWidth = GetBytes(GetDefaultEncoding(), Items[RowIndex + 1].Text).Length;
            RowIndex++;
        }

        // These two fixed lines follow the rows at RowIndex+1 and RowIndex+2. RowIndex is not
        // advanced here, so the later offsets +3 and +4 count from it.
        Items.Add(new ColorTag(Module.dl<string>(2076483136), false, TextColor, false));
        if (TextWidth < GetBytes(GetDefaultEncoding(), Items[RowIndex + 1].Text).Length)
            TextWidth = GetBytes(GetDefaultEncoding(), Items[RowIndex + 1].Text).Length;
        Items.Add(new ColorTag(Module.dn<string>(1708045798), false, TextColor, false));
        if (TextWidth < GetBytes(GetDefaultEncoding(), Items[RowIndex + 2].Text).Length)
            TextWidth = GetBytes(GetDefaultEncoding(), Items[RowIndex + 2].Text).Length;

        string t = "";
        string v = "";
        if (GripWidth == 1)
        {
            if (!useInputAsX)
            {
                t = ItemIndex.ToString();
            }
            else
            {
                // Returning here skips the final size calculation. BlockHeight keeps the estimate
                // from above and BlockWidth keeps its previous value.
                if (ItemIndex >= Labels.Count)
                    return;
                t = ConcatFour(Labels[ItemIndex], Module.dm<string>(-2098864915), ItemIndex.ToString(), Module.dp<string>(952056342));
            }
            Items.Add(new ColorTag(ConcatTwo(Module.dp<string>(-738736288), t), false, TextColor, false));
            if (TextWidth < GetBytes(GetDefaultEncoding(), Items[RowIndex + 3].Text).Length)
                TextWidth = GetBytes(GetDefaultEncoding(), Items[RowIndex + 3].Text).Length;
        }
        else
        {
            // Groups indexes in spans of twice GripWidth, using integer division on ItemIndex. For
            // example, GripWidth 3 and ItemIndex 5 give span 6, first 12 and last 17.
            int span = 2 * GripWidth;
            int first = span * (ItemIndex / 2);
            int last = first + span - 1;
            if (!useInputAsX)
            {
                t = first.ToString();
                v = ConcatTwo(Module.dp<string>(38674306), last.ToString());
            }
            else
            {
                // Both ends of the span must exist in Labels. Otherwise the method stops with
                // Items partly filled.
                if (first >= Labels.Count)
                    return;
                if (last >= Labels.Count)
                    return;
                t = ConcatFour(Labels[first], Module.dp<string>(1457524052), first.ToString(), Module.dn<string>(-913209879));
                v = ConcatAll(new string[] { Module.dl<string>(-31519185), Labels[last], Module.dq<string>(-58555427), last.ToString(), Module.dm<string>(-343000077) });
            }
            Items.Add(new ColorTag(ConcatTwo(Module.dp<string>(-738736288), t), false, TextColor, false));
            if (TextWidth < GetBytes(GetDefaultEncoding(), Items[RowIndex + 3].Text).Length)
                TextWidth = GetBytes(GetDefaultEncoding(), Items[RowIndex + 3].Text).Length;
            Items.Add(new ColorTag(v, false, TextColor, false));
            if (TextWidth < GetBytes(GetDefaultEncoding(), Items[RowIndex + 4].Text).Length)
                TextWidth = GetBytes(GetDefaultEncoding(), Items[RowIndex + 4].Text).Length;
        }

        // The extra lines appear only when the option is on, and each group only when its value is
        // above 1. Their widths are measured through Items.Last(), not by index.
        if (ShowSpacingSampling)
        {
            if (pageSize > 1)
            {
                Items.Add(new ColorTag(Module.dl<string>(2076483136), false, TextColor, false));
                Items.Add(new ColorTag(Module.dl<string>(381575629), false, TextColor, false));
                Items.Add(new ColorTag(ConcatTwo(pageSize.ToString(), Module.dp<string>(1729466936)), false, TextColor, false));
                if (TextWidth < GetBytes(GetDefaultEncoding(), Items.Last().Text).Length)
                    TextWidth = GetBytes(GetDefaultEncoding(), Items.Last().Text).Length;
            }
            if (GripWidth > 1)
            {
                Items.Add(new ColorTag(Module.dq<string>(1857284174), false, TextColor, false));
                Items.Add(new ColorTag(Module.dl<string>(-2054465004), false, TextColor, false));
                int sampling = 2 * GripWidth;
                Items.Add(new ColorTag(ConcatTwo(Module.dp<string>(-534779125), sampling.ToString()), false, TextColor, false));
                if (TextWidth < GetBytes(GetDefaultEncoding(), Items.Last().Text).Length)
                    TextWidth = GetBytes(GetDefaultEncoding(), Items.Last().Text).Length;
            }
        }

        // The font size is truncated to int before halving. For example, TextWidth 20 with size 9
        // gives 20*4+5+12 = 97, and the +10 below makes 107.
        BlockWidth = TextWidth * ((int)GetFontSize(GetControlFont(this)) / 2) + 5 + 12;
        // The final height replaces the estimate and uses the actual item count.
        BlockHeight = Items.Count * GetFontHeight(GetControlFont(this));
        BlockHeight += 10;
        BlockWidth += 10;
    }

    private void PaintItems(Graphics graphics)
    {
        int t = 0, v = 0;
        SelectionState state = new SelectionState();
        // Uses the same pointer and range tests as BuildItems. If they fail, state stays
        // unselected and nothing is drawn.
        if (isPointerInPlot && ItemX >= LeftMargin && ItemX < TrackWidth + LeftMargin)
        {
            state.IsSelected = true;
            state.StartPoint = new Point(ItemX, TopMargin);
            state.EndPoint = new Point(ItemX, GetHeight(this) - BottomMargin);
            // Places the box 11 px right of the line and shifts it left when it would pass the
            // right edge.
            t = ItemX + 11;
            if (t + BlockWidth > GetWidth(this))
                t = GetWidth(this) - BlockWidth;
            // Places the box 20 px below the pointer and lifts it when it would cross the bottom
            // margin.
            v = AnchorPoint.Y + 20;
            if (v + BlockHeight > GetHeight(this) - BottomMargin)
                v = GetHeight(this) - BottomMargin - BlockHeight;
            state.AnchorPoint = new Point(t, v);
            state.CursorPoint = AnchorPoint;
            state.Bounds = new Rectangle(t, v, BlockWidth, BlockHeight);
            state.Tags = Items;
        }
        if (!state.IsSelected)
            return;

        Pen linePen = CreatePen(LineColor, 1f);
        try
        {
            // Dash pattern: 6 px drawn, then 3 px gap, running from the top margin to the bottom
            // margin.
            SetDashPattern(linePen, new float[] { 6f, 3f });
            DrawLineSegment(graphics, linePen, state.StartPoint, state.EndPoint);
        }
        finally
        {
            if (linePen != null)
                DisposeObject(linePen);
        }

        // The box is filled before any text is drawn, so the text appears on top of the fill.
        SolidBrush fillBrush = CreateSolidBrush(FillColor);
        try
        {
            FillRect(graphics, fillBrush, state.Bounds);
        }
        finally
        {
            if (fillBrush != null)
                DisposeObject(fillBrush);
        }

        int y = 0;
        foreach (ColorTag tag in state.Tags)
        {
            using (SolidBrush textBrush = CreateSolidBrush(AccentColor))
                DrawTextAt(graphics, tag.Text, GetControlFont(this), textBrush,
                    new PointF(5 + state.AnchorPoint.X, 5 + state.AnchorPoint.Y + y * GetFontHeight(GetControlFont(this))));
            // The swatch starts one font size in from the text origin and 6 px below the line's
            // top, roughly at its middle.
            int markX = 5 + state.AnchorPoint.X + (int)GetFontSize(GetControlFont(this));
            int markY = 5 + state.AnchorPoint.Y + y * GetFontHeight(GetControlFont(this)) + 6;
            if (tag.IsVisible)
            {
                Pen markPen = CreatePen(tag.TextColor, 6f);
                try
                {
                    // The swatch is a 6 px thick line, 15 px long.
                    DrawLineSegment(graphics, markPen, new Point(markX, markY), new Point(markX + 15, markY));
                }
                finally
                {
                    if (markPen != null)
                        DisposeObject(markPen);
                }
            }
            if (tag.IsHighlighted)
            {
                SolidBrush arrowBrush = CreateSolidBrush(tag.TextColor);
                try
                {
                    PointF[] arrow = new PointF[3];
                    // The triangle points left and ends 9 px before the swatch, marking rows near
                    // the pointer.
                    arrow[0] = new PointF(markX - 3, markY - 3);
                    arrow[1] = new PointF(markX - 3, markY + 3);
                    arrow[2] = new PointF(markX - 9, markY);
                    FillPolygon(graphics, arrowBrush, arrow);
                }
                finally
                {
                    if (arrowBrush != null)
                        DisposeObject(arrowBrush);
                }
            }
            y++;
        }
    }
}
