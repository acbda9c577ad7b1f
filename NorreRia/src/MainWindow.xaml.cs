namespace LanbeVel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static so that the static Connect_WiFi can create and start it and Close_Program can
        /// abort it on shutdown; it runs Class_SW3Listner.MainListner as a background thread.
        /// </summary>
        public static Thread t_StartSW3Listner;

        private bool ListenConnection = false;  // for disable listen

        //for closeing program
        private bool Vis_Exist = false;
        /// <summary>
        /// Gate read by Close_Program: while false, closing the window is cancelled and the window
        /// hidden. Each exit path shown here (tray Exit, menu Exit, exitClick, duplicate instance,
        /// finished update download) sets it to true before calling Close.
        /// </summary>
        private bool CloseServer = false;

        /// <summary>
        /// Counts running processes whose description contains the program name; Check_Running_Proc
        /// increments and tests it, and it is not reset because that check runs once per window.
        /// </summary>
        private int countproc = 0;
        /// <summary>
        /// Base directory of the executable; log.txt and the downloaded update files live here,
        /// while Devices.mdb is looked up in the process working directory instead.
        /// </summary>
        private string ApplicationDir = AppDomain.CurrentDomain.BaseDirectory;
        private string[] paramz;

        /// <summary>
        /// One-shot delay timer: UpdateExtLink_Expire starts it and CardUpdateTimer_Tick stops it
        /// before sending the reader transaction, so each start yields one send after the interval.
        /// As a System.Timers.Timer with no synchronizing object, its Elapsed handler runs on a
        /// thread-pool thread, not the dispatcher.
        /// </summary>
        private System.Timers.Timer CardUpdateTimer = new System.Timers.Timer();

        /// <summary>
        /// Raised by VisData_to_SW3 after a card record is written and handled by
        /// Start_extLink_Update; it is invoked without a null check, relying on the constructor
        /// subscription.
        /// </summary>
        public event EventHandler ExtLink_Trigger;
        /// <summary>
        /// The interface every outgoing link message in this window goes through; ConnectToEx_Link
        /// sets its address and initializes it, while stop_ExtLink and Close_Program finalize it.
        /// </summary>
        protected ExternalLinkInterface external_Link = new ExternalLinkInterface();

        //system tray
        private System.Windows.Forms.NotifyIcon ni = new System.Windows.Forms.NotifyIcon();

        //BLOCKLIST - Access
        private OleDbConnection OLEConnection_BlockList = new OleDbConnection();
        /// <summary>
        /// Each database step keeps its own connection, table, adapter and command builder. The
        /// table is cleared before each fill, and the adapter and builder are replaced with new
        /// ones on each call; OLE connections are reused with a fresh connection string, SQL
        /// connections are replaced.
        /// </summary>
        private DataTable TBL_BlockList = new DataTable();
        private OleDbDataAdapter Adapter_BlockList = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_BlockList = new OleDbCommandBuilder();

        //BLOCKLIST - SQl
        private SqlConnection SQLConnection_BlockList = new SqlConnection();
        private SqlDataAdapter Adapter_BlockList_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_BlockList_SQL = new SqlCommandBuilder();

        //VISITOR SAVE - Access
        private OleDbConnection OLEConnection_Visitor_Save = new OleDbConnection();
        /// <summary>
        /// Holds the whole VISITOR table while Save_Visitor computes the next reference and appends
        /// the new visitor row.
        /// </summary>
        private DataTable TBL_Visitor_Save = new DataTable();
        private OleDbDataAdapter Adapter_Visitor_Save = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Visitor_Save = new OleDbCommandBuilder();

        //VISITOR SAVE - SQl
        private SqlConnection SQLConnection_Visitor_Save = new SqlConnection();
        private SqlDataAdapter Adapter_Visitor_Save_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_Visitor_Save_SQL = new SqlCommandBuilder();

        //CARDHOLDER DATA CHECK - Access
        private OleDbConnection OLEConnection_Data_Check = new OleDbConnection();
        /// <summary>
        /// Holds VISITOR rows matching the scanned ID; Check_Visitor edits the first one in place
        /// and writes it back through the same adapter.
        /// </summary>
        private DataTable TBL_Data_Check = new DataTable();
        private OleDbDataAdapter Adapter_Data_Check = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Data_Check = new OleDbCommandBuilder();

        //CARDHOLDER DATA CHECK - sQL
        private SqlConnection SQLConnection_Data_Check = new SqlConnection();
        private SqlDataAdapter Adapter_Data_Check_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_Data_Check_SQL = new SqlCommandBuilder();

        //CARDHOLDER REGIS DATA CHECK - Access
        private OleDbConnection OLEConnection_Data_CheckExit = new OleDbConnection();
        /// <summary>
        /// Holds CARD_DATA rows for the scanned ID during the exit check; positions 0 to 3 are
        /// REFERENCE, ID_NUMBER, STATUS and CAR_REGIS, and Check_CardData reads them by index.
        /// </summary>
        private DataTable TBL_Data_CheckExit = new DataTable();
        private OleDbDataAdapter Adapter_Data_CheckExit = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Data_CheckExit = new OleDbCommandBuilder();

        //CARDHOLDER REGIS DATA CHECK - sQL
        private SqlConnection SQLConnection_Data_CheckExit = new SqlConnection();
        private SqlDataAdapter Adapter_Data_CheckExit_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_Data_CheckExit_SQL = new SqlCommandBuilder();

        //CARDHOLDER REGIS DATA CHECK - Access
        private OleDbConnection OLEConnection_Data_CheckDup = new OleDbConnection();
        /// <summary>
        /// Holds CARD_DATA rows with the scanned ID outside the visitor reference range; only its
        /// row count is used, and it is cleared after each check.
        /// </summary>
        private DataTable TBL_Data_CheckDup = new DataTable();
        private OleDbDataAdapter Adapter_Data_CheckDup = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Data_CheckDup = new OleDbCommandBuilder();

        //CARDHOLDER REGIS DATA CHECK - sQL
        private SqlConnection SQLConnection_Data_CheckDup = new SqlConnection();
        private SqlDataAdapter Adapter_Data_CheckDup_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_Data_CheckDup_SQL = new SqlCommandBuilder();

        //CARDHOLDER SEND TO SW3 - Access
        private OleDbConnection OLEConnection_SendDataSW3_DB = new OleDbConnection();
        /// <summary>
        /// Holds the candidate card records in the visitor reference range from which
        /// VisData_to_SW3 picks the one to overwrite.
        /// </summary>
        private DataTable TBL_SendDataSW3_DB = new DataTable();
        private OleDbDataAdapter Adapter_SendDataSW3_DB = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_SendDataSW3_DB = new OleDbCommandBuilder();

        //CARDHOLDER SEND TO SW3 - sQL
        private SqlConnection SQLConnection_SendDataSW3_DB = new SqlConnection();
        private SqlDataAdapter Adapter_SendDataSW3_DB_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_SendDataSW3_DB_SQL = new SqlCommandBuilder();

        //CARD DB EXIT UPDATE - Access
        private OleDbConnection OLEConnection_EXIT_Update = new OleDbConnection();
        /// <summary>
        /// Holds the CARD_DATA row that Save_ExitMode_Data blanks when a verified exit is granted;
        /// index 1 is ID_NUMBER and index 2 is STATUS.
        /// </summary>
        private DataTable TBL_EXIT_Update = new DataTable();
        private OleDbDataAdapter Adapter_EXIT_Update = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_EXIT_Update = new OleDbCommandBuilder();

        //CARD DB EXIT UPDATE - SQL
        private SqlConnection SQLConnection_EXIT_Update = new SqlConnection();
        private SqlDataAdapter Adapter_EXIT_Update_SQL = new SqlDataAdapter();
        private SqlCommandBuilder Builder_EXIT_Update_SQL = new SqlCommandBuilder();

        //Load registration list
        private OleDbConnection OLEConnection_Device = new OleDbConnection();
        /// <summary>
        /// SCANNERS rows from Devices.mdb; Load_DeviceRegistration_List turns them into the tuples
        /// in Class_References.list_All_items, and Disable_Device_Verify rewrites their flags.
        /// </summary>
        private DataTable TBL_Device = new DataTable();
        private OleDbDataAdapter Adapter_Device = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Device = new OleDbCommandBuilder();

        //Load registration list
        private OleDbConnection OLEConnection_SW3_Info = new OleDbConnection();
        /// <summary>
        /// The SW3 settings table from Devices.mdb; Load_SW3_Info reads only its first row, by
        /// column position.
        /// </summary>
        private DataTable TBL_SW3_Info = new DataTable();
        private OleDbDataAdapter Adapter_SW3_Info = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_SW3_Info = new OleDbCommandBuilder();

        //Load triggers
        private OleDbConnection OLEConnection_Trigger = new OleDbConnection();
        /// <summary>
        /// BUTTON_TRIGGERS row with REFERENCE 1, holding the three message bodies that
        /// ButtonTriggers sends.
        /// </summary>
        private DataTable TBL_Trigger = new DataTable();
        /// <summary>
        /// BUTTON_TRIGGERS row with REFERENCE 2, holding the three names stored in TrigName1 to
        /// TrigName3.
        /// </summary>
        private DataTable TBL_TrigName = new DataTable();
        private OleDbDataAdapter Adapter_Trigger = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_Trigger = new OleDbCommandBuilder();

        //Load Reader Output List
        private OleDbConnection OLEConnection_ReadeOutputList = new OleDbConnection();
        /// <summary>
        /// READER_TRIGGERS rows, copied into Class_References.list_ReaderOutput for TriggerLatch.
        /// </summary>
        private DataTable TBL_ReadeOutputList = new DataTable();
        private OleDbDataAdapter Adapter_ReadeOutputList = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_ReadeOutputList = new OleDbCommandBuilder();
        /// <summary>
        /// These static events are invoked without a null check, so a page must subscribe before
        /// the window raises them: Trigger_Activity after each scan, Trigger_BTActivity after a
        /// button record, ExtLink_btnContent after the link button toggles,
        /// PageEdit_UpdatDevices_Trigger after verify flags are cleared.
        /// </summary>
        public static event EventHandler Trigger_Activity;
        public static event EventHandler Trigger_BTActivity;
        public static event EventHandler ExtLink_btnContent;
        public static event EventHandler PageEdit_UpdatDevices_Trigger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Must run first: Get_Registry and ConnectToEx_Link, called below, set content and
            // images on named controls that exist only after the XAML is loaded.
            this.InitializeComponent();
            // The listener class raises these; Convert_Activity and ButtonTriggers both read
            // Class_References.Inputdata, so it must already hold the received record when
            // SW3Trigger or BTrigger fires.
            Class_SW3Listner.SW3Trigger += this.Convert_Activity;
            Class_SW3Listner.Check_WiFi_true += this.WiFi_Checking_true;
            Class_SW3Listner.Check_WiFi_false += this.WiFi_Checking_false;

            // VisData_to_SW3 raises this internal event after a card record is written, which
            // starts the external-link update sequence in Start_extLink_Update.
            this.ExtLink_Trigger += this.Start_extLink_Update;
            // Navigation requests from the pages; each sub-page's go-back event is routed to
            // BackPage, which returns to Page_Devices.
            Page_Devices.PageRegister_Trigger += this.OpenRegisterPage;
            Page_Devices.PageEdit_Trigger += this.OpenEditPage;
            Page_Devices.Page_AddDevice_Trigger += this.OpenAddDevicePage;
            Page_Register.PageGoBack += this.BackPage;
            Page_Edit.PageGoBack += this.BackPage;
            Page_AddDevice.PageGoBack += this.BackPage;
            Page_Triggers.PageGoBack += this.BackPage;

            // Device-page actions that call into this window's verify reset and the Access or SQL
            // connection checks.
            Page_Devices.Disable_Verify_Trigger += this.Disable_Device_Verify;
            Page_Devices.Access_Trigger += this.Check_AccessDB;
            Page_Devices.SQL_Trigger += this.Check_SQLDB;

            Class_SW3Listner.BTrigger += this.ButtonTriggers;
            Page_Devices.ButtonSetup_Trigger += this.OpenButtonSetupPage;

            // The update dialog opened by Check_Version raises this to start Download_Version.
            MyDialog.Evn_TriggerUpdate += this.Download_Version;

            // Routes every close request, including the window's own close button, through
            // Close_Program, which only hides the window unless CloseServer is set.
            this.Closing += this.Close_Program;
            //do title version
            this.Title = "Solnovan Scan Server      Version:" + this.AssemblyVersion;

            //Event ext Trigger
            Page_Connections.ExtLink_btn_click += this.Extlink_btnClick;

            #region *** System Setup ***
            // Each start replaces log.txt with a single header line; later entries are appended
            // only while Class_References.DebugLog is on, and it starts off here.
            if (File.Exists(this.ApplicationDir + "\\log.txt"))
            {
                File.Delete(this.ApplicationDir + "\\log.txt");
            }

            File.WriteAllText(this.ApplicationDir + "\\log.txt", "Log Data" + DateTime.Now.ToString() + Environment.NewLine);
            Class_References.LogCount = 0;
            Class_References.DebugLog = false;

            // Runs before any loading so a second copy stops early: when another copy is found it
            // sets CloseServer and calls Close.
            this.Check_Running_Proc();
            // Loads device, reader-output and range settings from Devices.mdb before any scan can
            // arrive. Load_ReaderOutput_List and Load_SW3_Info have no try block, so a missing
            // file or empty SW3 table throws out of the constructor.
            this.Load_DeviceRegistration_List();
            this.Load_ReaderOutput_List();
            this.Load_SW3_Info();
            this.SystemTray();
            // Must precede Connect_WiFi and ConnectToEx_Link, which read the WiFi and
            // external-link addresses it stores in Class_References; it also runs the Access file
            // check when DBType is not SQL.
            this.Get_Registry();
            MainWindow.Connect_WiFi();
            // ConnectToEx_Link parses Ext_IP and Ext_Port outside its try block, so a registry
            // value that does not parse throws here.
            this.ConnectToEx_Link();
            // 300 ms between the expiry message and the reader transaction; see
            // CardUpdateTimer_Tick.
            this.CardUpdateTimer.Interval = 300;
            this.CardUpdateTimer.Elapsed += this.CardUpdateTimer_Tick;

            // Reset here; for SQL mode the real check runs later in Window_Loaded, because
            // Get_Registry leaves the SQL branch empty.
            Class_References.SQL_Connection_OK = false;
            // Load_Triggers closes the shared OLEConnection_Trigger before Load_TrigNames opens it
            // again; opening an already open OleDbConnection throws, so both must keep that
            // open-close pairing.
            this.Load_Triggers();
            this.Load_TrigNames();
            // Starts on the activity page and shows the window; later closes without CloseServer
            // only hide it.
            this.PageFrame.Content = new Page_Activity();
            this.Visibility = Visibility.Visible;
            // Deletes files that Download_Version saves (package, update program, version note)
            // plus two other leftovers, each only if present.
            this.Remove_OldUpdates();

            //Check if program call with visible window command
            paramz = Environment.GetCommandLineArgs();
            // Environment.GetCommandLineArgs puts the program path at index 0, so the first user
            // argument is at index 1; only the exact, case-sensitive text "show" is acted on.
            if (paramz.Length > 1)
            {
                if (paramz[1] == "show")
                {
                    this.Visibility = Visibility.Visible;
                }
            }
            #endregion
        }

        /// <summary>
        /// Check if proc is running
        /// </summary>
        public void Check_Running_Proc()
        {
            // Process.ToString includes the process name, so lower-casing it and searching for the
            // program name counts each running copy, this one included; example: one other copy
            // running gives countproc 2, and this copy closes.
            Process[] proc = Process.GetProcesses();
            foreach (var prc in proc)
            {
                string prct = prc.ToString().ToLower();
                if (prct.Contains("norreria"))
                {
                    this.countproc++;
                }
            }

            if (this.countproc > 1)
            {
                MessageBox.Show("CALLAREL_IDScan Server is Running", "Information", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                // Setting CloseServer before Close makes Close_Program shut the process down
                // instead of hiding the window.
                this.CloseServer = true;
                this.Close();
            }
        }

        #region *** System Tray ***

        /// <summary>
        /// System tray function
        /// </summary>
        private void SystemTray()
        {
            // handle the Click event of the menu items
            System.Windows.Forms.ContextMenuStrip sst = new System.Windows.Forms.ContextMenuStrip();
            // Builds the tray menu with Show and Exit; Exit sets CloseServer so Close_Program ends
            // the process, whereas the window's own close button only hides it to the tray.
            System.Windows.Forms.ToolStripMenuItem exit = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ToolStripMenuItem show = new System.Windows.Forms.ToolStripMenuItem();

            // declare and assign values to our menu items
            exit.Text = "Exit";
            exit.Image = Properties.Resources.Close_png;
            exit.Click += (object sender, EventArgs args) =>
            {
                this.CloseServer = true;
                this.Close();
            };

            // declare and assign values to our menu items
            show.Text = "Show";
            show.Image = Properties.Resources.Show_png;
            // Show and a tray double-click run the same four steps: show the window, put it back
            // in the taskbar, activate it and restore it from minimized.
            show.Click += (object sender, EventArgs args) =>
            {
                this.Show();
                this.ShowInTaskbar = true;
                this.Activate();
                this.WindowState = WindowState.Normal;
            };

            sst.Items.Add(show);
            sst.Items.Add(exit);

            string tiptxt = "Solnovan IDScan Server running";

            // The tray icon stays visible for the life of the process and is reused by
            // Convert_Activity and ButtonTriggers for their scan and button balloon tips.
            this.ni.Icon = Properties.Resources.CALLAREL_IDscan;
            this.ni.ContextMenuStrip = sst;
            this.ni.Text = "CALLAREL_IDScan Server";
            this.ni.Visible = true;
            this.ni.BalloonTipText = tiptxt;
            this.ni.ShowBalloonTip(1000);

            this.ni.DoubleClick += (object sender, EventArgs args) =>
            {
                this.Show();
                this.ShowInTaskbar = true;
                this.Activate();
                this.WindowState = WindowState.Normal;
            };
        }

        #endregion System Tray

        /// <summary> Assembly Title /// </summary>
        public string AssemblyTitle
        {
            get
            {
                // Uses the first AssemblyTitle attribute when its title is not empty; otherwise
                // falls back to the assembly file name without extension.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != string.Empty)
                    {
                        return titleAttribute.Title;
                    }
                }

                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        /// <summary> Assemby Version /// </summary>
        public string AssemblyVersion
        {
            get
            {
                // Version string shown in the window title and the About box, and compared by
                // Check_Version, which expects four dot-separated parts.
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary> Assemby Description /// </summary>
        public string AssemblyDescription
        {
            get
            {
                // Each of these attribute readers returns an empty string when the attribute is
                // absent and the first attribute's value otherwise.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        /// <summary> Assemby Product /// </summary>
        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        /// <summary> Assemby Copyright /// </summary>
        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        /// <summary> Assemby Company /// </summary>
        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return string.Empty;
                }

                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        /// <summary>
        /// Systemtray - Menu exit
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void exitClick(object sender, RoutedEventArgs e)
        {
            // Same exit path as the tray menu: set CloseServer first, then Close, so the process
            // ends.
            this.CloseServer = true;
            this.Close();
        }

        /// <summary>
        /// Systemtray - Menu Show
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void showClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Visible;
            this.Show();
            this.Focus();
        }

        /// <summary>
        /// Systemtray - Menu Hide
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void hideClick(object sender, RoutedEventArgs e)
        {
            // Only hides; Close_Program is not involved and the process keeps running with the
            // tray icon.
            this.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Systemtray - icon double click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void SystemTrayIconClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Visible;
            this.Show();
            this.Focus();
        }

        /// <summary>
        /// Window loaded event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The SQL check is deferred to here because Get_Registry only runs the Access check;
            // Invoke waits until Check_SQLDB has run at Background priority.
            if (Class_References.DBType == "SQL")
            {
                this.Dispatcher.Invoke(delegate ()
                {
                    this.Check_SQLDB();
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Console.Windows only
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Close_Program(object sender, CancelEventArgs e)
        {
            System.Console.WriteLine("Cloce event");
            // With CloseServer set, stops the listener, finalizes the external link, closes the
            // listener's client and aborts t_StartSW3Listner if started; Environment.Exit(0) then
            // ends the process.
            if (this.CloseServer)
            {
                Class_SW3Listner.listner.Stop();
                this.external_Link.FinalizeInterface();
                Class_SW3Listner.connected = false;

                if (Class_SW3Listner.client != null)
                {
                    Class_SW3Listner.client.Close();
                    Class_SW3Listner.client.Dispose();
                }

                if (Class_SW3Listner.t != null)
                {
                    Class_SW3Listner.t.Abort();
                }

                MainWindow.t_StartSW3Listner?.Abort();
                Environment.Exit(0);
            }
            else
            {
                // Without CloseServer the close is cancelled and the window hidden, leaving the
                // tray icon as the way back.
                e.Cancel = true;
                this.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Get registry entries
        /// </summary>
        private void Get_Registry()
        {
            try
            {
                // CreateSubKey opens the key writable, creating it on first run, for storing
                // defaults; OpenSubKey opens the same key read-only for reading. Each setting
                // below follows one rule: use the stored value, or store a default and use it when
                // the value is missing.
                RegistryKey preg = Registry.CurrentUser.CreateSubKey("Software\\SC_Modules\\SC_VisScanReg");
                RegistryKey vreg = Registry.CurrentUser.OpenSubKey("Software\\SC_Modules\\SC_VisScanReg");

                if (vreg.GetValue("WiFi_Port") != null)
                {
                    Class_References.WiFi_Port = Convert.ToString(vreg.GetValue("WiFi_Port"));
                }
                else
                {
                    preg.SetValue("WiFi_Port", "4321");
                    Class_References.WiFi_Port = "4321";
                }

                if (vreg.GetValue("WiFi_IP") != null)
                {
                    Class_References.WiFi_IP = Convert.ToString(vreg.GetValue("WiFi_IP"));
                }
                else
                {
                    preg.SetValue("WiFi_IP", "192.168.0.1");
                    Class_References.WiFi_IP = "192.168.0.1";
                }

                if (vreg.GetValue("EXT_Port") != null)
                {
                    Class_References.Ext_Port = Convert.ToString(vreg.GetValue("EXT_Port"));
                }
                else
                {
                    preg.SetValue("EXT_Port", "9876");
                    Class_References.Ext_Port = "9876";
                }

                if (vreg.GetValue("EXT_IP") != null)
                {
                    Class_References.Ext_IP = Convert.ToString(vreg.GetValue("EXT_IP"));
                }
                else
                {
                    preg.SetValue("EXT_IP", "127.0.0.1");
                    Class_References.Ext_IP = "127.0.0.1";
                }

                if (vreg.GetValue("SQLInstanceName") != null)
                {
                    Class_References.SQL_InstanceName = Convert.ToString(vreg.GetValue("SQLInstanceName"));
                }
                else
                {
                    preg.SetValue("SQLInstanceName", "SQL_Instance_Name");
                    Class_References.SQL_InstanceName = "SQL_Instance_Name";
                }

                if (vreg.GetValue("SQL_Username") != null)
                {
                    Class_References.SQL_LoginName = Convert.ToString(vreg.GetValue("SQL_Username"));
                }
                else
                {
                    preg.SetValue("SQL_Username", "Solnovan");
                    Class_References.SQL_LoginName = "Solnovan";
                }

                if (vreg.GetValue("SQL_Password") != null)
                {
                    Class_References.SQL_Password = Convert.ToString(vreg.GetValue("SQL_Password"));
                }
                else
                {
                    preg.SetValue("SQL_Password", "<SQL_PASSWORD>");
                    Class_References.SQL_Password = "<SQL_PASSWORD>";
                }

                // A DBtype other than "SQL", including a missing value, which is stored as
                // "Access", runs the Access file check now; the SQL check waits for Window_Loaded.
                if (vreg.GetValue("DBtype") != null)
                {
                    Class_References.DBType = Convert.ToString(vreg.GetValue("DBtype"));
                    if (Class_References.DBType == "SQL")
                    {
                    }
                    else
                    {
                        this.Check_AccessDB();
                    }
                }
                else
                {
                    preg.SetValue("DBtype", "Access");
                    Class_References.DBType = "Access";
                    this.Check_AccessDB();
                }

                if (vreg.GetValue("Notify_Display") != null)
                {
                    // Convert.ToBoolean accepts "true" or "false" text in any letter case; other
                    // stored text throws, and the catch below then only shows the window, leaving
                    // Notify_Display unchanged.
                    Class_References.Notify_Display = Convert.ToBoolean(vreg.GetValue("Notify_Display"));
                }
                else
                {
                    preg.SetValue("Notify_Display", "true");
                    Class_References.Notify_Display = true;
                }
            }
            catch
            {
                // Any registry failure shows the window and skips the remaining settings, which
                // keep whatever values Class_References already held.
                this.Visibility = Visibility.Visible;
            }

            // Echoes the SQL settings to the console with the password masked.
            if (Class_References.DBType == "SQL")
            {
                System.Console.WriteLine("Reg-Instance - " + Class_References.SQL_InstanceName);
                System.Console.WriteLine("Reg-Login name - " + Class_References.SQL_LoginName);
                System.Console.WriteLine("Reg-Password - ********");
            }
        }

        /// <summary>
        /// Connect to WiFi - Visitor scanners
        /// </summary>
        public static void Connect_WiFi()
        {
            // Starts the listener only when both WiFi settings are non-null; Get_Registry fills
            // both with defaults when missing, so the error box is reached only if it stopped
            // before setting them and they had no earlier value.
            if (Class_References.WiFi_IP != null && Class_References.WiFi_Port != null)
            {
                MainWindow.t_StartSW3Listner = new Thread(Class_SW3Listner.MainListner);
                // A background thread does not keep the process alive on its own; any exception
                // from starting it is swallowed.
                MainWindow.t_StartSW3Listner.IsBackground = true;
                try
                {
                    MainWindow.t_StartSW3Listner.Start();
                }
                catch
                {
                }
            }
            else
            {
                MessageBox.Show("Configure WiFi connection before you continue", "WiFi Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region ***check db conection ***

        /// <summary>
        /// Check if there is a connection to database = Access
        /// </summary>
        public void Check_AccessDB()
        {
            this.lbl_DB_Type.Content = "Access Databases";
            // Only checks that the three fixed Access files exist, not that they open; the label
            // shows the mode and the icon shows the result.
            if (File.Exists("c:\\softwin3\\database\\access.mdb") && File.Exists("c:\\softwin3\\database\\area.mdb") && File.Exists("c:\\softwin3\\database\\card.mdb"))
            {
                this.Dispatcher.Invoke(delegate ()
                {
                    this.img_DB_Type.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnSaveSmall.png"));
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
            else
            {
                this.Dispatcher.Invoke(delegate ()
                {
                    this.img_DB_Type.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnCloseSmall.png"));
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Check if there is a connection to database
        /// </summary>
        public void Check_SQLDB()
        {
            this.lbl_DB_Type.Content = "SQL Databases";
            System.Console.WriteLine("Instance - " + Class_References.SQL_InstanceName);
            System.Console.WriteLine("Login name - " + Class_References.SQL_LoginName);
            System.Console.WriteLine("Password - ********");

            // Invoke waits for SQL_Connect to finish, so SQL_Connection_OK read next reflects this
            // attempt; that attempt can block for up to the 10-second connect timeout.
            this.Dispatcher.Invoke(delegate ()
            {
                this.SQL_Connect();
            }, System.Windows.Threading.DispatcherPriority.Background);

            if (Class_References.SQL_Connection_OK)
            {
                this.Dispatcher.Invoke(delegate ()
                {
                    this.img_DB_Type.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnSaveSmall.png"));
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
            else
            {
                this.Dispatcher.Invoke(delegate ()
                {
                    this.img_DB_Type.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnCloseSmall.png"));
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Check SQL connection
        /// </summary>
        private void SQL_Connect()
        {
            this.Cursor = Cursors.Wait;
            // Same connection-string pattern as every SQL query in this window: fixed database
            // name, SQL login and password from the registry, 10-second connect timeout.
            string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";

            try
            {
                using (SqlConnection connection = new SqlConnection(connetionString))
                {
                    // Opening and closing the connection is the whole test; success sets
                    // SQL_Connection_OK and any exception clears it and shows a log-in error.
                    connection.Open();
                    Class_References.SQL_Connection_OK = true;
                    connection.Close();
                    this.Cursor = Cursors.Arrow;
                }
            }
            catch
            {
                Class_References.SQL_Connection_OK = false;
                this.Cursor = Cursors.Arrow;
                MessageBox.Show("Log-in failed", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region ***check WiFi conection visit-scans ***
        /// <summary>
        /// Update WiFi Connected
        /// </summary>
        public void WiFi_Checking_true()
        {
            // The image is set through the dispatcher so this handler can be raised from the
            // listener's own thread and still update the control.
            this.Dispatcher.Invoke(delegate ()
                {
                    this.img_Listner.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnSaveSmall.png"));
                }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Update WiFi not connected
        /// </summary>
        public void WiFi_Checking_false()
        {
            this.Dispatcher.Invoke(delegate ()
            {
                this.img_Listner.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnCloseSmall.png"));
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        #endregion

        #region ***Convert Activity ***

        /// <summary>
        /// Convert Activity - Trigger from class listener
        /// </summary>
        private void Convert_Activity()
        {
            System.Console.WriteLine("Input data" + Class_References.Inputdata);

            // Split data received from ID Scanner
            Class_References.words = Class_References.Inputdata.Split(';');
            // The scan record is ';'-separated with at least nine fields: 0 initials, 1 surname, 2
            // ID number, 3 expiry, 4 registration, 5 device name, 6 device number, 7 scanner
            // serial, 8 entry/exit flag. Fewer fields throw here, before anything is dispatched.
            Class_References.data_Serial = Class_References.words[7];
            // 0 means entry and any other integer means exit, while text that is not an integer
            // throws. Example: "A;B;123;E;R;N;5;S1;0" gives serial S1 and entry. StartSendingData
            // later treats only 1 as a verifiable exit.
            Class_References.Triggered_EntryExit = Convert.ToInt32(Class_References.words[8]);
            // Cleared for each scan so a device match from a previous record cannot carry over.
            Class_References.IsRegisterd = false;

            // The device match and every later step run on the window's dispatcher, which the UI,
            // tray balloon and cursor changes need.
            this.Dispatcher.Invoke(delegate ()
            {
                // If device scanner is correct - randomly generated
                foreach (Tuple<string, int, int, bool, bool> device in Class_References.list_All_items)
                {
                    if (Class_References.Decode(device.Item1.ToString()) == Class_References.data_Serial)
                    {
                        // Entry scans take the device's entry reader reference and exit scans its
                        // exit reader; that reference is what later link messages address.
                        if (Class_References.Triggered_EntryExit == 0)
                        {
                            Class_References.Triggered_ReaderRef = device.Item2;
                            Class_References.data_Direction = "Entry";
                        }
                        else
                        {
                            Class_References.Triggered_ReaderRef = device.Item3;
                            Class_References.data_Direction = "Exit";
                        }

                        Class_References.Verify = device.Item4;
                        Class_References.ChkRegis = device.Item5;
                        Class_References.IsRegisterd = true;
                    }
                }

                // An unregistered device still fills the display fields, with placeholders and the
                // record's expiry, and raises Trigger_Activity, but nothing is stored or sent.
                if (!Class_References.IsRegisterd)
                {
                    Class_References.data_Initials = ">>>";
                    Class_References.data_Surname = "Device serial number not registered";
                    Class_References.data_IDnum = ">>>";
                    Class_References.data_Expiry = Class_References.words[3];
                    Class_References.data_Registration = ">>>";
                    Class_References.data_DeviceNo = ">>>";
                    Class_References.data_DeviceName = ">>>";
                    Class_References.Response = "Error Information:\nDevice Not Registered";

                    MainWindow.Trigger_Activity();
                }
                else
                {
                    Class_References.data_Initials = Class_References.words[0];
                    Class_References.data_Surname = Class_References.words[1];
                    Class_References.data_IDnum = Class_References.words[2];
                    Class_References.data_Expiry = Class_References.words[3];
                    Class_References.data_Registration = Class_References.words[4];
                    Class_References.data_DeviceNo = Class_References.words[6];
                    Class_References.data_DeviceName = Class_References.words[5];

                    // Trigger_Activity fires before the block-list check, so the activity page
                    // shows the scan even if it is then refused.
                    MainWindow.Trigger_Activity();

                    if (Class_References.Notify_Display)
                    {
                        this.ni.BalloonTipText = "Scan Received\n" + Class_References.data_Initials + "\n" + Class_References.data_Surname;
                        this.ni.ShowBalloonTip(1000);
                    }
                    
                    // With CardDB_BlockList equal to 1, read from the SW3 table, the scan
                    // continues only when no block entry matches; any other value goes straight to
                    // StartSendingData.
                    if (Class_References.CardDB_BlockList == 1)
                    {
                        this.Check_BlockList();
                    }
                    else
                    {
                        this.StartSendingData();
                    }
                }
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Check if ID is on the block list
        /// </summary>
        private void Check_BlockList()
        {
            // Card DB check
            if (Class_References.DBType == "SQL")
            {
                string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                this.SQLConnection_BlockList = new SqlConnection(connetionString);
                this.SQLConnection_BlockList.Open();
                this.TBL_BlockList.Clear();
                // SQL and Access run the same query; SQL binds the ID by name, Access by position
                // through the single '?', and a null ID is sent as an empty string.
                this.Adapter_BlockList_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE,ID_NUMBER, BLOCKLISTED, BLOCKLIST_DT FROM BLOCKLIST WHERE ID_NUMBER = @ID_NUMBER AND BLOCKLISTED = 1", this.SQLConnection_BlockList);
                this.Adapter_BlockList_SQL.SelectCommand.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum ?? string.Empty);
                this.Adapter_BlockList_SQL.Fill(this.TBL_BlockList);
                this.SQLConnection_BlockList.Close();
            }
            else
            {
                // In Access mode the block list is read from the card database file at
                // SW3_Path_SW3Card_DB.
                string path = Class_References.SW3_Path_SW3Card_DB;
                this.OLEConnection_BlockList.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                this.OLEConnection_BlockList.Open();
                this.TBL_BlockList.Clear();
                this.Adapter_BlockList = new OleDbDataAdapter("SELECT DISTINCT REFERENCE,ID_NUMBER, BLOCKLISTED, BLOCKLIST_DT FROM BLOCKLIST WHERE ID_NUMBER = ? AND BLOCKLISTED = 1", this.OLEConnection_BlockList);
                this.Adapter_BlockList.SelectCommand.Parameters.AddWithValue("?", Class_References.data_IDnum ?? string.Empty);
                this.Adapter_BlockList.Fill(this.TBL_BlockList);
                this.OLEConnection_BlockList.Close();
            }

            // Any matching row stops the scan: Response gets the first row's BLOCKLIST_DT and
            // StartSendingData is not called.
            if (this.TBL_BlockList.Rows.Count > 0)
            {
                Class_References.Response = "Error Information:\nID Blocklisted on\n" + this.TBL_BlockList.Rows[0]["BLOCKLIST_DT"].ToString();
            }
            else
            {
                this.StartSendingData();
            }
        }

        /// <summary> /// check if and find visitor in card visitor card database /// </summary>    
        public void StartSendingData()
        {
            System.Console.WriteLine(Class_References.Triggered_EntryExit.ToString());
            this.Dispatcher.Invoke(delegate ()
            {
                // Only an exit scan (flag 1) from a device with verify set goes to Check_CardData;
                // each other scan, including exits from non-verifying devices, goes through
                // Check_Visitor like an entry.
                if (Class_References.Triggered_EntryExit == 1)
                {
                    if (Class_References.Verify)
                    {
                        this.Check_CardData();
                    }
                    else
                    {
                        this.Check_Visitor();
                    }
                }
                else
                {
                    this.Check_Visitor(); 
                }              
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        #endregion

        #region ***visitors exit***

        /// <summary>
        /// Check if visitor with national ID no. exists in database 
        /// </summary>
        private void Check_Visitor()
        {
            // An empty registration is stored as "No Registration", and that text then flows into
            // the VISITOR and CARD_DATA records.
            if (string.IsNullOrEmpty(Class_References.data_Registration))
            {
                Class_References.data_Registration = "No Registration";
            }

            // get path
            string path = Class_References.Path_Visitor_DB;

            //Check for connection type
            if (Class_References.DBType == "SQL")
            {
                // Only the SQL open and fill are guarded; a failure shows a message and abandons
                // the scan without changing Response.
                try
                {
                    string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                    this.SQLConnection_Data_Check = new SqlConnection(connetionString);
                    this.SQLConnection_Data_Check.Open();
                    this.TBL_Data_Check.Clear();
                    this.Adapter_Data_Check_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE,ID_NUMBER, CAR_REGIS, FIRST_NAMES, NAME, CD_ISSUE FROM VISITOR WHERE ID_NUMBER = @ID_NUMBER", this.SQLConnection_Data_Check);
                    this.Adapter_Data_Check_SQL.SelectCommand.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum ?? string.Empty);
                    // The command builder derives the UPDATE used at the end from this SELECT, so
                    // the selected columns must include the table's key.
                    this.Builder_Data_Check_SQL = new SqlCommandBuilder(this.Adapter_Data_Check_SQL);
                    this.Adapter_Data_Check_SQL.Fill(this.TBL_Data_Check);

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Login to search Visitor table" + Environment.NewLine);
                    }
                }
                catch
                {
                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - login error" + Environment.NewLine);
                        // LogCount restarts at 0 after an error, so the next scan's debug entries
                        // are numbered from 1 again.
                        Class_References.LogCount = 0;
                    }

                    MessageBox.Show("SQL Connection Error. Find visitor failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else // Access
            {
                // In Access mode visitors live in the file at Path_Visitor_DB, separate from the
                // card database file used by the other steps.
                this.OLEConnection_Data_Check.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                this.OLEConnection_Data_Check.Open();
                this.TBL_Data_Check.Clear();
                this.Adapter_Data_Check = new OleDbDataAdapter("SELECT DISTINCT REFERENCE,ID_NUMBER, CAR_REGIS, FIRST_NAMES, NAME, CD_ISSUE FROM VISITOR WHERE ID_NUMBER = ?", this.OLEConnection_Data_Check);
                this.Adapter_Data_Check.SelectCommand.Parameters.AddWithValue("?", Class_References.data_IDnum ?? string.Empty);
                this.Builder_Data_Check = new OleDbCommandBuilder(this.Adapter_Data_Check);
                this.Adapter_Data_Check.Fill(this.TBL_Data_Check);

                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Access DB - Connection to search Visitor database" + Environment.NewLine);
                }
            }

            // No visitor with this ID: the connection is closed and Save_Visitor inserts a new
            // one, then continues to VisData_to_SW3.
            if (this.TBL_Data_Check.Rows.Count < 1)
            {
                if (Class_References.DBType == "SQL")
                {
                    this.SQLConnection_Data_Check.Close();
                }
                else
                {
                    this.OLEConnection_Data_Check.Close();
                }

                //field does not exist - save field
                this.Vis_Exist = false;
                this.Save_Visitor();
            }
            else
            {
                // Existing visitor: its REFERENCE, column 0, becomes SW3_Vis_DB_Ref, later written
                // into CARD_DATA.REF2. Only the first matching row gets the refreshed names,
                // registration and issue time before being written back.
                Class_References.SW3_Vis_DB_Ref = Convert.ToInt32(this.TBL_Data_Check.Rows[0][0]);
                this.Vis_Exist = true;

                // Update Information
                this.TBL_Data_Check.Rows[0]["CAR_REGIS"] = Class_References.data_Registration.ToString();
                this.TBL_Data_Check.Rows[0]["FIRST_NAMES"] = Class_References.data_Initials.ToString();
                this.TBL_Data_Check.Rows[0]["NAME"] = Class_References.data_Surname.ToString();
                // CD_ISSUE is written as DateTime.Now text in the current culture's format.
                this.TBL_Data_Check.Rows[0]["CD_ISSUE"] = DateTime.Now.ToString();

                //Check for connection type
                if (Class_References.DBType == "SQL")
                {
                    this.Adapter_Data_Check_SQL.Update(this.TBL_Data_Check);
                    this.SQLConnection_Data_Check.Close();

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Visitor found - Update Database" + Environment.NewLine);
                    }
                }
                else // Access
                {
                    this.Adapter_Data_Check.Update(this.TBL_Data_Check);
                    this.OLEConnection_Data_Check.Close();

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " ACCESS DB - Visitor found - Update Database" + Environment.NewLine);
                    }
                }

                this.VisData_to_SW3();
            }
        }

        #endregion

        #region *** Exit mode stuff ***

        /// <summary>
        /// Exit Mode Only - Check if registed ID scanned and check DB for entry
        /// </summary>
        private void Check_CardData()
        {
            System.Console.WriteLine("wat is current scanned " + Class_References.data_Registration);
            System.Console.WriteLine("Check Regis strored = " + Class_References.ChkRegis.ToString() + "- Scan No" + Class_References.data_Registration);

            //get path
            string path = Class_References.SW3_Path_SW3Card_DB;

            //Check for connection type
            if (Class_References.DBType == "SQL")
            {
                string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                this.SQLConnection_Data_CheckExit = new SqlConnection(connetionString);
                this.SQLConnection_Data_CheckExit.Open();
                this.TBL_Data_CheckExit.Clear();
                this.Adapter_Data_CheckExit_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE, ID_NUMBER, STATUS, CAR_REGIS FROM CARD_DATA WHERE ID_NUMBER = @ID_NUMBER", this.SQLConnection_Data_CheckExit);
                this.Adapter_Data_CheckExit_SQL.SelectCommand.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum.ToString());
                this.Builder_Data_CheckExit_SQL = new SqlCommandBuilder(this.Adapter_Data_CheckExit_SQL);
                this.Adapter_Data_CheckExit_SQL.Fill(this.TBL_Data_CheckExit);
            }
            else // Access
            {
                this.OLEConnection_Data_CheckExit.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                this.OLEConnection_Data_CheckExit.Open();
                this.TBL_Data_CheckExit.Clear();
                this.Adapter_Data_CheckExit = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, ID_NUMBER, STATUS, CAR_REGIS FROM CARD_DATA WHERE ID_NUMBER = ?", this.OLEConnection_Data_CheckExit);
                this.Adapter_Data_CheckExit.SelectCommand.Parameters.AddWithValue("?", Class_References.data_IDnum.ToString());
                this.Builder_Data_CheckExit = new OleDbCommandBuilder(this.Adapter_Data_CheckExit);
                this.Adapter_Data_CheckExit.Fill(this.TBL_Data_CheckExit);
            }

            // No CARD_DATA row for the ID means no recorded entry: Response reports it and
            // ExtLink_NotFound sends the not-found reader message.
            if (this.TBL_Data_CheckExit.Rows.Count < 1)
            {
                Class_References.Response = "Error Information:\nEntry not found!\nAccess Denied";
                this.ExtLink_NotFound();
            }
            else
            {
                System.Console.WriteLine("record = " + this.TBL_Data_CheckExit.Rows.Count.ToString());
                System.Console.WriteLine("kry 'n record = " + this.TBL_Data_CheckExit.Rows[0][2].ToString());

                // Column 2 is STATUS; 0 is the value Save_ExitMode_Data leaves and VisData_to_SW3
                // looks for as a free record, and such a record gets the disabled-record message
                // instead of a transaction.
                if (Convert.ToInt16(this.TBL_Data_CheckExit.Rows[0][2]) == 0)
                {
                    System.Console.WriteLine("record disabled");
                    Class_References.SW3_CardDB_Used_Ref = Convert.ToInt32(this.TBL_Data_CheckExit.Rows[0][0]);
                    this.ExtLink_Disabled();
                }
                else if (Class_References.ChkRegis && Convert.ToString(this.TBL_Data_CheckExit.Rows[0][3]) != Class_References.data_Registration)
                {
                    // When the device checks registration, the stored CAR_REGIS (column 3) must
                    // equal the scanned one exactly, and a null stored value converts to an empty
                    // string. A mismatch only sets Response; no message is sent.
                    Class_References.Response = "Error Information:\nEntered vehicle registration: " + this.TBL_Data_CheckExit.Rows[0][3]?.ToString() + "\nDo not match registration: " + Class_References.data_Registration + "\n Access Denied!";
                }
                else
                {
                    System.Console.WriteLine("begin met update");
                    Class_References.SW3_CardDB_Used_Ref = Convert.ToInt32(this.TBL_Data_CheckExit.Rows[0][0]);
                    // The transaction carries the device's exit reader reference after N and the
                    // card record reference after X; example: reader 3 and record 42 give T3000[T1
                    // N3 S22 X42 V0].
                    string Command3l = "T3000[T1 N" + Class_References.Triggered_ReaderRef.ToString() + " S22 X" + Class_References.SW3_CardDB_Used_Ref.ToString() + " V0]";
                    this.external_Link.TransmitMessage(Command3l);

                    Class_References.Response = "Exit Mode:\nAccess Granted Transaction";

                    //EXIT MODE - trigger push button or output 1 noder 1.
                    //count the records and check they are all n 0
                    if (Class_References.list_ReaderOutput.Count > 0)
                    {
                        // Outputs configured for this reader are switched at once, without the
                        // timer delay used on the entry path.
                        this.TriggerLatch();
                    }

                    // Runs after the transaction is sent, so the record is cleared only once its
                    // reference has gone out.
                    this.Save_ExitMode_Data();
                }
            }

            // The exit-check connection is closed once here, after any of the three outcomes.
            if (Class_References.DBType == "SQL")
            {
                this.SQLConnection_Data_CheckExit.Close();
            }
            else // Access
            {
                this.OLEConnection_Data_CheckExit.Close();
            }
        }

        /// <summary>
        /// Exit Mode Only - Save Exit info
        /// </summary>
        private void Save_ExitMode_Data()
        {
            //get path
            string path = Class_References.SW3_Path_SW3Card_DB;

            //Check for connection type
            if (Class_References.DBType == "SQL")
            {
                string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                this.SQLConnection_EXIT_Update = new SqlConnection(connetionString);
                this.SQLConnection_EXIT_Update.Open();
                this.TBL_EXIT_Update.Clear();
                this.Adapter_EXIT_Update_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE, ID_NUMBER, STATUS FROM CARD_DATA WHERE ID_NUMBER = @ID_NUMBER", this.SQLConnection_EXIT_Update);
                this.Adapter_EXIT_Update_SQL.SelectCommand.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum.ToString());
                this.Builder_EXIT_Update_SQL = new SqlCommandBuilder(this.Adapter_EXIT_Update_SQL);
                this.Adapter_EXIT_Update_SQL.Fill(this.TBL_EXIT_Update);
                // Column 1 is ID_NUMBER and 2 is STATUS: the ID becomes a single space and STATUS
                // 0, which lets VisData_to_SW3 pick this record for a later visitor. The query
                // matches the one Check_CardData just used, so row 0 exists; with several rows for
                // the ID only the first is cleared.
                this.TBL_EXIT_Update.Rows[0][1] = " ";
                this.TBL_EXIT_Update.Rows[0][2] = 0;
                this.Adapter_EXIT_Update_SQL.Update(this.TBL_EXIT_Update);
                this.SQLConnection_EXIT_Update.Close();
            }
            else // Access
            {
                this.OLEConnection_EXIT_Update.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                this.OLEConnection_EXIT_Update.Open();
                this.TBL_EXIT_Update.Clear();
                this.Adapter_EXIT_Update = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, ID_NUMBER, STATUS FROM CARD_DATA WHERE ID_NUMBER = ?", this.OLEConnection_EXIT_Update);
                this.Adapter_EXIT_Update.SelectCommand.Parameters.AddWithValue("?", Class_References.data_IDnum.ToString());
                this.Builder_EXIT_Update = new OleDbCommandBuilder(this.Adapter_EXIT_Update);
                this.Adapter_EXIT_Update.Fill(this.TBL_EXIT_Update);
                this.TBL_EXIT_Update.Rows[0][1] = " ";
                this.TBL_EXIT_Update.Rows[0][2] = 0;
                this.Adapter_EXIT_Update.Update(this.TBL_EXIT_Update);
                this.OLEConnection_EXIT_Update.Close();
            }

            //Save info to blank
            Class_References.data_Registration = string.Empty;
            System.Console.WriteLine("Exit mode update done");
        }

        #endregion

        #region *** Entry stuff -  Save to sw3 database***

        /// <summary>
        /// visitors - Save new visitor entry to Visitor Card Database
        /// </summary>
        private void Save_Visitor()
        {
            // Initials, ID and surname are all required; without any of them the method returns
            // silently, so no card record is claimed and no link message is sent.
            if (string.IsNullOrEmpty(Class_References.data_Initials) || string.IsNullOrEmpty(Class_References.data_IDnum) || string.IsNullOrEmpty(Class_References.data_Surname))
            {
                return;
            }

            this.Cursor = Cursors.Wait;

            // get path
            string path = Class_References.Path_Visitor_DB;

            // photo path
            string photo = Class_References.Path_Photo + "\\";

            int refCount;
            int maxRef;

            // Check for which connnection type is enabled
            if (Class_References.DBType == "SQL")
            {
                try
                {
                    string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                    this.SQLConnection_Visitor_Save = new SqlConnection(connetionString);
                    this.SQLConnection_Visitor_Save.Open();
                    this.TBL_Visitor_Save.Clear();
                    // Loads the whole VISITOR table because the next reference is computed in
                    // memory from it.
                    this.Adapter_Visitor_Save_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME, FIRST_NAMES, ID_NUMBER, E_MAIL, CAR_REGIS, PH_CELL, CD_NUM FROM VISITOR", this.SQLConnection_Visitor_Save);
                    this.Builder_Visitor_Save_SQL = new SqlCommandBuilder(this.Adapter_Visitor_Save_SQL);
                    this.Adapter_Visitor_Save_SQL.Fill(this.TBL_Visitor_Save);
                }
                catch
                {
                    this.Cursor = Cursors.Arrow;
                    MessageBox.Show("SQL Connection Error. Saving visitor failed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            else
            {
                this.OLEConnection_Visitor_Save.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                this.OLEConnection_Visitor_Save.Open();
                this.TBL_Visitor_Save.Clear();
                this.Adapter_Visitor_Save = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME, FIRST_NAMES, ID_NUMBER, E_MAIL, CAR_REGIS, PH_CELL, CD_NUM FROM VISITOR", this.OLEConnection_Visitor_Save);
                this.Builder_Visitor_Save = new OleDbCommandBuilder(this.Adapter_Visitor_Save);
                this.Adapter_Visitor_Save.Fill(this.TBL_Visitor_Save);
            }

            // Count number of records and than get last REF and print records
            refCount = this.TBL_Visitor_Save.Rows.Count;
            DataView dv = this.TBL_Visitor_Save.DefaultView;
            dv.Sort = "REFERENCE ASC";
            DataTable sortedDT = dv.ToTable();
            // The new reference is the largest existing one plus 1: references 1, 2 and 7 give
            // refCount 3, maxRef 7 and a new reference 8; an empty table gives 1.
            maxRef = refCount > 0 ? Convert.ToInt32(sortedDT.Rows[(refCount - 1)]["REFERENCE"]) : 0;
            System.Console.WriteLine(maxRef);

            // save reference number for used db pos
            Class_References.SW3_Vis_DB_Ref = maxRef + 1;

            // save visitor details to db
            object[] cardinfo = { Class_References.SW3_Vis_DB_Ref, Class_References.data_Surname, Class_References.data_Initials, Class_References.data_IDnum, "Mail" + refCount.ToString(), Class_References.data_Registration, "12345" + Class_References.SW3_Vis_DB_Ref.ToString(), Class_References.SW3_Vis_DB_Ref };
            // Values follow the SELECT's column order: REFERENCE, NAME (surname), FIRST_NAMES
            // (initials), ID_NUMBER, E_MAIL, CAR_REGIS, PH_CELL, CD_NUM. E_MAIL, PH_CELL and
            // CD_NUM are generated; for reference 8 in a 3-row table they are Mail3, 123458 and 8.
            this.TBL_Visitor_Save.Rows.Add(cardinfo);

            try
            {
                if (Class_References.DBType == "SQL")
                {
                    // Update inserts the added row through the command builder's INSERT; on
                    // failure the error is shown and the scan stops before VisData_to_SW3.
                    this.Adapter_Visitor_Save_SQL.Update(this.TBL_Visitor_Save);
                    this.SQLConnection_Visitor_Save.Close();
                }
                else
                {
                    this.Adapter_Visitor_Save.Update(this.TBL_Visitor_Save);
                    this.OLEConnection_Visitor_Save.Close();
                }

                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " All DB - New Visitor Added" + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " All DB - Add Visitor Error" + Environment.NewLine + ex.Message.ToString() + Environment.NewLine);
                    Class_References.LogCount = 0;
                }

                this.Cursor = Cursors.Arrow;
                MessageBox.Show("Database Update error. Can not save visitor record" + Environment.NewLine + ex.Message.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            this.Cursor = Cursors.Arrow;
            this.VisData_to_SW3();
        }

        /// <summary>
        /// Visitors - Transfer visitor infromation to SW3 Card Database, MIFARE DB,
        /// Check if visitor exits in card database
        /// </summary>
        private void VisData_to_SW3()
        {
            // Response is set to granted first; later failures in this method overwrite it with an
            // error text.
            Class_References.Response = "Entry Mode:\nAccess Granted Transaction";

            //check SW3 DB if ID is already saved
            this.Cursor = Cursors.Wait;
            Class_References.ID_Exist = false;
            // An ID already held by a card record outside the visitor range blocks this step, and
            // Response reports it.
            this.SW3DBcheck_if_ID_exist();

            if (Class_References.ID_Exist)
            {
                this.Cursor = Cursors.Arrow;
                Class_References.Response = "Error:\nID exists in user database";
            }
            else
            {
                int refer;
                bool verify;
                string query;

                // Open database connection
                if (Class_References.DBType == "SQL")
                {
                    try
                    {
                        string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                        this.SQLConnection_SendDataSW3_DB = new SqlConnection(connetionString);
                        this.SQLConnection_SendDataSW3_DB.Open();
                        this.TBL_SendDataSW3_DB.Clear();

                        if (Class_References.DebugLog)
                        {
                            Class_References.LogCount++;
                            File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Login to transfer data to SW3" + Environment.NewLine);
                        }
                    }
                    catch
                    {
                        if (Class_References.DebugLog)
                        {
                            Class_References.LogCount++;
                            File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Login error" + Environment.NewLine);
                            Class_References.LogCount = 0;
                        }

                        MessageBox.Show("SQL Connection Error. Visitor not saved in User Table", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    string path = Class_References.SW3_Path_SW3Card_DB;
                    this.OLEConnection_SendDataSW3_DB.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                    this.OLEConnection_SendDataSW3_DB.Open();
                    this.TBL_SendDataSW3_DB.Clear();

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " ACCESS DB -  Connect to transfer data to SW3" + Environment.NewLine);
                    }
                }

                // Find reference No to add card to usercard database
                if (Class_References.DBType == "SQL")
                {
                    // Equal start and stop mean the range is the single record at that reference,
                    // taken whatever its STATUS or ID. Otherwise candidates are records in the
                    // inclusive range that are free (STATUS 0) or already hold this ID.
                    if (Class_References.CardDB_StartXREF == Class_References.CardDB_StopXREF)
                    {
                        this.Adapter_SendDataSW3_DB_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME, FIRST_NAMES, E_MAIL, CAR_REGIS, PH_CELL, CD_ISSUE, CD_EXPIRE, STATUS, AREA_GRP, ID_NUMBER, REF2 FROM CARD_DATA WHERE REFERENCE = " + Class_References.CardDB_StartXREF.ToString(), this.SQLConnection_SendDataSW3_DB);
                    }
                    else
                    {
                        this.Adapter_SendDataSW3_DB_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME, FIRST_NAMES, E_MAIL, CAR_REGIS, PH_CELL, CD_ISSUE, CD_EXPIRE, STATUS, AREA_GRP, ID_NUMBER, REF2 FROM CARD_DATA WHERE (ID_NUMBER = @ID_NUMBER OR STATUS = 0) AND REFERENCE >= " + Class_References.CardDB_StartXREF.ToString() + " AND REFERENCE <= " + Class_References.CardDB_StopXREF.ToString(), this.SQLConnection_SendDataSW3_DB);
                        this.Adapter_SendDataSW3_DB_SQL.SelectCommand.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum ?? string.Empty);
                    }

                    this.Builder_SendDataSW3_DB_SQL = new SqlCommandBuilder(this.Adapter_SendDataSW3_DB_SQL);
                    this.Adapter_SendDataSW3_DB_SQL.Fill(this.TBL_SendDataSW3_DB);

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Get ref to store visitor in SW3" + Environment.NewLine);
                    }
                }
                else
                {
                    if (Class_References.CardDB_StartXREF == Class_References.CardDB_StopXREF)
                    {
                        this.Adapter_SendDataSW3_DB = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME, FIRST_NAMES, E_MAIL, CAR_REGIS, PH_CELL, CD_ISSUE, CD_EXPIRE, STATUS, AREA_GRP, ID_NUMBER, REF2 FROM CARD_DATA WHERE REFERENCE = " + Class_References.CardDB_StartXREF.ToString(), this.OLEConnection_SendDataSW3_DB);
                    }
                    else
                    {
                        this.Adapter_SendDataSW3_DB = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME, FIRST_NAMES, E_MAIL, CAR_REGIS, PH_CELL, CD_ISSUE, CD_EXPIRE, STATUS, AREA_GRP, ID_NUMBER, REF2 FROM CARD_DATA WHERE (STATUS = 0 OR ID_NUMBER = ?) AND REFERENCE >= " + Class_References.CardDB_StartXREF.ToString() + " AND REFERENCE <= " + Class_References.CardDB_StopXREF.ToString(), this.OLEConnection_SendDataSW3_DB);
                        this.Adapter_SendDataSW3_DB.SelectCommand.Parameters.AddWithValue("?", Class_References.data_IDnum ?? string.Empty);
                    }

                    this.Builder_SendDataSW3_DB = new OleDbCommandBuilder(this.Adapter_SendDataSW3_DB);
                    this.Adapter_SendDataSW3_DB.Fill(this.TBL_SendDataSW3_DB);

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " ACCESS DB - Get ref to store visitor in SW3" + Environment.NewLine);
                    }
                }

                // if there are any available db refers
                if (!(this.TBL_SendDataSW3_DB.Rows.Count > 0))
                {
                    // No candidate means every record in the range is taken; the scan stops with a
                    // message and no link update.
                    MessageBox.Show("Databse range full!\nNo available record found in\ndatabase range for visitor information.\nPlease contact your system administrator.", "NorreRia Error", MessageBoxButton.OK, MessageBoxImage.Error);

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " ANY DB - SW3 range error" + Environment.NewLine);
                        Class_References.LogCount = 0;
                    }
                }
                else
                {
                    refer = 0;
                    // A record already holding the ID is reused, so repeat visits keep one record;
                    // otherwise the first row returned is taken, and the query has no ORDER BY.
                    // Example: candidates 103 (free) and 105 (this ID) give 105.
                    verify = this.TBL_SendDataSW3_DB.AsEnumerable().Any(row => Class_References.data_IDnum == row.Field<string>("ID_NUMBER"));

                    if (verify)
                    {
                        // Select filters the in-memory table that verify just checked, so
                        // results[0] exists whenever this branch runs.
                        DataRow[] results = this.TBL_SendDataSW3_DB.Select("ID_NUMBER = '" + Class_References.data_IDnum + "'");
                        refer = Convert.ToInt32(results[0]["REFERENCE"]);
                    }
                    else
                    {
                        refer = Convert.ToInt32(this.TBL_SendDataSW3_DB.Rows[0]["REFERENCE"]);
                    }

                    // Create query
                    query = "UPDATE CARD_DATA SET NAME = @NAME,FIRST_NAMES = @FIRST_NAMES,E_MAIL = @E_MAIL" +
                        ",CAR_REGIS = @CAR_REGIS" +
                        ",PH_CELL = @PH_CELL" +
                        ",AREA_GRP = " + Class_References.CardDB_AreaGRP.ToString() +
                        ",ID_NUMBER= @ID_NUMBER" +
                        ",REF2= " + Class_References.SW3_Vis_DB_Ref.ToString() +
                        " WHERE REFERENCE = " + refer.ToString();

                    // Save reference for reader transaction
                    Class_References.SW3_CardDB_Used_Ref = refer;

                    // Execute query
                    try
                    {
                        // AREA_GRP, REF2 and REFERENCE are integers placed in the text and the
                        // strings are parameters. OleDb binds parameters by position, so the
                        // AddWithValue calls must stay in the order the names appear in the query:
                        // NAME, FIRST_NAMES, E_MAIL, CAR_REGIS, PH_CELL, ID_NUMBER.
                        if (Class_References.DBType == "SQL")
                        {
                            // REF2 links the card record to the VISITOR reference from
                            // Check_Visitor or Save_Visitor, and SW3_CardDB_Used_Ref, set just
                            // before, is the record every later link message addresses.
                            using (SqlCommand cmd = new SqlCommand(query, this.SQLConnection_SendDataSW3_DB))
                            {
                                cmd.Parameters.AddWithValue("@NAME", Class_References.data_Surname ?? string.Empty);
                                cmd.Parameters.AddWithValue("@FIRST_NAMES", Class_References.data_Initials ?? string.Empty);
                                cmd.Parameters.AddWithValue("@E_MAIL", Class_References.data_Email ?? string.Empty);
                                cmd.Parameters.AddWithValue("@CAR_REGIS", Class_References.data_Registration ?? string.Empty);
                                cmd.Parameters.AddWithValue("@PH_CELL", Class_References.data_PHcell ?? string.Empty);
                                cmd.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum ?? string.Empty);
                                cmd.ExecuteNonQuery();
                            }

                            this.SQLConnection_SendDataSW3_DB.Close();

                            if (Class_References.DebugLog)
                            {
                                Class_References.LogCount++;
                                File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB -  SW3 Visitor database updated" + Environment.NewLine);
                            }
                        }
                        else
                        {
                            using (OleDbCommand cmd = new OleDbCommand(query, this.OLEConnection_SendDataSW3_DB))
                            {
                                cmd.Parameters.AddWithValue("@NAME", Class_References.data_Surname ?? string.Empty);
                                cmd.Parameters.AddWithValue("@FIRST_NAMES", Class_References.data_Initials ?? string.Empty);
                                cmd.Parameters.AddWithValue("@E_MAIL", Class_References.data_Email ?? string.Empty);
                                cmd.Parameters.AddWithValue("@CAR_REGIS", Class_References.data_Registration ?? string.Empty);
                                cmd.Parameters.AddWithValue("@PH_CELL", Class_References.data_PHcell ?? string.Empty);
                                cmd.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum ?? string.Empty);
                                cmd.ExecuteNonQuery();
                            }

                            this.OLEConnection_SendDataSW3_DB.Close();

                            if (Class_References.DebugLog)
                            {
                                Class_References.LogCount++;
                                File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " ACCESS DB - SW3 visitor database updated" + Environment.NewLine);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any write error sets the duplicate/database Response and returns before
                        // the link update; this log line is written whether or not DebugLog is on.
                        System.IO.File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " All Error -  cant update database" + Environment.NewLine + ex.Message.ToString() + Environment.NewLine);
                        this.Cursor = Cursors.Arrow;
                        Class_References.Response = "Entry Mode:\nDuplicate ID or Database Error";
                        return;
                    }

                    // With the record written, ExtLink_Trigger runs Start_extLink_Update on this
                    // thread: card update, RAM reload, expiry message, then the timed reader
                    // transaction.
                    this.Cursor = Cursors.Arrow;

                    // Transfer ID to Apollo Extlink
                    this.ExtLink_Trigger();
                }
            }
        }

        /// <summary> /// check if visitor exit in visitor databse /// </summary>
        private void SW3DBcheck_if_ID_exist()
        {
            if (Class_References.DBType == "SQL")
            {
                try
                {
                    string connetionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                    this.SQLConnection_Data_CheckDup = new SqlConnection(connetionString);
                    this.SQLConnection_Data_CheckDup.Open();
                    this.TBL_Data_CheckDup.Clear();

                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Login to check if ID exists in SW3 DB" + Environment.NewLine);
                    }
                }
                catch
                {
                    if (Class_References.DebugLog)
                    {
                        Class_References.LogCount++;
                        File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " SQL DB - Login error when check is ID exists" + Environment.NewLine);
                        Class_References.LogCount = 0;
                    }
                }
            }
            else
            {
                string path = Class_References.SW3_Path_SW3Card_DB;
                this.OLEConnection_Data_CheckDup.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path + ";Persist Security Info=False";
                this.OLEConnection_Data_CheckDup.Open();
                this.TBL_Data_CheckDup.Clear();

                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " ACCESS DB -  Login to check if ID exists in SW3 DB" + Environment.NewLine);
                }
            }

            if (Class_References.DBType == "SQL")
            {
                // Counts records with this ID whose REFERENCE is positive and outside the
                // inclusive visitor range. Example: range 100–110 with the ID on record 12 means
                // it exists; on record 105 it does not, because that record belongs to the visitor
                // range and may be reused.
                this.Adapter_Data_CheckDup_SQL = new SqlDataAdapter("SELECT DISTINCT REFERENCE, ID_NUMBER FROM CARD_DATA WHERE REFERENCE > 0 AND ID_NUMBER = @ID_NUMBER AND (REFERENCE < " + Class_References.CardDB_StartXREF.ToString() + " OR REFERENCE > " + Class_References.CardDB_StopXREF.ToString() + ")", this.SQLConnection_Data_CheckDup);
                this.Adapter_Data_CheckDup_SQL.SelectCommand.Parameters.AddWithValue("@ID_NUMBER", Class_References.data_IDnum ?? string.Empty);
                this.Builder_Data_CheckDup_SQL = new SqlCommandBuilder(this.Adapter_Data_CheckDup_SQL);
                this.Adapter_Data_CheckDup_SQL.Fill(this.TBL_Data_CheckDup);
                this.SQLConnection_Data_CheckDup.Close();
            }
            else
            {
                this.Adapter_Data_CheckDup = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, ID_NUMBER FROM CARD_DATA WHERE ID_NUMBER = ? AND  REFERENCE > 0 AND (REFERENCE < " + Class_References.CardDB_StartXREF.ToString() + " OR REFERENCE > " + Class_References.CardDB_StopXREF.ToString() + ")", this.OLEConnection_Data_CheckDup);
                this.Adapter_Data_CheckDup.SelectCommand.Parameters.AddWithValue("?", Class_References.data_IDnum ?? string.Empty);
                this.Builder_Data_CheckDup = new OleDbCommandBuilder(this.Adapter_Data_CheckDup);
                this.Adapter_Data_CheckDup.Fill(this.TBL_Data_CheckDup);
                this.OLEConnection_Data_CheckDup.Close();
            }

            // Only the row count matters; the table is cleared on both branches so it holds
            // nothing between calls.
            if (this.TBL_Data_CheckDup.Rows.Count > 0)
            {
                Class_References.ID_Exist = true;
                this.TBL_Data_CheckDup.Clear();
            }
            else
            {
                Class_References.ID_Exist = false;
                this.TBL_Data_CheckDup.Clear();
            }
        }

        #endregion

        #region *** SW3Server stuff ***
        /// <summary>
        /// SW3Server - btn start conection
        /// </summary>
        private void Extlink_btnClick()
        {
            // Acts as a toggle on the last status check_ExtLink stored: connected stops the link,
            // otherwise it reconnects; either way ExtLink_btnContent tells the page to refresh.
            if (Class_References.Connection_Status_Ext)
            {
                this.stop_ExtLink();

                MainWindow.ExtLink_btnContent();
            }
            else
            {
                this.ConnectToEx_Link();
                MainWindow.ExtLink_btnContent();
            }
        }

        /// <summary>
        /// SW3Server - Connect to Apollo
        /// </summary>
        private void ConnectToEx_Link()
        {
            // Address and port are copied only when both settings are present; otherwise the
            // interface keeps any earlier values and the icon shows failure. IPAddress.Parse and
            // Convert.ToInt32 are outside the try, so text that does not parse throws to the
            // caller.
            if (!string.IsNullOrEmpty(Class_References.Ext_IP) && !string.IsNullOrEmpty(Class_References.Ext_Port))
            {
                this.external_Link.ListenIP = IPAddress.Parse(Class_References.Ext_IP);
                this.external_Link.ListenPort = Convert.ToInt32(Class_References.Ext_Port);
            }
            else
            {
                this.img_sw3Link.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnCloseSmall.png"));
            }

            try
            {
                // An exception from initializing shows a message and returns before the status
                // check; on success check_ExtLink records the status that Extlink_btnClick reads.
                this.external_Link.InitializeInterface();
                this.check_ExtLink();
            }
            catch
            {
                MessageBox.Show("Error starting interface!");
                return;
            }

            if (this.external_Link.IsConnected)
            {
                this.img_sw3Link.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnSaveSmall.png"));
            }
        }

        /// <summary>
        /// SW3Server - Check Connection
        /// </summary>
        public void check_ExtLink()
        {
            // Sets the icon and Connection_Status_Ext from IsConnected; Extlink_btnClick reads
            // that flag to choose between connecting and disconnecting.
            if (this.external_Link.IsConnected)
            {
                this.img_sw3Link.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnSaveSmall.png"));
                Class_References.Connection_Status_Ext = true;
            }
            else
            {
                this.img_sw3Link.Source = new BitmapImage(new Uri("pack://application:,,,/NorreRia;component/Images/btnCloseSmall.png"));
                Class_References.Connection_Status_Ext = false;
            }
        }

        /// <summary>
        /// SW3Server - Disconnect Apollo
        /// </summary>
        public void stop_ExtLink()
        {
            this.external_Link.FinalizeInterface();
            this.check_ExtLink();
        }

        /// <summary>
        /// Apollo - Update db and ram_cards and trigger event
        /// </summary>
        private void Start_extLink_Update()
        {
            // Order matters: the record is updated, then the RAM reload for that reference is
            // sent, then the expiry message, which starts the timer for the reader transaction.
            // Each step catches its own errors, so a failed step does not stop the next.
            this.Cursor = Cursors.Wait;
            this.UpdateExtLink_CardDB();
            this.UpdateExtLink_RAM();
            this.UpdateExtLink_Expire();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Updates Apollo v2: update database record
        /// </summary>
        public void UpdateExtLink_CardDB()
        {
            try
            {
                // Single quotes are doubled so names stay inside the quoted SQL literals carried
                // in the message: a'b becomes a''b. A null name adds nothing to the text.
                string ectname = Class_References.data_Surname?.Replace("'", "''");
                string ectname2 = Class_References.data_Initials?.Replace("'", "''");
                int ectarea = Class_References.CardDB_AreaGRP;
                // The record at SW3_CardDB_Used_Ref gets the names, the configured area group and
                // STATUS 1, so it no longer counts as free in VisData_to_SW3's STATUS 0 search.
                string CommandDB = "T2100[1|DBT_CD|UPDATE CARD_DATA SET NAME = '" + ectname + "', FIRST_NAMES = '" + ectname2 + "', AREA_GRP = '" + ectarea.ToString() + "', STATUS = 1 WHERE REFERENCE=" + Class_References.SW3_CardDB_Used_Ref.ToString() + "]";
                this.external_Link.TransmitMessage(CommandDB);
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Ext_Link - Record Update CARD_DATA" + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Ext_Link - Record Update Error CARD_DATA" + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// updates Apollo Ram Card 
        /// </summary>
        public void UpdateExtLink_RAM()
        {
            try
            {
                // Asks the link to reload the same card reference; it is sent after the record
                // update for that reference.
                string CommandDB = "T2100[reload RAM|DBT_CD|UPDATE_CARD_CD " + Class_References.SW3_CardDB_Used_Ref.ToString() + "|0]";
                this.external_Link.TransmitMessage(CommandDB);
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Ext_Link - Ram Update CARD_DATA" + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Ext_Link - CARD_DATA Ram Update Error" + Environment.NewLine);
                }
            }
        }

        /// <summary>
        /// Apollo - update and trigger only if its a new card
        /// </summary>
        public void TriggerLatch()
        {
            try
            {
                // list_ReaderOutput holds (reference, reader xref, reader name, output xref,
                // output name, event trigger) from READER_TRIGGERS. Each row whose reader xref
                // equals the triggered reader sends a switch message for its output xref; e.g.
                // reader xref "3", output xref "7" and reader 3 give T3000[T3 N7 S50 X0 V1].
                foreach (var data in Class_References.list_ReaderOutput)
                {
                    // A reader xref that is not a number throws, and the catch ends the loop, so
                    // later rows are skipped.
                    if (Class_References.Triggered_ReaderRef == Convert.ToInt32(data.Item2))
                    {
                        string CommandOn = "T3000[T3 N" + data.Item4.ToString() + " S50 X0 V1]";
                        this.external_Link.TransmitMessage(CommandOn);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Apollo - update and trigger expiry
        /// </summary>
        private void UpdateExtLink_Expire()
        {
            string Response = string.Empty;

            try
            {
                // Addresses node 0 with the card reference after X; a non-empty reply from the
                // link is shown in a message box.
                string Command = "T3000[T4 N0 S38 X" + Class_References.SW3_CardDB_Used_Ref.ToString() + " V0]";
                Response = this.external_Link.TransmitMessage(Command);
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Ext_Link - Expiry Update CARD_DATA" + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                if (Class_References.DebugLog)
                {
                    Class_References.LogCount++;
                    File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " Ext_Link - Error Update CARD_DATA Expiry" + Environment.NewLine);
                }
            }

            if (!string.IsNullOrEmpty(Response))
            {
                MessageBox.Show(string.Format("Response: {0}", Response));
            }

            // The timer starts even when the send failed, so the reader transaction is still
            // attempted 300 ms later.
            this.CardUpdateTimer.Start();
        }

        /// <summary>
        /// Timer event to update Apollo
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CardUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot; AutoReset defaults to true, so without this
            // the transaction would repeat every interval. This handler runs on a thread-pool
            // thread, not the dispatcher.
            this.CardUpdateTimer.Stop();
            this.ExtLink_Event();
        }

        /// <summary>
        /// Apollo - Trigger Reader event
        /// </summary>
        private void ExtLink_Event()
        {
            System.Console.WriteLine("Send reader transaction");
            if (Class_References.DebugLog)
            {
                Class_References.LogCount++;
                File.AppendAllText(this.ApplicationDir + "\\log.txt", Class_References.LogCount.ToString() + " END - Send trigger if it was configured" + Environment.NewLine);
                // LogCount resets to 0 at this last step of an entry scan, so each scan's debug
                // entries are numbered from 1.
                Class_References.LogCount = 0;
            }

            string Response = string.Empty;

            try
            {
                // Same transaction format as the verified-exit path: the reader chosen in
                // Convert_Activity after N and the record chosen in VisData_to_SW3 after X;
                // configured outputs are then switched through TriggerLatch.
                string Commandl = "T3000[T1 N" + Class_References.Triggered_ReaderRef.ToString() + " S22 X" + Class_References.SW3_CardDB_Used_Ref.ToString() + " V0]";
                Response = this.external_Link.TransmitMessage(Commandl);

                //EXIT MODE - trigger push button or output 1 node 1.
                //count the records and check they are all n 0
                if (Class_References.list_ReaderOutput.Count > 0)
                {
                    this.TriggerLatch();
                }
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(Response))
            {
                MessageBox.Show(string.Format("Response: {0}", Response));
            }
        }

        /// <summary>
        /// Apollo - Trigger Reader event if id not found
        /// </summary>
        private void ExtLink_NotFound()
        {
            try
            {
                // No card record is known, so X carries 0 and only the reader from the scan is
                // addressed.
                string Commandl = "T3000[T1 N" + Class_References.Triggered_ReaderRef.ToString() + " S35 X0 V0]";
                this.external_Link.TransmitMessage(Commandl);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Apollo - Trigger Reader event if record disabled
        /// </summary>
        private void ExtLink_Disabled()
        {
            try
            {
                // Addresses the matched record's reference; Response is set only if the send does
                // not throw.
                string Commandl = "T3000[T1 N" + Class_References.Triggered_ReaderRef.ToString() + " S24 X" + Class_References.SW3_CardDB_Used_Ref.ToString() + " V0]";
                this.external_Link.TransmitMessage(Commandl);

                Class_References.Response = "Exit Mode:\nAccess Granted Transaction";
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region *************** Pages *************

        /// <summary>
        /// Button open event page
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void btn_Event_Click(object sender, RoutedEventArgs e)
        {
            // Each navigation creates a fresh page, so page state is not kept between visits.
            this.PageFrame.Content = new Page_Devices();
        }

        /// <summary>
        /// Button open activity page
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btn_Activity_Click(object sender, RoutedEventArgs e)
        {
            this.PageFrame.Content = new Page_Activity();
        }

        /// <summary> Button extlink page /// </summary>
        private void btn_Connections_Click(object sender, RoutedEventArgs e)
        {
            this.PageFrame.Content = new Page_Connections();
        }

        /// <summary>
        /// Back Page - Sub page trigger
        /// </summary>
        private void BackPage()
        {
            // Each sub-page returns to the device page, whichever page opened it.
            this.PageFrame.Content = new Page_Devices();
        }

        /// <summary>
        /// Open Register Page
        /// </summary>
        private void OpenRegisterPage()
        {
            this.PageFrame.Content = new Page_Register();
        }

        /// <summary>
        /// Open Edit Page
        /// </summary>
        private void OpenEditPage()
        {
            this.PageFrame.Content = new Page_Edit();
        }

        /// <summary>
        /// Open Add Device Page
        /// </summary>
        private void OpenAddDevicePage()
        {
            this.PageFrame.Content = new Page_AddDevice();
        }

        /// <summary>
        /// Open Setup Button Page
        /// </summary>
        private void OpenButtonSetupPage()
        {
            this.PageFrame.Content = new Page_Triggers();
        }

        #endregion

        #region ***Label Events ***

        // SW3 Connect
        private void lbl_SW3_Connect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // These labels act as buttons: bold while pressed, normal again on release, with any
            // action done on release.
            this.lbl_SW3_Connect.FontWeight = FontWeights.Bold;
        }

        private void lbl_SW3_Connect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.lbl_SW3_Connect.FontWeight = FontWeights.Normal;
            // Rechecks and shows the link status only; it does not reconnect.
            this.check_ExtLink();
        }

        // WiFi CConnect
        private void lbl_WiFi_Connect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lbl_WiFi_Connect.FontWeight = FontWeights.Bold;
        }

        private void lbl_WiFi_Connect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.lbl_WiFi_Connect.FontWeight = FontWeights.Normal;
        }

        // DB Conenction
        private void lbl_DB_Type_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lbl_DB_Type.FontWeight = FontWeights.Bold;
        }

        private void lbl_DB_Type_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.lbl_DB_Type.FontWeight = FontWeights.Normal;
        }

        // Hide Program
        private void lbl_Hide_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lbl_Hide.FontWeight = FontWeights.Bold;
        }

        private void lbl_Hide_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.lbl_Hide.FontWeight = FontWeights.Normal;
            // Hides without closing; the tray icon brings the window back.
            this.Visibility = Visibility.Hidden;
        }

        #endregion

        #region ***load registration list***

        /// <summary>
        /// Load Registration/Scanner list - From database
        /// </summary>
        private void Load_DeviceRegistration_List()
        {
            this.Cursor = Cursors.Wait;

            try
            {
                // Get current directory
                string dir = Directory.GetCurrentDirectory();
                // Devices.mdb is resolved against the process working directory, so the program
                // must start with its own folder as working directory for this and the other
                // Devices.mdb loads.
                string scandb = dir + "\\Devices.mdb";

                // create connection to effected databases
                this.OLEConnection_Device.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";
                this.OLEConnection_Device.Open();
                this.TBL_Device.Clear();

                this.Adapter_Device = new OleDbDataAdapter("SELECT DISTINCT DEVICE_REGNO, ENTRY_READERREF, EXIT_READERREF, DEVICE_VERIFY, VERIFY_REGIS FROM SCANNERS", this.OLEConnection_Device);
                this.Builder_Device = new OleDbCommandBuilder(this.Adapter_Device);
                this.Adapter_Device.Fill(this.TBL_Device);

                // adapt the data in the database to System.Tuple
                Class_References.list_All_items.Clear();
                foreach (DataRow xRow in this.TBL_Device.Rows)
                {
                    // The list was cleared first so each reload replaces it. Each row becomes
                    // (DEVICE_REGNO text, entry reader, exit reader, verify, check registration);
                    // a null numeric or boolean column makes Convert throw into the catch, leaving
                    // only the rows added so far.
                    Class_References.list_All_items.Add(new Tuple<string, int, int, bool, bool>(xRow[0].ToString(), Convert.ToInt32(xRow[1]), Convert.ToInt32(xRow[2]), Convert.ToBoolean(xRow[3]), Convert.ToBoolean(xRow[4])));
                }

                this.OLEConnection_Device.Close();

                this.Cursor = Cursors.Arrow;
            }
            catch
            {
                // The failure is reported but not rethrown, so start-up continues with a partial
                // or empty device list, and scans from missing devices are reported as
                // unregistered.
                MessageBox.Show("System can not load database", "Database Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Load Reader outputs
        /// </summary>
        private void Load_ReaderOutput_List()
        {
            this.Cursor = Cursors.Wait;

            // Get current directory
            string dir = Directory.GetCurrentDirectory();
            string scandb = dir + "\\Devices.mdb";

            // create connection to effected databases
            this.OLEConnection_ReadeOutputList.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";
            this.OLEConnection_ReadeOutputList.Open();
            this.TBL_ReadeOutputList.Clear();

            // No try block: unlike the device list, a failure here propagates to the constructor.
            this.Adapter_ReadeOutputList = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, READER_XREF, READER_NAME, OUTPUT_XREF, OUTPUT_NAME, EVENT_TRIGGER FROM READER_TRIGGERS", this.OLEConnection_ReadeOutputList);
            this.Builder_ReadeOutputList = new OleDbCommandBuilder(this.Adapter_ReadeOutputList);
            this.Adapter_ReadeOutputList.Fill(this.TBL_ReadeOutputList);

            // adapt the data in the database to System.Tuple
            Class_References.list_ReaderOutput.Clear();
            foreach (DataRow xRow in this.TBL_ReadeOutputList.Rows)
            {
                // REFERENCE is converted with ToInt16, so it must fit in a short; the other
                // columns stay as text, and TriggerLatch converts READER_XREF when it compares.
                Class_References.list_ReaderOutput.Add(new Tuple<int,string, string, string, string, string >(Convert.ToInt16(xRow[0]), xRow[1].ToString(), xRow[2].ToString(), xRow[3].ToString(), xRow[4].ToString(), xRow[5].ToString()));
            }

            this.OLEConnection_ReadeOutputList.Close();
            this.Cursor = Cursors.Arrow;

            System.Console.WriteLine("Reader triggers list - " + Class_References.list_ReaderOutput.Count.ToString());
        }

        /// <summary>
        /// Disables all verify entries in table
        /// </summary>
        private void Disable_Device_Verify()
        {
            this.Cursor = Cursors.Wait;

            try
            {
                // Get current directory
                string dir = Directory.GetCurrentDirectory();
                string scandb = dir + "\\Devices.mdb";

                // create connection to effected databases
                this.OLEConnection_Device.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";
                this.OLEConnection_Device.Open();
                this.TBL_Device.Clear();

                // REFERENCE is selected so the command builder can generate the UPDATE for the two
                // flag columns.
                this.Adapter_Device = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, DEVICE_VERIFY, VERIFY_REGIS FROM SCANNERS", this.OLEConnection_Device);
                this.Builder_Device = new OleDbCommandBuilder(this.Adapter_Device);
                this.Adapter_Device.Fill(this.TBL_Device);

                foreach (DataRow xRow in this.TBL_Device.Rows)
                {
                    // Every device row loses both flags; afterwards exits from all devices go
                    // through Check_Visitor like entries, and no registration check is made.
                    xRow["DEVICE_VERIFY"] = "false";
                    xRow["VERIFY_REGIS"] = "false";
                }

                this.Adapter_Device.Update(this.TBL_Device);
                this.OLEConnection_Device.Close();
                // Reloads list_All_items so later scans see the cleared flags, then raises
                // PageEdit_UpdatDevices_Trigger.
                this.Load_DeviceRegistration_List();

                this.Cursor = Cursors.Arrow;

                MainWindow.PageEdit_UpdatDevices_Trigger();
            }
            catch
            {
                MessageBox.Show("System can not disable Verify", "Database Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Load SW3 Information
        /// </summary>
        private void Load_SW3_Info()
        {
            this.Cursor = Cursors.Wait;

            // Get current directory
            string dir = Directory.GetCurrentDirectory();
            string scandb = dir + "\\Devices.mdb";

            // create connection to effected databases
            this.OLEConnection_SW3_Info.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";
            this.OLEConnection_SW3_Info.Open();
            this.TBL_SW3_Info.Clear();

            this.Adapter_SW3_Info = new OleDbDataAdapter("SELECT * FROM SW3", this.OLEConnection_SW3_Info);
            this.Builder_SW3_Info = new OleDbCommandBuilder(this.Adapter_SW3_Info);
            this.Adapter_SW3_Info.Fill(this.TBL_SW3_Info);

            // SELECT * is read by position from the first row: column 1 start reference, 2 stop
            // reference, 3 area group, 4 block-list flag, 5 Device_PW; column 0 is not used.
            // Reordering the table's columns changes these values, and an empty table throws from
            // the constructor.
            Class_References.CardDB_StartXREF = Convert.ToInt32(this.TBL_SW3_Info.Rows[0][1]);
            Class_References.CardDB_StopXREF = Convert.ToInt32(this.TBL_SW3_Info.Rows[0][2]);
            Class_References.CardDB_AreaGRP = Convert.ToInt32(this.TBL_SW3_Info.Rows[0][3]);
            Class_References.CardDB_BlockList = Convert.ToInt32(this.TBL_SW3_Info.Rows[0][4]);
            Class_References.Device_PW = Convert.ToString(this.TBL_SW3_Info.Rows[0][5]);

            this.Cursor = Cursors.Arrow;
            this.OLEConnection_SW3_Info.Close();
        }

        /// <summary>
        /// Load Triggers
        /// </summary>
        private void Load_Triggers()
        {
            this.Cursor = Cursors.Wait;

            string dir = Directory.GetCurrentDirectory();
            string scandb = dir + "\\Devices.mdb";

            this.OLEConnection_Trigger.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";
            this.OLEConnection_Trigger.Open();
            this.TBL_Trigger.Clear();
            // Only the REFERENCE 1 row is read and it must exist, because Rows[0] throws
            // otherwise; its three fields are the bodies ButtonTriggers wraps in T3000[...].
            this.Adapter_Trigger = new OleDbDataAdapter("SELECT * FROM BUTTON_TRIGGERS WHERE REFERENCE = 1", this.OLEConnection_Trigger);
            this.Builder_Trigger = new OleDbCommandBuilder(this.Adapter_Trigger);
            this.Adapter_Trigger.Fill(this.TBL_Trigger);

            Class_References.Trigger1 = this.TBL_Trigger.Rows[0]["TRIGGER1"].ToString();
            Class_References.Trigger2 = this.TBL_Trigger.Rows[0]["TRIGGER2"].ToString();
            Class_References.Trigger3 = this.TBL_Trigger.Rows[0]["TRIGGER3"].ToString();

            this.OLEConnection_Trigger.Close();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Load Trigger Names
        /// </summary>
        private void Load_TrigNames()
        {
            this.Cursor = Cursors.Wait;

            string dir = Directory.GetCurrentDirectory();
            string scandb = dir + "\\Devices.mdb";

            this.OLEConnection_Trigger.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + scandb + ";Persist Security Info=False";
            this.OLEConnection_Trigger.Open();
            this.TBL_TrigName.Clear();
            this.Adapter_Trigger = new OleDbDataAdapter("SELECT * FROM BUTTON_TRIGGERS WHERE REFERENCE = 2", this.OLEConnection_Trigger);
            this.Builder_Trigger = new OleDbCommandBuilder(this.Adapter_Trigger);
            this.Adapter_Trigger.Fill(this.TBL_TrigName);

            // A missing REFERENCE 2 row is created with three default names, so a first start
            // needs no manual setup; the insert runs on the still-open trigger connection.
            if (this.TBL_TrigName.Rows.Count == 0)
            {
                string sql = "INSERT INTO BUTTON_TRIGGERS ([REFERENCE],[TRIGGER1],[TRIGGER2],[TRIGGER3]) VALUES(2,'Trig Name1','Trig Name2','Trig Name3')";

                using (OleDbCommand cmd = new OleDbCommand(sql, this.OLEConnection_Trigger))
                {
                    cmd.ExecuteNonQuery();
                }

                Class_References.TrigName1 = "Trig Name1"; 
                Class_References.TrigName2 = "Trig Name2";
                Class_References.TrigName3 = "Trig Name3";
            }
            else
            {
                Class_References.TrigName1 = this.TBL_TrigName.Rows[0]["TRIGGER1"].ToString();
                Class_References.TrigName2 = this.TBL_TrigName.Rows[0]["TRIGGER2"].ToString();
                Class_References.TrigName3 = this.TBL_TrigName.Rows[0]["TRIGGER3"].ToString();
            }

            this.OLEConnection_Trigger.Close();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// test event
        /// </summary>
        public void testEvent()
        {
            try
            {
                // Sends a fixed transaction to node 1 with the last used card reference, then a
                // fixed output switch, without any scan.
                string Commandl = "T3000[T1 N1 S22 X" + Class_References.SW3_CardDB_Used_Ref.ToString() + " V0]";
                string CommandOn = "T3000[T3 N1 S50 X0 V1]";

                this.external_Link.TransmitMessage(Commandl);
                this.external_Link.TransmitMessage(CommandOn);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        private void btn_Connect_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in Class_References.list_All_items)
            {
                // Shows each registered device's stored serial with its verify and
                // registration-check flags, one message box per device.
                System.Windows.MessageBox.Show(item.Item1.ToString() + " - " + item.Item4.ToString() + " - " + item.Item5.ToString() );
            }
        }

        private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)
        {
            this.CloseServer = true;
            this.Close();
        }

        private void MenuItem_AI_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("CALLAREL_IDScan Server\nVersion: " + this.AssemblyVersion, "About", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #region ***ToggleTriggers***
        /// <summary>
        /// BUTTON TRIGGERS - Check if buttons were pressed
        /// </summary>
        private void ButtonTriggers()
        {
            // A button record is '|'-separated and only the first field is used: "BT2|..." sends
            // T3000[ plus Trigger2 plus ]. An empty stored trigger sends nothing, but the balloon
            // still shows.
            string[] BTtrigger = Class_References.Inputdata.Split('|');

            if (BTtrigger[0] == "BT1")
            {
                if (!string.IsNullOrEmpty(Class_References.Trigger1))
                {
                    string Commandl = "T3000[" + Class_References.Trigger1 + "]";
                    this.external_Link.TransmitMessage(Commandl);
                }

                if (Class_References.Notify_Display)
                {
                    this.ni.BalloonTipText = "Device Trigger Received\nFrom\n" + Class_References.Which_TrigBTN;
                    this.ni.ShowBalloonTip(1000);
                }
            }
            else if (BTtrigger[0] == "BT2")
            {
                if (!string.IsNullOrEmpty(Class_References.Trigger2))
                {
                    string Commandl = "T3000[" + Class_References.Trigger2 + "]";
                    this.external_Link.TransmitMessage(Commandl);
                }

                if (Class_References.Notify_Display)
                {
                    this.ni.BalloonTipText = "Device Trigger Received\nFrom\n" + Class_References.Which_TrigBTN;
                    this.ni.ShowBalloonTip(1000);
                }
            }
            else if (BTtrigger[0] == "BT3")
            {
                if (!string.IsNullOrEmpty(Class_References.Trigger3))
                {
                    string Commandl = "T3000[" + Class_References.Trigger3 + "]";
                    this.external_Link.TransmitMessage(Commandl);
                }

                if (Class_References.Notify_Display)
                {
                    this.ni.BalloonTipText = "Device Trigger Received\nFrom\n" + Class_References.Which_TrigBTN;
                    this.ni.ShowBalloonTip(1000);
                }
            }

            // Trigger_BTActivity is raised for every record, including first fields other than BT1
            // to BT3 that send nothing; only this event goes through the dispatcher, while the
            // sends run on the caller's thread.
            this.Dispatcher.Invoke(delegate ()
            {
                MainWindow.Trigger_BTActivity();
            }, DispatcherPriority.Background);
        }
        #endregion

        #region ***Menu Stuff***
        /// <summary>
        /// Menu - Help
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void MenuItem_Help_Click(object sender, RoutedEventArgs e)
        {
            Window_Help aw = new Window_Help();
            aw.Show();
        }

        private void MenuItem_Update_Click(object sender, RoutedEventArgs e)
        {
            this.PageFrame.Content = new Page_Activity();
            // Switches to the activity page before checking for a newer version.
            this.Check_Version();
        }

        /// <summary>
        /// Check_Version Retreives and checks for new version
        /// </summary>
        private void Check_Version()
        {
            try
            {
                // Fetches the published version text and compares it as a Version, not as text.
                HttpWebRequest wdRequest = (HttpWebRequest)WebRequest.Create("https://downloads.example/Downloads/CALLAREL_IDScan/version.txt");
                wdRequest.UserAgent = "Hej";

                string[] version;
                WebResponse webresponse = wdRequest.GetResponse();
                Stream stream = webresponse.GetResponseStream();

                using (StreamReader streadmReader = new StreamReader(stream))
                {
                    var text = streadmReader.ReadToEnd();
                    // The fetched text must have at least four '.'-separated parts; fewer throw
                    // into the empty catch, and then no dialog appears.
                    version = text.Split('.');
                }

                string server = string.Join(".", version[0], version[1], version[2], version[3]);
                Version serverv = new Version(server);

                string[] local = this.AssemblyVersion.Split('.');
                string useing = string.Join(".", local[0], local[1], local[2], local[3]);
                Version userv = new Version(useing);

                if (serverv > userv)
                {
                    MyDialog md = new MyDialog();
                    md.Show();
                }
                else
                {           
                    Class_References.update_OK = true;
                    MyDialog md = new MyDialog();
                    md.Show();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Download new version
        /// </summary>
        private void Download_Version()
        {
            this.Cursor = Cursors.Wait;
            // Downloads the package, the update program and a version note into the base
            // directory, where Remove_OldUpdates deletes them on the next start.
            string dir = AppDomain.CurrentDomain.BaseDirectory;

            try
            {
                WebClient web2 = new WebClient();
                web2.DownloadFile("https://downloads.example/Downloads/CALLAREL_IDScan/NorreRia.zip", dir + "\\NorreRia.zip");

                WebClient web4 = new WebClient();
                web4.DownloadFile("https://downloads.example/Downloads/Update/Update_Program.exe", dir + "\\Update_Program.exe");

                //Version Note
                WebClient web5 = new WebClient();
                web5.DownloadFile("https://downloads.example/Downloads/CALLAREL_IDScan/info.txt", dir + "\\info.txt");
            }
            catch (Exception ex)
            {
                // Any failed download stops the update and keeps the server running; files already
                // saved stay until the next start.
                this.Cursor = Cursors.Arrow;
                MessageBox.Show("Update download failed" + Environment.NewLine + ex.Message, "Update Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Start Update Program
            if (File.Exists(dir + "\\Update_Program.exe"))
            {
                System.Console.WriteLine("start updateprog");
                // The update program is started before this process exits; CloseServer then makes
                // Close end the process instead of hiding the window.
                Process.Start(dir + "\\Update_Program.exe");
            }

            this.Cursor = Cursors.Arrow;
            this.CloseServer = true;
            this.Close();
        }

        private void Remove_OldUpdates()
        {
            // Runs at each start to delete files from an earlier update; each file is deleted only
            // if present.
            string dir = AppDomain.CurrentDomain.BaseDirectory;

            //remove update program
            if (File.Exists(dir + "\\Update_Program.exe"))
            {
                File.Delete(dir + "\\Update_Program.exe");
            }

            //remove zip files
            if (File.Exists(dir + "\\NorreRia.zip"))
            {
                File.Delete(dir + "\\NorreRia.zip");
            }

            //remove 001 files
            if (File.Exists(dir + "\\NorreRia.001"))
            {
                File.Delete(dir + "\\NorreRia.001");
            }

            //remove version note
            if (File.Exists(dir + "\\info.txt"))
            {
                File.Delete(dir + "\\info.txt");
            }

            //remove help
            if (File.Exists(dir + "\\CALLAREL_IDScan.help.001"))
            {
                File.Delete(dir + "\\CALLAREL_IDScan.help.001");
            }
        }
        #endregion 

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            System.Console.WriteLine("maak nou toe");
        }

        private void MenuItem_Debug_Click(object sender, RoutedEventArgs e)
        {
            // Follows the menu item's checked state: checked turns debug logging to log.txt on,
            // unchecked turns it off, and the header shows the new state.
            if (this.mnu_Debug.IsChecked)
            {
                Class_References.DebugLog = true;
                this.mnu_Debug.Header = "Debug Log On";
            }
            else
            {
                Class_References.DebugLog = false;
                this.mnu_Debug.Header = "Debug Log Off";
            }
        }
    }
}
