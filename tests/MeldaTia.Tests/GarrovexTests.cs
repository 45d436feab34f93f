/*
 * Writes register blocks the way the poll queue reads them, runs them through IFDataAnalyze, and
 * checks the static fields it sets. The register image and the fields are shared static state. The
 * two tests write disjoint register ranges, 0-55 in one and 56-92 and 0x200-0x205 in the other, so
 * each test's asserts do not depend on the other having run.
 */
using System;
using AlroLia;
using Xunit;

namespace MeldaTia.Tests
{
    /// <summary>
    /// Blocks are fed to IFDataAnalyze the way IF600Window's poll queue reads them: values[i] is
    /// register start + i.
    /// </summary>
    public class GarrovexTests
    {
        private static void PutFloat(ushort[] values, int index, float value)
        {
            // Takes the float's bits as an integer and stores them high word first, as GARROVEX's
            // Float reads them: 12.5f is 0x41480000, giving 0x4148 then 0x0000.
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            values[index] = (ushort)(bits >> 16);
            values[index + 1] = (ushort)bits;
        }

        [Fact]
        public void MeasurementBlock()
        {
            ushort[] values = new ushort[56];
            PutFloat(values, 0, 12.5f);
            values[2] = 5;
            // BSetFWtotalizer_Click's slots for 1000, one a register, as SendFc16 sends them.
            short[] slots = { 0x0000, 0x03E8 };
            values[3] = (ushort)slots[0];
            values[4] = (ushort)slots[1];
            // Unit index 1 is m³ in TotalUnitIF.
            values[5] = 1;
            // Registers 6 and 7 become 0x0001 and 0x0000, which is 65536.
            values[6] = 1;
            values[8] = 1;
            // Register 10 is the electrode alarm and register 13 the lower limit alarm.
            values[10] = 1;
            values[13] = 1;
            PutFloat(values, 14, 1.25f);
            PutFloat(values, 16, 40f);
            PutFloat(values, 18, 3.5f);
            values[20] = 100;

            // The block covers registers 0-55 and stops just before the serial number.
            GARROVEX.IFDataAnalyze(0, 56, values);

            Assert.Equal(12.5f, GARROVEX.IF_Flow_Data.flow);
            Assert.Equal("m³/h", GARROVEX.RateUnitIF[GARROVEX.IF_Flow_Data.flowUnit]);
            Assert.Equal(1000f, GARROVEX.IF_Flow_Data.forwardTotalFlow);
            Assert.Equal("m³", GARROVEX.TotalUnitIF[GARROVEX.IF_Flow_Data.forwardTotalUnit]);
            // High word first: 0x0001 0000.
            Assert.Equal(65536f, GARROVEX.IF_Flow_Data.reverseTotalFlow);
            Assert.Equal("m³", GARROVEX.TotalUnitIF[GARROVEX.IF_Flow_Data.reverseTotalUnit]);
            // 1000 - 65536 is worked out in double, so the net total comes out negative.
            Assert.Equal(-64536f, GARROVEX.IF_Flow_Data.netTotalFlow);
            Assert.Equal(new[] { 0, 1, 0, 0, 1 }, new[] { GARROVEX.IF_Flow_Data.excitationAlarm, GARROVEX.IF_Flow_Data.electrodeAlarm,
                GARROVEX.IF_Flow_Data.emptyPipeAlarm, GARROVEX.IF_Flow_Data.upperLimitAlarm, GARROVEX.IF_Flow_Data.lowerLimitAlarm });
            Assert.Equal(1.25f, GARROVEX.IF_Flow_Data.flowRate);
            Assert.Equal(40f, GARROVEX.IF_Flow_Data.flowPercentage);
            Assert.Equal(3.5f, GARROVEX.IF_Flow_Data.electrodeResistance);
            Assert.Equal(100f, GARROVEX.IF_Flow_Data.meterSize);
        }

        [Fact]
        public void SerialNumberAndClockBlocks()
        {
            ushort[] serial = new ushort[27];
            // Two ASCII characters a register, high byte first. The trailing space and the zero
            // registers after it are trimmed, leaving "IF600-7".
            serial[0] = 'I' << 8 | 'F';
            serial[1] = '6' << 8 | '0';
            serial[2] = '0' << 8 | '-';
            serial[3] = '7' << 8 | ' ';
            GARROVEX.IFDataAnalyze(56, 27, serial);
            // This block starts at 83, so its first value, 15, is the datalog interval.
            GARROVEX.IFDataAnalyze(83, 10, new ushort[] { 15, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
            // Registers 0x200-0x205 hold year, month, day, hour, minute and second in that order.
            GARROVEX.IFDataAnalyze(0x200, 6, new ushort[] { 2026, 12, 13, 17, 5, 9 });

            Assert.Equal("IF600-7", GARROVEX.IF_FlowPrameter.sensorSn);
            Assert.Equal(15, GARROVEX.Flow_Datalog_Settime.Interval);
            Assert.Equal(new[] { 2026, 12, 13, 17, 5, 9 }, new[] { GARROVEX.Flow_Datalog_Settime.Year, GARROVEX.Flow_Datalog_Settime.Month,
                GARROVEX.Flow_Datalog_Settime.Day, GARROVEX.Flow_Datalog_Settime.Hour, GARROVEX.Flow_Datalog_Settime.Minute, GARROVEX.Flow_Datalog_Settime.Sencond });
        }
    }
}
