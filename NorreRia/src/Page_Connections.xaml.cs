/*
 * Edits and persists the network settings for two links and drives their connect buttons. At
 * construction, four text boxes are filled from a per-user registry key. Each box writes back to
 * that key and to the static Class_References when it loses focus after an edit. Button captions
 * mirror shared connection state and are refreshed on start, after a connect, and when listener or
 * main-window events fire. When the page loads, the Wi-Fi IP box is compared with the host's
 * detected IPv4 address, and the user may adopt the detected one.
 */
using Microsoft.Win32;
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_Connections.xaml
    /// </summary>
    public partial class Page_Connections : Page
    {
        private Action Trig_status_connect;
        public static event EventHandler ExtLink_btn_click;
        /// <summary>
        /// Opened or created with write access when the page is built. Field initializers run
        /// before the constructor body, so the key exists by the time Load_Refferences opens it. It
        /// stays open for the page's lifetime.
        /// </summary>
        private RegistryKey Reg_Save = Registry.CurrentUser.CreateSubKey("Software\\SC_Modules\\SC_VisScanReg");
        /// <summary>
        /// Stays true until Load_Refferences finishes, so no LostFocus handler writes while the
        /// constructor is filling the boxes.
        /// </summary>
        bool Save_OnStart = true;
        /// <summary>
        /// One flag shared by all four boxes: an edit in any box lets the next box to lose focus
        /// write its own value. Filling the boxes while loading also raises TextChanged, so the
        /// first focus loss after loading saves once even without an edit.
        /// </summary>
        bool Save_OnChange = false;
        public Page_Connections()
        {
            // Must come first, because the calls below read and set named controls created here.
            InitializeComponent();
            Trig_status_connect += this.connect_status_true;
            Class_SW3Listner.Trig_Stop_connection += this.connect_status_true;
            MainWindow.ExtLink_btnContent += this.Exlink_btn_Content;
            connect_status_true();
            lbl_CurrentWiFi.Content = GetWiFiIP();
            Exlink_btn_Content();
            Load_Refferences();
        }
        private void Exlink_btn_Content()
        {
            if (Class_References.Connection_Status_Ext == true)
            {
                this.btn_StartExt.Content = "Stop";
            }

            else
            {
                this.btn_StartExt.Content = "Connect";
            }

        }
        public static string GetWiFiIP()
        {
            // Walks every address and keeps the last IPv4 one; IPv6 entries are skipped, and the
            // result is an empty string when none is IPv4.
            string out_addr = "";
            IPHostEntry host = Dns.GetHostEntry(Environment.MachineName);
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    out_addr = Convert.ToString(ip);
                }
            }

            return out_addr;
            
        }


        public static string GetLocalIPAddress1()
        {
            // Unlike GetWiFiIP, returns the first IPv4 address, shows each address in a message
            // box up to that point, and throws when none is found.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                MessageBox.Show(ip.ToString());
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("Local IP Address Not Found!");
        }
        private void Load_Refferences()
        {
            RegistryKey Reg_Load = Registry.CurrentUser.OpenSubKey("Software\\SC_Modules\\SC_VisScanReg");
            // Each value is loaded only if present, so a missing entry leaves both the shared
            // value and the box unchanged.
            if (Reg_Load.GetValue("WiFi_Port", null) != null)
            {
                Class_References.WiFi_Port = Convert.ToString(Reg_Load.GetValue("WiFi_Port", null));
                txt_WiFi_Port.Text = Class_References.WiFi_Port;
            }
            if (Reg_Load.GetValue("WiFi_IP", null) != null)
            {
                Class_References.WiFi_IP = Convert.ToString(Reg_Load.GetValue("WiFi_IP", null));
                txt_WiFi_IP.Text = Class_References.WiFi_IP;
            }
            if (Reg_Load.GetValue("EXT_Port", null) != null)
            {
                Class_References.Ext_Port = Convert.ToString(Reg_Load.GetValue("EXT_Port", null));
                txt_Ext_Port.Text = Class_References.Ext_Port;
            }
            if (Reg_Load.GetValue("EXT_IP", null) != null)
            {
                Class_References.Ext_IP = Convert.ToString(Reg_Load.GetValue("EXT_IP", null));
                txt_Ext_IP.Text = Class_References.Ext_IP;
            }
            Reg_Load.Close();
            Save_OnStart = false;


        }
        private void txt_WiFi_IP_TextChanged(object sender, TextChangedEventArgs e)
        {
            Save_OnChange = true;
        }

        private void txt_WiFi_IP_LostFocus(object sender, RoutedEventArgs e)
        {
            // Writes only after loading has finished and only when some box changed since the last
            // save; the text is stored as typed, with no format check.
            if (Save_OnChange == true && Save_OnStart == false)
            {
                Reg_Save.SetValue("WiFi_IP", txt_WiFi_IP.Text);
                Class_References.WiFi_IP = txt_WiFi_IP.Text;
                Save_OnChange = false;
            }
        }

        private void txt_WiFi_Port_TextChanged(object sender, TextChangedEventArgs e)
        {
            Save_OnChange = true;
        }

        private void txt_WiFi_Port_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Save_OnChange == true && Save_OnStart == false)
            {
                Reg_Save.SetValue("WiFi_Port", txt_WiFi_Port.Text);
                Class_References.WiFi_Port = txt_WiFi_Port.Text;
                Save_OnChange = false;
            }
        }

        private void txt_Ext_IP_TextChanged(object sender, TextChangedEventArgs e)
        {
            Save_OnChange = true;
        }

        private void txt_Ext_IP_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Save_OnChange == true && Save_OnStart == false)
            {
                Reg_Save.SetValue("EXT_IP", txt_Ext_IP.Text);
                Class_References.Ext_IP = txt_Ext_IP.Text;
                Save_OnChange = false;
            }
        }

        private void txt_Ext_Port_TextChanged(object sender, TextChangedEventArgs e)
        {
            Save_OnChange = true;
        }

        private void txt_Ext_Port_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Save_OnChange == true && Save_OnStart == false)
            {
                Reg_Save.SetValue("EXT_Port", txt_Ext_Port.Text);
                Class_References.Ext_Port = txt_Ext_Port.Text;
                Save_OnChange = false;
            }
        }

        private void btn_StartWiFi_Click(object sender, RoutedEventArgs e)
        {
            // Connection_Status doubles as the button caption, so "Stop" means the link is up and
            // this click closes it.
            if (Class_References.Connection_Status == "Stop")
            {
                Class_SW3Listner.stopConnection();
            }
            else
            {
                MainWindow.Connect_WiFi();
                // Re-reads the status once Connect_WiFi returns, so the caption reflects whatever
                // state that call set.
                this.Dispatcher.Invoke(() =>
                {
                    connect_status_true();
                }, System.Windows.Threading.DispatcherPriority.Background);
            }

        }
        private void btn_StartExt_Click(object sender, RoutedEventArgs e)
        {

            // Raises the static event without checking for subscribers, so one must be attached
            // before the button is clicked.
            ExtLink_btn_click();



        }
        private void connect_status_true()
        {
            Console.WriteLine("status");
            // Runs on start, after a connect, and on Class_SW3Listner's stop event, so the caption
            // tracks Connection_Status at each of those points.
            this.btn_StartWiFi.Content = Class_References.Connection_Status;

        }



        private void txt_WiFi_IP_Loaded(object sender, RoutedEventArgs e)
        {
            string boxIP = Class_References.WiFi_IP;
            // Loaded fires after the constructor, so WiFi_IP already holds the registry value. The
            // label holds GetWiFiIP's result, which is empty if no IPv4 address was found.
            string ipInfo = lbl_CurrentWiFi.Content.ToString();

            if (boxIP != ipInfo)
            {
                MessageBoxResult dlg = System.Windows.MessageBox.Show("The Server IP Address found do not match the configuration!\nDo you want to update the IP addres with the found IP Address?", "Server IP Address", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dlg == MessageBoxResult.Yes)
                {
                    // Setting the text raises TextChanged, but the registry write happens here
                    // directly instead of waiting for focus loss.
                    txt_WiFi_IP.Text = lbl_CurrentWiFi.Content.ToString();
                    Class_References.WiFi_IP = lbl_CurrentWiFi.Content.ToString();
                    Reg_Save.SetValue("WiFi_IP", txt_WiFi_IP.Text);
                }
            }
        }
    }
}
