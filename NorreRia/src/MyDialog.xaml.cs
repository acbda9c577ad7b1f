/*
 * Shows the result of the version check held in Class_References.update_OK. When up to date, only
 * Close is offered. Otherwise the Update button raises the static Evn_TriggerUpdate event and then
 * closes the dialog.
 */
using System.Windows;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for MyDialog.xaml - result of the version check
    /// </summary>
    public partial class MyDialog : Window
    {
        /// <summary>
        /// Static, so a handler stays attached across dialog instances and is called on every later
        /// Update click.
        /// </summary>
        public static event EventHandler Evn_TriggerUpdate;

        public MyDialog()
        {
            InitializeComponent();

            if (Class_References.update_OK)
            {
                txt_Message.Text = "CALLAREL_IDScan Server is up to date.";
                btn_Update.Visibility = Visibility.Collapsed;
            }
            else
            {
                txt_Message.Text = "A newer version of CALLAREL_IDScan Server is available.\nSelect Update to download and install it.";
            }
        }

        private void btn_Update_Click(object sender, RoutedEventArgs e)
        {
            Evn_TriggerUpdate();
            this.Close();
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
