/*
 * Prepares existing report, config and card databases, either Access files through the Jet OLE DB
 * provider or a SQL Server database, by adding the rows, tables and text values written below.
 * Each public static method is a self-contained step that opens a connection, reads or changes
 * data and closes it again; the caller chooses the SQL or Access variant and the order of calls.
 * The methods share static connections, adapters and DataTables, so table contents persist between
 * calls and a connection must be closed before another method sets its connection string. Failures
 * are mostly swallowed or shown in a message box, but the two template methods let exceptions
 * reach their caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using OleDb = System.Data.OleDb;

namespace DalbeNo
{
    class Class_DataUpdate
    {
        /// <summary>
        /// These are instance fields, run when an instance is created. Initializers run in textual
        /// order, so this creates the current-user key if it is missing before the next line opens
        /// a read-only handle on it.
        /// </summary>
        private RegistryKey Reg_Save = Registry.CurrentUser.CreateSubKey(@"Software\SC_Modules\SC_HIKFacial");
        private RegistryKey Reg_Get = Registry.CurrentUser.OpenSubKey(@"Software\SC_Modules\SC_HIKFacial");

        /// <summary>
        /// A connection's ConnectionString can only be changed while it is closed, so each method
        /// that reuses one of these static connections relies on its last user having closed it.
        /// </summary>
        static OleDb.OleDbConnection ConnectionAccess_SW3_Report = new OleDb.OleDbConnection();
        static OleDb.OleDbConnection ConnectionAccess_SW3_Config = new OleDb.OleDbConnection();
        static OleDb.OleDbDataAdapter AdapterAccess_SW3_Config = new OleDb.OleDbDataAdapter();
        static OleDb.OleDbDataAdapter AdapterAccess_SW3_Report_Type = new OleDb.OleDbDataAdapter();
        static OleDb.OleDbDataAdapter AdapterAccess_SW3_Report_Status = new OleDb.OleDbDataAdapter();
        static OleDb.OleDbDataAdapter AdapterAccess_SW3_Report_SNtype = new OleDb.OleDbDataAdapter();
        static OleDb.OleDbCommandBuilder BuilderAccess_SW3_Config = new OleDb.OleDbCommandBuilder();
        static OleDb.OleDbCommandBuilder BuilderAccess_SW3_Report_Type = new OleDb.OleDbCommandBuilder();
        static OleDb.OleDbCommandBuilder BuilderAccess_SW3_Report_Status = new OleDb.OleDbCommandBuilder();
        static OleDb.OleDbCommandBuilder BuilderAccess_SW3_Report_SNtype = new OleDb.OleDbCommandBuilder();

        static OleDb.OleDbConnection ConnectionAccess_SW3Database = new OleDb.OleDbConnection();

        static SqlDataAdapter AdapterSQL_SW3_Report_Status = new SqlDataAdapter();
        static SqlDataAdapter AdapterSQL_SW3_Report_SNtype = new SqlDataAdapter();
        static SqlCommandBuilder BuilderSQL_SW3_Report_SNtype = new SqlCommandBuilder();
        static SqlCommandBuilder BuilderSQL_SW3_Report_Status = new SqlCommandBuilder();
        static SqlConnection ConnectionSQL_SW3_Report = new SqlConnection();
        static SqlDataAdapter AdapterSQL_SW3_Report = new SqlDataAdapter();
        static SqlCommandBuilder BuilderSQL_SW3_Report = new SqlCommandBuilder();

        /// <summary>
        /// The loaders fill these tables without clearing them first, so rows from an earlier call
        /// stay in them.
        /// </summary>
        static DataTable TBL_SW3_Config = new DataTable();
        static DataTable TBL_SW3_Report_Type = new DataTable();
        static DataTable TBL_SW3_Report_status = new DataTable();
        static DataTable TBL_SW3_Report_SNtype = new DataTable();

        static DataTable TBL_SW3_Database_Message_310 = new DataTable();
        static DataTable TBL_SW3_Database_Message_297 = new DataTable();
          
        /// <summary>
        /// The OLE DB set is used by Insert_Templet_ACCESS and the SQL connection by
        /// Insert_Templet_SQL.
        /// </summary>
        static OleDb.OleDbConnection OLEConnectionAccess_SW3BioTemplet = new OleDb.OleDbConnection();
        static OleDb.OleDbDataAdapter AdapterAccess_SW3BioTemplet = new OleDb.OleDbDataAdapter();
        static OleDb.OleDbCommandBuilder BuilderAccess_SW3BioTemplet = new OleDb.OleDbCommandBuilder();
        static DataTable TBLAccess_SW3BioTemplet = new DataTable();

        static SqlConnection SQLConnection_SW3BioTemplet = new SqlConnection();
        static SqlDataAdapter AdapterSQL_SW3BioTemplet = new SqlDataAdapter();
        static SqlCommandBuilder BuilderSQL_SW3BioTemplet = new SqlCommandBuilder();
        static DataTable TBLSQL_SW3BioTemplet = new DataTable();

        /// <summary>
        /// Scan results for reference 30 in FP_TYPE and reference 4 in SN_TYPE; each is reset to
        /// false before its scan.
        /// </summary>
        static bool Ref30_Exists, Make_Exists;
        static string txtToDisplay;
        /// <summary>
        /// Fixed prompt texts, one for the Access-file install and one for the SQL-instance
        /// install.
        /// </summary>
        static string DisplayAccess = "Install must be done only on computer where the Solnovan Server program run. \r\nSelect Install to continue";
        static string DisplaySQL = "Enter SQL Instance Name to install HIKvision protocol for Softwin3.\r\nSelect Install to continue";

        /// <summary>
        /// SQL Server version of the report setup: ensures FP_TYPE has reference 30 and SN_TYPE has
        /// reference 4, and sets the texts of STATUS rows 47 and 48, writing back through adapter
        /// Update so only added or changed rows are sent.
        /// </summary>
        public static void Load_SW3_Report_SQL()
        {
            try
            {
                // The server part comes from Class_References.DB_Info_String; Connect Timeout=10
                // makes Open give up after ten seconds.
                string query = "Server=" + Class_References.DB_Info_String + ";Database=DB_SOLNOVAN_DATA;Uid=SOLNOVAN;Pwd=CHANGE_ME;Connect Timeout=10;User Instance=false;";
                ConnectionSQL_SW3_Report.ConnectionString = query;
                ConnectionSQL_SW3_Report.Open();
                //Reader report type
                AdapterSQL_SW3_Report = new SqlDataAdapter("SELECT * FROM FP_TYPE", ConnectionSQL_SW3_Report);
                BuilderSQL_SW3_Report = new SqlCommandBuilder(AdapterSQL_SW3_Report);
                AdapterSQL_SW3_Report.Fill(TBL_SW3_Report_Type);

                // The bounds are exclusive, so only REFERENCE 47 and 48 pass the filter.
                AdapterSQL_SW3_Report_Status = new SqlDataAdapter("SELECT DISTINCT REFERENCE, DESCRIPTION, DESCR_ENG FROM STATUS WHERE REFERENCE > 46 and REFERENCE < 49", ConnectionSQL_SW3_Report);
                // Writing the renamed rows needs a generated UPDATE command, which the builder can
                // only make when the SELECT returns key column information.
                BuilderSQL_SW3_Report_Status = new SqlCommandBuilder(AdapterSQL_SW3_Report_Status);
                AdapterSQL_SW3_Report_Status.Fill(TBL_SW3_Report_status);

                // SN_TYPE is read in its own try so a failure here does not stop the method; the
                // table then keeps whatever it held before, possibly no columns at all.
                try
                {
                    //Report_SNType
                    AdapterSQL_SW3_Report_SNtype = new SqlDataAdapter("SELECT * FROM SN_TYPE", ConnectionSQL_SW3_Report);
                    BuilderSQL_SW3_Report_SNtype = new SqlCommandBuilder(AdapterSQL_SW3_Report_SNtype);
                    AdapterSQL_SW3_Report_SNtype.Fill(TBL_SW3_Report_SNtype);
                }
                catch { }
                //write report type
                Ref30_Exists = false;
                // Convert.ToInt32 throws on a NULL REFERENCE, which ends the whole method in the
                // outer catch with a message box; the loop keeps scanning after a match.
                foreach (DataRow row in TBL_SW3_Report_Type.Rows)
                {
                    if (Convert.ToInt32(row["REFERENCE"]) == 30)
                    {
                        Ref30_Exists = true;
                    }
                }
                if (!Ref30_Exists)
                {
                    // Values are positional and fill FP_TYPE's first four columns in order; Update
                    // then sends only this added row as an INSERT.
                    TBL_SW3_Report_Type.Rows.Add(30, "HIKvision", "HIKvision", "HIKvision");
                    AdapterSQL_SW3_Report.Update(TBL_SW3_Report_Type);
                }

                Make_Exists = false;
                try
                {
                    // If SN_TYPE was never read, the table has no columns, Rows.Add throws and the
                    // empty catch skips the insert; a NULL REFERENCE is absorbed the same way.
                    foreach (DataRow row in TBL_SW3_Report_SNtype.Rows)
                    {
                        if (Convert.ToInt32(row["REFERENCE"]) == 4)
                        {
                            Make_Exists = true;
                        }
                    }
                    if (!Make_Exists)
                    {
                        TBL_SW3_Report_SNtype.Rows.Add(4, "HIKvision");
                        AdapterSQL_SW3_Report_SNtype.Update(TBL_SW3_Report_SNtype);
                    }
                }
                catch{}
                
                // row[1] and row[2] are DESCRIPTION and DESCR_ENG by their position in the SELECT;
                // both get the same text, and Update then sends an UPDATE for each changed row.
                foreach (DataRow row in TBL_SW3_Report_status.Rows)
                {
                    if (Convert.ToInt32(row["REFERENCE"]) == 47)
                    {
                        row[1] = "Face Add - Hikvision";
                        row[2] = "Face Add - Hikvision";
                    }
                    if (Convert.ToInt32(row["REFERENCE"]) == 48)
                    {
                        row[1] = "Face Remove - Hikvision";
                        row[2] = "Face Remove - Hikvision";
                    }
                }
                AdapterSQL_SW3_Report_Status.Update(TBL_SW3_Report_status);
               
                // Reached only on success, after which the calling thread blocks for one second
                // before returning.
                ConnectionSQL_SW3_Report.Close();
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // Close does not throw when the connection never opened or is already closed, so
                // the catch can close it unconditionally.
                ConnectionSQL_SW3_Report.Close();
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// Access version of the same steps against the report file at a fixed path; if the file is
        /// missing, a message box is shown and nothing is changed.
        /// </summary>
        public static void Load_SW3_Report_Access()
        {
            try
            {
                string query = @"c:\Softwin3\database\Report.mdb";
                if (File.Exists(query))
                {
                        // The Jet 4.0 OLE DB provider loads only in a 32-bit process.
                        ConnectionAccess_SW3_Report.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + query + ";Persist Security Info=False";
                        ConnectionAccess_SW3_Report.Open();
                        //Reader report type
                        AdapterAccess_SW3_Report_Type = new OleDb.OleDbDataAdapter("SELECT * FROM FP_TYPE", ConnectionAccess_SW3_Report);
                        BuilderAccess_SW3_Report_Type = new OleDb.OleDbCommandBuilder(AdapterAccess_SW3_Report_Type);
                        // Fills the same static tables as the SQL loader, so running both in one
                        // session leaves rows from both, and the reference-30 scan can match
                        // either.
                        AdapterAccess_SW3_Report_Type.Fill(TBL_SW3_Report_Type);

                        AdapterAccess_SW3_Report_Status = new OleDb.OleDbDataAdapter("SELECT DISTINCT REFERENCE, DESCRIPTION, DESCR_ENG FROM STATUS WHERE REFERENCE > 46 and REFERENCE < 49", ConnectionAccess_SW3_Report);
                        BuilderAccess_SW3_Report_Status = new OleDb.OleDbCommandBuilder(AdapterAccess_SW3_Report_Status);
                        AdapterAccess_SW3_Report_Status.Fill(TBL_SW3_Report_status);

                        try
                        {
                            //Report_SNType
                            AdapterAccess_SW3_Report_SNtype = new OleDb.OleDbDataAdapter("SELECT * FROM SN_TYPE", ConnectionAccess_SW3_Report);
                            BuilderAccess_SW3_Report_SNtype = new OleDb.OleDbCommandBuilder(AdapterAccess_SW3_Report_SNtype);
                            AdapterAccess_SW3_Report_SNtype.Fill(TBL_SW3_Report_SNtype);
                        }
                        catch { }
                        //write report type
                        Ref30_Exists = false;
                        foreach (DataRow row in TBL_SW3_Report_Type.Rows)
                        {
                            if (Convert.ToInt32(row["REFERENCE"]) == 30)
                            {
                                Ref30_Exists = true;
                            }
                        }
                        if (!Ref30_Exists)
                        {
                            // The OleDbCommandBuilder generates this INSERT with positional ?
                            // parameters taken from the FP_TYPE columns.
                            TBL_SW3_Report_Type.Rows.Add(30, "HIKvision", "HIKvision", "HIKvision");
                            AdapterAccess_SW3_Report_Type.Update(TBL_SW3_Report_Type);
                        }

                        Make_Exists = false;
                        try
                        {
                            foreach (DataRow row in TBL_SW3_Report_SNtype.Rows)
                            {
                                if (Convert.ToInt32(row["REFERENCE"]) == 4)
                                {
                                    Make_Exists = true;
                                }
                            }
                            if (!Make_Exists)
                            {
                                TBL_SW3_Report_SNtype.Rows.Add(4, "HIKvision");
                                AdapterAccess_SW3_Report_SNtype.Update(TBL_SW3_Report_SNtype);
                            }
                        }
                        catch { }
                        
                        foreach (DataRow row in TBL_SW3_Report_status.Rows)
                        {
                            if (Convert.ToInt32(row["REFERENCE"]) == 47)
                            {
                                row[1] = "Face Add - Hikvision";
                                row[2] = "Face Add - Hikvision";
                            }
                            if (Convert.ToInt32(row["REFERENCE"]) == 48)
                            {
                                row[1] = "Face Remove - Hikvision";
                                row[2] = "Face Remove - Hikvision";
                            }
                        }
                        // Sends the two renamed STATUS rows back through the builder's generated
                        // UPDATE.
                        AdapterAccess_SW3_Report_Status.Update(TBL_SW3_Report_status);
                        
                        ConnectionAccess_SW3_Report.Close();
                        // Waits three seconds here, against one second in the SQL version.
                        Thread.Sleep(3000);
                    }
                else
                {
                    // This return is inside the try, so the catch and its Close are not reached on
                    // this path.
                    MessageBox.Show("Incorrect path to Softwin3 folder", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                    return;
                }
            }
            catch (Exception ex)
            {
                ConnectionAccess_SW3_Report.Close();
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }

           
        }

        /// <summary>
        /// Rewrites three MESSAGES texts, each selected by APPLICATION_ID and MESSAGE_ID, in the
        /// config database; if the file is missing, nothing happens and no message is shown.
        /// </summary>
        public static void Load_SW3_Database_All()
        {
            try
            {
                string query1 = @"c:\softwin3\config\Database.mdb";
                if (File.Exists(query1))
                {
                    string dashboardButtonTextToWrite = "Hikvision Template";
                    string personSearchButtonTextToWrite = "DB or REF No";
                    string templateTitleTextToWrite = "Hikvision Face";

                    ConnectionAccess_SW3Database.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + query1 + ";Persist Security Info=False";
                    ConnectionAccess_SW3Database.Open();

                    // The text is spliced into the SQL between single quotes, so a replacement
                    // text containing a quote would break the statement; an UPDATE that matches no
                    // row changes nothing and raises no error.
                    string query_310 = @"UPDATE MESSAGES SET [TEXT] = '" + dashboardButtonTextToWrite + "' WHERE APPLICATION_ID = 6 AND MESSAGE_ID = 310";
                    using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query_310, ConnectionAccess_SW3Database))
                    {
                        command.ExecuteNonQuery();
                    }
                    string query_297 = @"UPDATE MESSAGES SET [TEXT] = '" + personSearchButtonTextToWrite + "' WHERE APPLICATION_ID = 5 AND MESSAGE_ID = 297";
                    using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query_297, ConnectionAccess_SW3Database))
                    {
                        command.ExecuteNonQuery();
                    }
                    // The three updates run one after another with no transaction, so a failure
                    // here leaves the earlier ones applied.
                    string query_328 = @"UPDATE MESSAGES SET [TEXT] = '" + templateTitleTextToWrite + "' WHERE APPLICATION_ID = 6 AND MESSAGE_ID = 328";
                    using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query_328, ConnectionAccess_SW3Database))
                    {
                        command.ExecuteNonQuery();
                    }
                    ConnectionAccess_SW3Database.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error ");
                ConnectionAccess_SW3Database.Close();
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// In card.mdb, sets WAVETEMPLATE of every FP_CARDS row with REFERENCE above 0 to the ASCII
        /// bytes of a fixed marker text; rows whose REFERENCE is 0, negative or NULL are left
        /// alone.
        /// </summary>
        public static void Insert_Templet_ACCESS()
        {
            string query = @"C:\Softwin3\database\card.mdb";

            TBLAccess_SW3BioTemplet.Clear();

            OLEConnectionAccess_SW3BioTemplet.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + query + ";Persist Security Info=False";
            // Open runs before the try, so an open failure reaches the caller with nothing to
            // close; after that the finally always closes, but no exception is caught here.
            OLEConnectionAccess_SW3BioTemplet.Open();
            try
            {
                // ASCII gives one byte per character, so this 17-character text becomes 17 bytes.
                Byte[] bytes = Encoding.ASCII.GetBytes("Hikvision Templet");
                string query_wav = @"UPDATE FP_CARDS SET [WAVETEMPLATE] = ? WHERE REFERENCE > 0";
                using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query_wav, OLEConnectionAccess_SW3BioTemplet))
                {
                    // OLE DB binds parameters by position to the ? marker, so the name given here
                    // is not used.
                    command.Parameters.AddWithValue("?", bytes);
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                OLEConnectionAccess_SW3BioTemplet.Close();
            }
        }

        /// <summary>
        /// SQL Server counterpart: writes the marker bytes into five template columns and sets
        /// Q_FACE to 10 for every row with REFERENCE above 0, in six separate statements.
        /// </summary>
        public static void Insert_Templet_SQL()
        {
            string query = "Server=" + Class_References.DB_Info_String + ";Database=DB_SOLNOVAN_DATA;Uid=SOLNOVAN;Pwd=CHANGE_ME;Connect Timeout=10;User Instance=false;";

            SQLConnection_SW3BioTemplet.ConnectionString = query;
            SQLConnection_SW3BioTemplet.Open();
            try
            {
                // AddWithValue with a byte array maps to varbinary, and each statement binds this
                // same array.
                Byte[] bytes = Encoding.ASCII.GetBytes("Hikvision Templet");
                string query_f2 = @"UPDATE FP_CARDS SET [FINGER2] = @TEMPLET WHERE REFERENCE > 0";
                using (SqlCommand command = new SqlCommand(query_f2, SQLConnection_SW3BioTemplet))
                {
                    command.Parameters.AddWithValue("@TEMPLET", bytes);
                    command.ExecuteNonQuery();
                }
                string query_f2_2 = @"UPDATE FP_CARDS SET [FINGER2_2] = @TEMPLET WHERE REFERENCE > 0";
                using (SqlCommand command = new SqlCommand(query_f2_2, SQLConnection_SW3BioTemplet))
                {
                    command.Parameters.AddWithValue("@TEMPLET", bytes);
                    command.ExecuteNonQuery();
                }
                // Q_FACE is set to the literal 10, with no parameter.
                string query_qface = @"UPDATE FP_CARDS SET [Q_FACE] = 10 WHERE REFERENCE > 0";
                using (SqlCommand command = new SqlCommand(query_qface, SQLConnection_SW3BioTemplet))
                {
                    command.ExecuteNonQuery();
                }
                // Each statement commits on its own, so if a later one fails the earlier columns
                // stay written; the finally closes the connection and the exception goes to the
                // caller.
                string query_wav = @"UPDATE FP_CARDS SET [WAVETEMPLATE] = @TEMPLET WHERE REFERENCE > 0";
                using (SqlCommand command = new SqlCommand(query_wav, SQLConnection_SW3BioTemplet))
                {
                    command.Parameters.AddWithValue("@TEMPLET", bytes);
                    command.ExecuteNonQuery();
                }
                string query_pt = @"UPDATE FP_CARDS SET [PALMTEMPLATE] = @TEMPLET WHERE REFERENCE > 0";
                using (SqlCommand command = new SqlCommand(query_pt, SQLConnection_SW3BioTemplet))
                {
                    command.Parameters.AddWithValue("@TEMPLET", bytes);
                    command.ExecuteNonQuery();
                }
                string query_fv = @"UPDATE FP_CARDS SET [FVP_1] = @TEMPLET WHERE REFERENCE > 0";
                using (SqlCommand command = new SqlCommand(query_fv, SQLConnection_SW3BioTemplet))
                {
                    command.Parameters.AddWithValue("@TEMPLET", bytes);
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                SQLConnection_SW3BioTemplet.Close();
            }
        }

        /// <summary>
        /// Creates FACE and FACESITE in Report.mdb, each seeded with one row, in two independent
        /// try blocks. If a table already exists, CREATE TABLE throws, the empty catch skips that
        /// table's seed insert, and the other table is still tried.
        /// </summary>
        public static void Create_TBL_Access()
        {
            string ConnString_Access = @"C:\Softwin3\database\Report.mdb";
            try
            {
                using (OleDb.OleDbConnection Conn1 = new OleDb.OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConnString_Access + @";Persist Security Info=False"))
                {
                    Conn1.Open();
                    // In Jet DDL, TEXT with no size gives a 255-character text column.
                    string sql = " [REF] Text, [KEY_COUNT] Text";
                    OleDb.OleDbCommand comm = new OleDb.OleDbCommand();
                    comm.Connection = Conn1;
                    comm.CommandText = "CREATE TABLE FACE(" + sql + ")";
                    comm.ExecuteNonQuery();
                    // Fixed seed values; this row is inserted only in the run that created the
                    // table.
                    string query = @"INSERT INTO FACE (REF,KEY_COUNT) VALUES('1','MQ==')";
                    using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query, Conn1))
                    {
                        command.ExecuteNonQuery();
                    }
                    // The using block then disposes the connection, which adds nothing once it is
                    // closed.
                    comm.Connection.Close();
                }
            }
            catch (Exception) { }

            try
            {
                using (OleDb.OleDbConnection Conn2 = new OleDb.OleDbConnection(@"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConnString_Access + @";Persist Security Info=False"))
                {
                    Conn2.Open();
                    string sql = " [REF] Text, [SITE] Text";
                    OleDb.OleDbCommand comm = new OleDb.OleDbCommand();
                    comm.Connection = Conn2;
                    comm.CommandText = "CREATE TABLE FACESITE(" + sql + ")";
                    comm.ExecuteNonQuery();
                    string query = @"INSERT INTO FACESITE (REF,SITE) VALUES('1','x')";
                    using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query, Conn2))
                    {
                        command.ExecuteNonQuery();
                    }
                    comm.Connection.Close();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Makes sure EXT_DATA in the config database has at least seven rows, then sets the MASK
        /// of its first seven rows to fixed placeholder tokens. Both passes close the connection
        /// and swallow any error.
        /// </summary>
        public static void Create_table_Config()
        {
            string ConnString_Access = @"C:\Softwin3\Config\database.mdb";
            try
            {
                ConnectionAccess_SW3_Config.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConnString_Access + @";Persist Security Info=False";
                ConnectionAccess_SW3_Config.Open();
                AdapterAccess_SW3_Config = new OleDb.OleDbDataAdapter("SELECT * FROM EXT_DATA", ConnectionAccess_SW3_Config);
                BuilderAccess_SW3_Config = new OleDb.OleDbCommandBuilder(AdapterAccess_SW3_Config);
                // This first Fill does not clear TBL_SW3_Config, so rows held from an earlier call
                // add to the count.
                AdapterAccess_SW3_Config.Fill(TBL_SW3_Config);

                int tblCount = TBL_SW3_Config.Rows.Count;
                // Pads the table up to seven rows: with 4 rows read, toadd is 3 and rows with
                // ORDER 5, 6 and 7 are inserted, each with MASK 'x'.
                if (tblCount < 7)
                {
                    int toadd = 7 - tblCount;
                    for (int i = 0; i < toadd; i++)
                    {
                        int newrowNo = tblCount + i + 1;
                        // ORDER is bracketed because it is an SQL keyword.
                        string query = @"INSERT INTO EXT_DATA ([ORDER],[MASK]) VALUES(" + newrowNo.ToString() + ",'x')";
                        using (OleDb.OleDbCommand command = new OleDb.OleDbCommand(query, ConnectionAccess_SW3_Config))
                        {
                            command.ExecuteNonQuery();
                        }
                        Console.WriteLine("New row no - " + newrowNo.ToString());
                    }
                }
                ConnectionAccess_SW3_Config.Close();
            }
            catch
            {
                ConnectionAccess_SW3_Config.Close();
            }

            // The second pass reloads the table so the rows just inserted are included before the
            // masks are set.
            try
            {
                ConnectionAccess_SW3_Config.ConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + ConnString_Access + @";Persist Security Info=False";
                ConnectionAccess_SW3_Config.Open();
                // Cleared here so that only the freshly read rows are edited.
                TBL_SW3_Config.Clear();
                AdapterAccess_SW3_Config = new OleDb.OleDbDataAdapter("SELECT * FROM EXT_DATA", ConnectionAccess_SW3_Config);
                BuilderAccess_SW3_Config = new OleDb.OleDbCommandBuilder(AdapterAccess_SW3_Config);
                AdapterAccess_SW3_Config.Fill(TBL_SW3_Config);
                int tblCount = TBL_SW3_Config.Rows.Count;
                // The SELECT has no ORDER BY, so the rows come in the order the provider returns
                // them, and that order decides which row gets which token; with fewer than seven
                // rows nothing is changed.
                if (tblCount >= 7)
                {
                    TBL_SW3_Config.Rows[0]["MASK"] = @"{F_CD_NAME}";
                    TBL_SW3_Config.Rows[1]["MASK"] = @"{F_CD_F_NAMES}";
                    TBL_SW3_Config.Rows[2]["MASK"] = @"{F_CD_NUM}";
                    TBL_SW3_Config.Rows[3]["MASK"] = @"{F_CD_STAT}";
                    TBL_SW3_Config.Rows[4]["MASK"] = @"{F_CD_AG}";
                    TBL_SW3_Config.Rows[5]["MASK"] = @"{F_CM_PHOTO}";
                    TBL_SW3_Config.Rows[6]["MASK"] = @"{F_CD_CG}";
                }
                // Writing the edited rows needs the builder's UPDATE command, which requires
                // EXT_DATA to return key column information; any failure is swallowed by the catch
                // below.
                AdapterAccess_SW3_Config.Update(TBL_SW3_Config);
                ConnectionAccess_SW3_Config.Close();
            }
            catch
            {
                ConnectionAccess_SW3_Config.Close();
            }

        }

        /// <summary>
        /// SQL Server counterpart for the FACE table only, using the shared report connection. An
        /// existing table makes CREATE TABLE throw, and the catch only closes the connection, so no
        /// seed row is added in that case.
        /// </summary>
        public static void Create_TBL_SQL()
        {
            try
            {
                string query = "Server=" + Class_References.DB_Info_String + ";Database=DB_SOLNOVAN_DATA;Uid=SOLNOVAN;Pwd=CHANGE_ME;Connect Timeout=10;User Instance=false;";

                ConnectionSQL_SW3_Report.ConnectionString = query;
                ConnectionSQL_SW3_Report.Open();
                // Here Text is SQL Server's text type.
                string sql = " [REF] Text, [KEY_COUNT] Text ";
                SqlCommand comm = new SqlCommand();
                comm.Connection = ConnectionSQL_SW3_Report;
                comm.CommandText = "CREATE TABLE FACE(" + sql + ")";
                comm.ExecuteNonQuery();
                string query1 = @"INSERT INTO FACE (REF,KEY_COUNT) VALUES('1','MQ==')";
                using (SqlCommand command = new SqlCommand(query1, ConnectionSQL_SW3_Report))
                {
                    command.ExecuteNonQuery();
                }
                // comm.Connection is the same shared connection, so the second Close that follows
                // does nothing.
                comm.Connection.Close();
                ConnectionSQL_SW3_Report.Close();
            }
            catch (Exception)
            {
                ConnectionSQL_SW3_Report.Close();
            }

        }

        /// <summary>
        /// Returns true only when the scalar query yields 1; any exception from building or running
        /// the query makes it return false instead of throwing.
        /// </summary>
        private bool TableExists(string tableName)
        {
            try
            {
                using (var cmd = new System.Data.Odbc.OdbcCommand("SELECT CASE WHEN EXISTS((SELECT * FROM information_schema.tables WHERE table_name = ?)) THEN 1 ELSE 0 END"))
                {
                    // ODBC binds parameters by position to the ? marker, so this parameter name is
                    // not used.
                    cmd.Parameters.AddWithValue("@tableName", tableName);
                    // ExecuteScalar returns the first column of the first row, here the CASE
                    // result, 1 or 0.
                    return (int)cmd.ExecuteScalar() == 1;
                }
            }
            catch
            {
                return false;
            }                
        }
    }
}
