/*
 * Describes one protocol field of a hex message together with its bytes. Assigning HexType pulls
 * that type's row from a per-instance defaults table, which sets name, weight, read-only and
 * single-use flags, byte limit and the optional create-control, check and length helper objects.
 * The handler also subscribes to the helpers' change events. CntLimit keeps HexData padded with
 * zeros or truncated to the limit. NeedBigEndian decides from the type, the create-control
 * selection and the byte count whether an endianness choice is offered, and the helper events feed
 * back into the byte limit, the endianness flag and change notifications.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
namespace publicType
{
    #region (iii).HexTool L2 数据定义
    /// <summary>
    /// With OptOut every public member is serialized unless marked [JsonIgnore]. The ignored ones
    /// here are those rebuilt from the HexType table.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptOut)]  //重要的事情说三遍： MemberSerialization.OptOut    MemberSerialization.OptOut    MemberSerialization.OptOut
    //控件的数据类型
    public class HexFieldContentL2 : ViewModelBase
    {

        /// <summary>
        /// 协议字段枚举表：进行一些需要初始化的设定属性
        /// </summary>
        public struct PropertyInit
        {
            /// <summary>
            /// One row of defaults per field type: weight, display name, byte count, flags, and
            /// which L3 helper objects exist. A null helper means that type has no such
            /// sub-setting.
            /// </summary>
            public HexFieldTypeDef HexFieldType;
            public Int32 WeightInit;
            public string NameInit;
            public Int32 LimitInit;
            public ContentCntSetL3 CntSetInit;
            public ContentCreateCtrlL3 CreateControlInit;
            public ContentCheckL3 CheckInit;
            public ContentMsgLenL3 MsgLenInit;
            public bool ReadOnlyInit;
            public bool OnlyOneInit;

            public PropertyInit(HexFieldTypeDef _HexFieldType, Int32 _WeightInit, string _NameInit, Int32 _LimitInit, ContentCntSetL3 _CntSetInit, ContentCreateCtrlL3 _CreateControlInit, ContentCheckL3 _CheckInit, ContentMsgLenL3 _MsgLenInit, bool _ReadOnlyInit, bool _OnlyOneInit)
            {
                this.HexFieldType = _HexFieldType;
                this.WeightInit = _WeightInit;
                this.NameInit = _NameInit;
                this.LimitInit = _LimitInit;
                this.CntSetInit = _CntSetInit;
                this.CreateControlInit = _CreateControlInit;
                this.CheckInit = _CheckInit;
                this.MsgLenInit = _MsgLenInit;
                this.ReadOnlyInit = _ReadOnlyInit;
                this.OnlyOneInit = _OnlyOneInit;
            }
        }

        /// <summary>
        /// Rows are read by position (int)HexType, so the row order must match the enum's numeric
        /// values. Because this is an instance field, each field content builds its own helper
        /// objects, and none are shared between contents.
        /// </summary>
        private readonly PropertyInit[] PropertyInitTable = {
         new PropertyInit(HexFieldTypeDef.CustomByte1       ,1, "1字节自定义内容"  ,1,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, false),
         new PropertyInit(HexFieldTypeDef.CustomByte2       ,2, "2字节自定义内容"  ,2,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, false),
         new PropertyInit(HexFieldTypeDef.CustomByte3       ,3, "3字节自定义内容"  ,3,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, false),
         new PropertyInit(HexFieldTypeDef.CustomByte4       ,4, "4字节自定义内容"  ,4,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, false),
         new PropertyInit(HexFieldTypeDef.CustomByte8       ,5, "8字节自定义内容"  ,8,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, false),
         new PropertyInit(HexFieldTypeDef.Msgid             ,6, "MsgID"           ,1,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, true),
         new PropertyInit(HexFieldTypeDef.Nummber           ,7, "数值型"          ,1,new ContentCntSetL3(), new ContentCreateCtrlL3()    , null                              , null                          ,false, false),
         new PropertyInit(HexFieldTypeDef.Msglen            ,8, "来自MSG长度自动计算",1,new ContentCntSetL3(), null                        , null                              , new ContentMsgLenL3()         ,true,  true),
         new PropertyInit(HexFieldTypeDef.Check             ,9, "来自MSG长度自动计算",1,new ContentCntSetL3(), new ContentCreateCtrlL3()   , new ContentCheckL3()              , null                   ,true,  true)
        };

        private HexFieldTypeDef _HexType;
        private string _FieldName;
        private int _ID;
        private bool _IsOnlyOne;
        private int _FieldWeight;
        private bool _isReadOnly;
        private ContentCntSetL3 _CntSet;
        private Int32 _CntLimit;
        private ContentCreateCtrlL3 _CreateControl;
        private ContentCheckL3 _Check;
        private ContentMsgLenL3 _MsgLen;
        private bool _HasBigEndian;
        private bool _IsBigEndian;
        /// <summary>
        /// Starts as an empty array rather than null, so the length checks in the CntLimit and
        /// HexData setters work before any data is assigned.
        /// </summary>
        private byte[] _HexData = new byte[0];

        /// <summary>
        /// Nothing is initialised here. A usable field needs HexType to be assigned, which fills in
        /// every derived setting.
        /// </summary>
        public HexFieldContentL2()
        {
        }

        /// <summary>
        /// 类型
        /// </summary>
        public HexFieldTypeDef HexType
        {
            get { return _HexType; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _HexType, value, RaisePropertyChanged());
                // Read-only properties get their values by writing backing fields directly, since
                // they have no setters.
                this._FieldWeight = this.PropertyInitTable[(int)HexType].WeightInit;
                this._FieldName = this.PropertyInitTable[(int)HexType].NameInit;
                // The helpers go through their setters so bindings see the new objects.
                // NeedBigEndian below reads CreateControl, so it must be set first.
                this.CreateControl = this.PropertyInitTable[(int)HexType].CreateControlInit;
                this.Check = this.PropertyInitTable[(int)HexType].CheckInit;
                this.MsgLen = this.PropertyInitTable[(int)HexType].MsgLenInit;
                this._isReadOnly = this.PropertyInitTable[(int)HexType].ReadOnlyInit;
                this._IsOnlyOne = this.PropertyInitTable[(int)HexType].OnlyOneInit;
                this._CntSet = this.PropertyInitTable[(int)HexType].CntSetInit;
                // Assigning through the setter resizes HexData. For example, switching to
                // CustomByte4 with 1 byte of data pads it to 4 bytes.
                this.CntLimit = this.PropertyInitTable[(int)HexType].LimitInit;

                NeedBigEndian();
                if (_CreateControl != null)
                {
                    _CreateControl.CtrlChangedEvent += CreateControl_CtrlChangedEvent;
                }
                if (_Check != null)
                {
                    // A check field's size comes from its check definition rather than the table's
                    // limit of 1, so the table value is overwritten.
                    this.CntLimit = this._Check.CheckByteCnt;
                    this._Check.CheckChangedEvent += this._Check_CheckChangedEvent;
                    this._Check.CheckCntChangedEvent += this._Check_CheckCntChangedEvent;
                }
                if (_MsgLen != null)
                {
                    this._MsgLen.RangChangedEvent += this._MsgLen_RangChangedEvent;
                }
            }

        }

        /// <summary>
        /// 字段名称
        /// </summary>
        [JsonIgnore]
        public string FieldName
        {
            get { return _FieldName; }
        }

        /// <summary>
        /// 控件位置ID
        /// </summary>
        [JsonIgnore]
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// 是否是只能有一个的
        /// </summary>
        [JsonIgnore]
        public bool IsOnlyOne
        {
            get { return _IsOnlyOne; }
        }

        /// <summary>
        /// 字段权重：权重大的在前面
        /// </summary>
        [JsonIgnore]
        public int FieldWeight
        {
            get { return _FieldWeight; }
        }

        /// <summary>
        /// 是否只读
        /// </summary>
        [JsonIgnore]
        public bool isReadOnly
        {
            get { return _isReadOnly; }
        }

        /// <summary>
        /// 数量设置
        /// </summary>
        [JsonIgnore]
        public ContentCntSetL3 CntSet
        {
            get { return _CntSet; }
        }

        /// <summary>
        /// 数量限制
        /// </summary>
        public Int32 CntLimit
        {
            get { return _CntLimit; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _CntLimit, value, RaisePropertyChanged());
                // A limit of 0 leaves HexData untouched. Otherwise, with a limit of 4, data of 6
                // bytes keeps its first 4, and data of 2 bytes gets 2 zero bytes appended.
                if (value != 0)
                {
                    if (this.HexData.Length > value)
                    {
                        this.HexData = HexData.Take(value).ToArray();
                    }
                    else if (this.HexData.Length < value)
                    {
                        byte[] t = new byte[value - this.HexData.Length];
                        this.HexData = HexData.Concat(t).ToArray();
                    }
                }
                // Endianness availability for Nummber, Msglen and Check depends on the byte count,
                // so it is re-evaluated after every limit change.
                NeedBigEndian();
            }
        }



        /// <summary>
        /// 用户布局
        /// </summary>
        public ContentCreateCtrlL3 CreateControl
        {
            get { return _CreateControl; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _CreateControl, value, RaisePropertyChanged());
            }
        }

        /// <summary>
        /// Raised when the user layout changes. The selection may have switched, which affects
        /// HasBigEndian, so that is recomputed before bindings on CreateControl are refreshed.
        /// </summary>
        private void CreateControl_CtrlChangedEvent()
        {
            NeedBigEndian();
            // Passes the same instance back under the CreateControl name, so listeners bound to
            // CreateControl are told it changed even though the reference did not.
            NotifyPropertyChangedExtension.MutateVerboseHard(this, ref _CreateControl, _CreateControl, RaisePropertyChanged(), nameof(CreateControl));
        }

        /// <summary>
        /// 校验定义
        /// </summary>
        public ContentCheckL3 Check
        {
            get { return _Check; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _Check, value, RaisePropertyChanged());
            }
        }

        private void _Check_CheckCntChangedEvent()
        {
            // Keeps the field size tied to the check's byte count. Through the CntLimit setter
            // this also resizes HexData and re-evaluates endianness.
            this.CntLimit = this._Check.CheckByteCnt;
        }

        private void _Check_CheckChangedEvent()
        {
            // Passes the unchanged Check instance back under its property name, so bindings on
            // Check refresh after its contents change.
            NotifyPropertyChangedExtension.MutateVerboseHard(this, ref _Check, _Check, RaisePropertyChanged(), nameof(Check));
        }

        /// <summary>
        /// 长度定义
        /// </summary>
        public ContentMsgLenL3 MsgLen
        {
            get { return _MsgLen; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _MsgLen, value, RaisePropertyChanged());
            }
        }

        private void _MsgLen_RangChangedEvent()
        {
            // Passes the unchanged MsgLen instance back under its property name, so bindings on
            // MsgLen refresh after its range changes.
            NotifyPropertyChangedExtension.MutateVerboseHard(this, ref _MsgLen, _MsgLen, RaisePropertyChanged(), nameof(MsgLen));
        }

        /// <summary>
        /// 支持大小端的使能
        /// </summary>
        [JsonIgnore]
        public bool HasBigEndian
        {
            get { return _HasBigEndian; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _HasBigEndian, value, RaisePropertyChanged());
                // Turning support off also clears IsBigEndian, so a big-endian setting cannot
                // remain on a field that no longer offers the choice.
                if (this._HasBigEndian == false)
                {
                    IsBigEndian = false;
                }
            }
        }

        /// <summary>
        /// 大小端使能
        /// </summary>
        public bool IsBigEndian
        {
            get { return _IsBigEndian; }
            set
            {
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _IsBigEndian, value, RaisePropertyChanged());
            }
        }
        public byte[] HexData
        {
            get { return _HexData; }
            set
            {
                // Every assignment is forced to exactly CntLimit bytes. For example, with a limit
                // of 4, {0x12} is stored as {0x12,0,0,0}. With a limit of 0 the value is stored as
                // given.
                if (CntLimit != 0)
                {
                    //调整值的长度
                    if (value.Length < CntLimit)
                    {
                        byte[] t = new byte[CntLimit - value.Length];
                        value = value.Concat(t).ToArray();
                    }
                    else if (value.Length > CntLimit)
                    {
                        value = value.Take(CntLimit).ToArray();
                    }
                }
                NotifyPropertyChangedExtension.MutateVerbose(this, ref _HexData, value, RaisePropertyChanged());
            }
        }

        /// <summary>
        /// Sets HasBigEndian from the current type, and through its setter clears IsBigEndian
        /// whenever the choice is withdrawn.
        /// </summary>
        private void NeedBigEndian()
        {
            switch (HexType)
            {
                case HexFieldTypeDef.CustomByte1:
                    HasBigEndian = false;
                    break;
                case HexFieldTypeDef.CustomByte2:
                case HexFieldTypeDef.CustomByte3:
                case HexFieldTypeDef.CustomByte4:
                case HexFieldTypeDef.CustomByte8:
                    // Multi-byte custom fields offer endianness only when the user layout's
                    // SelectItem is nonzero. With no layout, or with selection 0, they stay
                    // without it.
                    if (CreateControl != null && CreateControl.SelectItem != 0)
                    {
                        HasBigEndian = true;
                    }
                    else
                    {
                        HasBigEndian = false;
                    }
                    break;
                case HexFieldTypeDef.Msgid:
                    HasBigEndian = false;
                    break;
                // These types offer endianness only when they span more than one byte. A check
                // with CheckByteCnt 2 gets the option, while one with 1 byte does not.
                case HexFieldTypeDef.Nummber:
                case HexFieldTypeDef.Msglen:
                case HexFieldTypeDef.Check:
                    if (CntLimit > 1)
                    {
                        HasBigEndian = true;
                    }
                    else
                    {
                        HasBigEndian = false;
                    }
                    break;
                // Types not listed, including single-byte custom and MsgID fields, never offer an
                // endianness choice.
                default:
                    HasBigEndian = false;
                    break;
            }
        }

    }
    #endregion
}
