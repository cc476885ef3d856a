using System;
using System.Text;
using publicType;
using Xunit;

public class ChecksumTests
{
    // Check values over the ASCII bytes of "123456789": the CRC presets give the published check
    // value of their parameter set; SUM, XOR and SUM16 are worked out by hand (byte sum 0x1DD).
    [Theory]
    [InlineData(CheckTypeDef.SUM, 0xDDu, 1)]
    [InlineData(CheckTypeDef.XOR, 0x31u, 1)]
    [InlineData(CheckTypeDef.SUM16, 0x01DDu, 2)]
    [InlineData(CheckTypeDef.CRC8, 0xF4u, 1)]
    [InlineData(CheckTypeDef.CRC8_ITU, 0xA1u, 1)]
    [InlineData(CheckTypeDef.CRC8_ROHC, 0xD0u, 1)]
    [InlineData(CheckTypeDef.CRC8_MAXIM, 0xA1u, 1)]
    [InlineData(CheckTypeDef.CRC16_MAXIM, 0x44C2u, 2)]
    [InlineData(CheckTypeDef.CRC16_USB, 0xB4C8u, 2)]
    [InlineData(CheckTypeDef.CRC16_MODBUS, 0x4B37u, 2)]
    [InlineData(CheckTypeDef.CRC16_CCITT, 0x2189u, 2)]
    [InlineData(CheckTypeDef.CRC16_XMODEM, 0x31C3u, 2)]
    [InlineData(CheckTypeDef.CRC32, 0xCBF43926u, 4)]
    public void PresetGivesItsCheckValueAndByteCount(CheckTypeDef preset, uint expected, int byteCount)
    {
        var check = new ContentCheckL3 { SelectItem = preset };

        object result = CrcCalculator.ComputeChecksum(Encoding.ASCII.GetBytes("123456789"), check);

        Assert.Equal(expected, Convert.ToUInt32(result));
        Assert.Equal(byteCount, check.CheckByteCnt);
    }
}
