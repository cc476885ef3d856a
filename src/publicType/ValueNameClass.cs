/*
 * One entry of an enum-style list, pairing a 64-bit unsigned value with a name;
 * ContentCreateCtrlL3 keeps these in VNEnum for Enum controls.
 */
using System.Runtime.CompilerServices;

namespace publicType
{
    public class ValueNameClass : ViewModelBase
    {
		private ulong _Value;
		public ulong Value
		{
			get
			{
				return _Value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
                this.MutateVerbose(ref _Value, value, RaisePropertyChanged());
			}
		}
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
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
                this.MutateVerbose(ref _Name, value, RaisePropertyChanged());
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValueNameClass()
        {
        }
	}
}
