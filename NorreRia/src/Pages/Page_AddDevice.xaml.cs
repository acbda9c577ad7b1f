/*
 * Lets the user register a scanner device. The constructor loads the distinct reader list from
 * READER_STATUS into both the entry and exit combo boxes, from SQL Server or from an Access file
 * depending on Class_References.DBType. Selections, typed fields and the two checkboxes are copied
 * into static Class_References values. Save_Device_TBL reads those values back to append one row
 * to the SCANNERS table of Devices.mdb in the current directory. While loaded, the page listens to
 * Class_SW3Listner.Trig_Add_SN so a scanned serial number can fill the serial box, and adding or
 * cancelling raises the static PageGoBack event.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Data.SqlClient;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_AddDevice.xaml
    /// </summary>
    public partial class Page_AddDevice : Page
    {
        /// <summary>
        /// Static, so whoever handles it is shared by every instance of the page; it is raised
        /// after a successful add and on cancel.
        /// </summary>
        public static event EventHandler PageGoBack;

        #region db_init
        OleDbConnection OLEConnection_Reader = new OleDbConnection();
        DataTable TBL_Reader = new DataTable();
        OleDbDataAdapter Adapter_Reader = new OleDbDataAdapter();
        /// <summary>
        /// The adapter and builder fields are replaced by new instances each time a load or save
        /// runs; the builder attached to an adapter is what generates the INSERT used by Update.
        /// </summary>
        OleDbCommandBuilder Builder_Reader = new OleDbCommandBuilder();

        SqlConnection SQLConnection_Reader = new SqlConnection();
        SqlDataAdapter Adapter_SQLReader = new SqlDataAdapter();
        SqlCommandBuilder Builder_SQLReader = new SqlCommandBuilder();

        OleDbConnection OLEConnection_DeviceSave = new OleDbConnection();
        DataTable TBL_DeviceSave = new DataTable();
        OleDbDataAdapter Adapter_DeviceSave = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_DeviceSave = new OleDbCommandBuilder();
        #endregion

        // catch changes
        public bool ChangesMade = false;
        public bool ChangesCheckRegis = false;
        public bool Changetext = false;

        #region startup

        public Page_AddDevice()
        {
            InitializeComponent();

            // Only the exact string "SQL" selects SQL Server; any other value, including null,
            // falls through to the Access database.
            if(Class_References.DBType == "SQL")
            {
                Load_Readers_SQL();
            }
            else
            {
                Load_Readers_Access();
            }
        }

        /// <summary>
        /// Unlike the SQL path, there is no try/catch here, so an error from Open or Fill after the
        /// file check passes propagates out of the constructor.
        /// </summary>
        private void Load_Readers_Access()
        {
            string Path = @"c:\Softwin3\database\access.mdb";
            if (System.IO.File.Exists(Path))
            {
                OLEConnection_Reader.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path + ";Persist Security Info=False";
                OLEConnection_Reader.Open();

                // create reader table
                TBL_Reader.Clear();
                // Column 0 is REFERENCE and column 1 is NAME; only NAME is bound below.
                Adapter_Reader = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM READER_STATUS", OLEConnection_Reader);
                Builder_Reader = new OleDbCommandBuilder(Adapter_Reader);
                Adapter_Reader.Fill(TBL_Reader);

                // readers list
                cmb_EntryReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_EntryReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                // SelectedValue is the reader NAME, so Entry_Readername and Exit_Readername
                // receive names, while the matching Ref values are the combo row positions rather
                // than the REFERENCE column.
                cmb_EntryReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_EntryReaders.SelectedIndex = 0;

                cmb_ExitReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_ExitReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedIndex = 0;

                // If the table came back empty no row can be selected, and this guard leaves the
                // shared reader values unchanged.
                if (cmb_EntryReaders.SelectedIndex >= 0)
                {
                    Class_References.Entry_ReaderRef = cmb_EntryReaders.SelectedIndex;
                    Class_References.Entry_Readername = cmb_EntryReaders.SelectedValue.ToString();

                    Class_References.Exit_ReaderRef = cmb_ExitReaders.SelectedIndex;
                    Class_References.Exit_Readername = cmb_ExitReaders.SelectedValue.ToString();
                }

                OLEConnection_Reader.Close();
            }
            else
            {
                MessageBox.Show("Can not connect to Softwin3 Access database\nDatabase missing or corrupt", "Error loading Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            

        }

        private void Load_Readers_SQL()
        {
            try
            {
                // Built from Class_References credentials; Connect Timeout=10 makes an unreachable
                // server fail within about ten seconds and land in the catch below.
                string ConnStr = "Server=" + Class_References.SQL_InstanceName + ";" + "Database=DB_SOLNOVAN_DATA;" + "Uid=" + Class_References.SQL_LoginName + ";" +
                "Pwd=" + Class_References.SQL_Password + ";" + "Connect Timeout=10;" + "User Instance=false;";

                SQLConnection_Reader = new SqlConnection(ConnStr);
                SQLConnection_Reader.Open();

                // create reader table
                TBL_Reader.Clear();
                Adapter_SQLReader = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM READER_STATUS", SQLConnection_Reader);
                Builder_SQLReader = new SqlCommandBuilder(Adapter_SQLReader);
                Adapter_SQLReader.Fill(TBL_Reader);

                // readers list
                cmb_EntryReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_EntryReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_EntryReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_EntryReaders.SelectedIndex = 0;

                cmb_ExitReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_ExitReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedIndex = 0;

                if (cmb_EntryReaders.SelectedIndex >= 0)
                {
                    Class_References.Entry_ReaderRef = cmb_EntryReaders.SelectedIndex;
                    Class_References.Entry_Readername = cmb_EntryReaders.SelectedValue.ToString();

                    Class_References.Exit_ReaderRef = cmb_ExitReaders.SelectedIndex;
                    Class_References.Exit_Readername = cmb_ExitReaders.SelectedValue.ToString();
                }

                SQLConnection_Reader.Close();
            }
            catch
            {
                // Close is harmless on a connection that never opened, so this works whether the
                // failure came from Open, Fill or the binding.
                SQLConnection_Reader.Close();
                MessageBox.Show("Can not connect to Softwin3 SQL database\nSQL Connection Error", "Error loading Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and removing on Unloaded keeps the static event from calling
            // into a page that is no longer shown; the removal works with a new delegate because
            // delegates compare equal by target and method.
            Class_SW3Listner.Trig_Add_SN += new EventHandler(Insert_NewSN);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Class_SW3Listner.Trig_Add_SN -= new EventHandler(Insert_NewSN);
        }

        #endregion

        private void chk_CardData_Click(object sender, RoutedEventArgs e)
        {
            // is card data on?
            if (chk_CardData.IsChecked == true)
            {
                // Register checking is only offered when card data verification is on; unchecking
                // also clears it, so Device_CheckRegis cannot end up true without Device_Verify
                // through this form.
                chk_Regis.IsEnabled = true;
            }
            else
            {
                chk_Regis.IsEnabled = false;
                chk_Regis.IsChecked = false;
            }
        }

        private void cmb_EntryReaders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Entry readers noted on selection
            if (cmb_EntryReaders.SelectedIndex >= 0)
            {
                // Stores the row position, e.g. the third reader in the list gives Entry_ReaderRef
                // 2, alongside its NAME.
                Class_References.Entry_ReaderRef = cmb_EntryReaders.SelectedIndex;
                Class_References.Entry_Readername = cmb_EntryReaders.SelectedValue.ToString();
            }
        }

        private void cmb_ExitReaders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Exit readers noted on selection
            if (cmb_ExitReaders.SelectedIndex >= 0)
            {
                Class_References.Exit_ReaderRef = cmb_ExitReaders.SelectedIndex;
                Class_References.Exit_Readername = cmb_ExitReaders.SelectedValue.ToString();
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // The TryParse check guarantees that Convert.ToInt32 in Add_Device cannot throw: "12"
            // passes, while "12a" or a value beyond int range such as "99999999999" is rejected
            // here.
            if ((String.IsNullOrEmpty(txt_DevName.Text)) || (String.IsNullOrEmpty(txt_DevNo.Text)) || (String.IsNullOrEmpty(txt_DevSerial.Text)) || !int.TryParse(txt_DevNo.Text, out _))
            {
                MessageBox.Show("All information must be supplied to continue.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                Add_Device();
                // Runs only after Add_Device returns; if the save throws, the page does not
                // navigate back.
                PageGoBack();
            }
        }

        /// <summary>
        /// The Class_References values must be set before Save_Device_TBL, because the new row is
        /// built from them and not from the controls.
        /// </summary>
        private void Add_Device()
        {
            // Create new device and send to server
            Class_References.Device_Name = txt_DevName.Text;
            Class_References.Device_No = Convert.ToInt32(txt_DevNo.Text);
            Class_References.Device_Serial = txt_DevSerial.Text;

            Save_Device_TBL();
            
        }

        /// <summary>
        /// Saves details to database
        /// </summary>
        private void Save_Device_TBL()
        {
            // The wait cursor is reset in the finally below, which is only entered once Open has
            // succeeded.
            this.Cursor = Cursors.Wait;

            // check if verify checkbox checked
            if (chk_CardData.IsChecked == true)
            {
                Class_References.Device_Verify = true;
            }
            else
            {
                Class_References.Device_Verify = false;
            }

            // check if check register checkbox checked
            if (chk_Regis.IsChecked == true)
            {
                Class_References.Device_CheckRegis = true;
            }
            else
            {
                Class_References.Device_CheckRegis = false;
            }

            //Path to current directory
            string currentdir = Directory.GetCurrentDirectory();
            //Add device path to current directory
            string path = currentdir + @"\Devices.mdb";
            // Adapater
            OLEConnection_DeviceSave.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
            OLEConnection_DeviceSave.Open();
            try
            {
                // create readers table
                TBL_DeviceSave.Clear();
                Adapter_DeviceSave = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, DEVICE_XREF, DEVICE_NAME, DEVICE_SERIAL, ENTRY_READERNAME, ENTRY_READERREF," +
                    "EXIT_READERNAME, EXIT_READERREF, DEVICE_VERIFY, VERIFY_REGIS FROM SCANNERS", OLEConnection_DeviceSave);
                Builder_DeviceSave = new OleDbCommandBuilder(Adapter_DeviceSave);
                // The whole SCANNERS table is loaded just so that the command builder can derive
                // an INSERT from the schema; only the added row is written back.
                Adapter_DeviceSave.Fill(TBL_DeviceSave);

                // update table
                TBL_DeviceSave.Rows.Add(null, Class_References.Device_No, Class_References.Device_Name, Class_References.Device_Serial,
                                    Class_References.Entry_Readername, Class_References.Entry_ReaderRef, Class_References.Exit_Readername,
                                    Class_References.Exit_ReaderRef, Class_References.Device_Verify, Class_References.Device_CheckRegis);
                // Update sends only rows in the Added state, so this issues a single INSERT for
                // the new device.
                Adapter_DeviceSave.Update(TBL_DeviceSave);
            }
            finally
            {
                // close connection
                OLEConnection_DeviceSave.Close();
                this.Cursor = Cursors.Arrow;
            }
            // clear fields
            txt_DevName.Text = "";
            txt_DevSerial.Text = "";
            txt_DevNo.Text = "";
            cmb_EntryReaders.SelectedIndex = 0;
            cmb_ExitReaders.SelectedIndex = 0;
            chk_CardData.IsChecked = false;
            chk_Regis.IsChecked = false;
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // go back
            PageGoBack();
        }

        private void txt_DevSerial_GotFocus(object sender, RoutedEventArgs e)
        {
            // The shared flag is true only while the serial box has focus.
            Class_References.bool_ReadyToInsert = true;
        }

        private void txt_DevSerial_LostFocus(object sender, RoutedEventArgs e)
        {
            Class_References.bool_ReadyToInsert = false;
        }

        /// <summary>
        /// Insert card number from SoftwinListener.
        /// </summary>
        private void Insert_NewSN()
        {
            // insert scanned serial number
            // this method allows for allocation of serial numbers during the add device page

            this.Dispatcher.Invoke(() =>
            {
                // Dispatcher.Invoke runs the assignment on the page's UI thread and blocks the
                // calling thread until it completes, queued at Background priority.
                txt_DevSerial.Text = Class_References.New_SN_ToInsert.ToString();
            }, System.Windows.Threading.DispatcherPriority.Background);
            

        }
    }
}
