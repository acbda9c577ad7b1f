/*
 * Lets the user pick between a Microsoft Access and a SQL Server back end. The choice and its path
 * or instance name are kept under a per-user registry key and in the shared static
 * Class_References fields. The constructor seeds registry defaults on first run, Page_Loaded fills
 * the controls from the stored values and writes them back through Install_REGinfo, and the two
 * check-box handlers keep the boxes opposite while swapping what the text box holds. On OK, Access
 * moves straight on, while SQL first runs SQLCheck, which raises the Page1 event only after a test
 * query against the entered instance succeeds.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
namespace DalbeNo
{
    public partial class Page0 : Page
    {
        private SqlConnection SQLConnection_SQL = new SqlConnection();
        private SqlDataAdapter Adapter_SQL = new SqlDataAdapter();
        private bool Ref30_Exists;
        private bool Make_Exists;

        /// <summary>
        /// DisplayAccess is shown when Access is selected and DisplaySQL when SQL is; txtToDisplay
        /// holds whichever of the two Page_Loaded chose.
        /// </summary>
        string DisplayAccess = "Select database type used for Softwin3\nDefault database selection for Softwin3 is Microsoft Access databases";
        string DisplaySQL = "Enter SQL Instance Name to configure Softwin3. Default password will be used.";
        string txtToDisplay;


        /// <summary>
        /// These events are static, so the host subscribes on the class rather than on a page
        /// instance; raising them is how this page asks for navigation or for the window to close.
        /// </summary>
        public static event EventHandler Evn_Trigger_Page1;
        public static event EventHandler Evn_Trigger_Page2;
        public static event EventHandler Evn_Trigger_Close;
        public static event EventHandler Evn_Create_Shortcut;

        /// <summary>
        /// CreateSubKey creates the key if it is missing and returns it writable, and because field
        /// initializers run in textual order, the key exists by the time Reg_Get below opens it.
        /// </summary>
        Microsoft.Win32.RegistryKey Reg_Save = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\SC_Modules\SC_VisScanReg");
        /// <summary>
        /// OpenSubKey without a writable flag gives a read-only handle, so every write in this page
        /// goes through Reg_Save or a fresh CreateSubKey.
        /// </summary>
        Microsoft.Win32.RegistryKey Reg_Get = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\SC_Modules\SC_VisScanReg");

        public Page0()
        {
            InitializeComponent();

            // Resets the shared flag on every construction of the page.
            Class_References.SQL_ConnectOK = false;

            // A missing DBType value marks a first run, so the Access defaults are written and
            // adopted; otherwise the stored type string ("Access" or "SQL") is loaded into the
            // shared state.
            if (Reg_Get.GetValue("DBType") == null)
            {
                Reg_Save.SetValue("DBType", "Access");
                Reg_Save.SetValue("InstancePath", @"C:\Softwin3");

                Class_References.DB_Type = "Access";
            }

            else
            {
                Class_References.DB_Type = Convert.ToString(Reg_Get.GetValue("DBType"));

            }

        }


        /// <summary>
        /// Mirrors the stored DB_Type into the check boxes, tooltip and text box, then writes the
        /// shown values back to the registry.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {


            if (Class_References.DB_Type == "SQL")
            {
                chk_SQL.IsChecked = true;

                txtToDisplay = DisplaySQL;

                txt_TypeInfo.Visibility = Visibility.Visible;

                btn_Ok.ToolTip = "Enter SQL instance name for Softwin3 databases, default SQL password will be used";

                // check registry for instance name
                // if present display, otherwise blank

                if (Reg_Get.GetValue("SQLInstanceName") == null)
                {
                    // With no saved instance name the SQL box starts empty, which btn_Ok_Click
                    // later rejects until the user types one.
                    txt_TypeInfo.Text = "";
                }
                else
                {
                     txt_TypeInfo.Text = Reg_Get.GetValue("SQLInstanceName").ToString(); ;
                }

            }

            else
            {
                chk_ACCESS.IsChecked = true;

                txtToDisplay = DisplayAccess;

                txt_TypeInfo.Visibility = Visibility.Hidden;

                btn_Ok.ToolTip = "Softwin3 Microsoft Access databases will be configured for IDScan.";

                // Unlike the SQL branch, a missing Access path falls back to C:\Softwin3 rather
                // than an empty string.
                if (Reg_Get.GetValue("Softwin3Path") == null)
                {
                    txt_TypeInfo.Text = @"C:\Softwin3";
                }
                else
                {
                    txt_TypeInfo.Text = Reg_Get.GetValue("Softwin3Path").ToString(); ;
                }

            }


            txt_DisplayInfo.Text = txtToDisplay;
            // Runs after txt_TypeInfo is filled, because Install_REGinfo copies that text into the
            // registry.
            Install_REGinfo();

        }


        /// <summary>
        /// Writes the current text box value under the keys that match DB_Type, plus DBType and
        /// HideConfig, then closes its own key handle without touching the Reg_Save and Reg_Get
        /// fields.
        /// </summary>
        private void Install_REGinfo()
        {

            Microsoft.Win32.RegistryKey RegSave = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\SC_Modules\SC_VisScanReg");

            if (Class_References.DB_Type == "SQL")
            {
                RegSave.SetValue("SQLInstanceName", txt_TypeInfo.Text);
                // For SQL the instance name serves as both SQLInstanceName and InstancePath; for
                // Access the folder goes to both InstancePath and Softwin3Path.
                RegSave.SetValue("InstancePath", txt_TypeInfo.Text);
            }

            else
            {
                RegSave.SetValue("InstancePath", txt_TypeInfo.Text);
                RegSave.SetValue("Softwin3Path", txt_TypeInfo.Text);
            }

            RegSave.SetValue("DBType", Class_References.DB_Type);
            RegSave.SetValue("HideConfig", "false");
            RegSave.Close();

        }


        /// <summary>
        /// Checking SQL switches everything to SQL; unchecking it falls back to Access and
        /// re-checks the Access box, so one of the two always ends up checked.
        /// </summary>
        private void chk_SQL_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; .Value assumes the box is not in the indeterminate
            // state.
            if (chk_SQL.IsChecked.Value)
            {
                Reg_Save.SetValue("DBType", "SQL");
                Class_References.DB_Type = "SQL";

                chk_ACCESS.IsChecked = false;

                txt_TypeInfo.Visibility = Visibility.Visible;

                btn_Ok.ToolTip = "Enter SQL instance name for Softwin3 databases, default SQL password will be used";

                if (Reg_Get.GetValue("SQLInstanceName") == null)
                {
                    txt_TypeInfo.Text = "";
                }
                else
                {
                    txt_TypeInfo.Text = Reg_Get.GetValue("SQLInstanceName").ToString();
                }

                txt_DisplayInfo.Text = DisplaySQL;

            }
            else
            {
                // The registry and the shared DB_Type are updated at once, before OK is pressed,
                // so the choice persists even if the user leaves the page.
                Reg_Save.SetValue("DBType", "Access");
                Class_References.DB_Type = "Access";

                chk_ACCESS.IsChecked = true;

                if (Reg_Get.GetValue("Softwin3Path") == null)
                {
                    txt_TypeInfo.Text = "";
                }
                else
                {
                    txt_TypeInfo.Text = Reg_Get.GetValue("Softwin3Path").ToString(); ;
                }

                txt_DisplayInfo.Text = DisplayAccess;

            }

        }


        /// <summary>
        /// Mirror image of chk_SQL_Click: checking Access selects Access, and unchecking it selects
        /// SQL and re-checks the SQL box.
        /// </summary>
        private void chk_ACCESS_Click(object sender, RoutedEventArgs e)
        {
            if (chk_ACCESS.IsChecked.Value)
            {

                Reg_Save.SetValue("DBType", "Access");
                Class_References.DB_Type = "Access";

                chk_SQL.IsChecked = false;

                txt_TypeInfo.Visibility = Visibility.Hidden;

                btn_Ok.ToolTip = "Softwin3 Microsoft Access databases will be configured for IDScan.";

                if (Reg_Get.GetValue("Softwin3Path") == null)
                {
                    txt_TypeInfo.Text = "";
                }
                else
                {
                    txt_TypeInfo.Text = Reg_Get.GetValue("Softwin3Path").ToString(); ;
                }

                txt_DisplayInfo.Text = DisplayAccess;

            }

            else
            {

                // Unchecking Access is treated as choosing SQL, and the SQL instance name is
                // reloaded into the text box.
                Reg_Save.SetValue("DBType", "SQL");
                Class_References.DB_Type = "SQL";

                chk_SQL.IsChecked = true;

                txt_TypeInfo.Visibility = Visibility.Visible;

                if (Reg_Get.GetValue("SQLInstanceName") == null)
                {
                    txt_TypeInfo.Text = "";
                }
                else
                {
                    txt_TypeInfo.Text = Reg_Get.GetValue("SQLInstanceName").ToString();
                }

                txt_DisplayInfo.Text = DisplaySQL;

            }

        }

     
        /// <summary>
        /// Empty text stops here with a message; otherwise SQL goes through SQLCheck and Access
        /// saves the path and moves on.
        /// </summary>
        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Guards both paths, so an empty instance name or path never reaches the registry or
            // the connection string.
            if (string.IsNullOrEmpty(txt_TypeInfo.Text))
            {
                MessageBox.Show("Complete required information to continue", "Install Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            
            else
            {
                if (Class_References.DB_Type == "SQL")
                {

                    SQLCheck();

                }
                else
                {
                    // Only InstancePath is saved on this path; the Access folder itself is not
                    // tested for existence.
                    Reg_Save.SetValue("InstancePath", txt_TypeInfo.Text);

                    Evn_Trigger_Page1.Invoke();
                }
            }

        }


        /// <summary>
        /// Tests the entered SQL instance by running one query against DB_SOLNOVAN_DATA, and saves
        /// the instance name and moves to Page1 only if that query returns 1.
        /// </summary>
        private void SQLCheck()
        {
            Console.WriteLine(Class_References.SQL_InstanceName);

            int SQLref = 0;

            // The text box supplies the Server part, while login name and password come from
            // Class_References; the 10-second Connect Timeout limits how long the UI waits on an
            // unreachable instance.
            string SQLConnectionString = "Server=" + txt_TypeInfo.Text + ";Database=DB_SOLNOVAN_DATA" +
            ";Uid=" + Class_References.SQL_LoginName +
            ";Pwd=" + Class_References.SQL_Password +
            ";Connect Timeout=10;User Instance=false;";

            // The query yields 1 only when EXTSYS_TYPE holds a row with REFERENCE 1.
            string SQLCmd = "SELECT REFERENCE FROM [EXTSYS_TYPE] WHERE REFERENCE = 1";

            try
            {
                using (SqlConnection SQLconnection = new SqlConnection(SQLConnectionString))
                {
                    SQLconnection.Open();

                    SqlCommand SQLcommand = new SqlCommand(SQLCmd, SQLconnection);

                    // ExecuteScalar returns the first column of the first row, or null when no row
                    // matches; casting null, or a non-int value, to int throws, and the empty
                    // catch then leaves SQLref at 0.
                    SQLref = (int)SQLcommand.ExecuteScalar();

                    SQLconnection.Close();
                }
            }
            catch { }


            // Any failure above, whether connection, query or cast, leaves SQLref at 0, so this
            // branch runs only on a real 1 from the server.
            if (SQLref == 1)
            {
                Console.WriteLine("SQL open");

                Reg_Save.SetValue("InstancePath", txt_TypeInfo.Text);
                Reg_Save.SetValue("SQLInstanceName", txt_TypeInfo.Text);

                // Page1's Load_DB_PC builds its connection string from this shared instance name,
                // so it must be set before Evn_Trigger_Page1 fires.
                Class_References.SQL_InstanceName = txt_TypeInfo.Text;
                Class_References.SQL_ConnectOK = false;

                Evn_Trigger_Page1.Invoke();

            }
            else
            {
                MessageBox.Show("SQL Database Error!\nNo connection with SQL database\nSolnovan login name and password not valid\nor incorrect instance name provided.\nPlease contact your system administrator.", "CALLAREL_IDScan Configuration Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        private void btn_No_Click(object sender, RoutedEventArgs e)
        {

        }



        /// <summary>
        /// Keeps the last typed value in shared state whenever the box loses focus.
        /// </summary>
        private void txt_TypeInfo_LostFocus(object sender, RoutedEventArgs e)
        {
            Class_References.DB_Info_String = txt_TypeInfo.Text;
        }

        private void btn_Ok_Close(object sender, RoutedEventArgs e)
        {
            Evn_Trigger_Close.Invoke();
        }


        /// <summary>
        /// Enter runs SQLCheck directly, without the empty-text test or the DB_Type branch in
        /// btn_Ok_Click.
        /// </summary>
        private void txt_TypeInfo_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                SQLCheck();

        }
    }
}
