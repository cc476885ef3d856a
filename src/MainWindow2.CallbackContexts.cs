/*
 * Nested helper classes of MainWindow2, each holding the window in Owner plus the values one
 * deferred action needs. The actions are a console loop that forwards keys to the serial port,
 * showing or hiding the window, refreshing the port list with optional auto-open, matching and
 * reselecting port entries, applying update and ad info, and sending a packet with its counter
 * fields stepped. Their shared state is the Owner's Session flags (OpenStatus, AutoOpen,
 * IsConsoleMode), Port and PortComboBox, and FilterContext is shared by ComMatchFilter and
 * PortInsertContext. Fields must be set before the action method runs.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

public partial class MainWindow2 : Window
{
    private sealed partial class KeyPressContext
    {
        public MainWindow2 Owner;

        /// <summary>
        /// Last key read. After the drain loop it holds the last drained key, which the check after
        /// the write uses to decide whether to close.
        /// </summary>
        public ConsoleKeyInfo Key;

        /// <summary>
        /// Polls KeyAvailable with sleeps instead of blocking on ReadKey, so changes to OpenStatus
        /// or IsConsoleMode made elsewhere are seen within one sleep interval.
        /// </summary>
        internal void Run()
        {
            string text = null;
            // The outer loop switches between the closed-port wait below and the open-port
            // forwarding loop. It runs until IsConsoleMode is cleared.
            while (Owner.IsConsoleMode)
            {
                // While the port is closed, only Ctrl+X has an effect and other keys are read and
                // dropped. The break leaves only this wait loop.
                while (!Owner.Session.OpenStatus && Owner.IsConsoleMode)
                {
                    if (Console.KeyAvailable)
                    {
                        Key = Console.ReadKey(true);
                        if (Key.Key == ConsoleKey.X && Key.Modifiers == ConsoleModifiers.Control)
                        {
                            Owner.CloseConsole();
                            break;
                        }
                    }

                    Thread.Sleep(100);
                }

                // The title is rebuilt from the current port name and baud rate each time the port
                // is found open after the wait.
                if (Owner.Session.OpenStatus)
                    Console.Title = Module.dm<string>(-245812802) + Owner.Port.PortName + Module.dq<string>(1641160754) +
                                    Owner.Port.BaudRate + Module.dl<string>(794670443);

                while (Owner.Session.OpenStatus && Owner.IsConsoleMode)
                {
                    if (Console.KeyAvailable)
                    {
                        Key = Console.ReadKey(true);
                        // Ctrl+X is consumed here and never forwarded. After CloseConsole, the
                        // loop condition ends this inner loop once OpenStatus clears.
                        if (Key.Modifiers == ConsoleModifiers.Control && Key.Key == ConsoleKey.X)
                        {
                            Owner.CloseConsole();
                            continue;
                        }

                        try
                        {
                            // Keys listed in KeyEscapeSequences are written as their mapped string
                            // instead of their KeyChar.
                            if (KeyEscapeSequences.ContainsKey(Key.Key))
                            {
                                Owner.Port.Write(KeyEscapeSequences[Key.Key]);
                            }
                            else
                            {
                                text = Convert.ToString(Key.KeyChar);
                                // A character equal to one fixed string is swapped for another
                                // before sending, and the drain loop applies the same swap.
                                if (text == Module.dp<string>(575323848))
                                    text = Module.dr<string>(1772120744);
                                // Keys already buffered are drained into a single string, so a
                                // paste or fast typing goes out in one Write instead of one write
                                // per character. They are mapped as above, and a Ctrl+X among
                                // them ends the drain and closes the port after the write.
                                while (Console.KeyAvailable)
                                {
                                    Key = Console.ReadKey(true);
                                    if (Key.Modifiers == ConsoleModifiers.Control && Key.Key == ConsoleKey.X)
                                        break;
                                    if (KeyEscapeSequences.ContainsKey(Key.Key))
                                        text += KeyEscapeSequences[Key.Key];
                                    else if (Convert.ToString(Key.KeyChar) == Module.dp<string>(575323848))
                                        text += Module.dr<string>(1772120744);
                                    else
                                        text += Convert.ToString(Key.KeyChar);
                                }

                                // If the write throws, the catch swallows it, so the typed text is
                                // lost and the loop keeps going.
                                Owner.Port.Write(text);
                            }
                        }
                        catch
                        {
                        }

                        // On the escape-sequence path Key is never Ctrl+X, so this only fires when
                        // the drain stopped at Ctrl+X. The port is then closed after the text
                        // before it was written.
                        if (Key.Modifiers == ConsoleModifiers.Control && Key.Key == ConsoleKey.X)
                            Owner.CloseConsole();
                    }

                    // The 1 ms sleep keeps key latency low while the port is open, compared with
                    // 100 ms while it is closed.
                    Thread.Sleep(1);
                }

                Thread.Sleep(100);
            }
        }
    }

    private sealed class WindowHideContext
    {
        public MainWindow2 Owner;

        public bool Hide;

        internal void Apply()
        {
            // ShowWindow receives the native handle of this WPF window.
            IntPtr handle = new WindowInteropHelper(Owner).Handle;
            // When Hide is true the window is passed 0 (hidden), otherwise 1 (shown).
            if (Hide)
                ShowWindow(handle, 0);
            else
                ShowWindow(handle, 1);
        }
    }

    private sealed class ItemsRefresher
    {
        /// <summary>
        /// Only the length is read here; zero entries blocks auto-open.
        /// </summary>
        public string[] Entries;

        public MainWindow2 Owner;

        internal void RefreshItems()
        {
            // The list is refreshed before a default selection is made.
            Owner.PortComboBox.Items.Refresh();
            // Auto-open fires only when the refreshed list has at least one entry and no port is
            // already open; with nothing selected it opens the first port.
            if (Owner.Session.AutoOpen && !Owner.Session.OpenStatus && Entries.Length != 0)
            {
                if (Owner.PortComboBox.SelectedIndex == -1)
                    Owner.PortComboBox.SelectedIndex = 0;
                // Sets Session.OpenStatus only after a selection is made, so a port is chosen
                // whenever it is set.
                Owner.Session.OpenStatus = true;
            }
        }
    }

    private sealed class FilterContext
    {
        public MainWindow2 Owner;

        public string[] Names;
    }

    private sealed class ComMatchFilter
    {
        public int Index;

        public FilterContext Context;

        internal bool Matches(PortEntry entry)
        {
            // Index must be a valid position in Names, or the lookup throws
            // IndexOutOfRangeException.
            return Context.Owner.ExtractFirstMatch(entry.COM) == Context.Names[Index];
        }
    }

    private sealed class PortInsertContext
    {
        public int TargetIndex;

        public FilterContext Context;

        /// <summary>
        /// Unlike ItemsRefresher, this selects and may auto-open before refreshing the list, and it
        /// does both only when nothing is selected.
        /// </summary>
        internal void Restore()
        {
            if (Context.Owner.PortComboBox.SelectedIndex == -1)
            {
                Context.Owner.PortComboBox.SelectedIndex = TargetIndex;
                if (Context.Owner.Session.AutoOpen && !Context.Owner.Session.OpenStatus)
                    Context.Owner.Session.OpenStatus = true;
            }

            Context.Owner.PortComboBox.Items.Refresh();
        }
    }

    private sealed class UpdateInfoContext
    {
        public MainWindow2 Owner;

        public publicType.HttpSoftInfoRows Info;

        internal void Apply()
        {
            // The upgrade version is stored first because both comparisons read it from Session.
            // The info is shown only if it is newer than the running version and newer than the
            // version marked not to notify.
            Owner.Session.SoftVersionUpgrade = Info.softversion;
            if (TextUtil.IsVersionNewer(Owner.Session.SoftVersion, Owner.Session.SoftVersionUpgrade) &&
                TextUtil.IsVersionNewer(Owner.Session.SoftVersionNotNotice, Owner.Session.SoftVersionUpgrade))
                Owner.OnShowInfoClick(null, null);

            bool shown = false;
            if (Info.adimages != "")
            {
                string[] images = Info.adimages.Split(',');
                // Images and links pair by position. For example, images "a.png,b.png" with links
                // "x" gives b.png an empty link.
                string[] links = Info.adlinks.Split(',');
                for (int i = 0; i < images.Length; i++)
                {
                    string image = images[i];
                    // Empty names, such as from a trailing comma, are skipped.
                    if (image == "")
                        continue;
                    try
                    {
                        string url = Module.dl<string>(241674495) + image;
                        string link = "";
                        if (i < links.Length)
                            link = links[i];
                        Owner.AdSlideshow.AddImage(url, link);
                        shown = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // The size is applied only if at least one image was passed to AddImage without
            // throwing and HasImages returns true.
            if (shown && Owner.AdSlideshow.HasImages())
            {
                Owner.AdSlideshow.Height = Info.adheight;
                Owner.AdSlideshow.Width = Info.adwidth;
            }
        }
    }

    private sealed class PacketSender
    {
        public publicType.PacketSendL1 Packet;

        public MainWindow2 Owner;

        public SerialPort Port;

        public Timer SendTimer;

        public int Timeout;

        public bool SendOnEnter;

        internal void Send(int state)
        {
            Packet.Shine = true;
            // Shine is set before the write. The packet's text or hex data, tail type, timer and
            // timeout go to WritePacket.
            Owner.WritePacket(Port, Packet.HexMode, Packet.HexByteData, Packet.TxtData, Packet.TailType, SendTimer, Timeout);
            if (Packet.Enable && Packet.HexMode)
            {
                foreach (publicType.HexFieldContentL2 field in Packet.hexFieldContent)
                {
                    // After each send, only Nummber fields in enabled hex packets are stepped by
                    // one.
                    if (field.HexType != publicType.HexFieldTypeDef.Nummber)
                        continue;
                    byte[] data = field.HexData;
                    if (field.HasBigEndian && field.IsBigEndian)
                        data = data.Reverse().ToArray();
                    // Four zero bytes are appended so ToUInt32 always has four bytes to read, even
                    // for a 1-byte field. For example, little-endian {FF,00} with CntLimit 2
                    // becomes FF 00 00 00, which is 255; adding 1 gives 256, and after GetBytes
                    // and Take(2) on a little-endian host it is {00,01}.
                    data = data.Concat(new byte[4]).ToArray();
                    // Take(CntLimit) truncates, so the count wraps. For example, {FF} with
                    // CntLimit 1 goes to 256 and is stored as {00}.
                    data = BitConverter.GetBytes(BitConverter.ToUInt32(data, 0) + 1u).Take(field.CntLimit).ToArray();
                    // Big-endian fields are reversed before and after, so the arithmetic always
                    // sees the low byte first.
                    if (field.HasBigEndian && field.IsBigEndian)
                        data = data.Reverse().ToArray();
                    field.HexData = data;
                }
            }

            // The text is cleared only for the Session's own packet in text mode, when both
            // enter-send flags are set.
            if (ReferenceEquals(Packet, Owner.Session.packet) && Owner.Session.isEnterSend && SendOnEnter && !Packet.HexMode)
                Packet.TxtData = "";
        }
    }

    private sealed class LogContext
    {
        public MainWindow2 Owner;

        public string Target;

        internal void Send()
        {
            // Skipped when StatusLabel is null. Otherwise Target is animated with fixed timing
            // arguments.
            if (Owner.StatusLabel != null)
                Owner.StatusLabel.AnimateLabelText(Target, 2000u, 2u, 0u, false, "");
        }
    }

    private sealed partial class LogWriter
    {
        public byte[] Data;

        public MainWindow2 Owner;

        public bool IsReady;

        public bool HasPending;
    }
}
