using System.Windows;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Window_Help.xaml
    /// </summary>
    public partial class Window_Help : Window
    {
        public Window_Help()
        {
            // Loads the window's XAML; its named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
