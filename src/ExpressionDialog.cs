/*
 * A modal dialog edits the formula string of the field-content object passed to the constructor.
 * The text box is filled from that object. Apply normalises the text, validates it, and writes it
 * back only when it is valid or empty, closing with a true dialog result. Any other result shows a
 * message and leaves the dialog open. Other handlers block certain pastes, drop focus on Enter,
 * reuse or open a single result window, and reactivate the owner on close.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class ExpressionDialog : Window
{
	/// <summary>
	/// The caller's object is changed in place, so after a true dialog result the caller reads the
	/// new Expression from its own reference.
	/// </summary>
	private publicType.RecvTxtFieldContentL2 fieldContent;
	private ResultWindow resultWindow;
	public ExpressionDialog(publicType.RecvTxtFieldContentL2 fieldContent)
	{
		this.fieldContent = fieldContent;
		this.InitializeComponent();
		this.ExpressionTextBox.Text = this.fieldContent.Expression;
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnApplyClick(object sender, RoutedEventArgs e)
	{
		// The three replacements run before validation and are written back into the box, so what
		// is validated, shown and saved is the same normalised text.
		this.ExpressionTextBox.Text = this.ExpressionTextBox.Text.Replace(Module.dp<string>(529457704), Module.dn<string>(-1719905331)).Replace(Module.dp<string>(1306868298), Module.dl<string>(1043746101)).Replace(Module.dq<string>(-1998872547), Module.dn<string>(-913209879));
		publicType.ExpErrType expErrType = TextUtil.ValidateExpression(this.ExpressionTextBox.Text);
		// A valid formula (Success) or an empty one (ErrNull) is saved and the dialog closed with a
		// true result.
		if (expErrType == publicType.ExpErrType.Success || expErrType == publicType.ExpErrType.ErrNull)
		{
			this.fieldContent.Expression = this.ExpressionTextBox.Text;
			this.DialogResult = true;
			this.Close();
			return;
		}
		// This error code gets its own message; every other non-success code falls through to the
		// generic message below.
		if (expErrType == publicType.ExpErrType.ErrWithOutX)
		{
			TextUtil.ShowModalDialog(Module.dp<string>(-590897973), Module.dn<string>(257327760) + this.ExpressionTextBox.Text + Module.dq<string>(-1775588021), this);
			return;
		}
		TextUtil.ShowModalDialog(Module.dq<string>(-771995050), Module.dq<string>(1091902658) + this.ExpressionTextBox.Text + Module.dm<string>(-1895567499), this);
	}
	private void OnCloseClick(object sender, RoutedEventArgs e)
	{
		this.Close();
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnExpressionPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string text = Clipboard.GetText();
			// When the clipboard text matches the pattern, marking the command handled cancels the
			// whole paste rather than inserting part of it; other commands pass through untouched.
			if (new Regex(Module.dn<string>(-118335370)).IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}
	private void OnExpressionPreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Enter moves focus out of the text box, but the key event is not marked handled, so
			// it still reaches other handlers.
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			Keyboard.ClearFocus();
		}
	}
	private void OnClosed(object sender, EventArgs e)
	{
		Window owner = base.Owner;
		if (owner != null)
		{
			owner.Activate();
		}
	}
	private void OnShowResultClick(object sender, RoutedEventArgs e)
	{
		Window window = null;
		bool found = false;
		// Windows are matched by exact type, so an open result window is restored from minimised
		// and activated instead of opening a second one.
		foreach (object obj in Application.Current.Windows)
		{
			Window window2 = (Window)obj;
			if (window2.GetType() == typeof(ResultWindow))
			{
				window = window2;
				window.WindowState = WindowState.Normal;
				window.Activate();
				found = true;
				break;
			}
		}
		if (!found)
		{
			this.resultWindow = new ResultWindow();
			if (this.resultWindow != null)
			{
				// Making this dialog the owner keeps the result window above it and closes it when
				// the dialog closes.
				this.resultWindow.Owner = this;
			}
			this.resultWindow.Show();
		}
	}
}
