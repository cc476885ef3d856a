/*
 * Renames one packet group in place: the box opens holding the current name, fully selected, and
 * OK or Return writes the text back to that same group object and closes. Cancel closes with the
 * group unchanged, and any close reactivates the owner window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using publicType;

/// <summary>
/// GroupNameEditWindow.xaml 的交互逻辑
/// </summary>
public partial class GroupNameEditWindow : Window
{
    PacketGroupL0 packetGroup;
    public GroupNameEditWindow(PacketGroupL0 p)
    {
        InitializeComponent();
        packetGroup = p;
        this.GroupNameTextBox.Text = packetGroup.GroupName;
        this.GroupNameTextBox.Focus();
        this.GroupNameTextBox.SelectAll();
    }

    /// <summary>
    /// save
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnOk_Click(object sender, RoutedEventArgs e)
    {
        // The text is stored as typed, with no trimming or empty check.
        packetGroup.GroupName = this.GroupNameTextBox.Text;
        this.Close();
    }
    // cancel
    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
    /// <summary>
    /// key
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TxtGroupName_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // The null arguments are harmless because the handler ignores them; marking the key
            // handled stops Return from being processed further.
            BtnOk_Click(null, null);
            e.Handled = true;
        }
    }
    private void Window_Closed(object sender, EventArgs e)
    {
        Window window = this.Owner;
        if (window != null)
        {
            window.Activate();
        }
    }
}
