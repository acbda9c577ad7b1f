/*
 * Final page of the flow, offering a close button and an install routine that runs
 * Class_ExtLinkUpdate.Install_ExtType and then writes each server chosen on Page1 to the console
 * from Class_References.PC_List.
 */
using System;
using System.Data.OleDb;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Data;
using System.Data.SqlClient;

namespace DalbeNo
{
    public partial class Page2 : Page
    {

        private OleDbConnection OLEConnection_AccessDB = new OleDbConnection();
        private DataTable TBL_AccessDB = new DataTable();
        private OleDbDataAdapter Adapter_AccessDB = new OleDbDataAdapter();
        private OleDbCommandBuilder Builder_AccessDB = new OleDbCommandBuilder();

        private bool bool_continue = false;

        public static Thread t_StartInstall;

        public static event EventHandler Evn_Trigger_Close;
        public static event EventHandler Evn_Trigger_BackToP1;
        public static event EventHandler Evn_Trigger_IconInstall;

        public Page2()
        {
            InitializeComponent();
        }


        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {

            // OK only switches to the wait cursor, and only while bool_continue is true.
            if (bool_continue == true)
            {
                this.Cursor = Cursors.Wait;

            }



        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Evn_Trigger_Close.Invoke();
        }


        public void Install_All() 
        {

            Class_ExtLinkUpdate.Install_ExtType();

            // Each entry prints as "reference - name", since Item1 holds the REFERENCE value and
            // Item2 the PC name.
            foreach (Tuple<string, string> PC in Class_References.PC_List)

        {

                Console.WriteLine(PC.Item1 + " - " + PC.Item2);

        }

        }



        private void txt_DisplayInfo_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
