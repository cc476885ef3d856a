using System.Linq;
using System.Threading;
using publicType;
using Xunit;

public class SendPacketTests
{
    static HexFieldContentL2 Field(HexFieldTypeDef type, params byte[] data)
    {
        var field = new HexFieldContentL2 { HexType = type };
        field.HexData = data;
        return field;
    }

    // AA | length of fields 0..3 | 01 02 | checksum of fields 0..2, added to an enabled packet.
    static PacketSendL1 Packet(CheckTypeDef algorithm, int lengthBytes, bool bigEndian)
    {
        var length = Field(HexFieldTypeDef.Msglen);
        length.CntLimit = lengthBytes;
        length.MsgLen.RangEnd = 3;
        length.IsBigEndian = bigEndian;
        var check = Field(HexFieldTypeDef.Check);
        check.Check.SelectItem = algorithm;
        check.Check.RangEnd = 2;
        check.IsBigEndian = bigEndian;

        var packet = new PacketSendL1 { Enable = true };
        packet.hexFieldContent.Add(Field(HexFieldTypeDef.CustomByte1, 0xAA));
        packet.hexFieldContent.Add(length);
        packet.hexFieldContent.Add(Field(HexFieldTypeDef.CustomByte2, 0x01, 0x02));
        packet.hexFieldContent.Add(check);
        return packet;
    }

    // SUM of AA 05 01 02 is B2. Two-byte length 7 and CRC16/MODBUS 0x880D of AA 00 07 01 02 are
    // split low byte first (07 00, 0D 88) and reversed for big-endian.
    [Theory]
    [InlineData(CheckTypeDef.SUM, 1, false, new byte[] { 0xAA, 0x05, 0x01, 0x02, 0xB2 })]
    [InlineData(CheckTypeDef.CRC16_MODBUS, 2, true, new byte[] { 0xAA, 0x00, 0x07, 0x01, 0x02, 0x88, 0x0D })]
    public void AddingFieldsComputesLengthAndChecksum(CheckTypeDef algorithm, int lengthBytes, bool bigEndian, byte[] expected)
    {
        Assert.Equal(expected, Packet(algorithm, lengthBytes, bigEndian).HexByteData);
    }

    // Editing a field's bytes recomputes the packet on the background STA queue.
    [Fact]
    public void EditingAFieldRecomputesThePacket()
    {
        var packet = Packet(CheckTypeDef.CRC16_MODBUS, 2, true);
        var expected = new byte[] { 0xAA, 0x00, 0x07, 0x03, 0x04, 0xEA, 0x8C };

        packet.hexFieldContent[2].HexData = new byte[] { 0x03, 0x04 };

        Assert.True(SpinWait.SpinUntil(() => packet.HexByteData.SequenceEqual(expected), 5000));
    }

    // Choosing a control type for a field asks for the packet's control strip to be rebuilt.
    [Fact]
    public void ControlTypeChangeRebuildsTheControlStrip()
    {
        var packet = new PacketSendL1();
        var field = Field(HexFieldTypeDef.CustomByte1, 0x01);
        packet.hexFieldContent.Add(field);
        int rebuilds = 0;
        packet.ControlCreateEvent += () => rebuilds++;

        field.CreateControl.SelectItem = CreateControlTypeDef.Checkbox;

        Assert.Equal(1, rebuilds);
    }

    [Theory]
    [InlineData("Port", "Port1")]
    [InlineData("Port09", "Port10")]
    [InlineData("a99999999999", "a99999999999")]
    public void IncrementTrailingNumber(string name, string expected)
    {
        Assert.Equal(expected, TextUtil.IncrementTrailingNumber(name));
    }
}
