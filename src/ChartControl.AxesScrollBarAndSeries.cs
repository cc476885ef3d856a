/*
 * Paints a chart's left axis area, row separators, footer strip and horizontal scroll thumb. It
 * also turns a pointer x position into a scroll offset and registers data series, with add and
 * remove notifications. DrawChart splits the plot height into Columns.Count rows with 8-pixel gaps
 * and labels each row from its ThresholdSettings. DrawThumb sets GripBounds from PendingDelta,
 * TrackWidth, MaxValue and MinValue, and ScrollTo reads GripBounds.Width back to invert that
 * mapping. AddSeries appends a CalibrationData to Rows and raises ItemAdded, and both event
 * accessors update their delegate fields with compare-and-swap loops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	/// <summary>
	/// Draws the axis column, the per-row value labels, the row gaps and the footer text, using one
	/// grid pen and one bar pen for the whole pass.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected virtual void DrawChart(Graphics b)
	{
		int width = GetWidth(this);
		int height = GetHeight(this);
		// The vertical axis sits one pixel left of the plot area, so ticks and separators start
		// from it.
		int axisX = LeftMargin - 1;
		SolidBrush backBrush = CreateSolidBrush(GetBackColor(this));
		try
		{
			FillRect(b, backBrush, new Rectangle(0, TopMargin, LeftMargin, height - TopMargin - BottomMargin));
		}
		finally
		{
			if (backBrush != null)
			{
				DisposeObject(backBrush);
			}
		}
		if (showLeftHead)
		{
			DrawTextAt(b, Module.dp<string>(-1185068672), CreateFont(Module.dl<string>(1165237006), 13f, GraphicsUnit.Pixel), CreateSolidBrush(TextColor), new Point(5, TopMargin - 30));
			if (showScrollBar)
			{
				DrawTextAt(b, Module.dp<string>(-1516146882), CreateFont(Module.dm<string>(-159852252), 13f, GraphicsUnit.Pixel), CreateSolidBrush(TextColor), new Point(5, height - BottomMargin + FooterHeight - 11));
			}
		}
		Pen gridPen = CreatePenFromColor(headLineColor);
		try
		{
			DrawLineCoords(b, gridPen, LeftMargin, height - BottomMargin + FooterHeight, width, height - BottomMargin + FooterHeight);
			// Columns must be non-empty because its count is the divisor. For example, height 400,
			// TopMargin 40, BottomMargin 60 and 3 rows give (400-40-60-16)/3 = 94 pixels per row.
			int rowHeight = (height - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / Columns.Count;
			for (int row = 0; row < Columns.Count; row++)
			{
				// Each earlier row adds its height plus an 8-pixel gap, so with the numbers above
				// row 2 starts at 40+188+16 = 244.
				int top = TopMargin + row * rowHeight + row * 8;
				int bottom = top + rowHeight - 1;
				DrawLineCoords(b, gridPen, axisX, top, axisX, bottom);
			}
		}
		finally
		{
			if (gridPen != null)
			{
				DisposeObject(gridPen);
			}
		}
		Pen barPen = CreatePenFromColor(BarColor);
		try
		{
			// Uses the same formula as the axis loop, so labels and separators line up with the
			// axis segments.
			int rowHeight = (height - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / Columns.Count;
			for (int row = 0; row < Columns.Count; row++)
			{
				int rowTop = TopMargin + row * rowHeight + row * 8;
				if (showLeftHead && showYLabels)
				{
					ThresholdSettings axis = Columns[row];
					// The first step brings the label value down to the nearest multiple of Seed,
					// and later steps are whole Seed units. For example, StartX=23 and Seed=10
					// give step 3, so the labels are 20, 10 and so on. StartX=-3 gives step 7,
					// so the labels are -10 and so on. Seed must be nonzero.
					uint step = (uint)AbsoluteInt(axis.StartX) % axis.Seed;
					if (step != 0u)
					{
						if (axis.StartX > 0 && axis.StartX < axis.Seed)
						{
							step = (uint)axis.StartX;
						}
						else if (axis.StartX < 0 && axis.StartX > -(long)axis.Seed)
						{
							step = (uint)(axis.Seed + axis.StartX);
						}
						else if (axis.StartX < -(long)axis.Seed)
						{
							step = axis.Seed - step;
						}
					}
					long value = axis.StartX;
					// Labels run downward from StartX and stop once the value drops below StartY.
					while (value >= axis.StartY)
					{
						// A value that is not a multiple of Seed, which only StartX can be, is
						// stepped past and not labelled, as DrawTrace draws no grid line there.
						if (value % axis.Seed != 0L)
						{
							value -= step;
							continue;
						}
						step = axis.Seed;
						// Maps the value linearly so that UpperLimit lands on rowTop and
						// LowerLimit on rowTop+rowHeight-1. For example, limits 100 and 0,
						// rowHeight 94 and value 20 give ceil(0.8*93) = 75 pixels below rowTop.
						int tickY = (int)(rowTop + (long)CeilingValue((double)(((double)axis.UpperLimit - value) / (axis.UpperLimit - axis.LowerLimit) * (rowHeight - 1))));
						if (tickY >= 0 && tickY <= 100000)
						{
							// A short tick is drawn only when the grid is off.
							if (!showGrid)
							{
								DrawLineCoords(b, barPen, axisX, tickY, axisX - 5, tickY);
							}
							// The label is right-aligned by padding to LabelWidth characters and
							// centred vertically on the tick.
							DrawStringWithFormat(b, PadLeftWith(value.ToString(), LabelWidth, ' '), GetControlFont(this), CreateSolidBrush(TextColor), new Point(7, tickY - GetFontHeight(GetControlFont(this)) / 2 + 2), GetGenericTypographic());
						}
						value -= step;
					}
				}
				// A translucent band fills each 8-pixel gap between rows, and none is drawn after
				// the last row.
				if (row < Columns.Count - 1)
				{
					SolidBrush separatorBrush = CreateSolidBrush(Color.FromArgb(55, headLineColor.R, headLineColor.G, headLineColor.B));
					try
					{
						FillRect(b, separatorBrush, new Rectangle(axisX, rowTop + rowHeight, width, 8));
					}
					finally
					{
						if (separatorBrush != null)
						{
							DisposeObject(separatorBrush);
						}
					}
				}
			}
			SolidBrush footerBrush = CreateSolidBrush(Color.FromArgb(55, headLineColor.R, headLineColor.G, headLineColor.B));
			try
			{
				FillRect(b, footerBrush, new Rectangle(axisX, height - BottomMargin, width, FooterHeight));
			}
			finally
			{
				if (footerBrush != null)
				{
					DisposeObject(footerBrush);
				}
			}
			int footerY = height - BottomMargin + FooterHeight;
			// X ticks are drawn only with a single axis. Width 500, LeftMargin 60 and StepWidth 50
			// give ceil(8.8) = 9 ticks at 60, 110 and so on up to 460.
			if (showXLabels && AxisCount == 1)
			{
				for (int tick = 0; tick < (int)CeilingValue((double)(width - LeftMargin) / (double)StepWidth); tick++)
				{
					DrawLineCoords(b, barPen, LeftMargin + StepWidth * tick, footerY, LeftMargin + StepWidth * tick, footerY - 3);
				}
			}
			// textX accumulates the measured widths so the footer pieces sit one after another.
			int textX = 0;
			DrawTextAt(b, Module.dp<string>(-1584132603), GetControlFont(this), CreateSolidBrush(TextColor), new Point(LeftMargin + textX, footerY + 10));
			textX += MeasureText(Module.dm<string>(-463018036), GetControlFont(this));
			Color textColor = TextColor;
			Font textFont = GetControlFont(this);
			int textY = footerY + 10;
			// A page size above 1 is shown in red bold, 5 pixels larger and raised 5 pixels.
			if (pageSize > 1)
			{
				textColor = Color.Red;
				textFont = CreateFontFromFamily(GetFontFamily(textFont), GetFontSize(textFont) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
				textY = footerY + 5;
			}
			DrawTextAt(b, pageSize.ToString(), textFont, CreateSolidBrush(textColor), new Point(LeftMargin + textX, textY));
			textX += MeasureText(pageSize.ToString(), textFont);
			DrawTextAt(b, Module.dn<string>(-358101417), GetControlFont(this), CreateSolidBrush(TextColor), new Point(LeftMargin + textX, footerY + 10));
			textX += MeasureText(Module.dl<string>(-900237064), GetControlFont(this));
			DrawTextAt(b, Module.dq<string>(-1498569489), GetControlFont(this), CreateSolidBrush(TextColor), new Point(LeftMargin + textX, footerY + 10));
			textColor = TextColor;
			textFont = GetControlFont(this);
			textY = footerY + 10;
			// GripWidth above 1 gets the same red, bold and raised styling.
			if (GripWidth > 1)
			{
				textColor = Color.Red;
				textFont = CreateFontFromFamily(GetFontFamily(textFont), GetFontSize(textFont) + 5f, FontStyle.Bold, GraphicsUnit.Pixel);
				textY = footerY + 5;
			}
			textX += MeasureText(Module.dq<string>(-1498569489), GetControlFont(this));
			string zoomText = "";
			if (GripWidth == 1)
			{
				zoomText = Module.dl<string>(339047378);
			}
			else
			{
				// The shown factor is twice GripWidth, so GripWidth 3 shows 6.
				zoomText = ConcatTwo(Module.dq<string>(392195222), (2 * GripWidth).ToString());
			}
			DrawTextAt(b, zoomText, textFont, CreateSolidBrush(textColor), new Point(LeftMargin + textX, textY));
		}
		finally
		{
			if (barPen != null)
			{
				DisposeObject(barPen);
			}
		}
	}

	/// <summary>
	/// Computes GripBounds inside the footer strip and fills it with ThumbColor.
	/// </summary>
	protected virtual void DrawThumb(Graphics b)
	{
		int overflow = 0;
		SolidBrush brush = CreateSolidBrush(TrackColor);
		try
		{
			GripBounds = new Rectangle(LeftMargin, GetHeight(this) - BottomMargin, 0, FooterHeight);
			// When the view runs past MaxValue, the excess widens the range so the thumb shrinks.
			if (PendingDelta + TrackWidth > MaxValue)
			{
				overflow = (int)(PendingDelta + TrackWidth - MaxValue);
			}
			else
			{
				overflow = 0;
			}
			if (MaxValue != 0L)
			{
				// The thumb width is TrackWidth squared over the range: TrackWidth 400 and
				// MaxValue 1000 give 160. It is kept to at least 40 pixels, and a thumb that would
				// fill the track is set to width 0.
				GripBounds.Width = (int)((double)TrackWidth / (double)(MaxValue + overflow) * TrackWidth);
				if (GripBounds.Width < TrackWidth)
				{
					if (GripBounds.Width <= 40)
					{
						GripBounds.Width = 40;
					}
				}
				else
				{
					GripBounds.Width = 0;
				}
			}
			else
			{
				GripBounds.Width = 0;
			}
			if (MaxValue - MinValue == 0L)
			{
				GripBounds.X = 0;
			}
			else
			{
				// For example, PendingDelta 500, range 0 to 1000 and width 160 give ceil(0.5*240)
				// = 120, plus LeftMargin.
				GripBounds.X = (int)CeilingValue((double)PendingDelta / (double)(MaxValue - MinValue) * (TrackWidth - GripBounds.Width)) + LeftMargin;
			}
			if (GripBounds.X < 0)
			{
				GripBounds.X = 0;
			}
			SetBrushColor(brush, ThumbColor);
			FillRect(b, brush, GripBounds);
		}
		finally
		{
			if (brush != null)
			{
				DisposeObject(brush);
			}
		}
	}

	/// <summary>
	/// Converts pointer x into PendingDelta as the inverse of DrawThumb's mapping.
	/// </summary>
	public virtual void ScrollTo(int b)
	{
		int offset = 0;
		// A click centres the thumb on the pointer, while a drag keeps the point where the thumb
		// was grabbed.
		if (!isDraggingThumb)
		{
			offset = b - LeftMargin - GripBounds.Width / 2;
		}
		else
		{
			offset = b - LeftMargin - GrabOffset;
		}
		// For example, PageCount 10 and pageSize 1 give MaxValue 10.
		MaxValue = (PageCount - 1L) * pageSize + 1L;
		if (TrackWidth == MaxValue)
		{
			PendingDelta = 0L;
		}
		else if (TrackWidth > GripBounds.Width)
		{
			// Scales the offset from free track pixels to range units, then clamps it to 0 through
			// MaxValue-MinValue.
			PendingDelta = (long)((double)offset / (double)(TrackWidth - GripBounds.Width) * (MaxValue - MinValue));
			if (PendingDelta < 0L)
			{
				PendingDelta = 0L;
			}
			else if (PendingDelta > MaxValue - MinValue)
			{
				PendingDelta = MaxValue - MinValue;
			}
		}
		else
		{
			PendingDelta = 0L;
		}
		ArrangeItems(false);
	}

	/// <summary>
	/// The loop repeats CompareExchange until no other thread changed itemAdded between the read
	/// and the swap, so concurrent subscriptions are not lost.
	/// </summary>
	public event ItemAddedHandler ItemAdded
	{
		add
		{
			ItemAddedHandler current = itemAdded;
			ItemAddedHandler previous;
			do
			{
				previous = current;
				ItemAddedHandler combined = (ItemAddedHandler)CombineDelegates(previous, value);
				current = Interlocked.CompareExchange<ItemAddedHandler>(ref itemAdded, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			ItemAddedHandler current = itemAdded;
			ItemAddedHandler previous;
			do
			{
				previous = current;
				ItemAddedHandler reduced = (ItemAddedHandler)RemoveDelegate(previous, value);
				current = Interlocked.CompareExchange<ItemAddedHandler>(ref itemAdded, reduced, previous);
			}
			while (current != previous);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void AddSeries(string name, Color color, SeriesStyle style = SeriesStyle.Line, bool visible = true, int axisIndex = 0)
	{
		// All four value lists start empty and are never shared between series.
		CalibrationData series = new CalibrationData();
		series.Samples = new List<double>();
		series.Offsets = new List<double>();
		series.Ratios = new List<double>();
		series.Limits = new List<double>();
		series.Label = name;
		// If the name is empty once four given substrings are removed, the label becomes a fixed
		// prefix plus the series count before this add.
		if (AreEqual(ReplaceText(ReplaceText(ReplaceText(ReplaceText(name, Module.dq<string>(880558206), ""), Module.dq<string>(1857284174), ""), Module.dm<string>(143313532), ""), Module.dl<string>(-74047436), ""), ""))
		{
			series.Label = ConcatTwo(Module.dq<string>(1782059504), Rows.Count.ToString());
		}
		series.Tint = color;
		series.Mapping = style;
		series.IsEnabled = visible;
		// An axis index at or past Columns.Count falls back to the first row.
		if (axisIndex >= Columns.Count)
		{
			axisIndex = 0;
		}
		series.Index = axisIndex;
		Rows.Add(series);
		int index = Rows.Count - 1;
		// The event carries the name as passed, not the fallback label, and the new series'
		// position in Rows.
		ItemAddedEventArgs args = new ItemAddedEventArgs(name, color, index);
		if (itemAdded != null)
		{
			itemAdded(this, args);
		}
	}

	/// <summary>
	/// Uses the same compare-and-swap retry as ItemAdded, here on itemRemoved.
	/// </summary>
	public event ItemRemovedHandler ItemRemoved
	{
		add
		{
			ItemRemovedHandler current = itemRemoved;
			ItemRemovedHandler previous;
			do
			{
				previous = current;
				ItemRemovedHandler combined = (ItemRemovedHandler)CombineDelegates(previous, value);
				current = Interlocked.CompareExchange<ItemRemovedHandler>(ref itemRemoved, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			ItemRemovedHandler current = itemRemoved;
			ItemRemovedHandler previous;
			do
			{
				previous = current;
				ItemRemovedHandler reduced = (ItemRemovedHandler)RemoveDelegate(previous, value);
				current = Interlocked.CompareExchange<ItemRemovedHandler>(ref itemRemoved, reduced, previous);
			}
			while (current != previous);
		}
	}
}
