/*
 * Clears focus from whichever text box currently holds keyboard focus whenever a preview
 * mouse-down event reaches this handler.
 */
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class MainApplication : Application
{
    private void TextBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Reads the element holding keyboard focus rather than sender, so the text box cleared
        // need not be the clicked element.
        var textBox = Keyboard.FocusedElement as System.Windows.Controls.TextBox;
        if (textBox != null)
        {
            // Clearing logical focus in its scope keeps WPF from handing focus back to that text
            // box when the scope regains keyboard focus.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
            Keyboard.ClearFocus();
        }
    }
}
