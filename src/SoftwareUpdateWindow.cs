/*
 * Shows the current version from the main window's session and compares it with the upgrade
 * version stored there. If the upgrade is newer, an indicator and clickable blue text appear;
 * otherwise neutral black text is shown. On closing, a ticked checkbox records the upgrade version
 * in SoftVersionNotNotice, and closing reactivates the owner.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

public partial class SoftwareUpdateWindow : Window
{
	private MainWindow2 mainWindow;
	public SoftwareUpdateWindow(MainWindow2 mainWindow, bool showNoticeOption = false)
	{
		this.mainWindow = mainWindow;
		this.InitializeComponent();
		// Hidden keeps the checkbox's layout space; OnClosing still reads it, so its default
		// IsChecked value decides what happens when it is not shown.
		if (!showNoticeOption)
		{
			this.NoticeCheckBox.Visibility = Visibility.Hidden;
		}
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		this.VersionLabel.Content = this.mainWindow.Session.SoftVersion;
		// An empty upgrade string short-circuits the check, so IsVersionNewer is only called with
		// a non-empty upgrade version.
		if (this.mainWindow.Session.SoftVersionUpgrade != "" && TextUtil.IsVersionNewer(this.mainWindow.Session.SoftVersion, this.mainWindow.Session.SoftVersionUpgrade))
		{
			this.StatusIndicator.Visibility = Visibility.Visible;
			this.StatusText.Text = Module.dn<string>(-188759673) + this.mainWindow.Session.SoftVersionUpgrade;
			this.StatusText.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 24, 68, 247));
			this.StatusText.MouseLeftButtonUp += delegate (object linkSender, MouseButtonEventArgs linkArgs)
			{
				try
				{
					// A failed launch is swallowed so clicking the text cannot crash the window.
					System.Diagnostics.Process.Start(Module.dp<string>(1460341491));
				}
				catch
				{
				}
			};
			return;
		}
		this.StatusIndicator.Visibility = Visibility.Hidden;
		this.StatusText.Text = Module.dn<string>(-9314341);
		this.StatusText.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 0, 0, 0));
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void OnLinkTextClick(object sender, MouseButtonEventArgs e)
	{
		try
		{
			System.Diagnostics.Process.Start(Module.dp<string>(-434408302));
		}
		catch
		{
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
	private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
	{
		// IsChecked is a nullable bool, so comparing with true treats the indeterminate state the
		// same as unchecked.
		if (this.NoticeCheckBox.IsChecked == true)
		{
			this.mainWindow.Session.SoftVersionNotNotice = this.mainWindow.Session.SoftVersionUpgrade;
		}
	}
}
