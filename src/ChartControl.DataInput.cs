/*
 * Appends batches of samples to the chart's series and keeps a decimated display copy of them.
 * FormatRows validates a batch, widens each series' minimum and maximum, appends the raw values to
 * Ratios and Labels, and then fills Offsets: directly when GripWidth is 1, or as one low/high pair
 * per bucket of 2 × GripWidth samples, with leftover samples parked in Limits. RebuildPages
 * recomputes Offsets and Limits from all of Ratios with the same bucketing. After either path,
 * PageCount and MaxValue are derived from the length of Offsets. RangeCut is an event whose
 * handler list is updated without a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
   [MethodImpl(MethodImplOptions.NoInlining)]
   public string FormatRows(List<List<double>> rows, List<string> labels = null)
   {
      bool lockTaken = false;
      try
      {
         // The matching ExitLock in the finally block runs only if the lock was actually taken.
         EnterLock(this, ref lockTaken);
         if (rows.Count == 0)
         {
            return Module.dq<string>(-1085431175);
         }
         if (rows[0].Count == 0)
         {
            return Module.dp<string>(-1826507824);
         }
         if (rows.Count != this.Rows.Count)
         {
            return Module.dm<string>(617143595);
         }
         // Every row must have the same length as row 0, so the loop leaves count equal to that
         // shared sample count.
         int count = rows[0].Count;
         foreach (List<double> current in rows)
         {
            if (current.Count != count)
            {
               return Module.dn<string>(-1689694838);
            }
            count = current.Count;
         }
         // The sum is done in long so that it cannot wrap past int.MaxValue before it is compared.
         if ((long)this.Rows[0].Ratios.Count + (long)count >= 2147483647L)
         {
            return Module.dn<string>(368066144);
         }
         if (labels == null)
         {
            // Without labels, a list of count nulls keeps Labels the same length as Ratios.
            labels = new string[count].ToList<string>();
         }
         else if (labels.Count != count)
         {
            return Module.dl<string>(-110481839);
         }
         // The batch is fully validated before this check, but nothing is stored while the control
         // is not open.
         if (!this.isOpen)
         {
            return "";
         }
         // With limitCache set, a buffer holding MaxCacheSize or more samples is cleared before
         // the new batch goes in.
         if (this.limitCache && this.AnchorValue >= this.MaxCacheSize)
         {
            this.ClearSeriesData();
         }
         int seriesCount = this.Rows.Count;
         // An AnchorValue of 0 means nothing is stored yet, so the range comes from this batch
         // alone; later batches can only widen it.
         if (this.AnchorValue == 0L)
         {
            for (int i = 0; i < this.Rows.Count; i++)
            {
               this.Rows[i].Maximum = MaxOfValues(rows[i]);
               this.Rows[i].Minimum = MinOfValues(rows[i]);
            }
         }
         else
         {
            for (int i = 0; i < this.Rows.Count; i++)
            {
               if (this.Rows[i].Maximum < MaxOfValues(rows[i]))
               {
                  this.Rows[i].Maximum = MaxOfValues(rows[i]);
               }
               if (this.Rows[i].Minimum > MinOfValues(rows[i]))
               {
                  this.Rows[i].Minimum = MinOfValues(rows[i]);
               }
            }
         }
         // Ticks are placed after the new minimum and maximum are known.
         if (this.autoFitY)
         {
            this.PositionTicks();
         }
         try
         {
            for (int i = 0; i < seriesCount; i++)
            {
               this.Rows[i].Ratios.AddRange(rows[i]);
            }
            this.Labels.AddRange(labels);
         }
         catch (Exception)
         {
            this.ClearSeriesData();
            return Module.dq<string>(-634680526);
         }
         // AnchorValue tracks the total raw sample count of series 0.
         this.AnchorValue = this.Rows[0].Ratios.Count;
         if (this.GripWidth == 1)
         {
            // With auto-fit on, the display buffer is rebuilt by the layout pass instead of being
            // appended to here.
            if (this.autoFitX)
            {
               this.RecalculateLayout(false);
            }
            else
            {
               try
               {
                  for (int i = 0; i < seriesCount; i++)
                  {
                     this.Rows[i].Offsets.AddRange(rows[i]);
                  }
               }
               catch (Exception)
               {
                  this.ClearSeriesData();
                  return Module.dn<string>(-203814784);
               }
               this.PageCount = this.Rows[0].Offsets.Count;
               // Example: PageCount 5 and pageSize 2 give MaxValue (5 − 1) × 2 + 1 = 9.
               this.MaxValue = (this.PageCount - 1L) * (long)this.pageSize + 1L;
               this.AdvanceAnimation(count);
            }
         }
         else
         {
            // Each bucket of 2 × GripWidth raw samples becomes two display points. For example,
            // GripWidth 3 gives a bucket of 6.
            int bucket = 2 * this.GripWidth;
            try
            {
               for (int i = 0; i < seriesCount; i++)
               {
                  this.Rows[i].Limits.AddRange(rows[i]);
               }
            }
            catch (Exception)
            {
               this.ClearSeriesData();
               return Module.dq<string>(-634680526);
            }
            // Limits holds the samples from earlier calls that did not fill a bucket, followed by
            // this batch. Series 0's count stands for all series.
            int pending = this.Rows[0].Limits.Count;
            double high = 0.0;
            double low = 0.0;
            int highIndex = 0;
            int lowIndex = 0;
            if (pending >= bucket)
            {
               // Example: 14 pending samples with a bucket of 6 give two full buckets, so consumed
               // = 12 and 2 samples stay in Limits for the next call.
               int consumed = bucket * (pending / bucket);
               // If the new points would push MaxValue past TrackWidth, the layout is recalculated
               // instead of appending the buckets.
               if (this.autoFitX && (int)(this.MaxValue + 2 * (pending / bucket)) > this.TrackWidth)
               {
                  this.RecalculateLayout(false);
               }
               else
               {
                  for (int series = 0; series < seriesCount; series++)
                  {
                     for (int i = 0; i < this.Rows[series].Limits.Count; i++)
                     {
                        // At the start of each bucket, both extremes are reset to its first value
                        // and their positions to 0.
                        if (i % bucket == 0)
                        {
                           high = this.Rows[series].Limits[i];
                           low = this.Rows[series].Limits[i];
                           highIndex = 0;
                           lowIndex = 0;
                        }
                        else
                        {
                           if (high < this.Rows[series].Limits[i])
                           {
                              high = this.Rows[series].Limits[i];
                              highIndex = i;
                           }
                           if (low > this.Rows[series].Limits[i])
                           {
                              low = this.Rows[series].Limits[i];
                              lowIndex = i;
                           }
                        }
                        // At the end of each bucket, the pair is stored in time order. If the
                        // maximum came after the minimum, the minimum is stored first. Samples in
                        // a partial trailing bucket are scanned but produce no point.
                        if ((i + 1) % bucket == 0)
                        {
                           if (highIndex > lowIndex)
                           {
                              this.Rows[series].Offsets.Add(low);
                              this.Rows[series].Offsets.Add(high);
                           }
                           else
                           {
                              this.Rows[series].Offsets.Add(high);
                              this.Rows[series].Offsets.Add(low);
                           }
                        }
                     }
                     // Only whole buckets are removed, so the partial remainder carries over.
                     this.Rows[series].Limits.RemoveRange(0, consumed);
                  }
               }
               this.PageCount = this.Rows[0].Offsets.Count;
               this.MaxValue = (this.PageCount - 1L) * (long)this.pageSize + 1L;
               // The animation advances by the number of display points just added, two per full
               // bucket.
               this.AdvanceAnimation(2 * (pending / bucket));
            }
         }
         // tickCount counts raw samples received across calls.
         this.tickCount += (ulong)count;
         this.ArrangeItems(true);
         return "";
      }
      finally
      {
         if (lockTaken)
         {
            ExitLock(this);
         }
      }
   }

   /// <summary>
   /// Both accessors use a compare-and-swap loop. If another thread replaced the handler list
   /// between the read and the exchange, they retry with the newer list.
   /// </summary>
   public event RangeCutHandler RangeCut
   {
      add
      {
         RangeCutHandler current = this.rangeCutHandler;
         while (true)
         {
            RangeCutHandler previous = current;
            RangeCutHandler combined = (RangeCutHandler)CombineDelegates(previous, value);
            current = Interlocked.CompareExchange<RangeCutHandler>(ref this.rangeCutHandler, combined, previous);
            if (ReferenceEquals(current, previous))
            {
               break;
            }
         }
      }
      remove
      {
         RangeCutHandler current = this.rangeCutHandler;
         while (true)
         {
            RangeCutHandler previous = current;
            RangeCutHandler remaining = (RangeCutHandler)RemoveDelegate(previous, value);
            current = Interlocked.CompareExchange<RangeCutHandler>(ref this.rangeCutHandler, remaining, previous);
            if (ReferenceEquals(current, previous))
            {
               break;
            }
         }
      }
   }

   /// <summary>
   /// Raises RangeCut with this control and the given bounds when at least one handler is attached.
   /// </summary>
   public void OnRangeCut(int start, int end)
   {
      if (this.rangeCutHandler != null)
      {
         this.rangeCutHandler(this, start, end);
      }
   }

   private bool IsIntegral(int value)
   {
      // This is true when LogBase(value, 2.0) has no fractional part.
      return LogBase(value, 2.0) % 1.0 == 0.0;
   }

   private int CeilingPowerOfTwo(int value)
   {
      // The exponent is the ceiling of LogBase(value, 2.0), and the result is 2 raised to it, cast
      // to int.
      double exponent = CeilingValue(LogBase(value, 2.0));
      return (int)PowerOf(2.0, exponent);
   }

   private int FloorPowerOfTwo(int value)
   {
      // Same as CeilingPowerOfTwo, but it rounds the exponent down.
      double exponent = FloorValue(LogBase(value, 2.0));
      return (int)PowerOf(2.0, exponent);
   }

   /// <summary>
   /// Rebuilds Offsets for every series from the full Ratios history under dataLock. Any exception
   /// clears the series data.
   /// </summary>
   private void RebuildPages()
   {
      object sync = this.dataLock;
      bool lockTaken = false;
      try
      {
         EnterLock(sync, ref lockTaken);
         try
         {
            double high = 0.0;
            double low = 0.0;
            int highIndex = 0;
            int lowIndex = 0;
            for (int series = 0; series < this.Rows.Count; series++)
            {
               this.Rows[series].Offsets.Clear();
               if (this.GripWidth == 1)
               {
                  // Without bucketing, the display copy is the raw data and there is no leftover.
                  this.Rows[series].Offsets.AddRange(this.Rows[series].Ratios);
                  this.Rows[series].Limits.Clear();
               }
               else
               {
                  int bucket = 2 * this.GripWidth;
                  int index = 0;
                  foreach (double value in this.Rows[series].Ratios)
                  {
                     if (index % bucket == 0)
                     {
                        high = value;
                        low = value;
                     }
                     else if (high < value)
                     {
                        high = value;
                        highIndex = index;
                     }
                     else if (low > value)
                     {
                        low = value;
                        lowIndex = index;
                     }
                     // Each full bucket adds a pair in time order, then the stored positions are
                     // reset for the next bucket.
                     if ((index + 1) % bucket == 0)
                     {
                        if (highIndex > lowIndex)
                        {
                           this.Rows[series].Offsets.Add(low);
                           this.Rows[series].Offsets.Add(high);
                        }
                        else
                        {
                           this.Rows[series].Offsets.Add(high);
                           this.Rows[series].Offsets.Add(low);
                        }
                        highIndex = 0;
                        lowIndex = 0;
                     }
                     index++;
                  }
                  // The leftover is the tail after the last full bucket. Example: AnchorValue 14
                  // with a bucket of 6 gives start 12 and remainder 2, so Limits becomes
                  // Ratios[12..13].
                  int start = bucket * (int)(this.AnchorValue / bucket);
                  int remainder = (int)this.AnchorValue % bucket;
                  this.Rows[series].Limits = this.Rows[series].Ratios.GetRange(start, remainder);
               }
            }
            // As in FormatRows, PageCount follows series 0's Offsets, and MaxValue is derived from
            // PageCount and pageSize.
            this.PageCount = this.Rows[0].Offsets.Count;
            this.MaxValue = (this.PageCount - 1L) * (long)this.pageSize + 1L;
         }
         catch (Exception)
         {
            this.ClearSeriesData();
         }
      }
      finally
      {
         if (lockTaken)
         {
            ExitLock(sync);
         }
      }
   }
}
