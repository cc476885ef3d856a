/*
 * Public operations of a chart control: removing and clearing data series, resetting axis limits,
 * changing one series' colour, style, visibility or axis, and computing a pending scroll offset.
 * Nearly every change ends with ArrangeItems(false) to lay the chart out again. The clear and
 * remove paths return the same view fields to their empty defaults: SelectedIndex -1, pageSize and
 * GripWidth 1, the rest 0. Methods that take both locks take this before dataLock.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	#region 公開メソッド
	#region - RemoveSeries(Int32 p_data_no) -
	/// <summary>
	/// 指定データ系列削除
	/// </summary>
	/// <param name="p_data_no">データ系列番号</param>
	public void RemoveSeries(Int32 p_data_no)
	{
		// Read before RemoveAt so the removed series' label and colour can still be reported; the
		// index passed on is its position before removal.
		CalibrationData removed = Rows[p_data_no];
		Rows.RemoveAt(p_data_no);

		// itemRemoved is raised only while series remain; removing the last one instead resets the
		// view state and raises nothing.
		if(Rows.Count != 0)
		{
			// データ削除がユーザに通知する
			ItemAddedEventArgs args = new ItemAddedEventArgs(removed.Label, removed.Tint, p_data_no);
			if(itemRemoved != null)
				itemRemoved(this, args);
		}
		else
		{
			PendingDelta = 0;
			PageCount = 0;
			AnchorValue = 0;
			elapsedTicks = 0;
			MinValue = 0;
			AnchorX = 0;
			SelectedIndex = -1;
			AnchorY = 0;
			LastIndex = 0;
			pageSize = 1;
			GripWidth = 1;
			MaxValue = 0;

			Labels.Clear();
		}
	}
	#endregion

	#region - event Changed -
	/// <summary>
	/// グラフ制御のイベントハンドラの定義
	/// </summary>
	public event ChangedHandler Changed
	{
		// Lock-free subscribe: combine with a snapshot and store it only if the field still holds
		// that snapshot, otherwise retry with the newer value, so concurrent subscriptions are not
		// lost.
		add
		{
			ChangedHandler previous;
			ChangedHandler current = changedHandler;
			do
			{
				previous = current;
				ChangedHandler combined = previous + value;
				current = System.Threading.Interlocked.CompareExchange<ChangedHandler>(ref changedHandler, combined, previous);
			} while (current != previous);
		}
		// Same retry loop for unsubscribing; removing a handler that was never added leaves the
		// delegate unchanged.
		remove
		{
			ChangedHandler previous;
			ChangedHandler current = changedHandler;
			do
			{
				previous = current;
				ChangedHandler reduced = previous - value;
				current = System.Threading.Interlocked.CompareExchange<ChangedHandler>(ref changedHandler, reduced, previous);
			}
			while (current != previous);
		}
	}
	#endregion

	#region - ClearSeries() -
	/// <summary>
	///   グラフをクリアするメソッド
	/// </summary>
	public void ClearSeries()
	{
		Rows.Clear();

		// Handlers run after Rows is emptied but before the fields below are reset, so they still
		// see the old range and scroll values.
		if(changedHandler != null)
			changedHandler(this);

		elapsedTicks = 0;
		PendingDelta = 0;
		PageCount = 0;
		AnchorValue = 0;
		MinValue = 0;
		AnchorX = 0;
		SelectedIndex = -1;
		AnchorY = 0;
		LastIndex = 0;
		pageSize = 1;
		GripWidth = 1;
		MaxValue = 0;

		Labels.Clear();
	}
	#endregion

	#region - ClearSeriesData() -
	/// <summary>
	/// グラフのデータをクリアするメソッド
	/// </summary>
	public void ClearSeriesData()
	{
		// Every locking method here takes this before dataLock, the order FormatRows uses too.
		// Keeping that order is what stops two of these calls from deadlocking each other.
		lock(this)
		{
			lock(dataLock)
			{
				// Series objects keep their colour, style and axis; only their data lists are
				// emptied, and unlike ClearSeries pageSize and GripWidth are left as they are.
				Rows.ForEach(delegate(CalibrationData data)
				{
					data.Ratios.Clear();
					data.Offsets.Clear();
					data.Limits.Clear();
				});

				elapsedTicks = 0;
				PendingDelta = 0;
				PageCount = 0;
				AnchorValue = 0;
				MinValue = 0;
				AnchorX = 0;
				SelectedIndex = -1;
				AnchorY = 0;
				LastIndex = 0;
				MaxValue = 0;

				Labels.Clear();
			}
		}
	}
	#endregion

	#region - ResetMarkers() -
	/// <summary>
	///   グラフを再描画するメソッド
	/// </summary>
	public void ResetMarkers()
	{
		lock(this)
		{
			lock(dataLock)
			{
				// Same steps as Recalculate, plus every axis is reset to the -10 to +10 range.
				pageSize = 1;
				GripWidth = 1;
				RebuildPages();
				Columns.ForEach(delegate(ThresholdSettings data)
				{
					data.UpperLimit = +10f;
					data.LowerLimit = -10f;
				});
				ArrangeItems(false);
			}
		}
	}
	#endregion

	#region - OffsetMarkers() -
	/// <summary>
	///   表示範囲をリセットして再描画するメソッド
	/// </summary>
	public void OffsetMarkers()
	{
		lock(this)
		{
			lock(dataLock)
			{
				// Overwrites any range set by SetMarkerPosition but keeps the page size and pages.
				Columns.ForEach(delegate(ThresholdSettings data)
				{
					data.UpperLimit = +10f;
					data.LowerLimit = -10f;
				});
				ArrangeItems(false);
			}
		}
	}
	#endregion

	#region - Recalculate() -
	/// <summary>
	/// グラフを再描画するメソッド
	/// </summary>
	public void Recalculate()
	{
		lock(this)
		{
			lock(dataLock)
			{
				pageSize = 1;
				GripWidth = 1;
				RebuildPages();
				ArrangeItems(false);
			}
		}
	}
	#endregion

	#region - CommitPending() -
	/// <summary>
	/// 値表示の影消しメソッド
	/// </summary>
	public void CommitPending()
	{
		// Checked outside the lock; with AnchorValue 0 nothing is recomputed or redrawn, and only
		// this is locked, not dataLock.
		if(AnchorValue != 0)		// 値表示の影消し用
		{
			lock(this)
			{
				PositionTicks();
				ArrangeItems(false);
			}
		}
	}
	#endregion

	#region - RefreshPending() -
	/// <summary>
	/// データ値の表示を更新するメソッド
	/// </summary>
	public void RefreshPending()
	{
		if(AnchorValue != 0)		// 値表示用
		{
			lock(this)
			{
				RecalculateLayout(false);
				ArrangeItems(false);
			}
		}
	}
	#endregion

	#region - SetSeriesColor() -
	/// <summary>
	/// グラフのデータ系列値の色指定
	/// </summary>
	/// <param name="p_data_column">データ系列</param>
	/// <param name="p_line_color">線色</param>
	public void SetSeriesColor(Int32 p_data_column, Color p_line_color)
	{
		// Only the upper bound is checked; a series index at or beyond Count is ignored with no
		// redraw.
		if(p_data_column < Rows.Count)
		{
			Rows[p_data_column].Tint = p_line_color;
			ArrangeItems(false);
		}
	}
	#endregion
	#region - SetSeriesStyle(Int32 p_data_column, SeriesStyle p_chart_style_no) -
	/// <summary>
	/// グラフのデータ系列値の線スタイル指定
	/// </summary>
	/// <param name="p_data_column">データ系列</param>
	/// <param name="p_chart_style_no">Chart データ値の線スタイル</param>
	public void SetSeriesStyle(Int32 p_data_column, SeriesStyle p_chart_style_no)
	{
		if(p_data_column < Rows.Count)
		{
			Rows[p_data_column].Mapping = p_chart_style_no;
			ArrangeItems(false);
		}
	}
	#endregion

	#region - SetSeriesVisible(Int32 p_data_column, Boolean p_is_visible) -
	/// <summary>
	/// グラフのデータ系列の表示指定
	/// </summary>
	/// <param name="p_data_column">データ系列</param>
	/// <param name="p_is_visible">表示</param>
	public void SetSeriesVisible(Int32 p_data_column, Boolean p_is_visible)
	{
		if(p_data_column < Rows.Count)
		{
			Rows[p_data_column].IsEnabled = p_is_visible;
			ArrangeItems(false);
		}
	}
	#endregion

	#region - SetSeriesIndex(Int32 p_data_column, Int32 p_t_axis_group_no) -
	/// <summary>
	/// グラフのデータ系列値の軸番号指定
	/// </summary>
	/// <param name="p_data_column">データ系列</param>
	/// <param name="p_t_axis_group_no">軸番号</param>
	public void SetSeriesIndex(Int32 p_data_column, Int32 p_t_axis_group_no)
	{
		if(p_data_column < Rows.Count)
		{
			// The axis number must name an existing Columns entry, otherwise the series keeps its
			// current axis.
			if((p_t_axis_group_no >= 0) &&
				(p_t_axis_group_no < Columns.Count))
			{
				Rows[p_data_column].Index = p_t_axis_group_no;
				ArrangeItems(false);
			}
		}
	}
	#endregion

	#region - SetMarkerPosition(Int32 p_data_column, Double p_min_value, Double p_max_value) -
	/// <summary>
	/// 軸スケールを指定する
	/// </summary>
	/// <param name="p_data_column">データ系列</param>
	/// <param name="p_min_value">最小値指定</param>
	/// <param name="p_max_value">最大値指定</param>
	public void SetMarkerPosition(Int32 p_data_column, Double p_min_value, Double p_max_value)
	{
		if(p_data_column >= 0)
			if(p_data_column < Columns.Count)
			{
				// Limits are written under this alone and the layout runs after the lock is
				// released; min is not checked against max.
				lock(this)
				{
					Columns[p_data_column].UpperLimit = p_max_value;
					Columns[p_data_column].LowerLimit = p_min_value;
				}
				ArrangeItems(false);
			}
	}
	#endregion

	#region - AdvanceAnimation(Int32 p_group_no) -
	/// <summary>
	/// 指定値に応じてオフセットを更新するメソッド
	/// </summary>
	/// <param name="p_group_no">増分</param>
	public void AdvanceAnimation(Int32 p_group_no)
	{
		// Example: TrackWidth 100, MaxValue 150, MinValue 20, pageSize 10, argument 3 adds
		// 3*10-(100-20) = -50; with autoScrollToEnd the offset becomes 150-100 = 50.
		if(TrackWidth < MaxValue)
		{
			if(autoFitX == false)
			{
				if(autoScrollToEnd == false)
					PendingDelta += p_group_no * pageSize - (TrackWidth - MinValue);
				else
					PendingDelta = MaxValue - TrackWidth;
			}
			else
			{
				PendingDelta = 0;
			}
		}
		else
		{
			PendingDelta = 0;
		}
	}
	#endregion
	#endregion
}
