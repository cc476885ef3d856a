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
public class PacketNameWindow : System.Windows.Window, IComponentConnector
{

    // 类型
    private publicType.PacketSendL1 packetSend;

    // 名称的文本框
    internal System.Windows.Controls.TextBox PacketNameBox;

    // 按键1
    internal System.Windows.Controls.Button OkButton;


    // 按键2
    internal System.Windows.Controls.Button CancelButton;


    private bool contentLoaded;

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
    [DebuggerNonUserCode]
    [MethodImpl(MethodImplOptions.NoInlining)]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
        if (contentLoaded)
        {
            return;
        }
        contentLoaded = true;
        Uri resourceLocator = MakeUri(Module.dp<string>(-405180413), UriKind.Relative);
        LoadComponentFrom(this, resourceLocator);
    }
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [DebuggerNonUserCode]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                AddClosedHandler((PacketNameWindow)target, new System.EventHandler(WindowClosed));
                return;
            case 2:
                PacketNameBox = (System.Windows.Controls.TextBox)target;
                AddPreviewKeyDownHandler(PacketNameBox, new System.Windows.Input.KeyEventHandler(PacketNameBoxPreviewKeyDown));
                return;
            case 3:
                OkButton = (System.Windows.Controls.Button)target;
                AddClickHandler(OkButton, new System.Windows.RoutedEventHandler(OkButtonClick));
                return;
            case 4:
                CancelButton = (System.Windows.Controls.Button)target;
                AddClickHandler(CancelButton, new System.Windows.RoutedEventHandler(CancelButtonClick));
                return;
        }
        contentLoaded = true;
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

        internal static Uri MakeUri(string uriString, UriKind uriKind)
        {
            return new Uri(uriString, uriKind);
        }

        internal static void LoadComponentFrom(object component, Uri resourceLocator)
        {
            Application.LoadComponent(component, resourceLocator);
        }

        // 经查找是 窗体销毁调用
        internal static void AddClosedHandler(Window window, System.EventHandler handler)
        {
            window.Closed += handler;
        }

        // 写入预备键按下事件 回车查找到
        internal static void AddPreviewKeyDownHandler(UIElement element, System.Windows.Input.KeyEventHandler handler)
        {
            element.PreviewKeyDown += handler;
        }

        // 按键点击事件
        internal static void AddClickHandler(ButtonBase button, RoutedEventHandler handler)
        {
            button.Click += handler;
        }
}
