/*
 * Copies SerialPortSettings fields to and from one per-user key under HKEY_CURRENT_USER.
 * LoadSettings reads each value, using the field's current value as the default, forces bad
 * numbers and enums back into range, and rebuilds two JSON-serialized objects. SaveSettings writes
 * the same fields back under matching value names. In each method one try block covers all steps,
 * so the first exception silently skips the rest. The key is still closed afterwards.
 */
using System;
using System.IO.Ports;
using Newtonsoft.Json;
using Microsoft.Win32;  //使用注册表所需的命名空间
using publicType;

public static class RegistrySettings
{
    //从注册表中读取设置
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void LoadSettings(SerialPortSettings obj)
    {
        // OpenSubKey returns null when the key does not exist yet, for example before the first
        // save; then obj keeps all of its defaults.
        RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\CyneNia-WIN\RenteVia"); //读取JCom项下的子项信息
        if (rk != null)
        {
            // If any read or cast throws, fields already assigned keep their loaded values and the
            // later ones keep their defaults.
            try
            {
                //从注册表中读取数据，如果有异常，则进入下一步

                string DataJson = "";   //位码设置

                // Passing the current field as the GetValue default means a missing value leaves
                // that field unchanged.
                obj.CustomBaud = Convert.ToInt32(rk.GetValue("CustomBaud", obj.CustomBaud));

                obj.Baud = Convert.ToInt32(rk.GetValue("Baudrate", obj.Baud));
                obj.Stop = (System.IO.Ports.StopBits)rk.GetValue("Stop", obj.Stop);
                obj.Parity = (System.IO.Ports.Parity)rk.GetValue("Parity", obj.Parity);

                obj.RtsEnabled = Convert.ToBoolean(rk.GetValue("RTS", obj.RtsEnabled));    //RTS
                obj.DtrEnabled = Convert.ToBoolean(rk.GetValue("DTR", obj.DtrEnabled));    //DTR           

                obj.isHexReveive = Convert.ToBoolean(rk.GetValue("HexReceive", obj.isHexReveive));    //16进制接收         
                obj.isLogMode = Convert.ToBoolean(rk.GetValue("isLogMode", obj.isLogMode));    //Log显示      
                obj.isSendLogMode = Convert.ToBoolean(rk.GetValue("isSendLogMode", obj.isSendLogMode));    //Log发送      
                obj.EncodeSel = (EncodeSet)rk.GetValue("EncodeSel", obj.EncodeSel);

                obj.Data = Convert.ToInt32(rk.GetValue("DataByte", obj.Data));  //数据位
                // The data bit count must be 5 to 8; a stored 4 or 9 both become 8.
                if (obj.Data < 5) obj.Data = 8;
                if (obj.Data > 8) obj.Data = 8;
                // Baud is an index into baudRates, so it is capped at the last index: with 10
                // rates, a stored 12 becomes 9.
                if (obj.Baud >= obj.baudRates.Count) obj.Baud = obj.baudRates.Count - 1;
                // Only StopBits from One through OnePointFive are kept; anything else, including
                // None, falls back to One.
                if (obj.Stop < StopBits.One) obj.Stop = StopBits.One;
                if (obj.Stop > StopBits.OnePointFive) obj.Stop = StopBits.One;
                if (obj.Parity < 0) obj.Parity = Parity.None;
                if (obj.Parity > Parity.Space) obj.Parity = Parity.None;
                // Only encoding values 0 to 2 are accepted; anything else becomes GB2312.
                if (obj.EncodeSel < 0 || (int)obj.EncodeSel > 2) obj.EncodeSel = EncodeSet.GB2312;

                obj.AutoOpen = Convert.ToBoolean(rk.GetValue("AutoOpen", obj.AutoOpen));   //打开软件即打开串口
                obj.ShowLineCount = Convert.ToBoolean(rk.GetValue("ShowLineCount", obj.ShowLineCount));   //显示字节计数
                obj.AutoTerminal = Convert.ToBoolean(rk.GetValue("AutoTerminal", obj.AutoTerminal));   //自动换行
                obj.FullClear = Convert.ToBoolean(rk.GetValue("FullClear", obj.FullClear));   //全部清除
                obj.isTopMost = Convert.ToBoolean(rk.GetValue("TopMost", obj.isTopMost));   //保持前置
                obj.RefreshSel = (RefreshSet)rk.GetValue("RefreshSel", obj.RefreshSel);
                // Out-of-range refresh modes on either side reset to RealTime.
                if (obj.RefreshSel < 0) obj.RefreshSel = RefreshSet.RealTime;
                if (obj.RefreshSel > RefreshSet.OffRefresh) obj.RefreshSel = RefreshSet.RealTime;
                obj.GroupSelectIndex = Convert.ToInt32(rk.GetValue("GroupSelectIndex", obj.GroupSelectIndex));   //预设指令 组索引
                obj.ShowLogTime = Convert.ToBoolean(rk.GetValue("ShowLogTime", obj.ShowLogTime));   //显示时间戳

                DataJson = Convert.ToString(rk.GetValue("DataHex", ""));
                obj.packet = JsonConvert.DeserializeObject<PacketSendL1>(DataJson);

                // A null from deserialization is replaced by a fresh packet whose IsWinShow is
                // false.
                if (obj.packet == null)
                {
                    obj.packet = new PacketSendL1();
                    obj.packet.IsWinShow = false;
                }

                // Each Nummber-type field gets a zero-filled array of the same length, so only the
                // field length of saved numbers is restored, not their bytes.
                foreach (var y in obj.packet.hexFieldContent)
                {
                    if (y.HexType == HexFieldTypeDef.Nummber)
                    {
                        y.HexData = new byte[y.HexData.Length];
                    }
                }

                // The checksum JSON is deserialized only when something was stored; otherwise, or
                // when it yields null, a new ContentCheckL3 is used.
                string json = Convert.ToString(rk.GetValue("CheckSumData", ""));
                if (json != "")
                {
                    obj.CheckInfo = JsonConvert.DeserializeObject<ContentCheckL3>(json);//累加校验         
                }

                if (obj.CheckInfo == null) obj.CheckInfo = new ContentCheckL3();

                // A negative stored count resets to 0, and every load adds one, so a stored 5
                // becomes 6 and is written back by SaveSettings.
                obj.UpdateTime = Convert.ToInt32(rk.GetValue("UT", obj.UpdateTime));//更新次数统计   
                if (obj.UpdateTime < 0) obj.UpdateTime = 0;
                obj.UpdateTime++;
                obj.CycleLimit = Convert.ToBoolean(rk.GetValue("CycleLimit", obj.CycleLimit));//循环限制使能
                obj.CycleTimes = Convert.ToInt32(rk.GetValue("CycleTimes", obj.CycleTimes));// 循环发送次数

                obj.IsMaxState = Convert.ToBoolean(rk.GetValue("IsMaxState", obj.IsMaxState));//窗口状态    
                obj.WinWidth = Convert.ToInt32(rk.GetValue("WinWidth", obj.WinWidth));   //窗口设置保存
                obj.WinHeight = Convert.ToInt32(rk.GetValue("WinHeight", obj.WinHeight));   //窗口设置保存

                obj.isEnterSend = Convert.ToBoolean(rk.GetValue("EnterSend", obj.isEnterSend));   //回车发送
                obj.SoftVersionNotNotice = Convert.ToString(rk.GetValue("SoftVersionNotNotice", obj.SoftVersionNotNotice));


            }
            catch (Exception)
            {
            }
            //关闭子项
            rk.Close();
        }
    }


    //退出软件时保存设置到注册表

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void SaveSettings(SerialPortSettings obj)
    {
        // CreateSubKey opens the key if it exists or creates it, so saving works on first run.
        RegistryKey isk = Registry.CurrentUser.CreateSubKey(@"Software\CyneNia-WIN\RenteVia"); //创建注册表，在JCom项下创建子项
        try
        {
            // The baud rate is stored as a list index, not as a rate, matching the clamp in
            // LoadSettings.
            isk.SetValue("Baudrate", obj.Baud);   //选择的速率

            string tempStr;
            tempStr = JsonConvert.SerializeObject(obj.packet);
            isk.SetValue("DataHex", tempStr);  //位码配置

            isk.SetValue("DataByte", obj.Data);   //数据位
            // Enums are written as int so LoadSettings can cast the stored number straight back to
            // the enum type.
            isk.SetValue("Stop", (int)obj.Stop);   //停止位
            isk.SetValue("Parity", (int)obj.Parity);   //校验位

            // RegistryKey.SetValue stores non-integer values such as bool as strings, and
            // LoadSettings parses them with Convert.ToBoolean.
            isk.SetValue("RTS", obj.RtsEnabled);   //RTS电平
            isk.SetValue("DTR", obj.DtrEnabled);   //DTR电平
            isk.SetValue("AutoOpen", obj.AutoOpen);   //打开软件即打开串口
            isk.SetValue("HexReceive", obj.isHexReveive);   //16进制接收
            isk.SetValue("isLogMode", obj.isLogMode);   //Log显示   
            isk.SetValue("isSendLogMode", obj.isSendLogMode);   //Log发送 
            isk.SetValue("EncodeSel", (int)obj.EncodeSel);   //编码选择
            isk.SetValue("ShowLineCount", obj.ShowLineCount);   //显示字节计数
            isk.SetValue("AutoTerminal", obj.AutoTerminal);   //自动换行
            isk.SetValue("FullClear", obj.FullClear);   //全部清除
            isk.SetValue("TopMost", obj.isTopMost);   //保持前置
            isk.SetValue("RefreshSel", (int)obj.RefreshSel);   //界面刷新
            isk.SetValue("GroupSelectIndex", obj.GroupSelectIndex);   //预设指令组

            isk.SetValue("ShowLogTime", obj.ShowLogTime);   //显示时间戳
            isk.SetValue("EnterSend", obj.isEnterSend);   //回车发送

            tempStr = JsonConvert.SerializeObject(obj.CheckInfo);
            isk.SetValue("CheckSumData", tempStr);  //累加校验配置

            isk.SetValue("CustomBaud", obj.CustomBaud);  //自定义波特率
            isk.SetValue("CycleTimes", obj.CycleTimes);  //循环次数
            isk.SetValue("CycleLimit", obj.CycleLimit);  //循环限制使能

            isk.SetValue("IsMaxState", obj.IsMaxState);   //是否最大界面
            isk.SetValue("UT", obj.UpdateTime);   //更新次数统计
            isk.SetValue("SoftVersionNotNotice", obj.SoftVersionNotNotice);
            // The cast makes the size an integer, which LoadSettings reads back with
            // Convert.ToInt32.
            isk.SetValue("WinWidth", (int)obj.WinWidth);
            isk.SetValue("WinHeight", (int)obj.WinHeight);
        }
        catch (Exception)
        {
        }

        //关闭注册表
        isk.Close();
    }

}
