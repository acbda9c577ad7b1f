/*
 * Registers a device from a license file. The browse button picks a .lic file, and the register
 * button reads all its lines, joined with no separator, into AllKeystring before handing it to
 * Decode. Decode turns that string back into text and, if it equals the serial shown on the page,
 * Save_DeviceKey_TBL stores the raw key string in DEVICE_REGNO of the SCANNERS row with that
 * serial. That save then rebuilds the shared list_All_items, reports success and raises
 * PageGoBack; a mismatch only shows an error.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_Register.xaml
    /// </summary>
    public partial class Page_Register : Page
    {        
        /// <summary>
        /// Raised by the return button and after a successful registration.
        /// </summary>
        public static event EventHandler PageGoBack;

        #region CONSTRUCTOR

        public Page_Register()
        {
            InitializeComponent();
            // The serial shown here is also the value the decoded key must match and the value
            // Save_DeviceKey_TBL looks the row up by.
            lbl_SerialNumber.Content = Class_References.Device_SerialtoRegister;
        }

        #endregion

        #region COMMOM

        public static void BackPage()
        {
            
        }

        private void btn_return_Click(object sender, RoutedEventArgs e)
        {
            PageGoBack.Invoke();
        }

        #endregion

        #region NUMBER TEXT EVENTS       

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
        }

        private void txt_No1_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        private void txt_No2_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void txt_No3_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void txt_No4_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        #endregion
        /// <summary>
        /// Holds the license text from the last register click; Decode reads it, and
        /// Save_DeviceKey_TBL stores it unchanged.
        /// </summary>
        string AllKeystring = "";

        private void btn_register_Click(object sender, RoutedEventArgs e)
        {
            #region LICENSE FILE METHOD            
            string Line;
            StringBuilder sb = new StringBuilder();
            // ReadLine drops line breaks and they are not added back, so a key spread over several
            // lines becomes one string.
            using (StreamReader sr = new StreamReader(txt_LicFile.Text))
            {
                while ((Line = sr.ReadLine()) != null)
                {
                    Console.WriteLine(Line);
                    sb.Append(Line);
                }
            }
            AllKeystring = sb.ToString();
            Console.WriteLine("All keys - " + AllKeystring);
            Decode();
            #endregion

        }

        /// <summary>
        /// Passes the key through Class_References.HEX2ASCII, Base64-decodes the result, XORs each
        /// byte with ch and reads the bytes as UTF-8. Any exception in those steps is swallowed; if
        /// the Base64 step throws, data stays an empty array, and the comparison below decides the
        /// outcome.
        /// </summary>
        private void Decode()
        {
            int idx;
            byte ch = 176;
            byte[] data = new byte[0];

            string Decode_Serial;
            try
            {
                data = Convert.FromBase64String(Class_References.HEX2ASCII(AllKeystring));
                for (idx = 0; idx < data.Length; idx++)
                    data[idx] = (byte)(data[idx] ^ ch);
            }
            catch
            {

            }

            Decode_Serial = Encoding.UTF8.GetString(data);
            // Only an exact, case-sensitive match saves the key; anything else shows the failure
            // message and changes nothing.
            if (Decode_Serial == lbl_SerialNumber.Content.ToString())
            {
                Save_DeviceKey_TBL();
            }
            else
            {
                MessageBox.Show("Registration failed\nMake sure serial number and key are correct", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        #region TEXT BOX NAVIGATION EVENTS        

        private void txt_No1_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        #region ID TABLE METHODS       
        
        OleDbConnection OLEConnection_Device = new OleDbConnection();
        DataTable TBL_Device = new DataTable();
        OleDbDataAdapter Adapter_Device = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_Device = new OleDbCommandBuilder();

        OleDbConnection OLEConnection_DeviceList = new OleDbConnection();
        DataTable TBL_DeviceList = new DataTable();
        OleDbDataAdapter Adapter_DeviceList = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_DeviceList = new OleDbCommandBuilder();

        /// <summary>
        /// Finds the row by serial through a positional ? parameter and overwrites column 2,
        /// DEVICE_REGNO, with the full key text. Rows[0] requires a row with this serial, and the
        /// command builder produces the UPDATE.
        /// </summary>
        private void Save_DeviceKey_TBL()
        {            
            //Show_As_Busy
            this.Cursor = System.Windows.Input.Cursors.Wait;
            
            //Microsoft Access 
            string DB_Path = System.IO.Directory.GetCurrentDirectory();
            DB_Path = DB_Path + @"\Devices.mdb";
            OLEConnection_Device.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DB_Path + @";Persist Security Info=False";
            OLEConnection_Device.Open();
            TBL_Device.Clear();
            Adapter_Device = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, DEVICE_SERIAL, DEVICE_REGNO FROM SCANNERS WHERE DEVICE_SERIAL = ?", OLEConnection_Device);
            Adapter_Device.SelectCommand.Parameters.AddWithValue("@DEVICE_SERIAL", lbl_SerialNumber.Content.ToString());
            Builder_Device = new OleDbCommandBuilder(Adapter_Device);
            Adapter_Device.Fill(TBL_Device);
            TBL_Device.Rows[0][2] = AllKeystring;
            Adapter_Device.Update(TBL_Device);
            OLEConnection_Device.Close();
            this.Cursor = System.Windows.Input.Cursors.Arrow;            

            Load_DeviceRegistration_List();
        }

        /// <summary>
        /// Rebuilds list_All_items the same way as the edit page, then confirms success and raises
        /// PageGoBack; it is reached only after a save.
        /// </summary>
        private void Load_DeviceRegistration_List()
        {
            //Show_As_Busy
            this.Cursor = System.Windows.Input.Cursors.Wait;

            //Microsoft Access 
            string DB_Path = System.IO.Directory.GetCurrentDirectory();
            DB_Path = DB_Path + @"\Devices.mdb";
            OLEConnection_DeviceList.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DB_Path + @";Persist Security Info=False";
            OLEConnection_DeviceList.Open();
            TBL_DeviceList.Clear();
            Adapter_DeviceList = new OleDbDataAdapter("SELECT DISTINCT DEVICE_REGNO, ENTRY_READERREF, EXIT_READERREF, DEVICE_VERIFY, VERIFY_REGIS FROM SCANNERS", OLEConnection_DeviceList);
            Builder_DeviceList = new OleDbCommandBuilder(Adapter_DeviceList);
            Adapter_DeviceList.Fill(TBL_DeviceList);
            Class_References.list_All_items.Clear();
            foreach (DataRow dr in TBL_DeviceList.Rows)
            {
                Class_References.list_All_items.Add(new Tuple<string, int, int, bool, bool>(Convert.ToString(dr[0]), Convert.ToInt32(dr[1]), Convert.ToInt32(dr[2]), Convert.ToBoolean(dr[3]), Convert.ToBoolean(dr[4])));
            }
            OLEConnection_DeviceList.Close();
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            MessageBox.Show("Registration completed successfully", "Registration", MessageBoxButton.OK, MessageBoxImage.Information);
            PageGoBack.Invoke();
        }

        /// <summary>
        /// Only fills the path box; the file is not read until the register button is clicked.
        /// </summary>
        private void btn_Browse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "License File|*.lic";
            dialog.InitialDirectory = "c:\\softwin3";
            if (dialog.ShowDialog() == true) 
            {
                txt_LicFile.Text = dialog.FileName;
            }
        }

        #endregion
    }
}
