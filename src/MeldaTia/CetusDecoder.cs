using System;

namespace MeldaTia
{
    /// <summary>
    /// Decodes the fields that LoRaWanCommunication cuts out of a meter reply. Each field arrives
    /// as hex text, two upper-case digits a byte, bytes in the order received. Multi-byte values
    /// come low byte first, the way the window's own set commands write them, so what is read can
    /// be written back.
    /// </summary>
    public class CetusDecoder
    {
        public string Header(string field) { return field; }
        public string FixedCode1(string field) { return field; }
        public string FixedCode2(string field) { return field; }
        public string ControlCode1(string field) { return field; }
        public string ControlCode2(string field) { return field; }
        public string ControlCode3(string field) { return field; }
        public string CheckSum(string field) { return field; }
        public string EndBit(string field) { return field; }

        /// <summary>
        /// The length byte as a decimal byte count, e.g. "1B" gives "27".
        /// </summary>
        public string Length(string field)
        {
            return Convert.ToInt32(field, 16).ToString();
        }

        /// <summary>
        /// The ID stays as received, since MeterIDSetInMessage and BMeterIDSet send it back as it
        /// stands.
        /// </summary>
        public string MeterID(string field) { return field; }

        /// <summary>
        /// One BCD byte with one decimal: "36" gives 3.6.
        /// </summary>
        public float Voltage(string field)
        {
            return (float)(Bcd(field) / 10.0);
        }

        public (float, string) ForwardFlow(string field)
        {
            return (Static(field), Unit(field.Substring(8, 2)));
        }

        public (float, string) ReverseFlow(string field)
        {
            return ForwardFlow(field);
        }

        /// <summary>
        /// Laid out like ForwardFlow, with four decimals: "78563412" gives 1234.5678.
        /// </summary>
        public (float, string) InstantaneousFlow(string field)
        {
            return ((float)(Bcd(field.Substring(0, 8)) / 10000.0), Unit(field.Substring(8, 2)));
        }

        /// <summary>
        /// Four BCD bytes, low byte first, two decimals: "78563412" gives 123456.78. A fifth byte,
        /// the unit, is not read.
        /// </summary>
        public float Static(string field)
        {
            return (float)(Bcd(field.Substring(0, 8)) / 100.0);
        }

        /// <summary>
        /// Two BCD bytes, low byte first, two decimals: "5023" gives 23.50.
        /// </summary>
        public float Temperature(string field)
        {
            return (float)(Bcd(field) / 100.0);
        }

        /// <summary>
        /// Seven bytes in BTimeDateSet's order: seconds, minutes, hours, day, month, the year's last
        /// two digits, then its first two. Returned as year, month, day, hour, minute, second.
        /// </summary>
        public (string, string, string, string, string, string) TimeDate(string field)
        {
            return (field.Substring(12, 2) + field.Substring(10, 2), field.Substring(8, 2), field.Substring(6, 2),
                    field.Substring(4, 2), field.Substring(2, 2), field.Substring(0, 2));
        }

        /// <summary>
        /// Any set bit is an alarm; bit 2 (04) is the low battery flag.
        /// </summary>
        public (string, string) MeterStatus(string field)
        {
            int status = Convert.ToInt32(field, 16);
            return (status == 0 ? "Normal" : "Alarm", (status & 0x04) != 0 ? "Battery Low" : "Battery OK");
        }

        public string ValveStatus(string field)
        {
            if (field == "00") return "Open";
            if (field == "01") return "Closed";
            return "Abnormal";
        }

        /// <summary>
        /// Two bytes, low byte first, as BSetForwardError and BSetReverseError send them: "1027"
        /// gives 10000.
        /// </summary>
        public float ForwardError(string field)
        {
            return LowByteFirst(field);
        }

        /// <summary>
        /// Three bytes, unsigned, low byte first, as BSetStartupValue sends the startup value:
        /// "390500" gives 1337.
        /// </summary>
        public float ReadMemoryParameter(string field)
        {
            return LowByteFirst(field);
        }

        /// <summary>
        /// Upload circle, upload time, battery power circle, external power circle, one byte each.
        /// </summary>
        public (int, int, int, int) GPRSSettings(string field)
        {
            return (Byte(field, 0), Byte(field, 1), Byte(field, 2), Byte(field, 3));
        }

        /// <summary>
        /// The eight NB fields, one byte each, in BSetNewNB's frame order.
        /// </summary>
        public (int, int, int, int, int, int, int, int) SetNewNB(string field)
        {
            return (Byte(field, 0), Byte(field, 1), Byte(field, 2), Byte(field, 3),
                    Byte(field, 4), Byte(field, 5), Byte(field, 6), Byte(field, 7));
        }

        /// <summary>
        /// Reads BSetATS's frame order (upload cycle, time point short, short read interval, EPRI,
        /// LMI, mode, SMI, sub-mode, start AM, end AM, start PM, end PM) and returns mode, sub-mode,
        /// start AM, end AM, start PM, end PM, upload cycle, time point short, short read interval,
        /// EPRI, LMI, SMI. BSetATS sends the mode's combo index plus one, so the mode comes back as
        /// the byte less one.
        /// </summary>
        public (int, int, int, int, int, int, int, int, int, int, int, int) ATSettings(string field)
        {
            return (Byte(field, 5) - 1, Byte(field, 7), Byte(field, 8), Byte(field, 9), Byte(field, 10), Byte(field, 11),
                    Byte(field, 0), Byte(field, 1), Byte(field, 2), Byte(field, 3), Byte(field, 4), Byte(field, 6));
        }

        private static string Unit(string code)
        {
            switch (code)
            {
                case "29": return "L";
                case "2C": return "m³";
                case "32": return "L/h";
                case "35": return "m³/h";
                default: return code;
            }
        }

        /// <summary>
        /// Reads BCD bytes low byte first: "7856" gives 5678.
        /// </summary>
        private static long Bcd(string field)
        {
            long value = 0;
            for (int i = field.Length - 2; i >= 0; i -= 2)
            {
                value = value * 10 + Convert.ToInt32(field.Substring(i, 1), 16);
                value = value * 10 + Convert.ToInt32(field.Substring(i + 1, 1), 16);
            }
            return value;
        }

        private static long LowByteFirst(string field)
        {
            long value = 0;
            for (int i = field.Length - 2; i >= 0; i -= 2)
            {
                value = value * 256 + Convert.ToInt32(field.Substring(i, 2), 16);
            }
            return value;
        }

        private static int Byte(string field, int index)
        {
            return Convert.ToInt32(field.Substring(index * 2, 2), 16);
        }
    }
}
