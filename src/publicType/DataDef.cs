/*
 * Defines notifying view-model types and plain data containers. RecvTxtFieldContentL2 holds one
 * received text field. Its StrData and Number setters decide whether to raise PropertyChanged from
 * TextUtil.RefreshMode and the time between StrData assignments. ViewModelBase stores subscribers
 * without a lock, and its RaisePropertyChanged callback is passed into MutateVerbose (notifies
 * only on change) or MutateVerboseHard (always notifies). ListviewMember and DataBufferDef use the
 * change-only path for every property, while the HttpSoft* classes are bare public fields with
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Threading;
using System.Windows.Media;
using System.Windows.Shapes;

namespace publicType
{
    /// <summary>
    /// With OptOut, Json.NET writes every public member not marked JsonIgnore, so FieldName,
    /// PreText, Convert, ShowCurve, Line and PanelShow are saved while ID, Number, StrData and the
    /// Expression property are skipped; private fields such as the stopwatch stay out unless
    /// attributed.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptOut)]
    public class RecvTxtFieldContentL2 : ViewModelBase
    {
        public String FieldName
        {
            get => _FieldName;
            set => this.MutateVerbose(ref _FieldName, value, RaisePropertyChanged());
        }
        String _FieldName = "[未命名]";

        public String PreText
        {
            get { return _PreText; }
            set { this.MutateVerbose(ref _PreText, value, RaisePropertyChanged()); }
        }
        String _PreText = "";

        [Newtonsoft.Json.JsonIgnore]
        public int ID { get => _ID; set => _ID = value; }

        int _ID;
        public bool Convert
        {
            get { return _Convert; }
            set { this.MutateVerbose(ref _Convert, value, RaisePropertyChanged()); }
        }
        bool _Convert = true;

        public bool ShowCurve
        {
            get { return _ShowCurve; }
            set { this.MutateVerbose(ref _ShowCurve, value, RaisePropertyChanged()); }
        }
        bool _ShowCurve;


        [Newtonsoft.Json.JsonIgnore]
        public String Expression
        {
            get { return _Expression; }
            // The rewrite runs in three ordered passes: every "@" gains a "]", then an escaped
            // "\@]" is restored to "\@", then "\@" becomes a bare "@". So "a@b" is stored as
            // "a@]b" and "\@b" as "@b". Reordering the passes changes the result. Assigning a
            // stored value back adds another "]" ("a@]b" becomes "a@]]b"), so saving and loading
            // go through the field under the same name.
            set { value = value.Replace("@", "@]"); value = value.Replace("\\@]", "\\@"); value = value.Replace("\\@", "@"); this.MutateVerbose(ref _Expression, value, RaisePropertyChanged()); }
        }
        public LineProperty Line
        {
            get { return _Line; }
            set { this.MutateVerbose(ref _Line, value, RaisePropertyChanged()); }
        }
        [Newtonsoft.Json.JsonProperty(nameof(Expression))]
        String _Expression = "";
        /// <summary>
        /// 是否打开时显示
        /// </summary>
        public bool PanelShow
        {
            get { return _PanelShow; }
            set { this.MutateVerbose(ref _PanelShow, value, RaisePropertyChanged()); }
        }
        bool _PanelShow = true;
        [Newtonsoft.Json.JsonIgnore]
        public double Number
        {
            get { return _Number; }
            set
            {
                // numberElapsedMs is copied from the StrData timer on each StrData assignment and is not
                // measured here. Number therefore publishes in step with StrData and needs StrData
                // to be set before it.
                if (TextUtil.RefreshMode == RefreshSet.Delay)
                {
                    // Once the threshold is reached, the Hard variant notifies even when the value
                    // is unchanged, so the view refreshes at least once per threshold window.
                    // Resetting numberElapsedMs to 0 allows at most one notification until StrData is
                    // assigned again.
                    if (numberElapsedMs >= TextUtil.RefreshInterval)
                    {
                        this.MutateVerboseHard(ref _Number, value, RaisePropertyChanged());
                        numberElapsedMs = 0;
                        return;
                    }
                    _Number = value;
                    return;
                }
                // Limit mode notifies only when the new value differs from the stored one.
                if (TextUtil.RefreshMode == RefreshSet.Limit)
                {
                    this.MutateVerbose(ref _Number, value, RaisePropertyChanged());
                    return;
                }
                // Any other mode stores silently, so bound views see no change.
                _Number = value;
            }
        }
        double _Number;

        /// <summary>
        /// The stopwatch measures the time between consecutive StrData assignments, whatever the
        /// refresh mode.
        /// </summary>
        System.Diagnostics.Stopwatch swRefresh = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Both counters start at the refresh interval read at construction, so the first
        /// Delay-mode StrData assignment publishes at once.
        /// </summary>
        double elapsedMs = TextUtil.RefreshInterval;
        double numberElapsedMs = TextUtil.RefreshInterval;
        [Newtonsoft.Json.JsonIgnore]
        public String StrData
        {
            get { return _StrData; }
            set
            {
                // Worked case with a 100 ms interval and updates every 40 ms: the first set adds 0
                // to 100 and publishes, resetting to 0; the next two reach 40 and 80 and only
                // store; the fourth reaches 120 and publishes. The sum is copied to
                // numberElapsedMs before any reset, so Number sees the same total.
                swRefresh.Stop();
                elapsedMs += swRefresh.ElapsedMilliseconds;
                numberElapsedMs = elapsedMs;
                swRefresh.Reset();
                swRefresh.Start();
                if (TextUtil.RefreshMode == RefreshSet.Delay)
                {
                    // Below the threshold the value is stored without notification and the
                    // accumulated time carries into the next assignment.
                    if (elapsedMs < TextUtil.RefreshInterval)
                    {
                        _StrData = value;
                        return;
                    }
                    // The Hard variant is used so the view refreshes even when the text repeats.
                    this.MutateVerboseHard(ref _StrData, value, RaisePropertyChanged());
                    elapsedMs = 0;
                    return;
                }
                if (TextUtil.RefreshMode == RefreshSet.Limit)
                {
                    // In Limit mode elapsedMs is never reset and keeps growing, so switching to
                    // Delay later publishes on the next assignment.
                    this.MutateVerbose(ref _StrData, value, RaisePropertyChanged());
                    return;
                }
                _StrData = value;
            }
        }
        String _StrData = "";

        LineProperty _Line;
    }
    /// <summary>
    /// RenteVia Http检查软件信息返回
    /// </summary>
    public class HttpSoftInfo
    {
        /// <summary>
        /// 返回代码
        /// </summary>
        public int code = 1;
        /// <summary>
        /// 返回信息
        /// </summary>
        public String msg = "";
        /// <summary>
        /// 返回时间
        /// </summary>
        public String time = "";
        public HttpSoftInfoData data = new HttpSoftInfoData();
    }
    /// <summary>
    /// Paging counters and result rows for an HttpSoftInfo reply; no logic, every field starts at 0
    /// or empty.
    /// </summary>
    public class HttpSoftInfoData
    {

        public int total = 0;
        public int per_page = 0;
        public int current_page = 0;
        public int last_page = 0;
        public List<HttpSoftInfoRows> rows = new List<HttpSoftInfoRows>();
    }
    /// <summary>
    /// One row of that reply; values are held exactly as assigned.
    /// </summary>
    public class HttpSoftInfoRows
    {
        public int id = 0;
        public String title = "";
        public String active = "";
        public String softversion = "";
        public String firmversion = "";
        public int adwidth = 0;
        public int adheight = 0;
        public String adimages = "";
        public String adlinks = "";
        public String notices = "";
        public String noticelinks = "";
    }
    /// <summary>
    /// 软件使用记录定义
    /// </summary>
    public class HttpSoftUseDef
    {
        /// <summary>
        /// Usage record with integer and string fields, all defaulting to 0 or empty; nothing here
        /// fills or checks them.
        /// </summary>
        public int createtime = 0;
        public int holdtim = 0;
        public int ut = 0;
        public String ip = "";
        public String title = "";
        public String actived = "";
        public String softversion = "";
        public String firmversion = "";
        public String osversion = "";
        public String eventtrackjson = "";
    }
    public static class NotifyPropertyChangedExtension
    {
        /// <summary>
        /// Equality uses EqualityComparer&lt;TField&gt;.Default, so strings compare by content,
        /// doubles by double.Equals and classes without an Equals override by reference.
        /// propertyName is filled by the compiler with the calling member, e.g. "FieldName" from
        /// that setter. A null raise still assigns but notifies nobody; the return value tells
        /// whether anything changed.
        /// </summary>
        public static bool MutateVerbose<TField>(this System.ComponentModel.INotifyPropertyChanged instance, ref TField field, TField newValue, Action<System.ComponentModel.PropertyChangedEventArgs> raise, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TField>.Default.Equals(field, newValue)) return false;
            field = newValue;
            raise?.Invoke(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            return true;
        }
        /// <summary>
        /// Unlike MutateVerbose there is no equality check and no return value: the field is always
        /// overwritten and the event always raised.
        /// </summary>
        public static void MutateVerboseHard<TField>(this System.ComponentModel.INotifyPropertyChanged instance, ref TField field, TField newValue, Action<System.ComponentModel.PropertyChangedEventArgs> raise, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            field = newValue;
            raise?.Invoke(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }
    public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Holds the combined delegate of all subscribers; null when there are none.
        /// </summary>
        private PropertyChangedEventHandler eventHandler;

        protected ViewModelBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Delegates are immutable, so each pass builds a new combined list from a snapshot and
            // publishes it only if the field still equals that snapshot; if another thread changed
            // it meanwhile, the loop retries with the newer list and no subscription is lost.
            add
            {
                PropertyChangedEventHandler prev;
                var current = this.eventHandler;
                do
                {
                    prev = current;
                    var handlers = (PropertyChangedEventHandler)Delegate.Combine(prev, value);
                    current = Interlocked.CompareExchange(ref this.eventHandler, handlers, prev);
                } while (current != prev);
            }
            // Same compare-exchange retry as add; removing a handler that is not subscribed leaves
            // the list unchanged.
            remove
            {
                PropertyChangedEventHandler prev;
                var current = this.eventHandler;
                do
                {
                    prev = current;
                    var handlers = (PropertyChangedEventHandler)Delegate.Remove(prev, value);
                    current = Interlocked.CompareExchange(ref this.eventHandler, handlers, prev);
                } while (current != prev);
            }
        }

        /// <summary>
        /// The returned lambda reads eventHandler when it runs, not when it is created, so it sees
        /// handlers added in between; with no subscribers it does nothing. Handlers run on the
        /// thread that assigns the property.
        /// </summary>
        protected Action<System.ComponentModel.PropertyChangedEventArgs> RaisePropertyChanged() =>
            args => this.eventHandler?.Invoke(this, args);

        public void Dispose()
        {
            OnDispose();
        }
        protected virtual void OnDispose() { throw new NotImplementedException(); }

    }

    /// <summary>
    /// 菜单数据类型
    /// </summary>
    public class ListviewMember : ViewModelBase
    {
        /// <summary>
        /// Every ListviewMember property goes through MutateVerbose, so reassigning an equal value
        /// raises nothing; for Ctx that equality is LineProperty's own, by reference unless that
        /// type overrides Equals.
        /// </summary>
        public LineProperty Ctx
        {
            get { return _Ctx; }
            set { this.MutateVerbose(ref _Ctx, value, RaisePropertyChanged()); }
        }
        LineProperty _Ctx;
        public string Name
        {
            get { return _Name; }
            set { this.MutateVerbose(ref _Name, value, RaisePropertyChanged()); }
        }
        string _Name;
        public bool Show
        {
            get { return _Show; }
            set { this.MutateVerbose(ref _Show, value, RaisePropertyChanged()); }
        }
        bool _Show;

        public int Type
        {
            get { return _Type; }
            set { this.MutateVerbose(ref _Type, value, RaisePropertyChanged()); }
        }
        int _Type;
        /// <summary>
        /// 系列颜色
        /// </summary>
        public System.Windows.Media.Color color
        {
            // Color is a struct, so the comparison uses its own Equals rather than reference
            // identity.
            get { return _color; }
            set { this.MutateVerbose(ref _color, value, RaisePropertyChanged()); }
        }
        System.Windows.Media.Color _color;

        
        public int AxisIndex
        {
            get { return _AxisIndex; }
            set { this.MutateVerbose(ref _AxisIndex, value, RaisePropertyChanged()); }
        }
        int _AxisIndex;

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, so assigning NaN twice notifies only once.
        /// </summary>
        public double Value {
            get { return _Value; }
            set { this.MutateVerbose(ref _Value, value, RaisePropertyChanged()); }
        }
        double _Value;
    }
    /// <summary>
    /// 缓存区数据定义
    /// </summary>
    public class DataBufferDef : ViewModelBase
    {
        /// <summary>
        /// BufferCnt starts at 0 and BufferName at null; both notify only when the value actually
        /// changes.
        /// </summary>
        public  Int32 BufferCnt
        {
            get { return _BufferCnt; }
            set { this.MutateVerbose(ref _BufferCnt, value, RaisePropertyChanged()); }
        }
        private Int32 _BufferCnt = 0;
        public String BufferName
        {
            get { return _BufferName; }
            set { this.MutateVerbose(ref _BufferName, value, RaisePropertyChanged()); }   
        }
        private String _BufferName;
    }
}
