/*
 * Builds command frames for a meter and a wireless collector, hands each frame to
 * LoRaWanCommunication, and saves the window's meter properties to a PostgreSQL table. Simple
 * meter commands store a fixed hex string in the shared addressMsg field, pass it through
 * MeterIDSetInMessage, show the result in LParaSendData and send it. The GPRS, NB and ATS settings
 * handlers build their frames from a fixed header and command body. They turn each combo box's
 * integer text into two-character hex, append a CalculateChecksum result over body plus data, and
 * close with the fixed "167B" tail, showing the frame in LGPRSSending. The reset buttons only move
 * combo box selections, and both upload buttons run one routine that parses every field before it
 * opens a database connection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Npgsql;

namespace MeldaTia
{
    /// <summary>
    /// CetusWindow's meter commands, wireless collector settings and property upload.
    /// </summary>
    public partial class CetusWindow : Window
    {
        /// <summary>
        /// Keeps a keystroke only when the text it would produce still matches the pattern below.
        /// The candidate string is the current text with e.Text inserted at the caret position.
        /// Setting e.Handled to true drops the typed characters, and false lets them through.
        /// </summary>
        private void TBRevErrConverted4_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            string fullText = textBox.Text.Insert(textBox.SelectionStart, e.Text);
            // The pattern allows an optional leading minus, any number of digits, at most one dot
            // and at most two digits after it. For example, with "3.1" in the box and the caret at
            // the end, typing "4" gives "3.14", which is kept, while typing a further "5" gives
            // "3.145", which is dropped. Partial entries such as "", "-" and "-." also match, so
            // they can be typed.
            var regex = new System.Text.RegularExpressions.Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        /// <summary>
        /// Both branches assign false, so this handler lets every key through, and the
        /// PreviewTextInput check above is what limits the text.
        /// </summary>
        private void TBRevErrConverted4_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Left || e.Key == Key.Right)
                e.Handled = false;
            else
                e.Handled = false;
        }

        /// <summary>
        /// Sends a startup value: the integer in TBSetStartupValue becomes four hex characters
        /// whose two halves swap places before they are appended to a fixed header. For example, if
        /// DecimalToHex returns "1F4" for 500, padding gives "01F4", the swap gives "F401", and
        /// "E10490A7F401" goes to MeterIDSetInMessage.
        /// </summary>
        private void BSetStartupValue_Click(object sender, RoutedEventArgs e)
        {
            string msgHead = "E10490A7"; // Header message

            // Empty or non-numeric text sends nothing and shows the integer-input message.
            int decimalNumber;
            // int.TryParse also rejects values outside the int range and accepts a leading sign
            // and surrounding white space.
            if (!int.TryParse(TBSetStartupValue.Text, out decimalNumber))
            {
                System.Windows.MessageBox.Show("Please Input Only Integers", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Only the first four characters of this string are used below. Shorter results are
            // padded up to four, and any characters past the fourth are never copied into the
            // body.
            string hexNumber = DecimalToHex(decimalNumber);

            // msgBody always receives exactly four characters below, so the body after the header
            // is always four hex digits.
            string msgBody = "";
            // The first two bytes are exchanged for the last two bytes
            if (hexNumber.Length < 4)
            {
                // Left-pads with zeros, so "A" becomes "000A". Without this, the indexing below
                // would throw for results shorter than four characters.
                hexNumber = new string('0', 4 - hexNumber.Length) + hexNumber;
            }

            // Characters 2 and 3 go first, then 0 and 1, so "01F4" is sent as "F401". Each
            // two-character half keeps its own inner order.
            msgBody += hexNumber[2].ToString();
            msgBody += hexNumber[3].ToString();
            msgBody += hexNumber[0].ToString();
            msgBody += hexNumber[1].ToString();

            // Combine the header message and the converted flow value
            string msg = msgHead + msgBody;
            // The result of MeterIDSetInMessage, not msg itself, is the string that is both
            // displayed and sent.
            string sendMsg = MeterIDSetInMessage(msg);

            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
        }

        /// <summary>
        /// Each simple command button from here to the wireless pair follows this pattern: assign a
        /// fixed hex command to addressMsg, pass it through MeterIDSetInMessage, show the result
        /// and send it. Apart from the label text and the wirelessKey flag, only the command string
        /// differs between them.
        /// </summary>
        private void BResetMeter_Click(object sender, RoutedEventArgs e)
        {
            // addressMsg is a field rather than a local, so this command string stays in it after
            // the handler returns.
            addressMsg = "3A03901F00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }

        /// <summary>
        /// This command differs from the reset command only in its first byte pair.
        /// </summary>
        private void BOriginalCoef_Click(object sender, RoutedEventArgs e)
        {
            addressMsg = "B703901F00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending  Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }

        /// <summary>
        /// This command shares "3A0390" and the trailing "00" with the reset command, and only the
        /// fourth byte pair differs.
        /// </summary>
        private void BClearAlarm_Click(object sender, RoutedEventArgs e)
        {
            addressMsg = "3A03905D00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "SendingData: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }

        private void BEmptyOper_Click(object sender, RoutedEventArgs e)
        {
            // Same shape as the other "3A0390" commands, with its own fourth byte pair.
            addressMsg = "3A03905E00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending  Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }

        private void BClearBattery_Click(object sender, RoutedEventArgs e)
        {
            // Same shape as the other "3A0390" commands, with its own fourth byte pair.
            addressMsg = "3A03907F00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending  Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }
        private void BClearAmper_Click(object sender, RoutedEventArgs e)
        {
            // Same shape as the other "3A0390" commands, with its own fourth byte pair.
            addressMsg = "3A03903F00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending  Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }
        private void BWirelessEnable_Click(object sender, RoutedEventArgs e)
        {
            // wirelessKey is set before the frame is built. The enable and disable commands differ
            // only in their last byte pair, "01" here and "00" in the disable handler.
            wirelessKey = true;
            addressMsg = "0503501A01";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending  Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);

        }
        private void BWirelessDisable_Click(object sender, RoutedEventArgs e)
        {
            // This handler sets wirelessKey to true, just as the enable handler does. Its frame
            // differs from the enable frame only in the final "00".
            wirelessKey = true;
            addressMsg = "0503501A00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending  Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
        }

        private void BReadGPRS_Click(object sender, RoutedEventArgs e)
        {
            // TBGPRS is emptied before the read request goes out.
            TBGPRS.Text = "";
            // The read request is a complete fixed frame, with the checksum and "167B" tail
            // already included. Nothing in it depends on the settings shown in the window.
            addressMsg = "7B890021303030303030303030303068481111111100111115048677004470167B";
            // Sent as a fixed string without MeterIDSetInMessage, so no meter ID is spliced in.
            LoRaWanCommunication(addressMsg);
        }

        /// <summary>
        /// Builds the GPRS settings frame: fixed header and body, four one-byte data fields, eight
        /// zero bytes, a checksum and the "167B" tail. Each int.Parse throws on text that is not an
        /// integer, such as an empty combo box. No handler here catches it, so in that case no
        /// frame is built or sent.
        /// </summary>
        private void BSetGPRS_Click(object sender, RoutedEventArgs e)
        {
            TBGPRS.Text = "";
            // The header sits outside the checksum, so it can change without affecting the
            // computed value.
            string msgHead = "7B89002C3030303030303030303030"; // Header message
            string msgBody = "684811111111001111150F857600"; // Command data body

            // Concatenate all fields
            int TBGPSUploadCircleValue = int.Parse(CBGPSGPRSUploadCircle.Text);
            // Each value is converted to hex and left-padded to two characters, so 5 becomes "05"
            // if DecimalToHex returns "5". A result longer than two characters is kept whole and
            // lengthens the data field.
            string TBGPSUploadCircle = DecimalToHex(TBGPSUploadCircleValue);
            if (TBGPSUploadCircle.Length < 2)
            {
                TBGPSUploadCircle = new string('0', 2 - TBGPSUploadCircle.Length) + TBGPSUploadCircle;
            }
            int CBGPSGPRSUploadTimevalue = int.Parse(CBGPSGPRSUploadTime.Text);
            string CBGPSGPRSUploadTime1 = DecimalToHex(CBGPSGPRSUploadTimevalue);
            if (CBGPSGPRSUploadTime1.Length < 2)
            {
                CBGPSGPRSUploadTime1 = new string('0', 2 - CBGPSGPRSUploadTime1.Length) + CBGPSGPRSUploadTime1;
            }
            int CBGPSBatteryPowerReadCirclevalue = int.Parse(CBGPSBatteryPowerReadCircle.Text);
            string CBGPSBatteryPowerReadCircle1 = DecimalToHex(CBGPSBatteryPowerReadCirclevalue);
            if (CBGPSBatteryPowerReadCircle1.Length < 2)
            {
                CBGPSBatteryPowerReadCircle1 = new string('0', 2 - CBGPSBatteryPowerReadCircle1.Length) + CBGPSBatteryPowerReadCircle1;
            }
            int CBGPSExternalPowerReadCirclevalue = int.Parse(CBGPSExternalPowerReadCircle.Text);
            string CBGPSExternalPowerReadCircle1 = DecimalToHex(CBGPSExternalPowerReadCirclevalue);
            if (CBGPSExternalPowerReadCircle1.Length < 2)
            {
                CBGPSExternalPowerReadCircle1 = new string('0', 2 - CBGPSExternalPowerReadCircle1.Length) + CBGPSExternalPowerReadCircle1;
            }

            // Field order fixes byte order in the frame: CBGPSGPRSUploadCircle,
            // CBGPSGPRSUploadTime, CBGPSBatteryPowerReadCircle, then CBGPSExternalPowerReadCircle.
            string dataFiled = TBGPSUploadCircle + CBGPSGPRSUploadTime1 + CBGPSBatteryPowerReadCircle1 + CBGPSExternalPowerReadCircle1;

            // Calculate checksum
            string checksum = CalculateChecksum(msgBody + dataFiled);
            // Sixteen zero characters, or eight bytes, follow the data and come before the
            // checksum. They are not part of the string passed to CalculateChecksum.
            string msgEnding = "0000000000000000";
            // Concatenate all fields
            string msg = msgHead + msgBody + dataFiled + msgEnding + checksum + "167B";

            // The label shows the whole frame, checksum included, exactly as it is sent.
            LGPRSSending.Content = msg;
            LoRaWanCommunication(msg);
        }
        private void BReadNewNB_Click(object sender, RoutedEventArgs e)
        {
            // Another complete fixed read frame. Compared with the GPRS read request, it changes
            // "77" to "79" after "150486" and "70" to "72" before the tail.
            addressMsg = "7B890021303030303030303030303068481111111100111115048679004472167B";
            LoRaWanCommunication(addressMsg);
        }

        /// <summary>
        /// Builds the NB settings frame the same way as the GPRS frame, but with eight one-byte
        /// fields and four zero bytes of padding. The header, checksum coverage and tail are the
        /// same, and the body differs from the GPRS body only where "857600" becomes "857800". As
        /// there, a non-integer combo box text makes int.Parse throw before anything is sent.
        /// </summary>
        private void BSetNewNB_Click(object sender, RoutedEventArgs e)// Set the parameters of the NB IoT module
        {

            string msgHead = "7B89002C3030303030303030303030"; // Header message
            string msgBody = "684811111111001111150F857800"; // Command data body

            // Concatenate all fields
            int CBGPSUploadValue = int.Parse(CBGPSUpload.Text);
            // Each field uses the same two-character left padding as the GPRS fields, and a longer
            // hex result is kept whole.
            string CBGPSUpload2 = DecimalToHex(CBGPSUploadValue);
            if (CBGPSUpload2.Length < 2)
            {
                CBGPSUpload2 = new string('0', 2 - CBGPSUpload2.Length) + CBGPSUpload2;
            }

            int CBGPSUpTimeValue = int.Parse(CBGPSUpTime.Text);
            string CBGPSUpTime2 = DecimalToHex(CBGPSUpTimeValue);
            if (CBGPSUpTime2.Length < 2)
            {
                CBGPSUpTime2 = new string('0', 2 - CBGPSUpTime2.Length) + CBGPSUpTime2;
            }

            int CBGPSCollectIntervalValue = int.Parse(CBGPSCollectInterval.Text);
            string CBGPSCollectInterval2 = DecimalToHex(CBGPSCollectIntervalValue);
            if (CBGPSCollectInterval2.Length < 2)
            {
                CBGPSCollectInterval2 = new string('0', 2 - CBGPSCollectInterval2.Length) + CBGPSCollectInterval2;
            }

            int CBGPSUploadMinValue = int.Parse(CBGPSUploadMin.Text);
            string CBGPSUploadMin2 = DecimalToHex(CBGPSUploadMinValue);
            if (CBGPSUploadMin2.Length < 2)
            {
                CBGPSUploadMin2 = new string('0', 2 - CBGPSUploadMin2.Length) + CBGPSUploadMin2;
            }

            int CBGPSModeValue = int.Parse(CBGPSMode.Text);
            string CBGPSMode2 = DecimalToHex(CBGPSModeValue);
            if (CBGPSMode2.Length < 2)
            {
                CBGPSMode2 = new string('0', 2 - CBGPSMode2.Length) + CBGPSMode2;
            }

            int CBGPSSilencedEnabledValue = int.Parse(CBGPSSilencedEnabled.Text);
            string CBGPSSilencedEnabled2 = DecimalToHex(CBGPSSilencedEnabledValue);
            if (CBGPSSilencedEnabled2.Length < 2)
            {
                CBGPSSilencedEnabled2 = new string('0', 2 - CBGPSSilencedEnabled2.Length) + CBGPSSilencedEnabled2;
            }

            int CBGPSnotsendbeginatnightValue = int.Parse(CBGPSnotsendbeginatnight.Text);
            string CBGPSnotsendbeginatnight2 = DecimalToHex(CBGPSnotsendbeginatnightValue);
            if (CBGPSnotsendbeginatnight2.Length < 2)
            {
                CBGPSnotsendbeginatnight2 = new string('0', 2 - CBGPSnotsendbeginatnight2.Length) + CBGPSnotsendbeginatnight2;
            }

            int CBGPSnotsendatnightValue = int.Parse(CBGPSnotsendatnight.Text);
            string CBGPSnotsendatnight2 = DecimalToHex(CBGPSnotsendatnightValue);
            if (CBGPSnotsendatnight2.Length < 2)
            {
                CBGPSnotsendatnight2 = new string('0', 2 - CBGPSnotsendatnight2.Length) + CBGPSnotsendatnight2;
            }

            // Byte order in the frame: upload, upload time, collect interval, upload minute, mode,
            // silenced flag, night start, night end. With every field at two characters, this
            // gives sixteen characters.
            string dataFiled = CBGPSUpload2 + CBGPSUpTime2 + CBGPSCollectInterval2 + CBGPSUploadMin2 + CBGPSMode2 + CBGPSSilencedEnabled2 + CBGPSnotsendbeginatnight2 + CBGPSnotsendatnight2;
            // Eight zero characters, or four bytes, sit between the data and the checksum. This is
            // half the padding of the GPRS frame.
            string msgEnding = "00000000";

            // Calculate checksum
            string checksum = CalculateChecksum(msgBody + dataFiled);

            string msgTail = "167B"; // Message tail

            // Concatenate all fields
            string msg = msgHead + msgBody + dataFiled + msgEnding + checksum + msgTail;
            // The label shows the frame in the same form that is passed to LoRaWanCommunication.
            LGPRSSending.Content = msg;
            LoRaWanCommunication(msg);
        }
        private void BReSetNewNB_Click(object sender, RoutedEventArgs e)
        {
            // These indexes are positions in each combo box's item list, so reordering or
            // inserting the items that InitialParameter adds changes which values count as
            // defaults.
            CBGPSUpload.SelectedIndex = 6;
            CBGPSUpTime.SelectedIndex = 6;
            CBGPSCollectInterval.SelectedIndex = 3;
            CBGPSUploadMin.SelectedIndex = 0;
            CBGPSMode.SelectedIndex = 0;
            CBGPSSilencedEnabled.SelectedIndex = 0;
            // The set handler parses each combo box's Text, so the numbers sent after a reset are
            // the texts of the items at positions 19 and 7, not the indexes themselves.
            CBGPSnotsendbeginatnight.SelectedIndex = 19;
            CBGPSnotsendatnight.SelectedIndex = 7;
        }

        private void BReadATS_Click(object sender, RoutedEventArgs e)
        {
            // A fixed read frame like the GPRS and NB ones, differing in the pair after "1504" and
            // in the pair just before the tail.
            addressMsg = "7B890021303030303030303030303068481111111100111115048879004474167B";
            LoRaWanCommunication(addressMsg);
        }

        /// <summary>
        /// Builds the ATS settings frame with twelve one-byte fields and no zero padding. The
        /// checksum follows the data directly and is still computed over body plus data only. Mode
        /// and sub-mode come from fixed strings chosen by SelectedIndex, while the other ten fields
        /// go through int.Parse and DecimalToHex like the GPRS and NB fields. Those parses throw on
        /// non-integer text, and nothing here catches the exception.
        /// </summary>
        private void BSetATS_Click(object sender, RoutedEventArgs e)
        {
            string msgHead = "7B89002C3030303030303030303030"; // Header message

            // Concatenate all fields
            string msgBody1 = "684811111111001111150F877800"; //Command data body
            string CBGPSATSModeValue = "";
            // Indexes 0, 1 and 2 map to "01", "02" and "03". Any other index, including -1 when
            // nothing is selected, leaves an empty string, so the frame comes out one byte
            // shorter.
            if (CBGPSATSMode.SelectedIndex == 0)
            {
                CBGPSATSModeValue = "01";

            }
            else if (CBGPSATSMode.SelectedIndex == 1)
            {
                CBGPSATSModeValue = "02";

            }
            else if (CBGPSATSMode.SelectedIndex == 2)
            {
                CBGPSATSModeValue = "03";
            }

            // 进制转单片机数值
            string CBGPSATSSubModeValue = "";
            // Indexes 0 and 1 map to "00" and "01". Any other index leaves this field empty, so
            // the frame comes out one byte shorter.
            if (CBGPSATSSubMode.SelectedIndex == 0)
            {
                CBGPSATSSubModeValue = "00";
            }
            else if (CBGPSATSSubMode.SelectedIndex == 1)
            {
                CBGPSATSSubModeValue = "01";
            }

            // The four time fields use the same parse-and-pad steps as every numeric field in this
            // handler.
            int CBGPSATSStartamValue = int.Parse(CBGPSATSStartam.Text);
            string CBGPSATSStartam2 = DecimalToHex(CBGPSATSStartamValue);
            if (CBGPSATSStartam2.Length < 2)
            {
                CBGPSATSStartam2 = new string('0', 2 - CBGPSATSStartam2.Length) + CBGPSATSStartam2;

            }

            int CBGPSATSEndamValue = int.Parse(CBGPSATSEndam.Text);
            string CBGPSATSEndam2 = DecimalToHex(CBGPSATSEndamValue);
            if (CBGPSATSEndam2.Length < 2)
            {
                CBGPSATSEndam2 = new string('0', 2 - CBGPSATSEndam2.Length) + CBGPSATSEndam2;
            }

            int CBGPSATSStartPMValue = int.Parse(CBGPSATSStartPM.Text);
            string CBGPSATSStartPM2 = DecimalToHex(CBGPSATSStartPMValue);
            if (CBGPSATSStartPM2.Length < 2)
            {
                CBGPSATSStartPM2 = new string('0', 2 - CBGPSATSStartPM2.Length) + CBGPSATSStartPM2;
            }

            int CBGPSATSEndPMValue = int.Parse(CBGPSATSEndPM.Text);
            string CBGPSATSEndPM2 = DecimalToHex(CBGPSATSEndPMValue);
            if (CBGPSATSEndPM2.Length < 2)
            {
                CBGPSATSEndPM2 = new string('0', 2 - CBGPSATSEndPM2.Length) + CBGPSATSEndPM2;
            }

            int CBGPSATSUploadCycleValue = int.Parse(CBGPSATSUploadCycle.Text);
            string CBGPSATSUploadCycle2 = DecimalToHex(CBGPSATSUploadCycleValue);
            if (CBGPSATSUploadCycle2.Length < 2)
            {
                CBGPSATSUploadCycle2 = new string('0', 2 - CBGPSATSUploadCycle2.Length) + CBGPSATSUploadCycle2;
            }

            int CBGPSATSTimePointSShortValue = int.Parse(CBGPSATSTimePointSShort.Text);
            string CBGPSATSTimePointSShort2 = DecimalToHex(CBGPSATSTimePointSShortValue);
            if (CBGPSATSTimePointSShort2.Length < 2)
            {
                CBGPSATSTimePointSShort2 = new string('0', 2 - CBGPSATSTimePointSShort2.Length) + CBGPSATSTimePointSShort2;
            }

            int CBGPSATSShortReadIntervalValue = int.Parse(CBGPSATSShortReadInterval.Text);
            string CBGPSATSShortReadInterval2 = DecimalToHex(CBGPSATSShortReadIntervalValue);
            if (CBGPSATSShortReadInterval2.Length < 2)
            {
                CBGPSATSShortReadInterval2 = new string('0', 2 - CBGPSATSShortReadInterval2.Length) + CBGPSATSShortReadInterval2;
            }

            int CBGPSATSEPRIValue = int.Parse(CBGPSATSEPRI.Text);
            string CBGPSATSEPRI2 = DecimalToHex(CBGPSATSEPRIValue);
            if (CBGPSATSEPRI2.Length < 2)
            {
                CBGPSATSEPRI2 = new string('0', 2 - CBGPSATSEPRI2.Length) + CBGPSATSEPRI2;
            }

            int CBGPSATSLMIValue = int.Parse(CBGPSATSLMI.Text);
            string CBGPSATSLMI2 = DecimalToHex(CBGPSATSLMIValue);
            if (CBGPSATSLMI2.Length < 2)
            {
                CBGPSATSLMI2 = new string('0', 2 - CBGPSATSLMI2.Length) + CBGPSATSLMI2;
            }

            int CBGPSATSSMIValue = int.Parse(CBGPSATSSMI.Text);
            string CBGPSATSSMI2 = DecimalToHex(CBGPSATSSMIValue);
            if (CBGPSATSSMI2.Length < 2)
            {
                CBGPSATSSMI2 = new string('0', 2 - CBGPSATSSMI2.Length) + CBGPSATSSMI2;
            }

            // The frame order differs from the order the values are read above: the mode byte
            // follows the LMI field, the sub-mode follows SMI, and the four am/pm time fields come
            // last. Changing this concatenation changes the frame layout and the checksummed data.
            string dataFiled = CBGPSATSUploadCycle2 + CBGPSATSTimePointSShort2 + CBGPSATSShortReadInterval2 + CBGPSATSEPRI2 + CBGPSATSLMI2 +
                                 CBGPSATSModeValue + CBGPSATSSMI2 + CBGPSATSSubModeValue + CBGPSATSStartam2 +
                                 CBGPSATSEndam2 + CBGPSATSStartPM2 + CBGPSATSEndPM2;

            // Calculate checksum
            string checksum = CalculateChecksum(msgBody1 + dataFiled);

            // Only the tail follows the checksum, since this frame has no zero padding.
            string msgEnding = "167B"; // Message tail

            // Concatenate all fields
            string msg = msgHead + msgBody1 + dataFiled + checksum + msgEnding;
            // The label shows the finished frame before it is sent.
            LGPRSSending.Content = msg;
            LoRaWanCommunication(msg);
        }
        private void BReSetATS_Click(object sender, RoutedEventArgs e)
        {
            // Defaults are item positions, as with the NB reset, so they follow the order of the
            // items that InitialParameter adds.
            CBGPSATSMode.SelectedIndex = 0;
            CBGPSATSSubMode.SelectedIndex = 0;
            // Like the other reset indexes, 5, 11, 11 and 17 are item positions, and the values
            // later sent are the texts of the items at those positions.
            CBGPSATSStartam.SelectedIndex = 5;
            CBGPSATSEndam.SelectedIndex = 11;
            CBGPSATSStartPM.SelectedIndex = 11;
            CBGPSATSEndPM.SelectedIndex = 17;

            CBGPSATSUploadCycle.SelectedIndex = 5;//  设置默认索引
            CBGPSATSTimePointSShort.SelectedIndex = 5;
            CBGPSATSShortReadInterval.SelectedIndex = 0;
            CBGPSATSEPRI.SelectedIndex = 0;
            CBGPSATSLMI.SelectedIndex = 1;
            CBGPSATSSMI.SelectedIndex = 0;

        }



        /// <summary>
        /// Sends a fixed prefix, the command bytes and the tail. No checksum is computed here and
        /// no control values are read.
        /// </summary>
        private void BGPSReadMeter_Click(object sender, RoutedEventArgs e)
        {
            string msgCmd = "0379450002";// Command to read meter

            // The prefix and tail are the same for the upload request, and only msgCmd differs
            // between the two frames.
            string msg = "7B89002030303030303030303030306848111111110011112B" + msgCmd + "167B";
            LoRaWanCommunication(msg);
        }

        private void BGPSUpload_Click(object sender, RoutedEventArgs e)
        {
            string msgCmd = "0379460003";// Command to upload

            // The frame is identical to the read-meter frame except for the command bytes.
            string msg = "7B89002030303030303030303030306848111111110011112B" + msgCmd + "167B";
            LoRaWanCommunication(msg);
        }

        /// <summary>
        /// A null input stays null through the ?. operator. Otherwise every '\0' character is
        /// removed, so "12\0\0" becomes "12". Spaces and other control characters are kept.
        /// </summary>
        private string CleanseData(string input)
        {
            return input?.Replace("\0", "");  // Normalize NULL values
        }

        /// <summary>
        /// Saves the window's property values as a row in tbl_ct1_properties keyed by MeterID.
        /// Every box is read and parsed first, then a connection opens, a COUNT checks for the
        /// meter, and either an UPDATE runs after confirmation or an INSERT runs. Declining the
        /// confirmation writes nothing and shows no further message. The count and the write run as
        /// separate commands on one connection, without a transaction.
        /// </summary>
        private void UpdateOrInsertProperties()
        {
            try
            {
                // Only the meter ID and the unit and status strings pass through CleanseData. The
                // numeric fields are parsed straight from the box text.
                string meterID = CleanseData(TBMeterID.Text);
                // Every number is parsed inside the try block, using float.Parse with the
                // current culture. An empty box, a lone "-" or ".", or a value with another
                // culture's decimal separator therefore ends in the error dialog below, and
                // nothing is written.
                float instantFlowRate = float.Parse(TBInstantFlowRate.Text);
                string instantFlowRateUnit = CleanseData(TBInstantFlowUnit.Text);
                float forwardVolume = float.Parse(TBForwardVolume.Text);
                string forwardVolumeUnit = CleanseData(TBForwardUnit.Text);
                float reverseVolume = float.Parse(TBReverseVolume.Text);
                string reverseVolumeUnit = CleanseData(TBReverseUnit.Text);
                float netVolume = float.Parse(TBNetVolume.Text);
                float Voltage = float.Parse(TBVoltage.Text);
                string systemStatus = CleanseData(TBSystemStatus.Text);
                float Flow1 = float.Parse(TBFlow1.Text);
                float Flow2 = float.Parse(TBFlow2.Text);
                float Flow3 = float.Parse(TBFlow3.Text);
                float Flow4 = float.Parse(TBFlow4.Text);
                float T1comp = float.Parse(TBT1Com.Text);
                float T2comp = float.Parse(TBT2Com.Text);
                float TempX1 = float.Parse(TBTempX1.Text);
                float StartupValue = float.Parse(TBStValue.Text);
                float CurrentValue = float.Parse(TBCurrValue.Text);
                float TempX4 = float.Parse(TBTempX4.Text);
                float TempX5 = float.Parse(TBTempX5.Text);
                float CheckTime = float.Parse(TBCheckTime.Text);
                float Correction = float.Parse(TBCorrection.Text);
                float KWH = float.Parse(TBKWHGJ.Text);
                float Slope = float.Parse(TBSlope.Text);
                float StartupFlow = float.Parse(TBStartupFlow.Text);
                float Caliber = float.Parse(TBCaliber.Text);
                float Version = float.Parse(TBVersion.Text);
                float Divid1 = float.Parse(TBDivid1.Text);
                float Divid2 = float.Parse(TBDivid2.Text);
                float Divid3 = float.Parse(TBDivid3.Text);
                float DisplayUnit = float.Parse(TBDisplayUnit.Text);
                float SleepTime = float.Parse(TBSleepTime.Text);
                float ForwardErrconverted1 = float.Parse(TBForwardErrConverted1.Text);
                float ForwardErrconverted2 = float.Parse(TBForwardErrConverted2.Text);
                float ForwardErrconverted3 = float.Parse(TBForwardErrConverted3.Text);
                float ForwardErrconverted4 = float.Parse(TBForwardErrConverted4.Text);
                float RevErrconverted1 = float.Parse(TBRevErrConverted1.Text);
                float RevErrconverted2 = float.Parse(TBRevErrConverted2.Text);
                float RevErrconverted3 = float.Parse(TBRevErrConverted3.Text);
                float RevErrconverted4 = float.Parse(TBRevErrConverted4.Text);

                // The using block closes the connection on every path, including when one of the
                // commands throws.
                using (NpgsqlConnection conn = new NpgsqlConnection(connstring))
                {
                    conn.Open();
                    // Any count above zero selects the update path, and its WHERE clause then
                    // changes every row with this MeterID.
                    string queryExists = "SELECT COUNT(*) FROM tbl_ct1_properties WHERE MeterID = @MeterID";
                    using (NpgsqlCommand checkCmd = new NpgsqlCommand(queryExists, conn))
                    {
                        // The parameter name is given without the "@" prefix, and Npgsql matches
                        // it to the @MeterID placeholder in the SQL.
                        checkCmd.Parameters.AddWithValue("MeterID", meterID);
                        // PostgreSQL returns COUNT(*) as a 64-bit integer, so Convert.ToInt32 is
                        // used rather than an (int) cast on the boxed result.
                        int count = Convert.ToInt32(checkCmd.ExecuteScalar());
                        if (count > 0)
                        {
                            // Only an existing meter ID triggers this prompt, and a new one is
                            // inserted without asking.
                            MessageBoxResult result = MessageBox.Show("Uploading the data to Garrovex Meter Database will erase the factory meter information, are you sure?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (result == MessageBoxResult.Yes)
                            {
                                // Several columns take values from differently named locals:
                                // T1comp and T2comp fill T1Compensation and T2Compensation,
                                // Version fills Version_, and the ForwardErrconverted and
                                // RevErrconverted values fill ForwardK1–4 and ReverseK1–4.
                                string queryUpdate = "UPDATE tbl_ct1_properties SET InstantFlowRate = @InstantFlowRate,InstantFlowRateUnit = @InstantFlowRateUnit,ForwardVolume = @ForwardVolume,ForwardVolumeUnit = @ForwardVolumeUnit,ReverseVolume = @ReverseVolume,ReverseVolumeUnit = @ReverseVolumeUnit,NetVolume = @NetVolume,Voltage = @Voltage,SystemStatus = @SystemStatus,Flow1 = @Flow1,Flow2 = @Flow2,Flow3 = @Flow3,Flow4 = @Flow4,T1Compensation = @T1Compensation,T2Compensation = @T2Compensation,TemperatureX1 = @TemperatureX1,StartupValue = @StartupValue,CurrentValue = @CurrentValue,TemperatureX4 = @TemperatureX4,TemperatureX5 = @TemperatureX5,CheckTime = @CheckTime,Correction = @Correction,KWHGJ = @KWHGJ,Slope = @Slope,StartupFlow = @StartupFlow,Caliber = @Caliber,Version_ = @Version_,Divid1 = @Divid1,Divid2 = @Divid2,Divid3 = @Divid3,DisplayUnit = @DisplayUnit,SleepTime = @SleepTime,ForwardK1 = @ForwardK1,ForwardK2 = @ForwardK2,ForwardK3 = @ForwardK3,ForwardK4 = @ForwardK4,ReverseK1 = @ReverseK1,ReverseK2 = @ReverseK2,ReverseK3 = @ReverseK3,ReverseK4 = @ReverseK4 WHERE MeterID = @MeterID";
                                using (NpgsqlCommand updateCmd = new NpgsqlCommand(queryUpdate, conn))
                                {
                                    // The update and insert each add the same 41 parameters. A new
                                    // column must be added to both parameter lists and to both SQL
                                    // strings.
                                    updateCmd.Parameters.AddWithValue("MeterID", meterID);
                                    updateCmd.Parameters.AddWithValue("InstantFlowRate", instantFlowRate);
                                    updateCmd.Parameters.AddWithValue("InstantFlowRateUnit", instantFlowRateUnit);
                                    updateCmd.Parameters.AddWithValue("ForwardVolume", forwardVolume);
                                    updateCmd.Parameters.AddWithValue("ForwardVolumeUnit", forwardVolumeUnit);
                                    updateCmd.Parameters.AddWithValue("ReverseVolume", reverseVolume);
                                    updateCmd.Parameters.AddWithValue("ReverseVolumeUnit", reverseVolumeUnit);
                                    updateCmd.Parameters.AddWithValue("NetVolume", netVolume);
                                    updateCmd.Parameters.AddWithValue("Voltage", Voltage);
                                    updateCmd.Parameters.AddWithValue("SystemStatus", systemStatus);
                                    updateCmd.Parameters.AddWithValue("Flow1", Flow1);
                                    updateCmd.Parameters.AddWithValue("Flow2", Flow2);
                                    updateCmd.Parameters.AddWithValue("Flow3", Flow3);
                                    updateCmd.Parameters.AddWithValue("Flow4", Flow4);
                                    updateCmd.Parameters.AddWithValue("T1Compensation", T1comp);
                                    updateCmd.Parameters.AddWithValue("T2Compensation", T2comp);
                                    updateCmd.Parameters.AddWithValue("TemperatureX1", TempX1);
                                    updateCmd.Parameters.AddWithValue("StartupValue", StartupValue);
                                    updateCmd.Parameters.AddWithValue("CurrentValue", CurrentValue);
                                    updateCmd.Parameters.AddWithValue("TemperatureX4", TempX4);
                                    updateCmd.Parameters.AddWithValue("TemperatureX5", TempX5);
                                    updateCmd.Parameters.AddWithValue("CheckTime", CheckTime);
                                    updateCmd.Parameters.AddWithValue("Correction", Correction);
                                    updateCmd.Parameters.AddWithValue("KWHGJ", KWH);
                                    updateCmd.Parameters.AddWithValue("Slope", Slope);
                                    updateCmd.Parameters.AddWithValue("StartupFlow", StartupFlow);
                                    updateCmd.Parameters.AddWithValue("Caliber", Caliber);
                                    updateCmd.Parameters.AddWithValue("Version_", Version);
                                    updateCmd.Parameters.AddWithValue("Divid1", Divid1);
                                    updateCmd.Parameters.AddWithValue("Divid2", Divid2);
                                    updateCmd.Parameters.AddWithValue("Divid3", Divid3);
                                    updateCmd.Parameters.AddWithValue("DisplayUnit", DisplayUnit);
                                    updateCmd.Parameters.AddWithValue("SleepTime", SleepTime);
                                    updateCmd.Parameters.AddWithValue("ForwardK1", ForwardErrconverted1);
                                    updateCmd.Parameters.AddWithValue("ForwardK2", ForwardErrconverted2);
                                    updateCmd.Parameters.AddWithValue("ForwardK3", ForwardErrconverted3);
                                    updateCmd.Parameters.AddWithValue("ForwardK4", ForwardErrconverted4);
                                    updateCmd.Parameters.AddWithValue("ReverseK1", RevErrconverted1);
                                    updateCmd.Parameters.AddWithValue("ReverseK2", RevErrconverted2);
                                    updateCmd.Parameters.AddWithValue("ReverseK3", RevErrconverted3);
                                    updateCmd.Parameters.AddWithValue("ReverseK4", RevErrconverted4);
                                    // This runs before the success message, so an exception here
                                    // skips that message and goes to the catch block.
                                    updateCmd.ExecuteNonQuery();
                                }
                                MessageBox.Show("Data Updated Successfully", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                               
                            }
                        }
                        else
                        {
                            // The placeholders are matched by name, so the order of the
                            // AddWithValue calls below does not have to follow the column order.
                            string queryInsert = "INSERT INTO tbl_ct1_properties (MeterID, InstantFlowRate, InstantFlowRateUnit, ForwardVolume, ForwardVolumeUnit, ReverseVolume, ReverseVolumeUnit, NetVolume, Voltage, SystemStatus, Flow1, Flow2, Flow3, Flow4, T1Compensation, T2Compensation, TemperatureX1, StartupValue, CurrentValue, TemperatureX4, TemperatureX5, CheckTime, Correction, KWHGJ, Slope, StartupFlow, Caliber, Version_, Divid1, Divid2, Divid3, DisplayUnit, SleepTime, ForwardK1, ForwardK2, ForwardK3, ForwardK4, ReverseK1, ReverseK2, ReverseK3, ReverseK4) VALUES (@MeterID, @InstantFlowRate, @InstantFlowRateUnit, @ForwardVolume, @ForwardVolumeUnit, @ReverseVolume, @ReverseVolumeUnit, @NetVolume, @Voltage, @SystemStatus, @Flow1, @Flow2, @Flow3, @Flow4, @T1Compensation, @T2Compensation, @TemperatureX1, @StartupValue, @CurrentValue, @TemperatureX4, @TemperatureX5, @CheckTime, @Correction, @KWHGJ, @Slope, @StartupFlow, @Caliber, @Version_, @Divid1, @Divid2, @Divid3, @DisplayUnit, @SleepTime, @ForwardK1, @ForwardK2, @ForwardK3, @ForwardK4, @ReverseK1, @ReverseK2, @ReverseK3, @ReverseK4)";
                            using (NpgsqlCommand insertCmd = new NpgsqlCommand(queryInsert, conn))
                            {
                                insertCmd.Parameters.AddWithValue("MeterID", meterID);
                                insertCmd.Parameters.AddWithValue("InstantFlowRate", instantFlowRate);
                                insertCmd.Parameters.AddWithValue("InstantFlowRateUnit", instantFlowRateUnit);
                                insertCmd.Parameters.AddWithValue("ForwardVolume", forwardVolume);
                                insertCmd.Parameters.AddWithValue("ForwardVolumeUnit", forwardVolumeUnit);
                                insertCmd.Parameters.AddWithValue("ReverseVolume", reverseVolume);
                                insertCmd.Parameters.AddWithValue("ReverseVolumeUnit", reverseVolumeUnit);
                                insertCmd.Parameters.AddWithValue("NetVolume", netVolume);
                                insertCmd.Parameters.AddWithValue("Voltage", Voltage);
                                insertCmd.Parameters.AddWithValue("SystemStatus", systemStatus);
                                insertCmd.Parameters.AddWithValue("Flow1", Flow1);
                                insertCmd.Parameters.AddWithValue("Flow2", Flow2);
                                insertCmd.Parameters.AddWithValue("Flow3", Flow3);
                                insertCmd.Parameters.AddWithValue("Flow4", Flow4);
                                insertCmd.Parameters.AddWithValue("T1Compensation", T1comp);
                                insertCmd.Parameters.AddWithValue("T2Compensation", T2comp);
                                insertCmd.Parameters.AddWithValue("TemperatureX1", TempX1);
                                insertCmd.Parameters.AddWithValue("StartupValue", StartupValue);
                                insertCmd.Parameters.AddWithValue("CurrentValue", CurrentValue);
                                insertCmd.Parameters.AddWithValue("TemperatureX4", TempX4);
                                insertCmd.Parameters.AddWithValue("TemperatureX5", TempX5);
                                insertCmd.Parameters.AddWithValue("CheckTime", CheckTime);
                                insertCmd.Parameters.AddWithValue("Correction", Correction);
                                insertCmd.Parameters.AddWithValue("KWHGJ", KWH);
                                insertCmd.Parameters.AddWithValue("Slope", Slope);
                                insertCmd.Parameters.AddWithValue("StartupFlow", StartupFlow);
                                insertCmd.Parameters.AddWithValue("Caliber", Caliber);
                                insertCmd.Parameters.AddWithValue("Version_", Version);
                                insertCmd.Parameters.AddWithValue("Divid1", Divid1);
                                insertCmd.Parameters.AddWithValue("Divid2", Divid2);
                                insertCmd.Parameters.AddWithValue("Divid3", Divid3);
                                insertCmd.Parameters.AddWithValue("DisplayUnit", DisplayUnit);
                                insertCmd.Parameters.AddWithValue("SleepTime", SleepTime);
                                insertCmd.Parameters.AddWithValue("ForwardK1", ForwardErrconverted1);
                                insertCmd.Parameters.AddWithValue("ForwardK2", ForwardErrconverted2);
                                insertCmd.Parameters.AddWithValue("ForwardK3", ForwardErrconverted3);
                                insertCmd.Parameters.AddWithValue("ForwardK4", ForwardErrconverted4);
                                insertCmd.Parameters.AddWithValue("ReverseK1", RevErrconverted1);
                                insertCmd.Parameters.AddWithValue("ReverseK2", RevErrconverted2);
                                insertCmd.Parameters.AddWithValue("ReverseK3", RevErrconverted3);
                                insertCmd.Parameters.AddWithValue("ReverseK4", RevErrconverted4);
                                // If the insert throws, for example on a database constraint, the
                                // success message below is skipped and the catch block reports the
                                // error.
                                insertCmd.ExecuteNonQuery();
                            }
                            MessageBox.Show("Data Created Successfully.", "Confirmation", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Failures from parsing, opening the connection, counting, updating or inserting
                // all end here, and only the exception message is shown.
                MessageBox.Show("Error: " + error.Message, "Database Update Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Both upload buttons call the same routine, so each one saves the full set of fields.
        /// </summary>
        private void BMUpload_Click(object sender, RoutedEventArgs e)
        {
            UpdateOrInsertProperties(); 
        }

        private void BCalUpload_Click(object sender, RoutedEventArgs e)
        {
            // Same call as the meter upload button, with the same confirmation and
            // insert-or-update behaviour.
            UpdateOrInsertProperties();
        }
    }
}
