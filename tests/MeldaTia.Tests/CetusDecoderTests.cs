/*
 * Builds whole meter replies as hex text, slices each field out at character offsets (two per
 * byte), and checks what CetusDecoder makes of it. Each test first asserts the frame's total
 * length, so a layout slip shows up there rather than as a wrong field. The declared length byte
 * counts the bytes after it up to the checksum.
 */
using System.Linq;
using MeldaTia;
using Xunit;

namespace MeldaTia.Tests
{
    /// <summary>
    /// Each reply is a whole frame, checksum included, cut at the offsets that
    /// CetusWindow.LoRaWanCommunication uses for its length.
    /// </summary>
    public class CetusDecoderTests
    {
        private readonly CetusDecoder decoder = new CetusDecoder();

        /// <summary>
        /// Appends the checksum (sum of the bytes, modulo 256) and the end byte 16.
        /// </summary>
        private static string Frame(string body)
        {
            // Adds the body's bytes: "6810" gives 0x68 + 0x10 = 0x78.
            int sum = Enumerable.Range(0, body.Length / 2).Sum(i => System.Convert.ToInt32(body.Substring(i * 2, 2), 16));
            // The checksum is two upper-case hex digits, so it matches the format of every other
            // field.
            return body + (sum % 256).ToString("X2") + "16";
        }

        [Fact]
        public void MeterInformationReply()
        {
            // The length byte "1B" is 27, the bytes from character 22 to 76. Together with the
            // checksum and "16", that makes 80 characters.
            string reply = Frame("6810" + "12345678" + "001111" + "81" + "1B" + "901F" + "36"
                + "7856341229" + "502300002C" + "7856341235" + "09071413032620" + "04" + "01");
            Assert.Equal(80, reply.Length);

            Assert.Equal("68", decoder.Header(reply.Substring(0, 2)));
            Assert.Equal("12345678", decoder.MeterID(reply.Substring(4, 8)));
            Assert.Equal("27", decoder.Length(reply.Substring(20, 2)));
            // "36" is BCD 36, and one decimal gives 3.6.
            Assert.Equal(3.6f, decoder.Voltage(reply.Substring(26, 2)));
            // "78563412" read low byte first is 12345678, which over 100 is 123456.78. The fifth
            // byte, 29, is litres.
            Assert.Equal((123456.78f, "L"), decoder.ForwardFlow(reply.Substring(28, 10)));
            // "50230000" reversed is 00 00 23 50, giving 2350 and so 23.5. Unit 2C is m³.
            Assert.Equal((23.5f, "m³"), decoder.ReverseFlow(reply.Substring(38, 10)));
            // The same digits over 10000 give 1234.5678, with unit 35, m³/h.
            Assert.Equal((1234.5678f, "m³/h"), decoder.InstantaneousFlow(reply.Substring(48, 10)));
            // "09071413032620" is second 09, minute 07, hour 14, day 13, month 03, then 26 and 20,
            // which are joined as "2026".
            Assert.Equal(("2026", "03", "13", "14", "07", "09"), decoder.TimeDate(reply.Substring(58, 14)));
            // Status 04 is non-zero, so it is an alarm, and bit 2 is set, so the battery is low.
            Assert.Equal(("Alarm", "Battery Low"), decoder.MeterStatus(reply.Substring(72, 2)));
            Assert.Equal("Closed", decoder.ValveStatus(reply.Substring(74, 2)));
            // CheckSum passes its field through, so it is compared with the frame's own checksum.
            Assert.Equal(reply.Substring(76, 2), decoder.CheckSum(reply.Substring(76, 2)));
            Assert.Equal("16", decoder.EndBit(reply.Substring(78, 2)));
        }

        [Fact]
        public void ParameterBlockReply()
        {
            // Makes 23 three-byte slots, each holding i low byte first: "010000" is 1.
            string parameters = string.Concat(Enumerable.Range(1, 23).Select(i => i.ToString("X2") + "0000"));
            // Replaces the slot at characters 42-47 with 0x000539 (1337) and the last slot with
            // 0x123456. The total stays at 138 characters.
            parameters = parameters.Substring(0, 42) + "390500" + parameters.Substring(48, 84) + "563412";
            string reply = Frame("6810" + "12345678" + "001111" + "9A" + "48" + "9A2F" + "36" + parameters);
            // 28 header characters, 138 of parameters and 4 of trailer. The length byte 48 is (166
            // - 22) / 2 = 72 bytes.
            Assert.Equal(170, reply.Length);

            Assert.Equal(1f, decoder.ReadMemoryParameter(reply.Substring(28, 6)));
            Assert.Equal(2f, decoder.ReadMemoryParameter(reply.Substring(34, 6)));
            // The startup value (DataId9), as BSetStartupValue writes it: low byte first.
            Assert.Equal(1337f, decoder.ReadMemoryParameter(reply.Substring(70, 6)));
            // The last slot starts at 28 + 132 = 160.
            Assert.Equal(0x123456, decoder.ReadMemoryParameter(reply.Substring(160, 6)));
            Assert.Equal("16", decoder.EndBit(reply.Substring(168, 2)));
        }

        [Fact]
        public void StaticReply()
        {
            // "00500000" reversed is 00 00 50 00, which is 5000 and so 50.00. The three zero bytes
            // at 38-43 are not read.
            string reply = Frame("6810" + "87654321" + "001111" + "81" + "0E" + "903F" + "36"
                + "0050000029" + "000000" + "5023" + "00");
            Assert.Equal(54, reply.Length);

            Assert.Equal("87654321", decoder.MeterID(reply.Substring(4, 8)));
            Assert.Equal(50f, decoder.Static(reply.Substring(28, 10)));
            Assert.Equal(23.5f, decoder.Temperature(reply.Substring(44, 4)));
            Assert.Equal(("Normal", "Battery OK"), decoder.MeterStatus(reply.Substring(48, 2)));
        }

        [Fact]
        public void CalibrationErrorsReply()
        {
            // Low byte first: 1027 is 0x2710 (10000), 0100 is 1, FFFF is 65535, and 0001 is 0x0100
            // (256).
            string reply = Frame("6810" + "12345678" + "001111" + "B6" + "0A" + "912F" + "1027" + "0100" + "FFFF" + "0001");
            Assert.Equal(46, reply.Length);

            // Low byte first, as BSetForwardError and BSetReverseError write them.
            Assert.Equal(10000f, decoder.ForwardError(reply.Substring(26, 4)));
            Assert.Equal(1f, decoder.ForwardError(reply.Substring(30, 4)));
            Assert.Equal(65535f, decoder.ForwardError(reply.Substring(34, 4)));
            Assert.Equal(256f, decoder.ForwardError(reply.Substring(38, 4)));
        }

        [Fact]
        public void GprsSettingsReply()
        {
            // "0C17FF01" is 12, 23, 255, 1. The eight zero bytes after it pad the frame.
            string reply = Frame("684811111111001111" + "95" + "0F" + "8677" + "00" + "0C17FF01" + "0000000000000000");
            Assert.Equal(56, reply.Length);

            Assert.Equal((12, 23, 255, 1), decoder.GPRSSettings(reply.Substring(28, 8)));
        }

        [Fact]
        public void NbSettingsReply()
        {
            string reply = Frame("684811111111001111" + "95" + "0F" + "8679" + "00" + "0606030000001307" + "00000000");
            Assert.Equal(56, reply.Length);

            // Byte 13 is 19. The eight fields come back in frame order.
            Assert.Equal((6, 6, 3, 0, 0, 0, 19, 7), decoder.SetNewNB(reply.Substring(28, 16)));
        }

        [Fact]
        public void AtsSettingsReplyIsReorderedForTheReader()
        {
            // BSetATS's frame order: upload cycle, time point short, short read interval, EPRI,
            // LMI, mode, SMI, sub-mode, start AM, end AM, start PM, end PM. Mode 03 is the third
            // combo entry, index 2.
            string reply = Frame("684811111111001111" + "95" + "0F" + "8879" + "00" + "0A0B0C0D0E030F0105111317");
            Assert.Equal(56, reply.Length);

            // The bytes 11, 13 and 17 are 17, 19 and 23. Mode 03 less one gives 2.
            Assert.Equal((2, 1, 5, 17, 19, 23, 10, 11, 12, 13, 14, 15), decoder.ATSettings(reply.Substring(28, 24)));
        }

        [Theory]
        [InlineData("29", "L")]
        [InlineData("2C", "m³")]
        [InlineData("32", "L/h")]
        [InlineData("35", "m³/h")]
        [InlineData("2B", "2B")]
        public void UnitCodes(string code, string unit)
        {
            // Only the unit is compared. Code 2B is not in the unit table, so it comes back as it
            // stands.
            Assert.Equal(unit, decoder.ForwardFlow("00010000" + code).Item2);
        }

        [Fact]
        public void StatusAndValveBranches()
        {
            // 01 is non-zero, so it is an alarm, but bit 2 is clear, so the battery is OK.
            Assert.Equal(("Alarm", "Battery OK"), decoder.MeterStatus("01"));
            Assert.Equal("Open", decoder.ValveStatus("00"));
            // Any valve byte other than 00 or 01 is abnormal.
            Assert.Equal("Abnormal", decoder.ValveStatus("03"));
        }
    }
}
