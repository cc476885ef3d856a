/*
 * Bindable slider settings for a numeric control, namely maximum, minimum and step, defaulting to
 * 0 to 100 with step 1. The setters store values as given, without relating Min to Max or checking
 * the step's sign.
 */
using System.Runtime.CompilerServices;

namespace publicType
{
	public class ControlSliderSetL4 : ViewModelBase
	{
		private double _SliderMax = 100d;
		public double SliderMax
		{
			get
			{
				return _SliderMax;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _SliderMax, value, RaisePropertyChanged()))
				{                
                }
			}
		}

		private double _SliderMin;
		public double SliderMin
		{
			get
			{
				return _SliderMin;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _SliderMin, value, RaisePropertyChanged()))
				{
               
                }
			}
		}

		private double _SliderTick = 1d;
		public double SliderTick
		{
			get
			{
				return _SliderTick;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _SliderTick, value, RaisePropertyChanged()))
				{
                  
                }
			}
		}
	}
}
