using System;
using System.Windows;


/// <summary>
/// MessageDialog.xaml 的交互逻辑
/// </summary>
public partial class MessageDialog : Window
{
    private bool setDialogResult;

    /// <summary>
    /// The title and message text are shown as given. needRecord is true for a modal dialog whose
    /// OK returns true; a dialog opened with Show must leave it false.
    /// </summary>
    public MessageDialog(string title, string result, bool needRecord = true)
    {
        InitializeComponent();
        this.Title = title;
        this.setDialogResult = needRecord;
        this.MessageText.Text = result;
    }

    private void BtnOk_Click(object sender, RoutedEventArgs e)
    {
        if (this.setDialogResult)
        {
            this.DialogResult = true;
        }
        this.Close();
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Bring the owner window back to the front once this dialog closes, so focus does not fall to
    /// another application. Does nothing when no owner was set.
    /// </summary>
    private void Window_Closed(object sender, EventArgs e)
    {
        Window window = this.Owner;
        if (window != null)
        {
            window.Activate();
        }
    }
}
