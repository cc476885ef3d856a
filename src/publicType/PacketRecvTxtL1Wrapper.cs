/*
 * Collects incoming text chunks in a buffer and cuts complete frames out of it according to the
 * configured head, tail and parse mode. Each frame's field values are written back into the bound
 * packet object. DataIn does the cutting and parsing under a lock on the timer, then arms that
 * timer to fire one second later. If no more data arrives, TimOutCallback handles the
 * head-without-tail case by matching whatever is buffered, then empties the buffer. Both paths use
 * CalcNumber to turn field text into a number and CheckCurveRefresh to push those numbers to the
 * first curve.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace publicType
{
    public class PacketRecvTxtL1Wrapper : ViewModelBase
    {
        public PacketRecvTxtL1 packetRecv { get; set; }  //串口接收类

        /// <summary>
        /// Text left in the buffer after frame extraction is discarded once it grows beyond this
        /// many characters.
        /// </summary>
        private const int TXT_MAX_LEN = 16384;

        /// <summary>
        /// Besides the timeout, this object is the lock shared by DataIn and TimOutCallback, so a
        /// timeout can never run in the middle of DataIn.
        /// </summary>
        private Timer TimOut;
        /// <summary>
        /// An empty string means "not configured"; every later branch compares Head, Tail and Split
        /// against "".
        /// </summary>
        private string Head = "";
        private string Tail = "";
        private string Split = "";
        /// <summary>
        /// Holds unconsumed text across DataIn calls; consumed text is removed from its front as
        /// frames are cut.
        /// </summary>
        private System.Text.StringBuilder StringBuf = new System.Text.StringBuilder();
        /// <summary>
        /// Filled with frames cut during one DataIn call and drained before that call returns.
        /// </summary>
        private Queue<string> StringFrames = new Queue<string>();
        public PacketRecvTxtL1Wrapper(PacketRecvTxtL1 packet)
        {
            packetRecv = packet;

            if (string.IsNullOrEmpty(packet.Head) == false)
            {
                Head = TextUtil.EscapeSpecialChars(packet.Head);
            }

            if (string.IsNullOrEmpty(packet.Tail) == false)
            {
                Tail = TextUtil.EscapeSpecialChars(packet.Tail);
            }

            if (string.IsNullOrEmpty(packet.Split) == false)
            {
                Split = TextUtil.EscapeSpecialChars(packet.Split);
            }

            // The timer starts disabled (due time -1); the Change call also sets the period to 0,
            // so it fires once only after each later Change(1000, 0).
            TimOut = new Timer(new TimerCallback(TimOutCallback), null, -1, 100);
            TimOut.Change(-1, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimOutCallback(object state)
        {
            lock (TimOut)
            {
                //有首无尾的匹配模式
                if (Head != "" && Tail == "" && packetRecv.ParseMode != ParseTxtModeType.ModeSplit && StringBuf.Length > 0)
                {
                    List<string> MatchDatas = new List<string>();

                    bool pass = true;
                    // Every field must match the buffered text; one miss discards all matches, so
                    // fields are never updated partially.
                    foreach (var item in packetRecv.TxtFieldContent)
                    {
                        var match = Regex.Match(StringBuf.ToString(), Regex.Escape(item.PreText) + Module.dn<string>(-1464983902));

                        if (match.Success == false)
                        {
                            pass = false;
                            break;
                        }

                        MatchDatas.Add(match.Groups[1].Value);
                    }

                    if (pass)
                    {
                        int i = 0;

                        foreach (var item in packetRecv.TxtFieldContent)
                        {
                            // MatchDatas holds one entry per field in the same order, so the
                            // running index pairs each field with its own match.
                            item.StrData = MatchDatas[i++];

                            CalcNumber(item);
                        }

                        packetRecv.Shine = true;
                    }

                    CheckCurveRefresh();
                }

                // Runs whether or not matching succeeded, so a partial frame left after one second
                // of silence is dropped.
                TimOut.Change(-1, 0);
                StringBuf.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DataIn(string str)
        {
            lock (TimOut)
            {
                StringBuf.Append(str);

                bool splitMode = packetRecv.ParseMode == ParseTxtModeType.ModeSplit;
                bool findLineEnd = false;
                bool findTail = false;

                //下面开始试验找首个数据结束帧

                if (Head != "" && (Tail != "" || splitMode))	//收头算尾
                {
                    while (true)
                    {
                        // Text before the first head is removed below, so the buffer always starts
                        // at a head while this loop runs.
                        int headIndex = TextSearchExtensions.FindSubstring(StringBuf, Head, 0);

                        if (headIndex == -1)
                            break;

                        StringBuf = StringBuf.Remove(0, headIndex);

                        string tail = splitMode ? Module.dn<string>(-1840647032) : Tail;
                        // The end search starts after the head, so text inside the head itself is
                        // never taken as its end.
                        int tailIndex = TextSearchExtensions.FindSubstring(StringBuf, tail, Head.Length);

                        if (tailIndex == -1)
                        {
                            // In split mode, a frame with no end marker yet falls through to the
                            // line-end search below.
                            findLineEnd = splitMode;
                            break;
                        }

                        string buf = StringBuf.ToString();
                        // Searching back from the end picks the head nearest to it; for head,
                        // head, end, the frame starts at the second head and the text from the
                        // first head is dropped. The frame keeps the head but not the end marker.
                        headIndex = buf.LastIndexOf(Head, tailIndex - 1);

                        StringFrames.Enqueue(buf.Substring(headIndex, tailIndex - headIndex)); //提取一枚并出队到StringBuf
                        StringBuf = StringBuf.Remove(0, tailIndex + tail.Length);
                    }
                }
                else if (Head != "")
                {
                    // A head alone cannot mark the end of a frame, so a frame here ends at the
                    // line-end marker.
                    findLineEnd = true;
                }
                else if (Tail != "" || splitMode)
                {
                    findTail = true;
                }

                if (findLineEnd)
                {
                    string end = Module.dp<string>(378602911);
                    int endIndex = TextSearchExtensions.FindSubstring(StringBuf, end, 0);

                    if (endIndex != -1)
                    {
                        StringFrames.Enqueue(StringBuf.ToString().Substring(0, endIndex));
                        StringBuf = StringBuf.Remove(0, endIndex + end.Length);

                        // Enables the end-marker loop, which still runs only in split mode or when
                        // Tail is set.
                        findTail = true;
                    }
                }

                // Split mode tries three possible line ends in turn and takes the first one found;
                // match mode cuts at Tail. Each found end cuts off one frame.
                while (findTail && (splitMode || Tail != ""))
                {
                    string tail = splitMode ? Module.dp<string>(1354136751) : Tail;
                    // Searched from position 0, so in these modes no head is needed before a
                    // frame.
                    int tailIndex = TextSearchExtensions.FindSubstring(StringBuf, tail, 0);

                    if (tailIndex == -1 && splitMode)
                    {
                        tail = Module.dl<string>(752142192);
                        tailIndex = TextSearchExtensions.FindSubstring(StringBuf, tail, 0);
                    }

                    if (tailIndex == -1 && splitMode)
                    {
                        tail = Module.dp<string>(378602911);
                        tailIndex = TextSearchExtensions.FindSubstring(StringBuf, tail, 0);
                    }

                    if (tailIndex == -1)
                        break;

                    StringFrames.Enqueue(StringBuf.ToString().Substring(0, tailIndex));
                    StringBuf = StringBuf.Remove(0, tailIndex + tail.Length);
                }

                while (StringFrames.Count > 0)  //当有多个数据一起到来时，可以循环提取至包含最后一个完整帧
                {
                    string frame = StringFrames.Dequeue();

                    if (splitMode)
                    {
                        //计算寻找有几段需要的数据
                        var datas = frame.Split(new string[] { Split }, System.StringSplitOptions.None);

                        // The piece count must equal the field count exactly; with three fields, a
                        // frame that splits into four pieces is skipped.
                        if (datas.Length != packetRecv.TxtFieldContent.Count)
                            continue;

                        List<string> values = new List<string>();
                        bool pass = true;

                        for (int index = 0; index < packetRecv.TxtFieldContent.Count; index++)
                        {
                            var item = packetRecv.TxtFieldContent[index];
                            string data = datas[index];

                            // Converted fields must match the pattern and take its first group;
                            // other fields keep the trimmed piece as it is.
                            if (item.Convert)
                            {
                                var m = Regex.Match(data, Module.dp<string>(848669041));

                                if (m.Success == false)
                                {
                                    pass = false;
                                    break;
                                }

                                values.Add(m.Groups[1].Value);
                            }
                            else
                            {
                                values.Add(data.Trim());
                            }
                        }

                        // Skipping with continue also bypasses CheckCurveRefresh for this frame,
                        // so only accepted frames refresh the curve.
                        if (!pass)
                            continue;

                        int i = 0;

                        foreach (var item in packetRecv.TxtFieldContent)
                        {
                            item.StrData = values[i++];

                            //计算数值
                            CalcNumber(item);
                        }

                        packetRecv.Shine = true;
                    }
                    else if (packetRecv.ParseMode == ParseTxtModeType.ModeMatch) //匹配模式
                    {
                        List<string> values = new List<string>();
                        bool pass = true;

                        //字段匹配
                        foreach (var item in packetRecv.TxtFieldContent)
                        {
                            // The field's PreText is escaped, so it is matched as literal text,
                            // and the first capture group after it becomes the field value.
                            var m = Regex.Match(frame, Regex.Escape(item.PreText) + Module.dm<string>(-1752006720));

                            if (m.Success == false)
                            {
                                pass = false;
                                break;
                            }

                            values.Add(m.Groups[1].Value);
                        }

                        if (!pass)
                            continue;

                        int c = 0;

                        foreach (var item in packetRecv.TxtFieldContent)
                        {
                            item.StrData = values[c++];

                            CalcNumber(item);
                        }

                        packetRecv.Shine = true;
                    }

                    // In parse modes other than split and match, frames are dequeued without
                    // updating fields, but this refresh still runs for each one.
                    CheckCurveRefresh();
                }

                //缓存数据大于16K，不含有头尾帧，匹配不上，可能是乱码，直接清空
                if (StringBuf.Length > TXT_MAX_LEN)
                {
                    StringBuf.Clear();
                }

                // Each call pushes the timeout one second later, so TimOutCallback runs only after
                // a full second without input.
                TimOut.Change(1000, 0); //注意更新时间
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalcNumber(RecvTxtFieldContentL2 field)
        {
            // Fields that are not converted keep their previous Number.
            if (field.Convert == false)
                return;

            string str = field.StrData;

            double num = 0;
            bool parsed = true;
            try
            {
                // A parse failure leaves the number at 0 and skips the expression step.
                num = System.Convert.ToDouble(str);
            }
            catch
            {
                num = 0;
                parsed = false;
            }

            if (parsed)
            {
                string exp = field.Expression;

                // The expression is evaluated only when text is left after removing every match of
                // the pattern.
                if (Regex.Replace(exp, Module.dp<string>(-2133852288), "") != "")
                {
                    try
                    {
                        var ep = new NCalc.Expression(exp, NCalc.EvaluateOptions.IgnoreCase);
                        // The parsed number is passed to the expression as its named parameter.
                        ep.Parameters[Module.dn<string>(-1719905331)] = num;

                        if (!ep.HasErrors())
                        {
                            object val = ep.Evaluate();

                            // A non-numeric result keeps the parsed number; an infinite or NaN
                            // result becomes 0.
                            if (TextUtil.IsNumericType(val))
                            {
                                double res = System.Convert.ToDouble(val);

                                if (double.IsInfinity(res) || double.IsNaN(res))
                                {
                                    res = 0;
                                }

                                num = res;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Always assigned for converted fields, so unparsable text yields 0 rather than a
            // stale value.
            field.Number = num;
        }

        private void CheckCurveRefresh()
        {
            if (packetRecv.UcCurveList.Count == 0)
                return;

            if (packetRecv.OpenCurve == false)
            {
                return;
            }

            // Collects, in field order, the numbers of fields that are both converted and marked
            // to show on the curve.
            var CurveData = new List<double>();

            foreach (var item in packetRecv.TxtFieldContent)
            {
                if (item.Convert)
                {
                    if (item.ShowCurve)
                    {
                        CurveData.Add(item.Number);
                    }
                }
            }

            if (packetRecv.UcCurveList.Count == 0)
                return;

            // Only the first curve in the list is refreshed, and only when at least one number was
            // collected.
            for (int i = 0; i < packetRecv.UcCurveList.Count; i++)
            {
                if (CurveData.Count != 0 && i == 0)
                {
                    packetRecv.UcCurveList[i].RefreshCurve(CurveData);
                }
            }
        }
    }
}
