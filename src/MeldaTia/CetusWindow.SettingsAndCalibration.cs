/*
 * Builds and sends the configuration and calibration commands for CetusWindow, and keeps its
 * paired calibration text boxes consistent. Each display button sends a fixed hex frame. The meter
 * ID, clock, totalizer and error-set handlers first assemble a hex body from the boxes, then pass
 * it through MeterIDSetInMessage, show the result in LParaSendData and send it with
 * LoRaWanCommunication. Each calibration point has a raw box (TBFwErrN or TBRevErrN, 0 to 65535)
 * and a converted box (-100.00 to 555.35), linked by CalibrationConvert and
 * CalibrationReverseConvert. The Edit and Save buttons unlock and relock each pair, and the
 * TextChanged and PreviewTextInput handlers keep typed values in those ranges.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using Npgsql;



namespace MeldaTia
{
    /// <summary>
    /// CetusWindow's display commands, meter settings (ID, clock, totalizer) and calibration
    /// boxes.
    /// </summary>
    public partial class CetusWindow : Window
    {
        /// <summary>
        /// Each display button below sends a fixed, prebuilt hex frame straight to
        /// LoRaWanCommunication. No box is read and MeterIDSetInMessage is not applied, so a change
        /// to one of these commands means editing its literal.
        /// </summary>
        private void BDisT1_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039ADF00B416");
        }
        private void BDisT2_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039AEF00C416");
        }

        private void BDisA1_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA3E03901F000E16");
        }
        private void BdisA2_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA3E03902F001E16");
        }
        private void BdisA3_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA3E03903F002E16");
        }

        private void BDisSleepVoltage_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039AE300B816");
        }
        private void BDisStartupCaliber_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039ACF00A416");
        }
        private void BDisPulse_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039AE700BC16");
        }
        private void BDisTotalHeat_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039AE400B916");
        }
        private void BDisCompensation_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A8F006416");
        }

        private void BDisFlowXDivid_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A3F001416");
        }

        private void BDisSlopeCorrection_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039AE200B716");
        }

        private void BDisUoload_Click(object sender, RoutedEventArgs e)
        {
            LoRaWanCommunication("6810AAAAAAAAAAAAAA1A039A8F006416");
        }


        // setting
        private void BMeterIDSet_Click(object sender, RoutedEventArgs e)
        {
            // The meter ID box text is placed as typed between a fixed prefix and a fixed suffix.
            // Only the combined string goes through MeterIDSetInMessage.
            string startMsg = "150AA018AA";
            string meterIDMsg = TBMeterIDSet.Text;
            string endMsg = "001111";
            string lastMsg = startMsg + meterIDMsg + endMsg;
            // The processed frame, not lastMsg, is what gets shown in LParaSendData and sent, so
            // the label always matches the transmitted data.
            string sendMsg = MeterIDSetInMessage(lastMsg);
            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
        }

        private void BTimeDateSet_Click(object sender, RoutedEventArgs e)
        {
            // The clock body is this fixed prefix followed by seven two-digit fields: seconds,
            // minutes, hours, day, month, the lower pair of year digits, then the upper pair.
            string midMsg = "040AA01500";

            // The PC clock is read once, before the branch, so every field in the sync case comes
            // from the same instant.
            DateTime dt = DateTime.Now;
            // The picker's date is read only when the PC clock is not used, so sync needs no
            // selected date.
            DateTime userDT;
            string year = "";
            string yearU = "";
            string yearL = "";
            int month = 0;
            int day = 0;
            int hours = 0;
            int minutes = 0;
            int seconds = 0;

            //Determine which date is put into the message, sync radio checkbox or the date picker
            if(((bool)ChBTimeSync.IsChecked))
            {
                // The year is split as text into its first two and last two characters, which
                // assumes a four-digit year. The lower pair is later placed before the upper pair.
                year = dt.Year.ToString();
                yearU = year.Substring(0,2);
                yearL = year.Substring(2,2);
                month = dt.Month;
                day = dt.Day;
                hours = dt.Hour;
                minutes = dt.Minute;
                seconds = dt.Second;
            }
            else 
            {
                // A null SelectedDate stops the handler with an error box before any text is
                // parsed, so no partial message is sent.
                if (DatePicker.SelectedDate == null)
                {
                    System.Windows.MessageBox.Show("Please Select a Date", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                userDT = DatePicker.SelectedDate.Value;
                year = userDT.Year.ToString();
                yearU = year.Substring(0, 2);
                yearL = year.Substring(2, 2);
                month = userDT.Month;
                day = userDT.Day;
                // Only the date comes from the picker; the time comes from the three boxes.
                // int.Parse throws on text that is not an integer, and nothing here catches it.
                hours = int.Parse(TBHour.Text);
                minutes = int.Parse(TBMinute.Text);
                seconds = int.Parse(TBSecond.Text);
            }
            
            // Each field below is zero-padded to two characters. For example, 7 minutes becomes
            // "07" and 14 hours stays "14". A value of 100 or more would stay three characters
            // wide.
            string monthMsg = "";
            if (month < 10) { monthMsg = "0" + month.ToString(); }
            else            { monthMsg = month.ToString(); }
            string dayMsg = "";
            if (day < 10) { dayMsg = "0" + day.ToString(); }
            else          { dayMsg = day.ToString(); }
            string hoursMsg = "";
            if (hours < 10) { hoursMsg = "0" + hours.ToString(); }
            else            { hoursMsg = hours.ToString(); }
            string minutesMsg = "";
            if (minutes < 10) { minutesMsg = "0" + minutes.ToString(); }
            else            { minutesMsg = minutes.ToString(); }
            string secondsMsg = "";
            if (seconds < 10) { secondsMsg = "0" + seconds.ToString(); }
            else            { secondsMsg = seconds.ToString(); }

            // Fields are joined from smallest unit to largest. For example, 9 s, 7 min and 14 h
            // give "090714" right after the prefix, followed by day, month and the split year.
            string lastMsg = midMsg + secondsMsg + minutesMsg + hoursMsg + dayMsg + monthMsg + yearL + yearU;

            // Same finish as the meter ID handler: process, show, then send.
            string sendMsg = MeterIDSetInMessage(lastMsg);
            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
        }



        private void BTotalizerSet_Click(object sender, RoutedEventArgs e)
        {
            // The totalizer body is this fixed prefix, then the reverse value as 10 hex digits,
            // then the forward value as 16 hex digits.
            string beginningMsg = "3C0F901F";

            // TBReverseSet and TBForwardSet must hold integers in int range. Otherwise nothing is
            // sent and the integer-input message is shown.
            int reverse;
            int forward;
            if (!int.TryParse(TBReverseSet.Text, out reverse) || !int.TryParse(TBForwardSet.Text, out forward))
            {
                System.Windows.MessageBox.Show("Please Input Only Integers", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // DecimalToHex returns an empty string for 0 or a negative number, so the padding
            // below turns those values into all zeros.
            string reverseString = DecimalToHex(reverse);
            // Left-padding with '0' keeps the field at a fixed width. For example, a reverse value
            // of 255 gives "FF", which becomes "00000000FF".
            if (reverseString.Length < 10) reverseString = new string('0', 10 - reverseString.Length) + reverseString;
            
            string forwardString = DecimalToHex(forward);
            // For example, a forward value of 4096 gives "1000", which is padded to
            // "0000000000001000".
            if (forwardString.Length < 16) forwardString = new string('0', 16 - forwardString.Length) + forwardString;

            // The reverse field comes first and the forward field second, in the order the widths
            // were built.
            string message = beginningMsg + reverseString + forwardString;
            string sendMsg = MeterIDSetInMessage(message);
            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
        }

        /// <summary>
        /// Converts a non-negative int to uppercase hex without leading zeros. Callers pad the
        /// result to their own field width.
        /// </summary>
        public string DecimalToHex(int decimalNumber)
        {
            StringBuilder hex = new StringBuilder();

            // Digits are produced least significant first. For example, 300 gives remainders 12
            // and 2, then 1, which append "C", "2", "1". The reversal below turns that into "12C".
            while (decimalNumber > 0)
            {
                int remainder = decimalNumber % 16;
                hex.Append("0123456789ABCDEF"[remainder]);
                decimalNumber /= 16;
            }
            // The loop body never runs for 0 or a negative number, so the result is then an empty
            // string, not "0".
            return new string(hex.ToString().Reverse().ToArray());
        }

        /// <summary>
        /// Sends the read request, then converts whatever the four raw boxes hold once the send
        /// call returns. An empty or non-numeric raw box makes CalibrationConvert throw
        /// ArgumentException, which is swallowed here. That converted box and any after it keep
        /// their old text.
        /// </summary>
        private void BReadForwardError_Click(object sender, RoutedEventArgs e)
        {
            // addressMsg is a class field, not a local, so this write replaces whatever value it
            // held before.
            addressMsg = "3603912F00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
            try
            {
                TBForwardErrConverted1.Text = CalibrationConvert(TBFwErr1.Text).ToString();
                TBForwardErrConverted2.Text = CalibrationConvert(TBFwErr2.Text).ToString();
                TBForwardErrConverted3.Text = CalibrationConvert(TBFwErr3.Text).ToString();
                TBForwardErrConverted4.Text = CalibrationConvert(TBFwErr4.Text).ToString();
            }
            catch (ArgumentException)
            {
            }
        }

        private void BSetForwardError_Click(object sender, RoutedEventArgs e)
        {
            // The body is this fixed prefix followed by four 4-hex-digit fields, one per forward
            // raw box, in the order 1 to 4.
            string msg = "360AA230";
            try
            {
                // int.Parse throws on empty or non-integer text. The catch below turns that into
                // the integer-input error box, and nothing is sent.
                int err1 = int.Parse(TBFwErr1.Text);
                string strErr1 = DecimalToHex(err1);
                string convStr1 = "";
                // Padding to four digits and then swapping the two byte pairs puts the low byte
                // first. For example, 10000 gives "2710", which becomes "1027"; 255 gives "00FF",
                // which becomes "FF00".
                if (strErr1.Length < 4) strErr1 = new string('0', 4 - strErr1.Length) + strErr1;
                convStr1 += strErr1[2];
                convStr1 += strErr1[3];
                convStr1 += strErr1[0];
                convStr1 += strErr1[1];

                int err2 = int.Parse(TBFwErr2.Text);
                string strErr2 = DecimalToHex(err2);
                string convStr2 = "";
                if (strErr2.Length < 4) strErr2 = new string('0', 4 - strErr2.Length) + strErr2;
                convStr2 += strErr2[2];
                convStr2 += strErr2[3];
                convStr2 += strErr2[0];
                convStr2 += strErr2[1];

                int err3 = int.Parse(TBFwErr3.Text);
                string strErr3 = DecimalToHex(err3);
                string convStr3 = "";
                if (strErr3.Length < 4) strErr3 = new string('0', 4 - strErr3.Length) + strErr3;
                convStr3 += strErr3[2];
                convStr3 += strErr3[3];
                convStr3 += strErr3[0];
                convStr3 += strErr3[1];

                int err4 = int.Parse(TBFwErr4.Text);
                string strErr4 = DecimalToHex(err4);
                string convStr4 = "";
                if (strErr4.Length < 4) strErr4 = new string('0', 4 - strErr4.Length) + strErr4;
                convStr4 += strErr4[2];
                convStr4 += strErr4[3];
                convStr4 += strErr4[0];
                convStr4 += strErr4[1];

                // Four fields of four hex digits each add 16 characters after the prefix.
                string end = msg + convStr1 + convStr2 + convStr3 + convStr4;

                string sendMsg = MeterIDSetInMessage(end);
                LParaSendData.Content = "Sending Data: " + sendMsg;
                // The same processed frame is handed to LoRaWanCommunication twice in a row.
                LoRaWanCommunication(sendMsg);
                LoRaWanCommunication(sendMsg);
            }
            catch (Exception)
            {
                // Any exception raised inside the try, including one from the send calls, shows
                // this same integer-input message.
                System.Windows.MessageBox.Show("Please Input Only Integers", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Sets every forward converted box to 0, the converted value of raw 10000. The raw boxes
        /// are only written here if their TextChanged handlers react.
        /// </summary>
        private void BOriginalForwardError_Click(object sender, RoutedEventArgs e)
        {
            TBForwardErrConverted1.Text = "0";
            TBForwardErrConverted2.Text = "0";
            TBForwardErrConverted3.Text = "0";
            TBForwardErrConverted4.Text = "0";
        }

        /// <summary>
        /// Same flow as the forward read, for the reverse boxes: send the request, then convert the
        /// four raw boxes. The first one that fails to parse stops the rest from updating.
        /// </summary>
        private void BReadReverseError_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites the shared addressMsg field with the reverse read address before it is
            // processed and sent.
            addressMsg = "3603923F00";
            string sendMsg = MeterIDSetInMessage(addressMsg);
            LParaSendData.Content = "Sending Data: " + sendMsg;
            LoRaWanCommunication(sendMsg);
            try
            {
                TBRevErrConverted1.Text = CalibrationConvert(TBRevErr1.Text).ToString();
                TBRevErrConverted2.Text = CalibrationConvert(TBRevErr2.Text).ToString();
                TBRevErrConverted3.Text = CalibrationConvert(TBRevErr3.Text).ToString();
                TBRevErrConverted4.Text = CalibrationConvert(TBRevErr4.Text).ToString();
            }
            catch (ArgumentException)
            {
            }
        }

        private void BSetReverseError_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the forward set handler with its own prefix and the TBRevErr boxes. The same
            // pad-and-swap rule is applied to each of the four fields.
            string msg = "360AA340";
            try
            {
                int err1 = int.Parse(TBRevErr1.Text);
                string strErr1 = DecimalToHex(err1);
                string convStr1 = "";
                if (strErr1.Length < 4) strErr1 = new string('0', 4 - strErr1.Length) + strErr1;
                convStr1 += strErr1[2];
                convStr1 += strErr1[3];
                convStr1 += strErr1[0];
                convStr1 += strErr1[1];

                int err2 = int.Parse(TBRevErr2.Text);
                string strErr2 = DecimalToHex(err2);
                string convStr2 = "";
                if (strErr2.Length < 4) strErr2 = new string('0', 4 - strErr2.Length) + strErr2;
                convStr2 += strErr2[2];
                convStr2 += strErr2[3];
                convStr2 += strErr2[0];
                convStr2 += strErr2[1];

                int err3 = int.Parse(TBRevErr3.Text);
                string strErr3 = DecimalToHex(err3);
                string convStr3 = "";
                if (strErr3.Length < 4) strErr3 = new string('0', 4 - strErr3.Length) + strErr3;
                convStr3 += strErr3[2];
                convStr3 += strErr3[3];
                convStr3 += strErr3[0];
                convStr3 += strErr3[1];

                int err4 = int.Parse(TBRevErr4.Text);
                string strErr4 = DecimalToHex(err4);
                string convStr4 = "";
                if (strErr4.Length < 4) strErr4 = new string('0', 4 - strErr4.Length) + strErr4;
                convStr4 += strErr4[2];
                convStr4 += strErr4[3];
                convStr4 += strErr4[0];
                convStr4 += strErr4[1];

                string end = msg + convStr1 + convStr2 + convStr3 + convStr4;

                string sendMsg = MeterIDSetInMessage(end);
                LParaSendData.Content = "Sending Data: " + sendMsg;
                LoRaWanCommunication(sendMsg);
                // The processed reverse frame is also handed to LoRaWanCommunication twice.
                LoRaWanCommunication(sendMsg);
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Please Input Only Integers", "Error",
                            MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Sets all reverse converted boxes to 0, which corresponds to raw 10000.
        /// </summary>
        private void BOriginlReverseError_Click(object sender, RoutedEventArgs e)
        {
            TBRevErrConverted1.Text = "0";
            TBRevErrConverted2.Text = "0";
            TBRevErrConverted3.Text = "0";
            TBRevErrConverted4.Text = "0";
        }

        /// <summary>
        /// Maps a raw value to a converted one as raw * 0.01 - 100. For example, 0 gives -100,
        /// 10000 gives 0 and 65535 gives 555.35, so the raw range 0 to 65535 matches the converted
        /// range -100.00 to 555.35.
        /// </summary>
        public float CalibrationConvert(string input)
        {
            try
            {
                // float.Parse uses the current culture, so the decimal separator it accepts
                // follows the system settings.
                float number = float.Parse(input);
                return (float)(number * 0.01 - 100);
            }
            catch (Exception)
            {
                // Any parse failure, including empty text, is rethrown as ArgumentException, so
                // callers only need to catch that one type.
                throw new ArgumentException("0", "input");
            }
        }

        /// <summary>
        /// This is the inverse of CalibrationConvert: (converted + 100) * 100. For example, 0 gives
        /// 10000, -100 gives 0 and 555.35 gives about 65535. Because float is used, the result can
        /// differ slightly from an exact integer.
        /// </summary>
        public float CalibrationReverseConvert(string input)
        {
            try
            {
                float number = float.Parse(input);
                return (float)((number + 100) * 100);
            } 
            catch (Exception)
            {
                // Failures are rethrown as ArgumentException, the same as in CalibrationConvert.
                throw new ArgumentException("0", "input");
            }
        }


        /// <summary>
        /// Unlocks both boxes of the pair and swaps which button is enabled, so only Save can be
        /// pressed while editing.
        /// </summary>
        private void BEditFwK1_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            TBForwardErrConverted1.IsReadOnly = false;
            TBFwErr1.IsReadOnly = false;
            BSaveFwK1.IsEnabled = true;
            BEditFwK1.IsEnabled = false;
        }

        /// <summary>
        /// Save recomputes the converted box from the raw box, then the raw box from that result.
        /// The two boxes end up agreeing after one round trip through float.
        /// </summary>
        private void BSaveFwK1_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                // If the raw text does not parse, the exception skips both assignments. The pair
                // is still relocked below with its old text.
                TBForwardErrConverted1.Text = CalibrationConvert(TBFwErr1.Text).ToString();
                TBFwErr1.Text = CalibrationReverseConvert(TBForwardErrConverted1.Text).ToString();
            }
            catch (Exception)
            {
            }
            // Relocking runs whether or not the conversion succeeded, which returns the buttons to
            // the Edit state.
            TBForwardErrConverted1.IsReadOnly = true;
            TBFwErr1.IsReadOnly = true;
            BSaveFwK1.IsEnabled = false;
            BEditFwK1.IsEnabled = true;
        }

        private void TBForwardErrConverted1_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            // The null check skips the update if the partner raw box field has not been assigned
            // yet, as can happen while the window's elements are being created.
            if (TBFwErr1 != null)
            {
                try
                {
                    // Each change to the converted box rewrites the raw box through
                    // CalibrationReverseConvert. Text that cannot parse, such as "-" or ".",
                    // leaves the raw box unchanged.
                    TBFwErr1.Text = CalibrationReverseConvert(TBForwardErrConverted1.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            // The range check needs a number, so an empty box is left as it is.
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal k;
            if (decimal.TryParse(textBox.Text, out k))
            {
                // The limits are the converted values of raw 0 and raw 65535. Anything outside
                // them is replaced with 0, which runs this handler again and sets the raw box to
                // 10000.
                if (k < -100.00m || k > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }    
        
        private void TBForwardErrConverted1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            // The typed text is inserted at the caret to predict the box's next content before it
            // is accepted.
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Allows an optional leading minus, digits, at most one point and up to two decimals.
            // For example, "-12.5" passes, while "12.345" and "1.2.3" are blocked because Handled
            // is set.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBForwardErrConverted1_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows
            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

        private void TBFwErr1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Validates the raw box after each change. Its limits are 0 to 65535, the inputs that
            // CalibrationConvert maps onto the converted range.
            TextBox textBox = sender as TextBox;
            //https://stackoverflow.com/questions/6564053/desired-number-input-in-wpf-textbox

            // If empty no sense testing.
            if (string.IsNullOrEmpty(textBox.Text) || textBox.Text == "-") return;

            //Create an Int32 to hold the Converted Value
            int number;

            //Try and Convert the sender text to a int and store in number.
            if (Int32.TryParse(textBox.Text, out number))
            {
                // Its a number, is it in range?
                if (number < 0 || number > 65535)
                {
                    // The message describes both boxes of the pair, though this handler checks
                    // only the raw value.
                    System.Windows.MessageBox.Show("Please enter a value between -100.00 and 555.35 for the left textbox or a value between 0 and 65535 for the right textbox.", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    // The reset value 10000 is the raw value whose converted value is 0.
                    textBox.Text = "10000";
                }
            }
        }

        private void TBFwErr1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Allows an optional minus and up to seven digits, so partial or out-of-range text can
            // be typed. The TextChanged handler then enforces 0 to 65535.
            Regex regex = new Regex(@"^-?\d{0,7}$");
            e.Handled = !regex.IsMatch(fullText);
        }
    /*END OF FORWARD ERROR K1 CODE!!!*/
    /*START OF FORWARD ERROR K2 CODE!!!*/

        private void BEditFwK2_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Same edit toggle as K1, for the second forward pair.
            TBForwardErrConverted2.IsReadOnly = false;
            TBFwErr2.IsReadOnly = false;
            BSaveFwK2.IsEnabled = true;
            BEditFwK2.IsEnabled = false;
        }

        /// <summary>
        /// Same save round trip as K1: the converted value comes from the raw box, then the raw box
        /// is rewritten from it. Parse failures are ignored and the pair is still relocked.
        /// </summary>
        private void BSaveFwK2_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBForwardErrConverted2.Text = CalibrationConvert(TBFwErr2.Text).ToString();
                TBFwErr2.Text = CalibrationReverseConvert(TBForwardErrConverted2.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBForwardErrConverted2.IsReadOnly = true;
            TBFwErr2.IsReadOnly = true;
            BSaveFwK2.IsEnabled = false;
            BEditFwK2.IsEnabled = true;
        }

        /// <summary>
        /// Keeps the second raw box in step with its converted box, then enforces the -100.00 to
        /// 555.35 range. Out-of-range values reset to 0.
        /// </summary>
        private void TBForwardErrConverted2_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBFwErr2 != null)
            {
                try
                {
                    TBFwErr2.Text = CalibrationReverseConvert(TBForwardErrConverted2.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }

        private void TBForwardErrConverted2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Same two-decimal numeric pattern as the other converted boxes.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBForwardErrConverted2_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows

            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

/*END OF FORWARD ERROR K2 CODE!!!*/
/* START OF FORWARD ERROR K3 CODE!!! */

        private void BEditFwK3_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Same edit toggle for the third forward pair.
            TBForwardErrConverted3.IsReadOnly = false;
            TBFwErr3.IsReadOnly = false;
            BSaveFwK3.IsEnabled = true;
            BEditFwK3.IsEnabled = false;
        }

        /// <summary>
        /// Same save round trip for the third forward pair.
        /// </summary>
        private void BSaveFwK3_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBForwardErrConverted3.Text = CalibrationConvert(TBFwErr3.Text).ToString();
                TBFwErr3.Text = CalibrationReverseConvert(TBForwardErrConverted3.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBForwardErrConverted3.IsReadOnly = true;
            TBFwErr3.IsReadOnly = true;
            BSaveFwK3.IsEnabled = false;
            BEditFwK3.IsEnabled = true;
        }

        /// <summary>
        /// Same sync-then-range-check rule for the third forward pair.
        /// </summary>
        private void TBForwardErrConverted3_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBFwErr3 != null)
            {
                try
                {
                    TBFwErr3.Text = CalibrationReverseConvert(TBForwardErrConverted3.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }

        private void TBForwardErrConverted3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Same two-decimal numeric pattern.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBForwardErrConverted3_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows
            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

/*END OF FORWARD ERROR K3 CODE!!!*/
/* START OF FORWARD ERROR K4 CODE!!! */

        private void BEditFwK4_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Same edit toggle for the fourth forward pair.
            TBForwardErrConverted4.IsReadOnly = false;
            TBFwErr4.IsReadOnly = false;
            BSaveFwK4.IsEnabled = true;
            BEditFwK4.IsEnabled = false;
        }

        /// <summary>
        /// Same save round trip for the fourth forward pair.
        /// </summary>
        private void BSaveFwK4_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBForwardErrConverted4.Text = CalibrationConvert(TBFwErr4.Text).ToString();
                TBFwErr4.Text = CalibrationReverseConvert(TBForwardErrConverted4.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBForwardErrConverted4.IsReadOnly = true;
            TBFwErr4.IsReadOnly = true;
            BSaveFwK4.IsEnabled = false;
            BEditFwK4.IsEnabled = true;
        }

        /// <summary>
        /// Same sync-then-range-check rule for the fourth forward pair.
        /// </summary>
        private void TBForwardErrConverted4_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBFwErr4 != null)
            {
                try
                {
                    TBFwErr4.Text = CalibrationReverseConvert(TBForwardErrConverted4.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }

        private void TBForwardErrConverted4_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Same two-decimal numeric pattern.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBForwardErrConverted4_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows
            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

/*END OF FORWARD ERROR K4 CODE!!!*/

/* START OF REVERSE ERROR K1 CODE!!! */
        private void BEditRevK1_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Edit toggle for the first reverse pair, matching the forward pairs.
            TBRevErrConverted1.IsReadOnly = false;
            TBRevErr1.IsReadOnly = false;
            BSaveRevK1.IsEnabled = true;
            BEditRevK1.IsEnabled = false;
        }

        /// <summary>
        /// Save round trip for the first reverse pair, using the same two conversion functions as
        /// the forward pairs.
        /// </summary>
        private void BSaveRevK1_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBRevErrConverted1.Text = CalibrationConvert(TBRevErr1.Text).ToString();
                TBRevErr1.Text = CalibrationReverseConvert(TBRevErrConverted1.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBRevErrConverted1.IsReadOnly = true;
            TBRevErr1.IsReadOnly = true;
            BSaveRevK1.IsEnabled = false;
            BEditRevK1.IsEnabled = true;
        }

        /// <summary>
        /// Sync-then-range-check for the first reverse pair. The null check covers a TBRevErr1
        /// field that is not yet assigned.
        /// </summary>
        private void TBRevErrConverted1_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBRevErr1 != null)
            {
                try
                {
                    TBRevErr1.Text = CalibrationReverseConvert(TBRevErrConverted1.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }

        private void TBRevErrConverted1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Same two-decimal numeric pattern for the reverse converted box.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBRevErrConverted1_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows
            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

/*END OF REVERSE ERROR K1 CODE!!!*/

/*START OF REVERSE ERROR K2 CODE!!!*/

        private void BEditRevK2_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Edit toggle for the second reverse pair.
            TBRevErrConverted2.IsReadOnly = false;
            TBRevErr2.IsReadOnly = false;
            BSaveRevK2.IsEnabled = true;
            BEditRevK2.IsEnabled = false;
        }

        /// <summary>
        /// Save round trip for the second reverse pair.
        /// </summary>
        private void BSaveRevK2_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBRevErrConverted2.Text = CalibrationConvert(TBRevErr2.Text).ToString();
                TBRevErr2.Text = CalibrationReverseConvert(TBRevErrConverted2.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBRevErrConverted2.IsReadOnly = true;
            TBRevErr2.IsReadOnly = true;
            BSaveRevK2.IsEnabled = false;
            BEditRevK2.IsEnabled = true;
        }

        /// <summary>
        /// Sync-then-range-check for the second reverse pair. An out-of-range value becomes 0, and
        /// raw becomes 10000 on the next pass.
        /// </summary>
        private void TBRevErrConverted2_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBRevErr2 != null)
            {
                try
                {
                    TBRevErr2.Text = CalibrationReverseConvert(TBRevErrConverted2.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }

        private void TBRevErrConverted2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Same two-decimal numeric pattern.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBRevErrConverted2_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows
            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

/*END OF REVERSE ERROR K2 CODE!!!*/

/*START OF REVERSE ERROR K3 CODE!!!*/

        private void BEditRevK3_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Edit toggle for the third reverse pair.
            TBRevErrConverted3.IsReadOnly = false;
            TBRevErr3.IsReadOnly = false;
            BSaveRevK3.IsEnabled = true;
            BEditRevK3.IsEnabled = false;
        }

        /// <summary>
        /// Save round trip for the third reverse pair.
        /// </summary>
        private void BSaveRevK3_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBRevErrConverted3.Text = CalibrationConvert(TBRevErr3.Text).ToString();
                TBRevErr3.Text = CalibrationReverseConvert(TBRevErrConverted3.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBRevErrConverted3.IsReadOnly = true;
            TBRevErr3.IsReadOnly = true;
            BSaveRevK3.IsEnabled = false;
            BEditRevK3.IsEnabled = true;
        }

        /// <summary>
        /// Sync-then-range-check for the third reverse pair.
        /// </summary>
        private void TBRevErrConverted3_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBRevErr3 != null)
            {
                try
                {
                    TBRevErr3.Text = CalibrationReverseConvert(TBRevErrConverted3.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }

        private void TBRevErrConverted3_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {//also constricts ability to write stupid things
            //https://stackoverflow.com/questions/15650671/accept-only-numeric-value-and-pressing-tab-in-a-textbox
            TextBox txtInput = sender as TextBox;
            String fullText = txtInput.Text.Insert(txtInput.SelectionStart, e.Text);
            // Same two-decimal numeric pattern.
            Regex regex = new Regex(@"^-?\d*\.?\d{0,2}$");
            e.Handled = !regex.IsMatch(fullText);
        }

        private void TBRevErrConverted3_PreviewKeyDown(object sender, KeyEventArgs e)
        {//sets other keys to not be handled so you can delete - left and right arrows
            if (e.Key == Key.Back ||
                e.Key == Key.Delete ||
                e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }
/*END OF REVERSE ERROR K3 CODE!!!*/

/*START OF REVERSE ERROR K4 CODE!!!*/

        private void BEditRevK4_Click(object sender, RoutedEventArgs e)  //Allows edit
        {
            // Edit toggle for the fourth reverse pair.
            TBRevErrConverted4.IsReadOnly = false;
            TBRevErr4.IsReadOnly = false;
            BSaveRevK4.IsEnabled = true;
            BEditRevK4.IsEnabled = false;
        }

        /// <summary>
        /// Save round trip for the fourth reverse pair. A parse failure leaves both boxes unchanged
        /// but still relocks them.
        /// </summary>
        private void BSaveRevK4_Click(object sender, RoutedEventArgs e)  // removes edit & saves changes
        {
            try
            {
                TBRevErrConverted4.Text = CalibrationConvert(TBRevErr4.Text).ToString();
                TBRevErr4.Text = CalibrationReverseConvert(TBRevErrConverted4.Text).ToString();
            }
            catch (Exception)
            {
            }
            TBRevErrConverted4.IsReadOnly = true;
            TBRevErr4.IsReadOnly = true;
            BSaveRevK4.IsEnabled = false;
            BEditRevK4.IsEnabled = true;
        }

        /// <summary>
        /// Sync-then-range-check for the fourth reverse pair, with the same -100.00 to 555.35
        /// limits and reset to 0.
        /// </summary>
        private void TBRevErrConverted4_TextChanged(object sender, TextChangedEventArgs e)
        {//validates and constricts input
            if (TBRevErr4 != null)
            {
                try
                {
                    TBRevErr4.Text = CalibrationReverseConvert(TBRevErrConverted4.Text).ToString();
                }
                catch (ArgumentException)
                {
                }
            }

            TextBox textBox = sender as TextBox;
            if (string.IsNullOrEmpty(textBox.Text)) return;
            decimal newText;
            if (decimal.TryParse(textBox.Text, out newText))
            {
                if (newText < -100.00m || newText > 555.35m)
                {
                    textBox.Text = "0";
                }
            }
        }
    }
}
