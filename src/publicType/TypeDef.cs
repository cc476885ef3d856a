/*
 * Declares the option sets for the send and receive protocol settings: the kinds of frame field,
 * checksum algorithms, ways to convert received bytes, refresh and text encoding modes, and error
 * codes for layout and expression checks.
 */
namespace publicType
{
    public enum TailTypeDef
    {
        NONE,
        CR,
        LF,
        CRLF
    }

    public enum CheckTypeDef
    {
        SUM,
        /// <summary>
        /// SUM8 is another name for SUM, so both hold the value 0 and cannot be told apart once
        /// stored.
        /// </summary>
        SUM8 = SUM,
        XOR,
        SUM16,
        CRC8,
        CRC8_ITU,
        CRC8_ROHC,
        CRC8_MAXIM,
        CRC16_MAXIM,
        CRC16_USB,
        CRC16_MODBUS,
        CRC16_CCITT,
        CRC16_XMODEM,
        CRC32,
        CRC_CUSTOM
    }

    public enum CreateControlTypeDef
    {
        None,
        Checkbox,
        Int,
        UInt,
        Float,
        Double,
        BCD,
        Radiobox,
        Switch,
        Enum
    }

    public enum HexFieldTypeDef
    {
        CustomByte1,
        CustomByte2,
        CustomByte3,
        CustomByte4,
        CustomByte8,
        Msgid,
        Nummber,
        Msglen,
        Check
    }

    /// <summary>
    /// PacketRecvL1Wrapper finds a frame by its Head and takes the CustomArrayAny length from
    /// Msglen. It compares the Msgid and Tail bytes with the set ones and recomputes Check. It also
    /// expects Nummber to rise by one in each frame.
    /// </summary>
    public enum RecvHexFieldTypeDef
    {
        Head,
        Nummber,
        Msgid,
        Msglen,
        CustomByte1,
        CustomByte2,
        CustomByte3,
        CustomByte4,
        CustomByte8,
        CustomArray,
        CustomArrayAny,
        Check,
        Tail
    }

    /// <summary>
    /// Int, UInt, Float, Double and BCD are decoded into a field's Number and can share the first
    /// curve tab; each Fifo field gets a curve tab of its own.
    /// </summary>
    public enum RecvDataConvertTypeDef
    {
        None,
        Int,
        UInt,
        Float,
        Double,
        BCD,
        Enum,
        ByteIndicator,
        BitIndicator,
        Fifo,
        // Byte counts that ValueNameMultiConverter compares its data type with.
        Int16 = 2,
        /// <summary>
        /// With Int16 above, these take the values of UInt (2), Float (3), Double (4) and
        /// BitIndicator (8), so each pair is a single value.
        /// </summary>
        Int24 = 3,
        Int32 = 4,
        UInt32 = 8
    }

    public enum RefreshSet
    {
        RealTime,
        /// <summary>
        /// Auto and Limit share RealTime's value 0, and None below shares OffRefresh's value 2.
        /// </summary>
        Auto = RealTime,
        Limit = RealTime,
        Delay,
        OffRefresh,
        None = OffRefresh
    }

    public enum EncodeSet
    {
        GB2312,
        UTF8,
        ASCII
    }

    public enum RecvHexErroTypeDef
    {
        None,
        NoContent,
        NoHead,
        HeadMore,
        NumberMore,
        IdMore,
        LenMore,
        AnyMore,
        TailMore,
        AnyButNoLen,
        MsgLenSBigE,
        CheckSBigE,
        CheckRangeBeforeId,
        AnyOutLen,
        NoTailAndCheck
    }

    public enum RecvTxtErroTypeDef
    {
        None,
        NoContent,
        NoHeadAndTail,
        NoSplit,
        NoMatchText
    }

    public enum ExpErrType
    {
        Success,
        ErrNull,
        ErrWithOutX,
        ErrHasError
    }

    public enum ParseTxtModeType
    {
        ModeMatch,
        ModeSplit
    }

    public enum ControlPannel
    {
        Basic,
        Init,
        Cycle
    }

    public enum curvetype
    {
    }
}
