/*
 * Edits the Expression of a RecvTxtFieldContentL2 in a dialog. The constructor copies that
 * Expression into the text box; the confirm handler rewrites the text, validates it with
 * TextUtil.ValidateExpression and writes it back, closing with DialogResult true, only when no
 * error message is shown. A paste is blocked when the clipboard text matches a pattern, Enter
 * clears keyboard focus, and the restore handler brings back an open ResultWindow instead of
 * creating a second one.
 */
using System; using System.CodeDom; using System.Runtime.CompilerServices; using System.Windows; using System.Windows.Controls; using System.Windows.Input;
using System.Collections; using System.Text.RegularExpressions; using System.Diagnostics;
/// <summary>
/// InputDialog.xaml 的交互逻辑
/// </summary>
public partial class InputDialog : Window
{
    /// <summary>
    /// Expression is assigned only on a successful confirm, so cancelling leaves the field
    /// untouched.
    /// </summary>
    private publicType.RecvTxtFieldContentL2 fieldContent;

    /// <summary>
    /// Set only when this dialog creates a ResultWindow; an already open one found by the search is
    /// activated but not stored here.
    /// </summary>
    private ResultWindow childWindow;

    public InputDialog(publicType.RecvTxtFieldContentL2 b)
    {
        InitializeComponent();

        fieldContent = b;
        inputBox.Text = fieldContent.Expression;
    }

    [MethodImpl(MethodImplOptions.NoInlining)] private void CorrectEqu(object b, RoutedEventArgs e)
    {
        // The three replacements run in order, each on the output of the previous one, so
        // validation sees the fully rewritten text.
        inputBox.Text = inputBox.Text.Replace( Module.dp<string>(841204971), Module.dp<string>(-639853163)).Replace( Module.dq<string>(-693648994), Module.dp<string>(-300206129))
            .Replace( Module.dm<string>(1552382849), Module.dq<string>(1022710530));

        publicType.ExpErrType r = TextUtil.ValidateExpression(inputBox.Text);
        // ErrNull blanks the box without returning, so an empty Expression is still written back
        // and the dialog closes with true.
        if (r == publicType.ExpErrType.ErrNull) inputBox.Text = "";
        else if (r == publicType.ExpErrType.ErrWithOutX)
        {
            TextUtil.ShowModalDialog( Module.dn<string>(-1312183509), Module.dp<string>(339638172) + inputBox.Text + Module.dq<string>(-1824096058), this); //表达式不含有【X】
            return;
        }
        else if (r == publicType.ExpErrType.ErrHasError)
        {
            TextUtil.ShowModalDialog( Module.dr<string>(2015743308), Module.dq<string>(-17963659) + inputBox.Text + Module.dr<string>(191794267), this);
            return;
        }

        fieldContent.Expression = inputBox.Text;
        this.DialogResult = true;
        this.Close();
    }

    private void CancelEqu(object b, RoutedEventArgs e)
    {
        this.Close();
    }

    [MethodImpl(MethodImplOptions.NoInlining)] private void OnExpressionPreviewExecuted(object b, ExecutedRoutedEventArgs e)
    {
        if (e.Command == ApplicationCommands.Paste)
        {
            string command = System.Windows.Clipboard.GetText();

            // A match marks the command handled, so the paste never reaches the text box; text
            // that does not match pastes normally.
            Regex regex = new Regex( Module.dm<string>(-1030629802));
            if (regex.IsMatch(command))
                e.Handled = true;
        }
    }

    private void OnExpressionPreviewKeyDown(object b, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Clearing both logical and keyboard focus makes Enter only move focus out of the text
            // box; it does not confirm the dialog.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)b), null);
            Keyboard.ClearFocus();
        }
    }

    private void WindowClosed(object b, EventArgs e)
    {
        Window rParentWindow = Owner;
        if (rParentWindow != null) rParentWindow.Activate();
    }

    private void WindowRestore(object b, RoutedEventArgs e)
    {
        // Restores the existing ResultWindow if one is open, so only one is created.
        foreach (Window rWindow in Application.Current.Windows)
        {
            // The exact type comparison means subclasses of ResultWindow are not matched.
            if (rWindow.GetType() == typeof( ResultWindow ))
            {
                rWindow.Activate();
                rWindow.WindowState = WindowState.Normal;
                return; 
            }
        }

        // With this dialog as Owner, the modeless result window closes when the dialog closes.
        childWindow = new ResultWindow();
        childWindow.Owner = this;
        childWindow.Show();
    }
}
