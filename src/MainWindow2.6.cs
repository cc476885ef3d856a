using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

public partial class MainWindow2 : Window, IComponentConnector, IStyleConnector {
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
[DebuggerNonUserCode()]
[EditorBrowsable(EditorBrowsableState.Never)]
	void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
		switch (connectionId)
		{
		case 1:

		AddClosedHandler(((MainWindow2)(target)), new System.EventHandler(OnApplicationExit));
		AddPreviewKeyDownHandler(((MainWindow2)(target)), new System.Windows.Input.KeyEventHandler(SavePacketGroups));
		AddLoadedHandler(((MainWindow2)(target)), new System.Windows.RoutedEventHandler(OnLoaded));
		AddMouseDownHandler(((MainWindow2)(target)), new System.Windows.Input.MouseButtonEventHandler(OnInputMouseDown));
		AddClosingHandler(((MainWindow2)(target)), new System.ComponentModel.CancelEventHandler(OnWindowClosing));

		return;

		case 5:

		MainGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 6:

		TopGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 7:

		BottomGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 8:

		FileMenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuClickHandler(FileMenuItem, new System.Windows.RoutedEventHandler(OnConnectClicked));

		return;

		case 9:

		EditMenuItem = ((System.Windows.Controls.MenuItem)(target));
		return;

		case 10:

		ViewMenuItem = ((System.Windows.Controls.MenuItem)(target));
		return;

		case 11:

		AsciiMenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuCheckedHandler(AsciiMenuItem, new System.Windows.RoutedEventHandler(SetEncoding));
		AddMenuUncheckedHandler(AsciiMenuItem, new System.Windows.RoutedEventHandler(DoNothing));
		AddMenuClickHandler(AsciiMenuItem, new System.Windows.RoutedEventHandler(UpdateEncodingMenus));

		return;

		case 12:

		Utf8MenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuCheckedHandler(Utf8MenuItem, new System.Windows.RoutedEventHandler(SetEncoding));
		AddMenuUncheckedHandler(Utf8MenuItem, new System.Windows.RoutedEventHandler(DoNothing));
		AddMenuClickHandler(Utf8MenuItem, new System.Windows.RoutedEventHandler(UpdateEncodingMenus));

		return;

		case 13:

		OtherEncodingMenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuCheckedHandler(OtherEncodingMenuItem, new System.Windows.RoutedEventHandler(SetEncoding));
		AddMenuUncheckedHandler(OtherEncodingMenuItem, new System.Windows.RoutedEventHandler(DoNothing));
		AddMenuClickHandler(OtherEncodingMenuItem, new System.Windows.RoutedEventHandler(UpdateEncodingMenus));

		return;

		case 14:

		HexDisplayMenuItem = ((System.Windows.Controls.MenuItem)(target));
		return;

		case 15:

		TimestampMenuItem = ((System.Windows.Controls.MenuItem)(target));
		return;

		case 16:

		AutoScrollMenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuClickHandler(AutoScrollMenuItem, new System.Windows.RoutedEventHandler(OnShowCheckClick));

		return;

		case 17:

		WrapTextMenuItem = ((System.Windows.Controls.MenuItem)(target));
		return;

		case 18:

		ClearMenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuClickHandler(ClearMenuItem, new System.Windows.RoutedEventHandler(OnOpenLinkClick));

		return;

		case 19:

		ExitMenuItem = ((System.Windows.Controls.MenuItem)(target));

		AddMenuClickHandler(ExitMenuItem, new System.Windows.RoutedEventHandler(OnShowInfoClick));

		return;

		case 20:

		PortComboBox = ((System.Windows.Controls.ComboBox)(target));
		return;

		case 21:

		BaudComboBox = ((System.Windows.Controls.ComboBox)(target));

		AddSelectionChangedHandler(BaudComboBox, new System.Windows.Controls.SelectionChangedEventHandler(BaudRateChanged));

		return;

		case 22:

		ConnectButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(ConnectButton, new System.Windows.RoutedEventHandler(ShowPortSettings));

		return;

		case 23:

		EchoCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(EchoCheckBox, new System.Windows.RoutedEventHandler(OpenPort));
		AddToggleUncheckedHandler(EchoCheckBox, new System.Windows.RoutedEventHandler(StartReceiving));

		return;

		case 24:

		LogView = ((ImageSlideshow)(target));
		return;

		case 25:

		LogGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 26:

		InputGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 27:

		SendGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 28:

		ToolsGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 29:

		AddButtonClickHandler(((System.Windows.Controls.Button)(target)), new System.Windows.RoutedEventHandler(ResetAllCounters));

		return;

		case 30:

		AddButtonClickHandler(((System.Windows.Controls.Button)(target)), new System.Windows.RoutedEventHandler(SaveTextLogClick));

		return;

		case 31:

		ToolsPanel = ((System.Windows.Controls.StackPanel)(target));
		return;

		case 32:

		DataBitsComboBox = ((System.Windows.Controls.ComboBox)(target));
		return;

		case 33:

		HexSendCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(HexSendCheckBox, new System.Windows.RoutedEventHandler(ResetDisplay));

		return;

		case 34:

		HexReceiveCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(HexReceiveCheckBox, new System.Windows.RoutedEventHandler(ShowBothPanels));
		AddToggleUncheckedHandler(HexReceiveCheckBox, new System.Windows.RoutedEventHandler(HideSecondPanel));

		return;

		case 35:

		LogEditor = ((ICSharpCode.AvalonEdit.TextEditor)(target));
		return;

		case 36:

		EditorPanel = ((System.Windows.Controls.StackPanel)(target));
		return;

		case 37:

		ParityToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
		return;

		case 38:

		StopBitsToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
		return;

		case 39:

		FlowControlToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
		return;

		case 40:

		WordWrapToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
		return;

		case 41:

		LineNumbersToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
		return;

		case 42:

		ClearReceiveButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(ClearReceiveButton, new System.Windows.RoutedEventHandler(ToggleTextLog));

		return;

		case 43:

		ClearSendButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(ClearSendButton, new System.Windows.RoutedEventHandler(ToggleBinLog));

		return;

		case 44:

		PaneSplitter = ((System.Windows.Controls.GridSplitter)(target));
		return;

		case 45:

		SidePaneGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 46:

		SendPanel = ((System.Windows.Controls.StackPanel)(target));
		return;

		case 47:

		GroupBox = ((System.Windows.Controls.ComboBox)(target));
		AddSelectionChangedHandler(GroupBox, new System.Windows.Controls.SelectionChangedEventHandler(OnGroupSelectionChanged));

		return;

		case 48:

		SendButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(SendButton, new System.Windows.RoutedEventHandler(AddPacketGroup));

		return;

		case 49:

		SendAllButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(SendAllButton, new System.Windows.RoutedEventHandler(DuplicateSelectedGroup));

		return;

		case 50:

		AddRowButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(AddRowButton, new System.Windows.RoutedEventHandler(EditSelectedGroup));

		return;

		case 51:

		RemoveRowButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(RemoveRowButton, new System.Windows.RoutedEventHandler(RemoveSelectedGroup));

		return;

		case 52:

		MoveUpButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(MoveUpButton, new System.Windows.RoutedEventHandler(ImportGroupsFromFile));

		return;

		case 53:

		MoveDownButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(MoveDownButton, new System.Windows.RoutedEventHandler(OpenGroupEditor));

		return;

		case 54:

		PacketTabs = ((System.Windows.Controls.TabControl)(target));
		return;

		case 55:

		StartButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(StartButton, new System.Windows.RoutedEventHandler(OnStartClick));

		return;

		case 56:

		LoadButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(LoadButton, new System.Windows.RoutedEventHandler(MoveInitSendUp));

		return;

		case 57:

		ImportButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(ImportButton, new System.Windows.RoutedEventHandler(MoveInitSendDown));

		return;

		case 58:

		ExportButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(ExportButton, new System.Windows.RoutedEventHandler(AddInitSend));

		return;

		case 59:

		ResetButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(ResetButton, new System.Windows.RoutedEventHandler(RemoveInitSend));

		return;

		case 60:

		CloseButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(CloseButton, new System.Windows.RoutedEventHandler(DuplicateInitSend));

		return;

		case 61:

		TabOneGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 62:

		TabTwoGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 63:

		TabThreeGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 64:

		TabFourGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 65:

		PacketListGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 66:

		PacketEditGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 67:

		PacketFooterGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 68:

		HexPacketList = ((System.Windows.Controls.ListView)(target));
		return;

		case 74:

		BasicPanel = ((System.Windows.Controls.WrapPanel)(target));
		return;

		case 75:

		PacketEnabledCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(PacketEnabledCheckBox, new System.Windows.RoutedEventHandler(OnCycleComboClick));
		AddToggleUncheckedHandler(PacketEnabledCheckBox, new System.Windows.RoutedEventHandler(OnStopComboClick));

		return;

		case 76:

		PacketToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
		return;

		case 77:

		PacketNameBox = ((System.Windows.Controls.TextBox)(target));

		AddPreviewTextInputHandler(PacketNameBox, new System.Windows.Input.TextCompositionEventHandler(OnTextInputFilter));
		AddPreviewKeyDownHandler(PacketNameBox, new System.Windows.Input.KeyEventHandler(OnTextBoxEnterKey));
		AddRoutedEventHandler(PacketNameBox, System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(OnClipboardCommand));

		return;

		case 78:

		PacketLabel = ((System.Windows.Controls.TextBlock)(target));
		return;

		case 79:

		PacketAddButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(PacketAddButton, new System.Windows.RoutedEventHandler(MoveCycleSendUp));

		return;

		case 80:

		PacketDeleteButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(PacketDeleteButton, new System.Windows.RoutedEventHandler(MoveCycleSendDown));

		return;

		case 81:

		PacketUpButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(PacketUpButton, new System.Windows.RoutedEventHandler(AddCycleSend));

		return;

		case 82:

		PacketDownButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(PacketDownButton, new System.Windows.RoutedEventHandler(RemoveCycleSend));

		return;

		case 83:

		PacketRunButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(PacketRunButton, new System.Windows.RoutedEventHandler(DuplicateCycleSend));

		return;

		case 84:

		RecvTopGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 85:

		RecvMiddleGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 86:

		RecvBottomGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 87:

		RecvLeftGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 88:

		RecvRightGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 89:

		RecvHeaderGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 90:

		RecvFooterGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 91:

		CycleSendView = ((System.Windows.Controls.ListView)(target));
		return;

		case 97:

		CyclePanel = ((System.Windows.Controls.WrapPanel)(target));
		return;

		case 98:

		RecvEnabledCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(RecvEnabledCheckBox, new System.Windows.RoutedEventHandler(ParseHexRecv));
		AddToggleUncheckedHandler(RecvEnabledCheckBox, new System.Windows.RoutedEventHandler(ClearHexRecv));

		return;

		case 99:

		RecvAddButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(RecvAddButton, new System.Windows.RoutedEventHandler(MoveRecvHexUp));

		return;

		case 100:

		RecvDeleteButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(RecvDeleteButton, new System.Windows.RoutedEventHandler(MoveRecvHexDown));

		return;

		case 101:

		RecvUpButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(RecvUpButton, new System.Windows.RoutedEventHandler(AddRecvHex));

		return;

		case 102:

		RecvDownButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(RecvDownButton, new System.Windows.RoutedEventHandler(RemoveRecvHex));

		return;

		case 103:

		RecvRunButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(RecvRunButton, new System.Windows.RoutedEventHandler(DuplicateRecvHex));

		return;

		case 104:

		TxTopGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 105:

		TxMiddleGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 106:

		TxBottomGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 107:

		TxLeftGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 108:

		TxRightGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 109:

		RecvHexView = ((System.Windows.Controls.ListView)(target));
		return;

		case 113:

		TxEnabledCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(TxEnabledCheckBox, new System.Windows.RoutedEventHandler(ParseTxtRecv));
		AddToggleUncheckedHandler(TxEnabledCheckBox, new System.Windows.RoutedEventHandler(ClearTxtRecv));

		return;

		case 114:

		TxAddButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(TxAddButton, new System.Windows.RoutedEventHandler(MoveRecvTxtUp));

		return;

		case 115:

		TxDeleteButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(TxDeleteButton, new System.Windows.RoutedEventHandler(MoveRecvTxtDown));

		return;

		case 116:

		TxUpButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(TxUpButton, new System.Windows.RoutedEventHandler(AddRecvTxt));

		return;

		case 117:

		TxDownButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(TxDownButton, new System.Windows.RoutedEventHandler(RemoveRecvTxt));

		return;

		case 118:

		TxRunButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(TxRunButton, new System.Windows.RoutedEventHandler(DuplicateRecvTxt));

		return;

		case 119:

		FilterTopGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 120:

		FilterMiddleGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 121:

		FilterBottomGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 122:

		FilterLeftGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 123:

		FilterRightGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 124:

		FilterListView = ((System.Windows.Controls.ListView)(target));
		return;

		case 128:

		FilterHeaderGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 129:

		FilterTextBox = ((System.Windows.Controls.TextBox)(target));

		AddRoutedEventHandler(FilterTextBox, System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(OnTextPasted));
		AddPreviewTextInputHandler(FilterTextBox, new System.Windows.Input.TextCompositionEventHandler(OnTextBoxPreviewInput));
		AddPreviewKeyDownHandler(FilterTextBox, new System.Windows.Input.KeyEventHandler(OnTextBoxKeyDown));
		AddLoadedHandler(FilterTextBox, new System.Windows.RoutedEventHandler(OnPacketTextChanged));

		return;

		case 130:

		FilterAddButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(FilterAddButton, new System.Windows.RoutedEventHandler(OnSendClick));

		return;

		case 131:

		FilterDeleteButton = ((System.Windows.Controls.Button)(target));
		AddButtonClickHandler(FilterDeleteButton, new System.Windows.RoutedEventHandler(RefreshTextBinding));

		return;

		case 132:

		PacketCaseCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(PacketCaseCheckBox, new System.Windows.RoutedEventHandler(RefreshPacketText));
		AddToggleUncheckedHandler(PacketCaseCheckBox, new System.Windows.RoutedEventHandler(RefreshPacketTextAlt));

		return;

		case 133:

		SendOnEnterCheckBox = ((System.Windows.Controls.CheckBox)(target));
		return;

		case 134:

		AutoReplyCheckBox = ((System.Windows.Controls.CheckBox)(target));

		AddToggleCheckedHandler(AutoReplyCheckBox, new System.Windows.RoutedEventHandler(OnStopCycleClick));
		AddToggleUncheckedHandler(AutoReplyCheckBox, new System.Windows.RoutedEventHandler(OnStopTimerClick));

		return;

		case 135:

		PacketTextBox = ((System.Windows.Controls.TextBox)(target));

		AddLostFocusHandler(PacketTextBox, new System.Windows.RoutedEventHandler(NormalizeDelayBox));
		AddRoutedEventHandler(PacketTextBox, System.Windows.Input.CommandManager.PreviewExecutedEvent, new System.Windows.Input.ExecutedRoutedEventHandler(OnClipboardCommand));
		AddPreviewTextInputHandler(PacketTextBox, new System.Windows.Input.TextCompositionEventHandler(OnTextInputFilter));
		AddPreviewKeyDownHandler(PacketTextBox, new System.Windows.Input.KeyEventHandler(OnTextBoxEnterKey));

		return;

		case 136:

		PacketOptionsPanel = ((System.Windows.Controls.StackPanel)(target));
		return;

		case 137:

		PacketHexCheckBox = ((System.Windows.Controls.CheckBox)(target));
		return;

		case 138:

		PacketSendButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(PacketSendButton, new System.Windows.RoutedEventHandler(OnPacketSendClick));

		return;

		case 139:

		PacketPanel = ((System.Windows.Controls.StackPanel)(target));
		return;

		case 140:

		PacketFormatComboBox = ((System.Windows.Controls.ComboBox)(target));
		return;

		case 141:

		PacketTagWrap = ((System.Windows.Controls.WrapPanel)(target));
		return;

		case 142:

		PacketGrid = ((System.Windows.Controls.Grid)(target));
		return;

		case 143:

		PacketEditor = ((GradientLabelControl)(target));
		return;

		case 144:

		StatusText = ((System.Windows.Controls.TextBlock)(target));
		return;

		case 145:

		OpenLogButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(OpenLogButton, new System.Windows.RoutedEventHandler(ResetRxCounters));
		AddMouseRightButtonUpHandler(OpenLogButton, new System.Windows.Input.MouseButtonEventHandler(ResetCountersOnMouse));

		return;

		case 146:

		OpenFolderButton = ((System.Windows.Controls.Button)(target));

		AddButtonClickHandler(OpenFolderButton, new System.Windows.RoutedEventHandler(ResetTxCounter));
		AddMouseRightButtonUpHandler(OpenFolderButton, new System.Windows.Input.MouseButtonEventHandler(ResetCountersOnMouse));

		return;
		}
		this.isInitialized = true;
	}
}
