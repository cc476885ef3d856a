/*
 * Hosts curve views in a Dragablz tab control, with buttons that rearrange the tabs through a
 * layout control. When a tab holding a UserControl_Curve closes, its two timers are stopped and
 * disposed, and the view is detached from whichever packet objects reference it.
 */
using Dragablz;
using Dragablz.Dockablz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace publicType
{
    /// <summary>
    /// Interaction logic for WindowTabCurve.xaml
    /// </summary>
    public partial class WindowTabCurve : Window
    {
        public WindowTabCurve()
        {
            InitializeComponent();
            // Tab_Main exists only after InitializeComponent, so the close hook is attached here.
            Tab_Main.ClosingItemCallback = ClosingTabItem;
        }

        private void ClosingTabItem(ItemActionCallbackArgs<TabablzControl> args)
        {
            // Any exception, such as a tab whose content is not a TabItem, is swallowed so the tab
            // still closes.
            try
            {
                if (((TabItem)args.DragablzItem.Content).Content is UserControl_Curve UC_Curve)
                {
                    // A due time of -1 halts further callbacks before the timer is disposed.
                    UC_Curve.timerLogSave.Change(-1, 0);
                    UC_Curve.timerLogSave.Dispose();
                    UC_Curve.TimerDataIn.Change(-1, 0);
                    UC_Curve.TimerDataIn.Dispose();
                    // Packet and PacketTxt are handled separately because either may be null.
                    if (UC_Curve.Packet != null)
                    {
                        if (UC_Curve.Packet.UcCurveList.Contains(UC_Curve)) UC_Curve.Packet.UcCurveList.Remove(UC_Curve);
                        UC_Curve.Packet.OpenCurve = false;
                    }
                    if (UC_Curve.PacketTxt != null)
                    {
                        if (UC_Curve.PacketTxt.UcCurveList.Contains(UC_Curve)) UC_Curve.PacketTxt.UcCurveList.Remove(UC_Curve);
                        UC_Curve.PacketTxt.OpenCurve = false;
                    }
                }
            }
            catch { }
        }

        private void ButtonMerge_Click(object sender, RoutedEventArgs e)
        {
            // Merge, SingleCol and DoubleCol each pass a different tiling mode to the layout
            // control.
            LYT_Main.Tile(Layout.TileType.Merge);
        }

        private void ButtonSingleCol_Click(object sender, RoutedEventArgs e)
        {
            LYT_Main.Tile(Layout.TileType.SingleCol);
        }

        private void ButtonDoubleCol_Click(object sender, RoutedEventArgs e)
        {
            LYT_Main.Tile(Layout.TileType.DoubleCol);
        }
    }
}
