/*
 * Describes one user-defined control: its name, its chosen control type and the settings object
 * that type needs. Selecting a type through SelectItem rebuilds the dependent settings and clears
 * the others, then raises CtrlChangedEvent. Numeric and BCD types get a slider range, Enum gets an
 * empty value/name list, and Switch gets on/off values. JSON serialization is opt-out, so every
 * public property except OptSelectArray is written, including whichever settings objects are
 * currently set.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace publicType
{
	[JsonObject(MemberSerialization.OptOut)]
	public class ContentCreateCtrlL3 : ViewModelBase
	{
		public delegate void SelectItemChangedHandle();

		private CreateControlTypeDef[] _OptSelectArray;
		/// <summary>
		/// Excluded from JSON and has no initializer, so a deserialized instance has it null until
		/// it is assigned.
		/// </summary>
		[JsonIgnore]
		public CreateControlTypeDef[] OptSelectArray
		{
			get
			{
				return _OptSelectArray;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _OptSelectArray, value, RaisePropertyChanged()))
				{
				}
			}
		}

		private string _Name = "";
		public string Name
		{
			get
			{
				return _Name;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _Name, value, RaisePropertyChanged()))
				{
				}
			}
		}

		/// <summary>
		/// Raised at the end of every SelectItem assignment, after Slider, VNEnum and Switch have
		/// been rebuilt.
		/// </summary>
		private event SelectItemChangedHandle _CtrlChanged;

		public event SelectItemChangedHandle CtrlChangedEvent
		{
			add
			{
				// Lock-free subscription: build the combined delegate from the last seen value,
				// and retry until CompareExchange confirms it replaced that same value.
				SelectItemChangedHandle selectItemChangedHandle = _CtrlChanged;
				SelectItemChangedHandle selectItemChangedHandle2;
				do
				{
					selectItemChangedHandle2 = selectItemChangedHandle;
					SelectItemChangedHandle value2 = (SelectItemChangedHandle)Delegate.Combine(selectItemChangedHandle2, value);
					selectItemChangedHandle = System.Threading.Interlocked.CompareExchange(ref _CtrlChanged, value2, selectItemChangedHandle2);
				}
				while (selectItemChangedHandle != selectItemChangedHandle2);
			}
			remove
			{
				SelectItemChangedHandle selectItemChangedHandle = _CtrlChanged;
				SelectItemChangedHandle selectItemChangedHandle2;
				do
				{
					selectItemChangedHandle2 = selectItemChangedHandle;
					SelectItemChangedHandle value2 = (SelectItemChangedHandle)Delegate.Remove(selectItemChangedHandle2, value);
					selectItemChangedHandle = System.Threading.Interlocked.CompareExchange(ref _CtrlChanged, value2, selectItemChangedHandle2);
				}
				while (selectItemChangedHandle != selectItemChangedHandle2);
			}
		}

        private CreateControlTypeDef _SelectItem;
        public CreateControlTypeDef SelectItem
        {
            get
            {
                return _SelectItem;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                    // The rebuild below runs whether or not the value changed, so assigning the
                    // current type again replaces an edited Slider, VNEnum or Switch with fresh
                    // defaults. Values given to those properties before SelectItem is assigned are
                    // overwritten in the same way.
                    if (this.MutateVerbose(ref _SelectItem, value, RaisePropertyChanged()))
                    {
                    }
                    if (value == CreateControlTypeDef.Int)
                    {
                        // Each numeric type gets a new slider starting from that class's defaults
                        // of 0 to 100 with step 1; Int widens the range to -100 to 100.
                        Slider = new ControlSliderSetL4();
                        Slider.SliderMin = -100.0;
                    }
                    else if (value == CreateControlTypeDef.UInt)
                    {
                        Slider = new ControlSliderSetL4();
                    }
                    else if (value == CreateControlTypeDef.Float)
                    {
                        // Float keeps the 0 to 100 range but steps by 0.1, as Double does below.
                        Slider = new ControlSliderSetL4();
                        Slider.SliderTick = 0.1;
                    }
                    else if (value == CreateControlTypeDef.Double)
                    {
                        Slider = new ControlSliderSetL4();
                        Slider.SliderTick = 0.1;
                    }
                    else if (value == CreateControlTypeDef.BCD)
                    {
                        // BCD is limited to 0 to 99 with whole steps.
                        Slider = new ControlSliderSetL4();
                        Slider.SliderMax = 99.0;
                        Slider.SliderMin = 0.0;
                        Slider.SliderTick = 1.0;
                    }
                    else
                    {
                        // Enum, Switch and every other type have no slider.
                        Slider = null;
                    }
                    if (value != CreateControlTypeDef.Enum)
                    {
                        VNEnum = null;
                    }
                    else
                    {
                        // Enum starts with an empty list that value/name pairs are then added to.
                        VNEnum = new NotifyingObservableCollection<ValueNameClass>();
                    }
                    if (value == CreateControlTypeDef.Switch)
                    {
                        // A new switch starts with On = 1 and Off = 0.
                        Switch = new ControlSwitchSetL4();
                        Switch.On = 1;
                        Switch.Off = 0;
                    }
                    else
                    {
                        Switch = null;
                    }
                    // Fired last, so handlers see all three settings objects already matching the
                    // new type.
                    _CtrlChanged?.Invoke();
                
            }
        }

		private ControlSliderSetL4 _Slider;
		public ControlSliderSetL4 Slider
		{
			get
			{
				return _Slider;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _Slider, value, RaisePropertyChanged()))
				{                 
                }
			}
		}

		private ControlSwitchSetL4 _Switch;
		public ControlSwitchSetL4 Switch
		{
			get
			{
				return _Switch;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _Switch, value, RaisePropertyChanged()))
				{
				}
			}
		}
		
		private NotifyingObservableCollection<ValueNameClass> _VNEnum;
		public NotifyingObservableCollection<ValueNameClass> VNEnum
		{
			get
			{
				return _VNEnum;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (this.MutateVerbose(ref _VNEnum,value,RaisePropertyChanged()))
				{               
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContentCreateCtrlL3()
        {
        }
    }
}
