public partial class BitFlagsControl : System.Windows.Controls.UserControl
{
    public delegate void PacketSendHandler(publicType.PacketSendL1 packet);

    public publicType.PacketSendL1 PendingPacket;

    private int byteCount = 1;

    private string lastText = "";

    private BitFlagsControl.PacketSendHandler packetSent;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public BitFlagsControl(int byteCount = 1)
    {
        InitializeComponent();
        for (int index = 0; index < byteCount * 8; index++)
        {
            int bitIndex = byteCount * 8 - 1 - index;
            System.Windows.Controls.CheckBox checkBox = CreateCheckBox();
            SetContent(checkBox, bitIndex.ToString(Module.dq<string>(-1490503157)));
            SetTag(checkBox, bitIndex);
            SetPadding(checkBox, new System.Windows.Thickness(0.0, 2.0, 6.0, 2.0));
            SetWidth(checkBox, 36.0);
            SetVerticalContentAlignment(checkBox, System.Windows.VerticalAlignment.Center);
            SetStyle(checkBox, GetResourceValue(GetResources(this), Module.dp<string>(-906071928)) as System.Windows.Style);
            AddChild(GetChildren(BitPanel), checkBox);
            AddClickHandler(checkBox, new System.Windows.RoutedEventHandler(CheckBox_Click));
        }
        this.byteCount = byteCount;
    }

    private void ValueBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        switch (GetKey(e))
        {
            case System.Windows.Input.Key.Return:
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope((System.Windows.Controls.TextBox)sender), null);
                System.Windows.Input.Keyboard.ClearFocus();
                break;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ValueBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
        var isMatch = new System.Text.RegularExpressions.Regex(Module.dq<string>(-1898352237)).IsMatch(GetCompositionText(e));
        if (isMatch)
        {
            ((System.Windows.RoutedEventArgs)e).Handled = true;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ValueBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
    {
        if (CompareStrings(GetTextValue(ValueBox), lastText) != 0)
        {
            ulong value;
            try
            {
                value = System.Convert.ToUInt64(GetTextValue(ValueBox), 16);
            }
            catch
            {
                return;
            }
            string text = value.ToString(Module.dn<string>(-237869379));
            SetTextValue(ValueBox, text);
            lastText = GetTextValue(ValueBox);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CheckBox_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        ulong value = 0uL;
        foreach (System.Windows.Controls.CheckBox item in GetChildren(BitPanel))
        {
            if (item.IsChecked == true)
            {
                value |= ((ulong)1 << System.Convert.ToInt32(GetTagValue(item)));
            }
        }
        ValueBox.Text = value.ToString(Module.dp<string>(841204971) + (byteCount * 2).ToString());
        if (sender != null)
        {
            packetSent?.Invoke(PendingPacket);
        }
    }

    private void ValueBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        ulong value = 0uL;
        if (GetTextValue(ValueBox) == "")
        {
            return;
        }
        try
        {
            value = System.Convert.ToUInt64(GetTextValue(ValueBox), 16);
        }
        catch
        {
            return;
        }
        foreach (System.Windows.Controls.CheckBox item in GetChildren(BitPanel))
        {
            item.IsChecked = (((value & ((ulong)1 << System.Convert.ToInt32(GetTagValue(item)))) != 0L) ? new bool?(true) : new bool?(false));
        }
    }

    public event BitFlagsControl.PacketSendHandler PacketSent
    {
        add
        {
            var current = packetSent;
            while (true)
            {
                BitFlagsControl.PacketSendHandler previous;
                var combined = (BitFlagsControl.PacketSendHandler)System.Delegate.Combine(previous = current, value);
                current = System.Threading.Interlocked.CompareExchange(ref packetSent, combined, previous);
                if ((object)current == previous)
                {
                    break;
                }
            }
        }
        remove
        {
            BitFlagsControl.PacketSendHandler reduced;
            var current = packetSent;
            while (true)
            {
                reduced = (BitFlagsControl.PacketSendHandler)System.Delegate.Remove(current, value);
                var original = System.Threading.Interlocked.CompareExchange(ref packetSent, reduced, current);
                if (original == current)
                {
                    break;
                }
                current = original;
            }
        }
    }

    internal static System.Windows.Controls.CheckBox CreateCheckBox()
    {
        return new System.Windows.Controls.CheckBox();
    }

    internal static void SetContent(System.Windows.Controls.ContentControl control, object content)
    {
        control.Content = content;
    }

    internal static void SetTag(System.Windows.FrameworkElement element, object tag)
    {
        element.Tag = tag;
    }

    internal static void SetPadding(System.Windows.Controls.Control control, System.Windows.Thickness padding)
    {
        control.Padding = padding;
    }

    internal static void SetVerticalContentAlignment(System.Windows.Controls.Control control, System.Windows.VerticalAlignment alignment)
    {
        control.VerticalContentAlignment = alignment;
    }

    internal static void SetWidth(System.Windows.FrameworkElement element, double width)
    {
        element.Width = width;
    }

    internal static System.Windows.ResourceDictionary GetResources(System.Windows.FrameworkElement element)
    {
        return element.Resources;
    }

    internal static object GetResourceValue(System.Windows.ResourceDictionary dictionary, object key)
    {
        return dictionary[key];
    }

    internal static void SetStyle(System.Windows.FrameworkElement element, System.Windows.Style style)
    {
        element.Style = style;
    }

    internal static System.Windows.Controls.UIElementCollection GetChildren(System.Windows.Controls.Panel panel)
    {
        return panel.Children;
    }

    internal static int AddChild(System.Windows.Controls.UIElementCollection collection, System.Windows.UIElement element)
    {
        return collection.Add(element);
    }

    internal static void AddClickHandler(System.Windows.Controls.Primitives.ButtonBase button, System.Windows.RoutedEventHandler handler)
    {
        button.Click += handler;
    }

    internal static System.Windows.Input.Key GetKey(System.Windows.Input.KeyEventArgs args)
    {
        return args.Key;
    }

    internal static System.Windows.DependencyObject GetFocusScope(System.Windows.DependencyObject element)
    {
        return System.Windows.Input.FocusManager.GetFocusScope(element);
    }

    internal static void SetFocusedElement(System.Windows.DependencyObject scope, System.Windows.IInputElement element)
    {
        System.Windows.Input.FocusManager.SetFocusedElement(scope, element);
    }

    internal static void ClearKeyboardFocus()
    {
        System.Windows.Input.Keyboard.ClearFocus();
    }

    internal static System.Text.RegularExpressions.Regex CreateRegex(string pattern)
    {
        return new System.Text.RegularExpressions.Regex(pattern);
    }

    internal static string GetCompositionText(System.Windows.Input.TextCompositionEventArgs args)
    {
        return args.Text;
    }

    internal static bool IsRegexMatch(System.Text.RegularExpressions.Regex regex, string input)
    {
        return regex.IsMatch(input);
    }

    internal static void SetHandled(System.Windows.RoutedEventArgs args, bool handled)
    {
        args.Handled = handled;
    }

    internal static string GetTextValue(System.Windows.Controls.TextBox textBox)
    {
        return textBox.Text;
    }

    internal static int CompareStrings(string first, string second)
    {
        return string.Compare(first, second);
    }

    internal static ulong ParseUInt64(string text, int fromBase)
    {
        return System.Convert.ToUInt64(text, fromBase);
    }

    internal static void SetTextValue(System.Windows.Controls.TextBox textBox, string text)
    {
        textBox.Text = text;
    }

    internal static System.Collections.IEnumerator GetChildEnumerator(System.Windows.Controls.UIElementCollection collection)
    {
        return collection.GetEnumerator();
    }

    internal static object GetCurrentItem(System.Collections.IEnumerator enumerator)
    {
        return enumerator.Current;
    }

    internal static bool? GetIsChecked(System.Windows.Controls.Primitives.ToggleButton button)
    {
        return button.IsChecked;
    }

    internal static object GetTagValue(System.Windows.FrameworkElement element)
    {
        return element.Tag;
    }

    internal static bool MoveNext(System.Collections.IEnumerator enumerator)
    {
        return enumerator.MoveNext();
    }

    internal static void DisposeItem(System.IDisposable item)
    {
        item.Dispose();
    }

    internal static string ConcatStrings(string first, string second)
    {
        return first + second;
    }

    internal static bool AreStringsEqual(string first, string second)
    {
        return first == second;
    }

    internal static void SetIsChecked(System.Windows.Controls.Primitives.ToggleButton button, bool? isChecked)
    {
        button.IsChecked = isChecked;
    }

    internal static System.Delegate CombineDelegates(System.Delegate first, System.Delegate second)
    {
        return System.Delegate.Combine(first, second);
    }

    internal static System.Delegate RemoveDelegate(System.Delegate source, System.Delegate value)
    {
        return System.Delegate.Remove(source, value);
    }

    internal static System.Uri CreateUri(string uriString, System.UriKind kind)
    {
        return new System.Uri(uriString, kind);
    }

    internal static void LoadComponent(object component, System.Uri locator)
    {
        System.Windows.Application.LoadComponent(component, locator);
    }

    internal static void AddTextChangedHandler(System.Windows.Controls.Primitives.TextBoxBase textBox, System.Windows.Controls.TextChangedEventHandler handler)
    {
        textBox.TextChanged += handler;
    }
}
