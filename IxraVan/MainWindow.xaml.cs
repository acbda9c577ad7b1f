/*
 * Runs a three-page wizard inside PageFrame, starting on Page0. Each page raises events that the
 * window turns into a page swap or into closing the window.
 */
using System.Windows;

namespace DalbeNo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            Page0.Evn_Trigger_Page1 += this.Show_Page1;
            Page1.Evn_Trigger_Page2 += this.Show_Page2;
            Page1.Evn_Trigger_BackToP0 += this.Show_Page0;
            Page0.Evn_Trigger_Close += this.Close_Window;
            Page1.Evn_Trigger_Close += this.Close_Window;
            Page2.Evn_Trigger_Close += this.Close_Window;

            Show_Page0();
        }

        private void Show_Page0()
        {
            // Each Show_ method puts a new page instance into PageFrame, so a page's state does
            // not carry over when the user returns to it.
            PageFrame.Content = new Page0();
        }

        private void Show_Page1()
        {
            PageFrame.Content = new Page1();
        }

        private void Show_Page2()
        {
            PageFrame.Content = new Page2();
        }

        private void Close_Window()
        {
            this.Close();
        }
    }
}
