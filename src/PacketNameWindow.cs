using System;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Runtime.CompilerServices;

    // 发包器的作用 （1级窗体）
public partial class PacketNameWindow : System.Windows.Window
{

    // 类型
    private publicType.PacketSendL1 packetSend;

        public PacketNameWindow(publicType.PacketSendL1 packetL)
            : base()
        {


            this.InitializeComponent();
            // 保存包
            packetSend = packetL;
            // 显示包名称
            SetText(PacketNameBox,packetL.PacketName );
            // 控件聚焦
            FocusElement(PacketNameBox);
            // 全选框内内容
            SelectAllText(PacketNameBox);
        }

        // 完成操作
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // 读取包名称
            packetSend.PacketName = GetText(PacketNameBox);

            // 关闭窗体
            CloseWindow(this);
        }

        // 取消操作
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // 关闭窗体
            CloseWindow(this);
        }




        // 按下回车
        private void PacketNameBoxPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (GetKey(e) == Key.Return)
            {
                OkButtonClick(null, null);
                SetHandled(e, true);
            }
        }

        // ~关闭
        private void WindowClosed(object sender, System.EventArgs e)
        {
            // 类中的字段其实是当父类了
            Window window = GetOwnerWindow(this);
            if (window != null)
            {
                ActivateWindow(window);
            }
        }

        // 将值传到控件
        internal static void SetText(System.Windows.Controls.TextBox textBox, string value)
        {
            textBox.Text = value;
        }

        // 焦点控件
        internal static bool FocusElement(System.Windows.UIElement element)
        {
            return element.Focus();
        }

        internal static void SelectAllText(System.Windows.Controls.Primitives.TextBoxBase textBox)
        {
            textBox.SelectAll();
        }

        // 获取变量
        internal static string GetText(System.Windows.Controls.TextBox textBox)
        {
            return textBox.Text;
        }

        // 关闭窗体
        internal static void CloseWindow(System.Windows.Window window)
        {
            window.Close();
        }

        // 获取按键
        internal static Key GetKey(System.Windows.Input.KeyEventArgs keyEventArgs)
        {
            return keyEventArgs.Key;
        }
        
        internal static void SetHandled(System.Windows.RoutedEventArgs routedEventArgs, bool handled)
        {
            routedEventArgs.Handled = handled;
        }

        // 获取父窗体
        internal static Window GetOwnerWindow(Window window)
        {
            return window.Owner;
        }

        // 窗体给予激活
        internal static bool ActivateWindow(Window window)
        {
            return window.Activate();
        }
}
