using System.Windows;

namespace MeldaTia
{
    /// <summary>
    /// The program starts at StartingWindow (MeldaTia/OpeningWindow.xaml).
    /// </summary>
    public partial class App : Application
    {
    }
}
