/*
 * Acts as a launcher. Each handler either hides this window and opens one device window modally,
 * or opens the About dialog modally on top of it without hiding it. The close button shuts down
 * the whole application, and pressing the left mouse button on the title bar lets the user drag
 * the window. Each button and its matching image run identical code, so every destination has two
 * entry points.
 */
using System.Windows;
using System.Windows.Controls;
using AlroLia;

namespace MeldaTia
{
    /// <summary>
    /// Interaction logic for OpeningWindow.xaml
    /// </summary>
    public partial class StartingWindow : Window
    {

        public StartingWindow()
        {
            InitializeComponent();
        }
        private void BStartingClose_Click(object sender, RoutedEventArgs e)
        {
            // Shutdown ends the whole application rather than closing only this window, so any
            // hidden windows end with it.
            Application.Current.Shutdown();
        }
        private void TitleBarCetus_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is held down, which is why it is
            // called from a MouseLeftButtonDown handler.
            DragMove();
        }

        private void BNautiFlow_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until Window1 closes. Nothing here shows this window again
            // afterwards, so it stays hidden.
            Hide();
            Window1 MainWindowLogger = new Window1();
            MainWindowLogger.ShowDialog();

        }
        private void PBNautiFlow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            Window1 MainWindowLogger = new Window1();
            MainWindowLogger.ShowDialog();
        }

        private void BOpenCetus_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            CetusWindow CetusWindowLogger = new CetusWindow();
            CetusWindowLogger.ShowDialog();
        }

        private void PBCetus_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            CetusWindow CetusWindowLogger = new CetusWindow();
            CetusWindowLogger.ShowDialog();
        }

        private void PBNL3_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            NL3Window NL3WindowLogger = new NL3Window();
            NL3WindowLogger.ShowDialog();
        }

        private void BOpenNL3_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            NL3Window NL3WindowLogger = new NL3Window();
            NL3WindowLogger.ShowDialog();
        }

        private void BOpenIFSeries_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            IF600Window IFWindowLogger = new IF600Window();
            IFWindowLogger.ShowDialog();
        }

        private void PBIFSeries_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Hide();
            IF600Window IFWindowLogger = new IF600Window();
            IFWindowLogger.ShowDialog();
        }

        private void TBSWAbout_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Unlike the device windows, this window is not hidden, so About appears modally over
            // it.
            About AboutWindowLogger = new About();
            AboutWindowLogger.ShowDialog();
        }
        private void BSWLogo_Click(object sender, RoutedEventArgs e)
        {
            About AboutWindowLogger = new About();
            AboutWindowLogger.ShowDialog();
        }
        private void PBSWAbout_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            About AboutWindowLogger = new About();
            AboutWindowLogger.ShowDialog();
        }
    }
}
