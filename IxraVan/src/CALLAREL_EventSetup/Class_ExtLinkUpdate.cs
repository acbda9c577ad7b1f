/*
 * Configures an external link entry for this PC in either SQL Server or the Access database. The
 * choice is made by Class_References.DB_Type: only the exact value "SQL" selects SQL Server, and
 * any other value, null included, takes the Access path. Install_ExtType sets the system type in
 * GENERAL. Install_ExtLink claims one EXT_LINKS row and records its REFERENCE in PC_Listen_Ref,
 * and Install_ExtLink_Message attaches two message rows to that reference, so it depends on
 * Install_ExtLink having run first. Both branches run the same statements and differ only in their
 * connection and adapter types.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows;


namespace DalbeNo
{
    class Class_ExtLinkUpdate
    {
        private static OleDbConnection OLEConnection_AccessDB = new OleDbConnection();
        private static OleDbDataAdapter Adapter_AccessDB = new OleDbDataAdapter();
        private static OleDbCommandBuilder Builder_AccessDB = new OleDbCommandBuilder();

        private static SqlConnection SQLConnection_SQLDB = new SqlConnection();
        private static SqlDataAdapter Adapter_SQLDB = new SqlDataAdapter();
        private static SqlCommandBuilder Builder_SQLDB = new SqlCommandBuilder();

        /// <summary>
        /// This table is shared by both link methods and refilled by each; Clear keeps the columns
        /// from the previous fill.
        /// </summary>
        private static DataTable TBL_ExtLink = new DataTable();

        /// <summary>
        /// Sets EXTSYS_TYPE to 2 on the GENERAL row whose REFERENCE is 1. If that row is missing,
        /// the UPDATE affects nothing and no error is raised.
        /// </summary>
        public static void Install_ExtType()
        {
            // SQL DATABASE TYPE
            ////////////////////
            if (Class_References.DB_Type == "SQL")
            {
                // Uses the fixed database name, the stored login, and a 10-second limit on opening
                // the connection.
                string sql_dbconnect = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";

                SQLConnection_SQLDB = new SqlConnection(sql_dbconnect);
                SQLConnection_SQLDB.Open();

                string connect_exttype = "UPDATE [GENERAL] SET [EXTSYS_TYPE] = 2 WHERE REFERENCE = 1";

                using (SqlCommand mycommand1 = new SqlCommand(connect_exttype, SQLConnection_SQLDB))
                {
                    mycommand1.ExecuteNonQuery();
                };
                SQLConnection_SQLDB.Close();
            }
            else
            {
                // Access Database Type
                ///////////////////////

                string myAccessDBName = @"c:\softwin3\database\Access.mdb";

                OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
                OLEConnection_AccessDB.Open();

                string connect_exttype = "UPDATE [GENERAL] SET [EXTSYS_TYPE] = 2 WHERE REFERENCE = 1";

                using (OleDbCommand mycommand1 = new OleDbCommand(connect_exttype, OLEConnection_AccessDB))
                {
                    mycommand1.ExecuteNonQuery();
                };
                OLEConnection_AccessDB.Close();

            }
        }

        /// <summary>
        /// Loads candidate EXT_LINKS rows: rows with no NAME and a positive REFERENCE, or the row
        /// that already carries the NAME this method writes, so a rerun can find its earlier row.
        /// Only row 0 is written, whichever kind it is.
        /// </summary>
        public static void Install_ExtLink()
        {
            // SQL DATABASE TYPE
            ////////////////////
            if (Class_References.DB_Type == "SQL")
            {
                string sql_dbconnect = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";

                SQLConnection_SQLDB = new SqlConnection(sql_dbconnect);
                SQLConnection_SQLDB.Open();

                // OPEN TABLE
                /////////////

                TBL_ExtLink.Clear();

                Adapter_SQLDB = new SqlDataAdapter("SELECT DISTINCT REFERENCE, APP, HOST, NAME, PC, PORT, TALK FROM EXT_LINKS WHERE NAME IS NULL AND REFERENCE > 0OR NAME = 'CALLAREL_IDScan'", SQLConnection_SQLDB);
                // The builder supplies the UPDATE command that the Update call further down relies
                // on.
                Builder_SQLDB = new SqlCommandBuilder(Adapter_SQLDB);
                Adapter_SQLDB.Fill(TBL_ExtLink);
            }
            else
            {
                // Access Database Type
                ///////////////////////

                string myAccessDBName = @"c:\softwin3\database\Access.mdb";

                OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
                OLEConnection_AccessDB.Open();

                // OPEN TABLE
                /////////////
                TBL_ExtLink.Clear();

                Adapter_AccessDB = new OleDbDataAdapter("SELECT DISTINCT REFERENCE, APP, HOST, NAME, PC, PORT, TALK FROM EXT_LINKS WHERE NAME IS NULL AND REFERENCE > 0OR NAME = 'CALLAREL_IDScan'", OLEConnection_AccessDB);
                Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);
                Adapter_AccessDB.Fill(TBL_ExtLink);
            }
                

            // UPDATE TABLE EXT LINKS
            /////////////////////////

            if (TBL_ExtLink.Rows.Count < 1)
            {
                // With no candidate row, this shows an error and closes whichever connection was
                // opened, without writing anything.
                MessageBox.Show("Not enough space available for IDScan configuration\nPlease contact Solnovan", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);

                if (Class_References.DB_Type == "SQL")
                {
                   SQLConnection_SQLDB.Close();
                }
                else
                {
                   OLEConnection_AccessDB.Close();
                }
            }
            else
            {

                // Stored for Install_ExtLink_Message, which selects message rows by this LINK_REF.
                Class_References.PC_Listen_Ref = Convert.ToInt32(TBL_ExtLink.Rows[0]["REFERENCE"]);
                TBL_ExtLink.Rows[0]["APP"] = 0;
                TBL_ExtLink.Rows[0]["HOST"] = "127.0.0.1";
                TBL_ExtLink.Rows[0]["NAME"] = "CALLAREL_IDScan";
                // PC_List needs at least one entry whose first item parses as an integer;
                // otherwise this conversion throws.
                TBL_ExtLink.Rows[0]["PC"] = Convert.ToInt32(Class_References.PC_List[0].Item1);
                // Port and TALK are fixed values, so only the PC number varies between machines.
                TBL_ExtLink.Rows[0]["PORT"] = 9876;
                TBL_ExtLink.Rows[0]["TALK"] = 1;

                     if (Class_References.DB_Type == "SQL")
                     {
                        // Sends the single modified row back through the builder's UPDATE.
                        Adapter_SQLDB.Update(TBL_ExtLink);
                        SQLConnection_SQLDB.Close();
                     }
                     else
                     {
                        Adapter_AccessDB.Update(TBL_ExtLink);
                        OLEConnection_AccessDB.Close();
                     }
                Console.WriteLine(TBL_ExtLink.Rows.Count);                
            }
        }

        /// <summary>
        /// Loads EXT_LINK_MSGS rows that are either unassigned or already point at PC_Listen_Ref,
        /// and gives message codes to the first two of them. PC_Listen_Ref is 0 until
        /// Install_ExtLink has stored a value.
        /// </summary>
        public static void Install_ExtLink_Message()
        {
            // SQL DATABASE TYPE
            ////////////////////
            if (Class_References.DB_Type == "SQL")
            {
                string sql_dbconnect = "Server=" + Class_References.SQL_InstanceName + ";Database=DB_SOLNOVAN_DATA;Uid=" + Class_References.SQL_LoginName + ";Pwd=" + Class_References.SQL_Password + ";Connect Timeout=10;User Instance=false;";

                SQLConnection_SQLDB = new SqlConnection(sql_dbconnect);
                SQLConnection_SQLDB.Open();
                
                // OPEN TABLE
                /////////////

                TBL_ExtLink.Clear();

                // AND binds tighter than OR, so the filter reads (LINK_REF IS NULL AND REFERENCE >
                // 0) OR LINK_REF = n, where n is the int reference written as digits.
                Adapter_SQLDB = new SqlDataAdapter("SELECT * FROM EXT_LINK_MSGS WHERE LINK_REF IS NULL and REFERENCE > 0 OR LINK_REF = " + Class_References.PC_Listen_Ref.ToString() + "", SQLConnection_SQLDB);
                Builder_SQLDB = new SqlCommandBuilder(Adapter_SQLDB);
                Adapter_SQLDB.Fill(TBL_ExtLink);
            }
            else
            {
                // Access Database Type
                ///////////////////////
                string myAccessDBName = @"c:\softwin3\database\Access.mdb";

                OLEConnection_AccessDB = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + myAccessDBName + ";Persist Security Info=False");
                OLEConnection_AccessDB.Open();


                // OPEN TABLE
                /////////////

                TBL_ExtLink.Clear();

                Adapter_AccessDB = new OleDbDataAdapter("SELECT * FROM EXT_LINK_MSGS WHERE LINK_REF IS NULL and REFERENCE > 0 OR LINK_REF = " + Class_References.PC_Listen_Ref.ToString() + "", OLEConnection_AccessDB);
                Builder_AccessDB = new OleDbCommandBuilder(Adapter_AccessDB);
                Adapter_AccessDB.Fill(TBL_ExtLink);
            }
                
            // UPDATE TABLE EXT LINK MESSAGES
            /////////////////////////////////
            if (TBL_ExtLink.Rows.Count < 3)
            {
                // Fewer than three rows aborts with an error and closes the connection without
                // writing.
                MessageBox.Show("Not enough space available for Hikvision configuration\nPlease contact Solnovan", "Configuration Error", MessageBoxButton.OK, MessageBoxImage.Error);

                if (Class_References.DB_Type == "SQL")
                {
                   SQLConnection_SQLDB.Close();
                }
                else
                {
                   OLEConnection_AccessDB.Close();
                }

            }
            else
            {
                Console.WriteLine("rows gekry - " + TBL_ExtLink.Rows.Count.ToString());
                // Rows are taken by position: row 0 gets T2100 and row 1 gets T3000, and both are
                // tied to the link. Any further rows stay as loaded.
                TBL_ExtLink.Rows[0]["LINK_REF"] = Class_References.PC_Listen_Ref;
                TBL_ExtLink.Rows[0]["MESSAGE"] = "T2100";

                TBL_ExtLink.Rows[1]["LINK_REF"] = Class_References.PC_Listen_Ref;
                TBL_ExtLink.Rows[1]["MESSAGE"] = "T3000";
                     if (Class_References.DB_Type == "SQL")
                     {
                        Adapter_SQLDB.Update(TBL_ExtLink);
                        SQLConnection_SQLDB.Close();
                     }
                     else
                     {
                        Adapter_AccessDB.Update(TBL_ExtLink);
                        OLEConnection_AccessDB.Close();
                     
                     }
            }
        }


        
    }
}
