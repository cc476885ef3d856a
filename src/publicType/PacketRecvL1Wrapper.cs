using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace publicType
{
    public class PacketRecvL1Wrapper : ViewModelBase
    {
        public PacketRecvL1 packetRecv { get; set; }  //串口接收类

        private const int HEX_MAX_LEN = 16384;

        private Timer TimOut;
        private RecvHexFieldContentL2[] Fields;
        private byte[][] Pattern;   //Head, Msgid, Tail 的字节
        private int[] Size;         //各字段固定字节数
        private int[] Off;          //当前帧内各字段的位置
        private int[] Len;          //当前帧内各字段的长度
        private int LenIdx = -1;
        private int AnyIdx = -1;
        private int NumIdx = -1;
        private uint LastNum;
        private byte[] LastNumBytes;
        private List<byte> ByteBuf = new List<byte>();

        public PacketRecvL1Wrapper(PacketRecvL1 packet)
        {
            packetRecv = packet;

            // The layout is copied here, so the bytes the parser writes into the fields later
            // cannot change the Head, Msgid or Tail it looks for.
            Fields = packet.hexFieldContent.ToArray();
            Pattern = new byte[Fields.Length][];
            Size = new int[Fields.Length];
            Off = new int[Fields.Length];
            Len = new int[Fields.Length];

            for (int i = 0; i < Fields.Length; i++)
            {
                var item = Fields[i];

                Pattern[i] = (item.HexData ?? new byte[0]).ToArray();
                // Fields without a byte limit (Head, Tail) are as long as their bytes.
                Size[i] = item.CntLimit != 0 ? item.CntLimit : Pattern[i].Length;

                if (item.HexType == RecvHexFieldTypeDef.Msglen)
                    LenIdx = i;
                else if (item.HexType == RecvHexFieldTypeDef.Nummber)
                    NumIdx = i;
                else if (item.HexType == RecvHexFieldTypeDef.CustomArrayAny)
                {
                    AnyIdx = i;
                    Size[i] = 0;    //长度由Msglen决定
                }
            }

            // Built disarmed, so the callback cannot run before TimOut is set; DataIn arms it as a
            // one-shot.
            TimOut = new Timer(new TimerCallback(TimOutCallback), null, -1, 100);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TimOutCallback(object state)
        {
            // A partial frame left after one second of silence is dropped, so it cannot join
            // later input.
            lock (TimOut)
            {
                TimOut.Change(-1, 0);
                ByteBuf.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DataIn(byte[] data)
        {
            lock (TimOut)
            {
                ByteBuf.AddRange(data);

                while (true)
                {
                    int headIndex = FindHead();

                    if (headIndex == -1)
                        break;

                    // Anything before the first Head can never belong to a frame.
                    ByteBuf.RemoveRange(0, headIndex);

                    byte[] buf = ByteBuf.ToArray();
                    int frameLen = FrameLen(buf);

                    if (frameLen == 0)  //帧未收全，等待
                        break;

                    if (frameLen < 0)
                    {
                        // No valid frame starts at this Head: skip one byte and look for the next.
                        ByteBuf.RemoveRange(0, 1);
                        continue;
                    }

                    ByteBuf.RemoveRange(0, frameLen);
                    TakeFrame(buf);
                }

                //缓存数据大于16K，匹配不上，可能是乱码，直接清空
                if (ByteBuf.Count > HEX_MAX_LEN)
                {
                    ByteBuf.Clear();
                }

                TimOut.Change(1000, 0); //注意更新时间
            }
        }

        private int FindHead()
        {
            byte[] head = Pattern[0];

            for (int i = 0; i + head.Length <= ByteBuf.Count; i++)
            {
                int j = 0;

                while (j < head.Length && ByteBuf[i + j] == head[j])
                    j++;

                if (j == head.Length)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Length of the frame at the start of buf: 0 while more bytes are needed, -1 if none can
        /// start here. Fills Off and Len for that frame.
        /// </summary>
        private int FrameLen(byte[] buf)
        {
            int anyLen = 0;

            if (LenIdx != -1)
            {
                // The length field is found by the fixed sizes before it, so a CustomArrayAny
                // placed before it cannot be located.
                if (AnyIdx != -1 && AnyIdx < LenIdx)
                    return -1;

                int at = 0;

                for (int i = 0; i < LenIdx; i++)
                    at += Size[i];

                if (buf.Length < at + Size[LenIdx])
                    return 0;

                var item = Fields[LenIdx];
                long msg_len = (long)ReadUInt(ToLittle(buf.Skip(at).Take(Size[LenIdx]).ToArray(), item.HasBigEndian && item.IsBigEndian));

                // Same range as the send side: inclusive, indexes past the end skipped. What the
                // fixed fields leave is the CustomArrayAny's length.
                for (int o = item.MsgLen.RangStart; o <= item.MsgLen.RangEnd && o < Fields.Length; o++)
                {
                    if (o != AnyIdx)
                        msg_len -= Size[o];
                }

                if (AnyIdx == -1 ? msg_len != 0 : (msg_len < 0 || msg_len > HEX_MAX_LEN))
                    return -1;

                anyLen = (int)msg_len;
            }

            int total = 0;

            for (int i = 0; i < Fields.Length; i++)
            {
                Off[i] = total;
                Len[i] = i == AnyIdx ? anyLen : Size[i];
                total += Len[i];
            }

            if (total == 0 || buf.Length < total)
                return 0;

            for (int i = 0; i < Fields.Length; i++)
            {
                var item = Fields[i];
                byte[] got = buf.Skip(Off[i]).Take(Len[i]).ToArray();

                if ((item.HexType == RecvHexFieldTypeDef.Msgid || item.HexType == RecvHexFieldTypeDef.Tail) && TextUtil.BytesEqual(got, Pattern[i]) == false)
                    return -1;

                if (item.HexType == RecvHexFieldTypeDef.Check && TextUtil.BytesEqual(got, CheckBytes(buf, i)) == false)
                    return -1;
            }

            return total;
        }

        /// <summary>
        /// The checksum bytes the send side would write for field i of this frame.
        /// </summary>
        private byte[] CheckBytes(byte[] buf, int i)
        {
            var item = Fields[i];
            byte[] checkedData = new byte[] { };

            for (int o = item.Check.RangStart; o <= item.Check.RangEnd; o++)
            {
                if (o < Fields.Length)
                {
                    checkedData = checkedData.Concat(buf.Skip(Off[o]).Take(Len[o])).ToArray();
                }
            }

            uint checksum = System.Convert.ToUInt32(CrcCalculator.ComputeChecksum(checkedData, item.Check));
            byte[] checkBytes = new byte[Len[i]];

            for (int o = 0; o < checkBytes.Length; o++)
            {
                checkBytes[o] = (byte)(checksum >> (8 * o));
            }

            return item.HasBigEndian && item.IsBigEndian ? checkBytes.Reverse().ToArray() : checkBytes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TakeFrame(byte[] buf)
        {
            for (int i = 0; i < Fields.Length; i++)
            {
                var item = Fields[i];
                byte[] got = buf.Skip(Off[i]).Take(Len[i]).ToArray();

                item.HexData = got;
                CalcNumber(item, got);
            }

            packetRecv.Shine = true;

            // The counter of a frame must be the previous one plus one, wrapping at the field's
            // width as the send side does.
            if (NumIdx != -1)
            {
                var item = Fields[NumIdx];
                byte[] now = buf.Skip(Off[NumIdx]).Take(Len[NumIdx]).ToArray();
                uint num = (uint)ReadUInt(ToLittle(now, item.HasBigEndian && item.IsBigEndian));
                uint next = LastNum + 1;

                if (now.Length < 4)
                    next &= (1u << (8 * now.Length)) - 1;

                if (LastNumBytes != null && num != next)
                    packetRecv.LostMsgShow(LastNum, num, LastNumBytes, now);
                else
                    packetRecv.LostNumUpdate(num, now);

                LastNum = num;
                LastNumBytes = now;
            }

            CheckCurveRefresh();
        }

        private static byte[] ToLittle(byte[] data, bool big)
        {
            return big ? data.Reverse().ToArray() : data;
        }

        private static ulong ReadUInt(byte[] le)
        {
            ulong u = 0;

            for (int i = le.Length - 1; i >= 0; i--)
                u = (u << 8) | le[i];

            return u;
        }

        private static bool IsNumberType(RecvDataConvertTypeDef type)
        {
            return type == RecvDataConvertTypeDef.Int || type == RecvDataConvertTypeDef.UInt || type == RecvDataConvertTypeDef.Float
                || type == RecvDataConvertTypeDef.Double || type == RecvDataConvertTypeDef.BCD;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalcNumber(RecvHexFieldContentL2 field, byte[] data)
        {
            if (field.DataConvert == null || IsNumberType(field.DataConvert.SelectItem) == false)
                return;

            // Decoded as the display converters do: little-endian unless big-endian is chosen.
            var type = field.DataConvert.SelectItem;
            byte[] le = ToLittle(data, field.HasBigEndian && field.IsBigEndian);
            int n = le.Length;
            double num = 0;

            if (type == RecvDataConvertTypeDef.Int || type == RecvDataConvertTypeDef.UInt)
            {
                if (n == 0 || (n > 4 && n != 8))
                    return;

                ulong u = ReadUInt(le);

                // Signed values copy the top bit of the highest byte, e.g. 00 00 80 is -8388608.
                if (type == RecvDataConvertTypeDef.Int && n < 8 && (le[n - 1] & 0x80) != 0)
                    u |= ulong.MaxValue << (8 * n);

                num = type == RecvDataConvertTypeDef.Int ? (double)(long)u : u;
            }
            else if (type == RecvDataConvertTypeDef.Float)
            {
                if (n < 4)
                    return;

                num = System.BitConverter.ToSingle(le, 0);
            }
            else if (type == RecvDataConvertTypeDef.Double)
            {
                if (n < 8)
                    return;

                num = System.BitConverter.ToDouble(le, 0);
            }
            else
            {
                // BCD: two digits a byte, high byte first; nibbles above 9 read as 9.
                for (int i = n - 1; i >= 0; i--)
                    num = num * 100 + System.Math.Min(le[i] >> 4, 9) * 10 + System.Math.Min(le[i] & 0x0F, 9);
            }

            field.Number = CalcExpression(field.DataConvert.Expression, num);
        }

        /// <summary>
        /// Evaluates exp with x = num, as the text parser does; an empty or failing expression
        /// keeps num, and Infinity or NaN give 0.
        /// </summary>
        private static double CalcExpression(string exp, double num)
        {
            if (string.IsNullOrWhiteSpace(exp))
                return num;

            try
            {
                var ep = new NCalc.Expression(exp, NCalc.EvaluateOptions.IgnoreCase);
                ep.Parameters["x"] = num;

                if (!ep.HasErrors())
                {
                    object val = ep.Evaluate();

                    if (TextUtil.IsNumericType(val))
                    {
                        double res = System.Convert.ToDouble(val);

                        num = double.IsInfinity(res) || double.IsNaN(res) ? 0 : res;
                    }
                }
            }
            catch
            {
            }

            return num;
        }

        private void CheckCurveRefresh()
        {
            if (packetRecv.UcCurveList.Count == 0)
                return;

            if (packetRecv.OpenCurve == false)
            {
                return;
            }

            var CurveData = new List<double>();

            foreach (var item in Fields)
            {
                // Only numeric fields marked for display share the first curve tab, in field order.
                if (item.DataConvert != null && item.DataConvert.ShowCurve && IsNumberType(item.DataConvert.SelectItem))
                {
                    CurveData.Add(item.Number);
                }
            }

            int uc = 0;

            if (CurveData.Count != 0)
            {
                packetRecv.UcCurveList[uc++].RefreshCurve(CurveData);
            }

            // Each Fifo field has a tab of its own after the shared one, in the order OpenCurve
            // made them. Its bytes are split evenly, one sample for each FifoList variable.
            foreach (var item in Fields)
            {
                var dc = item.DataConvert;

                if (dc == null || dc.ShowCurve == false || dc.SelectItem != RecvDataConvertTypeDef.Fifo || dc.FifoList == null || dc.FifoList.Count == 0)
                    continue;

                if (uc >= packetRecv.UcCurveList.Count)
                    return;

                int part = item.HexData.Length / dc.FifoList.Count;
                var FifoData = new List<List<double>>();

                for (int k = 0; k < dc.FifoList.Count; k++)
                {
                    var fifo = dc.FifoList[k];
                    byte[] le = ToLittle(item.HexData.Skip(k * part).Take(part).ToArray(), fifo.bigending);

                    FifoData.Add(new List<double> { CalcExpression(fifo.expression, ReadUInt(le)) });
                }

                packetRecv.UcCurveList[uc++].RefreshCurveFifo(FifoData);
            }
        }
    }
}
