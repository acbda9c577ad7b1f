/*
 * Lists the computers from the PC_NAMES table of the chosen back end and lets the user select one.
 * The constructor fills TBL_SW3PC from SQL Server or from a fixed Access file according to
 * Class_References.DB_Type, then turns each row into a ListView item. Selecting a row flags only
 * that row. OK gathers the flagged rows into Class_References.PC_List, runs the three
 * Class_ExtLinkUpdate installs and raises the Page2 event. Back raises the event that returns to
 * Page0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalbeNo
{
    public partial class Page1 : Page
    {
        private OleDbConnection OLEConnection_AccessDB = new OleDbConnection();
        private OleDbDataAdapter Adapter_AccessDB = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_AccessDB = new OleDbCommandBuilder();

        private SqlConnection SQLConnection_SQLPC = new SqlConnection();
        private SqlDataAdapter Adapter_SQLPC = new SqlDataAdapter();
        private SqlCommandBuilder Builder_SQLPC = new SqlCommandBuilder();

        /// <summary>
        /// Holds the (REFERENCE, PC_NAME) rows read by Load_DB_PC; Load_PCNames reads column 0 as
        /// the reference and column 1 as the name.
        /// </summary>
        private DataTable TBL_SW3PC = new DataTable();


        /// <summary>
        /// Static navigation events; the hosting window subscribes to them to switch pages or
        /// close.
        /// </summary>
        public static event EventHandler Evn_Trigger_Page2;
        public static event EventHandler Evn_Trigger_BackToP0;
        public static event EventHandler Evn_Trigger_Close;


        public Page1()
        {
            InitializeComponent();

            // Order matters: the table must be filled before Load_PCNames turns its rows into list
            // items.
            Load_DB_PC();
            Load_PCNames(); 

        }


        private void Load_DB_PC()
        {

            if (Class_References.DB_Type == "SQL")
            {
                

                try
                {
                    Console.WriteLine(Class_References.SQL_InstanceName);

                    // Relies on SQL_InstanceName having been set by Page0's SQLCheck before this
                    // page is built.
                    string SQLConnectionString = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;" +
                    "Uid=" + Class_References.SQL_LoginName +
                    ";Pwd=" + Class_References.SQL_Password +
                    ";Connect Timeout=10;User Instance=false;";


                    SQLConnection_SQLPC = new SqlConnection(SQLConnectionString);
                    SQLConnection_SQLPC.Open();

                    // Clearing first keeps a repeated load from appending duplicate rows.
                    TBL_SW3PC.Clear();

                    Adapter_SQLPC = new SqlDataAdapter("SELECT DISTINCT REFERENCE, PC_NAME FROM PC_NAMES " +
                    "WHERE REFERENCE > 0 AND PC_NAME IS NOT NULL", SQLConnection_SQLPC);

                    Builder_SQLPC = new SqlCommandBuilder(Adapter_SQLPC);

                    Adapter_SQLPC.Fill(TBL_SW3PC);

                    SQLConnection_SQLPC.Close();

                }
                catch
                {
                    // On a failed SQL load the table stays empty, so the list shows no computers
                    // and OK can only produce the "no server selected" message.
                    SQLConnection_SQLPC.Close();
                    MessageBox.Show("SQL Database Error!\nNo connection with SQL database\nSolnovan login name and password not valid\nor incorrect instance name provided.\nPlease contact your system administrator.", "CALLAREL_IDScan Configuration Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }

            }
            else 
            {


                // The Access path is fixed here and is not read from the Softwin3Path or
                // InstancePath registry values that Page0 saves. The Jet open below has no try
                // block, so a failure propagates out of the Page1 constructor.
                string Softwin_Path = @"c:\softwin3\database\Access.mdb";

                OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Softwin_Path + ";" +
                                                                                          "Persist Security Info=False");
                OLEConnection_AccessDB.Open();

                TBL_SW3PC.Clear();

                Adapter_AccessDB = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, PC_NAME FROM PC_NAMES " +
                                                        "WHERE REFERENCE > 0 AND PC_NAME IS NOT NULL", OLEConnection_AccessDB);

                Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);

                Adapter_AccessDB.Fill(TBL_SW3PC);

                OLEConnection_AccessDB.Close();

            }

        }



        /// <summary>
        /// Each row becomes its own one-element List&lt;Class_AppOption&gt;, added as one ListView
        /// item; the selection code reads element [0] of each item. Every item starts unflagged.
        /// </summary>
        public void Load_PCNames()
        {

            foreach (DataRow dr in TBL_SW3PC.Rows)
            {
                List<Class_AppOption> lv_PCS = new List<Class_AppOption>();

                string CMDref = dr[0].ToString();
                string CMDname = dr[1].ToString();

                lv_PCS.Add(new Class_AppOption() { Yes_Bool = false, Reference = CMDref, str_name = CMDname });

                LVapps.Items.Add(lv_PCS);

            }

        }
     

        /// <summary>
        /// Rebuilds PC_List from the flagged rows; with at least one row it runs the
        /// Install_ExtType, Install_ExtLink and Install_ExtLink_Message steps in that order, then
        /// moves to Page2.
        /// </summary>
        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {

            Load_Selected_PC_List();

            if (Class_References.PC_List.Count > 0)
            {

                Console.WriteLine("Watter PC Ref - " + Class_References.PC_List[0].Item1.ToString());

                Class_ExtLinkUpdate.Install_ExtType();
                Class_ExtLinkUpdate.Install_ExtLink();
                Class_ExtLinkUpdate.Install_ExtLink_Message();

                Evn_Trigger_Page2.Invoke();

            }

            else
            {
                MessageBox.Show("No Server computer name selected!.\nPlease select the name of the computer where\nthe Solnovan server program is running.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Clearing first means repeated OK clicks replace the list instead of appending to it;
        /// each tuple is stored as (reference, name), so Item1 is the REFERENCE value.
        /// </summary>
        public void Load_Selected_PC_List()
        {

            Class_References.PC_List.Clear();


            foreach (List<Class_AppOption> lv_Software in LVapps.Items)
            {

                if (lv_Software[0].Yes_Bool == true)
                {

                    string PC_Name = lv_Software[0].str_name.ToString();
                    string PC_Ref = lv_Software[0].Reference.ToString();

                    Class_References.PC_List.Add(new Tuple<string, string>(PC_Ref, PC_Name));

                }


            }




        }


        private void btn_Ok_Exit(object sender, RoutedEventArgs e)
        {
            Evn_Trigger_Close.Invoke();
        }
        

        /// <summary>
        /// Sets Yes_Bool true on the selected item and false on every other one, then refreshes so
        /// bound controls show the new flags. Example: with three items and SelectedIndex 1 the
        /// flags become false, true, false; SelectedIndex -1 clears them all.
        /// </summary>
        private void LVapps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Console.WriteLine("watter index - " + LVapps.SelectedIndex);

            int SelectedItem = LVapps.SelectedIndex;

            int Count_Items = LVapps.Items.Count;

            for (int i = 0; i < Count_Items; i++)
            {
                List<Class_AppOption> Temp_Option = LVapps.Items[i] as List<Class_AppOption>;

                if (i == SelectedItem)
                {
                    Temp_Option[0].Yes_Bool = true;

                }
                
                else
                {
                    Temp_Option[0].Yes_Bool = false;

                }

                LVapps.Items.Refresh();
            }

            LVapps.Items.Refresh();

        }


        private void chk_Selected_Click(object sender, RoutedEventArgs e)
        {

        }


        private void btn_No_Click(object sender, RoutedEventArgs e)
        {
            // Raises the event that returns to Page0.
            Evn_Trigger_BackToP0.Invoke();
        }



    }
}
