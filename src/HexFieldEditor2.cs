using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using publicType;

public class HexFieldEditor2 : UserControl, IComponentConnector, IStyleConnector
{
    public delegate void PacketHandler(PacketSendL1 packet);

    public PacketSendL1 Packet;
    private HexFieldContentL2 hexFieldContentL2;
    private int touchable = 1;
    public Border RootBorder;
    internal TextBlock StatusText;
    internal ItemsControl SwitchItems;
    private bool _contentLoaded;

    public HexFieldEditor2(HexFieldContentL2 hexFieldContentL2, int touchable = 1)
    {
        InitializeComponent();

        this.hexFieldContentL2 = hexFieldContentL2;
        this.touchable = touchable;
    }

    private void OnSwitchClick(object b, RoutedEventArgs e)
    {
        if (hexFieldContentL2 == null || hexFieldContentL2.CreateControl == null || hexFieldContentL2.CreateControl.Switch == null) return;

        List<byte> bytes = new List<byte>();

        byte on = hexFieldContentL2.CreateControl.Switch.On;
        byte off = hexFieldContentL2.CreateControl.Switch.Off;

        for (var index = 0; index < GetItemCount(GetItems(SwitchItems)); index++)
        {
            var checkBox = ImageTreeFinder.FindFirstDescendant<CheckBox>(GetContainerFromIndex(GetItemContainerGenerator(SwitchItems), index));

            if (checkBox != null)
            {
                bytes.Add(GetIsChecked(checkBox) == true ? on : off);
            }
        }

        // 更新來源資料
        hexFieldContentL2.HexData = hexFieldContentL2.HasBigEndian && hexFieldContentL2.IsBigEndian ? bytes.ToArray() : bytes.ToArray().Reverse().ToArray();

        if (PacketSent != null && b != null)
        {
            PacketSent(Packet);
        }
    }

    public event PacketHandler PacketSent;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, MethodImpl(MethodImplOptions.NoInlining)]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            _contentLoaded = true;
            Uri resourceLocater = CreateUri("/RenteVia;component/userControlEx/draggableitemdisplay/VWTboRYIJiwQbmpMqoajoOJiLier.xaml", UriKind.Relative);
            LoadComponent(this, resourceLocater);
        }
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                RootBorder = (Border)target;
                break;
            case 2:
                StatusText = (TextBlock)target;
                break;
            case 3:
                SwitchItems = (ItemsControl)target;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
    void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
    {
        if (connectionId == 4)
        {
            AddClickHandler((CheckBox)target, OnSwitchClick);
        }
    }
    internal static ItemContainerGenerator GetItemContainerGenerator(ItemsControl b)
    {
        return b.ItemContainerGenerator;
    }

    internal static DependencyObject GetContainerFromIndex(ItemContainerGenerator b, int index)
    {
        return b.ContainerFromIndex(index);
    }

    internal static bool? GetIsChecked(ToggleButton by)
    {
        return by.IsChecked;
    }

    internal static ItemCollection GetItems(ItemsControl b)
    {
        return b.Items;
    }

    internal static int GetItemCount(CollectionView b)
    {
        return b.Count;
    }

    internal static Uri CreateUri(string uriString, UriKind uriKind)
    {
        return new Uri(uriString, uriKind);
    }

    internal static void LoadComponent(object target, Uri location)
    {
        Application.LoadComponent(target, location);
    }

    internal static void AddClickHandler(ButtonBase b, RoutedEventHandler b1)
    {
        b.Click += b1;
    }

}

public class SelectionEditor : UserControl, IComponentConnector
{
    public delegate void SelectionHandler(PacketSendL1 packet);
    public PacketSendL1 Packet;
    public Border ContainerBorder;
    internal TextBlock HeaderText;
    internal TextBox InputBox;
    internal ComboBox ValueCombo;
    private bool _contentLoaded;
    private int touchable = 1;
    public SelectionEditor(int touchable = 1)
    {
        InitializeComponent();
        this.touchable = touchable;
    }

    private void OnValueButtonClick(object b, RoutedEventArgs e)
    {
        if (!(GetOriginalSource(e) is Button button))
        {
            return;
        }
        if (GetDataContext(button) is ValueNameClass selectedItem)
        {
            SetSelectedItem((Selector)b, selectedItem);
            if (Selected != null)
            {
                Selected(Packet);
            }
        }
    }

    public event SelectionHandler Selected;

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, MethodImpl(MethodImplOptions.NoInlining)]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            Uri resourceLocater = CreateUri("/RenteVia;component/userControlEx/draggableitemdisplay/LZlsQLEksdlIDXArEuyrHCrbdMQY.xaml", UriKind.Relative);
            _contentLoaded = true;
            LoadComponent(this, resourceLocater);
        }
    }

    [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode]
    void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
        case 1:
            ContainerBorder = (Border)target;
            break;
        case 2:
            HeaderText = (TextBlock)target;
            break;
        case 3:
            InputBox = (TextBox)target;
            break;
        case 4:
            ValueCombo = (ComboBox)target;
            AddRoutedHandler(ValueCombo, ButtonBase.ClickEvent, new RoutedEventHandler(OnValueButtonClick));
            break;
        default:
            _contentLoaded = true;
            break;
        }
    }
    internal static object GetOriginalSource(RoutedEventArgs b)
    {
        return b.OriginalSource;
    }

    internal static object GetDataContext(FrameworkElement b)
    {
        return b.DataContext;
    }

    internal static void SetSelectedItem(Selector b, object combox)
    {
        b.SelectedItem = combox;
    }

    internal static Uri CreateUri(string uriString, UriKind uriKind)
    {
        return new Uri(uriString, uriKind);
    }

    internal static void LoadComponent(object target, Uri location)
    {
        Application.LoadComponent(target, location);
    }

    internal static void AddRoutedHandler(UIElement b, RoutedEvent routedEvent, Delegate handler)
    {
        b.AddHandler(routedEvent, handler);
    }

}
