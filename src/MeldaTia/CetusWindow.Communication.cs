/*
 * Sends hex command frames to a meter over a serial port and shows the decoded reply in the
 * window's controls. Button handlers clear their controls and the shared receive buffer, then pass
 * a frame to LoRaWanCommunication; the frame is either fixed text or built by MeterIDSetInMessage
 * with CalculateChecksum. LoRaWanCommunication writes the bytes and waits 750 ms while
 * DataReceivedHandler appends incoming bytes as hex text under hexStringLock. It then picks a
 * decoding layout by the reply's length in hex characters and, for some layouts, by addressMsg,
 * and finally empties the buffer. MeterIDUniq is filled from decoded replies and used by later
 * addressed frames, while addressMsg keeps its value between calls and so steers how later replies
 * are parsed.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace MeldaTia
{
    public partial class CetusWindow : Window
    {

        /// <summary>
        /// Sends one command and decodes whatever reply has collected after a fixed wait, all on
        /// the calling thread, which must be the window's UI thread because the method sets control
        /// properties directly. Message must be an even-length string of hex digits, and each pair
        /// becomes one byte, so "6810" goes out as 0x68 then 0x10. The reply layout is chosen by
        /// its length in hex characters, which is twice its byte count, and for some layouts also
        /// by addressMsg.
        /// </summary>
        private void LoRaWanCommunication(string Message)
        {
            // Only the four exception types below are handled; any other, such as a
            // FormatException from a non-hex pair, leaves the method.
            try
            {
                // Convert hex string to byte array
                byte[] buffer = new byte[Message.Length / 2];
                // With an odd-length Message the last Substring(i, 2) runs past the end and throws
                // ArgumentOutOfRangeException, which the ArgumentException catch below absorbs
                // before anything is written to the port.
                for (int i = 0; i < Message.Length; i += 2)
                {
                    string byteValue = Message.Substring(i, 2);
                    // Base-16 parsing accepts upper and lower case digits, so frames whose
                    // checksum came out of CalculateChecksum in lowercase still convert.
                    buffer[i / 2] = Convert.ToByte(byteValue, 16);
                }
                port.Write(buffer, 0, buffer.Length);
                // Blocks the calling thread for 750 ms, the only window in which the reply can
                // arrive before it is parsed. A reply still incomplete after that has a length
                // matching none of the cases below, so nothing is decoded and the partial bytes
                // are dropped by the reset at the end.
                Task.Delay(750).Wait();
                // DataReceivedHandler appends to hexStringBuilder from the serial port's event
                // thread under hexStringLock. Everything below reads and replaces that shared
                // buffer under the same lock, so no bytes are appended meanwhile.
                lock (hexStringLock)
                {
                    // The raw hex reply is shown in three places before any length check, so even
                    // an unrecognised or partial reply is visible.
                    TBTempStatic_Copy1.Text = hexStringBuilder.ToString();
                    LParaReceiveData.Content = "Receiving Data: " + hexStringBuilder.ToString();
                    LGPRSRecieving.Content = hexStringBuilder.ToString();

                    // 46 hex characters is a 23-byte reply, decoded only while addressMsg holds
                    // one of the two values tested below. Both layouts share the header through
                    // offset 25, then carry four 2-byte values at 26, 30, 34 and 38, then the
                    // checksum at 42 and the end byte at 44.
                    if (hexStringBuilder.Length == 46)
                    {
                        if (addressMsg == "3603912F00")
                        {
                            // Offsets count hex characters, two per byte: the header is byte 0 at
                            // characters 0–1 and the first fixed code is byte 1 at characters 2–3.
                            string HeaderMessage = hexStringBuilder.ToString().Substring(0, 2);
                            string Header = DecodeCetusData.Header(HeaderMessage);
                            string FixedCode1 = hexStringBuilder.ToString().Substring(2, 2);
                            string FixedCode = DecodeCetusData.FixedCode1(FixedCode1);
                            // The meter ID is 4 bytes at characters 4–11, followed by a 3-byte
                            // fixed code at 12–17; in this branch none of the header fields reach
                            // a control.
                            string MeterID = hexStringBuilder.ToString().Substring(4, 8);
                            string MeterIDDecoded = DecodeCetusData.MeterID(MeterID);
                            string FixedCode2 = hexStringBuilder.ToString().Substring(12, 6);
                            string FixedCodeDecoded2 = DecodeCetusData.FixedCode2(FixedCode2);
                            string ControlCode1 = hexStringBuilder.ToString().Substring(18, 2);
                            string ControlCodeDecoded1 = DecodeCetusData.ControlCode1(ControlCode1);
                            string Length = hexStringBuilder.ToString().Substring(20, 2);
                            string LengthDecoded = DecodeCetusData.Length(Length);
                            string ControlCode2 = hexStringBuilder.ToString().Substring(22, 2);
                            string ControlCodeDecoded2 = DecodeCetusData.ControlCode2(ControlCode2);
                            string ControlCode3 = hexStringBuilder.ToString().Substring(24, 2);
                            string ControlCodeDecoded3 = DecodeCetusData.ControlCode3(ControlCode3);

                            // Each 4-character slice is 2 bytes, so the four values occupy
                            // characters 26–29, 30–33, 34–37 and 38–41.
                            string ForwardError1 = hexStringBuilder.ToString().Substring(26, 4);
                            // float.ToString uses the current culture, so the decimal separator
                            // shown follows the system settings.
                            float ForwardError1Decoded = DecodeCetusData.ForwardError(ForwardError1);
                            TBFwErr1.Text = ForwardError1Decoded.ToString();
                            string ForwardError2 = hexStringBuilder.ToString().Substring(30, 4);
                            float ForwardError2Decoded = DecodeCetusData.ForwardError(ForwardError2);
                            TBFwErr2.Text = ForwardError2Decoded.ToString();

                            string ForwardError3 = hexStringBuilder.ToString().Substring(34, 4);
                            float ForwardError3Decoded = DecodeCetusData.ForwardError(ForwardError3);
                            TBFwErr3.Text = ForwardError3Decoded.ToString();

                            string ForwardError4 = hexStringBuilder.ToString().Substring(38, 4);
                            float ForwardError4Decoded = DecodeCetusData.ForwardError(ForwardError4);
                            TBFwErr4.Text = ForwardError4Decoded.ToString();

                            string CheckSum = hexStringBuilder.ToString().Substring(42, 2);
                            string CheckSumDecoded = DecodeCetusData.CheckSum(CheckSum);

                            string EndBit = hexStringBuilder.ToString().Substring(44, 2);
                            string EndBitDecoded = DecodeCetusData.EndBit(EndBit);
                        }

                        // Same layout as the branch above, decoded the same way, but the four
                        // values go to the reverse-error text boxes instead.
                        if (addressMsg == "3603923F00")
                        {
                            string HeaderMessage = hexStringBuilder.ToString().Substring(0, 2);
                            string Header = DecodeCetusData.Header(HeaderMessage);
                            string FixedCode1 = hexStringBuilder.ToString().Substring(2, 2);
                            string FixedCode = DecodeCetusData.FixedCode1(FixedCode1);
                            string MeterID = hexStringBuilder.ToString().Substring(4, 8);
                            string MeterIDDecoded = DecodeCetusData.MeterID(MeterID);
                            string FixedCode2 = hexStringBuilder.ToString().Substring(12, 6);
                            string FixedCodeDecoded2 = DecodeCetusData.FixedCode2(FixedCode2);
                            string ControlCode1 = hexStringBuilder.ToString().Substring(18, 2);
                            string ControlCodeDecoded1 = DecodeCetusData.ControlCode1(ControlCode1);
                            string Length = hexStringBuilder.ToString().Substring(20, 2);
                            string LengthDecoded = DecodeCetusData.Length(Length);
                            string ControlCode2 = hexStringBuilder.ToString().Substring(22, 2);
                            string ControlCodeDecoded2 = DecodeCetusData.ControlCode2(ControlCode2);
                            string ControlCode3 = hexStringBuilder.ToString().Substring(24, 2);
                            string ControlCodeDecoded3 = DecodeCetusData.ControlCode3(ControlCode3);

                            string ReverseError1 = hexStringBuilder.ToString().Substring(26, 4);
                            float RevErr1Decoded = DecodeCetusData.ForwardError(ReverseError1);
                            TBRevErr1.Text = RevErr1Decoded.ToString();

                            string ReverseError2 = hexStringBuilder.ToString().Substring(30, 4);
                            float RevErr2Decoded = DecodeCetusData.ForwardError(ReverseError2);
                            TBRevErr2.Text = RevErr2Decoded.ToString();

                            string ReverseError3 = hexStringBuilder.ToString().Substring(34, 4);
                            float RevErr3Decoded = DecodeCetusData.ForwardError(ReverseError3);
                            TBRevErr3.Text = RevErr3Decoded.ToString();

                            string ReverseError4 = hexStringBuilder.ToString().Substring(38, 4);
                            float RevErr4Decoded = DecodeCetusData.ForwardError(ReverseError4);
                            TBRevErr4.Text = RevErr4Decoded.ToString();

                            string CheckSum = hexStringBuilder.ToString().Substring(42, 2);
                            string CheckSumDecoded = DecodeCetusData.CheckSum(CheckSum);

                            string EndBit = hexStringBuilder.ToString().Substring(44, 2);
                            string EndBitDecoded = DecodeCetusData.EndBit(EndBit);
                        }
                    }

                    // 54 characters is a 27-byte reply, decoded whatever addressMsg holds. The
                    // meter ID at characters 4–11 is copied into five text boxes and into
                    // MeterIDUniq, which MeterIDSetInMessage later puts into addressed frames.
                    if (hexStringBuilder.Length == 54)
                    {
                        string HeaderMessage = hexStringBuilder.ToString().Substring(0, 2);
                        string Header = DecodeCetusData.Header(HeaderMessage);
                        string FixedCode1 = hexStringBuilder.ToString().Substring(2, 2);
                        string FixedCode = DecodeCetusData.FixedCode1(FixedCode1);
                        string MeterID = hexStringBuilder.ToString().Substring(4, 8);
                        string MeterIDDecoded = DecodeCetusData.MeterID(MeterID);
                        TBMeterIDStatic.Text = MeterIDDecoded;
                        TBMeterIDSet.Text = MeterIDDecoded;
                        TBLMeterIDSet.Text = MeterIDDecoded;
                        TBGPSMeterID.Text = MeterIDDecoded;
                        TBMeterIDProprtyEditor.Text = MeterIDDecoded;
                        MeterIDUniq = MeterIDDecoded;

                        string FixedCode2 = hexStringBuilder.ToString().Substring(12, 6);
                        string FixedCodeDecoded2 = DecodeCetusData.FixedCode2(FixedCode2);
                        string ControlCode1 = hexStringBuilder.ToString().Substring(18, 2);
                        string ControlCodeDecoded1 = DecodeCetusData.ControlCode1(ControlCode1);
                        string Length = hexStringBuilder.ToString().Substring(20, 2);
                        string LengthDecoded = DecodeCetusData.Length(Length);
                        string ControlCode2 = hexStringBuilder.ToString().Substring(22, 2);
                        string ControlCodeDecoded2 = DecodeCetusData.ControlCode2(ControlCode2);
                        string ControlCode3 = hexStringBuilder.ToString().Substring(24, 2);
                        string ControlCodeDecoded3 = DecodeCetusData.ControlCode3(ControlCode3);
                        string DataId1 = hexStringBuilder.ToString().Substring(26, 2);
                        float DataId1Decoded = DecodeCetusData.Voltage(DataId1);
                        // A 10-character (5-byte) value at 28–37; the next slice starts at 44, so
                        // characters 38–43 are not read.
                        string DataId2 = hexStringBuilder.ToString().Substring(28, 10);
                        float DataId2Decoded = DecodeCetusData.Static(DataId2);
                        TBStatic.Text = DataId2Decoded.ToString();
                        string DataId3 = hexStringBuilder.ToString().Substring(44, 4);
                        float TempDecoded = DecodeCetusData.Temperature(DataId3);
                        // The " C" suffix is added here; TempDecoded itself is a bare number.
                        TBTempStatic.Text = TempDecoded.ToString() + " C";
                        string DataId4 = hexStringBuilder.ToString().Substring(48, 2);
                        // MeterStatus returns a pair of strings, joined with a space for display.
                        var (MSDecoded, MeSDecoded) = DecodeCetusData.MeterStatus(DataId4);
                        TBStatusStatic.Text = MSDecoded + " " + MeSDecoded;
                        string DataId5 = hexStringBuilder.ToString().Substring(50, 2);
                        string DataId5Decoded = DecodeCetusData.CheckSum(DataId5);
                        string DataId6 = hexStringBuilder.ToString().Substring(52, 2);
                        string DataId6Decoded = DecodeCetusData.EndBit(DataId6);
                    }

                    // 80 characters is a 40-byte reply: voltage at 26, forward total at 28,
                    // reverse total at 38 and instantaneous flow at 48 (10 characters each), clock
                    // at 58 (14 characters, 7 bytes), status at 72, valve at 74, checksum at 76
                    // and end byte at 78, which ends exactly at 80.
                    if (hexStringBuilder.Length == 80)
                    {
                        string HeaderMessage = hexStringBuilder.ToString().Substring(0, 2);
                        string Header = DecodeCetusData.Header(HeaderMessage);
                        string FixedCode1 = hexStringBuilder.ToString().Substring(2, 2);
                        string FixedCode = DecodeCetusData.FixedCode1(FixedCode1);
                        string MeterID = hexStringBuilder.ToString().Substring(4, 8);
                        string MeterIDDecoded = DecodeCetusData.MeterID(MeterID);
                        TBMeterID.Text = MeterIDDecoded;
                        TBLMeterIDSet.Text = MeterIDDecoded;
                        // As in the 54-character case, this reply also refreshes MeterIDUniq for
                        // later addressed frames.
                        MeterIDUniq = MeterIDDecoded;
                        TBGPSMeterID.Text = MeterIDDecoded;
                        TBMeterIDProprtyEditor.Text = MeterIDDecoded;
                        TBMeterIDSet.Text = MeterIDDecoded;

                        string FixedCode2 = hexStringBuilder.ToString().Substring(12, 6);
                        string FixedCodeDecoded2 = DecodeCetusData.FixedCode2(FixedCode2);
                        string ControlCode1 = hexStringBuilder.ToString().Substring(18, 2);
                        string ControlCodeDecoded1 = DecodeCetusData.ControlCode1(ControlCode1);
                        string Length = hexStringBuilder.ToString().Substring(20, 2);
                        string LengthDecoded = DecodeCetusData.Length(Length);
                        string ControlCode2 = hexStringBuilder.ToString().Substring(22, 2);
                        string ControlCodeDecoded2 = DecodeCetusData.ControlCode2(ControlCode2);
                        string ControlCode3 = hexStringBuilder.ToString().Substring(24, 2);
                        string ControlCodeDecoded3 = DecodeCetusData.ControlCode3(ControlCode3);
                        string DataId1 = hexStringBuilder.ToString().Substring(26, 2);
                        float DataId1Decoded = DecodeCetusData.Voltage(DataId1);
                        // The unit is fixed text here rather than taken from the reply.
                        TBVoltage.Text = DataId1Decoded.ToString();
                        TBVoltageUnit.Text = "V";

                        string DataId2 = hexStringBuilder.ToString().Substring(28, 10);
                        // ForwardFlow returns the number and its unit text as a pair; the number
                        // is also copied into TBForwardSet.
                        var (ForwardDecoded, ForwardUnitDecoded) = DecodeCetusData.ForwardFlow(DataId2);
                        TBForwardVolume.Text = ForwardDecoded.ToString();
                        TBForwardSet.Text = ForwardDecoded.ToString();
                        TBForwardUnit.Text = ForwardUnitDecoded;

                        string ReverseFlowData = hexStringBuilder.ToString().Substring(38, 10);
                        var (ReverseDecoded, ReverseUnitDecoded) = DecodeCetusData.ReverseFlow(ReverseFlowData);
                        TBReverseVolume.Text = ReverseDecoded.ToString();
                        TBReverseSet.Text = ReverseDecoded.ToString();
                        TBReverseUnit.Text = ReverseUnitDecoded;
                        // Net volume is computed here, not read from the reply: forward 12.5 and
                        // reverse 2.0 give 10.5. It is shown with the forward unit only, so the
                        // figure holds only when both totals use that unit.
                        float NetVolumeDecoded = ForwardDecoded - ReverseDecoded;
                        TBNetVolume.Text = NetVolumeDecoded.ToString();
                        TBNetUnit.Text = ForwardUnitDecoded;

                        string DataId5 = hexStringBuilder.ToString().Substring(48, 10);
                        // The third 10-character field, at 48–57, carries its own unit text.
                        var (InstantaneousFlowDecoded, InstantaneousFlowUnitDecoded) = DecodeCetusData.InstantaneousFlow(DataId5);
                        TBInstantFlowRate.Text = InstantaneousFlowDecoded.ToString();
                        TBInstantFlowUnit.Text = InstantaneousFlowUnitDecoded;

                        string Time = hexStringBuilder.ToString().Substring(58, 14);
                        // Seven bytes at 58–71 decode to six parts, joined below as
                        // year-month-date hour:minute:second with no padding added here.
                        var (YearDecoded, MonthDecoded, DateDecoded, HourDecoded, MinuteDecoded, SecondDecoded) = DecodeCetusData.TimeDate(Time);
                        TBMeterTime1.Text = YearDecoded + "-" + MonthDecoded + "-" + DateDecoded + " " + HourDecoded + ":" + MinuteDecoded + ":" + SecondDecoded;
                        string DataId6 = hexStringBuilder.ToString().Substring(72, 2);
                        var (MeterStatusDecoded, MeterExceptionDecoded) = DecodeCetusData.MeterStatus(DataId6);
                        TBSystemStatus.Text = MeterStatusDecoded + " " + MeterExceptionDecoded;
                        string Valve = hexStringBuilder.ToString().Substring(74, 2);
                        // The decoded valve state is not shown by this branch.
                        string ValveDecoded = DecodeCetusData.ValveStatus(Valve);

                        string CheckSum = hexStringBuilder.ToString().Substring(76, 2);
                        string CheckSumDecoded = DecodeCetusData.CheckSum(CheckSum);

                        string EndBit = hexStringBuilder.ToString().Substring(78, 2);
                        string EndBitDecoded = DecodeCetusData.EndBit(EndBit);
                    }

                    // 170 characters is an 85-byte reply: 23 parameter values of 3 bytes (6
                    // characters) each, from offset 28 through 165, then the checksum at 166 and
                    // the end byte at 168. For example the ninth value, DataId10, starts at 28 + 8
                    // × 6 = 76.
                    if (hexStringBuilder.Length == 170)
                    {
                        string HeaderMessage = hexStringBuilder.ToString().Substring(0, 2);
                        string Header = DecodeCetusData.Header(HeaderMessage);
                        string FixedCode1 = hexStringBuilder.ToString().Substring(2, 2);
                        string FixedCode = DecodeCetusData.FixedCode1(FixedCode1);
                        string MeterID = hexStringBuilder.ToString().Substring(4, 8);
                        string MeterIDDecoded = DecodeCetusData.MeterID(MeterID);
                        TBMeterIDParameter.Text = MeterIDDecoded;
                        MeterIDUniq = MeterIDDecoded;
                        TBMeterIDProprtyEditor.Text = MeterIDDecoded;
                        TBGPSMeterID.Text = MeterIDDecoded;
                        TBMeterIDSet.Text = MeterIDDecoded;
                        TBLMeterIDSet.Text = MeterIDDecoded;

                        string FixedCode2 = hexStringBuilder.ToString().Substring(12, 6);
                        string FixedCodeDecoded2 = DecodeCetusData.FixedCode2(FixedCode2);
                        string ControlCode1 = hexStringBuilder.ToString().Substring(18, 2);
                        string ControlCodeDecoded1 = DecodeCetusData.ControlCode1(ControlCode1);
                        string Length = hexStringBuilder.ToString().Substring(20, 2);
                        string LengthDecoded = DecodeCetusData.Length(Length);
                        string ControlCode2 = hexStringBuilder.ToString().Substring(22, 2);
                        string ControlCodeDecoded2 = DecodeCetusData.ControlCode2(ControlCode2);
                        string ControlCode3 = hexStringBuilder.ToString().Substring(24, 2);
                        string ControlCodeDecoded3 = DecodeCetusData.ControlCode3(ControlCode3);
                        string DataId1 = hexStringBuilder.ToString().Substring(26, 2);
                        float DataId1Decoded = DecodeCetusData.Voltage(DataId1);
                        string DataId2 = hexStringBuilder.ToString().Substring(28, 6);
                        float DataId2Decoded = DecodeCetusData.ReadMemoryParameter(DataId2);
                        TBFlow1.Text = DataId2Decoded.ToString();
                        string DataId3 = hexStringBuilder.ToString().Substring(34, 6);
                        float DataId3Decoded = DecodeCetusData.ReadMemoryParameter(DataId3);
                        TBFlow2.Text = DataId3Decoded.ToString();
                        string DataId4 = hexStringBuilder.ToString().Substring(40, 6);
                        float DataId4Decoded = DecodeCetusData.ReadMemoryParameter(DataId4);
                        TBFlow3.Text = DataId4Decoded.ToString();
                        string DataId5 = hexStringBuilder.ToString().Substring(46, 6);
                        float DataId5Decoded = DecodeCetusData.ReadMemoryParameter(DataId5);
                        TBFlow4.Text = DataId5Decoded.ToString();
                        string DataId6 = hexStringBuilder.ToString().Substring(52, 6);
                        float DataId6Decoded = DecodeCetusData.ReadMemoryParameter(DataId6);
                        TBT1Com.Text = DataId6Decoded.ToString();
                        string DataId7 = hexStringBuilder.ToString().Substring(58, 6);
                        float DataId7Decoded = DecodeCetusData.ReadMemoryParameter(DataId7);
                        TBT2Com.Text = DataId7Decoded.ToString();
                        string DataId8 = hexStringBuilder.ToString().Substring(64, 6);
                        float DataId8Decoded = DecodeCetusData.ReadMemoryParameter(DataId8);
                        TBTempX1.Text = DataId8Decoded.ToString();
                        string DataId9 = hexStringBuilder.ToString().Substring(70, 6);
                        float DataId9Decoded = DecodeCetusData.ReadMemoryParameter(DataId9);
                        // This value fills two boxes, TBStValue and TBSetStartupValue.
                        TBStValue.Text = DataId9Decoded.ToString();
                        TBSetStartupValue.Text = DataId9Decoded.ToString();
                        string DataId10 = hexStringBuilder.ToString().Substring(76, 6);
                        float DataId10Decoded = DecodeCetusData.ReadMemoryParameter(DataId10);
                        TBCurrValue.Text = DataId10Decoded.ToString();
                        string DataId11 = hexStringBuilder.ToString().Substring(82, 6);
                        float DataId11Decoded = DecodeCetusData.ReadMemoryParameter(DataId11);
                        TBTempX4.Text = DataId11Decoded.ToString();
                        string DataId12 = hexStringBuilder.ToString().Substring(88, 6);
                        float DataId12Decoded = DecodeCetusData.ReadMemoryParameter(DataId12);
                        TBTempX5.Text = DataId12Decoded.ToString();
                        string DataId13 = hexStringBuilder.ToString().Substring(94, 6);
                        float DataId13Decoded = DecodeCetusData.ReadMemoryParameter(DataId13);
                        TBCheckTime.Text = DataId13Decoded.ToString();
                        string DataId14 = hexStringBuilder.ToString().Substring(100, 6);
                        float DataId14Decoded = DecodeCetusData.ReadMemoryParameter(DataId14);
                        TBCorrection.Text = DataId14Decoded.ToString();
                        string DataId15 = hexStringBuilder.ToString().Substring(106, 6);
                        float DataId15Decoded = DecodeCetusData.ReadMemoryParameter(DataId15);
                        TBKWHGJ.Text = DataId15Decoded.ToString();
                        string DataId16 = hexStringBuilder.ToString().Substring(112, 6);
                        float DataId16Decoded = DecodeCetusData.ReadMemoryParameter(DataId16);
                        TBSlope.Text = DataId16Decoded.ToString();
                        string DataId17 = hexStringBuilder.ToString().Substring(118, 6);
                        float DataId17Decoded = DecodeCetusData.ReadMemoryParameter(DataId17);
                        TBStartupFlow.Text = DataId17Decoded.ToString();
                        string DataId18 = hexStringBuilder.ToString().Substring(124, 6);
                        float DataId18Decoded = DecodeCetusData.ReadMemoryParameter(DataId18);
                        TBCaliber.Text = DataId18Decoded.ToString();
                        string DataId19 = hexStringBuilder.ToString().Substring(130, 6);
                        float DataId19Decoded = DecodeCetusData.ReadMemoryParameter(DataId19);
                        TBVersion.Text = DataId19Decoded.ToString();
                        string DataId20 = hexStringBuilder.ToString().Substring(136, 6);
                        float DataId20Decoded = DecodeCetusData.ReadMemoryParameter(DataId20);
                        TBDivid1.Text = DataId20Decoded.ToString();
                        string DataId21 = hexStringBuilder.ToString().Substring(142, 6);
                        float DataId21Decoded = DecodeCetusData.ReadMemoryParameter(DataId21);
                        TBDivid2.Text = DataId21Decoded.ToString();
                        string DataId22 = hexStringBuilder.ToString().Substring(148, 6);
                        float DataId22Decoded = DecodeCetusData.ReadMemoryParameter(DataId22);
                        TBDivid3.Text = DataId22Decoded.ToString();
                        string DataId23 = hexStringBuilder.ToString().Substring(154, 6);
                        float DataId23Decoded = DecodeCetusData.ReadMemoryParameter(DataId23);
                        TBDisplayUnit.Text = DataId23Decoded.ToString();
                        string DataId24 = hexStringBuilder.ToString().Substring(160, 6);
                        float DataId24Decoded = DecodeCetusData.ReadMemoryParameter(DataId24);
                        TBSleepTime.Text = DataId24Decoded.ToString();
                        string CheckSum = hexStringBuilder.ToString().Substring(166, 2);
                        string CheckSumDecoded = DecodeCetusData.CheckSum(CheckSum);
                        string EndBit = hexStringBuilder.ToString().Substring(168, 2);
                        string EndBitDecoded = DecodeCetusData.EndBit(EndBit);
                    }
                    // This settings reply is recognised only while addressMsg holds this exact
                    // frame. The same 4-byte block sits at offset 28 in a 56-character (28-byte)
                    // reply and at offset 66 in a 96-character (48-byte) one; other lengths are
                    // ignored.
                    if (addressMsg == "7B890021303030303030303030303068481111111100111115048677004470167B")
                    {
                        if (hexStringBuilder.Length == 56 )
                        {
                            string NBStatus = hexStringBuilder.ToString().Substring(28, 8);
                            var (UploadcircleDecoded, UploadtimeDecoded, BatterycircleDecoded, ExternalpowercircleDecoded) = DecodeCetusData.GPRSSettings(NBStatus);
                            // The four decoded values are shown as labelled lines in one text box.
                            TBGPRS.Text = "Upload Circle: " + UploadcircleDecoded.ToString() + "\nUpload Time: " + UploadtimeDecoded.ToString() + "\nBattery Power Circle: " + BatterycircleDecoded.ToString() + "\nExternal Power Circle: " + ExternalpowercircleDecoded.ToString();

                        }
                        else if(hexStringBuilder.Length == 96)
                        {
                            string NBStatus = hexStringBuilder.ToString().Substring(66, 8);
                            var (UploadcircleDecoded, UploadtimeDecoded, BatterycircleDecoded, ExternalpowercircleDecoded) = DecodeCetusData.GPRSSettings(NBStatus);
                            TBGPRS.Text = "Upload Circle: " + UploadcircleDecoded.ToString() + "\nUpload Time: " + UploadtimeDecoded.ToString() + "\nBattery Power Circle: " + BatterycircleDecoded.ToString() + "\nExternal Power Circle: " + ExternalpowercircleDecoded.ToString();

                        }
                    }
                    // Same two reply lengths as above, but with a 12-byte (24-character) block at
                    // offset 28 or 66, decoded into twelve settings.
                    if (addressMsg == "7B890021303030303030303030303068481111111100111115048879004474167B")
                    {
                        if (hexStringBuilder.Length == 56)
                        {
                            string NBStatus = hexStringBuilder.ToString().Substring(28, 24);
                            var (GPSATSModeDecoded, GPSATSSubModeDecoded, GPSATSStartamDecoded, GPSATSEndamDecoded, GPSATSStartPMDecoded, GPSATSEndPMDecoded, GPSATSUploadCycleDecoded, GPSATSTimePointSShortDecoded, GPSATSShortReadIntervalDecoded, GPSATSEPRIDecoded, GPSATSLMIDecoded, GPSATSSMIDecoded) = DecodeCetusData.ATSettings(NBStatus);
                            // Modes 0 to 2 map straight to combo box indexes; any other value
                            // leaves the current selection unchanged.
                            if (GPSATSModeDecoded == 0)
                            {
                                CBGPSATSMode.SelectedIndex = 0;
                            }
                            else if (GPSATSModeDecoded == 1)
                            {
                                CBGPSATSMode.SelectedIndex = 1;
                            }
                            else if (GPSATSModeDecoded == 2)
                            {
                                CBGPSATSMode.SelectedIndex = 2;
                            }
                            // Same rule for the sub-mode, with only indexes 0 and 1.
                            if (GPSATSSubModeDecoded == 0)
                            {
                                CBGPSATSSubMode.SelectedIndex = 0;
                            }
                            else if (GPSATSSubModeDecoded == 1)
                            {
                                CBGPSATSSubMode.SelectedIndex = 1;
                            }
                            CBGPSATSStartam.Text = GPSATSStartamDecoded.ToString();
                            CBGPSATSEndam.Text = GPSATSEndamDecoded.ToString();
                            CBGPSATSStartPM.Text = GPSATSStartPMDecoded.ToString();
                            CBGPSATSEndPM.Text = GPSATSEndPMDecoded.ToString();
                            CBGPSATSUploadCycle.Text = GPSATSUploadCycleDecoded.ToString();
                            CBGPSATSTimePointSShort.Text = GPSATSTimePointSShortDecoded.ToString();
                            CBGPSATSShortReadInterval.Text = GPSATSShortReadIntervalDecoded.ToString();
                            CBGPSATSEPRI.Text = GPSATSEPRIDecoded.ToString();
                            CBGPSATSLMI.Text = GPSATSLMIDecoded.ToString();
                            CBGPSATSSMI.Text = GPSATSSMIDecoded.ToString();


                        }
                        else if (hexStringBuilder.Length == 96)
                        {
                            // For the 96-character reply the block spans characters 66–89.
                            string NBStatus = hexStringBuilder.ToString().Substring(66, 24);
                            var (GPSATSModeDecoded, GPSATSSubModeDecoded, GPSATSStartamDecoded, GPSATSEndamDecoded, GPSATSStartPMDecoded, GPSATSEndPMDecoded, GPSATSUploadCycleDecoded, GPSATSTimePointSShortDecoded, GPSATSShortReadIntervalDecoded, GPSATSEPRIDecoded, GPSATSLMIDecoded, GPSATSSMIDecoded) = DecodeCetusData.ATSettings(NBStatus);

                            if (GPSATSModeDecoded == 0)
                            {
                                CBGPSATSMode.SelectedIndex = 0;
                            }
                            else if (GPSATSModeDecoded == 1)
                            {
                                CBGPSATSMode.SelectedIndex = 1;
                            }
                            else if (GPSATSModeDecoded == 2)
                            {
                                CBGPSATSMode.SelectedIndex = 2;
                            }
                            if (GPSATSSubModeDecoded == 0)
                            {
                                CBGPSATSSubMode.SelectedIndex = 0;
                            }
                            else if (GPSATSSubModeDecoded == 1)
                            {
                                CBGPSATSSubMode.SelectedIndex = 1;
                            }
                            CBGPSATSStartam.Text = GPSATSStartamDecoded.ToString();
                            CBGPSATSEndam.Text = GPSATSEndamDecoded.ToString();
                            CBGPSATSStartPM.Text = GPSATSStartPMDecoded.ToString();
                            CBGPSATSEndPM.Text = GPSATSEndPMDecoded.ToString();
                            CBGPSATSUploadCycle.Text = GPSATSUploadCycleDecoded.ToString();
                            CBGPSATSTimePointSShort.Text = GPSATSTimePointSShortDecoded.ToString();
                            CBGPSATSShortReadInterval.Text = GPSATSShortReadIntervalDecoded.ToString();
                            CBGPSATSEPRI.Text = GPSATSEPRIDecoded.ToString();
                            CBGPSATSLMI.Text = GPSATSLMIDecoded.ToString();
                            CBGPSATSSMI.Text = GPSATSSMIDecoded.ToString();
                        }
                    }
                    // A third settings reply: an 8-byte (16-character) block at offset 28 or 66,
                    // whose eight results are written as text into combo boxes.
                    if (addressMsg == "7B890021303030303030303030303068481111111100111115048679004472167B")
                    {
                        if (hexStringBuilder.Length == 56)
                        {
                            string NBStatus = hexStringBuilder.ToString().Substring(28, 16);
                            var (UploadCycleDecoded, UploadTimeDecoded, CyclicalAcquisitionIntervalDecoded, CollectMinDecoded, GPSModeDecoded, GPSsilencedEnabledDecoded, GPSnotsendbeginatnightDecoded, GPSnotsendatnightDecoded) = DecodeCetusData.SetNewNB(NBStatus);
                            CBGPSUpload.Text = UploadCycleDecoded.ToString();
                            CBGPSUpTime.Text = UploadTimeDecoded.ToString();
                            CBGPSCollectInterval.Text = CyclicalAcquisitionIntervalDecoded.ToString();
                            CBGPSUploadMin.Text = CollectMinDecoded.ToString();
                            CBGPSMode.Text = GPSModeDecoded.ToString();
                            CBGPSSilencedEnabled.Text = GPSsilencedEnabledDecoded.ToString();
                            CBGPSnotsendbeginatnight.Text = GPSnotsendbeginatnightDecoded.ToString();
                            CBGPSnotsendatnight.Text = GPSnotsendatnightDecoded.ToString();
                        }
                        else if (hexStringBuilder.Length == 96)
                        {
                            string NBStatus = hexStringBuilder.ToString().Substring(66, 16);
                            var (UploadCycleDecoded, UploadTimeDecoded, CyclicalAcquisitionIntervalDecoded, CollectMinDecoded, GPSModeDecoded, GPSsilencedEnabledDecoded, GPSnotsendbeginatnightDecoded, GPSnotsendatnightDecoded) = DecodeCetusData.SetNewNB(NBStatus);
                            CBGPSUpload.Text = UploadCycleDecoded.ToString();
                            CBGPSUpTime.Text = UploadTimeDecoded.ToString();
                            CBGPSCollectInterval.Text = CyclicalAcquisitionIntervalDecoded.ToString();
                            CBGPSUploadMin.Text = CollectMinDecoded.ToString();
                            CBGPSMode.Text = GPSModeDecoded.ToString();
                            CBGPSSilencedEnabled.Text = GPSsilencedEnabledDecoded.ToString();
                            CBGPSnotsendbeginatnight.Text = GPSnotsendbeginatnightDecoded.ToString();
                            CBGPSnotsendatnight.Text = GPSnotsendatnightDecoded.ToString();
                        }
                    }


                    // Replacing the builder under the lock empties the shared buffer for the next
                    // command. Bytes that DataReceivedHandler appends after this point are kept
                    // and read as the start of the next reply. If an exception is thrown before
                    // this line, the buffer keeps its contents until a Clear method or a later
                    // successful call resets it.
                    hexStringBuilder = new StringBuilder();
                }


            }
            catch (UnauthorizedAccessException ex)
            {
                // Shows the error and switches to tab index 1 without closing the port, unlike the
                // two handlers below.
                MessageBox.Show("UnauthorizedAccessException: " + ex.Message, "Communication Error", MessageBoxButton.OK, MessageBoxImage.Error);
                TabControl1.SelectedIndex = 1;
            }
            catch (IOException ex)
            {
                // Shows the error, switches to tab index 1 and closes the port through ClosePort.
                MessageBox.Show("IOException: " + ex.Message, "Communication Error", MessageBoxButton.OK, MessageBoxImage.Error);
                TabControl1.SelectedIndex = 1;
                ClosePort();
            }
            catch (ArgumentException)
            {
            }
            catch (InvalidOperationException ex)
            {
                // Handled the same way as IOException: message, tab index 1, then ClosePort.
                MessageBox.Show("InvalidOperationException: " + ex.Message, "Communication Error", MessageBoxButton.OK, MessageBoxImage.Error);
                TabControl1.SelectedIndex = 1;
                ClosePort();
            }

        }

        /// <summary>
        /// Static handler for the serial port's data event. It uses hexStringBuilder and
        /// hexStringLock without an instance, so both are static and shared by every CetusWindow.
        /// It reads exactly the bytes counted by BytesToRead at that moment, so one reply can
        /// arrive over several calls and is joined only by appending.
        /// </summary>
        public static void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            // Any exception during the read is discarded, and then no bytes from that call reach
            // the buffer.
            try
            {
                SerialPort sp = (SerialPort)sender;
                int bytes = sp.BytesToRead;
                // With no bytes waiting, nothing is read or appended.
                if (bytes > 0)
                {
                    byte[] buffer = new byte[bytes];
                    sp.Read(buffer, 0, bytes);
                    // The lock is hexStringLock, which every reader and every replacement of the
                    // buffer also takes, so the bytes go to the buffer in use.
                    lock (hexStringLock)
                    {
                        foreach (byte b in buffer)
                        {
                            // "X2" gives two uppercase digits per byte, so 0x0A becomes "0A" and
                            // the buffer length is always twice the byte count; the length checks
                            // in LoRaWanCommunication depend on this.
                            string hex = b.ToString("X2");
                            hexStringBuilder.Append(hex);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }


        private void TestBSend_Click(object sender, RoutedEventArgs e)
        {

        }
        #region MessageCheckSum 
        /// <summary>
        /// Wraps a command payload into an addressed frame: "68", a control code, MeterIDUniq,
        /// "001111", the payload, a checksum over all of that, and "16". Whatever MeterIDUniq holds
        /// at the time is inserted as it is; it is set by the 54-, 80- and 170-character reply
        /// cases in LoRaWanCommunication.
        /// </summary>
        private string MeterIDSetInMessage(string SpecificMessage)
        {
            string subset = "";
            string h = "68";
            string control = "10";   
            // wirelessKey is one-shot: when set, only this frame gets control "54", and clearing
            // it here returns later frames to "10".
            if (wirelessKey)
            {
                control = "54";
                wirelessKey = false;
            }
            string code = "001111";
            string checksum = "";
            string endBit = "16";


            subset = h + control + MeterIDUniq + code + SpecificMessage;

            // The checksum covers header, control, ID, fixed code and payload, but not the end
            // byte appended after it.
            checksum = CalculateChecksum(subset);
            // CalculateChecksum returns lowercase digits, so the frame mixes cases; the hex
            // parsing in LoRaWanCommunication accepts both.
            return subset + checksum + endBit;
        }
        /// <summary>
        /// Returns the sum of all bytes modulo 256 as two lowercase hex digits: "6810" gives 0x68 +
        /// 0x10 = 0x78, so "78", and bytes 0xFF and 0x02 sum to 257, giving "01".
        /// </summary>
        public static string CalculateChecksum(string hexString)
        {

            byte[] bytes = StringToByteArray(hexString);

            int sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }

            // Taking the remainder keeps only the low byte, so the result always fits in two hex
            // digits.
            sum = sum % 256;

            // "{0:x2}" pads to two digits, so a sum of 5 becomes "05".
            return string.Format("{0:x2}", sum);
        }


        /// <summary>
        /// Parses each pair of hex digits into a byte by taking only even start indexes. An
        /// odd-length string makes the last Substring run past the end and throw
        /// ArgumentOutOfRangeException, and a non-hex digit makes Convert.ToByte throw
        /// FormatException.
        /// </summary>
        public static byte[] StringToByteArray(string text)
        {
            return Enumerable.Range(0, text.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(text.Substring(x, 2), 16))
                             .ToArray();
        }
        #endregion
        /// <summary>
        /// Clears the meter-information controls and the buffer, then sends a fixed frame that does
        /// not depend on MeterIDUniq.
        /// </summary>
        private void BReadByFMeterInfo_Click(object sender, RoutedEventArgs e)
        {
            MeterInformataionClear();


            LoRaWanCommunication("6810FFFFFFFFFFFFFF0103901F002416");



        }

        /// <summary>
        /// Same read as above but addressed through MeterIDSetInMessage; the built frame is echoed
        /// in TBTempStatic_Copy before sending.
        /// </summary>
        private void BReadMeterInfo_Click(object sender, RoutedEventArgs e)
        {
            MeterInformataionClear();
            string message = MeterIDSetInMessage("0103901F00");


            TBTempStatic_Copy.Text = message;
            // MeterIDSetInMessage has already reset wirelessKey, so a second click sends control
            // "10".
            LoRaWanCommunication(message);



        }


        /// <summary>
        /// Sends another fixed frame without clearing controls or the buffer first, so bytes
        /// already in the buffer are parsed together with the reply.
        /// </summary>
        private void BNoiseMeterInfo_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6849111111110011110103901F000116");


        }

        /// <summary>
        /// Resets the shared buffer under hexStringLock before clearing controls, so the next reply
        /// starts at offset 0. Of the ID boxes the 80-character case writes, only TBMeterID is
        /// cleared here; the others and MeterIDUniq keep their values.
        /// </summary>
        private void MeterInformataionClear()
        {
            lock (hexStringLock)
            {
                hexStringBuilder = new StringBuilder();
            }
            TBMeterID.Text = string.Empty;
            TBMeterTime1.Text = string.Empty;
            TBInstantFlowRate.Text = string.Empty;
            TBInstantFlowUnit.Text = string.Empty;
            TBForwardVolume.Text = string.Empty;
            TBForwardUnit.Text = string.Empty;
            TBReverseVolume.Text = string.Empty;
            TBReverseUnit.Text = string.Empty;
            TBNetVolume.Text = string.Empty;
            TBNetUnit.Text = string.Empty;
            TBVoltage.Text = string.Empty;
            TBVoltageUnit.Text = string.Empty;
            TBSystemStatus.Text = string.Empty;
        }

        private void BClearInfo_Click(object sender, RoutedEventArgs e)
        {
            MeterInformataionClear();
        }

        /// <summary>
        /// Clears the controls the 170-character case fills, then sends a fixed frame.
        /// </summary>
        private void BReadMemPara_Click(object sender, RoutedEventArgs e)
        {
            MemoryParametersClear();

            LoRaWanCommunication("6810AAAAAAAA0011111A039A2F002816");

        }

        /// <summary>
        /// Waits one second on the calling thread after clearing and before sending; bytes arriving
        /// in that second stay in the buffer and count toward the reply length.
        /// </summary>
        private void BReadByFPara_Click(object sender, RoutedEventArgs e)
        {
            MemoryParametersClear();
            Task.Delay(1000).Wait();

            LoRaWanCommunication("6810FFFFFFFFFFFFFF1A039A2F005716");

        }

        /// <summary>
        /// Addressed version of the parameter read, built with MeterIDSetInMessage and echoed into
        /// TBTempStatic_Copy.
        /// </summary>
        private void BReadByIDPara_Click(object sender, RoutedEventArgs e)
        {
            MemoryParametersClear();
            string message = MeterIDSetInMessage("1A039A2F00");
            TBTempStatic_Copy.Text = message;
            LoRaWanCommunication(message);

        }

        /// <summary>
        /// Clears the buffer and the parameter boxes the 170-character case fills;
        /// TBSetStartupValue and the shared ID boxes, other than TBMeterIDParameter, keep their
        /// text.
        /// </summary>
        private void MemoryParametersClear()
        {
            lock (hexStringLock)
            {
                hexStringBuilder = new StringBuilder();
            }
            TBMeterIDParameter.Text = string.Empty;
   
            TBFlow1.Text = string.Empty;
            TBFlow2.Text = string.Empty;
            TBFlow3.Text = string.Empty;
            TBFlow4.Text = string.Empty;
            TBT1Com.Text = string.Empty;
            TBT2Com.Text = string.Empty;
            TBTempX1.Text = string.Empty;
            TBStValue.Text = string.Empty;
            TBCurrValue.Text = string.Empty;
            TBTempX4.Text = string.Empty;
            TBTempX5.Text = string.Empty;
            TBCheckTime.Text = string.Empty;
            TBCorrection.Text = string.Empty;
            TBKWHGJ.Text = string.Empty;
            TBSlope.Text = string.Empty;
            TBStartupFlow.Text = string.Empty;
            TBCaliber.Text = string.Empty;
            TBVersion.Text = string.Empty;
            TBDivid1.Text = string.Empty;
            TBDivid2.Text = string.Empty;
            TBDivid3.Text = string.Empty;
            TBDisplayUnit.Text = string.Empty;
            TBSleepTime.Text = string.Empty;
        }

        private void BClearPara_Click(object sender, RoutedEventArgs e)
        {
            MemoryParametersClear();
        }

        /// <summary>
        /// Addressed read that first clears the boxes the 54-character case fills.
        /// </summary>
        private void BReadStatic_Click(object sender, RoutedEventArgs e)
        {
            StaticClear();
            string message = MeterIDSetInMessage("0103903F00");
            TBTempStatic_Copy.Text = message;


            LoRaWanCommunication(message);

        }

        /// <summary>
        /// Clears the buffer and the four static-reading boxes; the other ID boxes written by the
        /// 54-character case keep their text.
        /// </summary>
        private void StaticClear()
        {
            lock (hexStringLock)
            {
                hexStringBuilder = new StringBuilder();
            }
            TBMeterIDStatic.Text = string.Empty;
            TBTempStatic.Text = string.Empty;
            TBStatic.Text = string.Empty;
            TBStatusStatic.Text = string.Empty;
        }

        private void BClearStatic_Click(object sender, RoutedEventArgs e)
        {
            StaticClear();
        }

        /// <summary>
        /// The only handler here that sets addressMsg. The value stays after the call and steers
        /// how later 46-, 56- and 96-character replies are decoded until something changes it
        /// again; with this value none of the addressMsg tests in LoRaWanCommunication match.
        /// </summary>
        private void BDisMeterID_Click(object sender, RoutedEventArgs e)
        {
            addressMsg = "6810AAAAAAAAAAAAAA1A039A4F002416";
            LoRaWanCommunication(addressMsg);

        }

        /// <summary>
        /// Like the other BDis handlers, sends a fixed frame without clearing the buffer or
        /// changing addressMsg.
        /// </summary>
        private void BDisVersion_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A6F004416");
        }

        private void BDisClock_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A1F00F416");
        }

        private void BDisStatic_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A5F003416");

        }

        private void BDisInstantFlow_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039AAF008416");

        }

        private void BDisA2Total_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A7F005416");

        }
    }
}
