/*
 * A WPF multi-value converter that decodes a received byte buffer into a double and optionally
 * passes it through an NCalc formula, returning the result as a display string. It expects
 * value[0] to be the bytes, value[1] a RecvDataConvertTypeDef, value[2] the byte length as an int,
 * value[3] and value[4] the two reordering flags, and value[5] the formula. The decoded number
 * flows into the formula check, then into evaluation, then into formatting. Each failure after
 * decoding falls back to the decoded value, formatted with the same Module.dq argument. The file
 * also holds TextLineItem and BitItem, the bindable items that the two list converters build.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using NCalc;

public class ReceivedDataConverter : System.Windows.Data.IMultiValueConverter
{
    #region Convert
    [MethodImpl(MethodImplOptions.NoInlining)]
    public object Convert(object[] value,
        Type targetType,
        object parameter,
        System.Globalization.CultureInfo culture)
    {
        // A null buffer or an unset type binding returns an empty string before any cast runs.
        if (null == value[0])
        {
            return "";
        }

        if (value[1] == System.Windows.DependencyProperty.UnsetValue)
        {
            return "";
        }

        var buff = (byte[])value[0];
        var typeDef = (publicType.RecvDataConvertTypeDef)value[1];
        var byteLength = (int)value[2];
        var isBcdCompress = (bool)value[3];
        var isBcdRearrange = (bool)value[4];
        var resultType = DataTypeKind.Byte;
        var resultData = 0.0;


        // On the BCD path each byte holds two decimal digits, high nibble first. For {0x12, 0x34},
        // the first byte gives (0+1)*10+2 = 12, and the second gives 120, then (120+3)*10+4 =
        // 1234. Nibbles above 9 are clamped, so 0xAF reads as 99, and an empty buffer yields 0.
        if (typeDef == publicType.RecvDataConvertTypeDef.BCD)
        {
            // The buffer is reversed only when both flags are true; the binary path below uses the
            // same test.
            if (isBcdCompress == true && true == isBcdRearrange)
            {
                buff = buff.Reverse().ToArray();
            }

            int index = 0;
            byte high = 0;
            byte low = 0;

            while (index < buff.Length)
            {
                byte ld = buff[index];

                resultData *= 10;

                high = (byte)(ld >> 4);
                if (high > 9)
                    high = 9;

                low = (byte)(ld & 0x0F);
                if (low > 9)
                    low = 9;

                resultData = (resultData + high) * 10 + low;

                index++;
            }
        }
        else
        {
            // On the binary path the type selector, together with byteLength for Int and UInt,
            // chooses how many leading bytes are read. Float and Double ignore byteLength and read
            // 4 and 8 bytes.
            resultType = DataTypeKind.SByte;

            if (typeDef == publicType.RecvDataConvertTypeDef.None)
            {
                return "";
            }
            else if (typeDef == publicType.RecvDataConvertTypeDef.Int)
            {
                // Only the lengths 1, 2, 3, 4 and 8 are accepted, and any other length returns an
                // empty string. Length 3 maps to a 32-bit read and is widened below.
                if (byteLength == 1)
                {
                    resultType = DataTypeKind.SByte;
                }
                else if (byteLength == 2)
                {
                    resultType = DataTypeKind.Int16;
                }
                else if (byteLength == 3)
                {
                    resultType = DataTypeKind.Int32;
                }
                else if (byteLength == 4)
                {
                    resultType = DataTypeKind.Int32;
                }
                else if (byteLength == 8)
                {
                    resultType = DataTypeKind.Int64;
                }
                else
                {
                    return "";
                }
            }
            else if (typeDef == publicType.RecvDataConvertTypeDef.UInt)
            {
                if (byteLength == 1)
                {
                    resultType = DataTypeKind.Byte;
                }
                else if (byteLength == 2)
                {
                    resultType = DataTypeKind.UInt16;
                }
                else if (byteLength == 3)
                {
                    resultType = DataTypeKind.UInt32;
                }
                else if (byteLength == 4)
                {
                    resultType = DataTypeKind.UInt32;
                }
                else if (byteLength == 8)
                {
                    resultType = DataTypeKind.UInt64;
                }
                else
                {
                    return "";
                }
            }
            else if (typeDef == publicType.RecvDataConvertTypeDef.Float)
            {
                resultType = DataTypeKind.Float;
            }
            else if (typeDef == publicType.RecvDataConvertTypeDef.Double)
            {
                resultType = DataTypeKind.Double;
            }
            else
            {
                return "";
            }

            if (isBcdCompress == true && true == isBcdRearrange)
            {
                buff = buff.Reverse().ToArray();
            }

            // A 3-byte value is padded with one byte at its end, which becomes the most
            // significant byte in a little-endian read. For Int the pad copies the sign bit, so
            // {0xFE,0xFF,0xFF} gets 0xFF and reads as -2. For UInt the pad is zero, so
            // {0x01,0x00,0x80} reads as 8388609.
            if (byteLength == 3)
            {
                if (typeDef == publicType.RecvDataConvertTypeDef.UInt)
                {
                    byte[] additionalByte = new byte[1];
                    buff = buff.Concat(additionalByte).ToArray();
                }
                else if (typeDef == publicType.RecvDataConvertTypeDef.Int)
                {
                    byte[] signByte = new byte[1];
                    if ((buff[2] & 0x80) != 0)
                        signByte[0] = 0xFF;

                    buff = buff.Concat(signByte).ToArray();
                }
            }

            // BitConverter reads from index 0 in the machine's byte order, which is little-endian
            // on x86 and x64, unless the flags reversed the buffer first. Bytes past the type's
            // width are ignored.
            switch (resultType)
            {
                case DataTypeKind.SByte:
                    // SByte and Byte read only buff[0], so 0xFF gives -1 as SByte and 255 as Byte.
                    resultData = (sbyte)buff[0];
                    break;
                case DataTypeKind.Byte:
                    resultData = buff[0];
                    break;
                case DataTypeKind.Int16:
                    resultData = BitConverter.ToInt16(buff, 0);
                    break;
                case DataTypeKind.UInt16:
                    resultData = BitConverter.ToUInt16(buff, 0);
                    break;
                case DataTypeKind.Int32:
                    resultData = BitConverter.ToInt32(buff, 0);
                    break;
                case DataTypeKind.UInt32:
                    resultData = BitConverter.ToUInt32(buff, 0);
                    break;
                case DataTypeKind.Int64:
                    resultData = BitConverter.ToInt64(buff, 0);
                    break;
                case DataTypeKind.UInt64:
                    resultData = BitConverter.ToUInt64(buff, 0);
                    break;
                case DataTypeKind.Float:
                    resultData = BitConverter.ToSingle(buff, 0);
                    break;
                case DataTypeKind.Double:
                    resultData = BitConverter.ToDouble(buff, 0);
                    break;
            }
        }

        var formula = (string)value[5];

        // When Regex.Replace leaves the formula empty, it counts as having no equation, and the
        // decoded value is returned formatted without NCalc.
        if ("" == System.Text.RegularExpressions.Regex.Replace(formula, Module.dm<string>(502655273), "")) // no equation
        {
            return resultData.ToString(Module.dq<string>(177266544));
        }

        try
        {
            // The decoded number is bound as an NCalc parameter so the formula can refer to it.
            // IgnoreCase makes matching of function names case-insensitive.
            var ncalc = new Expression(formula, EvaluateOptions.IgnoreCase);
            ncalc.Parameters[Module.dp<string>(-1356441694)] = resultData;

            // A formula that fails to parse falls back to the decoded value rather than throwing.
            if (ncalc.HasErrors())
            {
                return resultData.ToString(Module.dq<string>(177266544));
            }

            var re = ncalc.Evaluate();

            // 결과가 숫자가 아닐 경우 원본 데이터 리턴
            if (!TextUtil.IsNumericType(re))
            {
                return resultData.ToString(Module.dq<string>(177266544));
            }

            double the_value = System.Convert.ToDouble(re);

            // 결과값이 Infinity일 경우 0으로 처리
            if (double.IsInfinity(the_value))
            {
                the_value = 0;
            }
            // 결과값이 NaN일 경우 0으로 처리
            else if (double.IsNaN(the_value))
            {
                the_value = 0;
            }

            //성공적으로 처리되었을 경우 계산 결과값 리턴
            return the_value.ToString(Module.dm<string>(-1396770344));
        }
        catch
        {
            // Any exception thrown inside Evaluate lands here, and the decoded value is shown
            // instead.
            return resultData.ToString(Module.dq<string>(177266544));
        }
    }
    #endregion

    #region ConvertBack
    /// <summary>
    /// It returns two Binding.DoNothing entries, so no source is ever updated.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return new object[] { System.Windows.Data.Binding.DoNothing, System.Windows.Data.Binding.DoNothing };
    }
    #endregion
}

/// <summary>
/// One entry of the text-line list: TextLinesConverter sets Show when its byte is nonzero and sets
/// Text to the matching label.
/// </summary>
public class TextLineItem : NotifyingObject
{
    #region private
    bool show;

    string text = "";

    bool textShow;
    #endregion

    #region public
    public bool Show
    {
        get
        {
            return show;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref show, value, CreatePropertyChangedAction(), Module.dn<string>(1506776206));
        }
    }
    public string Text
    {
        get
        {
            return text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref text, value, CreatePropertyChangedAction(), Module.dn<string>(-1912788690));

            // Setting Text also recomputes TextShow, so TextShow becomes true only when the new
            // text is non-null and non-empty.
            TextShow = !string.IsNullOrEmpty(value);
        }
    }
    public bool TextShow
    {
        get
        {
            return textShow;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref textShow, value, CreatePropertyChangedAction(), Module.dl<string>(-1787365172));
        }
    }
    #endregion
}

/// <summary>
/// One bit cell built by BitItemsConverter, where Separate is true on the eighth bit of each byte
/// except the last.
/// </summary>
public class BitItem : NotifyingObject
{
    #region private
    bool show;
    bool separate;
    bool textShow;

    string text = "";
    #endregion

    #region public class
    public bool Show
    {
        get
        {
            return show;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref show, value, CreatePropertyChangedAction(), Module.dp<string>(-706152147));
        }
    }
    public bool Separate
    {
        get
        {
            return separate;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref separate, value, CreatePropertyChangedAction(), Module.dp<string>(771633886));
        }
    }
    public string Text
    {
        get
        {
            return text;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref text, value, CreatePropertyChangedAction(), Module.dq<string>(2080568700));

            // The converter's initializer assigns Text last, so TextShow ends up matching the
            // label, and an empty label leaves it false.
            TextShow = !string.IsNullOrEmpty(value);
        }
    }
    public bool TextShow
    {
        get
        {
            return textShow;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref textShow, value, CreatePropertyChangedAction(), Module.dl<string>(-1787365172));
        }
    }
    #endregion
}
