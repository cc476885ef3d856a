// Stand-in for the outside library Dragablz (Dragablz.Dockablz.Layout), called members only:
// Layout holds the TabablzControl written inside it and Tile(Layout.TileType) arranges the layout's tabs.
//   Merge     - every tab in the first TabablzControl, which fills the layout.
//   SingleCol - one TabablzControl per tab, stacked in one column, each row of equal height.
//   DoubleCol - one TabablzControl per tab, in a grid of two columns, filled row by row.
// The panels made by tiling take the first control's ClosingItemCallback.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dragablz.Dockablz
{
    public class Layout : ContentControl
    {
        public enum TileType
        {
            Merge,
            SingleCol,
            DoubleCol,
        }

        // The first entry is the control written in the layout; the others were made by tiling.
        private readonly List<TabablzControl> panels = new List<TabablzControl>();

        public void Tile(TileType type)
        {
            if (panels.Count == 0)
            {
                if (!(Content is TabablzControl first))
                    return;
                panels.Add(first);
            }
            TabablzControl primary = panels[0];

            // Take every tab out of every panel, in panel order, and the panels out of the layout.
            List<object> items = panels.SelectMany(p => p.Items.Cast<object>()).ToList();
            object selected = primary.SelectedItem;
            foreach (TabablzControl panel in panels)
                panel.Items.Clear();
            if (Content is Grid oldGrid)
                oldGrid.Children.Clear();
            Content = null;

            if (type == TileType.Merge || items.Count <= 1)
            {
                panels.RemoveRange(1, panels.Count - 1);
                foreach (object item in items)
                    primary.Items.Add(item);
                primary.SelectedItem = selected != null && items.Contains(selected) ? selected : items.FirstOrDefault();
                Content = primary;
                return;
            }

            int columns = type == TileType.SingleCol ? 1 : 2;
            int rows = (items.Count + columns - 1) / columns;
            var grid = new Grid();
            for (int r = 0; r < rows; r++)
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            for (int c = 0; c < columns; c++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            for (int i = 0; i < items.Count; i++)
            {
                TabablzControl panel;
                if (i < panels.Count)
                {
                    panel = panels[i];
                }
                else
                {
                    panel = new TabablzControl { ClosingItemCallback = primary.ClosingItemCallback };
                    panels.Add(panel);
                }
                panel.Items.Add(items[i]);
                panel.SelectedIndex = 0;
                Grid.SetRow(panel, i / columns);
                Grid.SetColumn(panel, i % columns);
                grid.Children.Add(panel);
            }
            panels.RemoveRange(items.Count, panels.Count - items.Count);
            Content = grid;
        }
    }
}
