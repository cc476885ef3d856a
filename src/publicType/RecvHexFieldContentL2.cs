/*
 * Describes one field of a received hex frame and holds its latest bytes. Assigning HexType picks
 * a row of PropertyInitTable by the enum's integer value and copies that row's weight, name,
 * read-only and only-one flags, byte limit, count, conversion, check and length settings. CntLimit
 * pads or truncates HexData to a fixed length and, through NeedBigEndian, decides whether a
 * byte-order choice applies. Changes to the conversion type or to the checksum byte count are
 * wired back into these. HexData and Number throttle their change notifications according to
 * TextUtil.RefreshMode, using a stopwatch that times the gap between HexData writes.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;

namespace publicType
{
    [JsonObject(MemberSerialization.OptOut)]
    public class RecvHexFieldContentL2 : ViewModelBase
    {
        /// <summary>
        /// Indexed by (int)HexType, so row order must line up with the enum's numeric values. The
        /// columns are: type, weight, name, byte limit (0 = unlimited), count settings, conversion,
        /// check, length, read-only and only-one. Each instance builds its own table, so the
        /// objects a row hands out belong to that instance alone. In the Check row, the limit of 1
        /// is replaced by the checksum byte count once HexType is set.
        /// </summary>
        private PropertyInit[] PropertyInitTable = new PropertyInit[]
        {
            new PropertyInit( RecvHexFieldTypeDef.Head, 0, Module.dm<string>(-601761314), 0, new ContentCntSetL3(), null, null, null, false, true),

            new PropertyInit( RecvHexFieldTypeDef.Nummber, 5, Module.dp<string>(334384935), 1, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.UInt } }, null, null, true, true),

            new PropertyInit( RecvHexFieldTypeDef.Msgid, 5, Module.dp<string>(-352196290), 1, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.ByteIndicator, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.Enum, RecvDataConvertTypeDef.ByteIndicator }
                , Indicate = Module.dn<string>(-1070527587) }, null, null, false, true),

            new PropertyInit( RecvHexFieldTypeDef.Msglen, 5, Module.dq<string>(-1385507876), 1, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.UInt } }, null, new ContentMsgLenL3(), true, true),

            new PropertyInit( RecvHexFieldTypeDef.CustomByte1, 5, Module.dm<string>(836155224), 1, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Int, RecvDataConvertTypeDef.UInt, RecvDataConvertTypeDef.BCD, RecvDataConvertTypeDef.Enum, RecvDataConvertTypeDef.ByteIndicator, RecvDataConvertTypeDef.BitIndicator } }, null, null, true, false),

            new PropertyInit( RecvHexFieldTypeDef.CustomByte2, 5, Module.dm<string>(1852558595), 2, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Int, RecvDataConvertTypeDef.UInt, RecvDataConvertTypeDef.BCD, RecvDataConvertTypeDef.Enum, RecvDataConvertTypeDef.ByteIndicator, RecvDataConvertTypeDef.BitIndicator } }, null, null, true, false),

            new PropertyInit( RecvHexFieldTypeDef.CustomByte3, 5, Module.dm<string>(-2129455722), 3, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Int, RecvDataConvertTypeDef.UInt, RecvDataConvertTypeDef.BCD, RecvDataConvertTypeDef.Enum, RecvDataConvertTypeDef.ByteIndicator, RecvDataConvertTypeDef.BitIndicator } }, null, null, true, false),

            new PropertyInit( RecvHexFieldTypeDef.CustomByte4, 5, Module.dm<string>(836155654), 4, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Int, RecvDataConvertTypeDef.UInt, RecvDataConvertTypeDef.Float, RecvDataConvertTypeDef.BCD, RecvDataConvertTypeDef.Enum, RecvDataConvertTypeDef.ByteIndicator, RecvDataConvertTypeDef.BitIndicator } }, null, null, true, false),

            new PropertyInit( RecvHexFieldTypeDef.CustomByte8, 5, Module.dn<string>(-1959249219), 8, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.UInt, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Int, RecvDataConvertTypeDef.UInt, RecvDataConvertTypeDef.Double, RecvDataConvertTypeDef.BCD, RecvDataConvertTypeDef.Enum, RecvDataConvertTypeDef.ByteIndicator, RecvDataConvertTypeDef.BitIndicator } }, null, null, true, false),

            new PropertyInit( RecvHexFieldTypeDef.CustomArray, 5, Module.dn<string>(1941142629), 4, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.None, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Fifo } }, null, null, true, false),

            new PropertyInit( RecvHexFieldTypeDef.CustomArrayAny, 5, Module.dq<string>(881155577), 0, new ContentCntSetL3(), new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.None, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.None, RecvDataConvertTypeDef.Fifo } }, null, null, true, true),

            new PropertyInit( RecvHexFieldTypeDef.Check, 10, Module.dm<string>(1783401399), 1, null, new RecvContentDataConvertL3() { SelectItem = RecvDataConvertTypeDef.ByteIndicator, OptSelectArray = new RecvDataConvertTypeDef[] { RecvDataConvertTypeDef.ByteIndicator }
                , Indicate = Module.dm<string>(1917614355)} , new ContentCheckL3(), null, true, true),

            new PropertyInit( RecvHexFieldTypeDef.Tail, 15, Module.dp<string>(-395791205), 0, new ContentCntSetL3(), null, null, null, false, true)
        };
        private RecvHexFieldTypeDef _HexType;
        public RecvHexFieldTypeDef HexType
        {
            get { return _HexType; }
            set
            {
                this.MutateVerbose(ref _HexType, value, RaisePropertyChanged());
                // Writes backing fields directly, so FieldName, FieldWeight, isReadOnly, IsOnlyOne
                // and CntSet raise no change notifications of their own.
                _FieldWeight = PropertyInitTable[(int)HexType].WeightInit;
                _FieldName = PropertyInitTable[(int)HexType].NameInit;
                _isReadOnly = PropertyInitTable[(int)HexType].ReadOnlyInit;
                _IsOnlyOne = PropertyInitTable[(int)HexType].OnlyOneInit;
                _CntSet = PropertyInitTable[(int)HexType].CntSetInit;
                // Goes through the property so HexData is resized at once. NeedBigEndian also runs
                // here, but it still sees the previous DataConvert.
                CntLimit = PropertyInitTable[(int)HexType].LimitInit;
                DataConvert = PropertyInitTable[(int)HexType].DataConvertInit;
                // Runs again now that DataConvert holds the new row's object, which corrects the
                // byte-order result computed inside the CntLimit setter.
                NeedBigEndian();
                // Later changes to the conversion type re-run NeedBigEndian, for example switching
                // a CustomByte4 field to Enum hides the byte-order choice.
                if (_DataConvert != null) _DataConvert.CtrlChangedEvent += NeedBigEndian;
                Check = PropertyInitTable[(int)HexType].CheckInit;
                MsgLen = PropertyInitTable[(int)HexType].MsgLenInit;
                if (_Check != null)
                {
                    // The checksum length overrides the table limit. The subscription below keeps
                    // CntLimit, and with it the HexData length, in step when the check settings
                    // change.
                    CntLimit = _Check.CheckByteCnt;
                    _Check.CheckCntChangedEvent += () => { CntLimit = _Check.CheckByteCnt; };
                }
            }
        }
        


        private string _FieldName;
        [JsonIgnore]
        public string FieldName
        {
            get { return _FieldName; }
        }

        private int _ID;
        [JsonIgnore]
        public int ID
        {
            // Plain field with no change notification, and excluded from JSON.
            get { return _ID; }
            set { _ID = value; }
        }

        private bool _IsOnlyOne;
        [JsonIgnore]
        public bool IsOnlyOne
        {
            get { return _IsOnlyOne; }
        }

        private int _FieldWeight;
        [JsonIgnore]
        public int FieldWeight
        {
            get { return _FieldWeight; }
        }

        private bool _isReadOnly;
        [JsonIgnore]
        public bool isReadOnly
        {
            get { return _isReadOnly; }
        }



        private ContentCntSetL3 _CntSet;
        [JsonIgnore]
        public ContentCntSetL3 CntSet
        {
            get { return _CntSet; }
        }

        private int _CntLimit;
        public int CntLimit
        {
            get { return _CntLimit; }
            set
            {
                // Notifies and re-evaluates byte order before HexData is resized.
                this.MutateVerbose(ref _CntLimit, value, RaisePropertyChanged());
                NeedBigEndian();
                byte[] fill;
                // Zero means no fixed length, so HexData keeps its current size.
                if (value == 0)
                {
                    return;
                }
                // Pads with zero bytes at the end, for example 2 bytes with a limit of 4 become 4
                // bytes with two trailing zeros.
                if (HexData.Length < value)//长度不足
                {
                    fill = new byte[value - HexData.Length];
                    HexData = HexData.Concat(fill).ToArray();
                }
                else if (HexData.Length > value)
                {
                    // Keeps the leading bytes. With a limit of 4, five bytes lose the last one.
                    HexData = HexData.Take(value).ToArray();
                }

                

            }
        }

        private RecvContentDataConvertL3 _DataConvert;
        public RecvContentDataConvertL3 DataConvert
        {
            get { return _DataConvert; }
            set { this.MutateVerbose(ref _DataConvert, value, RaisePropertyChanged()); }
        }

        private ContentCheckL3 _Check;//校验设置
        public ContentCheckL3 Check
        {
            get { return _Check; }
            set { this.MutateVerbose(ref _Check, value, RaisePropertyChanged());}
        }

        private ContentMsgLenL3 _MsgLen;//长度设置
        public ContentMsgLenL3 MsgLen
        {
            get { return _MsgLen; }
            set { this.MutateVerbose(ref _MsgLen, value, RaisePropertyChanged());}
        }

        private bool _HasBigEndian;
        [JsonIgnore]
        public bool HasBigEndian
        {
            get { return _HasBigEndian; }
            set
            {
                // HasBigEndian is computed by NeedBigEndian and not serialized.
                this.MutateVerbose(ref _HasBigEndian, value, RaisePropertyChanged());
                if (_HasBigEndian==false)
                {
                    // IsBigEndian is serialized, so this stops a stored true value from staying on
                    // once the choice no longer applies.
                    IsBigEndian=false;
                }
                
            }
        }

        private bool _IsBigEndian;
        public bool IsBigEndian
        {
            get { return _IsBigEndian; }
            set { this.MutateVerbose(ref _IsBigEndian, value, RaisePropertyChanged());}
        }

        /// <summary>
        /// Number, Msglen and Check offer byte order only when they span more than one byte. For
        /// example, Msglen with CntLimit 2 gives true, while 1 gives false and also clears
        /// IsBigEndian. Msgid never offers it. Any type without a case falls to the default and
        /// gets false.
        /// </summary>
        private void NeedBigEndian()
        {
            switch (HexType)
            {
                case RecvHexFieldTypeDef.Nummber:
                    HasBigEndian = CntLimit > 1;
                    break;
                case RecvHexFieldTypeDef.Msgid:
                    HasBigEndian = false;
                    break;
                case RecvHexFieldTypeDef.Msglen:
                    HasBigEndian = CntLimit > 1;
                    break;
                case RecvHexFieldTypeDef.Check:
                    HasBigEndian = CntLimit > 1;
                    break;
                case RecvHexFieldTypeDef.CustomByte2:
                case RecvHexFieldTypeDef.CustomByte3:
                case RecvHexFieldTypeDef.CustomByte4:
                case RecvHexFieldTypeDef.CustomByte8:
                    // CustomByte2/3/4/8 offer byte order unless the conversion is Enum or absent,
                    // so a CustomByte4 converted as UInt gets true.
                    HasBigEndian = this.DataConvert != null ? (DataConvert.SelectItem == RecvDataConvertTypeDef.Enum ? false : true) : false ;
                    break;
                default:
                    HasBigEndian = false;
                    break;
            }
        }


        private bool _PanelShow;
        public bool PanelShow
        {
            get { return _PanelShow; }
            set { this.MutateVerbose(ref _PanelShow, value, RaisePropertyChanged()); }
        }

        private double _Number;
        [JsonIgnore]
        public double Number
        {
            get { return _Number; }
            // Auto publishes every value. Delay publishes only once the time gathered by HexData
            // reaches RefreshInterval. Any other mode stores the value without notifying the
            // view.
            set
            {
                if (TextUtil.RefreshMode == RefreshSet.Auto)
                {
                    this.MutateVerbose(ref _Number, value, RaisePropertyChanged());
                }
                else if (TextUtil.RefreshMode == RefreshSet.Delay)
                {
                    if (this.numberElapsedMs >= TextUtil.RefreshInterval)
                    {
                        this.MutateVerboseHard(ref _Number, value, RaisePropertyChanged());
                        // Resets its own counter only; numberElapsedMs is refilled from elapsedMs on the
                        // next HexData write.
                        this.numberElapsedMs = 0.0;
                    }
                    else
                    {
                        // Stored without notifying, so the view keeps the older number until a
                        // later publish.
                        _Number = value;
                    }
                }
                else
                {
                    _Number = value;
                }
            }
        }

        /// <summary>
        /// Times the gap since the previous HexData write. It has not run before the first write,
        /// so that write adds 0 ms.
        /// </summary>
        private Stopwatch swRefresh = new Stopwatch();

        /// <summary>
        /// elapsedMs gathers milliseconds between HexData writes until a Delay refresh fires;
        /// numberElapsedMs is the copy that Number checks.
        /// </summary>
        private double elapsedMs = 0.0;
        private double numberElapsedMs = 0.0;

        private byte[] _HexData = new byte[0];
        public byte[] HexData
        {
            get { return _HexData; }
            set
            {
                // Applies the same length rule as CntLimit. With a limit of 2, {1,2,3} becomes
                // {1,2} and {7} becomes {7,0}. With a non-zero limit, a null value throws here.
                if (CntLimit != 0)
                {
                    if (value.Length > CntLimit)//长度太长
                    {
                        value = value.Take(CntLimit).ToArray();
                    }
                    else if (value.Length < CntLimit)//长度不足
                    {
                        byte[] fill = new byte[CntLimit - value.Length];
                        value = value.Concat(fill).ToArray();
                    }
                }

                // Stop, add, reset and restart measure the interval between consecutive writes in
                // whole milliseconds. With writes 40 ms apart and RefreshInterval 100, elapsedMs
                // reads 40, 80, then 120, and the third write publishes.
                swRefresh.Stop();
                elapsedMs += swRefresh.ElapsedMilliseconds;
                // Copied before the reset below, so a Number assignment following this write in
                // the same cycle sees the same total and can publish too.
                this.numberElapsedMs = this.elapsedMs;
                swRefresh.Reset();
                swRefresh.Start();

                if (TextUtil.RefreshMode == RefreshSet.Auto)
                {
                    this.MutateVerbose(ref _HexData, value, RaisePropertyChanged());
                }
                else if (TextUtil.RefreshMode == RefreshSet.Delay)
                {
                    if (this.elapsedMs >= TextUtil.RefreshInterval)
                    {
                        this.MutateVerboseHard(ref _HexData, value, RaisePropertyChanged());
                        // Only a published write restarts the accumulation, and silent writes keep
                        // adding to it.
                        this.elapsedMs = 0.0;
                    }
                    else
                    {
                        // Stored without notifying, so the view shows stale bytes until a later
                        // write crosses the interval.
                        _HexData = value;
                    }
                }
                else
                {
                    // Modes other than Auto and Delay never notify the view of new bytes.
                    _HexData = value;
                }
            }
        }




        /// <summary>
        /// One row of field defaults. Its reference-type members are assigned as references, so the
        /// HexType setter hands the row's own objects to the field rather than copies.
        /// </summary>
        public struct PropertyInit
        {
            public RecvHexFieldTypeDef HexFieldType;
            public int WeightInit;
            public string NameInit;

            public int LimitInit;//截取，填充的数量。0不限制
            public ContentCntSetL3 CntSetInit;
            public RecvContentDataConvertL3 DataConvertInit;
            public ContentCheckL3 CheckInit;
            public ContentMsgLenL3 MsgLenInit;
            public bool ReadOnlyInit;
            public bool OnlyOneInit;
            /// <summary>
            /// Copies each argument into the field of the same meaning. The parameter order matches
            /// the table columns, with check before length.
            /// </summary>
            public PropertyInit(RecvHexFieldTypeDef _HexFieldType, int _WeightInit, string _NameInit, int _LimitInit, ContentCntSetL3 _CntSetInit, RecvContentDataConvertL3 _DataConvertInit, ContentCheckL3 _CheckInit, ContentMsgLenL3 _MsgLenInit, bool _ReadOnlyInit, bool _OnlyOneInit)
            {
                HexFieldType = _HexFieldType;
                WeightInit = _WeightInit;
                NameInit = _NameInit;
                LimitInit = _LimitInit;
                CntSetInit = _CntSetInit;
                DataConvertInit = _DataConvertInit;
                CheckInit = _CheckInit;
                MsgLenInit = _MsgLenInit;
                ReadOnlyInit = _ReadOnlyInit;
                OnlyOneInit = _OnlyOneInit;
            }
        }
    }
}
