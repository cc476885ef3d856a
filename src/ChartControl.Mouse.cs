/*
 * Tracks the pointer over the control's regions: the scrollbar grip, the footer strip below the
 * plot, the left head strip and the plot rows. A left press in the footer scrolls with ScrollTo,
 * and a left press on a plot row picks a column that later moves drag up or down or sideways. A
 * right drag marks a range that is reported through OnRangeCut on release. Flags set in
 * OnMouseDown are read by OnMouseMove and cleared in OnMouseUp or OnMouseLeave, and a redraw runs
 * through ArrangeItems(false).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	protected override void OnMouseMove(MouseEventArgs b)
	{
		bool changed = false;
		Rectangle area;
		AnchorPoint = b.Location;
		// While the scrollbar is pressed, the thumb stays marked as hovered even after the pointer
		// leaves the grip.
		if (GripBounds.Contains(AnchorPoint) || isScrollBarPressed)
		{
			if (!isOverThumb)
			{
				isOverThumb = true;
				changed = true;
			}
		}
		else if (isOverThumb)
		{
			isOverThumb = false;
			changed = true;
		}
		area = new Rectangle(LeftMargin, Height - BottomMargin, Width - LeftMargin, FooterHeight);
		if (area.Contains(AnchorPoint))
		{
			if (!isOverScrollBar)
			{
				isOverScrollBar = true;
				changed = true;
			}
		}
		else if (isOverScrollBar)
		{
			isOverScrollBar = false;
			changed = true;
		}
		// The scrollbar follows the pointer only when the press started in the footer rather than
		// in the left head strip.
		if (!isLeftHeadPressed && isScrollBarPressed)
		{
			ScrollTo(AnchorPoint.X);
		}
		if ((allowDragX || allowDragY) && ActiveColumnIndex >= 0)
		{
			if (allowDragY)
			{
				if (ActiveColumnIndex < Columns.Count)
				{
					double shift = AnchorPoint.Y - MouseDownPoint.Y;
					// Pixels per value unit: row height is the plot height minus 8-pixel gaps,
					// integer-divided by the column count, minus 1, over the column's range. With
					// Height 300, margins 20 and 40, two columns and a range of 10, this gives 115
					// / 10 = 11.5, so a 23-pixel shift adds 2 to UpperLimit.
					double scale = ((Height - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / Columns.Count - 1) / (Columns[ActiveColumnIndex].UpperLimit - Columns[ActiveColumnIndex].LowerLimit);
					Columns[ActiveColumnIndex].UpperLimit += shift / scale;
					// LowerLimit is rebuilt from Speed, so after a drag the window is always Speed
					// wide.
					Columns[ActiveColumnIndex].LowerLimit = Columns[ActiveColumnIndex].UpperLimit - Columns[ActiveColumnIndex].Speed;
					// Both clamps keep the window inside plus or minus int.MaxValue while keeping
					// its width.
					if (Columns[ActiveColumnIndex].UpperLimit >= int.MaxValue)
					{
						Columns[ActiveColumnIndex].UpperLimit = int.MaxValue;
						Columns[ActiveColumnIndex].LowerLimit = Columns[ActiveColumnIndex].UpperLimit - Columns[ActiveColumnIndex].Speed;
					}
					if (!(Columns[ActiveColumnIndex].LowerLimit > -int.MaxValue))
					{
						Columns[ActiveColumnIndex].LowerLimit = -int.MaxValue;
						Columns[ActiveColumnIndex].UpperLimit = Columns[ActiveColumnIndex].LowerLimit + Columns[ActiveColumnIndex].Speed;
					}
				}
				else
				{
					// The index is past the current column count, so the drag is dropped.
					ActiveColumnIndex = -1;
				}
			}
			if (allowDragX && PageCount > 0)
			{
				// The offset moves against the pointer and never goes below zero.
				PendingDelta -= AnchorPoint.X - MouseDownPoint.X;
				if (PendingDelta < 0)
				{
					PendingDelta = 0;
				}
			}
			changed = true;
			// The reference point moves on each event, so each shift is counted from the last
			// move.
			MouseDownPoint = b.Location;
		}
		if (showValueOnHover && AnchorValue != 0)
		{
			area = new Rectangle(LeftMargin, TopMargin, Width - LeftMargin, Height - TopMargin - BottomMargin);
			isPointerInPlot = area.Contains(AnchorPoint);
			changed = true;
		}
		else
		{
			isPointerInPlot = false;
		}
		if (allowCut && AnchorValue != 0 && isCutting)
		{
			area = new Rectangle(LeftMargin, TopMargin, Width - LeftMargin, Height - TopMargin - BottomMargin);
			if (area.Contains(AnchorPoint))
			{
				changed = true;
			}
		}
		if (changed)
		{
			ArrangeItems(false);
		}
		base.OnMouseMove(b);
	}

	protected override void OnMouseDown(MouseEventArgs b)
	{
		Rectangle area;
		Focus();
		AnchorPoint = b.Location;
		MouseDownPoint = b.Location;
		if (b.Button == MouseButtons.Left)
		{
			area = new Rectangle(0, TopMargin, LeftMargin, Height - TopMargin - BottomMargin);
			if (area.Contains(AnchorPoint))
			{
				isLeftHeadPressed = true;
			}
			else
			{
				area = new Rectangle(LeftMargin, Height - BottomMargin, Width - LeftMargin, FooterHeight);
				if (area.Contains(AnchorPoint))
				{
					if (isOverThumb)
					{
						isDraggingThumb = true;
						GrabOffset = AnchorPoint.X - GripBounds.X;
					}
					else
					{
						isDraggingThumb = false;
					}
					ScrollTo(AnchorPoint.X);
					isScrollBarPressed = true;
				}
				else
				{
					area = new Rectangle(LeftMargin, TopMargin, Width - LeftMargin, Height - TopMargin - BottomMargin);
					if (area.Contains(AnchorPoint) && Columns.Count > 0)
					{
						// Uses the same row layout as the scale in OnMouseMove; a click in an
						// 8-pixel gap leaves ActiveColumnIndex unchanged.
						int rowHeight = (Height - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / Columns.Count;
						for (int index = 0; index < Columns.Count; index++)
						{
							int top = TopMargin + index * rowHeight + index * 8;
							Rectangle row = new Rectangle(LeftMargin, top, Width - LeftMargin, rowHeight);
							if (row.Contains(AnchorPoint))
							{
								ActiveColumnIndex = index;
								break;
							}
						}
					}
				}
			}
		}
		if (b.Button == MouseButtons.Right)
		{
			area = new Rectangle(LeftMargin, TopMargin, Width - LeftMargin, Height - TopMargin - BottomMargin);
			if (area.Contains(AnchorPoint) && allowCut && AnchorValue != 0)
			{
				isCutting = true;
				ArrangeItems(false);
			}
		}
		base.OnMouseDown(b);
	}

	protected override void OnMouseUp(MouseEventArgs b)
	{
		if (b.Button == MouseButtons.Left)
		{
			isLeftHeadPressed = false;
			isScrollBarPressed = false;
			ActiveColumnIndex = -1;
			isOverThumb = false;
			isOverScrollBar = false;
			IsPressed = false;
			ArrangeItems(false);
		}
		else if (b.Button == MouseButtons.Right && allowCut)
		{
			// The cut range is checked and reported while dataLock is held.
			lock (dataLock)
			{
				if (CurrentPosition != LastPosition && isCutting)
				{
					// Swaps so LastPosition is the start and CurrentPosition is the end.
					if (CurrentPosition < LastPosition)
					{
						int swap = CurrentPosition;
						CurrentPosition = LastPosition;
						LastPosition = swap;
					}
					if (GripWidth > 1)
					{
						int step = 2 * GripWidth;
						// Snaps both ends to steps of 2 * GripWidth. With GripWidth 3, a start of
						// 7 becomes 18 and an end of 9 becomes 29.
						LastPosition = step * (LastPosition / 2);
					}
					if (GripWidth > 1)
					{
						int step = 2 * GripWidth;
						CurrentPosition = step * (CurrentPosition / 2) + step - 1;
					}
					// A cut is reported only if it is non-empty, starts at zero or above and ends
					// below AnchorValue.
					if (CurrentPosition > LastPosition && LastPosition >= 0 && CurrentPosition < AnchorValue)
					{
						OnRangeCut(LastPosition, CurrentPosition);
					}
				}
			}
			// Cut state resets whether or not a cut was reported.
			isCutting = false;
			isCutStarted = false;
			LastPosition = 0;
			CurrentPosition = 0;
		}
		base.OnMouseUp(b);
	}

	protected override void OnMouseLeave(EventArgs b)
	{
		// Leaving clears the hover flags but keeps the scrollbar and drag flags, which only a left
		// release clears.
		isOverThumb = false;
		isOverScrollBar = false;
		IsPressed = false;
		isPointerInPlot = false;
		ArrangeItems(false);
		base.OnMouseLeave(b);
	}
}
