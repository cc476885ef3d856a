using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using System.Text.RegularExpressions;
using System.Collections.Generic;

// 表达式的作用 （1级窗体）
public partial class ExpressionEditWindow : System.Windows.Window

{

    // 类型
    private publicType.RecvContentDataConvertL3 convertData;

    // 快捷短语（备忘录）
    private ResultWindow childWindow;

        public ExpressionEditWindow(publicType.RecvContentDataConvertL3 dataConvert)
            : base()
        {
            InitializeComponent();
            convertData = dataConvert;
        // 写入正在编写的表达式
        SetText(ExpressionBox, convertData.Expression);
    }

        // 分析的操作
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertButtonClick(object sender, RoutedEventArgs e)
        {
            string text = GetText(ExpressionBox);
            
            text = ReplaceText(ReplaceText(ReplaceText(text, Module.dr<string>(1812687491), Module.dr<string>(-1320698883)), Module.dr<string>(-429340859), Module.dp<string>(-300206129)), Module.dr<string>(1623598087), Module.dq<string>(1022710530));
            SetText(ExpressionBox, text);
            publicType.ExpErrType expErrType = TextUtil.ValidateExpression(GetText(ExpressionBox));

            if (expErrType == publicType.ExpErrType.ErrNull)
            {
                SetText(ExpressionBox, "");
            }
            else if (expErrType == publicType.ExpErrType.ErrWithOutX)
            {
                TextUtil.ShowModalDialog(Module.dp<string>(1951745340), ConcatThree(Module.dm<string>(978458444), GetText(ExpressionBox), Module.dn<string>(1188991882)), this);
                return;
            }
            else if (expErrType == publicType.ExpErrType.ErrHasError)
            {
                TextUtil.ShowModalDialog(Module.dm<string>(-697719892), ConcatThree(Module.dq<string>(-17963659), GetText(ExpressionBox), Module.dn<string>(658789000)), this);
                return;
            }

            convertData.Expression = GetText(ExpressionBox);
            SetDialogResult(this, true);
            CloseWindow(this);
        }


        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // 关闭窗体
            CloseWindow(this);
        }

        // Ctrl+v
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExpressionBoxPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string text = default(string);
            // 粘贴命令
            if (GetCommand(e) == GetPasteCommand())
            {
                text = GetClipboardText();
                // 剪切板的文本匹配时阻止粘贴
                if (IsRegexMatch(CreateRegex(Module.dr<string>(1690987250)), text))
                {
                    SetHandled(e, true);
                }
            }
        }

        // 发生按键
        private void ExpressionBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (GetKey(e) == Key.Return)
            {
                // 清除焦点
                SetFocusedElement(GetFocusScope((TextBox)sender), null);
                ClearKeyboardFocus();
            }
        }

    // 关闭
        private void WindowClosed(object sender, System.EventArgs e)
        {
            Window window = GetOwnerWindow(this);
            if (window != null)
            {
                ActivateWindow(window);
            }
        }

    // 打开快捷短语（备忘录）窗体
        private void OpenButtonClick(object sender, RoutedEventArgs e)
        {
            Window window = default(Window);
            bool found = false;
            IEnumerator enumerator = GetWindowEnumerator(GetWindows(GetCurrentApp()));
            IDisposable disposable;
            try
            {
                while (MoveNext(enumerator))
                {
                    window = (Window)GetCurrentItem(enumerator);
                    // 已打开的快捷短语窗体
                    if (AreTypesEqual(GetObjectType(window), GetTypeFromHandle(typeof(ResultWindow).TypeHandle)))
                    {
                        SetWindowState(window, WindowState.Normal);
                        ActivateWindow(window);
                        // 成功操作
                        found = true;
                        break;
                    }
                }
            }
            finally
            {
                disposable = (enumerator as IDisposable);
                if (disposable != null)
                {
                    DisposeEnumerator(disposable);
                }
            }
            if (!found)
            {
                childWindow = new ResultWindow();
                SetOwner(childWindow, this);
                ShowWindow(childWindow);
            }
        }


        internal static void SetText(System.Windows.Controls.TextBox textBox, string value)
        {
            textBox.Text = value;
        }

        internal static string GetText(System.Windows.Controls.TextBox textBox)
        {
            return textBox.Text;
        }

        internal static string ReplaceText(string source, string oldValue, string newValue)
        {
            return source.Replace(oldValue, newValue);
        }

        internal static string ConcatThree(string first, string second, string third)
        {
            return first + second + third;
        }

        internal static void SetDialogResult(Window window, bool? result)
        {
            window.DialogResult = result;
        }

        internal static void CloseWindow(Window window)
        {
            window.Close();
        }

        internal static ICommand GetCommand(ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            return executedRoutedEventArgs.Command;
        }

        internal static RoutedUICommand GetPasteCommand()
        {
            return ApplicationCommands.Paste;
        }

        internal static string GetClipboardText()
        {
            return Clipboard.GetText();
        }

        internal static Regex CreateRegex(string pattern)
        {
            return new Regex(pattern);
        }

        internal static bool IsRegexMatch(Regex regex, string input)
        {
            return regex.IsMatch(input);
        }

        internal static void SetHandled(RoutedEventArgs routedEventArgs, bool handled)
        {
            routedEventArgs.Handled = handled;
        }

        internal static Key GetKey(KeyEventArgs keyEventArgs)
        {
            return keyEventArgs.Key;
        }

        internal static DependencyObject GetFocusScope(DependencyObject element)
        {
            return FocusManager.GetFocusScope(element);
        }

        internal static void SetFocusedElement(DependencyObject focusScope, IInputElement value)
        {
            FocusManager.SetFocusedElement(focusScope, value);
        }

        internal static void ClearKeyboardFocus()
        {
            Keyboard.ClearFocus();
        }

        internal static Window GetOwnerWindow(Window window)
        {
            return window.Owner;
        }

        internal static bool ActivateWindow(Window window)
        {
            return window.Activate();
        }

        internal static Application GetCurrentApp()
        {
            return Application.Current;
        }

        internal static WindowCollection GetWindows(Application application)
        {
            return application.Windows;
        }

        internal static IEnumerator GetWindowEnumerator(WindowCollection windows)
        {
            return windows.GetEnumerator();
        }

        internal static object GetCurrentItem(IEnumerator enumerator)
        {
            return enumerator.Current;
        }

        internal static Type GetObjectType(object value)
        {
            return value.GetType();
        }

        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        internal static bool AreTypesEqual(Type left, Type right)
        {
            return left == right;
        }

        internal static void SetWindowState(Window window, WindowState state)
        {
            window.WindowState = state;
        }

        internal static bool MoveNext(IEnumerator enumerator)
        {
            return enumerator.MoveNext();
        }

        internal static void DisposeEnumerator(IDisposable disposable)
        {
            disposable.Dispose();
        }

        internal static void SetOwner(Window window, Window owner)
        {
            window.Owner = owner;
        }

        internal static void ShowWindow(Window window)
        {
            window.Show();
        }
}
