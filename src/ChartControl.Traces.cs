/*
 * Paints the chart body. It draws a faint text line, then horizontal grid lines for each column
 * band, and copies each enabled row's visible sample window under dataLock, updating the
 * cut-selection indices there too. It then turns each row's sample pairs into polylines clipped to
 * the row's band, drawn as straight lines, lines with dots, or stairs. Last, it paints the items
 * and the cut box, or resets the cut state when the anchor point leaves the plot area vertically.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

public partial class ChartControl : Control
{
	#region メソッド

	/// <summary>
	/// 書画処理
	/// </summary>
	/// <param name="b">Graphics</param>
	[MethodImpl(MethodImplOptions.NoInlining)]
	protected virtual void DrawTrace(Graphics b)
	{
		// Height of one column band, with 8 px gaps between bands. For example, a height of 500,
		// margins of 20 and 30, and 3 columns give (500-50-16)/3 = 144.
		int num = (GetHeight(this) - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / (Columns.Count);
		byte a = 255, r, v, b2;
		byte[] buffer = watermarkBytes.ToArray();
		Color color1 = GetBackColor(this);
		// Each channel of the text colour is one step away from the background, with 255 stepped
		// down instead of up, so the text differs from the background only slightly.
		if (color1.G == 255)
			v = (byte)(color1.G - 1);
		else
			v = (byte)(color1.G + 1);
		if (color1.R == 255)
			r = (byte)(color1.R - 1);
		else
			r = (byte)(color1.R + 1);
		if (color1.B == 255)
			b2 = (byte)(color1.B - 1);
		else
			b2 = (byte)(color1.B + 1);
		int j = 0;
		// Every byte is raised by one before decoding, and byte arithmetic wraps 255 to 0. The
		// copy from ToArray is changed and watermarkBytes is not.
		while (j < buffer.Length)
			buffer[j++] += 1;
		DrawTextRenderer(b, DecodeBytes(GetAsciiEncoding(), buffer),
			CreateStyledFont(Module.dq<string>(1343846300), 12f, FontStyle.Bold),
			new Point(LeftMargin, TopMargin), Color.FromArgb(a, r, v, b2));

		using (Pen clsPen1 = CreatePenFromColor(BarColor))
		{
			if (showGrid)
			{
				for (int pos = 0; pos < Columns.Count; pos++)
				{
					ThresholdSettings column = Columns[pos];
					int pos1 = TopMargin + pos * num + pos * 8;
					// The first step moves value from StartX down to the nearest multiple of Seed.
					// With Seed 10 and StartX 23, the step is 3, giving 20; with StartX -23, the
					// step is 10-3 = 7, giving -30. After the first multiple is reached, the step
					// becomes Seed.
					uint step = (uint)AbsoluteInt(column.StartX) % column.Seed;
					if (step != 0)
					{
						if (column.StartX > 0)
						{
							if (column.StartX < column.Seed)
								step = (uint)column.StartX;
						}
						else if (column.StartX < -(long)column.Seed)
						{
							step = column.Seed - step;
						}
						else if (column.StartX < 0)
						{
							step = (uint)(column.Seed + column.StartX);
						}
					}
					else
					{
						step = column.Seed;
					}

					long value = column.StartX;
					while (value >= column.StartY)
					{
						if (value % column.Seed == 0)
						{
							step = column.Seed;
							using (Pen gridPen = CreatePenFromColor(gridColor))
							{
								// Maps a value linearly so that UpperLimit is at the band top and
								// LowerLimit is num-1 px lower. With limits 100 and 0 and num 201,
								// the value 50 lands 100 px below pos1.
								int gridY = (int)(pos1 + (long)CeilingValue(
									((double)column.UpperLimit - value) / (column.UpperLimit - column.LowerLimit) * (num - 1)));
								if (gridY >= 0 && gridY <= 100000)
									DrawLineCoords(b, gridPen, LeftMargin, gridY, GetWidth(this), gridY);
							}
						}

						value -= step;
					}
				}
			}
		}

		int startX = 0, endX = 0;
		int rowCount = Rows.Count;
		lock (dataLock)
		{
			UpdateVisibleRange();
			for (int i = 0; i < rowCount; i++)
			{
				if (!Rows[i].IsEnabled)
					continue;
				Rows[i].Samples.Clear();
				// Leaves the whole method, so nothing below is drawn when the window is empty or
				// inverted.
				if (AnchorX >= SelectedIndex)
					return;
				// Takes the samples from AnchorX to SelectedIndex inclusive.
				Rows[i].Samples = Rows[i].Offsets.GetRange(AnchorX, SelectedIndex - AnchorX + 1);
			}

			BuildItems();
			if (isCutting)
			{
				int anchorX = AnchorPoint.X;
				// LastPosition is fixed once, when a cut starts, and CurrentPosition follows the
				// anchor on every paint. Both convert a pixel to an index, for example
				// (0+130-50)/10 = 8. They are clamped to PageCount-1, then AnchorX, then
				// SelectedIndex, so the SelectedIndex clamp wins.
				if (!isCutStarted)
				{
					LastPosition = (int)RoundValue(((double)PendingDelta + (double)anchorX - LeftMargin) / pageSize);
					isCutStarted = true;
					if (LastPosition > PageCount - 1L)
						LastPosition = (int)PageCount - 1;
					if (LastPosition < AnchorX)
						LastPosition = AnchorX;
					if (LastPosition > SelectedIndex)
						LastPosition = SelectedIndex;
				}

				if (isCutStarted)
				{
					CurrentPosition = (int)RoundValue(((double)PendingDelta + (double)anchorX - LeftMargin) / pageSize);
					if (CurrentPosition > PageCount - 1L)
						CurrentPosition = (int)PageCount - 1;
					if (CurrentPosition < AnchorX)
						CurrentPosition = AnchorX;
					if (CurrentPosition > SelectedIndex)
						CurrentPosition = SelectedIndex;
				}

				// Converts the two indices back to pixels using the same x formula as the traces.
				startX = LeftMargin + (LastPosition - AnchorX) * pageSize + AnchorY;
				endX = LeftMargin + (CurrentPosition - AnchorX) * pageSize + AnchorY;
			}
		}

		int num6 = 255;
		if (!isRealTime)
		{
			int num5 = 0;
			foreach (CalibrationData item in Rows)
				if (item.IsEnabled)
					num5++;
			// Outside real-time mode, each enabled row lowers the alpha by 5, with a floor of 140.
			// Ten rows give 170, and twenty give 140.
			num6 = (220 - num5 * 5);
			if (num6 < 140)
				num6 = 140;
		}

		for (int num2 = 0; num2 < rowCount; num2++)
		{
			CalibrationData row = Rows[num2];
			if (!row.IsEnabled)
				continue;

			// Each inner list becomes one polyline. A new list starts when a piece leaves the
			// band, so the next visible piece is not joined to it.
			List<List<Point>> segments = new List<List<Point>>();
			segments.Add(new List<Point>());
			ThresholdSettings column = Columns[row.Index];
			int top = TopMargin + row.Index * num + row.Index * 8;
			int bottom = top + num;
			int count = row.Samples.Count;
			for (int k = 0; k < count; k++)
			{
				bool split = false;
				// Each step uses samples k and k+1, so the last sample has no pair of its own.
				if (k == count - 1)
					break;

				// The samples are clamped so the double arithmetic and the int casts below stay in
				// range.
				if (row.Samples[k] > int.MaxValue)
					row.Samples[k] = int.MaxValue;
				else if (row.Samples[k] < -int.MaxValue)
					row.Samples[k] = -int.MaxValue;
				if (row.Samples[k + 1] > int.MaxValue)
					row.Samples[k + 1] = int.MaxValue;
				else if (row.Samples[k + 1] < -int.MaxValue)
					row.Samples[k + 1] = -int.MaxValue;

				int x1 = LeftMargin + k * pageSize + AnchorY;
				int x2 = LeftMargin + (k + 1) * pageSize + AnchorY;
				long offset1 = (long)CeilingValue(
					((double)column.UpperLimit - row.Samples[k]) / (column.UpperLimit - column.LowerLimit) * (num - 1));
				long offset2 = (long)CeilingValue(
					((double)column.UpperLimit - row.Samples[k + 1]) / (column.UpperLimit - column.LowerLimit) * (num - 1));
				if (offset1 > 1000000L)
					offset1 = 1000000L;
				else if (offset1 < -1000000L)
					offset1 = -1000000L;
				if (offset2 > 1000000L)
					offset2 = 1000000L;
				else if (offset2 < -1000000L)
					offset2 = -1000000L;
				int y1 = (int)offset1 + top;
				int y2 = (int)offset2 + top;

				if (row.Mapping == SeriesStyle.Line || row.Mapping == SeriesStyle.LinePoint)
				{
					bool visible = false;
					// Clips the segment to the band by moving each end that lies outside to the
					// point where the segment crosses the edge. With top 100, y1 80, y2 120 and
					// pageSize 10, x1 moves by 20*10/40 = 5. If both ends lie beyond the same
					// edge, nothing is added.
					if (y1 < top)
					{
						if (y2 > top)
						{
							int firstY = y1;
							x1 += (top - firstY) * pageSize / (top - firstY + y2 - top);
							y1 = top;
							if (y2 > bottom)
							{
								int lastY = y2;
								y2 = bottom;
								x2 -= (lastY - bottom) * pageSize / (lastY - bottom + bottom - firstY);
								split = true;
							}

							visible = true;
						}
					}
					else if (y1 <= bottom)
					{
						if (y2 > bottom)
						{
							int lastY = y2;
							y2 = bottom;
							x2 -= (lastY - bottom) * pageSize / (lastY - bottom + bottom - y1);
							split = true;
						}
						else if (y2 < top)
						{
							int lastY = y2;
							y2 = top;
							x2 -= (top - lastY) * pageSize / (top - lastY + y1 - top);
							split = true;
						}

						visible = true;
					}
					else
					{
						if (y2 < bottom)
						{
							int firstY = y1;
							x1 += (firstY - bottom) * pageSize / (firstY - bottom + bottom - y2);
							y1 = bottom;
							if (y2 < top)
							{
								int lastY = y2;
								y2 = top;
								x2 -= (top - lastY) * pageSize / (top - lastY + firstY - top);
								split = true;
							}

							visible = true;
						}
					}

					if (visible)
					{
						segments.Last().Add(new Point(x1, y1));
						segments.Last().Add(new Point(x2, y2));
					}
				}
				else if (row.Mapping == SeriesStyle.Stairs)
				{
					// State 0 is inside the band, 1 is above it, and 2 is below it. A step runs
					// horizontally at y1, then vertically to y2, with ends outside the band moved
					// to the edge. When both points are outside on the same side, nothing is
					// added.
					int state1 = 0;
					if (y1 < top)
						state1 = 1;
					else if (y1 > bottom)
						state1 = 2;
					int state2 = 0;
					if (y2 < top)
						state2 = 1;
					else if (y2 > bottom)
						state2 = 2;

					if (state1 == 0)
					{
						segments.Last().Add(new Point(x1, y1));
						segments.Last().Add(new Point(x2, y1));
						if (state2 == 0)
						{
							segments.Last().Add(new Point(x2, y2));
						}
						else
						{
							segments.Last().Add(new Point(x2, state2 == 1 ? top : bottom));
							split = true;
						}
					}
					else if (state1 == 1)
					{
						if (state2 == 0)
						{
							segments.Last().Add(new Point(x2, top));
							segments.Last().Add(new Point(x2, y2));
						}
						else if (state2 == 2)
						{
							segments.Last().Add(new Point(x2, top));
							segments.Last().Add(new Point(x2, bottom));
							split = true;
						}
					}
					else
					{
						if (state2 == 0)
						{
							segments.Last().Add(new Point(x2, bottom));
							segments.Last().Add(new Point(x2, y2));
						}
						else if (state2 == 1)
						{
							segments.Last().Add(new Point(x2, bottom));
							segments.Last().Add(new Point(x2, top));
							split = true;
						}
					}
				}

				if (split)
					segments.Add(new List<Point>());
			}

			// In real-time mode each row keeps its own alpha; otherwise all rows share the
			// computed alpha.
			int alpha = isRealTime ? row.Tint.A : num6;
			using (Pen clsPen2 = CreatePen(Color.FromArgb(alpha,
				row.Tint.R, row.Tint.G, row.Tint.B), 1f))
			{
				for (int k = 0; k < segments.Count; k++)
					if (segments[k].Count > 1)
						DrawLines(b, clsPen2, segments[k].ToArray());
			}

			if (row.Mapping == SeriesStyle.LinePoint)
			{
				using (SolidBrush clsBrush1 = CreateSolidBrush(row.Tint))
				{
					// The dots are 4x4 px and centred on every vertex, including clipped edge
					// points. Antialiasing is turned back off afterwards so later drawing is not
					// affected.
					SetSmoothingMode(b, SmoothingMode.AntiAlias);
					for (int k = 0; k < segments.Count; k++)
					{
						if (segments[k].Count <= 1)
							continue;
						for (int m = 0; m < segments[k].Count; m++)
							FillEllipse(b, clsBrush1,
								segments[k][m].X - 2, segments[k][m].Y - 2, 4, 4);
					}

					SetSmoothingMode(b, SmoothingMode.None);
				}
			}
		}

		PaintItems(b);
		// Moving the anchor into a margin cancels the cut, and the next cut takes a new
		// LastPosition.
		if (AnchorPoint.Y <= TopMargin || AnchorPoint.Y >= GetHeight(this) - BottomMargin)
		{
			isCutting = false;
			CurrentPosition = 0;
			LastPosition = 0;
			isCutStarted = false;
		}
		else if (allowCut && isCutting)
		{
			if (endX != startX)
				using (var brush = CreateSolidBrush(cutBoxColor))
				{
					// Fills the box from the smaller x to the larger one, including both end
					// pixels, across the full plot height.
					FillRect(b, brush,
						new Rectangle(
							(endX > startX) ? startX
								: endX, TopMargin, (endX > startX) ? endX - startX + 1
								: startX - endX + 1,
							GetHeight(this) - BottomMargin - TopMargin));
				}
		}
	}

	#endregion
}
