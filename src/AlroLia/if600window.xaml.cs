using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Npgsql; // For PostgreSQL connection
using System.Data; 
using System.IO.Ports;
using Modbus;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using MeldaTia;
using System.Windows.Media.Animation;
using System.Runtime;

namespace AlroLia
{
    /// <summary>
    /// Interaction logic for IF600Window.xaml
    /// </summary>

    public partial class IF600Window : Window
    {
        SerialPort SPort = new SerialPort();
        modbus ModBus1 = new modbus();

        /// <summary>
        /// This receive buffer is shared by every FC3 read. It is passed by ref and handed, with
        /// start and length, to GARROVEX.IFDataAnalyze.
        /// </summary>
        ushort[] Values = new ushort[1000];

        /// <summary>
        /// This is the write buffer for FC16 and FC06 writes. BSetFWtotalizer fills only the first
        /// two slots.
        /// </summary>
        short[] WriteValues = new short[100];

        /// <summary>
        /// One FC3 read request: the first register and the register count.
        /// </summary>
        private struct ModbusQueque
        {

            public UInt16 StartAddress;
            public UInt16 Length;

        };

        ModbusQueque[] ParameterQueque = new ModbusQueque[10];

        private DispatcherTimer TModBus = new DispatcherTimer();

        private ObservableCollection<DisplayData> DataList = new ObservableCollection<DisplayData>();
        private ObservableDataSource<Point> dataSource = new ObservableDataSource<Point>();

        /// <summary>
        /// In the fixed poll this alternates: 0 reads the six registers at 0x200, and any other
        /// value reads the block given by TBStartAdd and TBRegQty.
        /// </summary>
        private int PollCount = 0;

        private ushort PollStart;
        private ushort PollLength;

        /// <summary>
        /// 0 means nothing pending, 1 an FC16 write and 2 an FC06 write. PollFunction acts on it at
        /// the next tick.
        /// </summary>
        private ushort ModbusWriteFlag;
        private ushort ModubsWriteStart;
        private ushort ModubsWriteLength;

        /// <summary>
        /// 1 means poll and refresh the display; 0 means paused while a value is edited.
        /// </summary>
        private ushort ModbusStatus;

        public int DataloggingType = 0;

        private int QuequeSize;
        /// <summary>
        /// 1 selects the queued block reads in PollFunction; any other value selects the
        /// alternating fixed poll.
        /// </summary>
        private int QuequeFlag;
        private int QuequePosition;

        public int MODBUSErrorCount = 0;


        public IF600Window()
        {
            InitializeComponent();
            // InitialComm fills TBSampleRate, which InitialTimer reads next. Swapping these calls
            // makes Convert.ToInt32 throw FormatException on the blank box.
            InitialComm();
            InitialTimer();
            InitailParameter();
        }

  string connstring = Environment.GetEnvironmentVariable("IOT_DB_CONNECTION") ?? String.Format("Server={0};Port={1};User Id={2};Password={3};Database={4};", "203.0.113.10", "5432", "postgres", "<DB_PASSWORD>", "iot_db_development");
        //Define an empty string sql
        string sql = null;
        NpgsqlConnection conn;
        NpgsqlCommand cmd;

        int LoginCount = 0;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Login uses this connection, so it is created when the window loads and opened again
            // on each login attempt.
            conn = new NpgsqlConnection(connstring);
        }

        private void TitleBarIF600_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        //Definition of the button in the top left corner of the software disappeared (Minimize: Minimize the window Close: Close the window)

        //Minimize software button
        private void MinimizeApp_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        //Close software button, opens a page where you would choose if using Flow or Garrovex
        private void CloseApp_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks this handler until the chooser window closes.
            Close();
            StartingWindow StartWindow = new StartingWindow();
            StartWindow.ShowDialog();
        }

        private void PBSWAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            About newWindow = new About();
            newWindow.ShowDialog();
        }

        //Definition on the switching between the pages of  UserProfile, Communication Setup, Measurements, Property Editor

        //Navigation button: Communication Setup
        private void BCommunicationSetup_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 1;

        }

        //Navigation button: Measurements
        private void BMeasurements_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 2;

        }

        //Navigation button: Property Editor
        private void BPropertyEditor_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 3;

        }

        //Status initialization
        private void UserProfileLoaded()
        {

            BUserProfile.FontWeight = FontWeights.ExtraBlack;
            BUserProfile.FontSize = 16;
            BUserProfile.Foreground = Brushes.White;
            BUserProfile.Background = new SolidColorBrush(Color.FromArgb(255, 18, 35, 56));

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

            RectUserProfile1.Visibility = Visibility.Visible;
            RectCommunicationSetup1.Visibility = Visibility.Hidden;
            RectMeasurements1.Visibility = Visibility.Hidden;
            RectPropertyEditor1.Visibility = Visibility.Hidden;
        }




        //Select the TabControl1 index selection changed event response

        //When the index is 3
        //Property Editor highlights
        //Grounding other pages
        //RectUserProfile1, RectCommunicationSetup1, RectMeasurements1 hidden
        //RectPropertyEditor1 appears

        //When the index is 2
        //Measurements highlights
        //Grounding other pages
        //RectUserProfile1, RectCommunicationSetup1, RectPropertyEditor1 hidden
        //RectMeasurements1 appears

        //When the index is 1
        //Communication Setup highlights
        //Grounding other pages
        //RectUserProfile1, RectMeasurements1, RectPropertyEditor1 hidden
        //RectCommunicationSetup1 appears

        private void TabControl1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so selection changes in the ComboBoxes
            // inside the tabs also land here. Because each branch checks TabControl1.SelectedItem,
            // such calls just reapply the current styling. The User Profile tab has no branch
            // here.
            if (TabControl1.SelectedItem == TabItemPropertyEditor)
            {
                BPropertyEditor.FontWeight = FontWeights.ExtraBlack;
                BPropertyEditor.FontSize = 16;
                BPropertyEditor.Foreground = Brushes.White;
                BPropertyEditor.Background = new SolidColorBrush(Color.FromArgb(255, 7, 29, 47));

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
            }
            if (TabControl1.SelectedItem == TabItemMeasurements)
            {
                BMeasurements.FontWeight = FontWeights.ExtraBlack;
                BMeasurements.FontSize = 16;
                BMeasurements.Foreground = Brushes.White;
                BMeasurements.Background = new SolidColorBrush(Color.FromArgb(255, 7, 29, 47));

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
            }
            if (TabControl1.SelectedItem == TabItemCommunicationSetup)
            {
                BCommunicationSetup.FontWeight = FontWeights.ExtraBlack;
                BCommunicationSetup.FontSize = 16;
                BCommunicationSetup.Foreground = Brushes.White;
                BCommunicationSetup.Background = new SolidColorBrush(Color.FromArgb(255, 18, 35, 56));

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
            }
        }

        // Button BCommSetupNext: Next
        private void BCommSetupNext_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 2;
        }



        private void LoginLogic(int result)
        {
            // Result codes 1 and 2 both count as success; any other value is a failed login.
            if (result == 1 || result == 2)
            {
                // LoginCount never resets, so only the first login leads to Communication Setup.
                // Later logins, reached through Edit user mode, go to Property Editor.
                LoginCount++;

                if (LoginCount == 1)
                {
                    TabControl1.SelectedIndex = 1;
                }
                else
                {
                    TabControl1.SelectedIndex = 3;
                }

                TBUserName.Clear();
                TBPassword.Clear();
                TBPasswordshow.Clear();
                if (result == 2)
                {
                    conn.Close();
                }
                else
                {
                    conn.Close();
                }
            }
            else
            {
                MessageBox.Show("Please check your username or password", "Login Failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                conn.Close();
            }
        }

        private void Login()
        {
            // Any exception on the database path falls through to the local user store with the
            // same username and password. That includes an unreachable server or a result that
            // cannot be cast to int.
            try
            {
                //oppening the connetion to the database
                conn.Open();
                // The parameter names added below must match the :_username and :_password
                // placeholders.
                sql = "select * from u_login(:_username,:_password)";
                //defining command cmd to be select * from user database
                cmd = new NpgsqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("_username", TBUserName.Text);
                cmd.Parameters.AddWithValue("_password", TBPassword.Password);
                //fetching 
                var result = (int)cmd.ExecuteScalar();
                LoginLogic(result);
                conn.Close();


            }
            catch (Exception)
            {
                // ADO.NET allows Close on a connection that is already closed or never opened, so
                // it is called here and in LoginLogic without checking state.
                conn.Close();
                LocalUserRepository localRepository = new LocalUserRepository();
                int result = localRepository.AuthenticateUser(TBUserName.Text, TBPassword.Password);

                LoginLogic(result);
            }
        }
        // Button BLogin: User Login
        private void BLogin_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void TBHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("Please contact your sales representative or send email to contact@support.example to request your account log in information", "Login Help", MessageBoxButton.OK, MessageBoxImage.Question);
        }


        private void TBPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Login();
            }
            // Tab from a password box returns to the user name instead of moving on to the
            // buttons.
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

        private void TBUserName_PreviewKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                Login();
            }
            if (e.Key == Key.Tab)
            {
                // BHidePassword is visible exactly when the masked PasswordBox is shown, so Tab
                // goes to whichever password box the user sees.
                if (BHidePassword.IsVisible == true)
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

        private void TBUserName_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops the box's own click handling. That handling would
            // move the caret and drop the selection made by SelectAll.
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
        // Button BUserModeEdit: Edit user mode
        private void BUserModeEdit_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 0;
            // SelectionChanged has no branch for the User Profile tab, so its highlight is applied
            // here.
            UserProfileLoaded();

            e.Handled = true;
            TBUserName.Focus();
            TBUserName.SelectAll();

        }


        private void BHidePassword_Click(object sender, RoutedEventArgs e)
        {
            // The masked value is copied into the plain box before it is shown. That also fires
            // PasswordTextChanged, which writes the same value back.
            TBPasswordshow.Text = TBPassword.Password;
            TBPasswordshow.Visibility = Visibility.Visible;
            TBPassword.Visibility = Visibility.Hidden;
            BHidePassword.Visibility = Visibility.Hidden;
            BPasswordShower.Visibility = Visibility.Visible;

        }

        private void BPasswordShower_Click(object sender, RoutedEventArgs e)
        {
            TBPassword.Password = TBPasswordshow.Text;
            TBPasswordshow.Visibility = Visibility.Hidden;
            TBPassword.Visibility = Visibility.Visible;
            BHidePassword.Visibility = Visibility.Visible;
            BPasswordShower.Visibility = Visibility.Hidden;
        }

        //Automatic input password synchronized to the password mask and invisible version of the content
        private void PasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            // This keeps the PasswordBox in step with the plain text box, so Login can always
            // read TBPassword.Password whichever box is visible.
            TBPassword.Password = TBPasswordshow.Text;
        }

        #region Flow
        //Communication Setup Module





        //Initial communication port function
        private void GetSerialPorts()
        {
            //Port list acquisition
            string[] ports = SerialPort.GetPortNames();
            // The list is rebuilt each time the dropdown opens, and the selection resets to the
            // first port.
            COMPort.Items.Clear();
            foreach (string port in ports)
            {
                COMPort.Items.Add(port);
            }
            //Port list acquisition

            //If there is a port, select the first port as the default port
            if (COMPort.Items.Count != 0)
            {
                COMPort.SelectedIndex = 0;
            }
        }
        //Initial communication port function
        private void InitialComm()
        {
            GetSerialPorts();
            //Transmission rate Into the list
            string[] baudRate = { "230400", "115200", "57600", "38400", "19200", "9600" };
            foreach (string BaudRates in baudRate)
            {
                ComBaud.Items.Add(BaudRates);
            }
            // Index 4 selects "19200" from the list above.
            ComBaud.SelectedIndex = 4;
            //Transmission rate Into the list

            //Parity Into the list
            string[] parity = { "None", "Odd", "Even" };
            // The order None, Odd, Even matches System.IO.Ports.Parity values 0, 1, 2, because
            // StartPoll casts SelectedIndex straight to Parity. Reordering this list changes the
            // parity passed to Open.
            foreach (string Parity in parity)
            {
                ComParity.Items.Add(Parity);
            }
            ComParity.SelectedIndex = 0;
            //Parity Into the list

            TBSlaveID.Text = "001";
            // TBStartAdd and TBRegQty are read only by the fixed-poll branch of PollFunction.
            TBStartAdd.Text = "00";
            TBRegQty.Text = "38";

            TBSampleRate.Text = "200";

        }

        //Function to open port
        private void StartPoll()
        {
            //If there is a port
            if (COMPort.Items.Count != 0)
            {
                //Open the port
                if (ModBus1.Open(COMPort.SelectedItem.ToString(), Convert.ToInt32(ComBaud.SelectedItem.ToString()), 8, (System.IO.Ports.Parity)(ComParity.SelectedIndex), StopBits.One))
                {
                    // The timer starts only after Open returns true, with the error count cleared.
                    MODBUSErrorCount = 0;
                    TModBus.Start();
                    //Button effect is set

                    TBMeterConStatus.Text = "Communication Port is Opened!";


                    EndBtn.Background = new SolidColorBrush(Color.FromArgb(255, 5, 19, 35));
                    EndBtn.IsHitTestVisible = true;
                    EndBtn.Opacity = 1;

                    StartBtn.Background = new SolidColorBrush(Color.FromArgb(255, 84, 90, 98));
                    StartBtn.IsHitTestVisible = false;
                    StartBtn.Opacity = 0.5;

                    //End

                }
            }

            //If it does not exist to display a hint
            else
            {
                MessageBox.Show("No Communication Ports in Master", "Communication Setup Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }


        private void PollFunction()
        {
            // While the Slave ID box holds no address from 0 to 255, the tick sends nothing and a
            // pending write stays queued.
            if (!Byte.TryParse(TBSlaveID.Text, out _))
            {
                return;
            }

            // A pending write is checked before ModbusStatus, so it is sent even while refreshing
            // is paused. The flag is cleared whatever the result, so a failed write is not
            // retried; it only counts toward the error limit.
            if (ModbusWriteFlag != 0)
            {
                SetModbusData();
                ModbusWriteFlag = 0;
                // A write that reached the error limit has stopped polling and closed the port.
                if (!TModBus.IsEnabled)
                {
                    return;
                }
            }


            if (ModbusStatus == 1)
            {
                //Polling
                //Get data in send sequencing routine
                //Or send sequence is disorganized

                if (QuequeFlag == 1)
                {
                    // The position advances only after a successful read, so a failed read repeats
                    // the same block on the next tick.
                    if (QuequePosition < QuequeSize)
                    {
                        // The Slave ID text is converted on every transfer. It must be a whole
                        // number from 0 to 255; "001" gives address 1.
                        if (ModBus1.SendFc3(Convert.ToByte(TBSlaveID.Text), ParameterQueque[QuequePosition].StartAddress, ParameterQueque[QuequePosition].Length, ref Values) == false)
                        {
                            MODBUSErrorCount++;
                            // The counter is shared by reads and writes and is reset by any
                            // success and by Start. Polling therefore stops after 11 consecutive
                            // failed transfers, about 2.2 s at one transfer per 200 ms tick.
                            if (MODBUSErrorCount > 10)
                            {
                                string NewMessage;
                                NewMessage = ModBus1.modbusStatus;
                                // The timer is stopped before the modal message box.
                                // MessageBox.Show keeps pumping dispatcher messages, so the timer
                                // would otherwise keep ticking behind it.
                                StopPoll();
                                MessageBox.Show(NewMessage, "Communication Status", MessageBoxButton.OK, MessageBoxImage.Hand);

                                BCommSetupNext.IsHitTestVisible = false;
                                BCommSetupNext.Opacity = 0.5;
                                TabControl1.SelectedIndex = 1;
                            }
                        }
                        else//modbus read operation is successful
                        {
                            MODBUSErrorCount = 0;
                            TBMeterConStatus.Foreground = Brushes.GreenYellow;// when status is green 
                            TBMeterConStatus.Text = "Meter is Connected!";
                            BCommSetupNext.IsHitTestVisible = true;
                            BCommSetupNext.Opacity = 1;

                            // The XAML starts these navigation buttons disabled and StopPoll
                            // disables them again. Only a successful queued read enables them, so
                            // the other pages open only after one good read.
                            BMeasurements.IsHitTestVisible = true;
                            BPropertyEditor.IsHitTestVisible = true;
                            BCommunicationSetup.IsHitTestVisible = true;

                            //added Nov 21,2022
                            GARROVEX.IFDataAnalyze(ParameterQueque[QuequePosition].StartAddress, ParameterQueque[QuequePosition].Length, Values);

                            QuequePosition++;

                            GetRecordTime();
                        }
                    }
                    else
                    {
                        // This tick only wraps the position and sends nothing, so a full cycle of
                        // 5 blocks takes 6 ticks, which is 1.2 s at 200 ms.
                        QuequePosition = 0;
                    }

                }
                else
                {

                    //Get data in send fixed polling routine. In this process, contains read the data-logging meter time
                    //The sending sequence is fixed, only continuous sending between several communication instructions to read data, according to the sequence to send the communication instructions, read the data (that is, the sequence is fixed)
                    switch (PollCount)
                    {
                        case 0:
                            //Polling 6 registers

                            PollStart = 0x200;
                            PollLength = 6;//Read the time,6 register
                            GetModbusData();//Data read function

                            PollCount = 1;//sendinf counting's mark

                            GetRecordTime();

                            break;
                        default:
                            //Polling 20 registers

                            if (TBStartAdd.Text != "")
                            {
                                PollStart = Convert.ToUInt16(TBStartAdd.Text);
                            }
                            else
                            {
                                // Blank boxes fall back to start 0 and 20 registers.
                                PollStart = 0;
                            }
                            if (TBRegQty.Text != "")
                            {
                                PollLength = Convert.ToUInt16(TBRegQty.Text);
                            }
                            else
                            {
                                PollLength = 20;
                            }
                            GetModbusData();
                            PollCount = 0;
                            break;
                    }
                }


            }
        }

        private void GetRecordTime()
        {   // Shows the datalog interval and the meter clock

            LMPosition.Content = GARROVEX.Flow_Datalog_Settime.Interval.ToString();

            string RecordTime = GARROVEX.Flow_Datalog_Settime.Year.ToString() + " - "
                + GARROVEX.Flow_Datalog_Settime.Month.ToString() + " - "
                + GARROVEX.Flow_Datalog_Settime.Day.ToString() + "\n"
                + GARROVEX.Flow_Datalog_Settime.Hour.ToString().PadLeft(2, '0') + " : "
                + GARROVEX.Flow_Datalog_Settime.Minute.ToString().PadLeft(2, '0') + " : "

                + GARROVEX.Flow_Datalog_Settime.Sencond.ToString().PadLeft(2, '0');
            TBMeterTime.Text = RecordTime;
        }

        private void SetModbusData()
        {

            if (ModbusWriteFlag == 1)
            {
                if (ModBus1.SendFc16(Convert.ToByte(TBSlaveID.Text), ModubsWriteStart, ModubsWriteLength, WriteValues) == false)
                {
                    MODBUSErrorCount++;
                    if (MODBUSErrorCount > 10)
                    {
                        string NewMessage;
                        NewMessage = ModBus1.modbusStatus;
                        StopPoll();
                        MessageBox.Show(NewMessage, "Communication Status", MessageBoxButton.OK, MessageBoxImage.Hand);

                    }
                }
                else
                {
                    MODBUSErrorCount = 0;
                }
            }
            else if (ModbusWriteFlag == 2)
            {
                if (ModBus1.SendFc06(Convert.ToByte(TBSlaveID.Text), ModubsWriteStart, ModubsWriteLength, WriteValues) == false)
                {
                    MODBUSErrorCount++;
                    if (MODBUSErrorCount > 10)
                    {
                        string NewMessage;
                        NewMessage = ModBus1.modbusStatus;
                        StopPoll();
                        MessageBox.Show(NewMessage, "Communication Status", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    MODBUSErrorCount = 0;
                }
            }
        }

        
        private void GetModbusParameter()
        {
            // Blocks are read in array order, one per successful tick. Together they cover
            // registers 0–55, 0x200–0x205 (512–517), 56–82, 83–92 and 94–102. Register 93 is in no
            // block.
            ParameterQueque[0].StartAddress = 0;
            ParameterQueque[0].Length = 56;

            ParameterQueque[1].StartAddress = 0x200;
            ParameterQueque[1].Length = 6;

            ParameterQueque[2].StartAddress = 56;
            ParameterQueque[2].Length = 27;


            ParameterQueque[3].StartAddress = 83;
            ParameterQueque[3].Length = 10;

            ParameterQueque[4].StartAddress = 94;
            ParameterQueque[4].Length = 9;


            //Setting the length of the command
            QuequeSize = 5;

            //This command eanbles the polling, otherwise only read "100" registers based on the editing
            QuequeFlag = 1;

            //Setting the start position of the command
            QuequePosition = 0;
        }


        //modbus reading function
        private void GetModbusData()
        {
            if (ModBus1.SendFc3(Convert.ToByte(TBSlaveID.Text), PollStart, PollLength, ref Values) == false)
            {
                MODBUSErrorCount++;
                if (MODBUSErrorCount > 10)
                {
                    string NewMessage;
                    NewMessage = ModBus1.modbusStatus;
                    StopPoll();

                    BCommSetupNext.IsHitTestVisible = false;
                    BCommSetupNext.Opacity = 0.5;


                    MessageBox.Show(NewMessage, "Communication Status", MessageBoxButton.OK, MessageBoxImage.Hand);

                    TabControl1.SelectedIndex = 1;

                }
            }
            else
            {
                MODBUSErrorCount = 0;
                TBMeterConStatus.Text = "Meter is Connected!";

                BCommSetupNext.IsHitTestVisible = false;
                BCommSetupNext.Opacity = 0.5;


                GARROVEX.IFDataAnalyze(PollStart, PollLength, Values);
                    
            }
        }

        //Stop polling
        private void StopPoll()
        {
            //Close port
            TModBus.Stop();
            // The timer is already stopped, so no later tick reaches the closed port.
            ModBus1.Close();

            //Buttons display changed
            EndBtn.Background = new SolidColorBrush(Color.FromArgb(255, 84, 90, 98));
            EndBtn.Opacity = 0.5;
            EndBtn.IsHitTestVisible = false;


            StartBtn.Background = new SolidColorBrush(Color.FromArgb(255, 5, 19, 35));
            StartBtn.Opacity = 1;
            StartBtn.IsHitTestVisible = true;

            //User profile changes - 

            BMeasurements.IsHitTestVisible = false;
            BPropertyEditor.IsHitTestVisible = false;
            BCommunicationSetup.IsHitTestVisible = false;

            BCommSetupNext.IsHitTestVisible = false;
            BCommSetupNext.Opacity = 0.5;

            TBMeterConStatus.Foreground = Brushes.White;
            TBMeterConStatus.Text = "Press Connect to Connect the Meter";
        }

        //Initialization
        private void InitialTimer()
        {
            TModBus.Tick += TModBus_Tick;
            // The interval is set only here, so editing Sample Rate later does not change it.
            // "200" gives 5 ticks per second.
            TModBus.Interval = TimeSpan.FromMilliseconds(Convert.ToInt32(TBSampleRate.Text));
        }

        //Socket-reading function
        private void TModBus_Tick(object sender, EventArgs e)
        {
            // UpdateData runs after every poll, even a failed one, and shows whatever GARROVEX last
            // decoded.
            PollFunction();
            UpdateData();
        }





        //Start button
        private void StartBtn_Click(object sender, RoutedEventArgs e)
        {
            StartPoll();
        }
        //End button
        private void EndBtn_Click(object sender, RoutedEventArgs e)
        {
            StopPoll();
        }

        private void COMPort_DropDownOpened(object sender, EventArgs e)
        {
            GetSerialPorts();
        }


        private void InitailParameter()
        {
            ModbusStatus = 1;
            GetModbusParameter();
        }




        //------------The following is the flow and G-flow data protocol part ---------//
        private void UpdateData()
        {
            try
            {
                if (ModbusStatus == 1)
                {
                    TBFlowRate.Text = GARROVEX.IF_Flow_Data.flow.ToString();
                    // Unit codes index RateUnitIF and TotalUnitIF. A code outside those tables
                    // throws, and the catch below skips the rest of this tick's updates; the next
                    // tick tries again.
                    TBUFlowRate.Text = GARROVEX.RateUnitIF[GARROVEX.IF_Flow_Data.flowUnit];

                    TBForwardVolume.Text = GARROVEX.IF_Flow_Data.forwardTotalFlow.ToString();
                    TBFWFlowTotalizer.Text = GARROVEX.IF_Flow_Data.forwardTotalFlow.ToString();
                    TBUForwardVolume.Text = GARROVEX.TotalUnitIF[GARROVEX.IF_Flow_Data.forwardTotalUnit];


                    TBReverseVolume.Text = GARROVEX.IF_Flow_Data.reverseTotalFlow.ToString();
                    TBUReverseVolume.Text = GARROVEX.TotalUnitIF[GARROVEX.IF_Flow_Data.reverseTotalUnit];


                    TBNetVolume.Text = GARROVEX.IF_Flow_Data.netTotalFlow.ToString();
                    TBUNetVolume.Text = GARROVEX.TotalUnitIF[GARROVEX.IF_Flow_Data.reverseTotalUnit];

                    //The flow velocity
                    TBVelocity.Text = GARROVEX.IF_Flow_Data.flowRate.ToString();

                    //When using electrical resistance
                    TBMeterConduct.Text = GARROVEX.IF_Flow_Data.electrodeResistance.ToString();

                    //Size
                    TBMeterSize.Text = GARROVEX.IF_Flow_Data.meterSize.ToString();

                    //Did not add software version

                    TBMeterID.Text = GARROVEX.IF_FlowPrameter.sensorSn;
                }


            }
            catch
            {

            }
        }






        private void BSetFWtotalizer_Click(object sender, RoutedEventArgs e)
        {
            TextBox textBox = TBFWFlowTotalizer;
            int number;

            // Int32.TryParse accepts only whole numbers in int range, with an optional sign and
            // surrounding spaces. A refreshed total such as "123.5" fails and shows the message
            // below. A negative value parses and is sent as its two's-complement bytes, e.g. -1
            // puts 0xFFFF in both slots.
            if (Int32.TryParse(textBox.Text, out number))
            {
                // Valid integer input
                byte[] byteArray = BitConverter.GetBytes(number);

                // BitConverter gives the int's bytes least significant first on the little-endian
                // platforms .NET Framework runs on, so they are stored here most significant
                // first, two bytes per slot, one slot per register. Example: 1000 is 0x000003E8,
                // giving slots 0x0000 and 0x03E8.
                WriteValues[0] = (short)(byteArray[3] << 8 | byteArray[2]);
                WriteValues[1] = (short)(byteArray[1] << 8 | byteArray[0]);


                // The write is only queued here. The next timer tick sends it before that tick's
                // read. While polling is stopped the flag stays set until polling starts again.
                // Start 3 with length 2 covers two registers for the 32-bit value.
                ModbusWriteFlag = 1; // Write to the meter
                ModubsWriteStart = 3;
                ModubsWriteLength = 2;
            }
            else
            {
                // Invalid input, show an error message
                MessageBox.Show("Invalid input. Please enter a valid value.", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // This runs on both paths, so refreshing resumes after Set even when the input was
            // rejected.
            ModbusStatus = 1; // Set ModbusStatus to 1 after writing
        }




        private void BEditFWtotalizer_Click(object sender, RoutedEventArgs e)
        {
            // UpdateData rewrites TBFWFlowTotalizer on every tick. Clearing ModbusStatus pauses
            // both the reads and the display refresh, so typed text is not overwritten before Set.
            ModbusStatus = 0;  //Stop refreshing, maintain the current value
            e.Handled = true;
        }
        #endregion Flow
    }

}
