/*
 * Shows results in a separate window and, when it closes, reactivates its owner, which MainWindow
 * sets before showing it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// ResultWindow.xaml 的交互逻辑
/// </summary>
public partial class ResultWindow : Window
{
    public ResultWindow()
    {
        InitializeComponent();
    }


    // 窗口关闭时，激活所属窗口
    private void Window_Closed(object sender, EventArgs e)
    {

        var owner = this.Owner;

        if (owner != null)
        {
            owner.Activate();
        }
    }
}
