using System;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using ICSharpCode.AvalonEdit;
using System.Windows.Threading;
public partial class PacketRecvWindow2 : Window
{

    // 关于关闭
    private publicType.PacketRecvL1 packetRecv;


    public PacketRecvWindow2(publicType.PacketRecvL1 packet)
        : base()
    {

        this.InitializeComponent();
        packetRecv = packet;

    }

    // 初始化 详细信息
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnWindowLoaded(object sender, RoutedEventArgs e)
    {

        string strMsg;
        System.DateTime dt;

        this.AppendLog(Module.dp<string>(-1555170549));
        // 一行一行加

        this.AppendLog(Module.dq<string>(1734601489));

        this.AppendLog(Module.ds<string>(318709328));

        dt = System.DateTime.Now;
        string str = dt.ToString(Module.dn<string>(264516771));
        string strPort = Module.dm<string>(698660718);
        dt = System.DateTime.Now;
        int num = dt.Millisecond;
        strMsg = BuildLogLine(str, strPort, num.ToString(Module.dm<string>(241484908)), Module.dq<string>(816941059));
        strMsg = ConcatPair(strMsg, Module.dq<string>(1541021413));
        this.AppendLog(strMsg);
    }

    // 关闭时激活父窗体
    private void OnWindowClosed(object sender, System.EventArgs e)
    {
        if (packetRecv != null)
        {
            packetRecv.LostCheck = false;
        }
        // 获取父窗体
        Window window = GetOwnerWindow(this);
        if (window != null)
        {
            ActivateWindow(window);
        }
    }
    // 设置查询日志的信息
    public void AppendLog(string text)
    {
        // 4rd 的线程访问不到日志控件的值
        AppendLogState state = new AppendLogState();
        state.Owner = this;
        state.text = text;
        InvokeOnUi(GetDispatcher(this), new Action(state.AppendAndScroll));
    }

    // 设置状态文字
    public void SetStatusText(string text)
    {
        StatusTextState state = new StatusTextState();
        state.Owner = this;
        state.text = text;
        Dispatcher dsp = GetDispatcher(this);
        InvokeOnUi(dsp, new Action(state.SetTextOnUi));
    }



        internal static string BuildLogLine(string first, string second, string third, string fourth)
        {
            return first + second + third + fourth;
        }

        internal static string ConcatPair(string first, string second)
        {
            return first + second;
        }

        internal static Window GetOwnerWindow(Window window)
        {
            return window.Owner;
        }

        internal static bool ActivateWindow(Window window)
        {
            return window.Activate();
        }

        internal static Dispatcher GetDispatcher(DispatcherObject dispatcherObject)
        {
            return dispatcherObject.Dispatcher;
        }

        internal static void InvokeOnUi(Dispatcher dispatcher, Action action)
        {
            dispatcher.Invoke(action);
        }

        // 追加日志的状态
    private sealed class AppendLogState
    {
        public PacketRecvWindow2 Owner;

        public string text;

        public AppendLogState()
        {
        }

        // 在界面线程追加并滚动到底部
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendAndScroll()
        {
            AppendText(Owner.LogEditor, ConcatText(text, Module.dn<string>(-731875905)));
            ScrollToEnd(Owner.LogEditor);
            
        }

        internal static string ConcatText(string first, string second)
        {
            return first + second;
        }

        internal static void AppendText(TextEditor editor, string value)
        {
            editor.AppendText(value);
        }

        internal static void ScrollToEnd(TextEditor editor)
        {
            editor.ScrollToEnd();
        }
    }

    private sealed class StatusTextState
    {

        public PacketRecvWindow2 Owner;

        public string text;

        public StatusTextState()
        {
        }


        // 设置状态文字内容
        internal void SetTextOnUi()
        {
            SetText(Owner.StatusText, text);
        }

        internal static void SetText(System.Windows.Controls.TextBlock textBlock, string value)
        {
            textBlock.Text = value;
        }
    }
}
