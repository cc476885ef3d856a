/*
 * Holds the parameters of a CRC definition as bindable properties: bit width, polynomial, initial
 * value, final XOR, and input and output reflection. Width accepts only 4 to 8, 16 or 32 bits.
 * Each numeric setter masks its value to the current width, and an accepted width change re-masks
 * all three by going back through those setters. OtherChangedEvent fires after any parameter other
 * than Width is set, and WidthChangedEvent fires after any Width assignment. Both events use a
 * lock-free subscription loop, so handlers can be added or removed from several threads.
 */
using System;
using System.Runtime.CompilerServices;

namespace publicType
{
    public class ContentCrcParamSetL4 : ViewModelBase
    {
        /// <summary>
        /// Listeners are told only that Width was assigned; no arguments are passed, so handlers
        /// read the properties themselves.
        /// </summary>
        public delegate void WidthChangedHandle();

        public delegate void OtherChangedHandle();

        /// <summary>
        /// Defaults to 8 bits; Poly, Init and XorOut start at 0, which fits any width.
        /// </summary>
        private byte _Width = 8;

        private uint _Poly;

        private uint _Init;

        private uint _XorOut;

        /// <summary>
        /// Input and output reflection both default to true.
        /// </summary>
        private bool _RefIn = true;

        private bool _RefOut = true;

        public byte Width
        {
            get
            {
                return _Width;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // A width outside 4 to 8, 16 and 32 is ignored, and the old width and parameters
                // stay as they were.
                if ((value >= 4 && value <= 8) || value == 16 || value == 32)
                {
                    this.MutateVerbose(ref _Width, value, RaisePropertyChanged());
                    // uint.MaxValue >> (32 - width) keeps the low width bits, because subtraction
                    // binds tighter than shift. Width 8 gives 0xFF, 16 gives 0xFFFF, and 32 shifts
                    // by 0 and keeps every bit. Assigning through the Poly, Init and XorOut
                    // setters masks them again and fires OtherChangedEvent once for each, so an
                    // accepted change raises it three times before WidthChangedEvent.
                    Poly &= uint.MaxValue >> 32 - value;
                    Init &= uint.MaxValue >> 32 - value;
                    XorOut &= uint.MaxValue >> 32 - value;
                }
                // This sits outside the if, so it fires even when the width was rejected.
                this._WidthChanged?.Invoke();
            }
        }

        public uint Poly
        {
            get
            {
                return _Poly;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The mask uses the current Width, so excess high bits are dropped: with Width 8,
                // 0x1021 is stored as 0x21.
                value &= uint.MaxValue >> 32 - Width;
                this.MutateVerbose(ref _Poly, value, RaisePropertyChanged());
                this._OtherChanged?.Invoke();
            }
        }

        public uint Init
        {
            get
            {
                return _Init;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                value &= uint.MaxValue >> 32 - Width;
                this.MutateVerbose(ref _Init, value, RaisePropertyChanged());
                this._OtherChanged?.Invoke();
            }
        }

        public uint XorOut
        {
            get
            {
                return _XorOut;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                value &= uint.MaxValue >> 32 - Width;
                this.MutateVerbose(ref _XorOut, value, RaisePropertyChanged());
                this._OtherChanged?.Invoke();
            }
        }

        public bool RefIn
        {
            get
            {
                return _RefIn;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.MutateVerbose(ref _RefIn, value, RaisePropertyChanged());
                this._OtherChanged?.Invoke();
            }
        }

        public bool RefOut
        {
            get
            {
                return _RefOut;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.MutateVerbose(ref _RefOut, value, RaisePropertyChanged());
                this._OtherChanged?.Invoke();
            }
        }

        /// <summary>
        /// Backing delegate for WidthChangedEvent; it is null while nobody is subscribed, which is
        /// why it is invoked with ?.
        /// </summary>
        private event WidthChangedHandle _WidthChanged;

        public event WidthChangedHandle WidthChangedEvent
        {
            add
            {
                // Lock-free subscribe: combine the handler with the last seen delegate, and swap
                // the result in only if the field still holds that delegate. If another thread
                // changed the field meanwhile, CompareExchange returns the newer delegate and the
                // loop retries with it.
                WidthChangedHandle widthChangedHandle = this._WidthChanged;
                WidthChangedHandle widthChangedHandle2;
                do
                {
                    widthChangedHandle2 = widthChangedHandle;
                    WidthChangedHandle value2 = (WidthChangedHandle)Delegate.Combine(widthChangedHandle2, value);
                    widthChangedHandle = System.Threading.Interlocked.CompareExchange(ref this._WidthChanged, value2, widthChangedHandle2);
                }
                while (widthChangedHandle != widthChangedHandle2);
            }
            remove
            {
                // This is the same retry loop as add, using Delegate.Remove; removing a handler
                // that is not subscribed leaves the list as it was.
                WidthChangedHandle widthChangedHandle = this._WidthChanged;
                WidthChangedHandle widthChangedHandle2;
                do
                {
                    widthChangedHandle2 = widthChangedHandle;
                    WidthChangedHandle value2 = (WidthChangedHandle)Delegate.Remove(widthChangedHandle2, value);
                    widthChangedHandle = System.Threading.Interlocked.CompareExchange(ref this._WidthChanged, value2, widthChangedHandle2);
                }
                while (widthChangedHandle != widthChangedHandle2);
            }
        }

        /// <summary>
        /// Raised after Poly, Init, XorOut, RefIn or RefOut is assigned, and therefore also three
        /// times during each accepted Width change.
        /// </summary>
        private event OtherChangedHandle _OtherChanged;

        public event OtherChangedHandle OtherChangedEvent
        {
            add
            {
                OtherChangedHandle otherChangedHandle = this._OtherChanged;
                OtherChangedHandle otherChangedHandle2;
                do
                {
                    otherChangedHandle2 = otherChangedHandle;
                    OtherChangedHandle value2 = (OtherChangedHandle)Delegate.Combine(otherChangedHandle2, value);
                    otherChangedHandle = System.Threading.Interlocked.CompareExchange(ref this._OtherChanged, value2, otherChangedHandle2);
                }
                while (otherChangedHandle != otherChangedHandle2);
            }
            remove
            {
                OtherChangedHandle otherChangedHandle = this._OtherChanged;
                OtherChangedHandle otherChangedHandle2;
                do
                {
                    otherChangedHandle2 = otherChangedHandle;
                    OtherChangedHandle value2 = (OtherChangedHandle)Delegate.Remove(otherChangedHandle2, value);
                    otherChangedHandle = System.Threading.Interlocked.CompareExchange(ref this._OtherChanged, value2, otherChangedHandle2);
                }
                while (otherChangedHandle != otherChangedHandle2);
            }
        }
    }
}
