/*
 * Rebuilds one of three WrapPanels (Basic, Init or Cycle) so that it shows one editing control for
 * each hex field of each enabled packet in that panel's send list. The panel and list are chosen
 * from Session.packet, or from the PacketGroups entry at Session.GroupSelectIndex. The old
 * children are detached first: their SendPacket handlers are removed and their bindings cleared,
 * and only then is the panel emptied. Each new control is bound two-way to its hex field's HexData
 * and one-way to its CreateControl's Name, and it raises SendPacket. In Init and Cycle, a thin
 * gray bar follows each packet that produced at least one control.
 */
using publicType;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

public partial class MainWindow2 : Window
{
    /// <summary>
    /// Takes the panel kind, tears that panel down and repopulates it; the other two panels are
    /// left untouched.
    /// </summary>
    private void BuildPanel(ControlPannel panelType)
    {
        // These defaults stay in place only when panelType matches none of the three branches;
        // then a detached empty panel and an empty list are used, so nothing visible changes.
        WrapPanel panel = new WrapPanel();
        ObservableCollection<PacketSendL1> sendList = new ObservableCollection<PacketSendL1>();
        // Records whether the current packet produced any control; reset for each packet and read
        // when deciding on the separator.
        bool hasControl;
        if (panelType == ControlPannel.Basic)
        {
            panel = BasicPanel;
            // The Basic panel always shows just the session's single packet, wrapped in a fresh
            // one-item collection.
            sendList = new ObservableCollection<PacketSendL1> { Session.packet };
        }
        else if (panelType == ControlPannel.Init)
        {
            panel = InitPanel;
            // Init and Cycle use the live collections of the currently selected group, so the
            // controls bind to that group's packet objects themselves.
            sendList = PacketGroups[Session.GroupSelectIndex].InitSendList;
        }
        else if (panelType == ControlPannel.Cycle)
        {
            panel = CyclePanel;
            sendList = PacketGroups[Session.GroupSelectIndex].CycleSendList;
        }

        // Teardown has to run before Children.Clear, because it needs the items: without it,
        // removed controls would still hold a SendPacket subscription on this window and stay
        // bound to hex fields they no longer show.
        foreach (UIElement item in panel.Children)
        {
            #region ui-remove
            // Matching uses the exact runtime type, one branch per control class this method
            // creates. Separator Borders match no branch and are simply dropped by Clear.
            if (item.GetType() == typeof(BitMaskEditor))
            {
                BitMaskEditor editor = (BitMaskEditor)item;
                // Removing with a newly created delegate works because delegates for the same
                // method on the same instance compare equal.
                editor.PacketSent -= new BitMaskEditor.PacketSentHandler(SendPacket);
                // Only the bindings set below are cleared; they are on the named inner elements,
                // not on the editor itself.
                BindingOperations.ClearAllBindings(editor.ValueBox);
                BindingOperations.ClearAllBindings(editor.LabelText);
            }
            else if (item.GetType() == typeof(SelectionEditor))
            {
                SelectionEditor selector = (SelectionEditor)item;
                selector.Selected -= new SelectionEditor.SelectionHandler(SendPacket);
                BindingOperations.ClearAllBindings(selector.InputBox);
                BindingOperations.ClearAllBindings(selector.ValueCombo);
                BindingOperations.ClearAllBindings(selector.HeaderText);
            }
            else if (item.GetType() == typeof(BitMaskControl))
            {
                BitMaskControl maskControl = (BitMaskControl)item;
                maskControl.PacketSent -= new BitMaskControl.PacketSendHandler(SendPacket);
                BindingOperations.ClearAllBindings(maskControl.MaskInput);
                BindingOperations.ClearAllBindings(maskControl.Label);
            }
            else if (item.GetType() == typeof(PacketSenderControl))
            {
                PacketSenderControl sliderControl = (PacketSenderControl)item;
                sliderControl.PacketSent -= new PacketSenderControl.PacketSentHandler(SendPacket);
                BindingOperations.ClearAllBindings(sliderControl.ValueSlider);
                BindingOperations.ClearAllBindings(sliderControl.TitleText);
            }
            else if (item.GetType() == typeof(HexFieldEditor2))
            {
                HexFieldEditor2 switchEditor = (HexFieldEditor2)item;
                switchEditor.PacketSent -= new HexFieldEditor2.PacketHandler(SendPacket);
                BindingOperations.ClearAllBindings(switchEditor.SwitchItems);
                BindingOperations.ClearAllBindings(switchEditor.StatusText);
            }
            #endregion
        }
        // Clearing afterwards removes every child, separators included, so each rebuild starts
        // from an empty panel.
        panel.Children.Clear();

        #region create painel
        // Controls are laid out in send-list order, then in field order within each packet, so the
        // panel follows packet and field sequence.
        foreach (var s in sendList)
        {
            // A disabled packet gets neither controls nor a separator.
            if (!s.Enable)
                continue;

            // One LightGray brush is created per packet and shared by every control built for that
            // packet.
            SolidColorBrush colorBrush = new BrushConverter().ConvertFromString("LightGray") as SolidColorBrush;
            hasControl = false;

            // Index-based loop over the packet's fields; each field with a CreateControl setting
            // yields at most one control.
            for (int i = 0; i < s.hexFieldContent.Count; i++)
            {
                HexFieldContentL2 hexField = s.hexFieldContent[i];

                // Fields without a CreateControl description produce nothing.
                if (hexField.CreateControl != null)
                {
                    switch (hexField.CreateControl.SelectItem)
                    {
                        case CreateControlTypeDef.None:
                            {
                                // Here continue applies to the enclosing for loop, so a None field
                                // moves straight on to the next field without touching hasControl.
                                continue;
                            }
                        case CreateControlTypeDef.Checkbox:
                            {
                                // The field's CntLimit is handed to the editor's constructor;
                                // HexData reaches the editor only through the binding below.
                                BitMaskEditor editor = new BitMaskEditor(hexField.CntLimit);
                                //更新背景
                                editor.RootBorder.Background = colorBrush;
                                //绑定数据源
                                editor.Packet = s;
                                //显示组件
                                panel.Children.Add(editor);
                                // Set as soon as the editor is added, so this packet will be
                                // followed by a separator on Init and Cycle panels.
                                hasControl = true;

                                // Two-way with PropertyChanged: each text edit goes through
                                // HexBytesConverter into HexData at once, and the field itself is
                                // passed as the converter parameter so the conversion can use its
                                // settings.
                                editor.ValueBox.SetBinding(TextBox.TextProperty, new Binding(nameof(HexFieldContentL2.HexData))
                                {
                                    Source = hexField,
                                    Mode = BindingMode.TwoWay,
                                    Converter = new HexBytesConverter(),
                                    ConverterParameter = hexField,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                });

                                // The label is one-way and shows the control description's Name
                                // text.
                                editor.LabelText.SetBinding(TextBlock.TextProperty, new Binding(nameof(ContentCreateCtrlL3.Name))
                                {
                                    Source = hexField.CreateControl
                                });

                                //注册事件
                                editor.PacketSent += new BitMaskEditor.PacketSentHandler(SendPacket);
                                // The break leaves only the switch; the for loop goes on with the
                                // next field.
                                break;
                            }
                        // The four numeric kinds share one slider setup and differ only in what
                        // HexFieldValueConverter does with the field it receives as parameter.
                        case CreateControlTypeDef.Int:
                        case CreateControlTypeDef.UInt:
                        case CreateControlTypeDef.Float:
                        case CreateControlTypeDef.Double:
                            {
                                // Each numeric field gets its own PacketSenderControl; the slider
                                // value is the decoded field value, not the raw hex text.
                                PacketSenderControl sliderControl = new PacketSenderControl();
                                //绑定数据
                                sliderControl.ValueSlider.SetBinding(
                                    System.Windows.Controls.Slider.ValueProperty,
                                    new Binding(nameof(HexFieldContentL2.HexData))
                                    {
                                        Source = hexField,
                                        Mode = BindingMode.TwoWay,
                                        Converter = new HexFieldValueConverter(),
                                        ConverterParameter = hexField,
                                        Delay = 16,
                                        UpdateSourceTrigger = UpdateSourceTrigger.Explicit
                                    });
                                // Maximum, Minimum and tick spacing come from the field's Slider
                                // settings through one-way bindings, so changing those settings
                                // moves the slider range without a rebuild.
                                sliderControl.ValueSlider.SetBinding(
                                    System.Windows.Controls.Primitives.RangeBase.MaximumProperty,
                                    new Binding(nameof(ControlSliderSetL4.SliderMax))
                                    {
                                        Source = hexField.CreateControl.Slider
                                    });
                                // Minimum comes from the same Slider settings object as Maximum.
                                sliderControl.ValueSlider.SetBinding(
                                    System.Windows.Controls.Primitives.RangeBase.MinimumProperty,
                                    new Binding(nameof(ControlSliderSetL4.SliderMin))
                                    {
                                        Source = hexField.CreateControl.Slider
                                    });
                                // The tick spacing also comes from the Slider settings.
                                sliderControl.ValueSlider.SetBinding(System.Windows.Controls.Slider.TickFrequencyProperty, new Binding(nameof(ControlSliderSetL4.SliderTick))
                                {
                                    Source = hexField.CreateControl.Slider,
                                });
                                // The title shows the CreateControl object's Name property, not
                                // the hex field's value.
                                sliderControl.TitleText.SetBinding(TextBlock.TextProperty, new Binding(nameof(ContentCreateCtrlL3.Name)) { Source = hexField.CreateControl
                                });

                                //事件回调
                                sliderControl.PacketSent += new PacketSenderControl.PacketSentHandler(SendPacket);

                                //更新背景
                                sliderControl.ContentBorder.Background = colorBrush;
                                //绑定数据源
                                sliderControl.Packet = s;

                                //显示组件
                                panel.Children.Add(sliderControl);
                                // Marks that this packet has at least one control, for the
                                // separator check after the field loop.
                                hasControl = true;

                                // Same as the other cases: break exits the switch and the loop
                                // goes on with the next field.
                                break;
                            }
                        // BCD uses the same slider layout as the numeric kinds, but BcdConverter
                        // maps between the slider value and the hex bytes.
                        case CreateControlTypeDef.BCD:
                            {
                                // The value binding below has UpdateSourceTrigger Explicit, so
                                // dragging the slider writes nothing to HexData until UpdateSource
                                // is called on that binding expression; this method never calls
                                // it.
                                PacketSenderControl sliderControl = new PacketSenderControl();
                                // Here hasControl is set before the control is added; the outcome
                                // is the same as in the other cases.
                                hasControl = true;
                                //绑定数据
                                sliderControl.ValueSlider.SetBinding(
                                    System.Windows.Controls.Slider.ValueProperty,
                                    new Binding(nameof(HexFieldContentL2.HexData))
                                    {
                                        Source = hexField,
                                        Mode = BindingMode.TwoWay,
                                        Converter = new BcdConverter(),
                                        ConverterParameter = hexField,
                                        Delay = 16,
                                        UpdateSourceTrigger = UpdateSourceTrigger.Explicit
                                    });
                                // Range bindings identical to the numeric case, read from the same
                                // Slider settings.
                                sliderControl.ValueSlider.SetBinding(
                                    System.Windows.Controls.Primitives.RangeBase.MaximumProperty,
                                    new Binding(nameof(ControlSliderSetL4.SliderMax))
                                    {
                                        Source = hexField.CreateControl.Slider
                                    });
                                // Minimum comes from the same Slider settings object as Maximum.
                                sliderControl.ValueSlider.SetBinding(
                                    System.Windows.Controls.Primitives.RangeBase.MinimumProperty,
                                    new Binding(nameof(ControlSliderSetL4.SliderMin))
                                    {
                                        Source = hexField.CreateControl.Slider
                                    });
                                // The tick spacing also comes from the Slider settings.
                                sliderControl.ValueSlider.SetBinding(System.Windows.Controls.Slider.TickFrequencyProperty, new Binding(nameof(ControlSliderSetL4.SliderTick))
                                {
                                    Source = hexField.CreateControl.Slider,
                                });
                                // The title shows the CreateControl Name, the same as in the
                                // numeric case.
                                sliderControl.TitleText.SetBinding(TextBlock.TextProperty, new Binding(nameof(ContentCreateCtrlL3.Name)) { Source = hexField.CreateControl
                                });

                                //事件回调
                                sliderControl.PacketSent += new PacketSenderControl.PacketSentHandler(SendPacket);

                                //更新背景
                                sliderControl.ContentBorder.Background = colorBrush;
                                //绑定数据源
                                sliderControl.Packet = s;
                                //显示组件
                                panel.Children.Add(sliderControl);

                                // Leaves the switch; the loop goes on with the next field.
                                break;
                            }
                        // Radiobox fields use BitMaskControl. Its wiring mirrors the Checkbox
                        // case: a hex text box bound two-way to HexData and a Name label.
                        case CreateControlTypeDef.Radiobox:
                            {
                                // The field's CntLimit is handed to the constructor, as in the
                                // Checkbox case.
                                BitMaskControl maskControl = new BitMaskControl(hexField.CntLimit);
                                //更新背景
                                maskControl.ContentBorder.Background = colorBrush;
                                //绑定数据源
                                maskControl.Packet = s;
                                //显示组件
                                panel.Children.Add(maskControl);
                                // Set right after the control is added to the panel.
                                hasControl = true;

                                // Same two-way, per-keystroke hex binding as the Checkbox editor,
                                // with the field as converter parameter.
                                maskControl.MaskInput.SetBinding(TextBox.TextProperty, new Binding(nameof(HexFieldContentL2.HexData))
                                {
                                    Source = hexField,
                                    Mode = BindingMode.TwoWay,
                                    Converter = new HexBytesConverter(),
                                    ConverterParameter = hexField,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                });
                                // One-way label showing the control description's Name.
                                maskControl.Label.SetBinding(TextBlock.TextProperty, new Binding(nameof(ContentCreateCtrlL3.Name))
                                {
                                    Source = hexField.CreateControl
                                });

                                //注册事件
                                maskControl.PacketSent += new BitMaskControl.PacketSendHandler(SendPacket);
                                // Leaves the switch; the loop goes on with the next field.
                                break;
                            }
                        // Switch fields get a HexFieldEditor2, the only control here whose
                        // constructor receives the hex field object itself.
                        case CreateControlTypeDef.Switch:
                            {
                                // The field and its CntLimit both go to the constructor; the item
                                // list is then fed through the multi-binding below.
                                var c = new HexFieldEditor2(hexField, hexField.CntLimit);
                                //更新背景
                                c.RootBorder.Background = colorBrush;
                                //绑定数据源
                                c.Packet = s;
                                //显示组件
                                panel.Children.Add(c);
                                // Set right after the control is added to the panel.
                                hasControl = true;
                                // Setting DataContext to the field lets the item templates bind to
                                // it directly, apart from the ItemsSource binding.
                                c.SwitchItems.DataContext = hexField;

                                // The converter gets the hex value and the two byte-order flags
                                // together. The switch items are rebuilt when any of the three
                                // change, not only when the value changes.
                                MultiBinding multiBinding = new MultiBinding { Converter = new HexByteOrderConverter() };
                                // The order in which the bindings are added is the order of the
                                // values HexByteOrderConverter receives: HexData first, then
                                // IsBigEndian, then HasBigEndian.
                                multiBinding.Bindings.Add(new Binding(nameof(HexFieldContentL2.HexData)) { Source = hexField });
                                multiBinding.Bindings.Add(new Binding(nameof(HexFieldContentL2.IsBigEndian)) { Source = hexField });
                                multiBinding.Bindings.Add(new Binding(nameof(HexFieldContentL2.HasBigEndian)) { Source = hexField });
                                // No Mode is set on the ItemsSource binding, so the generated
                                // items come only from the converter output.
                                c.SwitchItems.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, multiBinding);

                                // The status text shows the control description's Name, like the
                                // labels of the other controls.
                                c.StatusText.SetBinding(TextBlock.TextProperty, new Binding(nameof(ContentCreateCtrlL3.Name))
                                {
                                    Source = hexField.CreateControl
                                });

                                //注册事件
                                c.PacketSent += new HexFieldEditor2.PacketHandler(SendPacket);
                                // Leaves the switch; the loop goes on with the next field.
                                break;
                            }
                        // Enum fields get a SelectionEditor: a combo box for the named values plus
                        // a hex text box, both bound to the same HexData.
                        case CreateControlTypeDef.Enum:
                            {
                                // Only CntLimit goes to the constructor; all the field data
                                // arrives through bindings.
                                var c = new SelectionEditor(hexField.CntLimit);
                                //更改选项颜色
                                c.ContainerBorder.Background = colorBrush;
                                //绑定枚举选项已选项
                                c.ValueCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty,
                                    new Binding(nameof(HexFieldContentL2.HexData))
                                    {
                                        Source = hexField,
                                        Mode = BindingMode.TwoWay,
                                        Converter = new HexNumberConverter(),
                                        ConverterParameter = hexField
                                    });
                                //绑定枚举选项展示数据
                                c.ValueCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new Binding(nameof(ContentCreateCtrlL3.VNEnum))
                                {
                                    Source = hexField.CreateControl, Mode = BindingMode.OneWay
                                });

                                //隐藏真实hex数据
                                c.InputBox.SetBinding(TextBox.TextProperty, new Binding(nameof(HexFieldContentL2.HexData))
                                {
                                    Source = hexField,
                                    Mode = BindingMode.TwoWay,
                                    Converter = new HexBytesConverter(),
                                    ConverterParameter = hexField,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                });
                                //枚举名称展示
                                c.HeaderText.SetBinding(TextBlock.TextProperty, new Binding(nameof(ContentCreateCtrlL3.Name))
                                {
                                    Source = hexField.CreateControl
                                });

                                //注册事件
                                c.Selected += new SelectionEditor.SelectionHandler(SendPacket);
                                //绑定数据源
                                c.Packet = s;
                                //显示组件
                                panel.Children.Add(c);
                                // Unlike the other cases, Packet and panel insertion follow the
                                // bindings and the event hookup here; nothing visible in this
                                // method depends on that order.
                                hasControl = true;

                                // Leaves the switch; the loop goes on with the next field.
                                break;
                            }
                    }
                }
            }

            // A separator follows each packet that produced at least one control, for Init and
            // Cycle only; the single-packet Basic panel never gets one.
            if (hasControl && panelType != ControlPannel.Basic)
            {
                // A Border with no handlers or bindings, so the teardown loop does not touch it
                // and only Clear removes it.
                Border separator = new Border();
                // A narrow 2 by 20 bar with rounded ends marks where one packet's controls end and
                // the next begin.
                separator.Width = 2;
                separator.Height = 20;
                separator.CornerRadius = new CornerRadius(1);
                // A new LightGray brush is created for each separator rather than reusing the
                // packet's brush.
                separator.Background = new BrushConverter().ConvertFromString("LightGray") as SolidColorBrush;
                // Added after all of this packet's field controls, so it sits between this
                // packet's group and the next one.
                panel.Children.Add(separator);
            }
        }
        #endregion
    }
}
