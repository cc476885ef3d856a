/*
 * Edits the Expression of the publicType.RecvContentDataConvertL3 object passed to the
 * constructor. On confirm, the text is normalized and checked with TextUtil.ValidateExpression.
 * The result is written back only when it is valid or empty, and then DialogResult is set true.
 * Cancel closes without writing anything. Pasting clipboard text that contains "X" is blocked,
 * Return moves focus out of the text box, and the result window is shown once and reactivated
 * afterwards.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// MainWindow.xaml 的交互逻辑
/// </summary>
public partial class MainWindow : Window
{
    // 表达式编辑器内容
    publicType.RecvContentDataConvertL3 mRecvContentDataConvertL3;

    // 结果窗口
    ResultWindow mResultWindow;

    public MainWindow(publicType.RecvContentDataConvertL3 recvContentDataConvertL3)
    {
        InitializeComponent();

        mRecvContentDataConvertL3 = recvContentDataConvertL3;

        expressionBox.Text = mRecvContentDataConvertL3.Expression;
    }

    //点击确定，保存表达式
    private void buttonYes_Click(object sender, RoutedEventArgs e)
    {
        // Uppercase X becomes lowercase and every "#" and space is removed before validation, so
        // "2 * X#" becomes "2*x".
        expressionBox.Text = expressionBox.Text
                              .Replace("X", "x")
                              .Replace("#", "")
                              .Replace(" ", "");


        var expErrType = TextUtil.ValidateExpression(expressionBox.Text);
        // An empty expression is accepted and later stored as "", which clears the object's
        // Expression.
        if (expErrType == publicType.ExpErrType.ErrNull)
        {
            //表达式为空，则设置为空字符串
            expressionBox.Text = "";
        }
        else
        {
            // 表达式存在公式错误
            if (expErrType == publicType.ExpErrType.ErrHasError)
            {
                TextUtil.ShowModalDialog("提示", "表达式存在语法错误：" + expressionBox.Text, this);
                // Returning keeps the dialog open and leaves the object unchanged, so the user can
                // correct the text.
                return;
            }

            // 表达式没有X
            if (expErrType == publicType.ExpErrType.ErrWithOutX)
            {
                TextUtil.ShowModalDialog("提示", "表达式\"" + expressionBox.Text + "\"需要包含X，X代表接收的到数据", this);
                return;
            }
        }

        // Reached for every validation result other than the two error types above.
        mRecvContentDataConvertL3.Expression = expressionBox.Text;

        // This makes ShowDialog return true for the caller; buttonNo_Click never sets
        // DialogResult.
        this.DialogResult = true;

        Close();
    }

    //取消，关闭窗口
    private void buttonNo_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    // 对输入内容进行处理
    private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            var t = Clipboard.GetText();


            var r = new Regex(@"X");
            if (r.IsMatch(t))
            {
                // Marking the command handled cancels the paste whenever the clipboard text
                // contains an uppercase X, while lowercase x is pasted normally.
                e.Handled = true;
            }
        }
    }

    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            var textBox = (TextBox)sender;
            var focusScope = FocusManager.GetFocusScope(textBox);
            // Clearing both logical and keyboard focus moves focus out of the box when Return is
            // pressed.
            FocusManager.SetFocusedElement(focusScope, null);
            Keyboard.ClearFocus();
        }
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

    // 打开结果窗口，已打开则激活
    private void buttonResult_Click(object sender, RoutedEventArgs e)
    {
        // 遍历所有窗口
        foreach (Window win in Application.Current.Windows)
        {
            // 如果找到已经打开的 ResultWindow
            if (win.GetType() == typeof(ResultWindow))
            {

                win.Activate(); // 激活窗口

                win.WindowState = WindowState.Normal; // 确保窗口不是最小化状态

                return; // 返回，不需要创建新窗体
            }
        }

        // Reached only when no ResultWindow is open in the application.
        mResultWindow = new ResultWindow();

        // 设置窗口位置
        mResultWindow.Owner = this;
        // Owner is set before Show so that the result window's Closed handler can reactivate this
        // window.
        mResultWindow.Show();
    }
}
