using System.Reflection;
using System.Windows;

namespace MeldaTia
{
    /// <summary>
    /// The About box: the program's name and version.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            TBVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void BAboutClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
