/*
 * Lets a slider edit a bound value and tells listeners about the packet after each change. A value
 * change from dragging or from the step buttons starts a one-shot 15 ms timer, but only once the
 * control has loaded. When the timer fires, the slider value is pushed into its binding source on
 * the UI thread and PacketSent is raised with Packet.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using publicType;

public partial class PacketSenderControl : UserControl
{
	public PacketSenderControl()
	{
		this.InitializeComponent();
		// The template must be applied before FindName can locate PART_Track and its thumb.
		this.ValueSlider.ApplyTemplate();
		Track track = this.ValueSlider.Template.FindName("PART_Track", this.ValueSlider) as Track;
		Thumb thumb = track.Thumb;
		thumb.MouseEnter += this.Thumb_MouseEnter;
		thumb.DragStarted += this.Thumb_DragStarted;
		thumb.DragCompleted += this.Thumb_DragCompleted;
		// With AutoReset false the timer fires once per Start, and its Elapsed handler runs off
		// the UI thread.
		this.updateTimer = new Timer(15.0);
		this.updateTimer.AutoReset = false;
		this.updateTimer.Elapsed += this.UpdateTimer_Elapsed;
		base.Loaded += this.PacketSenderControl_Loaded;
	}

	public event PacketSenderControl.PacketSentHandler PacketSent;

	private void CommandBox_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			// Return clears focus from the text box, both within its focus scope and at the
			// keyboard.
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			Keyboard.ClearFocus();
		}
	}

	private void Thumb_MouseEnter(object sender, MouseEventArgs e)
	{
		// Entering the thumb with the left button already held and no capture becomes a synthetic
		// left-button press, so the thumb starts dragging.
		if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
		{
			this.ValueSlider.Focus();
			MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
			mouseButtonEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(mouseButtonEventArgs);
		}
	}

	private void ValueSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		// Changes made before Loaded, such as initial binding, send nothing.
		if (this.isLoaded)
		{
			this.updateTimer.Start();
		}
	}

	private void UpdateTimer_Elapsed(object sender, EventArgs e)
	{
		// The slider and its binding belong to the UI thread, so the commit is marshalled there.
		base.Dispatcher.Invoke(new Action(this.CommitSliderValue));
	}

	private void CommitSliderValue()
	{
		BindingExpression bindingExpression = this.ValueSlider.GetBindingExpression(RangeBase.ValueProperty);
		// Without a binding on Value nothing is updated and no packet is sent.
		if (bindingExpression != null)
		{
			bindingExpression.UpdateSource();
			if (this.PacketSent != null)
			{
				this.PacketSent(this.Packet);
			}
		}
	}

	private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
	{
		this.isDragging = true;
	}

	private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
	{
		this.isDragging = false;
	}

	private void DecreaseButton_Click(object sender, RoutedEventArgs e)
	{
		// One step equals TickFrequency, and the slider keeps the result within its Minimum and
		// Maximum.
		this.ValueSlider.Value -= this.ValueSlider.TickFrequency;
	}

	private void IncreaseButton_Click(object sender, RoutedEventArgs e)
	{
		this.ValueSlider.Value += this.ValueSlider.TickFrequency;
	}

	private void PacketSenderControl_Loaded(object sender, RoutedEventArgs e)
	{
		this.isLoaded = true;
	}

	public PacketSendL1 Packet;

	private Timer updateTimer;

	private bool isLoaded;

	private bool isDragging;

	public delegate void PacketSentHandler(PacketSendL1 packet);
}
