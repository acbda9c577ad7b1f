/*
 * Edits one device's settings (name, number, entry and exit readers and two flags) against the
 * SCANNERS table in Devices.mdb under the working directory. The constructor fills both reader
 * combo boxes from READER_STATUS, using SQL Server or an Access file as Class_References.DBType
 * chooses. It then selects the device's stored readers and copies the selected device's values
 * from Class_References into the controls. Control handlers write each edit into Class_References
 * fields and set ChangesMade. On leaving, SaveOnExit asks whether to save; on yes it writes the
 * row back and rebuilds the shared list_All_items, and on every path it raises PageGoBack.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_Edit.xaml
    /// </summary>
    public partial class Page_Edit : Page
    {
        /// <summary>
        /// Raised at the end of SaveOnExit on every path, whether or not anything was saved.
        /// </summary>
        public static event EventHandler PageGoBack;

        #region CONSTRUCTOR

        public Page_Edit()
        {
            InitializeComponent();


            // Either loader fills the combo boxes first; Get_SelectedReaders must run after it
            // because it selects by index into those items, and it always reads Devices.mdb
            // through OLE DB whatever DBType is.
            if (Class_References.DBType == "SQL")
            {
                Load_readers_SQL(); 
                Get_SelectedReaders();                
            }
            else
            {
                Load_readers_Access();
                Get_SelectedReaders();                                
            }


            lbl_DeviceName.Content = Class_References.Device_Selected_Name;
            
            // The flags are compared as text, so only a value whose string form is exactly "Yes"
            // checks the box.
            if (Class_References.Device_Selected_Verify.ToString() == "Yes")
            {
                chk_Verify.IsChecked = true;
            }
            else
            {
                chk_Verify.IsChecked = false;
            }
            if (Class_References.Device_Selected_ChkRegis.ToString() == "Yes")
            {
                chk_Regis.IsChecked = true;
            }
            else
            {    
                chk_Regis.IsChecked = false;
            }

            // Setting these texts fires the TextChanged handlers and sets Changetext; Page_Loaded
            // clears it again so prefilled text alone is not taken as an edit.
            txt_New_DeviceName.Text = Class_References.Device_Selected_Name;
            txt_New_DeviceRef.Text = Convert.ToString(Class_References.Device_Selected_No);
        }

        #endregion

        #region GENERAL

        /// <summary>
        /// Set by any selection, checkbox click or accepted text edit, and read by SaveOnExit to
        /// decide whether to prompt; selections made during construction also set it, which is why
        /// Page_Loaded resets it.
        /// </summary>
        public bool ChangesMade = false;
        public bool ChangesCheckRegis = false;
        /// <summary>
        /// Set by either text box's TextChanged and not cleared again after Page_Loaded, so once
        /// any text changes, every later LostFocus of either box writes its value.
        /// </summary>
        public bool Changetext = false;

        #endregion

        #region READER TABLE

        /// <summary>
        /// Each query has its own connection, table, adapter and builder; adapters and builders are
        /// replaced on every load, and the builder bound to an adapter is what lets Update write
        /// changed rows back.
        /// </summary>
        OleDbConnection OLEConnection_Reader = new OleDbConnection();
        DataTable TBL_Reader = new DataTable();
        OleDbDataAdapter Adapter_Reader = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_Reader = new OleDbCommandBuilder();

        /// <summary>
        /// SQL Server counterparts, used only when DBType is "SQL"; they fill the same TBL_Reader
        /// as the Access path.
        /// </summary>
        SqlConnection SQLConnection_Reader = new SqlConnection();
        SqlDataAdapter Adapter_SQLReader = new SqlDataAdapter();
        SqlCommandBuilder Builder_SQLReader = new SqlCommandBuilder();

        OleDbConnection OLEConnection_DeviceChange = new OleDbConnection();
        DataTable TBL_DeviceChange = new DataTable();
        OleDbDataAdapter Adapter_DeviceChange = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_DeviceChange = new OleDbCommandBuilder();

        OleDbConnection OLEConnection_DeviceList = new OleDbConnection();
        DataTable TBL_DeviceList = new DataTable();
        OleDbDataAdapter Adapter_DeviceList = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_DeviceList = new OleDbCommandBuilder();

        OleDbConnection OLEConnection_Device = new OleDbConnection();
        DataTable TBL_Device = new DataTable();
        OleDbDataAdapter Adapter_Device = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_Device = new OleDbCommandBuilder();

        #endregion

        #region EVENTS

        /// <summary>
        /// The console lines show both flags before and after SaveOnExit, so their values at save
        /// time can be compared.
        /// </summary>
        private void btn_return_Click(object sender, RoutedEventArgs e)
        {                       
            Console.WriteLine("Voor save Verif dan Regis = " + Class_References.Device_Verify.ToString() + " " + Class_References.Device_CheckRegis.ToString());
            SaveOnExit();
            Console.WriteLine("Wat is die twee Verif dan Regis = " + Class_References.Device_Verify.ToString() + " " + Class_References.Device_CheckRegis.ToString());

            
        }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Called from the return button and from Page_Unloaded. ChangesMade is cleared before
        /// PageGoBack is raised on every path, so a second call finds nothing to save and does not
        /// prompt again.
        /// </summary>
        private void SaveOnExit()
        {
            if (ChangesMade == true)
            {
                MessageBoxResult result = MessageBox.Show("Do you want to save the changes that was made?", "Question", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Saving comes before the reload so list_All_items reflects the new row
                    // values.
                    Save_DeviceChanges_TBL();
                    Load_DeviceRegistration_List();
                    ChangesMade = false;                    
                    PageGoBack.Invoke();
                }
                else
                {
                    ChangesMade = false;
                    PageGoBack.Invoke();
                }
            }
            else
            {
                ChangesMade = false;
                PageGoBack.Invoke();
            }
        }


        /// <summary>
        /// Access path for the reader list; the .mdb path has no drive letter, so it resolves
        /// against the root of the current drive.
        /// </summary>
        private void Load_readers_Access()
        {
            try
            {
                //Microsoft Access 
                string DB_Path = @"\Softwin3\database\access.mdb";
                OLEConnection_Reader.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DB_Path + @";Persist Security Info=False";
                OLEConnection_Reader.Open();
                // Clearing first keeps a reload from adding the same readers to TBL_Reader again.
                TBL_Reader.Clear();
                Adapter_Reader = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM READER_STATUS", OLEConnection_Reader);
                Builder_Reader = new OleDbCommandBuilder(Adapter_Reader);
                Adapter_Reader.Fill(TBL_Reader);
                cmb_EntryReaders.ItemsSource = TBL_Reader.DefaultView;
                // Column 1 is NAME, so both the shown text and SelectedValue are the reader name;
                // REFERENCE is loaded but not shown, and the position in this list is what gets
                // stored as the reader ref.
                cmb_EntryReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_EntryReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                // Setting SelectedIndex fires cmb_EntryReaders_SelectionChanged, which already
                // copies the index and name; -1 means no selection, and the check keeps ToString
                // off a null SelectedValue.
                cmb_EntryReaders.SelectedIndex = Class_References.Reader_Selected_EntryXref;
                if (cmb_EntryReaders.SelectedIndex >= 0)
                {
                    Class_References.Entry_ReaderRef = cmb_EntryReaders.SelectedIndex;
                    Class_References.Entry_Readername = cmb_EntryReaders.SelectedValue.ToString();
                }
                
                cmb_ExitReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_ExitReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedIndex = Class_References.Reader_Selected_ExitXref;
                if (cmb_ExitReaders.SelectedIndex >= 0)
                {
                    Class_References.Exit_ReaderRef = cmb_ExitReaders.SelectedIndex;
                    Class_References.Exit_Readername = cmb_ExitReaders.SelectedValue.ToString();
                }

                OLEConnection_Reader.Close();
            }
            catch
            {
                // Closing here releases the database if filling failed after the connection
                // opened; closing an already closed connection does nothing.
                OLEConnection_Reader.Close();
                MessageBox.Show("Can not connect to Softwin3 Access database\nDatabase missing or corrupt", "Error loading Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// SQL Server path; unlike the Access path it selects Entry_ReaderRef and Exit_ReaderRef,
        /// the indexes last stored in Class_References, rather than the Reader_Selected_* values.
        /// </summary>
        private void Load_readers_SQL()
        {
            try
            {
                // remote SQL database
                Console.WriteLine("wat is entry ref - " + Class_References.Entry_ReaderRef);
                // Instance, login and password come from Class_References; Connect Timeout=10
                // gives up after ten seconds.
                String DB_Path = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                SQLConnection_Reader = new SqlConnection(DB_Path);
                SQLConnection_Reader.Open();
                TBL_Reader.Clear();
                Adapter_SQLReader = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM READER_STATUS", SQLConnection_Reader);
                Builder_SQLReader = new SqlCommandBuilder(Adapter_SQLReader);
                Adapter_SQLReader.Fill(TBL_Reader);
                cmb_EntryReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_EntryReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_EntryReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_EntryReaders.SelectedIndex = Class_References.Entry_ReaderRef;  
                
                cmb_ExitReaders.ItemsSource = TBL_Reader.DefaultView;
                cmb_ExitReaders.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_ExitReaders.SelectedIndex = Class_References.Exit_ReaderRef;

                SQLConnection_Reader.Close();
            }
            catch
            {
                MessageBox.Show("Can not connect to Softwin3 SQL database\nSQL Connection Error", "Error loading Database", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stores the position in the reader list, not the REFERENCE column. Save_DeviceChanges_TBL
        /// writes this index as ENTRY_READERREF and Get_SelectedReaders later selects by it; for
        /// example, picking the third reader stores 2. ChangesMade is set even when the change came
        /// from code.
        /// </summary>
        private void cmb_EntryReaders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmb_EntryReaders.SelectedIndex >= 0)
            {
                Class_References.Entry_ReaderRef = cmb_EntryReaders.SelectedIndex;
                Class_References.Entry_Readername = cmb_EntryReaders.SelectedValue.ToString();
            }
            ChangesMade = true;
        }

        /// <summary>
        /// Same as the entry handler, for the exit reader and EXIT_READERREF.
        /// </summary>
        private void cmb_ExitReaders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmb_ExitReaders.SelectedIndex >= 0)
            {
                Class_References.Exit_ReaderRef = cmb_ExitReaders.SelectedIndex;
                Class_References.Exit_Readername = cmb_ExitReaders.SelectedValue.ToString();
            }
            ChangesMade = true;
        }
       
        /// <summary>
        /// Rebuilds the shared list_All_items from every SCANNERS row. Each tuple holds, in the
        /// SELECT's column order, the registration number as text, the entry and exit reader
        /// indexes and the verify and registration flags. Clearing first makes the list match the
        /// table instead of growing.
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
        }


        /// <summary>
        /// Looks up the device by name and selects its stored reader indexes. OLE DB parameters are
        /// positional (?), so the name given to the parameter does not matter, and a null name is
        /// passed as an empty string. Rows[0] requires at least one matching row; if several match,
        /// the first one is used.
        /// </summary>
        private void Get_SelectedReaders()
        {
            string DB_Path = System.IO.Directory.GetCurrentDirectory();
            DB_Path = DB_Path + @"\Devices.mdb";
            OLEConnection_Device.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DB_Path + @";Persist Security Info=False";
            OLEConnection_Device.Open();
            TBL_Device.Clear();
            Adapter_Device = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, ENTRY_READERREF, EXIT_READERREF FROM SCANNERS WHERE DEVICE_NAME = ?", OLEConnection_Device);
            Adapter_Device.SelectCommand.Parameters.AddWithValue("@DEVICE_NAME", Class_References.Device_Selected_Name ?? "");
            Builder_Device = new OleDbCommandBuilder(Adapter_Device);
            Adapter_Device.Fill(TBL_Device);

            // These assignments fire the SelectionChanged handlers, which copy index and name into
            // Class_References and set ChangesMade; Page_Loaded resets the flag afterwards.
            cmb_EntryReaders.SelectedIndex = Convert.ToInt32(TBL_Device.Rows[0]["ENTRY_READERREF"]);
            cmb_ExitReaders.SelectedIndex = Convert.ToInt32(TBL_Device.Rows[0]["EXIT_READERREF"]);
            OLEConnection_Device.Close();

            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveOnExit();
        }

        /// <summary>
        /// Runs after the constructor, so it discards the ChangesMade and Changetext set by the
        /// constructor's own prefills and selections.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ChangesMade = false;
            Changetext = false;
        }

        private void txt_New_DeviceName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Changetext == true)
            {
                // Only Device_Name is updated here; Save_DeviceChanges_TBL reads the text box
                // itself.
                Class_References.Device_Name = txt_New_DeviceName.Text;
                ChangesMade = true;
            }
        }

        private void txt_New_DeviceName_TextChanged(object sender, TextChangedEventArgs e)
        {
            Changetext = true;
        }

        private void txt_New_DeviceRef_LostFocus(object sender, RoutedEventArgs e)
        {
            if (Changetext == true)
            {
                // Text that is not a whole number is put back to the device's current number
                // before the conversion below, so for example "12a" reverts instead of reaching
                // Convert.ToInt32.
                if (!int.TryParse(txt_New_DeviceRef.Text, out _))
                {
                    // not a number: keep the device's number
                    txt_New_DeviceRef.Text = Convert.ToString(Class_References.Device_Selected_No);
                }

                Class_References.Device_No = Convert.ToInt32(txt_New_DeviceRef.Text);
                ChangesMade = true;
            }
        }

        private void txt_New_DeviceRef_TextChanged(object sender, TextChangedEventArgs e)
        {
            Changetext = true;
        }

        private void chk_Verify_Click(object sender, RoutedEventArgs e)
        {            
            // Unchecking verify also clears and disables the registration box, so registration can
            // only be on while verify is on; Device_CheckRegis is then synced from the box either
            // way.
            if (chk_Verify.IsChecked==true)
            {
                
                Class_References.Device_Verify = true;
                chk_Regis.IsEnabled = true;                
            }
            else
            {                
                Class_References.Device_Verify = false;
                chk_Regis.IsChecked = false;                
                chk_Regis.IsEnabled = false;               
            }


            Class_References.Device_CheckRegis = (bool)chk_Regis.IsChecked;
            ChangesMade = true;
            Console.WriteLine("Verify Line = " + Class_References.Device_Verify.ToString());            
            
        }


        private void chk_Regis_Click(object sender, RoutedEventArgs e)
        {
            if (chk_Regis.IsChecked == true)
            {
                Class_References.Device_CheckRegis = true;
            }
            else
            {
                Class_References.Device_CheckRegis = false;
            }
            // Device_Verify is refreshed here as well, so both flags are current whichever box was
            // clicked last.
            Class_References.Device_Verify = (bool)chk_Verify.IsChecked;
            ChangesMade = true;
            Console.WriteLine("Regist Line = " + Class_References.Device_CheckRegis.ToString());            
        }

        private void chk_Regis_Checked(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Writes the edited values into the SCANNERS row whose REFERENCE equals
        /// Device_Selected_Xref. Column positions follow the SELECT: 1 DEVICE_XREF gets the number
        /// text, 2 DEVICE_NAME gets the name text, 3 to 6 get the entry and exit reader names and
        /// indexes, and 7 and 8 get the two flags.
        /// </summary>
        private void Save_DeviceChanges_TBL()
        {           
            //Show_As_Busy
            this.Cursor = System.Windows.Input.Cursors.Wait;

            //Microsoft Access 
            string DB_Path = System.IO.Directory.GetCurrentDirectory();
            DB_Path = DB_Path + @"\Devices.mdb";
            OLEConnection_DeviceChange.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + DB_Path + @";Persist Security Info=False";
            OLEConnection_DeviceChange.Open();
            // The finally closes the connection and restores the cursor even when Fill, row access
            // or Update throws; the exception still reaches the caller.
            try
            {
                TBL_DeviceChange.Clear();
                Adapter_DeviceChange = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, DEVICE_XREF, DEVICE_NAME, ENTRY_READERNAME, ENTRY_READERREF, EXIT_READERNAME, EXIT_READERREF, DEVICE_VERIFY, VERIFY_REGIS FROM SCANNERS WHERE REFERENCE = ?", OLEConnection_DeviceChange);
                Adapter_DeviceChange.SelectCommand.Parameters.AddWithValue("@REFERENCE", Class_References.Device_Selected_Xref);
                Builder_DeviceChange = new OleDbCommandBuilder(Adapter_DeviceChange);
                Adapter_DeviceChange.Fill(TBL_DeviceChange);
                // Rows[0] requires a row with this REFERENCE; only that first row is changed, and
                // the text boxes are read directly rather than Device_No or Device_Name.
                TBL_DeviceChange.Rows[0][1] = txt_New_DeviceRef.Text;
                TBL_DeviceChange.Rows[0][2] = txt_New_DeviceName.Text;
                TBL_DeviceChange.Rows[0][3] = Class_References.Entry_Readername;
                TBL_DeviceChange.Rows[0][4] = Class_References.Entry_ReaderRef;
                TBL_DeviceChange.Rows[0][5] = Class_References.Exit_Readername;
                TBL_DeviceChange.Rows[0][6] = Class_References.Exit_ReaderRef;
                TBL_DeviceChange.Rows[0][7] = Class_References.Device_Verify;
                TBL_DeviceChange.Rows[0]["VERIFY_REGIS"] = Class_References.Device_CheckRegis;
                // The command builder generates the UPDATE from the SELECT, which needs the
                // table's key among the selected columns.
                Adapter_DeviceChange.Update(TBL_DeviceChange);
            }
            finally
            {
                OLEConnection_DeviceChange.Close();
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }    

        #endregion
    }
}
