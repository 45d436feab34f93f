/*
 * A WPF window that talks to a meter over a serial port and switches between pages of one tab
 * control. The constructor runs the setup routines and subscribes the port's receive handler once.
 * Window_Loaded creates the database connection and sets which status labels show. The navigation
 * handlers move between pages by setting TabControl1.SelectedIndex. The setup "Next" button
 * reopens the port and sends a fixed command before it unlocks the navigation buttons.
 */
using Npgsql;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Media;
using System.Threading.Tasks;
using System.Timers;
using AlroLia;

namespace MeldaTia
{
    public partial class CetusWindow : Window
    {
        NpgsqlConnection conn;
        NpgsqlCommand cmd;

        /// <summary>
        /// A DispatcherTimer raises its ticks on the UI thread, so its handler can touch controls
        /// directly.
        /// </summary>
        DispatcherTimer TCetus = new DispatcherTimer();
        /// <summary>
        /// The sample rate is kept as text, not as a number.
        /// </summary>
        string SampleRate = "200";
        public string MeterIDUniq = "";

        CetusDecoder DecodeCetusData = new CetusDecoder();
        public string addressMsg = "";
        public string Function = "";
        public bool wirelessKey = false;

        public CetusWindow()
        {
            // InitializeComponent runs first so the controls named in XAML exist before the setup
            // calls after it.
            InitializeComponent();
            InitialComm();
            InitialTimer();
            InitialParameter();
            // Subscribed once; the handler stays with the port when it is closed and opened again.
            port.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
        }

        /// <summary>
        /// Field initializers run before the constructor, so the connection string is fixed before
        /// Window_Loaded uses it. The IOT_DB_CONNECTION environment variable wins, and the built-in
        /// string is used only when that variable is unset.
        /// </summary>
        string connstring = System.Environment.GetEnvironmentVariable("IOT_DB_CONNECTION") ?? string.Format("Server={0};Port={1};User Id={2};Password={3};Database={4};", "203.0.113.10", "5432", "postgres", "<password>", "iot_db_development");

        string sql = null;
        int LoginCount = 0;

        /// <summary>
        /// The port is created here without settings, and the constructor subscribes DataReceived
        /// after InitialComm. SerialPort raises DataReceived on a worker thread, not the UI thread.
        /// </summary>
        SerialPort port = new SerialPort();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitialTimer();

            // The connection object is only constructed here; nothing in this method opens it.
            conn = new NpgsqlConnection(connstring);

            #region hide measurement page temp tip
            TBTempStatic_Copy.Visibility = Visibility.Hidden;
            TBTempStatic_Copy1.Visibility = Visibility.Hidden;
            #endregion

            LGPRSRecieving.Visibility = Visibility.Hidden;
            LGPRSSending.Visibility = Visibility.Hidden;

            LParaSendData.Visibility = Visibility.Visible;
            LParaReceiveData.Visibility = Visibility.Visible;
        }

        #region window control

        private void TitleBarCetus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseApp_Click(object sender, RoutedEventArgs e)
        {
            // The port is closed before the window goes, which frees it for the next window.
            // ShowDialog is modal, so this handler does not return until the new StartingWindow is
            // closed.
            ClosePort();
            this.Close();
            StartingWindow new_welcome_window = new StartingWindow();
            new_welcome_window.ShowDialog();
        }

        private void PBSWAbout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            About s = new About();
            s.ShowDialog();
        }

        private void MinimizeApp_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BMeasurementsBack_Click(object sender, RoutedEventArgs e)
        {
            // Index 1 is the communication setup page, the same one BCommunicationSetup_Click
            // selects. The meter, memory and static fields are cleared so stale readings do not
            // remain when the measurement page is next shown.
            TabControl1.SelectedIndex = 1;
            MeterInformataionClear();
            MemoryParametersClear();
            StaticClear();
        }

        private void MPropertyEditor_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 3;
        }

        private void BPropEditorMeasurements_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 2;
        }

        private void BCommunicationSetup_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 1;
        }

        private void BMeasurements_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 2;

        }

        private void BPropertyEditor_Click(object sender, RoutedEventArgs e)
        {
            // The label captions are reset before the property editor page is shown, so text from
            // an earlier exchange is not left on screen.
            LParaSendData.Content = "Sending Data: ";
            LParaReceiveData.Content = "Recieving Data: ";
            TabControl1.SelectedIndex = 3;

        }

        private void BGPRSCollector_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 4;
        }

        private void BCommSetupNext_Click(object sender, RoutedEventArgs e)
        {
            // This runs three rounds of close, 10 ms pause, reopen and send the fixed command
            // string. Wait() blocks the UI thread for each pause, so the window does not respond
            // for the whole loop.
            for (int i = 0; i < 3; i++)
            {
                ClosePort();
                Task.Delay(10).Wait();
                OpenPort();
                LoRaWanCommunication("6810FFFFFFFFFFFFFF0103901F002416");
            }

            // The navigation buttons react to clicks only after setup has run, which keeps the
            // other pages closed until the port has been opened and the command sent.
            BMeasurements.IsHitTestVisible = true;
            BPropertyEditor.IsHitTestVisible = true;
            BCommunicationSetup.IsHitTestVisible = true;
            BGPRSCollector.IsHitTestVisible = true;

            TabControl1.SelectedIndex = 2;
        }

        private void BMGPRSCollector_Click(object sender, RoutedEventArgs e)
        {
            TabControl1.SelectedIndex = 4;
        }

        private void ChBTimeSync_Checked(object sender, RoutedEventArgs e)
        {
            // With time sync checked, the manual date and time controls are disabled. Unchecking
            // it below turns them back on.
            DatePicker.IsEnabled = false;
            ScrollBarHour.IsEnabled = false;
            ScrollBarMinute.IsEnabled = false;
            ScrollBarSecond.IsEnabled = false;
        }

        private void ChBTimeSync_Unchecked(object sender, RoutedEventArgs e)
        {
            DatePicker.IsEnabled = true;
            ScrollBarHour.IsEnabled = true;
            ScrollBarMinute.IsEnabled = true;
            ScrollBarSecond.IsEnabled = true;
        }

        #endregion window control

        #region Buttons

        /// <summary>
        /// Marks the user profile button as the current one with a heavier, larger white font and a
        /// dark background. The other four buttons are set back to the normal style, and only the
        /// user profile indicator rectangle is left visible.
        /// </summary>
        private void UserProfileLoaded()
        {
            BUserProfile.FontWeight = FontWeights.ExtraBlack;
            BUserProfile.FontSize = 16;
            BUserProfile.Foreground = Brushes.White;
            BUserProfile.Background = new SolidColorBrush(Color.FromArgb(255, 18, 35, 56));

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

            BCommunicationSetup.FontWeight = FontWeights.Bold;
            BCommunicationSetup.FontSize = 13;
            BCommunicationSetup.Foreground = new SolidColorBrush(Color.FromArgb(255, 225, 229, 232));
            BCommunicationSetup.Background = new SolidColorBrush(Color.FromArgb(255, 7, 20, 32));

            RectUserProfile1.Visibility = Visibility.Visible;
            RectCommunicationSetup1.Visibility = Visibility.Hidden;
            RectMeasurements1.Visibility = Visibility.Hidden;
            RectPropertyEditor1.Visibility = Visibility.Hidden;
            RectGPRSCollector1.Visibility = Visibility.Hidden;
        }

        #endregion Buttons
    }
}
