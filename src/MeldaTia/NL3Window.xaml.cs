using System;
using System.Windows;

namespace MeldaTia
{
    /// <summary>
    /// The NL3 tool's window. Its code is not in this program; closing it returns to a new
    /// start window, as CetusWindow and IF600Window do.
    /// </summary>
    public partial class NL3Window : Window
    {
        public NL3Window()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            StartingWindow new_welcome_window = new StartingWindow();
            new_welcome_window.ShowDialog();
        }
    }
}
