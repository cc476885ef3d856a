/*
 * Shows the running version and, when the session holds an upgrade version that TextUtil judges
 * newer, shows the status ellipse, a blue status line and a click handler that starts a process;
 * otherwise the ellipse is hidden and the status line is black. The constructor stores the owning
 * MainWindow2 and hides the notice checkbox unless the caller passes true. On closing, a checked
 * box copies the upgrade version into SoftVersionNotNotice, and after closing the owner is
 * activated again.
 */
using System; using System.Diagnostics; using System.Windows; using System.Windows.Controls; using System.Windows.Input; using System.Windows.Media; using System.Windows.Media.Imaging; using System.Windows.Shapes; using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// AboutWindow.xaml 的交互逻辑
/// </summary>
public partial class AboutWindow : Window
{
    /// <summary>
    /// Set once in the constructor and read on load and on closing; the owner's Session holds the
    /// version fields this window reads and writes.
    /// </summary>
    private MainWindow2 mainWindow;

    [MethodImpl(MethodImplOptions.NoInlining)] private void OnLoaded(object b, RoutedEventArgs e)
    {
        versionLabel.Content = mainWindow.Session.SoftVersion;
        // The string comparison runs first, so IsVersionNewer is called only when an upgrade
        // version is present.
        if (mainWindow.Session.SoftVersionUpgrade != "" && TextUtil.IsVersionNewer(mainWindow.Session.SoftVersion, mainWindow.Session.SoftVersionUpgrade))
        {
            statusEllipse.Visibility = Visibility.Visible;
            statusText.Text = Module.dm<string>(2096544789) + mainWindow.Session.SoftVersionUpgrade;
            statusText.Foreground = new SolidColorBrush(Color.FromArgb(255, 24, 68, 247));
            // Exceptions from Process.Start are caught and discarded, so a failed launch leaves
            // the window as it is.
            statusText.MouseLeftButtonUp += new MouseButtonEventHandler((c, d) => { try { System.Diagnostics.Process.Start( Module.dp<string>(-1794639280));} catch {} });
        }
        else
        {
            statusEllipse.Visibility = Visibility.Hidden;
            statusText.Text = Module.dn<string>(1601837436);
            statusText.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)] private void OnLinkClick(object b, MouseButtonEventArgs e)
    {
        try
        {
            Process.Start( Module.dm<string>(-550104273));
        }
        catch { }
    }

    public AboutWindow(MainWindow2 b, bool flagNonuserrequest = false)
    {
        InitializeComponent();

        mainWindow = b;
        // flagNonuserrequest defaults to false, so only a caller passing true lets the user see
        // the checkbox and suppress further notices.
        if (!flagNonuserrequest) noticeCheckBox.Visibility = Visibility.Hidden;
    }

    private void OnClosed(object b, EventArgs e)
    {
        Window rParentWindow = Owner;
        if (rParentWindow != null) rParentWindow.Activate();
    }

    private void OnClosing(object b, System.ComponentModel.CancelEventArgs e)
    {
        // IsChecked is a nullable bool, so comparing it to true treats null the same as unchecked.
        if (noticeCheckBox.IsChecked == true) mainWindow.Session.SoftVersionNotNotice = mainWindow.Session.SoftVersionUpgrade;
    }
}
