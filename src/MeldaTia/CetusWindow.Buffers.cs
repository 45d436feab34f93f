using System;
using System.IO.Ports;
using System.Text;
using System.Data.SqlClient;
using System.Windows;
using System.Data.SQLite;
using System.Windows.Controls;
using Npgsql;

namespace MeldaTia
{
    /// <summary>
    /// One logged sample: sequence number, capture time, raw and filtered value.
    /// </summary>
    public class DisplayData
    {

        public int Number { get; set; }

        public DateTime RealTime { get; set; }


        public float Measurement { get; set; }
        public float FilterData { get; set; }
    }

    public partial class CetusWindow : Window
    {
        /// <summary>
        /// Static: shared by every CetusWindow instance.
        /// </summary>
        static StringBuilder hexStringBuilder = new StringBuilder();
        /// <summary>
        /// Taken by DataReceivedHandler while it appends and by the UI thread while it reads or
        /// replaces hexStringBuilder.
        /// </summary>
        static readonly object hexStringLock = new object();
        static StringBuilder SendingMessage = new StringBuilder();
    }
}
