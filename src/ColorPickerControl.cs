using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

public partial class ColorPickerControl : UserControl, INotifyPropertyChanged
{
	public delegate void ColorChangedHandler(object source, Color color);

	/// <summary>颜色改变后事件</summary>
	public event ColorChangedHandler ColorChanged;

	/// <summary>颜色改变事件的源</summary>
	public object Source
	{
		get
		{
			return this.source;
		}
		set
		{
			this.source = value;
		}
	}

	/// <summary>当属性值更改时发生</summary>
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>属性值更改时触发</summary>
	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
	/// <summary>原始颜色</summary>
	public Color OriginalColor
	{
		get
		{
			return this.originalColor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			this.originalColor = value;
			this.OnPropertyChanged("OriginalColor");
			this.SelectedColor = value;
		}
	}
	/// <summary>选中的颜色</summary>
	public Color SelectedColor
	{
		get
		{
			return this.selectedColor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (this.selectedColor == value)
			{
				return;
			}
			if (this.ColorR != value.R || this.ColorG != value.G || this.ColorB != value.B)
			{
				if (!this.isPicking)
				{
					var hsv = this.ColorToHsv(value);
					this.Hue = hsv.h;
					this.Saturation = hsv.s;
					this.Value = hsv.v;
				}
			}
			this.selectedColor = value;
			this.OnPropertyChanged("SelectedColor");
			this.OnPropertyChanged("ColorA");
			this.OnPropertyChanged("ColorR");
			this.OnPropertyChanged("ColorG");
			this.OnPropertyChanged("ColorB");
			this.ColorChanged?.Invoke(this.Source, value);
		}
	}
	/// <summary>A通道的值</summary>
	public byte ColorA
	{
		get
		{
			return this.selectedColor.A;
		}
	}
	/// <summary>R通道的值</summary>
	public byte ColorR
	{
		get
		{
			return this.selectedColor.R;
		}
	}
	/// <summary>G通道的值</summary>
	public byte ColorG
	{
		get
		{
			return this.selectedColor.G;
		}
	}
	/// <summary>B通道的值</summary>
	public byte ColorB
	{
		get
		{
			return this.selectedColor.B;
		}
	}

	/// <summary>色调</summary>
	public double Hue
	{
		get
		{
			return this.hue;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			this.hue = value;
			this.OnPropertyChanged("Hue");
			var top = value % 360.0 / 360.0 * this.hueCanvas.Height;
			Canvas.SetTop(this.hueThumb, top - this.hueThumb.Height / 2.0);
		}
	}
	/// <summary>饱和度</summary>
	public double Saturation
	{
		get
		{
			return this.saturation;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			this.saturation = value;
			this.OnPropertyChanged("Saturation");
			Canvas.SetLeft(this.svThumb, value * this.svCanvas.Width - this.svThumb.Width / 2.0);
		}
	}
	/// <summary>强度</summary>
	public double Value
	{
		get
		{
			return this.brightness;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			this.brightness = value;
			this.OnPropertyChanged("Value");
			var top = (1.0 - value) * this.svCanvas.Height;
			Canvas.SetTop(this.svThumb, top - this.svThumb.Height / 2.0);
		}
	}
	/// <summary>SV区间大小</summary>
	public double SVWidth
	{
		get
		{
			return this.svWidth;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (this.svWidth == value)
			{
				return;
			}
			this.svWidth = value;
			this.OnPropertyChanged("SVWidth");
			this.svCanvas.Width = value;
			this.svCanvas.Height = value;
			this.hueCanvas.Height = value;
		}
	}
	/// <summary>H区间大小</summary>
	public double HueWidth
	{
		get
		{
			return this.hueWidth;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (this.hueWidth == value)
			{
				return;
			}
			this.hueWidth = value;
			this.OnPropertyChanged("HueWidth");
			this.hueCanvas.Width = value;
		}
	}
	/// <summary>预设文本</summary>
	public string PreSetName
	{
		get
		{
			return this.preSetName;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (this.preSetName == value)
			{
				return;
			}
			this.preSetName = value;
			this.OnPropertyChanged("PreSetName");
		}
	}
	/// <summary>预设</summary>
	public ObservableCollection<Color> PreSetColor
	{
		get
		{
			return this.preSetColor;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (this.preSetColor == value)
			{
				return;
			}
			this.preSetColor = value;
			this.OnPropertyChanged("PreSetColor");
		}
	}
	/// <summary>原始颜色</summary>
	private Color originalColor = Colors.White;
	/// <summary>选中的颜色</summary>
	private Color selectedColor = Colors.White;
	private object source;
	/// <summary>色调</summary>
	private double hue;
	/// <summary>饱和度</summary>
	private double saturation = 1.0;
	/// <summary>明度</summary>
	private double brightness = 1.0;
	/// <summary>SV区域的宽高</summary>
	private double svWidth = 256.0;
	/// <summary>H区域的宽</summary>
	private double hueWidth = 20.0;
	/// <summary>预设文本</summary>
	private string preSetName = AeXPMQhLqLBBXgsEKAekwjPnOPeF.arm_model;
	/// <summary>预设</summary>
	private ObservableCollection<Color> preSetColor = new ObservableCollection<Color>
	{
		Color.FromArgb(byte.MaxValue, byte.MaxValue, 0, 0),
		Color.FromArgb(byte.MaxValue, 0, byte.MaxValue, 128),
		Color.FromArgb(byte.MaxValue, 128, byte.MaxValue, byte.MaxValue),
		Color.FromArgb(byte.MaxValue, byte.MaxValue, 128, 0)
	};

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ColorPickerControl()
	{
		this.InitializeComponent();
		this.colorTimer = new System.Timers.Timer(40.0);
		this.colorTimer.AutoReset = false;
		this.colorTimer.Elapsed += this.OnColorTimerElapsed;
		this.alphaTimer = new System.Timers.Timer(40.0);
		this.alphaTimer.AutoReset = false;
		this.alphaTimer.Elapsed += this.OnAlphaTimerElapsed;
		base.Loaded += delegate(object sender, RoutedEventArgs e)
		{
		};
		this.alphaSlider.ApplyTemplate();
		(this.alphaSlider.Template.FindName(AeXPMQhLqLBBXgsEKAekwjPnOPeF.transparent, this.alphaSlider) as Track).Thumb.MouseEnter += this.AlphaThumb_MouseEnter;
		base.DataContext = this;
	}
	private void OnColorTimerElapsed(object sender, EventArgs e)
	{
		base.Dispatcher.Invoke(new Action(this.ApplyColorChange));
	}
	private void OnAlphaTimerElapsed(object sender, EventArgs e)
	{
		base.Dispatcher.Invoke(new Action(this.ApplyAlphaChange));
	}
	private void SvThumb_DragDelta(object sender, DragDeltaEventArgs e)
	{
		this.isPicking = true;
		var left = Canvas.GetLeft(this.svThumb) + e.HorizontalChange;
		var top = Canvas.GetTop(this.svThumb) + e.VerticalChange;
		left = Math.Max(-this.svThumb.Width / 2.0, Math.Min(left, this.svCanvas.Width - this.svThumb.Width / 2.0));
		top = Math.Max(-this.svThumb.Height / 2.0, Math.Min(top, this.svCanvas.Height - this.svThumb.Height / 2.0));
		Canvas.SetLeft(this.svThumb, left);
		Canvas.SetTop(this.svThumb, top);
		this.colorTimer.Start();
	}
	private void SvCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		this.isPicking = true;
		if (sender is Canvas canvas)
		{
			Point point = e.GetPosition(canvas);
			double left = point.X - this.svThumb.Width / 2.0;
			double top = point.Y - this.svThumb.Height / 2.0;
			Canvas.SetLeft(this.svThumb, left);
			Canvas.SetTop(this.svThumb, top);
			this.colorTimer.Start();
		}
	}
	private void SvThumb_MouseEnter(object sender, MouseEventArgs e)
	{
		if (e.LeftButton == MouseButtonState.Pressed)
		{
			MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
			mouseButtonEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(mouseButtonEventArgs);
		}
	}
	private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
	{
		this.isPicking = false;
	}
	private void HueThumb_DragDelta(object sender, DragDeltaEventArgs e)
	{
		this.isPicking = true;
		var top = Canvas.GetTop(this.hueThumb) + e.VerticalChange;
		top = Math.Max(-this.hueThumb.Height / 2.0, Math.Min(top, this.hueCanvas.Height - this.hueThumb.Height / 2.0));
		Canvas.SetTop(this.hueThumb, top);
		this.colorTimer.Start();
	}

	private void HueCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		this.isPicking = true;
		if (sender is Canvas canvas)
		{
			var top = e.GetPosition(canvas).Y - this.hueThumb.Height / 2.0;
			Canvas.SetTop(this.hueThumb, top);
			this.colorTimer.Start();
		}
	}
	private void HueThumb_MouseEnter(object sender, MouseEventArgs e)
	{
		if (e.LeftButton == MouseButtonState.Pressed)
		{
			MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
			mouseButtonEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(mouseButtonEventArgs);
		}
	}
	private void AlphaSlider_DragStarted(object sender, DragStartedEventArgs e)
	{
		this.isDraggingAlpha = true;
	}

	private void AlphaSlider_DragCompleted(object sender, DragCompletedEventArgs e)
	{
		this.isDraggingAlpha = false;
	}

	private void AlphaSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		this.alphaTimer.Start();
	}

	/// <summary>根据滑块位置计算颜色</summary>
	private void UpdateColorFromThumbs()
	{
		double hueCenter = Canvas.GetTop(this.hueThumb) + this.hueThumb.Height / 2.0;
		double x = Canvas.GetLeft(this.svThumb) + this.svThumb.Width / 2.0;
		double y = Canvas.GetTop(this.svThumb) + this.svThumb.Height / 2.0;
		double hue = 360.0 * hueCenter / this.hueCanvas.Height;
		double saturation = x / this.svCanvas.Width;
		double brightness = 1.0 - y / this.svCanvas.Height;
		hue %= 360.0;
		if (hue < 0.0)
		{
			hue += 360.0;
		}
		double chroma = brightness * saturation;
		double second = chroma * (1.0 - Math.Abs(hue / 60.0 % 2.0 - 1.0));
		double match = brightness - chroma;
		double red;
		double green;
		double blue;
		if (hue < 60.0)
		{
			red = chroma;
			green = second;
			blue = 0.0;
		}
		else if (hue < 120.0)
		{
			red = second;
			green = chroma;
			blue = 0.0;
		}
		else if (hue < 180.0)
		{
			red = 0.0;
			green = chroma;
			blue = second;
		}
		else if (hue < 240.0)
		{
			red = 0.0;
			green = second;
			blue = chroma;
		}
		else if (hue < 300.0)
		{
			red = second;
			green = 0.0;
			blue = chroma;
		}
		else
		{
			red = chroma;
			green = 0.0;
			blue = second;
		}
		// The thumbs already stand at these values, so the fields are set without moving them; the
		// SelectedColor setter leaves them alone while picking.
		this.hue = hue;
		this.saturation = saturation;
		this.brightness = brightness;
		this.OnPropertyChanged("Hue");
		this.OnPropertyChanged("Saturation");
		this.OnPropertyChanged("Value");
		Color color = this.SelectedColor;
		this.SelectedColor = Color.FromArgb(color.A, (byte)((red + match) * 255.0), (byte)((green + match) * 255.0), (byte)((blue + match) * 255.0));
	}
	/// <summary>A通道的值变更回调</summary>
	private void UpdateAlphaFromSlider()
	{
		int alpha = (int)this.alphaSlider.Value;
		if (alpha > 255)
		{
			alpha = 255;
		}
		if (alpha < 0)
		{
			alpha = 0;
		}
		var color = this.SelectedColor;
		this.SelectedColor = Color.FromArgb((byte)alpha, color.R, color.G, color.B);
	}

	private (double h, double s, double v) ColorToHsv(Color color)
	{
		var red = color.R / 255.0;
		var green = color.G / 255.0;
		var blue = color.B / 255.0;
		var max = Math.Max(red, Math.Max(green, blue));
		var delta = max - Math.Min(red, Math.Min(green, blue));
		double hue;
		double saturation;

		if (delta == 0.0)
		{
			hue = 0.0;
		}
		else
		{
			if (max == red)
			{
				hue = (green - blue) / delta % 6.0;
			}
			else if (max == green)
			{
				hue = (blue - red) / delta + 2.0;
			}
			else
			{
				hue = (red - green) / delta + 4.0;
			}
			hue *= 60.0;
			if (hue < 0.0)
			{
				hue += 360.0;
			}
		}
		if (max == 0.0)
		{
			saturation = 0.0;
		}
		else
		{
			saturation = delta / max;
		}
		return (hue, saturation, max);
	}
	/// <summary>通道值判断</summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ChannelTextBox_LostFocus(object sender, RoutedEventArgs e)
	{
		TextBox textBox = sender as TextBox;

		if (textBox == null) return;
		int num;
		try
		{
			num = Convert.ToInt32(textBox.Text);
			if (num > 255)
			{
				num = 255;
			}
			if (num < 0)
			{
				num = 0;
			}
		}
		catch
		{
			return;
		}
		Color selectedColor = this.SelectedColor;
		string tag = textBox.Tag as string;
		if (tag == AeXPMQhLqLBBXgsEKAekwjPnOPeF.arm_model)
		{
			this.SelectedColor = Color.FromArgb((byte)num, selectedColor.R, selectedColor.G, selectedColor.B);
			return;
		}
		if (tag == AeXPMQhLqLBBXgsEKAekwjPnOPeF.arm_sum)
		{
			this.SelectedColor = Color.FromArgb(selectedColor.A, (byte)num, selectedColor.G, selectedColor.B);
			return;
		}
		if (tag == AeXPMQhLqLBBXgsEKAekwjPnOPeF.sum)
		{
			this.SelectedColor = Color.FromArgb(selectedColor.A, selectedColor.R, (byte)num, selectedColor.B);
			return;
		}
		if (tag == AeXPMQhLqLBBXgsEKAekwjPnOPeF.Green)
		{
			this.SelectedColor = Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, (byte)num);
			return;
		}
	}

	private void PresetBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		Border border = sender as Border;
		if (border != null)
		{
			try
			{
				Color color = (Color)border.DataContext;
				this.SelectedColor = color;
			}
			catch
			{
			}
		}
	}
	private void OriginalColorBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		this.SelectedColor = this.OriginalColor;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void DecimalTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		if (new Regex(AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex12793212).IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void DecimalTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string text = Clipboard.GetText();
			if (new Regex(AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex14259019).IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HexTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
	{
		if (new Regex(AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex21589483).IsMatch(e.Text))
		{
			e.Handled = true;
		}
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void HexTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
	{
		if (e.Command == ApplicationCommands.Paste)
		{
			string text = Clipboard.GetText();
			if (new Regex(AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex21589483).IsMatch(text))
			{
				e.Handled = true;
			}
		}
	}
	private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Return)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope((TextBox)sender), null);
			e.Handled = true;
			Keyboard.ClearFocus();
		}
		if (e.Key == Key.Space)
		{
			e.Handled = true;
		}
	}
	private void Root_MouseDown(object sender, MouseButtonEventArgs e)
	{
		if (Keyboard.FocusedElement is TextBox textBox)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
			Keyboard.ClearFocus();
		}
	}

	private void AlphaThumb_MouseEnter(object sender, MouseEventArgs e)
	{
		if (e.LeftButton == MouseButtonState.Pressed)
		{
			MouseButtonEventArgs mouseButtonEventArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);
			mouseButtonEventArgs.RoutedEvent = UIElement.MouseLeftButtonDownEvent;
			(sender as Thumb).RaiseEvent(mouseButtonEventArgs);
			this.alphaSlider.Focus();
		}
	}
	private void ApplyColorChange()
	{
		this.UpdateColorFromThumbs();
	}
	private void ApplyAlphaChange()
	{
		// Every slider change counts, not only a drag: a click on the track, the keyboard, and
		// the last move of a drag that has just ended.
		this.UpdateAlphaFromSlider();
	}

	private System.Timers.Timer colorTimer;
	private System.Timers.Timer alphaTimer;
	private bool isPicking;
	private bool isDraggingAlpha;
}

/// <summary>
/// The program's hidden string holder for this control. Its texts are hidden and not in this tree,
/// so each field holds a placeholder made of the holder's and the field's name, as the Module
/// stand-in does for its lookups. The channel boxes of ColorPickerControl.xaml take their Tag from
/// these fields, so the channel edit works with any value. The regex filters and the alpha
/// slider's template part name cannot serve as placeholders: the filters let everything through,
/// and the constructor's lookup of the slider's Track finds nothing and throws.
/// </summary>
public static class AeXPMQhLqLBBXgsEKAekwjPnOPeF
{
	public static readonly string arm_model = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.arm_model";
	public static readonly string transparent = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.transparent";
	public static readonly string arm_sum = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.arm_sum";
	public static readonly string sum = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.sum";
	public static readonly string Green = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.Green";
	public static readonly string regex12793212 = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex12793212";
	public static readonly string regex14259019 = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex14259019";
	public static readonly string regex21589483 = "AeXPMQhLqLBBXgsEKAekwjPnOPeF.regex21589483";
}
