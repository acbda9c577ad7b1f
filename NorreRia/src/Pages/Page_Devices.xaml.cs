/*
 * Lists the scanners stored in Devices.mdb and hands the user's choices to the rest of the server.
 * The constructor loads the SCANNERS table into the list view and subscribes to MainWindow's
 * reload event; the page drops that subscription when it unloads. Edit and Register copy the
 * selected row into Class_References before raising their static events, so the handlers read that
 * state. The other buttons just raise events, and Access and SQL also store the chosen database
 * type in the current user's registry.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_Devices.xaml
    /// </summary>
    public partial class Page_Devices : Page
    {
        /// <summary>
        /// Static events: handlers attach to the type, not to one page instance, so they stay
        /// attached across every Devices page created.
        /// </summary>
        public static event EventHandler Page_AddDevice_Trigger;
        public static event EventHandler PageEdit_Trigger;
        public static event EventHandler PageRegister_Trigger;
        public static event EventHandler ButtonSetup_Trigger;
        public static event EventHandler Disable_Verify_Trigger;
        public static event EventHandler Access_Trigger;
        public static event EventHandler SQL_Trigger;

        #region db_init
        /// <summary>
        /// One connection, table and adapter per page, reused on each reload. Load_Devices clears
        /// the table and replaces the adapter each time.
        /// </summary>
        OleDbConnection OLEConnection_Device = new OleDbConnection();
        DataTable TBL_Device = new DataTable();
        OleDbDataAdapter Adapter_Device = new OleDbDataAdapter();
        #endregion

        public Page_Devices()
        {
            InitializeComponent();
            // Pairs with the removal in Page_Unloaded. A static event holds its handlers, so
            // without that removal every page ever shown would stay referenced and keep reloading.
            MainWindow.PageEdit_UpdatDevices_Trigger += this.Load_Devices;
            lbl_DBType.Content = Class_References.DBType;
            Load_Devices();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // MainWindow opens a new Devices page each time: the one left stops reloading
            MainWindow.PageEdit_UpdatDevices_Trigger -= this.Load_Devices;
        }

        /// <summary>
        /// Load the registered scanners from Devices.mdb
        /// </summary>
        private void Load_Devices()
        {
            this.Cursor = Cursors.Wait;

            // Same lookup as the startup check in App: the file is taken from the current working
            // directory.
            string path = Directory.GetCurrentDirectory() + @"\Devices.mdb";
            OLEConnection_Device.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
            OLEConnection_Device.Open();
            // Cleared before Fill so a reload replaces the rows instead of appending to the
            // earlier ones.
            TBL_Device.Clear();
            Adapter_Device = new OleDbDataAdapter("SELECT REFERENCE, DEVICE_XREF, DEVICE_NAME, DEVICE_SERIAL, ENTRY_READERNAME, ENTRY_READERREF, " +
                "EXIT_READERNAME, EXIT_READERREF, DEVICE_VERIFY, VERIFY_REGIS, DEVICE_REGNO FROM SCANNERS", OLEConnection_Device);
            Adapter_Device.Fill(TBL_Device);
            // Closed once the rows are in TBL_Device; the list below is built from that copy.
            OLEConnection_Device.Close();

            // The list is rebuilt from scratch, so any selection is lost on reload.
            lv_Devices.Items.Clear();
            foreach (DataRow row in TBL_Device.Rows)
            {
                // register is "Yes" only when DEVICE_REGNO decodes to exactly this row's serial. A
                // key that fails to decode gives an empty string, so it never matches a non-empty
                // serial. The YESNO columns are shown as "Yes"/"No" text.
                string serial = row["DEVICE_SERIAL"].ToString();
                lv_Devices.Items.Add(new device
                {
                    tbl_ref = Convert.ToInt32(row["REFERENCE"]),
                    xref = Convert.ToInt32(row["DEVICE_XREF"]),
                    name = row["DEVICE_NAME"].ToString(),
                    serial = serial,
                    entryreader = row["ENTRY_READERNAME"].ToString(),
                    entryreaderRef = Convert.ToInt32(row["ENTRY_READERREF"]),
                    exitreader = row["EXIT_READERNAME"].ToString(),
                    exitreaderRef = Convert.ToInt32(row["EXIT_READERREF"]),
                    verify = Convert.ToBoolean(row["DEVICE_VERIFY"]) ? "Yes" : "No",
                    CheckRegis = Convert.ToBoolean(row["VERIFY_REGIS"]) ? "Yes" : "No",
                    register = Class_References.Decode(row["DEVICE_REGNO"].ToString()) == serial ? "Yes" : "No"
                });
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The device selected in the list; asks to select one when there is none
        /// </summary>
        private device Selected_Device()
        {
            // as gives null both when nothing is selected and when the selected item is not a
            // device.
            device selected = lv_Devices.SelectedItem as device;
            if (selected == null)
            {
                MessageBox.Show("Select a device to continue.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return selected;
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            Page_AddDevice_Trigger();
        }

        private void btn_Edit_Click(object sender, RoutedEventArgs e)
        {
            device selected = Selected_Device();
            if (selected == null)
            {
                return;
            }

            // The row's values go into the shared state before the event, so the PageEdit_Trigger
            // handler works on this row.
            Class_References.Device_Selected_Name = selected.name;
            Class_References.Device_Selected_No = selected.xref;
            Class_References.Device_Selected_Xref = selected.tbl_ref;
            Class_References.Device_Selected_Verify = selected.verify;
            Class_References.Device_Selected_ChkRegis = selected.CheckRegis;
            Class_References.Reader_Selected_EntryXref = selected.entryreaderRef;
            Class_References.Reader_Selected_ExitXref = selected.exitreaderRef;

            // saved by Page_Edit unless they are changed there
            Class_References.Device_Verify = selected.verify == "Yes";
            // The "Yes"/"No" list text is turned back into bools by comparing with "Yes".
            Class_References.Device_CheckRegis = selected.CheckRegis == "Yes";
            Class_References.Entry_ReaderRef = selected.entryreaderRef;
            Class_References.Exit_ReaderRef = selected.exitreaderRef;
            Class_References.Entry_Readername = selected.entryreader;
            Class_References.Exit_Readername = selected.exitreader;

            PageEdit_Trigger();
        }

        private void btn_Register_Click(object sender, RoutedEventArgs e)
        {
            device selected = Selected_Device();
            if (selected == null)
            {
                return;
            }

            // The PageRegister_Trigger handler finds the serial to register in
            // Device_SerialtoRegister.
            Class_References.Device_SerialtoRegister = selected.serial;
            PageRegister_Trigger();
        }

        private void btn_Buttons_Click(object sender, RoutedEventArgs e)
        {
            ButtonSetup_Trigger();
        }

        private void btn_DisableVerify_Click(object sender, RoutedEventArgs e)
        {
            Disable_Verify_Trigger();
        }

        private void btn_Access_Click(object sender, RoutedEventArgs e)
        {
            // The type is saved before the event, so its handler already sees the new
            // Class_References.DBType.
            Save_DBType("Access");
            Access_Trigger();
        }

        private void btn_SQL_Click(object sender, RoutedEventArgs e)
        {
            Save_DBType("SQL");
            SQL_Trigger();
        }

        private void Save_DBType(string dbType)
        {
            Class_References.DBType = dbType;
            // CreateSubKey opens the key when it exists and creates it otherwise, under
            // HKEY_CURRENT_USER, so the choice is per Windows user. DBtype is overwritten on each
            // click.
            RegistryKey Reg_Save = Registry.CurrentUser.CreateSubKey("Software\\SC_Modules\\SC_VisScanReg");
            Reg_Save.SetValue("DBtype", dbType);
            Reg_Save.Close();
            // Keeps the label in step with the value the constructor showed.
            lbl_DBType.Content = dbType;
        }
    }
}
