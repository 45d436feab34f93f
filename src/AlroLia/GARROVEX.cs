using System;

namespace AlroLia
{
    /// <summary>
    /// The IF600 holding register map, within the blocks that IF600Window polls. 32-bit values take
    /// two registers, high word first; floats are IEEE-754 single precision.
    ///   0-1   flow (float)                 2   flow unit (index into RateUnitIF)
    ///   3-4   forward total (unsigned 32)  5   forward total unit (index into TotalUnitIF)
    ///   6-7   reverse total (unsigned 32)  8   reverse total unit
    ///   9-13  excitation, electrode, empty pipe, upper limit, lower limit alarms (0 or 1)
    ///   14-15 flow velocity (float)        16-17 flow percentage (float)
    ///   18-19 electrode resistance (float) 20  meter size (pipe diameter, mm)
    ///   56-63 sensor serial number: 16 ASCII characters, two a register, high byte first
    ///   83    datalog interval             0x200-0x205 year, month, day, hour, minute, second
    /// The net total is forward minus reverse and has no register.
    /// </summary>
    public static class GARROVEX
    {
        public static string[] RateUnitIF = { "L/s", "L/min", "L/h", "m³/s", "m³/min", "m³/h" };
        public static string[] TotalUnitIF = { "L", "m³" };

        public static class IF_Flow_Data
        {
            public static float flow;
            public static int flowUnit;
            public static float forwardTotalFlow;
            public static int forwardTotalUnit;
            public static float reverseTotalFlow;
            public static int reverseTotalUnit;
            public static float netTotalFlow;
            public static int excitationAlarm;
            public static int electrodeAlarm;
            public static int emptyPipeAlarm;
            public static int upperLimitAlarm;
            public static int lowerLimitAlarm;
            public static float flowRate;
            public static float flowPercentage;
            public static float electrodeResistance;
            public static float meterSize;
        }

        public static class IF_FlowPrameter
        {
            public static string sensorSn = "";
        }

        public static class Flow_Datalog_Settime
        {
            public static int Interval;
            public static int Year;
            public static int Month;
            public static int Day;
            public static int Hour;
            public static int Minute;
            public static int Sencond;
        }

        /// <summary>
        /// Every register read so far, by address.
        /// </summary>
        private static ushort[] Registers = new ushort[0x206];

        /// <summary>
        /// Takes a block read by function 3 (values[i] is register start + i) into the register
        /// image and decodes every field from it.
        /// </summary>
        public static void IFDataAnalyze(ushort start, ushort length, ushort[] values)
        {
            for (int i = 0; i < length && start + i < Registers.Length; i++)
            {
                Registers[start + i] = values[i];
            }

            IF_Flow_Data.flow = Float(0);
            IF_Flow_Data.flowUnit = Registers[2];
            IF_Flow_Data.forwardTotalFlow = UInt(3);
            IF_Flow_Data.forwardTotalUnit = Registers[5];
            IF_Flow_Data.reverseTotalFlow = UInt(6);
            IF_Flow_Data.reverseTotalUnit = Registers[8];
            IF_Flow_Data.netTotalFlow = (float)((double)UInt(3) - UInt(6));
            IF_Flow_Data.excitationAlarm = Registers[9];
            IF_Flow_Data.electrodeAlarm = Registers[10];
            IF_Flow_Data.emptyPipeAlarm = Registers[11];
            IF_Flow_Data.upperLimitAlarm = Registers[12];
            IF_Flow_Data.lowerLimitAlarm = Registers[13];
            IF_Flow_Data.flowRate = Float(14);
            IF_Flow_Data.flowPercentage = Float(16);
            IF_Flow_Data.electrodeResistance = Float(18);
            IF_Flow_Data.meterSize = Registers[20];

            char[] sn = new char[16];
            for (int i = 0; i < 8; i++)
            {
                sn[2 * i] = (char)(Registers[56 + i] >> 8);
                sn[2 * i + 1] = (char)(Registers[56 + i] & 0xFF);
            }
            IF_FlowPrameter.sensorSn = new string(sn).TrimEnd('\0', ' ');

            Flow_Datalog_Settime.Interval = Registers[83];
            Flow_Datalog_Settime.Year = Registers[0x200];
            Flow_Datalog_Settime.Month = Registers[0x201];
            Flow_Datalog_Settime.Day = Registers[0x202];
            Flow_Datalog_Settime.Hour = Registers[0x203];
            Flow_Datalog_Settime.Minute = Registers[0x204];
            Flow_Datalog_Settime.Sencond = Registers[0x205];
        }

        private static uint UInt(int address)
        {
            return (uint)(Registers[address] << 16 | Registers[address + 1]);
        }

        private static float Float(int address)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(UInt(address)), 0);
        }
    }
}
