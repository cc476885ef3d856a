/*
 * Code-behind for the main window: it keeps the serial-port device list in step with the ports the
 * system reports, opens editor windows for packets, and handles loading and saving of the window's
 * state. Packet groups are read from a JSON file under APPDATA when the window loads and written
 * back to the same path on application exit, along with the session settings. A background thread
 * checks for a software update after load. On exit a usage report is posted and open curve windows
 * are closed before the process ends.
 */
using Newtonsoft.Json;
using publicType;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class MainWindow2 : Window
{
    private void RefreshDevices()
    {
        // The ports the system reports are filtered to names of the form COM plus a number, e.g.
        // "COM12" is kept while "COM" and "COMA" are dropped. Only names for which FindComPortName
        // returns a value survive. Devices whose port has vanished are then removed from Devices.
        List<string> comNo;
        try
        {
            comNo = SerialPort.GetPortNames().ToList();
        }
        catch
        {
            // If the port list cannot be read, Devices and the UI are left unchanged for this
            // pass.
            return;
        }
        if (comNo == null)
        {
            return;
        }
        comNo = comNo.Distinct().ToList();
        // The loop walks backwards so that RemoveAt does not shift the entries still to be
        // checked.
        for (int i = comNo.Count - 1; i >= 0; i--)
        {
            string str = comNo[i];
            if (str.Length <= 3)
            {
                comNo.RemoveAt(i);
            }
            else if (!string.Equals(str.Substring(0, 3), "COM", StringComparison.CurrentCultureIgnoreCase))
            {
                comNo.RemoveAt(i);
            }
            else if (!decimal.TryParse(str.Remove(0, 3), out _))//判断是否是COMx数据
            {
                comNo.RemoveAt(i);
            }
        }

        string[] comnText = comNo.ToArray();
        List<string> comFound = new List<string>();
        for (int j = 0; j < comnText.Length; j++)
        {
            if (FindComPortName(comnText[j]) != null)
            {
                comFound.Add(comnText[j]);
            }
        }
        comnText = comFound.ToArray();

        // With no ports left, every device entry is cleared; an open session is closed and console
        // mode ended before the port list is redrawn.
        if (comnText.Length == 0)
        {
            Devices.Clear();
            if (Session.OpenStatus)
            {
                Dispatcher.Invoke(new Action(OnCloseStatus));
                AppendLog("No serial port found");
                if (IsConsoleMode)
                {
                    CloseConsole();
                }
            }
            Dispatcher.Invoke(new Action(RefreshPortItems));
            return;
        }

        // Each device entry is matched by the COM name taken from its display text, so "USB Serial
        // (COM7)" is matched as "COM7".
        for (int i = Devices.Count - 1; i >= 0; i--)
        {
            bool isHad = false;
            string com = ExtractFirstMatch(Devices[i].COM);
            for (int j = 0; j < comnText.Length; j++)
            {
                if (com == comnText[j])
                {
                    isHad = true;
                    break;
                }
            }
            if (isHad == false)
            {
                // The session is reset only when the vanished port is the one currently open;
                // other removed entries just leave the list.
                if (Session.OpenStatus && com == Port.PortName)
                {
                    Dispatcher.Invoke(new Action(OnResetStatus));
                    AppendLog("Serial port removed");
                    if (IsConsoleMode)
                    {
                        CloseConsole();
                    }
                }
                Devices.Remove(Devices[i]);
            }
        }

        // Dispatcher.Invoke runs the redraw on the window's dispatcher thread and waits for it to
        // finish.
        Dispatcher.Invoke(new Action(RefreshPortItems));
    }

    private string ExtractValue(string str)
    {
        // Joins the leading digits with the text left after all digits are removed, so "115200bps"
        // becomes "115200 bps". If the string does not start with a digit the first part is the
        // whole string unchanged.
        return Regex.Replace(str, "^(\\d+).*$", "$1") + " " + Regex.Replace(str, "\\d+", "");
    }

    /// <summary>
    /// Reads the number after "HardVerHmi:V" or "HardVerHmi:v"; "HardVerHmi:V7" gives 7. With no
    /// match the text stays "" and the number is 0.
    /// </summary>
    private int ParseNumber(string str)
    {
        Match match = new Regex("HardVerHmi:[V|v]\\d+").Match(str);
        string text = "";
        if (match.Success)
        {
            text = match.Value;
        }

        int number;
        int.TryParse(Regex.Replace(text, "HardVerHmi:[V|v]", ""), out number);
        return number;
    }

    private string ExtractFirstMatch(string str)
    {
        // Case-sensitive and takes only the first match; no match gives "", which equals no
        // reported port name.
        Match match = new Regex("COM\\d+").Match(str);
        if (!match.Success)
        {
            return "";
        }
        return match.Value;
    }

    private void OnPacketSendClick(object sender, RoutedEventArgs e)
    {
        PacketSendL1 packet = (PacketSendL1)(sender as Button).DataContext;
        // IsWinShow keeps a packet from getting a second editor window while one is showing.
        if (!packet.IsWinShow)
        {
            HexFieldEditor window = new HexFieldEditor(ref packet);
            window.Owner = this;
            window.Show();
        }
    }

    private void OnPacketRecvClick(object sender, RoutedEventArgs e)
    {
        PacketRecvL1 packet = (PacketRecvL1)(sender as Button).DataContext;
        if (!packet.IsWinShow)
        {
            RecvHexEditorWindow window = new RecvHexEditorWindow(packet);
            window.Owner = this;
            window.Show();
        }
    }

    private void OnPacketRecvTxtClick(object sender, RoutedEventArgs e)
    {
        PacketRecvTxtL1 packet = (PacketRecvTxtL1)(sender as Button).DataContext;
        if (!packet.IsWinShow)
        {
            PacketRecvWindow window = new PacketRecvWindow(packet);
            window.Owner = this;
            window.Show();
        }
    }

    private void OnOpenLinkClick(object sender, RoutedEventArgs e)
    {
        try
        {
            // Any failure to start the browser is ignored.
            Process.Start("https://help.example/");
        }
        catch
        {
        }
    }

    private void OnShowInfoClick(object sender, RoutedEventArgs e)
    {
        bool isHad = false;
        // Every open SoftwareUpdateWindow is brought forward and restored instead of opening
        // another.
        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType() == typeof(SoftwareUpdateWindow))
            {
                window.Activate();
                window.WindowState = WindowState.Normal;
                isHad = true;
            }
        }

        if (!isHad)
        {
            // A null sender, as from a call in code rather than a click, passes true to the
            // constructor.
            if (sender == null)
            {
                InfoView = new SoftwareUpdateWindow(this, true);
            }
            else
            {
                InfoView = new SoftwareUpdateWindow(this, false);
            }
            InfoView.Owner = this;
            InfoView.Show();
        }
    }

    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        // RestoreBounds holds the normal-state size even while maximized, so the saved width and
        // height stay usable after the maximized flag is restored.
        Session.WinWidth = RestoreBounds.Width;
        Session.WinHeight = RestoreBounds.Height;
        if (WindowState == WindowState.Maximized)
        {
            Session.IsMaxState = true;
        }
        else
        {
            Session.IsMaxState = false;
        }
    }

    private void OnApplicationExit(object sender, EventArgs e)
    {
        try
        {
            // Failures while saving the groups are swallowed so the rest of the exit sequence
            // still runs. FileMode.Create truncates an existing file, and the path must match the
            // one read in OnLoaded.
            string jsonStr = JsonConvert.SerializeObject(PacketGroups);
            string dirPath = Environment.GetEnvironmentVariable("APPDATA") + "\\RenteVia";
            string filePath = dirPath + "\\PacketGroups.json";
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            FileStream fs = new FileStream(filePath, FileMode.Create);
            StreamWriter writer = new StreamWriter(fs);
            writer.Write(jsonStr);
            writer.Flush();
            writer.Close();
            fs.Close();
        }
        catch
        {
        }

        // Settings are saved outside the try blocks, so an exception here stops the rest of the
        // exit steps.
        RegistrySettings.SaveSettings(Session);

        try
        {
            // The usage report's network errors are ignored so shutdown continues.
            ReportUsage();
        }
        catch
        {
        }

        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType() == typeof(WindowTabCurve))
            {
                window.Close();
            }
        }

        // Environment.Exit ends the process with the current exit code.
        Environment.Exit(Environment.ExitCode);
        FreeConsole();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        string jsonStr;
        try
        {
            // A missing or unreadable file leaves PacketGroups as it was; the null check below
            // then supplies an empty collection. The file is closed either way, so the exit save
            // can replace it.
            using (FileStream fs = new FileStream(Environment.GetEnvironmentVariable("APPDATA") + "\\RenteVia" + "\\PacketGroups.json", FileMode.Open))
            using (StreamReader reader = new StreamReader(fs))
            {
                jsonStr = reader.ReadToEnd();
                PacketGroups = JsonConvert.DeserializeObject<ObservableCollection<PacketGroupL0>>(jsonStr);
            }
        }
        catch
        {
        }
        if (PacketGroups == null)
        {
            PacketGroups = new ObservableCollection<PacketGroupL0>();
        }
        // The combo box gets its DataContext and the selection handler runs before the groups are
        // attached as its items.
        GroupComboBox.DataContext = Session;
        OnGroupSelectionChanged(null, null);
        GroupComboBox.ItemsSource = PacketGroups;
        StartPortListLoad();
        // The update check runs on its own thread so the HTTP request does not hold up loading.
        new Thread(new ThreadStart(TryCheckSoftUpdate)).Start();
    }

    private void CheckSoftUpdate()
    {
        UpdateInfoContext context = new UpdateInfoContext();
        context.Owner = this;
        string libHttpStr = HttpHelper.FetchText("https://update.example/softinfo", "");
        HttpSoftInfo httpCom = new HttpSoftInfo();
        try
        {
            // On a parse failure httpCom keeps the empty object created above rather than becoming
            // null.
            httpCom = JsonConvert.DeserializeObject<HttpSoftInfo>(libHttpStr);
        }
        catch { }

        if (httpCom == null) { return; }

        // An update is shown only when the reply has code 1, exactly one row, and that row's title
        // equals the fixed text; Apply then runs on the window's dispatcher thread.
        if (httpCom.code == 1)
        {
            if (httpCom.data.rows.Count == 1)
            {
                if (httpCom.data.rows[0].title == "成都")
                {
                    context.Info = httpCom.data.rows[0];
                    Dispatcher.Invoke(new Action(context.Apply));
                }
            }
        }
    }

    private void ReportUsage()
    {
        string url = "https://update.example/usage";
        bool bret = false;

        HttpSoftUseDef uploadInfo = new HttpSoftUseDef();

        uploadInfo.title = "JComer";
        uploadInfo.actived = "active";
        uploadInfo.softversion = Session.SoftVersion;
        uploadInfo.firmversion = Session.FirmVersionLast;

        // Minutes since the session start are truncated and floored at zero, e.g. 90.7 minutes
        // gives 90 and a negative span gives 0.
        TimeSpan tpan = DateTime.UtcNow - Session.startTime;
        uploadInfo.holdtim = (int)tpan.TotalMinutes >= 0 ? (int)tpan.TotalMinutes : 0;

        uploadInfo.osversion = GetOsVersion();
        uploadInfo.eventtrackjson = "";
        uploadInfo.ut = Session.UpdateTime;

        string str = JsonConvert.SerializeObject(uploadInfo);
        // The success flag set by PostRequest is not read afterwards.
        HttpHelper.PostRequest(url, str, ref bret);
    }

    public static string GetOsVersion()
    {
        string sysVersion;
        try
        {
            ManagementObjectSearcher win32OperatingSystem = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            sysVersion = "";
            using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = win32OperatingSystem.Get().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // When the query returns several objects, the last Caption wins.
                    sysVersion = Convert.ToString(((ManagementObject)enumerator.Current).Properties["Caption"].Value).Trim();
                }
            }
            // Keeps ten characters starting at index 10 of the caption; a caption shorter than 20
            // characters throws and the result becomes empty.
            sysVersion = sysVersion.Substring(10, 10);
        }
        catch (Exception)
        {
            sysVersion = string.Empty;
        }
        return sysVersion;
    }

    private void OnInputMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Clicking elsewhere clears focus from a focused text box, both within its focus scope and
        // at the keyboard.
        TextBox textBox = Keyboard.FocusedElement as TextBox;
        if (textBox != null)
        {
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), null);
            Keyboard.ClearFocus();
        }
    }

    private void OnShowCheckClick(object sender, RoutedEventArgs e)
    {
        bool isHad = false;
        foreach (Window window in Application.Current.Windows)
        {
            if (window.GetType() == typeof(ByteEditorWindow))
            {
                window.Activate();
                window.WindowState = WindowState.Normal;
                isHad = true;
            }
        }

        if (!isHad)
        {
            // The check settings are created on first use and the same Session.CheckInfo object is
            // handed to each new editor, so edits persist between openings.
            if (Session.CheckInfo == null)
            {
                Session.CheckInfo = new ContentCheckL3();
            }
            CheckView = new ByteEditorWindow(Session.CheckInfo);
            CheckView.Owner = this;
            CheckView.Show();
        }
    }
}
