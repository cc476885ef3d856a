/*
 * Code-behind for a XAML status text view; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

public partial class StatusTextControl : UserControl
{
	public StatusTextControl()
	{
		this.InitializeComponent();
	}
}
