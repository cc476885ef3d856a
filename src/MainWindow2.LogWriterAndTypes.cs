/*
 * WriteLog turns the received bytes in Data into log text, as fixed-width hex rows or as decoded
 * text, and copies that text into the on-screen output buffer, the real-time text log, or both. It
 * copies the raw bytes into the binary log when HasPending is set. Owner.BufferOffset carries
 * across calls how far the current output line is filled, so each call continues where the
 * previous one stopped. Each shared buffer is only touched under its own lock. The small types
 * after it hold plain fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

public partial class MainWindow2
{
    private sealed partial class LogWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteLog()
        {
            // With no data there is nothing to format or save, so no buffer changes.
            if (Data == null)
            {
                return;
            }
            StringBuilder stringBuilder = new StringBuilder();
            // Text is built only if it will be shown or saved; otherwise stringBuilder stays
            // empty, though the binary log below can still receive Data.
            if (!Owner.Session.HideLogShow || Owner.Session.RTLogSave)
            {
                // The bitwise & evaluates IsReady even when isLogMode is false. The header
                // requires both to be true.
                if (Owner.Session.isLogMode & IsReady)
                {
                    // When the previous call left a partly filled line, one more fixed string is
                    // written before the header.
                    if (Owner.BufferOffset != 0)
                    {
                        stringBuilder.Append(Module.dq<string>(656078938));
                    }
                    stringBuilder.Append(DateTime.Now.ToString(Module.dp<string>(-1832341741)) + Module.dn<string>(901350346) + DateTime.Now.Millisecond.ToString(Module.dl<string>(114347112)) + Module.dl<string>(2076483136) + (HasPending ? Module.dp<string>(1478241320) : Module.dm<string>(-1698511856)) + (Owner.Session.isHexReveive ? Module.dm<string>(-972162329) : Module.dl<string>(1942418480)));
                    stringBuilder.Append(Module.dm<string>(1696593090));
                    // The header starts a fresh line, so the row position restarts at zero.
                    Owner.BufferOffset = 0;
                }
                // Bytes per hex row come from the viewport width, 24 units per byte, clamped to
                // 8..32. For example, 480 gives 20, 1000 gives 41 and then 32, and 150 gives 6 and
                // then 8.
                int width = (int)(Owner.LogEditor.ViewportWidth / 24.0);
                if (width > 32)
                {
                    width = 32;
                }
                else if (width < 8)
                {
                    width = 8;
                }
                if (Owner.Session.isHexReveive)
                {
                    int offset = 0;
                    int count = 0;
                    // BufferOffset is shared between calls, so reading and updating it is kept
                    // under editorLock.
                    lock (Owner.editorLock)
                    {
                        // Data is split so each row is filled up to width bytes. For example, with
                        // width 16, BufferOffset 10 and 20 bytes, the first pass writes 6 bytes
                        // and closes the row. The second pass writes 14 bytes, leaving
                        // BufferOffset at 14.
                        while ((count = Data.Length - offset) > 0)
                        {
                            // If the viewport narrowed since the last call, BufferOffset can
                            // exceed width. Resetting it here keeps count at 56 from going
                            // negative, which would make BitConverter.ToString throw.
                            if (Owner.BufferOffset >= width)
                            {
                                Owner.BufferOffset = 0;
                            }
                            if (Owner.BufferOffset + count > width)
                            {
                                count = width - Owner.BufferOffset;
                            }
                            // BitConverter.ToString formats the bytes as dash-separated hex pairs,
                            // and that separator is then replaced.
                            stringBuilder.Append(BitConverter.ToString(Data, offset, count).Replace(Module.dn<string>(-1969774966), Module.dm<string>(1469752854)));
                            stringBuilder.Append(Module.dn<string>(401611076));
                            offset += count;
                            Owner.BufferOffset += count;
                            // A full row gets its terminator and the next byte starts a new row.
                            if (Owner.BufferOffset >= width)
                            {
                                Owner.BufferOffset = 0;
                                stringBuilder.Append(Module.dp<string>(1354136751));
                            }
                        }
                    }
                }
                else
                {
                    string text = TextUtil.DecodeText(Data);
                    text = Regex.Replace(text, Module.dm<string>(-1194185064), "");
                    text = text.Replace(Module.dm<string>(143313532), Module.dn<string>(-391746620));
                    stringBuilder.Append(text);
                    lock (Owner.editorLock)
                    {
                        // Both stay -1 unless the matching contains-check finds the string.
                        int lastCr = -1;
                        int lastLf = -1;
                        if (text.Contains(Module.dn<string>(1691273332)))
                        {
                            lastLf = text.LastIndexOf('\n');
                        }
                        if (text.Contains(Module.dq<string>(-1511106934)))
                        {
                            lastCr = text.LastIndexOf('\r');
                        }
                        if (lastCr >= 0 || lastLf >= 0)
                        {
                            int lastBreak = Math.Max(lastCr, lastLf);
                            // BufferOffset becomes the number of characters after the last line
                            // break. For "ab\ncd", lastBreak is 2, so 5 - 2 - 1 = 2.
                            Owner.BufferOffset = text.Length - lastBreak - 1;
                        }
                        else
                        {
                            // Without a break the line keeps growing, counted in bytes of Data,
                            // not decoded characters.
                            Owner.BufferOffset += Data.Length;
                        }
                        // Once 500 is reached, a fixed string is appended and counting restarts,
                        // so one unbroken line cannot grow without limit.
                        if (Owner.BufferOffset >= 500)
                        {
                            stringBuilder.Append(Module.dn<string>(-1840647032));
                            Owner.BufferOffset = 0;
                        }
                    }
                }
            }
            if (!Owner.Session.HideLogShow)
            {
                lock (Owner.outputLock)
                {
                    Owner.OutputBuffer.Append(stringBuilder);
                }
            }
            if (Owner.Session.RTLogSave)
            {
                lock (Owner.textLogLock)
                {
                    Owner.logText.Append(stringBuilder);
                }
            }
            // Raw bytes are saved only for chunks where HasPending is set, independent of whether
            // any text was built.
            if (Owner.Session.RTLogBinSave & HasPending)
            {
                lock (Owner.binLogLock)
                {
                    Owner.binLogBuffer.AddRange(Data);
                }
            }
        }
    }

    public enum HardwareEnum
    {
        Win32_Processor = 0,
        Win32_PhysicalMemory = 1,
        Win32_Keyboard = 2,
        Win32_PointingDevice = 3,
        Win32_FloppyDrive = 4,
        Win32_DiskDrive = 5,
        Win32_CDROMDrive = 6,
        Win32_BaseBoard = 7,
        Win32_BIOS = 8,
        Win32_ParallelPort = 9,
        Win32_SerialPort = 10,
        Win32_SerialPortConfiguration = 11,
        Win32_SoundDevice = 12,
        Win32_SystemSlot = 13,
        Win32_USBController = 14,
        Win32_NetworkAdapter = 15,
        Win32_NetworkAdapterConfiguration = 16,
        Win32_Printer = 17,
        Win32_PrinterConfiguration = 18,
        Win32_PrintJob = 19,
        Win32_TCPIPPrinterPort = 20,
        Win32_POTSModem = 21,
        Win32_POTSModemToSerialPort = 22,
        Win32_DesktopMonitor = 23,
        Win32_DisplayConfiguration = 24,
        Win32_DisplayControllerConfiguration = 25,
        Win32_VideoController = 26,
        Win32_VideoSettings = 27,
        Win32_TimeZone = 28,
        Win32_SystemDriver = 29,
        Win32_DiskPartition = 30,
        Win32_LogicalDisk = 31,
        Win32_LogicalDiskToPartition = 32,
        Win32_LogicalMemoryConfiguration = 33,
        Win32_PageFile = 34,
        Win32_PageFileSetting = 35,
        Win32_BootConfiguration = 36,
        Win32_ComputerSystem = 37,
        Win32_OperatingSystem = 38,
        Win32_StartupCommand = 39,
        Win32_Service = 40,
        Win32_Group = 41,
        Win32_GroupUser = 42,
        Win32_UserAccount = 43,
        Win32_Process = 44,
        Win32_Thread = 45,
        Win32_Share = 46,
        Win32_NetworkClient = 47,
        Win32_NetworkProtocol = 48,
        Win32_PnPEntity = 49
    }

    protected struct VersionInfo
    {
        public uint Major;

        public uint Minor;

        public uint Build;
    }

    private struct DeviceBroadcastHeader
    {
        public uint Size;

        public uint DeviceType;

        public uint Reserved;
    }

    /// <summary>
    /// Pairs the bytes of one receive with the time value recorded for them.
    /// </summary>
    private struct ReceivedChunk
    {
        public double Timestamp;

        public byte[] Bytes;
    }
}
