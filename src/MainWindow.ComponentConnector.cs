using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using ICSharpCode.AvalonEdit;

public partial class MainWindow : Window, IComponentConnector, IStyleConnector
{
	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			AddClosedHandler((MainWindow)target, new EventHandler(OnWindowClosed));
			AddLoadedHandler((MainWindow)target, new RoutedEventHandler(OnWindowLoaded));
			AddKeyDownHandler((MainWindow)target, new KeyEventHandler(OnSaveShortcut));
			AddMouseDownHandler((MainWindow)target, new MouseButtonEventHandler(HandleTextBoxMouseDown));
			AddClosingHandler((MainWindow)target, new CancelEventHandler(OnWindowClosing));
			return;
		case 5:
			RootGrid = (Grid)target;
			return;
		case 6:
			ContentGrid = (Grid)target;
			return;
		case 7:
			ToolbarGrid = (Grid)target;
			return;
		case 8:
			FileMenuItem = (MenuItem)target;
			AddMenuClickHandler(FileMenuItem, new RoutedEventHandler(OnConsoleClick));
			return;
		case 9:
			OpenMenuItem = (MenuItem)target;
			return;
		case 10:
			SaveMenuItem = (MenuItem)target;
			return;
		case 11:
			AsciiMenuItem = (MenuItem)target;
			AddMenuCheckedHandler(AsciiMenuItem, new RoutedEventHandler(SetEncodingFromMenu));
			AddMenuUncheckedHandler(AsciiMenuItem, new RoutedEventHandler(OnMenuPlaceholder));
			AddMenuClickHandler(AsciiMenuItem, new RoutedEventHandler(RefreshEncodingMenus));
			return;
		case 12:
			Utf8MenuItem = (MenuItem)target;
			AddMenuCheckedHandler(Utf8MenuItem, new RoutedEventHandler(SetEncodingFromMenu));
			AddMenuUncheckedHandler(Utf8MenuItem, new RoutedEventHandler(OnMenuPlaceholder));
			AddMenuClickHandler(Utf8MenuItem, new RoutedEventHandler(RefreshEncodingMenus));
			return;
		case 13:
			ClearMenuItem = (MenuItem)target;
			AddMenuCheckedHandler(ClearMenuItem, new RoutedEventHandler(SetEncodingFromMenu));
			AddMenuUncheckedHandler(ClearMenuItem, new RoutedEventHandler(OnMenuPlaceholder));
			AddMenuClickHandler(ClearMenuItem, new RoutedEventHandler(RefreshEncodingMenus));
			return;
		case 14:
			HexViewMenuItem = (MenuItem)target;
			return;
		case 15:
			TimestampMenuItem = (MenuItem)target;
			return;
		case 16:
			CheckMenuItem = (MenuItem)target;
			AddMenuClickHandler(CheckMenuItem, new RoutedEventHandler(ShowCheckWindow));
			return;
		case 17:
			EchoMenuItem = (MenuItem)target;
			AddMenuClickHandler(EchoMenuItem, new RoutedEventHandler(OnOpenDataFolderClick));
			return;
		case 18:
			ExitMenuItem = (MenuItem)target;
			AddMenuClickHandler(ExitMenuItem, new RoutedEventHandler(ShowAboutWindow));
			return;
		case 19:
			PortComboBox = (ComboBox)target;
			return;
		case 20:
			BaudComboBox = (ComboBox)target;
			AddSelectionChangedHandler(BaudComboBox, new SelectionChangedEventHandler(OnBaudRateChanged));
			return;
		case 21:
			ConnectButton = (Button)target;
			AddClickHandler(ConnectButton, new RoutedEventHandler(OpenPortSettings));
			return;
		case 22:
			AutoScrollCheckBox = (CheckBox)target;
			AddCheckedHandler(AutoScrollCheckBox, new RoutedEventHandler(TogglePortConnection));
			AddUncheckedHandler(AutoScrollCheckBox, new RoutedEventHandler(ClosePortConnection));
			return;
		case 23:
			PacketViewerControl = (OverlayHost)target;
			return;
		case 24:
			SendPanelGrid = (Grid)target;
			return;
		case 25:
			HistoryGrid = (Grid)target;
			return;
		case 26:
			InputGrid = (Grid)target;
			return;
		case 27:
			StatusGrid = (Grid)target;
			return;
		case 28:
			AddClickHandler((Button)target, new RoutedEventHandler(OnResetCountersClick));
			return;
		case 29:
			AddClickHandler((Button)target, new RoutedEventHandler(SaveLogToFile));
			return;
		case 30:
			PresetPanel = (StackPanel)target;
			return;
		case 31:
			DataBitsComboBox = (ComboBox)target;
			return;
		case 32:
			HexCheckBox = (CheckBox)target;
			AddCheckedHandler(HexCheckBox, new RoutedEventHandler(OnLeaveConsoleClick));
			return;
		case 33:
			TimestampCheckBox = (CheckBox)target;
			AddCheckedHandler(TimestampCheckBox, new RoutedEventHandler(OnShowSplitClick));
			AddUncheckedHandler(TimestampCheckBox, new RoutedEventHandler(OnHideSplitClick));
			return;
		case 34:
			logEditor = (TextEditor)target;
			return;
		case 35:
			SidePanel = (StackPanel)target;
			return;
		case 36:
			HexToggle = (ToggleButton)target;
			return;
		case 37:
			AsciiToggle = (ToggleButton)target;
			return;
		case 38:
			TextToggle = (ToggleButton)target;
			return;
		case 39:
			PauseToggle = (ToggleButton)target;
			return;
		case 40:
			WrapToggle = (ToggleButton)target;
			return;
		case 41:
			ClearButton = (Button)target;
			AddClickHandler(ClearButton, new RoutedEventHandler(ToggleRealTimeLog));
			return;
		case 42:
			SaveButton = (Button)target;
			AddClickHandler(SaveButton, new RoutedEventHandler(ToggleBinaryLog));
			return;
		case 43:
			SplitterBar = (GridSplitter)target;
			return;
		case 44:
			ToolGrid = (Grid)target;
			return;
		case 45:
			PresetStack = (StackPanel)target;
			return;
		case 46:
			GroupComboBox = (ComboBox)target;
			AddSelectionChangedHandler(GroupComboBox, new SelectionChangedEventHandler(OnGroupChanged));
			return;
		case 47:
			AddPresetButton = (Button)target;
			AddClickHandler(AddPresetButton, new RoutedEventHandler(OnAddGroupClick));
			return;
		case 48:
			RemovePresetButton = (Button)target;
			AddClickHandler(RemovePresetButton, new RoutedEventHandler(OnCopyGroupClick));
			return;
		case 49:
			RenamePresetButton = (Button)target;
			AddClickHandler(RenamePresetButton, new RoutedEventHandler(OnEditGroupClick));
			return;
		case 50:
			MoveUpButton = (Button)target;
			AddClickHandler(MoveUpButton, new RoutedEventHandler(OnRemoveGroupClick));
			return;
		case 51:
			MoveDownButton = (Button)target;
			AddClickHandler(MoveDownButton, new RoutedEventHandler(OnLoadGroupsClick));
			return;
		case 52:
			LoadPresetButton = (Button)target;
			AddClickHandler(LoadPresetButton, new RoutedEventHandler(OnExportGroupsClick));
			return;
		case 53:
			MainTabs = (TabControl)target;
			return;
		case 54:
			InitButton = (Button)target;
			AddClickHandler(InitButton, new RoutedEventHandler(InitializeAll));
			return;
		case 55:
			SendAllButton = (Button)target;
			AddClickHandler(SendAllButton, new RoutedEventHandler(MoveInitSendUp));
			return;
		case 56:
			StopButton = (Button)target;
			AddClickHandler(StopButton, new RoutedEventHandler(MoveInitSendDown));
			return;
		case 57:
			RepeatButton = (Button)target;
			AddClickHandler(RepeatButton, new RoutedEventHandler(AddInitSend));
			return;
		case 58:
			ClearInputButton = (Button)target;
			AddClickHandler(ClearInputButton, new RoutedEventHandler(DeleteInitSend));
			return;
		case 59:
			HelpButton = (Button)target;
			AddClickHandler(HelpButton, new RoutedEventHandler(DuplicateInitSend));
			return;
		case 60:
			PresetGridA = (Grid)target;
			return;
		case 61:
			PresetGridB = (Grid)target;
			return;
		case 62:
			PresetGridC = (Grid)target;
			return;
		case 63:
			PresetGridD = (Grid)target;
			return;
		case 64:
			PresetGridE = (Grid)target;
			return;
		case 65:
			PresetGridF = (Grid)target;
			return;
		case 66:
			PresetGridG = (Grid)target;
			return;
		case 67:
			InitSendListView = (ListView)target;
			return;
		case 73:
			InitButtonPanel = (WrapPanel)target;
			return;
		case 74:
			PresetCheckBox = (CheckBox)target;
			AddCheckedHandler(PresetCheckBox, new RoutedEventHandler(OnComboSendClick));
			AddUncheckedHandler(PresetCheckBox, new RoutedEventHandler(StopComboSend));
			return;
		case 75:
			PresetToggle = (ToggleButton)target;
			return;
		case 76:
			PresetNameBox = (TextBox)target;
			AddRoutedEventHandler(PresetNameBox, CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(OnCommandExecuted));
			AddTextInputHandler(PresetNameBox, new TextCompositionEventHandler(OnHexTextInput));
			AddKeyDownHandler(PresetNameBox, new KeyEventHandler(OnTextBoxKeyDown));
			return;
		case 77:
			PresetLabel = (TextBlock)target;
			return;
		case 78:
			SavePresetButton = (Button)target;
			AddClickHandler(SavePresetButton, new RoutedEventHandler(MoveCycleSendUp));
			return;
		case 79:
			ExportPresetButton = (Button)target;
			AddClickHandler(ExportPresetButton, new RoutedEventHandler(MoveCycleSendDown));
			return;
		case 80:
			ImportPresetButton = (Button)target;
			AddClickHandler(ImportPresetButton, new RoutedEventHandler(AddCycleSend));
			return;
		case 81:
			CopyPresetButton = (Button)target;
			AddClickHandler(CopyPresetButton, new RoutedEventHandler(DeleteCycleSend));
			return;
		case 82:
			PastePresetButton = (Button)target;
			AddClickHandler(PastePresetButton, new RoutedEventHandler(DuplicateCycleSend));
			return;
		case 83:
			HistoryGridA = (Grid)target;
			return;
		case 84:
			HistoryGridB = (Grid)target;
			return;
		case 85:
			HistoryGridC = (Grid)target;
			return;
		case 86:
			HistoryGridD = (Grid)target;
			return;
		case 87:
			HistoryGridE = (Grid)target;
			return;
		case 88:
			HistoryGridF = (Grid)target;
			return;
		case 89:
			HistoryGridG = (Grid)target;
			return;
		case 90:
			CycleSendListView = (ListView)target;
			return;
		case 96:
			CycleButtonPanel = (WrapPanel)target;
			return;
		case 97:
			HistoryCheckBox = (CheckBox)target;
			AddCheckedHandler(HistoryCheckBox, new RoutedEventHandler(ParseHexPackets));
			AddUncheckedHandler(HistoryCheckBox, new RoutedEventHandler(ClearHexWrappers));
			return;
		case 98:
			RetryButton = (Button)target;
			AddClickHandler(RetryButton, new RoutedEventHandler(MoveRecvHexUp));
			return;
		case 99:
			DeleteHistoryButton = (Button)target;
			AddClickHandler(DeleteHistoryButton, new RoutedEventHandler(MoveHexPacketDown));
			return;
		case 100:
			ExportHistoryButton = (Button)target;
			AddClickHandler(ExportHistoryButton, new RoutedEventHandler(AddRecvHex));
			return;
		case 101:
			ClearHistoryButton = (Button)target;
			AddClickHandler(ClearHistoryButton, new RoutedEventHandler(DeleteRecvHex));
			return;
		case 102:
			CopyHistoryButton = (Button)target;
			AddClickHandler(CopyHistoryButton, new RoutedEventHandler(DuplicateRecvHex));
			return;
		case 103:
			LogGridA = (Grid)target;
			return;
		case 104:
			LogGridB = (Grid)target;
			return;
		case 105:
			LogGridC = (Grid)target;
			return;
		case 106:
			LogGridD = (Grid)target;
			return;
		case 107:
			LogGridE = (Grid)target;
			return;
		case 108:
			HexRecvListView = (ListView)target;
			return;
		case 112:
			LogCheckBox = (CheckBox)target;
			AddCheckedHandler(LogCheckBox, new RoutedEventHandler(ParseTxtPackets));
			AddUncheckedHandler(LogCheckBox, new RoutedEventHandler(ClearTxtWrappers));
			return;
		case 113:
			ShowLogButton = (Button)target;
			AddClickHandler(ShowLogButton, new RoutedEventHandler(MoveTxtPacketUp));
			return;
		case 114:
			HideLogButton = (Button)target;
			AddClickHandler(HideLogButton, new RoutedEventHandler(MoveTxtPacketDown));
			return;
		case 115:
			FilterButton = (Button)target;
			AddClickHandler(FilterButton, new RoutedEventHandler(AddTxtPacket));
			return;
		case 116:
			SearchButton = (Button)target;
			AddClickHandler(SearchButton, new RoutedEventHandler(RemoveTxtPacket));
			return;
		case 117:
			ExportLogButton = (Button)target;
			AddClickHandler(ExportLogButton, new RoutedEventHandler(DuplicateTxtPacket));
			return;
		case 118:
			FilterGridA = (Grid)target;
			return;
		case 119:
			FilterGridB = (Grid)target;
			return;
		case 120:
			FilterGridC = (Grid)target;
			return;
		case 121:
			FilterGridD = (Grid)target;
			return;
		case 122:
			FilterGridE = (Grid)target;
			return;
		case 123:
			FilterList = (ListView)target;
			return;
		case 127:
			FilterGridF = (Grid)target;
			return;
		case 128:
			FilterBox = (TextBox)target;
			AddRoutedEventHandler(FilterBox, CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(OnPasteCommand));
			AddTextInputHandler(FilterBox, new TextCompositionEventHandler(OnTextInput));
			AddLoadedHandler(FilterBox, new RoutedEventHandler(ApplyPacketFromText));
			return;
		case 129:
			ApplyFilterButton = (Button)target;
			AddClickHandler(ApplyFilterButton, new RoutedEventHandler(SendDefaultPacket));
			return;
		case 130:
			ResetFilterButton = (Button)target;
			AddClickHandler(ResetFilterButton, new RoutedEventHandler(OnUpdateInputClick));
			return;
		case 131:
			FilterCheckBoxA = (CheckBox)target;
			AddCheckedHandler(FilterCheckBoxA, new RoutedEventHandler(RefreshPacketPreview));
			AddUncheckedHandler(FilterCheckBoxA, new RoutedEventHandler(RefreshPacketPreviewOnChange));
			return;
		case 132:
			FilterCheckBoxB = (CheckBox)target;
			return;
		case 133:
			FilterCheckBoxC = (CheckBox)target;
			AddCheckedHandler(FilterCheckBoxC, new RoutedEventHandler(OnCycleSendClick));
			AddUncheckedHandler(FilterCheckBoxC, new RoutedEventHandler(StopCycleSendTimer));
			return;
		case 134:
			FilterTextBox = (TextBox)target;
			AddRoutedEventHandler(FilterTextBox, CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(OnCommandExecuted));
			AddTextInputHandler(FilterTextBox, new TextCompositionEventHandler(OnHexTextInput));
			AddLostFocusHandler(FilterTextBox, new RoutedEventHandler(ResetIntervalBox));
			AddKeyDownHandler(FilterTextBox, new KeyEventHandler(OnTextBoxKeyDown));
			return;
		case 135:
			FilterStack = (StackPanel)target;
			return;
		case 136:
			FilterCheckBoxD = (CheckBox)target;
			return;
		case 137:
			FilterButtonB = (Button)target;
			AddClickHandler(FilterButtonB, new RoutedEventHandler(OnPacketSendClick));
			return;
		case 138:
			OptionStack = (StackPanel)target;
			return;
		case 139:
			OptionComboBox = (ComboBox)target;
			return;
		case 140:
			BasicPanel = (WrapPanel)target;
			return;
		case 141:
			OptionGrid = (Grid)target;
			return;
		case 142:
			StatusBarView = (AnimatedLinkControl)target;
			return;
		case 143:
			StatusText = (TextBlock)target;
			return;
		case 144:
			StatusButtonA = (Button)target;
			AddClickHandler(StatusButtonA, new RoutedEventHandler(OnResetFastCountClick));
			AddMouseButtonHandler(StatusButtonA, new MouseButtonEventHandler(OnMouseResetCounters));
			return;
		case 145:
			StatusButtonB = (Button)target;
			AddClickHandler(StatusButtonB, new RoutedEventHandler(OnResetTxCountClick));
			AddMouseButtonHandler(StatusButtonB, new MouseButtonEventHandler(OnMouseResetCounters));
			return;
		}
		IsLoaded = true;
	}
}
