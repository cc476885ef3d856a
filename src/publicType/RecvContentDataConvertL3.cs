/*
 * Holds the conversion settings for one received field: the chosen conversion type, the types
 * offered for choice, a name, an expression, curve and indicator settings, and the enum or FIFO
 * lists. Every setter passes through MutateVerbose with RaisePropertyChanged, so bound views see
 * each change. Setting SelectItem rebuilds or drops the type-specific lists, clears the indicator
 * text when needed, and then raises CtrlChangedEvent so an owner can react. Json.NET serializes it
 * in opt-out mode, which writes every public member except those marked JsonIgnore.
 */
using Newtonsoft.Json;

namespace publicType
{
    /// <summary>
    /// 数据转换设置
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class RecvContentDataConvertL3 : ViewModelBase
    {
        /// <summary>
        /// Marked JsonIgnore, so a deserialized instance keeps null here unless code assigns it
        /// afterwards.
        /// </summary>
        private RecvDataConvertTypeDef[] _OptSelectArray;

        public RecvContentDataConvertL3()
        {
        }

        [JsonIgnore]
        public RecvDataConvertTypeDef[] OptSelectArray
        {
            get => _OptSelectArray;
            set => this.MutateVerbose(ref _OptSelectArray, value, RaisePropertyChanged());
        }

        private string _Name = "";

        public string Name
        {
            get => _Name;
            set => this.MutateVerbose(ref _Name, value, RaisePropertyChanged());
        }

        /// <summary>
        /// 重要的事件
        /// 当选择的控件类型改变时通知
        /// </summary>
        public event SelectItemChangedHandle CtrlChangedEvent = null;

        private RecvDataConvertTypeDef _SelectItem;

        public RecvDataConvertTypeDef SelectItem
        {
            get => _SelectItem;
            // Listeners are notified after VNEnum, FifoList and Indicate are reset, so a handler
            // reading them sees the values for the new selection.
            set
            {
                this.MutateVerbose(ref _SelectItem, value, RaisePropertyChanged());
                // Choosing any type rebuilds these lists empty, so items from object initialisers
                // that set VNEnum before SelectItem are lost. The defaults table sets SelectItem
                // before the other members.
                if (value == RecvDataConvertTypeDef.Enum)
                    VNEnum = new NotifyingObservableCollection<ValueNameClass>();
                else VNEnum = null;
                if (value == RecvDataConvertTypeDef.Fifo)
                    FifoList = new NotifyingObservableCollection<RecvFifoClass>();
                else FifoList = null;
                // Resets to true on every assignment, even when the same type is chosen again.
                CurveOrderByChannel = true;
                // Indicator text is kept only for the two indicator types. Choosing, for example,
                // UInt clears it.
                if (value != RecvDataConvertTypeDef.BitIndicator && value != RecvDataConvertTypeDef.ByteIndicator)
                    Indicate = ""; //清空指示灯
                // Handlers take no arguments, so they read SelectItem and the reset members from
                // this object themselves.
                if (CtrlChangedEvent != null)
                    CtrlChangedEvent();
            }
        }


        private bool _ShowCurve;

        public bool ShowCurve
        {
            get => _ShowCurve;
            set => this.MutateVerbose(ref _ShowCurve, value, RaisePropertyChanged());
        }

        private string _Expression = "";

        public string Expression
        {
            get => _Expression;
            set
            {
                // Typographic single quotes and guillemets become ASCII apostrophes before
                // storing, so «a» is stored as 'a'. A null value throws at the first Replace.
                value = value.Replace("‘", "'");
                value = value.Replace("’", "'");
                value = value.Replace("«", "'");
                value = value.Replace("»", "'");
                this.MutateVerbose(ref _Expression, value, RaisePropertyChanged());
            }
        }

        private LineProperty _Line;

        public LineProperty Line
        {
            get => _Line;
            set => this.MutateVerbose(ref _Line, value, RaisePropertyChanged());
        }

        private string _Indicate = "";

        public string Indicate
        {
            get => _Indicate;
            set => this.MutateVerbose(ref _Indicate, value, RaisePropertyChanged());
        }


        private NotifyingObservableCollection<ValueNameClass> _VNEnum;

        public NotifyingObservableCollection<ValueNameClass> VNEnum
        {
            get => _VNEnum;
            set => this.MutateVerbose(ref _VNEnum, value, RaisePropertyChanged());
        }


        private NotifyingObservableCollection<RecvFifoClass> _FifoList;

        public NotifyingObservableCollection<RecvFifoClass> FifoList
        {
            get => _FifoList;
            set => this.MutateVerbose(ref _FifoList, value, RaisePropertyChanged());
        }

        /// <summary>
        /// Starts true, and SelectItem sets it back to true on every change.
        /// </summary>
        private bool _CurveOrderByChannel = true;
        
        /// <summary>
        /// 曲线重新组织顺序，按数据通道来
        /// </summary>
        public bool CurveOrderByChannel
        {
            get { return _CurveOrderByChannel; }
            set { this.MutateVerbose(ref _CurveOrderByChannel, value, RaisePropertyChanged()); }
        }


        /// <summary>
        /// Takes no parameters and returns nothing. It is the signature CtrlChangedEvent handlers
        /// must match.
        /// </summary>
        public delegate void SelectItemChangedHandle();
    }
}
