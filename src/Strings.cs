/// <summary>
/// The texts SerialPortSettingsWindow reads. Its resource file is not in the tree; the texts are
/// those the other copy of the dialog (SerialPortSettingsWindow.xaml.cs) shows in
/// the same places.
/// </summary>
internal static class Strings
{
	internal static string warning => "提示";

	internal static string NotSupportMachineError => "波特率数值无效";

	internal static string ReOpenToApplyMassage => "认真学两年英语吧,小于110的波特率就别用来折磨正常人了";

	internal static string CustomBuadRgularEx => "[^0-9+]";
}
