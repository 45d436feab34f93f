/*
 * Drives CetusWindow's sign-in screen, access levels and serial link setup. Credentials go to the
 * u_login database function through conn, and if anything on that path throws, LocalUserRepository
 * checks them instead. Either way the integer result reaches LoginLogic, which picks a tab and
 * applies AdminAccess for 2 or UserAccess for 1. The Communication Setup part fills the port,
 * baud, parity and stop bit boxes, and OpenPort configures the shared port object from what is
 * selected in them. ClosePort, which also runs on any change of port selection, shuts the port and
 * stops the navigation buttons from taking clicks. Tab changes restyle the navigation buttons, and
 * three scroll bars copy their values into text boxes.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using AlroLia;
using Npgsql;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace MeldaTia
{
    /// <summary>
    /// CetusWindow's tab highlighting, sign-in, access levels and serial port setup.
    /// </summary>
    public partial class CetusWindow : Window
    {
        #region CETUS TAB - USER AND MODE

        /// <summary>
        /// Restyles the navigation buttons to match the selected tab. The button for the chosen tab
        /// gets ExtraBlack weight, size 16, white text and a darker fill, and the rest go back to
        /// Bold, size 13, light grey on the base fill. Each branch also shows only that tab's
        /// marker rectangle. Only four tabs are handled, so selecting any other tab leaves the
        /// styles as they were. BUserProfile is only ever reset here and never highlighted.
        /// </summary>
        private void TabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TabControl1.SelectedItem == TabItemGPRSCollector)
            {
                BGPRSCollector.FontWeight = FontWeights.ExtraBlack;
                BGPRSCollector.FontSize = 16;
                BGPRSCollector.Foreground = Brushes.White;
                BGPRSCollector.Background = new SolidColorBrush(Color.FromArgb(255, 7, 29, 47));

                BPropertyEditor.FontWeight = FontWeights.Bold;
                BPropertyEditor.FontSize = 13;
                BPropertyEditor.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BPropertyEditor.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BMeasurements.FontWeight = FontWeights.Bold;
                BMeasurements.FontSize = 13;
                BMeasurements.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BMeasurements.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BCommunicationSetup.FontWeight = FontWeights.Bold;
                BCommunicationSetup.FontSize = 13;
                BCommunicationSetup.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BCommunicationSetup.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));
                BUserProfile.FontWeight = FontWeights.Bold;
                BUserProfile.FontSize = 13;
                BUserProfile.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BUserProfile.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                // Exactly one marker rectangle is left Visible in each branch, and it belongs to
                // the highlighted button.
                RectUserProfile1.Visibility = Visibility.Hidden;
                RectCommunicationSetup1.Visibility = Visibility.Hidden;
                RectMeasurements1.Visibility = Visibility.Hidden;
                RectPropertyEditor1.Visibility = Visibility.Hidden;
                RectGPRSCollector1.Visibility = Visibility.Visible;
            }

            if (TabControl1.SelectedItem == TabItemPropertyEditor)
            {
                BPropertyEditor.FontWeight = FontWeights.ExtraBlack;
                BPropertyEditor.FontSize = 16;
                BPropertyEditor.Foreground = Brushes.White;
                BPropertyEditor.Background = new SolidColorBrush(Color.FromArgb(255, 7, 29, 47));

                BGPRSCollector.FontWeight = FontWeights.Bold;
                BGPRSCollector.FontSize = 13;
                BGPRSCollector.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BGPRSCollector.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BMeasurements.FontWeight = FontWeights.Bold;
                BMeasurements.FontSize = 13;
                BMeasurements.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BMeasurements.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BCommunicationSetup.FontWeight = FontWeights.Bold;
                BCommunicationSetup.FontSize = 13;
                BCommunicationSetup.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BCommunicationSetup.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));
                BUserProfile.FontWeight = FontWeights.Bold;
                BUserProfile.FontSize = 13;
                BUserProfile.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BUserProfile.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                RectUserProfile1.Visibility = Visibility.Hidden;
                RectCommunicationSetup1.Visibility = Visibility.Hidden;
                RectMeasurements1.Visibility = Visibility.Hidden;
                RectPropertyEditor1.Visibility = Visibility.Visible;
                RectGPRSCollector1.Visibility = Visibility.Hidden;
            }

            if (TabControl1.SelectedItem == TabItemMeasurements)
            {
                BMeasurements.FontWeight = FontWeights.ExtraBlack;
                BMeasurements.FontSize = 16;
                BMeasurements.Foreground = Brushes.White;
                BMeasurements.Background = new SolidColorBrush(Color.FromArgb(255, 7, 29, 47));

                BGPRSCollector.FontWeight = FontWeights.Bold;
                BGPRSCollector.FontSize = 13;
                BGPRSCollector.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BGPRSCollector.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BPropertyEditor.FontWeight = FontWeights.Bold;
                BPropertyEditor.FontSize = 13;
                BPropertyEditor.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BPropertyEditor.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BCommunicationSetup.FontWeight = FontWeights.Bold;
                BCommunicationSetup.FontSize = 13;
                BCommunicationSetup.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BCommunicationSetup.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));
                BUserProfile.FontWeight = FontWeights.Bold;
                BUserProfile.FontSize = 13;
                BUserProfile.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BUserProfile.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                RectMeasurements1.Visibility = Visibility.Visible;
                RectUserProfile1.Visibility = Visibility.Hidden;
                RectCommunicationSetup1.Visibility = Visibility.Hidden;
                RectPropertyEditor1.Visibility = Visibility.Hidden;
                RectGPRSCollector1.Visibility = Visibility.Hidden;
            }

            if (TabControl1.SelectedItem == TabItemCommunicationSetup)
            {
                BCommunicationSetup.FontWeight = FontWeights.ExtraBlack;
                BCommunicationSetup.FontSize = 16;
                BCommunicationSetup.Foreground = Brushes.White;
                // The selected Communication Setup button uses a different fill, 18,35,56, from
                // the 7,29,47 that the other three tabs use when selected.
                BCommunicationSetup.Background = new SolidColorBrush(Color.FromArgb(255, 18, 35, 56));

                BGPRSCollector.FontWeight = FontWeights.Bold;
                BGPRSCollector.FontSize = 13;
                BGPRSCollector.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BGPRSCollector.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BPropertyEditor.FontWeight = FontWeights.Bold;
                BPropertyEditor.FontSize = 13;
                BPropertyEditor.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BPropertyEditor.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BMeasurements.FontWeight = FontWeights.Bold;
                BMeasurements.FontSize = 13;
                BMeasurements.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BMeasurements.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                BUserProfile.FontWeight = FontWeights.Bold;
                BUserProfile.FontSize = 13;
                BUserProfile.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
                BUserProfile.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

                RectCommunicationSetup1.Visibility = Visibility.Visible;
                RectUserProfile1.Visibility = Visibility.Hidden;
                RectMeasurements1.Visibility = Visibility.Hidden;
                RectPropertyEditor1.Visibility = Visibility.Hidden;
                RectGPRSCollector1.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Acts on a sign-in result code. 1 means a normal user, 2 means admin, and any other
        /// value, including 0 or a negative number, is treated as a failed sign-in. Both Login
        /// paths pass their result here, so the database and local checks must use the same codes.
        /// conn is closed on every branch.
        /// </summary>
        private void LoginLogic(int result)
        {
            if (result == 1 || result == 2)
            {
                // LoginCount counts successful sign-ins for the lifetime of the window. The first
                // success opens tab index 1, and every later one, such as a re-login after
                // BUserModeEdit, opens tab index 3.
                LoginCount = LoginCount + 1;

                if (LoginCount == 1)
                {
                    TabControl1.SelectedIndex = 1;
                }
                else
                {
                    TabControl1.SelectedIndex = 3;
                }

                // The entered credentials are cleared from both the masked box and the plain-text
                // box, so the sign-in form is empty when it is shown again.
                TBUserName.Clear();
                TBPassword.Clear();
                TBPasswordshow.Clear();

                // The access level is applied after the tab switch, and it sets the visibility of
                // controls on the other tabs.
                if (result == 2)
                {
                    AdminAccess();
                    conn.Close();
                }

                else
                {
                    UserAccess();
                    conn.Close();
                }
            }
            else
            {
                // A failed sign-in keeps the user on the current tab and leaves the typed
                // credentials in place so they can be corrected.
                MessageBox.Show("Please check your username or password", "Login Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                conn.Close();
            }
        }

        /// <summary>
        /// Checks the credentials against the database first. The query calls the u_login function
        /// with named parameters and reads one scalar value, which must box to an int. Any
        /// exception inside the try block runs the catch, which checks the same username and
        /// password with LocalUserRepository. That includes a failed Open, a query error, or a null
        /// or non-int result that makes the cast throw.
        /// </summary>
        private void Login()
        {
            try
            {
                conn.Open();
                sql = "select * from u_login(:_username,:_password)";
                cmd = new NpgsqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("_username", TBUserName.Text);
                cmd.Parameters.AddWithValue("_password", TBPassword.Password);
                var result1 = cmd.ExecuteScalar();

                // The unboxing cast only succeeds when the scalar is a boxed int. A null, or a
                // different numeric type such as a long, throws and sends control to the local
                // check.
                int res = (int)result1;
                LoginLogic(res);
                conn.Close();

            }
            catch (Exception)
            {
                // conn is closed before the local check, so the next Login call can open it again.
                conn.Close();
                LocalUserRepository local = new LocalUserRepository();
                int result1 = local.AuthenticateUser(TBUserName.Text, TBPassword.Password);
                LoginLogic(result1);
            }
        }

        private void BLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void TBHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("Please contact your sales representative or send email to contact@vendor.example to request your account log in information", "Login Help", MessageBoxButton.OK, MessageBoxImage.Question);
        }

        /// <summary>
        /// Enter signs in from the masked password box, but the key is not marked handled. Tab is
        /// marked handled, which stops WPF's normal focus traversal, and focus is sent back to the
        /// username box with its text selected.
        /// </summary>
        private void TBPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Login();
            }
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                TBUserName.Focus();
                TBUserName.SelectAll();
            }
        }

        private void TBPasswordshow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Login();
            }
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                TBUserName.Focus();
                TBUserName.SelectAll();
            }
        }

        /// <summary>
        /// Enter signs in from the username box too. Tab goes to whichever password box is showing,
        /// and BHidePassword's visibility tells which one that is. If neither button is visible,
        /// Tab is left unhandled and WPF moves focus as usual.
        /// </summary>
        private void TBUserName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Login();
            }
            if (e.Key == Key.Tab)
            {
                if(BHidePassword.IsVisible == true)
                {
                    e.Handled = true;
                    TBPassword.Focus();
                    TBPassword.SelectAll();
                }
                else if (BPasswordShower.IsVisible == true)
                {
                    e.Handled = true;
                    TBPasswordshow.Focus();
                    TBPasswordshow.SelectAll();
                }
                
            }
        }

        /// <summary>
        /// Marking the mouse press handled stops the default caret placement, so a click focuses
        /// the box and selects all of its text for retyping. The two password handlers below do the
        /// same.
        /// </summary>
        private void TBUserName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TBUserName.Focus();
            TBUserName.SelectAll();
        }

        private void TBPassword_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TBPassword.Focus();
            TBPassword.SelectAll();
        }

        private void TBPasswordshow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            TBPasswordshow.Focus();
            TBPasswordshow.SelectAll();
        }

        /// <summary>
        /// Goes back to tab index 0, the sign-in form, and calls UserProfileLoaded, then puts focus
        /// in the username box ready for new credentials.
        /// </summary>
        private void BUserModeEdit_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 0;
            UserProfileLoaded();
            e.Handled = true;
            TBUserName.Focus();
            TBUserName.SelectAll();
        }


        /// <summary>
        /// Switches to showing the password in plain text. The masked value is copied into
        /// TBPasswordshow before the swap, so nothing typed is lost. Afterwards exactly one
        /// password box and one toggle button are visible, and TBUserName's Tab handling relies on
        /// that.
        /// </summary>
        private void BHidePassword_Click(object sender, RoutedEventArgs e)
        {
            TBPasswordshow.Text = TBPassword.Password;
            TBPasswordshow.Visibility = Visibility.Visible;
            TBPassword.Visibility = Visibility.Hidden;
            BHidePassword.Visibility = Visibility.Hidden;
            BPasswordShower.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The reverse swap copies the plain text back into the masked box. PasswordTextChanged
        /// already keeps the two boxes equal while the plain box is shown, so this copy only
        /// matters if they have drifted apart.
        /// </summary>
        private void BPasswordShower_Click(object sender, RoutedEventArgs e)
        {
            TBPassword.Password = TBPasswordshow.Text;
            TBPasswordshow.Visibility = Visibility.Hidden;
            TBPassword.Visibility = Visibility.Visible;
            BHidePassword.Visibility = Visibility.Visible;
            BPasswordShower.Visibility = Visibility.Hidden;
        }

        private void PasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            // Login reads only TBPassword.Password, so each keystroke in the plain-text box is
            // copied back while it is shown. Without this, signing in from the visible box would
            // send the old masked value.
            TBPassword.Password = TBPasswordshow.Text;
        }

        /// <summary>
        /// Admin mode shows the upload buttons, TBMeterIDSet and all calibration error controls,
        /// and makes BMeterIDSet clickable again after UserAccess greyed it out.
        /// </summary>
        public void AdminAccess()
        {
            // The admin and user label panels are toggled as a pair so that only one access level
            // label is ever shown. TBMeterIDSet and its read-only label TBLMeterIDSet are swapped
            // the same way.
            BMUpload.Visibility = Visibility.Visible;
            BCalUpload.Visibility = Visibility.Visible;
            LPAccessLevelAdmin.Visibility = Visibility.Visible;
            LPAccessLevelUser.Visibility = Visibility.Hidden;
            TBLMeterIDSet.Visibility = Visibility.Hidden;
            TBMeterIDSet.Visibility = Visibility.Visible;

            // The fill, full opacity and hit testing are set back to the enabled look used
            // elsewhere for buttons, such as EndBtn in OpenPort.
            BMeterIDSet.Background = new SolidColorBrush(Color.FromArgb(255, 5, 19, 35));
            BMeterIDSet.Opacity = 1.0;
            BMeterIDSet.IsHitTestVisible = true;
            GBCalibrationSettings.Visibility = Visibility.Visible;
            BReadForwardError.Visibility = Visibility.Visible;
            BSetForwardError.Visibility = Visibility.Visible;
            BReadReverseError.Visibility = Visibility.Visible;
            BSetReverseError.Visibility = Visibility.Visible;
            BOriginalForwardError.Visibility = Visibility.Visible;
            BOriginlReverseError.Visibility = Visibility.Visible;
            BOriginlReverseError.Visibility = Visibility.Visible;

            LFK1.Visibility = Visibility.Visible;
            LFK2.Visibility = Visibility.Visible;
            LFK3.Visibility = Visibility.Visible;
            LFK4.Visibility = Visibility.Visible;


            LRK1.Visibility = Visibility.Visible;
            LRK2.Visibility = Visibility.Visible;
            LRK3.Visibility = Visibility.Visible;
            LRK4.Visibility = Visibility.Visible;



            TBForwardErrConverted1.Visibility = Visibility.Visible;
            TBForwardErrConverted2.Visibility = Visibility.Visible;
            TBForwardErrConverted3.Visibility = Visibility.Visible;
            TBForwardErrConverted4.Visibility = Visibility.Visible;

            TBFwErr1.Visibility = Visibility.Visible;
            TBFwErr2.Visibility = Visibility.Visible;
            TBFwErr3.Visibility = Visibility.Visible;
            TBFwErr4.Visibility = Visibility.Visible;

            TBRevErrConverted1.Visibility = Visibility.Visible;
            TBRevErrConverted2.Visibility = Visibility.Visible;
            TBRevErrConverted3.Visibility = Visibility.Visible;
            TBRevErrConverted4.Visibility = Visibility.Visible;

            TBRevErr1.Visibility = Visibility.Visible;
            TBRevErr2.Visibility = Visibility.Visible;
            TBRevErr3.Visibility = Visibility.Visible;
            TBRevErr4.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Mirrors AdminAccess control for control, hiding everything that it shows. A normal user
        /// sees the read-only meter ID label instead of the editable box and gets no upload or
        /// calibration error controls. BMeterIDSet stays on screen but is greyed out and ignores
        /// clicks.
        /// </summary>
        public void UserAccess()
        {
            BMUpload.Visibility = Visibility.Hidden;
            BCalUpload.Visibility = Visibility.Hidden;
            LPAccessLevelAdmin.Visibility = Visibility.Hidden;
            LPAccessLevelUser.Visibility = Visibility.Visible;
            GBCalibrationSettings.Visibility = Visibility.Hidden;
            TBLMeterIDSet.Visibility = Visibility.Visible;
            TBMeterIDSet.Visibility = Visibility.Hidden;
            // The grey 84,90,98 fill, half opacity and disabled hit testing are the same disabled
            // look that OpenPort and ClosePort give StartBtn and EndBtn.
            BMeterIDSet.Background = new SolidColorBrush(Color.FromArgb(255, 84, 90, 98));
            BMeterIDSet.Opacity = 0.5;
            BMeterIDSet.IsHitTestVisible = false;
            BReadForwardError.Visibility = Visibility.Hidden;
            BSetForwardError.Visibility = Visibility.Hidden;
            BReadReverseError.Visibility = Visibility.Hidden;
            BSetReverseError.Visibility = Visibility.Hidden;
            BOriginalForwardError.Visibility = Visibility.Hidden;
            BOriginlReverseError.Visibility = Visibility.Hidden;
            BOriginlReverseError.Visibility = Visibility.Hidden;

            LFK1.Visibility = Visibility.Hidden;
            LFK2.Visibility = Visibility.Hidden;
            LFK3.Visibility = Visibility.Hidden;
            LFK4.Visibility = Visibility.Hidden;


            LRK1.Visibility = Visibility.Hidden;
            LRK2.Visibility = Visibility.Hidden;
            LRK3.Visibility = Visibility.Hidden;
            LRK4.Visibility = Visibility.Hidden;



            TBForwardErrConverted1.Visibility = Visibility.Hidden;
            TBForwardErrConverted2.Visibility = Visibility.Hidden;
            TBForwardErrConverted3.Visibility = Visibility.Hidden;
            TBForwardErrConverted4.Visibility = Visibility.Hidden;

            TBFwErr1.Visibility = Visibility.Hidden;
            TBFwErr2.Visibility = Visibility.Hidden;
            TBFwErr3.Visibility = Visibility.Hidden;
            TBFwErr4.Visibility = Visibility.Hidden;

            TBRevErrConverted1.Visibility = Visibility.Hidden;
            TBRevErrConverted2.Visibility = Visibility.Hidden;
            TBRevErrConverted3.Visibility = Visibility.Hidden;
            TBRevErrConverted4.Visibility = Visibility.Hidden;

            TBRevErr1.Visibility = Visibility.Hidden;
            TBRevErr2.Visibility = Visibility.Hidden;
            TBRevErr3.Visibility = Visibility.Hidden;
            TBRevErr4.Visibility = Visibility.Hidden;

        }


        #endregion



        #region COMMUNICATION SETUP

        /// <summary>
        /// Rebuilds the COM port list from the names the operating system reports right now, in the
        /// order SerialPort.GetPortNames returns them. The first port is preselected so that
        /// OpenPort has a SelectedItem to read. With no ports the box stays empty and OpenPort
        /// shows its "No Communication Ports" message.
        /// </summary>
        private void GetSerialPorts()
        {
            String[] ports = SerialPort.GetPortNames();
            // Clearing the items and then setting SelectedIndex both change the selection, and
            // COMPort_SelectionChanged reacts to that. So each refresh, including the one when the
            // drop-down opens, runs ClosePort.
            COMPort.Items.Clear();

            foreach (string port in ports)
            {
                COMPort.Items.Add(port);
            }
            if (COMPort.Items.Count != 0)
            {
                COMPort.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Fills the link setting boxes once at start-up. The defaults are 2400 baud, Even parity,
        /// 8 data bits and One stop bit. OpenPort reads these boxes by position or by text, so the
        /// order and spelling of the items matter.
        /// </summary>
        private void InitialComm()
        {
            GetSerialPorts();

            var baud = new[] { "2400", "4800", "9600" };
            foreach (string portdetails in baud)
            {
                ComBaud.Items.Add(portdetails);
            }

            ComBaud.SelectedIndex = 0;

            var parity = new[] { "None", "Odd", "Even" };
            foreach (string portdetails in parity)
            {
                ComParity.Items.Add(portdetails);
            }
            // Index 2 is Even. OpenPort maps index 0, 1 and 2 to Parity.None, Odd and Even, so
            // reordering this list would change the parity that is applied.
            ComParity.SelectedIndex = 2;

            TBDataBits.Text = "8";

            // These strings must match StopBits enum member names exactly, because OpenPort turns
            // the selected text into the enum with Enum.Parse. Index 1 gives StopBits.One.
            var stopbits = new[] { "None", "One", "OnePointFive", "Two" };
            foreach (string portdetails in stopbits)
            {
                CBStopBits.Items.Add(portdetails);
            }
            CBStopBits.SelectedIndex = 1;
        }

        /// <summary>
        /// SampleRate is converted with Convert.ToInt32 and used as milliseconds for the TCetus
        /// tick. For example, a SampleRate of 1000 gives one tick per second.
        /// </summary>
        private void InitialTimer()
        {
            TCetus.Interval = TimeSpan.FromMilliseconds(Convert.ToInt32(SampleRate));
        }

        /// <summary>
        /// Fills the wireless collector boxes. Each numeric box is one byte in the frame, so it
        /// offers 0 to 255 and an item's index is its value. The reset handlers then select the
        /// defaults, so Set works before any Read.
        /// </summary>
        private void InitialParameter()
        {
            ComboBox[] byteBoxes = { CBGPSUpload, CBGPSUpTime, CBGPSCollectInterval, CBGPSUploadMin, CBGPSMode,
                CBGPSSilencedEnabled, CBGPSnotsendbeginatnight, CBGPSnotsendatnight, CBGPSATSStartam, CBGPSATSEndam,
                CBGPSATSStartPM, CBGPSATSEndPM, CBGPSATSUploadCycle, CBGPSATSTimePointSShort, CBGPSATSShortReadInterval,
                CBGPSATSEPRI, CBGPSATSLMI, CBGPSATSSMI, CBGPSGPRSUploadCircle, CBGPSGPRSUploadTime,
                CBGPSBatteryPowerReadCircle, CBGPSExternalPowerReadCircle };
            foreach (ComboBox box in byteBoxes)
            {
                // All 256 items are added in ascending order, so the index matches the value.
                // Index 30 holds "30", so the selected index can be used directly as the byte.
                for (int i = 0; i <= 255; i++)
                {
                    box.Items.Add(i.ToString());
                }
                box.SelectedIndex = 0;
            }

            // Unlike the byte boxes, the index here is one less than the value, so index 0 means
            // mode "1". CBGPSATSSubMode holds "0" and "1", so its index equals its value.
            foreach (string mode in new[] { "1", "2", "3" })
            {
                CBGPSATSMode.Items.Add(mode);
            }
            CBGPSATSSubMode.Items.Add("0");
            CBGPSATSSubMode.Items.Add("1");

            // The reset handlers are called directly with null sender and event arguments, so they
            // must not use either one. They run after every box is filled, because they select
            // items that must already exist.
            BReSetNewNB_Click(null, null);
            BReSetATS_Click(null, null);
        }




        /// <summary>
        /// Configures the shared port object from the current selections and opens it. On success,
        /// the status text turns green, Next and End become clickable and Start is greyed out. On
        /// failure, the error is shown and the status turns red, while the button states stay as
        /// they were.
        /// </summary>
        private void OpenPort()
        {
            if (COMPort.Items.Count != 0)
            {

                try
                {
                    // GetSerialPorts always selects index 0 whenever the list has items, so
                    // SelectedItem is set once the Count check passes.
                    port.PortName = COMPort.SelectedItem.ToString();

                    // If ComParity has nothing selected, none of these branches runs and the port
                    // keeps its previous parity.
                    if (ComParity.SelectedIndex == 0)
                    {
                        port.Parity = Parity.None;
                    }
                    else if (ComParity.SelectedIndex == 1)
                    {
                        port.Parity = Parity.Odd;
                    }
                    else if (ComParity.SelectedIndex == 2)
                    {
                        port.Parity = Parity.Even;
                    }

                    // The baud text is one of "2400", "4800" or "9600", so Convert.ToInt32 gives,
                    // for example, 9600.
                    port.BaudRate = Convert.ToInt32(ComBaud.SelectedItem.ToString());
                    // Data bits and stop bits come from the boxes InitialComm fills (defaults 8 and
                    // One). A non-numeric data bits box or the None stop bits item throws, and the
                    // catch reports it.
                    port.DataBits = Convert.ToInt32(TBDataBits.Text);
                    port.StopBits = (StopBits)Enum.Parse(typeof(StopBits), CBStopBits.SelectedItem.ToString());

                    // A port that is already open is closed and disposed before Open is called
                    // again.
                    if (port.IsOpen == true)
                    {
                        port.Close();
                        port.Dispose();
                    }
                    port.Open();

                    // Enabling Next and End while greying Start keeps the buttons consistent with
                    // an open port. ClosePort reverses exactly these three buttons.
                    TBMeterConStatus.Foreground = Brushes.GreenYellow;
                    TBMeterConStatus.Text = "Communication Port is Opened!";
                    BCommSetupNext.IsHitTestVisible = true;
                    BCommSetupNext.Opacity = 1.0;


                    EndBtn.Background = new SolidColorBrush(Color.FromArgb(255, 5, 19, 35));
                    EndBtn.IsHitTestVisible = true;
                    EndBtn.Opacity = 1.0;
                    StartBtn.Background = new SolidColorBrush(Color.FromArgb(255, 84, 90, 98));
                    StartBtn.IsHitTestVisible = false;
                    StartBtn.Opacity = 0.5;
                }
                catch (Exception ex)
                {
                    // ex.Message from the serial or parse call is shown as it is, for example when
                    // the port is in use by another program or a setting is rejected.
                    MessageBox.Show("Error opening port: " + ex.Message, "Communication Setup Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    TBMeterConStatus.Foreground = Brushes.Red;
                    TBMeterConStatus.Text = "Communication Port Opening Failed!";
                }
            }
            else
            {
                // No port object is touched when no ports are listed, so nothing is opened or
                // closed in this case.
                MessageBox.Show("No Communication Ports in Master", "Communication Setup Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Closes the port and puts the Communication Setup controls back into the not-connected
        /// state. Start becomes clickable again, while End and Next are greyed out. The four tab
        /// navigation buttons also stop taking clicks, so the other tabs cannot be reached until
        /// those buttons are switched on again.
        /// </summary>
        private void ClosePort()
        {
            TBMeterConStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 159, 211, 222));
            TBMeterConStatus.Text = "Press Connect to Open the Port";
            port.Close();
            port.Dispose();
            StartBtn.Background = new SolidColorBrush(Color.FromArgb(255, 5, 19, 35));
            StartBtn.Opacity = 1.0;
            StartBtn.IsHitTestVisible = true;
            BCommSetupNext.IsHitTestVisible = false;
            BCommSetupNext.Opacity = 0.5;

            EndBtn.Background = new SolidColorBrush(Color.FromArgb(255, 84, 90, 98));
            EndBtn.Opacity = 0.5;
            EndBtn.IsHitTestVisible = false;
            // Only hit testing is switched off here and the styling is left alone, so these
            // buttons look unchanged but ignore clicks.
            BMeasurements.IsHitTestVisible = false;
            BPropertyEditor.IsHitTestVisible = false;
            BGPRSCollector.IsHitTestVisible = false;
            BCommunicationSetup.IsHitTestVisible = false;
        }


        /// <summary>
        /// Refreshing the list when the drop-down opens picks up adapters plugged in since the last
        /// refresh. Through COMPort_SelectionChanged, this refresh also closes any open port.
        /// </summary>
        private void COMPort_DropDownOpened(object sender, EventArgs e)
        {
            GetSerialPorts();
        }

        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenPort();
        }

        private void EndBtn_Click(object sender, RoutedEventArgs e)
        {
            ClosePort();
        }

        /// <summary>
        /// Any change of port selection, whether made by the user or by GetSerialPorts clearing and
        /// refilling the list, closes the current port. The user must press Start again to
        /// reconnect.
        /// </summary>
        private void COMPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ClosePort();
        }

        #endregion

        /// <summary>
        /// The scroll bar's double value is cast to int, which truncates toward zero, so 12.7 is
        /// shown as "12". The minute and second handlers below work the same way.
        /// </summary>
        private void ScrollBarHour_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            TBHour.Text = ((int)ScrollBarHour.Value).ToString();
        }

        private void ScrollBarMinute_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            TBMinute.Text = ((int)ScrollBarMinute.Value).ToString();
        }

        private void ScrollBarSecond_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            TBSecond.Text = ((int)ScrollBarSecond.Value).ToString();
        }

    }

}
