using publicType;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

public class PacketSenderControl : UserControl, IComponentConnector
{
    public delegate void PacketSentHandler(PacketSendL1 packet);
    public PacketSendL1 PacketToSend;

    private Timer sendTimer;

    private bool isLoaded;
    private bool isDragging;

    public Border ContainerBorder;
    internal TextBlock StatusText;
    internal TextBox PacketInput;
    internal Slider IntervalSlider;

    private bool _contentLoaded;

    public event PacketSentHandler PacketSent;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PacketSenderControl()
    {
        InitializeComponent();
        this.IntervalSlider.ApplyTemplate();

        this.sendTimer = new Timer(15.0);
        this.sendTimer.AutoReset = false;
        this.sendTimer.Elapsed += SendTimer_Elapsed;

        Track val = this.IntervalSlider.Template.FindName(Module.dm<string>(-1986771575), this.IntervalSlider) as Track;
        Thumb thumb = val.Thumb;
        thumb.MouseEnter += Thumb_MouseEnter;
        thumb.DragStarted += Thumb_DragStarted;
        thumb.DragCompleted += Thumb_DragCompleted;

        this.Loaded += PacketSenderControl_Loaded;
    }

    private void PacketInput_PreviewKeyDown(object b, KeyEventArgs e)
    {
        if (e.Key != Key.Return)
        {
            return;
        }
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope((DependencyObject)b), null);
        Keyboard.ClearFocus();
    }

    private void Thumb_MouseEnter(object b, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
            mouseButtonEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
            ((UIElement)b).RaiseEvent(mouseButtonEventArgs);
            this.IntervalSlider.Focus();
        }
    }

    private void IntervalSlider_ValueChanged(object b, RoutedPropertyChangedEventArgs<double> e)
    {
        if (!this.isLoaded)
        {
            return;
        }
        this.sendTimer.Start();
    }

    private void SendTimer_Elapsed(object b, EventArgs e)
    {
        this.Dispatcher.Invoke((Action)delegate
        {
            BindingExpression val = this.IntervalSlider.GetBindingExpression(Slider.ValueProperty);
            if (val != null)
            {
                val.UpdateSource();
            }
            PacketSentHandler handler = this.PacketSent;
            if (handler != null)
            {
                handler(this.PacketToSend);
            }
        });
    }

    private void Thumb_DragStarted(object b, DragStartedEventArgs e)
    {
        this.isDragging = true;
    }

    private void Thumb_DragCompleted(object b, DragCompletedEventArgs e)
    {
        this.isDragging = false;
    }

    private void DecreaseButton_Click(object b, RoutedEventArgs e)
    {
        this.IntervalSlider.Value -= this.IntervalSlider.TickFrequency;
    }

    private void IncreaseButton_Click(object b, RoutedEventArgs e)
    {
        this.IntervalSlider.Value += this.IntervalSlider.TickFrequency;
    }

    private void PacketSenderControl_Loaded(object b, RoutedEventArgs e)
    {
        this.isLoaded = true;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    internal System.Delegate CreateEventDelegate(Type delegateType, string handler)
    {
        return Delegate.CreateDelegate(delegateType, this, handler);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                {
                    this.ContainerBorder = (Border)target;
                    return;
                }
            case 2:
                {
                    this.StatusText = (TextBlock)target;
                    return;
                }
            case 3:
                {
                    this.PacketInput = (TextBox)target;
                    this.PacketInput.PreviewKeyDown += PacketInput_PreviewKeyDown;
                    return;
                }
            case 4:
                {
                    this.IntervalSlider = (Slider)target;
                    this.IntervalSlider.ValueChanged += IntervalSlider_ValueChanged;
                    return;
                }
            default:
                {
                    this._contentLoaded = true;
                    return;
                }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        Uri resourceLocator = new Uri(Module.dq<string>(-38652587), UriKind.Relative);
        Application.LoadComponent(this, resourceLocator);
    }
}
