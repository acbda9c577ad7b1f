/*
 * Lets the user edit three button triggers, each a code and a name, kept in Devices.mdb in the
 * working directory, and maintain a list of reader-to-output trigger rows in the same file. The
 * constructor fills the trigger boxes and then the reader and output combo boxes. Those boxes come
 * from SQL Server or from an Access file, chosen by Class_References.DBType. It then fills the
 * reader-output list. Editing a code box sets a per-trigger flag; losing focus copies the values
 * into Class_References and saves the flagged columns. Adding or removing a reader-output row
 * writes to READER_TRIGGERS and then reloads the list, which also rebuilds
 * Class_References.list_ReaderOutput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO.Ports;
using System.Threading;
using System.Windows.Threading;

using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.IO;
using System.IO.Pipes;
using System.Net;                   // IP
using System.Net.Sockets;           // TcpListener

namespace LanbeVel
{
    /// <summary>
    /// Interaction logic for Page_Triggers.xaml
    /// </summary>
    /// 
    public partial class Page_Triggers : Page
    {
        /// <summary>
        /// Static, so a subscriber attached once hears the return button from any instance of the
        /// page.
        /// </summary>
        public static event EventHandler PageGoBack;

        /// <summary>
        /// Order matters: the trigger boxes load first, then the reader and output combo boxes from
        /// whichever database DBType selects. The reader-output list always loads last from
        /// Devices.mdb, whatever the DBType.
        /// </summary>
        public Page_Triggers()
        {
            InitializeComponent();
            Load_Triggers();
            if (Class_References.DBType == "SQL")
            {  
                Load_readers_SQL();
                Load_Outputs_SQL(); 
            }
            else
            { 
                Load_readers_Access();
                Load_Outputs_Access(); 
            }
            Load_ReaderOutput_List();
        }
        #region Declarations
        /// <summary>
        /// Each data set has its own connection, table, adapter and builder. The load methods
        /// replace the adapters and builders created here, so only the connections and tables
        /// persist between loads.
        /// </summary>
        OleDbConnection OLEConnection_Trigger = new OleDbConnection();
        DataTable TBL_Trigger = new DataTable();
        OleDbDataAdapter Adapter_Trigger = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_Trigger = new OleDbCommandBuilder();

        OleDbConnection OLEConnection_LatchTrigger = new OleDbConnection();
        DataTable TBL_LatchTrigger = new DataTable();
        OleDbDataAdapter Adapter_LatchTrigger = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_LatchTrigger = new OleDbCommandBuilder();

        OleDbConnection OLEConnection_Reader = new OleDbConnection();
        DataTable TBL_Reader = new DataTable();
        OleDbDataAdapter Adapter_Reader = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_Reader = new OleDbCommandBuilder();

        OleDbConnection OLEConnection_Output = new OleDbConnection();
        DataTable TBL_Output = new DataTable();
        OleDbDataAdapter Adapter_Output = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_Output = new OleDbCommandBuilder();

        /// <summary>
        /// The SQL connections fill the same TBL_Reader and TBL_Output tables as the Access path,
        /// so the combo binding and btn_Add_Click work the same either way.
        /// </summary>
        SqlConnection SQLConnection_Reader = new SqlConnection();
        SqlDataAdapter Adapter_SQLReader = new SqlDataAdapter();
        SqlCommandBuilder Builder_SQLReader = new SqlCommandBuilder();

        SqlConnection SQLConnection_Output = new SqlConnection();
        SqlDataAdapter Adapter_SQLOutput = new SqlDataAdapter();
        SqlCommandBuilder Builder_SQLOutput = new SqlCommandBuilder();

        OleDbConnection OLEConnection_ReadeOutputList = new OleDbConnection();
        DataTable TBL_ReadeOutputList = new DataTable();
        OleDbDataAdapter Adapter_ReadeOutputList = new OleDbDataAdapter();
        OleDbCommandBuilder Builder_ReadeOutputList = new OleDbCommandBuilder();

        /// <summary>
        /// Dirty flags for the three triggers. TextChanged sets them, LostFocus checks them, and
        /// Save_Triggers clears each one after writing its column.
        /// </summary>
        public bool ChangeTrig1 = false;
        public bool ChangeTrig2 = false;
        public bool ChangeTrig3 = false;
        public bool Changetext = false;
        #endregion
        #region Loading/Saving Readers/outputs,data base
        /// <summary>
        /// Unlike the SQL loaders this has no catch, so a failure to open or fill the file
        /// propagates out of the constructor. The path starts with a backslash, so it resolves from
        /// the root of the current drive.
        /// </summary>
        private void Load_readers_Access()
        {
            String PATH = @"\Softwin3\database\access.mdb";
            OLEConnection_Reader.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
            OLEConnection_Reader.Open();
            // Clearing first keeps a repeat load from appending duplicate rows. Clear removes only
            // rows, so the columns from an earlier fill remain.
            TBL_Reader.Clear();
            Adapter_Reader = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM READER_STATUS", OLEConnection_Reader);
            Builder_Reader = new OleDbCommandBuilder(Adapter_Reader);
            Adapter_Reader.Fill(TBL_Reader);
            cmb_Readers.ItemsSource = TBL_Reader.DefaultView;
            // Column 1 is NAME because of the SELECT order. Display and value both use it, so
            // SelectedValue is the reader name that btn_Add_Click stores as READER_NAME.
            cmb_Readers.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
            cmb_Readers.SelectedValuePath = TBL_Reader.Columns[1].ToString();

            // Index 1 is the second row in fill order. btn_Add_Click saves this index as the
            // reader cross-reference, so it starts counting from 0 at the first row.
            cmb_Readers.SelectedIndex = 1;
            OLEConnection_Reader.Close();

        }
        private void Load_Outputs_Access()
        {
            String PATH = @"\Softwin3\database\access.mdb";
            OLEConnection_Output.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
            OLEConnection_Output.Open();
            TBL_Output.Clear();
            Adapter_Output = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM OUTPUT_STATUS", OLEConnection_Output);
            Builder_Output = new OleDbCommandBuilder(Adapter_Output);
            Adapter_Output.Fill(TBL_Output);
            cmb_Outputs.ItemsSource = TBL_Output.DefaultView;
            cmb_Outputs.DisplayMemberPath = TBL_Output.Columns[1].ToString();
            cmb_Outputs.SelectedValuePath = TBL_Output.Columns[1].ToString();
            cmb_Outputs.SelectedIndex = 1;
            OLEConnection_Output.Close();
        }
        private void Load_readers_SQL()
        {
            try
            {
                // Console trace of Class_References.Entry_ReaderRef; the value is not used
                // anywhere else in this method.
                Console.WriteLine("wat is entry ref - " + Class_References.Entry_ReaderRef.ToString());
                // Built from the instance, login and password held in Class_References. Connect
                // Timeout=10 limits how many seconds Open blocks when the server cannot be
                // reached.
                String PATH = @"Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                SQLConnection_Reader = new SqlConnection(PATH);
                SQLConnection_Reader.Open();
                TBL_Reader.Clear();
                Adapter_SQLReader = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM READER_STATUS", SQLConnection_Reader);
                Builder_SQLReader = new SqlCommandBuilder(Adapter_SQLReader);
                Adapter_SQLReader.Fill(TBL_Reader);
                cmb_Readers.ItemsSource = TBL_Reader.DefaultView;
                cmb_Readers.DisplayMemberPath = TBL_Reader.Columns[1].ToString();
                cmb_Readers.SelectedValuePath = TBL_Reader.Columns[1].ToString();
                cmb_Readers.SelectedIndex = 1;
                SQLConnection_Reader.Close();
            }
            catch
            {
                // Any failure in the try, whether connecting, querying or binding, ends here. The
                // user gets one message, the combo box keeps whatever it had, and the constructor
                // carries on.
                MessageBox.Show("Can not connect to Softwin3 SQL database\nSQL Connection Error", "Error loading Database", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        private void Load_Outputs_SQL()
        {
            try
            {
                String PATH = @"Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";
                SQLConnection_Output = new SqlConnection(PATH);
                SQLConnection_Output.Open();
                TBL_Output.Clear();
                Adapter_SQLOutput = new SqlDataAdapter("SELECT DISTINCT REFERENCE, NAME FROM OUTPUT_STATUS", SQLConnection_Output);
                Builder_SQLOutput = new SqlCommandBuilder(Adapter_SQLOutput);
                Adapter_SQLOutput.Fill(TBL_Output);
                cmb_Outputs.ItemsSource = TBL_Output.DefaultView;
                cmb_Outputs.DisplayMemberPath = TBL_Output.Columns[1].ToString();
                cmb_Outputs.SelectedValuePath = TBL_Output.Columns[1].ToString();
                // As with readers, the second output row is preselected and its index becomes
                // OUTPUT_XREF and part of the event string in btn_Add_Click.
                cmb_Outputs.SelectedIndex = 1;
                SQLConnection_Output.Close();
            }
            catch
            {
                MessageBox.Show("Can not connect to Softwin3 SQL database\nSQL Connection Error", "Error loading Database", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Row 0 fills the code boxes and row 1 the name boxes. Save_Triggers writes codes to
        /// REFERENCE 1 and names to REFERENCE 2, so they match when the rows come back in that
        /// order. With fewer than two rows, Rows[1] throws.
        /// </summary>
        private void Load_Triggers()
        {
            this.Cursor = Cursors.Wait;
            // Resolved against the current working directory at call time, so a change of
            // directory makes this and every later method open a different Devices.mdb.
            string curDir = System.IO.Directory.GetCurrentDirectory();
            String PATH = curDir + "\\Devices.mdb";
            OLEConnection_Trigger.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
            OLEConnection_Trigger.Open();
            TBL_Trigger.Clear();
            Adapter_Trigger = new OleDbDataAdapter("SELECT * FROM BUTTON_TRIGGERS WHERE REFERENCE < 3", OLEConnection_Trigger);
            Builder_Trigger = new OleDbCommandBuilder(Adapter_Trigger);
            Adapter_Trigger.Fill(TBL_Trigger);
            txt_Trigger1.Text = TBL_Trigger.Rows[0]["TRIGGER1"].ToString();
            txt_Trigger2.Text = TBL_Trigger.Rows[0]["TRIGGER2"].ToString();
            txt_Trigger3.Text = TBL_Trigger.Rows[0]["TRIGGER3"].ToString();
            txt_name1.Text = TBL_Trigger.Rows[1]["TRIGGER1"].ToString();
            txt_name2.Text = TBL_Trigger.Rows[1]["TRIGGER2"].ToString();
            txt_name3.Text = TBL_Trigger.Rows[1]["TRIGGER3"].ToString();
            OLEConnection_Trigger.Close();
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// OLE DB binds the ? placeholders by position, so the parameter names are only labels. For
        /// each flagged trigger, two updates write its code into REFERENCE 1 and its name into
        /// REFERENCE 2, in the column of the same number.
        /// </summary>
        private void Save_Triggers()
        {
            this.Cursor = Cursors.Wait;
            string curDir = System.IO.Directory.GetCurrentDirectory();
            String PATH = curDir + "\\Devices.mdb";
            OLEConnection_Trigger.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
            OLEConnection_Trigger.Open();
            // Every flagged trigger is written here, not only the one whose box lost focus, so a
            // single save can update several columns.
            if (ChangeTrig1)
            {
                String STRINGCOMMAND = "UPDATE [BUTTON_TRIGGERS] SET [TRIGGER1] = ? WHERE REFERENCE = 1";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND, OLEConnection_Trigger)) { cmd.Parameters.AddWithValue("@TRIGGER1", txt_Trigger1.Text); cmd.ExecuteNonQuery(); }
                String STRINGCOMMAND2 = "UPDATE [BUTTON_TRIGGERS] SET [TRIGGER1] = ? WHERE REFERENCE = 2";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND2, OLEConnection_Trigger)) { cmd.Parameters.AddWithValue("@TRIGGER1", txt_name1.Text); cmd.ExecuteNonQuery(); }
                // Cleared only after both updates succeed. If an update throws, the flag stays set
                // and the next LostFocus retries.
                ChangeTrig1 = false;
            }
            if (ChangeTrig2)
            {
                String STRINGCOMMAND = "UPDATE [BUTTON_TRIGGERS] SET [TRIGGER2] = ? WHERE REFERENCE = 1";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND, OLEConnection_Trigger)) { cmd.Parameters.AddWithValue("@TRIGGER2", txt_Trigger2.Text); cmd.ExecuteNonQuery(); }
                String STRINGCOMMAND2 = "UPDATE [BUTTON_TRIGGERS] SET [TRIGGER2] = ? WHERE REFERENCE = 2";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND2, OLEConnection_Trigger)) { cmd.Parameters.AddWithValue("@TRIGGER2", txt_name2.Text); cmd.ExecuteNonQuery(); }
                ChangeTrig2 = false;
            }
            if (ChangeTrig3)
            {
                String STRINGCOMMAND = "UPDATE [BUTTON_TRIGGERS] SET [TRIGGER3] = ? WHERE REFERENCE = 1";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND, OLEConnection_Trigger)) { cmd.Parameters.AddWithValue("@TRIGGER3", txt_Trigger3.Text); cmd.ExecuteNonQuery(); }
                String STRINGCOMMAND2 = "UPDATE [BUTTON_TRIGGERS] SET [TRIGGER3] = ? WHERE REFERENCE = 2";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND2, OLEConnection_Trigger)) { cmd.Parameters.AddWithValue("@TRIGGER3", txt_name3.Text); cmd.ExecuteNonQuery(); }
                ChangeTrig3 = false;
            }

            OLEConnection_Trigger.Close();
            this.Cursor = Cursors.Arrow;
        }
        #endregion

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btn_return_Click(object sender, RoutedEventArgs e)
        {
            // No arguments are passed; what happens next is up to the subscriber.
            PageGoBack(); //Go back to previous
        }

        private void txt_Trigger1_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeTrig1 = true;
        }

        private void txt_Trigger2_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeTrig2 = true;
        }

        private void txt_Trigger3_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeTrig3 = true;
        }

        /// <summary>
        /// Class_References is updated before the database write, so the rest of the program sees
        /// the new code and name even if the save then fails. Nothing happens unless the code box
        /// was edited since the last save.
        /// </summary>
        private void txt_Trigger1_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ChangeTrig1)
            {
                Class_References.Trigger1 = txt_Trigger1.Text;
                Class_References.TrigName1 = txt_name1.Text;
                Save_Triggers();
            }
        }

        private void txt_Trigger2_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ChangeTrig2)
            {
                Class_References.Trigger2 = txt_Trigger2.Text;
                Class_References.TrigName2 = txt_name2.Text;
                Save_Triggers();
            }
        }

        private void txt_Trigger3_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ChangeTrig3)
            {
                Class_References.Trigger3 = txt_Trigger3.Text;
                Class_References.TrigName3 = txt_name3.Text;
                Save_Triggers();
            }
        }

        /// <summary>
        /// Builds one READER_TRIGGERS row from the two combo selections. If either selection is
        /// empty, SelectedValue.ToString() throws inside the try. The finally still closes the
        /// connection and restores the cursor, and the exception skips the reload.
        /// </summary>
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;
            string curDir = Directory.GetCurrentDirectory();
            String PATH = curDir + "\\Devices.mdb";
            OLEConnection_Trigger.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
            OLEConnection_Trigger.Open();
            try
            {
                String reader = cmb_Readers.SelectedValue.ToString();
                // The cross-reference columns get the combo position as text, not the REFERENCE
                // value selected into the combo's table.
                String readerno = cmb_Readers.SelectedIndex.ToString();
                String output = cmb_Outputs.SelectedValue.ToString();
                String outputno = cmb_Outputs.SelectedIndex.ToString();
                // The output position is spliced between fixed text. For example, an output at
                // index 4 gives "T3 N4 S50 X0 V1".
                String trigger = "T3 N" + outputno + " S50 X0 V1";

                String STRINGCOMMAND = "INSERT INTO READER_TRIGGERS (READER_XREF,READER_NAME,OUTPUT_XREF,OUTPUT_NAME,EVENT_TRIGGER) " + "VALUES(?,?,?,?,?)";
                using (OleDbCommand cmd = new OleDbCommand(STRINGCOMMAND, OLEConnection_Trigger))
                {
                    cmd.Parameters.AddWithValue("@READER_XREF", readerno);
                    cmd.Parameters.AddWithValue("@READER_NAME", reader);
                    cmd.Parameters.AddWithValue("@OUTPUT_XREF", outputno);
                    cmd.Parameters.AddWithValue("@OUTPUT_NAME", output);
                    cmd.Parameters.AddWithValue("@EVENT_TRIGGER", trigger);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                OLEConnection_Trigger.Close();
                this.Cursor = Cursors.Arrow;
            }
            // Reached only after a successful insert. The reload makes the list view and
            // Class_References.list_ReaderOutput include the new row along with its
            // database-assigned REFERENCE.
            Load_ReaderOutput_List();
        }


        /// <summary>
        /// Keeps two views of READER_TRIGGERS in step: ReaderOutputs items for the list view and
        /// tuples in Class_References.list_ReaderOutput. Both are cleared before the loop so each
        /// reflects exactly the rows just read.
        /// </summary>
        private void Load_ReaderOutput_List()
        {
            this.Cursor = Cursors.Wait;
            string curDir = Directory.GetCurrentDirectory();
            String PATH = curDir + "\\Devices.mdb";
            OLEConnection_ReadeOutputList.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
            OLEConnection_ReadeOutputList.Open();
            TBL_ReadeOutputList.Clear();
            Adapter_ReadeOutputList = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, READER_XREF, READER_NAME, OUTPUT_XREF, OUTPUT_NAME, EVENT_TRIGGER FROM READER_TRIGGERS", OLEConnection_ReadeOutputList);
            Builder_ReadeOutputList = new OleDbCommandBuilder(Adapter_ReadeOutputList);
            Adapter_ReadeOutputList.Fill(TBL_ReadeOutputList);
            Class_References.list_ReaderOutput.Clear();   //Reference//xrefReader//nameReader//xrefOutput//nameOutput
            lv_ReaderOutputs.Items.Clear();
            // Column positions follow the SELECT order, 0 being REFERENCE through 5 being
            // EVENT_TRIGGER. Convert.ToInt16 throws on a null REFERENCE or on one beyond the short
            // range (above 32767).
            foreach (DataRow row in TBL_ReadeOutputList.Rows)
            {
                lv_ReaderOutputs.Items.Add(new ReaderOutputs
                {
                    Reference = Convert.ToInt16(row[0]),
                    xrefReader = Convert.ToString(row[1]),
                    nameReader = Convert.ToString(row[2]),
                    xrefOutput = Convert.ToString(row[3]),
                    nameOutput = Convert.ToString(row[4]),
                    ExtEvent = Convert.ToString(row[5]),
                });
                // REFERENCE is narrowed to short and widened back to int for Item1; the other five
                // items are the columns as text.
                Class_References.list_ReaderOutput.Add(new Tuple<int, string, string, string, string, string>(Convert.ToInt16(row[0]), row[1].ToString(), row[2].ToString(), row[3].ToString(), row[4].ToString(), row[5].ToString()));
            }

            OLEConnection_ReadeOutputList.Close();
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Asks for confirmation by reader name, then deletes the selected entry from the database
        /// and reloads. An empty selection returns before any prompt.
        /// </summary>
        private void Remove_Item(object sender,RoutedEventArgs e)
        {
            ReaderOutputs item = (ReaderOutputs)lv_ReaderOutputs.SelectedItem;
            if (item == null) return;
            String nameReader = item.nameReader;
            MessageBoxResult dr = MessageBox.Show("Are you sure you want to remove\nthe trigger for " + nameReader + " from the system?", "Remove Trigger", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (dr == MessageBoxResult.Yes)
            {
                this.Cursor = Cursors.Wait;
                string curDir = Directory.GetCurrentDirectory();
                String PATH = curDir + "\\Devices.mdb";
                OLEConnection_ReadeOutputList.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + PATH + ";Persist Security Info=False";
                OLEConnection_ReadeOutputList.Open();
                TBL_ReadeOutputList.Clear();
                // The command builder derives the DELETE from this SELECT, which needs the table's
                // key among the selected columns. SELECT * supplies it, whereas the list loader's
                // DISTINCT query is only for reading.
                Adapter_ReadeOutputList = new OleDbDataAdapter("SELECT * FROM READER_TRIGGERS", OLEConnection_ReadeOutputList);
                Builder_ReadeOutputList = new OleDbCommandBuilder(Adapter_ReadeOutputList);
                Adapter_ReadeOutputList.Fill(TBL_ReadeOutputList);
                ReaderOutputs ROItem = (ReaderOutputs)lv_ReaderOutputs.SelectedItem;

                int REF = ROItem.Reference;
                // The DataTable filter converts the quoted text to the column's type. For example,
                // REF 7 gives "REFERENCE = '7'". If no row matches, row[0] throws before anything
                // is deleted.
                DataRow[] row = TBL_ReadeOutputList.Select("REFERENCE = '" + REF.ToString() + "'");
                int row1 = TBL_ReadeOutputList.Rows.IndexOf(row[0]);
                // Removing the item from the view early is harmless, because the reload at the end
                // rebuilds the list from the table.
                lv_ReaderOutputs.Items.Remove(ROItem);
                // Delete only marks the row; Update turns the mark into a DELETE statement and
                // accepts the change in the table.
                TBL_ReadeOutputList.Rows[row1].Delete();
                Adapter_ReadeOutputList.Update(TBL_ReadeOutputList);
                OLEConnection_ReadeOutputList.Close();
                this.Cursor = Cursors.Arrow;
                Load_ReaderOutput_List();
            }    
        }
    }
#region references
/// <summary>
/// One READER_TRIGGERS row as shown in the list view. Load_ReaderOutput_List fills it, and
/// Remove_Item reads Reference back to find the row to delete and nameReader for the confirmation
/// text.
/// </summary>
public class ReaderOutputs
    {
        public int Reference { get; set; }
        public String xrefReader { get; set; }
        public String nameReader { get; set; }
        public String xrefOutput { get; set; }
        public String nameOutput { get; set; }
        public String ExtEvent { get; set; }
    }
#endregion
}
