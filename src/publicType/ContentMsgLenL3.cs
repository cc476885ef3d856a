/*
 * Holds a message length range as two integer bounds, both starting at 0. RangChangedEvent is
 * raised after either bound is assigned.
 */
using System;
using System.Runtime.CompilerServices;

namespace publicType
{
    public class ContentMsgLenL3 : ViewModelBase
    {
        public delegate void MsgLenRangChangedHandle();

        private int _RangStart;

        private int _RangEnd;

        public int RangStart
        {
            get
            {
                return _RangStart;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The two bounds are set independently and never compared. Setting start and then
                // end raises the event twice, and the first handler call sees the new start with
                // the old end.
                this.MutateVerbose(ref _RangStart, value, RaisePropertyChanged());
                this._RangChanged?.Invoke();
            }
        }

        public int RangEnd
        {
            get
            {
                return _RangEnd;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.MutateVerbose(ref _RangEnd, value, RaisePropertyChanged());
                this._RangChanged?.Invoke();
            }
        }

        /// <summary>
        /// Backing delegate; it stays null until a handler subscribes.
        /// </summary>
        private event MsgLenRangChangedHandle _RangChanged;

        public event MsgLenRangChangedHandle RangChangedEvent
        {
            add
            {
                // Lock-free add: combine the handler with the last seen list and CompareExchange
                // it in, retrying with the returned list if another thread changed the field
                // first.
                MsgLenRangChangedHandle msgLenRangChangedHandle = this._RangChanged;
                MsgLenRangChangedHandle msgLenRangChangedHandle2;
                do
                {
                    msgLenRangChangedHandle2 = msgLenRangChangedHandle;
                    MsgLenRangChangedHandle value2 = (MsgLenRangChangedHandle)Delegate.Combine(msgLenRangChangedHandle2, value);
                    msgLenRangChangedHandle = System.Threading.Interlocked.CompareExchange(ref this._RangChanged, value2, msgLenRangChangedHandle2);
                }
                while (msgLenRangChangedHandle != msgLenRangChangedHandle2);
            }
            remove
            {
                // This is the same loop as add, using Delegate.Remove.
                MsgLenRangChangedHandle msgLenRangChangedHandle = this._RangChanged;
                MsgLenRangChangedHandle msgLenRangChangedHandle2;
                do
                {
                    msgLenRangChangedHandle2 = msgLenRangChangedHandle;
                    MsgLenRangChangedHandle value2 = (MsgLenRangChangedHandle)Delegate.Remove(msgLenRangChangedHandle2, value);
                    msgLenRangChangedHandle = System.Threading.Interlocked.CompareExchange(ref this._RangChanged, value2, msgLenRangChangedHandle2);
                }
                while (msgLenRangChangedHandle != msgLenRangChangedHandle2);
            }
        }
    }
}
