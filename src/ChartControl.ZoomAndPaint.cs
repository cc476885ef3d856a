/*
 * Handles keyboard, wheel and paint events for the chart. Ctrl+A refits the layout. The wheel
 * either rescales the value range of the column band under the pointer, or, over the footer strip
 * or with Ctrl over the plot, changes the time scale through pageSize and GripWidth while keeping
 * the pointer's position anchored. Each path ends in ArrangeItems. Painting first falls back to
 * one axis when the control is too short for its columns, then draws under the Rows lock.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control {

    protected override void OnKeyDown(KeyEventArgs b) {
        // The fit runs only when AnchorValue is nonzero, and only then is the key marked handled;
        // base.OnKeyDown runs either way.
        if (allowCtrlAFit && GetKeyData(b) == (Keys.A | Keys.Control) && AnchorValue != 0) {
            lock (this) {
                // Layout, ticks and items are rebuilt in this order under the control lock, which
                // time scale zooming also takes.
                RecalculateLayout(false);
                PositionTicks();
                ArrangeItems(false);
                SetKeyHandled(b, true);
            }
        }

        base.OnKeyDown(b);
    }

    protected override void OnMouseWheel(MouseEventArgs b) {
        bool ctrl = (GetModifierKeys() & Keys.Control) == Keys.Control;
        // With both zoom directions off, this returns before base.OnMouseWheel, so the base
        // handler is skipped.
        if (!allowZoomX && !allowZoomY) {
            return;
        }
        AnchorPoint = GetMouseLocation(b);
        if (allowZoomY && !ctrl) {
            Rectangle rect = new Rectangle(LeftMargin, TopMargin, GetWidth(this), GetHeight(this) - TopMargin - BottomMargin);
            if (rect.Contains(AnchorPoint)) {
                // Columns are stacked bands sharing the plot height, with 8-pixel gaps; for a
                // 300-pixel area and 3 columns, h is (300 - 16) / 3 = 94 and bands start at
                // TopMargin, +102 and +204.
                var h = (GetHeight(this) - TopMargin - BottomMargin - (Columns.Count - 1) * 8) / Columns.Count;
                for (int i = 0; i < Columns.Count; i++) {
                    int top = TopMargin + i * h + i * 8;
                    Rectangle zz = new Rectangle(LeftMargin, top, GetWidth(this) - LeftMargin, h);
                    if (zz.Contains(AnchorPoint)) {
                        if (GetWheelDelta(b) != 0) {
                            // c is the range midpoint; wheel up divides the half-range by 1.2 and
                            // wheel down multiplies it by 1.2, so 0..120 becomes 10..110 or
                            // -12..132.
                            double c = Columns[i].UpperLimit - (Columns[i].UpperLimit - Columns[i].LowerLimit) / 2d;
                            double f;
                            if (GetWheelDelta(b) > 0) {
                                f = (Columns[i].UpperLimit - Columns[i].LowerLimit) / 2d / 1.2;
                                // Zooming in stops once the half-range would drop below 0.0001;
                                // this return also skips ArrangeItems and the base handler.
                                if (f < 0.0001) {
                                    return;
                                }
                            } else {
                                f = 1.2 * (Columns[i].UpperLimit - Columns[i].LowerLimit) / 2d;
                            }
                            Columns[i].UpperLimit = c + f;
                            Columns[i].LowerLimit = c - f;
                            // Limits are clamped to plus or minus int.MaxValue, so repeated
                            // zooming out stops growing there.
                            if (Columns[i].UpperLimit >= int.MaxValue) {
                                Columns[i].UpperLimit = int.MaxValue;
                            }
                            if (Columns[i].LowerLimit <= -int.MaxValue) {
                                Columns[i].LowerLimit = -int.MaxValue;
                            }
                        }
                        break;
                    }
                }
                // Value zoom returns here whether or not a band was hit, so time scale zoom and
                // the base handler do not run.
                ArrangeItems(false);
                return;
            }
        }
        if (allowZoomX && Rows.Count > 0 && Rows[0].Ratios.Count > 0) {
            Rectangle rect = new Rectangle(LeftMargin, TopMargin, GetWidth(this), GetHeight(this) - TopMargin - BottomMargin);
            Rectangle z = new Rectangle(LeftMargin, GetHeight(this) - BottomMargin, GetWidth(this) - LeftMargin, FooterHeight);//z is scroll bar
            // The time scale zooms with Ctrl over the plot area or with no modifier over the
            // scroll bar, but not while a cut is being dragged.
            if (((ctrl && rect.Contains(AnchorPoint)) || z.Contains(AnchorPoint)) && !(isCutting && allowCut)) {
                // The control is locked before the data lock, the same order as FormatRows and
                // the reset methods.
                lock (this) {
                    lock (dataLock) {
                        // previous gives the ratio r by which MaxValue changes, used below to
                        // rescale PendingDelta.
                        long previous = MaxValue;
                        if (GetWheelDelta(b) > 0) {
                            // Wheel up halves GripWidth down to 1, then doubles pageSize while it
                            // is at most half the plot width; wheel down halves pageSize down to
                            // 1, then doubles GripWidth while it is below a quarter of the first
                            // row's ratio count. Values failing IsIntegral are snapped to a power
                            // of two instead.
                            if (GripWidth <= 1) {
                                if (IsIntegral(pageSize)) {
                                    if (pageSize <= (GetWidth(this) - LeftMargin) / 2) {
                                        pageSize *= 2;
                                    }
                                } else {
                                    pageSize = CeilingPowerOfTwo(pageSize);
                                }
                                // MaxValue follows PageCount and the new pageSize; GripWidth
                                // changes call RebuildPages instead.
                                MaxValue = (PageCount - 1L) * pageSize + 1L;
                            } else {
                                if (IsIntegral(GripWidth)) {
                                    GripWidth /= 2;
                                } else {
                                    GripWidth = FloorPowerOfTwo(GripWidth);
                                }
                                RebuildPages();
                            }
                        } else if (GetWheelDelta(b) < 0) {
                            if (pageSize > 1) {
                                if (IsIntegral(pageSize)) {
                                    pageSize /= 2;
                                } else {
                                    pageSize = FloorPowerOfTwo(pageSize);
                                }
                                MaxValue = (PageCount - 1L) * pageSize + 1L;
                            } else if (GripWidth < Rows[0].Ratios.Count / 4) {
                                if (IsIntegral(GripWidth)) {
                                    GripWidth *= 2;
                                } else {
                                    GripWidth = CeilingPowerOfTwo(GripWidth);
                                }
                                RebuildPages();
                            }
                        }
                        double r = (double)MaxValue / (double)previous;
                        int offset = AnchorPoint.X - LeftMargin;
                        if (MaxValue > PendingDelta + TrackWidth || PendingDelta != 0) {
                            // This keeps the point under the pointer fixed: PendingDelta 100,
                            // offset 50 and r 2 give 2 * 150 - 50 = 250.
                            PendingDelta = (long)RoundValue(r * (PendingDelta + offset)) - offset;
                        } else {
                            // When the content fits the track and nothing is scrolled, the offset
                            // is only scaled, with no anchoring.
                            PendingDelta = (long)RoundValue(r * PendingDelta);
                        }
                        // Anchoring can push the offset below zero when zooming out near the
                        // start, so it is clamped.
                        if (PendingDelta < 0) {
                            PendingDelta = 0;
                        }
                        ArrangeItems(false);
                    }
                }
            }
        }
        base.OnMouseWheel(b);
    }

    protected override void OnPaint(PaintEventArgs b) {
        Graphics m = GetGraphics(b);
        lock (Rows) {
            // Each column needs 10 pixels plus gaps and margins; a shorter control resets every
            // row's Index to 0 and uses one axis.
            if (GetHeight(this) < Columns.Count * 10 + (Columns.Count - 1) * 8 + TopMargin + BottomMargin) {
                foreach (var t in Rows) {
                    t.Index = 0;
                }
                AxisCount = 1;
                PositionTicks();
                ArrangeItems(false);
                if (axisAlertHandler != null) {
                    // The alert handler runs on a new thread rather than inside OnPaint.
                    StartThread(CreateThread(new ThreadStart(RaiseAxisTooMuch)));
                }
            }
            DrawTrace(m);
            DrawChart(m);
            DrawThumb(m);
            base.OnPaint(b);
        }
    }
}
